using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// A text box for names that the camera stores as ASCII (preset names, rule names, log codes):
    /// it takes the printable ASCII characters, typed or pasted, and no input method.
    /// </summary>
    public class InputLimitationTextBox : TextBox
    {
        public InputLimitationTextBox()
        {
            InputMethod.SetIsInputMethodEnabled(this, false);
            DataObject.AddPastingHandler(this, OnPasting);
        }

        /// <summary>Whether the box takes this character.</summary>
        protected virtual bool IsAcceptedCharacter(char c)
        {
            return (' ' <= c) && (c <= '~');
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsAcceptedText(e.Text);
            base.OnPreviewTextInput(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!IsAcceptedText(e.DataObject.GetData(typeof(string)) as string))
            {
                e.CancelCommand();
            }
        }

        private bool IsAcceptedText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            foreach (char c in text)
            {
                if (!IsAcceptedCharacter(c))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
