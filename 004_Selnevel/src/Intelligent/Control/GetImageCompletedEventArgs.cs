/*
 * Event data carrying the raw image bytes; the constructor stores the array reference without
 * copying.
 */
using System;

namespace Selnevel.Intelligent.Control
{
    public class GetImageCompletedEventArgs : EventArgs
    {
        public byte[] ImageData{get;set;}

        public GetImageCompletedEventArgs(byte[] imageData)
        {
            this.ImageData = imageData;
        }
    }
}
