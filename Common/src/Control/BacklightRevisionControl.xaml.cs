/*
 * On each camera information update, five camera items are read into remembered flags and the
 * toggle's check mark, all on the UI thread, and the toggle's enabled state is recomputed from
 * those flags. A click then sends the matching brightness through ControlBacklightRevision. Flags
 * persist between updates, so an item missing from one update keeps its earlier effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// The backlight compensation toggle: it sends the AE brightness 4 (on) or 0 (off), and is
    /// enabled while this client holds the control right, the camera has the brightness setting,
    /// the exposure is automatic and the shade correction is not automatic.
    /// </summary>
    public partial class BacklightRevisionControl : UserControl
    {
        /// <summary>
        /// Each value is an index into cameraInfoParameters and cameraInfoParametersType, so the
        /// three must stay in the same order.
        /// </summary>
        private enum CameraInfoParameter
        {
            ControlRight = 0,
            Exp,
            BrightnessMax,
            Brightness,
            Shade,
        }

        public VideoControl.ControlCameraDelegate ControlBacklightRevision;

        private bool isControlRight = false;
        private bool isExposureModeAuto = false;
        private bool isEnableBacklightRevision = false;
        private bool isShadeCorrectionModeAuto = false;

        /// <summary>
        /// The types tell GetLastCameraInformationArray how to return each value; the Brightness
        /// case casts to int, matching typeof(int) here.
        /// </summary>
        private string[] cameraInfoParameters = new string[] { "s.control", "c.1.exp", "c.1.ae.brightness.max", "c.1.ae.brightness", "c.1.shade" };
        private Type[] cameraInfoParametersType = new Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(string) };

        public BacklightRevisionControl()
        {
            InitializeComponent();
        }

        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] lastCameraOperator;
            object[] values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out lastCameraOperator);

            // Invoke runs the lambda synchronously on the control's dispatcher thread, where the
            // toggle and flags may be touched.
            Dispatcher.Invoke(new Action(() =>
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // A missing value leaves its flag as it was.
                    if (values[i] == null)
                    {
                        continue;
                    }
                    // With five parameters, default is reached only for index 4, Shade.
                    switch ((CameraInfoParameter)i)
                    {
                        case CameraInfoParameter.ControlRight:
                            isControlRight = ((string)values[i]).Contains("enabled");
                            break;
                        case CameraInfoParameter.Exp:
                            // Any text without "manual" counts as automatic exposure.
                            isExposureModeAuto = !((string)values[i]).Contains("manual");
                            break;
                        case CameraInfoParameter.BrightnessMax:
                            // Any maximum marks the setting as present.
                            isEnableBacklightRevision = true;
                            break;
                        case CameraInfoParameter.Brightness:
                            // 2 or more shows on: 4 (sent for on) reads back as on, 1 as off.
                            Control_ToggleButton_BacklightRevision.IsChecked = ((int)values[i] / 2) > 0;
                            break;
                        default:
                            ControlCameraParameter.ShadeCorrectionMode shade;
                            // Text that is not a ShadeCorrectionMode name counts as not automatic,
                            // which can enable the toggle.
                            isShadeCorrectionModeAuto = Enum.TryParse((string)values[i], true, out shade) && (shade == ControlCameraParameter.ShadeCorrectionMode.Auto);
                            break;
                    }
                }
                // Recomputed after every update, also from flags set by earlier updates.
                Control_ToggleButton_BacklightRevision.IsEnabled = isControlRight && isEnableBacklightRevision && isExposureModeAuto && !isShadeCorrectionModeAuto;
            }));
        }

        private void Control_ToggleButton_BacklightRevision_Click(object sender, RoutedEventArgs e)
        {
            if ((ControlBacklightRevision != null) && isControlRight)
            {
                // IsChecked true sends 4; false or null sends 0.
                ControlBacklightRevision(false, new ControlCameraParameter() { AEBrightness = (Control_ToggleButton_BacklightRevision.IsChecked == true) ? 4 : 0 });
            }
        }
    }
}
