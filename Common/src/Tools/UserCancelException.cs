using System;

namespace Selnevel.Common.Tools
{
    /// <summary>Thrown when the user cancels an operation part way.</summary>
    public class UserCancelException : Exception
    {
        public UserCancelException()
        {
        }
    }
}
