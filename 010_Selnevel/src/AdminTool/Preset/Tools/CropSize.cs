/*
 * Plain value type holding two public integers, x and y, both zero by default.
 */
namespace Selnevel.AdminTool.Preset.Tools
{
    public struct CropSize
    {
        public int x;
        public int y;
    }
}
