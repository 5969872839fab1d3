/*
 * Asks the camera for SD card status over HTTP with the cgi-bin/cardctrl?i=1 command and turns the
 * reply into an SDCardInformation. StartControlSDCard fills in the last camera and proxy
 * authentication methods reported by the base class and starts a BackgroundWorker. The worker
 * connects, reads "key value" lines until ReadLine returns an empty string, and fills only the
 * fields whose keys it recognises. The completion handler then passes either the error to Except
 * or the result to ControlSDCardCompleted. Only one request per instance can run at a time.
 */
using System.ComponentModel;
using System;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Network.CardCtrl
{
    /// <summary>
    /// SDカード制御処理クラス cardctrlに対応
    /// </summary>
    public class ControlSDCard : HttpProtocol
    {
        /// <summary>
        /// SDカード制御完了処理デリゲート
        /// </summary>
        /// <param name="sdCardInformation">SDカード情報</param>
        /// <returns>なし</returns>
        public delegate void ControlSDCardCompletedDelegate(SDCardInformation sdCardInformation);
        /// <summary>
        /// SDカード制御完了処理デリゲートのハンドラ
        /// </summary>
        public ControlSDCardCompletedDelegate ControlSDCardCompleted;

        /// <summary>
        /// Cameraの認証方法タイプ
        /// </summary>
        private RequestSettings.AuthenticMethodType cameraAuthenticMethod = RequestSettings.AuthenticMethodType.DIGEST_UNCOMMON;

        /// <summary>
        /// Proxyの認証方法タイプ
        /// </summary>
        private RequestSettings.AuthenticMethodType proxyAuthenticMethod = RequestSettings.AuthenticMethodType.DIGEST_UNCOMMON;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectionData">接続情報</param>
        /// <returns>無し</returns>
        public ControlSDCard(ConnectionData connectionData)
            : base(connectionData)
        {
            // 認証方法変更通知
            base.CameraAuthenticMethodChanged += new AuthenticMethodChangedDelegate(this.CameraAuthenticMethodChanged);
            // These subscriptions keep cameraAuthenticMethod and proxyAuthenticMethod in step with
            // what the base class reports, so each later request starts with the latest methods
            // instead of the DIGEST_UNCOMMON defaults.
            base.ProxyAuthenticMethodChanged += new AuthenticMethodChangedDelegate(this.ProxyAuthenticMethodChanged);
        }

        /// <summary>
        /// Cameraの認証方法変更通知
        /// </summary>
        /// <param name="authorizationType">変更後認証方法</param>
        /// <returns>無し</returns>
        private void CameraAuthenticMethodChanged(RequestSettings.AuthenticMethodType authorizationType)
        {
            // Stored only; it takes effect on the next StartControlSDCard call, not on a request
            // that is already running.
            this.cameraAuthenticMethod = authorizationType;
        }

        /// <summary>
        /// Proxyの認証方法変更通知
        /// </summary>
        /// <param name="authorizationType">変更後認証方法</param>
        /// <returns>無し</returns>
        private void ProxyAuthenticMethodChanged(RequestSettings.AuthenticMethodType authorizationType)
        {
            // As with the camera method, a running request keeps the proxy method it started with.
            this.proxyAuthenticMethod = authorizationType;
        }

        /// <summary>
        /// SDカード情報取得
        /// </summary>
        /// <returns>処理成功かどうか</returns>
        public bool StartControlSDCard()
        {

          // Passing null makes the overload below create default RequestSettings.
          return StartControlSDCard(null);
        }

        /// <summary>
        /// SDカード情報取得
        /// </summary>
        /// <param name="requestSetting">接続時のリクエスト設定</param>
         /// <returns>処理成功かどうか</returns>
        public bool StartControlSDCard(RequestSettings requestSetting)
        {

            // 実行中チェック
            if ((this.backgroundWorker != null) && (this.backgroundWorker.IsBusy))
            {
                // A request is still running on this instance, so nothing is started and the
                // caller gets false; no completion or Except callback follows.
                return false;
            }

            if (requestSetting == null)
          {
            // A fresh settings object is created so the authentication methods can be set without
            // a null check.
            requestSetting = new RequestSettings();
          }
            // 認証方法を設定
            requestSetting.AuthenticMethodForCamera = this.cameraAuthenticMethod;
            // These assignments overwrite any authentication methods the caller put into
            // requestSetting with the ones tracked by this instance.
            requestSetting.AuthenticMethodForProxy = this.proxyAuthenticMethod;

            // Each call gets a new worker, so handlers attached to an earlier worker are never run
            // twice.
            this.backgroundWorker = new BackgroundWorker();
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.RecordVideoSDCardWorker);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.RecordVideoSDCardWorkerCompleted);
            // requestSetting travels to the worker as its argument and is read back from
            // args.Argument there.
            this.backgroundWorker.RunWorkerAsync(requestSetting);

            return true;
        }

        /// <summary>
        /// SDカード情報取得
        /// </summary>
        /// <param name="requestSetting">接続時のリクエスト設定</param>
        /// <returns>無し</returns>
        private void RecordVideoSDCardWorker(object sender, DoWorkEventArgs args)
        {
            // StartControlSDCard always passes a RequestSettings object here.
            RequestSettings requestSetting = args.Argument as RequestSettings;

            try
            {
                // SDカード情報取得コマンド送信
                if (this.Connect("cgi-bin/cardctrl?i=1", requestSetting == null ? new RequestSettings() : requestSetting))
                {
                    SDCardInformation sdCardInformation = new SDCardInformation();
                    string readLine = string.Empty;
                    string[] separete = { " " };
                    // The number of DirectoryList members (five) is the exact digit count an sdmi
                    // or sddr value must have.
                    int cardDirectoryLength = Enum.GetNames(typeof(SDCardInformation.DirectoryList)).Length;

                    // The reply is read line by line, and the first empty line ends the loop.
                    while (string.Empty != (readLine = this.ReadLine()))
                    {
                        // Splitting on spaces with empty entries removed turns "sdcc  1200" into
                        // ["sdcc","1200"]; a line with other than two tokens is skipped.
                        string[] param = readLine.Split(separete, StringSplitOptions.RemoveEmptyEntries);

                        // An unknown key falls through to default, and a value that does not parse
                        // leaves the field at its constructor default.
                        if (param.Length == 2)
                        {
                            int convertedParam = 0;

                            switch (param[0])
                            {
                                // SDカードの状態
                                case "sdst":
                                    if (int.TryParse(param[1], out convertedParam))
                                    {
                                        // The number maps through the enum order, so 0 is
                                        // NotInsert, 1 is Unmount and 2 is Mount.
                                        sdCardInformation.Status = (SDCardInformation.StatusList)convertedParam;
                                    }
                                    break;

                                // 動作中の内容
                                case "sdac":
                                    if (int.TryParse(param[1], out convertedParam))
                                    {
                                        sdCardInformation.OperatingState = (SDCardInformation.OperatingStateList)convertedParam;
                                    }
                                    break;

                                // SD カードにある蓄積ディレクトリの、画像管理情報ファイルのファイル状態
                                // カレンと順序の情報 0…正常　1…異常
                                case "sdmi":
                                    // Each digit holds the state of one directory in DirectoryList
                                    // order; "01000" gives Rec Normal, Upload Abnormal and Event,
                                    // Timer and Man Normal. The five fixed indices below depend on
                                    // DirectoryList having exactly five members.
                                    if ((param[1].Length == cardDirectoryLength) && int.TryParse(param[1], out convertedParam))
                                    {
                                        // A new array is created for each sdmi line, so a later
                                        // sdmi line replaces an earlier one completely.
                                        sdCardInformation.ImageManagementInfoStates = new SDCardInformation.ImageManagementInfoStateList[cardDirectoryLength];
                                        sdCardInformation.ImageManagementInfoStates[0] = (SDCardInformation.ImageManagementInfoStateList)int.Parse(param[1][0].ToString());
                                        sdCardInformation.ImageManagementInfoStates[1] = (SDCardInformation.ImageManagementInfoStateList)int.Parse(param[1][1].ToString());
                                        sdCardInformation.ImageManagementInfoStates[2] = (SDCardInformation.ImageManagementInfoStateList)int.Parse(param[1][2].ToString());
                                        sdCardInformation.ImageManagementInfoStates[3] = (SDCardInformation.ImageManagementInfoStateList)int.Parse(param[1][3].ToString());
                                        sdCardInformation.ImageManagementInfoStates[4] = (SDCardInformation.ImageManagementInfoStateList)int.Parse(param[1][4].ToString());
                                    }
                                    break;

                                // SD カードにある蓄積ディレクトリの、残数を減らせるか
                                // 0: 減らせる 1: 減らせない
                                case "sddr":
                                    // Same digit-per-directory layout as sdmi; for example "00010"
                                    // marks only the Timer directory as 1, PreservationImpossible.
                                    if ((param[1].Length == cardDirectoryLength) && int.TryParse(param[1], out convertedParam))
                                    {
                                        sdCardInformation.UsingStates = new SDCardInformation.UsingStateList[cardDirectoryLength];
                                        sdCardInformation.UsingStates[0] = (SDCardInformation.UsingStateList)int.Parse(param[1][0].ToString());
                                        sdCardInformation.UsingStates[1] = (SDCardInformation.UsingStateList)int.Parse(param[1][1].ToString());
                                        sdCardInformation.UsingStates[2] = (SDCardInformation.UsingStateList)int.Parse(param[1][2].ToString());
                                        sdCardInformation.UsingStates[3] = (SDCardInformation.UsingStateList)int.Parse(param[1][3].ToString());
                                        sdCardInformation.UsingStates[4] = (SDCardInformation.UsingStateList)int.Parse(param[1][4].ToString());
                                    }
                                    break;

                                // SDカードの画像枚数
                                // サポートしてない機種は、指定しても 0 が返ってくる。
                                case "sdcc":
                                    // If sdcc never arrives, Capacity keeps the constructor value
                                    // int.MinValue, which is different from a reported 0.
                                    if (int.TryParse(param[1], out convertedParam))
                                    {
                                        sdCardInformation.Capacity = convertedParam;
                                    }
                                    break;

                                // SDカードの使用中の画像枚数
                                // サポートしてない機種は、指定しても 0 が返ってくる。
                                case "sduc":
                                    if (int.TryParse(param[1], out convertedParam))
                                    {
                                        // As with Capacity, a missing sduc line leaves Used at
                                        // int.MinValue.
                                        sdCardInformation.Used = convertedParam;
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }

                    // Result is set only when Connect succeeds; otherwise it stays null, and the
                    // completed handler passes null to ControlSDCardCompleted.
                    args.Result = sdCardInformation;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs after the reply is read and also when parsing or Connect throws, so the
                // connection is closed on both paths.
                this.Disconnect();
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context it was started from, so the
        /// callbacks below run on the UI thread when the request was started there.
        /// </summary>
        private void RecordVideoSDCardWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (args != null)
            {
                if (args.Error != null)
                {
                    if (this.Except != null)
                    {
                        // An exception thrown in the worker arrives here as args.Error, and
                        // ControlSDCardCompleted is not called for that request.
                        this.Except(args.Error);
                    }
                }
                else
                {
                    if (this.ControlSDCardCompleted != null)
                    {
                        // The argument can be null when the connection failed without an
                        // exception.
                        this.ControlSDCardCompleted(args.Result as SDCardInformation);
                    }
                }
            }
        }
    }
}
