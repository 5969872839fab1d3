using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// A rectangular frame on its owner (the panel it sits in), placed by RectValue in the owner's
    /// coordinates. It draws its border, and when movable or resizeable it is dragged by its inside
    /// and resized by its edges within MovableRegion. It has no view of its own: the mask, preset
    /// and viewer frames derive from it and may give it content.
    /// </summary>
    public class RectControl : UserControl
    {
        public delegate void DragDelegate();

        /// <summary>Raised when a drag starts, on every step of it, and when it ends.</summary>
        public DragDelegate DragEnterCompleted;
        public DragDelegate DragMoveCompleted;
        public DragDelegate DragLeaveCompleted;

        /// <summary>Parts of the frame under the mouse, as bits; a corner is two edges.</summary>
        [Flags]
        public enum AreaType
        {
            None = 0,
            Inner = 1,
            Top = 2,
            Bottom = 4,
            Left = 8,
            Right = 16,
        }

        protected bool isDragging = false;
        /// <summary>The panel the frame sits in; RectValue and the mouse points are in its coordinates.</summary>
        protected FrameworkElement owner;
        /// <summary>The mouse, in the owner's coordinates.</summary>
        protected Point overPoint;
        /// <summary>RectValue when the drag started, or where MoveByMouseClick put the frame.</summary>
        protected Rect oldRect = Rect.Empty;
        protected Rect movableRegion = Rect.Empty;
        protected AreaType downArea = AreaType.None;
        protected AreaType overArea = AreaType.None;
        protected Cursor defaultCursor;

        /// <summary>The mouse, in the owner's coordinates, when the drag started.</summary>
        private Point downPoint;
        private Rect rectValue = Rect.Empty;

        public RectControl()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Background = Brushes.Transparent;
            BorderThickness = 1;
            AssistThickness = 2;
            AspectRatio = double.NaN;
            Loaded += UserControl_Loaded;
            MouseMove += UserControl_MouseMove;
            MouseLeftButtonDown += UserControl_MouseLeftButtonDown;
            MouseLeftButtonUp += UserControl_MouseLeftButtonUp;
            MouseLeave += UserControl_MouseLeave;
        }

        /// <summary>The frame's place and size in the owner's coordinates.</summary>
        public Rect RectValue
        {
            get { return rectValue; }
            set
            {
                rectValue = value;
                if (!value.IsEmpty)
                {
                    Margin = new Thickness(value.Left, value.Top, 0, 0);
                    Width = value.Width;
                    Height = value.Height;
                }
            }
        }

        /// <summary>Where the frame may be dragged; empty means anywhere.</summary>
        public Rect MovableRegion
        {
            get { return movableRegion; }
            set { movableRegion = value; }
        }

        public Rect OldRect
        {
            get { return oldRect; }
        }

        /// <summary>Whether the frame is being dragged by its inside (not resized).</summary>
        public bool IsMoving
        {
            get { return isDragging && ((downArea == AreaType.Inner) || !IsResizeable); }
        }

        public bool IsMovable { get; set; }

        public bool IsResizeable { get; set; }

        /// <summary>Resizing keeps the centre and the aspect ratio.</summary>
        public bool IsUniform { get; set; }

        /// <summary>Height over width that resizing keeps; NaN keeps none.</summary>
        public double AspectRatio { get; set; }

        /// <summary>Width of the drawn border.</summary>
        public new double BorderThickness
        {
            get { return base.BorderThickness.Left; }
            set { base.BorderThickness = new Thickness(value); }
        }

        /// <summary>Width added inside the border where the mouse still takes an edge.</summary>
        public double AssistThickness { get; set; }

        /// <summary>The owner's panel (the area the frame lives in).</summary>
        protected FrameworkElement DetailGroupCanvas
        {
            get { return owner; }
        }

        /// <summary>
        /// Centres the frame on <paramref name="pos"/> (owner coordinates), kept in the movable
        /// region; <paramref name="ownerPos"/> becomes the origin of a drag that follows.
        /// </summary>
        public void MoveByMouseClick(Point ownerPos, Point pos)
        {
            Rect rect = new Rect(pos.X - (rectValue.Width / 2), pos.Y - (rectValue.Height / 2), rectValue.Width, rectValue.Height);
            KeepInMovableRegion(ref rect);
            RectValue = rect;
            oldRect = rect;
            downPoint = ownerPos;
            overPoint = ownerPos;
        }

        protected virtual void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            owner = Parent as FrameworkElement;
            if (owner != null)
            {
                defaultCursor = owner.Cursor;
            }
        }

        protected virtual void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (owner == null)
            {
                return;
            }
            overPoint = e.GetPosition(owner);
            overArea = GetAreaType(e.GetPosition(this));
            owner.Cursor = GetCursor(isDragging ? downArea : overArea);
            if (!isDragging)
            {
                return;
            }
            if (IsMoving)
            {
                if (!IsMovable)
                {
                    return;
                }
                MoveByDrag();
            }
            else if (IsUniform)
            {
                ResizeUniformByDrag();
            }
            else
            {
                ResizeByDrag();
            }
            if (DragMoveCompleted != null)
            {
                DragMoveCompleted();
            }
        }

        /// <summary>The cursor for a part: arrows along the edges, the four-way arrow inside.</summary>
        protected virtual Cursor GetCursor(AreaType type)
        {
            if ((type == AreaType.None) || (!IsMovable && !IsResizeable))
            {
                return defaultCursor;
            }
            if ((type == AreaType.Inner) || !IsResizeable)
            {
                return IsMovable ? Cursors.SizeAll : defaultCursor;
            }
            if ((type == (AreaType.Top | AreaType.Left)) || (type == (AreaType.Bottom | AreaType.Right)))
            {
                return Cursors.SizeNWSE;
            }
            if ((type == (AreaType.Top | AreaType.Right)) || (type == (AreaType.Bottom | AreaType.Left)))
            {
                return Cursors.SizeNESW;
            }
            return ((type & (AreaType.Top | AreaType.Bottom)) != 0) ? Cursors.SizeNS : Cursors.SizeWE;
        }

        /// <summary>The part under <paramref name="p"/> (the frame's coordinates): the edge bands are the border and the assist width.</summary>
        protected virtual AreaType GetAreaType(Point p)
        {
            if ((p.X < 0) || (p.Y < 0) || (p.X > ActualWidth) || (p.Y > ActualHeight))
            {
                return AreaType.None;
            }
            double band = BorderThickness + AssistThickness;
            AreaType type = AreaType.None;
            if (p.Y <= band)
            {
                type |= AreaType.Top;
            }
            else if (p.Y >= ActualHeight - band)
            {
                type |= AreaType.Bottom;
            }
            if (p.X <= band)
            {
                type |= AreaType.Left;
            }
            else if (p.X >= ActualWidth - band)
            {
                type |= AreaType.Right;
            }
            return (type == AreaType.None) ? AreaType.Inner : type;
        }

        /// <summary>Starts (true) or ends (false) a drag at the mouse's place and part.</summary>
        protected void SetDragState(bool isDrag)
        {
            if (isDrag == isDragging)
            {
                return;
            }
            isDragging = isDrag;
            if (isDrag)
            {
                oldRect = rectValue;
                downArea = overArea;
                downPoint = overPoint;
                CaptureMouse();
                if (DragEnterCompleted != null)
                {
                    DragEnterCompleted();
                }
            }
            else
            {
                ReleaseMouseCapture();
                if (owner != null)
                {
                    owner.Cursor = defaultCursor;
                }
                if (DragLeaveCompleted != null)
                {
                    DragLeaveCompleted();
                }
            }
        }

        /// <summary>Moves the frame by the mouse's way since the drag started.</summary>
        protected void MoveByDrag()
        {
            Rect rect = oldRect;
            rect.Offset(overPoint.X - downPoint.X, overPoint.Y - downPoint.Y);
            KeepInMovableRegion(ref rect);
            RectValue = rect;
        }

        /// <summary>Moves the grabbed edges by the mouse's way since the drag started.</summary>
        protected virtual void ResizeByDrag()
        {
            double dx = overPoint.X - downPoint.X;
            double dy = overPoint.Y - downPoint.Y;
            double left = oldRect.Left + (((downArea & AreaType.Left) != 0) ? dx : 0);
            double right = oldRect.Right + (((downArea & AreaType.Right) != 0) ? dx : 0);
            double top = oldRect.Top + (((downArea & AreaType.Top) != 0) ? dy : 0);
            double bottom = oldRect.Bottom + (((downArea & AreaType.Bottom) != 0) ? dy : 0);
            double width = Math.Max(Math.Max(right - left, MinWidth), 1);
            double height = Math.Max(Math.Max(bottom - top, MinHeight), 1);
            KeepAspectRatio(ref width, ref height, (downArea & (AreaType.Left | AreaType.Right)) != 0);
            // The edges opposite the grabbed ones stay where they were.
            Rect rect = new Rect(((downArea & AreaType.Left) != 0) ? oldRect.Right - width : oldRect.Left,
                ((downArea & AreaType.Top) != 0) ? oldRect.Bottom - height : oldRect.Top, width, height);
            KeepInMovableRegion(ref rect);
            RectValue = rect;
        }

        /// <summary>Resizes about the centre of the frame, the mouse marking a corner.</summary>
        protected virtual void ResizeUniformByDrag()
        {
            Point center = new Point(oldRect.Left + (oldRect.Width / 2), oldRect.Top + (oldRect.Height / 2));
            double halfWidth = Math.Abs(overPoint.X - center.X);
            double halfHeight = Math.Abs(overPoint.Y - center.Y);
            KeepAspectRatio(ref halfWidth, ref halfHeight, (downArea & (AreaType.Left | AreaType.Right)) != 0);
            Rect rect = new Rect(center.X - halfWidth, center.Y - halfHeight, halfWidth * 2, halfHeight * 2);
            KeepInMovableRegion(ref rect);
            RectValue = rect;
        }

        /// <summary>Sets the height from the width (or the width from the height) by AspectRatio.</summary>
        protected void KeepAspectRatio(ref double width, ref double height, bool byWidth = true)
        {
            if (double.IsNaN(AspectRatio) || (AspectRatio <= 0))
            {
                return;
            }
            if (byWidth)
            {
                height = width * AspectRatio;
            }
            else
            {
                width = height / AspectRatio;
            }
        }

        /// <summary>Shrinks the rectangle to the movable region and shifts it inside.</summary>
        protected void KeepInMovableRegion(ref Rect rect)
        {
            if (movableRegion.IsEmpty || rect.IsEmpty)
            {
                return;
            }
            double width = Math.Min(rect.Width, movableRegion.Width);
            double height = Math.Min(rect.Height, movableRegion.Height);
            double left = Math.Min(Math.Max(rect.Left, movableRegion.Left), movableRegion.Right - width);
            double top = Math.Min(Math.Max(rect.Top, movableRegion.Top), movableRegion.Bottom - height);
            rect = new Rect(left, top, width, height);
        }

        /// <summary>Moves the dragged point into the movable region; <paramref name="anchor"/> is the corner that stays.</summary>
        protected void KeepInMovableRegion(ref Point point, Point anchor)
        {
            if (movableRegion.IsEmpty)
            {
                return;
            }
            point.X = Math.Min(Math.Max(point.X, movableRegion.Left), movableRegion.Right);
            point.Y = Math.Min(Math.Max(point.Y, movableRegion.Top), movableRegion.Bottom);
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((owner == null) || (!IsMovable && !IsResizeable))
            {
                return;
            }
            overPoint = e.GetPosition(owner);
            overArea = GetAreaType(e.GetPosition(this));
            if (overArea != AreaType.None)
            {
                SetDragState(true);
                e.Handled = true;
            }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                SetDragState(false);
                e.Handled = true;
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!isDragging && (owner != null))
            {
                owner.Cursor = defaultCursor;
            }
        }
    }
}
