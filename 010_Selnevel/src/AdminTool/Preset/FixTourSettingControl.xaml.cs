/*
 * Edits a fixed-tour pause time in whole seconds through a slider and a numeric text box, keeping
 * the value an integer within the slider's Minimum..Maximum.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// 操作した値に対して、観望アプリで「固定ツアー」操作ができるクラス
    /// </summary>
    public partial class FixTourSettingControl : UserControl
    {
        #region << プロパティ >>
        /// <summary>
        /// 観望ツアー滞在時間(秒)
        /// </summary>
        public int PauseTime
        {
            get
            {
                // Truncates any fractional slider position toward zero.
                return (int)this.Control_Slider_PauseTime.Value;
            }
            set
            {
                this.Control_Slider_PauseTime.Value = value;
            }
        }
        #endregion

        #region << コンストラクタ >>
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FixTourSettingControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region << OnEvents >>

        #region << 滞在時間テキストボックスのフォーカスが外れたとき >>
        /// <summary>
        /// 滞在時間テキストボックスのフォーカスが外れたとき
        /// </summary>
        private void Control_Commoncontrol_PauseTimeNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // TryParse leaves time at 0 for unparsable text, and the value is then clamped.
            // Example: "abc" with Minimum 5 becomes 5, and "999" with Maximum 60 becomes 60.
            int time = 0;
            int.TryParse(this.Control_Commoncontrol_PauseTimeNumericTextBox.Text, out time);
            time = Math.Max(time, (int)this.Control_Slider_PauseTime.Minimum);
            time = Math.Min(time, (int)this.Control_Slider_PauseTime.Maximum);

            this.Control_Commoncontrol_PauseTimeNumericTextBox.Text = time.ToString();
        }
        #endregion

        #region << Control_Slider_PauseTimeの値が変わったとき >>
        /// <summary>
        /// スライダーの位置を変更
        /// </summary>
        private void Control_Slider_PauseTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Snaps the slider to an integer, for example 12.7 to 12. The assignment raises
            // ValueChanged once more, but with the integer value, so the second call assigns the
            // same value and stops.
            this.Control_Slider_PauseTime.Value = (int)e.NewValue;
        }
        #endregion

        #endregion
    }
}
