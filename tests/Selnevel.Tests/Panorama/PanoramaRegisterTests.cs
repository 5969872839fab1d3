/*
 * Tests registering a panorama image with the camera through PanoramaRegister and then deleting
 * it. Each call reports its result once through the Completed callback, with null meaning success
 * and an exception otherwise.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using Selnevel.AdminTool.Panorama;
using Selnevel.Common.NetWork;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Panorama
{
    public class PanoramaRegisterTests : IDisposable
    {
        readonly StandInCamera camera = new StandInCamera();

        public void Dispose() { camera.Dispose(); }

        static Exception Next(BlockingCollection<Exception> results)
        {
            Exception result;
            Assert.True(results.TryTake(out result, TimeSpan.FromSeconds(20)), "no reply from the camera");
            return result;
        }

        [Fact]
        public void PanoramaIsRegisteredWithItsViewAndDeleted()
        {
            var image = new WVPanoramaImage { View_left = -20000, View_top = 9000, View_width = 40000, View_height = 18000, Image_width = 960, Image_height = 432 };
            Assert.True(image.setJPEGData(new byte[] { 0xFF, 0xD8, 0xFF, 0xDA, 0x00, 0x02, 0x00, 0xFF, 0xD9 }));
            var results = new BlockingCollection<Exception>();

            // A user the camera refuses gets the 401 that MainPage turns into a login.
            var refused = new PanoramaRegister(new ConnectionData { HostName = camera.HostName, UserName = "root", Password = "wrong" });
            // A null result is replaced by an exception, so acceptance of a wrong password fails
            // the WebException cast below instead of passing silently.
            refused.Completed += exception => results.Add(exception ?? new Exception("accepted"));
            refused.Register(image.PanoramaImage);
            var response = (HttpWebResponse)((WebException)Next(results)).Response;
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            // A refused registration stores nothing.
            Assert.Null(camera.GetInfo("c.1.panorama.1.view"));

            var register = new PanoramaRegister(new ConnectionData { HostName = camera.HostName, UserName = "root", Password = "camera" });
            register.Completed += exception => results.Add(exception);
            register.Register(image.PanoramaImage);
            Assert.Null(Next(results));
            // The view is stored as left, top, width and height separated by commas, and the image
            // size as width x height.
            Assert.Equal("-20000,9000,40000,18000", camera.GetInfo("c.1.panorama.1.view"));
            Assert.Equal("960x432", camera.GetInfo("c.1.panorama.1.image"));

            // Delete reports through the same Completed handler and removes the stored view.
            register.Delete();
            Assert.Null(Next(results));
            Assert.Null(camera.GetInfo("c.1.panorama.1.view"));
        }
    }
}
