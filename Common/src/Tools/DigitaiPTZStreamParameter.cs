using System;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Common.Tools
{
    /// <summary>The video stream that carries the digital PTZ crop window, and its info item names.</summary>
    public static class DigitaiPTZStreamParameter
    {
        /// <summary>Number of the crop window's stream (the "n" of w.n.* items).</summary>
        public const int DptzStreamNum = 2;

        /// <summary>
        /// The item names with the stream number put in for "{0}" ("w.{0}.pan" gives "w.2.pan");
        /// the crop stream is the same on every camera, so the camera information isn't needed
        /// to choose it.
        /// </summary>
        public static string[] GetCameraInfoParameterList(CameraInformation cameraInformation, string[] names)
        {
            return Array.ConvertAll(names, name => string.Format(name, DptzStreamNum));
        }
    }
}
