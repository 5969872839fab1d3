/*
 * A WPF user control that turns mouse presses on pan/tilt, zoom and home buttons into
 * ControlCameraParameter commands and sends them through the host-supplied ControlCamera delegate.
 * CameraInformationCompleted fills currentCameraInformation from camera replies. SetControlEnable
 * then enables the buttons and shows or hides the overlay rectangles, depending on whether the
 * control right is held and on the zoom limits. The current pan/tilt direction, zoom direction and
 * zoom speed are remembered so that a command is sent only when it changes. The speed mode
 * checkbox and the pan/tilt and zoom speed radio buttons are loaded from the registry in the
 * constructor and written back whenever they change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Selnevel.AdminTool.AdminViewer.Tool;
using static Selnevel.AdminTool.AdminViewer.Tool.PTZStateByMovement;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// PTZControl.xaml の相互作用ロジック
    /// </summary>
    public partial class PTZControl : AdminControlBase
    {
        //Define enums
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Each value is an index into cameraInfoParameters and cameraInfoParametersType, and
            /// CameraInformationCompleted casts each array index back to this enum. The order here
            /// must therefore match those two arrays entry for entry.
            /// </summary>
            ControlRight = 0,
            PanMovableLimitMin,
            PanMovableLimitMax,
            TiltMovableLimitMin,
            TiltMovableLimitMax,
            ZoomMovableLimitMin,
            ZoomMovableLimitMax,
            PanSpeedModeDir,
            TiltSpeedModeDir,
        }
        /// <summary>
        /// Names are parsed case-insensitively from each pan/tilt button's Uid, so every button Uid
        /// must be one of these names. An unknown Uid makes Enum.Parse throw. Stop also catches any
        /// value not handled in DoControlCameraDirection's switch.
        /// </summary>
        private enum PanTiltState
        {
            Stop = 0,
            UpLeft,
            Up,
            UpRight,
            Left,
            Right,
            DownLeft,
            Down,
            DownRight,
        }

        /// <summary>
        /// Fast (7) and Slow (0) are the values sent as ZoomSpeedDirection and compared against the
        /// camera's reply. None (-1) means no speed has been sent yet, and it is also the "no zoom
        /// speed" value that ControlCameraCompleted ignores.
        /// </summary>
        private enum ZoomDirectionSpeedList
        {
            None = -1,
            Fast = 7,
            Slow = 0,
        }

        /// <summary>
        /// Absolute pan speeds, used when the speed mode is EVERY_OPERATION_GRADE. None (-1) is
        /// written for the pan speed whenever the pan axis is stopped.
        /// </summary>
        private enum PanDirectionSpeedList
        {
            None = -1,
            Fast = 12000,
            Normal = 7000,
            Slow = 1000,
        }

        /// <summary>
        /// Absolute tilt speeds for EVERY_OPERATION_GRADE mode. Normal here is 7500, unlike pan's
        /// 7000. None (-1) is written when the tilt axis is stopped.
        /// </summary>
        private enum TiltDirectionSpeedList
        {
            None = -1,
            Fast = 12000,
            Normal = 7500,
            Slow = 3000,
        }
        /// <summary>
        /// Pan speeds used instead of the absolute ones when the speed mode is
        /// PROPORTIONALLY_ANGLE. None (-1) clears the value for a stopped axis.
        /// </summary>
        private enum PanDirectionProportionallyAngleSpeedList
        {
            None = -1,
            Fast = 200,
            Normal = 100,
            Slow = 50,
        }

        private enum TiltDirectionProportionallyAngleSpeedList
        {
            None = -1,
            Fast = 200,
            Normal = 100,
            Slow = 50,
        }

        /// <summary>
        /// Delegate for change SSPTZControlState
        /// </summary>
        /// <param name="isControl">Controled by other controls.</param>
        public delegate void ChangeSSPTZControlStateDelegate(bool isControl);

        /// <summary>
        /// Every camera command goes through this host delegate. DoControlCamera passes isSync true
        /// for button direction commands, and false for the home position and zoom speed commands.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;
        /// <summary>
        /// Raised with true while a pan/tilt or zoom movement is running and with false when it
        /// stops, so the host can block other control sources meanwhile.
        /// </summary>
        public ChangeSSPTZControlStateDelegate ChangeSSPTZControlState;

        #region -- CameraPTZ current information --
        /// <summary>
        /// Replaced with a fresh instance in CloseCameraProcess, and filled field by field as
        /// camera replies arrive.
        /// </summary>
        private CurrentCameraInformation currentCameraInformation = new CurrentCameraInformation();
        /// <summary>
        /// Pan/tilt counts as available only when both maximum limits have been received.
        /// int.MinValue is the value that marks a limit as not received, matching the check in
        /// Control_Button_Home_Click.
        /// </summary>
        private bool isEnabledPT
        {
            get
            {
                return ((currentCameraInformation.PanMovableLimitMax == int.MinValue) ||
                        (currentCameraInformation.TiltMovableLimitMax == int.MinValue)) ? false : true;
            }
        }
        #endregion

        #region -- Start down/Get button's direction --
        /// <summary>
        /// Last pan/tilt direction sent. DoControlCameraDirection skips a request equal to this, so
        /// a mouse-up followed by a mouse-leave produces only one stop command.
        /// </summary>
        private PanTiltState currentPanTiltState = PanTiltState.Stop;
        /// <summary>
        /// Last zoom direction sent, used the same way to suppress repeated zoom commands.
        /// </summary>
        private ControlCameraParameter.DirectionZoomList currentZoomState = ControlCameraParameter.DirectionZoomList.Stop;
        /// <summary>
        /// Last zoom speed sent. None means nothing has been sent since construction or since
        /// CloseCameraProcess, so the next DoControlCameraZoomSpeedDirection call always sends.
        /// </summary>
        private ZoomDirectionSpeedList currentZoomSpeed = ZoomDirectionSpeedList.None;
        /// <summary>
        /// Set by ControlCameraCompleted when the camera's zoom speed differs from the selected
        /// radio button. Once set, every zoom direction command also carries the selected speed.
        /// Only CloseCameraProcess clears it.
        /// </summary>
        private bool isExtZSpeedChanged = false;   // for display after operation end at extended zoom setting.
        #endregion

        #region -- Speed mode ---
        /// <summary>
        /// Told whether pan/tilt speed is proportional to angle.
        /// ChangePanTiltSpeedModeByCameraInformation calls this delegate without a null check, so
        /// it must be assigned before camera information arrives.
        /// </summary>
        public MainPage.ChangeOperationSpeedModeDelegate ChangeOperationSpeedMode;
        /// <summary>
        /// Registry DWord value name: 0 means proportional-to-angle mode, and any other int means
        /// the every-operation-grade mode.
        /// </summary>
        private readonly string PT_SPEED_MODE_KEY_NAME = "PanTiltSpeedMode";
        /// <summary>
        /// The pan flag and the tilt flag are set when their speed mode entries arrive in
        /// CameraInformationCompleted. IsInitializedMode is true only once both are set.
        /// </summary>
        private bool __IsinitializedModePan = false;
        private bool __IsinitializedModeTilt = false;

        #endregion

        #region -- camera information --
        /// <summary>
        /// Receives the selected pan/tilt speed grade whenever a pan/tilt speed radio button is
        /// checked.
        /// </summary>
        public MainPage.ChangeOperationPTSpeedDelegate ChangeOperationPTSpeed;
        /// <summary>
        /// Receives the selected zoom speed grade whenever a zoom speed radio button is checked.
        /// </summary>
        public MainPage.ChangeOperationZoomSpeedDelegate ChangeOperationZoomSpeed;

        /// <summary>
        /// Camera parameter names requested in CameraInformationCompleted. Their positions must
        /// match the CameraInfoParameter values.
        /// </summary>
        private string[] cameraInfoParameters = new string[] {"s.control","c.1.pan.limit.min","c.1.pan.limit.max",
                                                              "c.1.tilt.limit.min","c.1.tilt.limit.max",
                                                              "c.1.zoom.limit.min","c.1.zoom.limit.max",
                                                              "c.1.pan.speed.mode.dir","c.1.tilt.speed.mode.dir"};
        /// <summary>
        /// Expected type of each requested value, at the same positions. CameraInformationCompleted
        /// casts each entry to string or int according to this array, so a mismatch here makes that
        /// cast throw.
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[] { typeof(String), typeof(int), typeof(int),
                                                               typeof(int), typeof(int),
                                                               typeof(int), typeof(int),
                                                               typeof(String), typeof(String) };
        #endregion

        /// <summary>
        /// Constructer of Pan/Tilt Zoom control
        /// </summary>
        /// <remarks> Load setting information.</remarks>
        public PTZControl()
        {
            // Must run first, because the load methods below set the checkbox and radio buttons
            // that it creates.
            InitializeComponent();

            // Returns true when no int value is stored. In that case the checkbox was defaulted to
            // proportional mode, and that default is written back here.
            Boolean isNeedSaveSpeedMode = LoadSpeedModeFromRegistry();
            if (isNeedSaveSpeedMode)
            {
                SaveSpeedModeToRegistry(true);
            }
            // A missing or unknown grade falls back to Normal for pan/tilt and to Fast for zoom.
            LoadPanTiltSpeedGradeFromRegistry();
            LoadZoomSpeedGradeFromRegistry();
        }

        /// <summary>
        /// Registry value names for the two speed grades. They store the int values of
        /// PanTiltSpeedList and ZoomSpeedList.
        /// </summary>
        private readonly string PT_SPEED_GRADE_KEY_NAME = "PanTiltSpeedGrade";
        private readonly string Z_SPEED_GRADE_KEY_NAME = "ZoomSpeedGrade";

        #region -- Camera Information --

        /// <summary>
        /// True only when both the pan and the tilt speed mode have been received. The setter sets
        /// or clears both flags together.
        /// </summary>
        public bool IsInitializedMode
        {
            get { return __IsinitializedModePan && __IsinitializedModeTilt; }
            set
            {
                __IsinitializedModePan = value;
                __IsinitializedModeTilt = value;
            }
        }


        /// <summary>
        /// Change control setting when camera is closed.
        /// </summary>
        public void CloseCameraProcess()
        {
            // Every remembered state is reset so that the next camera's first commands are not
            // suppressed by the "unchanged, skip" checks.
            currentCameraInformation = new CurrentCameraInformation();
            currentPanTiltState = PanTiltState.Stop;
            currentZoomState = ControlCameraParameter.DirectionZoomList.Stop;
            currentZoomSpeed = ZoomDirectionSpeedList.None;
            isExtZSpeedChanged = false;

            // This touches UI elements directly, without the Dispatcher, so CloseCameraProcess has
            // to be called on the UI thread.
            SetControlEnable();
        }

        /// <summary>
        /// Set avalibillity of control.
        /// </summary>
        /// <param name="isControl">Controled by other controls.</param>
        public void ChangePTZControlStateInJoystick(bool isControl)
        {
            // Dispatcher.Invoke lets this be called from any thread. The whole control is disabled
            // while another control source is operating the camera.
            this.Dispatcher.Invoke(() =>
            {
                this.IsEnabled = !isControl;
            });
        }

        /// <summary>
        /// Set avalibillity of tilt/pan and zoom control.
        /// </summary>
        /// <param name="cameraInfo">Camera Infomation.</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOperator;
            // The returned array lines up with cameraInfoParameters, one entry per name. Entries
            // the camera did not report are null.
            object[] csInfos = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out cameraOperator);

            // Only the control right, the maximum pan/tilt limits and the zoom limits request a
            // refresh. Receiving only minimum pan/tilt limits or speed modes leaves the enabled
            // state untouched.
            bool isRefresh = false;
            for (int i = 0; i < csInfos.Length; i++)
            {
                // Null entries are skipped, so values received earlier stay in
                // currentCameraInformation.
                if (csInfos[i] != null)
                {
                    switch ((CameraInfoParameter)i)
                    {
                        case CameraInfoParameter.ControlRight:
                            // The control right counts as held when the returned string contains
                            // "enabled" anywhere.
                            currentCameraInformation.IsControlRight = ((String)csInfos[i]).Contains("enabled");
                            isRefresh = true;
                            break;
                        case CameraInfoParameter.PanMovableLimitMin:
                            currentCameraInformation.PanMovableLimitMin = (int)csInfos[i];
                            break;
                        case CameraInfoParameter.PanMovableLimitMax:
                            currentCameraInformation.PanMovableLimitMax = (int)csInfos[i];
                            isRefresh = true;
                            break;
                        case CameraInfoParameter.TiltMovableLimitMin:
                            currentCameraInformation.TiltMovableLimitMin = (int)csInfos[i];
                            break;
                        case CameraInfoParameter.TiltMovableLimitMax:
                            currentCameraInformation.TiltMovableLimitMax = (int)csInfos[i];
                            isRefresh = true;
                            break;
                        case CameraInfoParameter.ZoomMovableLimitMin:
                            currentCameraInformation.ZoomMovableLimitMin = (int)csInfos[i];
                            isRefresh = true;
                            break;
                        case CameraInfoParameter.ZoomMovableLimitMax:
                            currentCameraInformation.ZoomMovableLimitMax = (int)csInfos[i];
                            isRefresh = true;
                            break;
                        case CameraInfoParameter.PanSpeedModeDir:
                            // Pan and tilt entries both drive the same checkbox, so when both
                            // arrive the tilt value, processed later, decides the final state. The
                            // flag is set only after the call. During the first delivery
                            // IsInitializedMode is therefore still false inside the call, and the
                            // checkbox enable in the EVERY_OPERATION_GRADE branch takes effect
                            // only on a later delivery.
                            ChangePanTiltSpeedModeByCameraInformation((String)csInfos[i]);
                            __IsinitializedModePan = true;
                            break;
                        case CameraInfoParameter.TiltSpeedModeDir:
                            ChangePanTiltSpeedModeByCameraInformation((String)csInfos[i]);
                            __IsinitializedModeTilt = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            if (isRefresh)
            {
                // Camera information may arrive off the UI thread, so the UI update is marshalled
                // to the Dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    SetControlEnable();
                });
            }
        }

        /// <summary>
        /// Processes when control camera completed.
        /// </summary>
        /// <param name="controlCameraParameter">The definitiive data for controling camera.</param>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            // Replies with no parameter, or with no zoom speed (-1), say nothing about the zoom
            // speed and are ignored.
            if ((null != controlCameraParameter) && ((int)ZoomDirectionSpeedList.None != controlCameraParameter.ZoomSpeedDirection))
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Example: Fast is selected but the camera reports 3 instead of 7, so the flag
                    // is set and the next zoom press also sends 7. A match never clears an
                    // already-set flag.
                    if (((true == Control_RadioButton_ZoomFast.IsChecked) && ((int)ZoomDirectionSpeedList.Fast != controlCameraParameter.ZoomSpeedDirection)) ||
                        ((true == Control_RadioButton_ZoomSlow.IsChecked) && ((int)ZoomDirectionSpeedList.Slow != controlCameraParameter.ZoomSpeedDirection)))
                    {
                        isExtZSpeedChanged = true;
                    }
                });
            }
        }

        /// <summary>
        /// Set avalibillity of pan/ tilt zoom  control.
        /// </summary>
        private void SetControlEnable()
        {
            // All pan/tilt, zoom and speed-mode inputs are enabled exactly when the control right
            // is held.
            Control_StackPanel_PanTiltButtons.IsEnabled =
                Control_StackPanel_PanTiltSpeedButtons.IsEnabled = Control_Button_Tele.IsEnabled =
                Control_Button_Wide.IsEnabled = Control_StackPanel_ZoomSpeedButtons.IsEnabled = 
                Control_StackPanel_PanTiltSpeedMode.IsEnabled =
                currentCameraInformation.IsControlRight;

            // The overlay rectangles appear when the control right is missing. They catch
            // mouse-ups on disabled buttons, which Control_Rectangle_PreviewMouseLeftButtonUp
            // handles.
            Control_Rectangle_PanTiltButtons.Visibility = Control_Rectangle_PanTiltSpeedButtons.Visibility =
                Control_Rectangle_Tele.Visibility = Control_Rectangle_Wide.Visibility =  Control_Rectangle_ZoomSpeedButtons.Visibility =
                currentCameraInformation.IsControlRight ? Visibility.Collapsed : Visibility.Visible;

            // The assignment inside the condition enables the zoom panel only when the zoom limits
            // differ; after a reset both limits hold the same default value. The current zoom
            // speed is pushed only when the panel is enabled and the control right is also held.
            if ((Control_StackPanel_ZoomControl.IsEnabled = (currentCameraInformation.ZoomMovableLimitMin != currentCameraInformation.ZoomMovableLimitMax))
                && currentCameraInformation.IsControlRight)
            {
                DoControlCameraZoomSpeedDirection();
            }
        }
        #endregion -- Camera Information --

        #region -- Tilt/Pan Control --

        /// <summary>
        /// Processes when pan/tilt button's mouse down event occurs.
        /// </summary>
        /// <param name="sender">Event's Sender.</param>
        /// <param name="e">Mouse information.</param>
        private void Control_Button_PanTilt_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Button)
            {
                // The button's Uid is parsed ignoring case into a direction. A repeat of the
                // current direction is dropped inside DoControlCameraDirection.
                DoControlCameraDirection((PanTiltState)Enum.Parse(typeof(PanTiltState), ((Button)sender).Uid,true));
            }
        }

        /// <summary>
        /// Releasing the button stops pan/tilt movement.
        /// </summary>
        private void Control_Button_PanTilt_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DoControlCameraDirection(PanTiltState.Stop);
        }

        /// <summary>
        /// Leaving the button also stops movement, covering a release made outside the button.
        /// </summary>
        private void Control_Button_PanTilt_MouseLeave(object sender, MouseEventArgs e)
        {
            DoControlCameraDirection(PanTiltState.Stop);
        }

        /// <summary>
        /// Control camera to move to home position.
        /// </summary>
        /// <param name="sender">Event's Sender.</param>
        /// <param name="e">Mouse information.</param>
        private void Control_Button_Home_Click(object sender, RoutedEventArgs e)
        {
            // With all four limits known, the home position is the midpoint of each range, using
            // integer division. Example: tilt limits -9000 and 1000 give (-8000)/2 = -4000, and
            // pan limits -17000 and 17000 give 0.
            if ((currentCameraInformation.PanMovableLimitMin != int.MinValue) && (currentCameraInformation.PanMovableLimitMax != int.MinValue) &&
                (currentCameraInformation.TiltMovableLimitMin != int.MinValue) && (currentCameraInformation.TiltMovableLimitMax != int.MinValue))
            {
                // Sent asynchronously (isSync false). Like every command, it goes out only when
                // the control right is held.
                DoControlCamera(false ,new ControlCameraParameter
                {
                    Pan = ((currentCameraInformation.PanMovableLimitMin + currentCameraInformation.PanMovableLimitMax) / 2).ToString(),
                    Tilt = ((currentCameraInformation.TiltMovableLimitMin + currentCameraInformation.TiltMovableLimitMax) / 2).ToString(),
                });
            }
            else
            {
                // If any limit is missing, pan 0 and tilt 0 are used instead.
                DoControlCamera(false, new ControlCameraParameter
                {
                    Pan = "0",
                    Tilt = "0",
                });
            }
        }

        #endregion -- Tilt/Pan Control --

        #region -- Zoom Control --

        /// <summary>
        /// Processes when zoom button's click event occurs.
        /// </summary>
        /// <param name="sender">Event's Sender.</param>
        /// <param name="e">Mouse information.</param>
        private void Control_Button_Zoom_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Button)
            {
                // The zoom button's Uid must be a DirectionZoomList name, matched ignoring case,
                // or Enum.Parse throws.
                DoControlCameraDirection((ControlCameraParameter.DirectionZoomList)Enum.Parse(typeof(ControlCameraParameter.DirectionZoomList), ((Button)sender).Uid, true));
            }
        }

        /// <summary>
        /// Releasing or leaving a zoom button sends Stop, and only if the zoom is not already
        /// stopped.
        /// </summary>
        private void Control_Button_Zoom_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DoControlCameraDirection(ControlCameraParameter.DirectionZoomList.Stop);
        }

        private void Control_Button_Zoom_MouseLeave(object sender, MouseEventArgs e)
        {
            DoControlCameraDirection(ControlCameraParameter.DirectionZoomList.Stop);
        }

        #endregion -- Zoom Control --

        #region -- ZoomSpeed Control --

        /// <summary>
        /// Control zoom speed.
        /// </summary>
        /// <param name="sender">Radio button click.</param>
        /// <param name="e">Routed action event data.</param>
        private void Control_RadioButton_ZoomSpeed_Click(object sender, RoutedEventArgs e)
        {
            // A speed change is sent at once. DoControlCameraZoomSpeedDirection drops it when it
            // equals the speed last sent.
            DoControlCameraZoomSpeedDirection();
        }

        #region -- Do control camera --

        /// <summary>
        /// Control camera according to tilt and pan button pressed.
        /// </summary>
        /// <param name="ptState">Pan and tilt button direction.</param>
        private bool DoControlCameraDirection(PanTiltState ptState)
        {
            // An unchanged direction returns false without sending anything.
            if (currentPanTiltState != ptState)
            {
                // The new state is recorded before sending. If DoControlCamera then declines (no
                // control right), a repeat of the same direction is still suppressed until the
                // direction changes.
                currentPanTiltState = ptState;

                // Proportional mode is used only when the checkbox is both checked and enabled;
                // otherwise the every-operation-grade mode is used.
                string PanTiltSpeedMode = ((Boolean)(Control_CheckBox_PTSpeedProportionallyAngle.IsChecked)
                                              && Control_CheckBox_PTSpeedProportionallyAngle.IsEnabled) ?
                                              (ControlCameraParameter.PanTiltSpeedMode.PROPORTIONALLY_ANGLE).ToString() :
                                              (ControlCameraParameter.PanTiltSpeedMode.EVERY_OPERATION_GRADE).ToString();

                ControlCameraParameter controlCameraParameter = new ControlCameraParameter();

                bool isStop = false;
                // Maps the pressed direction to pan and tilt directions. A speed mode is set only
                // for the axes that move, so Up sets only TiltSpeedModeDirection.
                switch (ptState)
                {
                    case PanTiltState.Up: //up
                        controlCameraParameter.Pan = (ControlCameraParameter.DirectionPanList.STOP).ToString();
                        controlCameraParameter.Tilt = (ControlCameraParameter.DirectionTiltList.UP).ToString();
                        controlCameraParameter.TiltSpeedModeDirection = PanTiltSpeedMode;
                        break;
                    case PanTiltState.Down: //down
                        controlCameraParameter.Pan = (ControlCameraParameter.DirectionPanList.STOP).ToString();
                        controlCameraParameter.Tilt = (ControlCameraParameter.DirectionTiltList.DOWN).ToString();
                        controlCameraParameter.TiltSpeedModeDirection = PanTiltSpeedMode;
                        break;
                    case PanTiltState.Left: //left
                        controlCameraParameter.Pan = (ControlCameraParameter.DirectionPanList.LEFT).ToString();
                        controlCameraParameter.Tilt = (ControlCameraParameter.DirectionTiltList.STOP).ToString();
                        controlCameraParameter.PanSpeedModeDirection = PanTiltSpeedMode;
                        break;
                    case PanTiltState.Right: //right
                        controlCameraParameter.Pan = (ControlCameraParameter.DirectionPanList.RIGHT).ToString();
                        controlCameraParameter.Tilt = (ControlCameraParameter.DirectionTiltList.STOP).ToString();
                        controlCameraParameter.PanSpeedModeDirection = PanTiltSpeedMode;
                        break;
                    case PanTiltState.UpLeft: //upper left
                        controlCameraParameter.Pan = (ControlCameraParameter.DirectionPanList.LEFT).ToString();
                        controlCameraParameter.Tilt = (ControlCameraParameter.DirectionTiltList.UP).ToString();
                        controlCameraParameter.PanSpeedModeDirection = PanTiltSpeedMode;
                        controlCameraParameter.TiltSpeedModeDirection = PanTiltSpeedMode;
                        break;
                    case PanTiltState.UpRight: //upper right
                        controlCameraParameter.Pan = (ControlCameraParameter.DirectionPanList.RIGHT).ToString();
                        controlCameraParameter.Tilt = (ControlCameraParameter.DirectionTiltList.UP).ToString();
                        controlCameraParameter.PanSpeedModeDirection = PanTiltSpeedMode;
                        controlCameraParameter.TiltSpeedModeDirection = PanTiltSpeedMode;
                        break;
                    case PanTiltState.DownLeft: //downer left
                        controlCameraParameter.Pan = (ControlCameraParameter.DirectionPanList.LEFT).ToString();
                        controlCameraParameter.Tilt = (ControlCameraParameter.DirectionTiltList.DOWN).ToString();
                        controlCameraParameter.PanSpeedModeDirection = PanTiltSpeedMode;
                        controlCameraParameter.TiltSpeedModeDirection = PanTiltSpeedMode;
                        break;
                    case PanTiltState.DownRight: //downer right
                        controlCameraParameter.Pan = (ControlCameraParameter.DirectionPanList.RIGHT).ToString();
                        controlCameraParameter.Tilt = (ControlCameraParameter.DirectionTiltList.DOWN).ToString();
                        controlCameraParameter.PanSpeedModeDirection = PanTiltSpeedMode;
                        controlCameraParameter.TiltSpeedModeDirection = PanTiltSpeedMode;
                        break;
                    // Stop and any unlisted value halt both axes and mark the command as a stop
                    // for ChangeSSPTZControlState.
                    default: // stop
                        controlCameraParameter.Pan = (ControlCameraParameter.DirectionPanList.STOP).ToString();
                        controlCameraParameter.Tilt = (ControlCameraParameter.DirectionTiltList.STOP).ToString();
                        isStop = true;
                        break;
                }

                // The selected grade fills either the absolute speeds or the proportional speeds,
                // depending on the mode. Example: Normal in every-operation-grade mode gives pan
                // 7000 and tilt 7500. When neither Fast nor Normal is checked, Slow is used.
                if (true == Control_RadioButton_PTFast.IsChecked)
                {
                    if (((ControlCameraParameter.PanTiltSpeedMode.EVERY_OPERATION_GRADE).ToString()).Equals(PanTiltSpeedMode))
                    {
                        controlCameraParameter.PanSpeedDirection = (int)PanDirectionSpeedList.Fast;
                        controlCameraParameter.TiltSpeedDirection = (int)TiltDirectionSpeedList.Fast;
                    }
                    else
                    {
                        controlCameraParameter.PanSpeedDirectionProportionalToAngle = (int)PanDirectionProportionallyAngleSpeedList.Fast;
                        controlCameraParameter.TiltSpeedDirectionProportionalToAngle = (int)TiltDirectionProportionallyAngleSpeedList.Fast;
                    }
                }
                else if (true == Control_RadioButton_PTNormal.IsChecked)
                {
                    if (((ControlCameraParameter.PanTiltSpeedMode.EVERY_OPERATION_GRADE).ToString()).Equals(PanTiltSpeedMode))
                    {
                        controlCameraParameter.PanSpeedDirection = (int)PanDirectionSpeedList.Normal;
                        controlCameraParameter.TiltSpeedDirection = (int)TiltDirectionSpeedList.Normal;
                    }
                    else
                    {
                        controlCameraParameter.PanSpeedDirectionProportionalToAngle = (int)PanDirectionProportionallyAngleSpeedList.Normal;
                        controlCameraParameter.TiltSpeedDirectionProportionalToAngle = (int)TiltDirectionProportionallyAngleSpeedList.Normal;
                    }
                }
                else
                {
                    if (((ControlCameraParameter.PanTiltSpeedMode.EVERY_OPERATION_GRADE).ToString()).Equals(PanTiltSpeedMode))
                    {
                        controlCameraParameter.PanSpeedDirection = (int)PanDirectionSpeedList.Slow;
                        controlCameraParameter.TiltSpeedDirection = (int)TiltDirectionSpeedList.Slow;
                    }
                    else
                    {
                        controlCameraParameter.PanSpeedDirectionProportionalToAngle = (int)PanDirectionProportionallyAngleSpeedList.Slow;
                        controlCameraParameter.TiltSpeedDirectionProportionalToAngle = (int)TiltDirectionProportionallyAngleSpeedList.Slow;
                    }
                }

                // A stopped axis gets -1 for both of its speed fields. Example: Up with Fast
                // selected sends pan speed -1 and tilt speed 12000.
                if ((ControlCameraParameter.DirectionPanList.STOP).ToString().Equals(controlCameraParameter.Pan))
                {
                    controlCameraParameter.PanSpeedDirection = (int)PanDirectionSpeedList.None;
                    controlCameraParameter.PanSpeedDirectionProportionalToAngle = (int)PanDirectionProportionallyAngleSpeedList.None;
                }
                if ((ControlCameraParameter.DirectionTiltList.STOP).ToString().Equals(controlCameraParameter.Tilt))
                {
                    controlCameraParameter.TiltSpeedDirection = (int)TiltDirectionSpeedList.None;
                    controlCameraParameter.TiltSpeedDirectionProportionalToAngle = (int)TiltDirectionProportionallyAngleSpeedList.None;
                }

                // The host is notified before the command is sent: true for any movement, false
                // for a stop.
                if (null != ChangeSSPTZControlState)
                {
                    ChangeSSPTZControlState(!isStop);
                }

                // Direction commands are sent synchronously, and the delegate's result is
                // returned.
                return DoControlCamera(true, controlCameraParameter);
            }
            return false;
        }

        /// <summary>
        /// Control camera according to zoom button pressed.
        /// </summary>
        /// <param name="zoomState">Zoom button direction.</param>
        private bool DoControlCameraDirection(ControlCameraParameter.DirectionZoomList zoomState)
        {
            // An unchanged zoom direction returns false without sending.
            if (currentZoomState != zoomState)
            {
                // The assignment inside the initializer records the new state before the command
                // is sent.
                ControlCameraParameter controlCameraParameter = new ControlCameraParameter()
                {
                    Zoom = (currentZoomState = zoomState).ToString(),
                };

                // The zoom speed is attached only after the camera has reported a speed different
                // from the selection. Otherwise only the direction is sent.
                if (isExtZSpeedChanged)
                {
                    if (true == Control_RadioButton_ZoomFast.IsChecked)
                    {
                        controlCameraParameter.ZoomSpeedDirection = (int)ZoomDirectionSpeedList.Fast;
                    }
                    else
                    {
                        controlCameraParameter.ZoomSpeedDirection = (int)ZoomDirectionSpeedList.Slow;
                    }
                }

                // True while zooming in either direction, and false once Stop is sent.
                if (null != ChangeSSPTZControlState)
                {
                    ChangeSSPTZControlState(controlCameraParameter.Zoom != ControlCameraParameter.DirectionZoomList.Stop.ToString());
                }

                return DoControlCamera(true, controlCameraParameter);
            }
            return false;
        }


        /// <summary>
        /// Sends only the selected zoom speed (Fast = 7, otherwise Slow = 0) as an asynchronous
        /// command, and only when it differs from the speed last sent.
        /// </summary>
        private bool DoControlCameraZoomSpeedDirection()
        {
            ControlCameraParameter controlCameraParameter = new ControlCameraParameter();

            if (true == Control_RadioButton_ZoomFast.IsChecked)
            {
                controlCameraParameter.ZoomSpeedDirection = (int)ZoomDirectionSpeedList.Fast;
            }
            else
            {
                controlCameraParameter.ZoomSpeedDirection = (int)ZoomDirectionSpeedList.Slow;
            }

            if ((int)currentZoomSpeed != controlCameraParameter.ZoomSpeedDirection)
            {
                // Recorded before sending. A send declined for lack of control right still counts
                // as sent, so the same speed is not retried until currentZoomSpeed is reset.
                currentZoomSpeed = (ZoomDirectionSpeedList)controlCameraParameter.ZoomSpeedDirection;

                return DoControlCamera(false, controlCameraParameter);
            }

            return false;
        }

        /// <summary>
        /// Control camera according to parameter.
        /// </summary>
        /// <param name="controlCameraParameter">Definition data of called the web interface.</param>
        private bool DoControlCamera(bool isSync, ControlCameraParameter controlCameraParameter)
        {
            // Returns false without contacting the camera when no delegate is assigned or the
            // control right is not held; otherwise returns the delegate's result.
            return ((null != ControlCamera) && currentCameraInformation.IsControlRight) ? ControlCamera(isSync, controlCameraParameter) : false;

        }
        #endregion

        #endregion

        /// <summary>
        /// Processes when pan/ tilt/ zoom control stopped. 
        /// </summary>
        /// <param name="sender">Sender of control.</param>
        /// <param name="e">Operation information.</param>
        private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Processes when ignore ControlButton event in case of mouse down after disable ControlButton.
            if (ControlCamera != null)
            {
                // Calls the delegate directly with a null parameter, so the control-right check in
                // DoControlCamera is not applied here.
                ControlCamera(false, null);
            }
        }

        /// <summary>
        /// Processes when operating speed check box is checked.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void Control_CheckBox_PTSpeedProportionallyAngle_Checked(object sender, RoutedEventArgs e)
        {
            // Comparing with true treats an indeterminate (null) checkbox as not checked.
            Boolean isOperationSpeedProportionallyAngle = (Control_CheckBox_PTSpeedProportionallyAngle.IsChecked == true);

            if (null != (ChangeOperationSpeedMode))
            {
                // The host is told proportional mode only when the checkbox is also enabled, but
                // the registry below stores the checked state alone.
                ChangeOperationSpeedMode(isOperationSpeedProportionallyAngle && Control_CheckBox_PTSpeedProportionallyAngle.IsEnabled);
            }

            SaveSpeedModeToRegistry(isOperationSpeedProportionallyAngle);
        }

        #region -- OperationSpeed --

        /// <summary>
        /// Loading pan tilt operation speed mode value from registry.
        /// </summary>
        /// <remarks>Write default value when not regist.</remarks>
        private bool LoadSpeedModeFromRegistry()
        {
            // Defaults when nothing usable is stored: proportional mode, and a save is needed.
            Boolean isOperationSpeedProportionallyAngle = true;
            bool isNeedSaveSpeedMode = true;

            Object obj = RegistryControlForVBAdminTools.ReadRegistryValue(PT_SPEED_MODE_KEY_NAME);
            // Only an int value is accepted. A missing value or a value of any other type keeps
            // the defaults.
            if ((null != obj) && (obj is int))
            {
                // 0 means proportional, and any other int means every-operation-grade, matching
                // SaveSpeedModeToRegistry.
                isOperationSpeedProportionallyAngle = ((int)obj == 0x00000000);
                isNeedSaveSpeedMode = false;
            }
            Control_CheckBox_PTSpeedProportionallyAngle.IsChecked = isOperationSpeedProportionallyAngle;

            return isNeedSaveSpeedMode;
        }

        /// <summary>
        /// Saving pan tilt operation speed mode value to registry.
        /// </summary>
        private void SaveSpeedModeToRegistry(Boolean isOperationSpeedProportionallyAngle)
        {
            // Stored as a DWord: 0 for proportional, 1 for every-operation-grade.
            RegistryControlForVBAdminTools.WriteRegistryValue(PT_SPEED_MODE_KEY_NAME, (isOperationSpeedProportionallyAngle ? 0x00000000 : 0x00000001), RegistryValueKind.DWord);
        }

        /// <summary>
        /// Loading pan tilt operation speed grade value from registry.
        /// </summary>
        /// <remarks>Write default value when not regist.</remarks>
        private void LoadPanTiltSpeedGradeFromRegistry()
        {
            int data = int.MinValue;

            Object obj = RegistryControlForVBAdminTools.ReadRegistryValue(PT_SPEED_GRADE_KEY_NAME);
            if ((null != obj) && (obj is int))
            {
                data = (int)obj;

                // The stored int is read as a PanTiltSpeedList. Values other than Fast, Normal or
                // Slow select Normal.
                switch ((PanTiltSpeedList)data)
                {
                    case PanTiltSpeedList.Fast:
                        Control_RadioButton_PTFast.IsChecked = true;
                        break;
                    case PanTiltSpeedList.Normal:
                        Control_RadioButton_PTNormal.IsChecked = true;
                        break;
                    case PanTiltSpeedList.Slow:
                        Control_RadioButton_PTSlow.IsChecked = true;
                        break;
                    default:
                        Control_RadioButton_PTNormal.IsChecked = true;
                        break;
                }
            }
            else
            {
                // Nothing usable is stored, so Normal is selected.
                Control_RadioButton_PTNormal.IsChecked = true;
            }
        }

        /// <summary>
        /// Saving pan tilt operation speed grade value to registry.
        /// </summary>
        private void SavePanTiltSpeedGradeToRegistry()
        {
            PanTiltSpeedList panTiltSpeedType = PanTiltSpeedList.None;

            // The null checks let this run while named radio buttons are still unassigned. Unlike
            // the PanTiltSpeed getter, a state with nothing checked is saved as Normal rather than
            // Slow.
            if ((null != Control_RadioButton_PTFast) && (true == Control_RadioButton_PTFast.IsChecked))
            {
                panTiltSpeedType = PanTiltSpeedList.Fast;
            }
            else if ((null != Control_RadioButton_PTSlow) && (true == Control_RadioButton_PTSlow.IsChecked))
            {
                panTiltSpeedType = PanTiltSpeedList.Slow;
            }
            else
            {
                panTiltSpeedType = PanTiltSpeedList.Normal;
            }

            RegistryControlForVBAdminTools.WriteRegistryValue(PT_SPEED_GRADE_KEY_NAME, (int)panTiltSpeedType, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Loading zoom operation speed grade value from registry.
        /// </summary>
        /// <remarks>Write default value when not regist.</remarks>
        private void LoadZoomSpeedGradeFromRegistry()
        {
            int data = int.MinValue;
            Object obj = RegistryControlForVBAdminTools.ReadRegistryValue(Z_SPEED_GRADE_KEY_NAME);
            if ((null != obj) && (obj is int))
            {
                data = (int)obj;

                // The stored int is read as a ZoomSpeedList. Anything other than Slow ends up as
                // Fast.
                switch ((ZoomSpeedList)data)
                {
                    case ZoomSpeedList.Fast:
                        Control_RadioButton_ZoomFast.IsChecked = true;
                        break;
                    case ZoomSpeedList.Slow:
                        Control_RadioButton_ZoomSlow.IsChecked = true;
                        break;
                    default:
                        Control_RadioButton_ZoomFast.IsChecked = true;
                        break;
                }
            }
            else
            {
                // Nothing usable is stored, so Fast is selected.
                Control_RadioButton_ZoomFast.IsChecked = true;
            }
        }

        /// <summary>
        /// Saving zoom operation speed grade value to registry.
        /// </summary>
        private void SaveZoomSpeedGradeToRegistry()
        {
            ZoomSpeedList zoomSpeedType = ZoomSpeedList.None;

            // Slow is saved only when its radio button is checked; every other state is saved as
            // Fast.
            if ((null != Control_RadioButton_ZoomSlow) && (true == Control_RadioButton_ZoomSlow.IsChecked))
            {
                zoomSpeedType = ZoomSpeedList.Slow;
            }
            else
            {
                zoomSpeedType = ZoomSpeedList.Fast;
            }

            RegistryControlForVBAdminTools.WriteRegistryValue(Z_SPEED_GRADE_KEY_NAME, (int)zoomSpeedType, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Processes when pan tilt operation speed radiobutton changed.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void Control_RadioButton_PanTiltSpeed_Checked(object sender, RoutedEventArgs e)
        {
            if (null != ChangeOperationPTSpeed)
            {
                // The host is informed first, then the new grade is persisted.
                ChangeOperationPTSpeed(PanTiltSpeed);
            }
            SavePanTiltSpeedGradeToRegistry();
        }

        /// <summary>
        /// Get pan tilt speed grade in operation panel.
        /// </summary>
        /// <returns>Speed grade in operation panel.</returns>
        public PanTiltSpeedList PanTiltSpeed
        {
            get
            {
                PanTiltSpeedList panTiltSpeedList = PanTiltSpeedList.None;

                // Fast, then Normal, is checked in turn. Any other state, including unassigned
                // buttons, reports Slow.
                if ((null != Control_RadioButton_PTFast) && (true == Control_RadioButton_PTFast.IsChecked))
                {
                    panTiltSpeedList = PanTiltSpeedList.Fast;
                }
                else if ((null != Control_RadioButton_PTNormal) && (true == Control_RadioButton_PTNormal.IsChecked))
                {
                    panTiltSpeedList = PanTiltSpeedList.Normal;
                }
                else
                {
                    panTiltSpeedList = PanTiltSpeedList.Slow;
                }

                return panTiltSpeedList;
            }
        }

        /// <summary>
        /// Processes when zoom operation speed radiobutton changed.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void Control_RadioButton_ZoomSpeed_Checked(object sender, RoutedEventArgs e)
        {
            if (null != ChangeOperationZoomSpeed)
            {
                // The host is informed first, then the new zoom grade is persisted.
                ChangeOperationZoomSpeed(ZoomSpeed);
            }
            SaveZoomSpeedGradeToRegistry();

        }

        /// <summary>
        /// Get zoom speed grade in operation panel.
        /// </summary>
        /// <returns>Speed grade in operation panel.</returns>
        public ZoomSpeedList ZoomSpeed
        {
            get
            {
                ZoomSpeedList zoomSpeedList =ZoomSpeedList.None;

                // Fast only when its radio button exists and is checked; otherwise Slow.
                if ((null != Control_RadioButton_ZoomFast) && (true == Control_RadioButton_ZoomFast.IsChecked))
                {
                    zoomSpeedList = ZoomSpeedList.Fast;
                }
                else
                {
                    zoomSpeedList = ZoomSpeedList.Slow;
                }

                return zoomSpeedList;
            }
        }

        /// <summary>
        /// Change pan/tilt speed mode by camera informations.
        /// </summary>
        /// <param name="cameraInformationValue">Pan/tilt speed mode.</param>
        private void ChangePanTiltSpeedModeByCameraInformation(string cameraInformationValue)
        {
            // Runs synchronously on the UI thread, because it is reached from
            // CameraInformationCompleted, which may run on another thread.
            this.Dispatcher.Invoke(() =>
            {
                // Stays false unless a branch below sets it. An unrecognised mode string leaves
                // the checkbox untouched and reports false.
                bool isOperationSpeedProportionallyAngle = false;

                // In VELOCITY_BY_OPERATION_MODE the checkbox is locked checked and disabled. The
                // value reported to the host stays false, because DoControlCameraDirection and the
                // Checked handler both ignore a disabled checkbox.
                if (((ControlCameraParameter.PanTiltSpeedMode.VELOCITY_BY_OPERATION_MODE).ToString()).Equals(cameraInformationValue))
                {
                    Control_CheckBox_PTSpeedProportionallyAngle.IsEnabled = false;
                    Control_CheckBox_PTSpeedProportionallyAngle.IsChecked = true;
                }
                else if (((ControlCameraParameter.PanTiltSpeedMode.EVERY_OPERATION_GRADE).ToString()).Equals(cameraInformationValue))
                {
                    // In every-operation-grade mode the checkbox is enabled only once both pan and
                    // tilt modes are initialised. The reported mode comes from the registry, while
                    // the checkbox's checked state is left as it is.
                    if (IsInitializedMode)
                    {
                        Control_CheckBox_PTSpeedProportionallyAngle.IsEnabled = true;
                    }
                    Object obj = RegistryControlForVBAdminTools.ReadRegistryValue(PT_SPEED_MODE_KEY_NAME);
                    {
                        // A missing or non-int registry value reports false; 0 reports
                        // proportional.
                        if ((null != obj) && (obj is int))
                            isOperationSpeedProportionallyAngle = ((int)obj == 0x00000000);
                    }

                }
                else if (((ControlCameraParameter.PanTiltSpeedMode.PROPORTIONALLY_ANGLE).ToString()).Equals(cameraInformationValue))
                {

                    // The camera reports proportional mode, so the checkbox is enabled, checked
                    // and reported as true.
                    Control_CheckBox_PTSpeedProportionallyAngle.IsEnabled = true;
                    Control_CheckBox_PTSpeedProportionallyAngle.IsChecked = true;
                    isOperationSpeedProportionallyAngle = true;
                }

                // No null check here, so ChangeOperationSpeedMode must already be assigned when
                // camera information arrives.
                ChangeOperationSpeedMode(isOperationSpeedProportionallyAngle);
            });
        }

        #endregion        

    }
}
