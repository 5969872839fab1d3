/*
 * Creates the viewer's WPF font family from a localized string resource, so the font follows
 * whichever display culture AdminViewerString settles on.
 */
using System.Text;
using System.Windows.Media;
using System.Windows;








namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// AdminViewerFontFamily
    /// </summary>
    public class AdminViewerFontFamily
    {

        /// <summary>
        /// フォントファミリー取得
        /// </summary>
        /// <returns></returns>
        public static FontFamily GetFontFamily()
        {
            return new FontFamily(AdminViewerString.GetString("Other_FontFamily"));
        }
    }
}
