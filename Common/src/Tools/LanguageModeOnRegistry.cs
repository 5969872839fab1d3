using Microsoft.Win32;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// The UI language that the frame or the viewer chose, handed to the tools they open through
    /// the registry.
    /// </summary>
    public static class LanguageModeOnRegistry
    {
        private const string REGISTRY_KEY_LANGUAGE = "LanguageMode";

        /// <summary>The chosen language (a culture name), or "" when none is set.</summary>
        public static string GetLanguageData()
        {
            return RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_LANGUAGE) as string ?? string.Empty;
        }

        public static void SetLanguageData(string language)
        {
            RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_KEY_LANGUAGE, language ?? string.Empty, RegistryValueKind.String);
        }

        public static void ClearLanguageData()
        {
            RegistryControlForVBAdminTools.DeleteRegistryValue(REGISTRY_KEY_LANGUAGE);
        }
    }
}
