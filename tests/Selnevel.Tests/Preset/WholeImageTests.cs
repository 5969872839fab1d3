using Xunit;
using static Selnevel.Common.Tools.ImageSizeForVBAdminTools;
using V = Selnevel.Common.Tools.ValueConversionForDigitalPTZ;

namespace Selnevel.Tests.Preset
{
    // The fixed camera's crop frame on its whole image, sized as SettingWholeImageControl does:
    // the width from the zoom, the height from the series' aspect ratio. The positions in pixels
    // and back are Common's (Common/DigitalPTZTests).
    public class WholeImageTests
    {
        static string Frame(int zoom, VideoSeriesType series)
        {
            int width = V.ZoomToWidth(zoom, 6000, series);
            return width + "x" + (width * V.GetCropImageHeightRatio(series) / V.GetCropImageWidthRatio(series));
        }

        [Fact]
        public void CropFrameKeepsTheAspectOfTheWholeImage()
        {
            // v.list "jpg:1280x960": Std43 (MainPage), JPEG (PanControl), P4 (the whole image).
            Assert.Equal("640x480", Frame(3000, VideoSeriesType.P4));
            Assert.Equal("1280x960", Frame(6000, VideoSeriesType.JPEG));
            // "jpg:1280x720": VBStandard, MobileH264 (PanControl), P3; anything else is 1920x1080.
            Assert.Equal("640x360", Frame(3000, VideoSeriesType.MobileH264));
            Assert.Equal("960x540", Frame(3000, VideoSeriesType.YZ));
        }
    }
}
