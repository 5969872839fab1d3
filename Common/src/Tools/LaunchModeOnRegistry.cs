namespace Selnevel.Common.Tools
{
    /// <summary>
    /// The launch mode a developer sets in the registry (DWORD "LaunchMode" under the tools' key):
    /// 0 or absent starts normally, 1 shows the version, 2 opens the message page, 3 runs standalone.
    /// </summary>
    public static class LaunchModeOnRegistry
    {
        private const string REGISTRY_KEY_LAUNCH_MODE = "LaunchMode";

        /// <summary>Launch modes; the spellings the tools use for one mode share its value.</summary>
        public enum LaunchMode
        {
            Normal = 0,
            Version = 1,
            APP_VERSION = Version,
            AppersionInfoMode = Version,
            Debug = Version,
            Message = 2,
            MessageDebug = Message,
            MESSAGE_DEBUG = Message,
            Console = Message,
            DebugMode = Message,
            STANDALONE = 3,
        }

        public static LaunchMode GetLaunchMode()
        {
            object value = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_LAUNCH_MODE);
            return value is int ? (LaunchMode)(int)value : LaunchMode.Normal;
        }
    }
}
