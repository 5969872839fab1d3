namespace Selnevel.Intelligent.View
{
    public static class SmallBlockInfo
    {
        /// <summary>
        /// 長辺Block数
        /// </summary>
        public  const int LONG_SIDE  = LargeBlockInfo.LONG_SIDE;
        /// <summary>
        /// 短辺Block数
        /// </summary>
        public  const int SHORT_SIDE = LargeBlockInfo.SHORT_SIDE;
        /// <summary>
        /// Blockの幅
        /// </summary>
        public  const int BLOCK_WIDTH = 8;                           //8pixel
        /// <summary>
        /// Blockの高さ
        /// </summary>
        public  const int BLOCK_HEIGHT = 8;	
        /// <summary>
        /// Blockの補正値
        /// </summary>
        public  const int CORRECT_VALUE = 4;	                     //補正値
    }
}
