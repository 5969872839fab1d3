using Selnevel.AdminTool.Panorama;
using Xunit;

namespace Selnevel.Tests.Panorama
{
    public class PanoramaScheduleTests
    {
        // A camera that pans ±170°, tilts from -90° to +10° and sees 60° wide at its widest.
        internal static WVPanoSchedule Create(int takeImageWidth, int down = -9000, bool dome = false)
        {
            var limit = new WVPanoPTZHLimit { Left = -17000, Right = 17000, Down = down, Up = 1000, Tele = 300, Wide = 6000 };
            var schedule = new WVPanoSchedule { TakeImageWidth = takeImageWidth };
            Assert.True(schedule.CreateSchedule(limit, 80, 80, true, dome));
            return schedule;
        }

        [Fact]
        public void BlocksCoverTheLimitsInSerpentineOrder()
        {
            WVPanoSchedule schedule = Create(640);

            // Sight: pan ±200°, tilt from -90° (the pole) to 10° + half of the 46.8° frame height.
            Assert.Equal(-20000, schedule.Takearea.Left);
            Assert.Equal(20000, schedule.Takearea.Right);
            Assert.Equal(3341, schedule.Takearea.Top);
            Assert.Equal(-9000, schedule.Takearea.Bottom);
            Assert.Equal(4267, schedule.Twidth);
            Assert.Equal(1316, schedule.Theight);

            // Blocks at most 80% of a frame: 9 columns of 44.4°, 4 rows of 30.9°.
            Assert.Equal(9, schedule.GetTakeCountWidth());
            Assert.Equal(4, schedule.GetTakeCountHeight());
            Assert.Equal(36, schedule.GetDataCnt());
            Assert.Null(schedule.GetScheduleDataFromID(36));

            WVPanoScheduleData first = schedule.GetScheduleDataFromID(0);
            WVPanoScheduleData endOfRow = schedule.GetScheduleDataFromID(8);
            WVPanoScheduleData startOfRow = schedule.GetScheduleDataFromID(9);
            WVPanoScheduleData last = schedule.GetScheduleDataFromID(35);
            // Row 0 runs left to right from the top left; row 1 comes back right to left.
            Assert.Equal(0, first.Pos.Left);
            Assert.Equal(0, first.Pos.Top);
            Assert.Equal(schedule.Twidth, endOfRow.Pos.Right);
            Assert.Equal(endOfRow.Pos.Left, startOfRow.Pos.Left);
            Assert.Equal(endOfRow.Pos.Bottom, startOfRow.Pos.Top);
            Assert.Equal(0, last.Pos.Left);
            Assert.Equal(schedule.Theight, last.Pos.Bottom);

            // Block centres past a limit are shot from the limit.
            Assert.Equal(-20000 + 2222, first.Centerpan);
            Assert.Equal(-17000, first.Pan);
            Assert.Equal(1000, first.Tilt);
            Assert.True(first.Centertilt > 1000);
            Assert.Equal(last.Centertilt, last.Tilt);
            Assert.Equal(6000, first.Zoom);
            for (int id = 0; id < schedule.GetDataCnt(); id++)
            {
                WVPanoScheduleData data = schedule.GetScheduleDataFromID(id);
                Assert.InRange(data.Pan, -17000, 17000);
                Assert.InRange(data.Tilt, -9000, 1000);
            }

            // Blending margins only towards neighbours.
            Assert.Equal(0, first.Margin.Left);
            Assert.Equal(0, first.Margin.Top);
            Assert.True(first.Margin.Right > 0 && first.Margin.Bottom > 0);
            Assert.Equal(0, endOfRow.Margin.Right);

            // The view is wider than a turn; above it the camera cannot see, up to the pole.
            Assert.Equal(schedule.Takearea.Left, schedule.Areamax.Left);
            Assert.Equal(9000, schedule.Areamax.Top);
            Assert.Equal(-9000, schedule.Areamax.Bottom);

            var rect = new WvPanoRect();
            Assert.True(schedule.GetFrameData(8, 960, ref rect));
            Assert.Equal(960, rect.Right);
            Assert.False(schedule.GetFrameData(36, 960, ref rect));
        }

        [Fact]
        public void DomeBandAndRefusedLimits()
        {
            // A dome tilting down to -60° leaves 6.6° below its sight: that is the band.
            WVPanoSchedule dome = Create(640, -6000, true);
            Assert.Equal(-8341, dome.Takearea.Bottom);
            Assert.Equal(9000, dome.Areamax.Top);
            Assert.Equal(0, dome.ImageTop);
            Assert.Equal(70, dome.ImageBottom);
            // The grid reads it in its own scale, as it does the frames.
            var rect = new WvPanoRect();
            Assert.True(dome.GetFrameData(0, 960, ref rect));
            Assert.Equal(16, dome.ImageBottom);

            var schedule = new WVPanoSchedule { TakeImageWidth = 640 };
            Assert.False(schedule.CreateSchedule(new WVPanoPTZHLimit(), 80, 80, true, false));
            Assert.Equal(0, schedule.GetDataCnt());
            schedule.TakeImageWidth = 0;
            Assert.False(schedule.CreateSchedule(new WVPanoPTZHLimit { Right = 100, Up = 100, Wide = 6000 }, 80, 80, true, false));
        }
    }
}
