namespace Selnevel.Intelligent.View
{
    public static class AspectRatio
    {
        /// <summary>
        /// 長辺フレーム数
        /// </summary>
        public const int LONG_SIDE = 16;
        /// <summary>
        /// 短辺フレーム数
        /// </summary>
        public const int SHORT_SIDE = 9;
    }
}
