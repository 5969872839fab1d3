/*
 * Fetches a camera directory listing through filelist.cgi on the base class's background worker.
 * It raises FileListCompleted with one FileProperty per usable response line, each line split on
 * tabs into name, type flag, timestamp and size. All fields stay as text except the flag.
 */
using System;
using System.Collections.Generic;

namespace Selnevel.Common.NetWork.WVData
{
    /// <summary>
    /// カメラ上のディレクトリのファイル一覧を取得する
    /// GET -wvdata-01-/filelist.cgi?dir=&lt;path&gt; 応答は1行1ファイル "名前\t(d|f)\t更新日時\tサイズ"
    /// </summary>
    public class FileList : WVDataRequest
    {
        /// <summary>
        /// 一覧取得完了デリゲート
        /// </summary>
        public delegate void FileListCompletedDelegate(FileProperty[] fileList);

        /// <summary>
        /// 一覧取得完了
        /// </summary>
        public event FileListCompletedDelegate FileListCompleted;

        public FileList(ConnectionData connectionData)
            : base(connectionData)
        {
        }

        /// <summary>
        /// 一覧の取得を開始する
        /// </summary>
        /// <param name="directory">カメラ上のディレクトリ(例 "/var/log")</param>
        public bool StartFileList(string directory)
        {
            return this.Start(delegate
            {
                List<FileProperty> files = new List<FileProperty>();
                this.Connect("-wvdata-01-/filelist.cgi?dir=" + Uri.EscapeDataString(directory), new RequestSettings());
                string line;
                // Reading stops at the first empty line, so nothing after a blank line is parsed.
                while ((line = this.ReadLine()) != string.Empty)
                {
                    string[] fields = line.Split('\t');
                    // Lines with fewer than four fields are dropped silently, and fields past the
                    // fourth are ignored.
                    if (fields.Length >= 4)
                    {
                        // IsDirectory is true only for exactly "d", so "D" and "f" both give
                        // false. Example: "log\td\tT\t4096" gives FileName "log", IsDirectory
                        // true, TimeStamp "T" and FileSize "4096".
                        files.Add(new FileProperty { FileName = fields[0], IsDirectory = fields[1] == "d", TimeStamp = fields[2], FileSize = fields[3] });
                    }
                }
                return files.ToArray();
            },
            delegate(object result)
            {
                // Runs only after a run that was neither cancelled nor failed. With no subscriber
                // the list is discarded.
                if (this.FileListCompleted != null)
                {
                    this.FileListCompleted((FileProperty[])result);
                }
            });
        }
    }
}
