/*
 * Runs the preset admin tool as a WPF application. The constructor picks the UI culture, starts a
 * WMI power-event watcher, and installs the process-wide HTTPS certificate check. Startup then
 * merges language resources, claims single-instance execution, and chooses a debug flow or
 * connects to the camera and shows MainPage, based on a registry launch mode. Error paths,
 * including those from background threads, end in ShowMessageAndDisabled. That method marshals to
 * the dispatcher, shows one message, and disables the window and connections through
 * ApplicationDisabled and CloseCameraServer. Exit saves the image size, closes connections, warns
 * about unsaved settings and releases the single-instance lock.
 */
using System;
using System.Deployment.Application;
using System.Management;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;

using Selnevel.Common;
using Selnevel.Common.Control;
using Selnevel.AdminTool.Preset;
using Selnevel.AdminTool.Preset.Tools;
using Selnevel.Common.Tools;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Selnevel.AdminTool.Preset {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        /// <summary>
        /// GetAncestor: 最上位のウィンドウを取得する
        /// </summary>
        private const int GA_ROOT = 2;
        /// <summary>
        /// WM_CLOSE メッセージ
        /// </summary>
        private const int WM_CLOSE = 0x0010;
        /// <summary>
        /// 指定ウィンドウの祖先ウィンドウを取得する
        /// </summary>
        [DllImport("user32", EntryPoint = "GetAncestor", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);
        /// <summary>
        /// ウィンドウにメッセージを送る
        /// </summary>
        [DllImport("user32", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        /// <summary>
        /// AdminSetMan, WVHttpMan and VideoImageMan are created together from one ConnectionData,
        /// only in user mode and only when a host name exists; until then they stay null.
        /// </summary>
        public AdminSetManager AdminSetMan { get; set; }
        public WVHttpManager WVHttpMan { get; set; }
        public VideoImage VideoImageMan { get; set; }
        /// <summary>
        /// Set when the first message is shown and never reset here, so only the first error after
        /// that point gets a dialog; later calls to ShowMessageAndDisabled do nothing.
        /// </summary>
        private bool isShowMessage = false;
        /// <summary>
        /// Becomes true when a browser-hosted app was loaded from a file, or once the user accepts
        /// a certificate; only then is acceptedCertificateHash compared in the certificate
        /// callback.
        /// </summary>
        private bool isSSLChecked = false;
        /// <summary>
        /// 接続を許可した証明書のハッシュ
        /// </summary>
        private string acceptedCertificateHash = null;
        /// <summary>
        /// 省電力モード・サスペンド検知用
        /// </summary>
        private ManagementEventWatcher powerModeChangedEventWatcher = null;
        /// <summary>
        /// Exclusive start control.
        /// </summary>
        private ExclusiveStartControl exclusiveStartControl = new ExclusiveStartControl();
        /// <summary>
        /// MessageBoxEx.
        /// </summary>
        public MessageBoxEx MsgBoxEx { get; set; }
        /// <summary>
        /// 接続を閉じているかどうか
        /// </summary>
        public bool IsDisconnecting=false;
        /// <summary>
        /// Get the check result.
        /// </summary>
        public bool IsSavedSetting { get; set; }
        /// <summary>
        /// 画像を表示するエリアのサイズ.
        /// </summary>
        private Size displayImageSize = new Size();
        /// <summary>
        /// Read-only here; callers change it through ChangeDisplayImageSize, and Application_Exit
        /// saves it for the next launch.
        /// </summary>
        public Size DisplayImageSize {
            get {
                return this.displayImageSize;
            }
        }
        /// <summary>
        /// Get camera type.
        /// </summary>
        public ConnectionData.CameraType CameraType {
            // Assigned only in user mode after a main window exists; otherwise it keeps the enum's
            // default value.
            get;
            private set;
        }
        /// <summary>
        /// VB Series Type.
        /// </summary>
        public ImageSizeForVBAdminTools.VideoSeriesType VideoSeries {
            get;
            set;
        }
        /// <summary>
        /// Constructor.
        /// VBAdminTool起動時に必ず呼び出される。
        /// </summary>
        public App() {
            // Set runtime for VBAdminTools(.Net lower version).
            if(CLRInfo.GetRuntimeMajorVersion() < 4) { LoadCRuntimeDLL.LoadDLL(); }

            // Default series applied before anything else; the public setter lets other code
            // change it later.
            this.VideoSeries = ImageSizeForVBAdminTools.VideoSeriesType.VB_1x0;
            #region ##### Set Language #####
            // Records whether the activation URI supplied a language, so the registry value serves
            // only as a fallback.
            bool isSetLanguage = false;
            try
            {
                // IsNetworkDeployed is false outside a ClickOnce launch. Any exception in this
                // block, such as GetCultureInfo rejecting an unknown name, is swallowed and leads
                // to the registry path.
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    string queryString = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    // A query such as "?lang=X" yields "X"; a missing or empty value leaves
                    // isSetLanguage false.
                    NameValueCollection queryParam = HttpUtility.ParseQueryString(queryString);
                    string language = queryParam.Get("lang");
                    if (!string.IsNullOrEmpty(language))
                    {
                        if (language.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase))
                        {
                            //zh-HKとかになった場合は、本処理に入らない。
                            language = ViewLanguage.ZH_HANS;
                        }
                        // Only the UI culture of the current thread changes, so resource lookup
                        // follows it but number and date formatting does not.
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(language);
                        isSetLanguage = true;
                    }
                }
            }
            catch { }

            if (!isSetLanguage)
            {
                // The registry fallback applies the same ZH to ZH_HANS mapping; a null or empty
                // value keeps the system UI culture.
                string language = LanguageModeOnRegistry.GetLanguageData();
                if (!string.IsNullOrEmpty(language))
                {
                    if (language.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase))
                    {
                        //zh-HKとかになった場合は、本処理に入らない。
                        language = ViewLanguage.ZH_HANS;
                    }
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(language);
                }
            }
            #endregion ##### Set Language #####

            #region ##### Create Common Message Dialog #####
            // Created before any message can be shown; its Caption is filled in Startup once the
            // resources are merged.
            this.MsgBoxEx = new MessageBoxEx();
            #endregion ##### Create Common Message Dialog #####

            #region ##### 省電力モード・サスペンド検知イベントハンドラ登録 #####

            // WMIを介して情報を取得する。
            WqlEventQuery pwq = new WqlEventQuery("Win32_PowerManagementEvent");
            powerModeChangedEventWatcher = new ManagementEventWatcher(pwq);
            // EventArrived is raised off the UI thread, so the handler depends on the dispatcher
            // marshalling inside ShowMessageAndDisabled and ApplicationDisabled.
            powerModeChangedEventWatcher.EventArrived += new EventArrivedEventHandler(SystemEvents_PowerModeChanged);

            // イベントを監視する。
            powerModeChangedEventWatcher.Start();
            #endregion ##### 省電力モード・サスペンド検知イベントハンドラ登録 #####

            //Set DefaultConnectionLimit.
            //MAX HTTP connections for each server.
            ServicePointManager.DefaultConnectionLimit = 16;

            #region ##### Set HTTPS Callback Handler #####
            // Process-wide: every HTTPS request made through ServicePointManager-based classes in
            // this process is validated by this callback.
            ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;
            #endregion ##### Set HTTPS Callback Handler #####


            #region ##### 設定変更チェック #####
            // Starts in the saved state; Application_Exit shows the unsaved-changes warning only
            // when this is false.
            this.IsSavedSetting = true;
            #endregion ##### 設定変更チェック #####

            // Restores the size that Application_Exit stored on the previous run.
            this.displayImageSize = ImageSizeForVBAdminTools.GetDisplayImageSize();

        }// Constructor.

        /// <summary>
        /// アプリケーション起動時の処理.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e) {
            #region ##### Set Window Registry #####
            WindowLayout.SetWindowOption();
            #endregion ##### Set Window Registry #####

            #region ##### SSLの自己署名証明書に対する事前確認チェック #####
            if (null != BrowserInteropHelper.Source) {
                // Source is null when the app is not browser-hosted, which leaves isSSLChecked
                // false. A file source only enables the hash comparison, and
                // acceptedCertificateHash is still null at this point.
                this.isSSLChecked = BrowserInteropHelper.Source.IsFile;
            }
            #endregion ##### SSLの自己署名証明書に対する事前確認チェック #####

            #region ##### Language Resource用の設定 #####
            // Tries the localized satellite resources first. On null it falls back to the embedded
            // XAML, first switching to English when the culture's two-letter code, such as "xx"
            // from "xx-YY", is not a supported one.
            ResourceDictionary setResource = ResourceLoader.LoadResource("preset.resources.dll", "PresetResources.baml");
            if (null != setResource) {
                this.Resources.MergedDictionaries.Add(setResource);
            } else {
                //サポート対象ディレクトリにないなら英語を指定する。
                if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(ViewLanguage.EN);
                }

                this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Preset;component/PresetResources.xaml") });
            }

            // Same fallback pattern for the common resources, without any culture change.
            setResource = ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
            if (null != setResource) {
                //VBがなかった場合はインストーラーでエラーになるので、エラーが出たらcommon.resource.dllそのものがないと判断し、プロジェクト内ファイルを使用する
                this.Resources.MergedDictionaries.Add(setResource);
            } else {
                this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml") });
            }
            #endregion ##### Language Resource用の設定 #####

            #region ##### Get Message Caption #####
            // Must follow the merging above, because FindResource throws when the key cannot be
            // found.
            this.MsgBoxEx.Caption = (string)FindResource("Other_ApplicationName");
            #endregion ##### Get Message Caption #####

            #region ##### Exclusive controll (Windows Style) #####
            // Start fails while another instance holds the lock; End in Application_Exit releases
            // it.
            if (this.exclusiveStartControl.Start()) {
                #region ##### Select Dialog Mode #####
                // The registry launch mode selects one of three flows; any value other than Debug
                // or Message runs user mode.
                LaunchModeOnRegistry.LaunchMode mode = LaunchModeOnRegistry.GetLaunchMode();
                switch (mode) {
                    case LaunchModeOnRegistry.LaunchMode.Debug:
                        #region ##### Debug mode #####
                        Version version = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                        this.MsgBoxEx.Show(version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString(), MessageBoxButton.OK, MessageBoxImage.None);
                        this.ApplicationDisabled();
                        break;
                        #endregion ##### Debug mode #####
                    case LaunchModeOnRegistry.LaunchMode.Message:
                        #region ##### Message debug mode #####
                        // Message mode lists the message control codes on a debug page and wires
                        // its ShowMessage event to PresetMessageBox.ShowMessage; it does nothing
                        // without a main window.
                        if ((null != this.MainWindow)) {
                            //SetMessageで使う制御コードの取得
                            string[] titleArr = null;
                            string[] bodyArr = null;
                            PresetMessageBox.GetMessageList(out titleArr, out bodyArr);

                            MessageDebugPage messageDebugPage = new MessageDebugPage(this.MsgBoxEx, titleArr, bodyArr);
                            messageDebugPage.ShowMessage += new MessageDebugPage.ShowMessageDelegate(PresetMessageBox.ShowMessage);
                            ((NavigationWindow)this.MainWindow).NavigationService.Navigate(messageDebugPage);
                        }
                        break;
                        #endregion ##### Message debug mode #####

                    default:
                        #region ##### User mode #####

                        #region ##### Camera connection #####
                        //Connection settings.
                        ConnectionData connDatas = new ConnectionData();
                        // An empty host name shows a warning and disables the app; the break skips
                        // creating the managers.
                        if (string.IsNullOrEmpty(connDatas.HostName)) {
                            //If it can't get the IP address, do following.
                            this.ShowMessageAndDisabled(PresetMessageBox.MessageCode.Warning_CouldNotConnect);
                            break;
                        }

                        //AdminSetManagerClass.
                        this.AdminSetMan = new AdminSetManager(connDatas);
                        //WVHttpMagager Initialize.
                        this.WVHttpMan = new WVHttpManager(connDatas);
                        //Image Size Initialize.
                        this.VideoImageMan = new VideoImage(connDatas);
                        #endregion ##### Camera connection #####

                        // The managers already exist here, so without a main window the connection
                        // is set up but no page is shown.
                        if ((null != this.MainWindow)) {
                            #region ##### Initialize Camera Server #####
                            this.CameraType = connDatas.CamType;

                            //Initialize MainPage.
                            MainPage mainPage = new MainPage();

                            //Set Title.
                            string mainWindowTitle = this.MsgBoxEx.Caption;
                            // For example, a caption "Tool" and a host "cam1" give the title "Tool
                            // - cam1".
                            mainWindowTitle += " - " + connDatas.HostNameForWindowTitle;
                            mainPage.WindowTitle = mainWindowTitle;

                            //Navigate to the main page.
                            ((NavigationWindow)this.MainWindow).NavigationService.Navigate(mainPage);
                            #endregion ##### Initialize Camera Server #####
                        }
                        break;
                        #endregion ##### User mode #####
                }
                #endregion ##### Select Dialog Mode #####
            } else {
                //If another instance is already running, do following.
                this.ShowMessageAndDisabled(PresetMessageBox.MessageCode.Warning_ConflictInSamePC);
            }
            #endregion ##### Exclusive controll (Windows Style) #####
        }// Application_Startup.

        /// <summary>
        /// アプリケーション終了時の処理.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Exit(object sender, ExitEventArgs e) {
            #region ##### Save image resolution size #####
            ImageSizeForVBAdminTools.SetDisplayImageSize(this.DisplayImageSize);
            #endregion ##### Save image resolution size #####

            #region ##### Finalize Camera Server #####
            // Stopped first so that no power event triggers CloseCameraServer while shutdown
            // closes the connections.
            powerModeChangedEventWatcher.Stop();
            this.CloseCameraServer();
            #endregion ##### Finalize Camera Server #####

            #region ##### Warning when a setting has changed #####
            // Shown after the connections are closed; it only informs the user and cannot cancel
            // the exit.
            if (!this.IsSavedSetting) { PresetMessageBox.ShowMessage(this.MsgBoxEx, PresetMessageBox.MessageCode.Warning_CloseWithoutSaving); }
            #endregion ##### Warning when a setting has changed #####

            #region ##### Exclusive Controll End #####
            exclusiveStartControl.End();
            #endregion ##### Exclusive Controll End #####
        }// Application_Exit.

        /// <summary>
        /// 省電力モードへの移行検知を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEvents_PowerModeChanged(object sender, EventArrivedEventArgs e) {
            // EventType comes from the Win32_PowerManagementEvent instance; values other than the
            // two handled below are ignored.
            int eventType = Convert.ToInt32(e.NewEvent.Properties["EventType"].Value);
            switch (eventType) {
                case 4:  // SUSPEND
                    // On suspend only the connections close and the window stays enabled; on
                    // resume the app is disabled and the user is told to restart.
                    this.CloseCameraServer();
                    break;

                case 7:  // RESTART
                    //復帰した際にアディミストレータで操作すると止まるので、再起動を促すメッセージを表示します
                    ShowMessageAndDisabled(PresetMessageBox.MessageCode.Warning_UrgedRestart);
                    break;
            }//switch ( eventType )
        }
        /// <summary>
        /// カメラサーバクローズ
        /// </summary>
        private void CloseCameraServer() {
            // Set first and never cleared in this method, so other code can see that a close has
            // begun.
            this.IsDisconnecting = true;

            //Close connections.
            if ((null != this.AdminSetMan)) {
                // AdminSetMan is not set to null, so each later call closes it again, while
                // WVHttpMan is nulled and shuts down only once.
                this.AdminSetMan.Close(true);
            }

            if ((null != this.WVHttpMan)) {
                // Both streams are stopped before the server connection is closed.
                this.WVHttpMan.StopGetCameraInformationStream();
                this.WVHttpMan.StopReceiveVideoStream();
                this.WVHttpMan.CloseCameraServer();
                this.WVHttpMan = null;
            }
        }

        /// <summary>
        /// 発生した例外を処理する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            // 通信エラー時はメッセージを表示します
            if (e.Exception is System.Net.WebException) {
                // Only Error_Other receives the full exception text as errorInfo.
                this.ShowMessageAndDisabled(PresetMessageBox.MessageCode.Error_Connection);
                // OutOfMemoryExceptionが発生した場合は、ユーザーに操作をさせず自動的に切断します。
                // ByteRangeWriter.GetStreamData(int dataSize) をご覧ください。
            } else if (e.Exception is System.OutOfMemoryException) {
                this.ShowMessageAndDisabled(PresetMessageBox.MessageCode.Error_OutOfMemory);
            } else {
                this.ShowMessageAndDisabled(PresetMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }

            // Marking the exception handled keeps the application running, left in the disabled
            // state instead.
            e.Handled = true;
        }
        //////////////////////////////////////////
        #region メッセージ表示

        /// <summary>
        /// メッセージを表示して通信を切断します。
        /// 主に、前画面で通信を切断した場合に使用します
        /// </summary>
        private delegate void ShowMessageAndDisabledDelegate(PresetMessageBox.MessageCode msgCode);
        /// <summary>
        /// メッセージを表示して通信を切断します。
        /// 主に、前画面で通信を切断した場合に使用します
        /// </summary>
        /// <param name="msgCode">表示するメッセージ</param>
        public void ShowMessageAndDisabled(PresetMessageBox.MessageCode msgCode) {
            this.ShowMessageAndDisabled(msgCode, null);
        }
        public void ShowMessageAndDisabled(PresetMessageBox.MessageCode msgCode, string errorInfo) {
            //別スレッドから呼び出し直す
            //Current スレッドが呼び出し元
            //別スレッドからInvokeを叩くと、叩かれた側の処理が実行される
            //ライブビュー取得の待ち受け側が叩かれた場合は待ち受け側スレッドで動くため問題ないがメイン画面でボタンのイベント処理から呼ばれる場合はメインスレッドで動く必要がある
            //背景スレッドから呼ばれた場合は問題なし
            if (this.Dispatcher.Thread.IsAlive && Thread.CurrentThread != this.Dispatcher.Thread && Thread.CurrentThread.IsBackground) {
                // Invoke runs synchronously on the UI thread, but only background threads take
                // this path; other non-UI threads run inline. The one-argument delegate drops
                // errorInfo on the marshalled call.
                this.Dispatcher.Invoke(new ShowMessageAndDisabledDelegate(ShowMessageAndDisabled), msgCode);
                return;
            }
            //Duplicated slip through.
            if (!this.isShowMessage) {
                // Set before disabling so that re-entrant calls made while the modal dialog is
                // open are dropped.
                this.isShowMessage = true;

                //ApplicationDisabled
                this.ApplicationDisabled();

                //Show message
                if ((null != this.MsgBoxEx)) {
                    if (null == errorInfo) {
                        PresetMessageBox.ShowMessage(this.MsgBoxEx, msgCode);
                    } else {
                        PresetMessageBox.ShowMessageWithErrorInfo(this.MsgBoxEx, msgCode, errorInfo);
                    }

                    // HideAll runs after the modal message returns, clearing any other dialogs of
                    // MsgBoxEx.
                    this.MsgBoxEx.HideAll();
                }

                #region IEがおとなしくならない？
                //Sometimes IE doesn't close, we finalize the process by force something wrong occur.
                if ((msgCode == PresetMessageBox.MessageCode.Error_Other
                    || msgCode == PresetMessageBox.MessageCode.Error_OutOfMemory
                    ) && null != this.MainWindow) {
                    //Finalize forcibly.
                    WindowInteropHelper hUtil = new WindowInteropHelper(this.MainWindow);
                    // For Error_Other and Error_OutOfMemory only, WM_CLOSE is posted to the root
                    // ancestor of the main window. PostMessage returns at once, so the close
                    // happens after this method returns.
                    IntPtr hwnd = GetAncestor(hUtil.Handle, GA_ROOT);//GA_ROOT: root window.
                    PostMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// Application disabled.
        /// </summary>
        public void ApplicationDisabled() {
            #region ##### ApplicationDisabled #####
            // Off the UI thread, with the dispatcher still alive, the call is re-run synchronously
            // on the UI thread. If the dispatcher thread has ended, the method runs on the
            // caller's thread.
            if (this.Dispatcher.Thread.IsAlive && this.Dispatcher.Thread != Thread.CurrentThread) {
                this.Dispatcher.Invoke(new Action(ApplicationDisabled));
                return;
            }
            if (null != this.powerModeChangedEventWatcher)
            {
                // Stops power events so that a later resume is not handled.
                this.powerModeChangedEventWatcher.Stop();
            }
            if ((null != this.MainWindow)) {
                // Disabling the window blocks all user input; hiding the video overlay applies
                // only when MainPage is the current content.
                this.MainWindow.IsEnabled = false;
                if (this.MainWindow.Content is MainPage)
                {
                    //オーバーレイ表示を表示されないようにする
                    ((MainPage)this.MainWindow.Content).Control_CommonControl_VideoCtrl.IsVisualizedImage = false;
                }
            }
            // Runs last, after the UI is disabled, so no control can act on a connection while it
            // closes.
            this.CloseCameraServer();
            #endregion ##### ApplicationDisabled #####
        }// ApplicationDisabled.

        #region ##### HTTPS Connection Check #####

        private bool OnRemoteCertificateValidationCallback(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors) {

            // 問題なければ元の処理を実行
            if (sslPolicyErrors == SslPolicyErrors.None) {
                // A certificate without policy errors is accepted without asking.
                return true;
            } else {
                // Without a certificate the hash is null: the user may still continue, but nothing
                // is remembered and the next request asks again.
                string certificateHash = (null != certificate) ? certificate.GetCertHashString() : null;
                if (this.isSSLChecked && null != certificateHash) {
                    // Passes silently only when the hash matches the one the user last accepted,
                    // compared ignoring case.
                    if (string.Equals(this.acceptedCertificateHash, certificateHash, StringComparison.OrdinalIgnoreCase)) {
                        return true;
                    }
                }
                // 続行するかどうかダイアログを表示
                bool accepted = MessageBoxResult.Yes == PresetMessageBox.ShowMessage(((App)Current).MsgBoxEx, PresetMessageBox.MessageCode.Error_ConnectionDestinationNotSafe);
                if (accepted && null != certificateHash) {
                    this.isSSLChecked = true;
                    // Only one hash is remembered; accepting a different certificate replaces the
                    // earlier one.
                    this.acceptedCertificateHash = certificateHash;
                }
                return accepted;
            }
        }

        #endregion ##### HTTPS Connection Check #####

        #region ##### Change Image Display Size Is The Main Window's Size Area #####

        public void ChangeDisplayImageSize(int width, int height) {
            // Stored without checks; Application_Exit saves this value.
            this.displayImageSize = new Size(width, height);
        }
        #endregion ##### Change Image Display Size Is The Main Window's Size Area #####
    }
}
