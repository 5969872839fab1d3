/*
 * Sets up the WPF application that hosts the admin viewer. The constructor runs before any window
 * exists and registers a WMI power-management watcher, the process-wide HTTPS certificate check, a
 * connection limit and a one-minute garbage-collection timer. Application_Startup merges three
 * resource dictionaries, each taken from an external resource DLL when one loads and otherwise
 * from packed XAML, and then opens a page chosen by a launch mode read from the registry. Fatal
 * conditions pass through ShowMessageAndDisabled and ApplicationDisabled, which move onto the
 * dispatcher thread, disconnect the MainPage and disable the window. On exit the watcher is
 * stopped, and registry connection and language data are cleared unless IsKeepStartingSetup is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Network.WVHttp;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.Tools;
using System.Deployment.Application;

namespace Selnevel.AdminTool.AdminViewer
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>WindowsXPレジストリキー上のネットワーク接続情報ディレクトリー</summary>
        private const string REGISTRY_KEY_LOCAL_CONNECTION_DATA = "ConnectionData";

        /// <summary>
        /// Set by the first call to ShowMessageAndDisabled and never cleared, so every later call
        /// returns without showing a message or posting anything.
        /// </summary>
        private bool isShowMessage;
        /// <summary>
        /// Assigned once in Application_Startup from whether the hosting browser's source URI is a
        /// file URI, and stays false when there is no browser source.
        /// </summary>
        private bool isSSLChecked;

        /// <summary>
        /// ユーザーが接続を許可した証明書のハッシュ
        /// </summary>
        private readonly HashSet<string> acceptedCertificateHashes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// スリープ起動／復帰の通知を受け取るオブジェクト
        /// </summary>
        private ManagementEventWatcher powerModeChangedEventWatcher;

        /// <summary>
        /// ガーベージコレクション実行用のタイマー
        /// </summary>
        private Timer gcTimer;

        /// <summary>
        /// Runs before Application_Startup, so the watcher, certificate callback and timer are
        /// already active when the first page is created.
        /// </summary>
        public App()
        {
            // CLR の major version を 2 から 4 に切り替えた際に
            // 例外「BufferUnderflowEx が、アドレス xxxxxxxx からのマネージされていないモジュールで例外がスローされました。」
            // が発生する場合の対策
            if (CLRInfo.GetRuntimeMajorVersion() < 4) // .NET framework version 4 より小さい場合
            {
                LoadCRuntimeDLL.LoadDLL();
            }

            //起動時に渡されるURLパラメータを取得
            try
            {
                // ApplicationDeployment.CurrentDeployment throws when the app was not launched
                // through ClickOnce, and the empty catch below swallows any exception from this
                // block.
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    string urlParameters = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    var queryParams = System.Web.HttpUtility.ParseQueryString(urlParameters);
                }
            }
            catch //ClickOnceでの起動でない時の例外は無視
            {
            }

            // Created here rather than in Application_Startup so that the certificate callback and
            // ShowMessageAndDisabled can use it from the start; its Caption is filled in only
            // after the resources are merged.
            MsgBoxEx = new MessageBoxEx();

            WqlEventQuery query = new WqlEventQuery("Win32_PowerManagementEvent");
            // スリープ起動／復帰の通知を受け取るように設定
            powerModeChangedEventWatcher = new ManagementEventWatcher(query);
            powerModeChangedEventWatcher.EventArrived += new EventArrivedEventHandler(SystemEvents_PowerModeChanged);
            // WMI delivers EventArrived on a background thread, which is why
            // SystemEvents_PowerModeChanged marshals its UI work through Dispatcher.Invoke; the
            // watcher is stopped again in ApplicationDisabled and Application_Exit.
            powerModeChangedEventWatcher.Start();

            // Raises the per-host limit on concurrent HTTP connections for service points created
            // after this line.
            ServicePointManager.DefaultConnectionLimit = 16;
            // This setting is process-wide, so every HTTPS request made through the
            // ServicePointManager stack is checked by OnRemoteCertificateValidationCallback.
            ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;

            DisplayCulture = string.Empty;
            IsKeepStartingSetup = false;

            // ガーベージコレクション実行用タイマーの開始
            gcTimer = new Timer(new TimerCallback(GCTimerCallback), null, 60000, 60000);
        }

        public AdminSetManager AdminSetMan { get; set; }

        /// <summary>
        /// Application_Exit stops this timer, so no tick runs once shutdown has begun.
        /// </summary>
        public DispatcherTimer CheckMutexTimer = new DispatcherTimer();

        /// <summary>
        /// WV-HTTP通信を管理するクラス
        /// </summary>
        public WVHttpManagerForAdminViewer WVHttpMan { get; set; }

        /// <summary>
        /// Only the constructor assigns this, so it is non-null for the whole life of the App.
        /// </summary>
        public Selnevel.Common.Tools.MessageBoxEx MsgBoxEx { get; private set; }
        public string DisplayCulture { get; set; }

        /// <summary>
        /// セットアップ起動のフラグ
        /// </summary>
        public bool IsKeepStartingSetup { get; set; }

        /// <summary>
        /// App.xamlの起動時の構成を開始します。
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //起動時が SSLかどうか
            //起動時であるためここで判定する
            if (System.Windows.Interop.BrowserInteropHelper.Source != null)
            {
                // BrowserInteropHelper.Source is null when the app is not hosted in a browser, and
                // the flag then keeps its default of false.
                isSSLChecked = System.Windows.Interop.BrowserInteropHelper.Source.IsFile;
            }
            //初期化メッセージ

            ResourceDictionary resource = ResourceLoader.LoadResource("AdminViewerResources.resources.dll", "AdminViewerResources.baml");
            // A null result means the external resource DLL could not be loaded, and the else
            // branch falls back to the XAML dictionary compiled into the AdminViewerResources
            // assembly.
            if (resource != null)
            {
                this.Resources.MergedDictionaries.Add(resource);
            }
            else
            {
                //スタイルの追加(Generic.xaml)
                if (!ViewLanguage.IsGlobalModelTwoLetter(System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                {
                    // In the fallback path only, a UI culture whose two-letter language
                    // ViewLanguage.IsGlobalModelTwoLetter rejects is replaced by ViewLanguage.EN,
                    // so localized lookups resolve against that culture.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(ViewLanguage.EN);
                }
                this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                {
                    Source = new Uri("pack://application:,,,/AdminViewerResources;component/AdminViewerResources.xaml")
                });
            }

            // For duplicate keys, WPF gives precedence to dictionaries merged later, so Common
            // resources override AdminCommon resources, which override AdminViewer resources.
            resource = ResourceLoader.LoadResource("AdminCommonResources.resources.dll", "AdminCommonResources.baml");
            if (resource != null)
            {
                this.Resources.MergedDictionaries.Add(resource);
            }
            else
            {
                this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                {
                    Source = new Uri("pack://application:,,,/AdminCommonResources;component/AdminCommonResources.xaml")
                });
            }

            resource = ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
            if (resource != null)
            {
                this.Resources.MergedDictionaries.Add(resource);
            }
            else
            {
                this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                {
                    Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml")
                });
            }

            //メッセージボックス用に多言語リソースを取得
            MsgBoxEx.Caption = (string)AdminViewerResource.GetResource("Other_ApplicationName");

            // The registry launch mode decides which page is shown; any value other than Message
            // or Version opens the normal MainPage.
            LaunchModeOnRegistry.LaunchMode mode = LaunchModeOnRegistry.GetLaunchMode();

            //起動時の設定に基づいて画面を開く
            switch (mode)
            {
                // Both navigating branches cast MainWindow to NavigationWindow, so they depend on
                // the main window being one.
                case LaunchModeOnRegistry.LaunchMode.Message:
                    //メッセージないページ
                    if (MainWindow != null)
                    {
                        string[] formatList;
                        string[] messageList;
                        Tool.AdminViewerMessageBox.GetMessageList(out formatList, out messageList);
                        MessageDebugPage messageDebugPage = new MessageDebugPage(MsgBoxEx,
                                                                                    formatList,
                                                                                    messageList);
                        // The debug page hands display back to AdminViewerMessageBox.ShowMessage
                        // through this event.
                        messageDebugPage.ShowMessage += Tool.AdminViewerMessageBox.ShowMessage;
                        (MainWindow as NavigationWindow).NavigationService.Navigate(messageDebugPage);
                    }
                    break;
                case LaunchModeOnRegistry.LaunchMode.Version:
                    //バージョン情報を表示
                    System.Version v = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                    MsgBoxEx.Show(v.Major + "." + v.Minor + "." + v.Build + "." + v.Revision, MessageBoxButton.OK, MessageBoxImage.None);
                    ApplicationDisabled();
                    break;
                default:
                    if (MainWindow != null)
                    {
                        //レジストリ削除後にアンインストールされた場合の対応
                        MainPage mainPage = new MainPage();
                        Selnevel.Common.Tools.H264DecDownloader decDownloader = new Selnevel.Common.Tools.H264DecDownloader();

                        // Resets both items when exactly one of them is present. For example, if
                        // the decoder is downloaded but the register list is missing, the decoder
                        // and the list are both deleted.
                        if ((decDownloader.IsDownloadedH264Decoder() && !decDownloader.IsRegisterListExists())
                         || (!decDownloader.IsDownloadedH264Decoder() && decDownloader.IsRegisterListExists()))
                        {
                            decDownloader.DeleteH264Decoder();
                            decDownloader.DeleteRegisterList();
                        }
                        //IEで起動したかどうか
                        else if (!decDownloader.IsRegisteredUser())
                        {
                            // Reached only when the decoder and the register list agree, meaning
                            // both exist or neither does.
                            decDownloader.RemoveRegisteredUser();
                        }

                        (MainWindow as NavigationWindow).NavigationService.Navigate(mainPage);
                    }
                    break;
            }
        }

        /// <summary>
        /// アプリケーションを閉じるときに実行されます。
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">アプリケーションの終了イベントに対する引数</param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Stopped first, so a power event arriving during shutdown no longer tries to
            // disconnect the page.
            powerModeChangedEventWatcher.Stop();

            //切断されていなかった場合は切断する
            if (MainWindow != null
             && MainWindow.Content is MainPage)
            {
                ((MainPage)MainWindow.Content).Disconnect();
                Selnevel.Common.Tools.H264DecDownloader decDownloader = new Selnevel.Common.Tools.H264DecDownloader();
                if (!decDownloader.IsRegisteredUser())
                {
                    //レジストリに削除されていなかったら消しておく
                    decDownloader.RemoveRegisteredUser();
                }
            }

            //レジストリキーContentsArrangementDirectoryを削除
            if (!IsKeepStartingSetup)
            {
                // Only when setup is not being kept running, the registry connection data and
                // language data are removed; otherwise they remain for the next launch.
                ConnectionData connectionData = new ConnectionData();
                if (connectionData.IsConnectionData())
                {
                    connectionData.ClearConnectionData();
                }
                if (LanguageModeOnRegistry.GetLanguageData() != string.Empty)
                {
                    LanguageModeOnRegistry.ClearLanguageData();
                }
            }

            CheckMutexTimer.Stop();
        }

        /// <summary>
        /// スリープ起動／復帰前にアプリケーションを停止する
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, EventArrivedEventArgs e)
        {
            // EventType arrives from WMI as a boxed value and is converted to int; any type other
            // than 4 returns at once.
            int eventID = Convert.ToInt32(e.NewEvent.Properties["EventType"].Value);
            //スリープ起動の場合
            if (eventID != 4)
            {
                return;
            }

            //接続を切って映像切断のメッセージを表示する
            Dispatcher.Invoke(new Action(() =>
            {
                // Invoke blocks the WMI thread until the UI thread has disconnected and set the
                // lost-video status message.
                if (MainWindow != null
                 && MainWindow.Content is MainPage)
                {
                    ((MainPage)MainWindow.Content).Disconnect();
                    ((MainPage)MainWindow.Content).Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_LostVideoConnection);
                }
            }));
        }

        /// <summary>
        /// ハンドルされていない例外を処理します。
        /// </summary>
        /// <param name="sender">イベントのソース。 </param>
        /// <param name="e">イベント データを含む <see cref="DispatcherUnhandledExceptionEventArgs"/> インスタンス。 </param>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // An out-of-memory error is reported without exception text; every other exception
            // passes its full ToString() as error details.
            if (e.Exception is OutOfMemoryException)
            {
                ShowMessageAndDisabled(Tool.AdminViewerMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
            {
                ShowMessageAndDisabled(Tool.AdminViewerMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }
            // Marking the exception handled stops WPF from shutting the process down, so the app
            // stays open in its disabled state.
            e.Handled = true;
        }

        /// <summary>
        /// メッセージ表示と共に進行不可能になる時用メッセージ画面表示
        /// </summary>
        public void ShowMessageAndDisabled(Tool.AdminViewerMessageBox.MessageCode msgCode)
        {
            ShowMessageAndDisabled(msgCode, null);
        }

        /// <summary>
        /// メッセージ表示と共に進行不可能になる時用メッセージ画面表示
        /// </summary>
        public void ShowMessageAndDisabled(Tool.AdminViewerMessageBox.MessageCode msgCode, string errorInfo)
        {
            // Marshals only from a background thread that is not the dispatcher thread, and only
            // while that thread is alive. A foreground worker thread runs the rest of the method
            // directly. Invoke is synchronous, so the caller waits until the message is dismissed.
            if (Dispatcher.Thread.IsAlive && !ReferenceEquals(Thread.CurrentThread, Dispatcher.Thread) && Thread.CurrentThread.IsBackground)
            {
                Dispatcher.Invoke(new ShowMessageAndDisabledDelegate(ShowMessageAndDisabled), msgCode, errorInfo);
                return;
            }

            if (!isShowMessage)
            {
                isShowMessage = true;
                // The window is disabled and the page disconnected before the message appears, so
                // nothing else can be done while the message is open.
                ApplicationDisabled();

                if (MsgBoxEx != null)
                {
                    if (errorInfo == null)
                    {
                        Tool.AdminViewerMessageBox.ShowMessage(MsgBoxEx, msgCode);
                    }
                    else
                    {
                        Tool.AdminViewerMessageBox.ShowMessageWithErrorInfo(MsgBoxEx, msgCode, errorInfo);
                    }
                    MsgBoxEx.HideAll();
                }

                //IEが固まることがあるので落とす
                if ((msgCode == Tool.AdminViewerMessageBox.MessageCode.Error_Other)
                 || (msgCode == Tool.AdminViewerMessageBox.MessageCode.Error_OutOfMemory))
                {
                    // Applies only to the two error codes above. The message is posted rather than
                    // sent, so this call returns without waiting for the ancestor window to handle
                    // it.
                    if (MainWindow != null)
                    {
                        System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this.MainWindow);
                        IntPtr iePtr = GetAncestor(helper.Handle, 2);
                        PostMessage(iePtr, 16, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
        }
        /// <summary>
        /// Its signature matches the two-argument overload, so Dispatcher.Invoke can forward both
        /// msgCode and errorInfo.
        /// </summary>
        private delegate void ShowMessageAndDisabledDelegate(Tool.AdminViewerMessageBox.MessageCode msgCode, string errorInfo);

        /// <summary>
        /// 進行不可能な状態を設定
        /// </summary>
        public void ApplicationDisabled()
        {
            // Unlike ShowMessageAndDisabled, this marshals from any thread other than the
            // dispatcher thread, whether foreground or background.
            if (Dispatcher.Thread.IsAlive && !ReferenceEquals(Dispatcher.Thread, Thread.CurrentThread))
            {
                Dispatcher.Invoke(new Action(ApplicationDisabled));
                return;
            }

            // Stopping the watcher means later sleep events cannot disconnect or change the
            // disabled page again.
            if (powerModeChangedEventWatcher != null)
            {
                powerModeChangedEventWatcher.Stop();
            }

            if (MainWindow != null)
            {
                // Disabling the window blocks input to all of its content.
                MainWindow.IsEnabled = false;
                //切断されていなかった場合は切断する
                if (MainWindow.Content is MainPage)
                {
                    ((MainPage)MainWindow.Content).Disconnect();
                }
            }
        }

        // 特定のウィンドウに関連付けられたウィンドウのハンドルを取得する
        [System.Runtime.InteropServices.DllImport("user32", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        // 指定されたウィンドウに指定したメッセージを投稿
        [System.Runtime.InteropServices.DllImport("user32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// リモート証明機関検証コールバックメソッドを デフォルトの証明機間コールバックメソッドで置き換える。
        /// </summary>
        /// <param name="sender">リモート証明機関検証コールバック関数を登録した要求元ポインタ。</param>
        /// <param name="certificate">リモート サーバーによって提示された証明機関。</param>
        /// <param name="chain">リモート接続先の証明機関の連鎖。</param>
        /// <param name="sslPolicyErrors">証明書に関連する 1 つまたは複数のエラーを表す<see cref="SslPolicyErrors"/> の値のビットごとのOR の組み合わせ。</param>
        /// <returns>TRUEの場合：リモート証明結機関の検証に成功。FALSEの場合：リモート証明機関の検証に失敗。</returns>
        private bool OnRemoteCertificateValidationCallback(object sender,
                                                           X509Certificate certificate,
                                                           X509Chain chain,
                                                           SslPolicyErrors sslPolicyErrors)
        {
            // A certificate with no policy errors is accepted without asking the user.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            // A null certificate has no hash, so it is never cached and the user is asked every
            // time. Hashes are compared without regard to case.
            string certificateHash = certificate != null ? certificate.GetCertHashString() : null;
            if (certificateHash != null)
            {
                // The callback can run on several request threads at once, so the shared set is
                // locked for each read and write.
                lock (acceptedCertificateHashes)
                {
                    if (acceptedCertificateHashes.Contains(certificateHash))
                    {
                        return true;
                    }
                }
            }

            // Only a Yes answer accepts the certificate. The lock is not held while the dialog is
            // open.
            bool isAccepted = MessageBoxResult.Yes == Tool.AdminViewerMessageBox.ShowMessage(((App)App.Current).MsgBoxEx, Tool.AdminViewerMessageBox.MessageCode.Error_ConnectionDestinationNotSafe);

            // An accepted hash is remembered for the life of the App, so later connections
            // presenting the same certificate skip the prompt.
            if (isAccepted && certificateHash != null)
            {
                lock (acceptedCertificateHashes)
                {
                    acceptedCertificateHashes.Add(certificateHash);
                }
            }

            return isAccepted;
        }

        /// <summary>
        /// ガーベージコレクション実行用のタイマー
        /// </summary>
        /// <param name="o">  不明(使用していない)  </param>
        private void GCTimerCallback(object o)
        {
            // Called by the timer on a thread-pool thread, first 60 seconds after construction and
            // then every 60 seconds, forcing a full collection each time.
            GC.Collect();
        }
    }
}
