using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// トグルボタンコントロールクラス
    /// </summary>
    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ToggleButton()
        {
            // Kept out of the tab order so keyboard focus never lands here.
            this.IsTabStop = false;
        }

        /// <summary>
        /// キー入力時の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Handling the key in preview stops Space and Enter from toggling the button.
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
