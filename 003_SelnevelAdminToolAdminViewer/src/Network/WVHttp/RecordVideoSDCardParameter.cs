/*
 * Holds the input and output of the control.cgi e.1 request: a session ID to send, and a recording
 * state that none leaves out of the command.
 */
namespace Selnevel.AdminTool.AdminViewer.Network.WVHttp
{
    /// <summary>
    /// SDカード記録中映像の制御パラメータクラス
    /// </summary>
    public class RecordVideoSDCardParameter
    {
        // オン・オフ
        public enum OnOff { none = -1, on, off }

        /// <summary>
        /// セッション管理情報
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// SDカード記録中映像制御
        /// </summary>
        public OnOff SDCardRecManual { get; set; }

        // コンストラクタ
        public RecordVideoSDCardParameter()
        {
            // An empty SessionID leaves the s= parameter out of the command.
            this.SessionID = string.Empty;
            // none leaves e.1 out of the command, and it is also what a reply without an e.1 line
            // reports.
            this.SDCardRecManual = OnOff.none;
        }
    }
}
