using System;
using System.IO;
using Selnevel.Common.NetWork;
using Selnevel.RecordedVideoUtility.Logic;
using Selnevel.RecordedVideoUtility.Logic.Network;

namespace Selnevel.RecordedVideoUtility
{
    /// <summary>
    /// The utility's global state: the camera connection and what every screen shares
    /// </summary>
    class RiUtilityGlobal
    {
        private static readonly RiUtilityGlobal instance = new RiUtilityGlobal();

        /// <summary>
        /// The one instance
        /// </summary>
        public static RiUtilityGlobal Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Connection to the camera
        /// </summary>
        public ConnectionData ConnectionData { get; set; }

        /// <summary>
        /// Recording memory, file and admin requests to the camera
        /// </summary>
        public CameraCommunicator CameraCommunicator { get; set; }

        /// <summary>
        /// SD card state of the camera
        /// </summary>
        public HttpCardCtrl CardStatus { get; set; }

        /// <summary>
        /// Index of the recordings downloaded from this camera
        /// </summary>
        public IndexManager IndexMng { get; set; }

        /// <summary>
        /// Folder the recordings of this camera are downloaded to
        /// </summary>
        public string HostDownloadFolderPath { get; set; }

        private RiUtilityGlobal()
        {
        }

        /// <summary>
        /// Reads the connection that the admin tools left in the registry and creates the
        /// objects that talk to that camera; loads the download index of its folder
        /// </summary>
        public void Initialize()
        {
            ConnectionData = new ConnectionData();
            CameraCommunicator = new CameraCommunicator(ConnectionData);
            CardStatus = new HttpCardCtrl(ConnectionData);

            // One folder per camera under My Documents; ':' of a port and IPv6 brackets are not
            // allowed in a folder name.
            string hostFolder = ConnectionData.HostName ?? string.Empty;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                hostFolder = hostFolder.Replace(c, '_');
            }
            HostDownloadFolderPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                "RecordedVideoUtility", hostFolder);

            IndexMng = new IndexManager();
            IndexMng.LoadIndex(HostDownloadFolderPath);
        }
    }
}
