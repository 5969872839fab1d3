/*
 * Implements a rectangular preview frame, built on RectControl, that the user can drag to move it
 * or to resize it by one edge at a time. On each mouse move, GetAreaType sorts the pointer
 * position, in the frame's own coordinates, into an edge band or the interior, and GetCursor maps
 * that area to a cursor. While a drag is active, the area pressed at drag start decides whether
 * ResizeByDrag or MoveByDrag runs. ResizeByDrag rebuilds RectValue from the rectangle captured at
 * drag start and the latest pointer position in owner coordinates, never letting width or height
 * fall below 1. IsDraggable switches moving, resizing and the four edge handle rectangles
 * together.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Selnevel.SXGATools.Common.Control;
using Selnevel.SXGATools.Common.Tools;
using Selnevel.SXGATools.Common.Window;
using Selnevel.SXGATools.Common.Commands;

namespace Selnevel.SXGATools.Mask
{
    /// <summary>
    /// プレビュー枠
    /// </summary>
    public partial class PreviewFrame : RectControl
    {
        /// <summary>
        /// ドラッグ可能フラグを設定
        /// </summary>
        public bool IsDraggable
        {
            // Reads IsMovable alone; the setter always writes IsMovable and IsResizeable to the
            // same value.
            get { return this.IsMovable; }
            set
            {
                // Turning dragging off while a drag is in progress ends the drag first, so the
                // frame is not left in the dragging state with moving and resizing disabled.
                if (!value && this.isDragging)
                {
                    this.SetDragState(false);
                }
                this.IsMovable = value;
                this.IsResizeable = value;
                // The edge rectangles are collapsed rather than hidden, so they take no layout
                // space while the frame is fixed.
                this.Control_Rectangle_Left.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.Control_Rectangle_Top.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.Control_Rectangle_Right.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.Control_Rectangle_Bottom.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// プレビュー枠
        /// </summary>
        public PreviewFrame()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loaded
        /// </summary>
        protected override void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself so this setup runs only on the first Loaded event, even if the
            // control is unloaded and loaded again.
            this.Loaded -= UserControl_Loaded;
            base.UserControl_Loaded(sender, e);
            // Set after the base handler runs, so this black brush is what remains even if the
            // base sets a border brush.
            this.BorderBrush = new SolidColorBrush(MaskInfo.ConvertColorTypeToColor(MaskInfo.ColorType.Black));
        }

        /// <summary>
        /// カーソルビューの取得。
        /// </summary>
        protected override Cursor GetCursor(RectControl.AreaType type)
        {
            // A fixed frame shows the default cursor everywhere, including over its edges.
            if (!this.IsDraggable)
            {
                return this.defaultCursor;
            }
            switch (type)
            {
                case RectControl.AreaType.Normal:
                    {
                        return this.defaultCursor;
                    }
                case RectControl.AreaType.TopResize:
                case RectControl.AreaType.BottomResize:
                    {
                        return Cursors.SizeNS;
                    }
                case RectControl.AreaType.LeftResize:
                case RectControl.AreaType.RightResize:
                    {
                        return Cursors.SizeWE;
                    }
                // InRect and any other area value, such as a combination of edge flags, get the
                // move cursor.
                default:
                    {
                        return Cursors.SizeAll;
                    }
            }
        }

        /// <summary>
        /// マウス座標からAreaTypeを取得。
        /// </summary>
        /// <param name="p">対象座標</param>
        protected override RectControl.AreaType GetAreaType(Point p)
        {
            // Each edge band is the border thickness plus twice AssistThickness wide, capped at
            // half the size so opposite bands cannot overlap; e.g. with Width 100, border 2 and
            // assist 3, the left band is x ≤ 8 and the right band is x ≥ 92, while with Width 10
            // both limits become 5.
            double minBorderLeft = Math.Min(this.BorderThickness + this.AssistThickness * 2, this.Width / 2);
            double minBorderTop = Math.Min(this.BorderThickness + this.AssistThickness * 2, this.Height / 2);
            double maxBorderRight = Math.Max(this.Width - this.BorderThickness - this.AssistThickness * 2, this.Width / 2);
            double maxBorderBottom = Math.Max(this.Height - this.BorderThickness - this.AssistThickness * 2, this.Height / 2);
            RectControl.AreaType hoveredArea = RectControl.AreaType.Normal;
            // The else-if chain picks at most one edge, testing left, bottom, right, then top, so
            // a corner resolves to whichever comes first in that order and only single-edge areas
            // are produced.
            if (p.X <= minBorderLeft)
            {
                hoveredArea = hoveredArea | RectControl.AreaType.LeftResize;
            }
            else if (maxBorderBottom <= p.Y)
            {
                hoveredArea = hoveredArea | RectControl.AreaType.BottomResize;
            }
            else if (maxBorderRight <= p.X)
            {
                hoveredArea = hoveredArea | RectControl.AreaType.RightResize;
            }
            else if (p.Y <= minBorderTop)
            {
                hoveredArea = hoveredArea | RectControl.AreaType.TopResize;
            }
            if (hoveredArea != RectControl.AreaType.Normal)
            {
                return hoveredArea;
            }

            // Normal is never returned; any point outside the edge bands counts as InRect, which
            // MouseMove treats as a move.
            return RectControl.AreaType.InRect;
        }

        /// <summary>
        /// Move
        /// </summary>
        protected override void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Without an owner there is no coordinate space for the drag, so the event is ignored.
            if (this.owner == null)
            {
                return;
            }
            // overPoint is kept in the owner's coordinates for ResizeByDrag, whereas the area test
            // uses the frame's own coordinates.
            this.overPoint = e.GetPosition(this.owner);
            this.overArea = this.GetAreaType(e.GetPosition(this));
            // During a drag the cursor follows the area pressed at drag start, not the area under
            // the pointer, so it stays a resize cursor after the pointer leaves the edge band.
            this.owner.Cursor = this.GetCursor(this.isDragging ? this.downArea : this.overArea);
            if (!this.isDragging)
            {
                return;
            }
            // Only the four single-edge values resize; every other pressed area, including InRect,
            // moves the frame.
            if (this.downArea == RectControl.AreaType.TopResize
                || this.downArea == RectControl.AreaType.BottomResize
                || this.downArea == RectControl.AreaType.LeftResize
                || this.downArea == RectControl.AreaType.RightResize)
            {
                if (this.IsResizeable)
                {
                    this.ResizeByDrag();
                    // DragMoveCompleted is raised after every resize or move step of a drag, not
                    // once when the drag ends.
                    if (this.DragMoveCompleted != null)
                    {
                        this.DragMoveCompleted();
                    }
                }
            }
            else
            {
                if (this.IsMovable)
                {
                    this.MoveByDrag();
                    if (this.DragMoveCompleted != null)
                    {
                        this.DragMoveCompleted();
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグによってリサイズする。
        /// </summary>
        protected override void ResizeByDrag()
        {
            // Uniform frames are never resized by this method.
            if (!this.isDragging || !this.IsResizeable || this.IsUniform)
            {
                return;
            }
            // The fixed point is the edge of the drag-start rectangle opposite the dragged one:
            // the top-left corner by default, the right edge for a left drag and the bottom edge
            // for a top drag.
            Point fixPoint = new Point(this.oldRect.Left, this.oldRect.Top);
            if ((this.downArea & RectControl.AreaType.LeftResize) == RectControl.AreaType.LeftResize)
            {
                fixPoint.X = this.oldRect.Right;
            }
            if ((this.downArea & RectControl.AreaType.TopResize) == RectControl.AreaType.TopResize)
            {
                fixPoint.Y = this.oldRect.Bottom;
            }
            Point p = fixPoint;
            if ((this.downArea & (RectControl.AreaType.LeftResize | RectControl.AreaType.RightResize)) != 0)
            {
                p.X = this.overPoint.X;
                // The pointer position is clamped by KeepInMovableRegion relative to the fixed
                // point before the width is measured.
                this.KeepInMovableRegion(ref p, fixPoint);
                // Signed, rounded distance from the fixed edge; e.g. oldRect from x 10 to 50 with
                // a right drag to x 30 gives fixPoint.X 10, tmpWidth 20 and a rect from 10 to 30.
                double tmpWidth = Math.Round(p.X - fixPoint.X);
                double startX = tmpWidth < 0 ? Math.Round(fixPoint.X + tmpWidth) : Math.Round(fixPoint.X);
                if ((this.downArea & RectControl.AreaType.RightResize) == RectControl.AreaType.RightResize)
                {
                    // If the pointer reaches or crosses the fixed left edge, the frame collapses
                    // to width 1 at that edge instead of flipping; e.g. a pointer at x 5 gives
                    // tmpWidth -5 and a 1-wide rect at x 10.
                    if (tmpWidth > 1)
                    {
                        this.RectValue = new Rect(startX, this.RectValue.Top, Math.Abs(tmpWidth), this.RectValue.Height);
                    }
                    else
                    {
                        this.RectValue = new Rect(fixPoint.X, this.RectValue.Top, 1, this.RectValue.Height);
                    }
                }
                else if ((this.downArea & RectControl.AreaType.LeftResize) == RectControl.AreaType.LeftResize)
                {
                    // For a left drag the fixed point is the right edge, so a valid width is
                    // negative; e.g. right edge 50 and pointer at 30 give tmpWidth -20, startX 30
                    // and width 20, while a pointer past 50 leaves a 1-wide rect ending at the
                    // right edge.
                    if (tmpWidth < -1)
                    {
                        this.RectValue = new Rect(startX, this.RectValue.Top, Math.Abs(tmpWidth), this.RectValue.Height);
                    }
                    else
                    {
                        this.RectValue = new Rect(fixPoint.X - 1, this.RectValue.Top, 1, this.RectValue.Height);
                    }
                }
            }
            if ((this.downArea & (RectControl.AreaType.TopResize | RectControl.AreaType.BottomResize)) != 0)
            {
                // The vertical case mirrors the horizontal one; only Top and Height change, and
                // Left and Width are taken from the current RectValue.
                p.Y = this.overPoint.Y;
                this.KeepInMovableRegion(ref p, fixPoint);
                double tmpHeight = Math.Round(p.Y - fixPoint.Y);
                double startY = tmpHeight < 0 ? Math.Round(fixPoint.Y + tmpHeight) : Math.Round(fixPoint.Y);
                // A top drag needs a negative height; anything from -1 upward collapses to a
                // 1-high rect ending at the fixed bottom edge.
                if ((this.downArea & RectControl.AreaType.TopResize) == RectControl.AreaType.TopResize)
                {
                    if (tmpHeight < -1)
                    {
                        this.RectValue = new Rect(this.RectValue.Left, startY, this.RectValue.Width, Math.Abs(tmpHeight));
                    }
                    else
                    {
                        this.RectValue = new Rect(this.RectValue.Left, fixPoint.Y - 1, this.RectValue.Width, 1);
                    }
                }
                else if ((this.downArea & RectControl.AreaType.BottomResize) == RectControl.AreaType.BottomResize)
                {
                    // A bottom drag that reaches or passes the fixed top edge leaves a 1-high rect
                    // starting at that edge.
                    if (tmpHeight > 1)
                    {
                        this.RectValue = new Rect(this.RectValue.Left, startY, this.RectValue.Width, Math.Abs(tmpHeight));
                    }
                    else
                    {
                        this.RectValue = new Rect(this.RectValue.Left, fixPoint.Y, this.RectValue.Width, 1);
                    }
                }
            }
        }
    }
}
