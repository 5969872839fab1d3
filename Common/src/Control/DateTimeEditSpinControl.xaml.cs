using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// Month, day, hour, minute and second fields (or only hour and minute) with a spin that steps
    /// the field last focused, wrapping within its range. It starts at the current time.
    /// </summary>
    public partial class DateTimeEditSpinControl : UserControl
    {
        /// <summary>Raised when any field's text changes; the sender is this control.</summary>
        public event TextChangedEventHandler TextChanged;

        private TextBox spinField;

        public DateTimeEditSpinControl()
        {
            InitializeComponent();
            DateTime now = DateTime.Now;
            foreach (TextBox field in Fields)
            {
                field.Text = GetValue(now, field).ToString("00", CultureInfo.InvariantCulture);
                field.TextChanged += Field_TextChanged;
                field.GotKeyboardFocus += (s, e) => spinField = (TextBox)s;
            }
            spinField = Control_TextBox_Hour;
        }

        /// <summary>The hour as typed ("" when the field is empty).</summary>
        public string Hour
        {
            get { return Control_TextBox_Hour.Text; }
            set { Control_TextBox_Hour.Text = value; }
        }

        /// <summary>The minute as typed ("" when the field is empty).</summary>
        public string Minute
        {
            get { return Control_TextBox_Minute.Text; }
            set { Control_TextBox_Minute.Text = value; }
        }

        /// <summary>"MM/dd HH:mm:ss", each field two digits (the form of the camera's log times).</summary>
        public string Text
        {
            get
            {
                return string.Format("{0}/{1} {2}:{3}:{4}", Pad(Control_TextBox_Month), Pad(Control_TextBox_Day),
                    Pad(Control_TextBox_Hour), Pad(Control_TextBox_Minute), Pad(Control_TextBox_Second));
            }
        }

        /// <summary>Shows only the hour and the minute.</summary>
        public void OnlyHourMinute()
        {
            Control_StackPanel_Date.Visibility = Visibility.Collapsed;
            Control_StackPanel_Second.Visibility = Visibility.Collapsed;
        }

        private TextBox[] Fields
        {
            get { return new TextBox[] { Control_TextBox_Month, Control_TextBox_Day, Control_TextBox_Hour, Control_TextBox_Minute, Control_TextBox_Second }; }
        }

        private int GetValue(DateTime time, TextBox field)
        {
            return (field == Control_TextBox_Month) ? time.Month : (field == Control_TextBox_Day) ? time.Day
                : (field == Control_TextBox_Hour) ? time.Hour : (field == Control_TextBox_Minute) ? time.Minute : time.Second;
        }

        private static string Pad(TextBox field)
        {
            return field.Text.PadLeft(2, '0');
        }

        private void Field_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }

        /// <summary>Steps the spin field by <paramref name="step"/>, from the lowest value after the highest and back.</summary>
        private void Spin(int step)
        {
            int min = ((spinField == Control_TextBox_Month) || (spinField == Control_TextBox_Day)) ? 1 : 0;
            int max = (spinField == Control_TextBox_Month) ? 12 : (spinField == Control_TextBox_Day) ? 31 : (spinField == Control_TextBox_Hour) ? 23 : 59;
            int value;
            if (!int.TryParse(spinField.Text, out value) || (value < min) || (value > max))
            {
                value = (step > 0) ? max : min;
            }
            int count = max - min + 1;
            value = ((value - min + step) % count + count) % count + min;
            spinField.Text = value.ToString("00", CultureInfo.InvariantCulture);
            Keyboard.Focus(spinField);
        }

        private void Control_RepeatButton_Up_Click(object sender, RoutedEventArgs e)
        {
            Spin(1);
        }

        private void Control_RepeatButton_Down_Click(object sender, RoutedEventArgs e)
        {
            Spin(-1);
        }
    }
}
