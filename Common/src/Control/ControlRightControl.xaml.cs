using System;
using System.Windows;
using System.Windows.Controls;

using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// The camera control right button: pressing it claims the right, releasing it yields it; it
    /// shows checked while the camera reports the right as this client's ("s.control" enabled).
    /// </summary>
    public partial class ControlRightControl : UserControl
    {
        public delegate bool ClaimCameraControlRightDelegate();
        public delegate bool YieldCameraControlRightDelegate();

        public ClaimCameraControlRightDelegate ClaimControlRight;
        public YieldCameraControlRightDelegate YieldControlRight;

        private string[] cameraInfoParameters = new string[] { "s.control" };
        private Type[] cameraInfoParametersType = new Type[] { typeof(string) };

        public ControlRightControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first camera information enables the button; each one that holds "s.control" sets
        /// its state.
        /// </summary>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] lastCameraOperator;
            object[] values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out lastCameraOperator);

            Dispatcher.Invoke(new Action(() =>
            {
                if (values[0] != null)
                {
                    Control_ToggleButton_ControlRight.IsChecked = ((string)values[0]).Contains("enabled");
                }
                IsEnabled = true;
            }));
        }

        private void Control_ToggleButton_ControlRight_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked has already flipped when Click runs. A claim puts it back to unchecked: it
            // becomes checked when the camera information reports "enabled".
            if (Control_ToggleButton_ControlRight.IsChecked == true)
            {
                Control_ToggleButton_ControlRight.IsChecked = false;
                if (ClaimControlRight != null)
                {
                    ClaimControlRight();
                }
            }
            else if (YieldControlRight != null)
            {
                YieldControlRight();
            }
        }
    }
}
