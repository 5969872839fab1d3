/*
 * Shows a congestion value against a threshold as two bar widths and a vertical line, all scaled
 * to the control's Width. Both values are int dependency properties that share one coercion and
 * one change callback. CoerceValue passes each value through UtilConverter.RoundValueMax with 100
 * and then RoundValueMin with 0. OnValueChanged redraws the line and both bars from the two
 * current values. The CLR setters apply the same steps and redraw as well, so a change made
 * through either path updates the display.
 */
using System.Windows;
using System.Windows.Controls;

using Selnevel.Intelligent.Util;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// Congestion Control
    /// </summary>
    /// <remarks>
    /// 混雑率表示コントロールです。
    /// </remarks>
    public partial class CongestionControl : UserControl
    {
        /// <summary>
        /// 閾値のデフォルト値
        /// </summary>
        public const int DEFAULT_THRESHOLDVALUE = 80;

        /// <summary>
        /// 混雑率のデフォルト値
        /// </summary>
        public const int DEFAULT_CONGESTIONVALUE = 0;

        /// <summary>
        /// 閾値のDependencyProperty
        /// </summary>
        public static readonly DependencyProperty ThresholdValueProperty =
           DependencyProperty.Register("ThresholdValue",
                                        typeof(int),
                                        typeof(CongestionControl),
                                        new FrameworkPropertyMetadata(DEFAULT_THRESHOLDVALUE, OnValueChanged, CoerceValue));
    
		/// <summary>
        ///  混雑度のDependencyProperty
        /// </summary>
        public static readonly DependencyProperty CongestionValueProperty =
            DependencyProperty.Register("CongestionValue",
                                        typeof(int),
                                        typeof(CongestionControl),
                                        new FrameworkPropertyMetadata(DEFAULT_CONGESTIONVALUE, OnValueChanged, CoerceValue));

        /// <summary>
        /// CongestionControlの構築です。
        /// </summary>
        public CongestionControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs on every set of either property, before the value is stored, including sets from
        /// bindings that bypass the CLR setters.
        /// </summary>
        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            int value = UtilConverter.RoundValueMax(100, (int)baseValue);
            return UtilConverter.RoundValueMin(0, value);
        }

        /// <summary>
        /// Redraws from both stored values, so changing one recomputes all three shapes. Example
        /// with Width 200 and threshold 80: congestion 90 puts the line at X 160, makes the lower
        /// bar 160 wide and the upper bar 180 wide; congestion 50 gives a 100-wide lower bar and a
        /// zero-width upper bar.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CongestionControl control = (CongestionControl)d;
            int thresholdValue = control.ThresholdValue;
            int congestionValue = control.CongestionValue;
            control.Control_Line_ThresholdLine.X1 =
                control.Control_Line_ThresholdLine.X2 = ValueToPosition(thresholdValue, control.Width);
            control.Control_Rectangle_UnderThresholdValue.Width =
                ValueToPosition(thresholdValue <= congestionValue ? thresholdValue : congestionValue, control.Width);
            control.Control_Rectangle_OverThresholdValue.Width =
                thresholdValue <= congestionValue ? ValueToPosition(congestionValue, control.Width) : 0;
        }

        /// <summary>
        /// 閾値
        /// </summary>
        public int ThresholdValue
        {
            set
            {
                int thresholdValue = value;
                thresholdValue = UtilConverter.RoundValueMax(100, thresholdValue);
                thresholdValue = UtilConverter.RoundValueMin(0, thresholdValue);
                this.SetValue(ThresholdValueProperty, thresholdValue);
                // The line is also moved when ThresholdValueProperty changes directly, for
                // example through binding.
                Control_Line_ThresholdLine.X1 =
                    Control_Line_ThresholdLine.X2 = ValueToPosition(thresholdValue, this.Width);
            }

            get
            {
                return (int)GetValue(ThresholdValueProperty);               
            }
        }

        /// <summary>
        /// 混雑度
        /// </summary>
        public int CongestionValue
        {
            set
            {
                int congestionValue = value;
                congestionValue = UtilConverter.RoundValueMax(100, congestionValue);
                congestionValue = UtilConverter.RoundValueMin(0, congestionValue);
                // SetValue runs CoerceValue and, when the stored value changes, OnValueChanged, so
                // the widths set below overwrite the same ones computed there.
                this.SetValue(CongestionValueProperty, congestionValue);
                // The threshold is read here; a later change of ThresholdValue also redraws the
                // bars.
                int thresholdValue = ThresholdValue;
                
                // A congestion equal to the threshold takes this branch, so the upper bar gets the
                // full congestion width and the lower bar stops at the threshold.
                if (thresholdValue <= congestionValue)
                {
                    //閾値＜混雑率
                    Control_Rectangle_UnderThresholdValue.Width = ValueToPosition(thresholdValue, this.Width);
                    Control_Rectangle_OverThresholdValue.Width = ValueToPosition(congestionValue, this.Width);
                }
                else
                {
                    //混雑率＜閾値
                    Control_Rectangle_UnderThresholdValue.Width = ValueToPosition(congestionValue, this.Width);                  
                    Control_Rectangle_OverThresholdValue.Width = 0;
                }
            }
            
            get
            {
                return (int)GetValue(CongestionValueProperty);
            }
        }
  
        /// <summary>
        /// 値を指定し、座標を取得
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="targetWidth">幅</param>
        /// <returns>座標</returns>
        private static double ValueToPosition(int value, double targetWidth)
        {
            double position = 0;
            // Zero or negative values map to position 0; other values scale linearly, so 25 on a
            // 400-wide control gives 100.
            if (0 < value)
            {
                position = targetWidth;
                position *= ((double)value / 100);
            }
            return position;
        }
    }
}
