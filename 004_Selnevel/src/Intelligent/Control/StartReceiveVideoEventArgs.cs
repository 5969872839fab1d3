/*
 * Event data handing a VideoStreamParameter to handlers that start video reception; the
 * constructor stores it, and it stays settable.
 */
using System;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Intelligent.Control
{
    public class StartReceiveVideoEventArgs : EventArgs
    {
        public VideoStreamParameter VideoStreamParam{get; set;}

        public StartReceiveVideoEventArgs(VideoStreamParameter videoStreamParam)
        {
            this.VideoStreamParam = videoStreamParam;
        }
    }
}
