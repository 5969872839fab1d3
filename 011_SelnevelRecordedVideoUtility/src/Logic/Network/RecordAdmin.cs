using Selnevel.Common.NetWork;

namespace Selnevel.RecordedVideoUtility.Logic.Network
{
	/// <summary>
	/// Camera settings the utility reads: the time difference of the camera's clock to GMT
	/// (-wvhttp-01-/info.cgi?item=s.gmtoffset → "s.gmtoffset:=hours")
	/// </summary>
	class RecordAdmin : HttpProtocol
	{
		private const string GMT_OFFSET_ITEM = "s.gmtoffset";

		public RecordAdmin(ConnectionData connectionData)
			: base(connectionData)
		{
		}

		/// <summary>
		/// The camera's time difference to GMT in hours, as the camera writes it; null when the
		/// camera does not tell it
		/// </summary>
		public string GetGMTOffset()
		{
			string offset = null;
			try
			{
				if (this.Connect("-wvhttp-01-/info.cgi?item=" + GMT_OFFSET_ITEM, new RequestSettings()))
				{
					string readLine;
					while (string.Empty != (readLine = this.ReadLine()))
					{
						if (readLine.StartsWith(GMT_OFFSET_ITEM + ":="))
						{
							offset = readLine.Substring(GMT_OFFSET_ITEM.Length + 2);
						}
					}
				}
			}
			finally
			{
				this.Disconnect();
			}
			return offset;
		}
	}
}
