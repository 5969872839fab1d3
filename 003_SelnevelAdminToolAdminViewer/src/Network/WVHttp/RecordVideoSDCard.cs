/*
 * Sends the control.cgi e.1 command, which reads or switches SD card recording of the current
 * video, and reports the resulting state. StartRecordVideoSDCard rejects a busy instance or a null
 * parameter, then runs a BackgroundWorker with the parameter and request settings packed into an
 * object array. The worker builds the query from the session ID and requested on/off value,
 * connects, and parses "e.1==value" or "e.1:=value" reply lines into a new
 * RecordVideoSDCardParameter. Completion goes to Except on error or to RecordVideoSDCardCompleted
 * otherwise.
 */
using System.ComponentModel;
using System;
using Selnevel.Common.NetWork;

namespace Selnevel.AdminTool.AdminViewer.Network.WVHttp
{
    /// <summary>
    /// SDカード記録中映像の制御 control.cgi?e.1にcgi対応した処理クラス
    /// </summary>
    public class RecordVideoSDCard : HttpProtocol
    {
        /// <summary>
        /// SDカード記録中映像の制御 control.cgi?e.1の完了処理デリゲート
        /// </summary>
        /// <param name="recordVideoSDCardParameter">SDカード記録中映像制御パラメータ</param>
        /// <returns>なし</returns>
        public delegate void RecordVideoSDCardCompletedDelegate(RecordVideoSDCardParameter recordVideoSDCardParameter);
        /// <summary>
        /// SDカード記録中映像の制御 control.cgi?e.1の完了処理デリゲートのハンドラ
        /// </summary>
        public RecordVideoSDCardCompletedDelegate RecordVideoSDCardCompleted;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectionData">接続情報</param>
        public RecordVideoSDCard(ConnectionData connectionData)
            : base(connectionData)
        {
        }

        /// <summary>
        /// SDカード記録中映像の制御 control.cgi?e.1
        /// </summary>
        /// <param name="recordVideoSDCardParameter">SDカード記録中映像制御パラメータ</param>
        /// <returns>処理成功かどうか</returns>
        public bool StartRecordVideoSDCard(RecordVideoSDCardParameter recordVideoSDCardParameter)
        {
            // 各パラメータ設定
            return this.StartRecordVideoSDCard(recordVideoSDCardParameter, null);
        }

        /// <summary>
        /// SDカード記録中映像の制御 control.cgi?e.1
        /// </summary>
        /// <param name="recordVideoSDCardParameter">SDカード記録中映像制御パラメータ</param>
        /// <param name="requestSetting">接続時のリクエスト設定</param>
        /// <returns>処理成功かどうか</returns>
        public bool StartRecordVideoSDCard(RecordVideoSDCardParameter recordVideoSDCardParameter, RequestSettings requestSetting)
        {
            // 実行中チェック
            if ((this.backgroundWorker != null) && (this.backgroundWorker.IsBusy))
            {
                // A request is still running on this instance, so nothing starts and no callback
                // follows for this call.
                return false;
            }

            // パラメータチェック
            if (recordVideoSDCardParameter == null)
            {
                // Without a parameter no command is built, so the call is refused before a worker
                // is created.
                return false;
            }

            this.backgroundWorker = new BackgroundWorker();
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.RecordVideoSDCardWorker);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.RecordVideoSDCardWorkerCompleted);
            // The parameter is placed at index 0 and the settings at index 1, and the worker
            // unpacks them in that order; the settings may be null.
            this.backgroundWorker.RunWorkerAsync(new object[] { recordVideoSDCardParameter, requestSetting });

            return true;
        }

        /// <summary>
        /// SDカード記録中映像の制御 control.cgi?e.1
        /// </summary>
        /// <param name="requestSetting">接続時のリクエスト設定</param>
        /// <returns>無し</returns>
        private void RecordVideoSDCardWorker(object sender, DoWorkEventArgs args)
        {
            object[] inputArgument = args.Argument as object[];

            // The parameter is used only to build the command; the reply is parsed into a separate
            // object.
            RecordVideoSDCardParameter recordVideoSDCardParameter = inputArgument[0] as RecordVideoSDCardParameter;
            RequestSettings requestSetting = inputArgument[1] as RequestSettings;

            try
            {
                // SDカード記録中映像の制御用コマンド送信
                if (this.Connect(this.GetCommandString(recordVideoSDCardParameter), requestSetting == null ? new RequestSettings() : requestSetting))
                {
                    // Starts with SDCardRecManual set to none, so a reply with no e.1 line reports
                    // none.
                    RecordVideoSDCardParameter recordVideoSDCard = new RecordVideoSDCardParameter();
                    string readLine = string.Empty;
                    // Both separators are accepted, so "e.1==on" and "e.1:=on" each split into
                    // ["e.1","on"].
                    string[] separete = { "==", ":=" };

                    while (string.Empty != (readLine = this.ReadLine()))
                    {
                        string[] param = readLine.Split(separete, StringSplitOptions.RemoveEmptyEntries);

                        // Only keys starting with "e.1" are read; when several match, the last one
                        // wins.
                        if ((param.Length == 2) && (param[0].StartsWith("e.1")))
                        {
                            // SDカード記録中映像制御
                            switch (param[1])
                            {
                                case "on":
                                // "on" and "1" mean on; any other value, including "off" and "0",
                                // is treated as off.
                                case "1":
                                    recordVideoSDCard.SDCardRecManual = RecordVideoSDCardParameter.OnOff.on;
                                    break;
                                default:
                                    recordVideoSDCard.SDCardRecManual = RecordVideoSDCardParameter.OnOff.off;
                                    break;
                            }
                        }
                    }

                    // Result stays null when Connect returns false, and the completed handler then
                    // passes null on.
                    args.Result = recordVideoSDCard;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The connection is closed after a normal read and also after an exception.
                this.Disconnect();
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the context it was started from; errors from the worker
        /// go to Except instead of the completion delegate.
        /// </summary>
        private void RecordVideoSDCardWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (args != null)
            {
                if (args.Error != null)
                {
                    if (this.Except != null)
                    {
                        this.Except(args.Error);
                    }
                }
                else
                {
                    if (this.RecordVideoSDCardCompleted != null)
                    {
                        this.RecordVideoSDCardCompleted(args.Result as RecordVideoSDCardParameter);
                    }
                }
            }
        }

        /// <summary>
        /// SDカード記録中映像の制御用コマンド作成
        /// </summary>
        /// <param name="recordVideoSDCardParameter">SDカード記録中映像制御パラメータ</param>
        /// <returns>パラメータを付与したcontrolコマンド</returns>
        private string GetCommandString(RecordVideoSDCardParameter recordVideoSDCardParameter)
        {
            // For SessionID "abc" and on the command becomes
            // "-wvhttp-01-/control.cgi?s=abc&e.1=on"; with no session and off it is
            // "-wvhttp-01-/control.cgi?e.1=off".
            string parameter = "-wvhttp-01-/control.cgi?";

            // Stays true until a parameter has been added, and decides whether the next one needs
            // a leading "&".
            bool isAddParam = true;

            if (recordVideoSDCardParameter != null)
            {
                // セッション管理情報
                if (!string.IsNullOrEmpty(recordVideoSDCardParameter.SessionID))
                {

                    parameter = parameter + "s=" + recordVideoSDCardParameter.SessionID;
                    isAddParam = false;
                }

                //SDカード記録中映像制御
                if (recordVideoSDCardParameter.SDCardRecManual != RecordVideoSDCardParameter.OnOff.none)
                {
                    if (!isAddParam)
                    {
                        parameter = parameter + "&";
                    }
                    isAddParam = false;

                    // The enum's name is written as the value, so on and off become "on" and
                    // "off".
                    parameter = parameter + "e.1=" + recordVideoSDCardParameter.SDCardRecManual;
                }

            }

            // With no session ID and none requested, the command ends at "?" and carries no
            // parameters.
            return parameter;
        }
    }
}
