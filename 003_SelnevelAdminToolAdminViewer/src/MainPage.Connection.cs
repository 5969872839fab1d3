/*
 * Tears down and re-establishes the camera connection for the admin viewer page. Disconnect stops
 * the streams and timers, saves display settings, resets every control and clears per-connection
 * state; Reconnect calls it and then either shows the login control or reconnects with stored
 * connection data. After the camera server opens, the reported hardware model is checked against
 * the supported list before a session starts. OpenCameraServerCompleted chooses H.264 or JPEG
 * streaming. The first session-change callback starts video, and later session changes switch crop
 * modes and restart decoding or streaming to match the requested video type.
 */
using System;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Network.CardCtrl;
using Selnevel.AdminTool.AdminViewer.Network.WVHttp;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.AdminTool.AdminViewer.h264;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using CommonNetWork = Selnevel.Common.NetWork;

namespace Selnevel.AdminTool.AdminViewer
{
    public partial class MainPage : System.Windows.Controls.Page
    {
        private void Reconnect(bool isOpenLoginControl)
        {
            // Keeps the saved password; only the two-argument overload can ask the login control
            // to clear it.
            Reconnect(isOpenLoginControl, false);
        }

        /// <summary>
        /// Does nothing once the application is shutting down (no current Application); otherwise
        /// the teardown runs on the calling thread and the UI work is marshalled to the dispatcher.
        /// </summary>
        private void Reconnect(bool isOpenLoginControl, bool isClearPassword)
        {
            if (System.Windows.Application.Current != null)
            {
                this.Disconnect();
                this.Dispatcher.Invoke(delegate()
                {
                    this.adminControls.Control_UserControl_PTZ.IsInitializedMode = false;
                    if (isOpenLoginControl)
                    {
                        // The login control gets false when the password should be cleared and
                        // null otherwise, so it falls back to its own default.
                        this.Control_CommonControl_LoginControl.Open(isClearPassword ? false : new Nullable<bool>());
                        this.Control_Button_Reconnect.IsEnabled = false;
                    }
                    else
                    {
                        ConnectionData connectionData = new ConnectionData();
                        // Stored connection data is used only when the login control has not
                        // supplied its own and the store actually holds data; otherwise Connect
                        // gets null.
                        this.Connect(!this.isEnabledConnectionDataByLoginControl && connectionData.IsConnectionData() ? connectionData : null);
                    }
                });
            }
        }

        /// <summary>
        /// Public entry point that always closes the camera server as well as the streams.
        /// </summary>
        public void Disconnect()
        {
            Disconnect(true);
        }

        private void Disconnect(bool isCloseCameraServer)
        {
            // Cleared first so other code that checks isConnected sees the page as disconnected
            // while the teardown runs.
            isConnected = false;

            if (updateFramerateInfoTimer != null)
            {
                // Timeout.Infinite for both due time and period suspends the frame-rate info timer
                // without disposing it, so ChangeFirstSessionCompleted can restart it.
                updateFramerateInfoTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            // Settings are saved only when a WVHttp manager existed, i.e. when there was a live
            // connection whose display state is worth keeping.
            bool isWriteRegistry = false;

            // To prevent dialog appears when you close the camera automatically
            dayNightFocusControl.IsShowCheckMessage = false;

            // Cleared here so no image size from the old connection is carried into the next one.
            receiveImageSizeInfo = null;

            if (System.Windows.Application.Current != null)
            {
                // Administrator Setting
                if (((App)System.Windows.Application.Current).AdminSetMan != null)
                {
                    ((App)System.Windows.Application.Current).AdminSetMan.Close();
                    ((App)System.Windows.Application.Current).AdminSetMan = null;
                }

                // The open-camera handlers are detached before the streams stop so that a late
                // camera-information reply does not start a session on a connection being torn
                // down.
                if (((App)System.Windows.Application.Current).WVHttpMan != null)
                {
                    ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationCompleted -= new CameraInformation.InfoCompletedDelegate(this.CameraInformationCompletedForOpenCamera);
                    ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationExcept -= new HttpProtocol.ExceptionDelegate(this.CameraInformationExceptForOpenCamera);
                    // Drag and joystick operations are ended before the streams stop, so no PTZ
                    // command is issued against a closing connection.
                    Control_UserControl_Video.TerminateVectorDrugOperation();
                    joystickManager.TerminateJoystickOperation();
                    ((App)System.Windows.Application.Current).WVHttpMan.StopReceiveVideoStream();
                    ((App)System.Windows.Application.Current).WVHttpMan.StopGetCameraInformationStream();
                    if (isCloseCameraServer)
                    {
                        if (!isOccurredNetworkError)
                        {
                            // Blocks until recvImageCGIEvent is signalled by the image-receiving
                            // code; it is skipped after a network error because that signal may
                            // never arrive.
                            recvImageCGIEvent.WaitOne();
                        }
                        ((App)System.Windows.Application.Current).WVHttpMan.CloseCameraServer();
                    }
                    ((App)System.Windows.Application.Current).WVHttpMan = null;
                    // Records that a connection was torn down, which makes the dispatcher block
                    // below persist the current settings.
                    isWriteRegistry = true;
                }
            }
            // Released before the next connection; OpenCameraServerCompleted builds a fresh
            // ControlSDCard with its own connection data.
            controlSDCard = null;

            // Runs synchronously on the UI thread, so every control has finished its close
            // processing before the counters below are reset.
            this.Dispatcher.Invoke(delegate()
            {
                if (isWriteRegistry)
                {
                    // Persists image sizes, display and frame-rate status, audio send time and
                    // floating-window positions so the next session can restore them.
                    Control_UserControl_ReceiveImageSize.SaveReceiveImageSize();
                    Control_UserControl_DisplayImageSize.SaveDisplayImageSize();
                    adminControls.SaveDisplayStatus();
                    adminControls.SaveFramerateStatus();
                    sendAudioControl.SaveAudioSendTime();
                    SaveRegistryAllFloatingWindowStatus();
                }
                Control_CommonControl_LoginControl.Close();

                isPTZCamera = false;
                isEnabled = false;

                // Each control gets its CloseCameraProcess call so it can drop camera-specific
                // state before the next connection.
                Control_UserControl_ControlRight.CloseCameraProcess();
                Control_UserControl_BacklightRevision.CloseCameraProcess();
                Control_UserControl_Pan.CloseCameraProcess();
                Control_UserControl_Tilt.CloseCameraProcess();
                Control_UserControl_Zoom.CloseCameraProcess();
                Control_UserControl_Video.CloseCameraProcess();
                Control_UserControl_Preset.CloseCameraProcess();
                Control_UserControl_HomePosition.CloseCameraProcess();
                Control_UserControl_SDCardRec.CloseCameraProcess();
                Control_UserControl_SDCardStatus.CloseCameraProcess();
                Control_UserControl_ReceiveImageSize.CloseCameraProcess();
                Control_UserControl_DisplayImageSize.CloseCameraProcess();
                snapShotControl.CloseCameraProcess();
                eventControl.CloseCameraProcess();
                panoramaControl.CloseCameraProcess();
                digitalPTZControl.CloseCameraProcess();
                customMemorySettingControl.CloseCameraProcess();
                viewerPTZControl.CloseCameraProcess();
                adminControls.CloseCameraProcess();
                dayNightFocusControl.CloseCameraProcess();

                // The PTZ toggle buttons are reset to their off styles because neither crop mode
                // survives a disconnect.
                Control_ToggleButton_DigitalPTZ.Style = (Style)this.FindResource("DigitalPTZButtonOff");
                Control_ToggleButton_ViewerPTZ.Style = (Style)this.FindResource("ViewerPTZButtonOff");
                StopAudio();

                // close windows
                dayNightFocusWindow.Close();
                // The custom-memory windows belong to a single connection and are closed together
                // with the day/night focus window.
                customMemorySettingWindow.Close();
                customMemoryAutoSettingWindow.Close();

                ((App)System.Windows.Application.Current).MsgBoxEx.HideAll();

                // Re-enabled last, after every control has been reset.
                Control_Button_Reconnect.IsEnabled = true;
            });

            // The per-connection fields below go back to their initial values so the next Connect
            // starts from a clean state.
            runGCStopWatch.Reset();
            currentCameraInformation = new CurrentCameraInformation();
            receiveVideoRequest = ReceiveVideoType.None;
            receivedVideoMode = ReceiveVideoType.None;
            doRetryVideoCgi = false;
            // Restores the default frame-rate cap; a camera may have lowered it during the
            // session.
            maxFramerate = MAX_FRAMERATE;

            frameCount = 0;
            frameRate = 0;
            updateFramerateInfoStopWatch.Reset();

            imageFrameCount = 0;
            updateFramerateStopWatch.Reset();
            recvFrameRate = 0;
            nextUpdateFrame = 0;
            nextUpdateFrameViewerPTZ = 0;
            dispatcherInactiveCount = 0;

            // No crop-mode change stays pending, so ChangeSessionCompleted will not act on a
            // request from the old connection.
            nextCropMode = CurrentCameraInformation.CropModeList.None;
            dptzControlParameter = null;
            cameraInfoParameters = null;
            // Cleared so that the next Disconnect waits on recvImageCGIEvent again.
            isOccurredNetworkError = false;

            // Leaves the event signalled, so a later wait does not block unless other code resets
            // it.
            recvImageCGIEvent.Set();

            // Zero means no floating window is recorded as open.
            openWindowStatus = 0;

            isRecvAudio = false;
            isSendAudio = false;

            isCustomMemoryApply = false;
            isSelectedJpegForDigitalPTZ = false;
            isAfterOpenViewerPTZWindow = false;
            visibleAreaInfo = new Rect();
            videoSeries = default(Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType);
        }

        /// <summary>
        /// OK connects with null connection data, so Connect does not use stored data here; cancel
        /// only re-enables the Reconnect button so the user can retry.
        /// </summary>
        private void Control_CommonControl_LoginControl_Closed(bool isOK, EventArgs e)
        {
            if (isOK)
            {
                Connect(null);
            }
            else
            {
                this.Control_Button_Reconnect.IsEnabled = true;
            }
        }

        /// <summary>
        /// On acceptance, the login control is shown only when no stored connection data exists;
        /// otherwise the connection proceeds directly. The main scroll viewer replaces the EULA
        /// content in either case.
        /// </summary>
        private void EULAControl_Closed(bool isAccept)
        {
            isAgreeEULA = isAccept;
            if (isAccept)
            {
                ConnectionData connectionData = new ConnectionData();
                Reconnect(!connectionData.IsConnectionData());
            }
            this.Content = this.Control_ScrollViewer_Main;
        }

        void CameraInformationCompletedForOpenCamera(CommonNetWork.WVHttp.CameraInformation cameraInfo)
        {
            CommonNetWork.WVHttp.CameraInformation.CameraOperator op;
            // The hardware model is read from the "s.hardware" camera-information item; when it is
            // absent the method does nothing and no session starts.
            Object model = cameraInfo.GetLastCameraInformation("s.hardware", typeof(string), out op);
            if (model != null)
            {
                int index = 0;

                // Linear search: index reaches SUPPORTED_CAMERAS.Count only when no entry matches
                // exactly, since the comparison is case-sensitive.
                for (; index < SUPPORTED_CAMERAS.Count; index++)
                {
                    if ((string)model == SUPPORTED_CAMERAS[index])
                    {
                        break;
                    }
                }
                if (index == SUPPORTED_CAMERAS.Count)
                {
                    // Not supported model
                    if (System.Windows.Application.Current != null && ((App)System.Windows.Application.Current).MsgBoxEx != null)
                    {
                        this.Dispatcher.Invoke(delegate ()
                        {
                            AdminViewerMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Warning_NotSupport);
                        });
                    }
                    // An unsupported model leaves the connection attempt and opens the login
                    // control so another camera can be chosen.
                    Reconnect(true);
                }
                else
                {
                    // Only a supported model goes on to start a session.
                    StartSession();
                }
            }
        }

        /// <summary>
        /// Runs once the camera server is open: it hands the connection data to the dependent
        /// controls, picks the video transport and starts camera-information polling and audio.
        /// </summary>
        private void OpenCameraServerCompleted()
        {
            // Title Settings
            WindowTitle = (String)AdminViewerResource.GetResource("Other_ApplicationName") + " - " + currentCameraInformation.ConnectData.HostNameForWindowTitle;

            // Rec Control
            controlSDCard = new ControlSDCard(currentCameraInformation.ConnectData);
            // The completion handler is attached to the new instance; Disconnect drops the
            // reference to it.
            controlSDCard.ControlSDCardCompleted += new ControlSDCard.ControlSDCardCompletedDelegate(this.ControlSDCardCompleted);

            // Digital PTZ
            this.digitalPTZControl.ConnectData = currentCameraInformation.ConnectData;

            // FrameRate
            adminControls.FrameRateConnectData = currentCameraInformation.ConnectData;

            // Is Connected Admin
            Control_UserControl_Video.IsConnectedAdmin = (currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME) ? true : false;
            // Admin-only features are enabled only when the user name matches
            // ADMINISTRATOR_USER_NAME exactly.
            adminControls.IsConnected = true;
            adminControls.IsConnectedAdmin = (currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME) ? true : false;

            // When "Select H.264 and use JPEG", Control_UserControl_ReceiveImageSize_Completed is asynchronous.
            // Therefore, call it before executing ChangeH264Status.
            bool isReceiveVideo = false;
            // H.264 is tried only when the user is registered, the decoder is downloaded and
            // ChangeH264StatusCompleted succeeds; the && order means ChangeH264StatusCompleted
            // runs only after both earlier checks pass.
            H264DecDownloader dlDec = new H264DecDownloader();
            if (dlDec.IsRegisteredUser() && dlDec.IsDownloadedH264Decoder() && ChangeH264StatusCompleted())
            {
                this.adminControls.Control_UserControl_FrameRate.SetH264DllDownloader(dlDec);
                this.Control_UserControl_ReceiveImageSize.IsEnableH264 = true;
                this.Control_UserControl_Video.IsEnableH264 = true;
                // A stored value of false selects H.264; true or null (nothing stored) leaves
                // isReceiveVideo false and falls back to JPEG.
                Nullable<bool> isJpeg = Control_UserControl_ReceiveImageSize.IsJpegReceiveImageForRegist();
                if (isJpeg != null && (bool)isJpeg == false)
                {
                    receiveVideoRequest = ReceiveVideoType.H264Stream;
                    // The decode thread starts only when the decoder starts; if the decoder fails,
                    // the request is overwritten with jpegStream below.
                    if (h264DecodeManager.StartDecode() == true)
                    {
                        StartDecodeImageThread();
                        isReceiveVideo = true;
                    }
                }
            }
            // Covers every path where H.264 was not selected or could not start.
            if (isReceiveVideo == false)
            {
                receiveVideoRequest = ReceiveVideoType.jpegStream;
            }

            // Polls full camera information, guarded because a Disconnect may already have cleared
            // the manager.
            if (System.Windows.Application.Current != null && ((App)System.Windows.Application.Current).WVHttpMan != null)
            {
                ((App)System.Windows.Application.Current).WVHttpMan.StartGetCameraInformation(null, CommonNetWork.WVHttp.CameraInformation.CameraInformationType.CIFULL, 30);
            }

            // Starting Audio
            StartAudio();
        }

        /// <summary>
        /// Detaches itself first so it handles only the first session change; later changes go to
        /// ChangeSessionCompleted, which is subscribed at the end.
        /// </summary>
        private void ChangeFirstSessionCompleted(CommonNetWork.WVHttp.SessionInformation info)
        {
            if (System.Windows.Application.Current != null && ((App)System.Windows.Application.Current).WVHttpMan != null)
            {
                ((App)System.Windows.Application.Current).WVHttpMan.ChangeSessionCompleted -= new ChangeSession.ChangeSessionCompletedDelegate(this.ChangeFirstSessionCompleted);
            }
            // isFirstProcess also guards against repeats if the event is raised again before the
            // handler is removed.
            if (System.Windows.Application.Current != null && ((App)System.Windows.Application.Current).WVHttpMan != null && isFirstProcess)
            {
                isFirstProcess = false;
                isConnected = true;

                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    // Int32.MinValue in either movable-limit maximum marks the axis as not
                    // reported, so the camera is treated as PTZ only when both pan and tilt limits
                    // are known.
                    isPTZCamera = !(currentCameraInformation.PanMovableLimitMax == Int32.MinValue || currentCameraInformation.TiltMovableLimitMax == Int32.MinValue);
                    Control_Button_Reconnect.IsEnabled = true;
                    isEnabled = true;
                    ResetFloatingWindowPosition(true);

                    SetChangeReceiveImageControlStatus(false);
                }));

                frameCount = 0;
                if (updateFramerateInfoTimer != null)
                {
                    // Restarts the suspended frame-rate info timer with a 10000 ms due time and
                    // period, and restarts the stopwatch it is measured against.
                    updateFramerateInfoTimer.Change(10000, 10000);
                    updateFramerateInfoStopWatch.Reset();
                    updateFramerateInfoStopWatch.Start();
                }

                ((App)System.Windows.Application.Current).WVHttpMan.GetPanoramaImage(new PanoramaImageParameter());

                // A single-image JPEG request fetches one image and returns early, so
                // ChangeSessionCompleted is never subscribed in this mode.
                if (receiveVideoRequest == ReceiveVideoType.jpeg)
                {
                    ((App)System.Windows.Application.Current).WVHttpMan.GetVideoImage(new VideoImageParameter());
                    return;
                }
                else if (receiveVideoRequest == ReceiveVideoType.H264Stream && info.VideoStreamInfoParam.FrameRate >= 1000)
                {
                    // FrameRate arrives scaled by 1000; for example 30000 gives h264fps 30 and a
                    // reader queue of Ceiling(30 * 0.5) = 15. Values below 1000 leave the previous
                    // settings.
                    h264fps = info.VideoStreamInfoParam.FrameRate / 1000;
                    h264interval = h264fps;
                    h264DecodeManager.SetDueTime(h264interval);
                    h264DecodeManager.SetReaderQueueSize((int)Math.Ceiling(h264fps * 0.5));
                }
                ((App)System.Windows.Application.Current).WVHttpMan.StartReceiveVideoStream(new VideoStreamParameter());
                ((App)System.Windows.Application.Current).WVHttpMan.ChangeSessionCompleted += ChangeSessionCompleted;
            }
        }

        /// <summary>
        /// Handles every later session change: it first applies the pending crop mode and then
        /// makes the video pipeline match receiveVideoRequest.
        /// </summary>
        private void ChangeSessionCompleted(CommonNetWork.WVHttp.SessionInformation sessionInfo)
        {
            // The crop mode that is currently on is switched off before the requested one is
            // switched on, so viewer PTZ and digital PTZ are never active together.
            switch (nextCropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                    if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.ViewerPTZ)
                    {
                        SetViewerPTZModeAndPanelState(false);
                    }
                    else if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                    {
                        SetDigitalPTZModeAndPanelState(false);
                    }
                    break;

                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                    {
                        SetDigitalPTZModeAndPanelState(false);
                    }
                    SetViewerPTZModeAndPanelState(true);
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.ViewerPTZ)
                    {
                        SetViewerPTZModeAndPanelState(false);
                    }
                    SetDigitalPTZModeAndPanelState(true);
                    // A digital PTZ control request queued before the session changed is sent once
                    // and then discarded.
                    if (dptzControlParameter != null)
                    {
                        DoControlCamera(false, dptzControlParameter);
                        dptzControlParameter = null;
                    }
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        SetStatusMessageFpsPTZISInformation();
                    }));
                    break;
            }
            // Consumed here, so a later session change without a new request leaves the crop mode
            // alone.
            nextCropMode = CurrentCameraInformation.CropModeList.None;
            if (receiveVideoRequest == ReceiveVideoType.H264Stream)
            {
                // Clearing prevTime makes the timing of the next decoded frame start fresh after
                // the restart.
                prevTime = DateTime.MinValue;
                // The decode thread and the decoder are stopped before restarting, because
                // StartDecode is expected to begin from a stopped state.
                if (this.decodeImageWorkerThread.IsBusy)
                {
                    StopDecodeImageThread();
                }

                if (h264DecodeManager.DoDecode)
                {
                    h264DecodeManager.StopDecode();
                }

                // If the decoder cannot restart, the request falls back to JPEG and the session is
                // changed to the default video type; that change raises this handler again, where
                // jpegStream differs from None, so the JPEG stream is started.
                if (h264DecodeManager.StartDecode() == false)
                {
                    receiveVideoRequest = ReceiveVideoType.jpegStream;
                    receivedVideoMode = ReceiveVideoType.None;
                    ((App)System.Windows.Application.Current).WVHttpMan.ChangeSession(new ControlSessionParameter { VidType = new VideoType { Type = default(VideoType.RecvVideoType) } });
                }
                else
                {
                    // Same rescaling as in ChangeFirstSessionCompleted: 15000 gives 15 fps and a
                    // queue of Ceiling(7.5) = 8.
                    if (sessionInfo.VideoStreamInfoParam.FrameRate >= 1000)
                    {
                        this.h264fps = sessionInfo.VideoStreamInfoParam.FrameRate / 1000;
                        this.h264interval = this.h264fps;
                        h264DecodeManager.SetDueTime(h264interval);
                        h264DecodeManager.SetReaderQueueSize((int)Math.Ceiling(this.h264fps * 0.5));
                    }
                    StartDecodeImageThread();
                    ((App)System.Windows.Application.Current).WVHttpMan.StartReceiveVideoStream(new VideoStreamParameter());
                }
            }
            else
            {
                // The stream restarts only when the requested mode differs from what is being
                // received, stopping any H.264 decoding left from before.
                if (receiveVideoRequest != receivedVideoMode)
                {
                    if (this.decodeImageWorkerThread.IsBusy)
                    {
                        StopDecodeImageThread();
                    }

                    if (h264DecodeManager.DoDecode)
                    {
                        h264DecodeManager.StopDecode();
                    }
                    ((App)System.Windows.Application.Current).WVHttpMan.StartReceiveVideoStream(new VideoStreamParameter());
                }
                else if (receiveVideoRequest == receivedVideoMode && isSelectedJpegForDigitalPTZ == true)
                {
                    isSelectedJpegForDigitalPTZ = false;
                    ((App)System.Windows.Application.Current).WVHttpMan.StartReceiveVideoStream(new VideoStreamParameter());
                }
            }
        }
    }
}
