using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Markup;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// Localized resources that ship beside the program in a folder per culture
    /// ("ja-JP\X.resources.dll", "ja\VBTools.txt"). Null means none: the callers then use the
    /// resources built into the program.
    /// </summary>
    public static class ResourceLoader
    {
        /// <summary>
        /// The resource dictionary compiled as <paramref name="baml"/> in the satellite
        /// <paramref name="dll"/> of the current UI culture (or its parent), or null.
        /// </summary>
        public static ResourceDictionary LoadResource(string dll, string baml)
        {
            try
            {
                string path = FindCultureFile(CultureInfo.CurrentUICulture, dll);
                if (path == null)
                {
                    return null;
                }
                Assembly satellite = Assembly.LoadFrom(path);
                foreach (string name in satellite.GetManifestResourceNames())
                {
                    using (ResourceReader reader = new ResourceReader(satellite.GetManifestResourceStream(name)))
                    {
                        foreach (DictionaryEntry entry in reader)
                        {
                            if (string.Equals((string)entry.Key, baml, StringComparison.OrdinalIgnoreCase))
                            {
                                return XamlReader.Load(new Baml2006Reader((Stream)entry.Value)) as ResourceDictionary;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>A file of the current UI culture's folder; see the five-argument form.</summary>
        public static object LoadResource(string file, string key, bool isBinary, bool isFallbackToEnglish)
        {
            return LoadResource(CultureInfo.CurrentUICulture.Name, file, key, isBinary, isFallbackToEnglish);
        }

        /// <summary>
        /// A file of a language's folder beside the program: its bytes when
        /// <paramref name="isBinary"/>, else its UTF-8 text (<paramref name="key"/> names no part of
        /// a plain file: the tools pass ""). Null when there is none; with
        /// <paramref name="isFallbackToEnglish"/> the English file is tried next.
        /// </summary>
        public static object LoadResource(string language, string file, string key, bool isBinary, bool isFallbackToEnglish)
        {
            try
            {
                string path = FindCultureFile(CultureInfo.GetCultureInfo(language), file);
                if (path != null)
                {
                    byte[] bytes = File.ReadAllBytes(path);
                    return isBinary ? (object)bytes : Encoding.UTF8.GetString(bytes);
                }
            }
            catch (Exception)
            {
            }
            return isFallbackToEnglish && language != ViewLanguage.EN
                ? LoadResource(ViewLanguage.EN, file, key, isBinary, false)
                : null;
        }

        /// <summary>The file in the folder of the culture or of its nearest parent, or null.</summary>
        private static string FindCultureFile(CultureInfo culture, string file)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            for (; !string.IsNullOrEmpty(culture.Name); culture = culture.Parent)
            {
                string path = Path.Combine(Path.Combine(baseDirectory, culture.Name), file);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }
    }
}
