/*
 * Sets up and shuts down a WPF application whose main page works with a camera connection. The
 * constructor runs first. It picks the UI culture from the activation URI's 'lang' query value, or
 * from the registry when that value is absent. It also starts a WMI power-event watcher, sets the
 * process-wide HTTP connection limit and certificate-validation callback, and loads the stored
 * display image size. Application_Startup then merges resource dictionaries and branches on the
 * registry launch mode: it shows the version, opens a message debug page, or builds one
 * ConnectionData that both communication managers and MainPage share. Unhandled dispatcher
 * exceptions go through ShowMessageAndShutdown, which marshals to the dispatcher thread and ends
 * in ApplicationShutdown posting a close message to the top-level window.
 */
using System;
using System.Collections.Specialized;
using System.Management;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;

using Selnevel.Common.Tools;
using Selnevel.Common.NetWork;
using Selnevel.Common.Control;

using Selnevel.Intelligent.Model;
using Selnevel.Intelligent.NetWork.AdminSet;
using Selnevel.Intelligent.NetWork.WVHttp;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        #region プロパティ

        // 通信プロパティ
        public IntelligentAdmin AdminManager
        { get; set; }

        // WVHTTP通信プロパティ
        public IntelligentWVHttp WVHttpManager
        { get; set; }

        // メッセージボックスプロパティ
        public MessageBoxEx MsgBoxEx
        { get; set; }

        // パラメータクラスプロパティ
        public IntelligentAllParameters AllParameters
        { get; set; }

        // 1重起動防止プロパティ
        private ExclusiveStartControl exclusiveStartControl = new ExclusiveStartControl();

        // 表示用画像サイズプロパティ
        private System.Windows.Size displayImageSize = new System.Windows.Size();
        /// <summary>
        /// Set in the constructor from ImageSizeForVBAdminTools, replaced only through
        /// ChangeDisplayImageSize, and written back by Application_Exit.
        /// </summary>
        public System.Windows.Size DisplayImageSize
        {
            get { return this.displayImageSize; }
        }

        // 接続情報プロパティ
        public ConnectionData ConnectionData
        { get; set; }

        // メッセージリスト
        private string[] messageList;
        /// <summary>
        /// Stays null until Application_Startup fills it through GetMessageList in console or
        /// normal launch mode; version mode leaves it null.
        /// </summary>
        public string[] MessageList { get { return this.messageList; } }

        // 通知状態リスト
        private string[] messageStatusList;
        /// <summary>
        /// Filled by the same GetMessageList call as MessageList, so the two arrays are always set
        /// together.
        /// </summary>
        public string[] MessageStatusList { get { return this.messageStatusList; } }

        // アプリケーション起動方法
        public LaunchModeOnRegistry.LaunchMode AppLaunchMode
        { get; set; }
        #endregion

        #region ローカル変数
        /// <summary>
        /// Latches on the first ShowMessageAndShutdown, so later error reports neither stack more
        /// dialogs nor request shutdown again.
        /// </summary>
        private bool isShowMessage = false;
        private bool isSSLChecked = false;
        /// <summary>
        /// Hash of the last server certificate the user accepted despite policy errors; a
        /// certificate with the same hash skips the prompt on later validations.
        /// </summary>
        private string acceptedCertificateHash = null;
        private ManagementEventWatcher powerModeChangedEventWatcher;
        /// <summary>
        /// Created only in the normal launch path, so it is null in version and console modes;
        /// handlers that can run at any time check it for null first.
        /// </summary>
        private MainPage mainPage;
        #endregion

        #region WinAPI
        /// <summary>
        /// Used only by ApplicationShutdown to find the top-level window and post it a close
        /// message.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern IntPtr GetAncestor(IntPtr hwnd, int flags);
        [DllImport("user32", CharSet = CharSet.Auto)]
        static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        #endregion

        #region 初期処理
        /// <summary>
        /// Runs before Application_Startup, so the UI culture chosen here is already in place when
        /// resource dictionaries and the caption are loaded there.
        /// </summary>
        public App()
        {
            // 言語設定を行ったかを確認する
            bool isLanguageSet = false;

            // CLRのメジャーバージョンが4未満の場合はCランタイムDLLを読み込む
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }

            // アドレスバーに記載された言語モード設定を取得し、アプリケーションに適用する
            try
            {
                // Without network deployment there is no activation URI, so only the registry
                // fallback below can set the culture.
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    string st = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    // A query without a lang key makes nv.Get return null, which leaves
                    // isLanguageSet false.
                    NameValueCollection nv = HttpUtility.ParseQueryString(st);
                    string language = nv.Get("lang");
                    if (!string.IsNullOrEmpty(language))
                    {
                        // The plain ZH code is replaced by ViewLanguage.ZH_HANS before the culture
                        // is built; the comparison ignores case.
                        if (language.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase))
                        {
                            language = ViewLanguage.ZH_HANS;
                        }
                        // GetCultureInfo throws for an unknown culture name; the empty catch then
                        // keeps the current UI culture and leaves isLanguageSet false, so the
                        // registry value still gets its turn.
                        Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(language);
                        isLanguageSet = true;
                    }
                }
            }
            catch { }

            // パラメータが取得できなかった時はWindowsのレジストリからの言語モード設定を取得し、アプリケーションに適用する
            try
            {
                // Skipped once the activation URI has supplied a language, so the URI setting
                // takes precedence over the registry.
                if (!isLanguageSet)
                {
                    // 言語モード設定を取得
                    string radioButtonSelect = LanguageModeOnRegistry.GetLanguageData();
                    if (!string.IsNullOrEmpty(radioButtonSelect))
                    {
                        if (radioButtonSelect.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase))
                        {
                            radioButtonSelect = ViewLanguage.ZH_HANS;
                        }

                        // アプリケーションのカルチャーに設定
                        Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(radioButtonSelect);
                    }
                }
            }
            catch { }

            // 通知メッセージ用クラスのインスタンスを生成
            MsgBoxEx = new MessageBoxEx();

            // 電力に関するイベントを取得するイベントハンドラを登録
            WqlEventQuery wqlEvent = new WqlEventQuery("Win32_PowerManagementEvent");
            // The watcher starts at once, so power events can arrive before Startup has created
            // mainPage; Application_Exit stops it.
            powerModeChangedEventWatcher = new ManagementEventWatcher(wqlEvent);
            powerModeChangedEventWatcher.EventArrived += new EventArrivedEventHandler(SystemEvents_PowerModeChanged);
            powerModeChangedEventWatcher.Start();

            // Default count of connection must be 16. If not, the system is slow in proportion to the number of image.
            ServicePointManager.DefaultConnectionLimit = 16;

            // Register confirmation for SSL from SSLPolicyErrors callback because warning dialog box appears when certificate check error occurs at no-connection.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);

            // 表示用画像サイズを取得する
            displayImageSize = ImageSizeForVBAdminTools.GetDisplayImageSize();
        }
        #endregion

        #region アプリケーションのイベント
        /// <summary>
        /// The registry launch mode decides the path: version display, message debug page, or
        /// normal start with connection and page setup.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // ウィンドウサイズ、スタートアップ位置、最大化ボタンの表示を設定する
            WindowLayout.SetWindowOption();

            // Record whether the application was launched from a local file.
            if (BrowserInteropHelper.Source != null)
            {
                // A launch source that is a local file sets isSSLChecked to true; any other source
                // leaves it false.
                isSSLChecked = BrowserInteropHelper.Source.IsFile;
            }

            // リソースファイルの読み込み
            System.Windows.ResourceDictionary res = ResourceLoader.LoadResource("intelligent.resources.dll", "IntelligentSettingToolResources.baml");
            // Prefers the dictionary loaded from the satellite assembly; on null it falls back to
            // the XAML built into the Intelligent assembly.
            if (res != null)
            {
                Resources.MergedDictionaries.Add(res);
            }
            else
            {
                // When no satellite dictionary is found and ViewLanguage.IsGlobalModelTwoLetter
                // rejects the current two-letter language code, the UI culture is switched to
                // ViewLanguage.EN before the built-in dictionary is merged.
                if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                {
                    Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(ViewLanguage.EN);
                }
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Intelligent;component/IntelligentSettingToolResources.xaml", UriKind.Absolute) });
            }

            // The common dictionary is merged after the application one; for a key defined in
            // both, WPF uses the later merged dictionary.
            res = ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
            if (res != null)
            {
                Resources.MergedDictionaries.Add(res);
            }
            else
            {
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml", UriKind.Absolute) });
            }

            // MsgBoxExクラスのCaptionにアプリケーション名を設定する。
            try
            {
                // FindResource throws when the key is missing from every merged dictionary, and
                // the catch then keeps the existing MsgBoxEx.Caption.
                this.MsgBoxEx.Caption = (string)FindResource("Other_ApplicationName");
            }
            catch { }

            // コマンドラインの起動パラメータを取得する
            AppLaunchMode = LaunchModeOnRegistry.GetLaunchMode();
            switch (AppLaunchMode)
            {
                case LaunchModeOnRegistry.LaunchMode.Version:
                    // 起動方法がバージョン表示の場合はバージョンを表示して終了
                    Version version = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion;
                    this.MsgBoxEx.Show(version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision
                        , System.Windows.MessageBoxButton.OK, MessageBoxImage.None);
                    ApplicationShutdown();
                    break;
                case LaunchModeOnRegistry.LaunchMode.Console:
                    // 起動方法がデバッグ表示の場合はデバッグ表示
                    if (MainWindow != null)
                    {
                        // メッセージリストを取得
                        IntelligentSettingToolMessageBox.GetMessageList(out this.messageList, out this.messageStatusList);

                        // The debug page gets the same MsgBoxEx and message arrays, and its
                        // ShowMessage event is wired directly to
                        // IntelligentSettingToolMessageBox.ShowMessage.
                        MessageDebugPage messageDebugPage = new MessageDebugPage(this.MsgBoxEx, this.messageList, this.messageStatusList);
                        messageDebugPage.ShowMessage += new MessageDebugPage.ShowMessageDelegate(IntelligentSettingToolMessageBox.ShowMessage);
                        ((NavigationWindow)this.MainWindow).NavigationService.Navigate(messageDebugPage);
                    }
                    break;
                // ConnectionData is created before both managers, which receive the same instance,
                // so MainPage and both protocols read connection details from one object.
                default:
                    // 起動方法が通常起動の場合
                    IntelligentSettingToolMessageBox.GetMessageList(out this.messageList, out this.messageStatusList);

                    // 接続情報クラスの初期化
                    this.ConnectionData = new ConnectionData();

                    // 通信クラス(Admin形式)の初期化
                    this.AdminManager = new IntelligentAdmin(this.ConnectionData);

                    // 通信クラス(WVHTTP形式)の初期化
                    this.WVHttpManager = new IntelligentWVHttp(this.ConnectionData);

                    if (MainWindow != null)
                    {
                        // exclusiveStartControl.Start() is called here and its result negated, so
                        // MainPage receives true when Start returns false; Application_Exit later
                        // calls End.
                        this.mainPage = new MainPage(!exclusiveStartControl.Start());

                        // 対象カメラのタイプ取得
                        IntelligentAllParameters.TargetCameraType = this.mainPage.Control_UserControl_Camera.CamType = ConnectionData.CamType;

                        // PTの操作可否を設定する
                        this.mainPage.SetControlablePT(IntelligentAllParameters.IsPTEnabled());

                        // 翻訳の条件分岐
                        IntelligentAdminTranslater.Initialize(ConnectionData.CamType);

                        // ウィンドウタイトルにホスト名を付加する
                        string str = this.MsgBoxEx.Caption;
                        // For example, caption "Tool" and host name "cam1" give the window title
                        // "Tool - cam1".
                        str += " - " + ConnectionData.HostNameForWindowTitle;
                        mainPage.WindowTitle = str;

                        ((NavigationWindow)this.MainWindow).NavigationService.Navigate(mainPage);
                    }
                    break;
            }
        }

        /// <summary>
        /// Matches the one-argument ShowMessageAndShutdown overload so that overload can be passed
        /// to Dispatcher.Invoke.
        /// </summary>
        private delegate void ShowMessageAndShutdownDelegate(IntelligentSettingToolMessageBox.MessageCode msgCode);

        /// <summary>
        /// A single catch covers every step, so an exception in an earlier step skips the later
        /// ones, including saving the image size and calling End.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // 電力に関するイベントを取得するイベントハンドラを解除
                powerModeChangedEventWatcher.Stop();

                // タイマスレッドの停止
                TerminateMainPage();

                // ルールが変更されていたら警告する
                bool isModified = false;
                // The unsaved-rules warning appears only when AllParameters and its RuleManager
                // both exist and IsModified returns true.
                if (this.AllParameters != null && this.AllParameters.RuleManager != null)
                {
                    isModified = this.AllParameters.RuleManager.IsModified();
                }
                if (isModified)
                {
                    IntelligentSettingToolMessageBox.ShowMessage(this.MsgBoxEx, IntelligentSettingToolMessageBox.MessageCode.Warning_CloseWithoutSaving);
                }

                // 表示用画像サイズを保存する
                ImageSizeForVBAdminTools.SetDisplayImageSize(DisplayImageSize);

                // 1重起動防止用Mutexの開放
                exclusiveStartControl.End();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// EventType is read from the Win32_PowerManagementEvent instance, and event types other
        /// than 4 and 7 are ignored. Suspend stops MainPage through Terminate; resume shows a
        /// restart warning on the page and disables the application.
        /// </summary>
        private void SystemEvents_PowerModeChanged(Object sender, EventArrivedEventArgs e)
        {
            switch (Convert.ToInt32(e.NewEvent.Properties["EventType"].Value))
            {
                case 4: // Suspend
                    TerminateMainPage();
                    break;
                case 7: // Resume
                    if (mainPage != null)
                    {
                        mainPage.ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_UrgedRestart);
                    }
                    break;
            }
        }

        private void TerminateMainPage()
        {
            if (mainPage != null)
            {
                mainPage.Terminate();
            }
        }

        /// <summary>
        /// WebException and OutOfMemoryException get their own message codes; any other exception
        /// passes its full text to the two-argument overload.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is WebException)
            {
                // Http通信エラー(通信未完了の場合を想定)の特殊ハンドリング
                ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Error_Connection);
            }
            else if (e.Exception is OutOfMemoryException)
            {
                // メモリ不足の特殊ハンドリング
                ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
            {
                // その他のエラー
                ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }
            // Marking the exception handled stops WPF from ending the process itself, which leaves
            // shutdown to ShowMessageAndShutdown.
            e.Handled = true;
        }

        public void ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode msgCode)
        {
            ShowMessageAndShutdown(msgCode, null);
        }

        public void ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode msgCode, String errorInfo)
        {
            // A call from another thread is marshalled synchronously with Dispatcher.Invoke
            // through the one-argument delegate, which carries only msgCode. If the dispatcher
            // thread has ended, the message is shown on the calling thread instead.
            if (this.Dispatcher.Thread.IsAlive && Thread.CurrentThread != this.Dispatcher.Thread)
            {
                this.Dispatcher.Invoke(new ShowMessageAndShutdownDelegate(ShowMessageAndShutdown), msgCode);
            }
            else
            {
                if (!isShowMessage)
                {
                    isShowMessage = true;

                    if (MainWindow != null)
                    {
                        // The main window is disabled while the message is open and shutdown is
                        // pending.
                        MainWindow.IsEnabled = false;
                    }
                    if (errorInfo == null)
                    {
                        IntelligentSettingToolMessageBox.ShowMessage(this.MsgBoxEx, msgCode);
                    }
                    else
                    {
                        IntelligentSettingToolMessageBox.ShowMessageWithErrorInfo(this.MsgBoxEx, msgCode, errorInfo);
                    }

                    // HideAll runs only after the message box has returned, just before shutdown
                    // is requested.
                    MsgBoxEx.HideAll();

                    ApplicationShutdown();
                }
            }
        }

        public void ApplicationShutdown()
        {
            try
            {
                // Re-enters itself on the dispatcher thread, so the window handle is read and the
                // close message posted from that thread.
                if (this.Dispatcher.Thread != Thread.CurrentThread)
                {
                    this.Dispatcher.Invoke(new Action(ApplicationShutdown));
                }
                else
                {
                    //Must Close via WM_CLOSE on main window.
                    if (MainWindow != null)
                    {
                        // GetAncestor with flag 2 walks up from the main window's handle.
                        // PostMessage queues the close message to that window and returns without
                        // waiting for it to be processed.
                        WindowInteropHelper window = new WindowInteropHelper(MainWindow);
                        var root = GetAncestor(window.Handle, 2);
                        PostMessage(root, 0x10, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The new size stays in memory only until Application_Exit saves it.
        /// </summary>
        public void ChangeDisplayImageSize(int width, int height)
        {
            this.displayImageSize = new System.Windows.Size(width, height);
        }

        /// <summary>
        /// Registered through ServicePointManager in the constructor, so it runs for the process's
        /// HTTPS validations, not just one request.
        /// </summary>
        private bool OnRemoteCertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            // With policy errors but no certificate there is no hash to compare or remember, so
            // validation fails.
            if (certificate == null)
            {
                return false;
            }

            string certificateHash = certificate.GetCertHashString();
            // For example, the first certificate H1 that has errors prompts the user; if accepted,
            // H1 is stored and later H1 validations pass without asking. A different H2 prompts
            // again, and accepting it replaces H1. Hashes are compared ignoring case.
            bool needsConfirmation = (acceptedCertificateHash == null)
                || !string.Equals(acceptedCertificateHash, certificateHash, StringComparison.OrdinalIgnoreCase);

            if (needsConfirmation)
            {
                isSSLChecked = MessageBoxResult.Yes == IntelligentSettingToolMessageBox.ShowMessage(((App)Current).MsgBoxEx, IntelligentSettingToolMessageBox.MessageCode.Error_ConnectionDestinationNotSafe);
                // Declining returns false and leaves acceptedCertificateHash unchanged, so the
                // same certificate prompts again on the next validation.
                if (!isSSLChecked)
                {
                    return false;
                }
            }

            acceptedCertificateHash = certificateHash;
            return true;
        }
        #endregion
    }
}
