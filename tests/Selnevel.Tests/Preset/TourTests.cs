using System.Reflection;
using System.Runtime.Serialization;
using Selnevel.AdminTool.Preset.Tools;
using Xunit;

namespace Selnevel.Tests.Preset
{
    // The preset tour: the stops read from ec12 and the durability rule checked before a save.
    public class TourTests
    {
        // TourInfo's constructor asks the running WPF application for the camera type, which Mono
        // lacks, so the schedule parsers are reached directly and tours are made without it.
        static TourMember[] ParseSchedule(string parser, params string[] stops)
        {
            return (TourMember[])typeof(TourInfo).GetMethod(parser, BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { stops });
        }

        static TourInfo Tour(int autoTour, params TourMember[] stops)
        {
            var tour = (TourInfo)FormatterServices.GetUninitializedObject(typeof(TourInfo));
            tour.AutoTour = autoTour;
            tour.TourSchedule = stops;
            return tour;
        }

        static TourMember Stop(int preset, int pause) { return new TourMember { PresetNumber = preset, PauseTimeFix = pause }; }

        static PresetPTZInfo At(int pan, int tilt) { return new PresetPTZInfo { Pan = pan, Tilt = tilt, Zoom = 6000 }; }

        [Fact]
        public void PTZStopsSplitTheSpeedByteAndRoundWhatIsOutOfRange()
        {
            // The tool saves "preset:speed:pause" with the PT speed in the high nibble: normal (1)
            // and the fast zoom (7) give 0x17 = 23.
            TourMember[] tour = ParseSchedule("ParsePTZ", "2:23:17", "5:115:903");
            Assert.Equal(2, tour[0].PresetNumber);
            Assert.Equal(1, tour[0].PanTiltSpeed);
            Assert.Equal(1, tour[0].ZoomSpeed);
            Assert.Equal(15, tour[0].PauseTimePTZ);
            Assert.False(tour[0].IsRound);
            // 0x73: PT speed 7 is past fast and the pause past 900; both are clamped and the stop
            // counts as changed, so the corrected tour can be saved.
            Assert.Equal(2, tour[1].PanTiltSpeed);
            Assert.Equal(3, tour[1].RealZoomSpeed);
            Assert.Equal(900, tour[1].PauseTimePTZ);
            Assert.True(tour[1].IsRound);
        }

        [Fact]
        public void FixStopsKeepNoSpeedAndAPauseOfOneToNineHundred()
        {
            TourMember[] tour = ParseSchedule("ParseFix", "3:0:60", "4:2:0");
            Assert.Equal(3, tour[0].PresetNumber);
            Assert.Equal(60, tour[0].PauseTimeFix);
            Assert.False(tour[0].IsRound);
            Assert.Equal(0, tour[1].MoveSpeed);
            Assert.Equal(1, tour[1].PauseTimeFix);
            Assert.True(tour[1].IsRound);
        }

        [Fact]
        public void DurabilityCountsTheDrivesOfADayAgainstTheCameraCounts()
        {
            var presets = new[] { At(0, 0), At(9000, 0), At(9000, -3000) };
            // 1 -> 2 pans, 2 -> 3 tilts, 3 -> 1 pans and tilts: two pan and two tilt drives in a
            // 60 s round, 2880 of each a day.
            TourInfo tour = Tour(2, Stop(1, 20), Stop(2, 20), Stop(3, 20));
            Assert.False(tour.IsOverDriveCount(presets, 2880, 2880));
            Assert.True(tour.IsOverDriveCount(presets, 2879, 0));
            Assert.True(tour.IsOverDriveCount(presets, 0, 2879));
            // A stop's preset moved onto its neighbour's position drives less.
            presets[2] = At(9000, 0);
            Assert.False(tour.IsOverDriveCount(presets, 2880, 1440));

            // Tour times from 20:00 to 08:00 make a 12-hour day; a tour not used never drives.
            tour.IsSetupTourTimes = true;
            tour.StartHour = 20;
            tour.StopHour = 8;
            Assert.False(tour.IsOverDriveCount(presets, 1440, 1));
            Assert.True(tour.IsOverDriveCount(presets, 1439, 1));
            tour.AutoTour = 0;
            Assert.False(tour.IsOverDriveCount(presets, 1, 1));
        }
    }
}
