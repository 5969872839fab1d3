/*
 * Large indicator sizes; both block sizes are four times IndicatorSmallSize's, 256 against 64 and
 * 64 against 16.
 */
namespace Selnevel.Intelligent.View
{
    public static class IndicatorLargeSize
    {
        public const int BLOCK_SIZE = 256;
        public const int MAX_MIN_SCALE = 120;       //搭載動画のMax倍率、Min倍率
        public const int CORRECT_BLOCK_SIZE = 64;
        public const int MAX_MIN_SCALE_QUAD_VGA = 180;   //搭載動画のMax倍率、Min倍率
    }
}
