/*
 * Large 960 by 540 video area; ViewConverter treats height 540 as large.
 */
namespace Selnevel.Intelligent.View
{
    public static class VideoAreaLargeSize
    {
        public const double WIDTH = 960;
        public const double HEIGHT = 540;
        public const double CORRECT_VALUE_HEIGHT = 4; //540での補正値
    }
}
