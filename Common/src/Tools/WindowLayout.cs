using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// The browser window that hosts a tool: no maximize button at start, and a size given by the
    /// frame once it has found the window. Windows host piece (user32).
    /// </summary>
    public static class WindowLayout
    {
        private const int GA_ROOT = 2;
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_FRAMECHANGED = 0x0020;

        [DllImport("user32")]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        [DllImport("user32")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr after, int x, int y, int width, int height, uint flags);

        /// <summary>Takes the maximize button off the browser window that hosts the program.</summary>
        public static void SetWindowOption()
        {
            try
            {
                Window window = Application.Current == null ? null : Application.Current.MainWindow;
                IntPtr handle = window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
                IntPtr root = handle == IntPtr.Zero ? IntPtr.Zero : GetAncestor(handle, GA_ROOT);
                if (root != IntPtr.Zero)
                {
                    SetWindowLong(root, GWL_STYLE, GetWindowLong(root, GWL_STYLE) & ~WS_MAXIMIZEBOX);
                    SetWindowPos(root, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE | SWP_FRAMECHANGED | SWP_NOSIZE);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Resizes a window, keeping its position.</summary>
        public static void SetWindowSize(IntPtr hwnd, int width, int height)
        {
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, width, height, SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE);
        }
    }
}
