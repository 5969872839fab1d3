/*
 * APP0 marker check outcomes: success, VOD still initializing, parse error or unknown error.
 */
namespace Selnevel.Intelligent.Image
{
    /// <summary>
    /// APP0マーカのチェック結果を表す列挙型。
    /// </summary>
    public enum CheckAPP0Result
    {
        Success,
        VodInitializing,
        ParseError,
        UnknownError,
    }
}
