namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// 通過検出ボタンの色の位置
    /// </summary>
    public static class PassingDetectionColorPos
    {
        #region[プロパティ(日本語時)]
        /// <summary>
        /// マージン[左]
        /// </summary>
        public const int MARGIN_LEFT_JA = 143;
        #endregion

        #region[プロパティ(日本語以外の言語時)]
        /// <summary>
        /// マージン[左]
        /// </summary>
        public const int MARGIN_LEFT_OTHER = 143;
        #endregion

        #region[プロパティ]
        /// <summary>
        /// マージン[上]
        /// </summary>
        public const int MARGIN_TOP = 0;

        /// <summary>
        /// マージン[右]
        /// </summary>
        public const int MARGIN_RIGHT = 0;

        /// <summary>
        /// マージン[下]
        /// </summary>
        public const int MARGIN_BOTTOM = 0;
        #endregion
    }
}
