namespace Selnevel.Common.NetWork
{
    /// <summary>
    /// 認証方法変更通知デリゲート
    /// </summary>
    /// <param name="authorizationType">変更後認証方法</param>
    public delegate void AuthenticMethodChangedDelegate(RequestSettings.AuthenticMethodType authorizationType);

    /// <summary>
    /// 接続時のリクエスト設定
    /// </summary>
    public class RequestSettings
    {
        /// <summary>
        /// 認証方法タイプ (DIGEST_UNCOMMON = まだ分からない: カメラの要求に従う)
        /// </summary>
        public enum AuthenticMethodType
        {
            DIGEST_UNCOMMON,
            NONE,
            BASIC,
            DIGEST,
        }

        /// <summary>
        /// 最初の要求から認証情報を送るかどうか
        /// </summary>
        public bool PreAuthenticate { get; set; }

        /// <summary>
        /// Cameraの認証方法
        /// </summary>
        public AuthenticMethodType AuthenticMethodForCamera { get; set; }

        /// <summary>
        /// Proxyの認証方法
        /// </summary>
        public AuthenticMethodType AuthenticMethodForProxy { get; set; }
    }
}
