#region

using System;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common;

#endregion

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// Interaction logic for PTZTourSettingControl.xaml
    /// </summary>
    public partial class PTZTourSettingControl : UserControl
    {
        public string PanTiltSpeedString
        {
            get { return Control_ComboBox_PanTiltSpeed.Text; }
        }

        /// <summary>
        /// The index follows the row order: 0 is slow, 1 is normal, 2 is fast.
        /// </summary>
        public int PanTiltSpeed
        {
            get { return Control_ComboBox_PanTiltSpeed.SelectedIndex; }
            set { Control_ComboBox_PanTiltSpeed.SelectedIndex = value; }
        }

        public string ZoomSpeedString
        {
            get { return Control_ComboBox_ZoomSpeed.Text; }
        }

        /// <summary>
        /// The index follows the row order: 0 is slow, 1 is fast.
        /// </summary>
        public int ZoomSpeed
        {
            get { return Control_ComboBox_ZoomSpeed.SelectedIndex; }
            set { Control_ComboBox_ZoomSpeed.SelectedIndex = value; }
        }

        /// <summary>
        /// Reads the slider value truncated to an int. After the ValueChanged handler has run, this
        /// value is a multiple of five.
        /// </summary>
        public int PauseTime
        {
            get { return (int)Control_Slider_PauseTime.Value; }
            set { Control_Slider_PauseTime.Value = value; }
        }

        public PTZTourSettingControl()
        {
            InitializeComponent();

            var ptSpeedTable = new System.Data.DataTable("FocusList");
            ptSpeedTable.Columns.Add("Member", typeof(string));
            ptSpeedTable.Rows.Add((string)FindResource("Other_PTSpeedSlow"));
            ptSpeedTable.Rows.Add((string)FindResource("Other_PTSpeedNormal"));
            ptSpeedTable.Rows.Add((string)FindResource("Other_PTSpeedFast"));
            // The DataTable is bound through its default view, so each item is a DataRowView and
            // the Member column supplies the display text.
            Control_ComboBox_PanTiltSpeed.ItemsSource = ((System.ComponentModel.IListSource)ptSpeedTable).GetList();
            Control_ComboBox_PanTiltSpeed.DisplayMemberPath = "Member";
            Control_ComboBox_PanTiltSpeed.SelectedIndex = 0;

            var zSpeedTable = new System.Data.DataTable("FocusList");
            zSpeedTable.Columns.Add("Member", typeof(string));
            zSpeedTable.Rows.Add((string)FindResource("Other_ZSpeedSlow"));
            zSpeedTable.Rows.Add((string)FindResource("Other_ZSpeedFast"));
            Control_ComboBox_ZoomSpeed.ItemsSource = ((System.ComponentModel.IListSource)zSpeedTable).GetList();
            Control_ComboBox_ZoomSpeed.DisplayMemberPath = "Member";
            Control_ComboBox_ZoomSpeed.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs when focus leaves the box, so the text is clamped before the LostFocus binding
        /// writes it to the slider. Text that does not parse becomes 0 and is then raised to the
        /// slider minimum.
        /// </summary>
        private void Control_Commoncontrol_PauseTimeNumericTextBox_LostKeyboardFocus(
            object sender,
            System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            int pauseTimeVal = 0;
            int.TryParse(Control_Commoncontrol_PauseTimeNumericTextBox.Text, out pauseTimeVal);
            pauseTimeVal = Math.Max(pauseTimeVal, (int)Control_Slider_PauseTime.Minimum);
            pauseTimeVal = Math.Min(pauseTimeVal, (int)Control_Slider_PauseTime.Maximum);
            Control_Commoncontrol_PauseTimeNumericTextBox.Text = pauseTimeVal.ToString();
        }

        private void Control_Slider_PauseTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Rounds down to a multiple of five, e.g. 23 becomes 20 and 27 becomes 25. Setting
            // Value here raises ValueChanged again, but the second pass finds a multiple of five
            // and leaves the value as it is.
            Control_Slider_PauseTime.Value = (int)Control_Slider_PauseTime.Value / 5 * 5;
        }

        /// <summary>
        /// Check if the given pan tilt speed index is valid.
        /// </summary>
        /// <param name="ptSpeedIndex"> pan tilt speed index.</param>
        /// <returns> true, valid. false, not valid.</returns>
        public bool IsValidPanTiltSpeed(int ptSpeedIndex)
        {
            // The count check comes first so that an index past the end returns false instead of
            // throwing. A negative index is not rejected here, so reading Items at that index
            // throws.
            return Control_ComboBox_PanTiltSpeed.Items.Count > ptSpeedIndex && Control_ComboBox_PanTiltSpeed.Items[ptSpeedIndex] != null && ((System.Data.DataRowView)(Control_ComboBox_PanTiltSpeed.Items[ptSpeedIndex])).Row.ItemArray.Length > 0;
        }

        /// <summary>
        /// Check if the given zoom speed index is valid.
        /// </summary>
        /// <param name="zSpeedIndex"> zoom speed index.</param>
        /// <returns> true, valid. false, not valid.</returns>
        public bool IsValidZoomSpeed(int zSpeedIndex)
        {
            return Control_ComboBox_ZoomSpeed.Items.Count > zSpeedIndex && Control_ComboBox_ZoomSpeed.Items[zSpeedIndex] != null && ((System.Data.DataRowView)(Control_ComboBox_ZoomSpeed.Items[zSpeedIndex])).Row.ItemArray.Length > 0;
        }

        /// <summary>
        /// Get the string corresponding to the given pan tilt speed index.
        /// </summary>
        /// <param name="ptSpeedIndex"> pan tilt speed index.</param>
        /// <returns> pan tilt speed string.</returns>
        public string GetPanTiltSpeedString(int ptSpeedIndex)
        {
            // The index is not checked here. Call IsValidPanTiltSpeed first, or an index out of
            // range throws.
            return (string)((System.Data.DataRowView)(Control_ComboBox_PanTiltSpeed.Items[ptSpeedIndex])).Row.ItemArray[0];
        }

        /// <summary>
        /// Get the string corresponding to the given zoom speed index.
        /// </summary>
        /// <param name="zSpeedIndex"> zoom speed index.</param>
        /// <returns> zoom speed string.</returns>
        public string GetZoomSpeedString(int zSpeedIndex)
        {
            // The index is not checked here. Call IsValidZoomSpeed first, or an index out of range
            // throws.
            return (string)((System.Data.DataRowView)(Control_ComboBox_ZoomSpeed.Items[zSpeedIndex])).Row.ItemArray[0];
        }
    }
}
