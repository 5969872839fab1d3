/*
 * Received video size of 480 by 270, the same as VideoAreaSmallSize.
 */
namespace Selnevel.Intelligent.View
{
    public static class ReceiveVideoSize
    {
        public const int WIDTH = 480;
        public const int HEIGHT = 270;
    }
}
