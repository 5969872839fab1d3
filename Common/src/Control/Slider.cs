namespace Selnevel.Common.Control
{
    /// <summary>
    /// The tools' slider: the plain WPF slider, which the programs' own sliders derive from.
    /// </summary>
    public class Slider : System.Windows.Controls.Slider
    {
    }
}
