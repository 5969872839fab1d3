/*
 * Shows a camera's exposure mode (automatic or manual) and its automatic-exposure brightness, and
 * sends the user's changes back through the ControlCamera delegate. CameraInformationCompleted
 * reads five camera information items into fields and then runs SetControlStatus on the UI thread.
 * SetControlStatus enables or disables the combo box and the slider from those fields and shows a
 * transparent overlay over each disabled control. The fields are the only state the handlers
 * share: null and int.MinValue mean "not reported yet". isSettingStatus keeps the control writes
 * in SetControlStatus from being taken as user input.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// ExposureControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ExposureControl : AdminControlBase
    {
        /// <summary>
        /// Set by the owner. While it is null, no user action sends anything. Every call here
        /// passes false as its first argument.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;

        /// <summary>
        /// Each value is also an index into cameraInfoParameters and cameraInfoParametersType,
        /// because CameraInformationCompleted casts the loop index to this enum. All three lists
        /// must keep the same order and length.
        /// </summary>
        private enum CameraInfoParameter
        {
            ControlRight,
            Exp,
            Brightness,
            BrightnessMin,
            BrightnessMax,
        }

        /// <summary>
        /// Item keys requested from the camera information, one per CameraInfoParameter value.
        /// </summary>
        private string[] cameraInfoParameters = new string[]{
            "s.control",
            "c.1.exp",
            "c.1.ae.brightness",
            "c.1.ae.brightness.min",
            "c.1.ae.brightness.max",
        };
        /// <summary>
        /// The type asked for each key. The switch in CameraInformationCompleted casts to exactly
        /// these types, so changing one without the other makes that cast throw.
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[]{
            typeof(string),
            typeof(string),
            typeof(int),
            typeof(int),
            typeof(int),
        };

        /// <summary>
        /// The combo box item index is the index here.
        /// </summary>
        private readonly ReadOnlyCollection<ControlCameraParameter.ExposureMode> EXPOSURE_MODE_LIST =
            Array.AsReadOnly(new[] { ControlCameraParameter.ExposureMode.Auto, ControlCameraParameter.ExposureMode.Manual });

        /// <summary>
        /// The control right is assumed absent until an "s.control" value is reported.
        /// </summary>
        private bool isControlRight = false;
        private ControlCameraParameter.ExposureMode? currentExposureMode;
        /// <summary>
        /// int.MinValue marks a brightness value or range limit that has not been reported.
        /// SetControlStatus skips those values.
        /// </summary>
        private int currentBrightness = int.MinValue;
        private int minBrightness = int.MinValue;
        private int maxBrightness = int.MinValue;
        /// <summary>
        /// Set while the controls are updated from camera information, so that their change
        /// events send nothing back.
        /// </summary>
        private bool isSettingStatus = false;

        public ExposureControl()
        {
            InitializeComponent();

            // The items are added in the order of EXPOSURE_MODE_LIST (Auto, then Manual), so
            // SelectedIndex 0 means Auto and 1 means Manual.
            this.Control_ComboBox_ExposureMode.Items.Add(AdminViewerResource.GetResource("Other_SettingConfirmationExposure_Auto"));
            this.Control_ComboBox_ExposureMode.Items.Add(AdminViewerResource.GetResource("Other_SettingConfirmationExposure_Manual"));
        }

        /// <summary>
        /// Clears the camera state so SetControlStatus disables the controls and shows the
        /// transparent overlays. This touches controls directly, so call it on the UI thread.
        /// </summary>
        public void CloseCameraProcess()
        {
            this.isControlRight = false;
            this.currentExposureMode = null;
            this.currentBrightness = int.MinValue;
            this.minBrightness = int.MinValue;
            this.maxBrightness = int.MinValue;

            // With the right cleared and the range unknown, both controls become disabled and both
            // overlays visible.
            SetControlStatus();
        }

        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] ops;
            // A null entry is skipped below, so an item missing from this update keeps its
            // previous value.
            object[] infos = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out ops);
            bool isUpdated = false;

            for (int i = 0; i < infos.Length; i++)
            {
                if (infos[i] == null)
                {
                    continue;
                }

                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ControlRight:
                        // The right counts as granted whenever the text contains "enabled"
                        // anywhere.
                        this.isControlRight = ((string)infos[i]).Contains("enabled");
                        break;
                    case CameraInfoParameter.Exp:
                        try
                        {
                            // The parse ignores case, so "manual" becomes Manual. A value the enum
                            // lacks throws and lands in the catch.
                            this.currentExposureMode = (ControlCameraParameter.ExposureMode)Enum.Parse(typeof(ControlCameraParameter.ExposureMode), (string)infos[i], true);
                        }
                        catch
                        {
                            // A mode this panel does not offer is shown as no selection.
                            this.currentExposureMode = null;
                        }
                        break;
                    case CameraInfoParameter.Brightness:
                        this.currentBrightness = (int)infos[i];
                        break;
                    case CameraInfoParameter.BrightnessMin:
                        this.minBrightness = (int)infos[i];
                        break;
                    case CameraInfoParameter.BrightnessMax:
                        this.maxBrightness = (int)infos[i];
                        break;
                }
                // Any non-null item counts as an update, even if its value did not change, so the
                // controls are rewritten.
                isUpdated = true;
            }

            if (isUpdated)
            {
                // Invoke waits until SetControlStatus has run on the UI thread, because that
                // method writes WPF controls directly.
                this.Dispatcher.Invoke(new Action(() => { SetControlStatus(); }));
            }
        }

        private void SetControlStatus()
        {
            // Setting SelectedIndex below raises SelectionChanged right away. This flag makes the
            // handler return instead of sending the value back to the camera.
            this.isSettingStatus = true;

            // Brightness is enabled when the mode is Auto and also when the mode is still null,
            // since only Manual is excluded. For example, with the right granted, mode null and a
            // range of -3..3, the slider is enabled.
            bool isEnabledMode = this.isControlRight;
            // Exposure compensation works only with automatic exposure and a known range.
            bool isEnabledBrightness = this.isControlRight
                && this.currentExposureMode != ControlCameraParameter.ExposureMode.Manual
                && this.minBrightness != int.MinValue && this.maxBrightness != int.MinValue;

            this.Control_ComboBox_ExposureMode.IsEnabled = isEnabledMode;
            // A parsed mode that is not in EXPOSURE_MODE_LIST gives IndexOf -1, which shows no
            // selection.
            this.Control_ComboBox_ExposureMode.SelectedIndex = (this.currentExposureMode == null) ? -1 : EXPOSURE_MODE_LIST.IndexOf(this.currentExposureMode.Value);
            this.Control_Rectangle_ExposureMode.Visibility = isEnabledMode ? Visibility.Collapsed : Visibility.Visible;

            // The slider range and its labels change only when both limits are known. Otherwise
            // they keep their last values.
            if (this.minBrightness != int.MinValue && this.maxBrightness != int.MinValue)
            {
                this.Control_Slider_Brightness.Minimum = this.minBrightness;
                this.Control_Slider_Brightness.Maximum = this.maxBrightness;
                this.Control_Label_BrightnessMin.Content = this.minBrightness.ToString();
                this.Control_Label_BrightnessMax.Content = this.maxBrightness.ToString();
            }
            if (this.currentBrightness != int.MinValue)
            {
                this.Control_Slider_Brightness.Value = this.currentBrightness;
            }
            this.Control_Slider_Brightness.IsEnabled = isEnabledBrightness;
            this.Control_Rectangle_Brightness.Visibility = isEnabledBrightness ? Visibility.Collapsed : Visibility.Visible;

            this.isSettingStatus = false;
        }

        private void Control_ComboBox_ExposureMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = this.Control_ComboBox_ExposureMode.SelectedIndex;
            // An index of -1 occurs when SetControlStatus clears the selection, or when nothing is
            // selected.
            if (this.isSettingStatus || index < 0 || this.ControlCamera == null)
            {
                return;
            }

            // A mode is sent only when it differs from the one the camera reported.
            if (this.currentExposureMode != EXPOSURE_MODE_LIST[index])
            {
                // The mode is stored before SetControlStatus runs, so choosing Manual disables the
                // brightness slider at once without waiting for camera information.
                this.currentExposureMode = EXPOSURE_MODE_LIST[index];
                this.ControlCamera(false, new ControlCameraParameter() { Exposure = EXPOSURE_MODE_LIST[index] });
                SetControlStatus();
            }
        }

        private void Control_Slider_Brightness_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The level is sent when the slider is released, not at every step of a drag.
            int brightness = (int)Math.Round(this.Control_Slider_Brightness.Value);
            // A release at the level already reported sends nothing.
            if (this.ControlCamera != null && this.isControlRight && brightness != this.currentBrightness)
            {
                this.currentBrightness = brightness;
                this.ControlCamera(false, new ControlCameraParameter() { AEBrightness = brightness });
            }
        }

        private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This handler is for the overlay rectangles, which are visible when a control is
            // disabled. A click calls ControlCamera with a null parameter.
            if (ControlCamera != null)
            {
                ControlCamera(false, null);
            }
        }
    }
}
