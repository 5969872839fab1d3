/*
 * Looks up an application-wide WPF resource by key through the running App instance; FindResource
 * throws if no resource has the key.
 */
using System.Windows;

namespace Selnevel.AdminTool.AdminViewer
{
    public class AdminViewerResource
    {
        /// <summary>
        /// 指定したキーに関連づけられたリソースを取得する
        /// </summary>
        /// <param name="key">Resource のディレクティブ類に記述してあるキー</param>
        /// <returns>Resource のディレクティブ類に記述してあるキーに関連づけられたリソース</returns>
        public static object GetResource(string key)
        {
            if (Application.Current != null)
            {
                return (Application.Current as App).FindResource(key);
            }
            // Outside a running application, such as in a designer or a test with no Application,
            // there is nothing to search, so null is returned.
            return null;
        }
    }    
}
