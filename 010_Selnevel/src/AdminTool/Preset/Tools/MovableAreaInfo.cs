/*
 * Holds the pan, tilt and zoom bounds of a movable area, each starting at int.MinValue as a
 * not-yet-set marker. IsFillPTZ and IsFillFix both report true only once all six bounds hold some
 * other value. The setters accept any int, so setting a bound back to int.MinValue makes it count
 * as unset again.
 */
namespace Selnevel.AdminTool.Preset.Tools
{
    public class MovableAreaInfo
    {
        public int PanMin { get; set; }
        public int PanMax { get; set; }
        public int TiltMin { get; set; }
        public int TiltMax { get; set; }
        public int ZoomMin { get; set; }
        public int ZoomMax { get; set; }

        public bool IsFillPTZ
        {
            get { return !(PanMin == int.MinValue || PanMax == int.MinValue || TiltMin == int.MinValue || TiltMax == int.MinValue || ZoomMin == int.MinValue || ZoomMax == int.MinValue); }
        }

        public bool IsFillFix
        {
            get { return !(PanMin == int.MinValue || PanMax == int.MinValue || TiltMin == int.MinValue || TiltMax == int.MinValue || ZoomMin == int.MinValue || ZoomMax == int.MinValue); }
        }

        public MovableAreaInfo()
        {
            PanMin = int.MinValue;
            PanMax = int.MinValue;
            TiltMin = int.MinValue;
            TiltMax = int.MinValue;
            ZoomMin = int.MinValue;
            ZoomMax = int.MinValue;
        }
    }
}
