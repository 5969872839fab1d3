/*
 * Block grid limits and image extents for QUAD_VGA video, with a horizontal offset of minus four.
 */
namespace Selnevel.Intelligent.View
{
    public static class QUAD_VGA_BlockInfo
    {
        public const int HorizontalOffset = -4;
        public const int MinBlockPointX = 8;
        public const int MaxBlockPointX = 53;
        public const int MaxBlockPointY = 34;
        /// <summary>
        /// 424 equals MaxBlockPointX times 8.
        /// </summary>
        public const int MaxImageX = 424;
        public const int MaxImageY = 270;        //(34 - 0) * 8 - 2 = 270
        public const int MAX_BLOCK_COUNT = 1530; //9 * 17 * 10
    }
}
