namespace Selnevel.Intelligent.View
{
    public static class QUAD_VGA_AspectRatio
    {        
        /// <summary>
        /// 長辺フレーム数
        /// </summary>
        public const int LONG_SIDE = 4;
        /// <summary>
        /// 短辺フレーム数
        /// </summary>
        public const int SHORT_SIDE = 3;
    }
}
