/*
 * Clones a UI element by saving it to XAML text with XamlWriter and parsing that text back with
 * XamlReader, so the copy holds only what XAML serialization keeps.
 */
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Xml;

namespace Selnevel.Intelligent.Util
{
    public static class WPFUtility
    {
        public static UIElement DeepCopy(UIElement element)
        {
            string xaml = XamlWriter.Save(element);

            StringReader sr = new StringReader(xaml);
            XmlTextReader xtr = new XmlTextReader(sr);

            UIElement newUIElement = (UIElement)XamlReader.Load(xtr);

            return newUIElement;
        }
    }
}
