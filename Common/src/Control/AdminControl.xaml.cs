using System;
using System.Windows;
using System.Windows.Controls;

using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// The camera settings panel of the pan-tilt cameras: exposure, white balance, focus (cameras
    /// with focus control), shade correction and defog. Each list shows the camera's mode and sends
    /// the one chosen; the panel is enabled while this client holds the control right.
    /// </summary>
    public partial class AdminControl : UserControl
    {
        public delegate void ChangeComboBoxDropDownStateDelegate(bool isOpen);

        /// <summary>Sends a camera control; nothing is sent while it is null.</summary>
        public VideoControl.ControlCameraDelegate ControlCamera;
        /// <summary>Told when a list opens (true) and closes (false).</summary>
        public ChangeComboBoxDropDownStateDelegate ChangeComboBoxDropDownState;

        private static readonly string[] cameraInfoParameters = new string[] { "s.control", "c.1.exp", "c.1.wb", "c.1.focus", "c.1.shade", "c.1.defog" };
        private static readonly Type[] cameraInfoParametersType = new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string) };

        /// <summary>True while the lists follow the camera, so that no control is sent back.</summary>
        private bool isSettingCameraValue = false;

        public AdminControl()
        {
            InitializeComponent();
            foreach (ComboBox list in Lists)
            {
                list.DropDownOpened += ComboBox_DropDownOpened;
                list.DropDownClosed += ComboBox_DropDownClosed;
            }
        }

        /// <summary>The focus list is shown for cameras with focus control.</summary>
        public ConnectionData.CameraType CamType
        {
            set { Control_StackPanel_Focus.Visibility = ((value & ConnectionData.CameraType.Contorol) != 0) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>The panel's width with its margin, also before it was shown.</summary>
        public double TotalWidth
        {
            get
            {
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                return DesiredSize.Width;
            }
        }

        /// <summary>The lists in the order of the camera items after "s.control".</summary>
        private ComboBox[] Lists
        {
            get { return new ComboBox[] { Control_ComboBox_Exposure, Control_ComboBox_WhiteBalance, Control_ComboBox_Focus, Control_ComboBox_ShadeCorrection, Control_ComboBox_Defog }; }
        }

        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] lastCameraOperator;
            object[] values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out lastCameraOperator);
            Dispatcher.Invoke(new Action(() =>
            {
                if (values[0] != null)
                {
                    IsEnabled = ((string)values[0]).Contains("enabled");
                }
                isSettingCameraValue = true;
                for (int i = 1; i < values.Length; i++)
                {
                    if (values[i] == null)
                    {
                        continue;
                    }
                    foreach (ComboBoxItem item in Lists[i - 1].Items)
                    {
                        if (string.Equals((string)item.Tag, (string)values[i], StringComparison.OrdinalIgnoreCase))
                        {
                            Lists[i - 1].SelectedItem = item;
                        }
                    }
                }
                isSettingCameraValue = false;
            }));
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = ((ComboBox)sender).SelectedItem as ComboBoxItem;
            if (isSettingCameraValue || (item == null) || (ControlCamera == null))
            {
                return;
            }
            string mode = (string)item.Tag;
            ControlCameraParameter param = new ControlCameraParameter();
            if (sender == Control_ComboBox_Exposure)
            {
                param.Exposure = (ControlCameraParameter.ExposureMode)Enum.Parse(typeof(ControlCameraParameter.ExposureMode), mode, true);
            }
            else if (sender == Control_ComboBox_WhiteBalance)
            {
                param.WhiteBlance = (ControlCameraParameter.WhiteBalanceMode)Enum.Parse(typeof(ControlCameraParameter.WhiteBalanceMode), mode, true);
            }
            else if (sender == Control_ComboBox_Focus)
            {
                param.Focus = (ControlCameraParameter.FocusMode)Enum.Parse(typeof(ControlCameraParameter.FocusMode), mode, true);
            }
            else if (sender == Control_ComboBox_ShadeCorrection)
            {
                param.Shade = (ControlCameraParameter.ShadeCorrectionMode)Enum.Parse(typeof(ControlCameraParameter.ShadeCorrectionMode), mode, true);
            }
            else
            {
                param.Defog = (ControlCameraParameter.DefogMode)Enum.Parse(typeof(ControlCameraParameter.DefogMode), mode, true);
            }
            ControlCamera(false, param);
        }

        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            if (ChangeComboBoxDropDownState != null)
            {
                ChangeComboBoxDropDownState(true);
            }
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (ChangeComboBoxDropDownState != null)
            {
                ChangeComboBoxDropDownState(false);
            }
        }
    }
}
