/*
 * Lets the user reshape a polyline by dragging handles placed over its vertices. The constructor
 * creates one Thumb per point. It attaches this class's drag handler ahead of the caller-supplied
 * ones, so the point has already moved by the time those handlers run. On each drag step the
 * handler finds which thumb moved, shifts the matching point by the drag delta, snaps it to a grid
 * and clamps it to the viewer bounds. It then writes the point back into the polyline's own Points
 * collection and re-arranges the thumbs over the updated points.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace Selnevel.Intelligent
{
    public class LineResize : IntelligentAdorner
    {
        /// <summary>
        /// One thumb per polyline vertex, in point order, so polyThumbs[i] pairs with points[i] in
        /// the drag and arrange loops.
        /// </summary>
        private Thumb[] polyThumbs;
        private VisualCollection visualChildren;

        private Polyline polyline = new Polyline();
        private Polyline myPolyline = new Polyline();
        private PointCollection initialPoints = new PointCollection();
        private PointCollection finalPoints = new PointCollection();
        /// <summary>
        /// The adorned polyline's own Points collection, not a copy, so a point written back
        /// through polyline.Points is what the arrange loops read here.
        /// </summary>
        private PointCollection points;
        private PointCollection oldPointCollection;
        private Point oldLeftTop;
        private Point polylinePoint;
        private int polygonFlag;
        public LineResize(UIElement adornedElement,
                    DragStartedEventHandler dragStarted,
                    DragDeltaEventHandler dragDelta,
                    DragCompletedEventHandler dragCompleted,
                    double width, double height,
                    double viewerXMin, double viewerXMax,
                    Func<double, double> correctHorizontalPosDelegate,
                    Func<double> getCorrectValueForVGADelegate)
            : base(adornedElement, dragStarted, dragDelta, dragCompleted,
                      width, height, viewerXMin, viewerXMax,
                      correctHorizontalPosDelegate, getCorrectValueForVGADelegate)
        {
            visualChildren = new VisualCollection(this);

            // The adorned element must be a Polyline; any other element leaves polyline null and
            // the next line throws.
            polyline = adornedElement as Polyline;
            points = polyline.Points;

            // The thumb count is fixed here, and the arrange loops index points[i] for every
            // thumb, so the polyline must keep at least this many points.
            polyThumbs = new Thumb[polyline.Points.Count];

            for (int c = 0; c < polyline.Points.Count; c++)
            {
                // Each slot is still null at this point, so BuildAdornerCorner creates the thumb,
                // styles it and adds it to visualChildren.
                BuildAdornerCorner(ref polyThumbs[c], Cursors.Arrow);
                // Registered before the caller's DragDelta handler; a multicast event runs
                // handlers in subscription order, so the caller's handler sees the point already
                // moved and snapped.
                polyThumbs[c].DragDelta += new DragDeltaEventHandler(PolygonAdorner_DragDelta);
                polyThumbs[c].DragDelta += dragDeltaEventHandler;
                polyThumbs[c].DragStarted += dragStartedEventHandler;
                polyThumbs[c].DragCompleted += dragCompletedEventHandler;
            }
        }

        public override void RemoveEventHandler()
        {
            for (int i = 0; i < polyline.Points.Count; i++)
            {
                // Removing a freshly built delegate works because delegates over the same method
                // and target instance compare equal.
                polyThumbs[i].DragDelta -= new DragDeltaEventHandler(PolygonAdorner_DragDelta);
                polyThumbs[i].DragStarted -= dragStartedEventHandler;
                polyThumbs[i].DragCompleted -= dragCompletedEventHandler;
            }
        }

        private void PolygonAdorner_DragStarted(object sender, DragStartedEventArgs e)
        {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Polygon polygon = (Polygon)adornedElement;
            oldPointCollection = polygon.Points.Clone();
            oldLeftTop.X = Canvas.GetLeft(adornedElement);
            oldLeftTop.Y = Canvas.GetTop(adornedElement);
        }

        private void PolygonAdorner_DragDelta(object sender, DragDeltaEventArgs args)
        {
            // If the sender matches no thumb, index stays 0 and the first point is the one moved.
            int index = 0;
            Thumb t = sender as Thumb;
            for (int i = 0; i < points.Count; i++)
            {
                if (polyThumbs[i].Equals(t))
                {
                    index = i;
                    break;
                }
            }
            MovingAdorned(index, args);
            // Arranges the thumbs immediately, instead of waiting for the layout pass that
            // InvalidateArrange schedules, so the handle follows the pointer within the same drag
            // event.
            ArrangeThumb();
        }

        private void MovingAdorned(int ppt, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;

            if (adornedElement == null)
            {
                return;
            }

            DependencyObject parent = adornedElement.Parent;

            myPolyline = adornedElement as Polyline;

            if (polygonFlag == 0)
            {
                polygonFlag = 1;
                initialPoints = myPolyline.Points.Clone();
            }

            polyline = adornedElement as Polyline;

            // Point is a struct, so this is a copy; the edits below reach the polyline only
            // through the write-back into Points[ppt].
            polylinePoint = polyline.Points[ppt];
            polylinePoint.X = polylinePoint.X + args.HorizontalChange;

            double posValue = (double)polylinePoint.X;

            // The X value is the old position plus the drag delta, plus the VGA correction when
            // one is supplied. It is then snapped to the grid, adjusted by a correction computed
            // from the snapped value, and finally clamped.
            if (null != getCorrectValueForVGADelegate)
            {
                posValue += getCorrectValueForVGADelegate();
            }

            PosToBlock(ref posValue);

            if (null != correctHorizontalPosDelegate)
            {
                posValue += correctHorizontalPosDelegate(posValue);
            }

            polylinePoint.X = posValue;

            // Clamping comes after both corrections, so neither correction can move the point
            // outside viewerXMin..viewerXMax.
            if (polylinePoint.X < viewerXMin)
            {
                polylinePoint.X = viewerXMin;
            }

            if (polylinePoint.X > viewerXMax)
            {
                polylinePoint.X = viewerXMax;
            }

            // Y gets no corrections: it is only snapped to the same grid and kept within
            // 0..ViewerHeight.
            polylinePoint.Y = polylinePoint.Y + args.VerticalChange;

            posValue = (double)polylinePoint.Y;

            PosToBlock(ref posValue);

            polylinePoint.Y = posValue;

            if (polylinePoint.Y > ViewerHeight)
            {
                polylinePoint.Y = ViewerHeight;
            }

            if (polylinePoint.Y < 0.0)
            {
                polylinePoint.Y = 0.0;
            }

            // Writes the edited copy back; without this line the drag would leave the polyline
            // unchanged.
            polyline.Points[ppt] = polylinePoint;

            adornedElement = polyline as FrameworkElement;

            finalPoints = polyline.Points;

            // Also schedules ArrangeOverride, so the thumbs are placed again in the normal layout
            // pass.
            InvalidateArrange();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            for (int i = 0; i < polyThumbs.Count(); i++)
            {
                // Each thumb is a 10x10 square centred on its point; a point at (100, 40) gives a
                // rect spanning 95..105 horizontally and 35..45 vertically.
                polyThumbs[i].Arrange(new Rect(points[i].X - 5, points[i].Y - 5, 10, 10));
            }

            return finalSize;
        }

        protected void ArrangeThumb()
        {
            for (int i = 0; i < polyThumbs.Count(); i++)
            {
                polyThumbs[i].Arrange(new Rect(points[i].X - 5, points[i].Y - 5, 10, 10));
            }
        }

        /// <summary>
        /// Takes the slot by ref so the new Thumb is stored in the array; a slot that already holds
        /// a thumb is left untouched. FindResource throws if the style key is missing from
        /// application resources.
        /// </summary>
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            if (cornerThumb != null)
                return;

            cornerThumb = new Thumb();

            cornerThumb.Cursor = customizedCursor;

            Style resizeThumbStyle = Application.Current.FindResource("Control_Style_IncludeThumb") as Style;
            cornerThumb.Style = resizeThumbStyle;

            visualChildren.Add(cornerThumb);
        }

        /// <summary>
        /// Rounds to the nearest multiple of 16 when the viewer is 960x540 and to the nearest
        /// multiple of 8 otherwise, with half-way values rounding up. For example, 23.7 becomes int
        /// 23, (23 + 8) / 16 = 1, giving 16, while 24 gives (24 + 8) / 16 = 2, giving 32. The cast
        /// drops the fraction first, and integer division truncates toward zero, so small negative
        /// values land on 0.
        /// </summary>
        private void PosToBlock(ref double pt)
        {
            int intBlock = 0;

            if (960 == viewerWidth &&
                540 == viewerHeight)
            {
                intBlock = ((int)pt + 8) / 16;
                pt = (intBlock * 16);
            }
            else
            {
                intBlock = ((int)pt + 4) / 8;
                pt = (intBlock * 8);
            }
        }

        /// <summary>
        /// Exposes the thumbs in visualChildren as this adorner's visual children, which is how WPF
        /// renders and hit-tests them.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return visualChildren.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }
    }
}
