// Stand-in camera (see StandInCamera.cs): files of the camera's file system that the log viewer (006)
// lists and fetches through Common's WVData classes.
//   -wvdata-01-/filelist.cgi?dir=<path>    a line per file "name\t(d|f)\tyyyy/MM/dd HH:mm:ss\tsize" (404 unknown dir)
//   -wvdata-01-/filedata.cgi?path=<path>   the file's bytes (404 unknown file); the SD card's (/mnt/card/) names ignore case
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Selnevel.Stubs.Camera
{
    public partial class StandInCamera
    {
        /// <summary>
        /// Subdirectories are never listed and no "d" lines are written, though the listing format
        /// has them; an empty directory gives 404.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<DateTime, byte[]>> files = new Dictionary<string, KeyValuePair<DateTime, byte[]>>();

        /// <summary>Stores a file, e.g. "/var/log/messages"; its directory then exists.</summary>
        public void AddFile(string path, DateTime time, byte[] data)
        {
            lock (this.files)
            {
                this.files[path] = new KeyValuePair<DateTime, byte[]>(time, data);
            }
        }

        private void AddPathsFiles()
        {
            this.Handle("-wvdata-01-/filelist.cgi", context =>
            {
                string directory = Query(context)["dir"].TrimEnd('/') + "/";
                StringBuilder reply = new StringBuilder();
                lock (this.files)
                {
                    foreach (KeyValuePair<string, KeyValuePair<DateTime, byte[]>> file in this.files)
                    {
                        if (file.Key.StartsWith(directory, StringComparison.Ordinal) && file.Key.IndexOf('/', directory.Length) < 0)
                        {
                            reply.Append(file.Key.Substring(directory.Length) + "\tf\t"
                                + file.Value.Key.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) + "\t" + file.Value.Value.Length + "\n");
                        }
                    }
                }
                if (reply.Length == 0)
                {
                    Fail(context, 404);
                    return;
                }
                Reply(context, reply.ToString());
            });
            this.Handle("-wvdata-01-/filedata.cgi", context =>
            {
                KeyValuePair<DateTime, byte[]> file;
                bool found;
                string path = Query(context)["path"];
                lock (this.files)
                {
                    found = this.files.TryGetValue(path, out file);
                    foreach (KeyValuePair<string, KeyValuePair<DateTime, byte[]>> stored in this.files)
                    {
                        if (!found && path.StartsWith("/mnt/card/", StringComparison.Ordinal) && string.Equals(stored.Key, path, StringComparison.OrdinalIgnoreCase))
                        {
                            file = stored.Value;
                            found = true;
                        }
                    }
                }
                if (found)
                {
                    Reply(context, file.Value, "application/octet-stream");
                }
                else
                {
                    Fail(context, 404);
                }
            });
        }
    }
}
