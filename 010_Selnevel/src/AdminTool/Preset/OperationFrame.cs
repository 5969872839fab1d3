/*
 * A RectControl that handles uniform drag resizing by growing or shrinking the frame symmetrically
 * around its old center. It keeps the aspect ratio and stops at the movable region's edges. It
 * reads base drag state (oldRect, overPoint, movableRegion, RectValue) and keeps the previous
 * mouse point to skip repeated moves. An optional GetOperationFrameSize callback may change the
 * size before the rectangle is clamped and applied.
 */
using System;
using System.Windows;
using Selnevel.Common.Control;

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// 操作画面のフレーム
    /// </summary>
    public class OperationFrame : RectControl
    {
        #region << フィールド >>

        /// <summary>
        /// 前回のマウス位置
        /// </summary>
        private Point beforeOverPoint = new Point(0, 0);

        #endregion

        #region << デリゲート >>

        /// <summary>
        /// 操作画面のサイズを取得するデリゲート
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="basePoint">基準点</param>
        /// <param name="beforeOverPoint">前回のマウスの位置</param>
        /// <param name="overPoint">今回のマウスの位置</param>
        public delegate void GetOperationFrameSizeDelegate(ref double width, ref double height, Point basePoint, Point beforeOverPoint, Point overPoint);
        /// <summary>
        /// 操作画面のサイズを取得するデリゲート
        /// </summary>
        public GetOperationFrameSizeDelegate GetOperationFrameSize;


        #endregion

        #region << メソッド >>

        #region << マウスがドラッグ中の場合のリサイズ処理（アスペクト比保持） >>

        //ドラッグ中処理
        /// <summary>
        /// マウスがドラッグ中の場合のリサイズ処理（アスペクト比保持）
        /// 中心点を基準に、マウスのドラッグ位置までの距離から矩形を求める。
        /// 可動領域の端に達している場合は、ドラッグ中の表示を止める。
        /// </summary>
        protected override void ResizeUniformByDrag()
        {
            // 非ドラッグ中の場合
            // リサイズできない場合
            // 均等リサイズでない場合
            if (!this.isDragging || !this.IsResizeable || !this.IsUniform)
            {
                // Only uniform drag resizes on a resizable frame are handled here; other cases
                // exit without changing the frame.
                return;
            }

            // マウスが動いていない場合には処理しない
            if (this.beforeOverPoint.X == this.overPoint.X && this.beforeOverPoint.Y == this.overPoint.Y)
            {
                // Skips events whose mouse point equals the last handled point, so the frame is
                // not recomputed needlessly.
                return;
            }

            // 中心点
            Point basePoint = new Point(this.oldRect.Left + (this.oldRect.Width / 2), this.oldRect.Top + (this.oldRect.Height / 2));
            // The distances from the center to the mouse become the half-width and half-height.
            // Example: center (200,150) and mouse (260,190) give x=60 and y=40, a 120x80 frame
            // before the aspect adjustment.
            double x = Math.Abs(this.overPoint.X - basePoint.X);
            double y = Math.Abs(this.overPoint.Y - basePoint.Y);

            // The mouse is on or beyond the movable region's edge.
            if (this.overPoint.X <= this.movableRegion.Left ||
                    this.overPoint.Y <= this.movableRegion.Top ||
                    this.overPoint.X >= this.movableRegion.Right ||
                    this.overPoint.Y >= this.movableRegion.Bottom)
            {
                // True unless the old center is exactly half the canvas size.
                if (this.DetailGroupCanvas.ActualWidth != (basePoint.X * 2.0) || this.DetailGroupCanvas.ActualHeight != (basePoint.Y * 2.0))
                {
                    // If the previous point was also outside the region, this move is dropped but
                    // the point is still recorded. The frame therefore keeps the size it had at
                    // the first move out of the region.
                    if (this.beforeOverPoint.X <= this.movableRegion.Left ||
                        this.beforeOverPoint.Y <= this.movableRegion.Top ||
                        this.beforeOverPoint.X >= this.movableRegion.Right ||
                        this.beforeOverPoint.Y >= this.movableRegion.Bottom)
                    {
                        this.beforeOverPoint = this.overPoint;
                        return;
                    }
                }
            }

            y = Math.Abs(this.overPoint.Y - basePoint.Y);
            x = Math.Abs(this.overPoint.X - basePoint.X);

            // 可動領域の端に接している場合は、端からマウス位置までの半分にする
            if (Math.Abs(this.RectValue.Top) == this.movableRegion.Top)
            {
                // When the frame touches the top edge, the half-height becomes half the distance
                // from that edge to the mouse. Example: region top 0 and mouse Y 100 give y=50.
                y = (this.overPoint.Y - this.movableRegion.Top) / 2;
            }
            else if (Math.Abs(this.RectValue.Bottom) == this.movableRegion.Bottom)
            {
                y = (this.movableRegion.Bottom - this.overPoint.Y) / 2;
            }

            // Same edge rule horizontally. It gives a negative value when the mouse is beyond the
            // edge, which the Abs calls below turn positive.
            if (Math.Abs(this.RectValue.Left) == this.movableRegion.Left)
            {
                x = (this.overPoint.X - this.movableRegion.Left) / 2;
            }
            else if (Math.Abs(this.RectValue.Right) == this.movableRegion.Right)
            {
                x = (this.movableRegion.Right - this.overPoint.X) / 2;
            }

            // KeepAspectRatio adjusts x and y in place through ref.
            this.KeepAspectRatio(ref x, ref y);

            double width = Math.Abs(x * 2);
            double height = Math.Abs(y * 2);

            // Centers the new size on the old center.
            double left = basePoint.X - (width / 2);
            double top = basePoint.Y - (height / 2);

            // Left is pinned to 0 when the frame sits on the left edge and would be wider than
            // twice the center's X.
            if (left == this.movableRegion.Left && width > basePoint.X * 2)
            {
                left = 0;
            }
            else if (this.RectValue.Right == this.movableRegion.Right && width >= (Math.Abs(this.movableRegion.Right - (basePoint.X)) * 2))
            {
                // Pins the frame's right side to the region's right edge when it would extend past
                // it.
                left = this.movableRegion.Right - width;
            }

            if (this.RectValue.Top == this.movableRegion.Top && height > basePoint.Y * 2)
            {
                top = 0;
            }
            else if (this.RectValue.Bottom == this.movableRegion.Bottom && height >= (Math.Abs(this.movableRegion.Bottom - (basePoint.Y)) * 2))
            {
                top = this.movableRegion.Bottom - height;
            }

            if (this.GetOperationFrameSize != null)
            {
                // The callback can change width and height only. Left and top are already
                // computed, so a changed size grows from the same top-left corner.
                this.GetOperationFrameSize(ref width, ref height, basePoint, this.beforeOverPoint, this.overPoint);
            }

            Rect rectValue = new Rect(left, top, width, height);

            // A final clamp into the movable region is applied before the new rectangle is
            // assigned.
            this.KeepInMovableRegion(ref rectValue);
            this.RectValue = rectValue;

            // Stores the point handled this time for the move and edge tests on the next call.
            this.beforeOverPoint = this.overPoint;
        }

        #endregion

        #endregion
    }
}
