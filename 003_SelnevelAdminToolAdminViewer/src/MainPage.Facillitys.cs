/*
 * Handles the main page's callbacks from the HTTP camera layer. Camera-information polls update
 * the shared currentCameraInformation and related fields. Command responses fold pan, tilt and
 * zoom results back into that state. Incoming frames go toward display: JPEG data is copied out of
 * native memory and released. H.264 data is queued in h264DecodeManager and drained by a
 * BackgroundWorker, which StartDecodeImageThread and StopDecodeImageThread manage under
 * decodeImageThreadLock. When a stream is cancelled, ReceiveVideoStreamCancelled picks the next
 * request from doRetryVideoCgi, receiveVideoRequest and nextCropMode. UI updates from these
 * callbacks go through Dispatcher.Invoke, which runs on the UI thread and blocks the caller until
 * it finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.h264;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer
{
    /// <summary>
    /// メインページ
    /// </summary>
    public partial class MainPage : Page
    {
        #region WVHttp通信処理(カメラ情報取得)

        /// <summary>
        /// カメラ状態取得完了時に呼ばれるメソッド
        /// </summary>
        private void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            //カメラ情報取得パラメータ設定
            if ((this.cameraInfoParameters) == null)
            {
                // The parameter list is built only on the first call, while cameraInfoParameters
                // is still null, and then cached. Changes to CAMERA_INFO_PARAM_LIST after the
                // first poll have no effect unless the field is reset to null.
                string[] paramList = new string[this.CAMERA_INFO_PARAM_LIST.Count];

                this.CAMERA_INFO_PARAM_LIST.CopyTo(paramList, 0);

                this.cameraInfoParameters =
                    DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, paramList);
            }

            //カメラ情報取得
            CameraInformation.CameraOperator[] resultOperatorList;
            // resultList and resultOperatorList are read with the same index. A null entry in
            // resultList means that parameter is skipped for this poll.
            object[] resultList =
                cameraInfo.GetLastCameraInformationArray(
                this.cameraInfoParameters, this.cameraInfoParametersType,
                out resultOperatorList);

            // Set only by cases that change values shown in the status area. The display refresh
            // then runs once after the loop rather than once per parameter.
            bool needUpdateInfo = false;
            for (int index = 0; index < resultList.Length; index++)
            {
                if (resultList[index] != null)
                {
                    // The position is cast directly to the enum, so entry i of resultList must
                    // correspond to the CameraInfoParameter whose numeric value is i.
                    CameraInfoParameter parameter = (CameraInfoParameter)index;

                    switch (parameter)
                    {
                        case CameraInfoParameter.ControlRight:
                            // A substring test: any value containing "enabled" grants the right,
                            // and every other value clears it.
                            this.currentCameraInformation.IsControlRight =
                                ((string)resultList[index]).Contains("enabled");
                            // The gain message is shown whenever the value contains "enabled". A
                            // "disabled" value shows the lost message only when the operator flag
                            // is not Other. A value containing neither word clears IsControlRight
                            // without any message.
                            if (((string)resultList[index]).Contains("enabled"))
                            {
                                this.Dispatcher.Invoke(new System.Action(delegate() { this.Control_UserControl_StatusMessage.SetStatusMessage(Control.StatusMessageControl.StatusMessageCode.Information_GetControlRight); }));
                            }
                            else if (((string)resultList[index]).Contains("disabled") && resultOperatorList[index] != CameraInformation.CameraOperator.Other)
                            {
                                this.Dispatcher.Invoke(new System.Action(delegate() { this.Control_UserControl_StatusMessage.SetStatusMessage(Control.StatusMessageControl.StatusMessageCode.Information_LostControlRight); }));
                            }
                            break;

                        case CameraInfoParameter.PanMovableLimitMin:
                            this.currentCameraInformation.PanMovableLimitMin = (int)resultList[index];
                            break;

                        case CameraInfoParameter.PanMovableLimitMax:
                            this.currentCameraInformation.PanMovableLimitMax = (int)resultList[index];
                            break;

                        case CameraInfoParameter.Pan:
                            // Pan reported with the Other operator flag is ignored. Other values
                            // are passed through RoundPTValue.RoundPan before being stored.
                            if (resultOperatorList[index] != CameraInformation.CameraOperator.Other)
                            {
                                needUpdateInfo = true;
                                this.currentCameraInformation.Pan = RoundPTValue.RoundPan((int)resultList[index]);
                            }
                            break;

                        case CameraInfoParameter.TiltMovableLimitMin:
                            this.currentCameraInformation.TiltMovableLimitMin = (int)resultList[index];
                            break;

                        case CameraInfoParameter.TiltMovableLimitMax:
                            // A value other than Int32.MinValue means a maximum has already been
                            // stored, so only the first report is kept. A second report shows the
                            // image-flip message, calls Disconnect and returns at once. That
                            // return skips the remaining parameters, the status refresh and the
                            // receiveImageSizeInfo update below.
                            if (this.currentCameraInformation.TiltMovableLimitMax != Int32.MinValue)
                            {
                                this.Dispatcher.Invoke(new System.Action(delegate() { this.Control_UserControl_StatusMessage.SetStatusMessage(Control.StatusMessageControl.StatusMessageCode.Information_ImageFlip); }));
                                this.Disconnect();
                                return;
                            }
                            else
                            {
                                this.currentCameraInformation.TiltMovableLimitMax = (int)resultList[index];
                            }
                            break;

                        case CameraInfoParameter.Tilt:
                            if (resultOperatorList[index] != CameraInformation.CameraOperator.Other)
                            {
                                needUpdateInfo = true;
                                // The flag passed to RoundTilt is true when the minimum's
                                // magnitude is smaller than the maximum's. For example, min -1000
                                // and max 10000 gives 1000 < 10000, so true. The values are
                                // widened to long because Math.Abs(int.MinValue) throws
                                // OverflowException, and these limits may still hold
                                // Int32.MinValue.
                                this.currentCameraInformation.Tilt = RoundPTValue.RoundTilt((int)resultList[index], (Math.Abs((long)this.currentCameraInformation.TiltMovableLimitMin) < Math.Abs((long)this.currentCameraInformation.TiltMovableLimitMax)));
                            }
                            break;

                        case CameraInfoParameter.ZoomControlLimitMin:
                            this.currentCameraInformation.ZoomControlLimitMin = (int)resultList[index];
                            break;

                        case CameraInfoParameter.ZoomControlLimitMax:
                            this.currentCameraInformation.ZoomControlLimitMax = (int)resultList[index];
                            break;

                        case CameraInfoParameter.ZoomMovableLimitMin:
                            this.currentCameraInformation.ZoomMovableLimitMin = (int)resultList[index];
                            break;

                        case CameraInfoParameter.ZoomMovableLimitMax:
                            this.currentCameraInformation.ZoomMovableLimitMax = (int)resultList[index];
                            break;

                        case CameraInfoParameter.Zoom:
                            if (resultOperatorList[index] != CameraInformation.CameraOperator.Other)
                            {
                                needUpdateInfo = true;
                                this.currentCameraInformation.Zoom = (int)resultList[index];
                            }
                            break;

                        case CameraInfoParameter.IS:
                            // IS marks the display for refresh whatever the operator flag is.
                            needUpdateInfo = true;
                            try
                            {
                                // Parsing ignores letter case. Any string that matches no ISType
                                // member, or a non-string value that fails the cast, falls back to
                                // Off.
                                this.currentCameraInformation.IS = (CurrentCameraInformation.ISType)Enum.Parse(typeof(CurrentCameraInformation.ISType), (string)resultList[index], true);
                            }
                            catch
                            {
                                this.currentCameraInformation.IS = CurrentCameraInformation.ISType.Off;
                            }
                            break;

                        case CameraInfoParameter.View:
                            // The visible area kept here bounds the pan and tilt clamping when a
                            // day/night Apply response arrives.
                            this.visibleAreaInfo = (Rect)resultList[index];
                            break;

                        case CameraInfoParameter.ViewRestriction:
                            this.currentCameraInformation.IsViewRestriction = (bool)resultList[index];
                            break;

                        case CameraInfoParameter.SDCardRecordState:
                            // The old IsRecording is read before being overwritten. A change from
                            // recording to state 0 starts SD card control if controlSDCard exists.
                            // After that, only the value 1 counts as recording, so any other value
                            // clears the flag.
                            if (this.currentCameraInformation.IsRecording && (int)resultList[index] == 0)
                            {
                                if (this.controlSDCard != null)
                                {
                                    this.controlSDCard.StartControlSDCard();
                                }
                            }
                            this.currentCameraInformation.IsRecording =
                                ((int)resultList[index] == 1);
                            break;

                        case CameraInfoParameter.DigitalPTZPan:
                            if (resultOperatorList[index] != CameraInformation.CameraOperator.Other)
                            {
                                needUpdateInfo = true;
                                this.currentCameraInformation.DigitalPTZPan = (int)resultList[index];
                            }
                            break;

                        case CameraInfoParameter.DigitalPTZTiltControlLimitMin:
                            if (resultOperatorList[index] != CameraInformation.CameraOperator.Other)
                            {
                                this.currentCameraInformation.DigitalPTZTiltControlLimitMin = (int)resultList[index];
                            }
                            break;

                        case CameraInfoParameter.DigitalPTZTiltControlLimitMax:
                            if (resultOperatorList[index] != CameraInformation.CameraOperator.Other)
                            {
                                this.currentCameraInformation.DigitalPTZTiltControlLimitMax = (int)resultList[index];
                            }
                            break;

                        case CameraInfoParameter.DigitalPTZTilt:
                            if (resultOperatorList[index] != CameraInformation.CameraOperator.Other)
                            {
                                needUpdateInfo = true;
                                this.currentCameraInformation.DigitalPTZTilt = (int)resultList[index];

                                // Clamping happens only once both control limits have been stored,
                                // that is, neither is Int32.MinValue. For example, limits
                                // -100..100 and a reported 150 give 150 → Max(150,-100)=150 →
                                // Min(150,100)=100.
                                if (this.currentCameraInformation.DigitalPTZTiltControlLimitMin != Int32.MinValue &&
                                    this.currentCameraInformation.DigitalPTZTiltControlLimitMax != Int32.MinValue)
                                {
                                    this.currentCameraInformation.DigitalPTZTilt = Math.Max(this.currentCameraInformation.DigitalPTZTilt, this.currentCameraInformation.DigitalPTZTiltControlLimitMin);
                                    this.currentCameraInformation.DigitalPTZTilt = Math.Min(this.currentCameraInformation.DigitalPTZTilt, this.currentCameraInformation.DigitalPTZTiltControlLimitMax);
                                }
                            }
                            break;

                        case CameraInfoParameter.DigitalPTZZoom:
                            if (resultOperatorList[index] != CameraInformation.CameraOperator.Other)
                            {
                                needUpdateInfo = true;
                                this.currentCameraInformation.DigitalPTZZoom = (int)resultList[index];
                            }
                            break;

                        case CameraInfoParameter.ReceiveImageCategoryCount:
                            {
                                // Each report of this parameter builds a new
                                // ReceiveImageSizeInformations and reassigns the field. The
                                // CameraInformationCompleted call after the loop therefore feeds
                                // the new instance.
                                this.receiveImageSizeInfo =
                                    new ReceiveImageSizeInformations((int)resultList[index]);
                                // Eight handlers are attached: seven controls and this page's own
                                // ReceiveImageSizeInfoCompleted, which sets videoSeries. All of
                                // them receive the same completed image-size lists.
                                this.receiveImageSizeInfo.ReceiveImageSizeInfoCompleted +=
                                    new ReceiveImageSizeInformations.ReceiveImageSizeInfoCompletedDelgate(
                                    this.Control_UserControl_ReceiveImageSize.ReceiveImageSizeInfoCompleted);
                                this.receiveImageSizeInfo.ReceiveImageSizeInfoCompleted +=
                                    new ReceiveImageSizeInformations.ReceiveImageSizeInfoCompletedDelgate(
                                    this.Control_UserControl_DisplayImageSize.ReceiveImageSizeInfoCompleted);
                                this.receiveImageSizeInfo.ReceiveImageSizeInfoCompleted +=
                                    new ReceiveImageSizeInformations.ReceiveImageSizeInfoCompletedDelgate(
                                    this.Control_UserControl_Video.ReceiveImageSizeInfoCompleted);
                                this.receiveImageSizeInfo.ReceiveImageSizeInfoCompleted +=
                                    new ReceiveImageSizeInformations.ReceiveImageSizeInfoCompletedDelgate(
                                    this.digitalPTZControl.ReceiveImageSizeInfoCompleted);
                                this.receiveImageSizeInfo.ReceiveImageSizeInfoCompleted +=
                                    new ReceiveImageSizeInformations.ReceiveImageSizeInfoCompletedDelgate(
                                    this.Control_UserControl_Zoom.ReceiveImageSizeInfoCompleted);
                                this.receiveImageSizeInfo.ReceiveImageSizeInfoCompleted +=
                                    new ReceiveImageSizeInformations.ReceiveImageSizeInfoCompletedDelgate(
                                    this.Control_UserControl_Pan.ReceiveImageSizeInfoCompleted);
                                this.receiveImageSizeInfo.ReceiveImageSizeInfoCompleted +=
                                    new ReceiveImageSizeInformations.ReceiveImageSizeInfoCompletedDelgate(
                                    this.Control_UserControl_Tilt.ReceiveImageSizeInfoCompleted);
                                this.receiveImageSizeInfo.ReceiveImageSizeInfoCompleted +=
                                    new ReceiveImageSizeInformations.ReceiveImageSizeInfoCompletedDelgate(
                                    this.ReceiveImageSizeInfoCompleted);
                            }
                            break;

                        case CameraInfoParameter.SendAudio:
                            // The SendAudio result is stored in isRecvAudio. When it is false,
                            // both the normal and the full-screen window statuses for the
                            // receive-audio window are closed.
                            this.isRecvAudio = (bool)resultList[index];

                            if (!this.isRecvAudio)
                            {
                                this.recvAudioWindowStatus.IsOpen = false;
                                this.recvAudioWindowStatusForFullScreen.IsOpen = false;
                            }

                            // The toggle is unchecked on every report. IsEnabled follows the
                            // reported value only while the page's isEnabled is true, so a
                            // disabled page keeps the button state it already has.
                            this.Dispatcher.Invoke(new System.Action(delegate()
                            {
                                this.Control_ToggleButton_RecvAudio.IsChecked = false;

                                if (this.isEnabled)
                                {
                                    this.Control_ToggleButton_RecvAudio.IsEnabled = this.isRecvAudio;
                                }
                            }));
                            break;

                        case CameraInfoParameter.RecvAudio:
                            // The RecvAudio result is stored in isSendAudio and drives the
                            // send-audio windows and toggle in the same way as the case above.
                            this.isSendAudio = (bool)resultList[index];

                            if (!this.isSendAudio)
                            {
                                this.sendAudioWindowStatus.IsOpen = false;
                                this.sendAudioWindowStatusForFullScreen.IsOpen = false;
                            }

                            this.Dispatcher.Invoke(new System.Action(delegate()
                            {
                                this.Control_ToggleButton_SendAudio.IsChecked = false;

                                if (this.isEnabled)
                                {
                                    this.Control_ToggleButton_SendAudio.IsEnabled = this.isSendAudio;
                                }
                            }));
                            break;
                    }
                }
            }

            //コントロールに情報を反映
            if (needUpdateInfo)
            {
                // One UI-thread refresh covers every pan, tilt, zoom, IS and digital PTZ change
                // made in the loop.
                this.Dispatcher.Invoke(new System.Action(delegate()
                {
                    this.SetStatusMessageFpsPTZISInformation();
                }));
            }

            //受信画像情報取得
            if (this.receiveImageSizeInfo != null)
            {
                //受信画像情報を更新
                this.receiveImageSizeInfo.CameraInformationCompleted(cameraInfo);
            }
        }

        /// <summary>
        /// Maps the receive image type to videoSeries. HighDefinition and QuadVGA map one to one,
        /// and every other type falls back to VGA. videoSeries later selects the 4:3 or 16:9 ratio
        /// used for tilt clamping.
        /// </summary>
        private void ReceiveImageSizeInfoCompleted(
            ReceiveImageSizeInformations.ReceiveImageInformation[] jpgInfoList,
            ReceiveImageSizeInformations.ReceiveImageInformation[] h264InfoList,
            ReceiveImageSizeInformations.ReceiveImageType receiveImageType)
        {
            ReceiveImageSizeInformations.ReceiveImageType type = receiveImageType;
            switch (type)
            {
                case ReceiveImageSizeInformations.ReceiveImageType.HighDefinition:
                    this.videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.HighDefinition;
                    break;

                case ReceiveImageSizeInformations.ReceiveImageType.QuadVGA:
                    this.videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.QuadVGA;
                    break;

                default:
                    this.videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.VGA;
                    break;
            }
        }

        #endregion WVHttp通信処理(カメラ情報取得)

        #region WVHttp通信処理(コマンドレスポンス取得)

        /// <summary>
        /// Applies command results in which int.MinValue marks a field with no value. PTZ cameras
        /// update the physical pan, tilt and zoom. Other cameras update the digital PTZ values only
        /// while CropMode is DigitalPTZ, and ignore results in any other crop mode. A null
        /// parameter does nothing.
        /// </summary>
        private void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            if (controlCameraParameter != null)
            {
                bool needUpdateInfo = false;

                if (isPTZCamera)
                {
                    if (controlCameraParameter.ResultPan != int.MinValue)
                    {
                        this.currentCameraInformation.Pan = RoundPTValue.RoundPan(controlCameraParameter.ResultPan);
                        needUpdateInfo = true;
                    }
                    if (controlCameraParameter.ResultTilt != int.MinValue)
                    {
                        this.currentCameraInformation.Tilt = RoundPTValue.RoundTilt(controlCameraParameter.ResultTilt, (Math.Abs((long)this.currentCameraInformation.TiltMovableLimitMin) < Math.Abs((long)this.currentCameraInformation.TiltMovableLimitMax)));

                        needUpdateInfo = true;
                    }
                    if (controlCameraParameter.ResultZoom != int.MinValue)
                    {
                        this.currentCameraInformation.Zoom = controlCameraParameter.ResultZoom;
                        needUpdateInfo = true;

                    }
                }
                else if (this.currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                {
                    if (controlCameraParameter.ResultPan != int.MinValue)
                    {
                        this.currentCameraInformation.DigitalPTZPan = controlCameraParameter.ResultPan;
                        needUpdateInfo = true;
                    }
                    if (controlCameraParameter.ResultTilt != int.MinValue)
                    {
                        this.currentCameraInformation.DigitalPTZTilt = controlCameraParameter.ResultTilt;
                        needUpdateInfo = true;
                    }
                    if (controlCameraParameter.ResultZoom != int.MinValue)
                    {
                        this.currentCameraInformation.DigitalPTZZoom = controlCameraParameter.ResultZoom;
                        needUpdateInfo = true;
                    }
                }

                if (needUpdateInfo)
                {
                    this.Dispatcher.Invoke(new System.Action(delegate()
                    {
                        this.SetStatusMessageFpsPTZISInformation();
                    }));
                }
            }
        }

        /// <summary>
        /// Runs a save-then-apply sequence for memory slots 1 to 4; any other ParamNum is ignored.
        /// A Save response sets isCustomMemoryApply and sends Apply for the same slot. An Apply
        /// response is processed only while that flag is set, so an Apply that did not follow a
        /// Save is ignored.
        /// </summary>
        public void ControlCameraCompleted(OperateDayNightCameraControlParameter controlCameraParameter)
        {
            if (controlCameraParameter.ParamNum < 1 ||
                4 < controlCameraParameter.ParamNum)
            {
                return;
            }

            //操作用メモリカメラアップリケージョンパラメーター保存制御を実行
            if (controlCameraParameter.Command ==
                OperateDayNightCameraControlParameter.CommandList.Save)
            {
                // The flag is set before the Apply request is sent, so it is already true when the
                // response comes back.
                this.isCustomMemoryApply = true;

                if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
                {
                    //操作用メモリカメラアップリケージョンパラメーター取得制御を実行
                    ((App)Application.Current).WVHttpMan.ControlCamera(
                        false,
                        new OperateDayNightCameraControlParameter
                        {
                            ParamNum = controlCameraParameter.ParamNum,
                            Command = OperateDayNightCameraControlParameter.CommandList.Apply
                        });
                }
            }
            //操作用メモリカメラアップリケージョンパラメーター取得制御を実行
            else if (controlCameraParameter.Command ==
                OperateDayNightCameraControlParameter.CommandList.Apply &&
                this.isCustomMemoryApply)
            {
                // Cleared first, so each Save leads to at most one processed Apply response.
                this.isCustomMemoryApply = false;
                // For the administrator account the results pass through unclamped. Other users
                // get clamping only when all three results are present.
                if (this.currentCameraInformation.ConnectData.UserName != ADMINISTRATOR_USER_NAME)
                {
                    if (controlCameraParameter.ResultPan != int.MinValue &&
                        controlCameraParameter.ResultTilt != int.MinValue &&
                        controlCameraParameter.ResultZoom != int.MinValue)
                    {
                        int scalce, maxTilt;
                        // The zoom is first clamped to ZoomMin..ZoomMax and then halved to give
                        // the half-width. For example, ZoomMin 100, ZoomMax 6000 and result 8000
                        // give 6000 and scalce 3000. With Left -17000 and Width 34000, pan is then
                        // limited to -14000..14000. If the view is narrower than the zoom, the
                        // lower bound wins because Math.Max is applied last.
                        scalce = Math.Max(this.currentCameraInformation.ZoomMin, Math.Min(this.currentCameraInformation.ZoomMax, controlCameraParameter.ResultZoom)) / 2;
                        controlCameraParameter.ResultPan = Math.Max((int)this.visibleAreaInfo.Left + scalce, Math.Min(controlCameraParameter.ResultPan, (int)this.visibleAreaInfo.Left + (int)this.visibleAreaInfo.Width - scalce));
                        // maxTilt is the half-height for the clamped zoom: 4:3 for QuadVGA and
                        // 16:9 otherwise. Integer division truncates at each step.
                        maxTilt = Math.Max(this.currentCameraInformation.ZoomMin, Math.Min(this.currentCameraInformation.ZoomMax, controlCameraParameter.ResultZoom));
                        if (videoSeries == ImageSizeForVBAdminTools.VideoSeriesType.QuadVGA)
                        {
                            // For example, zoom 6000 gives 6000/2=3000, then /4=750, then *3=2250.
                            maxTilt = maxTilt / 2 / 4 * 3;
                        }
                        else
                        {
                            // For example, zoom 6000 gives 3000/16=187 (truncated), then *9=1683.
                            maxTilt = maxTilt / 2 / 16 * 9;
                        }
                        // Top is the upper edge and tilt decreases downward. For example, Top
                        // 1000, Height 10000 and maxTilt 2250 give a range of -6750..-1250. If the
                        // lower bound exceeds the upper, the lower bound wins.
                        controlCameraParameter.ResultTilt = Math.Max((int)this.visibleAreaInfo.Top - (int)this.visibleAreaInfo.Height + maxTilt, Math.Min(controlCameraParameter.ResultTilt, (int)this.visibleAreaInfo.Top - maxTilt));
                        // Zoom is clamped last. The pan and tilt limits above already used their
                        // own clamped copy of it, so the order does not change the result.
                        controlCameraParameter.ResultZoom = Math.Max(this.currentCameraInformation.ZoomMin, Math.Min(this.currentCameraInformation.ZoomMax, controlCameraParameter.ResultZoom));
                    }
                }
                // The cast selects the ControlCameraParameter overload, so the clamped results are
                // stored and displayed like any other command response.
                this.ControlCameraCompleted((ControlCameraParameter)controlCameraParameter);
            }
        }

        private void ClaimCameraControlRightCompleted(string responseValue)
        {
            // Only a response containing "disabled" produces the warning; every other response is
            // ignored.
            if (responseValue.Contains("disabled"))
            {
                this.Dispatcher.Invoke(new System.Action(delegate() { this.Control_UserControl_StatusMessage.SetStatusMessage(Control.StatusMessageControl.StatusMessageCode.Warning_NotControlRight); }));
            }
        }

        /// <summary>
        /// Handles one single-image JPEG response. The event is set before anything else so waiters
        /// see that a frame arrived. The frame is displayed even after disconnection. While
        /// connected, jpeg mode resets the event and requests the next image, so each response
        /// drives the next request. jpegStream mode starts the stream instead. Any other mode sends
        /// no new request.
        /// </summary>
        private void ImageCompleted(int serialNumber, IntPtr jpegImageData, int jpegDataSize)
        {
            this.recvImageCGIEvent.Set();

            this.receivedVideoMode = ReceiveVideoType.jpeg;
            this.SetImageData(jpegImageData, jpegDataSize);

            if (!isConnected)
            {
                return;
            }

            if (this.receiveVideoRequest == ReceiveVideoType.jpeg)
            {
                if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
                {
                    this.recvImageCGIEvent.Reset();
                    ((App)Application.Current).WVHttpMan.GetVideoImage(
                        new VideoImageParameter());
                }
            }
            else if (this.receiveVideoRequest == ReceiveVideoType.jpegStream)
            {
                // start to get video stream
                if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
                {
                    ((App)Application.Current).WVHttpMan.StartReceiveVideoStream(
                        new VideoStreamParameter());
                }
            }
        }

        /// <summary>
        /// 取得したビデオストリーム(JPEG)を表示します。
        /// </summary>
        /// <param name="jpegImageData">ビデオストリーム(JPEG)</param>
        /// <param name="jpegDataSize">ビデオストリーム(JPEG)のサイズ</param>
        private void ImageCompleted(IntPtr jpegImageData, int jpegDataSize)
        {
            // Only the first stream frame after a switch to jpegStream updates the receive-image
            // controls. Later frames find receivedVideoMode already set to jpegStream.
            if (this.receivedVideoMode != ReceiveVideoType.jpegStream &&
                this.receiveVideoRequest == ReceiveVideoType.jpegStream)
            {
                this.Dispatcher.Invoke(new System.Action(delegate() { this.SetChangeReceiveImageControlStatus(true); }));
            }
            this.receivedVideoMode = ReceiveVideoType.jpegStream;

            //画像データを表示
            this.SetImageData(jpegImageData, jpegDataSize);
        }

        /// <summary>
        /// 取得したビデオストリーム(H.264)を表示します。
        /// </summary>
        /// <param name="h264ImageData">ビデオストリーム(H.264)</param>
        private void ImageCompleted(Byte[] h264ImageData)
        {
            // The data is only queued here; ShowDecodeImageWorker decodes and displays it. Without
            // a decode manager the data is dropped.
            if (this.h264DecodeManager != null)
            {
                this.h264DecodeManager.SetData(h264ImageData);
            }

            //ビデオストリーム(H.264)のポインタの解除(メモリ解放)
            h264ImageData = null;
        }

        /// <summary>
        /// Works under decodeImageThreadLock. An idle worker is replaced by a new BackgroundWorker
        /// and started. A busy worker with cancellation pending gets a background thread that waits
        /// for it to finish and then retries. A busy worker that is not cancelling is left alone.
        /// decodeImageWorkerThread must already be non-null on the first call.
        /// </summary>
        private void StartDecodeImageThread()
        {
            lock (this.decodeImageThreadLock)
            {
                if (!this.decodeImageWorkerThread.IsBusy)
                {
                    // A start is happening now, so any earlier waiting thread reference is
                    // dropped.
                    this.waitAndStartWorkerThread = null;

                    this.decodeImageWorkerThread = new BackgroundWorker();
                    this.decodeImageWorkerThread.DoWork +=
                        new DoWorkEventHandler(this.ShowDecodeImageWorker);

                    this.decodeImageWorkerThread.WorkerSupportsCancellation = true;
                    this.decodeImageWorkerThread.RunWorkerAsync();
                }
                else if (this.decodeImageWorkerThread.CancellationPending)
                {
                    this.waitAndStartWorkerThread = new Thread(new ThreadStart(this.WaitAndStartDecodeImageThread));
                    // A background thread does not keep the process alive if the app exits while
                    // it waits.
                    this.waitAndStartWorkerThread.IsBackground = true;
                    this.waitAndStartWorkerThread.Start();
                }
            }
        }

        /// <summary>
        /// Polls IsBusy every 5 ms without the lock. It then re-enters StartDecodeImageThread,
        /// which checks the state again under the lock, so a worker started in the meantime is not
        /// duplicated.
        /// </summary>
        private void WaitAndStartDecodeImageThread()
        {
            while (this.decodeImageWorkerThread.IsBusy)
            {
                Thread.Sleep(5);
            }

            this.StartDecodeImageThread();
        }

        /// <summary>
        /// Only requests cancellation. The worker stops at its next CancellationPending check, so
        /// IsBusy can stay true briefly after this returns.
        /// </summary>
        private void StopDecodeImageThread()
        {
            lock (this.decodeImageThreadLock)
            {
                if (this.decodeImageWorkerThread.IsBusy)
                {
                    this.decodeImageWorkerThread.CancelAsync();
                }
            }
        }

        private void ShowDecodeImageWorker(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;

            while (!worker.CancellationPending)
            {
                int remainQueueCount = int.MinValue;
                H264DecoderManager.DecodeImageParam decodeImageParam = null;
                // A negative return from GetDecodeQueue keeps polling every 1 ms. Zero or more
                // ends the wait. Cancellation also ends the wait. With no decode manager the inner
                // loop is skipped, and the outer loop spins with Sleep(0) until cancelled.
                while (h264DecodeManager != null && remainQueueCount <= 0)
                {
                    remainQueueCount = h264DecodeManager.GetDecodeQueue(ref decodeImageParam);
                    if (remainQueueCount >= 0 || worker.CancellationPending)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                if (decodeImageParam != null)
                {
                    // On the first decoded frame after switching to H.264, the UI thread opens the
                    // pending PTZ window once and then updates the receive-image controls.
                    if (this.receivedVideoMode != ReceiveVideoType.H264Stream &&
                        this.receiveVideoRequest == ReceiveVideoType.H264Stream)
                    {
                        this.Dispatcher.Invoke(new System.Action(delegate()
                        {
                            if (this.isAfterOpenViewerPTZWindow)
                            {
                                this.isAfterOpenViewerPTZWindow = false;
                                this.OpenViewerPTZWindow();
                            }

                            this.SetChangeReceiveImageControlStatus(true);
                        }));
                    }
                    this.receivedVideoMode = ReceiveVideoType.H264Stream;
                    // The last argument is true when no further frames were reported queued. For
                    // example, a return of 0 gives true and a return of 3 gives false.
                    this.SetImageData(decodeImageParam.Buffer,
                        new Size((double)decodeImageParam.Width, (double)decodeImageParam.Height),
                        false,
                        (remainQueueCount <= 0)); // change get image interval

                    decodeImageParam = null;
                }
                // wait for update command event, etc.
                Thread.Sleep(0);
            }
            // Marks the run as cancelled, so RunWorkerCompleted handlers see Cancelled as true.
            e.Cancel = true;
        }

        /// <summary>
        /// Builds a Bgr24 bitmap at 96 dpi, 3 bytes per pixel. The stride passed is the buffer
        /// length divided by height, so the buffer must hold exactly height rows. For example,
        /// 640x480 needs 921600 bytes, which gives 1920 = 640*3. Any exception, including a height
        /// of 0, returns false and leaves bmp unchanged.
        /// </summary>
        private bool CreateBitmap(ref BitmapSource bmp, byte[] imgBuf, int width, int height)
        {
            System.Windows.Media.PixelFormat format = System.Windows.Media.PixelFormats.Bgr24;
            int stride = (width * format.BitsPerPixel + 7) / 8;
            try
            {
                bmp = BitmapSource.Create(
                    width,
                    height,
                    96.0,
                    96.0,
                    System.Windows.Media.PixelFormats.Bgr24,
                    null,
                    imgBuf,
                    imgBuf.Length / height);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses the next video request after a stream ends. It returns early without an HTTP
        /// manager or when disconnected. A pending retry restarts H.264 decoding. Otherwise jpeg
        /// mode requests a single image and H264Stream mode switches to the selected stream number.
        /// Every other mode switches the session to JPEG or to the digital PTZ stream.
        /// </summary>
        private void ReceiveVideoStreamCancelled()
        {
            if (Application.Current != null && ((App)Application.Current).WVHttpMan == null)
            {
                return;
            }

            if (!isConnected)
            {
                return;
            }

            if (this.doRetryVideoCgi)
            {
                // Cleared first, so each retry request restarts decoding only once.
                this.doRetryVideoCgi = false;

                if (this.decodeImageWorkerThread.IsBusy)
                {
                    this.StopDecodeImageThread();
                }
                if (this.h264DecodeManager.DoDecode)
                {
                    this.h264DecodeManager.StopDecode();
                }
                // If the decoder fails to start, the page falls back to a JPEG stream.
                // receivedVideoMode becomes None so that the first JPEG stream frame updates the
                // controls.
                if (this.h264DecodeManager.StartDecode() == false)
                {
                    this.receiveVideoRequest = ReceiveVideoType.jpegStream;
                    this.receivedVideoMode = ReceiveVideoType.None;

                    //change receive video to jpeg
                    ((App)Application.Current).WVHttpMan.ChangeSession(
                        new ControlSessionParameter
                        {
                            VidType = new VideoType
                            {
                                Type = VideoType.RecvVideoType.jpeg
                            }
                        });
                }
                else
                {
                    // The decode thread starts before the stream, so queued frames have a consumer
                    // from the first one on.
                    this.StartDecodeImageThread();

                    //start to get video stream
                    ((App)Application.Current).WVHttpMan.StartReceiveVideoStream(
                        new VideoStreamParameter());
                }
            }
            else if (this.receiveVideoRequest == ReceiveVideoType.jpeg)
            {
                // start to get video by cgi
                ((App)Application.Current).WVHttpMan.GetVideoImage(
                    new VideoImageParameter());
            }
            else if (this.receiveVideoRequest == ReceiveVideoType.H264Stream)
            {
                ((App)Application.Current).WVHttpMan.ChangeSession(
                    new ControlSessionParameter
                    {
                        VideoStreamInfoParam = new VideoStreamInfoParameter
                        {
                            StreamNumber = this.Control_UserControl_ReceiveImageSize.SelectImageStreamNumber
                        }
                    });
            }
            else
            {
                ControlSessionParameter controlSession = new ControlSessionParameter();

                // Digital PTZ uses the fixed DptzStreamNum with cropping off and the current
                // maxFramerate.
                if (this.nextCropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                {
                    controlSession.VideoStreamInfoParam = new VideoStreamInfoParameter
                    {
                        CropMode = VideoStreamInfoParameter.OnOff.Off,
                        FrameRate = this.maxFramerate,
                        StreamNumber = DigitaiPTZStreamParameter.DptzStreamNum
                    };
                }
                else
                {
                    VideoType videoType =
                        new VideoType
                        {
                            Type = VideoType.RecvVideoType.jpeg,
                            FrameRate = this.maxFramerate
                        };
                    // default(Size) is 0x0, so a previously used JPEG size is reused whenever one
                    // was recorded. Otherwise the currently selected receive size is used,
                    // truncated to int.
                    if (this.Control_UserControl_ReceiveImageSize.PreJpegReceiveSize != default(Size))
                    {
                        videoType.Width =
                            (int)this.Control_UserControl_ReceiveImageSize.PreJpegReceiveSize.Width;
                        videoType.Height =
                            (int)this.Control_UserControl_ReceiveImageSize.PreJpegReceiveSize.Height;
                    }
                    else
                    {
                        Size receiveImageSize =
                        this.Control_UserControl_ReceiveImageSize.ReceiveImageSize;
                        videoType.Width = (int)receiveImageSize.Width;
                        videoType.Height = (int)receiveImageSize.Height;
                    }
                    controlSession.VidType = videoType;
                }

                ((App)Application.Current).WVHttpMan.ChangeSession(controlSession);
            }
        }
        #endregion WVHttp通信処理(コマンドレスポンス取得)

        #region サムネイル画像生成

        /// <summary>
        /// フレームレートを変更する。
        /// </summary>
        /// <param name="frameRate">フレームレート</param>
        private void ChangeFrameRate(int frameRate)
        {
            // The rate is stored first, so later session changes in ReceiveVideoStreamCancelled
            // reuse it. Without digital PTZ the rate is changed on the video type. With digital
            // PTZ it is changed on DptzStreamNum.
            this.maxFramerate = frameRate;

            if (this.currentCameraInformation.CropMode !=
                CurrentCameraInformation.CropModeList.DigitalPTZ)
            {
                ((App)Application.Current).WVHttpMan.ChangeSession(
                    new ControlSessionParameter
                    {
                        VidType = new VideoType
                        {
                            FrameRate = this.maxFramerate
                        }
                    });
            }
            else
            {
                ((App)Application.Current).WVHttpMan.ChangeSession(
                    new ControlSessionParameter
                    {
                        VideoStreamInfoParam = new VideoStreamInfoParameter
                        {
                            StreamNumber = DigitaiPTZStreamParameter.DptzStreamNum,
                            FrameRate = this.maxFramerate
                        }
                    });
            }
        }

        /// <summary>
        /// 画像をセットして撮影タイム情報、確認済みサイズ情報、
        /// 画像領域情報、一時保存用画像の再表示、サムネイル画像を生成してメモリーカメラ画像を更新する。
        /// </summary>
        /// <param name="jpegImageData">画像(JPEG)</param>
        /// <param name="jpegDataSize">画像(JPEG)のサイズ</param>
        private void SetImageData(IntPtr jpegImageData, int jpegDataSize)
        {
            // A zero pointer or a non-positive size returns at once without freeing anything.
            if (jpegImageData == IntPtr.Zero ||
                jpegDataSize <= 0)
            {
                return;
            }

            // The data is copied into a managed array before the native block is freed with
            // FreeCoTaskMem. Ownership of the pointer passes to this method, and the caller must
            // not use it afterwards.
            byte[] arrayData = new byte[jpegDataSize];
            // ビットマップデータをバイト配列にコピー
            Marshal.Copy(jpegImageData, arrayData, 0, jpegDataSize);

            // NativeHeapへのポインタの解除(メモリ解放)
            Marshal.FreeCoTaskMem(jpegImageData);
            jpegImageData = IntPtr.Zero;

            // The byte[] overload receives Size.Empty with the flags true and false. The H.264
            // path instead passes the decoded width and height, false, and the queue-empty flag.
            this.SetImageData(arrayData, Size.Empty, true, false);
        }
        #endregion サムネイル画像生成
    }
}
