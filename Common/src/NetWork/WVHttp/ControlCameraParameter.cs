namespace Selnevel.Common.NetWork.WVHttp
{
    /// <summary>
    /// カメラ制御パラメータ (control.cgi の c.1.* アイテム)
    /// 未設定は int.MinValue、モードは (T)(-1)、Pan/Tilt/Zoom は null で、送らない (方向の "None" も送らない)。
    /// </summary>
    public class ControlCameraParameter
    {
        /// <summary>
        /// Aliases share one value, so the value alone cannot tell which spelling was assigned. The
        /// text sent is whatever WVHttpRequest.CameraText gives for that value.
        /// </summary>
        public enum DirectionPanList { STOP, LEFT, Left = LEFT, RIGHT, Right = RIGHT, None }
        public enum DirectionTiltList { STOP, UP, Up = UP, DOWN, Down = DOWN, None }
        public enum DirectionZoomList { Stop, None, Tele, Wide }
        public enum PanTiltSpeedMode { PROPORTIONALLY_ANGLE, Angle = PROPORTIONALLY_ANGLE, EVERY_OPERATION_GRADE, Absolute = EVERY_OPERATION_GRADE, VELOCITY_BY_OPERATION_MODE }
        public enum DayNightChangeMode { Auto, Manual }
        /// <summary>
        /// On is 0 and Off is 1. The default (T)(-1) has no member name and means "not set".
        /// </summary>
        public enum OnOff { On, on = On, Off, off = Off }
        public enum ExposureMode
        {
            Auto, auto = Auto, Manual, manual = Manual, FlickerFree, flickerfree = FlickerFree,
            FlickerFree2, flickerfree2 = FlickerFree2, Tv, tv = Tv, fixExp, curve, Unknown,
        }
        public enum FocusMode
        {
            Auto, auto = Auto,
            Manual, manual = Manual, Manual_Focus = Manual, ManualFocus = Manual, MF = Manual,
            Infinity, infinity = Infinity, InfinityFocus = Infinity,
            OneShotAF, One_Shot_AF = OneShotAF, OneShot = OneShotAF, OnePush = OneShotAF,
            Value, Stop_MF, Near, Far,
        }
        public enum ShadeCorrectionMode
        {
            Off, OFF = Off, off = Off, On, ON = On, on = On, Auto, auto = Auto, Manual, manual = Manual,
            ManualMaximum, Fixed, fixState, Nomal,
        }
        public enum DefogMode { Off, OFF = Off, off = Off, ON, on = ON, Auto, AUTO = Auto, auto = Auto, Manual, manual = Manual }
        public enum WhiteBalanceMode
        {
            Auto, auto = Auto, ATW, PriorityAuto, Manual, manual = Manual,
            FluorescentH, fluorescent_h = FluorescentH, FluorescentL, fluorescent_l = FluorescentL,
            FluorescentW, fluorescent_w = FluorescentW, Fluorescent, Halogen, halogen = Halogen, Incandescent_Lamp,
            Mercury, mercury = Mercury, Mercury_Lamp = Mercury, Sodium, sodium = Sodium, Sodium_Lighting = Sodium,
            Outdoor, Outdoor_1 = Outdoor, Outdoor2, Outdoor_2 = Outdoor2, Indoor, OnePush, OneShotWB = OnePush,
            Lock, fixWB = Lock, None,
            PresetDayLight, PresetTungsten, PresetFluorescent, PresetShadow, PresetCloudy, PresetBulbA,
        }

        /// <summary>
        /// Sent as URL-escaped text. Null, empty or exactly "None" is not sent.
        /// </summary>
        public string Pan { get; set; }
        public string Tilt { get; set; }
        public string Zoom { get; set; }

        /// <summary>
        /// 制御後の値 (応答から。無ければ int.MinValue)
        /// </summary>
        public int ResultPan { get; set; } = int.MinValue;
        /// <summary>
        /// SetResult writes these only when the response has a numeric value. They are never reset,
        /// so reusing the object keeps results from an earlier call.
        /// </summary>
        public int ResultTilt { get; set; } = int.MinValue;
        public int ResultZoom { get; set; } = int.MinValue;

        public string PanSpeedModeDirection { get; set; }
        public string TiltSpeedModeDirection { get; set; }
        /// <summary>
        /// int.MinValue is the "not set" marker, so it can never be sent as a real value.
        /// </summary>
        public int PanSpeedDirection { get; set; } = int.MinValue;
        public int TiltSpeedDirection { get; set; } = int.MinValue;
        public int PanSpeedDirectionProportionalToAngle { get; set; } = int.MinValue;
        public int TiltSpeedDirectionProportionalToAngle { get; set; } = int.MinValue;
        public int ZoomSpeedDirection { get; set; } = int.MinValue;
        public int AEBrightness { get; set; } = int.MinValue;
        public int ShadeParam { get; set; } = int.MinValue;
        public int DefogParam { get; set; } = int.MinValue;
        public int FocusValue { get; set; } = int.MinValue;
        /// <summary>
        /// The R and B gains are sent only together, as "R-B". Setting just one of them sends
        /// nothing.
        /// </summary>
        public int WhiteBlanceRGain { get; set; } = int.MinValue;
        public int WhiteBlanceBGain { get; set; } = int.MinValue;
        public int MESS { get; set; } = int.MinValue;
        public int MEIris { get; set; } = int.MinValue;
        public int MEGain { get; set; } = int.MinValue;
        /// <summary>
        /// When set, the pan/tilt/zoom and speed items use the prefix "w.N" instead of "c.1". All
        /// other items stay under "c.1".
        /// </summary>
        public int WNumber { get; set; } = int.MinValue;
        public int ChangeCameraNumber { get; set; } = int.MinValue;
        public int RMeta { get; set; } = int.MinValue;
        public int RRestart { get; set; } = int.MinValue;
        public int NoiseReduction { get; set; } = int.MinValue;
        public int ApertureCompensation { get; set; } = int.MinValue;
        public int Saturation { get; set; } = int.MinValue;
        /// <summary>
        /// Names the item "o.N". Without it, OutputDeviceControl is not sent.
        /// </summary>
        public int OutputDeviceNumber { get; set; } = int.MinValue;
        /// <summary>
        /// Enum properties default to -1. Add(Enum) skips any negative value.
        /// </summary>
        public OnOff OutputDeviceControl { get; set; } = (OnOff)(-1);
        public OnOff DayNight { get; set; } = (OnOff)(-1);
        public DayNightChangeMode DayNightChange { get; set; } = (DayNightChangeMode)(-1);
        public ExposureMode Exposure { get; set; } = (ExposureMode)(-1);
        public FocusMode Focus { get; set; } = (FocusMode)(-1);
        public ShadeCorrectionMode Shade { get; set; } = (ShadeCorrectionMode)(-1);
        public DefogMode Defog { get; set; } = (DefogMode)(-1);
        public WhiteBalanceMode WhiteBlance { get; set; } = (WhiteBalanceMode)(-1);
    }
}
