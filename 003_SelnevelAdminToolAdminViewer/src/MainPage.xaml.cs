using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.AdminTool.AdminViewer.Control;

namespace Selnevel.AdminTool.AdminViewer
{
    /// <summary>
    /// Page which displays the main administration viewer.
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Changes the enabled/disabled status of the receive image size control.
        /// </summary>
        /// <param name="isEnable">Enabled/ Disabled</param>
        private void SetChangeReceiveImageControlStatus(bool isEnable)
        {
            // Being disconnected overrides the caller, so no control below can be enabled without
            // a live connection.
            if (!isConnected)
            {
                isEnable = false;
            }

            Control_UserControl_ReceiveImageSize.IsEnabled = isEnable;
            Control_Button_Reconnect.IsEnabled = isEnable;
            Control_UserControl_Video.IsScreenClickEvent = isEnable;
            // Audio receive stays disabled whenever isRecvAudio is false, even while connected.
            Control_ToggleButton_RecvAudio.IsEnabled = !isRecvAudio ? false : isEnable;
            Control_ToggleButton_FullScreen.IsEnabled = isEnable;

            Control_ToggleButton_DigitalPTZ.IsEnabled = isEnable;
            Control_ToggleButton_ViewerPTZ.IsEnabled = isEnable;
            Control_ToggleButton_Panorama.IsEnabled = isEnable;
            Control_ToggleButton_Event.IsEnabled = isEnable;
            Control_Button_SnapShot.IsEnabled = isEnable;
            digitalPTZControl.IsEnabled = isEnable;
            viewerPTZControl.IsEnabled = isEnable;
            // In DigitalPTZ crop mode the H.264 checkbox is kept disabled even when everything
            // else is enabled; otherwise it follows isEnable.
            adminControls.Control_UserControl_FrameRate.Control_CheckBox_H264ReceiveStatus.IsEnabled = 
                (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ && isEnable != false) ? false : isEnable;
            // The frame rate combo box is only ever disabled here, never re-enabled, so enabling
            // it is left to other code.
            if (!isEnable)
            {
                adminControls.Control_UserControl_FrameRate.Control_ComboBox_FrameRate.IsEnabled = false;
            }
            Control_UserControl_HomePosition.IsEnabled = isEnable; 
            // Both IsEnabled and SetControlStatus are set, so the inner controls of the user
            // control are updated as well as the control itself.
            Control_UserControl_HomePosition.SetControlStatus(isEnable);
            Control_UserControl_Preset.IsEnabled = isEnable;
            Control_UserControl_Preset.SetControlStatus(isEnable);
            Control_UserControl_Video.SetPresetAndHomePositionStatus(isEnable);
        }

        /// <summary>
        /// Change the operation speed of the (pan tilt) and (zoom).
        /// </summary>
        /// <param name="isOperationSpeedProportionallyAngle">(If it is true) is operated in a proportional speed to angle.</param>
        private void ChangeOperationSpeedMode(bool isOperationSpeedProportionallyAngle)
        {
            // The joystick and the drag on the video share one setting, so both are assigned in
            // one chained statement to keep them from drifting apart.
            joystickManager.IsOperationSpeedProportionallyAngle
                = Control_UserControl_Video.VectorDragParameter.IsOperationSpeedProportionallyAngle
                = isOperationSpeedProportionallyAngle;
        }

        /// <summary>
        /// Change the pan tilt speed.
        /// </summary>
        /// <param name="ptSpeed">pan tilt speed to set</param>
        private void ChangeOperationPTSpeed(PTZStateByMovement.PanTiltSpeedList ptSpeed)
        {
            // Joystick and drag pan/tilt speeds are kept equal by a single assignment.
            joystickManager.PanTiltSpeed = Control_UserControl_Video.VectorDragParameter.PanTiltSpeed = ptSpeed;
        }

        /// <summary>
        /// Change the zoom speed.
        /// </summary>
        /// <param name="zSpeed">zoom speed to set</param>
        private void ChangeOperationZoomSpeed(PTZStateByMovement.ZoomSpeedList zSpeed)
        {
            // Joystick and drag zoom speeds are kept equal by a single assignment.
            joystickManager.ZoomSpeed = Control_UserControl_Video.VectorDragParameter.ZoomSpeed = zSpeed;
        }

        /// <summary>
        /// Set EULA Agreement Confirmation
        /// </summary>
        /// <param name="value">Login Control&apos;s AgreeEULA</param>
        // Set the EULA property.
        private bool isAgreeEULA
        {
            set
            {
                Control_Grid_Viewer.IsEnabled = Control_UserControl_StatusMessage.IsAgreeEULA = value;
                // Refusing the agreement closes the login control as well as disabling the viewer
                // grid.
                if (value == false)
                {
                    Control_CommonControl_LoginControl.Close();
                }
            }
        }

        /// <summary>
        /// Determines whether the host name, port number, user name and password are specified.
        /// </summary>
        private bool isEnabledConnectionDataByLoginControl
        {
            get
            {
                // A field that is null or empty makes the result false; whitespace-only values
                // still count as specified.
                return
                    !(string.IsNullOrEmpty(Control_CommonControl_LoginControl.HostName)) &&
                    !(string.IsNullOrEmpty(Control_CommonControl_LoginControl.PortNumber)) &&
                    !(string.IsNullOrEmpty(Control_CommonControl_LoginControl.UserName)) &&
                    !(string.IsNullOrEmpty(Control_CommonControl_LoginControl.Password));
            }
        }

        /// <summary>
        /// Close Admin Setting Manager Session
        /// </summary>
        private void CloseAdminSession()
        {
            // The session manager is cleared even when needsClose is false, so a later call finds
            // null and does nothing.
            if (Application.Current != null && ((App)Application.Current).AdminSetMan != null)
            {
                // Logout Request
                if (this.needsClose)
                {
                    ((App)Application.Current).AdminSetMan.Close();
                }
                ((App)Application.Current).AdminSetMan = null;
            }
        }
    }
}
