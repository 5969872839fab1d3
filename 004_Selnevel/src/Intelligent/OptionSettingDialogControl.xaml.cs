/*
 * Code-behind for an options dialog with one checkbox and OK/Cancel buttons. The checkbox handlers
 * write their state straight into the application's shared AllParameters.OptionSetting. After each
 * change the OK button is enabled only while that setting differs from CameraOptionSetting. OK
 * hides the control and invokes the save callback, and Cancel invokes the cancel callback; the
 * owner supplies both callbacks.
 */
using Selnevel.Intelligent.Model;
using System.Windows;
using System.Windows.Controls;

namespace Selnevel.Intelligent
{
    public partial class OptionSettingDialogControl : UserControl
    {
        /// <summary>
        /// Set by the owner; while a callback is null, its button click does nothing.
        /// </summary>
        public System.Action SaveOptionSettingDialog = null;
        public System.Action CancelOptionSettingDialog = null;

        public OptionSettingDialogControl()
        {
            InitializeComponent();
        }

        private void Control_Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            if (SaveOptionSettingDialog != null)
            {
                // The control is collapsed before the callback runs, so the callback already sees
                // the dialog hidden.
                Visibility = Visibility.Collapsed;
                SaveOptionSettingDialog();
            }
        }

        private void Control_Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CancelOptionSettingDialog != null)
            {
                CancelOptionSettingDialog();
            }
        }

        public void SetValue(IntelligentOptionSetting optionSetting)
        {
            if (null == optionSetting)
            {
                return;
            }

            // Changing IsChecked raises the checkbox's Checked or Unchecked event, so the handlers
            // below can write this value into AllParameters.OptionSetting before the OK state is
            // computed.
            Control_CheckBox_OnLightReset.IsChecked = optionSetting.LightMeasuresEnable;

            // Writes into the object passed in, resetting its interval to the default whatever
            // value it held.
            optionSetting.LightResetValue = IntelligentOptionSetting.LIGHT_RESET_DEFAULT;

            OkButtonEnable();
        }

        private void Control_CheckBox_OnLightReset_Checked(object sender, RoutedEventArgs e)
        {
            var all = ((App)App.Current).AllParameters;

            // All three objects must exist; if any of them is null the change is dropped and the
            // OK button keeps its current state.
            if (null == all ||
                null == all.OptionSetting ||
                null == all.CameraOptionSetting)
            {
                return;
            }

            ((App)App.Current).AllParameters.OptionSetting.LightMeasuresEnable = true;

            OkButtonEnable();
        }

        private void Control_CheckBox_OnLightReset_Unchecked(object sender, RoutedEventArgs e)
        {
            var all = ((App)App.Current).AllParameters;

            if (null == all ||
                null == all.OptionSetting ||
                null == all.CameraOptionSetting)
            {
                return;
            }

            ((App)App.Current).AllParameters.OptionSetting.LightMeasuresEnable = false;

            OkButtonEnable();
        }

        private void OkButtonEnable()
        {
            var all = ((App)App.Current).AllParameters;

            if (null == all ||
                null == all.OptionSetting ||
                null == all.CameraOptionSetting)
            {
                return;
            }

            // For example, the camera has the flag on and the user unchecks the box, so the two
            // settings differ and OK turns on; checking the box again makes them Equal and
            // disables OK.
            Control_Button_Ok.IsEnabled = !(all.CameraOptionSetting.Equals(all.OptionSetting));
        }
    }
}
