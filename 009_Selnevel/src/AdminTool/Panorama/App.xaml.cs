/*
 * Runs the Panorama admin tool as a WPF application: it picks the UI language, loads the string
 * resources, stops a second copy from starting on the same PC, and then opens a version box, a
 * message debug page or the main page, depending on the launch mode read from the registry. The
 * main page path builds the connection data and the AdminSetManager and WVHttpManager, which the
 * pages reach through this App instance. Every fatal path (errors, suspend or resume, a
 * conflicting copy) ends in ShowMessageAndDisabled. That method disables the window, sends the
 * saved camera settings back, and closes both managers. It also prompts the user when a server
 * certificate has policy errors and remembers the accepted certificate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Management;
using System.Deployment.Application;
using System.Threading;
using System.Web;
using System.Collections.Specialized;
using System.Globalization;

using Selnevel.Common.Tools;

using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.NetWork;
using Selnevel.Common.Control;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net;

namespace Selnevel.AdminTool.Panorama
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// One-shot guard for ShowMessageAndDisabled. Once set, later calls show nothing, and
        /// nothing here resets it.
        /// </summary>
        private bool isShowMessage = false;
        /// <summary>
        /// Set after the user accepts a certificate, or at startup when the hosting source is a
        /// file URI. Only when it is set is acceptedCertificateHash compared in the validation
        /// callback.
        /// </summary>
        private bool isSSLChecked = false;
        /// <summary>
        /// Hash string of the last certificate the user accepted. It starts null, so it matches no
        /// hash until a prompt has been accepted.
        /// </summary>
        private string acceptedCertificateHash = null;
        /// <summary>
        /// Camera settings stored by SetCamerSettingsToApp. ChangeCameraSettings sends them back to
        /// the camera on exit or disable. If it is null, that step is skipped.
        /// </summary>
        private ControlCameraParameter CtrlCameraParam;
        private bool isShowVersion = false;
        /// <summary>
        /// WMI watcher for power events. It is started in the constructor and stopped on exit or
        /// when the application is disabled.
        /// </summary>
        private ManagementEventWatcher powerModeChangedEventWatcher;
        /// <summary>
        /// Start is called once at startup and End on exit. A failed Start means another instance
        /// already holds it.
        /// </summary>
        private ExclusiveStartControl exclusiveStartControl = new ExclusiveStartControl();

        public ConnectionData ConnectData { get; set; }
        public AdminSetManager AdminSetMan { get; set; }
        public WVHttpManager WVHttpMan { get; set; }
        public MessageBoxEx MsgBoxEx { get; set; }
        /// <summary>
        /// When true at exit, the close-without-saving warning is shown after the camera
        /// connections are closed.
        /// </summary>
        public bool IsShowRecommendRegisterPanoramaMsg { get; set; }
        public PanoramaTake.PanoramaTakeParameter ExposureMode { get; set; }
        /// <summary>
        /// Compared with NONE in SetControlCameraParameter. NONE skips the white balance mapping,
        /// and FocusMode works the same way for focus.
        /// </summary>
        public PanoramaTake.PanoramaTakeParameter WhitebalanceMode { get; set; }
        public PanoramaTake.PanoramaTakeParameter FocusMode { get; set; }
        /// <summary>
        /// Set to 480x270 in the constructor, which is a 16:9 size.
        /// </summary>
        public int ReceiveImageWidth { get; set; }
        public int ReceiveImageHeight { get; set; }
        /// <summary>
        /// Checks for an exact 16:9 ratio by cross-multiplying integers, with no division. With the
        /// defaults, 480*9 = 4320 and 270*16 = 4320, so it is true. 640x480 gives 5760 against
        /// 7680, so it is false.
        /// </summary>
        public bool IsWideImageReceived
        {
            get
            {
                return ReceiveImageWidth * 9 == ReceiveImageHeight * 16;
            }
        }

        /// <summary>
        /// Used with GA_ROOT (2) to reach the top-level window that owns MainWindow, so WM_CLOSE
        /// goes to that root window.
        /// </summary>
        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Signature used to marshal the one-argument ShowMessageAndDisabled onto the dispatcher
        /// thread.
        /// </summary>
        private delegate void ShowMessageAndDisabledDelegate(PanoramaMessageBox.MessageCode msgCode);

        public App()
        {
            // Runtimes older than 4 get the C runtime DLL loaded before anything else runs.
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }

            string targetCulture = null;

            #region Read language information from Application Manifest at Network-Deployed Mode

            bool isOverrideLanguage = false;

            // Any exception here is swallowed. This includes an unknown culture name, which makes
            // GetCultureInfo throw before isOverrideLanguage is set, so the registry language is
            // used instead.
            try
            {
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    // Get name value from starting Url		
                    string URLQuery = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;

                    // Get language parameter
                    NameValueCollection qscoll = HttpUtility.ParseQueryString(URLQuery);
                    // For example, an activation URI ending "?lang=ja&version" sets the UI culture
                    // to ja, and the version key's presence also turns isShowVersion on.
                    targetCulture = qscoll.Get("lang");
                    if (!string.IsNullOrEmpty(targetCulture))
                    {
                        // The bare code ViewLanguage.ZH is matched case-insensitively and swapped
                        // for ViewLanguage.ZH_HANS before the culture is looked up.
                        if (targetCulture.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase))
                        {
                            targetCulture = ViewLanguage.ZH_HANS;
                        }
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(targetCulture);

                        isOverrideLanguage = true;
                    }

                    // Get version parameter
                    isShowVersion = qscoll.Get("version") != null;
                }
            }
            catch { }

            #endregion

            #region Read language information from registry

            // The registry is consulted only when the URL gave no usable lang value. The same ZH
            // to ZH_HANS mapping is applied.
            if (!isOverrideLanguage)
            {
                targetCulture = LanguageModeOnRegistry.GetLanguageData();
                if (!string.IsNullOrEmpty(targetCulture))
                {
                    if (targetCulture.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase))
                    {
                        targetCulture = ViewLanguage.ZH_HANS;
                    }
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(targetCulture);
                }
            }

            #endregion

            // Create MessageBoxEx
            MsgBoxEx = new MessageBoxEx();

            // Watch whether the PC is suspended or resumed.
            WqlEventQuery query = new WqlEventQuery("Win32_PowerManagementEvent");
            // EventArrived fires on a WMI worker thread, not the UI thread. The handler's callees
            // marshal to the dispatcher where needed.
            this.powerModeChangedEventWatcher = new ManagementEventWatcher(query);
            this.powerModeChangedEventWatcher.EventArrived += new EventArrivedEventHandler(SystemEvents_PowerModeChanged);
            this.powerModeChangedEventWatcher.Start();

            // Increase connection limit
            System.Net.ServicePointManager.DefaultConnectionLimit = 16;

            // Set callback
            ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;

            // Initialize values
            IsShowRecommendRegisterPanoramaMsg = false;
            // Default size of received images. Other code can overwrite it, and
            // IsWideImageReceived reads it.
            ReceiveImageWidth = 480;
            ReceiveImageHeight = 270;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            WindowLayout.SetWindowOption();

			// Source is null when the app is not hosted in a browser. For a file source, the SSL
			// flag starts already set.
			if (BrowserInteropHelper.Source != null)
            {
                isSSLChecked = BrowserInteropHelper.Source.IsFile;
            }

            #region Set Resource

            // The satellite resource DLL is tried first. If it is missing, the embedded
            // PanoramaResources.xaml is merged instead.
            ResourceDictionary d = Common.Tools.ResourceLoader.LoadResource("panorama.resources.dll", "PanoramaResources.baml");
            if (d != null)
            {
                Resources.MergedDictionaries.Add(d);
            }
            else
            {
                // The embedded fallback only has the global-model languages, so any other
                // two-letter UI language is forced to English.
                if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(ViewLanguage.EN);                
                }
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Panorama;component/PanoramaResources.xaml") });
            }

            // Common resources follow the same DLL-first, embedded-XAML-fallback order, with no
            // culture change.
            d = Common.Tools.ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
            if (d != null)
            {
                Resources.MergedDictionaries.Add(d);
            }
            else
            {
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml") });
            }

            #endregion

            // This must come after the merges above, because FindResource looks the key up in the
            // merged dictionaries.
            MsgBoxEx.Caption = (string)FindResource("Other_ApplicationName");

            // Exclusive control
            if (!exclusiveStartControl.Start())
            {
                // The conflict warning disables the app, and startup stops here without creating
                // any managers.
                ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Warning_ConflictInSamePC);
                return;
            }

            // Only Version and MessageDebug get special handling. Every other launch mode opens
            // the main page.
            LaunchModeOnRegistry.LaunchMode launchMode = LaunchModeOnRegistry.GetLaunchMode();
            switch (launchMode)
            {
                // OpenVersion
                case LaunchModeOnRegistry.LaunchMode.Version:
                    // Show version
                    System.Version clientVersion = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                    MsgBoxEx.Show(clientVersion.Major.ToString() + "." + clientVersion.Minor.ToString() + "." + clientVersion.Build.ToString() + "." + clientVersion.Revision.ToString(),
                        MessageBoxButton.OK, MessageBoxImage.None);

                    ApplicationDisabled();
                    return;
                // OpenMessageDebugPage
                case LaunchModeOnRegistry.LaunchMode.MessageDebug:
                    // The debug page lists every message ID and text from PanoramaMessageBox, and
                    // its ShowMessage event is routed straight back to
                    // PanoramaMessageBox.ShowMessage.
                    if (MainWindow != null)
                    {
                        string[] messageIdList;
                        string[] messageStrList;

                        // Make message list
                        PanoramaMessageBox.GetMessageList(out messageStrList, out messageIdList);

                        // Open message debug page
                        MessageDebugPage messageDebugPage = new MessageDebugPage(MsgBoxEx, messageStrList, messageIdList);
                        messageDebugPage.ShowMessage += new MessageDebugPage.ShowMessageDelegate(PanoramaMessageBox.ShowMessage);
                        ((NavigationWindow)MainWindow).NavigationService.Navigate(messageDebugPage);
                    }
                    return;
                // OpenMainPage
                default:
                    // Get connect data
                    ConnectData = new ConnectionData();
                    // An empty host name means there is no target camera, so no managers are
                    // created, and CloseCameraServer later finds both of them null.
                    if (string.IsNullOrEmpty(ConnectData.HostName))
                    {
                        ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Warning_CouldNotConnect);                       
                        return;
                    }

                    // Create AdminCommandServer manager
                    AdminSetMan = new AdminSetManager(ConnectData);

                    // Create WVHttpServer manager
                    WVHttpMan = new WVHttpManager(ConnectData);

                    if (MainWindow != null)
                    {
                        MainPage mainPage = new MainPage();

                        // Sets window title
                        string title = MsgBoxEx.Caption;
                        // The title becomes "<application name> - <host>", using the caption
                        // loaded from resources above.
                        title += " - " + ConnectData.HostNameForWindowTitle;

                        mainPage.WindowTitle = title;

                        // Open main page
                        ((NavigationWindow)MainWindow).NavigationService.Navigate(mainPage);
                    }
                    return;
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // The watcher is stopped first so that a power event cannot run the shutdown path
            // while exit is in progress.
            this.powerModeChangedEventWatcher.Stop();

            // Reset camera settings
            ChangeCameraSettings();

            // Close server
            CloseCameraServer();

            // If page is not saving, show message
            if (IsShowRecommendRegisterPanoramaMsg)
            {
                // This warning runs after the camera connections are closed.
                PanoramaMessageBox.ShowMessage(MsgBoxEx, PanoramaMessageBox.MessageCode.Warning_CloseWithoutSaving);
            }

            // Releases the single-instance control so that another copy can start.
            exclusiveStartControl.End();
        }

        private void SystemEvents_PowerModeChanged(object sender, EventArrivedEventArgs e)
        {
            // EventType is read from the WMI event and converted to an int. Other event types fall
            // through and are ignored.
            int eventType = Convert.ToInt32(e.NewEvent.Properties["EventType"].Value);
            // 4:Suspend, 7:ResumeSuspend And Application continues processing.
            switch (eventType)
            {
                // Suspended
                case 4:
                    // On suspend, only the connections are closed. The window stays enabled until
                    // the resume message.
                    CloseCameraServer();
                    break;
                // Resume
                case 7:
                    // After resume, the user is told to restart, and the app is disabled.
                    ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Warning_UrgedRestart);
                    break;
            }
        }

        private void CloseCameraServer()
        {
            // Both managers are null-checked, because this runs from exit, suspend and disable
            // paths that may come before startup created them or after they were closed. The
            // camera information stream is stopped before the server is closed.
            if (AdminSetMan != null)
            {
                AdminSetMan.Close(true);
            }

            if (WVHttpMan != null)
            {
                WVHttpMan.StopGetCameraInformationStream();
                WVHttpMan.CloseCameraServer();
            }
        }

        public void SetCamerSettingsToApp(CameraSetting cameraSetting)
        {
            // A null setting stores null, which turns off the restore in ChangeCameraSettings.
            CtrlCameraParam = SetControlCameraParameter(cameraSetting);
        }

        public ControlCameraParameter SetControlCameraParameter(CameraSetting cameraSetting)
        {
            // Maps a CameraSetting to a ControlCameraParameter. Numeric strings are parsed with
            // int.Parse, so a non-numeric value throws a FormatException. Empty strings are
            // skipped and leave those fields at their defaults.
            if (cameraSetting == null)
            {
                return null;
            }

            ControlCameraParameter ctrlCamParam = new ControlCameraParameter();
            // Unknown exposure modes fall into the default label, which shares the Auto case.
            switch (cameraSetting.exp)
            {
                default:
                // Auto
                case CameraSetting.ExposureMode.auto:
                    ctrlCamParam.Exposure = ControlCameraParameter.ExposureMode.Auto;
                    break;
                // FlickerFree
                case CameraSetting.ExposureMode.flickerfree:
                    ctrlCamParam.Exposure = ControlCameraParameter.ExposureMode.FlickerFree;
                    break;
                // FlickerFree2
                case CameraSetting.ExposureMode.flickerfree2:
                    ctrlCamParam.Exposure = ControlCameraParameter.ExposureMode.FlickerFree2;
                    break;
                // TV
                case CameraSetting.ExposureMode.tv:
                    ctrlCamParam.Exposure = ControlCameraParameter.ExposureMode.Tv;
                    break;
                // Manual
                case CameraSetting.ExposureMode.manual:
                    ctrlCamParam.Exposure = ControlCameraParameter.ExposureMode.Manual;
                    // Shutter, iris and gain are read only in manual exposure. Each one is set
                    // only if its string is not empty.
                    if (cameraSetting.meShutter != string.Empty)
                    {
                        ctrlCamParam.MESS = int.Parse(cameraSetting.meShutter);
                    }
                    if (cameraSetting.meIris != string.Empty)
                    {
                        ctrlCamParam.MEIris = int.Parse(cameraSetting.meIris);
                    }
                    if (cameraSetting.meGain != string.Empty)
                    {
                        ctrlCamParam.MEGain = int.Parse(cameraSetting.meGain);
                    }
                    break;
            }

#region WhiteBalanceMode

            // When WhitebalanceMode is NONE, the white balance fields keep their defaults.
            // Otherwise, unknown wb strings map to Auto.
            if (WhitebalanceMode != PanoramaTake.PanoramaTakeParameter.NONE)
            {
                switch (cameraSetting.wb)
                {
                    default:
                    case "auto":
                        ctrlCamParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Auto;
                        break;
                    case "fluorescent_h":
                        ctrlCamParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FluorescentH;
                        break;
                    case "fluorescent_l":
                        ctrlCamParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FluorescentL;
                        break;
                    case "fluorescent_w":
                        ctrlCamParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FluorescentW;
                        break;
                    case "halogen":
                        ctrlCamParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Halogen;
                        break;
                    case "manual":
                        ctrlCamParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Manual;
                        if (cameraSetting.wbValue != string.Empty)
                        {
                            // wbValue holds "R-B". For example, "120-80" gives an R gain of 120
                            // and a B gain of 80. A string that does not split into exactly two
                            // parts, such as "1-2-3", leaves both gains unset.
                            string[] wbValStr = cameraSetting.wbValue.Split('-');
                            if (wbValStr.Length == 2)
                            {
                                if (wbValStr[0] != string.Empty)
                                {
                                    ctrlCamParam.WhiteBlanceRGain = int.Parse(wbValStr[0]);
                                }
                                if (wbValStr[1] != string.Empty)
                                {
                                    ctrlCamParam.WhiteBlanceBGain = int.Parse(wbValStr[1]);
                                }
                            }
                        }
                        break;
                    case "mercury":
                        ctrlCamParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Mercury;
                        break;
                    case "sodium":
                        ctrlCamParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Sodium;
                        break;
                }
            }

#endregion

#region FocusMode

            // Focus is mapped only when FocusMode is not NONE.
            if (FocusMode != PanoramaTake.PanoramaTakeParameter.NONE)
            {
                if (cameraSetting.focus == CameraSetting.FocusMode.auto)
                {
                    ctrlCamParam.Focus = ControlCameraParameter.FocusMode.Auto;
                }
                else if (cameraSetting.focus == CameraSetting.FocusMode.infinity)
                {
                    ctrlCamParam.Focus = ControlCameraParameter.FocusMode.Infinity;
                }
                else
                {
                    // Any focus value other than auto or infinity is treated as manual, and the
                    // manual value is parsed only when it is not empty.
                    ctrlCamParam.Focus = ControlCameraParameter.FocusMode.Manual;
                    if (cameraSetting.focusValue != string.Empty)
                    {
                        ctrlCamParam.FocusValue = int.Parse(cameraSetting.focusValue);
                    }
                }
            }

            #endregion

            // An empty value or "Nomal" (compared without case) leaves Shade at its default. Any
            // other name is parsed without case, and Enum.Parse throws an ArgumentException for an
            // unknown name.
            if (!string.IsNullOrEmpty(cameraSetting.Shade) &&
                !cameraSetting.Shade.Equals(ControlCameraParameter.ShadeCorrectionMode.Nomal.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                ctrlCamParam.Shade = (ControlCameraParameter.ShadeCorrectionMode)Enum.Parse(typeof(ControlCameraParameter.ShadeCorrectionMode), cameraSetting.Shade, true);
            }
            // Pan, tilt and zoom are copied in every case, whatever the modes are.
            ctrlCamParam.Pan = cameraSetting.Pan;
            ctrlCamParam.Tilt = cameraSetting.Tilt;
            ctrlCamParam.Zoom = cameraSetting.Zoom;

            return ctrlCamParam;
        }

        private void ChangeCameraSettings()
        {
            // Needs both stored settings and a live WVHttpManager. It runs before
            // CloseCameraServer on both exit and disable, so the request goes out before the
            // connections are closed.
            if (CtrlCameraParam != null && WVHttpMan != null)
            {
                WVHttpMan.ControlCamera(true, CtrlCameraParam);
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // WebException and OutOfMemoryException get their own messages. Every other exception
            // shows Error_Other together with the exception's full text.
            if (e.Exception is System.Net.WebException)
            {
                ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Error_Connection);
            }
            else if (e.Exception is System.OutOfMemoryException)
            {
                ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Error_OutOfMemory);
            }
            else
            {
                // Error_Other also makes ShowMessageAndDisabled post WM_CLOSE after the message.
                ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Error_Other, e.Exception.ToString());
            }

            // Allowing DispatcherUnhandledException to handle causes Unresponsibe.
            // But if this is true, an application is shut down for unknown exception. 
            e.Handled = true;
        }

		public void ShowMessageAndDisabled(PanoramaMessageBox.MessageCode msgCode)
        {
            ShowMessageAndDisabled(msgCode, null);
		}

        public void ShowMessageAndDisabled(PanoramaMessageBox.MessageCode msgCode, string errorInfo)
        {
            // Only background threads other than the dispatcher thread are marshalled. The
            // delegate carries only the message code, so the marshalled call goes through the
            // one-argument overload.
            if (Dispatcher.Thread.IsAlive && Thread.CurrentThread != Dispatcher.Thread && Thread.CurrentThread.IsBackground)
            {
                // Dispatcher.Invoke blocks the calling thread until the message box and disabling
                // finish on the UI thread.
                Dispatcher.Invoke(new ShowMessageAndDisabledDelegate(this.ShowMessageAndDisabled), msgCode);
                return;
            }

            // The first call wins. A second error, for example a resume right after a connection
            // error, shows nothing more.
            if (!isShowMessage)
            {
                isShowMessage = true;

                // The window is disabled and the camera connections are closed before the message
                // box is shown.
                ApplicationDisabled();

                // Message
                if (MsgBoxEx != null)
                {
                    if (errorInfo == null)
                    {
                        PanoramaMessageBox.ShowMessage(MsgBoxEx, msgCode);
                    }
                    else
                    {
                        PanoramaMessageBox.ShowMessageWithErrorInfo(MsgBoxEx, msgCode, errorInfo);
                    }                    
                    // Once the message has been dismissed, all other open message boxes are
                    // hidden.
                    MsgBoxEx.HideAll();
                }

                // SHUTDOWN
                if (msgCode == PanoramaMessageBox.MessageCode.Error_Other || msgCode == PanoramaMessageBox.MessageCode.Error_OutOfMemory)
                {
                    // Divert the shutdown process(SysAlertWindow)
                    if (MainWindow != null)
                    {
                        // This runs only for Error_Other and Error_OutOfMemory. WM_CLOSE (0x0010)
                        // is posted to the root window, not sent, so the close happens after this
                        // handler returns.
                        WindowInteropHelper wih = new WindowInteropHelper(MainWindow);
                        IntPtr hwnd = GetAncestor(wih.Handle, 2 /* GA_ROOT */);
                        PostMessage(hwnd, 0x0010 /* WM_CLOSE */, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
        }

        public void ApplicationDisabled()
        {
            // Any thread other than the dispatcher thread, whether background or not, is
            // marshalled here with a blocking Invoke.
            if (Dispatcher.Thread.IsAlive && Dispatcher.Thread != Thread.CurrentThread)
            {
                Dispatcher.Invoke(new Action(ApplicationDisabled));
                return;
            }

            if (powerModeChangedEventWatcher != null)
            {
                powerModeChangedEventWatcher.Stop();
            }

            if (MainWindow != null)
            {
                MainWindow.IsEnabled = false;
            }

            // The stored settings are sent back before CloseCameraServer shuts down the
            // WVHttpManager that sends them.
            ChangeCameraSettings();

            CloseCameraServer();
        }

        private bool OnRemoteCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // With no policy errors, the certificate is accepted at once and no prompt or hash
            // check happens.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            // A null certificate gives an empty hash, which never equals the initial null
            // acceptedCertificateHash.
            string certificateHash = (certificate != null) ? certificate.GetCertHashString() : string.Empty;
            // A certificate whose hash matches the previously accepted one, compared without case,
            // skips the prompt. A different certificate prompts again.
            if (isSSLChecked)
            {
                if (string.Equals(acceptedCertificateHash, certificateHash, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            // The user's Yes on the not-safe warning accepts the connection. Any other answer
            // rejects it.
            bool isAccepted = (MessageBoxResult.Yes == PanoramaMessageBox.ShowMessage(((Application.Current as App).MsgBoxEx), PanoramaMessageBox.MessageCode.Error_ConnectionDestinationNotSafe));
            if (isAccepted)
            {
                // Remembers only the latest accepted hash, so accepting a second certificate
                // replaces the first.
                isSSLChecked = true;
                acceptedCertificateHash = certificateHash;
            }
            return isAccepted;
        }
    }
}
