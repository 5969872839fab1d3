using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Web;
using Selnevel.Common.NetWork;

namespace Selnevel.RecordedVideoUtility.Logic.Network
{
	/// <summary>
	/// The camera's recording memory over WV-HTTP: a session of its own
	/// (-wvhttp-01-/open.cgi → "s:=id", -wvhttp-01-/close.cgi?s=id) and
	/// -wvhttp-01-/exmem.cgi?s=id&amp;cmd=… : lock / unlock (while locked no other session may
	/// change the recordings; another session's lock gets 503), ack (keep-alive), get&amp;id=…
	/// (a stream recording's data), delete&amp;start=…&amp;end=… (stream recordings in a range)
	/// </summary>
	class WvHttpExmem : HttpProtocol
	{
		private string sessionId = string.Empty;

		// The ack worker and the page use the one client.
		private object requestLock = new object();

		public WvHttpExmem(ConnectionData connectionData)
			: base(connectionData)
		{
		}

		/// <summary>
		/// Opens a session
		/// </summary>
		/// <returns>whether the camera gave a session</returns>
		public bool Open()
		{
			lock (requestLock)
			{
				sessionId = string.Empty;
				try
				{
					if (this.Connect("-wvhttp-01-/open.cgi", new RequestSettings()))
					{
						string readLine;
						while (string.Empty != (readLine = this.ReadLine()))
						{
							if (readLine.StartsWith("s:="))
							{
								sessionId = readLine.Substring(3).Trim();
							}
						}
					}
				}
				catch (WebException)
				{
				}
				finally
				{
					this.Disconnect();
				}
				return sessionId != string.Empty;
			}
		}

		/// <summary>
		/// Closes the session
		/// </summary>
		public HttpStatusCode Close()
		{
			HttpStatusCode status = Send("-wvhttp-01-/close.cgi?s=" + HttpUtility.UrlEncode(sessionId));
			sessionId = string.Empty;
			return status;
		}

		/// <summary>
		/// Locks the recording memory for this session
		/// </summary>
		/// <returns>the camera's status: OK, or ServiceUnavailable while another session holds it</returns>
		public HttpStatusCode Lock()
		{
			return Send(GetCommand("lock"));
		}

		/// <summary>
		/// Releases the lock
		/// </summary>
		public HttpStatusCode Unlock()
		{
			return Send(GetCommand("unlock"));
		}

		/// <summary>
		/// Keeps the session (and its lock) alive
		/// </summary>
		public HttpStatusCode Ack()
		{
			return Send(GetCommand("ack"));
		}

		/// <summary>
		/// Downloads a stream recording to a file
		/// </summary>
		public bool GetFile(string id, string dstFilePath)
		{
			byte[] data = null;
			if (!GetFile(id, ref data))
			{
				return false;
			}
			File.WriteAllBytes(dstFilePath, data);
			return true;
		}

		/// <summary>
		/// Fetches the data of a stream recording
		/// </summary>
		public bool GetFile(string id, ref byte[] data)
		{
			lock (requestLock)
			{
				try
				{
					if (this.Connect(GetCommand("get") + "&id=" + HttpUtility.UrlEncode(id), new RequestSettings()))
					{
						data = this.ReadToEnd();
						return true;
					}
				}
				catch (WebException)
				{
				}
				finally
				{
					this.Disconnect();
				}
				return false;
			}
		}

		/// <summary>
		/// Deletes the stream recordings of a range (camera time, both ends included)
		/// </summary>
		public bool DeleteImage(DateTime startDate, DateTime endDate)
		{
			return HttpStatusCode.OK == Send(GetCommand("delete")
				+ "&start=" + startDate.ToString(WvDataExFileList.DATE_FORMAT, CultureInfo.InvariantCulture)
				+ "&end=" + endDate.ToString(WvDataExFileList.DATE_FORMAT, CultureInfo.InvariantCulture));
		}

		private string GetCommand(string command)
		{
			return "-wvhttp-01-/exmem.cgi?s=" + HttpUtility.UrlEncode(sessionId) + "&cmd=" + command;
		}

		/// <summary>
		/// Sends a command and returns the camera's status; a camera that does not answer throws
		/// </summary>
		private HttpStatusCode Send(string command)
		{
			lock (requestLock)
			{
				try
				{
					return this.Connect(command, new RequestSettings()) ? HttpStatusCode.OK : HttpStatusCode.InternalServerError;
				}
				catch (WebException e)
				{
					HttpWebResponse response = e.Response as HttpWebResponse;
					if (response == null)
					{
						throw;
					}
					HttpStatusCode status = response.StatusCode;
					response.Close();
					return status;
				}
				finally
				{
					this.Disconnect();
				}
			}
		}
	}
}
