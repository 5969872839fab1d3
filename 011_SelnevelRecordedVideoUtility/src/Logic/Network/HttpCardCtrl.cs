using System;
using Selnevel.Common.NetWork;

namespace Selnevel.RecordedVideoUtility.Logic.Network
{
	/// <summary>
	/// SD card state of the camera (cgi-bin/cardctrl?i=1, as the viewer's ControlSDCard reads it),
	/// fetched synchronously
	/// </summary>
	class HttpCardCtrl : HttpProtocol
	{
		// sdst: SD card state
		public enum SdMountStatus { None = -1, NotInserted, Unmounted, Mounted }

		// sdac: what the camera is doing on the card
		public enum SdActionStatus { None = -1, Other, Reconstructing, Removing, MakingFileList }

		/// <summary>
		/// SD card state
		/// </summary>
		public SdMountStatus MountStatus { get; private set; }

		/// <summary>
		/// What the camera is doing on the card
		/// </summary>
		public SdActionStatus ActionStatus { get; private set; }

		/// <summary>
		/// Whether the image management information of every recording directory is normal
		/// (sdmi: one digit per directory, 0 normal, 1 abnormal)
		/// </summary>
		public bool IsManagedInfoNormal { get; private set; }

		public HttpCardCtrl(ConnectionData connectionData)
			: base(connectionData)
		{
		}

		/// <summary>
		/// Reads the SD card state from the camera; lines are "key value"
		/// </summary>
		public void GetResponse()
		{
			MountStatus = SdMountStatus.None;
			ActionStatus = SdActionStatus.None;
			IsManagedInfoNormal = false;

			try
			{
				if (this.Connect("cgi-bin/cardctrl?i=1", new RequestSettings()))
				{
					string readLine;
					string[] separete = { " " };
					while (string.Empty != (readLine = this.ReadLine()))
					{
						string[] param = readLine.Split(separete, StringSplitOptions.RemoveEmptyEntries);
						int convertedParam;
						if (param.Length != 2)
						{
							continue;
						}
						switch (param[0])
						{
							case "sdst":
								if (int.TryParse(param[1], out convertedParam))
								{
									MountStatus = (SdMountStatus)convertedParam;
								}
								break;
							case "sdac":
								if (int.TryParse(param[1], out convertedParam))
								{
									ActionStatus = (SdActionStatus)convertedParam;
								}
								break;
							case "sdmi":
								IsManagedInfoNormal = (param[1].Trim('0').Length == 0);
								break;
						}
					}
				}
			}
			finally
			{
				this.Disconnect();
			}
		}
	}
}
