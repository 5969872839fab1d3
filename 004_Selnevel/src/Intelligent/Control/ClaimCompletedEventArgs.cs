/*
 * Event data holding one success flag for a claim completion, set by the constructor.
 */
using System;

namespace Selnevel.Intelligent.Control
{
    public class ClaimCompletedEventArgs : EventArgs
    {
        public bool IsSucceed{get; set;}

        public ClaimCompletedEventArgs(bool isSucceed)
        {
            this.IsSucceed = isSucceed;
        }
    }
}
