/*
 * Static helpers that turn stored rule and video values into display values. ToColor first passes
 * the region color through CheckRegionColor, then maps the resulting index 0 to 14 onto a fixed
 * WPF palette. Frame and second conversions share the PerFrame factor of 30. Height correction and
 * block height both key on whether the viewer height is exactly 540. ConvertZoomValue selects a
 * conversion direction by video series and an angle table by camera type.
 */
using System.Windows.Media;
using CBAT = Selnevel.Common.Tools.ImageSizeForVBAdminTools;
using CAT = Selnevel.Common.Tools.AngleTable;
using Selnevel.Common.Tools;

namespace Selnevel.Intelligent.View
{
    public class ViewConverter
    {
        /// <summary>
        /// Frames per second for both conversions below; for example SecondToFrame(2) gives 60 and
        /// FrameToSecond(60) gives 2.
        /// </summary>
        public const int PerFrame = 30;

        /// <summary>
        /// Colors outside 0 to 14 fall back to ruleNo - 1, so regionColor 20 with ruleNo 3 gives 2;
        /// the fallback is not range-checked, so ruleNo 0 gives -1.
        /// </summary>
        public static int CheckRegionColor(int regionColor, int ruleNo)
        {
            int colorNo = regionColor;
            if (0 > colorNo || colorNo >= 15)
            {
                colorNo = ruleNo - 1;
            }

            return colorNo;
        }

        public static Color ToColor(int regionColor, int ruleNo)
        {
            // A default Color has all channels zero, so transparent black is returned whenever
            // colorNo matches no case.
            Color color = new Color();

            int colorNo = CheckRegionColor(regionColor, ruleNo);

            switch (colorNo)
            {
                case 14:
                    color = Colors.Black;
                    break;
                case 13:
                    color = Colors.Navy;
                    break;
                case 12:
                    color = Colors.Blue;
                    break;
                case 11:
                    color = Colors.Green;
                    break;
                case 10:
                    color = Colors.Teal;
                    break;
                case 9:
                    color = Colors.Lime;
                    break;
                case 8:
                    color = Colors.Aqua;
                    break;
                case 7:
                    color = Colors.Maroon;
                    break;
                case 6:
                    color = Colors.Purple;
                    break;
                case 5:
                    color = Colors.Olive;
                    break;
                case 4:
                    color = Colors.Gray;
                    break;
                case 3:
                    color = Colors.Silver;
                    break;
                case 2:
                    color = Colors.Red;
                    break;
                case 1:
                    color = Colors.Fuchsia;
                    break;
                case 0:
                    color = Colors.Yellow;
                    break;
                default:
                    break;
            }

            return color;
        }

        public static int FrameToSecond(int frames)
        {
            int seconds = 0;
            if(frames != 0)
            {
                // Integer division drops the remainder: 59 frames give 1 second and 29 give 0.
                seconds = frames / PerFrame;
            }
            return seconds;
        }

        public static int SecondToFrame(int seconds)
        {
            int frames = 0;
            // Overflow is not guarded: seconds above int.MaxValue / 30 do not fit in an int.
            frames = seconds * PerFrame;
            return frames;
        }

        /// <summary>
        /// VODのVIDEO画面解像度に対する補正値を求める
        /// </summary>
        /// <param name="viewerHeight">VIDEO画面の高さ</param>
        /// <returns></returns>
        public static double GetCorrectValueHeight(double viewerHeight)
        {
            // Only an exact match on 540 gets the large correction 4; any other height, such as
            // 270 or 720, gets 2.
            if (VideoAreaLargeSize.HEIGHT != viewerHeight)
            {
                return VideoAreaSmallSize.CORRECT_VALUE_HEIGHT;
            }
            else
            {
                return VideoAreaLargeSize.CORRECT_VALUE_HEIGHT;
            }
        }

        public static double GetBlockHeight(double viewerHeight)
        {
            // Same exact test on 540: 16-pixel rows for the large area, 8 otherwise, matching the
            // LargeBlockInfo and SmallBlockInfo block heights.
            return VideoAreaLargeSize.HEIGHT == viewerHeight ? 16 : 8;
        }

        /// <summary>
        /// Video series picks the conversion direction and camera type picks the table: VBP751 uses
        /// the VBP510 table, every other camera uses VBP510R2; value is assigned in each of the
        /// four branches.
        /// </summary>
        public static int ConvertZoomValue(int zoom,
                                   CBAT.VideoSeriesType videoSeries,
                                   Selnevel.Common.NetWork.ConnectionData.CameraType cameraType)
        {
            int value = 0;
            // QUAD_VGA video (the 4:3 fisheye series, vi40 = 2) converts from a 16:9-based angle to
            // 4:3; every other series converts from 4:3 to 16:9.
            if (CBAT.VideoSeriesType.QUAD_VGA == videoSeries || CBAT.VideoSeriesType.FisheyeSeries == videoSeries)
            {
                if (Common.NetWork.ConnectionData.CameraType.VBP751 == cameraType)
                {
                    //変換テーブル16:9基準の画角から4:3基準の画角に変更
                    value = AngleConversion.ConvertAngle16_9To4_3(zoom, CAT.CameraType.VBP510);
                }
                else
                {
                    value = AngleConversion.ConvertAngle16_9To4_3(zoom, CAT.CameraType.VBP510R2);
                }
            }
            else
            {
                if (Common.NetWork.ConnectionData.CameraType.VBP751 == cameraType)
                {
                    //変換テーブル4:3基準の画角から16:9基準の画角に変更
                    value = AngleConversion.ConvertAngle4_3To16_9(zoom, CAT.CameraType.VBP510);
                }
                else
                {
                    value = AngleConversion.ConvertAngle4_3To16_9(zoom, CAT.CameraType.VBP510R2);
                }
            }
            return value;
        }
    }
}
