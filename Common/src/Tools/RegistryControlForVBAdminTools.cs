using System;
using Microsoft.Win32;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// Reads and writes the admin tools' values under the current user's registry. A one-argument
    /// name lives under the tools' own key and may carry a sub-path ("Log\ShowAll"); the
    /// two-argument form reads any current-user sub-key (the browser's own settings).
    /// Windows host piece: Mono keeps its own registry files.
    /// </summary>
    public static class RegistryControlForVBAdminTools
    {
        /// <summary>The tools' own key under HKEY_CURRENT_USER.</summary>
        internal const string TOOLS_KEY = @"Software\Selnevel\VBAdminTools";

        /// <summary>Reads a value of the tools' key, or null when it is missing.</summary>
        public static object ReadRegistryValue(string name)
        {
            string subKey, valueName;
            SplitName(name, out subKey, out valueName);
            return ReadRegistryValue(subKey, valueName);
        }

        /// <summary>Reads a value of an absolute current-user sub-key, or null when it is missing.</summary>
        public static object ReadRegistryValue(string subKey, string name)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey))
                {
                    return key == null ? null : key.GetValue(name);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Writes a value of the tools' key, creating the key when needed.</summary>
        public static void WriteRegistryValue(string name, object value, RegistryValueKind kind)
        {
            string subKey, valueName;
            SplitName(name, out subKey, out valueName);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey))
            {
                key.SetValue(valueName, value, kind);
            }
        }

        /// <summary>Deletes a value of the tools' key; a missing value is no error.</summary>
        internal static void DeleteRegistryValue(string name)
        {
            string subKey, valueName;
            SplitName(name, out subKey, out valueName);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey, true))
            {
                if (key != null)
                {
                    key.DeleteValue(valueName, false);
                }
            }
        }

        /// <summary>Deletes a sub-key of the tools' key with all it holds; a missing key is no error.</summary>
        internal static void DeleteSubKey(string subKey)
        {
            Registry.CurrentUser.DeleteSubKeyTree(TOOLS_KEY + @"\" + subKey, false);
        }

        private static void SplitName(string name, out string subKey, out string valueName)
        {
            name = name ?? string.Empty;
            int index = name.LastIndexOf('\\');
            subKey = index < 0 ? TOOLS_KEY : TOOLS_KEY + @"\" + name.Substring(0, index);
            valueName = name.Substring(index + 1);
        }
    }
}
