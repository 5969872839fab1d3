/*
 * Runs startup, shutdown and error handling for a WPF application that views logs over a network
 * connection. The constructor picks the UI culture, first from the activation query string and
 * then from the registry, and installs a process-wide certificate check. Application_Startup then
 * loads the resource dictionaries, takes a single-instance lock, and opens a page that depends on
 * the camera type and connection data. Every fatal path goes through ShowMessageAndShutdown, which
 * shows one message and then posts WM_CLOSE through ApplicationShutdown. Application_Exit releases
 * the lock.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Runtime.InteropServices;
using Selnevel.Common;
using Selnevel.Common.NetWork;
using Selnevel.Common.Tools;
using System.Collections.Specialized;
using System.Deployment.Application;
using System.Web;
using System.Globalization;
using Selnevel.Common.Control;

namespace Selnevel.SXGATools.Log
{
    public partial class App : Application
    {
        // ダウンロード情報を格納
        public DownloadInfoManagement DownloadInfo;

        // メッセージ表示済みかどうか
        private bool isShowMessage;

        // SSL拡張を確認済みかどうか:true:確認済み
        private bool isSSLChecked;

        // ユーザーが受け入れた証明書のハッシュ
        private string acceptedCertHash;

        /// <summary>
        /// True when the activation query string has a "version" value. Startup then shows the
        /// deployed version and exits instead of opening the main page.
        /// </summary>
        private bool isShowVersion;

        public MessageBoxEx MsgBoxEx { get; set; }

        /// <summary>
        /// 起動排他制御
        /// </summary>
        ExclusiveStartControl exclusiveStartControl = new ExclusiveStartControl();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public App()
        {
            // On a runtime whose major version is below 4, LoadCRuntimeDLL.LoadDLL is called
            // before any other setup.
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }

            // 言語切り替え反映
            bool languageFromQueryString = false;
            // The catch swallows every failure here, for example an invalid lang that
            // CreateSpecificCulture rejects. languageFromQueryString then stays false, so the
            // registry value is used. In that case isShowVersion is never read either.
            try
            {
                // 言語切り替え反映 - クエリストリングから取得
                // クエリストリングの言語情報を取得
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    // The query string is read only for network deployments. Otherwise
                    // ActivationUri is not available.
                    String queryString = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    NameValueCollection queryStringCby = HttpUtility.ParseQueryString(queryString);
                    String lang = queryStringCby.Get("lang");
                    if (!String.IsNullOrEmpty(lang))
                    {
                        // カレントスレッドのカルチャをクエリストリングから設定
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(lang);
                        languageFromQueryString = true;
                    }
                    isShowVersion = (queryStringCby.Get("version") != null);
                }
            }
            catch { }

            // 言語切り替え反映 - クエリストリングから取得できなかった場合レジストリから取得
            if(!languageFromQueryString)
            {
                // クエリストリングから言語情報が取得できなかった場合レジストリから取得
                String lang = LanguageModeOnRegistry.GetLanguageData();
                // An empty or missing registry value leaves the UI culture unchanged.
                if (!String.IsNullOrEmpty(lang))
                {
                    // カレントスレッドのカルチャをレジストリから設定
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(lang);
                }
            }


            MsgBoxEx = new MessageBoxEx();

            // 多重度確保のための拡張
            ServicePointManager.DefaultConnectionLimit = 16;

            // SSL拡張
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
        }

        /// <summary>
        /// Dictionaries are merged before anything calls FindResource. Log resources are merged
        /// first, then Common resources.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Secure通信が選択できるかどうかチェック
            isSSLChecked = String.IsNullOrEmpty(Selnevel.Common.NetWork.XbapFTHelper.GetHostName());

            ResourceDictionary resDictFromDll;
            // A satellite resource DLL, when present, takes priority over the XAML built into the
            // assembly.
            resDictFromDll = ResourceLoader.LoadResource("log.resources.dll", "LogResources.baml");
            if (resDictFromDll != null)
            {
                this.Resources.MergedDictionaries.Add(resDictFromDll);
            }
            else
            {
                // The built-in XAML is used when there is no DLL. A UI culture outside the
                // global-model languages is then forced to English, so culture-dependent
                // formatting matches the English resources.
                if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(ViewLanguage.EN);
                }
                ResourceDictionary resDict = new ResourceDictionary();
                resDict.Source = new Uri("pack://application:,,,/Log;component/LogResources.xaml");
                this.Resources.MergedDictionaries.Add(resDict);
            }

            resDictFromDll = ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
            if (resDictFromDll != null)
            {
                this.Resources.MergedDictionaries.Add(resDictFromDll);
            }
            else
            {
                ResourceDictionary resDict = new ResourceDictionary();
                resDict.Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml");
                this.Resources.MergedDictionaries.Add(resDict);
            }

            try
            {
                // This must come after the merges above. If the key is missing, FindResource
                // throws, the catch ignores it, and the caption keeps its default.
                MsgBoxEx.Caption = (String)this.FindResource("Other_ApplicationName");
            }
            catch { }

            // Start returns false when another instance of the same tool already holds the lock.
            // Application_Exit releases the lock with End.
            if (exclusiveStartControl.Start(ExclusiveStartControl.AdminToolsNames.Log))
            {
                ConnectionData connectionData = new ConnectionData();
                // The Filter camera type skips the host-name check. It opens a message list page
                // wired to LogMessageBox.ShowMessage instead.
                if (connectionData.CamType == ConnectionData.CameraType.Filter)
                {
                    if (MainWindow != null)
                    {
                        // メッセージ確認ページへ遷移
                        String[] array1;
                        String[] array2;
                        LogMessageBox.GetMessageList(out array1, out array2);
                        MessageDebugPage messageDebugPage = new MessageDebugPage(MsgBoxEx, array1, array2);
                        messageDebugPage.ShowMessage += new MessageDebugPage.ShowMessageDelegate(LogMessageBox.ShowMessage);
                        ((NavigationWindow)MainWindow).NavigationService.Navigate(messageDebugPage);
                    }
                }
                else
                {
                    if (isShowVersion)
                    {
                        Version v = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                        MsgBoxEx.Show(v.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString() + "." + v.Revision.ToString(), MessageBoxButton.OK, MessageBoxImage.None);

                        ApplicationShutdown();
                    }
                    else if (String.IsNullOrEmpty(connectionData.HostName))
                    {
                        // ホスト名が取得できていない場合は終了
                        ShowMessageAndShutdown(LogMessageBox.MessageCode.Warning_CouldNotConnect);
                    }
                    else
                    {
                        // DownloadInfoの初期化
                        DownloadInfo = new DownloadInfoManagement(connectionData);


                        if (MainWindow != null)
                        {
                            MainPage page = new MainPage();
                            String windowTitle = MsgBoxEx.Caption;
                            // For example, caption "Log" and host "cam01" give the title "Log -
                            // cam01".
                            windowTitle = windowTitle + " - " + connectionData.HostNameForWindowTitle;
                            page.WindowTitle = windowTitle;
                            ((NavigationWindow)MainWindow).NavigationService.Navigate(page);
                        }
                        else
                        {
                            ShowMessageAndShutdown(LogMessageBox.MessageCode.Error_Other, "MainWindow is null.");
                        }
                    }
                }
            }
            else
            {
                ShowMessageAndShutdown(LogMessageBox.MessageCode.Warning_ConflictInSamePC);
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // 起動排他制御の終了
            exclusiveStartControl.End();
        }

        /// <summary>
        /// Every exception that reaches the dispatcher ends the application. WebException and
        /// OutOfMemoryException get their own codes. Anything else shows the full exception text,
        /// and Handled stops WPF's default crash.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is WebException)
            {
                // 通信エラー
                ShowMessageAndShutdown(LogMessageBox.MessageCode.Error_Connection);
            }
            else if (e.Exception is OutOfMemoryException)
            {
                // メモリ不足エラー
                ShowMessageAndShutdown(LogMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
            {
                // その他のエラー
                ShowMessageAndShutdown(LogMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }

            // 例外を処理済みにする
            e.Handled = true;
        }

        /// <summary>
        /// Used to marshal a call from a background thread back onto the dispatcher thread with
        /// both arguments.
        /// </summary>
        private delegate void ShowMessageAndShutdownDelegate(LogMessageBox.MessageCode msgCode, string errorInfo);
        /// <summary>
        /// メッセージを表示してアプリケーションを終了する
        /// </summary>
        /// <param name="msgCode">メッセージコード</param>
        public void ShowMessageAndShutdown(LogMessageBox.MessageCode msgCode)
        {
            ShowMessageAndShutdown(msgCode, null);
        }

        /// <summary>
        /// メッセージを表示してアプリケーションを終了する
        /// </summary>
        /// <param name="msgCode">メッセージコード</param>
        /// <param name="errorInfo">エラー情報</param>
        public void ShowMessageAndShutdown(LogMessageBox.MessageCode msgCode, string errorInfo)
        {
            // The call is marshalled only from a live dispatcher's background threads. Calls from
            // the dispatcher thread, or from a foreground thread, run the else branch directly.
            if(this.Dispatcher.Thread.IsAlive && (Thread.CurrentThread != this.Dispatcher.Thread) && (Thread.CurrentThread.IsBackground))
            {
                // CurrentThreadがBackgroundThreadの場合、Dispatcher経由で同メソッドを再発行する
                this.Dispatcher.Invoke(new ShowMessageAndShutdownDelegate(ShowMessageAndShutdown), msgCode, errorInfo);
            }
            else
            {
                // 二重に呼ばれないよう制御
                if (!isShowMessage)
                {
                    // The flag is set before the dialog opens and is never reset. A second error
                    // raised while the modal message is up, or later, shows nothing and does not
                    // repeat the shutdown.
                    isShowMessage = true;

                    // メインウインドウを無効化
                    if (MainWindow != null)
                    {
                        // Disabling the window blocks further input while the message is shown.
                        MainWindow.IsEnabled = false;
                    }

                    // メッセージを表示
                    if (errorInfo == null)
                    {
                        // A null errorInfo selects the plain message. The one-argument overload
                        // always passes null.
                        LogMessageBox.ShowMessage(MsgBoxEx, msgCode);
                    }
                    else
                    {
                        LogMessageBox.ShowMessageWithErrorInfo(MsgBoxEx, msgCode, errorInfo);
                    }

                    // Closes any other message boxes still shown through MsgBoxEx before the
                    // application closes.
                    MsgBoxEx.HideAll();

                    // アプリケーションを終了
                    ApplicationShutdown();
                }
            }
        }

        /// <summary>
        /// アプリケーションを終了する
        /// </summary>
        public void ApplicationShutdown()
        {
            // WM_CLOSE is posted, not sent, so the close happens later through the message queue.
            // Nothing happens if there is no MainWindow.
            if (MainWindow != null)
            {
                WindowInteropHelper helper = new WindowInteropHelper(MainWindow);
                // Flag 2, GA_ROOT in user32, gives the top-level root window that contains the
                // main window's handle. That root window is the one closed.
                IntPtr ptr = GetAncestor(helper.Handle, AncestorConstant.GetParent);

                PostMessage(ptr, WindowsMessageConstant.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// SSL拡張
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private bool OnRemoteCertificateValidationCallback(
            object sender, X509Certificate certificate,
            X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // 証明書の妥当性が確認されていれば、問題ない
            if (sslPolicyErrors == SslPolicyErrors.None) return true;

            // A null certificate hashes to an empty string, so it can still be compared with, and
            // stored as, the accepted hash.
            string certHash = (certificate != null) ? certificate.GetCertHashString() : String.Empty;

            // Only one accepted hash is kept. It stays null until the user first accepts, and each
            // later acceptance replaces it.
            if (acceptedCertHash != null)
            {
                // 受け入れ済みの証明書と同じ場合
                if (String.Equals(acceptedCertHash, certHash, StringComparison.OrdinalIgnoreCase)) return true;
            }

            // Any answer other than Yes rejects the connection. The result also overwrites
            // isSSLChecked.
            isSSLChecked = (MessageBoxResult.Yes == LogMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, LogMessageBox.MessageCode.Error_ConnectionDestinationNotSafe));

            // はいが選択された場合は次回ウィンドウ表示時には、同じ証明書に対してダイアログを表示しないようにSSL確認済みにする
            if (isSSLChecked)
            {
                acceptedCertHash = certHash;
            }
            return isSSLChecked;
        }

        #region Windows メッセージ
        // アプリケーション終了に使用する
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);   // メッセージポスト
        /// <summary>
        /// Win32 imports used only by ApplicationShutdown.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern IntPtr GetAncestor(IntPtr hwnd, int flags);   // ウィンドウハンドル取得

        // PostMessageで使用する定数
        private struct WindowsMessageConstant
        {
            /// <summary>
            /// The standard Win32 message asking a window to close.
            /// </summary>
            public const int WM_CLOSE = 0x0010; // WM_CLOSEの値
        }

        // GetAncestorで使用する定数
        private struct AncestorConstant
        {
            /// <summary>
            /// Passed as the flags argument of GetAncestor.
            /// </summary>
            public const int GetParent = 2; // GetParentの値
        }
        #endregion
    }
}
