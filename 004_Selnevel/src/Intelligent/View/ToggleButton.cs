/*
 * A ToggleButton that keyboard input cannot reach: it is left out of the tab order and marks every
 * preview key event handled, so no key toggles it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selnevel.Intelligent.View
{
    class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public ToggleButton()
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
