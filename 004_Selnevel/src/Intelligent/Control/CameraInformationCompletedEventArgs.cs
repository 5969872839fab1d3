/*
 * Carries one CameraInformation object to handlers of a completion event; the constructor stores
 * it, and it stays settable afterwards.
 */
using System;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Intelligent.Control
{
    public class CameraInformationCompletedEventArgs : EventArgs
    {
        public CameraInformation CameraInfo { get; set; }

        public CameraInformationCompletedEventArgs(CameraInformation cameraInfo)
        {
            CameraInfo = cameraInfo;
        }
    }
}
