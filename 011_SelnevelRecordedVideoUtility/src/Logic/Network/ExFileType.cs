namespace Selnevel.RecordedVideoUtility.Logic.Network
{
	/// <summary>
	/// External file type as the camera's file API names it: the first letter of the recording
	/// type (EVNT, MANL, OTHR, TIMR, UPLD)
	/// </summary>
	public enum ExFileType
	{
		E,
		M,
		O,
		T,
		U,
	}
}
