/*
 * Small indicator sizes, each a quarter of IndicatorLargeSize's matching value.
 */
namespace Selnevel.Intelligent.View
{
    public static class IndicatorSmallSize
    {
        public const int BLOCK_SIZE = 64;
        public const int CORRECT_BLOCK_SIZE = 16;
    }
}
