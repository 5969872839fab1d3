namespace Selnevel.Intelligent.Model
{
    /// <summary>
    /// Admin関連情報から、Web動画配信用のパラメータに変換して返すインターフェイス。
    /// </summary>
    public interface IBuildWebViewParameter
    {
        /// <summary>
        /// Web動画配信用のパラメータを生成して返す。
        /// </summary>
        /// <param name="sessionID">VODのセッションID。</param>
        /// <returns>Web動画配信用のパラメータ。パラメータがビルドできない場合、空文字列。</returns>
        string BuildWebViewParameter(string sessionID);
    }
}
