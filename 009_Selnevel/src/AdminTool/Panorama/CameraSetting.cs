namespace Selnevel.AdminTool.Panorama
{
    /// <summary>
    /// Camera setting values are kept as strings; the constructor sets them to empty rather than
    /// null, except Pan, Tilt and Zoom, which stay null until assigned.
    /// </summary>
    public class CameraSetting
    {
        /// <summary>
        /// Values of c.1.exp that App tells apart
        /// </summary>
        public static class ExposureMode
        {
            public const string auto = "auto";
            public const string flickerfree = "flickerfree";
            public const string flickerfree2 = "flickerfree2";
            public const string tv = "tv";
            public const string manual = "manual";
        }

        /// <summary>
        /// Values of c.1.focus that App tells apart
        /// </summary>
        public static class FocusMode
        {
            public const string auto = "auto";
            public const string infinity = "infinity";
        }

        /// <summary>
        /// Exposure
        /// </summary>
        public string exp { get; set; }

        /// <summary>
        /// メインアイリス
        /// </summary>
        public string meIris { get; set; }

        /// <summary>
        /// メインゲイン
        /// </summary>
        public string meGain { get; set; }

        /// <summary>
        /// メインシャッター
        /// </summary>
        public string meShutter { get; set; }

        /// <summary>
        /// ホワイトバランス
        /// </summary>
        public string wb { get; set; }

        /// <summary>
        /// ホワイトバランスの値
        /// </summary>
        public string wbValue { get; set; }

        /// <summary>
        /// フォーカス
        /// </summary>
        public string focus { get; set; }

        /// <summary>
        /// フォーカスの値
        /// </summary>
        public string focusValue { get; set; }

        /// <summary>
        /// ユーザー補正
        /// </summary>
        public string Shade { get; set; }

        /// <summary>
        /// カメラのパン
        /// </summary>
        public string Pan { get; set; }

        /// <summary>
        /// カメラのチルト
        /// </summary>
        public string Tilt { get; set; }

        /// <summary>
        /// カメラのズーム
        /// </summary>
        public string Zoom { get; set; }

        /// <summary>
        /// オンスクリーン表示
        /// </summary>
        public bool onscreenSetting { get; set; }

        /// <summary>
        /// マスクの有無
        /// </summary>
        public bool maskSetting { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraSetting()
        {
            this.exp = string.Empty;
            this.meIris = string.Empty;
            this.meGain = string.Empty;
            this.meShutter = string.Empty;
            this.wb = string.Empty;
            this.wbValue = string.Empty;
            this.focus = string.Empty;
            this.focusValue = string.Empty;
            this.Shade = string.Empty;
            this.onscreenSetting = false;
            this.maskSetting = false;
        }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // A shallow copy is enough here because every field is a string or a bool, so the
            // clone shares nothing that can be changed in place.
            return this.MemberwiseClone();
        }
    }
}
