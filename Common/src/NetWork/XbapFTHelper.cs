using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Selnevel.Common.NetWork
{
    /// <summary>
    /// Thin wrapper of the browser host (PresentationHost) that runs the XBAP: the host page's
    /// script window, the browser kind, the screen DPI and the status bar.
    /// Windows host piece: off the browser the answers are empty.
    /// </summary>
    public static class XbapFTHelper
    {
        /// <summary>The host page's script window, or null when not browser-hosted.</summary>
        public static object GetHostWindow()
        {
            try
            {
                return BrowserInteropHelper.IsBrowserHosted ? BrowserInteropHelper.HostScript : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>True when the hosting browser is Internet Explorer.</summary>
        public static bool IsBrowserTypeIE()
        {
            try
            {
                dynamic window = GetHostWindow();
                if (window == null)
                {
                    return false;
                }
                string userAgent = window.navigator.userAgent;
                return userAgent.Contains("MSIE") || userAgent.Contains("Trident");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The window's DPI (96 at 100%); the values stay as passed when it can't be read.</summary>
        public static void GetDpi(Window window, ref float dpiX, ref float dpiY)
        {
            PresentationSource source = window == null ? null : PresentationSource.FromVisual(window);
            if (source != null && source.CompositionTarget != null)
            {
                Matrix m = source.CompositionTarget.TransformToDevice;
                dpiX = (float)(96.0 * m.M11);
                dpiY = (float)(96.0 * m.M22);
            }
        }

        /// <summary>Shows a text in the browser's status bar.</summary>
        public static void SetStatusBarText(string text)
        {
            try
            {
                dynamic window = GetHostWindow();
                if (window != null)
                {
                    window.status = text;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The host the program was launched from, or "" for a local file.</summary>
        public static string GetHostName()
        {
            Uri source = BrowserInteropHelper.Source;
            return (source == null || source.IsFile) ? string.Empty : source.Host;
        }
    }
}
