/*
 * Sets up and runs the WPF admin tool application. The constructor prepares the shared message
 * box, the HTTP connection limit and a process-wide certificate check. Startup merges three
 * language resource dictionaries, each loaded from a satellite DLL or else from a pack URI, and
 * then uses a launch mode read from the registry to choose between a version box, a message debug
 * page and the main page. Unhandled exceptions go to ShowMessageAndDisabled, which disables the
 * main window, shows one message and, for severe errors, asks the root window to close. Connection
 * data is built in memory, written to the registry on request and removed from it on exit, along
 * with the language data.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Windows;
using Selnevel.Common.NetWork;
using Selnevel.Common.Tools;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Globalization;
using System.Threading;
using Selnevel.AdminTool.AdminTools;
using Selnevel.Common.Control;
using System.Security.Policy;
using System.Windows.Navigation;
using System.Runtime.InteropServices;
using System.Deployment.Application;

namespace Selnevel.AdminTool.AdminTools
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region For Memory releasing leak problem
        /// <summary>
        /// Carries both arguments when ShowMessageAndDisabled has to re-run itself on the
        /// dispatcher thread.
        /// </summary>
        private delegate void ShowMessageAndDisabledDelegate(AdminToolsMessageBox.MessageCode msgCode, string errorInfo);

        /// <summary>
        /// GetAncestor flag for the root window
        /// </summary>
        private const int GaRoot = 2;

        /// <summary>
        /// Window message that closes a window
        /// </summary>
        private const int WmClose = 0x0010;

        /// <summary>
        /// With GaRoot (2), GetAncestor returns the root window that owns the given handle.
        /// </summary>
        [DllImport("user32", EntryPoint = "GetAncestor", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);
        /// <summary>
        /// PostMessage queues the message and returns without waiting for it to be handled.
        /// </summary>
        [DllImport("user32", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Message Box
        /// </summary>
        public MessageBoxEx MsgBoxEx
        {
            // Assigned in the constructor and used by startup, the error path and the certificate
            // callback.
            get;
            set;
        }

        /// <summary>
        /// Avoid already be shown dialog again.
        /// </summary>
        private bool isShowMessage;
        #endregion
        /// <summary>
        /// mutexをチェックするタイマー
        /// </summary>
        public System.Windows.Threading.DispatcherTimer CheckMutexTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// true when the launch mode from argument is KeepLang
        /// </summary>
        public bool IsKeepLangMode
        {
            // Read on exit: while false, any language data stored in the registry is cleared.
            get;
            set;
        }

        /// <summary>
        /// Avoid message show repeat. 
        /// </summary>
        private bool isSSLChecked;

        /// <summary>
        /// Hash of the certificate the user agreed to connect with.
        /// </summary>
        private string acceptedCertificateHash;

        public string DisplayCulture
        {
            get;
            set;
        }

        /// <summary>
        /// Null until SetConnectionData runs; ClearConnectionDataFromRegistry sets it back to null.
        /// </summary>
        public ConnectionData ConnectData
        {
            get;
            set;
        }

        /// <summary>
        /// Constractor
        /// </summary>
        public App()
        {
            // On a runtime whose major version is below 4, a C runtime DLL is loaded before
            // anything else.
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }
            // For ClickOnce deployment
            try {
                // The empty catch swallows any exception raised while reading the ClickOnce
                // activation URI, so construction continues either way.
                if(ApplicationDeployment.IsNetworkDeployed) {
                    string queryString = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    System.Web.HttpUtility.ParseQueryString(queryString);
                }
            }
            catch
            {
            }

            // For MsgBoxEx
            this.MsgBoxEx = new MessageBoxEx();

            // Raises the number of concurrent connections allowed per host to 16.
            ServicePointManager.DefaultConnectionLimit = 16;
            // The callback is process-wide, so every HTTPS request made through
            // ServicePointManager is checked by OnRemoteCertificateValidationCallback.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);

            DisplayCulture = string.Empty;
            ConnectData = null;

            // Unless something sets this to true, the exit handler clears the stored language
            // data.
            IsKeepLangMode = false;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Get language resource.

            // Record whether the application was launched from a local file.
            if (BrowserInteropHelper.Source != null)
            {
                // Stays false unless the application is hosted in a browser and its source URI is
                // a file.
                isSSLChecked = BrowserInteropHelper.Source.IsFile;
            }
            // Text message language
            ResourceDictionary source = ResourceLoader.LoadResource("AdminToolsResources.resources.dll", "AdminToolsResources.baml");
            // When the satellite DLL can't be loaded, the fallback XAML is used. If the UI
            // language's two-letter code, for example "ja" from ja-JP, fails the
            // IsGlobalModelTwoLetter check, the culture is first switched to English.
            if (source != null)
            {
                this.Resources.MergedDictionaries.Add(source);
            }
            else {
                if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(ViewLanguage.EN);
                }
                this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/AdminToolsResources;component/AdminToolsResources.xaml") });
            }
            // Same pattern for the common admin strings. In WPF, a dictionary merged later wins
            // when two dictionaries share a key.
            source = ResourceLoader.LoadResource("AdminCommonResources.resources.dll", "AdminCommonResources.baml");
            if (source != null)
            {
                this.Resources.MergedDictionaries.Add(source);
            }
            else
            {
                this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/AdminCommonResources;component/AdminCommonResources.xaml") });
            }
            source = ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
            if (source != null)
            {
                this.Resources.MergedDictionaries.Add(source);
            }
            else
            {
                this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml") });
            }

            // Done only after the merges above, since the application name lives in the merged
            // resources.
            MsgBoxEx.Caption = (string)AdminToolsResource.GetResource("Other_ApplicationName");

            // The registry value decides which of the three startup paths below runs.
            LaunchModeOnRegistry.LaunchMode mode = LaunchModeOnRegistry.GetLaunchMode();
            
            // Create the startup window

            switch (mode)
            {
                case LaunchModeOnRegistry.LaunchMode.Version:
                    Version ver = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                    MsgBoxEx.Show(ver.Major.ToString() + "." + ver.Minor.ToString() + "." + ver.Build.ToString() + "." + ver.Revision.ToString(), MessageBoxButton.OK, MessageBoxImage.None);
                    // The main window is disabled so that only the box can be used. The
                    // application is not closed here.
                    ApplicationDisabled();
                    break;

                case LaunchModeOnRegistry.LaunchMode.Message:
                    if (MainWindow != null)
        {
                        string[] messageList, statusMessagelist;
                        // GetMessageList fills only messageList, one text per code except None, so
                        // the status list passed on is null.
                        AdminToolsMessageBox.GetMessageList(out messageList, out statusMessagelist);
                        MessageDebugPage messagePage = new MessageDebugPage(this.MsgBoxEx, messageList, statusMessagelist);
                        // Binds the overload that takes an int code, which sends Error_Other
                        // through the error-info display with the status message attached.
                        messagePage.ShowMessage += new MessageDebugPage.ShowMessageDelegate(AdminToolsMessageBox.ShowMessage);
                        ((NavigationWindow)MainWindow).NavigationService.Navigate(messagePage);
            }

                    break;

                default :
                    // If MainWindow is null, nothing is navigated and no page appears.
                    if (MainWindow != null)
                    {
                        MainPage mainPage = new MainPage();
                        ((NavigationWindow)MainWindow).NavigationService.Navigate(mainPage);
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes the registry connection data first, then the language data unless keep-language
        /// mode is set, then stops the mutex timer.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
                {
            // Clear data from registry
            ClearConnectionDataFromRegistry();

            // Clear language info if necessary.
            if (IsKeepLangMode == false && LanguageModeOnRegistry.GetLanguageData() != string.Empty)
            {
                // Reached only when language data is stored and keep-language mode is off.
                LanguageModeOnRegistry.ClearLanguageData();
        }

            // Stop timer
            this.CheckMutexTimer.Stop();
                }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // An out-of-memory error is shown without details; any other exception passes its full
            // ToString text, stack trace included, as error info.
            if (e.Exception is OutOfMemoryException)
            {
                // For releaseing memory leak
                ShowMessageAndDisabled(AdminToolsMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
            {
                ShowMessageAndDisabled(AdminToolsMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }

            // Ignore this exception
            e.Handled = true;
        }

        /// <summary>
        /// Display the error message and set the application disabled
        /// </summary>
        /// <param name="msgCode">The error code</param>
        public void ShowMessageAndDisabled(AdminToolsMessageBox.MessageCode msgCode)
        {
            // A null errorInfo makes the two-argument overload choose the plain ShowMessage path.
            ShowMessageAndDisabled(msgCode, null);
        }

        /// <summary>
        /// Display the error message and set the application disabled
        /// </summary>
        /// <param name="msgCode">The error code</param>
        /// <param name="errorInfo">The error message</param>
        public void ShowMessageAndDisabled(AdminToolsMessageBox.MessageCode msgCode, string errorInfo)
        {
            // for thread
            if (this.Dispatcher.Thread.IsAlive && Thread.CurrentThread != this.Dispatcher.Thread && Thread.CurrentThread.IsBackground)
            {
                // Only a background thread other than the dispatcher's is marshalled here; Invoke
                // blocks until the UI thread finishes. A foreground worker thread falls through
                // and runs the body directly.
                this.Dispatcher.Invoke(new ShowMessageAndDisabledDelegate(ShowMessageAndDisabled), new object[] { msgCode, errorInfo });
            }
            else
            {
                // Check repeat of Show message
                if (!isShowMessage)
                {
                    // Set before anything is shown and never cleared here, so after the first
                    // call, later calls show nothing.
                    isShowMessage = true;

                    // Disanble application for a while.
                    ApplicationDisabled();

                    // Hide waiting animation if that working.
                    if (MsgBoxEx != null)
                    {
                        // Show the message
                        if (errorInfo == null)
                        {
                            // For a Yes/No code such as Error_ConnectionDestinationNotSafe, the
                            // user's answer is discarded here.
                            AdminToolsMessageBox.ShowMessage(MsgBoxEx, msgCode);
                        }
                        else
                        {
                            AdminToolsMessageBox.ShowMessageWithErrorInfo(MsgBoxEx, msgCode, errorInfo);
                        }

                        // Runs only after the show call above has returned.
                        MsgBoxEx.HideAll();
                    }

                    // WORKAROUND FOR THAT CANNOT EXIT APPLICATION IF EXCEPTION OCCURRED AT Sliderbar.
                    // If exception occurred, exit application by forced(Waiting cross mark not disappear).
                    if (msgCode == AdminToolsMessageBox.MessageCode.Error_Other || msgCode == AdminToolsMessageBox.MessageCode.Error_OutOfMemory)
                    {
                        // The bellow procedure realize that close() from the event inside.
                        if (MainWindow != null)
                        {
                            // Get the root window of the MainWindow's handle.
                            WindowInteropHelper winHelp = new WindowInteropHelper(MainWindow);
                            // GaRoot walks from the MainWindow handle up to its root window, and
                            // WM_CLOSE (0x0010) is posted there. The close therefore happens after
                            // the current event handler unwinds, not inside it.
                            IntPtr threadPtr = GetAncestor(winHelp.Handle, GaRoot);

                            // Ask the root window to close.
                            PostMessage(threadPtr, WmClose, IntPtr.Zero, IntPtr.Zero);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disable the application
        /// </summary>
        public void ApplicationDisabled()
        {
            // Marshals only when the dispatcher thread is alive and the caller is another thread.
            if (this.Dispatcher.Thread.IsAlive && this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new Action(ApplicationDisabled), new object[] { });
            }
            else
            {
                if (MainWindow != null)
                {
                    // Nothing here re-enables the window, so input stays blocked from this point
                    // on.
                    MainWindow.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// SSLエラー時の証明書のチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // A certificate with no policy errors is accepted without asking the user.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            // A null certificate has no hash, which fails both checks below and leads to
            // rejection.
            string certificateHash = (certificate != null) ? certificate.GetCertHashString() : null;
            // Only one hash is remembered. If the user accepted certificate A, A passes silently
            // later on, while a different certificate B prompts again and, if accepted, replaces
            // A.
            if (certificateHash != null && acceptedCertificateHash != null
                && string.Equals(certificateHash, acceptedCertificateHash, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (certificateHash != null && MessageBoxResult.Yes == AdminToolsMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminToolsMessageBox.MessageCode.Error_ConnectionDestinationNotSafe))
            {
                // Remembered so that later connections presenting the same certificate don't
                // prompt again.
                acceptedCertificateHash = certificateHash;
                return true;
            }
            else
            {
                // Reached for a null certificate, or when the prompt returns anything other than
                // Yes, including None when the message box is null.
                return false;
            }
        }

        /// <summary>
        /// 共通領域に保持する接続情報を設定する
        /// </summary>
        /// <param name="hostName">ホスト名</param>
        /// <param name="port">ポート番号</param>
        /// <param name="isSSL">SSLかどうか</param>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        /// <param name="proxyUserName">プロキシユーザ名</param>
        /// <param name="proxyPassword">プロキシユーザパスワード</param>
        /// <param name="camType">形名</param>
        public void SetConnectionData(string hostName, string port, bool isSSL
                                    , string userName, string password
                                    , string proxyUserName, string proxyPassword
                                    , ConnectionData.CameraType camType)
        {
            this.ConnectData = new ConnectionData()
            {
                HostName = hostName + (string.IsNullOrEmpty(port) ? string.Empty : ":" + port)
                , ConnectType = (isSSL)? ConnectionData.ConnectionType.Https: ConnectionData.ConnectionType.Http
                , UserName = userName
                , Password = password
                , ProxyUserName = proxyUserName
                , ProxyPassword = proxyPassword
                , CamType = camType
            };
        }

        /// <summary>
        /// レジストリに接続情報を設定する
        /// </summary>
        public void SetConnectionDataForRegistry()
        {
            // With no connection data set, nothing is written.
            if (this.ConnectData != null)
            {
                this.ConnectData.SetConnectionData();
            }
        }

        /// <summary>
        /// 接続情報をレジストリから削除する
        /// </summary>
        public void ClearConnectionDataFromRegistry()
        {
            // Clears the data only when IsConnectionData reports it present; otherwise ConnectData
            // is kept in memory.
            if (this.ConnectData != null && this.ConnectData.IsConnectionData())
            {
                this.ConnectData.ClearConnectionData();
                this.ConnectData = null;
            }
        }
    }
}
