/*
 * Looks up a resource key in the running application's merged dictionaries and returns null when
 * no Application instance exists.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Selnevel.AdminTool.AdminTools
{
    public class AdminToolsResource
    {
        /// <summary>
        /// 指定したキーのリソースを返す
        /// </summary>
        /// <param name="key">string型のキーを指定してください。</param>
        /// <returns>指定したキーのリソース</returns>
        public static object GetResource(string key)
        {
            if (Application.Current != null)
            {
                // WPF's FindResource throws when the key is absent, rather than returning null.
                return ((App)Application.Current).FindResource(key);
            }
            return null;
        }
    }
}
