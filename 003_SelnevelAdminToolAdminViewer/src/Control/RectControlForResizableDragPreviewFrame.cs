/*
 * Turns a drag from a start point to an end point into this frame's rectangle. It clamps the end
 * point to the owner, bounds the size, applies the aspect rule, keeps the start corner anchored,
 * and then fits the result into the movable region.
 */
namespace Selnevel.AdminTool.AdminViewer.Control
{
    public class RectControlForResizableDragPreviewFrame : Selnevel.Common.Control.RectControl
    {
        public void SetRectValue(System.Windows.Point startPoint, System.Windows.Point endPoint)
        {
            // Without an owner, nothing is computed and RectValue keeps its previous value.
            if (owner != null)
            {
                // キャンバスの外側にはみ出ないように、終点を制限する

                endPoint.X = System.Math.Min(double.IsNaN(owner.ActualWidth) ? endPoint.X : owner.ActualWidth, System.Math.Max(0, endPoint.X));
                // The end point is floored at 0, and capped at the owner's size unless that size
                // is NaN. For example, with width 300, an X of -5 becomes 0 and an X of 420
                // becomes 300.
                endPoint.Y = System.Math.Min(double.IsNaN(owner.ActualHeight) ? endPoint.Y : owner.ActualHeight, System.Math.Max(0, endPoint.Y));

                // 矩形の幅,高さを制限する

                System.Windows.Rect rect = new System.Windows.Rect(startPoint, endPoint);

                // MinWidth is applied last, so it wins if it exceeds MaxWidth. For example, a
                // width of 500 with limits 20..300 gives 300.
                double rectWidth = System.Math.Max(System.Math.Min(rect.Width, MaxWidth), MinWidth);
                double rectHeight = System.Math.Max(System.Math.Min(rect.Height, MaxHeight), MinHeight);
                KeepAspectRatio(ref rectWidth, ref rectHeight, false);


                // Dragging left or up, start shifts toward the end point by the clamped
                // size, keeping the frame anchored; e.g. start 100, end 40, width 50 gives left
                // edge 50.
                startPoint.X = endPoint.X < startPoint.X ? startPoint.X - rectWidth : startPoint.X;
                startPoint.Y = endPoint.Y < startPoint.Y ? startPoint.Y - rectHeight : startPoint.Y;


                // 可動範囲を超える場合はサイズやポジションを再調整

                rect = new System.Windows.Rect(startPoint, new System.Windows.Size(rectWidth, rectHeight));

                // The rectangle is passed by ref, so its position and size may change before it is
                // stored.
                KeepInMovableRegion(ref rect);

                RectValue = rect;
            }
        }

    }
}
