using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// カメラコントロールに存在するコントロールの基底クラス
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        /// <summary>
        /// 初期化処理
        /// </summary>
        public Button()
        {
            // Camera-control buttons are left out of tab order. With the key overrides below, they
            // respond to the mouse only.
            this.IsTabStop = false;
        }

        /// <summary>
        /// 受付けるキーを指定
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Every key is swallowed in the preview stage, so the keyboard can never press the
            // button.
            e.Handled = true;
        }

        /// <summary>
        /// 受付けるキーを指定
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// カメラコントロールに存在するコントロールの基底クラス
    /// </summary>
    public class CheckBox : System.Windows.Controls.CheckBox
    {
        /// <summary>
        /// 初期化処理
        /// </summary>
        public CheckBox()
        {
            // Same rule as Button: no tab stop and no keyboard input.
            this.IsTabStop = false;
        }

        /// <summary>
        /// 受付けるキーを指定
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// 受付けるキーを指定
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// カメラコントロールに存在するコントロールの基底クラス
    /// </summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
        #region 変数/定数

        /// <summary>
        /// マウスホイールにより，値が変わったか
        /// </summary>
        private bool isMouseWheel = false;
        /// <summary>
        /// 直前のコンボボックスの項目
        /// </summary>
        private int prevComboBoxItemIndex = -1;

        #endregion
        
        /// <summary>
        /// 初期化処理
        /// </summary>
        public ComboBox()
        {
            this.IsTabStop = false;
            // Handlers added after this one, such as the frame-rate list's, still see both the
            // wheel change and the restore.
            this.SelectionChanged += new SelectionChangedEventHandler(ComboBox_SelectionChanged);
        }

        /// <summary>
        /// コンボボックスの値が変わったときに実行される関数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // マウスのホイールで値を変えた場合，値を戻す
            if(isMouseWheel)
            {
                // The flag is cleared before restoring, so the restore's own SelectionChanged is
                // not treated as a wheel change.
                isMouseWheel = false;
                this.SelectedIndex = prevComboBoxItemIndex;
            }
        }

        /// <summary>
        /// 値が変わる前のマウスホイールを回したときに呼ばれる
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Wheel changes are undone: the index before the wheel is kept for the next
            // SelectionChanged.
            isMouseWheel = true;
            prevComboBoxItemIndex = this.SelectedIndex;
            // The flag only covers the change made while this wheel event is being processed.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => { isMouseWheel = false; }));
        }

        /// <summary>
        /// マウスの左クリックをしたときに呼ばれる
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A left-button release cancels any pending wheel revert, so a clicked item is kept.
            isMouseWheel = false;
            prevComboBoxItemIndex = -1;
        }

        /// <summary>
        /// 受付けるキーを指定
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// 受付けるキーを指定
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            e.Handled = true;
        }
    }

}
