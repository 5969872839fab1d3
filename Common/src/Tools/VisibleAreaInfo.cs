namespace Selnevel.Common.Tools
{
    /// <summary>
    /// The view restriction: the area the camera may show, in hundredths of a degree (tilt up is
    /// larger), and the zoom range. int.MinValue is unset.
    /// </summary>
    public class VisibleAreaInfo
    {
        public bool IsApply { get; set; }
        public int Top { get; set; } = int.MinValue;
        public int Bottom { get; set; } = int.MinValue;
        public int Left { get; set; } = int.MinValue;
        public int Right { get; set; } = int.MinValue;
        public int Tele { get; set; } = int.MinValue;
        public int Wide { get; set; } = int.MinValue;

        /// <summary>Right less left.</summary>
        public int Width
        {
            get { return Right - Left; }
        }

        /// <summary>Top less bottom.</summary>
        public int Height
        {
            get { return Top - Bottom; }
        }

        /// <summary>The values of db20 to db26: apply flag, top, bottom, left, right, tele, wide.</summary>
        public static VisibleAreaInfo Parse(string[] values)
        {
            return new VisibleAreaInfo
            {
                IsApply = values[0] == "1",
                Top = PTZInfo.ParseAngle(values[1]),
                Bottom = PTZInfo.ParseAngle(values[2]),
                Left = PTZInfo.ParseAngle(values[3]),
                Right = PTZInfo.ParseAngle(values[4]),
                Tele = PTZInfo.ParseAngle(values[5]),
                Wide = PTZInfo.ParseAngle(values[6]),
            };
        }
    }
}
