namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// ルールタブのコモングリッドの[描画モード]位置
    /// </summary>
    public static class RuleTabCommonGridDrawingModePos
    {
        #region[プロパティ(日本語時)]
        /// <summary>
        /// マージン[左]
        /// </summary>
        public const int MARGIN_LEFT = 3;

        /// <summary>
        /// マージン[上]
        /// </summary>
        public const int MARGIN_TOP_EN = 52;
        #endregion

        #region[プロパティ(日本語以外の言語時)]
        /// <summary>
        /// マージン[上]
        /// </summary>
        public const int MARGIN_TOP_OTHER = 86;
        #endregion

        #region[プロパティ]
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
