/*
 * Hooks the page and its child controls up to the application's shared WVHttpMan, then asks it to
 * open a control session with the camera server. Completion and exception events are subscribed
 * first, so that any reply to OpenCameraServer, and to the later channel-change, camera-info,
 * image, camera-control and control-right requests, can reach every control that listens for it.
 * Controls that issue requests are given delegates back into MainPage (DoControlCamera,
 * DoControlCameraForPTZControl, the claim and yield methods), so outgoing commands run through the
 * page. The session parameters come from page fields (maxFramerate, receiveVideoRequest,
 * currentCameraInformation) and from the receive-size control, and the user name decides whether
 * the session opens as FIRST or with a priority.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Network.WVHttp;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common;
using Selnevel.Common.NetWork.WVHttp;
using System.Windows.Resources;
using System.Runtime.CompilerServices;

namespace Selnevel.AdminTool.AdminViewer
{
    public partial class MainPage : Page
    {
        /// <summary>WVHTTP通信用情報の初期化・接続のトリガ</summary>
		private void StartSession()
		{
            // The || short-circuits, so the cast to App and the WVHttpMan read run only when
            // Application.Current is not null. If there is no current application or WVHttpMan is
            // still null, the whole method is skipped.
            if (System.Windows.Application.Current == null || ((App)System.Windows.Application.Current).WVHttpMan == null)
            {
                // On this early exit no handler is attached, no delegate is assigned, isAdmin
                // keeps its earlier value and no OpenCameraServer request is sent, so no session
                // events can arrive for this page.
                return;
            }

		    // コントロールチャンネルの開通処理
			((App)System.Windows.Application.Current).WVHttpMan.OpenCameraServerCompleted += new ControlSession.OpenCompletedDelegate(OpenCameraServerCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.OpenCameraServerCompleted2 += new ControlSession.OpenCompletedDelegate2(Control_UserControl_ReceiveImageSize.OpenCameraServerCompleted);
		    ((App)System.Windows.Application.Current).WVHttpMan.ControlSessionExcept += new Selnevel.Common.NetWork.HttpProtocol.ExceptionDelegate(OpenCameraServerExcept);

            // ビデオチャンネル設定リクエスト処理（1つ目）
            ((App)System.Windows.Application.Current).WVHttpMan.ChangeSessionCompleted += new ChangeSession.ChangeSessionCompletedDelegate(ChangeFirstSessionCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ChangeSessionCompleted += new ChangeSession.ChangeSessionCompletedDelegate(Control_UserControl_ReceiveImageSize.ChangeSessionCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ChangeSessionCompleted += new ChangeSession.ChangeSessionCompletedDelegate(Control_UserControl_Video.ChangeSessionCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ChangeSessionCompleted += new ChangeSession.ChangeSessionCompletedDelegate(adminControls.Control_UserControl_FrameRate.ChangeSessionCompleted);
		    ((App)System.Windows.Application.Current).WVHttpMan.ChangeSessionExcept += new Selnevel.Common.NetWork.HttpProtocol.ExceptionDelegate(ChangeSessionExcept);

            // カメラ情報を取得する処理
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_Pan.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_Tilt.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_Zoom.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_BacklightRevision.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_ControlRight.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_Video.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_Preset.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_HomePosition.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_SDCardRec.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(Control_UserControl_SDCardStatus.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(customMemorySettingControl.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate( eventControl.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(eventControl.CameraInformationCompletedForImageDetection);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(panoramaControl.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(adminControls.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(dayNightFocusControl.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(digitalPTZControl.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamCompleted += new Selnevel.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate(joystickManager.CameraInformationCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetCameraInformationStreamExcept += new Selnevel.Common.NetWork.HttpProtocol.ExceptionDelegate(WVHttpExcept);

            // カメラから画像を取得する処理（コールバック+参照渡し）
            ((App)System.Windows.Application.Current).WVHttpMan.GetVideoImageCompletedPassedByPointer += new Selnevel.Common.NetWork.WVHttp.VideoImage.VideoImageCompletedPassedByPointerDelegate(ImageCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetVideoImageExcept += new Selnevel.Common.NetWork.HttpProtocol.ExceptionDelegate(GetVideoImageExcept);

            // カメラから画像を取得する処理（コールバック+参照渡し）
            ((App)System.Windows.Application.Current).WVHttpMan.ReceiveVideoStreamImageCompletedPassedByPointer += new Selnevel.Common.NetWork.WVHttp.VideoStream.ImageCompletedPassedByPointerDelegate(ImageCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ReceiveVideoStreamExcept += new Selnevel.Common.NetWork.HttpProtocol.ExceptionDelegate(GetVideoStreamExcept);
            ((App)System.Windows.Application.Current).WVHttpMan.ReceiveVideoStreamCancelled += new Selnevel.Common.NetWork.HttpProtocol.CancelDelegate(ReceiveVideoStreamCancelled);
            ((App)System.Windows.Application.Current).WVHttpMan.ReceiveVideoStreamH264Completed += new Selnevel.Common.NetWork.WVHttp.VideoStream.h264CompletedDelegate(ImageCompleted);

            // フレームレート変更
            adminControls.ChangeFrameRate += new MainPage.ChangeFrameRateDelegate(ChangeFrameRate);

            // パノラマ画像を取得する（ここから先は応答をもらうまでのワンクッション）
            ((App)System.Windows.Application.Current).WVHttpMan.GetPanoramaImageCompleted += new Selnevel.Common.NetWork.WVHttp.PanoramaImage.PanoramaImageCompletedDelegate(panoramaControl.GetPanoramaImageCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.GetPanoramaImageExcept += new Selnevel.Common.NetWork.HttpProtocol.ExceptionDelegate(panoramaControl.GetPanoramaImageExcept);

            // カメラ操作共通処理
            ((App)System.Windows.Application.Current).WVHttpMan.ControlCameraCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.ControlCameraCompletedDelegate(Control_UserControl_Pan.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ControlCameraCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.ControlCameraCompletedDelegate(Control_UserControl_Tilt.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ControlCameraCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.ControlCameraCompletedDelegate(Control_UserControl_Zoom.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ControlCameraCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.ControlCameraCompletedDelegate(panoramaControl.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ControlCameraCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.ControlCameraCompletedDelegate(digitalPTZControl.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ControlCameraCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.ControlCameraCompletedDelegate(adminControls.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ControlCameraCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.ControlCameraCompletedDelegate(ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ControlCameraExcept += new Selnevel.Common.NetWork.HttpProtocol.ExceptionDelegate(WVHttpExcept);
            ((App)System.Windows.Application.Current).WVHttpMan.OperateDayNightCameraControlCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.OperateDayNightCameraControlCompletedDelegate(customMemorySettingControl.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.OperateDayNightCameraControlCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.OperateDayNightCameraControlCompletedDelegate(adminControls.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.OperateDayNightCameraControlCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.OperateDayNightCameraControlCompletedDelegate(Control_UserControl_Pan.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.OperateDayNightCameraControlCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.OperateDayNightCameraControlCompletedDelegate(Control_UserControl_Tilt.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.OperateDayNightCameraControlCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.OperateDayNightCameraControlCompletedDelegate(Control_UserControl_Zoom.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.OperateDayNightCameraControlCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.OperateDayNightCameraControlCompletedDelegate(panoramaControl.ControlCameraCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.OperateDayNightCameraControlCompleted += new Selnevel.Common.NetWork.WVHttp.ControlCamera.OperateDayNightCameraControlCompletedDelegate(ControlCameraCompleted);

            // The Pan, Tilt and Zoom controls send commands through DoControlCameraForPTZControl,
            // while most other controls use DoControlCamera. These are plain assignments, not
            // event subscriptions: each one replaces whatever delegate the control held, so
            // calling this method again does not stack them. The += lines above and below work
            // differently, because += on an event appends, so each extra call would add another
            // copy of every handler.
            Control_UserControl_Pan.ControlCamera = new ControlCameraDelegate(DoControlCameraForPTZControl);
            Control_UserControl_Tilt.ControlCamera = new ControlCameraDelegate(DoControlCameraForPTZControl);
            Control_UserControl_Zoom.ControlCamera = new ControlCameraDelegate(DoControlCameraForPTZControl);
            // The backlight control is given the general DoControlCamera path, not the PTZ one
            // used by the three controls above.
            Control_UserControl_BacklightRevision.ControlCamera = new ControlCameraDelegate(DoControlCamera);
            // The video control gets two separate delegates. ControlCamera goes to
            // DoControlCamera, and ControlCameraForPTZControl, on the next line, goes to the PTZ
            // variant. Which one fires depends on which property the control invokes.
            Control_UserControl_Video.ControlCamera = new ControlCameraDelegate(DoControlCamera);
            // This is the PTZ command path for the video control, sharing the method the Pan, Tilt
            // and Zoom controls use.
            Control_UserControl_Video.ControlCameraForPTZControl = new ControlCameraDelegate(DoControlCameraForPTZControl);
            // The preset and home position controls, assigned here and on the next line, send
            // through DoControlCamera.
            Control_UserControl_Preset.ControlCamera = new ControlCameraDelegate(DoControlCamera);
            Control_UserControl_HomePosition.ControlCamera = new ControlCameraDelegate(DoControlCamera);
            // SD card recording commands go through DoControlCamera. Their failures are reported
            // on RecordVideoSDCardExcept, which is routed to WVHttpExcept just below.
            Control_UserControl_SDCardRec.ControlCamera = new ControlCameraDelegate(DoControlCamera);
            // The panorama control gets a command delegate here as well as ControlCameraCompleted
            // and GetPanorama* subscriptions above, so it both sends requests and receives their
            // results.
            panoramaControl.ControlCamera = new ControlCameraDelegate(DoControlCamera);
            // adminControls sends through DoControlCamera and also receives both
            // ControlCameraCompleted and OperateDayNightCameraControlCompleted.
            adminControls.ControlCamera = new ControlCameraDelegate(DoControlCamera);
            // digitalPTZControl uses DoControlCamera, not DoControlCameraForPTZControl, even
            // though it also subscribes to ControlCameraCompleted.
            digitalPTZControl.ControlCamera = new ControlCameraDelegate(DoControlCamera);
            // customMemorySettingControl listens only to the day/night completion event among the
            // camera-control events above, but it sends its commands through the same
            // DoControlCamera.
            customMemorySettingControl.ControlCamera = new ControlCameraDelegate(DoControlCamera);
            // The joystick manager also gets claim and yield delegates below, so a joystick can
            // both steer the camera and request or release control.
            joystickManager.ControlCamera = new ControlCameraDelegate(DoControlCamera);

            ((App)System.Windows.Application.Current).WVHttpMan.RecordVideoSDCardExcept += new Selnevel.Common.NetWork.HttpProtocol.ExceptionDelegate(WVHttpExcept);

            // コントロール権取得処理
            Control_UserControl_ControlRight.ClaimControlRight = new ControlRightControl.ClaimControlRightDelegate(DoClaimCameraControlRight);
            // The ControlRight, Video and joystick controls each declare their own delegate type,
            // but all three point to the one DoClaimCameraControlRight method.
            Control_UserControl_Video.ClaimControlRight = new VideoControl.ClaimControlRightDelegate(DoClaimCameraControlRight);
            // The claim result comes back through ClaimCameraControlRightCompleted, subscribed
            // just below, to both MainPage and the ControlRight control.
            joystickManager.ClaimControlRight = new JoystickManager.ClaimControlRightDelegate(DoClaimCameraControlRight);

            // コントロール権を譲る処理
            Control_UserControl_ControlRight.YieldControlRight = new ControlRightControl.YieldControlRightDelegate (DoYieldCameraControlRight);
            // Yield is wired to the same three controls as claim, each again through its own
            // delegate type and all to DoYieldCameraControlRight.
            Control_UserControl_Video.YieldControlRight = new VideoControl.YieldControlRightDelegate(DoYieldCameraControlRight);
            // Unlike claim, no yield completion event is subscribed here. Control-right failures
            // of either kind go to WVHttpExcept through ControlRightExcept.
            joystickManager.YieldControlRight = new JoystickManager.YieldControlRightDelegate(DoYieldCameraControlRight);

            ((App)System.Windows.Application.Current).WVHttpMan.ClaimCameraControlRightCompleted += new Selnevel.Common.NetWork.WVHttp.ControlRight.ClaimCompletedDelegate(ClaimCameraControlRightCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ClaimCameraControlRightCompleted += new Selnevel.Common.NetWork.WVHttp.ControlRight.ClaimCompletedDelegate(Control_UserControl_ControlRight.ClaimCameraControlRightCompleted);
            ((App)System.Windows.Application.Current).WVHttpMan.ControlRightExcept += new Selnevel.Common.NetWork.HttpProtocol.ExceptionDelegate(WVHttpExcept);

            // The local must be given a value before it is passed by ref, because C# requires ref
            // arguments to be definitely assigned.
            bool useSupportedFPS = false;

            // LoadFramerateStatus can write to both ref arguments. It must run before the session
            // parameter is built, because the initializer below reads the maxFramerate field as
            // VideoType.FrameRate. Type becomes H264 only when receiveVideoRequest is H264Stream,
            // and JPEG for any other value.
            adminControls.LoadFramerateStatus(ref useSupportedFPS, ref maxFramerate);

            // すべてのコントロールからWVHTTP通信要求がなされた後にこの処理が実行される
            Selnevel.Common.NetWork.WVHttp.ControlSessionParameter paramSession = new Selnevel.Common.NetWork.WVHttp.ControlSessionParameter
            {
                VidType = new VideoType
                {
                    FrameRate = maxFramerate,
                    Type = (receiveVideoRequest == ReceiveVideoType.H264Stream) ? 
                        VideoType.RecvVideoType.H264 : VideoType.RecvVideoType.JPEG,
                }
            };

            // The size is read from the receive-size control at open time, so a later change there
            // does not alter this request.
            Size recvSize = Control_UserControl_ReceiveImageSize.ReceiveImageSize;
            // System.Windows.Size.Empty has negative-infinity width and height. Only a size that
            // differs from it gets copied into the request; otherwise Width and Height are not set
            // here.
            if (recvSize != System.Windows.Size.Empty)
            {
                // The cast to int truncates toward zero. For example, 320.7 × 240.0 is sent as
                // Width 320 and Height 240.
                paramSession.VidType.Width = (int)recvSize.Width;
                // Height is set together with Width, so the request never carries just one of the
                // two dimensions from this block.
                paramSession.VidType.Height = (int)recvSize.Height;
            }

            //コントロールセッションの開通処理
            if (currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME)
            {
                // The user name is compared with == on strings, which is an exact, case-sensitive
                // ordinal match. A user whose name differs only in case takes the else branch. The
                // administrator session opens with OpenType.FIRST and no Priority is assigned.
                paramSession.OpnType = ControlSessionParameter.OpenType.FIRST;
                // isAdmin is stored on the page, so it reflects the account used for the most
                // recent session opened through this method.
                isAdmin = true;
            }
            else
            {
                // Any other user gets Priority 40, and OpnType is left as the parameter object's
                // default. Once either branch has set isAdmin, the request is sent through
                // WVHttpMan.OpenCameraServer, and its answer arrives on the
                // OpenCameraServerCompleted handlers subscribed at the top.
                paramSession.Priority = 40;
                // isAdmin is false for every user name that does not exactly match
                // ADMINISTRATOR_USER_NAME.
                isAdmin = false;
            }
            ((App)System.Windows.Application.Current).WVHttpMan.OpenCameraServer(paramSession);
        }
    }
}
