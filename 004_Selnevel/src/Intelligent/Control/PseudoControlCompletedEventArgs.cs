/*
 * Event data reporting whether a pseudo control request succeeded, as one boolean set by the
 * constructor.
 */
using System;

namespace Selnevel.Intelligent.Control
{
    public class PseudoControlCompletedEventArgs : EventArgs
    {
        public bool IsSucceed { get; set; }

        public PseudoControlCompletedEventArgs(bool isSucceed)
        {
            this.IsSucceed = isSucceed;
        }
    }
}
