/*
 * Resizes a rectangle around a fixed centre while the pointer drags, for resizable frames set to
 * uniform, and keeps it inside a movable region. ResizeUniformByDrag compares the current pointer
 * with the one stored on the previous call. It works out half extents from the pointer and from
 * any region edges the rectangle touches. It then passes them through KeepAspectRatio, an optional
 * size callback and KeepInMovableRegion before it sets RectValue. The stored point and the resize
 * flag carry over between calls, so Initialize resets both before a drag.
 */
using System;
using Selnevel.Common.Control;
using System.Windows;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    public class OperationFrame : RectControl
    {
        /// <summary>
        /// Syncs the stored pointer with the current one so the first move of a drag is measured
        /// from here.
        /// </summary>
        public void Initialize()
        {
            beforeOverPoint = overPoint;
            isDraggingResize = false;
        }

        /// <summary>
        /// Turns true on the first call in which the pointer moved during a drag, and only
        /// Initialize clears it.
        /// </summary>
        public bool IsDraggingResize()
        {
            return isDraggingResize;
        }

        protected override void ResizeUniformByDrag()
        {
            if (!isDragging)
            {
                return;
            }
            if (!IsResizeable)
            {
                return;
            }

            if (!IsUniform)
            {
                return;
            }

            // マウスをドラッグしていない
            if (beforeOverPoint.X == overPoint.X && beforeOverPoint.Y == overPoint.Y)
            {
                return;
            }

            // This is set before the edge checks, so pushing against a region edge still counts as
            // resizing even though the rectangle stays the same.
            isDraggingResize = true;

            // The centre comes from oldRect rather than the current RectValue, and the new
            // rectangle is laid out around it.
            Point centerPoint = new Point(oldRect.Left + oldRect.Width / 2, oldRect.Top + oldRect.Height / 2);
            // If the rectangle already sits on an edge and the pointer is at or past that edge,
            // the step is ignored apart from storing the pointer.
            if (RectValue.Left == movableRegion.Left && overPoint.X <= movableRegion.Left)
            {
                beforeOverPoint = overPoint;
                return;
            }
            if (RectValue.Top == movableRegion.Top && overPoint.Y <= movableRegion.Top)
            {
                beforeOverPoint = overPoint;
                return;
            }
            if (RectValue.Right == movableRegion.Right && overPoint.X >= movableRegion.Right)
            {
                beforeOverPoint = overPoint;
                return;
            }
            if (RectValue.Bottom == movableRegion.Bottom && overPoint.Y >= movableRegion.Bottom)
            {
                beforeOverPoint = overPoint;
                return;
            }

            // 仮想領域の半分の幅　＝　移動領域の半分の幅
            double halfVirtualWidth = Math.Abs(overPoint.X - centerPoint.X);
            // 仮想領域の半分の高さ　＝　移動領域の半分の高さ
            double halfVirtualHeight = Math.Abs(overPoint.Y - centerPoint.Y);

            // When the rectangle fills the full height, the drag direction picks the edge to
            // measure from. With top 0, bottom 100 and the pointer at Y 70, moving down gives (100
            // - 70) / 2 = 15 and moving up gives (70 - 0) / 2 = 35.
            if (RectValue.Top == movableRegion.Top && RectValue.Bottom == movableRegion.Bottom)
            {
                if (beforeOverPoint.Y < overPoint.Y)
                {
                    halfVirtualHeight = (movableRegion.Bottom - overPoint.Y) / 2;
                }
                else
                {
                    halfVirtualHeight = (overPoint.Y - movableRegion.Top) / 2;
                }
            }
            else if (RectValue.Top == movableRegion.Top)
            {
                halfVirtualHeight = (overPoint.Y - movableRegion.Top) / 2;
            }
            else if (RectValue.Bottom == movableRegion.Bottom)
            {
                halfVirtualHeight = (movableRegion.Bottom - overPoint.Y) / 2;
            }

            // The horizontal extent follows the same edge and direction rules as the vertical one.
            if (RectValue.Left == movableRegion.Left && RectValue.Right == movableRegion.Right)
            {
                if (beforeOverPoint.X < overPoint.X)
                {
                    halfVirtualWidth = (movableRegion.Right - overPoint.X) / 2;
                }
                else
                {
                    halfVirtualWidth = (overPoint.X - movableRegion.Left) / 2;
                }
            }
            else if (RectValue.Left == movableRegion.Left)
            {
                halfVirtualWidth = (overPoint.X - movableRegion.Left) / 2;
            }
            else if (RectValue.Right == movableRegion.Right)
            {
                halfVirtualWidth = (movableRegion.Right - overPoint.X) / 2;
            }

            KeepAspectRatio(ref halfVirtualWidth, ref halfVirtualHeight);
            // The full size is twice each half extent with the sign dropped, and left and top
            // centre it on centerPoint.
            double width = Math.Abs(halfVirtualWidth * 2);
            double height = Math.Abs(halfVirtualHeight * 2);
            double left = centerPoint.X - width / 2;
            double top = centerPoint.Y - height / 2;

            // If centring would push the rectangle past the edge it touches, it is pinned instead:
            // at X 0 on the left, or with its right side on the region's right edge.
            if (RectValue.Left == movableRegion.Left)
            {
                if (width > centerPoint.X * 2)
                {
                    left = 0;
                }
            }
            else if (RectValue.Right == movableRegion.Right)
            {
                if (width >= Math.Abs((movableRegion.Right - centerPoint.X) * 2))
                {
                    left = movableRegion.Right - width;
                }
            }
            if (RectValue.Top == movableRegion.Top)
            {
                if (height > centerPoint.Y * 2)
                {
                    top = 0;
                }
            }
            else if (RectValue.Bottom == movableRegion.Bottom)
            {
                if (height >= Math.Abs((movableRegion.Bottom - centerPoint.Y) * 2))
                {
                    top = movableRegion.Bottom - height;
                }
            }

            // Left and top are already fixed here, so any size change from the callback grows or
            // shrinks the rectangle from its top-left corner.
            if (this.GetOperationFrameSize != null)
            {
                this.GetOperationFrameSize(ref width, ref height, centerPoint, beforeOverPoint, overPoint);
            }


            Rect resultRect = new Rect(left, top, width, height);
            KeepInMovableRegion(ref resultRect);
            RectValue = resultRect;

            // Storing the pointer last means the next call compares against this one for its
            // no-movement check and direction tests.
            beforeOverPoint = overPoint;
        }

        private Point beforeOverPoint;
        private bool isDraggingResize;
        /// <summary>
        /// This optional hook receives the computed size, the centre, and the previous and current
        /// pointer, and it can rewrite width and height by reference.
        /// </summary>
        public GetOperationFrameSizeDelegate GetOperationFrameSize;
        public delegate void GetOperationFrameSizeDelegate(ref double width, ref double height, Point basePoint, Point beforeOverPoint, Point overPoint);
    }
}
