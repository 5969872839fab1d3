/*
 * Tests FopDecoder on a camera JPEG whose APP9 segment holds frame data. BuildFrame assembles a
 * frame section carrying the frame fields, a 60x34 object mask with one 2x2 object and one object
 * record, followed by a track section with one track. FopExtractor.JpegExtractor pulls the segment
 * out, and SetFopData must succeed before any getter is used. Getters return 0 on success and fill
 * their ref or array arguments. The last test checks FopCliWrapper filling a 255-byte grid from a
 * polygon.
 */
using System.Collections.Generic;
using PORTHOS2;
using Xunit;

namespace Selnevel.Tests.Porthos
{
    public class FopDecoderTests
    {
        const int Width = 60, Height = 34;

        // A camera JPEG whose APP9 segment holds the frame fields, a 60x34 mask with a 2x2 object
        // at (5,5), one object record triggering rule 2, and a track section with one track.
        internal static byte[] BuildFrame()
        {
            var fop = new List<byte> { 0x50, 0xDA, 0x01, 0x00 };
            fop.AddRange(new byte[] { 0x50, 0x01, 0x00, 28,
                0x01, 4, 0, 0, 0, 7,            // frame number 7
                0x02, 2, Width, Height,         // mask width and height
                0x03, 1, 1,                     // one object
                0x04, 1, 0,                     // flood fill type
                0x05, 2, 0x00, 0x04,            // active rules: 2
                0x06, 2, 0x00, 0x04,            // triggered rules: 2
                0x07, 2, 0x00, 0x05 });         // client data
            // 60*34/8 = 255 bytes, one bit per cell with the most significant bit first; cell
            // index is y * Width + x.
            var mask = new byte[Width * Height / 8];
            foreach (var cell in new[] { 5 * Width + 5, 5 * Width + 6, 6 * Width + 5, 6 * Width + 6 })
            {
                mask[cell / 8] |= (byte)(0x80 >> (cell % 8));
            }
            fop.AddRange(new byte[] { 0x50, 0x02, 0x01, 0x00, 0x00 });     // 256 bytes: type, 60x34 bits
            fop.AddRange(mask);
            fop.AddRange(new byte[] { 0x50, 0x03, 0x00, 31, 0x00, 0x01,
                0x01, 2, 0x02, 2, 0x03, 4, 0x04, 1, 0x05, 1, 0x06, 1, 0x07, 2, 0x00, 0x00,
                0x00, 0x04, 0x00, 0x04, 5, 5, 6, 6, 5, 3, 2, 5, 5 });
            fop.AddRange(new byte[] { 0x50, 0x00 });
            fop.AddRange(new byte[] { 0x51, 0xDA, 0x01, 0x00,
                0x51, 0x01, 0x00, 28,
                0x01, 8, 0, 0, 0, 0, 0, 0, 0, 7,
                0x02, 2, 0x00, 0x01,
                0x03, 0x00, 4, 0x00, 0x00, 0x00, 0x2A,
                0x04, 0x00, 4, 0x00, 0x00, 0x00, 0x04,
                0x51, 0x03, 0x00, 30, 0x00, 0x01,
                0x01, 4, 0x02, 2, 0x03, 2, 0x04, 2, 0x05, 2, 0x06, 2, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x2A, 0x00, 100, 0x00, 50, 0x00, 40, 0x00, 20, 0x00, 0x00,
                0x51, 0x00 });

            // The segment payload starts with "VB" and two zero bytes ahead of the data.
            var segment = new List<byte> { (byte)'V', (byte)'B', 0x00, 0x00 };
            segment.AddRange(fop);
            // APP9 marker with a big-endian length that counts its own two bytes, as JPEG segment
            // lengths do.
            var jpeg = new List<byte> { 0xFF, 0xD8, 0xFF, 0xE9, (byte)((segment.Count + 2) >> 8), (byte)(segment.Count + 2) };
            jpeg.AddRange(segment);
            jpeg.AddRange(new byte[] { 0xFF, 0xD9 });
            return jpeg.ToArray();
        }

        static FopDecoder Decode()
        {
            var decoder = new FopDecoder();
            Assert.Equal(0u, decoder.SetFopData(FopExtractor.JpegExtractor(BuildFrame(), 0xE9)));
            return decoder;
        }

        [Fact]
        public void FrameIsExtractedAndDecoded()
        {
            var decoder = Decode();
            uint width = 0, height = 0, objects = 0;
            Assert.Equal(0u, decoder.GetWidth(ref width));
            Assert.Equal(0u, decoder.GetHeight(ref height));
            Assert.Equal(0u, decoder.GetNumEncodedObjects(ref objects));
            Assert.Equal(new uint[] { Width, Height, 1 }, new[] { width, height, objects });
            var data = new ObjectData();
            Assert.Equal(0u, decoder.GetObject(0, ref data));
            // A Rules value of 4 is bit 2 set, matching rule 2 below; a Size of 4 is the four mask
            // cells.
            Assert.Equal(new uint[] { 4, 4, 5, 5, 6, 6, 5 }, new[] { data.Rules, data.Size, data.XMin, data.YMin, data.XMax, data.YMax, data.RepXCoord });
            Assert.True(decoder.IsRuleTriggered(2));
            Assert.False(decoder.IsRuleTriggered(0));

            var objectMask = new int[Width * Height];
            Assert.Equal(0u, decoder.GetObjectIdMask(objectMask));
            // Covered cells hold the object's index, 0, and every other cell holds
            // ELEMENT_BACKGROUND.
            Assert.Equal(0, objectMask[6 * Width + 6]);
            Assert.Equal(FopDecoder.ELEMENT_BACKGROUND, objectMask[0]);
            var ruleMask = new int[Width * Height];
            Assert.Equal(0u, decoder.GetRuleIdMask(ruleMask));
            // In the rule mask, the object's cells hold the id of the rule it triggers.
            Assert.Equal(2, ruleMask[5 * Width + 6]);
        }

        [Fact]
        public void TracksOfTheFrameAreDecoded()
        {
            var decoder = Decode();
            Assert.Equal(new List<uint> { 42 }, decoder.GetTrackIDList());
            TrackData track = null;
            Assert.Equal(0u, decoder.GetTrack(42, ref track));
            Assert.Equal(new uint[] { 4, 80, 40, 120, 60 }, new[] { track.Rules, track.XMin, track.YMin, track.XMax, track.YMax });
            // An id that is not in the track list gives a non-zero code.
            Assert.NotEqual(0u, decoder.GetTrack(7, ref track));
        }

        [Fact]
        public void FrameWithoutTrackSectionHasNoTracks()
        {
            var jpeg = BuildFrame();
            int track = 0;
            while (!(jpeg[track] == 0x51 && jpeg[track + 1] == 0xDA)) track++;
            jpeg[track] = 0x00;
            var decoder = new FopDecoder();
            Assert.Equal(0u, decoder.SetFopData(FopExtractor.JpegExtractor(jpeg, 0xE9)));
            Assert.Empty(decoder.GetTrackIDList());
        }

        [Fact]
        public void PolygonsFillTheCallersGrid()
        {
            // The intelligent tool's 255-byte buffers hold the 60x34 grid; a filled square from
            // (2,1) to (4,3) covers cells x 2..3, y 1..2.
            var shapes = new byte[255];
            // The square's four corners are stored as x,y byte pairs.
            var xy = new byte[64];
            new byte[] { 2, 1, 4, 1, 4, 3, 2, 3 }.CopyTo(xy, 0);
            Assert.Equal(0u, FopCliWrapper.ConvertPolygonsToShape(shapes, 0x8, xy, 0x1));
            var set = new List<int>();
            for (int cell = 0; cell < 60 * 34; cell++)
            {
                // Reads the grid bits with the most significant bit first, the same order the mask
                // above is built in.
                if ((shapes[cell / 8] & (0x80 >> (cell % 8))) != 0) set.Add(cell);
            }
            // Row 1 gives cells 60 + 2 and 60 + 3, and row 2 gives 120 + 2 and 120 + 3.
            Assert.Equal(new List<int> { 62, 63, 122, 123 }, set);
        }
    }
}
