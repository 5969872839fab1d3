using System.Globalization;

namespace Selnevel.Common.Tools
{
    /// <summary>Numbers as the camera writes them: invariant culture, "." as the decimal point.</summary>
    public static class DoubleForVBAdminTools
    {
        /// <summary>
        /// The value as text: with exactly two decimals when <paramref name="isTwoDecimals"/>
        /// ("12.30", so callers may drop the point to get hundredths), else as short as it goes ("7.5").
        /// </summary>
        public static string ConvertString(this double value, bool isTwoDecimals = false)
        {
            return value.ToString(isTwoDecimals ? "F2" : "G", CultureInfo.InvariantCulture);
        }

        public static double Parse(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>Parses into <paramref name="value"/>; false, and the value unchanged, when the text is no number.</summary>
        public static bool TryParse(string text, ref double value)
        {
            double result;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                value = result;
                return true;
            }
            return false;
        }
    }
}
