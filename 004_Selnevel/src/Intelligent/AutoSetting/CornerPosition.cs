/*
 * Names the four corners in counterclockwise order from left top; Max equals their count.
 */
namespace Selnevel.Intelligent.AutoSetting
{
    public enum CornerPosition
    {
        LeftTop,
        LeftBottom,
        RightBottom,
        RightTop,
        Max,
    }
}
