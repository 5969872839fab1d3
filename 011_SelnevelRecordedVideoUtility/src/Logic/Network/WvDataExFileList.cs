using System;
using System.Collections.Generic;
using System.Globalization;
using Selnevel.Common.NetWork;

namespace Selnevel.RecordedVideoUtility.Logic.Network
{
	/// <summary>
	/// List of the external files (recordings) on the camera's SD card:
	/// GET -wvdata-01-/exfilelist.cgi?type=E&amp;start=yyyyMMddHHmmss&amp;end=yyyyMMddHHmmss,
	/// one file id a line
	/// </summary>
	class WvDataExFileList : HttpProtocol
	{
		/// <summary>
		/// Camera time in requests
		/// </summary>
		public const string DATE_FORMAT = "yyyyMMddHHmmss";

		public WvDataExFileList(ConnectionData connectionData)
			: base(connectionData)
		{
		}

		/// <summary>
		/// Query part that selects the files of a type recorded in a range (camera time, both ends
		/// included)
		/// </summary>
		public static string GetRangeQuery(ExFileType type, DateTime startDate, DateTime endDate)
		{
			return "type=" + type.ToString()
				+ "&start=" + startDate.ToString(DATE_FORMAT, CultureInfo.InvariantCulture)
				+ "&end=" + endDate.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Ids of the files of a type recorded in a range
		/// </summary>
		public List<string> GetList(ExFileType type, DateTime startDate, DateTime endDate)
		{
			List<string> idList = new List<string>();
			try
			{
				if (this.Connect("-wvdata-01-/exfilelist.cgi?" + GetRangeQuery(type, startDate, endDate), new RequestSettings()))
				{
					string readLine;
					while (string.Empty != (readLine = this.ReadLine()))
					{
						idList.Add(readLine.Trim());
					}
				}
			}
			finally
			{
				this.Disconnect();
			}
			return idList;
		}
	}
}
