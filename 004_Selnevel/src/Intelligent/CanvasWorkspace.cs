using System.Windows.Controls;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// The canvas that holds the adorned detection shapes (RectResize looks its parent up as one).
    /// </summary>
    public class CanvasWorkspace : Canvas
    {
    }
}
