using Xunit;
using static Selnevel.Common.Tools.ImageSizeForVBAdminTools;
using V = Selnevel.Common.Tools.ValueConversionForDigitalPTZ;

namespace Selnevel.Tests.Preset
{
    // The fixed camera's crop frame on its 1280x960 whole image (v.list "jpg:1280x960"), which the
    // tool's files spell Std43 (MainPage), JPEG (PanControl), MegaPixcel (Tilt/ZoomControl) and P4
    // (SettingWholeImageControl): the 4:3 frame and positions in pixels and back.
    public class WholeImageTests
    {
        const int ZoomMax = 6000;

        [Fact]
        public void CropFrameOfTheFourByThreeImageConvertsBothWays()
        {
            int width = V.ZoomToWidth(3000, ZoomMax, VideoSeriesType.P4);
            int height = width * V.GetCropImageHeightRatio(VideoSeriesType.P4) / V.GetCropImageWidthRatio(VideoSeriesType.P4);
            Assert.Equal(640, width);
            Assert.Equal(480, height);
            Assert.Equal(3000, V.WidthToZoom(width, ZoomMax, VideoSeriesType.MegaPixcel));

            Assert.Equal(640, V.PanToX(1500, width, ZoomMax, VideoSeriesType.JPEG));
            Assert.Equal(1500, V.XToPan(640, width, ZoomMax, VideoSeriesType.Std43));
            Assert.Equal(400, V.TiltToY(-750, height, ZoomMax, VideoSeriesType.MegaPixcel));
            Assert.Equal(-750, V.YToTilt(400, height, ZoomMax, VideoSeriesType.P4));
            // Frame widths snap up to 32 pixels on this image.
            Assert.Equal(608, V.RoundWidth(600, VideoSeriesType.P4));
        }
    }
}
