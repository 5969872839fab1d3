/*
 * Provides the draggable, resizable preview rectangle on the mask screen, built on RectControl.
 * Mouse moves are classified by GetAreaType into an edge band or the inner area. GetCursor turns
 * that area into a cursor, and UserControl_MouseMove uses the area recorded at mouse-down
 * (downArea) to choose between ResizeByDrag and MoveByDrag. Each step of a drag writes RectValue
 * and then raises DragMoveCompleted. IsDraggable switches movement, resizing and the four edge
 * handle visuals on or off together.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives; 
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Selnevel.Common.Control;

namespace Selnevel.AdminTool.Mask
{
    /// <summary>
    /// PreviewFrame.xaml の相互作用ロジック
    /// </summary>
    public partial class PreviewFrame : RectControl
    {
        /// <summary>
        /// DraggableプロパティをIsMovableプロパティにセットする。
        /// </summary>
        public bool IsDraggable
        {
            get
            {
                return IsMovable;
            }
            // Turning dragging off mid-drag ends the drag state first, so that a drag in progress
            // does not keep running with movement disabled. The getter reports only IsMovable,
            // which stays in step with IsResizeable because this setter is the place that writes
            // both.
            set
            {
                if (!value && isDragging)
                {
                    SetDragState(false);
                }
                IsMovable = value;
                IsResizeable = value;

                this.Control_Rectangle_Left.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.Control_Rectangle_Top.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.Control_Rectangle_Right.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                this.Control_Rectangle_Bottom.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public PreviewFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初回のLoaded時に枠の色を設定する。
        /// </summary>
        protected override void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the border colour setup run only on the first Loaded, even if
            // the control is unloaded and loaded again.
            this.Loaded -= UserControl_Loaded;
            base.UserControl_Loaded(sender, e);

            BorderBrush = new SolidColorBrush(MaskInfo.ConvertColorTypeToColor(MaskInfo.ColorType.Black));
        }

        /// <summary>
        /// 指定したエリアに相応しいCorsorを返す。
        /// </summary>
        /// <param name="type">マウスカーソルのエリア。</param>
        /// <returns>指定したエリアの形を返す。</returns>
        protected override System.Windows.Input.Cursor GetCursor(AreaType type)
        {
            // While dragging is disabled, every area gets the default cursor, so the edges give no
            // resize hint.
            if (!IsDraggable)
            {
                return defaultCursor;
            }

            switch (type)
            {
            case AreaType.None:
                return defaultCursor;
            case AreaType.Top:
            case AreaType.Bottom:
                return Cursors.SizeNS;
            case AreaType.Left:
            case AreaType.Right:
                return Cursors.SizeWE;
            // Inner, the only other value GetAreaType returns, gets the move cursor.
            default:
                return Cursors.SizeAll;
            }
        }

        /// <summary>
        /// 現在のマウスの座標がどのエリア内にあるかをBit演算で返す。
        /// </summary>
        /// <param name="p">マウスのベース座標。</param>
        /// <returns>エリアの形。</returns>
        protected override AreaType GetAreaType(Point p)
        {
            // Each edge band is the border plus twice the assist thickness, capped at half the
            // size so opposite bands cannot overlap on a small frame. Example: Width 100,
            // BorderThickness 2, AssistThickness 3 give left 8 and right 92; with Width 10 both
            // become 5.
            double left = Math.Min(BorderThickness + AssistThickness * 2, Width / 2);
            double top = Math.Min(BorderThickness + AssistThickness * 2, Height / 2);
            double right = Math.Max(Width - BorderThickness - AssistThickness * 2, Width / 2);
            double bottom = Math.Max(Height - BorderThickness - AssistThickness * 2, Height / 2);
            AreaType type = AreaType.None;
            // The if/else order sets at most one flag, so corners resolve to a single edge:
            // bottom-left and top-left count as Left, bottom-right as Bottom, top-right as Right.
            // No combined corner area is ever returned.
            if (p.X <= left)
            {
                type |= AreaType.Left;
            }
            else if (bottom <= p.Y)
            {
                type |= AreaType.Bottom;
            }
            else if (right <= p.X)
            {
                type |= AreaType.Right;
            }
            else if (p.Y <= top)
            {
                type |= AreaType.Top;
            }
            if (type != AreaType.None)
            {
                return type;
            }
            return AreaType.Inner;
        }

        /// <summary>
        /// Movable、Resizeable時にマウスポイントの移動に合わせて座標を算出しRectValueプロパティへ変更を保存する。
        /// </summary>
        protected override void UserControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (owner == null)
            {
                return;
            }
            // The mouse point is taken relative to the owner for the drag arithmetic, but relative
            // to this control for hit-testing.
            overPoint = e.GetPosition(owner);
            overArea = GetAreaType(e.GetPosition(this));
            // During a drag the cursor follows the area where the button went down, not the area
            // currently under the mouse.
            owner.Cursor = GetCursor((isDragging) ? downArea : overArea);
            if (!isDragging)
            {
                return;
            }
            // Only the four single edges resize; Inner and any other area move the whole frame.
            if (downArea == AreaType.Top || downArea == AreaType.Bottom || downArea == AreaType.Left || downArea == AreaType.Right)
            {
                if (IsResizeable)
                {
                    ResizeByDrag();
                    if (DragMoveCompleted != null)
                    {
                        DragMoveCompleted();
                    }
                }
            }
            else
            {
                if (IsMovable)
                {
                    MoveByDrag();
                    if (DragMoveCompleted != null)
                    {
                        DragMoveCompleted();
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ中にリサイズを行う。
        /// </summary>
        protected override void ResizeByDrag()
        {
            if (!isDragging || !IsResizeable || IsUniform)
            {
                return;
            }
            // The anchor is the edge opposite the one being dragged, and it stays fixed. Dragging
            // Left anchors at oldRect.Right, dragging Top anchors at oldRect.Bottom, and otherwise
            // the anchor is oldRect.Left/Top.
            Point tmpAnchor = new Point(oldRect.Left, oldRect.Top);
            if ((downArea & AreaType.Left) == AreaType.Left)
            {
                tmpAnchor.X = oldRect.Right;
            }
            if ((downArea & AreaType.Top) == AreaType.Top)
            {
                tmpAnchor.Y = oldRect.Bottom;
            }

            Point startAnchor = tmpAnchor;
            Point limitPoint = startAnchor;
            if ((downArea & (AreaType.Right | AreaType.Left)) != 0)
            {
                limitPoint.X = overPoint.X;
                KeepInMovableRegion(ref limitPoint, startAnchor);

                // Example for a Right drag with oldRect from 10 to 50: the mouse at 80 gives
                // movedWidth 70 and Rect(10, …, 70); the mouse at 5 gives -5, which falls to the
                // 1-pixel case at x 10, so the edge cannot cross the anchor.
                double movedWidth = Math.Round(limitPoint.X - startAnchor.X);
                double x = (movedWidth < 0) ? Math.Round(startAnchor.X + movedWidth) : Math.Round(startAnchor.X);
                if ((downArea & AreaType.Right) == AreaType.Right)
                {
                    if (movedWidth > 1)
                    {
                        this.RectValue = new Rect(x, RectValue.Top, Math.Abs(movedWidth), RectValue.Height);
                    }
                    else
                    {
                        this.RectValue = new Rect(startAnchor.X, RectValue.Top, 1.0, RectValue.Height);
                    }
                }
                else if ((downArea & AreaType.Left) == AreaType.Left)
                {
                    // Example for a Left drag anchored at 50: the mouse at 20 gives movedWidth -30
                    // and Rect(20, …, 30); the mouse at 60 gives 10, which collapses the frame to
                    // width 1 at x 49, just left of the anchor.
                    if (movedWidth < -1)
                    {
                        this.RectValue = new Rect(x, RectValue.Top, Math.Abs(movedWidth), RectValue.Height);
                    }
                    else
                    {
                        this.RectValue = new Rect(startAnchor.X - 1.0, RectValue.Top, 1.0, RectValue.Height);
                    }
                }
            }
            if ((downArea & (AreaType.Top | AreaType.Bottom)) != 0)
            {
                // The vertical case mirrors the horizontal one. Top drags need movedHeight below
                // -1, Bottom drags above 1, and otherwise the height clamps to 1 next to the
                // anchor.
                limitPoint.Y = overPoint.Y;
                KeepInMovableRegion(ref limitPoint, startAnchor);

                double movedHeight = Math.Round(limitPoint.Y - startAnchor.Y);
                double y = (movedHeight < 0) ? Math.Round(startAnchor.Y + movedHeight) : Math.Round(startAnchor.Y);
                if ((downArea & AreaType.Top) == AreaType.Top)
                {
                    if (movedHeight < -1)
                    {
                        this.RectValue = new Rect(RectValue.Left, y, RectValue.Width, Math.Abs(movedHeight));
                    }
                    else
                    {
                        this.RectValue = new Rect(RectValue.Left, startAnchor.Y - 1.0, RectValue.Width, 1.0);
                    }
                }
                else if ((downArea & AreaType.Bottom) == AreaType.Bottom)
                {
                    if (movedHeight > 1)
                    {
                        this.RectValue = new Rect(RectValue.Left, y, RectValue.Width, Math.Abs(movedHeight));
                    }
                    else
                    {
                        this.RectValue = new Rect(RectValue.Left, startAnchor.Y, RectValue.Width, 1.0);
                    }
                }
            }
        }
    }
}
