/*
 * Event data with the same shape as ChangeCameraControlRightEventArgs: one publicly settable
 * IsControlRight flag, first set by the constructor.
 */
using System;

namespace Selnevel.Intelligent
{
	public class ChangeControlRightCompletedEventArgs : EventArgs
	{
		public ChangeControlRightCompletedEventArgs(Boolean isControlRight)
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
