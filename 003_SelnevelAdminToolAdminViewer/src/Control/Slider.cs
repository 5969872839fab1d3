using System.Windows.Input;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// スライダーコントロールクラス
    /// </summary>
    public class Slider : Selnevel.Common.Control.Slider
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Slider()
        {
            // Kept out of the tab order; with the handled key events below, the keyboard cannot
            // move it.
            this.IsTabStop = false;
        }

        /// <summary>
        /// キー入力時の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Swallows every key press before the slider sees it.
            e.Handled = true;
        }

        /// <summary>
        /// キー入力解除時の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
