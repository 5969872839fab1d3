/*
 * Places a draggable WPF thumb on a Canvas so that its centre sits on a logical point, clamped to
 * a viewer area that defaults to 960×540. Each connecting LineGeometry is held in one thumb's
 * StartLines and another thumb's EndLines, so a single line object is shared between two thumbs.
 * LinkTo computes line ends from the Canvas.Left/Top attached values plus half the thumb size.
 * After a thumb is moved with SetPosition, UpdateLinks must be called so the registered line ends
 * move with it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Selnevel.Intelligent
{
    public class IntelligentThumb : System.Windows.Controls.Primitives.Thumb
    {
        private Point position;
        public List<LineGeometry> EndLines { get; private set; }
        public List<LineGeometry> StartLines { get; private set; }

        /// <summary>
        /// Clamp bounds that SetPosition reads through ViewerWidth/ViewerHeight; the public fields
        /// and the properties hold the same value.
        /// </summary>
        public double viewerWidth = 960.0;
        public double viewerHeight =  540.0;
        public double ViewerWidth
        {
            get { return viewerWidth; }
            set { viewerWidth = value; }
        }

        public double ViewerHeight
        {
            get { return viewerHeight; }
            set { viewerHeight = value; }
        }

        public IntelligentThumb()
        {
            this.StartLines = new List<LineGeometry>();
            this.EndLines = new List<LineGeometry>();
        }

        public IntelligentThumb(Point position, double width, double height)
            : this()
        {
            // The viewer size is stored before SetPosition because the clamp reads it.
            this.viewerWidth = width;
            this.viewerHeight = height;
            this.SetPosition(position);
        }

        public IntelligentThumb(Style style, Point position, double width, double height)
            : this()
        {
            // Style is assigned first so that any Width/Height it supplies is in place when
            // SetPosition offsets the thumb by half its size.
            this.Style = style;
            this.viewerWidth = width;
            this.viewerHeight = height;
            this.SetPosition(position);
        }

        public void SetPosition(Point value)
        {
            // Clamps into [0, ViewerWidth] × [0, ViewerHeight]; with 960×540, (1000, -5) becomes
            // (960, 0).
            if (value.X > this.ViewerWidth)
            {
                value.X = this.ViewerWidth;
            }
            if (value.X < 0)
            {
                value.X = 0;
            }
            if (value.Y > this.ViewerHeight)
            {
                value.Y = this.ViewerHeight;
            }
            if (value.Y < 0)
            {
                value.Y = 0;
            }
            this.position = value;

            double halfWidth;
            double halfHeight;
            // The Canvas offset is the centre minus half the size: with Width = Height = 10, the
            // point (960, 0) gives Left 955 and Top -5. With Width unset (NaN), the top-left
            // corner sits on the point.
            GetHalfWidthHeight(this.Width, this.Height, out halfWidth, out halfHeight);
            Canvas.SetLeft(this, position.X - halfWidth);
            Canvas.SetTop(this, position.Y - halfHeight);
        }

        public Point GetPosition()
        {
            return this.position;
        }

        /// <summary>
        /// Builds a line from this thumb's centre to the target's centre. With updateSE true, the
        /// line is also registered in both thumbs' lists so UpdateLinks keeps it attached;
        /// otherwise it is a one-off snapshot. Canvas.GetLeft/GetTop return NaN if SetPosition was
        /// never called, which gives NaN end points.
        /// </summary>
        public LineGeometry LinkTo(IntelligentThumb target, bool updateSE)
        {
            LineGeometry result = new LineGeometry();
            if (updateSE == true)
            {
                this.StartLines.Add(result);
                target.EndLines.Add(result);
                //レイアウトを更新
                this.UpdateLayout();
                target.UpdateLayout();
            }
            double thisHalfWidth;
            double thisHalfHeight;
            GetHalfWidthHeight(this.Width, this.Height, out thisHalfWidth, out thisHalfHeight);
            double targetHalfWidth;
            double targetHalfHeight;
            GetHalfWidthHeight(target.Width, target.Height, out targetHalfWidth, out targetHalfHeight);
            //線の始端・終端を更新

            result.StartPoint = new Point(Canvas.GetLeft(this) + thisHalfWidth, Canvas.GetTop(this) + thisHalfHeight);
            result.EndPoint = new Point(Canvas.GetLeft(target) + targetHalfWidth, Canvas.GetTop(target) + targetHalfHeight);
            return result;
        }

        /// <summary>
        /// Registers a caller-supplied line in this thumb's StartLines and the target's EndLines,
        /// then positions both ends. Duplicates are not checked, and the result is always true.
        /// </summary>
        public bool LinkTo(IntelligentThumb target, LineGeometry line)
        {
            this.StartLines.Add(line);
            target.EndLines.Add(line);
            //レイアウトを更新
            this.UpdateLayout();
            target.UpdateLayout();
            double thisHalfWidth;
            double thisHalfHeight;
            GetHalfWidthHeight(this.Width, this.Height, out thisHalfWidth, out thisHalfHeight);
            double targetHalfWidth;
            double targetHalfHeight;
            GetHalfWidthHeight(target.Width, target.Height, out targetHalfWidth, out targetHalfHeight);
            //線の始端・終端を更新
            line.StartPoint = new Point(Canvas.GetLeft(this) + thisHalfWidth, Canvas.GetTop(this) + thisHalfHeight);
            line.EndPoint = new Point(Canvas.GetLeft(target) + targetHalfWidth, Canvas.GetTop(target) + targetHalfHeight);
            return true;
        }

        /// <summary>
        /// つながっている線の始端・終端を更新する
        /// </summary>
        public void UpdateLinks()
        {
            // Every start and end point gets the same centre, recomputed from the current Canvas
            // offsets, so this must run after SetPosition to keep the lines in step.
            double left = Canvas.GetLeft(this);
            double top = Canvas.GetTop(this);
            double halfWidth;
            double halfHeight;
            GetHalfWidthHeight(this.Width, this.Height, out halfWidth, out halfHeight);

            for (int i = 0; i < this.StartLines.Count; i++)
            {
                this.StartLines[i].StartPoint = new Point(left + halfWidth, top + halfHeight);
            }

            for (int i = 0; i < this.EndLines.Count; i++)
            {
                this.EndLines[i].EndPoint = new Point(left + halfWidth, top + halfHeight);
            }
        }

        /// <summary>
        /// Width and Height are NaN when not set explicitly, and a NaN half is replaced with 0;
        /// Width 20 gives 10, while Width NaN gives 0.
        /// </summary>
        private static void GetHalfWidthHeight(double width, double height, out double halfWidth, out double halfHeight)
        {
            halfWidth = width / 2.0;
            halfHeight = height / 2.0;
            if (double.IsNaN(halfWidth))
            {
                halfWidth = 0.0;
            }
            if (double.IsNaN(halfHeight))
            {
                halfHeight = 0.0;
            }
        }
    }
}
