/*
 * A mutable rectangle given by its four edges, with a copy constructor and sizes measured between
 * edges.
 */
namespace Selnevel.AdminTool.Panorama
{
    using System;

    public class WvPanoRect
    {
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
        public WvPanoRect()
        {
            this.Left = this.Right = this.Top = this.Bottom = 0;
        }
        public WvPanoRect(WvPanoRect src)
        {
            this.Left = src.Left;
            this.Right = src.Right;
            this.Top = src.Top;
            this.Bottom = src.Bottom;
        }
        /// <summary>
        /// Width and Height are absolute differences, so they are non-negative whichever edge is
        /// larger.
        /// </summary>
        public int Width()
        {
            return Math.Abs(this.Right - this.Left);
        }
        public int Height()
        {
            return Math.Abs(this.Bottom - this.Top);
        }
    }
}
