namespace Selnevel.RecordedVideoUtility.Data
{
	/// <summary>
	/// A recording held on the camera's SD card, as the list of the main page shows it
	/// </summary>
	public class BaseMovieData
	{
		/// <summary>
		/// Recording type: what made the camera record it. STRM recordings are kept in the
		/// camera's recording memory and reached through WvHttpExmem; the others are external
		/// files reached through WvDataExFile*.
		/// </summary>
		public enum RecType
		{
			EVNT,	// event recording
			MANL,	// manual (record button)
			OTHR,	// other
			TIMR,	// timer recording
			UPLD,	// upload
			STRM,	// stream recording
		}

		/// <summary>
		/// Codec of a recording's image data
		/// </summary>
		public enum CodecType
		{
			JPEG,
			H264,
		}

		/// <summary>
		/// File id on the camera
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Recording type
		/// </summary>
		public RecType Type { get; set; }

		/// <summary>
		/// Path of the downloaded copy, null while not downloaded
		/// </summary>
		public string DownloadedFilePath { get; set; }
	}
}
