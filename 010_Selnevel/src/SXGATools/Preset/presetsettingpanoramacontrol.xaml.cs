/*
 * Draws two frames over the panorama image from PanoramaControl: one for the camera's reachable
 * area and a draggable preview frame that stands for a preset's pan, tilt and zoom. Camera replies
 * arrive in CameraInformationCompleted, which builds range and panorama data and raises the update
 * events on the UI thread. SetVisibleAreaFrame handles those events by sizing both frames and
 * setting the preview frame's limits. Preset values come in through SetPreviewFrame, and mouse
 * clicks or drags come back through PreviewFrameDraggedOrMoved; both update PreviewFrameInfo and
 * raise ChangePreviewFrameCompleted. DegreeToCtrl and CtrlToDegree convert between angles and
 * screen coordinates, and in angle space tilt grows upward, so a rectangle's top has the larger
 * tilt.
 */
using System;
using System.Linq;
using Selnevel.SXGATools.Common.Control;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using System.Windows;
using Selnevel.SXGATools.Common.Tools;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Input;

namespace Selnevel.SXGATools.Preset
{
    /// <summary>
    /// パノラマ画像上にプリセットプレビューを表示するコントロールクラス
    /// </summary>
    public partial class PresetSettingPanoramaControl : PanoramaControl
    {
        /// <summary>
        /// カメラから取得するパラメータ
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Each value also serves as the index into cameraInfoParameters,
            /// cameraInfoParametersType and the returned value array, so all three must stay in the
            /// same order.
            /// </summary>
            ZoomDigitalBoundary = 0, // ズームデジタルZOOM切替境界
            ZoomLimitMax = 1, // ズームの最大値
            PanLimitMin = 2, // パンの最小値
            PanLimitMax = 3, // パンの最大値
            TiltLimitMin = 4, // チルトの最小値
            TiltLimitMax = 5, // チルトの最大値
            PanoramaView = 6, // パノラマの撮影範囲
            PanoramaImage = 7, // パノラマの画像サイズ
        }

        /// <summary>
        /// カメラから取得するパラメータの名前
        /// </summary>
        private static string[] cameraInfoParameters = new string[8]{
            "c.1.zoom.d",
            "c.1.zoom.limit.max",
            "c.1.pan.limit.min",
            "c.1.pan.limit.max",
            "c.1.tilt.limit.min",
            "c.1.tilt.limit.max",
            "c.1.panorama.1.view",
            "c.1.panorama.1.image"
        };

        /// <summary>
        /// カメラから取得するパラメータのタイプ
        /// </summary>
        private static Type[] cameraInfoParametersType = new Type[8]{
            typeof(int),
            typeof(int),
            typeof(int),
            typeof(int),
            typeof(int),
            typeof(int),
            typeof(Rect),
            typeof(string)
        };

        /// <summary>
        /// プレビュー位置が更新されたときのイベントのデリゲート
        /// </summary>
        /// <param name="info"></param>
        public delegate void ChangePreviewFrameCompletedDelegate(PTZInfo info);
        /// <summary>
        /// プレビュー位置が更新されたときのイベント
        /// </summary>
        public event ChangePreviewFrameCompletedDelegate ChangePreviewFrameCompleted = null;

        /// <summary>
        /// プレビュー枠のドラッグを許可するかどうかを指定する
        /// </summary>
        public Boolean IsPreviewFrameControlable
        {
            // This property is write-only, and one flag turns both dragging and resizing of the
            // preview frame on or off together.
            set
            {
                Control_CommonControl_PreviewFrame.IsMovable = value;
                Control_CommonControl_PreviewFrame.IsResizeable = value;
            }
        }

        /// <summary>
        /// プレビュー枠の情報を保持する
        /// </summary>
        public PTZInfo PreviewFrameInfo { get; set; }

        /// <summary>
        /// プレビュー枠を最大倍率にしたときの、プレビュー枠が配置可能な領域
        /// </summary>
        private Rect movableRegionOfMaxWide = Rect.Empty;

        /// <summary>
        /// マウス左ボタンが押されているかどうか
        /// </summary>
        private bool isMouseLeftButtonDown;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PresetSettingPanoramaControl()
        {
            InitializeComponent();

            // Created here so that PreviewFrameInfo is non-null when SetPreviewFrame or
            // PreviewFrameDraggedOrMoved copy values into it.
            this.PreviewFrameInfo = new PTZInfo();

            // 可動範囲情報の更新に成功したときの処理
            this.MovableAreaInfoUpdated += new UpdateMovableAreaInfoCompleted(SetVisibleAreaFrame);
            // パノラマ画像上の可動範囲枠情報の更新に成功したときの処理
            this.VisibleAreaInfoUpdated += new UpdateVisibleAreaInfoCompleted(SetVisibleAreaFrame);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_UserControl_PresetSettingPanoramaControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first makes this setup run only once, because WPF can raise Loaded again
            // when the control is re-added to the tree. A second run would subscribe the drag
            // handlers twice.
            this.Loaded -= Control_UserControl_PresetSettingPanoramaControl_Loaded;

            // 枠(Selnevel.SXGATools.Common.Control.RectControl)の

            // 枠線の太さ
            this.Control_CommonControl_VisibleAreaFrame.BorderThickness = 1.5;
            this.Control_CommonControl_PreviewFrame.BorderThickness = 1.5;

            // プレビュー枠の枠線の色
            this.Control_CommonControl_PreviewFrame.BorderBrush = Brushes.Yellow;

            // プレビュー枠をドラッグ移動したとき等のイベント
            this.Control_CommonControl_PreviewFrame.DragEnterCompleted += new RectControl.DragDelegate(PreviewFrameDragEnterCompleted);
            // The three drag callbacks work together: the first narrows the allowed region when a
            // move starts, the second restores it when the drag ends, and the third turns each
            // move into new pan, tilt and zoom values.
            this.Control_CommonControl_PreviewFrame.DragLeaveCompleted += new RectControl.DragDelegate(PreviewFrameDragLeaveCompleted);
            this.Control_CommonControl_PreviewFrame.DragMoveCompleted += new RectControl.DragDelegate(PreviewFrameDraggedOrMoved);

        }

        /// <summary>
        /// パノラマ画像上に可動範囲枠を表示する
        /// </summary>
        /// <param name="info">更新内容</param>
        private void SetVisibleAreaFrame(object info)
        {
            // The update payload is ignored; only the control's own movableAreaInfo and
            // visibleAreaInfo are read. Until the range data is complete this returns early and
            // leaves movableRegionOfMaxWide empty, so the region helpers below do nothing.
            if (!this.movableAreaInfo.IsFill)
            {
                return;
            }

            // プレビュー枠を配置可能な領域を設定(可動範囲情報は最大倍率時のもので、ズーム倍率の違いによる配置可能な範囲の違いはコントロール側で調整する)
            this.movableRegionOfMaxWide = DegreeToCtrl(new Rect(
                this.movableAreaInfo.VisibleArea.Left,
                this.movableAreaInfo.VisibleArea.Top,
                this.movableAreaInfo.VisibleArea.Width,
                this.movableAreaInfo.VisibleArea.Height));


            // 可動範囲枠を表示する
            int left = (visibleAreaInfo.Left == int.MinValue) ? movableAreaInfo.VisibleArea.Left : Math.Max(visibleAreaInfo.Left, movableAreaInfo.VisibleArea.Left);
            // Each side of the visible area frame is the tighter of the visibleAreaInfo side and
            // the reachable side, and int.MinValue means that side is not set. Because tilt grows
            // upward, top takes the smaller value and bottom the larger. Example: reachable left
            // -170 and right 170, with visible left -50 and right unset, give left -50, right 170
            // and width 220.
            int top = (visibleAreaInfo.Top == int.MinValue) ? movableAreaInfo.VisibleArea.Top : Math.Min(visibleAreaInfo.Top, movableAreaInfo.VisibleArea.Top);
            int right = (visibleAreaInfo.Right == int.MinValue) ? movableAreaInfo.VisibleArea.Right : Math.Min(visibleAreaInfo.Right, movableAreaInfo.VisibleArea.Right);
            int bottom = (visibleAreaInfo.Bottom == int.MinValue) ? movableAreaInfo.VisibleArea.Bottom : Math.Max(visibleAreaInfo.Bottom, movableAreaInfo.VisibleArea.Bottom);

            int width = Math.Abs(left - right);
            int height = Math.Abs(top - bottom);

            this.Control_CommonControl_VisibleAreaFrame.RectValue = DegreeToCtrl(
                new Rect(left, top, width, height));

            // VisibleAreaInfoが設定されていない場合、枠は非表示
            this.Control_CommonControl_VisibleAreaFrame.Visibility = visibleAreaInfo.IsApply ? Visibility.Visible : Visibility.Collapsed;

            // プレビュー枠を表示する
            // 可動範囲枠にあわせた配置可能領域の設定
            this.Control_CommonControl_PreviewFrame.MovableRegion = DegreeToCtrl(new Rect(
                this.movableAreaInfo.VisibleArea.Left,
                this.movableAreaInfo.VisibleArea.Top,
                this.movableAreaInfo.VisibleArea.Width,
                this.movableAreaInfo.VisibleArea.Height));

            // ズーム倍率にあわせたプレビュー枠の最大サイズを計算(表現方法調整のため計算された値を調整している)
            Size ctrlSize = DegreeToCtrl(new Size(
                this.movableAreaInfo.ZoomMax,
                ((this.movableAreaInfo.ZoomMax * 3) + 7) / 4));

            // プレビュー枠のサイズを最大プレビューサイズに設定する
            this.Control_CommonControl_PreviewFrame.MaxWidth = ctrlSize.Width;
            this.Control_CommonControl_PreviewFrame.MaxHeight = ctrlSize.Height;

            // The largest frame is ZoomMax wide and (ZoomMax * 3 + 7) / 4 high, about three
            // quarters of the width in integer math. For ZoomMax 100 that is 100 by 76 in degrees,
            // and the frame control receives this height-to-width ratio as its shape.
            this.Control_CommonControl_PreviewFrame.AspectRatio = ctrlSize.Height / ctrlSize.Width;

            // プレビュー枠の配置
            this.SetPreviewFrame(null);
        }

        /// <summary>
        /// プレビュー位置を設定する
        /// </summary>
        /// <param name="info"></param>
        public void SetPreviewFrame(PTZInfo info)
        {
            Rect previewRect  = new Rect(0, 0, 0, 0);

            // A non-null info is stored even when it fails the checks below. PreviewFrameInfo can
            // therefore hold values that are out of range or partly int.MinValue, and
            // SetVisibleAreaFrameColor tolerates int.MinValue entries.
            if (null != info)
            {
                // プレビュー枠の情報を保持する
                this.PreviewFrameInfo.Copy(info);
            }

            // The frame is drawn only when every value is set, the range data is complete and each
            // value lies within its min–max range, bounds included. Anything else, null included,
            // takes the else branch.
            if (info != null
                && int.MinValue != info.Pan
                && int.MinValue != info.Tilt
                && int.MinValue != info.Zoom
                // 可動範囲情報が設定した後にプレビュー位置が更新される保証はないので判定を入れておく
                && movableAreaInfo.IsFill
                // nullでない + パンチルトズームの値がMovableAreaInfo(各値はint.MinValueではない)の範囲内
                && info.Pan <= movableAreaInfo.PanMax
                && info.Pan >= movableAreaInfo.PanMin
                && info.Tilt <= movableAreaInfo.TiltMax
                && info.Tilt >= movableAreaInfo.TiltMin
                && info.Zoom <= movableAreaInfo.ZoomMax
                && info.Zoom >= movableAreaInfo.ZoomMin)
            {
                // 設定領域がパノラマ範囲より外にはみ出さないように制限をいれる

                // プレビューが不正にならないように、チェックを行う
                int pan = info.Pan;
                int tilt = info.Tilt;
                int zoom = info.Zoom;

                // 設定枠のWide縦幅を取得
                int wideHeight = (((zoom * 3) + 7) / 8);

                // In degrees the frame is zoom wide and centred on pan/tilt. Its top sits (zoom *
                // 3 + 7) / 8 above tilt, and its left edge (zoom + 1) / 2 left of pan. For pan 0,
                // tilt 0, zoom 60: top = 187 / 8 = 23 and left = -61 / 2 = -30.
                int top = tilt + wideHeight;
                int left = pan - ((zoom + 1) / 2);

                // 設定領域の大きさ
                int width = zoom;
                // The height uses the same three-quarter rule as the largest frame; for zoom 60 it
                // is 187 / 4 = 46.
                int height = ((zoom * 3) + 7) / 4;

                // 設定領域が可動範囲内に収める
                int rangeX = (this.movableAreaInfo.ZoomMax - width + 1) / 2;
                // rangeX and rangeY are half the gap between the largest frame and this one,
                // rounded up. Keeping that margin inside the reachable area matches the region
                // that AdjustMovableRegionForPreviewFrame sets for dragging. For ZoomMax 100 and
                // zoom 60, rangeX = 41 / 2 = 20.
                int rangeY = (((this.movableAreaInfo.ZoomMax * 3) + 7) / 4 - height + 1) / 2;

                // 設定左上座標を確定
                top = Math.Min(top, this.movableAreaInfo.VisibleArea.Top - rangeY);
                // The top is first pulled down to at least rangeY below the area top. If the
                // bottom edge (top - height) would then fall within rangeY of the area bottom, the
                // top is raised instead, so the lower limit wins when the frame cannot fit.
                if (top - height - rangeY < this.movableAreaInfo.VisibleArea.Bottom)
                {
                    top = this.movableAreaInfo.VisibleArea.Bottom + height + rangeY;
                }
                // The horizontal clamp works the same way, and the right limit wins. With an area
                // left edge of -170 and rangeX 20, the frame's left edge is at least -150.
                left = Math.Max(left, this.movableAreaInfo.VisibleArea.Left + rangeX);
                if (left + width + rangeX > this.movableAreaInfo.VisibleArea.Right)
                {
                    left = this.movableAreaInfo.VisibleArea.Right - width - rangeX;
                }

                this.Control_CommonControl_PreviewFrame.RectValue = DegreeToCtrl(
                    new Rect(left, top, width, height));

                // The marker position is read back from the control rather than from the computed
                // rectangle, so it follows the rectangle the frame control holds.
                previewRect = this.Control_CommonControl_PreviewFrame.RectValue;

                // 位置が設定されている場合は、センターマーカの色を変更する
                this.SetCenterMarkerColor(true);
            }
            else
            {
                // The frame is left visible at zero size rather than collapsed, and the red marker
                // shows that no usable position is set.
                this.Control_CommonControl_PreviewFrame.RectValue = DegreeToCtrl(new Rect(0, 0, 0, 0));
                previewRect = DegreeToCtrl(new Rect(0,0,0,0));

                // 位置が設定されていない場合はセンターマーカの色を変更する
                this.SetCenterMarkerColor(false);
            }

            // 表示
            this.Control_CommonControl_PreviewFrame.Visibility = Visibility.Visible;

            // 可動範囲枠の枠線の色を調整する
            this.SetVisibleAreaFrameColor();

            // プレビュー枠の中心にセンターマーカーを配置
            this.SetCenterMarker(
                new Point(
                    previewRect.Left + (previewRect.Width / 2),
                    previewRect.Top + (previewRect.Height / 2)));

            // イベントを投げる
            if (this.ChangePreviewFrameCompleted != null
                && null != info)
            {
                // The event carries the caller's info unchanged, even when it was out of range and
                // not drawn; a null info raises nothing.
                this.ChangePreviewFrameCompleted(info);
            }
        }

        /// <summary>
        /// プレビュー枠のドラッグ開始時の処理
        /// </summary>
        private void PreviewFrameDragEnterCompleted()
        {
            // プレビューエリアストレートで調整
            if (this.Control_CommonControl_PreviewFrame.IsMoving)
            {
                // Only a move narrows the region, so a resize still works within the full area.
                this.AdjustMovableRegionForPreviewFrame();
            }
        }

        /// <summary>
        /// プレビュー枠のドラッグ終了時の処理
        /// </summary>
        private void PreviewFrameDragLeaveCompleted()
        {
            // The full region is restored after every drag, whether it was a move or a resize.
            this.ResetMovableRegion();
        }

        /// <summary>
        /// プレビュー枠のドラッグ中・ドラッグ終了時の処理
        /// </summary>
        private void PreviewFrameDraggedOrMoved()
        {
            // プレビュー枠の中心にセンターマーカーを配置
            this.SetCenterMarker(
                new Point(
                    this.Control_CommonControl_PreviewFrame.RectValue.Left + (this.Control_CommonControl_PreviewFrame.RectValue.Width / 2),
                    this.Control_CommonControl_PreviewFrame.RectValue.Top + (this.Control_CommonControl_PreviewFrame.RectValue.Height / 2)));

            // 位置が設定されている場合は、センターマーカの色を変更する
            this.SetCenterMarkerColor(true);

            PTZInfo previewInfo = new PTZInfo();

            // Converts the frame back to degrees: pan is the horizontal centre, tilt the vertical
            // centre below the top, and zoom the width. The int casts drop fractions toward zero,
            // so a centre at 12.8 becomes pan 12.
            Rect rect = this.CtrlToDegree(this.Control_CommonControl_PreviewFrame.RectValue);

            previewInfo.Pan = (int)(rect.Left + (rect.Width / 2));
            previewInfo.Tilt = (int)(rect.Top - (rect.Height / 2));
            previewInfo.Zoom = (int)rect.Width;

            // 可動範囲内に収まるように制限をかける
            if (this.movableAreaInfo.IsFill)
            {
                // Clamping changes only the reported values; the frame rectangle is not redrawn
                // from them.
                previewInfo.Pan = Math.Min(this.movableAreaInfo.PanMax, previewInfo.Pan);
                previewInfo.Pan = Math.Max(this.movableAreaInfo.PanMin, previewInfo.Pan);

                previewInfo.Tilt = Math.Min(this.movableAreaInfo.TiltMax, previewInfo.Tilt);
                previewInfo.Tilt = Math.Max(this.movableAreaInfo.TiltMin, previewInfo.Tilt);

                previewInfo.Zoom = Math.Min(this.movableAreaInfo.ZoomMax, previewInfo.Zoom);
                previewInfo.Zoom = Math.Max(this.movableAreaInfo.ZoomMin, previewInfo.Zoom);
            }

            // This must come before the colour check, which reads PreviewFrameInfo.
            this.PreviewFrameInfo.Copy(previewInfo);

            this.SetVisibleAreaFrameColor();

            // イベントを投げる
            if (this.ChangePreviewFrameCompleted != null)
            {
                // Unlike SetPreviewFrame, this raises the event with the clamped values.
                this.ChangePreviewFrameCompleted(previewInfo);
            }

        }

        /// <summary>
        /// 可動範囲枠の枠線の色を設定する
        /// </summary>
        private void SetVisibleAreaFrameColor()
        {
            // VisibleInfoが指定されているとき
            if (this.visibleAreaInfo.IsApply)
            {
                // The frame stays blue when any preview value is int.MinValue, because all the
                // checks below are then skipped. When visibleAreaInfo is not applied, the colour
                // is left as it was.
                bool isOutside = false;

                // プレビュー枠
                int pan = this.PreviewFrameInfo.Pan;
                int tilt = this.PreviewFrameInfo.Tilt;
                int zoom = this.PreviewFrameInfo.Zoom;

                if (int.MinValue != pan
                    && int.MinValue != tilt
                    && int.MinValue != zoom)
                {
                    // Topが設定されているとき
                    if (int.MinValue != this.visibleAreaInfo.Top)
                    {
                        // The edges use the same formulas as SetPreviewFrame before its clamping,
                        // so the colour reflects the stored values rather than the drawn
                        // rectangle.
                        int top = tilt + (((zoom * 3) + 7) / 8);

                        // プレビュー枠上部が可動範囲よりも上に位置する場合
                        if (this.visibleAreaInfo.Top < top)
                        {
                            isOutside = true;
                        }
                    }

                    if (int.MinValue != this.visibleAreaInfo.Bottom)
                    {
                        int bottom = tilt - (((zoom * 3) + 7) / 8);

                        // プレビュー枠下部が可動範囲よりも下に位置する場合
                        if (this.visibleAreaInfo.Bottom > bottom)
                        {
                            isOutside = true;
                        }
                    }

                    if (int.MinValue != this.visibleAreaInfo.Left)
                    {
                        int left = pan - ((zoom + 1) / 2);

                        // プレビュー枠左端が可動範囲よりも左に位置する場合
                        if (this.visibleAreaInfo.Left > left)
                        {
                            isOutside = true;
                        }
                    }

                    if (int.MinValue != this.visibleAreaInfo.Right)
                    {
                        int right = pan + ((zoom + 1) / 2);

                        // プレビュー枠右端が可動範囲よりも右に位置する場合
                        if (this.visibleAreaInfo.Right < right)
                        {
                            isOutside = true;
                        }
                    }

                    // Zoom is the frame width, so a value under Tele means the frame is narrower
                    // than allowed, and a value over Wide means it is wider.
                    if (int.MinValue != this.visibleAreaInfo.Tele)
                    {
                        // プレビュー枠ズーム値が可動範囲Tele値よりも小さい場合
                        if (this.visibleAreaInfo.Tele > zoom)
                        {
                            isOutside = true;
                        }
                    }

                    if (int.MinValue != this.visibleAreaInfo.Wide)
                    {
                        // プレビュー枠ズーム値が可動範囲Wide値よりも大きい場合
                        if (this.visibleAreaInfo.Wide < zoom)
                        {
                            isOutside = true;
                        }
                    }
                }

                // 可動範囲から外れる場合には赤色に設定する
                this.Control_CommonControl_VisibleAreaFrame.BorderBrush = isOutside ? Brushes.Red : Brushes.Blue;

            }
        }

        /// <summary>
        /// センターマーカーの色
        /// </summary>
        /// <param name="isPreviewValueEnable">位置が正常に設定されているかどうか</param>
        private void SetCenterMarkerColor(bool isPreviewValueEnable)
        {
            if (isPreviewValueEnable)
            {
                Control_Line_CenterH.Stroke = Brushes.Yellow;
                Control_Line_CenterV.Stroke = Brushes.Yellow;
            }
            else
            {
                Control_Line_CenterH.Stroke = Brushes.Red;
                Control_Line_CenterV.Stroke = Brushes.Red;
            }
        }

        /// <summary>
        /// プレビュー枠にセンターマーカーを合わせるメソッド
        /// </summary>
        /// <param name="point">中心座標</param>
        private void SetCenterMarker(Point point)
        {
            // NaN appears when the source rectangle is empty, because an empty Rect has infinite
            // position and size that sum to NaN. The marker then keeps its last position.
            if (!Double.IsNaN(point.X) && !Double.IsNaN(point.Y))
            {
                // The left and top margins put the centre of the marker group on the point, and
                // the right and bottom margins are kept unchanged.
                Control_Grid_CenterMarkerGroup.Margin = new Thickness(
                    point.X - (Control_Grid_CenterMarkerGroup.Width / 2),
                    point.Y - (Control_Grid_CenterMarkerGroup.Height / 2),
                    Control_Grid_CenterMarkerGroup.Margin.Right,
                    Control_Grid_CenterMarkerGroup.Margin.Bottom);
            }
        }

        /// <summary>
        /// プレビュー枠を移動させるためのマウスクリックの処理(ボタンを離したときに終了)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_UserControl_PresetSettingPanoramaControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click does nothing until the range data is complete. Otherwise the region is
            // narrowed, the frame moves to the click, the new values are reported and the region
            // is restored. This order keeps the move inside the narrowed region.
            if (this.movableAreaInfo.IsFill)
            {
                // プレビューエリアストレートで調整
                this.AdjustMovableRegionForPreviewFrame();

                // 移動開始
                this.Control_CommonControl_PreviewFrame.MoveByMouseClick(
                    e.GetPosition(this),
                    e.GetPosition(this.Control_UserControl_PresetSettingPanoramaControl));

                // プレビュー枠の中心にセンターマーカーを配置
                this.PreviewFrameDraggedOrMoved();

                this.ResetMovableRegion();
            }
       }

        /// <summary>
        /// プレビュー枠を移動させるためのマウスクリックの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_UserControl_PresetSettingPanoramaControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point relative = e.GetPosition(this);

            // イベント通知から取得できないときがあるため、別途チェック。
            if (MouseButtonState.Released == e.LeftButton)
            {
                // The flag is cleared before the check below, so a move after release cannot start
                // a jump.
                isMouseLeftButtonDown = false;
            }

            // 移動開始してなかったら
            // 移動開始する
            if (this.isMouseLeftButtonDown
                && this.movableAreaInfo.IsFill
                && !this.Control_CommonControl_PreviewFrame.IsMoving)
            {
                // プレビューエリアストレートで調整
                this.AdjustMovableRegionForPreviewFrame();
                // A move jumps the frame only if an earlier move already saw the button pressed
                // and the frame is not being dragged itself. The flag is set at the end of this
                // handler, so the first pressed move only arms it. The flag is not cleared after a
                // jump, so each later pressed move jumps again while the frame is not moving.
                this.Control_CommonControl_PreviewFrame.MoveByMouseClick(
                    e.GetPosition(this),
                    e.GetPosition(this.Control_UserControl_PresetSettingPanoramaControl));

                // プレビュー枠の中心にセンターマーカーを配置
                this.PreviewFrameDraggedOrMoved();

                this.ResetMovableRegion();
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                isMouseLeftButtonDown = true;
            }
        }

        /// <summary>
        /// プレビュー枠配置可能領域(movableRegion)の調整メソッド
        /// PreviewFrame.MovableRegion = プレビュー枠が配置可能な領域(movableRegionOfMaxWide)
        ///                            + 可動範囲をプレビュー枠の最小倍率に設定したときの領域
        ///                              - 可動範囲をプレビュー枠の最大倍率に設定したときの領域
        /// ドラッグしているときに使用する
        /// </summary>
        private void AdjustMovableRegionForPreviewFrame()
        {
            // 可動範囲情報が更新された後にアクセスする保障がないので判定を行う
            if (!this.movableRegionOfMaxWide.IsEmpty)
            {
                // プレビュー枠の最大・最小サイズの差分(図の斜線部分)を求める
                double diffWidth = this.Control_CommonControl_PreviewFrame.MaxWidth - this.Control_CommonControl_PreviewFrame.Width;
                // The region shrinks by half the size gap on every side. Example: a region 400
                // wide starting at x 0, with MaxWidth 200 and a frame 100 wide, gives diffWidth
                // 100, so the frame may be placed from x 50 across a width of 300.
                double diffHeight = this.Control_CommonControl_PreviewFrame.MaxHeight - this.Control_CommonControl_PreviewFrame.Height;

                // プレビュー枠のサイズが最小でドラッグしているときに、プレビュー枠最大・最小時の斜線領域を
                // はみ出さないようにする
                this.Control_CommonControl_PreviewFrame.MovableRegion = new Rect(
                    this.movableRegionOfMaxWide.Left + (diffWidth / 2),
                    this.movableRegionOfMaxWide.Top + (diffHeight / 2),
                    this.movableRegionOfMaxWide.Width - diffWidth,
                    this.movableRegionOfMaxWide.Height - diffHeight);
            }
        }

        /// <summary>
        /// プレビュー枠配置可能領域(movableRegion)の調整メソッド
        /// PreviewFrame.MovableRegion = プレビュー枠が配置可能な領域(movableRegionOfMaxWide)
        /// ドラッグを終了した時に使用する
        /// </summary>
        private void ResetMovableRegion()
        {
            // 可動範囲情報が更新された後にアクセスする保障がないので判定を行う
            if (!this.movableRegionOfMaxWide.IsEmpty)
            {
                // Restores the region that SetVisibleAreaFrame computed for the largest frame.
                this.Control_CommonControl_PreviewFrame.MovableRegion = this.movableRegionOfMaxWide;
            }
        }

        /// <summary>
        /// カメラ情報を受け取る処理
        /// </summary>
        /// <param name="cameraInfo">カメラから取得した情報</param>
        public override void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // カメラから取得する値
            CameraInformation.CameraOperator[] ops;
            // The switch below reads the result by index through CameraInfoParameter, typed as
            // listed in cameraInfoParametersType. A null entry leaves the matching field at its
            // default.
            object[] disp = cameraInfo.GetLastCameraInformationArray(
                PresetSettingPanoramaControl.cameraInfoParameters,
                PresetSettingPanoramaControl.cameraInfoParametersType,
                out ops);

            // 可動範囲情報
            PanoramaControl.MovableAreaInfo movableArea = new MovableAreaInfo();

            // パノラマ画像の撮影範囲情報
            Rect panoramaInfo = Rect.Empty;
            // パノラマ画像の画像サイズ情報
            Size panoramaImageSize = Size.Empty;

            // 全パラメタについて値があるかを確認する
            for (int i = 0; i < disp.Length; i++)
            {
                if (null == disp[i])
                {
                    continue;
                }

                // An entry whose runtime type does not match the expected type is skipped, just
                // like a null entry.
                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ZoomDigitalBoundary:
                        if (disp[i] is int)
                        {
                            // The digital zoom boundary becomes ZoomMin, so range checks treat it
                            // as the smallest zoom value.
                            movableArea.ZoomMin = (int)disp[i];
                        }
                        break;
                    case CameraInfoParameter.ZoomLimitMax:
                        if (disp[i] is int)
                        {
                            movableArea.ZoomMax = (int)disp[i];
                        }
                        break;
                    case CameraInfoParameter.PanLimitMin:
                        if (disp[i] is int)
                        {
                            movableArea.PanMin = (int)disp[i];
                        }
                        break;
                    case CameraInfoParameter.PanLimitMax:
                        if (disp[i] is int)
                        {
                            movableArea.PanMax = (int)disp[i];
                        }
                        break;
                    case CameraInfoParameter.TiltLimitMin:
                        if (disp[i] is int)
                        {
                            movableArea.TiltMin = (int)disp[i];
                        }
                        break;
                    case CameraInfoParameter.TiltLimitMax:
                        if (disp[i] is int)
                        {
                            movableArea.TiltMax = (int)disp[i];
                        }
                        break;
                    case CameraInfoParameter.PanoramaView:
                        if (disp[i] is Rect)
                        {
                            panoramaInfo = (Rect)disp[i];
                        }
                        break;
                    case CameraInfoParameter.PanoramaImage:
                        if (disp[i] is string)
                        {
                            string panoramaImageSizeString = (string)disp[i];
                            char[] toHalf = {':', 'x'};
                            // Splitting on ':' and 'x' treats the first two non-empty parts as
                            // width and height, so "640x480" gives 640 by 480. Non-numeric parts
                            // make int.Parse throw, and fewer than two parts leave the size empty.
                            string[] sizes = panoramaImageSizeString.Split(toHalf, StringSplitOptions.RemoveEmptyEntries);

                            if (sizes.Length >= 2
                                && sizes[0] != null
                                && sizes[1] != null)
                            {
                                panoramaImageSize = new Size(int.Parse(sizes[0]), int.Parse(sizes[1]));
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            // 可動範囲情報を更新する
            if (!movableArea.IsEmpty
                  && null != MovableAreaInfoUpdated)
            {
                // Dispatcher.Invoke runs the handlers on the control's UI thread and waits for
                // them to finish. SetVisibleAreaFrame is among these handlers.
                this.Dispatcher.Invoke(MovableAreaInfoUpdated, movableArea);
            }

            // パノラマ画像の撮影範囲情報、サイズ情報が存在するときは、情報を更新する
            if ((!panoramaInfo.IsEmpty
                || !panoramaImageSize.IsEmpty)
                && null != PanoramaInfoUpdated)
            {
                // This is sent when either the view or the image size is present, so the other may
                // still be empty.
                this.Dispatcher.Invoke(PanoramaInfoUpdated, panoramaInfo, panoramaImageSize);
            }
        }
    }
}
