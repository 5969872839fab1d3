using System.Collections.Generic;
using PORTHOS2;
using Selnevel.Intelligent.Image;
using Selnevel.Intelligent.View;
using Selnevel.Tests.Porthos;
using Xunit;

namespace Selnevel.Tests.Intelligent
{
    /// <summary>
    /// A frame's metadata into detection data, as IntelligentStateRunning.Draw does per frame.
    /// </summary>
    public class IntelligentServiceTests
    {
        [Fact]
        public void FrameMetadataBecomesDetectionData()
        {
            // The PORTHOS2 test frame: the tool's 60x34 mask with a 2x2 object at (5,5) triggering rule 2.
            var service = new IntelligentService();
            int[] objectIdMask = service.GetObjectIdMask(service.GetDetectedData(FopDecoderTests.BuildFrame()));

            Assert.Equal(60 * 34, objectIdMask.Length);
            Assert.Equal(0, objectIdMask[6 * 60 + 6]);
            Assert.Equal(FopDecoder.ELEMENT_BACKGROUND, objectIdMask[0]);
            List<uint> rules;
            uint objects = 0;
            Assert.Equal(0, service.GetBlockInfoEx(out rules, ref objects));
            Assert.Equal(new List<uint> { 1u << 2 }, rules);
            Assert.True(service.IsRuleTriggerd(2));
        }

        [Fact]
        public void FrameWithoutMetadataHasNoMask()
        {
            var service = new IntelligentService();
            Assert.Null(service.GetObjectIdMask(service.GetDetectedData(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 })));
        }

        [Fact]
        public void App0EngineFlagTellsRunningFromInitializing()
        {
            // FF E0, then the engine flag 63 bytes on (bit 0: analysis running).
            var jpeg = new byte[80];
            jpeg[0] = 0xFF;
            jpeg[1] = 0xE0;
            jpeg[63] = 0x01;
            Assert.Equal(CheckAPP0Result.Success, JpegDataParser.CheckJpegSegmentAPP0(jpeg));
            jpeg[63] = 0x02;
            Assert.Equal(CheckAPP0Result.VodInitializing, JpegDataParser.CheckJpegSegmentAPP0(jpeg));
            Assert.Equal(CheckAPP0Result.ParseError, JpegDataParser.CheckJpegSegmentAPP0(new byte[] { 0xFF, 0xD8 }));
        }

        [Fact]
        public void BlockRowsStartAtMultiplesOfTheBlockHeight()
        {
            // 16x8 pixels in 2x2 blocks of 8x4: the second block row starts at pixel row 4.
            var draw = new DrawBlockService(16, 8, 2, 2) { Image = new byte[16 * 8 * 3] };
            var rgb = new RGB { B = 200 };
            draw.FillRect(0, 1, 1, 1, ref rgb);
            Assert.Equal(50, draw.Image[4 * 16 * 3]);
        }
    }
}
