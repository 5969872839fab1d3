using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selnevel.Common.Tools;
using Xunit;

namespace Selnevel.Tests.Common
{
    public class H264DataExtractorTests
    {
        static byte[] U32(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static byte[] Box(string type, params byte[][] content)
        {
            var body = content.SelectMany(c => c).ToArray();
            return U32((uint)(8 + body.Length)).Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        static readonly byte[] Sps = { 0x67, 0x42, 0x00, 0x1E };
        static readonly byte[] Pps = { 0x68, 0xCE, 0x38, 0x80 };

        // An fMP4 init segment as the camera sends it: ftyp, then moov with a sound track ahead
        // of the H.264 video track.
        static byte[] BuildInitSegment()
        {
            var avcC = Box("avcC", new byte[] { 1, 0x42, 0, 0x1E, 0xFF, 0xE1, 0, 4 }, Sps, new byte[] { 1, 0, 4 }, Pps);
            var avc1 = Box("avc1", new byte[78], avcC);
            var stbl = Box("stbl", Box("stsd", new byte[4], U32(1), avc1), Box("stsz", new byte[8], U32(60)));
            var video = Box("trak", Box("mdia",
                Box("mdhd", new byte[12], U32(90000), U32(180000), new byte[4]),
                Box("hdlr", new byte[8], Encoding.ASCII.GetBytes("vide"), new byte[12]),
                Box("minf", stbl)));
            var sound = Box("trak", Box("mdia", Box("hdlr", new byte[8], Encoding.ASCII.GetBytes("soun"), new byte[12])));
            return Box("ftyp", Encoding.ASCII.GetBytes("isom")).Concat(Box("moov", Box("mvhd", new byte[100]), sound, video)).ToArray();
        }

        [Fact]
        public void MoovGivesTimingAndParameterSets()
        {
            var extractor = new H264DataExtractor();
            Assert.True(extractor.AnalyzeMoov(BuildInitSegment()));
            Assert.Equal(90000u, extractor.VideoTimeScale);
            Assert.Equal(180000u, extractor.VideoDuration);
            Assert.Equal(60u, extractor.TotalVideoFrameCount);
            byte[] sps = null, pps = null;
            extractor.GetSPSPPS(ref sps, ref pps);
            Assert.Equal(Sps, sps);
            Assert.Equal(Pps, pps);
        }

        [Fact]
        public void MoofCountsTheSamplesOfAllTrackRunsAndMdatIsKnown()
        {
            var extractor = new H264DataExtractor();
            var moof = Box("moof", Box("mfhd", new byte[8]),
                Box("traf", Box("tfhd", new byte[8]), Box("trun", new byte[4], U32(3)), Box("trun", new byte[4], U32(2))));
            var mdat = Box("mdat", U32(2), new byte[] { 0x65, 0x88 });

            uint samples = 0;
            Assert.True(extractor.AnalyzeMoof(moof, ref samples));
            Assert.Equal(5u, samples);
            Assert.False(extractor.AnalyzeMoof(mdat, ref samples));
            Assert.False(extractor.AnalyzeMoov(mdat));
            Assert.True(extractor.IsMdat(mdat));
            Assert.False(extractor.IsMdat(moof));
        }
    }
}
