/*
 * Shows and switches two camera output devices. CameraInformationCompleted reads the control
 * right, each device's on/off state and three name fields by index from a CameraInformation
 * snapshot. The control right and the states go straight to the UI through Dispatcher.Invoke. The
 * names are stored in two OutputDeviceParameter objects and displayed only for the first
 * information after construction or CloseCameraProcess. Clicking a toggle sends a
 * ControlCameraParameter with the device number from the toggle's Uid and the new on/off value
 * through ControlCamera, while the Checked handler swaps the OFF/ON style. CloseCameraProcess
 * restores the defaults and rebuilds both parameter objects with numbers 1 and 2.
 */
using Selnevel.Common.NetWork.WVHttp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// Output device control
    /// </summary>
    public partial class OutputDeviceControl : AdminControlBase
    {
        //Output device state
        private enum OutputDeviceState
        {
            /// <summary>
            /// Off is 0 and On is 1; the received "o.1"/"o.2" integers are compared with On.
            /// </summary>
            Off,    //OFF
            On      //ON
        }

        //Inner enumeration
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Each member's value is the index of its key in cameraInfoParameters and
            /// cameraInfoParametersType, so the nine entries must stay in the same order in all
            /// three lists.
            /// </summary>
            ControlRight,           //Control right
            OutputDevice1State,     //Output device1 state
            OutputDevice1NameASCII, //Output device1 name[asc]
            OutputDevice1NameUTF8,  //Output device1 name[utf8]
            OutputDevice1NameLang,  //Output device1 name(Language)
            OutputDevice2State,     //Output device2 state
            OutputDevice2NameASCII, //Output device2 name[asc]
            OutputDevice2NameUTF8,  //Output device2 name[utf8]
            OutputDevice2NameLang   //Output device2 name(Language)
        }

        /// <summary>
        /// Called with a device number and on/off value on a toggle click, and with a null
        /// parameter when a cover rectangle is clicked.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;

        /// <summary>
        /// While true, the next CameraInformationCompleted puts the received names on screen. Name
        /// changes that arrive later are stored but not shown until CloseCameraProcess sets this
        /// again.
        /// </summary>
        private bool isFirestConnection = true;
        private bool isControlRight = false;
        /// <summary>
        /// Until CloseCameraProcess replaces them, these objects have Number Int32.MinValue and an
        /// empty DefaultName, so a device with no name formats to an empty caption.
        /// </summary>
        private OutputDeviceParameter outputDevice1Parameters = new OutputDeviceParameter();
        private OutputDeviceParameter outputDevice2Parameters = new OutputDeviceParameter();

        /// <summary>
        /// The state keys "o.1" and "o.2" are read as int and every other key as string.
        /// </summary>
        private string[] cameraInfoParameters = { "s.control", "o.1", "o.1.name.asc", "o.1.name.utf8", "o.1.name.lang", "o.2", "o.2.name.asc", "o.2.name.utf8", "o.2.name.lang" };
        private Type[] cameraInfoParametersType = { typeof(string), typeof(int), typeof(string), typeof(string), typeof(string), typeof(int), typeof(string), typeof(string), typeof(string) };
        /// <summary>
        /// Index 0 holds the OFF style and index 1 the ON style; the field is static and is
        /// reassigned by each constructor.
        /// </summary>
        private static ReadOnlyCollection<Style> OUTPUT_DEVICE_STATE_STYLE;

        public OutputDeviceControl()
        {
            InitializeComponent();

            // FindResource throws if either style key cannot be found from this control.
            OUTPUT_DEVICE_STATE_STYLE = Array.AsReadOnly(new Style[] {(Style)this.FindResource("OutputDeviceOFFButton"), (Style)this.FindResource("OutputDeviceONButton")});
        }

        /// <summary>
        /// Handles when camera connection is closed
        /// </summary>
        public void CloseCameraProcess()
        {
            isFirestConnection = true;
            isControlRight = false;
            SetControlStatus();

            // The caption resource is used as the String.Format pattern, with the device number as
            // its argument, when a device has no usable name.
            outputDevice1Parameters = new OutputDeviceParameter() { Number = 1, DefaultName = (String)AdminViewerResource.GetResource("Other_OutputDeviceDefaultCaption") };
            Control_TextBlock_OutputDeviceStatus1.Text = GetOutputDeviceName(outputDevice1Parameters);
            // Setting IsChecked in code does not raise Click, so no output command is sent here.
            Control_ToggleButton_OutputDeviceStatus1.IsChecked = false;

            outputDevice2Parameters = new OutputDeviceParameter() { Number = 2, DefaultName = (String)AdminViewerResource.GetResource("Other_OutputDeviceDefaultCaption") };
            Control_TextBlock_OutputDeviceStatus2.Text = GetOutputDeviceName(outputDevice2Parameters);
            Control_ToggleButton_OutputDeviceStatus2.IsChecked = false;
        }

        /// <summary>
        /// Handles when received camera information
        /// </summary>
        /// <param name="cameraInfo">Camera information</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOperators;
            // values lines up with cameraInfoParameters; null entries are keys missing from this
            // information and are skipped.
            Object[] values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out cameraOperators);

            Boolean outputDevice1NameReceived = false;
            Boolean outputDevice2NameReceived = false;

            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    switch ((CameraInfoParameter)i)
                    {
                        case CameraInfoParameter.ControlRight:
                            // Control right counts as held whenever the text contains "enabled".
                            isControlRight = ((String)values[i]).Contains("enabled");
                            Dispatcher.Invoke(new Action(() =>
                            {
                                SetControlStatus();
                            }));
                            break;
                        case CameraInfoParameter.OutputDevice1State:
                            // Dispatcher.Invoke is synchronous, so the lambda reads values[i]
                            // before the loop moves on to the next i.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                // Only a state of 1 checks the toggle; 0 or any other value
                                // unchecks it.
                                Control_ToggleButton_OutputDeviceStatus1.IsChecked = (int)values[i] == (int)OutputDeviceState.On;
                            }));
                            break;
                        case CameraInfoParameter.OutputDevice1NameASCII:
                            // Name fields are only stored here. The flags decide whether the name
                            // shown on screen is refreshed after the loop.
                            outputDevice1Parameters.NameASCII = (String)values[i];
                            outputDevice1NameReceived = true;
                            break;
                        case CameraInfoParameter.OutputDevice1NameUTF8:
                            outputDevice1Parameters.NameUTF8 = (String)values[i];
                            outputDevice1NameReceived = true;
                            break;
                        case CameraInfoParameter.OutputDevice1NameLang:
                            outputDevice1Parameters.NameLang = (String)values[i];
                            outputDevice1NameReceived = true;
                            break;
                        case CameraInfoParameter.OutputDevice2State:
                            Dispatcher.Invoke(new Action(() =>
                            {
                                Control_ToggleButton_OutputDeviceStatus2.IsChecked = (int)values[i] == (int)OutputDeviceState.On;
                            }));
                            break;
                        case CameraInfoParameter.OutputDevice2NameASCII:
                            outputDevice2Parameters.NameASCII = (String)values[i];
                            outputDevice2NameReceived = true;
                            break;
                        case CameraInfoParameter.OutputDevice2NameUTF8:
                            outputDevice2Parameters.NameUTF8 = (String)values[i];
                            outputDevice2NameReceived = true;
                            break;
                        case CameraInfoParameter.OutputDevice2NameLang:
                            outputDevice2Parameters.NameLang = (String)values[i];
                            outputDevice2NameReceived = true;
                            break;
                        default: break;
                    }
                }
            }

            // The flag is cleared on the first information received, whether or not any name came
            // with it.
            if (isFirestConnection)
            {
                isFirestConnection = false;

                if (outputDevice1NameReceived)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Control_TextBlock_OutputDeviceStatus1.Text = GetOutputDeviceName(outputDevice1Parameters);
                    }));
                }

                if (outputDevice2NameReceived)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Control_TextBlock_OutputDeviceStatus2.Text = GetOutputDeviceName(outputDevice2Parameters);
                    }));
                }
            }
        }

        /// <summary>
        /// Sets control status
        /// </summary>
        private void SetControlStatus()
        {
            // Without control right the rectangles cover the toggles, which are also disabled; a
            // click on a rectangle then reaches Control_Rectangle_PreviewMouseLeftButtonUp.
            Control_Rectangle_OutputDeviceStatus1.Visibility = Control_Rectangle_OutputDeviceStatus2.Visibility = isControlRight ? Visibility.Collapsed : Visibility.Visible;
            Control_ToggleButton_OutputDeviceStatus1.IsEnabled = Control_ToggleButton_OutputDeviceStatus2.IsEnabled = isControlRight;
        }

        /// <summary>
        /// Displays output terminal name
        /// </summary>
        /// <param name="deviceParameter">Output terminal information</param>
        /// <returns>Output terminal name</returns>
        private string GetOutputDeviceName(OutputDeviceParameter deviceParameter)
        {
            String returnString = String.Empty;

            if (deviceParameter != null)
            {
                // Picks the UTF-8 name when it is non-empty and its language equals the
                // application's DisplayCulture, ignoring case, so NameLang "ja" matches "JA".
                // Otherwise it picks the ASCII name, and otherwise the formatted default caption.
                if (!String.IsNullOrEmpty(deviceParameter.NameUTF8)
                    && Application.Current != null && deviceParameter.NameLang.Equals(((App)Application.Current).DisplayCulture, StringComparison.CurrentCultureIgnoreCase))
                {
                    returnString = deviceParameter.NameUTF8;
                }
                else if (!String.IsNullOrEmpty(deviceParameter.NameASCII))
                {
                    returnString = deviceParameter.NameASCII;
                }
                else
                {
                    returnString = String.Format(deviceParameter.DefaultName, deviceParameter.Number);
                }
            }

            // A null parameter yields an empty string.
            return returnString;
        }

        #region // Events & Delegate

        /// <summary>
        /// Handles when the output device check changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">E</param>
        private void Control_ToggleButton_OutputDeviceStatus_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton)
            {
                ToggleButton sendButton = (ToggleButton)sender;
                // Picks style index 1 when the toggle is checked and 0 when it is unchecked or
                // null.
                sendButton.Style = OUTPUT_DEVICE_STATE_STYLE[sendButton.IsChecked.GetValueOrDefault() && sendButton.IsChecked.HasValue ? 1 : 0];
            }
        }


        /// <summary>
        /// Handles when the output device check button is clicked
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">E</param>
        private void Control_ToggleButton_OutputDeviceStatus_Click(object sender, RoutedEventArgs e)
        {
            // There is no control-right check here because SetControlStatus disables the toggles
            // without it.
            if (ControlCamera != null && sender is ToggleButton)
            {
                // ToggleButton flips IsChecked before raising Click, so the checked state read
                // here is the new one and is sent as On or Off. Int32.Parse throws if the toggle's
                // Uid is not a number.
                ControlCameraParameter controlCameraParameter = new ControlCameraParameter()
                {
                    OutputDeviceNumber = Int32.Parse(((ToggleButton)sender).Uid),
                    OutputDeviceControl = ((ToggleButton)sender).IsChecked.GetValueOrDefault() && ((ToggleButton)sender).IsChecked.HasValue ? ControlCameraParameter.OnOff.On : ControlCameraParameter.OnOff.Off
                };
                ControlCamera(false, controlCameraParameter);
            }
        }

        /// <summary>
        /// Handles when the output device check button position left mouse button up
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">E</param>
        private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ControlCamera != null)
            {
                // Sends a null parameter, the same as a click on the cover rectangle in the night
                // vision control.
                ControlCamera(false, null);
            }
        }

        #endregion

        #region // Inner class

        /// <summary>
        /// Output terminal parameter class
        /// </summary>
        private class OutputDeviceParameter
        {
            public Int32 Number { get; set; }
            public String DefaultName { get; set; }
            public String NameASCII { get; set; }
            public String NameUTF8 { get; set; }
            public String NameLang { get; set; }

            public OutputDeviceParameter()
            {
                // Int32.MinValue marks a number that was never set; only CloseCameraProcess gives
                // the devices 1 and 2.
                Number = Int32.MinValue;
                DefaultName = String.Empty;
                NameASCII = String.Empty;
                NameUTF8 = String.Empty;
                NameLang = String.Empty;
            }
        }
        #endregion
    }
}
