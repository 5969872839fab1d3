using Selnevel.Common.Tools;
using Xunit;

namespace Selnevel.Tests.Common
{
    public class AdminValueParsingTests
    {
        [Fact]
        public void PresetOfAPTZCameraReadsEveryItem()
        {
            // ea00-06, ea16, ea12-15, ea07, ea09, ea10, ea17, ea18 as the preset tool saves them.
            var preset = PresetInfo.Parse(new[] { "1", "Gate", "Gate ML", "0", "12.34", "-5.5", "40.00",
                "0", "1", "1", "100", "200", "3", "2", "150", "1", "4" });

            Assert.True(preset.IsApply);
            Assert.Equal("Gate", preset.PresetName);
            Assert.Equal("Gate ML", preset.PresetNameML);
            // Degrees become hundredths of a degree: "12.34" gives 1234, "-5.5" gives -550 and
            // "40.00" gives 4000.
            Assert.Equal(1234, preset.Pan);
            Assert.Equal(-550, preset.Tilt);
            Assert.Equal(4000, preset.Zoom);
            Assert.Equal(PTZInfo.ShadeCorrectionMode.Auto, preset.ShadeCorrection);
            Assert.Equal(PTZInfo.WhiteBalanceMode.manual, preset.WhiteBalance);
            Assert.Equal(100, preset.WhiteBalanceRGain);
            Assert.Equal(200, preset.WhiteBalanceBGain);
            Assert.Equal(3, preset.Brightness);
            Assert.Equal(PTZInfo.FocusMode.Value, preset.Focus);
            Assert.Equal(150, preset.FocusValue);
            // The raw defog number 4 is expected back as it stands, cast to the mode.
            Assert.Equal((PTZInfo.DefogMode)4, preset.Defog);
        }

        [Fact]
        public void PTAndFixRecordsLeaveOutFocusAndCameraSettings()
        {
            // A PT preset has no focus items, so the defog pair follows the brightness.
            var pt = PresetInfo.Parse(new[] { "0", "A", "", "0", "1", "2", "3", "1", "5", "0", "0", "0", "0", "2", "1" });
            // In a PT record the shade number 5 sits where a PTZ record has its own items, and it
            // too is kept as the raw number.
            Assert.Equal((PTZInfo.ShadeCorrectionMode)5, pt.ShadeCorrection);
            Assert.Equal(PTZInfo.DefogMode.ExternalTrigger, pt.Defog);
            // A PT record has no focus items, so the focus stays auto.
            Assert.Equal(PTZInfo.FocusMode.auto, pt.Focus);

            var home = HomeInfo.Parse(new[] { "", "10", "60.5" });
            // An empty pan field gives int.MinValue, not 0. "10" degrees of tilt gives 1000 and
            // "60.5" of zoom gives 6050.
            Assert.Equal(int.MinValue, home.Pan);
            Assert.Equal(1000, home.Tilt);
            Assert.Equal(6050, home.Zoom);
        }

        [Fact]
        public void VisibleAreaReadsApplyEdgesAndZoomRange()
        {
            var area = VisibleAreaInfo.Parse(new[] { "1", "30", "-20", "-170", "170", "5.5", "60" });
            Assert.True(area.IsApply);
            Assert.Equal(3000, area.Top);
            Assert.Equal(-2000, area.Bottom);
            Assert.Equal(550, area.Tele);
            Assert.Equal(6000, area.Wide);
            // Width is the pan span, 170 - (-170) = 340 degrees, giving 34000. Height is 30 -
            // (-20) = 50 degrees, giving 5000.
            Assert.Equal(34000, area.Width);
            Assert.Equal(5000, area.Height);
        }
    }
}
