/*
 * Runs CameraCommunicator's jobs against a fresh StandInCamera for each test: locking the
 * recording memory, listing, downloading and deleting recordings, reading the time offset and
 * checking the SD card state, along with saving and loading the download index. Each test first
 * seeds recordings or items on the camera object. It then builds communicators from Connection(),
 * so all of them reach the same host with one account. The constructor creates a temporary folder
 * that downloads and the index are written into, and Dispose removes it together with the camera.
 * Stream recordings are fetched or deleted only between a Lock and an Unlock on the same
 * communicator.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using Selnevel.Common.NetWork;
using Selnevel.RecordedVideoUtility;
using Selnevel.RecordedVideoUtility.Data;
using Selnevel.RecordedVideoUtility.Logic;
using Selnevel.RecordedVideoUtility.Logic.Network;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Record
{
    // The recorded-video utility's camera jobs through CameraCommunicator, against the stand-in camera.
    public class CameraCommunicatorTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own camera with no
        /// recordings left over from another test.
        /// </summary>
        readonly StandInCamera camera = new StandInCamera();
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no dashes) gives each instance its own folder, so
        /// one test's downloads never meet another's.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "RecordTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Base day that every recording time and every range below is an offset of.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 1, 1);

        public CameraCommunicatorTests()
        {
            // Created before any test body runs, so GetFileData and SaveIndex have somewhere to
            // write.
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            camera.Dispose();
            // The delete is recursive because the downloads and the saved index are left inside
            // the folder.
            Directory.Delete(folder, true);
        }

        ConnectionData Connection(string host = null)
        {
            // With no host given this is the camera's own address; the 501 case passes another
            // address to reach a host with no camera.
            return new ConnectionData { HostName = host ?? camera.HostName, UserName = "root", Password = "camera" };
        }

        [Fact]
        public void LockHoldsTheRecordingMemoryUntilUnlocked()
        {
            // Two communicators on one camera show that the lock belongs to a session: while the
            // first holds it, the second is refused with 503.
            var first = new CameraCommunicator(Connection());
            var second = new CameraCommunicator(Connection());
            camera.AddRecording("S", "S1", Day.AddHours(1), "h264", new byte[] { 1 });

            Assert.Equal((int)HttpStatusCode.OK, first.Lock());
            // The recording memory of the locked session answers Ack with OK.
            Assert.Equal(HttpStatusCode.OK, first.Exmem.Ack());
            Assert.Equal((int)HttpStatusCode.ServiceUnavailable, second.Lock());
            // An unlocked communicator cannot delete stream recordings by range, so S1 must still
            // be there afterwards.
            Assert.False(second.DeleteMovie(BaseMovieData.RecType.STRM, Day, Day.AddDays(1)));
            Assert.True(camera.HasRecording("S1"));

            // The second Lock succeeds only once the first is released. Each successful Lock in
            // these tests is paired with an Unlock, so no lock outlives its test.
            first.Unlock();
            Assert.Equal((int)HttpStatusCode.OK, second.Lock());
            second.Unlock();

            // A camera that gives no session is told apart by 501.
            Assert.Equal(501, new CameraCommunicator(Connection("127.0.0.1:1")).Lock());
        }

        [Fact]
        public void ListsTheRecordingsOfATypeInTheRange()
        {
            // E1 falls inside the first day and E2 two days later; M1 is a different type that
            // neither listing may return.
            camera.AddRecording("E", "E1", Day.AddHours(10), "jpeg", new byte[] { 1 });
            camera.AddRecording("E", "E2", Day.AddDays(2), "jpeg", new byte[] { 2 });
            camera.AddRecording("M", "M1", Day.AddHours(11), "jpeg", new byte[] { 3 });

            var communicator = new CameraCommunicator(Connection());

            // An end of one day minus a second leaves out E2, and an end of exactly Day plus two
            // days takes it in, so the end of the range is inclusive.
            Assert.Equal(new[] { "E1" }, communicator.GetExFileList(ExFileType.E, Day, Day.AddDays(1).AddSeconds(-1)));
            Assert.Equal(new[] { "E1", "E2" }, communicator.GetExFileList(ExFileType.E, Day, Day.AddDays(2)));
        }

        [Fact]
        public void DownloadsRecordingsToAFile()
        {
            // Different contents for the two recordings, so a download from the wrong recording
            // would fail the byte comparison.
            byte[] eventData = { 0, 0, 0, 1, 0x67, 0x42 };
            byte[] streamData = { 9, 8, 7 };
            camera.AddRecording("E", "E1.mp4", Day, "h264", eventData);
            camera.AddRecording("S", "S1.mp4", Day, "h264", streamData);
            var communicator = new CameraCommunicator(Connection());

            // Event recordings download without a lock, and the written file must match the
            // recorded bytes exactly.
            Assert.True(communicator.GetFileData(BaseMovieData.RecType.EVNT, "E1.mp4", Path.Combine(folder, "E1.mp4")));
            Assert.Equal(eventData, File.ReadAllBytes(Path.Combine(folder, "E1.mp4")));

            // Stream recordings come from the recording memory of the locked session.
            communicator.Lock();
            Assert.True(communicator.GetFileData(BaseMovieData.RecType.STRM, "S1.mp4", Path.Combine(folder, "S1.mp4")));
            Assert.Equal(streamData, File.ReadAllBytes(Path.Combine(folder, "S1.mp4")));
            communicator.Unlock();
        }

        [Fact]
        public void DownloadsAStreamRecordingToAFileAndBuffer()
        {
            camera.AddRecording("S", "S1.mp4", Day, "h264", new byte[] { 9, 8, 7 });
            var communicator = new CameraCommunicator(Connection());
            byte[] data = null;

            communicator.Lock();
            // This overload writes the file and also returns the bytes through data, which starts
            // out null.
            Assert.True(communicator.GetFileData(BaseMovieData.RecType.STRM, "S1.mp4", Path.Combine(folder, "S1.mp4"), ref data));
            Assert.Equal(new byte[] { 9, 8, 7 }, data);
            communicator.Unlock();
        }

        [Fact]
        public void FailedFetchesTellWhy()
        {
            camera.AddRecording("E", "E1.jpg", Day, "jpeg", new byte[] { 0xFF, 0xD8 });
            var communicator = new CameraCommunicator(Connection());
            byte[] data = null;

            // A recording asked for with the codec it was stored with succeeds and fills data.
            Assert.True(communicator.GetFileData(BaseMovieData.RecType.EVNT, BaseMovieData.CodecType.JPEG, "E1.jpg", ref data));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, data);

            data = null;
            // The same file asked for as H264 fails, and the reason is kept in
            // cameraCommunicationResult as FileTypeChange.
            Assert.False(communicator.GetFileData(BaseMovieData.RecType.EVNT, BaseMovieData.CodecType.H264, "E1.jpg", ref data));
            Assert.Equal(CameraCommunicator.CameraCommunicationResult.FileTypeChange, communicator.cameraCommunicationResult);

            // An unknown name fails with ConnectingFailed, and no file is created at the target
            // path.
            Assert.False(communicator.GetFileData(BaseMovieData.RecType.EVNT, "gone.jpg", Path.Combine(folder, "gone.jpg")));
            Assert.Equal(CameraCommunicator.CameraCommunicationResult.ConnectingFailed, communicator.cameraCommunicationResult);
            Assert.False(File.Exists(Path.Combine(folder, "gone.jpg")));
        }

        [Fact]
        public void DeletesOneRecordingOrARange()
        {
            // E1 and E2 fall on the first day and E3 three days later. T1 and S1 are other types
            // in the same hours, so the range deletes show they keep to both the type and the
            // range.
            camera.AddRecording("E", "E1", Day.AddHours(1), "jpeg", new byte[] { 1 });
            camera.AddRecording("E", "E2", Day.AddHours(2), "jpeg", new byte[] { 2 });
            camera.AddRecording("E", "E3", Day.AddDays(3), "jpeg", new byte[] { 3 });
            camera.AddRecording("T", "T1", Day.AddHours(2), "jpeg", new byte[] { 4 });
            camera.AddRecording("S", "S1", Day.AddHours(2), "h264", new byte[] { 5 });
            var communicator = new CameraCommunicator(Connection());

            Assert.True(communicator.DeleteMovie(BaseMovieData.RecType.EVNT, "E1"));
            Assert.False(camera.HasRecording("E1"));

            // After E1 has been deleted by name, the range delete for the first day removes E2 but
            // leaves E3, which is out of range, and T1, which is of another type.
            Assert.True(communicator.DeleteMovie(BaseMovieData.RecType.EVNT, Day, Day.AddDays(1)));
            Assert.False(camera.HasRecording("E2"));
            Assert.True(camera.HasRecording("E3"));
            Assert.True(camera.HasRecording("T1"));

            // Stream recordings go by range only, through the locked recording memory.
            Assert.False(communicator.DeleteMovie(BaseMovieData.RecType.STRM, "S1"));
            // The by-name delete of S1 has just failed; a range delete after Lock removes it.
            communicator.Lock();
            Assert.True(communicator.DeleteMovie(BaseMovieData.RecType.STRM, Day, Day.AddDays(1)));
            Assert.False(camera.HasRecording("S1"));
            communicator.Unlock();
        }

        [Fact]
        public void ReadsTheCameraTimeOffset()
        {
            var communicator = new CameraCommunicator(Connection());
            // A camera with no offset item set reads as 0.0.
            Assert.Equal(0.0, communicator.GetGMTOffset());

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The culture is fixed so that reading "-3.5" does not depend on this machine's
            // decimal separator. The finally block puts the thread's culture back even when the
            // assert fails.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                camera.SetInfo("s.gmtoffset", "-3.5");
                Assert.Equal(-3.5, communicator.GetGMTOffset());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Cases map sdst (mount), sdac (action) and sdmi (managed info) to a message. Mount "0"
        /// gives NoSd, and action "1" on a mounted card gives CameraAction. A non-zero digit in
        /// "00100" gives ManagedInfoUnusual, and all zeros give None.
        /// </summary>
        [Theory]
        [InlineData("0", "0", "00000", SDCardMessageBox.MessageCode.Warning_NoSd)]
        [InlineData("2", "1", "00000", SDCardMessageBox.MessageCode.Warning_CameraAction)]
        [InlineData("2", "0", "00100", SDCardMessageBox.MessageCode.Warning_SdManagedInfoUnusual)]
        [InlineData("2", "0", "00000", SDCardMessageBox.MessageCode.None)]
        public void ChecksTheSdCardState(string mount, string action, string managedInfo, SDCardMessageBox.MessageCode expected)
        {
            camera.SetCardItem("sdst", mount);
            camera.SetCardItem("sdac", action);
            camera.SetCardItem("sdmi", managedInfo);
            // The card control is set on the shared RiUtilityGlobal instance rather than passed to
            // the communicator, so each case points it at this test's camera before the check.
            RiUtilityGlobal.Instance.CardStatus = new HttpCardCtrl(Connection());

            Assert.Equal(expected, new CameraCommunicator(Connection()).CheckSdStatus());
        }

        [Fact]
        public void TheDownloadIndexIsSavedAndLoaded()
        {
            var index = new IndexManager();
            // Saving an empty index creates nothing: no directory appears at the given path.
            index.SaveIndex(Path.Combine(folder, "none"));
            Assert.False(Directory.Exists(Path.Combine(folder, "none")));

            // One entry maps a recording name to the path it was downloaded to.
            index.Add("E1.mp4", Path.Combine(folder, "E1.mp4"));
            index.SaveIndex(Path.Combine(folder, "camera"));

            var loaded = new IndexManager();
            // A separate manager loads what was saved; a name that was never added gives null.
            loaded.LoadIndex(Path.Combine(folder, "camera"));
            Assert.Equal(Path.Combine(folder, "E1.mp4"), loaded.GetFilePath("E1.mp4"));
            Assert.Null(loaded.GetFilePath("E2.mp4"));
        }
    }
}
