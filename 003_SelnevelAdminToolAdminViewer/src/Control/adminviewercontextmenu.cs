/*
 * Defines a context menu and a radio button that derive from the WPF controls, are skipped by Tab
 * navigation, and mark each preview key press and release as handled.
 */
namespace Selnevel.AdminTool.AdminViewer.Control {
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// 管理ツールが使用している<see cref="ContextMenu"/>クラスを表現するクラス。
    /// </summary>
    internal class ContextMenu : System.Windows.Controls.ContextMenu {
        /// <summary>
        /// このクラスが使用するタブストップ値を参照する：
        /// </summary>
        public ContextMenu() {
            // Turning off the tab stop keeps Tab navigation from landing on this control.
            this.IsTabStop = false;
        }
    
        protected override void OnPreviewKeyDown(KeyEventArgs e) {
            // The key is marked handled and the base is not called, so later handlers for this key
            // run only if they accept handled events.
            e.Handled = true;
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e) {
            e.Handled = true;
        }
    }

    /// <summary>
    /// 管理ツールが使用しているラジオボタンを表現するクラス。
    /// </summary>
    public class RadioButton: System.Windows.Controls.RadioButton
    {
        /// <summary>
        /// このクラスが使用するタブストップ値を参照する
        /// </summary>
        public RadioButton()
        {
            this.IsTabStop = false;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            e.Handled = true;
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
