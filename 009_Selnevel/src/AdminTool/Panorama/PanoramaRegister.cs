namespace Selnevel.AdminTool.Panorama
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using Selnevel.Common.NetWork;

    /// <summary>
    /// Registers the panorama JPEG on the camera and deletes it there: POST and DELETE on the path
    /// that the other tools read it from. Each request runs in the background; Completed gets null
    /// or the exception, on the thread that started it.
    /// </summary>
    public class PanoramaRegister
    {
        private const string COMMAND = "-wvhttp-01-/panorama.cgi";

        public delegate void CompletedDelegate(Exception exception);
        public event CompletedDelegate Completed;

        private ConnectionData connectionData;

        public PanoramaRegister(ConnectionData connectionData)
        {
            this.connectionData = connectionData;
        }

        public void Register(byte[] panoramaJpeg)
        {
            Start("POST", panoramaJpeg);
        }

        public void Delete()
        {
            Start("DELETE", new byte[0]);
        }

        private void Start(string method, byte[] data)
        {
            bool isHttps = this.connectionData.ConnectType == ConnectionData.ConnectionType.Https;
            Uri uri = new Uri((isHttps ? "https://" : "http://") + this.connectionData.HostName + "/" + COMMAND);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                using (WebClient client = new WebClient())
                {
                    if (!string.IsNullOrEmpty(this.connectionData.UserName))
                    {
                        client.Credentials = new NetworkCredential(this.connectionData.UserName, this.connectionData.Password);
                    }
                    client.Headers[HttpRequestHeader.ContentType] = "image/jpeg";
                    client.UploadData(uri, method, data);
                }
            };
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                if (this.Completed != null)
                {
                    this.Completed(e.Error);
                }
            };
            worker.RunWorkerAsync();
        }
    }
}
