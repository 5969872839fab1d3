using System;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// Horizontal view angles (hundredths of a degree) between a 16:9 and a 4:3 image of the same
    /// height: the 4:3 image is 3/4 as wide, so tan(angle/2) scales by 3/4 (and back by 4/3), for
    /// every camera type alike.
    /// </summary>
    public static class AngleConversion
    {
        public static int ConvertAngle16_9To4_3(int angle, AngleTable.CameraType cameraType)
        {
            return Convert(angle, 3.0 / 4.0);
        }

        public static int ConvertAngle4_3To16_9(int angle, AngleTable.CameraType cameraType)
        {
            return Convert(angle, 4.0 / 3.0);
        }

        private static int Convert(int angle, double widthRatio)
        {
            double halfRadians = angle / 100.0 / 2.0 * Math.PI / 180.0;
            double converted = 2.0 * Math.Atan(Math.Tan(halfRadians) * widthRatio) * 180.0 / Math.PI;
            return (int)Math.Round(converted * 100.0, MidpointRounding.AwayFromZero);
        }
    }
}
