/*
 * Square 8-pixel block size, matching SmallBlockInfo's block width and height.
 */
namespace Selnevel.Intelligent.View
{
    public static class ViewBlockSize
    {
        public const int BLOCK_WIDTH = 8;
        public const int BLOCK_HEIGHT = 8;
    }
}
