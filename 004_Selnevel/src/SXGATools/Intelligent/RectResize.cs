/*
 * Lets an element placed on a Canvas be resized by four corner thumbs while keeping it inside a
 * viewer rectangle of ViewerWidth by ViewerHeight. Each corner's DragDelta handler works one axis
 * at a time. It computes the new size from the drag, raises it to a minimum, and snaps it with
 * PosToBlock. It then either keeps the opposite edge fixed by moving Canvas.Left or Canvas.Top, or
 * cuts the size at the viewer edge. The handlers update the public Left and Top fields and their
 * own corner point for the caller to read. The grid and the minimum are 8 when the viewer is
 * exactly 640 by 480 and 4 otherwise.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace Selnevel.SXGATools.Intelligent
{
    public class RectResize : Adorner
    {
        /// <summary>
        /// One thumb per corner, created once in the constructor and added to visualChildren.
        /// </summary>
        Thumb topLeft, topRight, bottomLeft, bottomRight;
        private VisualCollection visualChildren;
        /// <summary>
        /// Last known Canvas position of the adorned element, set in the constructor and rewritten
        /// by every handler.
        /// </summary>
        public double Left, Top;
        /// <summary>
        /// Each corner point is written only by its own corner's handler, so the other three can
        /// still hold values from earlier drags.
        /// </summary>
        public Point TopLeft = new Point();
        public Point TopRight = new Point();
        public Point BottomLeft = new Point();
        public Point BottomRight = new Point();
        public UIElement _adornedElement;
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
        /// The constructor replaces these defaults with its width and height, and PosToBlock and
        /// the handlers compare them exactly with 640 and 480.
        /// </summary>
        public double viewerWidth = 640.0;
        public double viewerHeight = 480.0;

        public RectResize(UIElement adornedElement,
            DragStartedEventHandler dragStarted,
            DragDeltaEventHandler dragDelta,
            DragCompletedEventHandler dragCompleted,
            double width,
            double height)
            : base(adornedElement)
        {
            visualChildren = new VisualCollection(this);
            _adornedElement = adornedElement;

            BuildAdornerCorner(ref topLeft, Cursors.Arrow);
            BuildAdornerCorner(ref topRight, Cursors.Arrow);
            BuildAdornerCorner(ref bottomRight, Cursors.Arrow);
            BuildAdornerCorner(ref bottomLeft, Cursors.Arrow);

            // The internal resize handlers are added before the caller's dragDelta handlers below,
            // so the caller sees the element already resized.
            bottomLeft.DragDelta += new DragDeltaEventHandler(HandleBottomLeft);
            bottomRight.DragDelta += new DragDeltaEventHandler(HandleBottomRight);
            topLeft.DragDelta += new DragDeltaEventHandler(HandleTopLeft);
            topRight.DragDelta += new DragDeltaEventHandler(HandleTopRight);

            bottomLeft.DragStarted += new DragStartedEventHandler(dragStarted);
            bottomRight.DragStarted += new DragStartedEventHandler(dragStarted);
            topLeft.DragStarted += new DragStartedEventHandler(dragStarted);
            topRight.DragStarted += new DragStartedEventHandler(dragStarted);

            bottomLeft.DragCompleted += new DragCompletedEventHandler(dragCompleted);
            bottomRight.DragCompleted += new DragCompletedEventHandler(dragCompleted);
            topLeft.DragCompleted += new DragCompletedEventHandler(dragCompleted);
            topRight.DragCompleted += new DragCompletedEventHandler(dragCompleted);

            bottomLeft.DragDelta += new DragDeltaEventHandler(dragDelta);
            bottomRight.DragDelta += new DragDeltaEventHandler(dragDelta);
            topLeft.DragDelta += new DragDeltaEventHandler(dragDelta);
            topRight.DragDelta += new DragDeltaEventHandler(dragDelta);

            this.viewerWidth = width;
            this.viewerHeight = height;

            // Canvas.GetLeft and GetTop return NaN when the attached value is unset, so in that
            // case Left and Top stay NaN until a handler runs.
            Left = Canvas.GetLeft(adornedElement);
            Top = Canvas.GetTop(adornedElement);
        }

        private void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;
            Panel parentPanel = adornedElement.Parent as Panel;

            // Dragging right grows the width. On the 8 grid, width 32 plus a change of 20 gives
            // 52, which snaps to 56. With Canvas.Left at 600 that reaches 656, past 640, so the
            // width is cut to 40 and the left edge stays at 600.
            double selectValue = adornedElement.Width + args.HorizontalChange;
            if((this.viewerWidth == 640.0) && (this.viewerHeight ==  480.0))
            {
            	// The minimum is applied before snapping, and both minimums already lie on their
            	// grid, so the size never drops below one grid step.
            	if (selectValue < 8.00)
            	{
            	    selectValue = 8.00;
            	}
            }
            else
            {
            	if (selectValue < 4.00)
            	{
            	    selectValue = 4.00;
            	}
            }
            PosToBlock(ref selectValue);
            double selectPoint = Canvas.GetLeft(adornedElement);
            Left = selectPoint;
            if (selectPoint + selectValue > this.ViewerWidth)
            {
                // Setting Canvas.Left to ViewerWidth minus the new width gives back the same left
                // value, so only the width changes here.
                adornedElement.Width = this.ViewerWidth - selectPoint;
                adornedElement.SetValue(Canvas.LeftProperty, this.ViewerWidth - adornedElement.Width);
                Left = this.ViewerWidth - adornedElement.Width;
            }
            else
            {
                adornedElement.Width = selectValue;
            }
            BottomRight.X = (Left + adornedElement.Width);

            // The vertical pass reads Height, which the horizontal pass leaves untouched, so the
            // two axes are handled independently.
            selectValue = adornedElement.Height + args.VerticalChange;
            if((this.viewerWidth == 640.0) && (this.viewerHeight ==  480.0))
            {
            	if (selectValue < 8.00)
            	{
            	    selectValue = 8.00;
            	}
            }
            else
            {
            	if (selectValue < 4.00)
            	{
            	    selectValue = 4.00;
            	}
            }
            PosToBlock(ref selectValue);
            selectPoint = Canvas.GetTop(adornedElement);
            Top = selectPoint;
            if (selectPoint + selectValue > this.ViewerHeight)
            {
                adornedElement.Height = this.ViewerHeight - selectPoint;
                adornedElement.SetValue(Canvas.TopProperty, this.ViewerHeight - adornedElement.Height);
                Top = this.ViewerHeight - adornedElement.Height;
            }
            else
            {
                adornedElement.Height = selectValue;
            }
            BottomRight.Y = (Top + adornedElement.Height);
        }

        private void HandleTopRight(object sender, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;
            Panel parentPanel = adornedElement.Parent as Panel;

            double oldHeight = adornedElement.Height;
            // Dragging the top edge up gives a negative VerticalChange, which grows the height.
            double selectValue = adornedElement.Height - args.VerticalChange;
            if((this.viewerWidth == 640.0) && (this.viewerHeight ==  480.0))
            {
            	if (selectValue < 8.00)
            	{
            	    selectValue = 8.00;
            	}
            }
            else
            {
            	if (selectValue < 4.00)
            	{
            	    selectValue = 4.00;
            	}
            }
            PosToBlock(ref selectValue);
            double selectPoint = Canvas.GetTop(adornedElement);
            // The bottom edge is Top plus the old height. The height set in the next branch
            // depends on it.
            double selectPointBottom = selectPoint + oldHeight;
            // The new top is the old top moved up by the growth, which keeps the bottom edge
            // fixed. Take top 16, height 40 and a change of -30: that gives 70, which snaps to 72.
            // The top would then be 16 - 32 = -16, so it is pinned at 0 and the height becomes 56.
            if ((selectPoint - (selectValue - oldHeight)) < 0.00)
            {
                // ViewerHeight minus (ViewerHeight minus the bottom edge) is the bottom edge
                // itself, so the height spans from 0 to the unchanged bottom.
                adornedElement.Height = this.ViewerHeight - (this.ViewerHeight - selectPointBottom);
                adornedElement.SetValue(Canvas.TopProperty, 0.00);
                Top = 0.00;
            }
            else
            {
                adornedElement.Height = selectValue;
                adornedElement.SetValue(Canvas.TopProperty, selectPoint - (selectValue - oldHeight));
                Top = selectPoint - (selectValue - oldHeight);
            }
            TopRight.Y = Top;

            // Width is handled as in HandleBottomRight: it grows to the right and is cut at the
            // viewer's right edge.
            selectValue = adornedElement.Width + args.HorizontalChange;
            if((this.viewerWidth == 640.0) && (this.viewerHeight ==  480.0))
            {
            	if (selectValue < 8.00)
            	{
            	    selectValue = 8.00;
            	}
            }
            else
            {
            	if (selectValue < 4.00)
            	{
            	    selectValue = 4.00;
            	}
            }
            PosToBlock(ref selectValue);
            selectPoint = Canvas.GetLeft(adornedElement);
            Left = selectPoint;
            if (selectPoint + selectValue > this.ViewerWidth)
            {
                adornedElement.Width = this.ViewerWidth - selectPoint;
                adornedElement.SetValue(Canvas.LeftProperty, this.ViewerWidth - adornedElement.Width);
                Left = this.ViewerWidth - adornedElement.Width;
            }
            else
            {
                adornedElement.Width = selectValue;
            }
            TopRight.X = (Left + adornedElement.Width);
        }

        private void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            double oldWidth = adornedElement.Width;
            // Dragging left gives a negative HorizontalChange and a wider element, and the left
            // edge then moves by the growth so the right edge stays put. A positive change shrinks
            // the element and moves the left edge right by the lost width.
            double selectValue = adornedElement.Width - args.HorizontalChange;
            if((this.viewerWidth == 640.0) && (this.viewerHeight ==  480.0))
            {
            	if (selectValue < 8.00)
            	{
            	    selectValue = 8.00;
            	}
            }
            else
            {
            	if (selectValue < 4.00)
            	{
            	    selectValue = 4.00;
            	}
            }
            PosToBlock(ref selectValue);
            double selectPoint = Canvas.GetLeft(adornedElement);
            // The right edge is Left plus the old width. The width set when pinning to 0 comes
            // from it.
            double selectPointRight = selectPoint + oldWidth;
            // On the 4 grid, take left 10, width 20 and a change of -16: that gives 36. The left
            // would then be 10 - 16 = -6, so it is pinned at 0 and the width becomes the right
            // edge, 30.
            if ((selectPoint - (selectValue - oldWidth)) < 0.00)
            {
                adornedElement.Width = this.ViewerWidth - (this.ViewerWidth - selectPointRight);
                adornedElement.SetValue(Canvas.LeftProperty, 0.00);
                Left = 0.00;
            }
            else
            {
                adornedElement.Width = selectValue;
                adornedElement.SetValue(Canvas.LeftProperty, selectPoint - (selectValue - oldWidth));
                Left = selectPoint - (selectValue - oldWidth);
            }
            TopLeft.X = Left;

            // tmp keeps the height from before this pass, because Height is reassigned below and
            // the top shift needs the old value.
            double tmp = adornedElement.Height;
            selectValue = adornedElement.Height - args.VerticalChange;
            if((this.viewerWidth == 640.0) && (this.viewerHeight ==  480.0))
            {
            	if (selectValue < 8.00)
            	{
            	    selectValue = 8.00;
            	}
            }
            else
            {
            	if (selectValue < 4.00)
            	{
            	    selectValue = 4.00;
            	}
            }
            PosToBlock(ref selectValue);
            selectPoint = Canvas.GetTop(adornedElement);
            // selectPointRight is reused here for the bottom edge: top plus the old height tmp.
            selectPointRight = selectPoint + tmp;
            if ((selectPoint - (selectValue - tmp)) < 0.00)
            {
                adornedElement.Height = this.ViewerHeight - (this.ViewerHeight - selectPointRight);
                adornedElement.SetValue(Canvas.TopProperty, 0.00);
                Top = 0.00;
            }
            else
            {
                adornedElement.Height = selectValue;
                adornedElement.SetValue(Canvas.TopProperty, selectPoint - (selectValue - tmp));
                Top = selectPoint - (selectValue - tmp);
            }
            TopLeft.Y = Top;
        }

        private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            double oldWidth = adornedElement.Width;
            // The horizontal pass matches HandleTopLeft: the left edge moves and the right edge
            // stays.
            double selectValue = adornedElement.Width - args.HorizontalChange;
            if((this.viewerWidth == 640.0) && (this.viewerHeight ==  480.0))
            {
            	if (selectValue < 8.00)
            	{
            	    selectValue = 8.00;
            	}
            }
            else
            {
            	if (selectValue < 4.00)
            	{
            	    selectValue = 4.00;
            	}
            }
            PosToBlock(ref selectValue);
            double selectPoint = Canvas.GetLeft(adornedElement);
            double selectPointRight = selectPoint + oldWidth;
            if ((selectPoint - (selectValue - oldWidth)) < 0.00)
            {
                adornedElement.Width = this.ViewerWidth - (this.ViewerWidth - selectPointRight);
                adornedElement.SetValue(Canvas.LeftProperty, 0.00);
                Left = 0.00;
            }
            else
            {
                adornedElement.Width = selectValue;
                adornedElement.SetValue(Canvas.LeftProperty, selectPoint - (selectValue - oldWidth));
                Left = selectPoint - (selectValue - oldWidth);
            }
            BottomLeft.X = Left;

            // The vertical pass grows downward as in HandleBottomRight.
            double selectHeight = adornedElement.Height + args.VerticalChange;
            if((this.viewerWidth == 640.0) && (this.viewerHeight ==  480.0))
            {
            	if (selectHeight < 8.00)
            	{
            	    selectHeight = 8.00;
            	}
            }
            else
            {
            	if (selectHeight < 4.00)
            	{
            	    selectHeight = 4.00;
            	}
            }
            PosToBlock(ref selectHeight);
            // Cuts the height to the full viewer height before the position test below.
            if (selectHeight > this.ViewerHeight)
            {
                selectHeight = this.ViewerHeight;
            }
            selectPoint = Canvas.GetTop(adornedElement);
            Top = selectPoint;
            if (selectPoint + selectHeight > this.ViewerHeight)
            {
                adornedElement.Height = this.ViewerHeight - selectPoint;
                adornedElement.SetValue(Canvas.TopProperty, this.ViewerHeight - adornedElement.Height);
                Top = this.ViewerHeight - adornedElement.Height;
            }
            else
            {
                adornedElement.Height = selectHeight;
            }
            BottomLeft.Y = Top + adornedElement.Height;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Thumbs are centred on the adorned element's corners at (0,0), (width,0), (0,height)
            // and (width,height) in adorner coordinates, using the element's desired size.
            double desiredWidth = AdornedElement.DesiredSize.Width;
            double desiredHeight = AdornedElement.DesiredSize.Height;
            double cornerWidth = this.DesiredSize.Width;
            double cornerHeight = this.DesiredSize.Height;
            // The thumb size comes from the adorner's own desired size snapped to the grid, and
            // any result of 8 or less becomes 10. For example, 6 snaps to 8 on the 8 grid and is
            // raised to 10, while a larger snapped value is used as it is.
            PosToBlock(ref cornerWidth); if (cornerWidth <= 8.00) { cornerWidth = 8.00 + 2; }
            PosToBlock(ref cornerHeight); if (cornerHeight <= 8.00) { cornerHeight = 8.00 + 2; }

            topLeft.Arrange(new Rect(-cornerWidth / 2, -cornerHeight / 2, cornerWidth, cornerHeight));
            topRight.Arrange(new Rect(desiredWidth - cornerWidth / 2, -cornerHeight / 2, cornerWidth, cornerHeight));
            bottomLeft.Arrange(new Rect(-cornerWidth / 2, desiredHeight - cornerHeight / 2, cornerWidth, cornerHeight));
            bottomRight.Arrange(new Rect(desiredWidth - cornerWidth / 2, desiredHeight - cornerHeight / 2, cornerWidth, cornerHeight));
            return finalSize;
        }

        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            if (cornerThumb != null) return;
            cornerThumb = new Thumb();

            // An exception from the style lookup is swallowed here, so the thumb keeps its default
            // look and construction goes on.
            try
            {
                Style resizeThumbStyle = (Style)(Application.Current.FindResource("Control_Style_IncludeThumb"));
                cornerThumb.Style = resizeThumbStyle;
            }
            catch { }

            cornerThumb.Cursor = customizedCursor;
            // Added to visualChildren so that VisualChildrenCount and GetVisualChild expose it for
            // drawing and input.
            this.visualChildren.Add(cornerThumb);
        }

        /// <summary>
        /// Same rounding as in PolyResize: truncate to int, then round to the nearest multiple of 8
        /// for a 640 by 480 viewer, or of 4 otherwise. For example, 52 on the 8 grid gives (52 + 4)
        /// / 8 * 8 = 56.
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
        /// Reports only the four thumbs; the adorned element is not one of this adorner's children.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return this.visualChildren.Count;
            }
        }
        protected override Visual GetVisualChild(int index)
        {
            return this.visualChildren[index];
        }
    }
}
