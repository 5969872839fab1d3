/*
 * Sets up and tears down the WPF application that edits camera mask settings over a network
 * connection to a camera server. The constructor picks the UI culture from the deployment query
 * string or else the registry, then starts a power-event watcher and installs a process-wide
 * certificate check. Startup blocks a second instance on the same PC, then either opens a
 * message-check page, shows the version, or builds the AdminSetManager and WVHttpManager shared by
 * the pages and navigates to the main page. Every fatal path goes through ShowMessageAndShutdown,
 * which shows one message and then posts a close to the main window; Exit stops the camera streams
 * and releases the instance lock.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Windows;
using System.Threading;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Deployment.Application;
using System.Web;

using Selnevel.SXGATools.Common.NetWork;
using Selnevel.SXGATools.Common.NetWork.AdminSet;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using Selnevel.SXGATools.Common.Tools;
using Selnevel.SXGATools.Common.Control;

using System.Management;

namespace Selnevel.SXGATools.Mask
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
    public partial class App : Application
    {
        #region インポート

        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        #endregion

        #region 変数

        /// <summary>
        /// Set by the first ShowMessageAndShutdown call and never cleared, so later calls do
        /// nothing.
        /// </summary>
        private bool isShowMessage = false;         //メッセージが表示されているか
        /// <summary>
        /// When true, the certificate callback rejects failing certificates without asking the
        /// user.
        /// </summary>
        private bool isSSLChecked = false;          //SSL接続(https)不可の確認メッセージを出さないか
        /// <summary>
        /// Holds one hash only: accepting a different failing certificate replaces it, and
        /// declining leaves it unchanged.
        /// </summary>
        private string acceptedCertificateHash = null;  //SSL接続(https)不可を許可済みの証明書のハッシュ
        /// <summary>
        /// Set from the query string in the constructor and read only in Application_Startup.
        /// </summary>
        private bool isShowVersion = false;         //アプリケーションのバージョン表示オプションの有無

        /// <summary>
        /// Started in the constructor and stopped in Application_Exit.
        /// </summary>
        private ManagementEventWatcher powerModeChangedEventWatcher;	// 電源状態の変化を監視

        private ExclusiveStartControl exclusiveStartControl = new ExclusiveStartControl();  //同一PCからの多重起動を防ぐためのコントロール処理

        #endregion

        #region プロパティ

        /// <summary>
        /// Both managers stay null until Application_Startup finds a host name, so
        /// CloseCameraServer checks each for null.
        /// </summary>
        public AdminSetManager AdminSetMan { get; set; }                //管理者設定担当インスタンス
        public WVHttpManager WVHttpMan { get; set; }                    //カメラサーバ通信担当インスタンス
        public MessageBoxEx MsgBoxEx { get; set; }                      //拡張メッセージボックス機能

        /// <summary>
        /// Starts true so that closing before any change shows no unsaved-settings warning; pages
        /// are expected to update these three flags.
        /// </summary>
        public bool IsSavedSetting { get; set; }                        //設定保存されたか
        public bool IsSavedSettingOnce { get; set; }                    //1回でも設定保存されたことがあるか
        public bool IsRegisteredPanorama { get; set; }                  //パノラマ画像が登録されているか

        #endregion

        #region コンストラクタ

		/// <summary>
		/// Constructor
		/// </summary>
        public App()
        {
            // The C runtime DLL is loaded only when the running CLR's major version is below 4.
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }

            bool changeCurrentUICulture = false;
            try
            {
                // The query string is read only for network-deployed runs; a local run goes
                // straight to the registry fallback.
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    string relativeUrl = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    // For an activation query such as ?lang=ja-JP&version=1 this gives lang
                    // "ja-JP" and marks the version option.
                    NameValueCollection parsedQueryString = HttpUtility.ParseQueryString(relativeUrl);
                    string lang = parsedQueryString.Get("lang");
                    if (!string.IsNullOrEmpty(lang))
                    {
                        // An unknown culture name throws here, which skips the version check below
                        // and leaves changeCurrentUICulture false, so the registry value is tried
                        // instead.
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(lang);
                        changeCurrentUICulture = true;
                    }
                    // Any value counts, including an empty one as in version=, because only the
                    // presence of the key is tested.
                    isShowVersion = (parsedQueryString.Get("version") != null);
                }
            }
            catch
            {
                // Skip reading query string.
            }

            // The query-string language takes precedence; the registry setting applies only when
            // the query gave none or failed.
            if (!changeCurrentUICulture)
            {
                string languageMode = LanguageModeOnRegistry.GetLanguageData();
                if (!string.IsNullOrEmpty(languageMode))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(languageMode);
                }
            }

            // Created before the watcher and certificate callback are installed, since both can
            // lead to message boxes shown through it.
            this.MsgBoxEx = new MessageBoxEx();

            //スリープ開始前はカメラサーバのシャットダウンを実施し、復帰時にはメッセージ表示
            WqlEventQuery wqlEvent = new WqlEventQuery("Win32_PowerManagementEvent");
            powerModeChangedEventWatcher = new ManagementEventWatcher(wqlEvent);
            powerModeChangedEventWatcher.EventArrived += SystemEvents_PowerModeChanged;
            // Event handlers run on a watcher thread, not on the UI thread.
            powerModeChangedEventWatcher.Start();

            //Webサーバからのデータ取得するためのコネクション数の上限を設定
            ServicePointManager.DefaultConnectionLimit = 16;
            //接続先（カメラサーバ）の証明書検証時の処理を設定
            ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;
            
            // Sets the initial flag values; the exit messages depend on them.
            this.IsSavedSetting = true;
            this.IsSavedSettingOnce = false;
            this.IsRegisteredPanorama = false;
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 起動時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //完全未接続が発生した場合は、SSL接続不可を確認メッセージを出さない
            this.isSSLChecked = string.IsNullOrEmpty(XbapFTHelper.GetHostName());

            #region アプリケーション名の表示
            // If the resource is missing the caption stays at MessageBoxEx's default and startup
            // continues.
            try
            {
                this.MsgBoxEx.Caption = (string)this.FindResource("Other_ApplicationName");
            }
            catch
            {
            }
            #endregion

            #region 多重起動の防止
            // When Start returns false another instance is already running, so only the conflict
            // warning is shown before shutdown.
            if (this.exclusiveStartControl.Start())
            {
                ConnectionData con = new ConnectionData();

                // The EF_Series branch shows a page for checking each message code instead of the
                // normal editor.
                if (con.CamType == ConnectionData.CameraType.EF_Series)
                {
                    //メッセージ確認用のページを表示
                    if (MainWindow != null)
                    {
                        string[] messageCode;
                        string[] message;
                        MaskMessageBox.GetMessageList(out messageCode, out message);

                        MessageDebugPage msgDebugPage = new MessageDebugPage(this.MsgBoxEx, messageCode, message);
                        msgDebugPage.ShowMessage += MaskMessageBox.ShowMessage;
                        ((NavigationWindow)MainWindow).NavigationService.Navigate(msgDebugPage);
                    }
                }
                else
                {
                    if (this.isShowVersion)
                    {
                        //アプリケーションのバージョンを表示
                        Version version = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                        this.MsgBoxEx.Show(version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString(),
                                MessageBoxButton.OK, MessageBoxImage.None);
                        this.ApplicationShutdown();
                    }
                    else
                    {
                        //カメラに接続できない状態の確認
                        if (string.IsNullOrEmpty(con.HostName))
                        {
                            // An empty host name means no connection target was obtained, so the
                            // editor is never opened.
                            this.ShowMessageAndShutdown(MaskMessageBox.MessageCode.Warning_CouldNotConnect);
                        }
                        else
                        {
                            //接続情報の生成
                            this.AdminSetMan = new AdminSetManager(con);
                            // Both managers share the same ConnectionData; pages reach them
                            // through the application instance.
                            this.WVHttpMan = new WVHttpManager(con);

                            //メイン画面表示
                            if (MainWindow != null)
                            {
                                MainPage mainPage = new MainPage();
                                mainPage.Control_CommonControl_Camera.CamType = con.CamType;
                                // Pan and tilt control is enabled only for EZ_Series cameras.
                                mainPage.SetControlablePT(con.CamType == ConnectionData.CameraType.EZ_Series);

                                string windowTitle = this.MsgBoxEx.Caption;
                                windowTitle += " - " + con.HostNameForWindowTitle;
                                // A caption "Tool" and host "cam01" give the title "Tool - cam01".
                                mainPage.WindowTitle = windowTitle;

                                ((NavigationWindow)MainWindow).NavigationService.Navigate(mainPage);
                            }
                            else
                            {
                                // ApplicationShutdown posts nothing when MainWindow is null, so in
                                // this case only the message is shown.
                                this.ShowMessageAndShutdown(MaskMessageBox.MessageCode.Error_Other, "MainWindow is null.");
                            }
                        }
                    }
                }
            }
            else
            {
                this.ShowMessageAndShutdown(MaskMessageBox.MessageCode.Warning_ConflictInSamePC);
            }
            #endregion
        }

        /// <summary>
        /// プログラム終了時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // 電源状態の変化の監視を停止
            this.powerModeChangedEventWatcher.Stop();

            // Runs before the exit messages, so the camera streams are already closed while the
            // user reads them.
            this.CloseCameraServer();

            //設定保存が行われていない時の警告表示
            if (!this.IsSavedSetting)
            {
                // Shown when a page has cleared IsSavedSetting and no save followed.
                MaskMessageBox.ShowMessage(this.MsgBoxEx, MaskMessageBox.MessageCode.Warning_CloseWithoutSaving, null);
            }

            //パノラマ画像を登録するように推奨する表示
            if (this.IsSavedSettingOnce && this.IsRegisteredPanorama)
            {
                // Shown only when a save has happened at least once and IsRegisteredPanorama is
                // true.
                MaskMessageBox.ShowMessage(this.MsgBoxEx, MaskMessageBox.MessageCode.Information_RecommendCreatingPanorama, null);
            }

            //多重化制御かロックファイルの削除
            this.exclusiveStartControl.End();
        }

        /// <summary>
        /// 電源状態の変化時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEvents_PowerModeChanged(object sender, System.Management.EventArrivedEventArgs e)
        {
            // The EventType value is converted to an int for the switch; any other event type is
            // ignored.
            switch (Convert.ToInt32(e.NewEvent.Properties["EventType"].Value))
            {
                case 0x4:    // 「サスペンド開始」のイベント種別
                    // Called on the watcher thread, and the same cleanup runs again on exit, so it
                    // must tolerate repeated calls.
                    this.CloseCameraServer();
                    break;
                case 0x7:    // 「再開後」のイベント種別          
                    // Arrives from a background thread, so ShowMessageAndShutdown marshals it to
                    // the UI thread.
                    this.ShowMessageAndShutdown(MaskMessageBox.MessageCode.Warning_UrgedRestart);
                    break;
            }
        }

        /// <summary>
        /// カメラと接続しているサーバを閉じる処理
        /// </summary>
        private void CloseCameraServer()
        {
            if (this.AdminSetMan != null)
            {
                // Both checks allow cleanup before Startup created the managers or when it never
                // did.
                this.AdminSetMan.Close(true);
            }
            if (this.WVHttpMan != null)
            {
                // The streams are stopped before the camera server connection itself is closed.
                this.WVHttpMan.StopGetCameraInformationStream();
                this.WVHttpMan.StopReceiveVideoStream();
                this.WVHttpMan.CloseCameraServer();
            }
        }

        /// <summary>
        /// ページで処理されていない例外発生時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Network failures get a connection message, memory exhaustion its own message, and
            // anything else shows the full exception text.
            if (e.Exception is WebException)
            {
                this.ShowMessageAndShutdown(MaskMessageBox.MessageCode.Error_Connection);
            }
            else if (e.Exception is OutOfMemoryException)
            {
                this.ShowMessageAndShutdown(MaskMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
            {
                this.ShowMessageAndShutdown(MaskMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }

            // Marks the exception handled so WPF does not end the process before the message and
            // the posted close run.
            e.Handled = true;
        }

        /// <summary>
        /// Has only the message code, so a marshalled call always reaches the one-argument overload
        /// with null errorInfo.
        /// </summary>
        delegate void ShowMessageAndShutdownDelegate(MaskMessageBox.MessageCode msgCode);
        /// <summary>
        /// メッセージを表示してアプリケーション終了
        /// </summary>
        /// <param name="msgCode"></param>
        public void ShowMessageAndShutdown(MaskMessageBox.MessageCode msgCode)
        {
            // Passing null makes the message appear without extra error details.
            this.ShowMessageAndShutdown(msgCode, null);
        }

        /// <summary>
        /// メッセージを表示してアプリケーション終了
        /// </summary>
        /// <param name="msgCode"></param>
        /// <param name="errorInfo"></param>
        public void ShowMessageAndShutdown(MaskMessageBox.MessageCode msgCode, string errorInfo)
        {
            // Only a live dispatcher with a background caller is marshalled; Invoke blocks that
            // thread until the message is dismissed and the close is posted.
            if (this.Dispatcher.Thread.IsAlive && Thread.CurrentThread != this.Dispatcher.Thread && Thread.CurrentThread.IsBackground)
            {
                this.Dispatcher.Invoke(new ShowMessageAndShutdownDelegate(ShowMessageAndShutdown), msgCode);
            }
            else
            {
                // Only the first request shows a message; this avoids stacked dialogs when several
                // failures arrive together.
                if (!this.isShowMessage)
                {
                    this.isShowMessage = true;

                    if (MainWindow != null)
                    {
                        // Disabling the window stops user input while the modal message is up.
                        MainWindow.IsEnabled = false;
                    }
                    if (errorInfo != null)
                    {
                        MaskMessageBox.ShowMessageWithErrorInfo(this.MsgBoxEx, msgCode, errorInfo);
                    }
                    else
                    {
                        MaskMessageBox.ShowMessage(this.MsgBoxEx, msgCode, null);
                    }
                    // HideAll closes any other open boxes before the close request is posted.
                    this.MsgBoxEx.HideAll();
                    // The close is posted, so this returns before the window actually closes.
                    this.ApplicationShutdown();
                }
            }
        }

        /// <summary>
        /// アプリケーションの終了
        /// </summary>
        public void ApplicationShutdown()
        {
            //メインウィンドウにシャットダウン指示を出して、終了したい（Shutdown()だとプロセスが残ってしまうケースがあるため）
            if (MainWindow != null)
            {
                WindowInteropHelper wih = new WindowInteropHelper(MainWindow);
                // The close message goes to the ancestor of the main window handle, so the whole
                // hosting window closes.
                IntPtr hwnd = GetAncestor(wih.Handle, 2);
                // PostMessage is asynchronous; the message is handled after the current dispatcher
                // work ends.
                PostMessage(hwnd, 0x0010, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// リモート側の証明書の信用する旨の設定
        /// </summary>
        private bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // A certificate with no policy errors is accepted without further checks.
            if (sslPolicyErrors.Equals(SslPolicyErrors.None))
            {
                return true;
            }

            string certificateHash = (certificate != null) ? certificate.GetCertHashString() : null;
            string acceptedHash = this.acceptedCertificateHash;
            // Hashes are compared case-insensitively, so a previously accepted certificate
            // connects again without a second prompt.
            if (certificateHash != null && acceptedHash != null && string.Equals(certificateHash, acceptedHash, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Set at startup when XbapFTHelper reports no host name, which rejects any failing
            // certificate without asking.
            if (this.isSSLChecked)
            {
                return false;
            }

            // The connection is accepted only when the user answers Yes to the unsafe-destination
            // message.
            bool accepted = (MessageBoxResult.Yes == MaskMessageBox.ShowMessage(((App)Current).MsgBoxEx, MaskMessageBox.MessageCode.Error_ConnectionDestinationNotSafe, null));
            if (accepted && certificateHash != null)
            {
                // Only an accepted certificate with a hash is remembered; a declined one prompts
                // again on the next connection.
                this.acceptedCertificateHash = certificateHash;
            }
            return accepted;
        }
        #endregion
    }
}
