namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// ラベル初期化サイズ[大画面]
    /// </summary>
    public static class LabelInitializeLarge
    {
        #region[プロパティ(日本語時)]
        /// <summary>
        /// 幅
        /// </summary>
        public const int WIDTH_JA = 320;

        /// <summary>
        /// 高さ
        /// </summary>
        public const int HEIGHT_JA = 100;

        /// <summary>
        /// フォントサイズ
        /// </summary>
        public const int FONTSIZE_JA = 20;

        /// <summary>
        /// マージン[左]
        /// </summary>
        public const int MARGIN_LEFT_JA = 320;

        /// <summary>
        /// マージン[上]
        /// </summary>
        public const int MARGIN_TOP_JA = 220;

        /// <summary>
        /// マージン[右]
        /// </summary>
        public const int MARGIN_RIGHT_JA = 0;

        /// <summary>
        /// マージン[下]
        /// </summary>
        public const int MARGIN_BOTTOM_JA = 0;
        #endregion

        #region[プロパティ(日本語以外の言語時)]
        /// <summary>
        /// 幅
        /// </summary>
        public const int WIDTH_OTHER = 520;

        /// <summary>
        /// 高さ
        /// </summary>
        public const int HEIGHT_OTHER = 100;

        /// <summary>
        /// フォントサイズ
        /// </summary>
        public const int FONTSIZE_OTHER = 20;

        /// <summary>
        /// マージン[左]
        /// </summary>
        public const int MARGIN_LEFT_OTHER = 220;

        /// <summary>
        /// マージン[上]
        /// </summary>
        public const int MARGIN_TOP_OTHER = 220;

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
