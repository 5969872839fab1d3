/*
 * Extends the camera control parameters with the day/night custom memory items. Every property
 * starts unset: int.MinValue for numbers and -1 cast to the enum for modes. ControlCameraQuery
 * therefore sends only what the caller assigns, and SetResult fills these properties from the
 * response.
 */
namespace Selnevel.Common.NetWork.WVHttp
{
    /// <summary>
    /// デイナイト(カスタムメモリ)制御パラメータ
    /// control.cgi で c.1.memory[.番号]=コマンド と c.1.memory[.番号].アイテム=値 として送る。
    /// </summary>
    public class OperateDayNightCameraControlParameter : ControlCameraParameter
    {
        public enum CommandList
        {
            CustomMemory, CustomMemoryRegister, CustomMemoryRegisterNotPTZ, CustomMemorySetting, GetCustomMemory,
            /// <summary>
            /// recall is an alias of MemoryRecall, so parsing "recall" yields MemoryRecall.
            /// </summary>
            IsPTZOperation, MemoryApply, MemoryRecall, recall = MemoryRecall, RecallPreset, AHGetMemoryStart, AHGetMemoryEnd,
            Apply, Save,
        }
        /// <summary>
        /// These new enums and the new properties below hide the base members of the same names.
        /// Code holding a ControlCameraParameter reference still sees the base members.
        /// </summary>
        public new enum ExposureMode { AutoMode, Manual, Flickerless, Flickerless2, Priority }
        public new enum FocusMode { Auto, Manual, Infinitiy }
        public new enum WhiteBalanceMode { Auto, Manual, Sunlight, Warm, White, Sodium, Mercury, Halogen }
        public enum PhotometryMode { SetCenter, Average, Spot }
        public new enum ShadeCorrectionMode { Off, Auto, Manual }
        public new enum DefogMode { Off, Auto, Manual }
        public new enum DayNightChangeMode { Auto, Manual }
        /// <summary>
        /// on and off are aliases of On (0) and Off (1), so either spelling parses to the same
        /// value.
        /// </summary>
        public new enum OnOff { On, on = On, Off, off = Off }

        /// <summary>
        /// カスタムメモリ番号 (1～4)
        /// </summary>
        public int ParamNum { get; set; } = int.MinValue;
        /// <summary>
        /// -1 matches no member and is the unset mark that the enum Add overload skips.
        /// </summary>
        public CommandList Command { get; set; } = (CommandList)(-1);
        public int Brightness { get; set; } = int.MinValue;
        public int SS { get; set; } = int.MinValue;
        public int AutoSS { get; set; } = int.MinValue;
        public PhotometryMode Photometry { get; set; } = (PhotometryMode)(-1);
        public new ExposureMode Exposure { get; set; } = (ExposureMode)(-1);
        public new FocusMode Focus { get; set; } = (FocusMode)(-1);
        public new ShadeCorrectionMode Shade { get; set; } = (ShadeCorrectionMode)(-1);
        public new DefogMode Defog { get; set; } = (DefogMode)(-1);
        public new WhiteBalanceMode WhiteBlance { get; set; } = (WhiteBalanceMode)(-1);
        public new OnOff DayNight { get; set; } = (OnOff)(-1);
        public new DayNightChangeMode DayNightChange { get; set; } = (DayNightChangeMode)(-1);
    }
}
