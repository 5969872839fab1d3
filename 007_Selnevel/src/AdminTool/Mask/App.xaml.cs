/*
 * Sets up and tears down the camera administration tool for its whole process lifetime. The
 * constructor picks the UI culture (from a `lang` value in the ClickOnce activation query, else
 * from the registry), starts a WMI watcher for power events and installs a process-wide HTTPS
 * certificate check. Startup then loads the resource dictionaries, enforces a single running
 * instance and, by the launch mode stored in the registry, shows either the version, a message
 * debug page or the main page bound to the camera host. Exit, power events and unhandled
 * exceptions all funnel into one shutdown path: ShowMessageAndDisabled disables the UI through
 * ApplicationDisabled, and both stop the camera connection through CloseCameraServer. Calls from
 * other threads are first moved onto the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Globalization;
using System.Windows.Interop;
using Selnevel.Common.NetWork;
using System.Windows.Threading;
using Selnevel.Common.Tools;
using System.IO.Compression;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using System.Deployment.Application;
using System.Collections.Specialized;
using System.Web;
using System.Runtime.InteropServices;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Net;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Principal;
using Selnevel.Common.Control;
using System.Management;

namespace Selnevel.AdminTool.Mask
{
    /// <summary>
    /// アプリケーション クラス
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 排他起動制御クラスのインスタンス
        /// </summary>
        private ExclusiveStartControl exclusiveStartControl = new ExclusiveStartControl();
        // メッセージを表示中かどうか
        private bool isShowMessage = false;
        /// <summary>
        /// SSLの確認メッセージを表示したか
        /// </summary>
        private bool isSSLChecked = false;
        /// <summary>
        /// 確認のうえ受け入れた証明書のハッシュ
        /// </summary>
        private readonly HashSet<string> acceptedCertificateHashes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// スリープ、リジューム以外の電源関連のイベント監視オブジェクト
        /// </summary>
        private ManagementEventWatcher powerModeChangedEventWatcher = null;

        /// <summary>
        /// Loaded from stored settings in the constructor, replaced by ChangeDisplayImageSize and
        /// written back to storage in Application_Exit.
        /// </summary>
        private Size displayImageSize = new Size();


        /// <summary>
        /// Signature used to re-enter ShowMessageAndDisabled on the dispatcher thread through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void ShowMessageAndDisabledDelegate(MaskMessageBox.MessageCode msgCode);

        #region Win32 API

        /// <summary>
        /// ルートウィンドウの取得フラグ
        /// </summary>
        private const int GA_ROOT = 2;

        /// <summary>
        /// ウィンドウを閉じるメッセージ
        /// </summary>
        private const int WM_CLOSE = 0x10;

        /// <summary>
        /// Used with GA_ROOT to find the top-level window that contains the main window, so that it
        /// can be sent WM_CLOSE.
        /// </summary>
        [DllImport("user32", EntryPoint = "GetAncestor", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        /// <summary>
        /// Posts the message to the window's queue and returns without waiting, so the close is
        /// handled after the current handler has finished.
        /// </summary>
        [DllImport("user32", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        #endregion

        #region プロパティ

        /// <summary>
        /// Admin設定管理クラス
        /// </summary>
        public AdminSetManager AdminSetMan { get; set; }

        /// <summary>
        /// VBTVdispatch.cgi通信管理クラス
        /// </summary>
        public WVHttpManager WVHttpMan { get; set; }

        /// <summary>
        /// メール送信上限値エラー判別処理のキャンセル用フラグ
        /// </summary>
        public bool IsDisconnecting = false;


        /// <summary>
        /// MessageBox実体
        /// </summary>
        public MessageBoxEx MsgBoxEx { get; set; }

        /// <summary>
        /// 設定の保存をしたか
        /// </summary>
        public bool IsSavedSetting { get; set; }

        /// <summary>
        /// 設定の保存をしているか
        /// </summary>
        public bool IsSavedSettingOnce { get; set; }

        /// <summary>
        /// パノラマ登録しているか
        /// </summary>
        public bool IsRegisteredPanorama { get; set; }

        /// <summary>
        /// 画像表示サイズ
        /// </summary>
        public Size DisplayImageSize
        {
            // Size is a struct, so callers get a copy and can change the stored size only through
            // ChangeDisplayImageSize.
            get { return this.displayImageSize; }
        }

        /// <summary>
        /// カメラ種類
        /// </summary>
        public ConnectionData.CameraType CameraType { get; private set; }

        /// <summary>
        /// カメラシリーズ
        /// </summary>
        public ImageSizeForVBAdminTools.VideoSeriesType VideoSeries { get; set; }
        #endregion



        #region コンストラクタ
        /// <summary>
        /// Runs before Startup, so the culture chosen here is already in place when
        /// Application_Startup picks and loads the language resources.
        /// </summary>
        public App()
        {
            // On runtimes older than 4 an extra DLL is loaded before any other work is done.
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                // ランタイムが4.0よりも低い場合
                LoadCRuntimeDLL.LoadDLL();
            }

            // 初期値：QuickCam Control
            this.VideoSeries = ImageSizeForVBAdminTools.VideoSeriesType.QuickCamControl;

            // 他環境(API)から起動するURI情報による言語制御
            bool isSelectedLanguageApi = false;
            // Any exception in the activation-URI path is swallowed, and the registry setting is
            // used instead.
            try
            {
                // ActivationUri is only read when the app was deployed through ClickOnce.
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    // ClickOnceでデプロイされているか確認

                    // URI情報をパースする
                    string query = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    // A query such as "?lang=ja" yields "ja" for the "lang" key; a missing key
                    // gives null, so the registry branch runs.
                    NameValueCollection queryParams = HttpUtility.ParseQueryString(query);
                    string paramLang = queryParams.Get("lang");

                    if (!string.IsNullOrEmpty(paramLang))
                    {
                        // The bare Chinese code is replaced by the Simplified Chinese culture name
                        // before the lookup. The same mapping is applied again below to the
                        // registry value.
                        if (paramLang.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase)) { paramLang = ViewLanguage.ZH_HANS; }

                        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(paramLang);
                        isSelectedLanguageApi = true;
                    }
                }
            }
            catch
            {/* 共通ライブラリ未適用の為、処理は行わない*/}


            // The registry value is read only when no usable lang parameter was applied.
            if (!isSelectedLanguageApi)
            {

                // 他環境(API)からの起動による言語制御が選択されていなかった場合

                // レジストリに保存されている言語を参照し、選択されていた場合は、Windowの言語モードをセット
                string langMode = LanguageModeOnRegistry.GetLanguageData();
                if (!string.IsNullOrEmpty(langMode))
                {
                    if (langMode.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase)) { langMode = ViewLanguage.ZH_HANS; }

                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(langMode);
                }
            }


            // MessageBox作成
            MsgBoxEx = new MessageBoxEx();

            //sleep,resumeの監視
            WqlEventQuery q = new WqlEventQuery("Win32_PowerManagementEvent");
            // The watcher is stopped in Application_Exit, ShowMessageAndDisabled and
            // ApplicationDisabled. Its EventArrived handler runs on a thread that is not the UI
            // thread.
            powerModeChangedEventWatcher = new ManagementEventWatcher(q);
            // 監視処理のハンドラを追加
            powerModeChangedEventWatcher.EventArrived += new EventArrivedEventHandler(SystemEvents_PowerModeChanged);
            // Starting in the constructor means power events can arrive even before Startup has
            // created the connection managers. CloseCameraServer checks them for null to cope with
            // that.
            powerModeChangedEventWatcher.Start();

            // WPFでのHTTP同時接続数制限が16のため拡張する。
            ServicePointManager.DefaultConnectionLimit = 16;

            // オレオレ証明書で動作確認用に追加
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);

            // No change is pending at launch, so exiting right away does not show the
            // unsaved-settings warning.
            IsSavedSetting = true;
            IsSavedSettingOnce = false;
            IsRegisteredPanorama = false;

            // 画像表示サイズ
            this.displayImageSize = ImageSizeForVBAdminTools.GetDisplayImageSize();
        }
        #endregion


        #region アプリケーション処理ハンドラ
        /// <summary>
        /// Resources are merged before the single-instance check, because every later message,
        /// including the duplicate-launch warning, uses the caption and strings found in them.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // ウィンドウ設定
            WindowLayout.SetWindowOption();

            // Source is non-null only when the app is hosted in a browser; a standalone run leaves
            // isSSLChecked false.
            if (BrowserInteropHelper.Source != null)
            {
                // A file-based source sets isSSLChecked from the start. Untrusted certificates
                // are still confirmed with the user in the callback below.
                this.isSSLChecked = BrowserInteropHelper.Source.IsFile;
            }


            // Load language resources from a satellite Resource DLL.
            ResourceDictionary language = ResourceLoader.LoadResource("mask.resources.dll", "MaskResources.baml");
            // A null result means the satellite DLL could not be loaded, and the resources built
            // into the assembly are used instead.
            if (language != null)
            {
                // Dictionaries merged later take precedence for duplicate keys, so a key in the
                // common resources added below overrides the same key here.
                this.Resources.MergedDictionaries.Add(language);
            }
            else
            {
                //Resource DLLのロードに失敗したら組み込みリソースを使用する
                if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                {
                    // 2文字による国情報ではない場合は、英語を適用
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(ViewLanguage.EN);
                }

                // Load language resources from an embed resource.
                this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Mask;component/MaskResources.xaml") });
            }

            // 共通部品(Style,etc.)のリソースをロードする
            // Load common styles
            language = ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
            // The same fallback scheme as above, applied to the shared styles.
            if (language != null)
            {
                this.Resources.MergedDictionaries.Add(language);
            }
            else
            {
                //Resource DLLのロードに失敗したら組み込みリソースを使用する
                // 共通プロジェクトからプロジェクトに組み込まれた共通リソースをロードする
                this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml") });
            }
            // FindResource throws when the key is absent, so this must stay after both
            // dictionaries have been merged.
            MsgBoxEx.Caption = (string)this.FindResource("Other_ApplicationName");

            // 二重起動していないか
            if (this.exclusiveStartControl.Start())
            {
                // 二重起動していなかったら

                // 起動モードの判定
                LaunchModeOnRegistry.LaunchMode param = LaunchModeOnRegistry.GetLaunchMode();
                // Only APP_VERSION and MESSAGE_DEBUG are handled specially; every other launch
                // mode opens the normal main page.
                switch (param)
                {

                    case LaunchModeOnRegistry.LaunchMode.APP_VERSION:
                        // アプリケーションのバージョン情報を表示
                        System.Version appVer = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                        // The caption set from the resources above becomes the title of this box.
                        MsgBoxEx.Show(
                            appVer.Major.ToString() + "." + appVer.Minor.ToString() + "." + appVer.Build.ToString() + "." + appVer.Revision.ToString(),
                            MessageBoxButton.OK, MessageBoxImage.None);
                        // Disables the window once the box has been dismissed, so version mode
                        // never reaches the main page.
                        ApplicationDisabled();
                        break;

                    // Debug mode also skips camera setup: AdminSetMan and WVHttpMan stay null.
                    case LaunchModeOnRegistry.LaunchMode.MESSAGE_DEBUG:
                        if (MainWindow != null)
                        {
                            // Placeholder arrays that GetMessageList overwrites through its out
                            // parameters.
                            string[] messageNoTemp = new string[0];
                            string[] messageTemp = new string[0];
                            // メッセージ情報の取得
                            MaskMessageBox.GetMessageList(out messageNoTemp, out messageTemp);
                            // The page receives the message numbers and texts, and its ShowMessage
                            // event is routed to MaskMessageBox.ShowMessage so each entry can be
                            // shown as a real box.
                            MessageDebugPage messageDebug = new MessageDebugPage(MsgBoxEx, messageNoTemp, messageTemp);
                            messageDebug.ShowMessage += MaskMessageBox.ShowMessage;
                            ((NavigationWindow)MainWindow).NavigationService.Navigate(messageDebug);
                        }
                        // Nothing follows the switch, so return and break behave the same here.
                        return;

                    // ConnectionData is created with no arguments; an empty HostName is taken to
                    // mean that no connection target was supplied.
                    default:
                        ConnectionData cd = new ConnectionData();
                        // 情報が無い時
                        if (string.IsNullOrEmpty(cd.HostName))
                        {
                            // 接続エラーメッセージ表示し無効化
                            ShowMessageAndDisabled(MaskMessageBox.MessageCode.Warning_CouldNotConnect);
                            // Leaves AdminSetMan and WVHttpMan null, which CloseCameraServer
                            // tolerates.
                            return;
                        }

                        // Admin設定管理クラス作成
                        AdminSetMan = new AdminSetManager(cd);

                        // VBTVdispatch.cgi通信管理クラス作成
                        WVHttpMan = new WVHttpManager(cd);

                        // The managers are created even when there is no main window, and they are
                        // still shut down on exit.
                        if (MainWindow != null)
                        {
                            // メイン処理
                            MainPage mainPage = new MainPage();
                            // The camera type is passed to the camera control and also kept in the
                            // CameraType property for other code.
                            mainPage.Control_CommonControl_Camera.CamType = cd.CamType;
                            // Pan/tilt control is enabled only when PAN_BIT is set in CamType; a
                            // type without that bit gives false.
                            mainPage.SetControlablePT((cd.CamType & ConnectionData.CameraType.PAN_BIT) == ConnectionData.CameraType.PAN_BIT);
                            CameraType = cd.CamType;
                            // The title becomes "<application name> - <host>", using the caption
                            // loaded from the resources.
                            string title = MsgBoxEx.Caption;
                            title += " - " + cd.HostNameForWindowTitle;
                            mainPage.WindowTitle = title;
                            ((NavigationWindow)MainWindow).NavigationService.Navigate(mainPage);
                        }
                        // Navigation shows the main page inside the NavigationWindow; the
                        // connection itself is owned by the managers created above.
                        break;
                }
            }
            else
            {
                // 2重起動エラー
                ShowMessageAndDisabled(MaskMessageBox.MessageCode.Warning_ConflictInSamePC);
            }

        }

        /// <summary>
        /// The steps run in this order: save the image size, stop power events, close the camera
        /// connection, show any pending notices, and finally release the single-instance control
        /// acquired by Start in Startup.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // 画像表示サイズを保存する
            ImageSizeForVBAdminTools.SetDisplayImageSize(this.DisplayImageSize);

            // 終了時にカメラサーバーとの通信を終了させる

            // sleep,resumeの監視を停止
            this.powerModeChangedEventWatcher.Stop();

            // カメラサーバーを終了
            CloseCameraServer();

            // 設定を保存していなかったらアナウンスを出す
            if (!IsSavedSetting)
            {
                // Shown only when IsSavedSetting has been set to false somewhere since startup.
                MaskMessageBox.ShowMessage(MsgBoxEx, MaskMessageBox.MessageCode.Warning_CloseWithoutSaving, null);
            }

            // パノラマ情報を登録していなかったらアナウンスを出す
            if (IsSavedSettingOnce
                && IsRegisteredPanorama)
            {
                // Shown when a save has happened and IsRegisteredPanorama is true.
                MaskMessageBox.ShowMessage(MsgBoxEx, MaskMessageBox.MessageCode.Information_RecommendCreatingPanorama, null);
            }

            // カメラサーバーとのコネクションを解除
            this.exclusiveStartControl.End();
        }

        /// <summary>
        /// 電源関係の発生イベントの取得
        /// </summary>
        /// <param name="sender">[in]イベント発生元のオブジェクト</param>
        /// <param name="e">[in]発生したイベントの引数</param>
        private void SystemEvents_PowerModeChanged(object sender, EventArrivedEventArgs e)
        {
            // Reads the WMI EventType as an integer. Type 0x4 only closes the camera connection,
            // type 0x7 also disables the app with the restart warning, and all other types are
            // ignored.
            switch (Convert.ToInt32(e.NewEvent.Properties["EventType"].Value))
            {
                case 0x4:
                    // サスペンド状態にはいったか
                    CloseCameraServer();
                    break;
                case 0x7:
                    // リブート要求
                    ShowMessageAndDisabled(MaskMessageBox.MessageCode.Warning_UrgedRestart);
                    break;
            }
        }

        /// <summary>
        /// カメラサーバー終了処理
        /// </summary>
        private void CloseCameraServer()
        {
            // メール送信タイマーのポーリング待ちによって詰まる可能性を軽減する
            this.IsDisconnecting = true;

            // AdminSetMan is not cleared, so every call to this method closes it again. WVHttpMan
            // is set to null below, so its shutdown runs only once even though
            // ShowMessageAndDisabled and ApplicationDisabled both call this method.
            if (AdminSetMan != null)
            {
                // Admin設定管理スレッド 終了
                AdminSetMan.Close(true);
            }

            // Both streams are stopped before the server connection is closed.
            if (WVHttpMan != null)
            {
                // VBTVdispatch.cgi通信スレッドを解除
                WVHttpMan.StopGetCameraInformationStream();
                WVHttpMan.StopReceiveVideoStream();

                // 動画の使用を終了する
                WVHttpMan.CloseCameraServer();
                // A later call finds null and skips this block, which keeps repeated shutdowns
                // from touching a closed manager.
                WVHttpMan = null;
            }
        }
        #endregion


        #region 例外処理
        /// <summary>
        /// Every unhandled UI-thread exception becomes a message plus a disabled window, never a
        /// crash.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is System.Net.WebException)
                // Webエラー
            {
                // WebException is checked first, so network failures get the connection error
                // rather than the generic one.
                this.ShowMessageAndDisabled(MaskMessageBox.MessageCode.Error_Connection);
            }
            else if (e.Exception is OutOfMemoryException)
                // メモリ不足
            {
                this.ShowMessageAndDisabled(MaskMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
                // その他
            {
                // The full exception text, including the stack trace, is passed as extra error
                // information.
                this.ShowMessageAndDisabled(MaskMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }

            // このタイミングでアプリケーションは終了させないので、Trueを設定する
            e.Handled = true;
        }

        /// <summary>
        /// Shows the message without extra error text.
        /// </summary>
        public void ShowMessageAndDisabled(MaskMessageBox.MessageCode msgCode)
        {
            this.ShowMessageAndDisabled(msgCode, null);
        }
        /// <summary>
        /// Marshals only when the caller is a background thread other than the dispatcher thread.
        /// Invoke is synchronous, so the caller waits until the message has been handled. Every
        /// call closes the camera connection, but only the first one disables the UI and shows a
        /// message.
        /// </summary>
        public void ShowMessageAndDisabled(MaskMessageBox.MessageCode msgCode, string errorInfo)
        {
            // メインスレッドでdispatcherを作成した場合はメインスレッド以外の処理は必ずdispatcherを通す
            if (this.Dispatcher.Thread.IsAlive
                && Thread.CurrentThread != this.Dispatcher.Thread
                && Thread.CurrentThread.IsBackground)
            // バックグラウンドスレッドからしかdispatcherの処理に渡す事が出来ない
            {
                this.Dispatcher.Invoke(new ShowMessageAndDisabledDelegate(ShowMessageAndDisabled), msgCode);
                return;
            }

            // CloseCameraServer()中から本メソッドが実行されると、処理が同時実行されるためStackOverflowExceptionが発生することがある
            if (this.powerModeChangedEventWatcher != null)
            {
                this.powerModeChangedEventWatcher.Stop();
            }

            // カメラサーバーを終了
            CloseCameraServer();

            // isShowMessage is never reset, so after the first failure later messages are
            // suppressed even when their codes differ.
            if (!this.isShowMessage)
            {
                // The flag is set before the box is shown, so a call that re-enters while the box
                // is open skips the display.
                this.isShowMessage = true;

                // メイン画面無効化
                ApplicationDisabled();

                // メッセージを表示
                if (this.MsgBoxEx != null)
                {
                    if (errorInfo == null)
                    {
                        MaskMessageBox.ShowMessage(MsgBoxEx, msgCode, null);
                    }
                    else
                    {
                        MaskMessageBox.ShowMessageWithErrorInfo(MsgBoxEx, msgCode, errorInfo);
                    }
                    // Once the chosen message has been shown, HideAll is called on the message
                    // box.
                    MsgBoxEx.HideAll();
                }

                // OutOfMemoryExceptionのときには強制終了させるためのメッセージを送る
                // そのままだと、同一スレッド内で予期せぬ例外が出てしまうため
                if (msgCode == MaskMessageBox.MessageCode.Error_Other
                    || msgCode == MaskMessageBox.MessageCode.Error_OutOfMemory)
                {
                    // 2014.05.26 変更 Start
                    if (MainWindow != null)
                    {
                        // WindowInteropHelper exposes the main window's HWND, and GetAncestor with
                        // GA_ROOT walks up to the top-level window that contains it.
                        var window = new WindowInteropHelper(this.MainWindow);
                        var hwndDispatch = GetAncestor(window.Handle, GA_ROOT);
                        // Mask→Dispatch→Browser::rundll32と存在するはずのハンドルを取得する
                        PostMessage(hwndDispatch, WM_CLOSE, IntPtr.Zero, IntPtr.Zero); // メッセージを投げる
                    }
                }
                // 2014.05.26 変更 End
            }
        }

        /// <summary>
        /// メイン画面無効化
        /// </summary>
        public void ApplicationDisabled()
        {
            // Unlike ShowMessageAndDisabled, this marshals from any thread that is not the
            // dispatcher thread, whether background or not.
            if (this.Dispatcher.Thread.IsAlive && this.Dispatcher.Thread != Thread.CurrentThread)
            // メインスレッドでdispatcherを作成した場合はメインスレッド以外の処理は必ずdispatcherを通す
            {
                // Blocks until the UI thread has run this method, then returns so the work is not
                // done twice.
                this.Dispatcher.Invoke(new Action(ApplicationDisabled), null);
                return;
            }

            if (this.powerModeChangedEventWatcher != null)
            {
                this.powerModeChangedEventWatcher.Stop();
            }

            // これ以上起動させない
            if (MainWindow != null)
            {
                // Disabling the window blocks all further input to the pages hosted in it.
                MainWindow.IsEnabled = false;

                // Image display is turned off only when the main page is showing; in version or
                // debug mode the content is a different page.
                if (MainWindow.Content is MainPage)
                {
                    ((MainPage)MainWindow.Content).Control_UserControl_Video.Control_CommonControl_Video.IsVisualizedImage = false;
                }
            }

            // カメラサーバーを終了
            CloseCameraServer();
        }

        /// <summary>
        /// Certificate check used for every HTTPS connection in the process. No policy error
        /// accepts at once, and a null certificate is refused. A certificate whose hash was
        /// accepted earlier passes without a prompt. Any other certificate asks the user, and a
        /// Yes answer stores its hash for the rest of the session.
        /// </summary>
        private bool OnRemoteCertificateValidationCallback(object sender
                                                            , X509Certificate certificate
                                                            , X509Chain chain
                                                            , SslPolicyErrors sslPolicyErrors)
        {
            // ServicePointManager calls this for every HTTPS connection in the process, possibly
            // from several threads at once, which is why the hash set is locked.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            if (certificate == null)
            {
                return false;
            }

            // The certificate's hash as a hex string; the set's OrdinalIgnoreCase comparer makes
            // upper and lower case match.
            string certHash = certificate.GetCertHashString();
            lock (this.acceptedCertificateHashes)
            {
                if (this.acceptedCertificateHashes.Contains(certHash))
                {
                    return true;
                }
            }

            // Only a Yes answer accepts the certificate; any other result refuses the connection,
            // and nothing is stored, so the next connection asks again.
            bool accepted = (MessageBoxResult.Yes == MaskMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx,
                                                                                MaskMessageBox.MessageCode.Error_ConnectionDestinationNotSafe, null));

            if (accepted)
            {
                lock (this.acceptedCertificateHashes)
                {
                    this.acceptedCertificateHashes.Add(certHash);
                }
                this.isSSLChecked = true;
            }

            return accepted;
        }

        #endregion

        /// <summary>
        /// 画像表示サイズを変更する
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void ChangeDisplayImageSize(int width, int height)
        {
            // Takes effect only in memory until Application_Exit saves it; negative values make
            // the Size constructor throw.
            this.displayImageSize = new Size(width, height);
        }
    }
}
