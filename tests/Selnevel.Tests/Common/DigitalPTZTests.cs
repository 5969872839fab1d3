using Selnevel.Common.Tools;
using Xunit;
using static Selnevel.Common.Tools.ImageSizeForVBAdminTools;
using V = Selnevel.Common.Tools.ValueConversionForDigitalPTZ;

namespace Selnevel.Tests.Common
{
    public class DigitalPTZTests
    {
        // Full HD frame 1920x1080 spanning 60.00 degrees: 32 pixels per degree.
        const int ZoomMax = 6000;

        [Fact]
        public void PositionsAndPixelsConvertBothWays()
        {
            int width = V.ZoomToWidth(3000, ZoomMax, VideoSeriesType.FHD);
            Assert.Equal(960, width);
            Assert.Equal(3000, V.WidthToZoom(width, ZoomMax, VideoSeriesType.FullHD));

            Assert.Equal(480, V.PanToX(0, width, ZoomMax, VideoSeriesType.FullHD));
            Assert.Equal(800, V.PanToX(1000, width, ZoomMax, VideoSeriesType.FullHD));
            Assert.Equal(1000, V.XToPan(800, width, ZoomMax, VideoSeriesType.FullHD));

            // Tilt up moves the crop toward the top; a negative tilt mirrors it about the centre.
            Assert.Equal(110, V.TiltToY(500, 540, ZoomMax, VideoSeriesType.FullHD));
            Assert.Equal(1080 - 110 - 540, V.TiltToY(-500, 540, ZoomMax, VideoSeriesType.FullHD));
            Assert.Equal(500, V.YToTilt(110, 540, ZoomMax, VideoSeriesType.FullHD));
        }

        [Fact]
        public void WidthsAndPositionsRound()
        {
            Assert.Equal(960, V.RoundWidth(900, VideoSeriesType.FullHD));
            Assert.Equal(384, V.RoundWidth(10, VideoSeriesType.FullHD));
            Assert.Equal(1280, V.RoundWidth(5000, VideoSeriesType.QuadVGA));
            Assert.Equal(352, V.RoundWidth(330, VideoSeriesType.QVGA));
            // A half pixel rounds away from zero: (1920 - 961) / 2 = 479.5.
            Assert.Equal(480, V.PanToX(0, 961, ZoomMax, VideoSeriesType.FullHD));
        }

        [Fact]
        public void ViewAnglesConvertBetween16By9And4By3()
        {
            Assert.Equal(4683, AngleConversion.ConvertAngle16_9To4_3(6000, AngleTable.CameraType.VB770));
            Assert.InRange(AngleConversion.ConvertAngle4_3To16_9(4683, AngleTable.CameraType.VB780), 5999, 6001);
        }
    }
}
