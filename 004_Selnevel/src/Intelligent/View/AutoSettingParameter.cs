/*
 * Auto-setting ratio thresholds as fractions: covered at 0.9 and contained at 0.8.
 */
namespace Selnevel.Intelligent.View
{
    public static class AutoSettingParameter
    {
        public const double CoveredRate = 0.9;
        public const double ContainedRate = 0.8;
    }
}
