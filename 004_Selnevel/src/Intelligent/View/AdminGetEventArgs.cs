#region Include Directories
using System;
using System.Windows;
using Selnevel.Intelligent.Model;
#endregion

namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// Class AdminGetEventArgs.
    /// Implements the <see cref="System.EventArgs" />
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class AdminGetEventArgs : EventArgs
    {
        /// <summary>
        /// This event passes parameters to GUI
        /// </summary>
        public IntelligentAllParameters AllParameters { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminGetEventArgs" /> class.
        /// </summary>
        /// <param name="allParameters">The all parameters.</param>
        public AdminGetEventArgs(IntelligentAllParameters allParameters)
        {
            // The parameters object is passed by reference and not copied, so the receiver sees
            // later changes made to it.
            this.AllParameters = allParameters;
        }
    }
}
