namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// Viewで使用する定数の内、 
    /// ユーザ登録・Admin・アドバイザーで
    /// 共通利用する定数を定義するクラス
    /// </summary>
    public static class ViewConstantCommon
    {
        /// <summary>
        /// 8ビット
        /// </summary>
        public const int OCTET = 8;
    }
}
