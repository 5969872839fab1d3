/*
 * A 320 by 180 area, which keeps the 16:9 ratio of AspectRatio.
 */
namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// 動画（VOD映像）のサイズの標準値（HD720）
    /// </summary>
    public static class VideoArea_HD720_Size
    {
        public const double WIDTH = 320;
        public const double HEIGHT = 180;
    }
}
