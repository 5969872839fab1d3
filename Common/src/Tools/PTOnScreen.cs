using System;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// A click on the live image turned into the absolute pan and tilt (hundredths of a degree)
    /// that bring the clicked point to the centre: the image width spans the current zoom (the
    /// horizontal view angle), through the lens' tangent projection, clamped to the movable range.
    /// </summary>
    public class PTOnScreen
    {
        private readonly int width;
        private readonly int height;
        private readonly int panMin, panMax, tiltMin, tiltMax, zoomMin, zoomMax;
        private int pan, tilt, zoom;
        private int clickX, clickY;
        private int anglePan, angleTilt;

        public PTOnScreen(int width, int height, int panMin, int panMax, int tiltMin, int tiltMax, int zoomMin, int zoomMax)
        {
            this.width = width;
            this.height = height;
            this.panMin = panMin;
            this.panMax = panMax;
            this.tiltMin = tiltMin;
            this.tiltMax = tiltMax;
            this.zoomMin = zoomMin;
            this.zoomMax = zoomMax;
        }

        /// <summary>The camera's current pan, tilt and zoom.</summary>
        public void SetCamParam(int pan, int tilt, int zoom)
        {
            this.pan = pan;
            this.tilt = tilt;
            this.zoom = zoom;
        }

        /// <summary>The clicked point in image pixels, from the top left.</summary>
        public void SetClickXY(int x, int y)
        {
            clickX = x;
            clickY = y;
        }

        public void ConvertPixelsToDeg()
        {
            double viewAngle = Math.Min(Math.Max(zoom, zoomMin), zoomMax) / 100.0 * Math.PI / 180.0;
            double focal = (width / 2.0) / Math.Tan(viewAngle / 2.0);
            double panOffset = Math.Atan((clickX - width / 2.0) / focal) * 18000.0 / Math.PI;
            double tiltOffset = Math.Atan((height / 2.0 - clickY) / focal) * 18000.0 / Math.PI;
            anglePan = Clamp(pan + (int)Math.Round(panOffset), panMin, panMax);
            angleTilt = Clamp(tilt + (int)Math.Round(tiltOffset), tiltMin, tiltMax);
        }

        public int GetAnglePan()
        {
            return anglePan;
        }

        public int GetAngleTilt()
        {
            return angleTilt;
        }

        private static int Clamp(int value, int min, int max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}
