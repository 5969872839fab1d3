/*
 * Adds the SD card recording control request to the base WVHttpManager. Each call creates a new
 * RecordVideoSDCard, stamps the parameter with the manager's SessionID, copies in the completion
 * and exception handlers set on this manager, and starts the request asynchronously.
 */
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Network.WVHttp
{
    /// <summary>
    /// HTTPマネージャ管理クラス
    /// </summary>
    public class WVHttpManagerForAdminViewer : WVHttpManager
    {
        /// <summary>
        /// SDカード記録中映像の制御 control.cgi?e.1 完了ハンドラ
        /// </summary>
        public RecordVideoSDCard.RecordVideoSDCardCompletedDelegate RecordVideoSDCardCompleted { get; set; }

        // 例外発生ハンドラ SDカード記録中映像の制御 control.cgi?e.1
        public HttpProtocol.ExceptionDelegate RecordVideoSDCardExcept { get; set; }

        // コンストラクタ
        public WVHttpManagerForAdminViewer(ConnectionData connectionData)
            : base(connectionData, true)
        {
        }

        /// <summary>
        /// SDカード記録中映像の制御 control.cgi?e.1
        /// </summary>
        /// <param name="isSync">同期：true 非同期：false</param>
        /// <param name="recordVideoSDCardParameter">SDカード記録中映像制御パラメータ</param>
        /// <returns>処理成功かどうか</returns>
        public bool RecordVideoSDCard(bool isSync, RecordVideoSDCardParameter recordVideoSDCardParameter)
        {
            // The null request setting is replaced with default RequestSettings when the worker
            // connects.
            return this.RecordVideoSDCard(isSync, recordVideoSDCardParameter, null);
        }

        /// <summary>
        /// SDカード記録中映像の制御 control.cgi?e.1
        /// </summary>
        /// <param name="isSync">同期：true 非同期：false</param>
        /// <param name="requestSetting">接続時のリクエスト設定</param>
        /// <param name="recordVideoSDCardParameter">SDカード記録中映像制御</param>
        /// <returns>処理成功かどうか</returns>
        public bool RecordVideoSDCard(bool isSync, RecordVideoSDCardParameter recordVideoSDCardParameter, RequestSettings requestSetting)
        {
            // A new instance per call means one call never sees another as busy, and handlers set
            // afterwards on the manager do not reach requests already started.
            RecordVideoSDCard recordVideoSDCard = new RecordVideoSDCard(this.connectionData);

            // パラメータセット
            if (recordVideoSDCardParameter != null)
            {
                // This writes into the caller's object and replaces any SessionID it held; a null
                // parameter is passed on and the start call returns false.
                recordVideoSDCardParameter.SessionID = base.SessionID;
            }

            // 取得完了時の処理を登録
            recordVideoSDCard.RecordVideoSDCardCompleted = this.RecordVideoSDCardCompleted;

            // 例外発生時の処理を登録
            recordVideoSDCard.Except = this.RecordVideoSDCardExcept;

            // 処理開始
            return recordVideoSDCard.StartRecordVideoSDCard(recordVideoSDCardParameter, requestSetting);
        }
    }
}
