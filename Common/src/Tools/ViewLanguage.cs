using System;
using System.Linq;

namespace Selnevel.Common.Tools
{
    /// <summary>The UI languages the tools ship texts for.</summary>
    public static class ViewLanguage
    {
        public const string EN = "en";
        public const string ZH = "zh";
        public const string ZH_HANS = "zh-Hans";

        /// <summary>Two-letter codes of the shipped UI languages.</summary>
        private static readonly string[] GLOBAL_MODEL_TWO_LETTERS = { "ja", EN, "fr", "it", "de", "es", ZH };

        /// <summary>True when the two-letter code is a shipped UI language.</summary>
        public static bool IsGlobalModelTwoLetter(string twoLetter)
        {
            return GLOBAL_MODEL_TWO_LETTERS.Contains(twoLetter, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>True for a shipped UI language other than English (these show the multi-language names).</summary>
        public static bool IsGlobalModelTwoLetterExceptEN(string twoLetter)
        {
            return IsGlobalModelTwoLetter(twoLetter) && !string.Equals(twoLetter, EN, StringComparison.OrdinalIgnoreCase);
        }
    }
}
