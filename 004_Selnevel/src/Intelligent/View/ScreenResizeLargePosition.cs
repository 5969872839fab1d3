using System.Windows;

namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// 画面リサイズ[大画面]の位置
    /// </summary>
    public static class ScreenResizeLargePosition
    {
        #region[プロパティ(オプションファイル選択ボタンの表示位置)]
        /// <summary>
        /// オプションファイル選択ボタンの表示位置：マージン[左]
        /// </summary>
        public const int BORDER_OPTION_MARGIN_LEFT = 568;

        /// <summary>
        /// オプションファイル選択ボタンの表示位置：マージン[上]
        /// </summary>
        public const int BORDER_OPTION_MARGIN_TOP = 605;

        /// <summary>
        /// オプションファイル選択ボタンの表示位置：マージン[右]
        /// </summary>
        public const int BORDER_OPTION_MARGIN_RIGHT = 0;

        /// <summary>
        /// オプションファイル選択ボタンの表示位置：マージン[下]
        /// </summary>
        public const int BORDER_OPTION_MARGIN_BOTTOM = 0;
        #endregion

        #region[プロパティ(ライブ画像｜ログ)]
        /// <summary>
        /// ライブ画像｜ログの表示位置：マージン[左]
        /// </summary>
        public const int BORDER_SHOW_MARGIN_LEFT = 568;

        /// <summary>
        /// ライブ画像｜ログの表示位置：マージン[上]
        /// </summary>
        public const int BORDER_SHOW_MARGIN_TOP = 630;

        /// <summary>
        /// ライブ画像｜ログの表示位置：マージン[右]
        /// </summary>
        public const int BORDER_SHOW_MARGIN_RIGHT = 0;

        /// <summary>
        /// ライブ画像｜ログの表示位置：マージン[下]
        /// </summary>
        public const int BORDER_SHOW_MARGIN_BOTTOM = 0;
        #endregion

        #region[プロパティ(イベント表示|再生表示)]
        /// <summary>
        /// 再生表示エリアの表示位置：マージン[左]
        /// </summary>
        public const int BORDER_EVENT_MARGIN_LEFT = 964;

        /// <summary>
        /// 再生表示エリアの表示位置：マージン[上]
        /// </summary>
        public const int BORDER_EVENT_MARGIN_TOP = 605;

        /// <summary>
        /// 再生表示エリアの表示位置：マージン[右]
        /// </summary>
        public const int BORDER_EVENT_MARGIN_RIGHT = 0;

        /// <summary>
        /// 再生表示エリアの表示位置：マージン[下]
        /// </summary>
        public const int BORDER_EVENT_MARGIN_BOTTOM = 0;
        #endregion

        #region[プロパティ(再生フォルダ選択ボタンの表示位置)]
        /// <summary>
        /// 再生フォルダ選択ボタンの表示位置：マージン[左]
        /// </summary>
        public const int BORDER_EVENT_VIEW_MARGIN_LEFT = 964;

        /// <summary>
        /// 再生フォルダ選択ボタンの表示位置：マージン[上]
        /// </summary>
        public const int BORDER_EVENT_VIEW_MARGIN_TOP = 630;

        /// <summary>
        /// 再生フォルダ選択ボタンの表示位置：マージン[右]
        /// </summary>
        public const int BORDER_EVENT_VIEW_MARGIN_RIGHT = 0;

        /// <summary>
        /// 再生フォルダ選択ボタンの表示位置：マージン[下]
        /// </summary>
        public const int BORDER_EVENT_VIEW_MARGIN_BOTTOM = 0;
        #endregion
    }
}
