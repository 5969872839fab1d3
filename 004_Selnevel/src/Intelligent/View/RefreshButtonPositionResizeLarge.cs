namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// 更新ボタンの位置サイズ[大画面]
    /// </summary>
    public static class RefreshButtonPositionResizeLarge
    {
        #region[プロパティ(日本語時)]

        /// <summary>
        /// マージン[左]
        /// </summary>
        public const int MARGIN_LEFT_JA = 724;

        /// <summary>
        /// マージン[上]
        /// </summary>
        public const int MARGIN_TOP_JA = 714;

        /// <summary>
        /// マージン[右]
        /// </summary>
        public const int MARGIN_RIGHT_JA = 0;

        /// <summary>
        /// マージン[下]
        /// </summary>
        public const int MARGIN_BOTTOM_JA = 0;
        #endregion

        #region[プロパティ(日本語以外時)]
        /// <summary>
        /// マージン[左]
        /// </summary>
        public const int MARGIN_LEFT_OTHER = 724;

        /// <summary>
        /// マージン[上]
        /// </summary>
        public const int MARGIN_TOP_OTHER = 746;

        /// <summary>
        /// マージン[右]
        /// </summary>
        public const int MARGIN_RIGHT_OTHER = 0;

        /// <summary>
        /// マージン[下]
        /// </summary>
        public const int MARGIN_BOTTOM_OTHER = 0;
        #endregion
    }
}
