/*
 * Keeps the viewer page's floating tool windows in step with the registry and with the switch
 * between normal and full-screen mode. Each panel has one FloatingWindowStatus for normal mode and
 * one for full screen; camera control has only the full-screen one.
 * LoadRegistryAllFloatingWindowStatus fills them at start. SetFloatingWindowStatus copies the live
 * windows into the set for one mode, and SaveRegistryAllFloatingWindowStatus writes them back as
 * two-string values. ResetFloatingWindowPosition moves the panels to a mode's stored layout:
 * ResetFloatingWindowPreparationFlag first sets a bit in floatingWindowPreparationFlag for each
 * window expected to change visibility and disables the page. The IsVisibleChanged handler then
 * clears those bits one by one, calling CheckFloatingWindowPreparationFlag after each.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;

using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.Common.Control;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer {
    /// <summary>
    /// メインページクラス
    /// </summary>
    public partial class MainPage : Page {

        #region 自動フルスクリーン切替関連

        /// <summary>
        /// True only when the main window's outer rectangle exactly matches the size of the monitor
        /// that contains its top-left corner. It is false when no monitor list has been gathered or
        /// no monitor contains that corner.
        /// </summary>
        private bool isKioskMode {
            get {
                // Without a monitor list there is nothing to compare against, so the window is
                // never treated as covering a monitor.
                if (monitorList == null) {
                    return false;
                }

                // Stays IntPtr.Zero when there is no application or main window yet, and in that
                // case GetWindowRect is still called with it.
                IntPtr hWnd = IntPtr.Zero;

                if (Application.Current != null && ((App)Application.Current).MainWindow != null) {
                    // Flag 2 is GA_ROOT in the Win32 API, so the rectangle measured is that of the
                    // top-level root window owning the WPF main window's handle.
                    hWnd = GetAncestor(new WindowInteropHelper(((App)Application.Current).MainWindow).Handle, 2);
                }

                // Starts zeroed. GetWindowRect fills it with the window's outer bounds in screen
                // coordinates.
                RECT currentMonitorSize = new RECT();
                GetWindowRect(hWnd, ref currentMonitorSize);

                // The first monitor whose rectangle holds the window's top-left corner decides the
                // result; left and top are inclusive, right and bottom exclusive, so a corner on a
                // shared edge belongs to the monitor to its right or below.
                for (int i = 0; i < monitorList.Length; i++) {
                    if (monitorList[i].left <= currentMonitorSize.left && monitorList[i].right > currentMonitorSize.left &&
                       monitorList[i].top <= currentMonitorSize.top && monitorList[i].bottom > currentMonitorSize.top) {
                        // Only width and height are compared, since the corner is already known to
                        // lie inside this monitor. Example: monitor (1920,0)-(3840,1080) and
                        // window (1920,0)-(3840,1080) give 1920 = 1920 and 1080 = 1080, so true. A
                        // window (-8,-8)-(1928,1088) has its corner outside a monitor starting at
                        // (0,0) and matches no monitor.
                        if (monitorList[i].right - monitorList[i].left == currentMonitorSize.right - currentMonitorSize.left &&
                           monitorList[i].bottom - monitorList[i].top == currentMonitorSize.bottom - currentMonitorSize.top) {
                            return true;
                        } else {
                            return false;
                        }
                    }
                }
                // The window's corner lies on no listed monitor.
                return false;
            }
        }

        #endregion

        #region VideoPTZ GUI 制御

        private void Control_ToggleButton_PanTiltSlider_Checked(object sender, RoutedEventArgs e) {
            // IsChecked is a nullable bool and is passed through as is, so an indeterminate toggle
            // hands null to the video control before the slider state is refreshed.
            Control_UserControl_Video.IsVisiblePanTiltSlider = Control_ToggleButton_PanTiltSlider.IsChecked;
            SetPTZSliderStatus();
        }

        private void Control_Button_Reconnect_Click(object sender, RoutedEventArgs e) {
            // Passes the opposite of the current isEnabled value to Reconnect.
            Reconnect(!isEnabled);
        }

        #endregion

        #region 浮動ウィンドウのステータス 関連

        /// <summary>
        /// 浮動ウィンドウのステータスのレジストリからの読み込み
        /// </summary>
        private void LoadRegistryAllFloatingWindowStatus() {
            // Reads fifteen keys: a normal and a full-screen pair for admin controls, received
            // audio, snapshot, panorama, event display, viewer PTZ and digital PTZ, plus a
            // full-screen-only key for camera control. No send-audio key is read here. Each call's
            // result is ignored, so a missing or malformed value just leaves that status as it
            // was.
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_ADMINCONTROL, ref adminControlsWindowStatus);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_ADMINCONTROL, ref adminControlsWindowStatusForFullScreen);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_RECEIVEAUDIO, ref recvAudioWindowStatus);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_RECEIVEAUDIO, ref recvAudioWindowStatusForFullScreen);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_SNAPSHOT, ref snapShotWindowStatus);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_SNAPSHOT, ref snapShotWindowStatusForFullScreen);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_PANORAMA, ref panoramaWindowStatus);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_PANORAMA, ref panoramaWindowStatusForFullScreen);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_EVENTDISPLAY, ref eventWindowStatus);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_EVENTDISPLAY, ref eventWindowStatusForFullScreen);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_VIEWERPTZ, ref viewerPTZWindowStatus);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_VIEWERPTZ, ref viewerPTZWindowStatusForFullScreen);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_DIGITALPTZ, ref digitalPTZWindowStatus);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_DIGITALPTZ, ref digitalPTZWindowStatusForFullScreen);
            LoadRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_CAMERACONTROL, ref cameraControlWindowStatusForFullScreen);
        }

        /// <summary>
        /// 浮動ウィンドウのステータスのレジストリからの読み込み
        /// </summary>
        /// <param name="registryKeyName">レジストリ キー名</param>
        /// <param name="windowStatus">浮動ウィンドウのステータス</param>
        /// <returns>レジストリの読み込みに成功した場合 true</returns>
        private bool LoadRegistryFloatingWindowStatus(string registryKeyName, ref FloatingWindowStatus windowStatus) {
            // An empty key name or a null status skips all reading and returns false.
            if (!string.IsNullOrEmpty(registryKeyName) && windowStatus != null) {
                string[] registryValue = null;
                object registryValueObject = null;

                // The stored value is expected to be a multi-string written by
                // SaveRegistryFloatingWindowStatus: element 0 holds the open flag, element 1 holds
                // the point text.
                registryValueObject = RegistryControlForVBAdminTools.ReadRegistryValue(registryKeyName);

                if (registryValueObject != null) {
                    // Any value that is not a string array, such as a plain string or a number,
                    // gives null here, and the method then returns false without touching the
                    // status.
                    registryValue = registryValueObject as string[];

                    if (registryValue != null) {
                        if (registryValue.Length >= 1) {
                            // Only the exact text "1" means open; "0", "true" or any other text
                            // sets IsOpen to false. An empty array leaves IsOpen unchanged.
                            windowStatus.IsOpen = (registryValue[0] == "1");
                        }
                        // (-1,-1) is used whenever no usable point is stored, and it overwrites
                        // any point the status held before. SetFloatingWindowStatusSub never
                        // copies a negative offset back, so this value stays recognisable.
                        Point openPoint = new Point(-1, -1);
                        if (registryValue.Length >= 2) {
                            try {
                                // A malformed point text throws inside Point.Parse. The exception
                                // is swallowed, so the status gets (-1,-1) while IsOpen is still
                                // applied.
                                openPoint = Point.Parse(registryValue[1]);
                            } catch {
                            }
                        }
                        windowStatus.OpenPoint = openPoint;

                        // Success means only that a string array was found. Example:
                        // {"1","120,40"} gives IsOpen true and OpenPoint (120,40); {"0","abc"}
                        // also returns true, with IsOpen false and OpenPoint (-1,-1).
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 浮動ウィンドウのステータスのレジストリへの保存
        /// </summary>
        private void SaveRegistryAllFloatingWindowStatus() {
            // 終了時はスクリーンモードの判別が出来ないので
            // 終了するBoolView上でスクリーンモードの切り替わりチェックを実行して
            // 最後の状態を強制通知、保存するように対応
            if (this.IsEnabled) {
                // The page must be enabled for this capture. An unchecked full-screen toggle means
                // normal mode, so the live windows, including whether each is open, are copied
                // into that mode's status set before anything is written. Value is read directly,
                // so the toggle must hold true or false here.
                SetFloatingWindowStatus(!Control_ToggleButton_FullScreen.IsChecked.Value, false);
            }

            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_ADMINCONTROL, adminControlsWindowStatus);
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_ADMINCONTROL, adminControlsWindowStatusForFullScreen);
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_RECEIVEAUDIO, recvAudioWindowStatus);
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_RECEIVEAUDIO, recvAudioWindowStatusForFullScreen);
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_SNAPSHOT, snapShotWindowStatus);
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_SNAPSHOT, snapShotWindowStatusForFullScreen);
            // Panorama statuses are written only for PTZ cameras and digital-PTZ statuses only for
            // others, so the stored values of the other pair stay as they were in the registry.
            if (isPTZCamera) {
                SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_PANORAMA, panoramaWindowStatus);
                SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_PANORAMA, panoramaWindowStatusForFullScreen);
            }
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_EVENTDISPLAY, eventWindowStatus);
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_EVENTDISPLAY, eventWindowStatusForFullScreen);
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_VIEWERPTZ, viewerPTZWindowStatus);
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_VIEWERPTZ, viewerPTZWindowStatusForFullScreen);
            if (!isPTZCamera) {
                SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_NORMAL_DIGITALPTZ, digitalPTZWindowStatus);
                SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_DIGITALPTZ, digitalPTZWindowStatusForFullScreen);
            }
            // Camera control is written from its full-screen status only, matching the single key
            // read at load.
            SaveRegistryFloatingWindowStatus(REGISTRY_KEY_PANEL_STATUS_FULL_CAMERACONTROL, cameraControlWindowStatusForFullScreen);
        }

        /// <summary>
        /// 浮動ウィンドウのステータスのレジストリへの保存
        /// </summary>
        /// <param name="registryKeyName">レジストリ キー名</param>
        /// <param name="windowStatus">浮動ウィンドウのステータス</param>
        private void SaveRegistryFloatingWindowStatus(string registryKeyName, FloatingWindowStatus windowStatus) {
            // Builds the same two-element layout the loader parses: "1" or "0" for IsOpen, then
            // the point formatted by Point.ToString. windowStatus is dereferenced without a null
            // check.
            string[] registryValue = new string[] { (windowStatus.IsOpen ? "1" : "0"), windowStatus.OpenPoint.ToString() };

            RegistryControlForVBAdminTools.WriteRegistryValue(registryKeyName, registryValue, Microsoft.Win32.RegistryValueKind.MultiString);
        }

        /// <summary>
        /// 浮動ウィンドウのステータスの設定
        /// </summary>
        /// <param name="isSetNormalModeWindowStatus">スクリーンモードがノーマルの場合 true
        /// スクリーンモードがフルスクリーンの場合 false</param>
        /// <param name="isSetWindowOffsetOnly">浮動ウィンドウのオフセットのみを設定する場合 true</param>
        private void SetFloatingWindowStatus(bool isSetNormalModeWindowStatus, bool isSetWindowOffsetOnly) {
            // Chooses which status set receives the live window state. The set for the other mode
            // is left untouched, which is what lets each mode keep its own layout.
            if (isSetNormalModeWindowStatus) {
                SetFloatingWindowStatusSub(adminControlsWindow, ref adminControlsWindowStatus, isSetWindowOffsetOnly);
                SetFloatingWindowStatusSub(recvAudioWindow, ref recvAudioWindowStatus, isSetWindowOffsetOnly);
                // Send audio is captured only when the connected user name equals
                // ADMINISTRATOR_USER_NAME. Otherwise its status keeps its previous values.
                if (currentCameraInformation != null && currentCameraInformation.ConnectData != null && currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME) {
                    SetFloatingWindowStatusSub(sendAudioWindow, ref sendAudioWindowStatus, isSetWindowOffsetOnly);
                }
                SetFloatingWindowStatusSub(snapShotWindow, ref snapShotWindowStatus, isSetWindowOffsetOnly);
                SetFloatingWindowStatusSub(eventWindow, ref eventWindowStatus, isSetWindowOffsetOnly);
                SetFloatingWindowStatusSub(viewerPTZWindow, ref viewerPTZWindowStatus, isSetWindowOffsetOnly);
                // Only one of panorama and digital PTZ is captured, depending on isPTZCamera.
                if (isPTZCamera) {
                    SetFloatingWindowStatusSub(panoramaWindow, ref panoramaWindowStatus, isSetWindowOffsetOnly);
                } else {
                    SetFloatingWindowStatusSub(digitalPTZWindow, ref digitalPTZWindowStatus, isSetWindowOffsetOnly);
                }
            } else {
                SetFloatingWindowStatusSub(adminControlsWindow, ref adminControlsWindowStatusForFullScreen, isSetWindowOffsetOnly);
                SetFloatingWindowStatusSub(recvAudioWindow, ref recvAudioWindowStatusForFullScreen, isSetWindowOffsetOnly);
                if (currentCameraInformation != null && currentCameraInformation.ConnectData != null && currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME) {
                    SetFloatingWindowStatusSub(sendAudioWindow, ref sendAudioWindowStatusForFullScreen, isSetWindowOffsetOnly);
                }
                SetFloatingWindowStatusSub(snapShotWindow, ref snapShotWindowStatusForFullScreen, isSetWindowOffsetOnly);
                SetFloatingWindowStatusSub(eventWindow, ref eventWindowStatusForFullScreen, isSetWindowOffsetOnly);
                SetFloatingWindowStatusSub(viewerPTZWindow, ref viewerPTZWindowStatusForFullScreen, isSetWindowOffsetOnly);
                // Camera control is captured only in full-screen mode. The normal-mode branch has
                // no status field for it.
                SetFloatingWindowStatusSub(cameraControlWindow, ref cameraControlWindowStatusForFullScreen, isSetWindowOffsetOnly);
                if (isPTZCamera) {
                    SetFloatingWindowStatusSub(panoramaWindow, ref panoramaWindowStatusForFullScreen, isSetWindowOffsetOnly);
                } else {
                    SetFloatingWindowStatusSub(digitalPTZWindow, ref digitalPTZWindowStatusForFullScreen, isSetWindowOffsetOnly);
                }
            }
        }

        /// <summary>
        /// 浮動ウィンドウのステータスの設定(サブ)
        /// </summary>
        /// <param name="window">浮動ウィンドウ</param>
        /// <param name="status">浮動ウィンドウのステータス</param>
        /// <param name="isSetWindowOffsetOnly">浮動ウィンドウのオフセットのみを設定する場合 true</param>
        private void SetFloatingWindowStatusSub(FloatingWindow window, ref FloatingWindowStatus status, bool isSetWindowOffsetOnly) {
            // In offset-only mode the open/closed state is kept, and only the position is
            // refreshed.
            if (!isSetWindowOffsetOnly) {
                status.IsOpen = window.IsOpen;
            }

            // A position is copied only when both coordinates are non-negative. Example: an offset
            // of (-5,30) leaves OpenPoint as it was, while (200,0) is stored. Because of this
            // check, a negative or (-1,-1) offset never replaces a saved position.
            if (window.WindowOffset.X >= 0 && window.WindowOffset.Y >= 0) {
                status.OpenPoint = window.WindowOffset;
            }
        }

        /// <summary>
        /// 浮動ウィンドウ位置のリセット
        /// </summary>
        /// <param name="isSetNormalModeWindowPosition">通常スクリーン時の浮動ウィンドウの位置を設定する場合 true
        /// フルスクリーン時の浮動ウィンドウの位置を設定する場合 false</param>
        private void ResetFloatingWindowPosition(bool isSetNormalModeWindowPosition) {
            // Must run before any window is closed or reopened below: it attaches the visibility
            // handler and records the pending bits, so every visibility change caused by this
            // method is counted.
            ResetFloatingWindowPreparationFlag(isSetNormalModeWindowPosition);

            // Detached so that closing windows during the reset does not run
            // FloatingWindow_CloseEvent. The handlers are attached again at the end of the method.
            adminControlsWindow.Closed -= new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            recvAudioWindow.Closed -= new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            sendAudioWindow.Closed -= new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            snapShotWindow.Closed -= new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            eventWindow.Closed -= new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            viewerPTZWindow.Closed -= new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            digitalPTZWindow.Closed -= new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            panoramaWindow.Closed -= new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            cameraControlWindow.Closed -= new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);

            // All nine windows go back to their default placement before any of them is shown
            // again.
            adminControlsWindow.ResetWindowPosition();
            recvAudioWindow.ResetWindowPosition();
            sendAudioWindow.ResetWindowPosition();
            snapShotWindow.ResetWindowPosition();
            eventWindow.ResetWindowPosition();
            viewerPTZWindow.ResetWindowPosition();
            digitalPTZWindow.ResetWindowPosition();
            panoramaWindow.ResetWindowPosition();
            cameraControlWindow.ResetWindowPosition();

            // Each toggle is driven toward the stored IsOpen of the chosen mode. When the toggle
            // already has that value, setting IsChecked would raise no event, so the Checked
            // handler is called directly with null arguments. When the value differs, assigning it
            // lets the toggle's own change event do the work.
            if (isSetNormalModeWindowPosition) {
                // 浮動ウィンドウが表示される状態を書き換えると
                // 表示 ⇒ 非表示 : IsVisibleChangedが呼ばれる
                // 非表示 ⇒ 表示 : IsVisibleChangedが呼ばれない
                // としているので表示/非表示の境目で表示状態を
                // 持っている管理用の値(FloatingWindowPreparationFlag)を書き換えるように対応

                // IsVisibleChangedが通知されない状態を補正する対応
                if (Control_ToggleButton_AdminControls.IsChecked == adminControlsWindowStatus.IsOpen) {
                    Control_ToggleButton_AdminControls_Checked(null, null);
                } else {
                    Control_ToggleButton_AdminControls.IsChecked = adminControlsWindowStatus.IsOpen;
                }

                if (Control_ToggleButton_RecvAudio.IsChecked == recvAudioWindowStatus.IsOpen) {
                    Control_ToggleButton_RecvAudio_Checked(null, null);
                } else {
                    Control_ToggleButton_RecvAudio.IsChecked = recvAudioWindowStatus.IsOpen;
                }

                if (currentCameraInformation != null && currentCameraInformation.ConnectData != null && currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME) {
                    if (Control_ToggleButton_SendAudio.IsChecked == sendAudioWindowStatus.IsOpen) {
                        Control_ToggleButton_SendAudio_Checked(null, null);
                    } else {
                        Control_ToggleButton_SendAudio.IsChecked = sendAudioWindowStatus.IsOpen;
                    }
                }

                // Snapshot is closed whatever its stored state, as are viewer PTZ and, for non-PTZ
                // cameras, digital PTZ. ResetFloatingWindowPreparationFlag sets their bits only
                // when they are currently visible.
                snapShotWindow.Close();

                if (Control_ToggleButton_Event.IsChecked == eventWindowStatus.IsOpen) {
                    Control_ToggleButton_Event_Checked(null, null);
                } else {
                    Control_ToggleButton_Event.IsChecked = eventWindowStatus.IsOpen;
                }

                viewerPTZWindow.Close();

                if (isPTZCamera) {
                    if (Control_ToggleButton_Panorama.IsChecked == panoramaWindowStatus.IsOpen) {
                        Control_ToggleButton_Panorama_Checked(null, null);
                    } else {
                        Control_ToggleButton_Panorama.IsChecked = panoramaWindowStatus.IsOpen;
                    }
                } else {
                    digitalPTZWindow.Close();
                }
            } else {
                // 浮動ウィンドウが表示される状態を書き換えると
                // 表示 ⇒ 非表示 : IsVisibleChangedが呼ばれる
                // 非表示 ⇒ 表示 : IsVisibleChangedが呼ばれない
                // としているので表示/非表示の境目で表示状態を
                // 持っている管理用の値(FloatingWindowPreparationFlag)を書き換えるように対応

                // IsVisibleChangedが通知されない状態を補正する対応
                if (Control_ToggleButton_AdminControls.IsChecked == adminControlsWindowStatusForFullScreen.IsOpen) {
                    Control_ToggleButton_AdminControls_Checked(null, null);
                } else {
                    Control_ToggleButton_AdminControls.IsChecked = adminControlsWindowStatusForFullScreen.IsOpen;
                }

                if (Control_ToggleButton_RecvAudio.IsChecked == recvAudioWindowStatusForFullScreen.IsOpen) {
                    Control_ToggleButton_RecvAudio_Checked(null, null);
                } else {
                    Control_ToggleButton_RecvAudio.IsChecked = recvAudioWindowStatusForFullScreen.IsOpen;
                }

                if (currentCameraInformation != null && currentCameraInformation.ConnectData != null && currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME) {
                    if (Control_ToggleButton_SendAudio.IsChecked == sendAudioWindowStatusForFullScreen.IsOpen) {
                        Control_ToggleButton_SendAudio_Checked(null, null);
                    } else {
                        Control_ToggleButton_SendAudio.IsChecked = sendAudioWindowStatusForFullScreen.IsOpen;
                    }
                }

                snapShotWindow.Close();

                if (Control_ToggleButton_Event.IsChecked == eventWindowStatusForFullScreen.IsOpen) {
                    Control_ToggleButton_Event_Checked(null, null);
                } else {
                    Control_ToggleButton_Event.IsChecked = eventWindowStatusForFullScreen.IsOpen;
                }

                viewerPTZWindow.Close();

                // Only the full-screen branch restores camera control from a stored status. In
                // normal mode it is not touched here beyond its position reset.
                if (Control_ToggleButton_CameraControl.IsChecked == cameraControlWindowStatusForFullScreen.IsOpen) {
                    Control_ToggleButton_CameraControl_Checked(null, null);
                } else {
                    Control_ToggleButton_CameraControl.IsChecked = cameraControlWindowStatusForFullScreen.IsOpen;
                }

                if (isPTZCamera) {
                    if (Control_ToggleButton_Panorama.IsChecked == panoramaWindowStatusForFullScreen.IsOpen) {
                        Control_ToggleButton_Panorama_Checked(null, null);
                    } else {
                        Control_ToggleButton_Panorama.IsChecked = panoramaWindowStatusForFullScreen.IsOpen;
                    }
                } else {
                    digitalPTZWindow.Close();
                }
            }

            // When no bit was set, no IsVisibleChanged event will arrive to complete the switch,
            // so the check runs once here.
            if (floatingWindowPreparationFlag == FloatingWindowPreparationFlag.Complete) {
                CheckFloatingWindowPreparationFlag();
            }

            // Reattaches the close handler to all nine windows, which were detached at the start
            // of this method.
            adminControlsWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            recvAudioWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            sendAudioWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            snapShotWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            eventWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            viewerPTZWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            digitalPTZWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            panoramaWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
            cameraControlWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
        }

        /// <summary>
        /// Counts down the windows still pending after a screen-mode switch. A window's bit is
        /// cleared when its visibility changes to anything other than Hidden, and the flag is
        /// checked again after each change.
        /// </summary>
        private void FloatingWindow_IsVisibleChangedForScreenModeChange(object sender, DependencyPropertyChangedEventArgs e) {
            // フルスクリーン/通常切り替わり時
            FloatingWindow window = sender as FloatingWindow;

            // Senders that are not one of the nine known windows, or that are Hidden, leave the
            // flag unchanged. Clearing a bit that is already clear does nothing, so repeated
            // events are harmless.
            if (window != null && window.Visibility != Visibility.Hidden) {
                if (sender == adminControlsWindow) {
                    floatingWindowPreparationFlag &= ~FloatingWindowPreparationFlag.AdminControls;
                    CheckFloatingWindowPreparationFlag();
                } else if (sender == recvAudioWindow) {
                    floatingWindowPreparationFlag &= ~FloatingWindowPreparationFlag.RecvAudio;
                    CheckFloatingWindowPreparationFlag();
                } else if (sender == sendAudioWindow) {
                    floatingWindowPreparationFlag &= ~FloatingWindowPreparationFlag.SendAudio;
                    CheckFloatingWindowPreparationFlag();
                } else if (sender == snapShotWindow) {
                    floatingWindowPreparationFlag &= ~FloatingWindowPreparationFlag.SnapShot;
                    CheckFloatingWindowPreparationFlag();
                } else if (sender == eventWindow) {
                    floatingWindowPreparationFlag &= ~FloatingWindowPreparationFlag.Event;
                    CheckFloatingWindowPreparationFlag();
                } else if (sender == viewerPTZWindow) {
                    floatingWindowPreparationFlag &= ~FloatingWindowPreparationFlag.ViewerPTZ;
                    CheckFloatingWindowPreparationFlag();
                } else if (sender == digitalPTZWindow) {
                    floatingWindowPreparationFlag &= ~FloatingWindowPreparationFlag.DigitalPTZ;
                    CheckFloatingWindowPreparationFlag();
                } else if (sender == panoramaWindow) {
                    floatingWindowPreparationFlag &= ~FloatingWindowPreparationFlag.Panorama;
                    CheckFloatingWindowPreparationFlag();
                } else if (sender == cameraControlWindow) {
                    floatingWindowPreparationFlag &= ~FloatingWindowPreparationFlag.CameraControl;
                    CheckFloatingWindowPreparationFlag();
                }
            }
        }

        /// <summary>
        /// Prepares the countdown for ResetFloatingWindowPosition. The parameter selects which
        /// mode's stored statuses decide the pending windows.
        /// </summary>
        private void ResetFloatingWindowPreparationFlag(bool isSetNormalModeWindowPosition) {
            // Attached on every call. Nothing in this method removes the handler again.
            adminControlsWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
            recvAudioWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
            sendAudioWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
            snapShotWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
            eventWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
            viewerPTZWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
            digitalPTZWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
            panoramaWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);
            cameraControlWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FloatingWindow_IsVisibleChangedForScreenModeChange);

            //IsEnabled(IsVisibleChanged)を上書きしてくる可能性があるControlはここでIsEnabledを上書き
            this.IsEnabled = false;

            // Starts from Complete and then adds one bit for each window expected to change
            // visibility. The handler clears those bits, so the flag returns to Complete once
            // every expected change has been seen.
            floatingWindowPreparationFlag = FloatingWindowPreparationFlag.Complete;

            // For toggle-driven windows, a bit is set when the toggle is not false (true or
            // indeterminate) or when the stored status is open, meaning the window is either
            // showing now or about to be shown. Example: admin toggle checked and stored IsOpen
            // false sets AdminControls, because the window is expected to hide.
            if (isSetNormalModeWindowPosition) {
                // IsVisibleChangedが通知されない状態を補正する対応
                if (Control_ToggleButton_AdminControls.IsChecked != false ||
                    adminControlsWindowStatus.IsOpen) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.AdminControls;
                }
                if (Control_ToggleButton_RecvAudio.IsChecked != false ||
                    recvAudioWindowStatus.IsOpen) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.RecvAudio;
                }
                if (currentCameraInformation != null && currentCameraInformation.ConnectData != null && currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME) {
                    if (Control_ToggleButton_SendAudio.IsChecked != false ||
                        sendAudioWindowStatus.IsOpen) {
                        floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.SendAudio;
                    }
                }
                // Snapshot and viewer PTZ are always closed by the reset, so their bits depend
                // only on whether they are visible now.
                if (snapShotWindow.Visibility == Visibility.Visible) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.SnapShot;
                }
                if (Control_ToggleButton_Event.IsChecked != false ||
                    eventWindowStatus.IsOpen) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.Event;
                }
                if (viewerPTZWindow.Visibility == Visibility.Visible) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.ViewerPTZ;
                }
                // Digital PTZ is checked by visibility whatever the camera type, although the
                // reset closes it only for non-PTZ cameras.
                if (digitalPTZWindow.Visibility == Visibility.Visible) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.DigitalPTZ;
                }
                if (isPTZCamera) {
                    if (Control_ToggleButton_Panorama.IsChecked != false ||
                        panoramaWindowStatus.IsOpen) {
                        floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.Panorama;
                    }
                }
                // In normal mode camera control has no stored status, so only its current
                // visibility counts.
                if (cameraControlWindow.Visibility == Visibility.Visible) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.CameraControl;
                }
            } else {
                // IsVisibleChangedが通知されない状態を補正する対応
                if (Control_ToggleButton_AdminControls.IsChecked != false ||
                    adminControlsWindowStatusForFullScreen.IsOpen) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.AdminControls;
                }
                if (Control_ToggleButton_RecvAudio.IsChecked != false ||
                    recvAudioWindowStatusForFullScreen.IsOpen) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.RecvAudio;
                }
                if (currentCameraInformation != null && currentCameraInformation.ConnectData != null && currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME) {
                    if (Control_ToggleButton_SendAudio.IsChecked != false ||
                        sendAudioWindowStatusForFullScreen.IsOpen) {
                        floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.SendAudio;
                    }
                }
                if (snapShotWindow.Visibility == Visibility.Visible) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.SnapShot;
                }
                if (Control_ToggleButton_Event.IsChecked != false ||
                    eventWindowStatusForFullScreen.IsOpen) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.Event;
                }
                if (viewerPTZWindow.Visibility == Visibility.Visible) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.ViewerPTZ;
                }
                if (digitalPTZWindow.Visibility == Visibility.Visible) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.DigitalPTZ;
                }
                if (isPTZCamera) {
                    if (Control_ToggleButton_Panorama.IsChecked != false ||
                        panoramaWindowStatusForFullScreen.IsOpen) {
                        floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.Panorama;
                    }
                }
                // In full-screen mode camera control is restored from its stored status, so it
                // uses the same toggle-or-status rule as the other toggle-driven windows.
                if (Control_ToggleButton_CameraControl.IsChecked != false ||
                    cameraControlWindowStatusForFullScreen.IsOpen) {
                    floatingWindowPreparationFlag |= FloatingWindowPreparationFlag.CameraControl;
                }
            }
        }

        #endregion

    }

}
