/*
 * Event data wrapping one Exception for handlers of a network error event; the constructor stores
 * it unchanged.
 */
using System;

namespace Selnevel.Intelligent.Control
{
    public class NetworkExceptionEventArgs : System.EventArgs
    {
        public Exception NetworkException { get; set; }

        public NetworkExceptionEventArgs(Exception networkException)
        {
            NetworkException = networkException;
        }
    }
}
