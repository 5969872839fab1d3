/*
 * Manages the main page's floating windows for snapshot, panorama, viewer PTZ, digital PTZ and
 * event management, and keeps their toolbar buttons in step with them. When a window is about to
 * change between shown and closed, the related buttons are disabled and a one-shot
 * IsVisibleChanged handler is attached. That handler detaches itself and re-enables the buttons
 * once the window is no longer Hidden. Where these handlers check it, buttons come back only if
 * the received video mode already matches the requested one. A window opens at its saved OpenPoint
 * for the current screen mode when both coordinates are non-negative, otherwise at the last
 * recorded mouse-up point, which is then reset to (-1,-1). Turning viewer PTZ or digital PTZ on or
 * off can first require a stream change through WVHttpMan. Their toggle handlers are detached
 * while code sets IsChecked, so those assignments do not re-enter them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.NetWork;
using Selnevel.Common;
using Selnevel.Common.Tools;
using Selnevel.Common.Control;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using Selnevel.Common.NetWork.WVHttp;
using System.Windows.Threading;
using System.Windows.Resources;

namespace Selnevel.AdminTool.AdminViewer
{
    /// <summary>
    /// Page for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// フローティングウィンドウ表示発生時にボタン操作を制限するための外的要因に対する状態を持つフラグ
        /// フローティングウィンドウのIsVisibleChangedイベントが終了した際の操作許可状態は
        /// 「真」を代入するのではなくこの値のチェックして判定する
        /// </summary>
        FloatingWindowPreparationFlag floatingWindowPreparationFlag = 0;
        /// <summary>
        /// フローティングウィンドウ表示に対する状態のチェックを行う
        /// </summary>
        void CheckFloatingWindowPreparationFlag()
        {
            // The page is re-enabled only when no preparation flag value remains. While any value
            // is set, the screen-mode-change handlers stay attached to the windows and the page
            // stays disabled, so a later visibility change can repeat this check.
            if (floatingWindowPreparationFlag == 0)
            {
                // The same handler is removed from all nine floating windows, so none of them can
                // re-run this check after the page has been unlocked.
                adminControlsWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
                recvAudioWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
                sendAudioWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
                snapShotWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
                eventWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
                viewerPTZWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
                digitalPTZWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
                panoramaWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
                cameraControlWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
                // This is the only place in this part of the class that sets the whole page back
                // to enabled.
                IsEnabled = true;
            }
        }

        /// <summary>
        /// このウィンドウを次に開くまで有効な、フローティングウィンドウの表示位置
        /// </summary>
        Point floatingWindowOpenPoint;
        /// <summary>
        /// ボタン押下でフローティングウィンドウを開くウィンドウにおいて
        /// 開く際の表示位置を取得するためのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stores the mouse-up point in page coordinates. The next window-opening code uses it
            // as a fallback position and then resets it to (-1,-1), so a click position is used
            // for at most one opening.
            floatingWindowOpenPoint = e.GetPosition(this);
        }

        /// <summary>
        /// フローティングウィンドウが閉じた際のチェックボタンのチェック状態を管理するイベント
        /// </summary>
        private void FloatingWindow_CloseEvent()
        {
            // The check-button state is only synced while connected. The first argument is true
            // only when the full-screen toggle is explicitly unchecked; a null IsChecked counts as
            // full screen.
            if (isConnected)
            {
                SetFloatingWindowStatus(Control_ToggleButton_FullScreen.IsChecked == false, true);
            }
        }

        #region スナップショット操作
        /// <summary>
        /// スナップショットボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_SnapShot_Click(object sender, RoutedEventArgs e)
        {
            // An H.264 stream passes the current receive image size to the snapshot, while other
            // modes use the overload without a size.
            if (receivedVideoMode == ReceiveVideoType.H264Stream)
            {
                snapShotControl.UpdateImage(Control_UserControl_ReceiveImageSize.ReceiveImageSize);
            }
            else
            {
                snapShotControl.UpdateImage();

            }
            // The window is only opened when it is collapsed. If it is already visible, the click
            // just refreshes the image above and leaves the buttons alone.
            if (snapShotWindow.Visibility == Visibility.Collapsed)
            {
                // These three buttons stay disabled until SnapShotWindow_IsVisibleChanged sees the
                // window become Visible. This blocks a second click or a screen-mode change while
                // the window is still opening.
                Control_Button_SnapShot.IsEnabled = false;
                Control_ToggleButton_FullScreen.IsEnabled = false;
                Control_Button_Reconnect.IsEnabled = false;
                snapShotWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(SnapShotWindow_IsVisibleChanged);
                // IsChecked == false is false for null, so an indeterminate full-screen toggle
                // uses the full-screen saved position.
                if (Control_ToggleButton_FullScreen.IsChecked == false)
                {
                    // Worked example: a saved point of (120, 40) is used as is, but (-1, 40) fails
                    // the check and the mouse-up point is used instead.
                    snapShotWindow.Open(snapShotWindowStatus.OpenPoint.X >= 0 && snapShotWindowStatus.OpenPoint.Y >= 0 ? snapShotWindowStatus.OpenPoint : floatingWindowOpenPoint);
                }
                else
                {
                    snapShotWindow.Open(snapShotWindowStatusForFullScreen.OpenPoint.X >= 0 && snapShotWindowStatusForFullScreen.OpenPoint.Y >= 0 ? snapShotWindowStatusForFullScreen.OpenPoint : floatingWindowOpenPoint);
                }
                // Resets the fallback to the negative "no point" value, so a later opening without
                // a fresh mouse-up does not reuse this click position.
                floatingWindowOpenPoint = new Point(-1, -1);
            }
        }


        /// <summary>
        /// スナップショットウィンドウ表示エリアの表示状態が変化した際に呼ばれるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SnapShotWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a transition to Visible completes the opening. Other changes leave the handler
            // attached and the buttons disabled.
            if (snapShotWindow.Visibility == Visibility.Visible)
            {
                snapShotWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(SnapShotWindow_IsVisibleChanged);
                // The snapshot and full-screen buttons are restored according to the connection
                // state. Reconnect stays disabled while the login control is visible.
                Control_Button_SnapShot.IsEnabled = isConnected;
                Control_ToggleButton_FullScreen.IsEnabled = isConnected;
                Control_Button_Reconnect.IsEnabled = !(Control_CommonControl_LoginControl.Visibility == Visibility.Visible);
            }
        }
        #endregion

        #region パノラマ操作

        /// <summary>
        /// パノラマ画像ウィンドウ表示ボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ToggleButton_Panorama_Checked(object sender, RoutedEventArgs e)
        {
            // The window is in the opposite state from the one requested (checked and collapsed,
            // or unchecked and visible) only when a real open or close is about to happen. The
            // lock is also skipped while a preparation flag is pending, because that path manages
            // the page's enabled state itself.
            if (panoramaWindow.Visibility == (Control_ToggleButton_Panorama.IsChecked ?? false ? Visibility.Collapsed : Visibility.Visible) && floatingWindowPreparationFlag == 0)
            {
                Control_ToggleButton_Panorama.IsEnabled = false;
                Control_ToggleButton_FullScreen.IsEnabled = false;
                Control_Button_Reconnect.IsEnabled = false;
                panoramaWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(PanoramaWindow_IsVisibleChanged);
            }

            // Mirrors the toggle state, including null, to the video control so both stay
            // consistent.
            Control_UserControl_Video.IsOpenPanorama = Control_ToggleButton_Panorama.IsChecked;

            // A null IsChecked is treated as unchecked and closes the window.
            if (Control_ToggleButton_Panorama.IsChecked ?? false)
            {
                if (Control_ToggleButton_FullScreen.IsChecked == false)
                {
                    panoramaWindow.Open(panoramaWindowStatus.OpenPoint.X >= 0 && panoramaWindowStatus.OpenPoint.Y >= 0 ? panoramaWindowStatus.OpenPoint : floatingWindowOpenPoint);
                }
                else
                {
                    panoramaWindow.Open(panoramaWindowStatusForFullScreen.OpenPoint.X >= 0 && panoramaWindowStatusForFullScreen.OpenPoint.Y >= 0 ? panoramaWindowStatusForFullScreen.OpenPoint : floatingWindowOpenPoint);
                }
                // Clears the consumed mouse-up point. See the snapshot path for the same rule.
                floatingWindowOpenPoint = new Point(-1, -1);
            }
            else
            {
                panoramaWindow.Close();
            }
        }

        /// <summary>
        /// パノラマ画像ウィンドウ表示エリアの表示状態が変化した際に呼ばれるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanoramaWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The test is for anything other than Hidden, so both Visible after Open and Collapsed
            // after Close finish the lock set up in Control_ToggleButton_Panorama_Checked.
            if (panoramaWindow.Visibility != Visibility.Hidden)
            {
                panoramaWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(PanoramaWindow_IsVisibleChanged);
                // While a requested stream change has not yet been reflected in receivedVideoMode,
                // the panorama and full-screen buttons stay disabled. Reconnect is still restored
                // below.
                if (receivedVideoMode == receiveVideoRequest)
                {
                    Control_ToggleButton_Panorama.IsEnabled = isConnected;
                    Control_ToggleButton_FullScreen.IsEnabled = isConnected;
                }
                Control_Button_Reconnect.IsEnabled = !(Control_CommonControl_LoginControl.Visibility == Visibility.Visible);
            }
        }

        /// <summary>
        /// パノラマ画像ウィンドウを閉じる際のイベント
        /// </summary>
        private void PanoramaWindow_CloseEvent()
        {
            // Unchecks the toggle so the button matches the closed window. Unlike the viewer PTZ
            // and digital PTZ close events, the toggle's handlers are not detached around this
            // assignment.
            Control_ToggleButton_Panorama.IsChecked = false;
        }
        #endregion
        #region ビュワーPTZ操作
        /// <summary>
        /// ビュワーPTZボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ToggleButton_ViewerPTZ_Checked(object sender, RoutedEventArgs e)
        {
            // This matches a real transition: turning on while the window is collapsed and the
            // mode is off, or turning off while the window is visible and no preparation flag is
            // pending. Only then are PTZ operations blocked and the one-shot visibility handler
            // attached.
            if ((Control_ToggleButton_ViewerPTZ.IsChecked == true && viewerPTZWindow.Visibility == Visibility.Collapsed && !viewerPTZControl.IsViewerPTZMode)
                || (Control_ToggleButton_ViewerPTZ.IsChecked == false && viewerPTZWindow.Visibility == Visibility.Visible && floatingWindowPreparationFlag == 0))
            {
                // Blocks viewer and digital PTZ operation until ViewerPTZWindow_IsVisibleChanged
                // restores it after the window settles and the stream matches the request.
                isEnabledForViewerPTZAndDigitalPTZ = false;
                viewerPTZWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ViewerPTZWindow_IsVisibleChanged);
            }

            // A false IsViewerPTZMode means the toggle is turning viewer PTZ on. Otherwise it is
            // turned off at the else branch.
            if (!viewerPTZControl.IsViewerPTZMode)
            {
                // A non-PTZ camera that is currently cropping in digital PTZ mode must leave that
                // stream first. The window is opened later, after the stream change, instead of
                // immediately.
                if (!isPTZCamera && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                {
                    if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
                    {

                        // Records the target crop mode and keeps the click position in
                        // viewerPTZWindowOpenPoint. floatingWindowOpenPoint may be reset before
                        // the deferred opening happens.
                        nextCropMode = CurrentCameraInformation.CropModeList.ViewerPTZ;
                        viewerPTZWindowOpenPoint = floatingWindowOpenPoint;

                        // When JPEG was not being received before digital PTZ started, the request
                        // goes back to H.264 by stopping the current stream. Otherwise the session
                        // is changed in place to JPEG at maxFramerate.
                        if (!Control_UserControl_ReceiveImageSize.PreDigitalPtzModeReceiveJpeg)
                        {
                            SetChangeReceiveImageControlStatus(false);
                            receiveVideoRequest = ReceiveVideoType.H264Stream;
                            ((App)Application.Current).WVHttpMan.StopReceiveVideoStream();
                        }
                        else
                        {
                            VideoType type = new VideoType()
                            {
                                Type = VideoType.RecvVideoType.JPEG,
                                FrameRate = maxFramerate
                            };
                            // Width and height are only sent when a receive size is known. With
                            // Size.Empty they keep whatever default VideoType gives them.
                            if (Control_UserControl_ReceiveImageSize.ReceiveImageSize != Size.Empty)
                            {
                                // The cast truncates the value: a width of 640.7 is sent as 640.
                                type.Width = (int)Control_UserControl_ReceiveImageSize.ReceiveImageSize.Width;
                                type.Height = (int)Control_UserControl_ReceiveImageSize.ReceiveImageSize.Height;
                            }
                            ControlSessionParameter setParam = new ControlSessionParameter()
                            {
                                VidType = type
                            };
                            ((App)Application.Current).WVHttpMan.ChangeSession(setParam);
                        }
                    }
                    else
                    {
                        // Without an application or HTTP manager no stream change is possible, so
                        // viewer PTZ is switched off and its window closed.
                        SetViewerPTZModeAndPanelState(false);
                    }
                }
                else
                {
                    // No stream change is needed, so the mode is set and the window opened
                    // directly, using the click position as fallback.
                    viewerPTZWindowOpenPoint = floatingWindowOpenPoint;
                    SetViewerPTZModeAndPanelState(true);
                }
            }
            else
            {
                // The mode is already on, so this toggle turns it off and closes the window.
                SetViewerPTZModeAndPanelState(false);
            }
        }
        /// <summary>
        /// ビュワーPTZ状態・パネル表示状態を設定する
        /// </summary>
        /// <param name="isOnAndOpen"></param>
        private void SetViewerPTZModeAndPanelState(bool isOnAndOpen)
        {
            // Detaches the toggle handler before IsChecked is assigned below, so the assignment
            // does not call Control_ToggleButton_ViewerPTZ_Checked again. The handler is
            // reattached at the end of this method.
            isSetViewerPTZModeCheckedEvent = false;
            if (isOnAndOpen)
            {
                // The chained assignment sets the toggle and the video control's mode to the same
                // value.
                Control_UserControl_Video.IsViewerPTZMode = Control_ToggleButton_ViewerPTZ.IsChecked = true;
                viewerPTZControl.ChangeViewerPTZMode(true);
                // When the stream is still changing, the window is not opened now.
                // isAfterOpenViewerPTZWindow records that it should open once the change
                // completes.
                if (receivedVideoMode == receiveVideoRequest)
                {
                    OpenViewerPTZWindow();
                }
                else
                {
                    isAfterOpenViewerPTZWindow = true;
                }
            }
            else
            {
                Control_UserControl_Video.IsViewerPTZMode = Control_ToggleButton_ViewerPTZ.IsChecked = false;
                // The window is closed before the control leaves viewer PTZ mode.
                viewerPTZWindow.Close();
                viewerPTZControl.ChangeViewerPTZMode(false);
            }
            isSetViewerPTZModeCheckedEvent = true;
        }
        /// <summary>
        /// ビュワーPTZウィンドウを表示する
        /// </summary>
        private void OpenViewerPTZWindow()
        {
            // Uses the saved position for the current screen mode when both coordinates are
            // non-negative. Otherwise it uses the click position kept in viewerPTZWindowOpenPoint,
            // which survives a deferred opening.
            if (Control_ToggleButton_FullScreen.IsChecked == false)
            {
                viewerPTZWindow.Open(viewerPTZWindowStatus.OpenPoint.X >= 0 && viewerPTZWindowStatus.OpenPoint.Y >= 0 ? viewerPTZWindowStatus.OpenPoint : viewerPTZWindowOpenPoint);
            }
            else
            {
                viewerPTZWindow.Open(viewerPTZWindowStatusForFullScreen.OpenPoint.X >= 0 && viewerPTZWindowStatusForFullScreen.OpenPoint.Y >= 0 ? viewerPTZWindowStatusForFullScreen.OpenPoint : viewerPTZWindowOpenPoint);
            }
            // Resets the kept position, so a later opening without a fresh click falls back to a
            // negative point.
            viewerPTZWindowOpenPoint = new Point(-1, -1);
        }
        /// <summary>
        /// ビュワーPTZウィンドウの表示状態が変化した際に呼ばれるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewerPTZWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any state other than Hidden ends the transition. PTZ operation resumes only if the
            // received video mode already matches the requested one.
            if (viewerPTZWindow.Visibility != Visibility.Hidden)
            {
                viewerPTZWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(ViewerPTZWindow_IsVisibleChanged);
                if (receivedVideoMode == receiveVideoRequest)
                {
                    isEnabledForViewerPTZAndDigitalPTZ = true;
                }
            }
        }
        /// <summary>
        /// ビュワーPTZウィンドウを閉じる際のイベント
        /// </summary>
        private void ViewerPTZWindow_CloseEvent()
        {
            // Only an open toggle is changed. The handler is detached while unchecking, so closing
            // the window from its own close event does not run the toggle's off path a second
            // time.
            if (Control_ToggleButton_ViewerPTZ.IsChecked ?? false)
            {
                isSetViewerPTZModeCheckedEvent = false;
                Control_ToggleButton_ViewerPTZ.IsChecked = false;
                isSetViewerPTZModeCheckedEvent = true;
            }
        }
        /// <summary>
        /// ビュワーPTZトリミング矩形を設定した際に、メインパネルの状態を変更する
        /// </summary>
        /// <param name="trimRect"></param>
        private void ChangeViewerPTZState(Rect trimRect)
        {
            // The rectangle is always stored, even when it is Rect.Empty, which is the value that
            // means no trim is set.
            currentCameraInformation.ViewerPTZTrimRect = trimRect;
            if (trimRect != Rect.Empty)
            {
                // A non-empty trim rectangle makes viewer PTZ the active crop mode and shows the
                // "on" button style.
                currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.ViewerPTZ;
                Control_ToggleButton_ViewerPTZ.Style = (Style)FindResource("ViewerPTZButtonOn");
            }
            else
            {
                // A cleared rectangle resets the crop mode to Normal only if viewer PTZ owned it,
                // so an active digital PTZ crop mode is not overwritten.
                if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.ViewerPTZ)
                {
                    currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.Normal;
                }
                Control_ToggleButton_ViewerPTZ.Style = (Style)FindResource("ViewerPTZButtonOff");
            }
        }
        /// <summary>
        /// 操作パネル側のビュワーPTZ状態変更によるの画面反映イベントのイベント走行可否
        /// TRUE時は、操作パネル側のビュワーPTZ状態変更によるの画面反映イベントを発生させる
        /// FALSE時は、操作パネル側のビュワーPTZ状態変更によるの画面反映イベント発生を抑制する
        /// </summary>
        private bool isSetViewerPTZModeCheckedEvent
        {
            // Setter-only switch: true subscribes the viewer PTZ handler to the toggle's Checked
            // and Unchecked events and to the video control's two menu events, and false removes
            // all four. Each true adds another subscription, so calls must alternate false and
            // true to keep exactly one.
            set
            {
                if (value)
                {
                    Control_ToggleButton_ViewerPTZ.Checked += new RoutedEventHandler(Control_ToggleButton_ViewerPTZ_Checked);
                    Control_ToggleButton_ViewerPTZ.Unchecked += new RoutedEventHandler(Control_ToggleButton_ViewerPTZ_Checked);
                    Control_UserControl_Video.MenuItem_ViewerPTZMode_Checked += new RoutedEventHandler(Control_ToggleButton_ViewerPTZ_Checked);
                    Control_UserControl_Video.MenuItem_ViewerPTZMode_Unchecked += new RoutedEventHandler(Control_ToggleButton_ViewerPTZ_Checked);
                }
                else
                {
                    Control_ToggleButton_ViewerPTZ.Checked -= new RoutedEventHandler(Control_ToggleButton_ViewerPTZ_Checked);
                    Control_ToggleButton_ViewerPTZ.Unchecked -= new RoutedEventHandler(Control_ToggleButton_ViewerPTZ_Checked);
                    Control_UserControl_Video.MenuItem_ViewerPTZMode_Checked -= new RoutedEventHandler(Control_ToggleButton_ViewerPTZ_Checked);
                    Control_UserControl_Video.MenuItem_ViewerPTZMode_Unchecked -= new RoutedEventHandler(Control_ToggleButton_ViewerPTZ_Checked);
                }
            }
        }
        #endregion

        #region デジタルPTZ操作
        /// <summary>
        /// デジタルPTZボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ToggleButton_DigitalPTZ_Checked(object sender, RoutedEventArgs e)
        {
            // Detaches the digital PTZ handlers at entry, so the assignments made further down
            // cannot re-enter this method. They are reattached at the turn-on path or through
            // SetDigitalPTZModeAndPanelState.
            isSetDigitalPTZModeCheckedEvent = false;
            // Records whether a real transition is happening. The visibility handler is attached
            // only on the paths that act on the window now; the path that stops an H.264 stream
            // does not attach it here.
            bool isVisibleChangedEventAdd = false;
            // Same transition test as the viewer PTZ toggle: turning on from a collapsed window
            // with the mode off, or turning off from a visible window with no preparation flag
            // pending.
            if ((Control_ToggleButton_DigitalPTZ.IsChecked == true && digitalPTZWindow.Visibility == Visibility.Collapsed && !digitalPTZControl.IsDigitalPTZMode)
                || (Control_ToggleButton_DigitalPTZ.IsChecked == false && digitalPTZWindow.Visibility == Visibility.Visible && floatingWindowPreparationFlag == 0))
            {
                isEnabledForViewerPTZAndDigitalPTZ = false;
                isVisibleChangedEventAdd = true;
            }

            if (!digitalPTZControl.IsDigitalPTZMode)
            {
                if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
                {
                    // Records the target crop mode and keeps the click position, because the
                    // window may only open after the stream change.
                    nextCropMode = CurrentCameraInformation.CropModeList.DigitalPTZ;
                    digitalPTZWindowOpenPoint = floatingWindowOpenPoint;
                    isSetDigitalPTZModeCheckedEvent = true;

                    // An H.264 stream is stopped with a JPEG request pending. An existing JPEG
                    // stream is switched in place with a session change that selects the digital
                    // PTZ stream number at maxFramerate with crop off.
                    if (receivedVideoMode == ReceiveVideoType.H264Stream)
                    {
                        receiveVideoRequest = ReceiveVideoType.jpegStream;
                        SetChangeReceiveImageControlStatus(false);
                        ((App)Application.Current).WVHttpMan.StopReceiveVideoStream();
                    }
                    else
                    {
                        // The one-shot visibility handler is attached only when this path runs
                        // immediately and the transition test passed.
                        if (isVisibleChangedEventAdd) { digitalPTZWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DigitalPTZWindow_IsVisibleChanged); }
                        ControlSessionParameter setParam = new ControlSessionParameter();
                        VideoStreamInfoParameter videoStreamParam = new VideoStreamInfoParameter()
                        {
                            CropMode = VideoStreamInfoParameter.OnOff.OFF,
                            StreamNumber = DigitaiPTZStreamParameter.DptzStreamNum,
                            FrameRate = maxFramerate
                        };

                        setParam.VideoStreamInfoParam = videoStreamParam;
                        ((App)Application.Current).WVHttpMan.ChangeSession(setParam);
                    }

                    // While digital PTZ is being turned on, the H.264 receive checkbox is disabled
                    // and the frame rate combo box is enabled.
                    adminControls.Control_UserControl_FrameRate.Control_CheckBox_H264ReceiveStatus.IsEnabled = false;
                    adminControls.Control_UserControl_FrameRate.Control_ComboBox_FrameRate.IsEnabled = true;
                }
                else
                {
                    // Without an application or HTTP manager, digital PTZ is switched off directly
                    // and its window closed.
                    if (isVisibleChangedEventAdd) { digitalPTZWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DigitalPTZWindow_IsVisibleChanged); }
                    SetDigitalPTZModeAndPanelState(false);
                }
            }
            else
            {
                // Turning digital PTZ off makes the H.264 receive checkbox usable again.
                adminControls.Control_UserControl_FrameRate.Control_CheckBox_H264ReceiveStatus.IsEnabled = true;
                if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
                {
                    // Leaving digital PTZ targets Normal crop. The stream then returns to H.264 or
                    // to JPEG, depending on what was received before digital PTZ started.
                    nextCropMode = CurrentCameraInformation.CropModeList.Normal;
                    if (!Control_UserControl_ReceiveImageSize.PreDigitalPtzModeReceiveJpeg)
                    {

                        // Requests H.264 and stops the current stream, then returns without
                        // attaching the visibility handler.
                        receiveVideoRequest = ReceiveVideoType.H264Stream;
                        SetChangeReceiveImageControlStatus(false);
                        ((App)Application.Current).WVHttpMan.StopReceiveVideoStream();
                        return;

                    }
                    else
                    {
                        // The JPEG path attaches the visibility handler, then changes the session
                        // to JPEG with the known receive size, as in the viewer PTZ path.
                        if (isVisibleChangedEventAdd) { digitalPTZWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DigitalPTZWindow_IsVisibleChanged); }

                        VideoType type = new VideoType()
                        {
                            Type = VideoType.RecvVideoType.JPEG,
                            FrameRate = maxFramerate
                        };
                        if (Control_UserControl_ReceiveImageSize.ReceiveImageSize != Size.Empty)
                        {
                            type.Width = (int)Control_UserControl_ReceiveImageSize.ReceiveImageSize.Width;
                            type.Height = (int)Control_UserControl_ReceiveImageSize.ReceiveImageSize.Height;
                        }
                        ControlSessionParameter setParam = new ControlSessionParameter()
                        {
                            VidType = type
                        };
                        ((App)Application.Current).WVHttpMan.ChangeSession(setParam);
                        return;

                    }
                }
                else
                {
                    // Without an application or HTTP manager, the mode is turned off directly.
                    if (isVisibleChangedEventAdd) { digitalPTZWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DigitalPTZWindow_IsVisibleChanged); }
                    SetDigitalPTZModeAndPanelState(false);
                }
            }
        }


        /// <summary>
        /// デジタルPTZ状態・パネル表示状態を設定する
        /// </summary>
        /// <param name="isOnAndOpen"></param>
        private void SetDigitalPTZModeAndPanelState(bool isOnAndOpen)
        {
            // Handlers are detached while IsChecked is assigned below and reattached at the end,
            // as in SetViewerPTZModeAndPanelState.
            isSetDigitalPTZModeCheckedEvent = false;
            if (isOnAndOpen)
            {
                Control_UserControl_Video.IsDigitalPTZMode = Control_ToggleButton_DigitalPTZ.IsChecked = true;
                digitalPTZControl.ChangeDigitalPTZMode(true);

                // Unlike viewer PTZ, the window opens immediately here, using the saved point for
                // the current screen mode or the kept click position.
                if (Control_ToggleButton_FullScreen.IsChecked == false)
                {
                    digitalPTZWindow.Open(digitalPTZWindowStatus.OpenPoint.X >= 0 && digitalPTZWindowStatus.OpenPoint.Y >= 0 ? digitalPTZWindowStatus.OpenPoint : digitalPTZWindowOpenPoint);
                }
                else
                {
                    digitalPTZWindow.Open(digitalPTZWindowStatusForFullScreen.OpenPoint.X >= 0 && digitalPTZWindowStatusForFullScreen.OpenPoint.Y >= 0 ? digitalPTZWindowStatusForFullScreen.OpenPoint : digitalPTZWindowOpenPoint);
                }
                // Clears the kept position after use.
                digitalPTZWindowOpenPoint = new Point(-1, -1);
            }
            else
            {
                Control_UserControl_Video.IsDigitalPTZMode = Control_ToggleButton_DigitalPTZ.IsChecked = false;
                // The window is closed before the control leaves digital PTZ mode.
                digitalPTZWindow.Close();
                digitalPTZControl.ChangeDigitalPTZMode(false);

            }
            isSetDigitalPTZModeCheckedEvent = true;
        }
        /// <summary>
        /// デジタルPTZウィンドウの表示状態が変化した際に呼ばれるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DigitalPTZWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Anything other than Hidden ends the transition. PTZ operation resumes only once the
            // received video mode matches the request.
            if (digitalPTZWindow.Visibility != Visibility.Hidden)
            {
                digitalPTZWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(DigitalPTZWindow_IsVisibleChanged);
                if (receiveVideoRequest == receivedVideoMode)
                {
                    isEnabledForViewerPTZAndDigitalPTZ = true;
                }
            }
        }
        /// <summary>
        /// デジタルPTZウィンドウを閉じる際のイベント
        /// </summary>
        private void DigitalPTZWindow_CloseEvent()
        {
            // Only an open toggle is unchecked, with its handlers detached, so the close event
            // does not re-run the toggle's off path.
            if (Control_ToggleButton_DigitalPTZ.IsChecked ?? false)
            {
                isSetDigitalPTZModeCheckedEvent = false;
                Control_ToggleButton_DigitalPTZ.IsChecked = false;
                isSetDigitalPTZModeCheckedEvent = true;
            }
        }
        /// <summary>
        /// デジタルPTZ設定値を設定した際に、メインパネルの状態を変更する
        /// </summary>
        /// <param name="isDigitalPTZMode"></param>
        public void ChangeDigitalPTZState(bool isDigitalPTZMode)
        {
            // True makes digital PTZ the active crop mode with the "on" style. False resets the
            // crop mode to Normal only if digital PTZ owned it, which leaves viewer PTZ cropping
            // untouched.
            if (isDigitalPTZMode)
            {
                currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.DigitalPTZ;
                Control_ToggleButton_DigitalPTZ.Style = (Style)FindResource("DigitalPTZButtonOn");
            }
            else
            {
                if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                {
                    currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.Normal;
                }
                Control_ToggleButton_DigitalPTZ.Style = (Style)FindResource("DigitalPTZButtonOff");
            }
        }
        /// <summary>
        /// 操作パネル側のデジタルPTZ状態変更によるの画面反映イベントのイベント走行可否
        /// TRUE時は、操作パネル側のデジタルPTZ状態変更によるの画面反映イベントを発生させる
        /// FALSE時は、操作パネル側のデジタルPTZ状態変更によるの画面反映イベント発生を抑制する
        /// </summary>
        private bool isSetDigitalPTZModeCheckedEvent
        {
            // Setter-only switch for the four digital PTZ subscriptions, with the same rule as
            // isSetViewerPTZModeCheckedEvent: calls must alternate to avoid duplicate
            // subscriptions.
            set
            {
                if (value)
                {
                    Control_ToggleButton_DigitalPTZ.Checked += new RoutedEventHandler(Control_ToggleButton_DigitalPTZ_Checked);
                    Control_ToggleButton_DigitalPTZ.Unchecked += new RoutedEventHandler(Control_ToggleButton_DigitalPTZ_Checked);
                    Control_UserControl_Video.MenuItem_DigitalPTZMode_Checked += new RoutedEventHandler(Control_ToggleButton_DigitalPTZ_Checked);
                    Control_UserControl_Video.MenuItem_DigitalPTZMode_Unchecked += new RoutedEventHandler(Control_ToggleButton_DigitalPTZ_Checked);
                }
                else
                {
                    Control_ToggleButton_DigitalPTZ.Checked -= new RoutedEventHandler(Control_ToggleButton_DigitalPTZ_Checked);
                    Control_ToggleButton_DigitalPTZ.Unchecked -= new RoutedEventHandler(Control_ToggleButton_DigitalPTZ_Checked);
                    Control_UserControl_Video.MenuItem_DigitalPTZMode_Checked -= new RoutedEventHandler(Control_ToggleButton_DigitalPTZ_Checked);
                    Control_UserControl_Video.MenuItem_DigitalPTZMode_Unchecked -= new RoutedEventHandler(Control_ToggleButton_DigitalPTZ_Checked);
                }
            }
        }
        #endregion

        /// <summary>
        /// 操作ボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_VectorDragBoxZoom_Click(object sender, RoutedEventArgs e)
        {
            // The mode is chosen by comparing the button's current style with the BoxZoomButton
            // resource. That style switches to vector drag; any other style switches to box zoom,
            // and the style is updated to match the new mode.
            if (Control_Button_VectorDragBoxZoom.Style.Equals((Style)FindResource("BoxZoomButton")))
            {
                Control_Button_VectorDragBoxZoom.Style = (Style)FindResource("VectorDragButton");
                Control_UserControl_Video.CurrentOperationMode = Control.VideoControl.OperationMode.VectorDrag;
            }
            else
            {
                Control_Button_VectorDragBoxZoom.Style = (Style)FindResource("BoxZoomButton");
                Control_UserControl_Video.CurrentOperationMode = Control.VideoControl.OperationMode.BoxZoom;
            }
        }

        #region イベント管理操作
        /// <summary>
        /// イベント管理ウィンドウ表示ボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ToggleButton_Event_Checked(object sender, RoutedEventArgs e)
        {
            // Same transition test and button lock as the panorama toggle: the window must be in
            // the opposite state from the request and no preparation flag may be pending.
            if (eventWindow.Visibility == (Control_ToggleButton_Event.IsChecked ?? false ? Visibility.Collapsed : Visibility.Visible) && floatingWindowPreparationFlag == 0)
            {
                Control_ToggleButton_Event.IsEnabled = false;
                Control_ToggleButton_FullScreen.IsEnabled = false;
                Control_Button_Reconnect.IsEnabled = false;
                eventWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(EventWindow_IsVisibleChanged);
            }

            // Mirrors the toggle state, including null, to the video control.
            Control_UserControl_Video.IsOpenEvent = Control_ToggleButton_Event.IsChecked;

            // A null IsChecked counts as unchecked and closes the window.
            if (Control_ToggleButton_Event.IsChecked ?? false)
            {
                if (Control_ToggleButton_FullScreen.IsChecked == false)
                {
                    eventWindow.Open(eventWindowStatus.OpenPoint.X >= 0 && eventWindowStatus.OpenPoint.Y >= 0 ? eventWindowStatus.OpenPoint : floatingWindowOpenPoint);
                }
                else
                {
                    eventWindow.Open(eventWindowStatusForFullScreen.OpenPoint.X >= 0 && eventWindowStatusForFullScreen.OpenPoint.Y >= 0 ? eventWindowStatusForFullScreen.OpenPoint : floatingWindowOpenPoint);
                }
                // Clears the consumed click position.
                floatingWindowOpenPoint = new Point(-1, -1);
            }
            else
            {
                eventWindow.Close();
            }
        }

        /// <summary>
        /// イベント管理ウィンドウ表示エリアの表示状態が変化した際に呼ばれるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both Visible and Collapsed finish the transition, so one handler covers opening and
            // closing.
            if (eventWindow.Visibility != Visibility.Hidden)
            {
                eventWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(EventWindow_IsVisibleChanged);
                // The event and full-screen buttons come back only when no stream change is
                // pending. Reconnect depends only on the login control's visibility.
                if (receiveVideoRequest == receivedVideoMode)
                {
                    Control_ToggleButton_Event.IsEnabled = isConnected;
                    Control_ToggleButton_FullScreen.IsEnabled = isConnected;
                }
                Control_Button_Reconnect.IsEnabled = !(Control_CommonControl_LoginControl.Visibility == Visibility.Visible);
            }
        }

        /// <summary>
        /// イベント管理ウィンドウを閉じる際のイベント
        /// </summary>
        private void EventWindow_CloseEvent()
        {
            // Unchecks the toggle so it matches the closed window. The toggle's handlers are not
            // detached around this assignment.
            Control_ToggleButton_Event.IsChecked = false;
        }
        #endregion
    }
}
