/*
 * Drives the viewer's network clients against a fresh StandInCamera for each test.
 * WVHttpManagerForAdminViewer and RecordVideoSDCard are used for manual SD recording,
 * WVHttpManager for focus control, and ControlSDCard for reading the card state. The clients
 * answer asynchronously through callback properties. Each test sends those answers into a
 * BlockingCollection and takes them with Next, which fails after 20 seconds instead of hanging.
 * Every test follows the same sequence: seed items on the camera, send a request, then read the
 * outcome back through a client or from the camera itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Selnevel.AdminTool.AdminViewer.Network.CardCtrl;
using Selnevel.AdminTool.AdminViewer.Network.WVHttp;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using Selnevel.Intelligent.Model;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Viewer
{
    // The viewer's own camera requests (SD recording, SD card state) against the stand-in camera.
    public class ViewerCameraTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the camera items seeded in one test do
        /// not reach another.
        /// </summary>
        readonly StandInCamera camera = new StandInCamera();

        public void Dispose() { camera.Dispose(); }

        ConnectionData Connection()
        {
            // The same host and account for every client, so all of them talk to this test's
            // camera.
            return new ConnectionData { HostName = camera.HostName, UserName = "root", Password = "camera" };
        }

        static T Next<T>(BlockingCollection<T> results)
        {
            T result;
            // TryTake waits up to 20 seconds. If nothing arrives, the assert fails with the
            // message instead of blocking the run.
            Assert.True(results.TryTake(out result, TimeSpan.FromSeconds(20)), "no reply from the client");
            return result;
        }

        [Fact]
        public void RecordingToTheSDCardIsSwitchedOnAndOffInTheSession()
        {
            // As MainPage.DoControlCamera does: the session's manager sends the SD card parameter.
            var manager = new WVHttpManagerForAdminViewer(Connection());
            // One collection for each callback, so a reply can only be taken where that kind of
            // reply is expected.
            var opened = new BlockingCollection<bool>();
            var recorded = new BlockingCollection<RecordVideoSDCardParameter>();
            var infos = new BlockingCollection<CameraInformation>();
            manager.OpenCameraServerCompleted = () => opened.Add(true);
            manager.GetCameraInformationCompleted = info => infos.Add(info);
            manager.RecordVideoSDCardCompleted = param => recorded.Add(param);
            // A failure adds null, so it shows up straight away at Next(recorded).SDCardRecManual
            // rather than as a 20-second timeout.
            manager.RecordVideoSDCardExcept = e => recorded.Add(null);
            manager.OpenCameraServer(new ControlSessionParameter { Priority = 40 });
            // The test waits for the open callback before anything else, so the recording requests
            // go out on an open session with priority 40.
            Next(opened);

            // True means the request was sent; the completion then hands back the parameter, whose
            // on value is checked.
            Assert.True(manager.RecordVideoSDCard(false, new RecordVideoSDCardParameter { SDCardRecManual = RecordVideoSDCardParameter.OnOff.on }));
            Assert.Equal(RecordVideoSDCardParameter.OnOff.on, Next(recorded).SDCardRecManual);
            // The recording button and the check after a recording stops read e.1 as a number (1 on, 0 off).
            CameraInformation.CameraOperator op;
            manager.StartGetCameraInformation(new[] { "e.1" });
            // After on, e.1 reads back as the number 1.
            Assert.Equal(1, Next(infos).GetLastCameraInformation("e.1", typeof(int), out op));

            Assert.True(manager.RecordVideoSDCard(false, new RecordVideoSDCardParameter { SDCardRecManual = RecordVideoSDCardParameter.OnOff.off }));
            Assert.Equal(RecordVideoSDCardParameter.OnOff.off, Next(recorded).SDCardRecManual);
            manager.StartGetCameraInformation(new[] { "e.1" });
            // After off, the same item reads back as 0.
            Assert.Equal(0, Next(infos).GetLastCameraInformation("e.1", typeof(int), out op));
            // Closes the session that was opened at the start.
            manager.CloseCameraServer();
        }

        [Fact]
        public void FocusModesAreSentAndReadInTheCamerasWords()
        {
            // FocusControl offers Auto when the camera's list holds its name, and parses c.1.focus into its mode.
            camera.SetInfo("c.1.focus.list", "auto,manual");
            // A plain WVHttpManager with no session opened first.
            var manager = new WVHttpManager(Connection());
            var infos = new BlockingCollection<CameraInformation>();
            var controlled = new BlockingCollection<ControlCameraParameter>();
            manager.GetCameraInformationCompleted = info => infos.Add(info);
            manager.ControlCameraCompleted = param => controlled.Add(param);
            CameraInformation.CameraOperator[] ops;
            // Asks for the mode and the list together, then reads both back as strings from the
            // newest information. ops is overwritten on each call.
            Func<object[]> read = () =>
            {
                manager.StartGetCameraInformation(new[] { "c.1.focus", "c.1.focus.list" });
                return Next(infos).GetLastCameraInformationArray(new[] { "c.1.focus", "c.1.focus.list" }, new[] { typeof(string), typeof(string) }, out ops);
            };
            // The first read sees the seeded list and the camera's initial mode. The mode word is
            // parsed to Auto with case ignored.
            object[] values = read();
            Assert.Contains(ControlCameraParameter.FocusMode.Auto.ToString(), ((string)values[1]).Split(','), StringComparer.OrdinalIgnoreCase);
            Assert.Equal(ControlCameraParameter.FocusMode.Auto, Enum.Parse(typeof(ControlCameraParameter.FocusMode), (string)values[0], true));

            // Its Manual and Infinity clicks, then the intelligent tool's move to a preset read with auto focus (0).
            var words = new List<string>();
            // The three parameters are sent in order. After each one, the test waits for its
            // completion and then reads the mode again, so every word collected is the camera's
            // state after that request.
            foreach (ControlCameraParameter param in new[] {
                new ControlCameraParameter { Focus = ControlCameraParameter.FocusMode.Manual_Focus },
                new ControlCameraParameter { Focus = ControlCameraParameter.FocusMode.Infinity },
                new IntelligentPresetInfo { Pan = 1000, Tilt = -500, Zoom = 4000, Focus = PTZInfo.FocusMode.auto }.ToControlCameraParameter() })
            {
                manager.ControlCamera(param);
                Next(controlled);
                values = read();
                words.Add((string)values[0]);
                Assert.Equal(param.Focus, Enum.Parse(typeof(ControlCameraParameter.FocusMode), (string)values[0], true));
            }
            // The enum names differ from what the camera stores (Manual_Focus becomes "manual"),
            // which shows the words that are sent and read are lowercase.
            Assert.Equal(new[] { "manual", "infinity", "auto" }, words);
        }

        [Fact]
        public void RecordingOutsideASessionReportsTheCamerasRefusal()
        {
            // The recorder is used on its own, with a session ID that no opened session has.
            var recorder = new RecordVideoSDCard(Connection());
            var results = new BlockingCollection<object>();
            recorder.RecordVideoSDCardCompleted = param => results.Add(param);
            recorder.Except = e => results.Add(e);
            // A null parameter is refused at once with false.
            Assert.False(recorder.StartRecordVideoSDCard(null));
            // The second call is accepted and sent. The camera's refusal arrives through Except as
            // an exception, and e.1 is never set on the camera.
            Assert.True(recorder.StartRecordVideoSDCard(new RecordVideoSDCardParameter { SessionID = "none", SDCardRecManual = RecordVideoSDCardParameter.OnOff.on }));
            Assert.IsAssignableFrom<Exception>(Next(results));
            Assert.Null(camera.GetInfo("e.1"));
        }

        [Fact]
        public void SDCardStateIsReadFromTheCamera()
        {
            // Every card item is seeded, so each field of the parsed state can be checked.
            camera.SetCardItem("sdst", "2");
            camera.SetCardItem("sdac", "1");
            // From the asserts: in "00001" the last digit is the Man directory, marked Abnormal,
            // and the others read as Normal.
            camera.SetCardItem("sdmi", "00001");
            // The same position in sddr marks Man as PreservationImpossible.
            camera.SetCardItem("sddr", "00001");
            camera.SetCardItem("sdcc", "30000");
            camera.SetCardItem("sduc", "12000");
            var control = new ControlSDCard(Connection());
            var states = new BlockingCollection<SDCardInformation>();
            control.ControlSDCardCompleted = info => states.Add(info);
            // True means the request was sent; the state arrives later through the completion.
            Assert.True(control.StartControlSDCard());

            SDCardInformation state = Next(states);
            Assert.Equal(SDCardInformation.StatusList.Mount, state.Status);
            Assert.Equal(SDCardInformation.OperatingStateList.ReconstructImageManagementInfo, state.OperatingState);
            Assert.Equal(SDCardInformation.ImageManagementInfoStateList.Abnormal, state.ImageManagementInfoStates[(int)SDCardInformation.DirectoryList.Man]);
            Assert.Equal(SDCardInformation.ImageManagementInfoStateList.Normal, state.ImageManagementInfoStates[(int)SDCardInformation.DirectoryList.Rec]);
            Assert.Equal(SDCardInformation.UsingStateList.PreservationImpossible, state.UsingStates[(int)SDCardInformation.DirectoryList.Man]);
            Assert.Equal(30000, state.Capacity);
            Assert.Equal(12000, state.Used);
        }

        [Fact]
        public void SDCardLinesOfTheWrongLengthAreLeftUnset()
        {
            // One digit per directory: a line for another number of directories is not taken.
            camera.SetCardItem("sdst", "1");
            // Four digits where the directory count expects another length, so the whole line is
            // dropped.
            camera.SetCardItem("sdmi", "0000");
            var control = new ControlSDCard(Connection());
            var states = new BlockingCollection<SDCardInformation>();
            control.ControlSDCardCompleted = info => states.Add(info);
            control.StartControlSDCard();

            // sdst "1" parses as Unmount. The management states stay null and the capacity, which
            // was never seeded, stays int.MinValue.
            SDCardInformation state = Next(states);
            Assert.Equal(SDCardInformation.StatusList.Unmount, state.Status);
            Assert.Null(state.ImageManagementInfoStates);
            Assert.Equal(int.MinValue, state.Capacity);
        }
    }
}
