/*
 * Tests the log viewer's three jobs: fetching log lists and file data from the camera, reading a
 * saved log from disk, and turning log times into filter and sort keys. Downloads are driven
 * through DownloadInfoManagement, whose completion, progress and exception callbacks push results
 * into blocking queues that the Next helper drains in order. Local files go through
 * FileInfoManagement, which reports success as a bool and the reason for a refusal through a ref
 * message code. LogUtility rewrites a syslog-style time in place.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using Selnevel.Common.NetWork;
using Selnevel.SXGATools.Log;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Log
{
    // The log viewer's jobs through the classes that load without WPF (LogData holds a DataTemplate).
    public class LogViewerTests
    {
        /// <summary>
        /// Waits up to 20 seconds for the next queued reply and fails the test if none arrives, so
        /// each call's result is taken in the order the callbacks queued them.
        /// </summary>
        static T Next<T>(BlockingCollection<T> results)
        {
            T result;
            Assert.True(results.TryTake(out result, TimeSpan.FromSeconds(20)), "no reply from the camera");
            return result;
        }

        [Fact]
        public void LogIsListedAndDownloadedFromTheCamera()
        {
            using (var camera = new StandInCamera())
            {
                // Two LF-terminated lines of plain ASCII, so the byte size the camera reports
                // equals log.Length.
                string log = "Jan  5 12:03:09 camera app: Start(AL00)\nJan  5 12:03:10 camera app: Ready(AL01)\n";
                camera.AddFile("/var/log/messages", new DateTime(2026, 1, 5), Encoding.UTF8.GetBytes(log));
                // An empty file, listed with size 0 in the expected list.
                camera.AddFile("/var/log/messages.old", new DateTime(2026, 1, 4), new byte[0]);
                var big = new StringBuilder();
                while (big.Length <= 2 * 1024 * 1024) big.Append("Jan  6 01:02:03 camera sys: line(SI00)\n");
                // Built until it passes 2 MB so that the card download has to cut it short.
                camera.AddFile("/mnt/card/selnevel/log/MSG0001", new DateTime(2026, 1, 6), Encoding.UTF8.GetBytes(big.ToString()));

                var download = new DownloadInfoManagement(new ConnectionData { HostName = camera.HostName, UserName = "root", Password = "camera" });
                var lists = new BlockingCollection<string>();
                var data = new BlockingCollection<Tuple<string, LogMessageBox.MessageCode>>();
                int progress = 0;
                download.LogFileListDownloadCompletedEvent += (files, cancelled) =>
                    lists.Add(files == null ? "none" : string.Join(",", files.Select(f => f.FileName + " " + f.FileSize).OrderBy(n => n)));
                download.LogDataDownloadCompletedEvent += (text, code, cancelled) => data.Add(Tuple.Create(text, code));
                // Increments are summed; after one complete file the total must be exactly 100.
                download.LogFileDataGet.FileDataGetProgressChanged += increment => progress += increment;
                // An exception is queued as a data reply with Error_Connection, so a failure shows
                // as a wrong value rather than a 20-second timeout.
                download.DownloadingExcept = e => data.Add(Tuple.Create(e.Message, LogMessageBox.MessageCode.Error_Connection));

                download.DownloadFileListFromRAM();
                // Names come back without their directory.
                Assert.Equal("messages " + log.Length + ",messages.old 0", Next(lists));
                download.DownloadFileDataFromRAM("messages");
                Assert.Equal(Tuple.Create(log, LogMessageBox.MessageCode.None), Next(data));
                Assert.Equal(100, progress);
                Assert.Equal("messages", download.DownloadedLogFileName);

                // The page lists the card's "MSG" files and fetches one (asked for in lower case); only
                // the first 2 MB, cut at the last line break, are kept.
                download.DownloadFileListFromSDCard();
                // Only the name before the space is kept; the size is dropped.
                string listed = Next(lists).Split(' ')[0];
                Assert.StartsWith("MSG", listed);
                download.DownloadFileDataFromSDCard(listed);
                string kept = Next(data).Item1;
                // The kept text ends with the last line's content and no trailing newline, showing
                // the cut is made at a line break and the break itself is dropped.
                Assert.True(kept.Length < 2 * 1024 * 1024 && kept.EndsWith("line(SI00)"), kept.Length.ToString());
                // A file that is gone is a warning (last: its handler goes on after the warning).
                download.DownloadFileDataFromRAM("messages.1");
                // No file of this name was added.
                Assert.Equal(LogMessageBox.MessageCode.Warning_LVFileNotFound, Next(data).Item2);
            }
        }

        [Fact]
        public void LocalLogFileNeedsCrLfLines()
        {
            var files = new FileInfoManagement();
            // GetTempFileName creates an empty file, and the finally block deletes it.
            string path = Path.GetTempFileName();
            try
            {
                string text = null;
                var code = LogMessageBox.MessageCode.None;
                File.WriteAllText(path, "AL00\tInf\tJan  5 12:03:09\tStart\r\nAL01\tInf\tJan  5 12:03:10\tReady\r\n");
                Assert.True(files.ReadLogFile(path, ref text, ref code));
                // Lines keep their CRLF separators, but the final CRLF is dropped.
                Assert.Equal("AL00\tInf\tJan  5 12:03:09\tStart\r\nAL01\tInf\tJan  5 12:03:10\tReady", text);

                File.WriteAllText(path, "AL00\tInf\tJan  5 12:03:09\tStart\n");
                // LF-only lines are refused with a format warning.
                Assert.False(files.ReadLogFile(path, ref text, ref code));
                Assert.Equal(LogMessageBox.MessageCode.Warning_LVFileFormatInvalid, code);
            }
            finally
            {
                File.Delete(path);
            }
            string none = null;
            var missing = LogMessageBox.MessageCode.None;
            // The file is deleted by now, so opening it fails; fresh variables keep the earlier
            // result from leaking in.
            Assert.False(files.ReadLogFile(path, ref none, ref missing));
            Assert.Equal(LogMessageBox.MessageCode.Error_LVFileOpenFailed, missing);
        }

        [Fact]
        public void LogTimesBecomeTheFilterRangeAndSortKey()
        {
            // The filter compares the rewritten time with the date spinner's "MM/dd HH:mm:ss".
            string time = "Jan  5 12:03:09";
            // The time is rewritten in place through ref, from "Jan  5 12:03:09" to "01/05
            // 12:03:09".
            Assert.True(LogUtility.IsCorrectTimeFormat(ref time));
            Assert.Equal("01/05 12:03:09", time);
            // An ordinal comparison works because each field is zero-padded to a fixed width.
            Assert.True(string.CompareOrdinal("01/05 12:00:00", time) < 0 && string.CompareOrdinal(time, "01/05 13:00:00") < 0);
            // Each is refused: April has no 31st, the month must be capitalised, and hours stop at
            // 23.
            foreach (string bad in new[] { "Apr 31 10:00:00", "jan  5 12:03:09", "Jan  5 24:00:00" })
            {
                // A foreach variable cannot be passed by ref, so each value is copied first.
                string copy = bad;
                Assert.False(LogUtility.IsCorrectTimeFormat(ref copy), bad);
            }
        }
    }
}
