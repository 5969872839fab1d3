namespace Selnevel.Intelligent.View
{
    public static class LargeBlockInfo
    {
        /// <summary>
        /// 長辺Block数
        /// </summary>
        public const int LONG_SIDE = 60;    //60Block
        /// <summary>
        /// 短辺Block数
        /// </summary>
        public const int SHORT_SIDE = 34;   //34Block
        /// <summary>
        /// Blockの幅
        /// </summary>
        public const int BLOCK_WIDTH = 16;  //16pixel //ブロック一つのパターンは16×16
        /// <summary>
        /// Blockの高さ
        /// </summary>
        public const int BLOCK_HEIGHT = 16; //16pixel
        /// <summary>
        /// Blockの補正値
        /// </summary>
        public const int CORRECT_VALUE = 8; //補正値
        /// <summary>
        /// インジケータ用X座標Default値１
        /// </summary>
        public const int DEFAULT_X1 = 30;  //default X1
        /// <summary>
        /// インジケータ用X座標Default値２
        /// </summary>
        public const int DEFAULT_X2 = 31;  //default X2
        /// <summary>
        /// インジケータ用Y座標Default値１
        /// </summary>
        public const int DEFAULT_Y1 = 17;  //default Y1
        /// <summary>
        /// インジケータ用Y座標Default値２
        /// </summary>
        public const int DEFAULT_Y2 = 18;  //default Y2

        /// <summary>
        /// Equals LONG_SIDE times SHORT_SIDE: 60 × 34 = 2040.
        /// </summary>
        public const int MAX_BLOCK_COUNT = 2040;
    }
}
