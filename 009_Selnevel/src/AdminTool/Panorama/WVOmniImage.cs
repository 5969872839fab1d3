namespace Selnevel.AdminTool.Panorama
{
    using System;

    /// <summary>
    /// Projects captured frames into the equirectangular panorama canvas, whose top-left corner is
    /// at (OriginPan, OriginTilt) and which has Scale pixels per 1/100 degree. A frame is ViewAngle
    /// (1/100 degree) wide. WVPanoSchedule.CreateSchedule sets all four.
    /// </summary>
    public class WVOmniImage
    {
        public int OriginPan { get; set; }
        public int OriginTilt { get; set; }
        public double Scale { get; set; }
        public int ViewAngle { get; set; }

        /// <summary>
        /// Merges src, shot from the centre of block pos moved by (dPan, dTilt), into pos on dst.
        /// Each canvas pixel is traced through the camera's perspective back to a point of the
        /// frame, sampled by cubic interpolation. In the margins the pixel is added with a weight
        /// that falls to 0 towards the neighbour, whose own weight rises, so that the two add up.
        /// </summary>
        public void MargeOmniImage(int dPan, int dTilt, int srcW, int srcH, WvPanoRect pos, WvPanoRect margin, WV32PIX dst, WV32PIX src)
        {
            if (src == null || this.Scale <= 0 || this.ViewAngle <= 0)
            {
                return;
            }

            double rad = Math.PI / 18000;
            double focal = srcW / 2.0 / Math.Tan(this.ViewAngle * rad / 2);
            double cameraPan = this.OriginPan + (pos.Left + pos.Right) / 2.0 / this.Scale + dPan;
            double cameraTilt = (this.OriginTilt - (pos.Top + pos.Bottom) / 2.0 / this.Scale + dTilt) * rad;
            double sinCamera = Math.Sin(cameraTilt);
            double cosCamera = Math.Cos(cameraTilt);
            int spanX = Math.Max(1, 2 * Math.Max(margin.Left, margin.Right));
            int spanY = Math.Max(1, 2 * Math.Max(margin.Top, margin.Bottom));
            byte[] pixel = new byte[Math.Max(4, (int)dst.Depth)];

            int left = Math.Max(pos.Left - margin.Left, 0);
            int right = Math.Min(pos.Right + margin.Right, (int)dst.Width);
            int top = Math.Max(pos.Top - margin.Top, 0);
            int bottom = Math.Min(pos.Bottom + margin.Bottom, (int)dst.Height);
            for (int y = top; y < bottom; y++)
            {
                int weightY = Weight(y, pos.Top, pos.Bottom, margin.Top, margin.Bottom, spanY);
                double tilt = (this.OriginTilt - (y + 0.5) / this.Scale) * rad;
                double sinTilt = Math.Sin(tilt);
                double cosTilt = Math.Cos(tilt);
                for (int x = left; x < right; x++)
                {
                    int weightX = Weight(x, pos.Left, pos.Right, margin.Left, margin.Right, spanX);
                    if (weightX == 0 || weightY == 0)
                    {
                        continue;
                    }

                    // Direction of the pixel seen from the camera, turned down by the camera's tilt.
                    double pan = (this.OriginPan + (x + 0.5) / this.Scale - cameraPan) * rad;
                    double side = cosTilt * Math.Sin(pan);
                    double ahead = cosTilt * Math.Cos(pan);
                    double up = sinTilt * cosCamera - ahead * sinCamera;
                    double depth = sinTilt * sinCamera + ahead * cosCamera;
                    if (depth <= 0)
                    {
                        continue;
                    }

                    src.GetHoseiPix32(srcW / 2.0 + focal * side / depth - 0.5, srcH / 2.0 - focal * up / depth - 0.5, pixel);
                    dst.MargePixData(x, y, pixel, weightX * weightY, spanX * spanY);
                }
            }
        }

        /// <summary>
        /// Weight of position v in a block from start to end: span inside, rising from 0 across
        /// the margin zone around start and falling to 0 across the one around end.
        /// </summary>
        private static int Weight(int v, int start, int end, int marginStart, int marginEnd, int span)
        {
            if (marginStart > 0 && v < start + marginStart)
            {
                return v - (start - marginStart);
            }
            if (marginEnd > 0 && v >= end - marginEnd)
            {
                return end + marginEnd - v;
            }
            return span;
        }
    }
}
