/*
 * Half of VideoAreaLargeSize, 480 by 270, with the height correction halved to 2.
 */
namespace Selnevel.Intelligent.View
{
    public static class VideoAreaSmallSize
    {
        public const double WIDTH = VideoAreaLargeSize.WIDTH / 2;
        public const double HEIGHT = VideoAreaLargeSize.HEIGHT / 2;
        public const double CORRECT_VALUE_HEIGHT = 2; //270での補正値
    }
}
