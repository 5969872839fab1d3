/*
 * Tests how camera frames are merged into the panorama canvas. A block's frame fills its
 * rectangle, fades out across its margins so that neighbouring frames blend, and is offset by the
 * difference between the pan and tilt it was shot from and the block's centre. Sub-pixel sampling
 * is also checked to behave the same along rows and along columns. Schedules come from
 * PanoramaScheduleTests.Create, using 64x48 frames.
 */
using Selnevel.AdminTool.Panorama;
using Xunit;

namespace Selnevel.Tests.Panorama
{
    public class PanoramaMergeTests
    {
        const int FrameWidth = 64, FrameHeight = 48, Depth = 4;

        /// <summary>
        /// Builds a 64x48 frame with 4 bytes per pixel; only the first three channels are set from
        /// valueAt, and the fourth stays 0.
        /// </summary>
        static WV32PIX Frame(System.Func<int, int, byte> valueAt)
        {
            var pixels = new byte[FrameWidth * FrameHeight * Depth];
            for (int y = 0; y < FrameHeight; y++)
            {
                for (int x = 0; x < FrameWidth; x++)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        pixels[(y * FrameWidth + x) * Depth + c] = valueAt(x, y);
                    }
                }
            }
            return new WV32PIX(FrameWidth, FrameHeight, pixels, Depth);
        }

        /// <summary>
        /// Passes the shot position's offset from the block centre, so a frame taken from a pan or
        /// tilt limit is drawn where it was actually shot.
        /// </summary>
        static void Merge(WVPanoSchedule schedule, int id, WV32PIX canvas, WV32PIX frame)
        {
            WVPanoScheduleData data = schedule.GetScheduleDataFromID(id);
            schedule.OmniImg.MargeOmniImage(data.Pan - data.Centerpan, data.Tilt - data.Centertilt, FrameWidth, FrameHeight, data.Pos, data.Margin, canvas, frame);
        }

        static int Value(byte[] canvas, WVPanoSchedule schedule, int x, int y)
        {
            // Reads the first channel at (x, y); the canvas row stride is schedule.Twidth pixels.
            return canvas[(y * schedule.Twidth + x) * Depth];
        }

        [Fact]
        public void FrameFillsItsBlockAndBlendsWithItsNeighbour()
        {
            WVPanoSchedule schedule = PanoramaScheduleTests.Create(FrameWidth);
            var data = new byte[schedule.Twidth * schedule.Theight * Depth];
            var canvas = new WV32PIX((uint)schedule.Twidth, (uint)schedule.Theight, data, Depth);
            WV32PIX grey = Frame((x, y) => 200);

            // Block 10 is in row 1, second from the right; block 11 is its left neighbour.
            Merge(schedule, 10, canvas, grey);
            WvPanoRect pos = schedule.GetScheduleDataFromID(10).Pos;
            WvPanoRect margin = schedule.GetScheduleDataFromID(10).Margin;
            int middleY = (pos.Top + pos.Bottom) / 2;
            Assert.InRange(Value(data, schedule, (pos.Left + pos.Right) / 2, middleY), 198, 200);
            // One pixel left of the left margin is untouched.
            Assert.Equal(0, Value(data, schedule, pos.Left - margin.Left - 1, middleY));
            // Pos.Right + Margin.Right is already outside the area written.
            Assert.Equal(0, Value(data, schedule, pos.Right + margin.Right, middleY));
            int edge = Value(data, schedule, pos.Left, middleY);
            // At the block's own edge the frame is blended to about half of 200, since nothing
            // else has been drawn there yet.
            Assert.InRange(edge, 80, 120);

            Merge(schedule, 11, canvas, grey);
            // Adding the neighbour's frame brings the shared edge back to nearly 200, so the two
            // blend weights add up to about one.
            Assert.InRange(Value(data, schedule, pos.Left, middleY), 196, 200);
        }

        [Fact]
        public void SampleBetweenRowsFollowsTheRowsAsOneBetweenColumnsFollowsTheColumns()
        {
            WV32PIX acrossColumns = Frame((x, y) => (byte)(x * 10));
            WV32PIX acrossRows = Frame((x, y) => (byte)(y * 10));
            var column = new byte[Depth];
            var row = new byte[Depth];
            foreach (double f in new[] { 0.25, 0.5, 0.75 })
            {
                // At x = 10 + f the neighbouring columns hold 100 and 110, so a linear mix gives
                // 102.5, 105 and 107.5; the same position along y must give the same result.
                acrossColumns.GetHoseiPix32(10 + f, 20, column);
                acrossRows.GetHoseiPix32(20, 10 + f, row);
                Assert.InRange(column[0], 101, 108);
                Assert.Equal(column[0], row[0]);
            }
        }

        [Fact]
        public void FrameShotFromTheLimitIsPlacedAtThePanItWasShotFrom()
        {
            WVPanoSchedule schedule = PanoramaScheduleTests.Create(FrameWidth);
            var data = new byte[schedule.Twidth * schedule.Theight * Depth];
            var canvas = new WV32PIX((uint)schedule.Twidth, (uint)schedule.Theight, data, Depth);

            // Left half dark, right half bright: the edge is the frame's centre line.
            Merge(schedule, 0, canvas, Frame((x, y) => (byte)(x < FrameWidth / 2 ? 0 : 250)));

            // Block 0 is centred at -177.8° but shot from the pan limit, -170°.
            WVPanoScheduleData block = schedule.GetScheduleDataFromID(0);
            // Maps the shot pan to a canvas column by scaling (Pan - Takearea.Left) by Twidth /
            // Takearea width; at -17000 that is 3000/40000 = 7.5% of Twidth.
            int limitX = (int)System.Math.Round((block.Pan - schedule.Takearea.Left) * (double)schedule.Twidth / schedule.Takearea.Width());
            int y = (block.Pos.Top + block.Pos.Bottom) / 2;
            Assert.True(limitX > (block.Pos.Left + block.Pos.Right) / 2);
            // The frame's dark-to-bright edge lies at the limit's column and not at the block's
            // centre.
            Assert.InRange(Value(data, schedule, limitX - 2, y), 0, 10);
            Assert.InRange(Value(data, schedule, limitX + 2, y), 240, 250);
        }
    }
}
