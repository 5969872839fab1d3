using System;
using System.Collections.Generic;
using System.Web;
using Selnevel.Common.NetWork;

namespace Selnevel.RecordedVideoUtility.Logic.Network
{
	/// <summary>
	/// Deletes external files (recordings) from the camera's SD card:
	/// GET -wvdata-01-/exfiledelete.cgi?id=…[&amp;id=…], or with the range query of
	/// WvDataExFileList to delete all files of a type in a range
	/// </summary>
	class WvDataExFileDelete : HttpProtocol
	{
		public WvDataExFileDelete(ConnectionData connectionData)
			: base(connectionData)
		{
		}

		/// <summary>
		/// Deletes files by id
		/// </summary>
		public void Delete(List<string> idList)
		{
			List<string> query = new List<string>();
			foreach (string id in idList)
			{
				query.Add("id=" + HttpUtility.UrlEncode(id));
			}
			Send(string.Join("&", query));
		}

		/// <summary>
		/// Deletes the files of a type recorded in a range
		/// </summary>
		public void Delete(ExFileType type, DateTime startDate, DateTime endDate)
		{
			Send(WvDataExFileList.GetRangeQuery(type, startDate, endDate));
		}

		private void Send(string query)
		{
			try
			{
				this.Connect("-wvdata-01-/exfiledelete.cgi?" + query, new RequestSettings());
			}
			finally
			{
				this.Disconnect();
			}
		}
	}
}
