namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// 画面リサイズ[小画面]のサイズ
    /// </summary>
    public static class ScreenResizeSmallSize
    {
        #region[プロパティ(日本語時)]
        /// <summary>
        /// 映像エリアの幅
        /// </summary>
        public const int VIDEO_WIDTH_JA = 594;

        /// <summary>
        /// 映像エリアの高さ
        /// </summary>
        public const int VIDEO_HEIGHT_JA = 554;
        #endregion

        #region[プロパティ(日本語以外時)]
        /// <summary>
        /// 映像エリアの幅
        /// </summary>
        public const int VIDEO_WIDTH_OTHER = 594;

        /// <summary>
        /// 映像エリアの高さ
        /// </summary>
        public const int VIDEO_HEIGHT_OTHER = 586;
        #endregion
    }
}
