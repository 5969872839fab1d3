using System.Windows.Controls;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// The canvas type that RectResize's handlers look an adorned shape's parent up as (they
    /// do not use the result).
    /// </summary>
    public class CanvasWorkspace : Canvas
    {
    }
}
