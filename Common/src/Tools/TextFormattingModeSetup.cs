using System.Windows;
using System.Windows.Media;

namespace Selnevel.Common.Tools
{
    /// <summary>Sharp text for a page: display text formatting, which exists from runtime 4.</summary>
    public static class TextFormattingModeSetup
    {
        public static void SetTextFormattingMode(DependencyObject element)
        {
            if (CLRInfo.GetRuntimeMajorVersion() >= 4)
            {
                TextOptions.SetTextFormattingMode(element, TextFormattingMode.Display);
            }
        }
    }
}
