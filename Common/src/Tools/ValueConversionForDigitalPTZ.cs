using System;
using System.Windows;
using static Selnevel.Common.Tools.ImageSizeForVBAdminTools;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// Digital PTZ: the crop window cut from the full frame of the video series, in receive
    /// pixels. Angles are hundredths of a degree and linear across the frame: the full frame's
    /// width is the widest zoom (zoomLimitMax), and pan and tilt 0 are the frame's centre (tilt up
    /// is toward the top). Widths step by the crop unit, positions by 8 pixels.
    /// </summary>
    public static class ValueConversionForDigitalPTZ
    {
        private const int POSITION_UNIT = 8;

        public static int GetCropImageWidthRatio(VideoSeriesType videoSeries)
        {
            return IsQuadVGA(videoSeries) ? 4 : 16;
        }

        public static int GetCropImageHeightRatio(VideoSeriesType videoSeries)
        {
            return IsQuadVGA(videoSeries) ? 3 : 9;
        }

        /// <summary>The step of crop widths; the crop sizes are multiples of it.</summary>
        public static int GetCropImageUnitWidth(VideoSeriesType videoSeries)
        {
            return IsQuadVGA(videoSeries) ? 32 : 64;
        }

        public static int GetImagePositionUnitHorizontal(VideoSeriesType videoSeries)
        {
            return POSITION_UNIT;
        }

        public static int GetImagePositionUnitVertical(VideoSeriesType videoSeries)
        {
            return POSITION_UNIT;
        }

        /// <summary>The largest crop: the full frame.</summary>
        public static Size GetMaxCropImageSize(VideoSeriesType videoSeries)
        {
            return GetFullImageSize(videoSeries);
        }

        /// <summary>The smallest crop: 384×216 of 1920×1080, 320×180 of 1280×720, 320×240 of 1280×960.</summary>
        public static Size GetMinCropImageSize(VideoSeriesType videoSeries)
        {
            return videoSeries == VideoSeriesType.FullHD ? new Size(384, 216)
                : videoSeries == VideoSeriesType.HD ? new Size(320, 180)
                : new Size(320, 240);
        }

        /// <summary>Left edge of a crop of width <paramref name="cropWidth"/> centred on the pan.</summary>
        public static int PanToX(int pan, int cropWidth, int zoomLimitMax, VideoSeriesType videoSeries)
        {
            double width = GetFullImageSize(videoSeries).Width;
            return Round((width - cropWidth) / 2 + pan * width / zoomLimitMax);
        }

        /// <summary>The pan of the centre of a crop whose left edge is <paramref name="x"/>.</summary>
        public static int XToPan(int x, int cropWidth, int zoomLimitMax, VideoSeriesType videoSeries)
        {
            double width = GetFullImageSize(videoSeries).Width;
            return Round((x - (width - cropWidth) / 2) * zoomLimitMax / width);
        }

        /// <summary>Top edge of a crop of height <paramref name="cropHeight"/> centred on the tilt.</summary>
        public static int TiltToY(int tilt, int cropHeight, int zoomLimitMax, VideoSeriesType videoSeries)
        {
            Size full = GetFullImageSize(videoSeries);
            return Round((full.Height - cropHeight) / 2 - tilt * full.Width / zoomLimitMax);
        }

        /// <summary>The tilt of the centre of a crop whose top edge is <paramref name="y"/>.</summary>
        public static int YToTilt(int y, int cropHeight, int zoomLimitMax, VideoSeriesType videoSeries)
        {
            Size full = GetFullImageSize(videoSeries);
            return Round(((full.Height - cropHeight) / 2 - y) * zoomLimitMax / full.Width);
        }

        /// <summary>The crop width that shows the zoom's view angle.</summary>
        public static int ZoomToWidth(int zoom, int zoomLimitMax, VideoSeriesType videoSeries)
        {
            return Round(zoom * GetFullImageSize(videoSeries).Width / zoomLimitMax);
        }

        /// <summary>The view angle of a crop width.</summary>
        public static int WidthToZoom(int width, int zoomLimitMax, VideoSeriesType videoSeries)
        {
            return Round(width * (double)zoomLimitMax / GetFullImageSize(videoSeries).Width);
        }

        /// <summary>A crop width rounded up to the crop unit and kept within the smallest and largest crop.</summary>
        public static int RoundWidth(int width, VideoSeriesType videoSeries)
        {
            int unit = GetCropImageUnitWidth(videoSeries);
            int rounded = (width + unit - 1) / unit * unit;
            return Math.Min(Math.Max(rounded, (int)GetMinCropImageSize(videoSeries).Width), (int)GetMaxCropImageSize(videoSeries).Width);
        }

        private static bool IsQuadVGA(VideoSeriesType videoSeries)
        {
            return videoSeries != VideoSeriesType.FullHD && videoSeries != VideoSeriesType.HD;
        }

        private static int Round(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }
    }
}
