/*
 * Hosts the WPF application object for the panorama tool. The constructor picks the UI culture
 * from the deployment query string, or from the registry if that yields nothing. It then creates
 * the message box, starts a WMI power-event watcher, and installs a process-wide certificate
 * callback and connection limit. Startup enforces single-instance running, loads connection data,
 * and then either shows a page listing message names and texts or creates the AdminSet and WVHttp
 * managers and the main page. The managers, stored camera parameters and main window are shared
 * state that the exit, power and error handlers use to restore settings, close the camera server
 * and shut down through ShowMessageAndShutdown.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Navigation;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Threading;
using System.Management;
using System.Collections.Specialized;
using System.Dynamic;
using System.Globalization;

using Selnevel.SXGATools.Common.Tools;
using Selnevel.SXGATools.Common.NetWork;
using Selnevel.SXGATools.Common.NetWork.AdminSet;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using Selnevel.SXGATools.Common.Control;

namespace Selnevel.SXGATools.Panorama
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 接続先情報を格納します
        /// </summary>
        public ConnectionData ConnectData { get; set; }

        /// <summary>
        /// AdminSetマネージャオブジェクトを格納します
        /// </summary>
        public AdminSetManager AdminSetMan { get; set; }

        /// <summary>
        /// WVHttpマネージャオブジェクトを格納します
        /// </summary>
        public WVHttpManager WVHttpMan { get; set; }

        /// <summary>
        /// メッセージボックスオブジェクトを格納します
        /// </summary>
        public MessageBoxEx MsgBoxEx { get; set; }

        /// <summary>
        /// 登録を勧めるメッセージを表示するかを取得・設定します
        /// </summary>
        public bool IsShowRecommendRegisterPanoramaMsg { get; set; }
        /// <summary>
        /// 露出モード
        /// </summary>
        public PanoramaTake.PanoramaTakeParameter ExposureMode { get; set; }
        /// <summary>
        /// ホワイトバランスモード
        /// </summary>
        public PanoramaTake.PanoramaTakeParameter WhitebalanceMode { get; set; }
        /// <summary>
        /// フォーカスモード
        /// </summary>
        public PanoramaTake.PanoramaTakeParameter FocusMode { get; set; }

        /// <summary>
        /// Set by the first ShowMessageAndShutdown call that runs on the UI thread. Later calls see
        /// it true and do nothing, so several errors or power events produce only one message and
        /// one close request.
        /// </summary>
        private bool isShowMessage;
        /// <summary>
        /// Holds the user's answer to the latest certificate prompt. A prompt is skipped only while
        /// this is true and the incoming hash equals acceptedCertificateHash.
        /// </summary>
        private bool isSSLChecked;
        private string acceptedCertificateHash;
        /// <summary>
        /// Camera parameters captured by SetCamerSettingsToApp. While this stays null,
        /// ChangeCameraSettings sends nothing on exit.
        /// </summary>
        private ControlCameraParameter CtrlCameraParam;
        /// <summary>
        /// True when the activation query string has a "version" key with any value, for example
        /// "?version=1". Startup then shows the deployed version and closes instead of connecting.
        /// </summary>
        private bool isShowVersion;
        /// <summary>
        /// Start in Application_Startup returns false when another instance already holds it. End
        /// in Application_Exit releases it.
        /// </summary>
        private ExclusiveStartControl exclusiveStartControl = new ExclusiveStartControl();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public App()
        {
            /* .NET3.5環境用にランタイム情報の取得コードを入れる */
            if(CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }

            //「ネットワーク配置の場合」は言語モードをネットワークから取得し、
            //「ネットワーク配置でない場合」は言語モードをローカルのレジストリから取得する。

            //言語モードを設定するかどうかのフラグ
            bool isCurrentUICulture = false;

            // Any exception in this block, including an unrecognized lang name passed to
            // CreateSpecificCulture, is swallowed. It leaves isCurrentUICulture false, so the
            // registry lookup below still runs.
            try
            {
                //「ネットワーク配置の場合」は言語モードをネットワークから取得
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    string str = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.ActivationUri.Query;

                    // Example: the query "?lang=en-US&version=1" yields lang "en-US", which sets
                    // the UI culture, and a non-null "version", which sets isShowVersion.
                    NameValueCollection nvc = System.Web.HttpUtility.ParseQueryString(str);

                    string lang = nvc.Get("lang");
                    if (!String.IsNullOrEmpty(lang))
                    {
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(lang);
                        isCurrentUICulture = true;
                    }

                    //一時的（バージョンチェックのため）
                    isShowVersion = (nvc.Get("version") == null) ? false : true;
                }
            }
            catch
            {
                //なにもしない
            }


            //すでに取得しているかどうか
            if (!isCurrentUICulture)
            {
                //「ネットワーク配置でない場合」は言語モードをローカルのレジストリから取得
                String lang = LanguageModeOnRegistry.GetLanguageData();

                // A null or empty registry value leaves the thread's existing UI culture in place.
                if (!String.IsNullOrEmpty(lang))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(lang);
                }
            }
            //CurrentUICultureを使用するため、インスタンスの生成はここ

            MsgBoxEx = new MessageBoxEx();

            // PCの電源関連のイベントを監視する
            WqlEventQuery query = new WqlEventQuery("Win32_PowerManagementEvent");
            // The watcher stays running until Application_Exit stops it. EventArrived is raised on
            // a non-UI thread, which is why ShowMessageAndShutdown marshals calls back to the
            // dispatcher.
            powerModeChangedEventWatcher = new ManagementEventWatcher(query);
            powerModeChangedEventWatcher.EventArrived += new EventArrivedEventHandler(SystemEvents_PowerModeChanged);
            powerModeChangedEventWatcher.Start();
            // Raises the per-host limit on concurrent HttpWebRequest connections for the whole
            // process. Several requests to the same camera host can then be open at once instead
            // of queuing.
            ServicePointManager.DefaultConnectionLimit = 16;
            // Process-wide: HTTPS connections made through ServicePointManager-based classes are
            // validated by OnRemoteCertificateValidationCallback, not only those of this class.
            ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;
            this.IsShowRecommendRegisterPanoramaMsg=false;
        }

        #region DLLImport
        /// <summary>
        /// Used only by ApplicationShutdown to get from MainWindow's handle to an ancestor window.
        /// </summary>
        [DllImport("User32")]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        /// <summary>
        /// PostMessage queues the message and returns without waiting for it to be handled.
        /// </summary>
        [DllImport("User32", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        #endregion


        #region App Delegate Methods

        /// <summary>
        /// アプリケーション起動時に発生します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // If the resource is missing, the exception is ignored and Caption keeps its
                // previous value. The window title below is built from whatever Caption holds.
                MsgBoxEx.Caption = (string)FindResource("Other_ApplicationName");
            }
            catch { }

            // A false result means another instance is running, so control goes to the conflict
            // warning in the else branch.
            if (exclusiveStartControl.Start())
            {
                // 共通設定の読み込み
                ConnectData = new ConnectionData();
                // No managers are created for this camera type. On exit, ChangeCameraSettings and
                // CloseCameraServer therefore find null managers and send nothing.
                if (ConnectData.CamType == ConnectionData.CameraType.V6_D70)
                {
                    // メッセージ確認用のページを表示する
                    if (MainWindow != null)
                    {
                        string[] messageNames = null;
                        string[] messageTexts = null;
                        // GetMessageList fills both arrays, which are handed to the page with the
                        // message box. The page's ShowMessage event is forwarded to
                        // PanoramaMessageBox.ShowMessage, so the page can display any listed
                        // message.
                        PanoramaMessageBox.GetMessageList(out messageNames, out messageTexts);
                        MessageDebugPage debugPage = new MessageDebugPage(MsgBoxEx, messageNames, messageTexts);
                        debugPage.ShowMessage += new MessageDebugPage.ShowMessageDelegate(PanoramaMessageBox.ShowMessage);
                        ((NavigationWindow)MainWindow).NavigationService.Navigate(debugPage);
                        return;
                    }
                }
                else
                {
                    if (isShowVersion)
                    {
                        // 開発時用
                        // アプリケーションバージョンメッセージを表示して終了する
                        Version ver = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion;
                        MsgBoxEx.Show(ver.Major + "." + ver.Minor + "." + ver.Build + "." + ver.Revision, MessageBoxButton.OK, MessageBoxImage.None);
                        ApplicationShutdown();
                        return;
                    }

                    // Checked before the managers are constructed, so a missing host name never
                    // creates a connection object.
                    if (String.IsNullOrEmpty(ConnectData.HostName))
                    {
                        // 接続先が指定されていなければ終了する
                        ShowMessageAndShutdown(PanoramaMessageBox.MessageCode.Warning_CouldNotConnect);
                        return;
                    }

                    // マネージャを生成
                    AdminSetMan = new AdminSetManager(ConnectData);
                    // Both managers are built from the same ConnectionData instance. The exit,
                    // suspend and restore paths reach the camera only through these two
                    // properties.
                    WVHttpMan = new WVHttpManager(ConnectData);

                    if (MainWindow != null)
                    {
                        MainPage mainPage = new MainPage();
                        String windowTitle = MsgBoxEx.Caption;
                        // Example: Caption "Panorama" and HostNameForWindowTitle "cam1" give the
                        // title "Panorama - cam1".
                        windowTitle += " - " + ConnectData.HostNameForWindowTitle;
                        mainPage.WindowTitle = windowTitle;
                        ((NavigationWindow)MainWindow).NavigationService.Navigate(mainPage);
                        return;
                    }

                    // 何らかの原因でメインウィンドウを生成していない
                    ShowMessageAndShutdown(PanoramaMessageBox.MessageCode.Error_Other, "MainWindow is null.");
                    return;
                }
            }
            else
            {
                // すでにパノラマビューアが起動している
                ShowMessageAndShutdown(PanoramaMessageBox.MessageCode.Warning_ConflictInSamePC);
            }
        }

        /// <summary>
        /// アプリケーション終了時に発生します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // PowerModeChangedイベントの監視を終了する
            powerModeChangedEventWatcher.Stop();

            // カメラ設定をアプリ開始時の値に戻す
            ChangeCameraSettings();
            // カメラサーバを終了する
            CloseCameraServer();
            //登録を勧めているかを確認
            if (IsShowRecommendRegisterPanoramaMsg)
            {
                // 登録を勧めるメッセージを表示する
                PanoramaMessageBox.ShowMessage(MsgBoxEx, PanoramaMessageBox.MessageCode.Warning_CloseWithoutSaving);
            }

            // 二重起動防止処理の終了
            exclusiveStartControl.End();
        }

        #endregion

        #region EventMethods

        /// <summary>
        /// システムの電源の状態を監視します
        /// サスペンド時はカメラサーバを終了し、復帰時は再起動を促すメッセージを表示して終了します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEvents_PowerModeChanged(object sender, EventArrivedEventArgs e)
        {
            // EventType is read from the WMI event and converted to int. Only 4 and 7 are handled;
            // every other value is ignored. This runs on the watcher's thread, not the UI thread.
            switch (Convert.ToInt32(e.NewEvent.Properties["EventType"].Value))
            {
                // Only closes the camera connections; the application keeps running.
                case 4:
                    // Suspend
                    CloseCameraServer();
                    break;
                case 7:
                    // 再起動を促す
                    ShowMessageAndShutdown(PanoramaMessageBox.MessageCode.Warning_UrgedRestart);
                    break;
            }
        }

        /// <summary>
        /// カメラサーバを終了します
        /// </summary>
        private void CloseCameraServer()
        {
            // The null checks let this run before a connection exists, after the message-page
            // branch, or after an early shutdown; in each of those cases no manager is touched.
            if (AdminSetMan != null)
            {
                AdminSetMan.Close(true);
            }
            if (WVHttpMan != null)
            {
                //画像受け取りスレッドを終了させる
                WVHttpMan.StopGetCameraInformationStream();
                WVHttpMan.CloseCameraServer();
            }
        }
        #endregion

        #region カメラ設定
        /// <summary>
        /// カメラ設定を取得し、撮影終了時に設定を戻すようにメンバ変数へコントロールカメラの情報を設定します
        /// </summary>
        public void SetCamerSettingsToApp(CameraSetting cameraSetting)
        {
            // A null cameraSetting yields null, which clears any earlier snapshot so that nothing
            // is restored on exit.
            CtrlCameraParam = SetControlCameraParameter(cameraSetting);
        }

        /// <summary>
        /// Converts string-valued camera settings into a ControlCameraParameter. Example: exp
        /// "manual" with meShutter "10", meIris "", meGain "3" sets Exposure MANUAL, MESS 10 and
        /// MEGain 3, and leaves MEIris at its default.
        /// </summary>
        public ControlCameraParameter SetControlCameraParameter(CameraSetting cameraSetting)
        {
            if (cameraSetting == null)
            {
                return null;
            }

            ControlCameraParameter controlCameraSetting = new ControlCameraParameter();

            // 露出
            switch (cameraSetting.exp)
            {
                // Exposure is mapped without consulting ExposureMode. An exp string not listed
                // here leaves Exposure at its default value.
                case "auto":
                    controlCameraSetting.Exposure = ControlCameraParameter.ExposureMode.AUTO;
                    break;
                case "flickerfree":
                    controlCameraSetting.Exposure = ControlCameraParameter.ExposureMode.FLICKERFREE;
                    break;
                case "tv":
                    controlCameraSetting.Exposure = ControlCameraParameter.ExposureMode.TV;
                    break;
                case "manual":
                    controlCameraSetting.Exposure = ControlCameraParameter.ExposureMode.MANUAL;
                    // Each manual value is parsed only when it is non-empty. int.Parse throws
                    // FormatException on non-numeric text, and that exception reaches the caller.
                    if (cameraSetting.meShutter != string.Empty)
                    {
                        controlCameraSetting.MESS = int.Parse(cameraSetting.meShutter);
                    }
                    if (cameraSetting.meIris != string.Empty)
                    {
                        controlCameraSetting.MEIris = int.Parse(cameraSetting.meIris);
                    }
                    if (cameraSetting.meGain != string.Empty)
                    {
                        controlCameraSetting.MEGain = int.Parse(cameraSetting.meGain);
                    }
                    break;
            }

            // WB
            if (WhitebalanceMode == PanoramaTake.PanoramaTakeParameter.Manual)
            {
                // White balance is mapped only when WhitebalanceMode is Manual. Otherwise
                // WhiteBlance and the gains keep their defaults, and an unknown wb string has the
                // same effect.
                switch (cameraSetting.wb)
                {
                    case "auto":
                        controlCameraSetting.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.AUTO;
                        break;
                    case "fluorescent_h":
                        controlCameraSetting.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FLUORESCENT_H;
                        break;
                    case "fluorescent_l":
                        controlCameraSetting.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FLUORESCENT_L;
                        break;
                    case "fluorescent_w":
                        controlCameraSetting.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FLUORESCENT_W;
                        break;
                    case "halogen":
                        controlCameraSetting.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.HALOGEN;
                        break;
                    case "manual":
                        controlCameraSetting.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.MANUAL;
                        if (cameraSetting.wbValue != string.Empty)
                        {
                            // Example: "120-80" gives R gain 120 and B gain 80. "-80" sets only B
                            // gain 80. "120" or "1-2-3" do not split into exactly two parts, so
                            // neither gain is set.
                            string[] rbGain = cameraSetting.wbValue.Split(new char[] { '-' });
                            if (rbGain.Length == 2)
                            {
                                if (rbGain[0] != string.Empty)
                                {
                                    controlCameraSetting.WhiteBlanceRGain = int.Parse(rbGain[0]);
                                }
                                if (rbGain[1] != string.Empty)
                                {
                                    controlCameraSetting.WhiteBlanceBGain = int.Parse(rbGain[1]);
                                }
                            }
                        }
                        break;
                    case "mercury":
                        controlCameraSetting.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.MERCURY;
                        break;
                    case "sodium":
                        controlCameraSetting.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.SODIUM;
                        break;
                }
            }

            // FOCUS
            if (FocusMode == PanoramaTake.PanoramaTakeParameter.Manual)
            {
                // Gated by FocusMode like white balance. Any focus string other than "auto" or
                // "infinity", including an empty one, is treated as FIXED.
                if (cameraSetting.focus == "auto")
                {
                    controlCameraSetting.Focus = ControlCameraParameter.FocusMode.AUTO;
                }
                else if (cameraSetting.focus == "infinity")
                {
                    controlCameraSetting.Focus = ControlCameraParameter.FocusMode.INFINITY;
                }
                else
                {
                    controlCameraSetting.Focus = ControlCameraParameter.FocusMode.FIXED;
                    // focusValue is parsed only when non-empty. With focus "fixed" and focusValue
                    // "", the mode is FIXED but FocusValue keeps its default.
                    if (cameraSetting.focusValue != String.Empty)
                    {
                        controlCameraSetting.FocusValue = int.Parse(cameraSetting.focusValue);
                    }
                }
            }

            // シェード
            if (cameraSetting.Shade == "on")
            {
                // Any Shade value other than exactly "on" leaves Shade at its default.
                controlCameraSetting.Shade = ControlCameraParameter.OnOff.ON;
            }

            // Pan, tilt and zoom are copied regardless of any mode property.
            controlCameraSetting.Pan  = cameraSetting.Pan;
            controlCameraSetting.Tilt = cameraSetting.Tilt;
            controlCameraSetting.Zoom = cameraSetting.Zoom;

            return controlCameraSetting;
        }

        /// <summary>
        /// カメラ設定をアプリ開始時の値に戻します
        /// </summary>
        private void ChangeCameraSettings()
        {
            // カメラ設定情報がセットされていなければ戻さない
            if (CtrlCameraParam != null && WVHttpMan != null)
            {
                // Needs both a stored snapshot and a WVHttp manager. Runs from Application_Exit
                // before CloseCameraServer, so the restore request is sent while the manager is
                // still open.
                WVHttpMan.ControlCamera(true, CtrlCameraParam);
            }
        }

        #endregion

        #region Global exception handler

        /// <summary>
        /// 未ハンドルの例外が発生したときのハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Maps the exception type to a message code. Only the catch-all case passes the
            // exception text as extra error information.
            if (e.Exception is WebException)
            {
                ShowMessageAndShutdown(PanoramaMessageBox.MessageCode.Error_Connection);
            }
            else if (e.Exception is OutOfMemoryException)
            {
                ShowMessageAndShutdown(PanoramaMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
            {
                ShowMessageAndShutdown(PanoramaMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }

            // Marking the exception handled stops WPF's default termination. The application
            // instead closes through the close request posted by ShowMessageAndShutdown.
            e.Handled = true;
        }

        #endregion

        #region Util Methods

        /// <summary>
        /// メッセージを表示します
        /// </summary>
        /// <param name="msgCode"></param>
        public void ShowMessageAndShutdown(PanoramaMessageBox.MessageCode msgCode)
        {
            // Passing null selects the plain message, without error details.
            ShowMessageAndShutdown(msgCode, null);
        }

        /// <summary>
        /// Matches the one-parameter overload. A call marshalled through it therefore reaches the
        /// UI thread without errorInfo.
        /// </summary>
        private delegate void ShowMessageAndShutdownDelegate(PanoramaMessageBox.MessageCode msgCode);
        

        /// <summary>
        /// メッセージを表示します
        /// </summary>
        /// <param name="msgCode"></param>
        /// <param name="errorInfo"></param>
        public void ShowMessageAndShutdown(PanoramaMessageBox.MessageCode msgCode, string errorInfo)
        {
            // Marshals only when the UI thread is alive, the caller is a different thread, and
            // that thread is a background thread. Invoke blocks the caller until the UI thread has
            // shown the message and posted the close request.
            if (this.Dispatcher.Thread.IsAlive && Thread.CurrentThread != this.Dispatcher.Thread && Thread.CurrentThread.IsBackground)
            {
                // unhandled な Exception は非 UI スレッドから発生するので、 UI スレッドにして
                // でないと MsgBoxEx の様に UI コントロールを生成するダイアログが正しくハンドルが出来ない。
                // そのため、一旦 UI スレッドに制御を移して再度 UI コントロールを生成する
                this.Dispatcher.Invoke(new ShowMessageAndShutdownDelegate(this.ShowMessageAndShutdown), msgCode);
                return;
            }

            // Not reset afterwards, so the application shows at most one shutdown message in its
            // lifetime.
            if (!isShowMessage)
            {
                isShowMessage = true;
                // メインウィンドウのみを無効にする
                if (MainWindow != null)
                {
                    // Disabled so that the pages cannot be used while the message is open and the
                    // close request is pending.
                    MainWindow.IsEnabled = false;
                }

                // メッセージを表示する
                if (errorInfo == null)
                {
                    PanoramaMessageBox.ShowMessage(this.MsgBoxEx, msgCode);
                }
                else
                {
                    PanoramaMessageBox.ShowMessageWithErrorInfo(this.MsgBoxEx, msgCode, errorInfo);
                }

                // Runs after the chosen message has returned, immediately before the close request
                // is posted.
                MsgBoxEx.HideAll();

                ApplicationShutdown();
            }
        }

        /// <summary>
        /// アプリケーションを終了します
        /// </summary>
        public void ApplicationShutdown()
        {
            // With no MainWindow nothing is posted and the application keeps running.
            if (MainWindow != null)
            {
                WindowInteropHelper windowHelper = new WindowInteropHelper(MainWindow);
                // GetAncestor is called with flag 2 on MainWindow's handle, and the close request
                // is posted to the window it returns.
                IntPtr hWnd = GetAncestor(windowHelper.Handle, 2);
                // Posting queues the request, so this method returns at once. The window closes
                // once its message loop handles the request, after the current handler finishes.
                PostMessage(hWnd, 0x0010, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// SSLサーバの証明書が安全性の低いものであるかを知らせるメッセージを表示
        /// サーバの証明書が安全であれば問い合わせを行わず実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            //サーバ証明書にに問題がない場合は処理を抜ける
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                // A certificate that passes the normal chain and name checks is accepted without
                // prompting.
                return true;
            }

            if (certificate == null)
            {
                // With policy errors but no certificate, there is no hash to compare or store, so
                // the connection is rejected without a prompt.
                return false;
            }

            //確認済みの証明書であれば処理を抜ける
            string certificateHash = certificate.GetCertHashString();
            // Example: the user accepts certificate A, and later requests with A pass here
            // silently. Certificate B then prompts; if declined, isSSLChecked becomes false, so A
            // prompts again next time although its hash is still stored.
            if (isSSLChecked == true && String.Equals(certificateHash, acceptedCertificateHash, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            //メッセージボックスを表示する。
            //Yes "このまま接続"、No "キャンセル"としているため
            isSSLChecked = (MessageBoxResult.Yes ==
                            PanoramaMessageBox.ShowMessage(((SXGATools.Panorama.App)App.Current).MsgBoxEx,
                            PanoramaMessageBox.MessageCode.Error_ConnectionDestinationNotSafe));

            // Only an accepted certificate replaces the stored hash. A refusal keeps the old hash
            // but, through isSSLChecked, disables the shortcut.
            if (isSSLChecked)
            {
                acceptedCertificateHash = certificateHash;
            }

            // The user's answer decides whether this connection proceeds.
            return isSSLChecked;
        }
        #endregion

        #region private member
        /// <summary>
        /// Created and started in the constructor and stopped in Application_Exit. Its events call
        /// SystemEvents_PowerModeChanged.
        /// </summary>
        private ManagementEventWatcher powerModeChangedEventWatcher;
        #endregion
    }
}
