using System;
using System.IO;
using System.Net;
using System.Web;
using Selnevel.Common.NetWork;
using Selnevel.RecordedVideoUtility.Data;

namespace Selnevel.RecordedVideoUtility.Logic.Network
{
	/// <summary>
	/// Data of an external file (recording) on the camera's SD card:
	/// GET -wvdata-01-/exfiledata.cgi?id=…[&amp;codec=jpeg|h264]. With a codec the camera answers
	/// 415 when the file is no longer of that codec.
	/// </summary>
	class WvDataExFileData : HttpProtocol
	{
		/// <summary>
		/// Why the last fetch failed
		/// </summary>
		public CameraCommunicator.CameraCommunicationResult cameraCommunicationResult;

		public WvDataExFileData(ConnectionData connectionData)
			: base(connectionData)
		{
		}

		/// <summary>
		/// Downloads a file
		/// </summary>
		/// <param name="id">file id</param>
		/// <param name="dstFilePath">destination file</param>
		public bool GetFile(string id, string dstFilePath)
		{
			byte[] data = null;
			return GetFile(id, dstFilePath, ref data);
		}

		/// <summary>
		/// Fetches the data of a file in a codec
		/// </summary>
		public bool GetFile(BaseMovieData.CodecType codecType, string id, ref byte[] imageData)
		{
			return Fetch("id=" + HttpUtility.UrlEncode(id) + "&codec=" + codecType.ToString().ToLowerInvariant(), ref imageData);
		}

		/// <summary>
		/// Downloads a file and returns its data too
		/// </summary>
		public bool GetFile(string id, string dstFilePath, ref byte[] imageData)
		{
			if (!Fetch("id=" + HttpUtility.UrlEncode(id), ref imageData))
			{
				return false;
			}
			File.WriteAllBytes(dstFilePath, imageData);
			return true;
		}

		private bool Fetch(string query, ref byte[] data)
		{
			cameraCommunicationResult = CameraCommunicator.CameraCommunicationResult.ConnectingFailed;
			try
			{
				if (this.Connect("-wvdata-01-/exfiledata.cgi?" + query, new RequestSettings()))
				{
					data = this.ReadToEnd();
					cameraCommunicationResult = CameraCommunicator.CameraCommunicationResult.Success;
					return true;
				}
			}
			catch (WebException e)
			{
				HttpWebResponse response = e.Response as HttpWebResponse;
				if (response != null)
				{
					if (response.StatusCode == HttpStatusCode.UnsupportedMediaType)
					{
						cameraCommunicationResult = CameraCommunicator.CameraCommunicationResult.FileTypeChange;
					}
					response.Close();
				}
			}
			finally
			{
				this.Disconnect();
			}
			return false;
		}
	}
}
