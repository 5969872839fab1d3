/*
 * Sets up and tears down the application: it picks the UI language, loads resource dictionaries,
 * makes sure only one instance runs, and sends the start-up to a version, debug or normal main
 * page. The constructor picks the culture (activation-URI query first, registry second) before
 * MsgBoxEx is built, then starts a WMI power-event watcher and a background worker that sends an
 * ack every fifty seconds or so. Power events, unhandled UI exceptions, certificate prompts and
 * exit all end up in ApplicationDisabled or ShowMessageAndDisabled. Those methods stop the watcher
 * and ack, unlock the camera and save the download index, and they marshal to the dispatcher
 * thread when called from elsewhere.
 */
using System;
using System.Linq;
using System.Windows;
using Selnevel.RecordedVideoUtility.Logic;
using Selnevel.RecordedVideoUtility.UI;
using System.Threading;
using System.ComponentModel;
using System.Windows.Threading;
using Selnevel.RecordedVideoUtility.Logic.Network;
using System.Net;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using Selnevel.RecordedVideoUtility.Logic.Util;
using System.Windows.Interop;
using System.Windows.Navigation;
using Selnevel.Common.Control;
using Selnevel.Common.Tools;
using System.Globalization;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Web;
using System.Deployment.Application;


namespace Selnevel.RecordedVideoUtility
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Read on every pass of the ack worker thread; setting it true skips the ack call but
        /// keeps the loop running.
        /// </summary>
        public bool StopSendingAck = false;
        /// <summary>
        /// Set by the first ShowMessageAndDisabled call and never cleared, so only one fatal
        /// message is ever shown per run.
        /// </summary>
        private bool isShowMessage = false;
        /// <summary>
        /// Holds the hash of the one certificate the user agreed to trust; a newer acceptance
        /// replaces it.
        /// </summary>
        private string acceptedCertificateHash = null;
        /// <summary>
        /// Start is called in Application_Startup and End in Application_Exit; a false Start means
        /// another instance holds the lock.
        /// </summary>
        ExclusiveStartControl exclusiveStartControl = new ExclusiveStartControl();



        private ManagementEventWatcher powerModeChangedEventWatcher;
        private BackgroundWorker backgroundAckWorker;
        public App()
        {
            // On a runtime below major version 4, the C runtime DLL is loaded explicitly before
            // anything else runs.
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }

            // Becomes true only when the ClickOnce activation URI carries a non-empty "lang"
            // value; it decides whether the registry language is consulted.
            bool IsUriQueryExisted = false;

            // Any exception while reading or applying the URI language is swallowed, which leaves
            // IsUriQueryExisted false so the registry setting is tried instead.
            try
            {

                if (ApplicationDeployment.IsNetworkDeployed == true)
                {

                    string uriString = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    NameValueCollection nvc;
                    nvc = HttpUtility.ParseQueryString(uriString);
                    string language = nvc.Get("lang");
                    if (string.IsNullOrEmpty(language) == false)
                    {
                        //for old zh
                        if (language.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // A stored value equal to ViewLanguage.ZH, compared ignoring case, is
                            // mapped to ViewLanguage.ZH_HANS before the culture is looked up.
                            language = ViewLanguage.ZH_HANS;
                        }
                        

                        System.Threading.Thread.CurrentThread.CurrentUICulture
                            = System.Globalization.CultureInfo.GetCultureInfo(language);
                        IsUriQueryExisted = true;
                    }
                }
            }
            catch
            {
                //No need to do anything
                //just ignore the Exception
            }

            // Registry fallback: an empty or missing value leaves the thread's UI culture
            // unchanged.
            if (!IsUriQueryExisted)
            {
                //Change the current culture setting at App initialization
                //before initializing applicaion itslef.
                string language = LanguageModeOnRegistry.GetLanguageData();
                if (string.IsNullOrEmpty(language) == false)
                {
                    //for old zh
                    if (language.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase))
                    {
                        language = ViewLanguage.ZH_HANS;
                    }

                    System.Threading.Thread.CurrentThread.CurrentUICulture
                        = System.Globalization.CultureInfo.GetCultureInfo(language);
                }

            }

            //MessageBoxEx must be created after CurrentCulture changed
            //due to the Resources are loaded from current thread in MessageBoxEx constructor
            MsgBoxEx = new MessageBoxEx();

            // Watches for Win32_PowerManagementEvent so that sleep and resume reach
            // SystemEvents_PowerModeChanged; Stop is called on exit and on disabling.
            WqlEventQuery query = new WqlEventQuery("Win32_PowerManagementEvent");
            powerModeChangedEventWatcher = new ManagementEventWatcher(query);
            powerModeChangedEventWatcher.EventArrived += new EventArrivedEventHandler(SystemEvents_PowerModeChanged);
            powerModeChangedEventWatcher.Start();

            // The worker is only prepared here; StartAck starts it, and CancelAsync in exit, sleep
            // and disabling stops it.
            backgroundAckWorker = new BackgroundWorker();
            backgroundAckWorker.WorkerSupportsCancellation = true;
            backgroundAckWorker.DoWork +=
                new DoWorkEventHandler(backgroundAckWorker_DoWork);

            // Raises the per-host concurrent connection limit of the process-wide
            // ServicePointManager to 16.
            ServicePointManager.DefaultConnectionLimit = 16;
            // The certificate callback is global to the process, so every HTTPS request made by
            // the app goes through OnRemoteCertificateValidationCallback.
            ServicePointManager.ServerCertificateValidationCallback
                = new System.Net.Security.RemoteCertificateValidationCallback(
                    OnRemoteCertificateValidationCallback);
        }


        #region Public property

        public MessageBoxEx MsgBoxEx 
        {
            get;
            set;
        }
        #endregion

        #region Event   Application_Exit
        /// <summary>
        /// The cleanup order is: stop the watcher, cancel ack, unlock the camera, save the index,
        /// let MainPage save its recent-download list, free and maybe delete the decoder library,
        /// and finally release the exclusive-start lock.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {

            powerModeChangedEventWatcher.Stop();
            //stop ack
            backgroundAckWorker.CancelAsync();

            // The version, debug and conflict starts never initialize the camera objects.
            //unlock
            if (RiUtilityGlobal.Instance.CameraCommunicator != null)
            {
                RiUtilityGlobal.Instance.CameraCommunicator.Unlock();
            }

            //save Index before exit
            if (RiUtilityGlobal.Instance.IndexMng != null)
            {
                RiUtilityGlobal.Instance.IndexMng.SaveIndex(RiUtilityGlobal.Instance.HostDownloadFolderPath);
            }

            //save recent download list[contains filters]
            if (MainWindow != null)
            {
                MainPage mainpage = MainWindow.Content as MainPage;
                if (mainpage != null)
                {
                    mainpage.MainPage_Exit();
                }
            }

            UtilFunction.FreeDecLib();

            // The decoder DLL is deleted only when the register list does not exist, and only
            // after FreeDecLib has been called.
            if (!UtilFunction.IsRegisterLstExists())
            {
                UtilFunction.DeleteDecLibDll();
            }
            
            exclusiveStartControl.End();
        }
        #endregion

        #region Event   Application_Startup
        /// <summary>
        /// App and common resources each come first from a satellite DLL and otherwise from the
        /// packaged XAML, so FindResource for the caption works only after both merges.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            WindowLayout.SetWindowOption(); 
            //Load DLL  Resource.baml
            ResourceDictionary restDictLoaded = ResourceLoader.LoadResource("record.resources.dll", "RecordedVideoUtilityResources.baml");
            if (restDictLoaded != null)
            {
                Resources.MergedDictionaries.Add(restDictLoaded);
            }
            else
            {
                //Check the OS Language,if it is not support ,then use English replaced 
                if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                {
                    Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(ViewLanguage.EN);
                }
                //Load the local Resource
                Resources.MergedDictionaries.Add(new ResourceDictionary()
                {

                    Source = new Uri("pack://application:,,,/Record;component/RecordedVideoUtilityResources.xaml")
                });
            }


            //Common
            restDictLoaded = ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
            if (restDictLoaded != null)
            {
                Resources.MergedDictionaries.Add(restDictLoaded);
            }
            else
            {
                Resources.MergedDictionaries.Add(new ResourceDictionary()
                {
                    Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml")
                });
            }


            // FindResource throws when the key is missing, so the caption needs the merged
            // dictionaries above.
            MsgBoxEx.Caption = (string)this.FindResource("Other_ApplicationName");

            // Every launch mode runs only while this instance holds the exclusive lock; otherwise
            // control falls through to the same-PC conflict warning.
            if (exclusiveStartControl.Start(ExclusiveStartControl.AdminToolsNames.RecUtility))
            {
                LaunchModeOnRegistry.LaunchMode enteringMode = LaunchModeOnRegistry.GetLaunchMode();

                switch (enteringMode)
                {
                    case LaunchModeOnRegistry.LaunchMode.AppersionInfoMode:    //Export Version 
                        Version version = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                        MsgBoxEx.Show(version.Major.ToString() + "." + version.Minor.ToString() + "."
                            + version.Build.ToString() + "." + version.Revision.ToString());
                        ApplicationDisabled();
                        break;
                    case LaunchModeOnRegistry.LaunchMode.DebugMode:   // Debug Mode 
                        if (MainWindow != null)
                        {
                            string[] strErrors = null;
                            string[] strWarnings = null;
                            // Fills both arrays with the known error and warning messages, which
                            // the debug page lists; picking one raises ShowMessage, wired to
                            // SDCardMessageBox.ShowMessage.
                            SDCardMessageBox.GetMessageList(out strErrors, out strWarnings);

                            MessageDebugPage pgMsgDebug = new MessageDebugPage(MsgBoxEx, strErrors, strWarnings);
                            pgMsgDebug.ShowMessage += SDCardMessageBox.ShowMessage;

                            ((NavigationWindow)MainWindow).NavigationService.Navigate(pgMsgDebug);
                        }
                        break;
                    default:  // normal
                        {
                            // Only this branch initializes RiUtilityGlobal; the version, debug and
                            // conflict paths leave its camera objects null, which is why exit
                            // checks them.
                            RiUtilityGlobal.Instance.Initialize();
                            
                            // With no host name there is nothing to connect to, so the app shows
                            // the could-not-connect warning and disables itself without opening
                            // MainPage.
                            if (string.IsNullOrEmpty(RiUtilityGlobal.Instance.ConnectionData.HostName))
                            {
                                ShowMessageAndDisabled(
                                    SDCardMessageBox.MessageCode.Warning_CouldNotConnect);

                                break;
                            }

                            if (MainWindow != null)
                            {
                                MainPage mainPage = new MainPage();

                                string strWindowTitle = MsgBoxEx.Caption;
                                // The window title becomes the caption plus the host's title name,
                                // for example "AppName - host01".
                                strWindowTitle += " - " + RiUtilityGlobal.Instance.ConnectionData.HostNameForWindowTitle;

                                mainPage.WindowTitle = strWindowTitle;

                                ((NavigationWindow)MainWindow).NavigationService.Navigate(mainPage);

                            }
                        }
                        break;
                }
                return;
            }
            
            //if exist previously opened RecUtility, then showing message and disabled this instance.
            ShowMessageAndDisabled(
                    SDCardMessageBox.MessageCode.Warning_ConflictRecUtilitySamePC);
        }
        #endregion

        

        #region Application_DispatcherUnhandledException

        /// <summary>
        /// An explicit delegate type lets Dispatcher.Invoke target the one-argument overload of
        /// ShowMessageAndDisabled.
        /// </summary>
        delegate void ShowMessageAndDisabledDelegate(SDCardMessageBox.MessageCode msgCode);

        /// <summary>
        /// Marking the exception handled keeps WPF from ending the process; connection errors leave
        /// the window open but disabled, while out-of-memory and other errors also close it.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is WebException)
            {
                ShowMessageAndDisabled(SDCardMessageBox.MessageCode.Error_Connection);
            }
            else if (e.Exception is System.OutOfMemoryException)
            {
                ShowMessageAndDisabled(SDCardMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
            {
                ShowMessageAndDisabled(SDCardMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }
            e.Handled = true;
        }
        #endregion

        #region Computer Wake Up Event, SYSTEMEVENTS
        /// <summary>
        /// WMI raises this on a non-UI thread; the UI part of the resume case is marshalled inside
        /// ShowMessageAndDisabled.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, EventArrivedEventArgs e)
        {
            switch (Convert.ToInt32(e.NewEvent.Properties["EventType"].Value))
            {
                //PBT_APMSUSPEND 
                case 0x04:
                    //Sleep
                    backgroundAckWorker.CancelAsync();
                    // Sleep releases the camera lock and saves the index, so no state is lost if
                    // the machine never resumes.
                    RiUtilityGlobal.Instance.CameraCommunicator.Unlock();
                    RiUtilityGlobal.Instance.IndexMng.SaveIndex(RiUtilityGlobal.Instance.HostDownloadFolderPath);
                    break;
                // After resume the session is not restored; the user is told to restart and the
                // app is disabled.
                case 0x07:
                    //Resume
                    ShowMessageAndDisabled(SDCardMessageBox.MessageCode.Warning_UrgedRestart);
                    break;
            }
        }
        #endregion

        #region Event   OnRemoteCertificateValidationCallback
        private bool OnRemoteCertificateValidationCallback(
             object sender,
             X509Certificate certificate,
             X509Chain chain,
             System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // A certificate with no policy errors is accepted without asking.
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }

            // A null certificate gives a null hash, which never matches the cached hash, so the
            // user is asked every time.
            string certificateHash = (certificate != null) ? certificate.GetCertHashString() : null;
            if ((certificateHash != null) && (certificateHash == acceptedCertificateHash))
            {
                return true;
            }
            else
            {
                // The user's Yes accepts this certificate and caches its hash, so later requests
                // to the same server skip the prompt; No refuses this request only.
                bool accepted = MessageBoxResult.Yes
                    == SDCardMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx,
                            SDCardMessageBox.MessageCode.Error_ConnectionDestinationNotSafe);
                if (accepted)
                {
                    acceptedCertificateHash = certificateHash;
                }
                return accepted;
            }
        }
        #endregion

        #region backgroundAckWorker
        /// <summary>
        /// Each cycle waits 50 one-second sleeps, checking for cancellation every second, then
        /// sends an ack if the camera has an Exmem object and StopSendingAck is false.
        /// </summary>
        private void backgroundAckWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            while (!worker.CancellationPending)
            {
                for (int i = 0; i < 50; i++)
                {
                    if (worker.CancellationPending)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                WvHttpExmem exmem = RiUtilityGlobal.Instance.CameraCommunicator.Exmem;
                if (exmem != null)
                {
                    if (!StopSendingAck)
                    {
                        exmem.Ack();
                    }
                }
            }
            // Reports cancellation to RunWorkerCompleted when the loop ended because CancelAsync
            // was called.
            e.Cancel = worker.CancellationPending;
        }
        private void AckThread(object arg)
        {
            WvHttpExmem exmem = arg as WvHttpExmem;
            if (exmem != null)
            {
                if (!StopSendingAck)
                {
                    exmem.Ack();
                }                
            }
        }

        /// <summary>
        /// RunWorkerAsync throws if the worker is still busy, so this must not be called again
        /// while acks are running or shutting down.
        /// </summary>
        public void StartAck()
        {
            backgroundAckWorker.RunWorkerAsync(RiUtilityGlobal.Instance.ConnectionData);

        }
        #endregion

        #region ApplicationDisabled

        /// <summary>
        ///  Disabled Application
        /// </summary>
        public void ApplicationDisabled()
        {

            // When called off the dispatcher thread while that thread is alive, the method re-runs
            // itself synchronously on the dispatcher and returns, so the window and global objects
            // are only touched there.
            if (
                 this.Dispatcher.Thread.IsAlive &&
                Thread.CurrentThread != this.Dispatcher.Thread)
            {
                Dispatcher.Invoke(new Action(ApplicationDisabled));
                return;
            }

            // Disabling leaves the window open but unusable: the watcher stops, input is blocked,
            // ack is cancelled, the camera is unlocked and the index saved.
            if (powerModeChangedEventWatcher != null)
            {
                powerModeChangedEventWatcher.Stop();
            }


            //Windows enable setting
            if (MainWindow != null)
            {
                MainWindow.IsEnabled = false;
            }

            //stop ack
            if (backgroundAckWorker != null)
            {
                backgroundAckWorker.CancelAsync();
            }
            //Camera unlock
            if (RiUtilityGlobal.Instance.CameraCommunicator != null)
            {
                RiUtilityGlobal.Instance.CameraCommunicator.Unlock();
            }
            // index save
            if (RiUtilityGlobal.Instance.IndexMng != null)
            {
                RiUtilityGlobal.Instance.IndexMng.SaveIndex(RiUtilityGlobal.Instance.HostDownloadFolderPath);
            }
        }


        /// <summary>
        /// Passes a null errorInfo, which selects the plain message without extra error text.
        /// </summary>
        public void ShowMessageAndDisabled(SDCardMessageBox.MessageCode msgCode)
        {
            ShowMessageAndDisabled(msgCode, null);
        }

        public void ShowMessageAndDisabled(SDCardMessageBox.MessageCode msgCode, string errorInfo)
        {

            

            // Only background threads other than a live dispatcher thread are marshalled; the call
            // blocks until the dispatcher has handled the message code.
            if (
                 this.Dispatcher.Thread.IsAlive &&
                Thread.CurrentThread != this.Dispatcher.Thread &&
                Thread.CurrentThread.IsBackground)
            {
                Dispatcher.Invoke(new ShowMessageAndDisabledDelegate(ShowMessageAndDisabled), new object[] { msgCode });
                return;
            }

            // Later calls, for example a connection error after a resume warning, return without
            // showing anything because the first call set the flag.
            if (!isShowMessage)
            {
                isShowMessage = true;

                // The app is disabled before the message box, so background work has stopped while
                // the user reads it.
                ApplicationDisabled();

                if (MsgBoxEx != null)
                {
                    // When errorInfo is present, such as the exception text from the
                    // unhandled-exception handler, the message includes it.
                    if (errorInfo == null)
                    {
                        SDCardMessageBox.ShowMessage(MsgBoxEx, msgCode);
                    }
                    else
                    {
                        SDCardMessageBox.ShowMessageWithErrorInfo(MsgBoxEx, msgCode, errorInfo);
                    }

                    MsgBoxEx.HideAll();
                }

                // Only these two codes shut the app down; any other code leaves the disabled
                // window open.
                if ((msgCode == SDCardMessageBox.MessageCode.Error_Other) ||
                   (msgCode == SDCardMessageBox.MessageCode.Error_OutOfMemory))
                {
                    //Close Window
                    if (MainWindow != null)
                    {
                        // The message goes to the root ancestor of the main window's handle, which
                        // the existing comment marks as closing the window.
                        WindowInteropHelper whandle = new WindowInteropHelper(MainWindow);
                        IntPtr hwnd = GetAncestor(whandle.Handle, 2);
                        PostMessage(hwnd, 16, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
        }


        /// <summary>
        /// Native lookup of an ancestor window handle, used only to find the window that gets the
        /// close message.
        /// </summary>
        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);


        /// <summary>
        /// Posting queues the message and returns at once, so the close runs after this handler has
        /// finished.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        #endregion

    }
}
