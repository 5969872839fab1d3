/*
 * Shows and drives a camera's day/night mode. CameraInformationCompleted reads the "s.control",
 * "c.1.dn" and "c.1.dn.mode" values from a CameraInformation snapshot into a control-right flag
 * and two cached mode fields. SetControlStatus then runs on the dispatcher thread to pick the
 * matching radio button and to enable the button panel or cover it. A radio-button click compares
 * the chosen option with the cached modes and builds a ControlCameraParameter holding only the
 * values that differ. It updates the cache and hands the parameter to ControlCamera. The
 * focus-setting toggle reports its checked state and the last mouse-up position through
 * OpenCloseDayNightFocusControl, and CloseCameraProcess returns all cached state to unknown.
 */
using Selnevel.Common.NetWork.WVHttp;
using System;
using System.Windows;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// Night vision control (Day/Night mode and day/night focus adjust control)
    /// </summary>
    public partial class NightVisionControl : AdminControlBase
    {
        //Inner enumeration
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Each member's numeric value is the index of its key in cameraInfoParameters and
            /// cameraInfoParametersType, and CameraInformationCompleted casts the loop index to
            /// this enum, so all three lists must keep the same order.
            /// </summary>
            ControlRight,           //Control right
            DayNight,               //Day/Night mode
            DayNightChange          //Day/Night change mode
        }

        //Delegate type
        public delegate void OpenCloseDayNightFocusControlDelegate(bool isOpen, Point offset);

        /// <summary>
        /// Called with (false, parameter) to request a mode change, and with (false, null) when the
        /// cover rectangle over the disabled mode buttons is clicked.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;
        /// <summary>
        /// Receives the toggle's new checked state and the point recorded by the preceding
        /// mouse-up, relative to MainPage.
        /// </summary>
        public OpenCloseDayNightFocusControlDelegate OpenCloseDayNightFocusControl;

        private bool isControlRight = false;
        private bool isConnectedAdmin = false;

        /// <summary>
        /// A value of -1 cast to the enum means "not received yet"; SetControlStatus keeps the mode
        /// buttons disabled until both fields hold real values.
        /// </summary>
        private ControlCameraParameter.OnOff currentNightMode = (ControlCameraParameter.OnOff)(-1);
        private ControlCameraParameter.DayNightChangeMode currentDayNightChangeMode = (ControlCameraParameter.DayNightChangeMode)(-1);

        /// <summary>
        /// Keys are paired by index with the types below and with the CameraInfoParameter members;
        /// all three lists have three entries.
        /// </summary>
        private string[] cameraInfoParameters = { "s.control", "c.1.dn", "c.1.dn.mode" };
        private Type[] cameraInfoParametersType = { typeof(string), typeof(string), typeof(string) };

        /// <summary>
        /// Stays (-1, -1) until PreviewMouseLeftButtonUp records a position over MainPage, and is
        /// passed on as it is in that case.
        /// </summary>
        private Point clickPoint = new Point(-1, -1);

        public bool IsConnectedAdmin
        {
            get { return isConnectedAdmin; }
            set
            {
                isConnectedAdmin = value;
                // Dispatcher.Invoke runs the refresh on this control's dispatcher thread whichever
                // thread sets the property, and it blocks until the refresh finishes.
                Dispatcher.Invoke(new Action(() => { SetControlStatus(); }));
            }
        }

        public bool IsOpenDayNightFocusControl
        {
            get { return Control_ToggleButton_DayNightFocusSetting.IsChecked.Value; }
            set
            {
                // Setting IsChecked in code does not raise Click, so OpenCloseDayNightFocusControl
                // is not called from here.
                Control_ToggleButton_DayNightFocusSetting.IsChecked = value;
                SetControlStatus();
            }
        }

        public NightVisionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles when camera connection is closed
        /// </summary>
        public void CloseCameraProcess()
        {
            // Putting both modes back to -1 keeps the mode buttons disabled after a reconnect
            // until fresh "c.1.dn" and "c.1.dn.mode" values arrive.
            isControlRight = false;
            currentNightMode = (ControlCameraParameter.OnOff)(-1);
            currentDayNightChangeMode = (ControlCameraParameter.DayNightChangeMode)(-1);
            IsConnectedAdmin = false;
            IsOpenDayNightFocusControl = false;
            SetControlStatus();
        }

        /// <summary>
        /// Handles when received camera information
        /// </summary>
        /// <param name="cameraInfo">Camera information</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOperators;
            // values lines up with cameraInfoParameters; a null entry means that key was not in
            // this information, so the cached field keeps its previous value.
            Object[] values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out cameraOperators);
            Boolean cameraInfoChange = false;

            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    switch ((CameraInfoParameter)i)
                    {
                        case CameraInfoParameter.ControlRight:
                            // Control right counts as held whenever the text contains "enabled"
                            // anywhere.
                            isControlRight = ((String)values[i]).Contains("enabled");
                            cameraInfoChange = true;
                            break;
                        case CameraInfoParameter.DayNight:
                            // Case-insensitive parse, so "on" yields On; any text that cannot be
                            // parsed falls back to Off.
                            try { currentNightMode = (ControlCameraParameter.OnOff)Enum.Parse(typeof(ControlCameraParameter.OnOff), (String)values[i], true); }
                            catch { currentNightMode = ControlCameraParameter.OnOff.Off; }
                            cameraInfoChange = true;
                            break;
                        case CameraInfoParameter.DayNightChange:
                            // Text that cannot be parsed falls back to Manual.
                            try { currentDayNightChangeMode = (ControlCameraParameter.DayNightChangeMode)Enum.Parse(typeof(ControlCameraParameter.DayNightChangeMode), (String)values[i], true); }
                            catch { currentDayNightChangeMode = ControlCameraParameter.DayNightChangeMode.Manual; }
                            cameraInfoChange = true;
                            break;
                        default: break;
                    }
                }
            }

            if (cameraInfoChange)
            {
                // One UI refresh after the loop, and only if at least one watched key was present.
                Dispatcher.Invoke(new Action(() => { SetControlStatus(); }));
            }
        }

        /// <summary>
        /// Sets control status
        /// </summary>
        private void SetControlStatus()
        {
            // Assigns the panel's IsEnabled and the local flag at once. Both are true only with
            // control right and with both modes known; otherwise the rectangle below is shown over
            // the buttons.
            bool nightModeControlEnable = Control_StackPanel_DayNightModeButtons.IsEnabled = isControlRight && currentDayNightChangeMode != (ControlCameraParameter.DayNightChangeMode)(-1) && currentNightMode != (ControlCameraParameter.OnOff)(-1);
            Control_ToggleButton_DayNightFocusSetting.IsEnabled = IsConnectedAdmin;
            Control_Rectangle_DayNightModeButtons.Visibility = nightModeControlEnable ? Visibility.Collapsed : Visibility.Visible;
            if (nightModeControlEnable)
            {
                // Auto selects the Auto button whatever the night mode is. Otherwise Off selects
                // Day and any other value selects Night; for example dn "on" with mode "manual"
                // selects Night.
                switch (currentDayNightChangeMode)
                {
                    case ControlCameraParameter.DayNightChangeMode.Auto:
                        Control_RadioButton_Auto.IsChecked = true;
                        break;
                    default:
                        switch (currentNightMode)
                        {
                            case ControlCameraParameter.OnOff.Off:
                                Control_RadioButton_DayMode.IsChecked = true;
                                break;
                            default:
                                Control_RadioButton_NightMode.IsChecked = true;
                                break;
                        }
                        break;
                }
            }
            else
            {
                // With the panel disabled no option is shown as selected.
                Control_RadioButton_Auto.IsChecked = false;
                Control_RadioButton_DayMode.IsChecked = false;
                Control_RadioButton_NightMode.IsChecked = false;
            }
        }

        #region // Events & Delegate

        /// <summary>
        /// Handles when the day and night mode button pressed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">E</param>
        private void Control_RadioButton_DayNightMode_Click(object sender, RoutedEventArgs e)
        {
            ControlCameraParameter controlCameraParameter = null;

            // The button that is checked after the click decides the request. Auto sends only a
            // change mode and leaves DayNight untouched.
            if (Control_RadioButton_Auto.IsChecked.GetValueOrDefault() && Control_RadioButton_Auto.IsChecked.HasValue)
            {
                if (currentDayNightChangeMode != ControlCameraParameter.DayNightChangeMode.Auto)
                {
                    // The cached field is assigned inside the initializer, before the
                    // isControlRight check below, so the cache changes even when no request is
                    // sent.
                    controlCameraParameter = new ControlCameraParameter()
                    {
                        DayNightChange = currentDayNightChangeMode = ControlCameraParameter.DayNightChangeMode.Auto
                    };
                }
            }
            else if (Control_RadioButton_DayMode.IsChecked.GetValueOrDefault() && Control_RadioButton_DayMode.IsChecked.HasValue)
            {
                // Day sends DayNight Off and change mode Manual, each only if it differs. For
                // example, from Auto with night On both are sent; from Manual with Off the
                // parameter stays null and nothing is sent.
                if (currentNightMode != ControlCameraParameter.OnOff.Off)
                {
                    controlCameraParameter = new ControlCameraParameter()
                    {
                        DayNight = currentNightMode = ControlCameraParameter.OnOff.Off
                    };
                }
                if (currentDayNightChangeMode != ControlCameraParameter.DayNightChangeMode.Manual)
                {
                    if (controlCameraParameter == null) controlCameraParameter = new ControlCameraParameter();
                    controlCameraParameter.DayNightChange = currentDayNightChangeMode = ControlCameraParameter.DayNightChangeMode.Manual;
                }
            }
            else
            {
                // Reached when the Night button is checked, so night mode is On and the change
                // mode is Manual.
                if (currentNightMode != ControlCameraParameter.OnOff.On)
                {
                    controlCameraParameter = new ControlCameraParameter()
                    {
                        DayNight = currentNightMode = ControlCameraParameter.OnOff.On
                    };
                }
                if (currentDayNightChangeMode != ControlCameraParameter.DayNightChangeMode.Manual)
                {
                    if (controlCameraParameter == null) controlCameraParameter = new ControlCameraParameter();
                    controlCameraParameter.DayNightChange = currentDayNightChangeMode = ControlCameraParameter.DayNightChangeMode.Manual;
                }
            }

            // A request goes out only when the delegate is set, control right is held and at least
            // one value changed.
            if (ControlCamera != null && isControlRight && controlCameraParameter != null)
            {
                ControlCamera(false, controlCameraParameter);
            }
        }

        /// <summary>
        /// Handles when the day and night focus adjust control opening button pressed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">E</param>
        /// <remarks>1. The control starts the window, it is necessary to register in the window.</remarks>
        private void Control_ToggleButton_DayNightFocusSetting_Click(object sender, RoutedEventArgs e)
        {
            if (OpenCloseDayNightFocusControl != null)
            {
                OpenCloseDayNightFocusControl(Control_ToggleButton_DayNightFocusSetting.IsChecked.Value, clickPoint);
            }
        }

        /// <summary>
        /// Handles when the day and night focus adjust control opening button left mouse button up
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">E</param>
        private void Control_ToggleButton_DayNightFocusSetting_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Records the mouse-up point relative to MainPage; when the main window does not host
            // a MainPage, clickPoint keeps its previous value.
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.Content is MainPage)
            {
                clickPoint = e.GetPosition(Application.Current.MainWindow.Content as MainPage);
            }
        }

        /// <summary>
        /// Handles when the day and night mode button position lid left mouse button up
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">E</param>
        private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The rectangle is visible only while the mode buttons are disabled, and a click on it
            // passes a null parameter to ControlCamera.
            if (ControlCamera != null)
            {
                ControlCamera(false, null);
            }
        }

        #endregion
    }
}
