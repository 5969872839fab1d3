/*
 * Sets up the log tool's WPF application. The constructor picks the UI culture from the ClickOnce
 * activation query, or else from the registry, creates the shared message box and installs a
 * process-wide certificate validation callback. Startup merges resource dictionaries, trying the
 * satellite DLL first and packed XAML as the fallback, then takes the exclusive-start lock.
 * Depending on the launch mode read from the registry, it shows a version box, a message debug
 * page or the main page bound to a DownloadInfoManagement. Errors from any thread go through
 * ShowMessageAndDisabled, and the lock is released on exit.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Navigation;
using System.Resources;
using System.Globalization;
using System.Threading;
using Selnevel.Common.Tools;
using Selnevel.Common.NetWork;
using Selnevel.Common.Control;
using Clipboard = System.Windows.Clipboard;

namespace Selnevel.AdminTool.Log
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Assigned only in the default launch-mode branch after a host name is found, so it stays
        /// null in the other modes and when HostName is empty.
        /// </summary>
        public DownloadInfoManagement DownloadInfo;
        /// <summary>
        /// Shared message box whose Caption is set from the Other_ApplicationName resource at
        /// startup; ShowMessageAndDisabled and the certificate callback both display through it.
        /// </summary>
        public MessageBoxEx MsgBoxEx { get; set; }
        /// <summary>
        /// Copied from ConnectionData.CamType only when the main page is shown; otherwise it keeps
        /// its default value.
        /// </summary>
        public ConnectionData.CameraType CameraType { get; private set; }

        /// <summary>
        /// Start is called in Application_Startup and End in Application_Exit; a failed Start leads
        /// to the Warning_LogConflictInSamePC message and a disabled window.
        /// </summary>
        private ExclusiveStartControl exclusiveStartControl = new ExclusiveStartControl();

        /// <summary>
        /// Latch set by the first ShowMessageAndDisabled call that runs on a non-redirected thread,
        /// so later errors show no further message boxes and do not close the window again.
        /// </summary>
        private bool isShowMessage;

        private bool isSSLChecked;

        /// <summary>
        /// Hash of the last certificate the user accepted in the validation callback; a later
        /// certificate with the same hash, compared ignoring case, passes without asking. Only one
        /// hash is kept, so accepting a different certificate replaces it.
        /// </summary>
        private string acceptedCertificateHash;

        [DllImport("user32", EntryPoint = "GetAncestor", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        [DllImport("user32", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public App()
        {

            // On runtimes whose major version is below 4, LoadCRuntimeDLL loads its DLL before any
            // other setup.
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }

            // Set only when the activation URL supplies a language, so the registry setting below
            // is read as a fallback.
            bool langchanged = false;

            //NetworkDistribution(ClickOnce)で起動した場合
            try
            {
                // Any exception in this block is swallowed by the empty catch below and leaves
                // langchanged false, so the registry is consulted instead. This includes an
                // unknown culture name passed to GetCultureInfo and a missing activation URI.
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    //URLの引数を取得
                    String strQuery = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    //文字列分解
                    System.Collections.Specialized.NameValueCollection queryParams = System.Web.HttpUtility.ParseQueryString(strQuery);

                    String argLang = queryParams.Get("lang");
                    if (!String.IsNullOrEmpty(argLang))
                    {
                        // A bare ZH value, compared ignoring case, is replaced by
                        // ViewLanguage.ZH_HANS before the culture lookup.
                        if (argLang.Equals(ViewLanguage.ZH, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            argLang = ViewLanguage.ZH_HANS;
                        }

                        System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(argLang);
                        langchanged = true;
                    }
                }
            }
            catch { }

            if (!langchanged)
            {
                // Unlike the block above, this lookup is outside any try, so an unrecognized
                // culture name from the registry makes GetCultureInfo throw out of the
                // constructor.
                String lang = LanguageModeOnRegistry.GetLanguageData();
                if (!String.IsNullOrEmpty(lang))
                {
                    if (lang.Equals(ViewLanguage.ZH, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        lang = ViewLanguage.ZH_HANS;
                    }
                    System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(lang);
                }
            }

            MsgBoxEx = new MessageBoxEx();
            // Raises the per-host concurrent connection limit of ServicePointManager to 16 for
            // every HTTP request the process makes.
            System.Net.ServicePointManager.DefaultConnectionLimit = 16;

            // The callback is process-wide, so every HTTPS request in the process goes through
            // OnRemoteCertificateValidationCallback.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
        }

#region Event
        /// <summary>
        /// 起動時のイベントメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            WindowLayout.SetWindowOption();

            // Source is null when the app is not browser-hosted, and the flag then keeps its
            // default false.
            if (System.Windows.Interop.BrowserInteropHelper.Source != null)
            {
                this.isSSLChecked = System.Windows.Interop.BrowserInteropHelper.Source.IsFile;
            }

            ResourceDictionary resDictFromDll;
            // The satellite resources DLL is tried first; a null return falls back to the XAML
            // compiled into the Log assembly.
            resDictFromDll = (ResourceDictionary)ResourceLoader.LoadResource("log.resources.dll", "LogResources.baml");
            if (resDictFromDll != null)
            {
                this.Resources.MergedDictionaries.Add(resDictFromDll);
            }
            else
            {
                // Only on the fallback path: if IsGlobalModelTwoLetter rejects the current UI
                // culture's lowercase two-letter code, the culture is reset to ViewLanguage.EN
                // before the built-in dictionary is loaded.
                if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(ViewLanguage.EN);
                }
                ResourceDictionary resDict = new ResourceDictionary();
                resDict.Source = new Uri("pack://application:,,,/Log;component/LogResources.xaml");
                this.Resources.MergedDictionaries.Add(resDict);
            }


            // Same DLL-first, packed-XAML-fallback pattern for the shared Common resources,
            // without the culture check.
            resDictFromDll = (ResourceDictionary)ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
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

            // FindResource throws when the key is in no merged dictionary, so this line must come
            // after both merges.
            this.MsgBoxEx.Caption = (String)this.FindResource("Other_ApplicationName");

            if (this.exclusiveStartControl.Start(ExclusiveStartControl.AdminToolsNames.LogController))
            {
                // Default shows only the version and disables the window, Debug opens the message
                // debug page, and any other mode connects to the camera.
                LaunchModeOnRegistry.LaunchMode mode = LaunchModeOnRegistry.GetLaunchMode();
                switch( mode ){
                    case LaunchModeOnRegistry.LaunchMode.Default:
                        //Version情報の表示
                        Version version = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion;
                        MsgBoxEx.Show(version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString(), MessageBoxButton.OK, MessageBoxImage.None);
                        ApplicationDisabled();
                        break;
                    case LaunchModeOnRegistry.LaunchMode.Debug:
                        //メッセージ表示
                        if (this.MainWindow != null)
                        {
                            //メッセージID取得
                            string[] contentList = null;
                            string[] captionList = null;
                            // Fills the content and caption arrays that the debug page receives,
                            // and ShowMessage is wired so the page displays messages through
                            // LogMessageBox.
                            LogMessageBox.GetMessageList(out contentList, out captionList);
                            //メッセージデバッグ用画面生成
                            MessageDebugPage debugPage = new MessageDebugPage(this.MsgBoxEx, contentList, captionList);
                            debugPage.ShowMessage += new MessageDebugPage.ShowMessageDelegate(LogMessageBox.ShowMessage);
                            //ページの切り替え
                            ((NavigationWindow)this.MainWindow).NavigationService.Navigate(debugPage);
                        }
                        break;

                    default:
                        ConnectionData connectionData = new ConnectionData();
                        // An empty HostName means there is no connection target, so the warning is
                        // shown, the window is disabled and DownloadInfo is never created.
                        if (String.IsNullOrEmpty(connectionData.HostName))
                        {
                            this.ShowMessageAndDisabled( LogMessageBox.MessageCode.Warning_CouldNotConnect );
                            break;
                        }

                        this.DownloadInfo = new DownloadInfoManagement(connectionData);

                        if (this.MainWindow != null)
                        {
                            MainPage mainPage = new MainPage();
                            this.CameraType = connectionData.CamType;

                            string caption = this.MsgBoxEx.Caption;
                            // For example, caption "Log" with HostNameForWindowTitle "cam1" gives
                            // the title "Log - cam1".
                            caption += " - " + connectionData.HostNameForWindowTitle;

                            mainPage.WindowTitle = caption;
                            //ページの切り替え
                            ((NavigationWindow)this.MainWindow).NavigationService.Navigate(mainPage);
                        }
                        break;
                }

            }
            else
            {
                this.ShowMessageAndDisabled(LogMessageBox.MessageCode.Warning_LogConflictInSamePC);
            }
        }

        /// <summary>
        /// 終了時のイベントメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Runs on every exit, including when Start failed at startup.
            this.exclusiveStartControl.End();
        }

        /// <summary>
        /// 未処理例外のイベントメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            //エラー発生時の処理
            if (e.Exception is System.Net.WebException)
            {
                //Cameraと通信不能メッセージを表示して終了
                ShowMessageAndDisabled(LogMessageBox.MessageCode.Error_Connection);
            }
            else if (e.Exception is System.OutOfMemoryException)
            {
                //メモリが不足しました
                ShowMessageAndDisabled(LogMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
            {
                //その他予期しないエラーです
                ShowMessageAndDisabled(LogMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }
            // Marking the exception handled keeps the dispatcher from ending the process. The app
            // stays open but disabled, except that Error_Other and Error_OutOfMemory also close
            // the main window.
            e.Handled = true;
        }
#endregion
        /// <summary>
        /// Passing null errorInfo selects LogMessageBox.ShowMessage rather than
        /// ShowMessageWithErrorInfo.
        /// </summary>
        public void ShowMessageAndDisabled(LogMessageBox.MessageCode msgCode)
        {
            ShowMessageAndDisabled(msgCode, null);
        }

        /// <summary>
        /// Matches the one-argument overload, which is what Invoke calls when marshalling, so
        /// errorInfo is dropped on that path.
        /// </summary>
        private delegate void ShowMessageAndDisabledDelegate(LogMessageBox.MessageCode msgCode);

        public void ShowMessageAndDisabled(LogMessageBox.MessageCode msgCode, string errorInfo)
        {
            // Only background threads other than the live UI thread are redirected, and Invoke
            // blocks until the UI thread has handled the message. A foreground worker thread falls
            // through and runs the rest on its own thread.
            if (this.Dispatcher.Thread.IsAlive &&
                Thread.CurrentThread != this.Dispatcher.Thread &&
                Thread.CurrentThread.IsBackground)
            {
                this.Dispatcher.Invoke(new ShowMessageAndDisabledDelegate(ShowMessageAndDisabled), msgCode);

                return;
            }

            if (!this.isShowMessage)
            {
                this.isShowMessage = true;
                // The window is disabled before the message box appears.
                ApplicationDisabled();

                if (this.MsgBoxEx != null)
                {
                    if (errorInfo == null)
                    {
                        LogMessageBox.ShowMessage(this.MsgBoxEx, msgCode);
                    }
                    else
                    {
                        LogMessageBox.ShowMessageWithErrorInfo(this.MsgBoxEx, msgCode, errorInfo);
                    }
                    this.MsgBoxEx.HideAll();
                }

                // Only these two codes close the window; every other code leaves it open but
                // disabled.
                if ((msgCode == LogMessageBox.MessageCode.Error_Other) ||
                    (msgCode == LogMessageBox.MessageCode.Error_OutOfMemory))
                {
                    if (this.MainWindow != null)
                    {
                        var interopHelper = new System.Windows.Interop.WindowInteropHelper(this.MainWindow);
                        // Passes the main window's handle with flag 2 to GetAncestor, then posts
                        // message 0x0010 to the returned handle; PostMessage queues it and returns
                        // without waiting.
                        var nbtHandle = GetAncestor(interopHelper.Handle, 2);
                        PostMessage(nbtHandle, 0x0010, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
        }

        public void ApplicationDisabled()
        {
            // A call from any thread other than the live UI thread re-enters through Invoke, which
            // waits until the UI thread has run it.
            if (this.Dispatcher.Thread.IsAlive == true &&
                this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(
                    new Action(ApplicationDisabled));

                return;
            }

            if (this.MainWindow != null)
            {
                this.MainWindow.IsEnabled = false;
            }
        }

        private bool OnRemoteCertificateValidationCallback(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // A certificate with no policy errors is accepted at once; only failing certificates
            // reach the hash check and the user prompt.
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }

            if (certificate == null)
            {
                return false;
            }

            // With no hash stored yet, String.Equals against null returns false, so the first
            // failing certificate always prompts the user.
            string certificateHash = certificate.GetCertHashString();
            if (String.Equals(this.acceptedCertificateHash, certificateHash, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // A Yes answer accepts the certificate and remembers its hash, while any other result
            // rejects the connection.
            bool accepted = ( MessageBoxResult.Yes == LogMessageBox.ShowMessage( ( ( App ) App.Current ).MsgBoxEx , LogMessageBox.MessageCode.Error_ConnectionDestinationNotSafe ) );
            if (accepted)
            {
                this.acceptedCertificateHash = certificateHash;
            }
            return accepted;
        }
    }
}
