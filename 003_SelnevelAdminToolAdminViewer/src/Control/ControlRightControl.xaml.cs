/*
 * Shows and changes whether this viewer holds camera control right through a single toggle. Its
 * checked state comes from "s.control" in camera reports and from claim responses, and is true
 * when the text contains "enabled". The whole control stays disabled until the first camera report
 * arrives, and again while the joystick holds PTZ control. Clicking to check reverts the toggle at
 * once and calls ClaimControlRight, leaving the real state to the later response; clicking to
 * uncheck calls YieldControlRight.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// ControlRightControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ControlRightControl : UserControl
    {
        public delegate bool ClaimControlRightDelegate();
        public delegate bool YieldControlRightDelegate();

        public ClaimControlRightDelegate ClaimControlRight;
        public YieldControlRightDelegate YieldControlRight;

        /// <summary>
        /// The value is an index into the two single-entry arrays below.
        /// </summary>
        private enum CameraInfoParameter
        {
            ControlRight = 0
        }

        private bool isConnected = false;
        private bool isJoystickControl = false;

        private string[] cameraInfoParameters = new string[] { "s.control" };
        private Type[] cameraInfoParametersType = new Type[] { typeof(string) };

        public ControlRightControl()
        {
            InitializeComponent();
        }

        public void CloseCameraProcess()
        {
            ClaimControlRight = null;
            YieldControlRight = null;
            isConnected = false;
            isJoystickControl = false;

            Control_ToggleButton_ControlRight.IsChecked = false;

            SetEnabledControl();
        }

        /// <summary>
        /// While the joystick reports control, the whole control is disabled so the toggle cannot
        /// compete with it.
        /// </summary>
        public void ChangePTZControlStateInJoystick(bool isControl)
        {
            isJoystickControl = isControl;
            Dispatcher.Invoke(delegate { SetEnabledControl(); });
        }

        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] lastCameraOperator;
            object[] values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out lastCameraOperator);

            Action setControlRightStatus = null;

            // Only index 0 exists, so at most one Invoke sets the toggle from the reported text.
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == null)
                {
                    continue;
                }

                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ControlRight:
                        Dispatcher.Invoke(setControlRightStatus = delegate { Control_ToggleButton_ControlRight.IsChecked = ((string)values[i]).Contains("enabled"); });
                        break;
                }
            }

            // The first report marks the camera as connected; later reports skip this refresh.
            if (!isConnected)
            {
                isConnected = true;
                Dispatcher.Invoke(delegate { SetEnabledControl(); });
            }
        }

        /// <summary>
        /// A claim response containing "enabled" checks the toggle; any other text unchecks it.
        /// </summary>
        public void ClaimCameraControlRightCompleted(string responseValue)
        {
            Dispatcher.Invoke(delegate { Control_ToggleButton_ControlRight.IsChecked = responseValue.Contains("enabled"); });
        }

        private void SetEnabledControl()
        {
            // Sets the control's own IsEnabled, so every child is disabled along with the toggle.
            IsEnabled = isConnected && (!isJoystickControl);
        }

        private void Control_ToggleButton_ControlRight_Click(object sender, RoutedEventArgs e)
        {
            if (Control_ToggleButton_ControlRight.IsChecked != null && (bool)Control_ToggleButton_ControlRight.IsChecked)
            {
                // The toggle is reset to unchecked until the claim response confirms the right, so
                // a refused claim leaves it off.
                Control_ToggleButton_ControlRight.IsChecked = false;
                if (ClaimControlRight != null)
                {
                    ClaimControlRight();
                }
            }
            else
            {
                if (YieldControlRight != null)
                {
                    YieldControlRight();
                }
            }
        }
    }
}
