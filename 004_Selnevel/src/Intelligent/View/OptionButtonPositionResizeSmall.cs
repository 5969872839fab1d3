namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// オプションボタンの位置サイズ[小画面]
    /// </summary>
    public static class OptionButtonPositionResizeSmall
    {
        #region[プロパティ(日本語時)]
        /// <summary>
        /// マージン[左]
        /// </summary>
        public const int MARGIN_LEFT_JA = 244;

        /// <summary>
        /// マージン[上]
        /// </summary>
        public const int MARGIN_TOP_JA = 480;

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
        public const int MARGIN_LEFT_OTHER = 244;

        /// <summary>
        /// マージン[上]
        /// </summary>
        public const int MARGIN_TOP_OTHER = 512;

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
