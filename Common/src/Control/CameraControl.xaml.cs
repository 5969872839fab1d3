using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// The pan-tilt(-zoom) camera panel: direction buttons that move the camera while pressed,
    /// zoom buttons and the mouse wheel, the backlight and control right buttons, the screen lock
    /// and the screen size (480x270 or 960x540), and the camera settings (AdminControl) in a
    /// floating window. Controls are sent only while this client holds the control right.
    /// </summary>
    public partial class CameraControl : UserControl
    {
        public delegate void ScreenLockDelegate(bool isLock);
        public delegate void ScreenResizeDelegate(int width, int height);
        public delegate bool ChangeSessionDelegate(ControlSessionParameter controlSessionParam);

        /// <summary>Sends a camera control; nothing is sent while it is null.</summary>
        public VideoControl.ControlCameraDelegate CtrlCamera;
        /// <summary>Told when the screen lock button changes.</summary>
        public ScreenLockDelegate ScreenLock;
        /// <summary>Told the new screen size.</summary>
        public ScreenResizeDelegate ScreenResize;
        /// <summary>Asks for the session of the new screen size (VidType holds the size); ChangeSessionCompleted answers.</summary>
        public ChangeSessionDelegate ChangeSession;

        /// <summary>Share of the zoom range that one wheel notch moves.</summary>
        private const int ZOOM_WHEEL_STEPS = 20;

        private static readonly string[] cameraInfoParameters = new string[] { "s.control", "c.1.zoom", "c.1.zoom.limit.min", "c.1.zoom.limit.max" };
        private static readonly Type[] cameraInfoParametersType = new Type[] { typeof(string), typeof(int), typeof(int), typeof(int) };

        /// <summary>Built once and reused: closing the window only hides it.</summary>
        private FloatingWindow adminControlWindow = new FloatingWindow();
        private AdminControl adminControl = new AdminControl();
        /// <summary>NaN: the window opens at its own place.</summary>
        private Point adminControlWindowOpenPoint = new Point(double.NaN, double.NaN);

        private bool isControlRight = false;
        private bool isDirectionMoving = false;
        private bool isLargeScreen = false;
        private int zoom = int.MinValue;
        private int zoomMin = int.MinValue;
        private int zoomMax = int.MinValue;

        public CameraControl()
        {
            InitializeComponent();
            Control_CommonControl_BacklightRevisionCtrl.ControlBacklightRevision = ControlCamera;
            adminControl.ControlCamera = ControlCamera;
            adminControlWindow.Title = TryFindResource("CameraControl_AdminControlWindowTitle") as string;
            adminControlWindow.IsResizableHeight = true;
            adminControlWindow.Content = adminControl;
            adminControlWindow.Closed += AdminControlWindow_Closed;
            // The floating window pauses its resizing while a list of the AdminControl is open.
            adminControl.ChangeComboBoxDropDownState = adminControlWindow.PauseResizingEvents;
        }

        public ControlRightControl.ClaimCameraControlRightDelegate ClaimControlRight
        {
            get { return Control_CommonControl_ControlRightCtrl.ClaimControlRight; }
            set { Control_CommonControl_ControlRightCtrl.ClaimControlRight = value; }
        }

        public ControlRightControl.YieldCameraControlRightDelegate YieldControlRight
        {
            get { return Control_CommonControl_ControlRightCtrl.YieldControlRight; }
            set { Control_CommonControl_ControlRightCtrl.YieldControlRight = value; }
        }

        /// <summary>Pan-tilt cameras (no Contorol bit) have no zoom buttons and no focus setting.</summary>
        public ConnectionData.CameraType CamType
        {
            set
            {
                Control_StackPanel_ZoomButtons.Visibility = ((value & ConnectionData.CameraType.Contorol) != 0) ? Visibility.Visible : Visibility.Collapsed;
                adminControl.CamType = value;
            }
        }

        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] lastCameraOperator;
            object[] values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out lastCameraOperator);
            if (values[0] != null)
            {
                isControlRight = ((string)values[0]).Contains("enabled");
            }
            zoom = (values[1] != null) ? (int)values[1] : zoom;
            zoomMin = (values[2] != null) ? (int)values[2] : zoomMin;
            zoomMax = (values[3] != null) ? (int)values[3] : zoomMax;

            Control_CommonControl_ControlRightCtrl.CameraInformationCompleted(cameraInfo);
            Control_CommonControl_BacklightRevisionCtrl.CameraInformationCompleted(cameraInfo);
            adminControl.CameraInformationCompleted(cameraInfo);
        }

        /// <summary>The session of the new screen size is open: the size button works again.</summary>
        public void ChangeSessionCompleted(SessionInformation sessionInfo)
        {
            Dispatcher.Invoke(new Action(() => Control_Button_ScreenResize.IsEnabled = true));
        }

        /// <summary>The mouse wheel zooms (hooked to the video's wheel too).</summary>
        public void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((Control_StackPanel_ZoomButtons.Visibility == Visibility.Visible) && (zoom != int.MinValue) && (zoomMin != int.MinValue) && (zoomMax != int.MinValue))
            {
                // Wheel up is tele: a smaller view angle.
                int step = Math.Max(1, (zoomMax - zoomMin) / ZOOM_WHEEL_STEPS) * Math.Sign(e.Delta);
                zoom = Math.Min(Math.Max(zoom - step, zoomMin), zoomMax);
                ControlCamera(false, new ControlCameraParameter() { Zoom = zoom.ToString(CultureInfo.InvariantCulture) });
            }
            // Handled always, so that the page never scrolls under the video.
            e.Handled = true;
        }

        public void CloseAdminControl()
        {
            adminControlWindow.Close();
        }

        /// <summary>Places the settings window beside its button once the layout is done, and opens it when <paramref name="isOpen"/>.</summary>
        public void SetAdminControlFirstStatus(bool isOpen)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                // The window's right edge goes under the settings button's right edge, its top at
                // the button's bottom.
                Point corner = Control_ToggleButton_CameraSettingCtrl.TranslatePoint(
                    new Point(Control_ToggleButton_CameraSettingCtrl.ActualWidth, Control_ToggleButton_CameraSettingCtrl.ActualHeight), this);
                adminControlWindowOpenPoint = new Point((int)Math.Max(0, corner.X - adminControl.TotalWidth), (int)corner.Y);
                Control_ToggleButton_CameraSettingCtrl.IsChecked = isOpen;
                if (isOpen)
                {
                    adminControlWindow.Open(adminControlWindowOpenPoint);
                }
            }));
        }

        private bool ControlCamera(bool isSync, ControlCameraParameter controlCameraParam)
        {
            if (isControlRight && (CtrlCamera != null) && (controlCameraParam != null))
            {
                return CtrlCamera(isSync, controlCameraParam);
            }
            return false;
        }

        /// <summary>Starts the move of the button's direction (its Uid).</summary>
        private void DirectionButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string direction = ((Button)sender).Uid;
            ControlCameraParameter param = new ControlCameraParameter();
            if ((direction == "Tele") || (direction == "Wide"))
            {
                param.Zoom = direction;
            }
            else
            {
                param.Pan = (direction.EndsWith("Left") ? ControlCameraParameter.DirectionPanList.LEFT
                    : direction.EndsWith("Right") ? ControlCameraParameter.DirectionPanList.RIGHT : ControlCameraParameter.DirectionPanList.STOP).ToString();
                param.Tilt = (direction.StartsWith("Up") ? ControlCameraParameter.DirectionTiltList.UP
                    : direction.StartsWith("Down") ? ControlCameraParameter.DirectionTiltList.DOWN : ControlCameraParameter.DirectionTiltList.STOP).ToString();
            }
            isDirectionMoving = ControlCamera(false, param);
        }

        /// <summary>Stops the move when the button is released or the mouse leaves it.</summary>
        private void DirectionButton_Released(object sender, MouseEventArgs e)
        {
            if (!isDirectionMoving)
            {
                return;
            }
            isDirectionMoving = false;
            ControlCamera(false, new ControlCameraParameter()
            {
                Pan = ControlCameraParameter.DirectionPanList.STOP.ToString(),
                Tilt = ControlCameraParameter.DirectionTiltList.STOP.ToString(),
                Zoom = ControlCameraParameter.DirectionZoomList.Stop.ToString(),
            });
        }

        private void Control_ToggleButton_ScreenLock_Click(object sender, RoutedEventArgs e)
        {
            if (ScreenLock != null)
            {
                ScreenLock(Control_ToggleButton_ScreenLock.IsChecked == true);
            }
        }

        /// <summary>Switches between 480x270 and 960x540 and asks for the session of that size.</summary>
        private void Control_Button_ScreenResize_Click(object sender, RoutedEventArgs e)
        {
            isLargeScreen = !isLargeScreen;
            int width = isLargeScreen ? 960 : 480;
            int height = isLargeScreen ? 540 : 270;
            if (ScreenResize != null)
            {
                ScreenResize(width, height);
            }
            if (ChangeSession != null)
            {
                Control_Button_ScreenResize.IsEnabled = !ChangeSession(new ControlSessionParameter() { VidType = new VideoType() { Width = width, Height = height } });
            }
            // The settings window follows its button.
            SetAdminControlFirstStatus(adminControlWindow.IsOpen);
        }

        private void Control_ToggleButton_CameraSettingCtrl_Click(object sender, RoutedEventArgs e)
        {
            if (Control_ToggleButton_CameraSettingCtrl.IsChecked == true)
            {
                if (double.IsNaN(adminControlWindowOpenPoint.X))
                {
                    adminControlWindow.Open();
                }
                else
                {
                    adminControlWindow.Open(adminControlWindowOpenPoint);
                }
            }
            else
            {
                adminControlWindow.Close();
            }
        }

        private void AdminControlWindow_Closed()
        {
            Control_ToggleButton_CameraSettingCtrl.IsChecked = false;
        }
    }
}
