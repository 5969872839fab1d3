/*
 * Event data holding one Boolean, IsControlRight, which the constructor sets and any holder of the
 * object can later change.
 */
using System;

namespace Selnevel.Intelligent
{
	public class ChangeCameraControlRightEventArgs : System.EventArgs
	{
		public ChangeCameraControlRightEventArgs(Boolean isControlRight)
		{
			IsControlRight = isControlRight;
		}

		public Boolean IsControlRight
		{
			get;
			set;
		}
	}
}
