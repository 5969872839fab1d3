/*
 * Puts a draggable handle on each vertex of a Polygon hosted on a Canvas so its corners can be
 * moved one at a time. The constructor builds a thumb for every point except the last, which is
 * kept equal to the first, and wires each thumb to PolygonAdorner_DragDelta and then to the
 * caller's drag handlers. On a drag, the handler finds which thumb moved, MovingAdorned shifts
 * that vertex, snaps it to a grid and clamps it inside the viewer size, and the thumbs are
 * rearranged over the new points. The grid is 8 units when the viewer is exactly 640 by 480 and 4
 * otherwise.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using Selnevel.SXGATools.Intelligent;


namespace Selnevel.SXGATools.Intelligent
{
    public class PolyResize : Adorner
    {
        /// <summary>
        /// Thumb i sits on point i. The array has one slot per point, but the last slot stays null
        /// because the constructor and both arrange loops stop one short.
        /// </summary>
        Thumb[] _polyThumbs;
        PointCollection _points;
        private VisualCollection _visualChildren;
        private Polygon _nPolygon = new Polygon();
        private Polygon _myPolygon = new Polygon();
        PointCollection _OldPointCollection;
        Point _OldLeftTop;
        /// <summary>
        /// _initialPoints is captured only on the first MovingAdorned call, guarded by
        /// _polygonFlag, so it keeps the shape from before the first drag. _finalPoints is
        /// reassigned to the polygon's points after every move.
        /// </summary>
        PointCollection _initialPoints = new PointCollection();
        PointCollection _finalPoints = new PointCollection();
        Point _polygonPoint;
        int _polygonFlag;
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
        /// <summary>
        /// The constructor overwrites these defaults, and PosToBlock compares them exactly with 640
        /// and 480 to choose the grid.
        /// </summary>
        public double viewerWidth = 640.0;
        public double viewerHeight = 480.0;

        public PolyResize(UIElement adornedElement,
            DragStartedEventHandler dragStarted,
            DragDeltaEventHandler dragDelta,
            DragCompletedEventHandler dragCompleted,
            double width,
            double height)
            : base(adornedElement)
        {
            _visualChildren = new VisualCollection(this);
            _nPolygon = (Polygon)adornedElement;
            _points = _nPolygon.Points;
            _polyThumbs = new Thumb[_nPolygon.Points.Count];
            // Stops before the last point: MovingAdorned copies point 0 into the last slot, so
            // that point follows the first handle instead of having its own.
            for (int i = 0; i < _nPolygon.Points.Count - 1; i++)
            {
                BuildAdornerCorner(ref _polyThumbs[i], Cursors.Arrow);
                // Registered ahead of the caller's dragDelta, so the vertex has already moved when
                // the caller's handler runs.
                _polyThumbs[i].DragDelta += new DragDeltaEventHandler(PolygonAdorner_DragDelta);
                _polyThumbs[i].DragDelta += new DragDeltaEventHandler(dragDelta);
                _polyThumbs[i].DragStarted += new DragStartedEventHandler(dragStarted);
                _polyThumbs[i].DragCompleted += new DragCompletedEventHandler(dragCompleted);
            }
            this.viewerWidth = width;
            this.viewerHeight = height;
        }
        private void PolygonAdorner_DragStarted(object sender, DragStartedEventArgs e)
        {
            FrameworkElement adornedElement = (object)AdornedElement as FrameworkElement;
            Polygon NPoly = (Polygon)adornedElement;
            this._OldPointCollection = NPoly.Points.Clone();
            this._OldLeftTop.X = Canvas.GetLeft(adornedElement);
            this._OldLeftTop.Y = Canvas.GetTop(adornedElement);
        }
        private void PolygonAdorner_DragDelta(object sender, DragDeltaEventArgs args)
        {
            int polygonPoint = 0;
            Thumb resizeThumb = sender as Thumb;
            // Uses the same bound as the constructor. If sender matches no thumb, polygonPoint
            // stays 0 and the first vertex is moved.
            for (int i = 0; i < _points.Count - 1; i++)
            {
                if (_polyThumbs[i].Equals(resizeThumb))
                {
                    polygonPoint = i;
                    break;
                }
            }
            MovingAdorned(polygonPoint, args);
            ArrangeThumb();
        }
        private void MovingAdorned(int ppt, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = (object)AdornedElement as FrameworkElement;
            Polygon NPoly = (Polygon)adornedElement;
            Panel parentPanel = (System.Windows.Controls.Canvas)adornedElement.Parent;
            if (adornedElement == null)
                return;

            Panel desiredPanel = adornedElement.Parent as Panel;

            this._myPolygon = (Polygon)adornedElement;
            if (this._polygonFlag == 0)
            {
                this._polygonFlag = 1;
                this._initialPoints = this._myPolygon.Points.Clone();
            }
            _nPolygon = (Polygon)adornedElement;
            // Point is a struct, so this is a copy, and the edits below only take effect once it
            // is written back into the collection.
            _polygonPoint = _nPolygon.Points[ppt];
            _polygonPoint.X += args.HorizontalChange;
            double tmpPos; tmpPos = _polygonPoint.X;
            // Snapping comes before clamping, so the viewer edge always wins. On the 8 grid, X
            // 13.7 becomes (13 + 4) / 8 * 8 = 16, and any value past ViewerWidth is then cut to
            // ViewerWidth.
            PosToBlock(ref tmpPos); _polygonPoint.X = tmpPos;
            if (_polygonPoint.X < 0.00)
            {
                _polygonPoint.X = 0.00;
            }
            if (_polygonPoint.X > this.ViewerWidth)
            {
                _polygonPoint.X = this.ViewerWidth;
            }
            _polygonPoint.Y += args.VerticalChange;
            tmpPos = _polygonPoint.Y;
            PosToBlock(ref tmpPos); _polygonPoint.Y = tmpPos;
            if (_polygonPoint.Y > this.ViewerHeight)
            {
                _polygonPoint.Y = this.ViewerHeight;
            }
            if (_polygonPoint.Y < 0.00)
            {
                _polygonPoint.Y = 0.00;
            }

            _nPolygon.Points[ppt] = _polygonPoint;
            // Keeps the closing point equal to the first, so the outline stays closed when vertex
            // 0 moves.
            if (ppt == 0)
            {
                _nPolygon.Points[_nPolygon.Points.Count - 1] = _polygonPoint;
            }
            adornedElement = _nPolygon;
            this._finalPoints = _nPolygon.Points;

            this.InvalidateArrange();
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            for (int i = 0; i < _polyThumbs.Count() - 1; i++)
            {
                // A 10 by 10 box centred on the vertex, so the middle of the handle sits on the
                // point.
                _polyThumbs[i].Arrange(new Rect(_points[i].X - 5, _points[i].Y - 5, 10, 10));
            }
            return finalSize;
        }
        protected void ArrangeThumb()
        {
            for (int i = 0; i < _polyThumbs.Count() - 1; i++)
            {
                _polyThumbs[i].Arrange(new Rect(_points[i].X - 5, _points[i].Y - 5, 10, 10));
            }
        }
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            if (cornerThumb != null)
            {
                return;
            }
            cornerThumb = new Thumb();
            cornerThumb.Cursor = customizedCursor;
            // FindResource throws if the key is missing from the application resources, so this
            // style must exist before the adorner is built.
            Style resizeThumbStyle = (Style)(Application.Current.FindResource("Control_Style_IncludeThumb"));
            cornerThumb.Style = resizeThumbStyle;
            this._visualChildren.Add(cornerThumb);
        }
        /// <summary>
        /// Truncates to int, then rounds to the nearest grid line: 8 for a 640 by 480 viewer, else
        /// 4. On the 4 grid, 7 gives (7 + 2) / 4 * 4 = 8 and 5 gives 4. Integer division truncates
        /// toward zero, so small negatives such as -3 become 0.
        /// </summary>
        private void PosToBlock(ref double pt)
        {
            int tmp = 0;

            if((this.viewerWidth == 640.0) && (this.viewerHeight ==  480.0))
            {
                tmp = ((int)pt + 4) / 8;
                pt = tmp * 8;
            }
            else
            {
                tmp = ((int)pt + 2) / 4;
                pt = tmp * 4;
            }
        }
        /// <summary>
        /// The thumbs must be reported as visual children here, or they are neither drawn nor
        /// hit-tested.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return _visualChildren.Count;
            }
        }
        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }
    }
}
