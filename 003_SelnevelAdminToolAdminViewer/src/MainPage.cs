/*
 * Handles failures and completions of the camera's video-session and admin-setting requests for
 * the main page, turning them into status messages, prompts, reconnects and follow-up requests.
 * Video errors pass through GetStatusMessageCode, which maps an exception to a status code;
 * ChangeSessionExcept then resubmits or downgrades the stream, and WVHttpExcept disconnects or
 * reconnects. Admin settings run as a chain driven by shared fields: a request sets adminSetStatus
 * and adminRunMode, Open completion issues Get, Set or Save, Set completion issues Save, and Save
 * completion clears the state. On a conflict the user may close and reopen the admin session, and
 * Open completion then replays the pending stage.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Microsoft.Win32;
using DigipthPTZ = Selnevel.Common.Tools.DigitaiPTZStreamParameter;

namespace Selnevel.AdminTool.AdminViewer
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Reacts to a failed session change. An admin conflict resubmits the session request, and
        /// a crowded camera during H.264 offers a switch to JPEG. Other errors go to WVHttpExcept.
        /// Every path, including the early return after a disconnect, sets recvImageCGIEvent so
        /// that a waiter on it is released.
        /// </summary>
        private void ChangeSessionExcept(Exception exception)
        {
            StatusMessageControl.StatusMessageCode statusMessageCode = StatusMessageControl.StatusMessageCode.Information_LostVideoConnection;
            // GetStatusMessageCode overwrites the initial value. Passing isOpenCGI false maps HTTP
            // 401 and 407 to PasswordChanged rather than the admin authentication warning.
            GetStatusMessageCode(exception, ref statusMessageCode, false);
            // The resubmit runs on a conflict unless the camera is in digital PTZ and the pending
            // crop mode is set to something other than ViewerPTZ. For example, CropMode DigitalPTZ
            // with nextCropMode DigitalPTZ skips this branch, fails the Crowded test and reaches
            // WVHttpExcept through the last else-if.
            if (statusMessageCode == StatusMessageControl.StatusMessageCode.Warning_AdminConflict &&
                (currentCameraInformation.CropMode != CurrentCameraInformation.CropModeList.DigitalPTZ ||
                 nextCropMode == default(CurrentCameraInformation.CropModeList) ||
                 nextCropMode == CurrentCameraInformation.CropModeList.ViewerPTZ))
            {
                ControlSessionParameter controlSessionParam = new ControlSessionParameter();
                // This picks the stream for the resubmitted request. H.264 keeps the stream number
                // chosen in the size control. A pending digital PTZ uses the DigitalPTZ stream at
                // maxFramerate with cropping off. Anything else asks for a JPEG stream.
                if (receiveVideoRequest == ReceiveVideoType.H264Stream)
                {
                    controlSessionParam.VideoStreamInfoParam = new VideoStreamInfoParameter() { StreamNumber = Control_UserControl_ReceiveImageSize.SelectImageStreamNumber };
                }
                else if (nextCropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                {
                    controlSessionParam.VideoStreamInfoParam = new VideoStreamInfoParameter()
                    {
                        StreamNumber = DigipthPTZ.DptzStreamNum,
                        FrameRate = maxFramerate,
                        CropMode = VideoStreamInfoParameter.OnOff.Off
                    };
                }
                else
                {
                    VideoType vidType = new VideoType();
                    vidType.Type = VideoType.RecvVideoType.JpegStream;
                    vidType.FrameRate = maxFramerate;

                    // A stored previous JPEG size wins over the current receive size; an unset one
                    // equals default(Size), which is 0 by 0.
                    if (Control_UserControl_ReceiveImageSize.PreJpegReceiveSize != default(Size))
                    {
                        // The int casts drop any fractional part of the width and height.
                        vidType.Width = (int)Control_UserControl_ReceiveImageSize.PreJpegReceiveSize.Width;
                        vidType.Height = (int)Control_UserControl_ReceiveImageSize.PreJpegReceiveSize.Height;
                    }
                    else
                    {
                        Size receiveSize = Control_UserControl_ReceiveImageSize.ReceiveImageSize;
                        vidType.Width = (int)receiveSize.Width;
                        vidType.Height = (int)receiveSize.Height;
                    }
                    controlSessionParam.VidType = vidType;
                }

                // If the app or its WVHttp manager is gone, the request is skipped and nothing is
                // reported.
                if ((Application.Current != null) && (((App)Application.Current).WVHttpMan != null))
                {
                    // This half-second pause blocks the calling thread before the session is
                    // requested again.
                    Thread.Sleep(500);
                    ((App)Application.Current).WVHttpMan.ChangeSession(controlSessionParam);
                }
            }
            else if (statusMessageCode == StatusMessageControl.StatusMessageCode.Warning_Crowded && receiveVideoRequest == ReceiveVideoType.H264Stream)
            {
                // This is written inside the Invoke below. Dispatcher.Invoke is synchronous, so
                // the value is final when it is tested after the call returns.
                bool doDisconnect = false;

                Dispatcher.Invoke(new Action(() =>
                {
                    Control_UserControl_StatusMessage.SetStatusMessage(statusMessageCode);
                    // Answering No to the JPEG offer leads to a disconnect; any other result
                    // continues with the switch to JPEG.
                    if (MessageBoxResult.No == AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Information_SelectJPEG))
                    {
                        doDisconnect = true;
                    }
                }));

                if (doDisconnect)
                {
                    Disconnect();
                    // The event is set here because the early return skips the shared set at the
                    // end of the method.
                    recvImageCGIEvent.Set();
                    return;
                }

                // H.264 decoding is stopped, on both the worker thread and the decode manager,
                // before the request type is switched to JPEG.
                if (decodeImageWorkerThread.IsBusy)
                {
                    StopDecodeImageThread();
                }
                if (h264DecodeManager.DoDecode)
                {
                    h264DecodeManager.StopDecode();
                }
                // From here on the page treats the requested video as a JPEG stream.
                receiveVideoRequest = ReceiveVideoType.jpegStream;

                ControlSessionParameter controlSessionParam = new ControlSessionParameter();
                VideoType videoType = new VideoType();
                videoType.Type = VideoType.RecvVideoType.JpegStream;
                videoType.FrameRate = maxFramerate;

                // The size is kept as a Size so that the same value can go to the size control and
                // the video control below. PreJpegReceiveSize is first truncated to whole pixels.
                Size receiveSize = new Size();
                if (Control_UserControl_ReceiveImageSize.PreJpegReceiveSize != default(Size))
                {
                    receiveSize.Width = (int)Control_UserControl_ReceiveImageSize.PreJpegReceiveSize.Width;
                    receiveSize.Height = (int)Control_UserControl_ReceiveImageSize.PreJpegReceiveSize.Height;
                }
                else
                {
                    receiveSize = Control_UserControl_ReceiveImageSize.ReceiveImageSize;
                }

                videoType.Width = (int)receiveSize.Width;
                videoType.Height = (int)receiveSize.Height;
                controlSessionParam.VidType = videoType;

                Dispatcher.Invoke(new Action(() =>
                {
                    Control_UserControl_ReceiveImageSize.SetReceiveJpegImageSize(receiveSize, false);
                    // In digital PTZ crop mode, choosing JPEG re-enables the size control and
                    // records the choice in isSelectedJpegForDigitalPTZ.
                    if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                    {
                        isEnabledForViewerPTZAndDigitalPTZ = true;
                        Control_UserControl_ReceiveImageSize.IsEnabled = true;
                        isSelectedJpegForDigitalPTZ = true;
                    }
                    Control_UserControl_Video.IsReceiveJpeg = true;
                    Control_UserControl_Video.ReceiveImageSize = receiveSize;
                }));

                // Unlike the conflict resubmit, this request is sent without the 500 ms pause.
                if ((Application.Current != null) && (((App)Application.Current).WVHttpMan != null))
                {
                    ((App)Application.Current).WVHttpMan.ChangeSession(controlSessionParam);
                }
            }
            else if (!((exception != null) && !String.IsNullOrEmpty(exception.Message) && exception.Message.StartsWith("Livescope-Status:501")))
            {
                WVHttpExcept(exception);
            }

            recvImageCGIEvent.Set();
        }

        /// <summary>
        /// Handles a video-side error only while connected. isOccurredNetworkError is set before
        /// anything else, so later calls do nothing while it stays set. A control-right warning
        /// only shows its message. Lost-connection and password-changed codes disconnect, and every
        /// other code triggers Reconnect(true).
        /// </summary>
        private void WVHttpExcept(Exception exception)
        {
            if (isConnected && !isOccurredNetworkError)
            {
                isOccurredNetworkError = true;
                StatusMessageControl.StatusMessageCode statusMessageCode = StatusMessageControl.StatusMessageCode.Information_LostVideoConnection;
                GetStatusMessageCode(exception, ref statusMessageCode, false);

                // The status is shown through a synchronous Invoke, so it is already displayed
                // before the disconnect or reconnect begins.
                Dispatcher.Invoke(new Action(() => { Control_UserControl_StatusMessage.SetStatusMessage(statusMessageCode); }));

                if (StatusMessageControl.StatusMessageCode.Warning_PleaseGetControlRight != statusMessageCode)
                {
                    if (statusMessageCode == StatusMessageControl.StatusMessageCode.Information_LostVideoConnection ||
                        statusMessageCode == StatusMessageControl.StatusMessageCode.Information_PasswordChanged)
                    {
                        // The disconnect runs only while the app and its WVHttp manager still
                        // exist. A WebException whose Status is ReceiveFailure passes true; every
                        // other exception passes false.
                        if ((Application.Current != null) && (((App)Application.Current).WVHttpMan != null))
                        {
                            if ((exception is WebException) &&
                                (((WebException)exception).Status == WebExceptionStatus.ReceiveFailure))
                            {
                                Disconnect(true);
                            }
                            else
                            {
                                Disconnect(false);
                            }
                        }

                        // Only the password-changed case opens and then closes the login control
                        // on the UI thread; a lost connection stops after the disconnect.
                        if (statusMessageCode == StatusMessageControl.StatusMessageCode.Information_PasswordChanged)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                Control_CommonControl_LoginControl.Open(false);
                                Control_CommonControl_LoginControl.Close();
                                return;
                            }));
                        }

                    }
                    else
                    {
                        // This covers every other mapped code, such as Crowded, AdminConflict,
                        // InsifficientPrivilege, CouldNotConnect and the Livescope error codes.
                        Reconnect(true);
                    }
                }
            }
        } 
        #region WVHttp Message

        /// <summary>
        /// Digital PTZ errors are ignored when not connected. Otherwise WVHttpExcept applies its
        /// own once-per-error guard.
        /// </summary>
        private void WVHttpExceptForDigitalPTZ(Exception exception)
        {
            if (isConnected)
            {
                WVHttpExcept(exception);
                return;
            }
        }
        

        /// <summary>
        /// Maps an exception to a status code through the ref parameter, starting from
        /// LostVideoConnection. That value remains for non-WebExceptions, for responses that are
        /// not HttpWebResponse and for unrecognised codes. HTTP status codes are checked before the
        /// Livescope message. isOpenCGI selects the admin-side meaning for authentication failures
        /// and for Livescope 508.
        /// </summary>
        private void GetStatusMessageCode(Exception exception, ref StatusMessageControl.StatusMessageCode statusMessageCode, bool isOpenCGI)
        {
            statusMessageCode = StatusMessageControl.StatusMessageCode.Information_LostVideoConnection;
            if (exception is WebException)
            {
                if (((WebException)exception).Response is HttpWebResponse)
                {
                    switch (((HttpWebResponse)((WebException)exception).Response).StatusCode)
                    {
                        // For 401 and 407, opening the admin CGI yields a camera-authentication
                        // warning, and the video side yields a password change.
                        case System.Net.HttpStatusCode.Unauthorized:
                        case System.Net.HttpStatusCode.ProxyAuthenticationRequired:
                            statusMessageCode = isOpenCGI ?
                                StatusMessageControl.StatusMessageCode.Warning_AdminCameraAuthentication :
                                StatusMessageControl.StatusMessageCode.Information_PasswordChanged;
                            return;
                        case System.Net.HttpStatusCode.Forbidden:
                            statusMessageCode = StatusMessageControl.StatusMessageCode.Warning_InsifficientPrivilege;
                            return;
                        case System.Net.HttpStatusCode.ServiceUnavailable:
                            statusMessageCode = StatusMessageControl.StatusMessageCode.Warning_Crowded;
                            return;
                    }

                    // This is reached only when the HTTP status is none of the four above. The
                    // three characters after the 17-character prefix "Livescope-Status:" pick the
                    // code, so a message starting "Livescope-Status:408" yields AdminConflict.
                    if (((WebException)exception).Message.StartsWith("Livescope-Status:"))
                    {
                        switch (((WebException)exception).Message.Substring(17, 3))
                        {
                            case "301":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Warning_PleaseGetControlRight;
                                return;
                            case "302":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Error_Livescope302;
                                return;
                            case "303":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Error_Livescope303;
                                return;
                            case "401":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Error_Livescope401;
                                return;
                            case "403":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Error_Livescope403;
                                return;
                            case "404":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Warning_CouldNotConnect;
                                return;
                            case "406":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Error_Livescope406;
                                return;
                            case "407":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Error_Livescope407;
                                return;
                            case "408":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Warning_AdminConflict;
                                return;
                            case "503":
                                statusMessageCode = StatusMessageControl.StatusMessageCode.Warning_Crowded;
                                return;
                            // 508 changes the code only for admin opens. On the video side, break
                            // leaves LostVideoConnection in place.
                            case "508":
                                if (isOpenCGI)
                                {
                                    statusMessageCode = StatusMessageControl.StatusMessageCode.Warning_InsifficientPrivilege;
                                }
                                break;
                        }
                    }
                }
            }
        }

        #endregion WVHttp Message

        /// <summary>
        /// Pairs keys and values by index into a Hashtable. It returns null when either array is
        /// null or their lengths differ. Hashtable.Add throws on a null or repeated key; in
        /// AdminGetCompleted that lands in its catch and becomes Other_Crash.
        /// </summary>
        private Hashtable CreateTable(string[] keys, string[] values)
        {
            if (keys == null || values == null)
            {
                return null;
            }

            if (keys.Length != values.Length)
            {
                return null;
            }

            Hashtable hashtable = new Hashtable();
            for (int i = 0; i < keys.Length; i++)
            {
                hashtable.Add(keys[i], values[i]);
            }

            return hashtable;
        }

        /// <summary>
        /// Continues the admin chain once the session is open, using adminSetStatus to pick the
        /// stage. This also runs after a conflict-driven close and reopen, so a pending Set or Save
        /// is repeated with the stored values. Conflicts go to AdminConflictProcess, and other
        /// failures go to AdminException.
        /// </summary>
        private void AdminSetOpenCompleted(AdminSetManager.Code code)
        {
            // Without the app or its AdminSetMan, the chain stops here and no error is reported.
            if (Application.Current == null || ((App)Application.Current).AdminSetMan == null)
            {
                return;
            }

            if (code == AdminSetManager.Code.Success)
            {
                // Marks the opened admin session as one that needs closing. AdminConflictProcess
                // clears this flag when the user declines to take over.
                needsClose = true;

                switch (adminSetStatus)
                {
                    case AdminSetStatus.Open:
                        if (adminGetValues != null)
                        {
                            ((App)Application.Current).AdminSetMan.Get(adminGetValues);
                        }
                        break;
                    case AdminSetStatus.Set:
                        if (adminSetValues != null)
                        {
                            if (adminRunMode == AdminRunMode.DayNightFocus)
                            {
                                // Rebuilds the same key list as SaveDayNightFocusSetting, so the
                                // keys line up with adminSetValues by position.
                                string[] setKeys = string.Format(isPTZCamera ? DAYNIGHT_SETTING_PARAM : DAYNIGHT_SETTING_PARAM_FIX, 0).Split(',');
                                ((App)Application.Current).AdminSetMan.Set(setKeys, adminSetValues);
                            }
                            else if (adminRunMode == AdminRunMode.CustomMemoryAutoControl)
                            {
                                // The key order comes from
                                // CreateParametersForCustomMemoryAutoControlSetting and has to
                                // match the order of adminSetValues.
                                string[] keys = CreateParametersForCustomMemoryAutoControlSetting();
                                ((App)Application.Current).AdminSetMan.Set(keys, adminSetValues);
                            }
                        }
                        break;
                    case AdminSetStatus.Save:
                        ((App)Application.Current).AdminSetMan.Save();
                        break;
                }

                return;
            }

            else if (code == AdminSetManager.Code.Other_Conflict)
            {
                AdminConflictProcess();
            }

            else
            {
                AdminException(code);
            }
        }

        /// <summary>
        /// Runs after the user accepts a takeover in AdminConflictProcess. The handler removes
        /// itself first, so a later Close does not lead back here. A successful close reopens the
        /// admin session, and AdminSetOpenCompleted then replays the pending stage.
        /// </summary>
        private void AdminSetCloseCompleted(AdminSetManager.Code code)
        {
            if (Application.Current != null && ((App)Application.Current).AdminSetMan != null)
            {
                ((App)Application.Current).AdminSetMan.CloseCompleted -= new AdminSetManager.AdminTransactionCompletedDelegate(AdminSetCloseCompleted);

                if (code == AdminSetManager.Code.Success)
                {
                    ((App)Application.Current).AdminSetMan.Open();
                    return;
                }
                else
                {
                    AdminException(code);
                    return;
                }
            }
        }

        /// <summary>
        /// Handles values read for a settings window. A result is used only when items equal the
        /// requested adminGetValues element by element, in order. The window for adminRunMode is
        /// then filled and opened on the UI thread, and its OpenWindow flag is added. In every
        /// case, finally clears adminGetValues and adminRunMode and reports any non-Success code
        /// through AdminException.
        /// </summary>
        private void AdminGetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            try
            {
                if ((code != AdminSetManager.Code.Success) ||
                    (Application.Current == null) ||
                    (((App)Application.Current).AdminSetMan == null))
                {
                    // Rewriting code before returning lets the finally block report the failure. A
                    // missing app or manager turns even a Success into Other_Crash.
                    code = AdminSetManager.Code.Other_Crash;
                    return;
                }

                // A mismatched item list is neither applied nor reported as an error, because code
                // is still Success when finally runs.
                if (adminGetValues != null && adminGetValues.SequenceEqual(items))
                {
                    if (adminRunMode == AdminRunMode.DayNightFocus)
                    {
                        adminSetStatus = AdminSetStatus.None;

                        dayNightFocusControl.IsShowCheckMessage = true;
                        Hashtable gotResult = CreateTable(items, values);

                        Dispatcher.Invoke(new Action(() =>
                        {
                            dayNightFocusControl.SetDayNightFocusSetting(DayNightFocusInformation.CreateInstance(gotResult));
                            SetUsedAdminCommandControlStatus(true);
                            dayNightFocusWindow.Open(dayNightFocusOpenPoint);
                            adminControls.IsOpenDayNightFocusControl = true;
                        }));
                        // openWindowStatus gains the flag for the window just opened, and flags
                        // already set are kept.
                        openWindowStatus |= OpenWindow.DayNight;
                    }
                    else if (adminRunMode == AdminRunMode.CustomMemoryAutoControl)
                    {
                        adminSetStatus = AdminSetStatus.None;
                        Hashtable gotResult = CreateTable(items, values);
                        CustomMemoryInfomation.AutoSetingControlInfomation info =
                            CustomMemoryInfomation.AutoSetingControlInfomation.CreateInstance(gotResult);

                        Dispatcher.Invoke(new Action(() =>
                        {
                            customMemoryAutoSettingControl.SetAutoControlSetting(info);
                            customMemorySettingControl.SetAutoControlSetting(info.AutoControl);

                            SetUsedAdminCommandControlStatus(true);
                            customMemoryAutoSettingWindow.Open(customMemoryAutoSettingOpenPoint);
                            customMemorySettingControl.IsOpenCustomMemoryAutoControlSetting = true;
                        }));
                        openWindowStatus |= OpenWindow.CustomMemoryAutoControl;
                    }
                    else if (adminRunMode == AdminRunMode.CustomMemorySetting)
                    {
                        adminSetStatus = AdminSetStatus.None;
                        Dispatcher.Invoke(new Action(() =>
                        {
                            // Only the first returned value is read. A non-numeric value makes
                            // int.Parse throw, and the catch turns that into Other_Crash.
                            customMemorySettingControl.SetAutoControlSetting(
                                (CustomMemoryInfomation.AutoControlSetting)int.Parse(values[0]));
                            SetUsedAdminCommandControlStatus(true);
                            customMemorySettingWindow.Open(customMemorySettingOpenPoint);
                            adminControls.IsOpenCustomMemorySettingControl = true;
                        }));
                        openWindowStatus |= OpenWindow.CustomMemorySetting;
                    }
                }
            }
            catch
            {
                // Any exception from table building, parsing or the window calls becomes
                // Other_Crash, which finally reports.
                code = AdminSetManager.Code.Other_Crash;
            }
            finally
            {
                adminGetValues = null;
                if (code != AdminSetManager.Code.Success)
                {
                    AdminException(code);
                }
                adminRunMode = AdminRunMode.None;
            }
        }

        /// <summary>
        /// Handles the written settings. On success, the affected windows are refreshed from the
        /// returned values and the chain moves to Save. A conflict keeps adminSetValues and
        /// adminRunMode, so a reopen can repeat the Set. Other failures clear them.
        /// </summary>
        private void AdminSetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            AdminSetManager adminSetManager;
            if ((code == AdminSetManager.Code.Success) &&
                (Application.Current != null) &&
                (((App)Application.Current).AdminSetMan != null))
            {
                adminSetManager = ((App)Application.Current).AdminSetMan;
            }
            else
            {
                // A Success code with no app or manager is downgraded to Other_Crash and reaches
                // AdminException below. adminSetManager is used only on the Success path.
                if (code == AdminSetManager.Code.Success)
                {
                    code = AdminSetManager.Code.Other_Crash;
                }
                adminSetManager = ((App)Application.Current).AdminSetMan;
            }

            if (code == AdminSetManager.Code.Success)
            {
                if (adminRunMode == AdminRunMode.DayNightFocus)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        dayNightFocusControl.SetDayNightFocusSetting(DayNightFocusInformation.Parse(values));
                    }));
                }
                else if (adminRunMode == AdminRunMode.CustomMemoryAutoControl)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        CustomMemoryInfomation.AutoSetingControlInfomation info = CustomMemoryInfomation.Parse(values);
                        customMemoryAutoSettingControl.SetAutoControlSetting(info);
                        // The notice appears only when the control right is held and the
                        // auto-control mode is neither the default value nor None.
                        if (currentCameraInformation.IsControlRight &&
                            (info.AutoControl != default(CustomMemoryInfomation.AutoControlSetting)) &&
                            (info.AutoControl != CustomMemoryInfomation.AutoControlSetting.None))
                        {
                            AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Information_CustomMemoryAutoSettingNotRunning);
                        }

                        customMemorySettingControl.SetAutoControlSetting(info.AutoControl);
                    }));
                }

                // The status is set before Save, so a conflict followed by a reopen repeats the
                // Save in AdminSetOpenCompleted.
                adminSetStatus = AdminSetStatus.Save;
                adminSetManager.Save();
            }
            else if (code == AdminSetManager.Code.Other_Conflict)
            {
                AdminConflictProcess();
            }
            else
            {
                AdminException(code);
                adminSetValues = null;
                adminRunMode = AdminRunMode.None;
            }
        }

        /// <summary>
        /// Ends the chain. Success clears the stored values and mode and re-enables the admin
        /// commands. A conflict leaves adminSetStatus at Save for a possible reopen. Other failures
        /// clear the values and mode after AdminException.
        /// </summary>
        private void AdminSaveCompleted(AdminSetManager.Code code)
        {
            if (code == AdminSetManager.Code.Success)
            {
                adminSetStatus = AdminSetStatus.None;
                adminSetValues = null;
                Dispatcher.Invoke(new Action(() =>
                {
                    SetUsedAdminCommandControlStatus(true);
                }));
                adminRunMode = AdminRunMode.None;
            }
            else if (code == AdminSetManager.Code.Other_Conflict)
            {
                AdminConflictProcess();
            }
            else
            {
                AdminException(code);
                adminSetValues = null;
                adminRunMode = AdminRunMode.None;
            }
        }

        /// <summary>
        /// Asks the user on the UI thread whether to take over the conflicting admin session. Yes
        /// closes it with AdminSetCloseCompleted subscribed, which reopens and resumes the chain.
        /// No, or a missing message box, drops all pending work and re-enables the admin commands.
        /// </summary>
        private void AdminConflictProcess()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if ((((App)Application.Current).MsgBoxEx != null) &&
                    (MessageBoxResult.Yes == AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Information_AdminConflictForADV)))
                {
                    if (((App)Application.Current).AdminSetMan != null)
                    {
                        ((App)Application.Current).AdminSetMan.CloseCompleted += new AdminSetManager.AdminTransactionCompletedDelegate(AdminSetCloseCompleted);
                        ((App)Application.Current).AdminSetMan.Close();
                    }
                }
                else
                {
                    needsClose = false;
                    adminSetValues = null;
                    adminSetStatus = AdminSetStatus.None;
                    adminRunMode = AdminRunMode.None;
                    SetUsedAdminCommandControlStatus(true);
                }
            }));
        }

        /// <summary>
        /// Reports an admin failure and drops the app's AdminSetMan, so later admin calls see null
        /// and stop. It does nothing if the manager is already gone or code is Success. An
        /// authentication failure shows the password-changed status and disconnects. Any other code
        /// closes the window for the current run mode, shows a connection error and clears
        /// adminRunMode.
        /// </summary>
        private void AdminException(AdminSetManager.Code code)
        {
            if (Application.Current != null && ((App)Application.Current).AdminSetMan != null)
            {
                switch (code)
                {
                    case AdminSetManager.Code.Success:
                        return;

                    case AdminSetManager.Code.WVHttp_AuthFailed:
                        ((App)Application.Current).AdminSetMan = null;
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_PasswordChanged);
                            Control_CommonControl_LoginControl.Open(false);
                            Control_CommonControl_LoginControl.Close();
                        }));
                        Disconnect();
                        break;
                    default:
                        {
                            ((App)Application.Current).AdminSetMan = null;
                            if (adminRunMode == AdminRunMode.DayNightFocus)
                            {
                                // IsShowCheckMessage is cleared before the window closes;
                                // AdminGetCompleted sets it when it opens this window.
                                dayNightFocusControl.IsShowCheckMessage = false;
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    dayNightFocusWindow.Close();
                                }));
                            }
                            else if (adminRunMode == AdminRunMode.CustomMemorySetting)
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    customMemorySettingWindow.Close();
                                }));
                            }
                            else if (adminRunMode == AdminRunMode.CustomMemoryAutoControl)
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    customMemoryAutoSettingWindow.Close();
                                }));
                            }
                            Dispatcher.Invoke(new Action(() =>
                            {
                                SetUsedAdminCommandControlStatus(true);
                                AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Error_Connection);
                            }));
                            adminRunMode = AdminRunMode.None;
                        }
                        break;
                }
            }
        }

        #region Admin CGI ------------------------------------------------------

        /// <summary>
        /// Starts a day-night focus write and returns false, without changing state, when the
        /// information, app or manager is missing. The admin command controls stay disabled until a
        /// completion handler re-enables them. adminSetStatus and adminRunMode are set before Set
        /// so that the completion handlers, and any conflict reopen, know the stage.
        /// </summary>
        private bool SaveDayNightFocusSetting(DayNightFocusInformation dayNightFocusInformation)
        {
            if ((dayNightFocusInformation == null) ||
                (Application.Current == null) ||
                (((App)Application.Current).AdminSetMan == null))
            {
                return false;
            }

            SetUsedAdminCommandControlStatus(false);

            // The template, PTZ or fixed, is formatted with 0 and split on commas. Values are
            // written by position, so the template has to hold at least three keys, or four for
            // fixed cameras.
            string[] keys = string.Format(isPTZCamera ? DAYNIGHT_SETTING_PARAM : DAYNIGHT_SETTING_PARAM_FIX, 0).Split(',');
            adminSetValues = new string[keys.Length];

            adminSetValues[0] = ((int)dayNightFocusInformation.DayNightFocusMode).ToString();
            // A negative focus position is sent as an empty string. For example, -1 becomes "" and
            // 120 becomes "120".
            adminSetValues[1] = dayNightFocusInformation.DayModeFocusPosition >= 0 ? dayNightFocusInformation.DayModeFocusPosition.ToString() : ""; 
            adminSetValues[2] = dayNightFocusInformation.NightModeFocusPosition >= 0 ? dayNightFocusInformation.NightModeFocusPosition.ToString() : "";
            if (!isPTZCamera)
            {
                // Only fixed cameras send the day-night light value; on PTZ cameras any slots past
                // index 2 stay null.
                adminSetValues[3] = ((int)dayNightFocusInformation.DayNightLight).ToString();
            }


            adminSetStatus = AdminSetStatus.Set;
            adminRunMode = AdminRunMode.DayNightFocus;
            ((App)Application.Current).AdminSetMan.Set(keys, adminSetValues);

            return true;
        }

        #endregion Admin CGI ---------------------------------------------------

        /// <summary>
        /// Builds the key list for the custom-memory auto-control read and write. For each
        /// memoryNumber below AUTO_CONTROL_TIMER_PARAMS.Length, the first four timer templates are
        /// formatted with that number. The day-night keys are then appended unchanged.
        /// </summary>
        private string[] CreateParametersForCustomMemoryAutoControlSetting()
        {
            // The size is four entries per timer-template count plus one per day-night key. For
            // example, four timer templates and two day-night keys give 4*4+2 = 18 slots: 0-15
            // from the loop and 16-17 from the day-night list.
            string[] commandList = new string[(AUTO_CONTROL_TIMER_PARAMS.Length * 4) + (AUTO_CONTROL_DAYNIGHT_PARAMS.Length)];

            int index = 0;
            for (int memoryNumber = 0; memoryNumber < AUTO_CONTROL_TIMER_PARAMS.Length; memoryNumber++)
            {
                for (int paramNumber = 0; paramNumber < 4; paramNumber++)
                {
                    commandList[index] = String.Format(AUTO_CONTROL_TIMER_PARAMS[paramNumber], memoryNumber);
                    index++;
                }
            }

            // index continues from the timer loop, so the day-night keys fill the tail of the list
            // in their given order.
            for (int index2 = 0; index2 < AUTO_CONTROL_DAYNIGHT_PARAMS.Length; index2++)
            {
                commandList[index] = AUTO_CONTROL_DAYNIGHT_PARAMS[index2];
                index++;
            }

            return commandList;
        }
    }
}
