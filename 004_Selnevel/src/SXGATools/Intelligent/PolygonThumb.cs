/*
 * A Thumb that stands for one polygon vertex on a Canvas and carries the line segments joined to
 * it. SetPosition clamps the point into the viewer rectangle, stores it, and places the thumb 5
 * units up and left, so a 10-unit handle is centred on it. LinkTo makes or takes a LineGeometry
 * from this thumb to another and records it in this thumb's StartLines and the target's EndLines.
 * UpdateLinks later moves those line ends to the thumb's current centre.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Selnevel.SXGATools.Intelligent;

namespace Selnevel.SXGATools.Intelligent
{
    public class PolygonThumb : Thumb
    {
        private Point _position;

        /// <summary>
        /// UpdateLinks moves the end point of each line in EndLines and the start point of each
        /// line in StartLines.
        /// </summary>
        public List<LineGeometry> EndLines { get; private set; }
        public List<LineGeometry> StartLines { get; private set; }
        public double ViewerWidth
        {
            get
            {
                return this.viewerWidth;
            }
            set
            {
                this.viewerWidth = value;
            }
        }
        public double ViewerHeight
        {
            get
            {
                return this.viewerHeight;
            }
            set
            {
                this.viewerHeight = value;
            }
        }
        public double viewerWidth = 640.0;
        public double viewerHeight = 480.0;

        public PolygonThumb()
        {
            this.StartLines = new List<LineGeometry>();
            this.EndLines = new List<LineGeometry>();
        }

        /// <summary>
        /// Width and height are stored before SetPosition, so the first clamp uses the values
        /// passed in.
        /// </summary>
        public PolygonThumb(Point position, double width, double height)
            : this()
        {
            this.viewerWidth = width;
            this.viewerHeight = height;
            this.SetPosition(position);
        }

        public void SetPosition(Point value)
        {
            // Clamps each axis into 0 to ViewerWidth and 0 to ViewerHeight. For example, (700, -3)
            // in a 640 by 480 viewer becomes (640, 0).
            if (value.X > ViewerWidth)
            {
                value.X = ViewerWidth;
            }
            if (value.X < 0.00)
            {
                value.X = 0.00;
            }
            if (value.Y > ViewerHeight)
            {
                value.Y = ViewerHeight;
            }
            if (value.Y < 0.00)
            {
                value.Y = 0.00;
            }
            this._position = value;

            // The Canvas offsets are 5 less than the point, so the stored point is the centre of a
            // 10 by 10 thumb.
            Canvas.SetLeft(this, value.X - 5.00);
            Canvas.SetTop(this, value.Y - 5.00);
        }

        public Point getPosition()
        {
            return _position;
        }

        public LineGeometry LinkTo(PolygonThumb target, bool updateSE)
        {
            // When updateSE is false the line is only measured between the two thumbs and is never
            // registered, so UpdateLinks will not move it.
            LineGeometry line = new LineGeometry();
            if (updateSE)
            {
                this.StartLines.Add(line);
                target.EndLines.Add(line);
                this.UpdateLayout();
                target.UpdateLayout();
            }

            // Adding back the 5 subtracted in SetPosition gives the stored centre. Canvas.Left and
            // Canvas.Top default to NaN, so a thumb never passed to SetPosition yields NaN ends.
            line.StartPoint = new Point(
                Canvas.GetLeft(this) + 5.00,
                Canvas.GetTop(this) + 5.00);
            line.EndPoint = new Point(
                Canvas.GetLeft(target) + 5.00,
                Canvas.GetTop(target) + 5.00);

            return line;
        }

        /// <summary>
        /// Works like the other overload with registration always on, but it reuses the caller's
        /// line instead of making a new one. The result is always true.
        /// </summary>
        public bool LinkTo(PolygonThumb target, LineGeometry line)
        {
            this.StartLines.Add(line);
            target.EndLines.Add(line);
            this.UpdateLayout();
            target.UpdateLayout();

            line.StartPoint = new Point(
                Canvas.GetLeft(this) + 5.00,
                Canvas.GetTop(this) + 5.00);
            line.EndPoint = new Point(
                Canvas.GetLeft(target) + 5.00,
                Canvas.GetTop(target) + 5.00);
            return true;
        }

        public void UpdateLinks()
        {
            double left = Canvas.GetLeft(this);
            double top = Canvas.GetTop(this);

            for (int i = 0; i < this.StartLines.Count; i++)
            {
                // Uses half the rendered size instead of the fixed 5 used by LinkTo, so the ends
                // match LinkTo only when the thumb is laid out at 10 by 10.
                this.StartLines[i].StartPoint = new Point(left + this.ActualWidth / 2, top + this.ActualHeight / 2);
            }
            for (int i = 0; i < this.EndLines.Count; i++)
            {
                this.EndLines[i].EndPoint = new Point(left + this.ActualWidth / 2, top + this.ActualHeight / 2);
            }
        }
    }
}
