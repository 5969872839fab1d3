/*
 * Event data that hands one ControlCameraParameter to handlers through ControlCamaraParam; the
 * constructor stores the reference, and handlers may replace it later.
 */
using System;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Intelligent.Control
{
    public class ControlCameraEventArgs : EventArgs
    {
        public ControlCameraParameter ControlCamaraParam{get; set;}

        public ControlCameraEventArgs(ControlCameraParameter controlCamaraParam)
        {
            this.ControlCamaraParam = controlCamaraParam;
        }
    }
}
