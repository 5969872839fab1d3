using System;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// One preset or home position as the camera's admin items hold it: pan, tilt and zoom in
    /// hundredths of a degree (int.MinValue when unset) and the camera settings applied with it.
    /// The enum numbers are the codes of the admin items.
    /// </summary>
    public class PTZInfo
    {
        /// <summary>Shade correction: off, levels 1 to 7, auto, external trigger.</summary>
        public enum ShadeCorrectionMode
        {
            Non = 0,
            off = Non,
            Auto = 8,
            auto = Auto,
            ExternalTrigger = 9,
            Manual = 10,
        }

        /// <summary>Defog: off, levels 1 to 7, auto, external trigger.</summary>
        public enum DefogMode
        {
            Non = 0,
            off = Non,
            Auto = 8,
            AUTO = Auto,
            auto = Auto,
            ExternalTrigger = 9,
        }

        public enum FocusMode
        {
            auto = 0,
            manual = 1,
            Manual = manual,
            OnePush = manual,
            Value = 2,
            Fixed = Value,
            infinity = 3,
        }

        public enum WhiteBalanceMode
        {
            auto = 0,
            manual = 1,
            RValueBValue = manual,
            White_Preset = manual,
            fluorescent_h = 2,
            fluorescent_l = 3,
            fluorescent_w = 4,
            Fluorescent = fluorescent_w,
            halogen = 5,
            Incandescent_lamp = halogen,
            mercury = 6,
            Mercury_lamp = mercury,
            sodium = 7,
            Sodium_lighting = sodium,
            Outdoor = 8,
            Outdoor_1 = Outdoor,
            Outdoor2 = 9,
            Outdoor_2 = Outdoor2,
            Indoor = 10,
            ATW = 11,
            OnePush = 12,
            PriorityAuto = 13,
        }

        /// <summary>White balance R and B gain when none is set.</summary>
        public const int DEFAULT_GAIN_LEVEL = 0;

        /// <summary>Item codes of the shade and defog modes ("0" auto, "1" level, "2" external trigger).</summary>
        private const string MODE_AUTO = "0";
        private const string MODE_EXTERNAL_TRIGGER = "2";

        public int Pan { get; set; } = int.MinValue;
        public int Tilt { get; set; } = int.MinValue;
        public int Zoom { get; set; } = int.MinValue;
        public bool IsApply { get; set; }
        public string PresetName { get; set; } = string.Empty;
        public string PresetNameML { get; set; } = string.Empty;
        public int Brightness { get; set; }
        public int FocusValue { get; set; }
        public int WhiteBalanceRGain { get; set; } = DEFAULT_GAIN_LEVEL;
        public int WhiteBalanceBGain { get; set; } = DEFAULT_GAIN_LEVEL;
        public int CameraNum { get; set; }
        public FocusMode Focus { get; set; }
        public WhiteBalanceMode WhiteBalance { get; set; }
        public ShadeCorrectionMode ShadeCorrection { get; set; }
        public DefogMode Defog { get; set; }

        /// <summary>Takes every value of another record; a null one leaves this one as it is.</summary>
        public void Copy(PTZInfo other)
        {
            if (other == null)
            {
                return;
            }
            Pan = other.Pan;
            Tilt = other.Tilt;
            Zoom = other.Zoom;
            IsApply = other.IsApply;
            PresetName = other.PresetName;
            PresetNameML = other.PresetNameML;
            Brightness = other.Brightness;
            FocusValue = other.FocusValue;
            WhiteBalanceRGain = other.WhiteBalanceRGain;
            WhiteBalanceBGain = other.WhiteBalanceBGain;
            CameraNum = other.CameraNum;
            Focus = other.Focus;
            WhiteBalance = other.WhiteBalance;
            ShadeCorrection = other.ShadeCorrection;
            Defog = other.Defog;
        }

        /// <summary>A position record; see <see cref="ParseValues"/>.</summary>
        public static PTZInfo Parse(string[] values)
        {
            PTZInfo info = new PTZInfo();
            ParseValues(info, values, 0);
            return info;
        }

        /// <summary>
        /// Reads the position values from <paramref name="start"/>: pan, tilt, zoom ("12.34" is
        /// 1234, "" unset); then, for PT and PTZ cameras, shade mode and level, white balance, R
        /// and B gain, brightness, focus mode and value (PTZ only, 13 values against PT's 11),
        /// defog mode and level. A FIX camera has the first three only.
        /// </summary>
        protected static void ParseValues(PTZInfo info, string[] values, int start)
        {
            int count = values.Length - start;
            int i = start;
            info.Pan = ParseAngle(values[i++]);
            info.Tilt = ParseAngle(values[i++]);
            info.Zoom = ParseAngle(values[i++]);
            if (count < 11)
            {
                return;
            }
            string shadeMode = values[i++];
            int shadeLevel = ParseInt(values[i++]);
            info.ShadeCorrection = shadeMode == MODE_AUTO ? ShadeCorrectionMode.Auto
                : shadeMode == MODE_EXTERNAL_TRIGGER ? ShadeCorrectionMode.ExternalTrigger
                : (ShadeCorrectionMode)shadeLevel;
            info.WhiteBalance = (WhiteBalanceMode)ParseInt(values[i++]);
            info.WhiteBalanceRGain = ParseInt(values[i++]);
            info.WhiteBalanceBGain = ParseInt(values[i++]);
            info.Brightness = ParseInt(values[i++]);
            if (count >= 13)
            {
                info.Focus = (FocusMode)ParseInt(values[i++]);
                info.FocusValue = ParseInt(values[i++]);
            }
            string defogMode = values[i++];
            int defogLevel = ParseInt(values[i++]);
            info.Defog = defogMode == MODE_AUTO ? DefogMode.Auto
                : defogMode == MODE_EXTERNAL_TRIGGER ? DefogMode.ExternalTrigger
                : (DefogMode)defogLevel;
        }

        /// <summary>Degrees as text to hundredths; "" (or no number) is int.MinValue.</summary>
        internal static int ParseAngle(string text)
        {
            double value = double.NaN;
            return DoubleForVBAdminTools.TryParse(text, ref value)
                ? (int)Math.Round(value * 100, MidpointRounding.AwayFromZero)
                : int.MinValue;
        }

        private static int ParseInt(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : 0;
        }
    }

    /// <summary>
    /// A preset: apply flag, name, multi-language name and an unused item, then the position
    /// values (ea00-ea06, ea16, ea12-ea15, ea07, ea09, ea10, ea17, ea18).
    /// </summary>
    public class PresetInfo : PTZInfo
    {
        public new static PresetInfo Parse(string[] values)
        {
            PresetInfo info = new PresetInfo
            {
                IsApply = values[0] == "1",
                PresetName = values[1],
                PresetNameML = values[2],
            };
            ParseValues(info, values, 4);
            return info;
        }
    }

    /// <summary>A home position: the position values (db11-db14, db27, db28, db60-db64, db67, db68).</summary>
    public class HomeInfo : PTZInfo
    {
        public new static HomeInfo Parse(string[] values)
        {
            HomeInfo info = new HomeInfo();
            ParseValues(info, values, 0);
            return info;
        }
    }
}
