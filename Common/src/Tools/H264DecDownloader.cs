using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Selnevel.Common.NetWork;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// The H.264 decoder DLL that the viewer fetches from the camera into the program's folder,
    /// and the list of users who accepted it (a text file beside it, one user name a line).
    /// The decoder itself is a Windows native piece.
    /// </summary>
    public class H264DecDownloader
    {
        public enum DownloadResult
        {
            Succeeded,
            Failed,
        }

        public delegate void DownloadCompletedDeleagete(DownloadResult result);

        /// <summary>Raised on a worker thread when a download ends.</summary>
        public event DownloadCompletedDeleagete DownloadCompleted;

        /// <summary>The decoder's file name, as the viewer loads it, and its path on the camera.</summary>
        private const string DECODER_FILE_NAME = "H264DecodeController.dll";

        private const string REGISTER_LIST_FILE_NAME = "H264DecodeController.users";

        private readonly string decoderPath;
        private readonly string registerListPath;

        public H264DecDownloader()
        {
            decoderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DECODER_FILE_NAME);
            registerListPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, REGISTER_LIST_FILE_NAME);
        }

        public bool IsDownloadedH264Decoder()
        {
            return File.Exists(decoderPath);
        }

        public bool IsRegisterListExists()
        {
            return File.Exists(registerListPath);
        }

        /// <summary>True when the current user is on the register list.</summary>
        public bool IsRegisteredUser()
        {
            return ReadRegisterList().Contains(Environment.UserName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Puts the current user on the register list; false when the list can't be written.</summary>
        public bool AddRegisteredUser()
        {
            try
            {
                if (!IsRegisteredUser())
                {
                    File.AppendAllLines(registerListPath, new[] { Environment.UserName });
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void RemoveRegisteredUser()
        {
            try
            {
                if (IsRegisterListExists())
                {
                    File.WriteAllLines(registerListPath,
                        ReadRegisterList().Where(user => !string.Equals(user, Environment.UserName, StringComparison.OrdinalIgnoreCase)).ToArray());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Deletes the decoder; it stays while a program has it loaded.</summary>
        public void DeleteH264Decoder()
        {
            TryDelete(decoderPath);
        }

        public void DeleteRegisterList()
        {
            TryDelete(registerListPath);
        }

        /// <summary>Fetches the decoder from the camera in the background; <see cref="DownloadCompleted"/> tells the result.</summary>
        public void StartDownloadH264Decoder(ConnectionData connectionData)
        {
            string url = (connectionData.ConnectType == ConnectionData.ConnectionType.Https ? "https://" : "http://")
                + connectionData.HostName + "/" + DECODER_FILE_NAME;
            new Thread(() =>
            {
                DownloadResult result = DownloadResult.Failed;
                string temporaryPath = decoderPath + ".download";
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.Credentials = new NetworkCredential(connectionData.UserName, connectionData.Password);
                        if (client.Proxy != null && !string.IsNullOrEmpty(connectionData.ProxyUserName))
                        {
                            client.Proxy.Credentials = new NetworkCredential(connectionData.ProxyUserName, connectionData.ProxyPassword);
                        }
                        client.DownloadFile(url, temporaryPath);
                    }
                    TryDelete(decoderPath);
                    File.Move(temporaryPath, decoderPath);
                    result = DownloadResult.Succeeded;
                }
                catch (Exception)
                {
                    TryDelete(temporaryPath);
                }
                DownloadCompletedDeleagete completed = DownloadCompleted;
                if (completed != null)
                {
                    completed(result);
                }
            }) { IsBackground = true }.Start();
        }

        private string[] ReadRegisterList()
        {
            try
            {
                return IsRegisterListExists() ? File.ReadAllLines(registerListPath) : new string[0];
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        private static void TryDelete(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception)
            {
            }
        }
    }
}
