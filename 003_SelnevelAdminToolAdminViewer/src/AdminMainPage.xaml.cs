/*
 * Handles the main page's startup and its connection setup. On initialization it loads a C runtime
 * DLL when the CLR major version is below 4. The first Loaded event swaps itself for a reload
 * handler, resets record-window state, starts the application's mutex timer, and allows nothing
 * more until the EULA is agreed; it then restores floating-window status and reconnects. Later
 * Loaded events repeat the reset and the EULA check, and disconnect if agreement is missing.
 * Connect runs on the dispatcher and creates the application-wide WVHttp manager only when none
 * exists, from either supplied connection data or the login control's fields, then either requests
 * camera information or starts a session.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Selnevel.Common.Tools;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.Control;
using System.Windows.Controls.Primitives;
using Selnevel.AdminTool.AdminViewer.Network.WVHttp;
using Selnevel.AdminTool.AdminViewer.Tool;
using System.Windows.Interop;
using Selnevel.Common.NetWork;
using Selnevel.Common.Control;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Windows.Input.StylusPlugIns;

namespace Selnevel.AdminTool.AdminViewer
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        #region Intialize

        /// <summary>
        /// Page_Title_Main_Initialized processing
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">e event</param>
        private void Page_Title_Main_Initialized(object sender, EventArgs e)
        {
            // The C runtime DLL is loaded only on a CLR whose major version is below 4; on version
            // 4 or later this handler does nothing.
            if (Selnevel.Common.Tools.CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }
        }

         
        /// <summary>
        /// The page main loaded.
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        private void Page_Main_Loaded(object sender, RoutedEventArgs e)
        {
            // remove handler
            this.Loaded -= Page_Main_Loaded;
            // Swapping handlers makes the one-time setup here, mutex timer start and
            // floating-window status restore, run only on the first Loaded event; every later
            // Loaded event goes to Page_Main_Reloaded instead.
            this.Loaded += Page_Main_Reloaded;

            // initialize record window search timer
            searchWindowTimerForRecord.Init();

            // initialize record window open flag
            isRecordOpening = false;

            //Set SD card uitility button's state
            SetEnableSDCardUtilityButton();
            eventControl.SetDisplayLang();

            // start timer
            if ((null != System.Windows.Application.Current)
                && (null != ((App)System.Windows.Application.Current).CheckMutexTimer))
            {
                ((App)System.Windows.Application.Current).CheckMutexTimer.Start();
            }

            // The assignment stores the agreement state in isAgreeEULA and tests it in one step;
            // without agreement the page shows the EULA control and returns before any window
            // status is loaded or any connection is attempted.
            if (!(isAgreeEULA = eulaControl.IsAgreement))
            {
                // not agreement
                this.Content = eulaControl;
                return;
            }

            // Floating window status is restored only here, after the EULA check, so a page that
            // never passes the check never loads it.
            LoadRegistryAllFloatingWindowStatus();

            ConnectionData connectionData = new ConnectionData();
            // The argument is the negation of IsConnectionData(), so Reconnect receives true when
            // the new ConnectionData reports no connection data and false when it does.
            Reconnect(!connectionData.IsConnectionData());
        }

        private void Page_Main_Reloaded(object sender, RoutedEventArgs e)
        {
            // initialize record window search timer
            searchWindowTimerForRecord.Init();

            // initialize record window open flag
            isRecordOpening = false;

            //Set SD card uitility button's state
            SetEnableSDCardUtilityButton();

            // Unlike the first load, a missing agreement here also calls Disconnect before the
            // EULA control replaces the page content.
            if (!(isAgreeEULA = eulaControl.IsAgreement))
            {
                // not agreement
                Disconnect();
                this.Content = eulaControl;
                return;
            }

            // On reload Reconnect always receives true, whatever connection data exists.
            Reconnect(true);
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread, so the login control,
        /// buttons and audio controls are touched only from that thread whichever thread calls
        /// Connect.
        /// </summary>
        private void Connect(ConnectionData connectionData)
        {
            //if Create AdminClient
            this.Dispatcher.Invoke(new Action(
                delegate()
                {
                    // Nothing happens when a manager already exists on the App or when
                    // Application.Current is null, so Connect never replaces a manager that is
                    // already set.
                    if ((null != System.Windows.Application.Current)
                        && (null == ((App)System.Windows.Application.Current).WVHttpMan))
                    {
                        isFirstProcess = true;
                        isFirstImage = true;

                        // The reconnect button is disabled before any validation, so it stays
                        // disabled even on the early returns below.
                        this.Control_Button_Reconnect.IsEnabled = false;

                        recvAudioControl.SoundInitialize();
                        sendAudioControl.SoundInitialize();

                        // Supplied connection data takes priority; the login control is read only
                        // when connectionData is null.
                        if (connectionData != null)
                        {
                            currentCameraInformation.ConnectData = new ConnectionData(connectionData);
                        }
                        else
                        {
                            // Without usable login data the login control is opened and the method
                            // returns without creating a manager.
                            if (!isEnabledConnectionDataByLoginControl)
                            {
                                Control_CommonControl_LoginControl.Open();
                                return;
                            }
                            int nPortNumber = 0;
                            // The port text must parse as an int from 1 to 65535: "8080" passes,
                            // while "0", "70000" or "abc" show the could-not-connect warning,
                            // reopen the login control and return without creating a manager.
                            if ((!int.TryParse(Control_CommonControl_LoginControl.PortNumber, out nPortNumber))
                                || (nPortNumber < 1)
                                || (nPortNumber > 65535))
                            {
                                Tool.AdminViewerMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, Tool.AdminViewerMessageBox.MessageCode.Warning_CouldNotConnect);
                                Control_CommonControl_LoginControl.Open();
                                return;
                            }

                            // The host name is the login host with ":" and the port appended, for
                            // example host "camera" and port "80" give "camera:80"; the SSL check
                            // box selects HTTPS or HTTP, and user and proxy credentials are taken
                            // from the login control.
                            currentCameraInformation.ConnectData = new ConnectionData
                                                                       {
                                                                           HostName =
                                                                               Control_CommonControl_LoginControl.HostName
                                                                               + (string.IsNullOrEmpty(
                                                                                   Control_CommonControl_LoginControl.
                                                                                       PortNumber)
                                                                                      ? string.Empty
                                                                                      : ":" +
                                                                                        Control_CommonControl_LoginControl.
                                                                                            PortNumber),
                                                                           ConnectType =
                                                                               Control_CommonControl_LoginControl.
                                                                                   IsUseSSL
                                                                                   ? ConnectionData.
                                                                                                            ConnectionType
                                                                                                            .HTTPS
                                                                                   : ConnectionData.
                                                                                                            ConnectionType
                                                                                                            .HTTP,
                                                                           UserName =
                                                                               Control_CommonControl_LoginControl.UserName,
                                                                           Password =
                                                                               Control_CommonControl_LoginControl.
                                                                                   Password,
                                                                           ProxyUserName =
                                                                               Control_CommonControl_LoginControl.
                                                                                   ProxyUserName,
                                                                           ProxyPassword =
                                                                               Control_CommonControl_LoginControl.
                                                                                   ProxyPassword
                                                                       };
                        }
                        ((App)System.Windows.Application.Current).WVHttpMan =
                            new Network.WVHttp.WVHttpManagerForAdminViewer(currentCameraInformation.ConnectData);

                        // When the page's source is a local file, the completion and exception
                        // handlers are attached before StartGetCameraInformation is called so the
                        // result is delivered to them; the session is then left to those handlers.
                        if ((null != BrowserInteropHelper.Source)
                            && BrowserInteropHelper.Source.IsFile)
                        {
                            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationCompleted +=
                                CameraInformationCompletedForOpenCamera;
                            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationExcept +=
                                CameraInformationExceptForOpenCamera;
                            ((App)System.Windows.Application.Current).WVHttpMan.StartGetCameraInformation();
                        }
                        else
                        {
                            // For any other source, or when the source is null, a session starts
                            // directly without requesting camera information first.
                            StartSession();
                        }
                    }
                }
                )
            );             
        }        
        #endregion

    }
}
