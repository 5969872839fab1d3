using System;
using System.Windows;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary> Control frame object for preview</summary>
    public class RectControlForViewerPTZResizableDragPreviewFrame : Selnevel.Common.Control.RectControl
    {
        /// <summary>
        /// Setting of preview frame
        /// </summary>
        /// <param name="startPoint">Start position of drag</param>
        /// <param name="endPoint">End position of drag</param>
        public void SetRectValue(Point startPoint, Point endPoint)
        {
            if (owner == null) return;

            // The end point is clamped to the owner's area, so dragging outside the picture stops
            // at its edge.
            endPoint.X = Math.Min(Double.IsNaN(owner.ActualWidth) ? endPoint.X : owner.ActualWidth, Math.Max(0, endPoint.X));
            endPoint.Y = Math.Min(Double.IsNaN(owner.ActualHeight) ? endPoint.Y : owner.ActualHeight, Math.Max(0, endPoint.Y));

            var rect = new Rect(startPoint, endPoint);

            // Size change process
            var newWidth = Math.Max(Math.Min(rect.Width, MaxWidth), MinWidth);
            var newHeight = Math.Max(Math.Min(rect.Height, MaxHeight), MinHeight);
            // The size is first limited to the minimum and maximum, then forced to the aspect
            // ratio, so a free-form drag always yields a picture-shaped area.
            KeepAspectRatio(ref newWidth, ref newHeight, false);

            // Translation process
            startPoint.X = endPoint.X < startPoint.X ? startPoint.X - newWidth : startPoint.X;
            startPoint.Y = endPoint.Y < startPoint.Y ? startPoint.Y - newHeight : startPoint.Y;
            rect = new Rect(startPoint, new Size(newWidth, newHeight));

            //If you do not fit in the range of the movable area
            this.KeepInMovableRegion(ref rect);

            //Set the size to 0 if it is less than the minimum value
            if (rect.Width < ViewerPTZControl.MinTrimImageWidth)
            {
                rect.Width = 0;
                rect.Height = 0;
            }

            RectValue = rect;

        }

    }

}
