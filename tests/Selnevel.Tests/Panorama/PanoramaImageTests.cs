/*
 * Checks that WVPanoramaImage replaces a JPEG's leading APP0 segment with its own header carrying
 * the view, image size, quality, camera id and shooting time. It also checks that the rest of the
 * file is kept byte for byte and that the header reads back into the same values.
 */
using System;
using System.Linq;
using Selnevel.AdminTool.Panorama;
using Xunit;

namespace Selnevel.Tests.Panorama
{
    public class PanoramaImageTests
    {
        [Fact]
        public void HeaderIsWrittenInPlaceOfApp0AndReadBack()
        {
            // This is 24 bytes in all: SOI, an 8-byte APP0, DQT, a scan and EOI.
            byte[] jpeg =
            {
                0xFF, 0xD8,
                0xFF, 0xE0, 0x00, 0x06, 0x4A, 0x46, 0x49, 0x46,     // an APP0 of the encoder
                0xFF, 0xDB, 0x00, 0x03, 0x01,
                0xFF, 0xDA, 0x00, 0x02, 0xFF, 0xE0, 0x12,           // scan data with APP0-like bytes
                0xFF, 0xD9,
            };
            var written = new WVPanoramaImage
            {
                View_left = -20000, View_top = 9000, View_width = 40000, View_height = 18000,
                Image_width = 4267, Image_height = 1920, Image_quality = 90, Camera_id = 1,
                Take_datetime = new DateTime(2026, 5, 6, 7, 8, 9),
            };
            Assert.True(written.setJPEGData(jpeg));

            byte[] file = written.PanoramaImage;
            // The length field 0x0016 is 22, covering its own two bytes plus a 20-byte header.
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x16, 0xB1, 0xE0 }, file.Take(8).ToArray());
            // SOI (2) + marker (2) + 22 = 26 bytes of the written file stand for the 10 bytes of
            // SOI and APP0; everything after them, including the APP0-like bytes in the scan data,
            // is unchanged.
            Assert.Equal(jpeg.Skip(10).ToArray(), file.Skip(26).ToArray());

            var read = new WVPanoramaImage();
            Assert.True(read.setPanoramaJPEGData(file));
            Assert.Equal(-20000, read.View_left);
            Assert.Equal(9000, read.View_top);
            Assert.Equal(40000, read.View_width);
            Assert.Equal(18000, read.View_height);
            Assert.Equal(4267, read.Image_width);
            Assert.Equal(1920, read.Image_height);
            Assert.Equal(90, read.Image_quality);
            Assert.Equal(1, read.Camera_id);
            Assert.Equal(written.Take_datetime, read.Take_datetime);
            Assert.Equal(file, read.PanoramaImage);

            // This is the whole plain encoder JPEG, which carries no panorama header, so it is
            // refused.
            Assert.False(new WVPanoramaImage().setPanoramaJPEGData(jpeg.Take(24).ToArray()));
        }
    }
}
