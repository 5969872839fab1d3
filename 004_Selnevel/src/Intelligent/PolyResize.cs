#region Include Directories
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media;
using Selnevel.Intelligent.Model;
using Selnevel.Intelligent.Util;

#endregion

namespace Selnevel.Intelligent
{
    /// <summary>
    /// Class PolyResize.
    /// Implements the <see cref="Selnevel.Intelligent.IntelligentAdorner" />
    /// </summary>
    /// <seealso cref="Selnevel.Intelligent.IntelligentAdorner" />
    /// <history>This applet creates the Polygon Adornment of the manual-rotation object for resizing.</history>
    public class PolyResize : IntelligentAdorner
    {
        #region Attributes and Properties

        /// <summary>
        /// polythumbs
        /// </summary>
        private Thumb[] _polyThumbs;

        /// <summary>
        /// The visual children
        /// </summary>
        private VisualCollection _visualChildren;

        /// <summary>
        /// The new polygon
        /// </summary>
        private Polygon _nPolygon = new Polygon();

        /// <summary>
        /// The my polygon
        /// </summary>
        private Polygon _myPolygon = new Polygon();

        /// <summary>
        /// The initial points
        /// </summary>
        private PointCollection _initialPoints = new PointCollection();

        /// <summary>
        /// The final points
        /// </summary>
        private PointCollection _finalPoints = new PointCollection();

        /// <summary>
        /// The points
        /// </summary>
        private PointCollection _points;

        /// <summary>
        /// The polygon flag
        /// </summary>
        private int _polygonFlag;

        /// <summary>
        /// The old point collection
        /// </summary>
        private PointCollection _OldPointCollection;

        /// <summary>
        /// The old left top
        /// </summary>
        private Point _OldLeftTop;

        /// <summary>
        /// The polygon point
        /// </summary>
        private Point _polygonPoint;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PolyResize" /> class.
        /// </summary>
        /// <param name="adornedElement">The adorned element.</param>
        /// <param name="dragStarted">The drag started.</param>
        /// <param name="dragDelta">The drag delta.</param>
        /// <param name="dragCompleted">The drag completed.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="viewerXMin">The viewer x minimum.</param>
        /// <param name="viewerXMax">The viewer x maximum.</param>
        /// <param name="correctHorizontalPosDelegate">The correct horizontal pos delegate.</param>
        /// <param name="getCorrectValueForVGADelegate">The get correct value for VGA delegate.</param>
        public PolyResize(UIElement adornedElement,
            DragStartedEventHandler dragStarted, DragDeltaEventHandler dragDelta, DragCompletedEventHandler dragCompleted,
            double width, double height, double viewerXMin, double viewerXMax,
            Func<double, double> correctHorizontalPosDelegate, Func<double> getCorrectValueForVGADelegate)
            : base(adornedElement, dragStarted, dragDelta, dragCompleted, width, height, viewerXMin, viewerXMax, correctHorizontalPosDelegate, getCorrectValueForVGADelegate)
        {
            // Thumbs are children of this adorner's own visual collection, so they render and
            // hit-test only through VisualChildrenCount and GetVisualChild below.
            _visualChildren = new VisualCollection(this);

            // The adorned element must be a Polygon; any other element type throws here. _points
            // then aliases the live Points collection, so edits made through the polygon show up
            // in ArrangeOverride.
            _nPolygon = (Polygon)adornedElement;
            _points = _nPolygon.Points;
            // The array has one slot per point, but the loop below fills all but the last, so the
            // final slot stays null.
            _polyThumbs = new Thumb[_nPolygon.Points.Count];

            // The last point is treated as a copy of the first and gets no thumb. With five
            // points, for example, only thumbs 0 to 3 are created and point 4 follows point 0.
            for (int i = 0; i < _nPolygon.Points.Count - 1; i++)
            {
                BuildAdornerCorner(ref _polyThumbs[i], Cursors.Arrow);
                _polyThumbs[i].DragDelta += new DragDeltaEventHandler(PolygonAdorner_DragDelta);
                // The caller's handler is added after this class's own handler, so it runs after
                // the point has already been moved and snapped.
                _polyThumbs[i].DragDelta += dragDeltaEventHandler;
                _polyThumbs[i].DragStarted += dragStartedEventHandler;
                _polyThumbs[i].DragCompleted += dragCompletedEventHandler;
            }
        }

        /// <summary>
        /// Removes the event handler.
        /// </summary>
        public override void RemoveEventHandler()
        {
            // This loop has to use the same bound as the constructor; reaching the last slot would
            // dereference the null thumb.
            for (int i = 0; i < _nPolygon.Points.Count - 1; i++)
            {
                _polyThumbs[i].DragDelta -= new DragDeltaEventHandler(PolygonAdorner_DragDelta);
                _polyThumbs[i].DragDelta -= dragDeltaEventHandler;
                _polyThumbs[i].DragStarted -= dragStartedEventHandler;
            }
        }

        #endregion


        #region EventHandlers

        /// <summary>
        /// Polygons the adorner_ drag started.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragStartedEventArgs"/> instance containing the event data.</param>
        private void PolygonAdorner_DragStarted(object sender, DragStartedEventArgs e)
        {
            FrameworkElement element = AdornedElement as FrameworkElement;
            System.Windows.Shapes.Polygon element2 = (System.Windows.Shapes.Polygon)element;
            // Points are cloned so that the snapshot is not changed by later drags, which write
            // into the live collection.
            _OldPointCollection = element2.Points.Clone();
            _OldLeftTop.X = Canvas.GetLeft(element);
            _OldLeftTop.Y = Canvas.GetTop(element);
        }

        /// <summary>
        /// Polygons the adorner_ drag delta.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        /// <history>This method passes selected object and its point to MovingAdorned,
        /// the passed topleftpoint indicates the first array object.
        /// </history>
        private void PolygonAdorner_DragDelta(object sender, DragDeltaEventArgs args)
        {
            int point = 0;
            var thumb = sender as Thumb;
            // If no thumb matches, point stays 0 and the drag moves the first vertex.
            for (int i = 0; i < _points.Count - 1; i++)
            {
                if (_polyThumbs[i].Equals(thumb))
                {
                    point = i;
                    break;
                }
            }

            MovingAdorned(point, args);
            ArrangeThumb();
        }

        /// <summary>
        /// Moves the adorned element
        /// </summary>
        /// <param name="ppt">The PPT.</param>
        /// <param name="args">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        /// <history>This method responsibles to proceed/move the selected rectangle polygon object.
        /// </history>
        private void MovingAdorned(int ppt, DragDeltaEventArgs args)
        {
            var element = AdornedElement as FrameworkElement;
            var canvas = (Canvas)element.Parent;

            if (element == null)
                return;
            var parentWorkSpace = element.Parent;
            // First Initil Point.
            _myPolygon = (Polygon)element;
            // The initial points are captured only once for the life of this adorner, on the first
            // delta, and not on each drag.
            if (_polygonFlag == 0)
            {
                _polygonFlag = 1;
                _initialPoints = _myPolygon.Points.Clone();
            }

            _nPolygon = (Polygon)element;
            //Get selected point.
            _polygonPoint = _nPolygon.Points[ppt];

            //Delta is the vector movement of the cursor in the coordinate system.It has HorizontalChange and VerticalChange.
            _polygonPoint.X = _polygonPoint.X + args.HorizontalChange;
            // Order matters: the VGA offset is added before snapping, and the horizontal
            // correction is added after it, so the correction's result is not itself snapped to
            // the grid.
            double shape = _polygonPoint.X;

            if (this.getCorrectValueForVGADelegate != null)
            {
                shape += this.getCorrectValueForVGADelegate();
            }

            PosToBlock(ref shape);

            if (correctHorizontalPosDelegate != null)
            {
                shape += this.correctHorizontalPosDelegate(shape);
            }

            _polygonPoint.X = shape;

            // The X clamp comes last so that the corrections cannot push a vertex outside
            // viewerXMin..viewerXMax.
            if (_polygonPoint.X < viewerXMin)
            {
                _polygonPoint.X = viewerXMin;
            }

            if (_polygonPoint.X > viewerXMax)
            {
                _polygonPoint.X = viewerXMax;
            }

            // The vertical offset takes the grid snap but neither correction delegate, and is then
            // clamped to 0..ViewerHeight.
            _polygonPoint.Y = _polygonPoint.Y + args.VerticalChange;
            shape = _polygonPoint.Y;
            PosToBlock(ref shape);
            _polygonPoint.Y = shape;

            if (_polygonPoint.Y > this.ViewerHeight)
            {
                _polygonPoint.Y = this.ViewerHeight;
            }
            if (_polygonPoint.Y < 0)
            {
                _polygonPoint.Y = 0;
            }
            _nPolygon.Points[ppt] = _polygonPoint;

            // The first and last points must stay equal, because the last point has no thumb of
            // its own and has to follow vertex 0.
            if (ppt == 0)
            {
                // Array list last item = first selection.
                _nPolygon.Points[_nPolygon.Points.Count - 1] = _polygonPoint;
            }

            element = _nPolygon;

            _finalPoints = _nPolygon.Points;

            this.InvalidateArrange();
        }
        #endregion

        #region Core


        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement" /> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {

            // Each thumb is a 10x10 box centred on its vertex, for example a point at (100,50)
            // gives Rect(95,45,10,10). The last point is skipped because it has no thumb.
            for (int i = 0; i < _polyThumbs.Count() - 1; i++)
            {
                _polyThumbs[i].Arrange(new Rect(_points[i].X - 5, _points[i].Y - 5, 10, 10));
            }
            return finalSize;
        }

        /// <summary>
        /// Arranges the thumb.
        /// </summary>
        protected void ArrangeThumb()
        {
            // This repeats the ArrangeOverride placement so the thumbs track the cursor during a
            // drag without waiting for a layout pass.
            for (int i = 0; i < _polyThumbs.Count() - 1; i++)
            {
                _polyThumbs[i].Arrange(new Rect(_points[i].X - 5, _points[i].Y - 5, 10, 10));
            }
        }

        /// <summary>
        /// Builds the adorner corner.
        /// </summary>
        /// <param name="cornerThumb">The corner thumb.</param>
        /// <param name="customizedCursor">The customized cursor.</param>
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            // A thumb that already exists is left alone, so each slot is only ever styled and
            // added once.
            if (cornerThumb != null)
                return;

            cornerThumb = new Thumb();
            cornerThumb.Cursor = customizedCursor;

            // FindResource throws if the style key is missing, and the exception is not caught
            // here.
            Style customizedThumbStyle = (Style)Application.Current.FindResource("Control_Style_IncludeThumb");
            cornerThumb.Style = customizedThumbStyle;
            _visualChildren.Add(cornerThumb);
        }
        #endregion

        #region ChildrenHandling
        /// <summary>
        /// Positions to block.
        /// </summary>
        /// <param name="pt">Resize Amount</param>
        /// <history>Base on Viewer Size - Remake PosToBlock Method</history>
        private void PosToBlock(ref double pt)
        {
            int div = 0;
            // At 960x540 positions snap to the nearest multiple of 16; at any other size they snap
            // to multiples of 8. For example 23 becomes 16 and 25 becomes 32 on the 16-grid. The
            // int cast truncates toward zero, so negative values round differently.
            if (960 == viewerWidth && 540 == viewerHeight)
            {
                div = (((int)pt + 8) / 16);
                pt = div * 16;
            }
            else
            {
                div = (((int)pt + 4) / 8);
                pt = div * 8;
            }
        }

        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }
        #endregion
    }
}
