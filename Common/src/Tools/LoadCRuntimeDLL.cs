using System;
using System.Runtime.InteropServices;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// Loads the C runtime that the native DLLs need when the program runs on a runtime below 4
    /// (the 4.x runtime brings its own). Windows host piece.
    /// </summary>
    public static class LoadCRuntimeDLL
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        public static void LoadDLL()
        {
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadLibrary("msvcr80.dll");
            }
        }
    }
}
