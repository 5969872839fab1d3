using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Selnevel.Common.Control;
using Selnevel.Common.Tools;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using Microsoft.Win32;

namespace Selnevel.AdminTool.AdminViewer
{
    #region MainPage - Initializing, AdminSoft Functions, Input & Event Management Functions

    public partial class MainPage : Page, System.Windows.Markup.IComponentConnector
    {
        #region Custom Memory
        private bool SaveCustomMemoryAutoControlSetting(AdminViewer.Tool.CustomMemoryInfomation.AutoSetingControlInfomation param)
        {
            // Return false without sending anything when there is no parameter, no application or
            // no admin setting manager.
            if (param == null || Application.Current == null || ((App)Application.Current).AdminSetMan == null)
            {
                return false;
            }

            // Disable the admin command controls while the setting is being sent.
            SetUsedAdminCommandControlStatus(false);

            string[] nodes = CreateParametersForCustomMemoryAutoControlSetting();

            int i = 0;
            adminSetValues = new string[nodes.Length];
 
            // Each timer entry takes four consecutive slots in this order: IsUsed, hour, minute,
            // custom memory. Entry j fills indices 4j to 4j+3. With four entries, the timers fill
            // 0 to 15 and the mode values follow at 16 to 18.
            while (i < AUTO_CONTROL_TIMER_PARAMS.Length*4)
            {
                for (int j = 0; j < param.memoryTimerList.Length; j++)
                {
                    //IsUsed
                    adminSetValues[i] = (param.memoryTimerList[j].IsUsed == 0 ? "0" : "1");
                    i++;

                    //Hour
                    adminSetValues[i] = param.memoryTimerList[j].hour.ToString();
                    i++;

                    //Minute
                    adminSetValues[i] = param.memoryTimerList[j].minite.ToString();
                    i++;

                    //Custom Memory
                    adminSetValues[i] = ((int)param.memoryTimerList[j].CustomMemory).ToString();
                    i++;
                }
            }

            // These fixed indices must match the node order built by
            // CreateParametersForCustomMemoryAutoControlSetting, right after the timer block.
            adminSetValues[16]   = ((int)param.AutoControl).ToString();
            adminSetValues[17]   = ((int)param.DayMode).ToString();
            adminSetValues[18]   = ((int)param.NightMode).ToString();

            // The status and run mode are set before Set is called, so the completion handling can
            // tell which command the reply belongs to.
            adminSetStatus = AdminSetStatus.Set;
            adminRunMode = AdminRunMode.CustomMemoryAutoControl;
            ((App)Application.Current).AdminSetMan.Set(nodes, adminSetValues);
            return true;
        }
        #endregion

        #region Control Initializing


        private void Control_UserControl_ReceiveImageSize_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // In DigitalPTZ crop mode the receive size is not applied to the session or the
            // controls. Only the frame-rate counters below are reset.
            if (currentCameraInformation.CropMode != CurrentCameraInformation.CropModeList.DigitalPTZ)
            {
                Size selectedDisplayImageSize = viewerPTZControl.ReceiveImageSize = Control_UserControl_DisplayImageSize.ReceiveImageSize = Control_UserControl_ReceiveImageSize.ReceiveImageSize;
                // Keep a pending H.264 request while nothing is being received yet. In every other
                // case the request follows the combo box's JPEG/H.264 choice.
                if (receivedVideoMode != ReceiveVideoType.None || receiveVideoRequest != ReceiveVideoType.H264Stream)
                {
                    receiveVideoRequest = (Control_UserControl_ReceiveImageSize.IsSelectedJpeg == false) ? ReceiveVideoType.H264Stream : ReceiveVideoType.jpegStream;
                }

                // An empty size means the receive size is switched off, so the session is left
                // unchanged and the video is not resized.
                if (selectedDisplayImageSize != Size.Empty)
                {
                    //if selected "Off" at receive video size combobox, it is not necessary to change the session
                    if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
                    {
                        // The session is changed in place only when staying on JPEG, or when
                        // nothing is being received. Any other change stops the stream, and
                        // receivedVideoMode becomes None, so the next request starts over.
                        if ((receiveVideoRequest == receivedVideoMode && receiveVideoRequest != ReceiveVideoType.H264Stream) || receivedVideoMode == ReceiveVideoType.None)
                        {
                            ControlSessionParameter seccionParam = new ControlSessionParameter();
                            // A JPEG session carries the pixel size. An H.264 session carries only
                            // the stream number chosen in the combo box.
                            if (receiveVideoRequest != ReceiveVideoType.H264Stream)
                            {
                                seccionParam.VidType = new VideoType
                                {
                                    Width = (int)selectedDisplayImageSize.Width,
                                    Height = (int)selectedDisplayImageSize.Height,
                                    Type = VideoType.RecvVideoType.Jpeg
                                };
                            }
                            else
                            {
                                seccionParam.VideoStreamInfoParam = new VideoStreamInfoParameter
                                {
                                    StreamNumber = Control_UserControl_ReceiveImageSize.SelectImageStreamNumber
                                };
                            }

                            ((App)Application.Current).WVHttpMan.ChangeSession(seccionParam);
                        }
                        else
                        {
                            receivedVideoMode = ReceiveVideoType.None;
                            ((App)Application.Current).WVHttpMan.StopReceiveVideoStream();
                        }
                    }

                    SetScreenSizeBasedOnDisplayImageSizeComboBox();

                    Control_UserControl_Video.IsReceiveJpeg = (receiveVideoRequest == ReceiveVideoType.H264Stream) ? false : true;
                    Control_UserControl_Video.ReceiveImageSize = Control_UserControl_ReceiveImageSize.ReceiveImageSize;
                }
            }

            // The frame-rate list starts at index 3 for JPEG and at 0 for H.264. The viewer PTZ
            // index and stopwatch are reset, so the rate is measured again for the new stream.
            if (receiveVideoRequest != ReceiveVideoType.H264Stream)
            {
                framerateListIndex = 3;
            }
            else
            {
                framerateListIndex = 0;
            }
            viewerPTZFramerateListIndex = 0;
            updateFramerateStopWatch.Reset();
        }
        private void Control_UserControl_ReceiveImageSize_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Control_UserControl_Video.IsEnabledReceiveImageSizeControl = Control_UserControl_ReceiveImageSize.IsEnabled;
        }

        /// <summary>
        /// Change selected item of Jpeg Receive Image combo box 
        /// </summary>
        /// <param name="imageSize">Target image size</param>
        private void ChangeReceiveJpegImageSizeComboBoxItem(Size imageSize)
        {
            Control_UserControl_ReceiveImageSize.SetReceiveJpegImageSize(imageSize, true); 
        }

        /// <summary>
        /// Change selected item of H.264 Receive Image combo box 
        /// </summary>
        /// <param name="streamNumber">Stream number</param>
        private void ChangeReceiveH264ImageSizeComboBoxItem(int streamNumber)
        {
            Control_UserControl_ReceiveImageSize.SetReceiveH264ImageSize(streamNumber, true); 
        }

        /// <summary>
        /// Change image size automatically in order to match display image size
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event that occurs when the SelectionChanged property changes</param>
        private void Control_UserControl_DisplayImageSize_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            SetScreenSizeBasedOnDisplayImageSizeComboBox();
        }

        /// <summary>
        /// Set the status message displayed outside the viewer when screen size change
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event that occurs when the window geometry have changed</param>
        private void Page_Main_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            SetScreenSizeBasedOnDisplayImageSizeComboBox();

            if(isConnected )
            {
                try
                {
                    XbapFTHelper.SetStatusBarText("");
                }
                catch
                { }
                SetStatusMessageFpsPTZISInformation();
            }
        }

        /// <summary>
        /// Change screen size automatically according to display image size combo box
        /// </summary>
        private void SetScreenSizeBasedOnDisplayImageSizeComboBox()
        {
            // In full screen the video fills the page through Page_Main_SizeChangedForFullScreen,
            // so the combo-box sizing must not override it.
            if (Control_ToggleButton_FullScreen.IsChecked == true)
            {
                return;
            }

            // The default Small size is 480x270 (16:9). It becomes 480x360 (4:3) when the
            // reference size, or the video control itself if no reference size exists, has a 4:3
            // shape, for example 640x480, since 480 / 3 * 4 = 640.
            int displayWidth = 480;
            int displayHeight = 270;
            bool isDefaultImageSize = false;
            if (Control_UserControl_DisplayImageSize.ImageSizeVariableList[0] == default(Size))
            {
                if (Control_UserControl_Video.Width == Control_UserControl_Video.Height / 3.0 * 4.0)
                {
                    isDefaultImageSize = true;
                    displayHeight = 360;
                }
            }
            else
            {
                if (Control_UserControl_DisplayImageSize.ImageSizeVariableList[0].Width == Control_UserControl_DisplayImageSize.ImageSizeVariableList[0].Height / 3.0 * 4.0)
                {
                    isDefaultImageSize = true;
                    displayHeight = 360;
                }
            }

            switch (Control_UserControl_DisplayImageSize.SelectedDisplayImageSize)
            {
                case DisplayImageSizeControl.DisplayImageSizeList.Small:
                    Control_UserControl_Video.ScreenResize(displayWidth, displayHeight);
                    break;

                case DisplayImageSizeControl.DisplayImageSizeList.Middle:
                    displayWidth = (int)Control_UserControl_DisplayImageSize.ImageSizeVariableList[1].Width;
                    displayHeight = (int)Control_UserControl_DisplayImageSize.ImageSizeVariableList[1].Height;
                    Control_UserControl_Video.ScreenResize(displayWidth, displayHeight);
                    break;

                case DisplayImageSizeControl.DisplayImageSizeList.Large:
                    displayWidth = (int)Control_UserControl_DisplayImageSize.ImageSizeVariableList[2].Width;
                    displayHeight = (int)Control_UserControl_DisplayImageSize.ImageSizeVariableList[2].Height;
                    Control_UserControl_Video.ScreenResize(displayWidth, displayHeight);
                    break;

                case DisplayImageSizeControl.DisplayImageSizeList.FitToWindow:
                    {
                        // The Small size is kept as a lower bound, so the video never shrinks
                        // below it when the window is small.
                        int prevDisplayHeight = displayHeight;
                        int prevDisplayWidth = displayWidth;

                        // calculate display height by substracting margins of distance between items.
                        displayHeight = (int)(this.ActualHeight
                              - Control_StackPanel_Viewer.Margin.Bottom - videoControlMargin.Top - (Control_Grid_Pan.ActualHeight + 7)
                              - ((Control_Grid_CameraButtons.ActualHeight + Control_Grid_CameraButtons.Margin.Top + Control_Grid_CameraButtons.Margin.Bottom))
                              - ((Control_UserControl_StatusMessage.ActualHeight + Control_UserControl_StatusMessage.Margin.Top + Control_UserControl_StatusMessage.Margin.Bottom))
                              - ((Control_StackPanel_PresetAndHomePosition.ActualHeight + Control_StackPanel_PresetAndHomePosition.Margin.Top + Control_StackPanel_PresetAndHomePosition.Margin.Bottom))
                              - Control_StackPanel_ViewerBottom.Margin.Bottom);

                        //If the height of screen is too small, it is made display size small
                        displayHeight = Math.Max(displayHeight, prevDisplayHeight);

                        // upperlimit of display height is based on "Large" display
                        displayHeight = Math.Min(displayHeight, (int)Control_UserControl_DisplayImageSize.ImageSizeVariableList[2].Height);

                        // calculate display width based on display height and aspect ratio
                        if(!isDefaultImageSize)
                        {
                            displayWidth = (int)(displayHeight / 9.0 * 16.0);
                        }
                        else
                        {
                            displayWidth = (int)(displayHeight / 3.0 * 4.0);
                        }

                        // verify display width is not exceeding actual width
                        /**************************************************
                         *   Viewer.Margin.Right
                         *   Viewer.rightMargin.Left
                         *     Tilt.ActualWidth
                         *     Tilt.tiltMargin(Right)
                         *     Viewer.Bottom.Margin.Right
                         *     BottomRight.ActualWidth
                         *     BottomRight.Margin.Left
                         **************************************************/
                        int marginSum = (int)(Control_StackPanel_Viewer.Margin.Right + videoControlMargin.Left + (Control_StackPanel_Tilt.ActualWidth + 7)
                                              + Control_StackPanel_ViewerBottom.Margin.Right + (Control_StackPanel_ViewerBottom_Right.ActualWidth + Control_StackPanel_ViewerBottom_Right.Margin.Left));

                        // If the width does not fit, it is taken from the page width, still kept
                        // at least the Small width, and the height is derived back. Example: a
                        // width of 1000 in 16:9 gives a height of 562.
                        if (displayWidth + marginSum > this.ActualWidth)
                        {
                            displayWidth = (int)this.ActualWidth - marginSum;
                            displayWidth = Math.Max(displayWidth, prevDisplayWidth);

                            // if width has changed, recalculate height based on new width
                            if(!isDefaultImageSize)
                            {
                                displayHeight = (int)(displayWidth / 16.0 * 9.0);
                            }
                            else
                            {
                                displayHeight = (int)(displayWidth / 4.0 * 3.0);
                            }
                        }

                        Control_UserControl_Video.ScreenResize(displayWidth, displayHeight);
                        break;
                    }

                case DisplayImageSizeControl.DisplayImageSizeList.ActualPixels:
                    {
                        Size videoSize = Control_UserControl_ReceiveImageSize.ReceiveImageSize;
                        // With a receive size, the video is shown at its pixel size. The sliders
                        // use that size only if it differs from the reference size; otherwise they
                        // keep the Small size computed above.
                        if (videoSize != Size.Empty)
                        {
                            Control_UserControl_Video.ScreenResize((int)videoSize.Width, (int)videoSize.Height);
                            int width = (int)Control_UserControl_DisplayImageSize.ImageSizeVariableList[0].Width;
                            int height = (int)Control_UserControl_DisplayImageSize.ImageSizeVariableList[0].Height;
                            if (!videoSize.Equals(new Size(width, height)))
                            {
                                displayWidth = (int)videoSize.Width;
                                displayHeight = (int)videoSize.Height;
                            }
                        }
                        else
                        {
                            Control_UserControl_Video.ScreenResize(displayWidth, displayHeight);
                        }
                        break;
                    }

                default:
                    Control_UserControl_Video.ScreenResize(displayWidth, displayHeight);

                    break;
            }

            // adjust margin and scale of PanTilt slider according to image size
            
            Control_UserControl_Pan.Width = displayWidth;
            // The 7 pixels match the gap added in the FitToWindow margin sums. The pan slider sits
            // below the video and the tilt slider to its right.
            Control_Grid_Pan.Margin = new Thickness(0, displayHeight + 7, 0, 0);
            Control_UserControl_Tilt.Height = displayHeight;
            Control_StackPanel_Tilt.Margin = new Thickness(displayWidth + 7, 0, 0, 0);

        }

        /// <summary>
        /// Change zoom level when the event of wheel happened
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">mouse wheel up and down data</param>
        private void Control_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            //Disable scroll when DropDown is open
            if (Control_UserControl_Preset.IsDropDownOpen == true)
            {
                return;
            }

            // This position is not used further down.
            Point mouseOverPoint = e.GetPosition(this);

            // Wheel zoom is forwarded only while the zoom controls are visible.
            if ((Control_Grid_Zoom.Visibility == Visibility.Visible))
            {
                Control_UserControl_Zoom.Control_Slider_Zoom_PreviewMouseWheel(adminControls,e);
            }
        }

        /// <summary>
        /// Forwarding control IsEnabled property
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event that occurs when the value of the IsEnabled property changes</param>
        private void Control_ToggleButton_IsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Forwarding property
            Control.ToggleButton toggleButton = sender as Control.ToggleButton;
            if (toggleButton != null)
            {
                if (toggleButton == Control_ToggleButton_Panorama)
                {
                    Control_UserControl_Video.IsEnabledPanorama = toggleButton.IsEnabled;
                }
                else if (toggleButton == Control_ToggleButton_ViewerPTZ)
                {
                    Control_UserControl_Video.IsEnabledViewerPTZMode = toggleButton.IsEnabled;
                }
                else if (toggleButton == Control_ToggleButton_DigitalPTZ)
                {
                    Control_UserControl_Video.IsEnabledDigitalPTZMode = toggleButton.IsEnabled;
                }
                else if (toggleButton == Control_ToggleButton_CameraControl)
                {
                    Control_UserControl_Video.IsEnabledCameraControl = toggleButton.IsEnabled;
                }
                else if (toggleButton == Control_ToggleButton_AdminControls)
                {
                    Control_UserControl_Video.IsEnabledAdminControl = toggleButton.IsEnabled;
                }
                else if (toggleButton == Control_ToggleButton_RecvAudio)
                {
                    Control_UserControl_Video.IsEnabledRecvAudio = toggleButton.IsEnabled;
                }
                else if (toggleButton == Control_ToggleButton_SendAudio)
                {
                    Control_UserControl_Video.IsEnabledSendAudio = toggleButton.IsEnabled;
                }
                else if (toggleButton == Control_ToggleButton_Event)
                {
                    Control_UserControl_Video.IsEnabledEvent = toggleButton.IsEnabled;
                }
                else if (toggleButton == Control_ToggleButton_FullScreen)
                {
                    Control_UserControl_Video.IsEnabledChenageNormalMode = toggleButton.IsEnabled;
                    Control_UserControl_StatusMessage.IsEnableExitFullScreenMode = toggleButton.IsEnabled;
                }
            }
        }

        /// <summary>
        /// Confirm that the change adminview of H. 264 is complete
        /// </summary>
        /// <returns>True if completed</returns>
        private bool ChangeH264StatusCompleted()
        {
            // This runs on a worker thread, so the UI updates are marshalled through Invoke. On a
            // load failure the H.264 check box is cleared and false is returned.
            if (h264DecodeManager.LoadDecodeDll() == false)
            {
                this.Dispatcher.Invoke(delegate()
                {
                    Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Error_H264DecodeInitializeFaild);
                    adminControls.Control_UserControl_FrameRate.Control_CheckBox_H264ReceiveStatus.IsChecked = false;
                });
                return false;
            }

            return true;
        }
        /// <summary>
        /// Confirm that the change adminview of H. 264 is complete
        /// </summary>
        /// <param name="isEnabled">Required to enable H.264</param>
        /// <returns>True if completed</returns>
        private bool ChangeH264StatusCompleted(bool isEnabled)
        {
            // Disabling H.264 needs no decoder load. The size-combo callback runs only after a
            // successful change.
            bool rc = true;
            if (isEnabled)
            {
                rc = ChangeH264StatusCompleted();
            }
            if (rc && ChangeH264StatusCompletedForRecvImageSize != null)
            {
                ChangeH264StatusCompletedForRecvImageSize(isEnabled);
            }
            return rc;
        }

        /// <summary>
        /// The callback function which is called when H264 Video decode is failed
        /// </summary>
        /// <param name="decodeResult">decode result</param>
        private void DecodeFailedCallback(int decodeResult)
        {
            // H.264 Decode Count
            object initValue = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_DECODE_FAILED_COUNT);
            // The failure count is incremented only when the stored value is a non-negative int,
            // so a missing or foreign value is left untouched.
            if (initValue != null && initValue is int && 0 <= (int)initValue)
            {
                RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_KEY_DECODE_FAILED_COUNT, (int)initValue + 1, RegistryValueKind.DWord);
            }

            if (((App)Application.Current).WVHttpMan == null || !isConnected)
            {
                return;
            }

            // Setting the retry flag before stopping the stream lets the stop handling request the
            // video again.
            doRetryVideoCgi = true;
            ((App)Application.Current).WVHttpMan.StopReceiveVideoStream();
        }

        /// <summary>
        /// Unload decoding library
        /// </summary>
        private void UnLoadDecodeDll()
        {
            // Stop the decode thread and the decoding before unloading, so no decode call runs
            // against an unloaded library.
            if (decodeImageWorkerThread.IsBusy)
            {
                StopDecodeImageThread();
            }

            if (h264DecodeManager.DoDecode)
            {
                h264DecodeManager.StopDecode();
            }

            h264DecodeManager.UnLoadDecodeDll();
        }

        /// <summary>
        /// To Shift from "Full Screen Mode" to "Normal Mode"
        /// </summary>
        private void ExitFullScreenMode()
        {
            Control_ToggleButton_FullScreen.IsChecked = false;
        }

        /// <summary>
        /// Change between "Full Screen Mode" and "Normal Mode"
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event</param>
        private void Control_ToggleButton_FullScreen_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Value of FullScreenMode in the registry, if the value is "no", to prevent full screen mode
            if (Control_ToggleButton_FullScreen.IsChecked == true && isKioskMode == false)
            {
                string value = Selnevel.Common.Tools.RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_SUB_KEY_NAME_IEMAIN, REGISTRY_KEY_FULLSCREEN) as string;
                // Any non-empty registry value other than "no" blocks entering full screen. An
                // empty or missing value allows it.
                if (!String.IsNullOrEmpty(value) && value != "no")
                {
                    // Unsubscribe while unchecking, so that setting IsChecked back to false does
                    // not re-enter this handler through the Unchecked event, which is wired to the
                    // same method.
                    Control_ToggleButton_FullScreen.Unchecked -= Control_ToggleButton_FullScreen_Checked;
                    Control_ToggleButton_FullScreen.IsChecked = false;
                    Control_ToggleButton_FullScreen.Unchecked += Control_ToggleButton_FullScreen_Checked;
                    return;
                }
            }

            if (isConnected)
            {
                // Disable the page while connected, so that no input reaches controls while they
                // move between containers. The page is re-enabled when the arrangement finishes.
                IsEnabled = false;
            }

            //Change the notification in order to exchange a viewer display
            if (Control_ToggleButton_FullScreen.IsChecked == true)
            {
                // Detach the size handler of the mode being left, so the normal-mode and
                // full-screen sizing do not both run while the window resizes.
                SizeChanged -= Page_Main_SizeChanged;
            }
            else
            {
                this.SizeChanged -= Page_Main_SizeChangedForFullScreen;
                Control_ScrollViewer_Main.ScrollChanged -= Control_ScrollViewer_Main_ScrollChangedForFullScreen;
            }

            IntPtr hWnd       = IntPtr.Zero;
            // The mode-change handler is attached on every switch and detached by the arrangement
            // step once it has run.
            SizeChanged      += Page_Main_SizeChangedForScreenModeChange;

            // Acquisition copy of the KIOSK mode expression handle
            if (Application.Current != null && ((App)Application.Current).MainWindow != null)
            {
                // The handle is only obtained when a main window exists. If it stays zero, the key
                // message is skipped and the layout is rearranged directly.
                hWnd = MainPage.GetAncestor(new WindowInteropHelper(((App)Application.Current).MainWindow).Handle, 2);
                // Open the schedule to handle screen size change of the KIOSK mode in this class, because exchange size now
                fullScreenModeChangeAuxiliaryTimer.Start();
            }

          
            // Kiosk mode and the requested full-screen state differ, so the root window has to
            // change its own frame. The key message is posted, and the layout change then waits
            // for the resulting size-change event or the auxiliary timer. Otherwise the window
            // size does not change, so the layout is rearranged right away.
            if (isKioskMode != Control_ToggleButton_FullScreen.IsChecked && hWnd != IntPtr.Zero)
            {
                // Send the F11 key down to the root window, if you are entering or exiting full screen mode kiosk
                PostMessage(hWnd, 0x0100, (IntPtr)0x7A, IntPtr.Zero);
            }
            else
            {
                Page_Main_SizeChangedForScreenModeChange(null, null);
            }
        }

        /// <summary>
        /// Forwarding function (size change) of normal full-screen mode
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event that occurs when the window geometry have changed</param>
        private void Page_Main_SizeChangedForScreenModeChange(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // While kiosk mode and the toggle disagree, the window has not finished resizing yet,
            // so this size-change event is ignored.
            if (isKioskMode != Control_ToggleButton_FullScreen.IsChecked)
            {
                return;
            }

            Page_Main_SizeChangedForScreenModeChangeSub();
        }

        /// <summary>
        /// Change window position of viewer
        /// </summary>
        private void Page_Main_SizeChangedForScreenModeChangeSub()
        {
            // Stop the auxiliary timer and unsubscribe first, so this arrangement runs once per
            // mode switch, whether it is reached from the size-change event or from the timer.
            fullScreenModeChangeAuxiliaryTimer.Stop();
            SizeChanged -= Page_Main_SizeChangedForScreenModeChange;

            // If the layout already matches the requested mode, there is nothing to move. The page
            // was disabled when the switch started, so it is re-enabled here before returning.
            if (Control_ToggleButton_FullScreen.IsChecked == isArrangementInFullScreenMode)
            {
                SizeChanged -= Page_Main_SizeChangedForScreenModeChange;
                IsEnabled = true;
                return;
            }

            // Record the arranged mode before moving any controls, so a later size-change event
            // for the same mode takes the early return above.
            isArrangementInFullScreenMode = (Control_ToggleButton_FullScreen.IsChecked == true);

            if (isConnected)
            {
                SetFloatingWindowStatus(Control_ToggleButton_FullScreen.IsChecked == true, false);
            }
            if (Control_ToggleButton_FullScreen.IsChecked == true)
            {
                SizeChanged += Page_Main_SizeChangedForFullScreen;
                Control_ScrollViewer_Main.ScrollChanged += Control_ScrollViewer_Main_ScrollChangedForFullScreen;
                // In full screen the wheel zoom is bound to the video image only, instead of the
                // viewer panel and the video control.
                Control_StackPanel_Viewer.PreviewMouseWheel -= Control_PreviewMouseWheel;
                Control_UserControl_Video.PreviewMouseWheel -= Control_PreviewMouseWheel;
                Control_UserControl_Video.Control_Image_Video.PreviewMouseWheel += Control_PreviewMouseWheel;

                // ** Message
                Control_StackPanel_Pan_CamBtn_PresetHomePos.Children.Remove(Control_UserControl_StatusMessage);
                Control_UserControl_StatusMessage.IsFullScreenMode = true;
                Control_UserControl_StatusMessage.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                Control_UserControl_StatusMessage.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                Control_Grid_Viewer.Children.Add(Control_UserControl_StatusMessage);

                // ** Pan
                Control_ToggleButton_PanTiltSlider.IsChecked = false;
                Control_StackPanel_Pan_CamBtn_PresetHomePos.Children.Remove(Control_Grid_Pan);
                Control_Grid_Pan.Height = PTSLIDER_SIZE_FOR_FULL_SCREEN;
                Control_Grid_Pan.Background = PTSLIDERRECT_BGCOLOR_FOR_FULL_SCREEN;
                Control_UserControl_Pan.Margin = new Thickness(2, 0, 0, 0);
                Control_Grid_Viewer.Children.Add(Control_Grid_Pan);

                // ** Tilt
                Control_Grid_ViewerBottom_Left.Children.Remove(Control_StackPanel_Tilt);
                Control_StackPanel_Tilt.Width = PTSLIDER_SIZE_FOR_FULL_SCREEN;
                Control_StackPanel_Tilt.Background = PTSLIDERRECT_BGCOLOR_FOR_FULL_SCREEN;
                Control_UserControl_Tilt.Margin = new Thickness(0, 2, 0, PTSLIDER_SIZE_FOR_FULL_SCREEN);
                Control_Grid_Viewer.Children.Add(Control_StackPanel_Tilt);
                
                // ** CameraControl (Zoom + Focus + Preset + Aperture)
                Control_StackPanel_ViewerBottom_Right.Children.Remove(Control_Grid_Zoom);
                Control_StackPanel_ViewerBottom_Right.Children.Remove(Control_Grid_BacklightRevision);
                Control_StackPanel_ViewerBottom_Right.Children.Remove(Control_Grid_ControlRight);
                Control_UserControl_Zoom.IsFullScreenMode = true;
                Control_Grid_ControlRight.Margin = CONTROL_RIGHT_CONTROL_MARGIN_FOR_CAMERA_CONTROL;
                cameraControlContent.Children.Add(Control_Grid_Zoom);
                cameraControlContent.Children.Add(Control_Grid_BacklightRevision);
                cameraControlContent.Children.Add(Control_Grid_ControlRight);

                // ** Background
                Background = new SolidColorBrush(Colors.Black);
    
                // ** Delete the PageJump button
                Control_StackPanel_JumpPageButtons.Visibility = Visibility.Collapsed;

                // ** Delete the a control ributton
                Control_StackPanel_Viewer.Visibility = Visibility.Collapsed;

                // ** Draw screen essentials. Also, it prevent the image from being displayed. The reason for arrangement that with the upper-left.
                Control_ScrollViewer_Main.ScrollToHome();
                Control_ScrollViewer_Main.ScrollToTop();

                Control_UserControl_Video.IsFullScreenMode = true;
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_BackToNormalMode);
                // Called directly, because the page may already have its final size, and then no
                // size-change event would follow.
                Page_Main_SizeChangedForFullScreen(null, null);
            }
            else
            {
                SizeChanged += Page_Main_SizeChanged;
                Control_UserControl_Video.Control_Image_Video.PreviewMouseWheel -= Control_PreviewMouseWheel;
                Control_StackPanel_Viewer.PreviewMouseWheel += Control_PreviewMouseWheel;
                Control_UserControl_Video.PreviewMouseWheel += Control_PreviewMouseWheel;

                // ** Message
                Control_Grid_Viewer.Children.Remove(Control_UserControl_StatusMessage);
                Control_UserControl_StatusMessage.IsFullScreenMode = false;
                Control_UserControl_StatusMessage.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                Control_UserControl_StatusMessage.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                Control_StackPanel_Pan_CamBtn_PresetHomePos.Children.Insert(0,Control_UserControl_StatusMessage);

                // ** Pan
                Control_ToggleButton_PanTiltSlider.IsChecked = true;
                Control_Grid_Viewer.Children.Remove(Control_Grid_Pan);
                Control_Grid_Pan.Height = double.NaN;
                Control_Grid_Pan.Background = null;
                Control_UserControl_Pan.Margin = new Thickness(0, 0, 0, 0);
                Control_StackPanel_Pan_CamBtn_PresetHomePos.Children.Insert(0, Control_Grid_Pan);

                // ** Tilt
                Control_Grid_Viewer.Children.Remove(Control_StackPanel_Tilt);
                Control_StackPanel_Tilt.Width = double.NaN;
                Control_StackPanel_Tilt.Background = null;
                Control_UserControl_Tilt.Margin = new Thickness(0, 0, 0, 0);
                Control_Grid_ViewerBottom_Left.Children.Add(Control_StackPanel_Tilt);
                
                // ** CameraControl (Zoom + Focus + Preset + Aperture)
                cameraControlWindow.Closed -= FloatingWindow_CloseEvent;
                Control_ToggleButton_CameraControl.IsChecked = false;
                cameraControlWindow.Closed += FloatingWindow_CloseEvent;

                cameraControlContent.Children.Remove(Control_Grid_Zoom);
                cameraControlContent.Children.Remove(Control_Grid_BacklightRevision);
                cameraControlContent.Children.Remove(Control_Grid_ControlRight);
                Control_UserControl_Zoom.IsFullScreenMode = false;
                Control_Grid_ControlRight.Margin = controlRightControlMargin;
                Control_StackPanel_ViewerBottom_Right.Children.Add(Control_Grid_Zoom);
                Control_StackPanel_ViewerBottom_Right.Children.Add(Control_Grid_BacklightRevision);
                Control_StackPanel_ViewerBottom_Right.Children.Add(Control_Grid_ControlRight);

                // ** Background
                Background = normalModeThisBackground;
  
                // ** Display the PageJump button
                Control_StackPanel_JumpPageButtons.Visibility = Visibility.Visible;

                // ** Display the administration tool button
                Control_StackPanel_Viewer.Visibility = Visibility.Visible;

                Control_UserControl_Video.IsFullScreenMode = false;
                Control_UserControl_Video.Margin = videoControlMargin;
                // Reapply the normal sizing now instead of waiting for the next size change.
                Page_Main_SizeChanged(null, null);
            }

            if (isConnected)
            {
                ResetFloatingWindowPosition(Control_ToggleButton_FullScreen.IsChecked == false);
            }

            // Decide that if you should enable/disable the PT Slider
            SetPTZSliderStatus();
            UpdateLayout();
        }

        /// <summary>
        /// Forwarding function (size change) of "Full Screen Mode"
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event that occurs when the window geometry have changed</param>
        private void Page_Main_SizeChangedForFullScreen(object sender, System.Windows.SizeChangedEventArgs e)
        {
            Control_UserControl_Video.Margin = new Thickness();
            // The video fills the whole page. The sliders are clamped at zero, so they never get
            // negative sizes on a tiny window.
            Control_UserControl_Video.ScreenResize((int)ActualWidth, (int)ActualHeight);
            Control_Grid_Pan.Margin = new Thickness(PTSLIDER_MARGIN_FOR_FULL_SCREEN, Math.Max((ActualHeight - PTSLIDER_SIZE_FOR_FULL_SCREEN - PTSLIDER_MARGIN_FOR_FULL_SCREEN), 0.0), 0, 0);
            Control_UserControl_Pan.Width = Math.Max((ActualWidth - 2 - PTSLIDER_SIZE_FOR_FULL_SCREEN - 40), 0.0);  // Adjust the slide length, because A thumb of the third-party has a width

            Control_StackPanel_Tilt.Margin = new Thickness(Math.Max((ActualWidth - PTSLIDER_SIZE_FOR_FULL_SCREEN - PTSLIDER_MARGIN_FOR_FULL_SCREEN), 0.0), PTSLIDER_MARGIN_FOR_FULL_SCREEN, 0, 0);
            Control_UserControl_Tilt.Height = Math.Max((ActualHeight - 2 - PTSLIDER_SIZE_FOR_FULL_SCREEN - 40), 0.0);

            Control_ScrollViewer_Main.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            Control_ScrollViewer_Main.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

            if(isConnected )
            {
                try
                {
                    XbapFTHelper.SetStatusBarText("");
                }
                catch
                { }
                SetStatusMessageFpsPTZISInformation();
            }
        }

        /// <summary>
        /// Size change event of the experimental body
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event that occurs when the value of the ScrollBy property changes</param>
        private void Control_ScrollViewer_Main_ScrollChangedForFullScreen(object sender, ScrollChangedEventArgs e)
        {
            // You need to UI thread because Changing Visible
            Dispatcher.Invoke(new Action(
                delegate
                {
                    // Force to show scroll bar in order to stop the WPF's temporarily automatically adjust (WPF bugfix procedures).
                    Control_ScrollViewer_Main.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    Control_ScrollViewer_Main.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

                    // Restart a calculation full screen not stop resizing, because Surrounded exception is thrown (WPF's bug).
                    Control_ScrollViewer_Main.Width = 0;
                    Control_ScrollViewer_Main.Height = 0;
                    Control_ScrollViewer_Main.Width = double.NaN;
                    Control_ScrollViewer_Main.Height = double.NaN;
                }
            ));
        }

        /// <summary>
        /// Save the monitor (multi-display) information so that it can be determined which monitor the window is on
        /// </summary>
        /// <param name="hMonitor">Handle to the display monitor. This value should be passed to the enclosing application-defined callback function</param>
        /// <param name="hdcMonitor">Handle to a device context. This device context has been created to the display monitor and has been assigned the intersection of the rectangles pointed to by lprcClip and the one returned by IntersectRect</param>
        /// <param name="lprcMonitor">Pointer to a RECT structure. If hdcMonitor is non-NULL, this rectangle is the intersection of the display monitor rectangle and the clipping area
        /// If hdcMonitor is NULL, this rectangle is the display monitor rectangle.
        /// The coordinates are relative to the device context, so the coordinates of the upper-left corner of the device context are (0,0)</param>
        /// <param name="dwData">Application-defined data that EnumDisplayMonitors passes directly to the enumeration function</param>
        /// <returns>the true if you want to continue the enumeration; false if you want to stop the enumeration.</returns>
        private bool MonitorEnum(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData)
        {
            MonitorInfo mi = new MonitorInfo();
            // The size field must be set to the structure size before GetMonitorInfo fills it.
            mi.size = (uint)Marshal.SizeOf(mi);

            GetMonitorInfo(hMonitor, ref mi);

            // The list grows by one element for each monitor reported. Returning true continues
            // the enumeration to the next monitor.
            if (monitorList == null)
            {
                monitorList = new RECT[1];
            }
            else
            {
                // Copy to temporary list
                RECT[] newMonitorList = new RECT[monitorList.Length + 1];
                monitorList.CopyTo(newMonitorList, 0);
                monitorList = newMonitorList;
            }

            monitorList[monitorList.Length - 1] = mi.monitor;
            return true;
        }
        #endregion
    }
    #endregion
}
