using System.Windows;

namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// 画面リサイズ[小画面]の位置
    /// </summary>
    public static class ScreenResizeSmallPosition
    {
        #region[プロパティ(オプションファイル選択ボタンの表示位置)]
        /// <summary>
        /// オプションファイル選択ボタンの表示位置：マージン[左]
        /// </summary>
        public const int BORDER_OPTION_MARGIN_LEFT = 88;

        /// <summary>
        /// オプションファイル選択ボタンの表示位置：マージン[上]
        /// </summary>
        public const int BORDER_OPTION_MARGIN_TOP = 337;

        /// <summary>
        /// オプションファイル選択ボタンの表示位置：マージン[右]
        /// </summary>
        public const int BORDER_OPTION_MARGIN_RIGHT = 0;

        /// <summary>
        /// オプションファイル選択ボタンの表示位置：マージン[下]
        /// </summary>
        public const int BORDER_OPTION_MARGIN_BOTTOM = 0;
        #endregion

        #region[プロパティ(ライブ画像｜ログの表示位置)]
        /// <summary>
        /// ライブ画像｜ログの表示位置：マージン[左]
        /// </summary>
        public const int BORDER_SHOW_MARGIN_LEFT = 88;

        /// <summary>
        /// ライブ画像｜ログの表示位置：マージン[上]
        /// </summary>
        public const int BORDER_SHOW_MARGIN_TOP = 362;

        /// <summary>
        /// ライブ画像｜ログの表示位置：マージン[右]
        /// </summary>
        public const int BORDER_SHOW_MARGIN_RIGHT = 0;

        /// <summary>
        /// ライブ画像｜ログの表示位置：マージン[下]
        /// </summary>
        public const int BORDER_SHOW_MARGIN_BOTTOM = 0;
        #endregion

        #region[プロパティ(イベント表示|再生表示の表示位置)]
        /// <summary>
        /// 画像の表示位置：マージン[左]
        /// </summary>
        public const int BORDER_EVENT_MARGIN_LEFT = 88;

        /// <summary>
        /// 画像の表示位置：マージン[上]
        /// </summary>
        public const int BORDER_EVENT_MARGIN_TOP = 441;

        /// <summary>
        /// 画像の表示位置：マージン[右]
        /// </summary>
        public const int BORDER_EVENT_MARGIN_RIGHT = 0;

        /// <summary>
        /// 画像の表示位置：マージン[下]
        /// </summary>
        public const int BORDER_EVENT_MARGIN_BOTTOM = 0;
        #endregion

        #region[プロパティ(再生フォルダ選択ボタンの表示位置)]
        /// <summary>
        /// 再生フォルダ選択ボタンの表示位置：マージン[左]
        /// </summary>
        public const int BORDER_EVENT_VIEW_MARGIN_LEFT = 88;

        /// <summary>
        /// 再生フォルダ選択ボタンの表示位置：マージン[上]
        /// </summary>
        public const int BORDER_EVENT_VIEW_MARGIN_TOP = 466;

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
