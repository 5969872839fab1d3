namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// 画面リサイズ[大画面]のサイズ
    /// </summary>
    public static class ScreenResizeLargeSize
    {
        #region[プロパティ(日本語時)]

        /// <summary>
        /// 映像エリアの幅
        /// </summary>
        public const int VIDEO_WIDTH_JA = 1074;

        /// <summary>
        /// 映像エリアの高さ
        /// </summary>
        public const int VIDEO_HEIGHT_JA = 814;
        #endregion

        #region[プロパティ(日本語以外時)]
        /// <summary>
        /// 映像エリアの幅
        /// </summary>
        public const int VIDEO_WIDTH_OTHER = 1074;

        /// <summary>
        /// 映像エリアの高さ
        /// </summary>
        public const int VIDEO_HEIGHT_OTHER = 846;
        #endregion
    }
}
