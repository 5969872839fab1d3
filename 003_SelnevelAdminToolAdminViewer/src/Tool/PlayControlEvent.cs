/*
 * Reads a camera's stored home-position settings and turns signed pan, tilt and zoom offsets into
 * camera move commands. HomePositionInformation asks a CameraInformation result for a fixed list
 * of parameter names with expected types, then walks the returned array by index into a private
 * enum and fills one reused ControlCameraParameter. It also records in flags which of pan, tilt
 * and zoom arrived non-empty. PTZStateByMovement keeps the last direction and speed sent per axis
 * and returns a new ControlCameraParameter only when something changed. It holds back some changes
 * during a one-shot timer interval, and reads its speed limits and interval once from the registry
 * and caches them.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.AdminTool.AdminViewer.Tool;
using System.Threading;
using System.Windows.Controls.Primitives;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// Holds one ControlCameraParameter that CameraInformationCompleted fills in place; a value
    /// received in an earlier call stays until a later call brings a non-null replacement.
    /// </summary>
    public class HomePositionInformation
    {
        //-----------------------------------------------------------------------
        // static
        private enum CameraInfoParameter
        {
            /// <summary>
            /// The order here must match cameraInfoParameters and cameraInfoParametersType, because
            /// CameraInformationCompleted casts the array index straight to this enum.
            /// </summary>
            HomePositionPan,
            HomePositionTilt,
            HomePositionZoom,
            HomePositionFocus,
            HomePositionBrightness,
            HomePositionShade,
            HomePositionShadeParam,
            HomePositionWB,
            HomePositionWBValue,
            HomePositionDefog,
            HomePositionDefogParam
        }

        /// <summary>
        /// One bit per axis, combined with |= as each of pan, tilt and zoom arrives non-empty;
        /// focus and the image settings are not tracked.
        /// </summary>
        [Flags]
        private enum HomePositionInfoStatus
        {
            None = 0,
            HomePositionPan = 1,
            HomePositionTilt = 2,
            HomePositionZoom = 4
        }

        //-----------------------------------------------------------------------
        // private
        private HomePositionInfoStatus homeInfoStatus;

        /// <summary>
        /// Names requested from the camera, eleven entries; entry i matches enum value i and
        /// cameraInfoParametersType[i].
        /// </summary>
        private String[] cameraInfoParameters = new string[]{ "c.1.home.pan",
                                                          "c.1.home.tilt",
                                                          "c.1.home.zoom",
                                                          "c.1.home.focus",
                                                          "c.1.home.ae.brightness",
                                                          "c.1.home.shade",
                                                          "c.1.home.shade.param",
                                                          "c.1.home.wb",
                                                          "c.1.home.wb.value",
                                                          "c.1.home.defog",
                                                          "c.1.home.defog.param" };

        /// <summary>
        /// Expected type for each name in the same order: only brightness, shade param and defog
        /// param are int, which is why those switch cases unbox with (int) and all others cast to
        /// string.
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[]{ typeof(string), typeof(string),
                                                          typeof(string), typeof(string), 
                                                          typeof(int), typeof(string), 
                                                          typeof(int), typeof(string),
                                                          typeof(string), typeof(string), 
                                                          typeof(int) };

        //-----------------------------------------------------------------------
        // public

        public HomePositionInformation()
        {
            // Created once and reused, so callers holding CameraParameter see later updates.
            CameraParameter = new ControlCameraParameter();
        }

        public ControlCameraParameter CameraParameter { get; private set; }

        /// <summary>
        /// True once any of pan, tilt or zoom has been received non-empty; the flags are only ever
        /// set, never cleared, so it stays true afterwards.
        /// </summary>
        public bool IsFill
        {
            get
            {
                return homeInfoStatus != HomePositionInfoStatus.None;
            }
        }

        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] operators;
            // The returned array holds one entry per requested name, in the order of
            // cameraInfoParameters.
            object[] cameraInfoArray = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out operators);

            for (int i = 0; i < cameraInfoArray.Length; i++)
            {
                // A null entry leaves that setting as it was, so missing values do not wipe
                // earlier ones.
                if (cameraInfoArray[i] == null)
                {
                    continue;
                }
                // Valid only while the enum and the two arrays keep the same order and length.
                CameraInfoParameter cameraInfoParam = (CameraInfoParameter)i;
                switch (cameraInfoParam)
                {
                    case CameraInfoParameter.HomePositionPan:
                        CameraParameter.Pan = (string)cameraInfoArray[i];
                        // Pan is stored even when empty, but the status flag is set only for a
                        // non-empty value; tilt and zoom below follow the same rule.
                        if (String.IsNullOrEmpty(CameraParameter.Pan))
                        {
                            break;
                        }
                        homeInfoStatus |= HomePositionInfoStatus.HomePositionPan;
                        break;
                    case CameraInfoParameter.HomePositionTilt:
                        CameraParameter.Tilt = (string)cameraInfoArray[i];
                        if (String.IsNullOrEmpty(CameraParameter.Tilt))
                        {
                            break;
                        }
                        homeInfoStatus |= HomePositionInfoStatus.HomePositionTilt;
                        break;
                    case CameraInfoParameter.HomePositionZoom:
                        CameraParameter.Zoom = (string)cameraInfoArray[i];
                        if (String.IsNullOrEmpty(CameraParameter.Zoom))
                        {
                            break;
                        }
                        homeInfoStatus |= HomePositionInfoStatus.HomePositionZoom;
                        break;
                    case CameraInfoParameter.HomePositionFocus:
                        {
                            // Splits on ':' dropping empty parts, e.g. "manual:500" gives
                            // ["manual","500"]; an empty string gives no parts and leaves Focus
                            // unchanged.
                            String[] focusValue = ((string)cameraInfoArray[i]).Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                            if (focusValue.Length <= 0)
                            {
                                break;
                            }

                            // Contains rather than equality, so any first part holding "auto" or
                            // "infinity" selects that mode and any FocusValue is ignored.
                            if (focusValue[0].Contains("auto"))
                            {
                                CameraParameter.Focus = ControlCameraParameter.FocusMode.Auto;
                                break;
                            }
                            if (focusValue[0].Contains("infinity"))
                            {
                                CameraParameter.Focus = ControlCameraParameter.FocusMode.Infinity;
                                break;
                            }
                            // Any other first part means Manual; FocusValue is updated only with
                            // exactly two parts, so "manual" alone keeps the previous FocusValue,
                            // and a non-numeric second part makes Int32.Parse throw out of this
                            // method.
                            CameraParameter.Focus = ControlCameraParameter.FocusMode.Manual;
                            if (focusValue.Length != 2)
                            {
                                break;
                            }

                            CameraParameter.FocusValue = Int32.Parse(focusValue[1]);
                            break;
                        }
                    case CameraInfoParameter.HomePositionBrightness:
                        // The unboxing cast depends on cameraInfoParametersType asking for int at
                        // this index.
                        CameraParameter.AEBrightness = (int)cameraInfoArray[i];
                        break;
                    case CameraInfoParameter.HomePositionShade:
                        try
                        {
                            // Case-insensitive parse of the mode name; any value that does not
                            // name a ShadeCorrectionMode is caught and becomes On.
                            CameraParameter.Shade = (ControlCameraParameter.ShadeCorrectionMode)Enum.Parse(typeof(ControlCameraParameter.ShadeCorrectionMode), (string)cameraInfoArray[i], true);
                        }
                        catch
                        {
                            CameraParameter.Shade = ControlCameraParameter.ShadeCorrectionMode.On;
                        }
                        break;
                    case CameraInfoParameter.HomePositionShadeParam:
                        // ShadeParam is taken only in Fixed mode; shade (index 5) is handled
                        // before shade param (index 6) in the loop, so a mode received in the same
                        // call decides.
                        if (CameraParameter.Shade != ControlCameraParameter.ShadeCorrectionMode.Fixed)
                        {
                            break;
                        }
                        CameraParameter.ShadeParam = (int)cameraInfoArray[i];
                        break;
                    case CameraInfoParameter.HomePositionWB:
                        try
                        {
                            // Same pattern as shade: an unknown white-balance name falls back to
                            // Auto.
                            CameraParameter.WhiteBlance = (ControlCameraParameter.WhiteBalanceMode)Enum.Parse(typeof(ControlCameraParameter.WhiteBalanceMode), (string)cameraInfoArray[i], true);
                        }
                        catch
                        {
                            CameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Auto;
                        }
                        break;
                    case CameraInfoParameter.HomePositionWBValue:
                        {
                            // Expects "R-B", e.g. "1200-900" gives RGain 1200 and BGain 900; any
                            // other number of non-empty parts leaves both gains unchanged.
                            String[] wbValue = ((string)cameraInfoArray[i]).Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                            if (wbValue.Length != 2)
                            {
                                break;
                            }
                            CameraParameter.WhiteBlanceRGain = Int32.Parse(wbValue[0]);
                            CameraParameter.WhiteBlanceBGain = Int32.Parse(wbValue[1]);
                            break;
                        }
                    case CameraInfoParameter.HomePositionDefog:
                        try
                        {
                            // An unknown defog name falls back to Off.
                            CameraParameter.Defog = (ControlCameraParameter.DefogMode)Enum.Parse(typeof(ControlCameraParameter.DefogMode), (string)cameraInfoArray[i], true);
                        }
                        catch
                        {
                            CameraParameter.Defog = ControlCameraParameter.DefogMode.Off;
                        }
                        break;
                    case CameraInfoParameter.HomePositionDefogParam:
                        // DefogParam is taken only in Manual mode, relying as with shade on defog
                        // mode coming earlier in the loop.
                        if (CameraParameter.Defog != ControlCameraParameter.DefogMode.Manual)
                        {
                            break;
                        }
                        CameraParameter.DefogParam = (int)cameraInfoArray[i];
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Stateful: callers pass each new offset to GetControlCameraParameterForControl and end with
    /// GetControlCameraParameterForStop; the stored pre* fields decide what counts as a change.
    /// </summary>
    public class PTZStateByMovement
    {
        //------
        public const int SPEED_STEPS_DEFAULT = 100;

        readonly string INTERVAL_KEY_NAME = "ControlSpeedInterval";
        /// <summary>
        /// int.MinValue marks "not yet read from the registry"; the angle-speed caches below use
        /// the same marker.
        /// </summary>
        int _performInterval = int.MinValue;
        /// <summary>
        /// One-shot timer that ends the perform interval by clearing isInPerformInterval when it
        /// fires.
        /// </summary>
        Timer performIntervalTimer;
        /// <summary>
        /// Guards _isInPerformInterval, which the timer callback writes from a thread-pool thread.
        /// </summary>
        object intervalFlagMonitor = new object();
        bool _isInPerformInterval;

        /// <summary>
        /// 90 = SPEED_STEPS_DEFAULT - 10, matching the default dead zone; the BeginningAnglePlay
        /// setters keep the pair in step.
        /// </summary>
        int speedStepsPanDirection = 90;
        int _beginningAnglePlayPanDirection = 10;

        int speedStepsTiltDirection = 90;
        int _beginningAnglePlayTiltDirection = 10;

        /// <summary>
        /// Default absolute fastest speeds, kept until CalculateAbsoluteSpeedFastest overwrites
        /// them.
        /// </summary>
        int panAbsoluteSpeedLowFastest = 3020;
        int panAbsoluteSpeedMiddleFastest = 6040;
        int panAbsoluteSpeedHighFastest = 12080;

        readonly string PAN_ANGLE_SPEED_LOW_FASTEST_KEY_NAME = "PanAngleSpeedLowFastest";
        int _panProportionallyAngleSpeedLowFastest = int.MinValue;

        readonly string PAN_ANGLE_SPEED_MIDDLE_FASTEST_KEY_NAME = "PanAngleSpeedMiddleFastest";
        int _panProportionallyAngleSpeedMiddleFastest = int.MinValue;

        readonly string PAN_ANGLE_SPEED_HIGH_FASTEST_KEY_NAME = "PanAngleSpeedHighFastest";
        int _panProportionallyAngleSpeedHighFastest = int.MinValue;


        int tiltAbsoluteSpeedLowFastest = 3020;
        int tiltAbsoluteSpeedMiddleFastest = 6040;
        int tiltAbsoluteSpeedHighFastest = 12080;

        readonly string TILT_ANGLE_SPEED_LOW_FASTEST_KEY_NAME = "TiltAngleSpeedLowFastest";
        int _tiltProportionallyAngleSpeedLowFastest = int.MinValue;

        readonly string TILT_ANGLE_SPEED_MIDDLE_FASTEST_KEY_NAME = "TiltAngleSpeedMiddleFastest";
        int _tiltProportionallyAngleSpeedMiddleFastest = int.MinValue;

        readonly string TILT_ANGLE_SPEED_HIGH_FASTEST_KEY_NAME = "TiltAngleSpeedHighFastest";
        int _tiltProportionallyAngleSpeedHighFastest = int.MinValue;

        /// <summary>
        /// Last direction sent per axis; all start at None, so IsControlPTZ is false until a move
        /// is sent.
        /// </summary>
        ControlCameraParameter.DirectionPanList prePanState = ControlCameraParameter.DirectionPanList.None;
        ControlCameraParameter.DirectionTiltList preTiltState = ControlCameraParameter.DirectionTiltList.None;
        ControlCameraParameter.DirectionZoomList preZoomState = ControlCameraParameter.DirectionZoomList.None;

        int prePanSpeed;
        int preTiltSpeed;
        ZoomDirectionSpeedList preZoomSpeed = ZoomDirectionSpeedList.None;

        /// <summary>
        /// The numbers are what is sent as ZoomSpeedDirection; None (-1) means no speed to send.
        /// </summary>
        private enum ZoomDirectionSpeedList
        {
            None = -1,
            Fast = 7,
            Normal = 3,
            Slow = 0
        }

        /// <summary>
        /// Picks which fastest limit pan and tilt use; None and any other value fall to the middle
        /// limit through the default branches.
        /// </summary>
        public enum PanTiltSpeedList
        {
            None = -1,
            Fast,
            Normal,
            Slow
        }

        /// <summary>
        /// Only Fast changes the outcome: large zoom offsets give Fast with it and Normal with Slow
        /// or None.
        /// </summary>
        public enum ZoomSpeedList
        {
            None = -1,
            Fast,
            Slow
        }

        //-------------------
        // accessor
        private int performInterval
        {
            get
            {
                // Read once: the registry value is used only if it is a boxed int, otherwise 400;
                // Math.Max clamps anything below -1 to -1, e.g. -5 becomes -1.
                if (_performInterval == int.MinValue)
                {
                    object value = RegistryControlForVBAdminTools.ReadRegistryValue(INTERVAL_KEY_NAME);
                    _performInterval = Math.Max((value != null && value is int ? (int)value : 400), -1);
                }
                return _performInterval;
            }
        }

        private bool isInPerformInterval
        {
            get 
            {
                // Monitor.Enter/Exit in try/finally, so the lock is released even if the body
                // throws.
                Monitor.Enter(intervalFlagMonitor);
                try
                {
                    return _isInPerformInterval;
                }
                finally
                {
                    Monitor.Exit(intervalFlagMonitor);
                }
            }
            set 
            {
                Monitor.Enter(intervalFlagMonitor);
                try
                {
                    _isInPerformInterval = value;
                }
                finally
                {
                    Monitor.Exit(intervalFlagMonitor);
                }
            }
        }

        public int BeginningAnglePlayPanDirection
        {
            get
            {
                return _beginningAnglePlayPanDirection;
            }
            set
            {
                // Stores the dead zone and recomputes the steps, e.g. 20 gives
                // speedStepsPanDirection 80; CalculateSpeed divides by that value minus 1.
                speedStepsPanDirection = SPEED_STEPS_DEFAULT - (_beginningAnglePlayPanDirection = value);
            }
        }

        public int BeginningAnglePlayTiltDirection
        {
            get
            {
                return _beginningAnglePlayTiltDirection;
            }
            set
            {
                // Same as the pan setter, for tilt.
                speedStepsTiltDirection = SPEED_STEPS_DEFAULT - (_beginningAnglePlayTiltDirection = value);
            }
        }

        /// <summary>
        /// Chooses between angle-proportional and absolute limits, and which speed field and mode a
        /// command carries.
        /// </summary>
        public bool IsOperationSpeedProportionallyAngle { get; set; }
        public PanTiltSpeedList PanTiltSpeed {get; set;}
        public ZoomSpeedList ZoomSpeed {get; set;}


        private int panProportionallyAngleSpeedLowFastest
        {
            get
            {
                // Read once and cached: a boxed int from the registry or 50, never below 1; the
                // middle and high getters default to 100 and 200 the same way.
                if (_panProportionallyAngleSpeedLowFastest == int.MinValue)
                {
                    object value = RegistryControlForVBAdminTools.ReadRegistryValue(PAN_ANGLE_SPEED_LOW_FASTEST_KEY_NAME);
                    _panProportionallyAngleSpeedLowFastest = Math.Max((value != null && value is int ? (int)value : 50), 1);
                }
                return _panProportionallyAngleSpeedLowFastest;
            }
        }

        private int panProportionallyAngleSpeedMiddleFastest
        {
            get
            {
                if (_panProportionallyAngleSpeedMiddleFastest == int.MinValue)
                {
                    object value = RegistryControlForVBAdminTools.ReadRegistryValue(PAN_ANGLE_SPEED_MIDDLE_FASTEST_KEY_NAME);
                    _panProportionallyAngleSpeedMiddleFastest = Math.Max((value != null && value is int ? (int)value : SPEED_STEPS_DEFAULT), 1);
                }
                return _panProportionallyAngleSpeedMiddleFastest;
            }
        }

        private int panProportionallyAngleSpeedHighFastest
        {
            get
            {
                if (_panProportionallyAngleSpeedHighFastest == int.MinValue)
                {
                    object value = RegistryControlForVBAdminTools.ReadRegistryValue(PAN_ANGLE_SPEED_HIGH_FASTEST_KEY_NAME);
                    _panProportionallyAngleSpeedHighFastest = Math.Max((value != null && value is int ? (int)value : 200), 1);
                }
                return _panProportionallyAngleSpeedHighFastest;
            }
        }

        private int tiltProportionallyAngleSpeedLowFastest
        {
            get
            {
                if (_tiltProportionallyAngleSpeedLowFastest == int.MinValue)
                {
                    object value = RegistryControlForVBAdminTools.ReadRegistryValue(TILT_ANGLE_SPEED_LOW_FASTEST_KEY_NAME);
                    // Tilt counterpart of the pan low limit: default 50, at least 1.
                    _tiltProportionallyAngleSpeedLowFastest = Math.Max((value != null && value is int ? (int)value : 50), 1);
                }
                return _tiltProportionallyAngleSpeedLowFastest;
            }
        }

        private int tiltProportionallyAngleSpeedMiddleFastest
        {
            get
            {
                if (_tiltProportionallyAngleSpeedMiddleFastest == int.MinValue)
                {
                    object value = RegistryControlForVBAdminTools.ReadRegistryValue(TILT_ANGLE_SPEED_MIDDLE_FASTEST_KEY_NAME);
                    _tiltProportionallyAngleSpeedMiddleFastest = Math.Max((value != null && value is int ? (int)value : SPEED_STEPS_DEFAULT), 1);
                }
                return _tiltProportionallyAngleSpeedMiddleFastest;
            }
        }

        private int tiltProportionallyAngleSpeedHighFastest
        {
            get
            {
                if (_tiltProportionallyAngleSpeedHighFastest == int.MinValue)
                {
                    object value = RegistryControlForVBAdminTools.ReadRegistryValue(TILT_ANGLE_SPEED_HIGH_FASTEST_KEY_NAME);
                    _tiltProportionallyAngleSpeedHighFastest = Math.Max((value != null && value is int ? (int)value : 200), 1);
                }
                return _tiltProportionallyAngleSpeedHighFastest;
            }
        }


        /// <summary>
        /// Set in the constructor to 2000 and 1500 for absolute mode and 1 for angle mode; callers
        /// may change them.
        /// </summary>
        public int PanDirectionAbsoluteSpeedSlowest { get; set; }
        public int TiltDirectionAbsoluteSpeedSlowest { get; set; }

        public int PanDirectionProportionallyAngleSpeedSlowest { get; set; }
        public int TiltDirectionProportionallyAngleSpeedSlowest { get; set; }

        /// <summary>
        /// E.g. PanTiltSpeed Fast in absolute mode gives panAbsoluteSpeedHighFastest, 12080 until
        /// recalculated; None gives the middle limit.
        /// </summary>
        private int panDirectionSpeedFastest
        {
            get
            {
                switch (PanTiltSpeed)
                {
                    case PanTiltSpeedList.Fast:
                        return IsOperationSpeedProportionallyAngle ? panProportionallyAngleSpeedHighFastest : panAbsoluteSpeedHighFastest;
                    case PanTiltSpeedList.Normal:
                        return IsOperationSpeedProportionallyAngle ? panProportionallyAngleSpeedMiddleFastest : panAbsoluteSpeedMiddleFastest;
                    case PanTiltSpeedList.Slow:
                        return IsOperationSpeedProportionallyAngle ? panProportionallyAngleSpeedLowFastest : panAbsoluteSpeedLowFastest;
                    default:
                        return IsOperationSpeedProportionallyAngle ? panProportionallyAngleSpeedMiddleFastest : panAbsoluteSpeedMiddleFastest;
                }
            }
        }

        /// <summary>
        /// Lower end of the pan speed range for the current mode.
        /// </summary>
        private int panDirectionSpeedSlowest
        {
            get
            {
                return IsOperationSpeedProportionallyAngle ? PanDirectionProportionallyAngleSpeedSlowest : PanDirectionAbsoluteSpeedSlowest;
            }
        }


        /// <summary>
        /// Same selection as panDirectionSpeedFastest, using the tilt limits.
        /// </summary>
        private int tiltDirectionSpeedFastest
        {
            get
            {
                switch (PanTiltSpeed)
                {
                    case PanTiltSpeedList.Fast:
                        return IsOperationSpeedProportionallyAngle ? tiltProportionallyAngleSpeedHighFastest : tiltAbsoluteSpeedHighFastest;
                    case PanTiltSpeedList.Normal:
                        return IsOperationSpeedProportionallyAngle ? tiltProportionallyAngleSpeedMiddleFastest : tiltAbsoluteSpeedMiddleFastest;
                    case PanTiltSpeedList.Slow:
                        return IsOperationSpeedProportionallyAngle ? tiltProportionallyAngleSpeedLowFastest : tiltAbsoluteSpeedLowFastest;
                    default:
                        return IsOperationSpeedProportionallyAngle ? tiltProportionallyAngleSpeedMiddleFastest : tiltAbsoluteSpeedMiddleFastest;
                }
            }
        }

        /// <summary>
        /// Lower end of the tilt speed range for the current mode.
        /// </summary>
        private int tiltDirectionSpeedSlowest
        {
            get
            {
                return IsOperationSpeedProportionallyAngle ? TiltDirectionProportionallyAngleSpeedSlowest : TiltDirectionAbsoluteSpeedSlowest;
            }
        }

        //---------------

        public bool IsControlPTZ
        {
            // True when any axis last sent a direction other than None.
            get 
            {
                return !(prePanState == ControlCameraParameter.DirectionPanList.None &&
                    preTiltState == ControlCameraParameter.DirectionTiltList.None &&
                    preZoomState == ControlCameraParameter.DirectionZoomList.None);
            }
        }
        //-----------------------------------------
        

        public PTZStateByMovement()
        {
            // Created unstarted; when it fires it stops itself and clears the flag, so each
            // interval runs once per arming.
            performIntervalTimer = new Timer((o) => { performIntervalTimer.Change(-1, -1); isInPerformInterval = false; });

            IsOperationSpeedProportionallyAngle = false;


            // Reading each cached property now does all the registry reads at construction.
            int value = this.performInterval;

            value = panProportionallyAngleSpeedLowFastest;
            value = panProportionallyAngleSpeedMiddleFastest;
            value = panProportionallyAngleSpeedHighFastest;

            value = tiltProportionallyAngleSpeedLowFastest;
            value = tiltProportionallyAngleSpeedMiddleFastest;
            value = tiltProportionallyAngleSpeedHighFastest;


            // Default slowest speeds for both modes.
            PanDirectionAbsoluteSpeedSlowest = 2000;
            TiltDirectionAbsoluteSpeedSlowest = 1500;

            PanDirectionProportionallyAngleSpeedSlowest = 1;
            TiltDirectionProportionallyAngleSpeedSlowest = 1;


            // None makes both speed selectors use their default branches.
            PanTiltSpeed = PanTiltSpeedList.None;
            ZoomSpeed = ZoomSpeedList.None;
        }

        /// <summary>
        /// Absolute fastest = angle speed * zoomMax / 100 in integer arithmetic; e.g. high 200 with
        /// zoomMax 6040 gives 12080, middle 100 gives 6040 and low 50 gives 3020, the same as the
        /// defaults.
        /// </summary>
        public void CalculateAbsoluteSpeedFastest(int zoomMax)
        {
            Func<int, int, int> calculate = new Func<int, int, int>((int angle, int zoom) =>
                                                                    {
                                                                        return angle * zoom / SPEED_STEPS_DEFAULT;
                                                                    });

            panAbsoluteSpeedHighFastest = calculate(panProportionallyAngleSpeedHighFastest, zoomMax);
            panAbsoluteSpeedMiddleFastest = calculate(panProportionallyAngleSpeedMiddleFastest, zoomMax);
            panAbsoluteSpeedLowFastest = calculate(panProportionallyAngleSpeedLowFastest, zoomMax);

            tiltAbsoluteSpeedHighFastest = calculate(tiltProportionallyAngleSpeedHighFastest, zoomMax);
            tiltAbsoluteSpeedMiddleFastest = calculate(tiltProportionallyAngleSpeedMiddleFastest, zoomMax);
            tiltAbsoluteSpeedLowFastest = calculate(tiltProportionallyAngleSpeedLowFastest, zoomMax);
        }

        /// <summary>
        /// Returns null when IsControlPTZ is false, so nothing is sent while still; otherwise
        /// clears the stored pan and tilt directions and all stored speeds and returns a command
        /// with every axis None.
        /// </summary>
        public ControlCameraParameter GetControlCameraParameterForStop()
        {
            ControlCameraParameter cameraParameter = null;

            if (IsControlPTZ)
            {
                prePanSpeed = 0;
                preTiltSpeed = 0;
                preZoomSpeed = ZoomDirectionSpeedList.None;
                cameraParameter = new ControlCameraParameter
                                  {
                                      Pan = (prePanState = ControlCameraParameter.DirectionPanList.None).ToString(),
                                      Tilt = (preTiltState = ControlCameraParameter.DirectionTiltList.None).ToString(),
                                      Zoom = ControlCameraParameter.DirectionZoomList.None.ToString()
                                  };
            }

            return cameraParameter;
        }

        /// <summary>
        /// x, y and z are signed offsets, with int.MinValue meaning "leave this axis alone";
        /// returns a command only when some axis changed and the interval logic lets it through,
        /// else null.
        /// </summary>
        public ControlCameraParameter GetControlCameraParameterForControl(int x, int y, int z)
        {
            bool isChange = false;
            // Starts every axis at None, so an axis that is not touched is sent as None.
            ControlCameraParameter cameraParameter = new ControlCameraParameter
            {
                Pan = ControlCameraParameter.DirectionPanList.None.ToString(),
                Tilt = ControlCameraParameter.DirectionTiltList.None.ToString(),
                Zoom = ControlCameraParameter.DirectionZoomList.None.ToString()
            };
            // Snapshot of the stored state, restored when the interval logic holds a change back.
            ControlCameraParameter.DirectionPanList prepre_PanState = prePanState;
            int prepre_PanSpeed = prePanSpeed;
            ControlCameraParameter.DirectionTiltList prepre_TiltState = preTiltState;
            int prepre_TiltSpeed = preTiltSpeed;
            ControlCameraParameter.DirectionZoomList prepre_ZoomState = preZoomState;
            ZoomDirectionSpeedList prepre_ZoomSpeed = preZoomSpeed;

            //------------------
            if (x != int.MinValue)
            {
                var pan_dir = ControlCameraParameter.DirectionPanList.None;
                int pan_speed = 0;
                // Offsets within the dead zone give None with speed 0; e.g. x = -40 with dead zone
                // 10 gives Left and speed CalculateSpeed(40, ...).
                var pan_x = Math.Abs(x);
                pan_dir = x >= 0 ? ControlCameraParameter.DirectionPanList.Right : ControlCameraParameter.DirectionPanList.Left;
                if (pan_x <= BeginningAnglePlayPanDirection)
                {
                    pan_dir = ControlCameraParameter.DirectionPanList.None;
                }
                else
                {
                    //speed
                    pan_speed = CalculateSpeed(pan_x, panDirectionSpeedSlowest, panDirectionSpeedFastest, speedStepsPanDirection, BeginningAnglePlayPanDirection);
                }

                // A direction change is sent at once and stored.
                if (prePanState != pan_dir)
                {
                    prePanState = pan_dir;
                    cameraParameter.Pan = prePanState.ToString();
                    isChange = true;
                }
                // On a speed change, a non-zero speed fills the field for the current mode and
                // sets -1 in the other; a speed of 0 sets no speed fields.
                if (prePanSpeed != pan_speed)
                {
                    if ((prePanSpeed = pan_speed) != 0)
                    {
                        if (IsOperationSpeedProportionallyAngle)
                        {
                            cameraParameter.PanSpeedDirection = -1;
                            cameraParameter.PanSpeedDirectionProportionalToAngle = prePanSpeed;
                            cameraParameter.PanSpeedModeDirection = ControlCameraParameter.PanTiltSpeedMode.Angle.ToString();
                        }
                        else
                        {
                            cameraParameter.PanSpeedDirectionProportionalToAngle = -1;
                            cameraParameter.PanSpeedDirection = prePanSpeed;
                            cameraParameter.PanSpeedModeDirection = ControlCameraParameter.PanTiltSpeedMode.Absolute.ToString();
                        }
                    }

                    isChange = true;
                    // Rewritten so a speed-only change still carries the current direction instead
                    // of the initial None.
                    cameraParameter.Pan = prePanState.ToString();
                }
            }

            if (y != int.MinValue)
            {
                var tilt_dir = ControlCameraParameter.DirectionTiltList.None;
                int tilt_speed = 0;
                var tilt_y = Math.Abs(y);
                // Positive y is Up, negative Down; the dead zone works the same as for pan.
                tilt_dir = y >= 0 ? ControlCameraParameter.DirectionTiltList.Up : ControlCameraParameter.DirectionTiltList.Down;
                if (tilt_y <= BeginningAnglePlayTiltDirection)
                {
                    tilt_dir = ControlCameraParameter.DirectionTiltList.None;
                }
                else
                {
                    // Same linear mapping as pan, using the tilt limits and steps.
                    tilt_speed = CalculateSpeed(tilt_y, tiltDirectionSpeedSlowest, tiltDirectionSpeedFastest, speedStepsTiltDirection, BeginningAnglePlayTiltDirection);
                }


                if (preTiltState != tilt_dir)
                {
                    preTiltState = tilt_dir;
                    cameraParameter.Tilt = preTiltState.ToString();
                    isChange = true;
                }
                // Same speed handling as pan, using the tilt fields.
                if (preTiltSpeed != tilt_speed)
                {
                    if ((preTiltSpeed = tilt_speed) != 0)
                    {
                        if (IsOperationSpeedProportionallyAngle)
                        {
                            cameraParameter.TiltSpeedDirection = -1;
                            cameraParameter.TiltSpeedDirectionProportionalToAngle = preTiltSpeed;
                            cameraParameter.TiltSpeedModeDirection = ControlCameraParameter.PanTiltSpeedMode.Angle.ToString();
                        }
                        else
                        {
                            cameraParameter.TiltSpeedDirectionProportionalToAngle = -1;
                            cameraParameter.TiltSpeedDirection = preTiltSpeed;
                            cameraParameter.TiltSpeedModeDirection = ControlCameraParameter.PanTiltSpeedMode.Absolute.ToString();
                        }
                    }

                    cameraParameter.Tilt = preTiltState.ToString();
                    isChange = true;
                }

            }
            //----------------------
            if (z != int.MinValue)
            {
                var zoom_dir = ControlCameraParameter.DirectionZoomList.None;
                ZoomDirectionSpeedList zoom_speed = ZoomDirectionSpeedList.None;
                var zoom_z = Math.Abs(z);
                // Positive z is Wide, negative Tele; zoom uses fixed thresholds rather than the
                // configurable dead zone.
                zoom_dir = z >= 0 ? ControlCameraParameter.DirectionZoomList.Wide : ControlCameraParameter.DirectionZoomList.Tele;
                // |z| up to 10 stops, 11 to 55 gives Slow (0), above 55 gives Fast (7) only when
                // ZoomSpeed is Fast, else Normal (3).
                if (zoom_z <= 10)
                {
                    zoom_dir = ControlCameraParameter.DirectionZoomList.None;
                }
                else if (zoom_z > 10 && zoom_z <= 55)
                {
                    zoom_speed = ZoomDirectionSpeedList.Slow;
                }
                else if (zoom_z > 55)
                {
                    if (ZoomSpeed == ZoomSpeedList.Fast)
                    {
                        zoom_speed = ZoomDirectionSpeedList.Fast;
                    }
                    else
                    {
                        zoom_speed = ZoomDirectionSpeedList.Normal;
                    }
                }


                if (preZoomState != zoom_dir)
                {
                    preZoomState = zoom_dir;
                    cameraParameter.Zoom = preZoomState.ToString();
                    isChange = true;
                }

                if (preZoomSpeed != zoom_speed)
                {
                    // A speed back to None sets no ZoomSpeedDirection; the direction string is
                    // refreshed either way.
                    if ((preZoomSpeed = zoom_speed) != ZoomDirectionSpeedList.None)
                    {
                        cameraParameter.ZoomSpeedDirection = (int)preZoomSpeed;
                    }
                    cameraParameter.Zoom = preZoomState.ToString();
                    isChange = true;
                }
            }

            if (isChange)
            {
                // These comparisons call ToString on Pan, Tilt and Zoom. An axis the call did not
                // touch still holds the None that cameraParameter was created with.
                bool isNonePan = cameraParameter.Pan.ToString() == ControlCameraParameter.DirectionPanList.None.ToString(),
                    isNoneTilt = cameraParameter.Tilt.ToString() == ControlCameraParameter.DirectionTiltList.None.ToString(),
                    isNoneZoom = cameraParameter.Zoom.ToString() == ControlCameraParameter.DirectionZoomList.None.ToString(),
                    isMaxPanSpeed = prePanSpeed == panDirectionSpeedFastest || prePanSpeed == panDirectionSpeedSlowest,         
                    isMaxTiltSpeed = preTiltSpeed == tiltDirectionSpeedFastest || preTiltSpeed == tiltDirectionSpeedSlowest,
                    isHasZoomCtrl = !String.IsNullOrEmpty(cameraParameter.Zoom);

                // During an interval, stops go through at once and other changes are held back:
                // e.g. pan goes to None while tilt speed changes, so the command carries only Pan
                // None and tilt reverts to the snapshot, to be resent on a later call.
                if (isInPerformInterval)
                {
                    if (isNonePan || isNoneTilt || isNoneZoom)
                    {
                        //use cameraParameter componentwise
                        cameraParameter = new ControlCameraParameter();

                        if (isNonePan)
                        {
                            cameraParameter.Pan = ControlCameraParameter.DirectionPanList.None.ToString();
                        }
                        else
                        {
                            prePanState = prepre_PanState;
                            prePanSpeed = prepre_PanSpeed;
                        }

                        if (isNoneTilt)
                        {
                            cameraParameter.Tilt = ControlCameraParameter.DirectionTiltList.None.ToString();
                        }
                        else
                        {
                            preTiltState = prepre_TiltState;
                            preTiltSpeed = prepre_TiltSpeed;
                        }

                        if (isNoneZoom)
                        {
                            cameraParameter.Zoom = ControlCameraParameter.DirectionZoomList.None.ToString();
                        }
                        else
                        {
                            preZoomState = prepre_ZoomState;
                            preZoomSpeed = prepre_ZoomSpeed;
                        }

                    }
                    else if (isMaxPanSpeed || isMaxTiltSpeed || isHasZoomCtrl)
                    {
                        // The command passes and the timer restarts a full interval; Change(-1,
                        // -1) stops it before re-arming it as one-shot.
                        performIntervalTimer.Change(-1, -1);
                        performIntervalTimer.Change(performInterval, -1);
                    }
                    else
                    {
                        // Otherwise all axes revert to the snapshot and null is returned, so the
                        // same change is seen again next call.
                        prePanState = prepre_PanState;
                        prePanSpeed = prepre_PanSpeed;
                        preTiltState = prepre_TiltState;
                        preTiltSpeed = prepre_TiltSpeed;
                        preZoomState = prepre_ZoomState;
                        preZoomSpeed = prepre_ZoomSpeed;
                        isChange = false;
                    }
                }
                else
                {
                    // Outside an interval the command always passes; with an interval of -1 the
                    // flag stays false and Change(-1, -1) leaves the timer stopped, so nothing is
                    // throttled. E.g. 400 treats the next 400 ms as an interval.
                    if (performInterval != -1)
                    {
                        isInPerformInterval = true;
                    }
                    performIntervalTimer.Change(performInterval, -1);
                }
            }

            return isChange ? cameraParameter : null;
        }


        /// <summary>
        /// Linear map: angle = beginningAnglePlay + 1 gives slowest and each step adds (fastest -
        /// slowest)/(speedSteps - 1). E.g. slowest 2000, fastest 6040, 90 steps, dead zone 10:
        /// angle 11 gives 2000, 55 gives 3997 and 100 gives 6040. Nothing clamps the result, so
        /// angles above 100 go past fastest.
        /// </summary>
        private int CalculateSpeed(int angle, int slowest, int fastest, int speedSteps, int beginningAnglePlay)
        {
            int speed = int.MinValue;

            // Speed added per step past the dead zone, computed in double so the fraction is kept.
            double v = ((double)fastest - slowest) / ((double)speedSteps - 1);
            double w = angle - beginningAnglePlay - 1;
            // Rounded to the nearest whole number, with .5 moving away from zero.
            speed = (int)Math.Round(w * v + slowest, 0, MidpointRounding.AwayFromZero);

            return speed;
        }

    }
}
