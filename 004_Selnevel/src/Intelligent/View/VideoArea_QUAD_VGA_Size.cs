namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// VGA 4:3補正用
    /// </summary>
    public static class VideoArea_QUAD_VGA_Size
    {
        /// <summary>
        /// ブロックエリア横サイズ
        /// </summary>
        public const double WIDTH = 320;

        /// <summary>
        /// ブロックエリア縦サイズ
        /// </summary>
        public const double HEIGHT = 240;
        
        /// <summary>
        /// VOD映像表示横サイズ
        /// </summary>
        public const double VIEW_WIDTH = 360;

        /// <summary>
        /// VOD映像表示縦サイズ
        /// </summary>
        public const double VIEW_HEIGHT = 270;
    }
}
