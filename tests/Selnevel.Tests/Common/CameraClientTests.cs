using System;
using System.Collections.Concurrent;
using System.Net;
using System.Runtime.InteropServices;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Common
{
    // The camera clients against the stand-in camera (stubs/camera).
    public class CameraClientTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own camera, which
        /// Dispose stops.
        /// </summary>
        readonly StandInCamera camera = new StandInCamera();

        public void Dispose() { camera.Dispose(); }

        ConnectionData Connection(string password = "camera", string host = null)
        {
            // Every field the clients read is set: new ConnectionData() starts from the registry, which other tests write.
            return new ConnectionData
            {
                HostName = host ?? camera.HostName, ConnectType = ConnectionData.ConnectionType.Http,
                UserName = "root", Password = password, ProxyUserName = null, ProxyPassword = null,
            };
        }

        static T Next<T>(BlockingCollection<T> results)
        {
            T result;
            // The 20-second bound makes a client that never answers fail the test instead of
            // hanging it.
            Assert.True(results.TryTake(out result, TimeSpan.FromSeconds(20)), "no reply from the client");
            return result;
        }

        // Codes have several spellings per value, so they are compared by value.
        static string N(AdminSetManager.Code code) { return ((int)code).ToString(); }

        [Fact]
        public void AdminItemsSetSavedAndReadBack()
        {
            var codes = new BlockingCollection<string>();
            var writer = new AdminSetManager(Connection(), true);
            writer.OpenCompleted = code => codes.Add("open " + N(code));
            writer.SetCompleted = (code, items, values) => codes.Add("set " + N(code) + " " + items[1] + "=" + values[1]);
            writer.SaveCompleted = code => codes.Add("save " + N(code));
            writer.CloseCompleted = code => codes.Add("close " + N(code));
            writer.Open();
            Assert.Equal("open " + N(AdminSetManager.Code.Success), Next(codes));
            // Set, Save and Close are issued without waiting, so the asserts below rely on the
            // results arriving in that order.
            writer.Set(new[] { "ra00", "ea01-2" }, new[] { "VB-M40", "gate & door" });
            writer.Save();
            writer.Close();
            // The callback shows only the second item. The value with a space and an ampersand
            // must come back whole, here and at the read below.
            Assert.Equal("set " + N(AdminSetManager.Code.Success) + " ea01-2=gate & door", Next(codes));
            Assert.Equal("save " + N(AdminSetManager.Code.Success), Next(codes));
            Assert.Equal("close " + N(AdminSetManager.Code.Success), Next(codes));

            // A second client reads what was saved; a set without an open is refused.
            var reader = new AdminSetManager(Connection());
            var read = new BlockingCollection<string>();
            reader.GetCompleted = (code, items, values) => read.Add(N(code) + " " + string.Join("|", values));
            reader.SetCompleted = (code, items, values) => read.Add(N(code));
            reader.Get(new[] { "ea01-2", "ra00", "zz99" });
            // The unknown item zz99 gives an empty value, so the joined values end with "|".
            Assert.Equal(N(AdminSetManager.Code.Success) + " gate & door|VB-M40|", Next(read));
            reader.Set(new[] { "ra00" }, new[] { "other" });
            // This client never opened, so its set is refused.
            Assert.Equal(N(AdminSetManager.Code.AdminIsNotOpen), Next(read));
        }

        [Fact]
        public void AdminItemsHeldByAnotherClientAreTakenOver()
        {
            var codes = new BlockingCollection<string>();
            var holder = new AdminSetManager(Connection());
            holder.OpenCompleted = code => codes.Add("holder " + N(code));
            holder.SetCompleted = (code, items, values) => codes.Add("holder set " + N(code));
            holder.Open();
            Assert.Equal("holder " + N(AdminSetManager.Code.Success), Next(codes));

            // As the preset tool and the viewer do on "already open": close, and open again when the close is answered.
            var taker = new AdminSetManager(Connection());
            taker.OpenCompleted = code =>
            {
                codes.Add("open " + N(code));
                if (code == AdminSetManager.Code.AlreadyOpened)
                {
                    // The close handler is added only on AlreadyOpened, so the reopen runs just
                    // once.
                    taker.CloseCompleted += closed => { codes.Add("close " + N(closed)); taker.Open(); };
                    taker.Close();
                }
            };
            taker.Open();
            Assert.Equal("open " + N(AdminSetManager.Code.AlreadyOpened), Next(codes));
            Assert.Equal("close " + N(AdminSetManager.Code.Success), Next(codes));
            Assert.Equal("open " + N(AdminSetManager.Code.Success), Next(codes));
            holder.Set(new[] { "ra00" }, new[] { "other" });
            // Once the taker holds the open, the first holder's set is refused.
            Assert.Equal("holder set " + N(AdminSetManager.Code.AdminIsNotOpen), Next(codes));
        }

        [Fact]
        public void CameraControlChangesWhatTheInformationStreamReports()
        {
            var manager = new WVHttpManager(Connection());
            var reports = new BlockingCollection<CameraInformation>();
            var controlled = new BlockingCollection<ControlCameraParameter>();
            manager.GetCameraInformationStreamCompleted = info => reports.Add(info);
            manager.ControlCameraCompleted = param => controlled.Add(param);
            manager.StartGetCameraInformation(new[] { "c.1.pan", "c.1.zoom", "c.1.dn" }, CameraInformation.CameraInformationType.Info, 30);
            CameraInformation.CameraOperator op;
            // The first report carries every asked item the camera has, so the pan's initial 0
            // arrives.
            Assert.Equal(0, Next(reports).GetLastCameraInformation("c.1.pan", typeof(int), out op));

            // Night mode as the viewer's night-vision buttons send it; its white balance panel compares c.1.dn with "on".
            manager.ControlCamera(new ControlCameraParameter { Pan = "1234", Zoom = "99999", DayNight = ControlCameraParameter.OnOff.On });
            ControlCameraParameter result = Next(controlled);
            Assert.Equal(1234, result.ResultPan);
            // 99999 is clamped to the camera's zoom limit of 6000.
            Assert.Equal(6000, result.ResultZoom);      // clamped to the zoom limit

            // Only what changed comes again: the zoom, clamped to the value it had, does not.
            CameraInformation.CameraOperator[] ops;
            object[] values = Next(reports).GetLastCameraInformationArray(new[] { "c.1.pan", "c.1.zoom", "c.1.dn" }, new[] { typeof(int), typeof(int), typeof(string) }, out ops);
            // c.1.dn was never reported before, so its "on" comes as a change.
            Assert.Equal(new object[] { 1234, null, "on" }, values);
            // The pan counts as this client's own change because this manager sent the control.
            Assert.Equal(CameraInformation.CameraOperator.ThisNetwork, ops[0]);

            camera.SetInfo("c.1.pan", "-500");          // moved by someone else
            // SetInfo wakes the waiting information request, and the change is marked as made by
            // someone else.
            Assert.Equal(-500, Next(reports).GetLastCameraInformation("c.1.pan", typeof(int), out op));
            Assert.Equal(CameraInformation.CameraOperator.Other, op);
            manager.StopGetCameraInformationStream();
            manager.CloseCameraServer();
        }

        [Fact]
        public void DayNightCustomMemoryIsRegisteredAndReadBack()
        {
            // The camera's current settings, as the viewer's panels set them; registering memory 2 keeps them.
            var manager = new WVHttpManager(Connection());
            var done = new BlockingCollection<ControlCameraParameter>();
            manager.ControlCameraCompleted = param => done.Add(param);
            manager.OperateDayNightCameraControlCompleted = param => done.Add(param);
            manager.ControlCamera(new ControlCameraParameter
            {
                Exposure = ControlCameraParameter.ExposureMode.Manual, Shade = ControlCameraParameter.ShadeCorrectionMode.Manual, ShadeParam = 3,
                WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Manual, WhiteBlanceRGain = 120, WhiteBlanceBGain = 80, NoiseReduction = 2,
            });
            // Waiting for each reply makes the settings stored before the register copies them
            // into memory 2.
            Next(done);
            manager.ControlCamera(true, new OperateDayNightCameraControlParameter { ParamNum = 2, Command = OperateDayNightCameraControlParameter.CommandList.CustomMemoryRegister });
            Next(done);
            manager.ControlCamera(false, new OperateDayNightCameraControlParameter { ParamNum = 2, Command = OperateDayNightCameraControlParameter.CommandList.GetCustomMemory });

            // What CustomMemorySettingControl shows of the memory.
            var memory = (OperateDayNightCameraControlParameter)Next(done);
            Assert.Equal(OperateDayNightCameraControlParameter.CommandList.GetCustomMemory, memory.Command);
            Assert.Equal(OperateDayNightCameraControlParameter.ExposureMode.Manual, memory.Exposure);
            Assert.Equal(OperateDayNightCameraControlParameter.ShadeCorrectionMode.Manual, memory.Shade);
            Assert.Equal(new[] { 3, 120, 80, 2 }, new[] { memory.ShadeParam, memory.WhiteBlanceRGain, memory.WhiteBlanceBGain, memory.NoiseReduction });
        }

        [Fact]
        public void ControlRightIsClaimedAndYielded()
        {
            var first = new WVHttpManager(Connection());
            var second = new WVHttpManager(Connection());
            var replies = new BlockingCollection<string>();
            first.ClaimCameraControlRightCompleted = reply => replies.Add("first " + reply);
            first.YieldCameraControlRightCompleted = () => replies.Add("first yielded");
            second.ClaimCameraControlRightCompleted = reply => replies.Add("second " + reply);
            // The second client's control is refused with 403 while the first holds the control
            // right.
            second.ControlCameraExcept = e => replies.Add("second " + (int)((HttpWebResponse)((WebException)e).Response).StatusCode);

            first.ClaimCameraControlRight();
            Assert.Equal("first enabled", Next(replies));
            second.ClaimCameraControlRight();
            // A claim while another client holds the right is answered "disabled", not with an
            // error.
            Assert.Equal("second disabled", Next(replies));
            second.ControlCamera(new ControlCameraParameter { Tilt = "UP" });
            Assert.Equal("second 403", Next(replies));
            first.YieldCameraControlRight();
            Assert.Equal("first yielded", Next(replies));
            second.ClaimCameraControlRight();
            // After the first client yields, the same claim succeeds.
            Assert.Equal("second enabled", Next(replies));
        }

        [Fact]
        public void SessionRunsAtTheFrameRateAsked()
        {
            // The viewer asks in 1/1000 fps (its maxFramerate) and reads the reply's rate / 1000 as fps;
            // its frame-rate list sends a video type with the rate only.
            var manager = new WVHttpManager(Connection());
            var sessions = new BlockingCollection<SessionInformation>();
            manager.OpenCameraServerCompleted2 = info => sessions.Add(info);
            manager.ChangeSessionCompleted = info => sessions.Add(info);
            manager.OpenCameraServer(new ControlSessionParameter { VidType = new VideoType { Width = 960, Height = 540, FrameRate = 30000 } });
            // 30000 in 1/1000 fps is 30 fps.
            Assert.Equal(30, Next(sessions).VideoStreamInfoParam.FrameRate / 1000);
            manager.ChangeSession(new ControlSessionParameter { VidType = new VideoType { FrameRate = 5000 } });
            SessionInformation changed = Next(sessions);
            Assert.Equal(5, changed.VideoStreamInfoParam.FrameRate / 1000);
            // A change that sends only the rate keeps the size from the open.
            Assert.Equal("960x540", changed.VideoStream.Split(':')[1]);
            manager.CloseCameraServer();
        }

        [Fact]
        public void ImageIsFetched()
        {
            var manager = new WVHttpManager(Connection());
            var images = new BlockingCollection<byte[]>();
            manager.GetVideoImageCompletedPassedByPointer = (serial, data, size) =>
            {
                var jpeg = new byte[size];
                Marshal.Copy(data, jpeg, 0, size);
                // The image is copied out first, because the test frees the pointer memory it was
                // given.
                Marshal.FreeCoTaskMem(data);
                images.Add(jpeg);
            };
            manager.GetVideoImage(new VideoImageParameter { VidType = new VideoType { Width = 320, Height = 240 } });
            byte[] image = Next(images);
            // Only the JPEG start-of-image marker is checked, not the size.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { image[0], image[1] });
        }

        [Fact]
        public void AuthenticationFailureAndUnreachableCameraReachTheExceptHandlers()
        {
            var codes = new BlockingCollection<string>();
            var admin = new AdminSetManager(Connection("wrong"));
            admin.OpenExcept = code => codes.Add(N(code));
            admin.Open();
            // An authentication failure on open reaches OpenExcept with its own code.
            Assert.Equal(N(AdminSetManager.Code.AuthenticationAdminFailed), Next(codes));

            var session = new WVHttpManager(Connection("wrong"));
            session.ControlSessionExcept = e => codes.Add(((HttpWebResponse)((WebException)e).Response).StatusCode.ToString());
            session.OpenCameraServer(new ControlSessionParameter());
            // HttpStatusCode 401 prints as "Unauthorized".
            Assert.Equal("Unauthorized", Next(codes));

            // The port is read before Dispose, so the client targets a port that nothing listens
            // on any more, and the failure reaches the general Except handler.
            int port = camera.Port;
            camera.Dispose();
            var unreachable = new AdminSetManager(Connection(host: "127.0.0.1:" + port));
            unreachable.Except = code => codes.Add(N(code));
            unreachable.Get(new[] { "ra00" });
            Assert.Equal(N(AdminSetManager.Code.Error), Next(codes));
        }
    }
}
