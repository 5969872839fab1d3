#region Include Directories
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media;
#endregion

/// <summary>
/// Declaration of namespace
/// </summary>
namespace Selnevel.Intelligent
{
    /// <summary>
    /// Class RectResize.
    /// Implements the <see cref="Selnevel.Intelligent.IntelligentAdorner" />
    /// </summary>
    /// <seealso cref="Selnevel.Intelligent.IntelligentAdorner" />
    public class RectResize : IntelligentAdorner
    {
        /// <summary>
        /// The top left thumb
        /// </summary>
        private Thumb topLeft;
        /// <summary>
        /// The top right thumb
        /// </summary>
        private Thumb topRight;
        /// <summary>
        /// The bottom left thumb
        /// </summary>
        private Thumb bottomLeft;
        /// <summary>
        /// The bottom right thumb
        /// </summary>
        private Thumb bottomRight;

        /// <summary>
        /// The left
        /// </summary>
        public double Left;
        /// <summary>
        /// The top
        /// </summary>
        public double Top;
        /// <summary>
        /// The top left
        /// </summary>
        public Point TopLeft = new Point();
        /// <summary>
        /// The top right
        /// </summary>
        public Point TopRight = new Point();
        /// <summary>
        /// The bottom left
        /// </summary>
        public Point BottomLeft = new Point();
        /// <summary>
        /// The bottom right
        /// </summary>
        public Point BottomRight = new Point();

        /// <summary>
        /// The visual children
        /// </summary>
        private VisualCollection visualChildren;

        /// <summary>
        /// Initializes a new instance of the <see cref="RectResize" /> class.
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
        public RectResize(UIElement adornedElement,
            DragStartedEventHandler dragStarted, DragDeltaEventHandler dragDelta, DragCompletedEventHandler dragCompleted,
            double width, double height, double viewerXMin, double viewerXMax,
            Func<double, double> correctHorizontalPosDelegate, Func<double> getCorrectValueForVGADelegate)
            : base(adornedElement, dragStarted, dragDelta, dragCompleted, width, height, viewerXMin, viewerXMax, correctHorizontalPosDelegate, getCorrectValueForVGADelegate)
        {
            // The creation order here fixes the visual child order: topLeft, topRight,
            // bottomRight, bottomLeft.
            visualChildren = new VisualCollection(this);

            BuildAdornerCorner(ref this.topLeft, Cursors.Arrow);
            BuildAdornerCorner(ref this.topRight, Cursors.Arrow);
            BuildAdornerCorner(ref this.bottomRight, Cursors.Arrow);
            BuildAdornerCorner(ref this.bottomLeft, Cursors.Arrow);
            this.bottomLeft.DragDelta += new DragDeltaEventHandler(this.HandleBottomLeft);
            this.bottomRight.DragDelta += new DragDeltaEventHandler(this.HandleBottomRight);
            this.topLeft.DragDelta += new DragDeltaEventHandler(this.HandleTopLeft);
            this.topRight.DragDelta += new DragDeltaEventHandler(this.HandleTopRight);
            this.bottomLeft.DragStarted += dragStartedEventHandler;
            this.bottomRight.DragStarted += dragStartedEventHandler;
            this.topLeft.DragStarted += dragStartedEventHandler;
            this.topRight.DragStarted += dragStartedEventHandler;
            this.bottomLeft.DragCompleted += dragCompletedEventHandler;
            this.bottomRight.DragCompleted += dragCompletedEventHandler;
            this.topLeft.DragCompleted += dragCompletedEventHandler;
            this.topRight.DragCompleted += dragCompletedEventHandler;
            this.bottomLeft.DragDelta += dragDeltaEventHandler;
            this.bottomRight.DragDelta += dragDeltaEventHandler;
            this.topLeft.DragDelta += dragDeltaEventHandler;
            this.topRight.DragDelta += dragDeltaEventHandler;
            // These values are read from attached Canvas properties. They are NaN if the element
            // was never placed with Canvas.Left and Canvas.Top.
            this.Left = Canvas.GetLeft(adornedElement);
            this.Top = Canvas.GetTop(adornedElement);
        }

        /// <summary>
        /// Removes the event handler.
        /// </summary>
        public override void RemoveEventHandler()
        {
            this.bottomLeft.DragDelta -= new DragDeltaEventHandler(this.HandleBottomLeft);
            this.bottomRight.DragDelta -= new DragDeltaEventHandler(this.HandleBottomRight);
            this.topLeft.DragDelta -= new DragDeltaEventHandler(this.HandleTopLeft);
            this.topRight.DragDelta -= new DragDeltaEventHandler(this.HandleTopRight);
            this.bottomLeft.DragStarted -= dragStartedEventHandler;
            this.bottomRight.DragStarted -= dragStartedEventHandler;
            this.topLeft.DragStarted -= dragStartedEventHandler;
            this.topRight.DragStarted -= dragStartedEventHandler;
            this.bottomLeft.DragDelta -= dragDeltaEventHandler;
            this.bottomRight.DragDelta -= dragDeltaEventHandler;
            this.topLeft.DragDelta -= dragDeltaEventHandler;
            this.topRight.DragDelta -= dragDeltaEventHandler;
        }

        // Event handler for HandleBottomRight DragDelta event. 
        /// <summary>
        /// Handles the bottom right.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        /// <history>Modify the code to change the behavior of bottom right and change behave radically</history>
        void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            // Ensure that the Width and Height are properly initialized after the resize.
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;
            
            if (adornedElement == null || hitThumb == null) return;
            CanvasWorkspace canvas = adornedElement.Parent as CanvasWorkspace;
            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.

            Double resizeValue = adornedElement.Width + args.HorizontalChange;
            // The minimum size is one grid step: 16 at 960x540 and 8 otherwise. This keeps a
            // snapped size from reaching 0.
            if (960 == viewerWidth && 540 == viewerHeight)
            {
                if (resizeValue < 16) { resizeValue = 16; }
            }
            else
            {
                if (resizeValue < 8) { resizeValue = 8; }
            }
            PosToBlock(ref resizeValue);

            Double left = Canvas.GetLeft(adornedElement);
            Left = left;
            // If the right edge would pass viewerXMax, the width is cut to fill up to the limit
            // and the left edge is kept.
            if (left + resizeValue > viewerXMax)
            {
                adornedElement.Width = viewerXMax - left;
                adornedElement.SetValue(Canvas.LeftProperty, viewerXMax - adornedElement.Width);
                Left = (viewerXMax - adornedElement.Width);
            }
            else
            {
                adornedElement.Width = resizeValue;
            }

            // The corner points are computed by hand, because the element's width and height
            // written above are not yet reflected by layout.
            BottomRight.X = Left + adornedElement.Width;

            resizeValue = adornedElement.Height + args.VerticalChange;
            if (960 == viewerWidth && 540 == viewerHeight)
            {
                if (resizeValue < 16) { resizeValue = 16; }
            }
            else
            {
                if (resizeValue < 8) { resizeValue = 8; }
            }
            PosToBlock(ref resizeValue);

            Double top = Canvas.GetTop(adornedElement);
            Top = top;
            // This applies the same rule vertically: the bottom edge is capped at ViewerHeight and
            // the top stays fixed.
            if (top + resizeValue > ViewerHeight)
            {
                adornedElement.Height = ViewerHeight - top;
                adornedElement.SetValue(Canvas.TopProperty, ViewerHeight - adornedElement.Height);
                Top = (ViewerHeight - adornedElement.Height);
            }
            else
            {
                adornedElement.Height = resizeValue;
            }

            BottomRight.Y = Top + adornedElement.Height;

            this.InvalidateArrange();
            ArrangeThumb();
        }

        // Event handler for HandleTopRight DragDelta event. 
        /// <summary>
        /// Handles the top right.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        /// <history>Modify the code to change the behavior of top right and change it radically</history>
        void HandleTopRight(object sender, DragDeltaEventArgs args)
        {
            // Ensure that the Width and Height are properly initialized after the resize.
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;
            
            if (adornedElement == null || hitThumb == null) return;
            CanvasWorkspace canvas = adornedElement.Parent as CanvasWorkspace;
            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.

            var height = adornedElement.Height;

            // Dragging the top edge down gives a positive VerticalChange, which shrinks the
            // height, because the bottom edge is the anchor.
            var ans = (adornedElement.Height - args.VerticalChange);
            if (960 == viewerWidth && 540 == viewerHeight)
            {
                if (ans < 16) { ans = 16; }
            }
            else
            {
                if (ans < 8) { ans = 8; }
            }
            PosToBlock(ref ans);
            // Canvas.GetBottom returns the attached Bottom property, not Top plus Height. It is
            // NaN unless Canvas.Bottom was set.
            CorrectHeight(Canvas.GetBottom(adornedElement), ref ans);
            var top = Canvas.GetTop(adornedElement);
            var bottom = Canvas.GetBottom(adornedElement);
            var copy = top;
            // The top moves by the change in height, so the bottom stays put. If that would go
            // above 0, the top is pinned to 0 instead.
            if (top - (ans - height) < 0)
            {
                // The expression simplifies to the value of bottom. Height is set from
                // Canvas.Bottom, which is NaN when that property was never set.
                adornedElement.Height = ViewerHeight - (ViewerHeight - bottom);
                adornedElement.SetValue(Canvas.TopProperty, Double.Parse("0"));
                Top = 0;
            }
            else
            {
                adornedElement.Height = ans;
                adornedElement.SetValue(Canvas.TopProperty, top - (ans - height));
                Top = top - (ans - height);
            }

            TopRight.Y = Top;

            var expandWidth = adornedElement.Width + args.HorizontalChange;
            if (960 == viewerWidth && 540 == viewerHeight)
            {
                if (expandWidth < 16) { expandWidth = 16; }
            }
            else
            {
                if (expandWidth < 8) { expandWidth = 8; }
            }
            PosToBlock(ref expandWidth);
            var left = Canvas.GetLeft(adornedElement);
            Left = left;
            if (left + expandWidth > viewerXMax)
            {
                adornedElement.Width = viewerXMax - left;
                adornedElement.SetValue(Canvas.LeftProperty, viewerXMax - adornedElement.Width);
                Left = (viewerXMax - adornedElement.Width);
            }
            else
            {
                adornedElement.Width = expandWidth;
            }

            TopRight.X = Left + adornedElement.Width;

            this.InvalidateArrange();
            ArrangeThumb();
        }

        // Event handler for TopLeft DragDelta event. 
        /// <summary>
        /// Handles the top left.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        /// <history>Modify the code to change the behavior of top left and change behave radically</history>
        void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
            // Ensure that the Width and Height are properly initialized after the resize.
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;
            
            if (adornedElement == null || hitThumb == null) return;
            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.

            var width = adornedElement.Width;

            // A negative HorizontalChange, a drag to the left, widens the rectangle while the
            // right edge stays fixed.
            var ans = (adornedElement.Width - args.HorizontalChange);
            if (960 == viewerWidth && 540 == viewerHeight)
            {
                if (ans < 16) { ans = 16; }
            }
            else
            {
                if (ans < 8) { ans = 8; }
            }
            PosToBlock(ref ans);
            var left = Canvas.GetLeft(adornedElement);
            var right = Canvas.GetRight(adornedElement);
            // If the left edge would pass viewerXMin, it is pinned there. Width then simplifies to
            // right minus viewerXMin, with right taken from Canvas.Right.
            if (left - (ans - width) < viewerXMin)
            {
                var range = viewerXMax - viewerXMin;
                adornedElement.Width = range - (viewerXMax - right);
                adornedElement.SetValue(Canvas.LeftProperty, viewerXMin);
                Left = (viewerXMin);
            }
            else
            {
                adornedElement.Width = ans;
                adornedElement.SetValue(Canvas.LeftProperty, left - (ans - width));
                Left = left - (ans - width);
            }

            TopLeft.X = Left;
            var height = adornedElement.Height;
            var expandHeight = adornedElement.Height - args.VerticalChange;
            if (960 == viewerWidth && 540 == viewerHeight)
            {
                if (expandHeight < 16) { expandHeight = 16; }
            }
            else
            {
                if (expandHeight < 8) { expandHeight = 8; }
            }
            PosToBlock(ref expandHeight); 
            // The height limit is applied after snapping, so the value it may subtract is not
            // snapped again afterwards.
            CorrectHeight(Canvas.GetBottom(adornedElement), ref expandHeight);
            var top = Canvas.GetTop(adornedElement);
            var bottom = Canvas.GetBottom(adornedElement);
            var copy = top;
            if (top - (expandHeight - height) < 0)
            {
                adornedElement.Height = ViewerHeight - (ViewerHeight - bottom);
                adornedElement.SetValue(Canvas.TopProperty, Double.Parse("0"));
                Top = 0;
            }
            else
            {
                adornedElement.Height = expandHeight;
                adornedElement.SetValue(Canvas.TopProperty, top - (expandHeight - height));
                Top = top - (expandHeight - height);
            }
            
            TopLeft.Y = Top;
            this.InvalidateArrange();
            ArrangeThumb();
        }

        /// <summary>
        /// Corrects the height.
        /// </summary>
        /// <param name="bottom">The bottom.</param>
        /// <param name="height">The height.</param>
        private void CorrectHeight(double bottom, ref double height)
        {
            // Height is first capped at the viewer height, and the cap uses ViewerHeight while the
            // assignment uses viewerHeight.
            if (this.ViewerHeight < height)
            {
                height = this.viewerHeight;
            }

            var maxValue = Selnevel.Intelligent.View.ViewConverter.GetBlockHeight(this.viewerHeight);
            var minValue = Selnevel.Intelligent.View.ViewConverter.GetCorrectValueHeight(this.viewerHeight);
            // The offset is removed only when the bottom sits exactly at viewerHeight and the
            // height is at least maxValue minus minValue.
            if (this.viewerHeight > height && this.viewerHeight == bottom && (maxValue - minValue <= height))
            {
                height = height - minValue;
            }
        }

        // Event handler for HandleBottomLeft DragDelta event.
        /// <summary>
        /// Handles the bottom left.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        /// <history>Modify the code to change the behavior of bottom left and change behave radically</history>
        void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            // Ensure that the Width and Height are properly initialized after the resize. 
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;
            
            if (adornedElement == null || hitThumb == null) return;
            CanvasWorkspace canvas = adornedElement.Parent as CanvasWorkspace;

            var width = adornedElement.Width;

            // This handle works like the top-left one on X, with the right edge as the anchor.
            var ansWidth = (adornedElement.Width - args.HorizontalChange);
            if (960 == viewerWidth && 540 == viewerHeight)
            {
                if (ansWidth < 16) { ansWidth = 16; }
            }
            else
            {
                if (ansWidth < 8) { ansWidth = 8; }
            }
            PosToBlock(ref ansWidth);

            var left = Canvas.GetLeft(adornedElement);
            var right = Canvas.GetRight(adornedElement);
            if (left - (ansWidth - width) < viewerXMin)
            {
                var range = viewerXMax - viewerXMin;
                adornedElement.Width = range - (viewerXMax - right);
                adornedElement.SetValue(Canvas.LeftProperty, viewerXMin);
                Left = (viewerXMin);
            }
            else
            {
                adornedElement.Width = ansWidth;
                adornedElement.SetValue(Canvas.LeftProperty, left - (ansWidth - width));
                Left = left - (ansWidth - width);
            }

            BottomLeft.X = Left;

            var height = adornedElement.Height + args.VerticalChange;
            if (960 == viewerWidth && 540 == viewerHeight)
            {
                if (height < 16) { height = 16; }
            }
            else
            {
                if (height < 8) { height = 8; }
            }
            PosToBlock(ref height);
            // Height is capped at the viewer height before the position check. The check then
            // trims it further so that the top edge stays fixed.
            if (height > ViewerHeight)
            {
                height = ViewerHeight;
            }

            Double top = Canvas.GetTop(adornedElement);
            Top = top;
            if (top + height > ViewerHeight)
            {
                adornedElement.Height = ViewerHeight - top;
                adornedElement.SetValue(Canvas.TopProperty, ViewerHeight - adornedElement.Height);
                Top = (ViewerHeight - adornedElement.Height);
            }
            else
            {
                adornedElement.Height = height;
            }

            BottomLeft.Y = Top + adornedElement.Height;

            this.InvalidateArrange();
            ArrangeThumb();
        }

        // Arrange the Adorners.
        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement" /> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Size adornedElementSize = AdornedElement.DesiredSize;
            double adornedElementWidth = adornedElementSize.Width;
            double adornedElementHeight = adornedElementSize.Height;

            Size desiredSize = this.DesiredSize;
            double desiredWidth = desiredSize.Width;
            double desiredHeight = desiredSize.Height;

            double LeftX = Canvas.GetLeft(AdornedElement);
            double TopY = Canvas.GetTop(AdornedElement);
            // The casts require the adorned element to be a Rectangle; any other element throws
            // during layout.
            double  BottomY = TopY + ((Rectangle)AdornedElement).Height;
            double RightX = LeftX + ((Rectangle)AdornedElement).Width;

            // Each thumb is centred on its corner, with a size equal to this adorner's
            // DesiredSize.
            topLeft.Arrange(new Rect(LeftX - desiredWidth / 2, TopY - desiredHeight / 2,
                                           desiredWidth, desiredHeight));
            topRight.Arrange(new Rect(RightX - desiredWidth / 2, TopY - desiredHeight / 2,
                                           desiredWidth, desiredHeight));
            bottomLeft.Arrange(new Rect(LeftX - desiredWidth / 2, BottomY - desiredHeight / 2,
                                           desiredWidth, desiredHeight));
            bottomRight.Arrange(new Rect(RightX - desiredWidth / 2, BottomY - desiredHeight / 2,
                                           desiredWidth, desiredHeight));
            return finalSize;
        }

        /// <summary>
        /// Arranges the thumb.
        /// </summary>
        protected void ArrangeThumb()
        {
            Size adornedElementSize = AdornedElement.DesiredSize;
            double adornedElementWidth = adornedElementSize.Width; 
            double adornedElementHeight = adornedElementSize.Height; 

            Size desiredSize = this.DesiredSize; 
            double desiredWidth = desiredSize.Width;
            double desiredHeight = desiredSize.Height;

            double LeftX = Canvas.GetLeft(AdornedElement);
            double TopY = Canvas.GetTop(AdornedElement);

            // Unlike ArrangeOverride, this method reads Canvas.Bottom and Canvas.Right, so the two
            // placements agree only when those attached properties are kept in step with Left, Top
            // and size.
            double BottomY = Canvas.GetBottom(AdornedElement);
            double RightX = Canvas.GetRight(AdornedElement);
            topLeft.Arrange(new Rect(LeftX - desiredWidth / 2, TopY - desiredHeight / 2,
                                           desiredWidth, desiredHeight));
            topRight.Arrange(new Rect(RightX - desiredWidth / 2, TopY - desiredHeight / 2,
                                           desiredWidth, desiredHeight));
            bottomLeft.Arrange(new Rect(LeftX - desiredWidth / 2, BottomY - desiredHeight / 2,
                                           desiredWidth, desiredHeight));
            bottomRight.Arrange(new Rect(RightX - desiredWidth / 2, BottomY - desiredHeight / 2,
                                           desiredWidth, desiredHeight));
        }

        /// <summary>
        /// Builds the adorner corner.
        /// </summary>
        /// <param name="cornerThumb">The corner thumb.</param>
        /// <param name="customizedCursor">The customized cursor.</param>
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            if (cornerThumb != null)
                return;
            cornerThumb = new Thumb();
            // A missing style is swallowed here, so the thumb falls back to the default Thumb
            // template.
            try
            {
                Style customizedThumbStyle = (Style)Application.Current.FindResource("Control_Style_IncludeThumb");
                cornerThumb.Style = customizedThumbStyle;
            }
            catch { }

            cornerThumb.Cursor = customizedCursor;
            visualChildren.Add(cornerThumb);
        }

        #region ChildrenHandling
        /// <summary>
        /// Positions to block.
        /// </summary>
        /// <param name="pt">Resize Amount</param>
        /// <history>Base on Viewer Size - Remake PosToBlock Method</history>
        private void PosToBlock(ref double pt)
        {
            int div = 0;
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

        /// <summary>
        /// Gets the number of visual child elements within this element.
        /// </summary>
        /// <value>The visual children count.</value>
        protected override int VisualChildrenCount
        {
            get { return visualChildren.Count; }
        }

        /// <summary>
        /// Overrides <see cref="M:System.Windows.Media.Visual.GetVisualChild(System.Int32)" />, and returns a child at the specified index from a collection of child elements.
        /// </summary>
        /// <param name="index">The zero-based index of the requested child element in the collection.</param>
        /// <returns>The requested child element. This should not return null; if the provided index is out of range, an exception is thrown.</returns>
        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }
        #endregion
    }
}
