/*
 * Drives a WPF toggle for backlight compensation from camera state reports and sends the chosen
 * setting back through the ControlCamera delegate. CameraInformationCompleted reads five keyed
 * camera values, updates four flags and the toggle's checked state, then refreshes the enabled
 * state on the UI thread. The toggle is enabled only when control right is held, the maximum
 * brightness key has been reported, exposure is auto and shade correction is not auto. While
 * control right is missing, a rectangle is shown, and releasing the mouse on it calls
 * ControlCamera with no parameter. CloseCameraProcess clears the delegate and every flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// BacklightRevisionControl.xaml の相互作用ロジック
    /// </summary>
    public partial class BacklightRevisionControl : UserControl
    {
        /// <summary>
        /// Each value is an index into cameraInfoParameters and cameraInfoParametersType, so its
        /// order must match both arrays.
        /// </summary>
        private enum CameraInfoParameter
        {
            ControlRight = 0,
            Exp,
            BrightnessMax,
            Brightness,
            Shade,
        }

        /// <summary>
        /// The owner assigns this delegate; while it is null, clicks send nothing.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;

        private bool isControlRight = false;
        private bool isExposureModeAuto = false;
        private bool isEnableBacklightRevision = false;
        private bool isShadeCorrectionModeAuto = false;

        /// <summary>
        /// Parallel arrays: the key at each index is read as the type at the same index.
        /// </summary>
        private string[] cameraInfoParameters = new string[]{ "s.control",
                                                              "c.1.exp",
                                                              "c.1.ae.brightness.max",
                                                              "c.1.ae.brightness",
                                                              "c.1.shade" };
        private Type[] cameraInfoParametersType = new Type[]{ typeof(string),
                                                              typeof(string),
                                                              typeof(int),
                                                              typeof(int),
                                                              typeof(string) };

        public BacklightRevisionControl()
        {
            InitializeComponent();
        }

        public void CloseCameraProcess()
        {
            ControlCamera = null;

            isControlRight = false;
            isExposureModeAuto = false;
            isEnableBacklightRevision = false;
            isShadeCorrectionModeAuto = false;

            Control_ToggleButton_BacklightRevision.IsChecked = false;

            SetControlEnable();
        }

        /// <summary>
        /// Entries the camera did not report come back null and are skipped, so those flags keep
        /// their earlier values.
        /// </summary>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] lastCameraOperator;
            object[] values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out lastCameraOperator);

            bool isChangeControl = false;
            Action setBrightnessStatus = null;

            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == null)
                {
                    continue;
                }

                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ControlRight:
                        // Any value containing "enabled" counts as holding control right.
                        isControlRight = ((string)values[i]).Contains("enabled");
                        isChangeControl = true;
                        break;
                    case CameraInfoParameter.Exp:
                        // Exposure counts as auto unless the value contains "manual".
                        isExposureModeAuto = !((string)values[i]).Contains("manual");
                        isChangeControl = true;
                        break;
                    case CameraInfoParameter.BrightnessMax:
                        // The mere presence of the maximum brightness key enables the feature; its
                        // value is ignored.
                        isEnableBacklightRevision = true;
                        isChangeControl = true;
                        break;
                    case CameraInfoParameter.Brightness:
                        // Integer division makes 4 or 2 check the toggle and 1 or 0 leave it
                        // unchecked. Invoke runs synchronously, so the captured loop index still
                        // holds this iteration's value. This case does not set isChangeControl.
                        Dispatcher.Invoke(setBrightnessStatus = delegate { Control_ToggleButton_BacklightRevision.IsChecked = ((int)values[i] / 2) > 0; });
                        break;
                    default:
                        // Reached for Shade. The parse ignores case, and text that matches no enum
                        // name throws and is treated as not auto.
                        try
                        {
                            isShadeCorrectionModeAuto = ((ControlCameraParameter.ShadeCorrectionMode)Enum.Parse(typeof(ControlCameraParameter.ShadeCorrectionMode), (string)values[i], true)) == ControlCameraParameter.ShadeCorrectionMode.Auto;
                        }
                        catch
                        {
                            isShadeCorrectionModeAuto = false;
                        }
                        isChangeControl = true;
                        break;
                }
            }

            if (isChangeControl)
            {
                // The enabled state is refreshed only when a flag-bearing key arrived, and it is
                // refreshed on the control's dispatcher thread.
                Dispatcher.Invoke(delegate { SetControlEnable(); });
            }
        }

        private void SetControlEnable()
        {
            // For example, control right held, auto exposure, brightness max reported and shade
            // "manual" enables the toggle; the same with shade "auto" disables it.
            Control_ToggleButton_BacklightRevision.IsEnabled = isControlRight && isEnableBacklightRevision && isExposureModeAuto && (!isShadeCorrectionModeAuto);
            Control_Rectangle_BacklightRevision.Visibility = isControlRight ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Control_ToggleButton_BacklightRevision_Click(object sender, RoutedEventArgs e)
        {
            if (ControlCamera != null && isControlRight)
            {
                // ToggleButton flips IsChecked before Click fires, so this sends 4 when the toggle
                // is now on and 0 when it is off or null.
                ControlCamera(false, new ControlCameraParameter() { AEBrightness = (Control_ToggleButton_BacklightRevision.IsChecked != null && (bool)Control_ToggleButton_BacklightRevision.IsChecked ? 4 : 0) });
            }
        }

        private void Control_Rectangle_BacklightRevision_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ControlCamera != null)
            {
                ControlCamera(false, null);
            }
        }
    }
}
