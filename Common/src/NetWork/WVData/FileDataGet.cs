/*
 * Downloads one camera file through filedata.cgi on the base class's background worker, buffering
 * the whole body in memory and then raising FileDataGetCompleted with the bytes. While reading, it
 * turns the bytes received so far and the response Content-Length into a whole percentage. It
 * reports only the rise since the last report, and the base class routes that through
 * OnProgressChanged to FileDataGetProgressChanged.
 */
using System;
using System.IO;

namespace Selnevel.Common.NetWork.WVData
{
    /// <summary>
    /// カメラ上のファイルの内容を取得する
    /// GET -wvdata-01-/filedata.cgi?path=&lt;path&gt; 応答本体がファイルの内容(無ければ 404)
    /// </summary>
    public class FileDataGet : WVDataRequest
    {
        /// <summary>
        /// 取得完了デリゲート
        /// </summary>
        public delegate void FileDataGetCompletedDelegate(byte[] fileData);

        /// <summary>
        /// 進捗通知デリゲート(前回からの増分、%)
        /// </summary>
        public delegate void FileDataGetProgressChangedDelegate(int increment);

        /// <summary>
        /// 取得完了
        /// </summary>
        public event FileDataGetCompletedDelegate FileDataGetCompleted;

        /// <summary>
        /// 進捗(増分を合計すると 100)
        /// </summary>
        public event FileDataGetProgressChangedDelegate FileDataGetProgressChanged;

        public FileDataGet(ConnectionData connectionData)
            : base(connectionData)
        {
        }

        /// <summary>
        /// 内容の取得を開始する
        /// </summary>
        /// <param name="path">カメラ上のファイルのパス(例 "/var/log/messages")</param>
        public bool StartFileDataGet(string path)
        {
            // The first delegate runs on the worker thread. The second runs only after that body
            // finished without a cancel or an error.
            return this.Start(delegate
            {
                // EscapeDataString also encodes the slashes, so "/var/log/messages" is sent as
                // "%2Fvar%2Flog%2Fmessages". A null path throws here, on the worker, and surfaces
                // through Except. The settings are defaults: PreAuthenticate is false and both
                // methods are DIGEST_UNCOMMON.
                this.Connect("-wvdata-01-/filedata.cgi?path=" + Uri.EscapeDataString(path), new RequestSettings());
                long length = this.ResponseContentLength;
                Stream stream = this.ResponseStream;
                MemoryStream data = new MemoryStream();
                byte[] buffer = new byte[8192];
                int read, reported = 0;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    data.Write(buffer, 0, read);
                    // Example with a Content-Length of 20000: after 8192 bytes percent is 40,
                    // after 16384 it is 81 and after 20000 it is 100, so increments of 40, 41 and
                    // 19 are reported. With a length of zero or less, percent stays 0 and no
                    // progress is reported at all.
                    int percent = (length > 0) ? (int)(data.Length * 100 / length) : 0;
                    if (percent > reported)
                    {
                        this.ReportProgress(percent - reported);
                        reported = percent;
                    }
                }
                return data.ToArray();
            },
            delegate(object result)
            {
                // With no subscriber the downloaded bytes are discarded.
                if (this.FileDataGetCompleted != null)
                {
                    this.FileDataGetCompleted((byte[])result);
                }
            });
        }

        protected override void OnProgressChanged(int increment)
        {
            if (this.FileDataGetProgressChanged != null)
            {
                this.FileDataGetProgressChanged(increment);
            }
        }
    }
}
