using System;
using System.Globalization;
using System.Windows;
using Microsoft.Win32;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// Image sizes of the tools: the display size kept in the registry between runs, and the
    /// stream size to receive for a display size, by the camera's video series.
    /// </summary>
    public static class ImageSizeForVBAdminTools
    {
        /// <summary>
        /// Video series. The first three numbers go to the camera (admin item vi40). The spellings
        /// of one frame family share its value: FullHD 1920×1080, HD 1280×720, QuadVGA 1280×960.
        /// </summary>
        public enum VideoSeriesType
        {
            BeforeSeries = 0,
            AfterSeries = 1,
            FisheyeSeries = 2,

            FullHD = 3,
            FHD = FullHD,
            SD_FULL_HD = FullHD,
            VGA = FullHD,
            YZ = FullHD,
            H264 = FullHD,
            LowResolutionVBS = FullHD,
            P5 = FullHD,

            HD = 4,
            HighDefinition = HD,
            SD_NORMAL = HD,
            VBStandard = HD,
            MobileH264 = HD,
            P3 = HD,

            QuadVGA = 5,
            QVGA = QuadVGA,
            QUAD_VGA = QuadVGA,
            Std43 = QuadVGA,
            Series4 = QuadVGA,
            MegaPixcel = QuadVGA,
            JPEG = QuadVGA,
            P4 = QuadVGA,

            TYPE_43 = 6,
            TYPE_720P = 7,
            TYPE_169 = 8,
            TYPE_169_KAI = 9,
            VB_1x0 = 11,
            QuickCamControl = 12,
            Video7 = 13,
        }

        private const string REGISTRY_KEY_DISPLAY_IMAGE_SIZE = "AdminToolsDisplayImageSize";

        private static readonly Size DEFAULT_DISPLAY_IMAGE_SIZE = new Size(480, 270);

        /// <summary>Stream sizes of each frame family, smallest first.</summary>
        private static readonly Size[] FULL_HD_SIZES = { new Size(480, 270), new Size(960, 540), new Size(1920, 1080) };
        private static readonly Size[] HD_SIZES = { new Size(320, 180), new Size(640, 360), new Size(1280, 720) };
        private static readonly Size[] QUAD_VGA_SIZES = { new Size(320, 240), new Size(640, 480), new Size(1280, 960) };

        /// <summary>The display size saved by the last tool ("WxH"), or 480×270.</summary>
        public static Size GetDisplayImageSize()
        {
            string value = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_DISPLAY_IMAGE_SIZE) as string;
            string[] parts = (value ?? string.Empty).Split('x');
            int width, height;
            if (parts.Length == 2
                && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out width)
                && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out height)
                && width > 0 && height > 0)
            {
                return new Size(width, height);
            }
            return DEFAULT_DISPLAY_IMAGE_SIZE;
        }

        public static void SetDisplayImageSize(Size size)
        {
            RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_KEY_DISPLAY_IMAGE_SIZE,
                string.Format(CultureInfo.InvariantCulture, "{0}x{1}", (int)size.Width, (int)size.Height), RegistryValueKind.String);
        }

        /// <summary>The smallest stream size of the series that covers the display size, else the largest.</summary>
        public static Size GetRecvImageSize(Size displaySize, VideoSeriesType videoSeries)
        {
            Size[] sizes = videoSeries == VideoSeriesType.FullHD ? FULL_HD_SIZES
                : videoSeries == VideoSeriesType.HD ? HD_SIZES
                : QUAD_VGA_SIZES;
            foreach (Size size in sizes)
            {
                if (size.Width >= displaySize.Width && size.Height >= displaySize.Height)
                {
                    return size;
                }
            }
            return sizes[sizes.Length - 1];
        }

        /// <summary>The full frame of the series' family (1280×960 for any other series).</summary>
        internal static Size GetFullImageSize(VideoSeriesType videoSeries)
        {
            return videoSeries == VideoSeriesType.FullHD ? FULL_HD_SIZES[2]
                : videoSeries == VideoSeriesType.HD ? HD_SIZES[2]
                : QUAD_VGA_SIZES[2];
        }
    }
}
