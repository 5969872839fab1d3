/*
 * Looks up a localized string resource by key, choosing the display culture once and storing it on
 * the App. The resource name comes from formatting the Other_KeyFormat resource with the key and
 * the upper-case culture code.
 */
using System;
using System.Windows;
using System.Threading;









namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// AdminViewerString
    /// </summary>
    public class AdminViewerString
    {

        /// <summary>
        /// 文字列取得
        /// </summary>
        /// <returns></returns>
        public static string GetString(string key)
        {

            // Without a running application there are no resources to search, so an empty string
            // is returned.
            if (Application.Current != null)
            {
                // The first call seeds DisplayCulture from the thread's UI culture, and later
                // calls reuse the stored value.
                if (string.IsNullOrEmpty(((App)Application.Current).DisplayCulture))
                {
                    ((App)Application.Current).DisplayCulture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                }

                // Any culture other than ja, en, fr, it, de or es is replaced by en and stored, so
                // zh becomes en.
                if ((!((App)Application.Current).DisplayCulture.Equals("ja", StringComparison.CurrentCultureIgnoreCase))
                    && (!((App)Application.Current).DisplayCulture.Equals("en", StringComparison.CurrentCultureIgnoreCase))
                    && (!((App)Application.Current).DisplayCulture.Equals("fr", StringComparison.CurrentCultureIgnoreCase))
                    && (!((App)Application.Current).DisplayCulture.Equals("it", StringComparison.CurrentCultureIgnoreCase))
                    && (!((App)Application.Current).DisplayCulture.Equals("de", StringComparison.CurrentCultureIgnoreCase))
                    && (!((App)Application.Current).DisplayCulture.Equals("es", StringComparison.CurrentCultureIgnoreCase)))
                { 
                    ((App)Application.Current).DisplayCulture = "en";
                }

                // For key Title with culture fr, Title and FR go into the format; FindResource
                // throws if either resource is missing.
                return (string)((App)Application.Current).FindResource(string.Format((string)((App)Application.Current).FindResource("Other_KeyFormat"), key, ((App)Application.Current).DisplayCulture.ToUpperInvariant()));
            }

            return string.Empty;
        }
    }
}
