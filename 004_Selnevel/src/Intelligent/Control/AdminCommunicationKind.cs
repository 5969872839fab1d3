/*
 * Distinguishes the four admin communication operations: open, close, get and set.
 */
namespace Selnevel.Intelligent.Control
{
    /// <summary>
    /// アドミン通信の種類を表わす列挙型の定義を行う。
    /// </summary>
    public enum AdminCommunicationKind
    {
        Open,
        Close,
        Get,
        Set
    }
}
