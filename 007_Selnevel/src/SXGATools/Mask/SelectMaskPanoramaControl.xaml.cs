/*
 * Shows up to eight mask rectangles over a panorama image, lets the user pick one by clicking, and
 * lets the user move the selected one by dragging its focus frame; DegreeToCtrl and CtrlToDegree
 * convert between camera angles and screen positions. Mask data from the camera arrives in
 * AdminGetCompleted, is parsed per mask slot and is raised through MaskInfoUpdated, whose handlers
 * first merge it into maskInfos (SetMaskInfo) and then redraw the matching Rectangle
 * (SetMaskToRectangle). Pan, tilt, zoom and image-shift values come in through
 * CameraInformationCompleted. A drag rewrites the selected mask's pan and tilt, and the
 * control-right reply that follows either keeps the change or rolls it back to BeforeDragMaskInfo.
 * When pan/tilt is not controllable, pan and tilt are pinned to zero and the focus frame stops
 * accepting drags.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Selnevel.SXGATools.Common.Control;
using Selnevel.SXGATools.Common.NetWork.AdminSet;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using Selnevel.SXGATools.Common.Tools;
using System.Windows.Threading;

namespace Selnevel.SXGATools.Mask
{
    /// <summary>
    /// マスクの選択可能な画角制御パノラマイメージビューアユーザコントロール
    /// </summary>
    public partial class SelectMaskPanoramaControl : PanoramaControl
    {
        #region private
        #region フィールド
        /// <summary>
        /// マスク枠線の太さ
        /// </summary>
        private const double MASK_RECT_THICKNESS = 1.5;
        /// <summary>
        /// フォーカス枠線の太さ
        /// </summary>
        private const double FOCUS_RECT_THICKNESS = 1;
        /// <summary>
        /// 可視範囲の枠線の太さ
        /// </summary>
        private const double VISIBLE_RECT_THICKNESS = 1.5;
        /// <summary>
        /// 最大マスク枚数
        /// </summary>
        private const int MASK_COUNT = 8;

        /// <summary>
        /// マスクコントロールの配列
        /// </summary>
        private Rectangle[] maskControls;
        /// <summary>
        /// マスクの情報が格納された配列。
        /// </summary>
        protected MaskInfo[] maskInfos = new MaskInfo[MASK_COUNT];
        /// <summary>
        /// 制御を可能とするパノラマ位置の真偽
        /// </summary>
        private bool currentControlablePT = true;

        /// <summary>
        /// 選択中のマスクの番号。
        /// -1 の場合は非選択。
        /// 0 から <see cref="MASK_COUNT"/>-1 は
        /// <see cref="maskControls"/>および<see cref="maskInfos"/>の値を指定する
        /// </summary>
        private int select = -1;
        /// <summary>
        /// ドラッグ開始位置
        /// </summary>
        private Point dragPoint = new Point(double.NaN, double.NaN);
        /// <summary>
        /// ドラッグ中かどうか
        /// </summary>
        private bool IsDragging { get { return !(double.IsNaN(dragPoint.X) || double.IsNaN(dragPoint.Y)) && dragMaskInfo != null; } }

        /// <summary>
        /// ドラッグ後、マスク値に変更を加える基準のマスク
        /// </summary>
        private MaskInfo dragMaskInfo;
        /// <summary>
        /// ドラッグ開始時のマスク情報
        /// </summary>
        public MaskInfo BeforeDragMaskInfo;
        /// <summary>
        /// ドラッグ終了後、制御権を取得しているかどうか。
        /// 制御権要求が戻ってくるまではここが true のままである。
        /// <see cref="ClaimControlRightCompleted"/> event
        /// <see cref="ControlRightExcept"/> event
        /// </summary>
        public bool IsGettingControlRightToDrag = false;

        /// <summary>
        /// 初回のカメラ情報読み込みかどうか
        /// </summary>
        private bool isFirstCameraInfoLoading = true;

        #region カメラ情報
        /// <summary>
        /// カメラの現在のパン設定値
        /// </summary>
        private int currentPan = int.MinValue;
        /// <summary>
        /// カメラの現在のパン可動範囲最小値
        /// </summary>
        private int currentPanLimitMin = int.MinValue;
        /// <summary>
        /// カメラの現在のパン可動範囲最大値
        /// </summary>
        private int currentPanLimitMax = int.MinValue;
        /// <summary>
        /// カメラの現在のチルト設定値
        /// </summary>
        private int currentTilt = int.MinValue;
        /// <summary>
        /// カメラの現在のチルト可動範囲最小値
        /// </summary>
        private int currentTiltLimitMin = int.MinValue;
        /// <summary>
        /// カメラの現在のチルト可動範囲最大値
        /// </summary>
        private int currentTiltLimitMax = int.MinValue;
        /// <summary>
        /// カメラの現在のズーム設定値
        /// </summary>
        private int currentZoom = int.MinValue;
        /// <summary>
        /// カメラの現在のズーム可動範囲最小値
        /// </summary>
        private int currentZoomLimitMin = int.MinValue;
        /// <summary>
        /// カメラの現在のズーム可動範囲最大値
        /// </summary>
        private int currentZoomLimitMax = int.MinValue;
        /// <summary>
        /// カメラの現在のパン・チルト補正のON/OFF
        /// ※AutologicIS off : 0
        ///   AutologicIS on1 : 1
        ///   AutologicIS on2 : 2
        /// </summary>
        private int currentISMode = 0;
        #endregion
        #endregion

        #region プロパティ
        /// <summary>
        /// マスク情報更新時のイベントデリゲート
        /// </summary>
        /// <param name="info">マスク情報</param>
        /// <param name="maskNum">マスク番号</param>
        /// <param name="getItem">更新する項目</param>
        public delegate void UpdateMaskInfoCompleted(MaskInfo info, int maskNum, MaskInfo.ItemFlag getItem);
        /// <summary>
        /// マスク情報更新時の通知イベント
        /// </summary>
        public event UpdateMaskInfoCompleted MaskInfoUpdated;
        /// <summary>
        /// パン・チルト制御可否変更時のイベントデリゲート
        /// </summary>
        /// <param name="isControlable">制御可能かどうか</param>
        public delegate void UpdateControlablePTStateCompleted(bool isControlable);
        /// <summary>
        /// パン・チルト制御可否変更時の通知イベント
        /// </summary>
        public event UpdateControlablePTStateCompleted ControlablePTStateUpdated;
        /// <summary>
        /// マスク選択完了時のイベントデリゲート。引数は選択されたマスク情報
        /// </summary>
        /// <param name="info">選択されたマスク情報</param>
        public delegate void SelectMaskCompleted(MaskInfo info);
        /// <summary>
        /// マスク選択完了時の外部通知イベント。
        /// </summary>
        public event SelectMaskCompleted MaskSelected;
        /// <summary>
        /// マスクドラッグ移動完了時のイベントデリゲート
        /// </summary>
        /// <param name="info">移動されたマスク情報</param>
        /// <param name="setItem">変更された項目</param>
        public delegate void DragMoveMaskCompleted(MaskInfo info, MaskInfo.ItemFlag setItem);
        /// <summary>
        /// マスクドラッグ移動完了時の外部通知イベント。
        /// </summary>
        public event DragMoveMaskCompleted MaskDragMoved;
        /// <summary>
        /// マスクドラッグ終了時のイベントデリゲート
        /// </summary>
        public delegate void DragLeaveMaskCompleted();
        /// <summary>
        /// マスクドラッグ終了時の外部通知イベント。
        /// </summary>
        public event DragLeaveMaskCompleted MaskDragLeft;

        /// <summary>
        /// 現在選択されているマスクの番号を取得、設定します。
        /// <para>値は 0 から <see cref="MASK_COUNT"/> - 1 の値</para>
        /// <para>選択指定が行われていない場合 -1</para>
        /// </summary>
        public int Select
        {
            get
            {
                // The backing field keeps whatever the setter was given, so any value outside 0 to
                // MASK_COUNT-1 is reported as -1.
                if (0 <= select && select < MASK_COUNT)
                {
                    return select;
                }
                return -1;
            }
            set
            {
                // Only a different, previously selected rectangle drops back to Z-index 0.
                // Reassigning the same value, as SetMaskToRectangle does with "Select = Select",
                // skips this step and only re-places the focus frame and re-raises MaskSelected.
                if (0 <= select && select < MASK_COUNT && select != value)
                {
                    Panel.SetZIndex(maskControls[select], 0);
                }
                select = value;
                if (0 <= value && value < MASK_COUNT)
                {
                    // The frame surrounds the mask control by FOCUS_RECT_THICKNESS on every side.
                    // For example, a mask at margin (100, 50) sized 40×30 gives a frame at (99,
                    // 49) sized 42×32; the literal 1 equals FOCUS_RECT_THICKNESS.
                    Control_CommonControl_Focus.RectValue = new Rect(maskControls[value].Margin.Left - 1, maskControls[value].Margin.Top - 1, maskControls[value].Width + FOCUS_RECT_THICKNESS * 2, maskControls[value].Height + FOCUS_RECT_THICKNESS * 2);
                    Control_CommonControl_Focus.Visibility = Visibility.Visible;
                    // Z-index 1 draws the selected rectangle above any overlapping masks, which
                    // stay at 0.
                    Panel.SetZIndex(maskControls[value], 1);
                    if(MaskSelected != null)
                        MaskSelected(maskInfos[value]);
                }
                else
                {
                    // Any out-of-range value, including -1, hides the frame and reports null to
                    // MaskSelected listeners.
                    Control_CommonControl_Focus.Visibility = Visibility.Collapsed;
                    if(MaskSelected != null)
                        MaskSelected(null);
                }
            }
        }
        /// <summary>
        /// ユーザーにマスク選択が開始される前に呼ばれる event デリゲート
        /// </summary>
        public delegate void ChangeMaskSelectionByUserDelegate();
        /// <summary>
        /// ユーザーにマスク選択が開始される前に呼ばれる外部通知
        /// </summary>
        public event ChangeMaskSelectionByUserDelegate StartMaskSelectionByUser;
        /// <summary>
        /// ユーザーにマスク選択が完了した際に呼ばれる外部通知
        /// </summary>
        public event ChangeMaskSelectionByUserDelegate MaskSelectionCompletedByUser;

        /// <summary>
        ///  画面に表示されているマスクの数。
        /// </summary>
        public int VisibleMaskCount
        {
            get
            {
                int count = 0;
                // Counts only rectangles whose Visibility is exactly Visible. Removed masks are
                // Collapsed by SetMaskToRectangle and are not counted.
                foreach (Rectangle mask in maskControls)
                {
                    if (mask.Visibility == Visibility.Visible)
                        count++;
                }
                return count;
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectMaskPanoramaControl()
        {
            // Must run first, so that the named XAML elements gathered below already exist.
            InitializeComponent();

            // マスクの配列を作る
            this.maskControls = new Rectangle[]{
                Control_Rectangle_Mask1,
                Control_Rectangle_Mask2,
                Control_Rectangle_Mask3,
                Control_Rectangle_Mask4,
                Control_Rectangle_Mask5,
                Control_Rectangle_Mask6,
                Control_Rectangle_Mask7,
                Control_Rectangle_Mask8};
            // Keeps the array length equal to MASK_COUNT; with eight named rectangles and
            // MASK_COUNT of 8, the contents are unchanged.
            Array.Resize(ref this.maskControls, MASK_COUNT);

            // イベントセット
            MaskInfoUpdated += new UpdateMaskInfoCompleted(SetMaskInfo);
            // Order matters: SetMaskInfo is attached before SetMaskToRectangle, so when the event
            // fires, maskInfos already holds the merged values that the redraw reads.
            MaskInfoUpdated += new UpdateMaskInfoCompleted(SetMaskToRectangle);
            VisibleAreaInfoUpdated += new UpdateVisibleAreaInfoCompleted(UpdateVisibleArea);
            // On a movable-area change, the visible-area border is recomputed first and then every
            // mask rectangle is redrawn against the new angle-to-screen mapping.
            MovableAreaInfoUpdated += new UpdateMovableAreaInfoCompleted(UpdateVisibleArea);
            MovableAreaInfoUpdated += new UpdateMovableAreaInfoCompleted(UpdateAllMaskRectangle);
            // Turning pan/tilt control on or off attaches or detaches the focus frame's drag
            // handlers.
            ControlablePTStateUpdated += new UpdateControlablePTStateCompleted(SetFocusCtrlMovable);
            // The handler detaches itself, so the focus frame's movable region is set once, when
            // the frame first loads.
            Control_CommonControl_Focus.Loaded += Control_CommonControl_Focus_Loaded;
        }

        /// <summary>
        /// 初期化するプロパティ
        /// </summary>
        /// <param name="sender">イベント送信者情報</param>
        /// <param name="e">イベント引数</param>
        private void PanoramaControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes this setup run only on the first Loaded event.
            this.Loaded -= PanoramaControl_Loaded;

            // The cast selects the byte[] overload of SetPanoramaImage.
            SetPanoramaImage((byte[])null);
            // Assigning -1 hides the focus frame and raises MaskSelected with null.
            this.Select = -1;

            this.Control_CommonControl_Focus.Margin = new Thickness(-1);
            this.Control_CommonControl_Focus.BorderThickness = 1;
            // FindResource throws when the key is not found; the empty catch then leaves the
            // frame's current brush in place.
            try
            {
                this.Control_CommonControl_Focus.BorderBrush = (SolidColorBrush)FindResource("Resources_Brush_FocusBrush");
            }
            catch
            {
            }
        }

        #region マスク選択ドラッグ周り
        /// <summary>
        /// フォーカス枠ロード時ハンドラ
        /// </summary>        
        private void Control_CommonControl_Focus_Loaded(object sender, RoutedEventArgs e)
        {
            this.Control_CommonControl_Focus.Loaded -= Control_CommonControl_Focus_Loaded;
            // No drag is active yet, so this gives the frame the whole clip area plus its border
            // thickness.
            UpdateFocusCtrlMovableRegion();
        }

        /// <summary>
        /// フォーカス枠ドラッグ開始時ハンドラ
        /// </summary>
        private void Control_CommonControl_Focus_DragEntered()
        {
            // The position is taken relative to this control, the same space that DragMoved passes
            // to CtrlToDegree.
            dragPoint = Mouse.GetPosition(this);
            // The base mask is rebuilt from where the focus frame sits on screen. DragMoved adds
            // the total mouse offset to this base on each move, so offsets never pile up.
            dragMaskInfo = GetMaskInfoFromFocusCtrl();
            // Snapshot taken before any movement; ClaimControlRightCompleted and
            // ControlRightExcept restore it when control is refused or fails.
            BeforeDragMaskInfo = (MaskInfo)dragMaskInfo.Clone();

            // Shows the camera-frame rectangle at the mask's pan and tilt for the length of the
            // drag.
            DrawPanTiltRectangle(maskInfos[Select]);
            // dragPoint and dragMaskInfo are now both set, so IsDragging is true and the region
            // narrows to positions the camera can reach.
            UpdateFocusCtrlMovableRegion();
        }
        /// <summary>
        /// フォーカス枠ドラッグ終了時ハンドラ
        /// </summary>
        private void Control_CommonControl_Focus_DragLeft()
        {
            // NaN coordinates make IsDragging false before the region is widened again below.
            dragPoint = new Point(double.NaN, double.NaN);
            dragMaskInfo = null;

            // Hides the camera-frame rectangle.
            DrawPanTiltRectangle(null);
            UpdateFocusCtrlMovableRegion();

            // ドラッグ終了を通知し、制御権の応答を待つ
            if (MaskDragLeft != null)
            {
                // Set before raising MaskDragLeft, so that the later control-right reply knows a
                // drag result awaits confirmation. With no listener the flag stays false, and
                // neither reply handler rolls back.
                IsGettingControlRightToDrag = true;
                MaskDragLeft();
            }
        }
        /// <summary>
        /// フォーカス枠ドラッグ中ハンドラ
        /// </summary>
        private void Control_CommonControl_Focus_DragMoved()
        {
            // Move notifications that arrive outside an active drag are ignored.
            if (!IsDragging)
                return;

            // Only the current mouse point matters here; zero-size Rects are how points are passed
            // through CtrlToDegree.
            Rect dragDiff = new Rect(System.Windows.Input.Mouse.GetPosition(this).X, System.Windows.Input.Mouse.GetPosition(this).Y, 0, 0);
            Rect dragPointDeg = CtrlToDegree(new Rect(dragPoint.X, dragPoint.Y, 0, 0));
            Rect dragMoveDeg = CtrlToDegree(new Rect(dragDiff.Left, dragDiff.Top, 0, 0));

            // Measured from the drag start, not from the previous move. For example, with base pan
            // 1000 and a start-to-now difference of +250.4, pan becomes Math.Round(1250.4) = 1250,
            // whatever the earlier moves were.
            double diffX = dragMoveDeg.Left - dragPointDeg.Left;
            double diffY = dragMoveDeg.Top - dragPointDeg.Top;
            int pan = (int)Math.Round(dragMaskInfo.Pan + diffX);
            int tilt = (int)Math.Round(dragMaskInfo.Tilt + diffY);

            // カメラの可動範囲外行ってしまった場合は可動範囲内に戻す
            pan = Math.Max(pan, movableAreaInfo.PanMin);
            pan = Math.Min(pan, movableAreaInfo.PanMax);
            tilt = Math.Max(tilt, movableAreaInfo.TiltMin);
            tilt = Math.Min(tilt, movableAreaInfo.TiltMax);

            // Written directly into the stored mask; the event below then passes this same object
            // to SetMaskInfo and the redraw.
            maskInfos[Select].Pan = pan;
            maskInfos[Select].Tilt = tilt;

            // The camera-frame rectangle follows the dragged position.
            DrawPanTiltRectangle(maskInfos[Select]);
            if (MaskInfoUpdated != null)
            {
                // Only Pan and Tilt are flagged, so SetMaskToRectangle moves the rectangle and,
                // when its on-screen rect changed, the focus frame.
                MaskInfoUpdated(maskInfos[Select], Select, MaskInfo.ItemFlag.Pan | MaskInfo.ItemFlag.Tilt);
            }

            if (MaskDragMoved != null)
            {
                // Outside listeners are told only after the mask has been redrawn.
                MaskDragMoved(maskInfos[Select], MaskInfo.ItemFlag.Pan | MaskInfo.ItemFlag.Tilt);
            }
        }
        #endregion

        #region カメラから値を受信
        #region {カメラ情報取得項目}
        /*****[ カメラ情報取得項目 ]*****
         カメラから取得する情報項目名称 対応クラス内変数
         c.1.zoom                  currentZoom
         c.1.zoom.d                currentZoomLimitMin
         c.1.zoom.limit.max        currentZoomLimitMax
         c.1.pan                   currentPan
         c.1.pan.limit.min         currentPanLimitMin
         c.1.pan.limit.max         currentPanLimitMax
         c.1.tilt                  currentTilt
         c.1.tilt.limit.min        currentTiltLimitMin
         c.1.tilt.limit.max        currentTiltLimitMax
         c.1.is                    ( ※currentISMode)    
         ※現在のイメージシフト補正のON/OFF
          AutologicIS off : 0  currentISMode
          AutologicIS on1 : 1  currentISMode
          AutologicIS on2 : 2  currentISMode
           
        */
        #endregion
        /// <summary>
        /// カメラ情報更新時イベントハンドラ
        /// </summary>
        /// <param name="cameraInfo">カメラ情報</param>
        public override void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // Filled from the limit values read below.
            MovableAreaInfo newMovableAreaInfo = new MovableAreaInfo();
            // With pan/tilt control, live camera values are read on every call; without it, only
            // the first call does anything.
            if (currentControlablePT)
            {
                // items and ts are parallel: each index names a camera value and the type it is
                // read as, and only "c.1.is" is read as a string.
                string[] items = new string[]{
                "c.1.pan", 
                "c.1.pan.limit.min",
                "c.1.pan.limit.max",
                "c.1.tilt",
                "c.1.tilt.limit.min",
                "c.1.tilt.limit.max",
                "c.1.zoom",
                "c.1.zoom.limit.min",
                "c.1.zoom.limit.max",
                "c.1.zoom.d",
                "c.1.is"
                };

                Type[] ts = new Type[]{
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(string)
                };

                CameraInformation.CameraOperator[] withoutRight;
                string newISMode = string.Empty;
                // values is parallel to items. A null entry means no value was available, and the
                // loop then leaves the matching field unchanged.
                object[] values = cameraInfo.GetLastCameraInformationArray(items, ts, out withoutRight);
                for (int idx = 0; idx < values.Length; ++idx)
                {
                    if (values[idx] != null)
                    {
                        switch (items[idx])
                        {
                            case "c.1.pan":
                                currentPan = (int)values[idx];
                                break;
                            case "c.1.pan.limit.min":
                                currentPanLimitMin = (int)values[idx];
                                newMovableAreaInfo.PanMin = (int)values[idx];
                                break;
                            case "c.1.pan.limit.max":
                                currentPanLimitMax = (int)values[idx];
                                newMovableAreaInfo.PanMax = (int)values[idx];
                                break;
                            case "c.1.tilt":
                                currentTilt = (int)values[idx];
                                break;
                            case "c.1.tilt.limit.min":
                                currentTiltLimitMin = (int)values[idx];
                                newMovableAreaInfo.TiltMin = (int)values[idx];
                                break;
                            case "c.1.tilt.limit.max":
                                currentTiltLimitMax = (int)values[idx];
                                newMovableAreaInfo.TiltMax = (int)values[idx];
                                break;
                            case "c.1.zoom":
                                currentZoom = (int)values[idx];
                                break;
                            case "c.1.zoom.limit.max":
                                currentZoomLimitMax = (int)values[idx];
                                newMovableAreaInfo.ZoomMax = (int)values[idx];
                                break;
                            case "c.1.is":
                                newISMode = string.Copy(((string)values[idx]));
                                break;
                            // The zoom minimum comes from "c.1.zoom.d"; a value under
                            // "c.1.zoom.limit.min" reaches the default case and is not stored.
                            case "c.1.zoom.d":
                                currentZoomLimitMin = (int)values[idx];
                                newMovableAreaInfo.ZoomMin = (int)values[idx];
                                break;
                            default:
                                break;
                        }
                    }
                }
                // An empty or absent "c.1.is" keeps the previous mode. "on1" maps to 1, "on2" to
                // 2, and any other text to 0.
                if (!String.IsNullOrEmpty(newISMode))
                {
                    switch (newISMode)
                    {
                        case "on1":
                            currentISMode = (int)1;
                            break;
                        case "on2":
                            currentISMode = (int)2;
                            break;
                        default:
                            currentISMode = (int)0;
                            break;
                    }
                }
                // The base class sees the camera info only in the controllable case; return skips
                // the fixed-value path below.
                base.CameraInformationCompleted(cameraInfo);
                return;
            }

            // 初期表示用情報取得
            if (isFirstCameraInfoLoading)
            {
                // Without pan/tilt control the camera is treated as fixed at pan 0 and tilt 0,
                // with zoom and both zoom limits at MaskInfo.ZOOM_POSOTION_VALUE.
                currentPan = 0;
                currentPanLimitMax = 0;
                currentPanLimitMin = 0;
                currentTilt = 0;
                currentTiltLimitMax = 0;
                currentTiltLimitMin = 0;
                currentZoom = MaskInfo.ZOOM_POSOTION_VALUE;
                currentZoomLimitMax = MaskInfo.ZOOM_POSOTION_VALUE;
                currentZoomLimitMin = MaskInfo.ZOOM_POSOTION_VALUE;

                // This local hides the inherited movableAreaInfo of the same name, so only the
                // event handlers receive these fixed limits.
                MovableAreaInfo movableAreaInfo = new MovableAreaInfo();
                movableAreaInfo.PanMax = 0;
                movableAreaInfo.PanMin = 0;
                movableAreaInfo.TiltMax = 0;
                movableAreaInfo.TiltMin = 0;
                movableAreaInfo.ZoomMax = MaskInfo.ZOOM_POSOTION_VALUE;
                movableAreaInfo.ZoomMin = MaskInfo.ZOOM_POSOTION_VALUE;

                // Dispatcher.Invoke runs the handlers synchronously on the thread that owns this
                // control, because they touch WPF elements.
                if (!movableAreaInfo.IsEmpty && this.MovableAreaInfoUpdated != null)
                    this.Dispatcher.Invoke(this.MovableAreaInfoUpdated, movableAreaInfo);
                // The panorama listeners receive an empty rect and an empty size.
                if (this.PanoramaInfoUpdated != null)
                    this.Dispatcher.Invoke(this.PanoramaInfoUpdated, Rect.Empty, Size.Empty);

                //初回表示完了フラグクリア
                isFirstCameraInfoLoading = false;
            }
        }

        /// <summary>
        /// カメラへの情報取得要求の応答ハンドラ
        /// </summary>
        public override void AdminGetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            // The base handling runs for every result code; masks are parsed only on Success.
            base.AdminGetCompleted(code, items, values);

            if (code != AdminSetManager.Code.Success)
                return;

            // 読み込む
            GetMaskInfosFromCameraReply(items, values);

        }

        /// <summary>
        /// カメラからの返信をマスクに入れるメソッド
        /// </summary>
        /// <param name="items">項目一覧</param>
        /// <param name="values">値一覧</param>
        private void GetMaskInfosFromCameraReply(string[] items, string[] values)
        {
            // 取得するデータ格納エリア数分用意する
            MaskInfo[] setMaskInfo = new MaskInfo[MASK_COUNT];
            // One scratch MaskInfo and one flag set per mask slot; the flags record which fields
            // the reply actually carried for that slot.
            MaskInfo.ItemFlag[] setItems = new MaskInfo.ItemFlag[MASK_COUNT];
            for (int idx = 0; idx < MASK_COUNT; ++idx)
            {
                setMaskInfo[idx] = new MaskInfo();
                setItems[idx] = MaskInfo.ItemFlag.None;
            }

            // レスポンスから全部解析
            bool includesColor = false;
            MaskInfo.ColorType maskColor = MaskInfo.ColorType.Black;
            // items and values are parallel, and each value is a comma-separated list with one
            // entry per mask. For example, an item starting "ma10" with value "1,0,1" sets IsApply
            // to true, false and true for masks 0, 1 and 2.
            for (int message = 0; message < items.Length; ++message)
            {
                if (values[message] != null)
                {
                    //遮蔽色
                    if (items[message].Substring(0, "ma01".Length) == "ma01")
                    {
                        // The "ma01" value is a single number cast to ColorType. After parsing, it
                        // is applied to every mask.
                        includesColor = true;
                        maskColor = (MaskInfo.ColorType)int.Parse(values[message]);
                        continue;
                    }
                    //その他
                    else
                    {
                        string[] divValues = values[message].Split(',');
                        for (int idx = 0; idx < divValues.Length; ++idx)
                        {
                            if (divValues[idx] == null)
                                continue;
                            // Only the first four characters of the item name choose the field.
                            switch (items[message].Substring(0, "ma01".Length))
                            {
                                case "ma10":
                                    setMaskInfo[idx].IsApply = (divValues[idx] == "1");
                                    setItems[idx] |= MaskInfo.ItemFlag.IsApply;
                                    break;
                                case "ma12":
                                    // Angle text is parsed as a decimal and scaled by 100, so
                                    // "12.34" becomes 1234. An empty entry gives int.MinValue,
                                    // which later counts as "no value", while the flag is still
                                    // set.
                                    setMaskInfo[idx].Left = (!string.IsNullOrEmpty(divValues[idx])) ? (int)Math.Round((DoubleForVBAdminTools.Parse(divValues[idx]) * 100)) : int.MinValue;
                                    setItems[idx] |= MaskInfo.ItemFlag.Left;
                                    break;
                                case "ma13":
                                    setMaskInfo[idx].Top = (!string.IsNullOrEmpty(divValues[idx])) ? (int)Math.Round((DoubleForVBAdminTools.Parse(divValues[idx]) * 100)) : int.MinValue;
                                    setItems[idx] |= MaskInfo.ItemFlag.Top;
                                    break;
                                case "ma14":
                                    setMaskInfo[idx].Width = (!string.IsNullOrEmpty(divValues[idx])) ? (int)Math.Round((DoubleForVBAdminTools.Parse(divValues[idx]) * 100)) : int.MinValue;
                                    setItems[idx] |= MaskInfo.ItemFlag.Width;
                                    break;
                                case "ma15":
                                    setMaskInfo[idx].Height = (!string.IsNullOrEmpty(divValues[idx])) ? (int)Math.Round((DoubleForVBAdminTools.Parse(divValues[idx]) * 100)) : int.MinValue;
                                    setItems[idx] |= MaskInfo.ItemFlag.Height;
                                    break;
                                case "ma17":
                                    setMaskInfo[idx].Pan = (!string.IsNullOrEmpty(divValues[idx])) ? (int)Math.Round((DoubleForVBAdminTools.Parse(divValues[idx]) * 100)) : int.MinValue;
                                    setItems[idx] |= MaskInfo.ItemFlag.Pan;
                                    break;
                                case "ma18":
                                    setMaskInfo[idx].Tilt = (!string.IsNullOrEmpty(divValues[idx])) ? (int)Math.Round((DoubleForVBAdminTools.Parse(divValues[idx]) * 100)) : int.MinValue;
                                    setItems[idx] |= MaskInfo.ItemFlag.Tilt;
                                    break;
                                case "ma19":
                                    setMaskInfo[idx].Zoom = (!string.IsNullOrEmpty(divValues[idx])) ? (int)Math.Round((DoubleForVBAdminTools.Parse(divValues[idx]) * 100)) : int.MinValue;
                                    setItems[idx] |= MaskInfo.ItemFlag.Zoom;
                                    break;
                                default:
                                    // Any other prefix ends the whole method at once, so this
                                    // reply raises no MaskInfoUpdated for any mask.
                                    return;
                            }

                        }
                    }
                }
            }

            // 取得した値をマスク情報に反映する
            for (int idx = 0; idx < setMaskInfo.Length; ++idx)
            {
                MaskInfo newInfo = new MaskInfo();

                // When the reply carries the color, each mask's update holds only the color in
                // newInfo, and the geometry conversion below is skipped for that reply.
                if (includesColor)
                {
                    newInfo.MaskColorType = maskColor;
                    setItems[idx] |= MaskInfo.ItemFlag.MaskColorType;
                }
                else if (!setMaskInfo[idx].IsApply && setMaskInfo[idx].Left == 0 && setMaskInfo[idx].Top == 0 && setMaskInfo[idx].Width == 0 && setMaskInfo[idx].Height == 0
                            && setMaskInfo[idx].Pan == int.MinValue && setMaskInfo[idx].Tilt == int.MinValue && setMaskInfo[idx].Zoom == int.MinValue)
                {
                    // A mask reported as not applied, with a zero rectangle and no pan, tilt or
                    // zoom, counts as empty. The None flag makes SetMaskInfo reset its location
                    // items and makes SetMaskToRectangle hide a shown rectangle.
                    setItems[idx] = MaskInfo.ItemFlag.None;
                    // 何も入っていない
                }
                else if (setItems[idx] != MaskInfo.ItemFlag.None)
                {
                    #region {画角だけ情報がないとき現在のパン・チルトの値に補完}
                    // パン・チルト制御ができないときは、パン・チルトを 0 とし、
                    // ズームは現在の値を使う

                    if (!currentControlablePT)
                    {
                        // Without pan/tilt control, the mask is placed as seen from the fixed view
                        // at pan 0 and tilt 0 with the last known zoom, and these three items are
                        // flagged as set.
                        setMaskInfo[idx].Pan = 0;
                        setMaskInfo[idx].Tilt = 0;
                        setMaskInfo[idx].Zoom = currentZoom;

                        setItems[idx] |= MaskInfo.ItemFlag.Pan | MaskInfo.ItemFlag.Tilt | MaskInfo.ItemFlag.Zoom;
                    }
                    #endregion

                    // If SetCamParam returns false, newInfo stays a blank MaskInfo while the
                    // parsed flags are still sent.
                    MaskParamConverter converter = new MaskParamConverter();
                    if (converter.SetCamParam(setMaskInfo[idx].Pan, setMaskInfo[idx].Tilt, setMaskInfo[idx].Zoom))
                    {
                        // パン・チルト・ズームの値から pixcel 値を出す
                        converter.SetIS(currentISMode);
                        // The reply's Left/Top/Width/Height are angle values. The converter maps
                        // them to pixel coordinates in the camera image for this pan, tilt, zoom
                        // and image-shift mode, and GetRoundMaskSize then rounds them.
                        converter.SetMaskParamDeg(setMaskInfo[idx].Left, setMaskInfo[idx].Top, setMaskInfo[idx].Width, setMaskInfo[idx].Height);
                        converter.ConvertDegToPixels();
                        int[] pixels = newInfo.GetRoundMaskSize(new int[] { converter.GetMaskX(), converter.GetMaskY(), converter.GetMaskWidth(), converter.GetMaskHeight() });

                        // 一時的に保存
                        newInfo = new MaskInfo()
                        {
                            MaskColorType = setMaskInfo[idx].MaskColorType,
                            IsApply = setMaskInfo[idx].IsApply,
                            Left = pixels[0],
                            Top = pixels[1],
                            Width = pixels[2],
                            Height = pixels[3],
                            Pan = setMaskInfo[idx].Pan,
                            Tilt = setMaskInfo[idx].Tilt,
                            Zoom = setMaskInfo[idx].Zoom
                        };
                    }
                }

                // Raised for all eight slots, including those whose flags are None, each
                // synchronously on the UI thread.
                if (MaskInfoUpdated != null)
                    Dispatcher.Invoke(MaskInfoUpdated, newInfo, idx, setItems[idx]);
            }
        }
        #endregion

        /// <summary>
        /// カメラから制御権取得の応答が返ってきた場合のメソッド
        /// </summary>
        /// <param name="responseValue">応答値</param>
        public void ClaimControlRightCompleted(string responseValue)
        {
            // 制御権が取得できなかった場合はドラッグ前のマスク情報に戻す
            if (responseValue.Contains("enabled") == false && IsGettingControlRightToDrag == true && this.MaskInfoUpdated != null)
            {
                // Rolls back only when a drag result is pending and the reply lacks "enabled".
                // AllItems restores every field of whichever mask is selected when the reply
                // arrives.
                this.Dispatcher.Invoke(this.MaskInfoUpdated, this.BeforeDragMaskInfo, this.Select, MaskInfo.ItemFlag.AllItems);
            }
            // Cleared after any reply, so a later reply cannot roll back a second time.
            IsGettingControlRightToDrag = false;
        }
        /// <summary>
        /// カメラから制御権取得の応答が失敗した場合のメソッド
        /// </summary>
        /// <param name="exception">例外</param>
      public void ControlRightExcept(Exception exception)
        {
            // ドラッグ前のマスク情報に戻す
            if (IsGettingControlRightToDrag == true && this.MaskInfoUpdated != null)
            {
                // An exception while claiming control is handled the same way as a refusal.
                this.Dispatcher.Invoke(this.MaskInfoUpdated, this.BeforeDragMaskInfo, this.Select, MaskInfo.ItemFlag.AllItems);
            }
            IsGettingControlRightToDrag = false;
        }
        #region 初期化

        /// <summary>
        /// 可視エリアを画像、全体の枠に描画する
        /// </summary>
        /// <param name="info">可視エリア情報</param>
        private void UpdateVisibleArea(Object info)
        {
            // Nothing is drawn until movableAreaInfo.IsFill is true.
            if (!movableAreaInfo.IsFill)
                return;

            // 未設定の値は可動範囲で補完
            VisibleAreaInfo newInfo = movableAreaInfo.VisibleArea;
            // Unset edges (int.MinValue) take the movable-area edge; set edges are narrowed to lie
            // within it. Top takes the smaller value and bottom the larger, because tilt grows
            // upward: DrawPanTiltRectangle also puts the top edge at Tilt plus half the height.
            int left = (visibleAreaInfo.Left == int.MinValue) ? newInfo.Left : Math.Max(visibleAreaInfo.Left, newInfo.Left);
            int top = (visibleAreaInfo.Top == int.MinValue) ? newInfo.Top : Math.Min(visibleAreaInfo.Top, newInfo.Top);
            int right = (visibleAreaInfo.Right == int.MinValue) ? newInfo.Right : Math.Min(visibleAreaInfo.Right, newInfo.Right);
            int bottom = (visibleAreaInfo.Bottom== int.MinValue) ? newInfo.Bottom : Math.Max(visibleAreaInfo.Bottom, newInfo.Bottom);

            // Abs keeps width and height positive whatever the order of the edges.
            Rect r = DegreeToCtrl(new Rect(left, top, Math.Abs(left - right), Math.Abs(top - bottom)));

            // 描画
            Control_Border_VisibleArea.BorderThickness = new Thickness(
                r.Left + VISIBLE_RECT_THICKNESS, r.Top + VISIBLE_RECT_THICKNESS,
                clipCtrlRect.Right - r.Right + VISIBLE_RECT_THICKNESS, clipCtrlRect.Bottom - r.Bottom + VISIBLE_RECT_THICKNESS);
            // The border spans the whole clip area, and each side's thickness reaches from the
            // clip edge in to the visible rectangle, so the border paints everything outside it.
            // For example, with the clip running from 0 to 400 and r from 50 to 350, both side
            // thicknesses are 51.5 and the width is 403.
            Control_Border_VisibleArea.Width = clipCtrlRect.Width + VISIBLE_RECT_THICKNESS * 2;
            Control_Border_VisibleArea.Height = clipCtrlRect.Height + VISIBLE_RECT_THICKNESS * 2;
            // Hidden rather than Collapsed, so the border keeps its layout space while the setting
            // is off.
            Control_Border_VisibleArea.Visibility = visibleAreaInfo.IsApply ? Visibility.Visible : Visibility.Hidden; 
        }

        /// <summary>
        /// 画像枠のマージンと大きさを常に空の値で設定する
        /// </summary>
        /// <param name="panoramaView">可動範囲情報</param>
        /// <param name="panoramaImage">画像サイズ</param>
        protected override void SetImageCtrlMarginAndSize(Rect panoramaView, Size panoramaImage)
        {
            // The arguments are ignored; the base method always receives an empty rect and an
            // empty size.
            base.SetImageCtrlMarginAndSize(Rect.Empty, Size.Empty);
        }

        /// <summary>
        /// パン・チルト制御の可否を設定する
        /// </summary>
        /// <param name="isControlablePT">パン・チルト制御が可能かどうか</param>
        public void SetControlablePT(bool isControlablePT)
        {
            // Listeners, including SetFocusCtrlMovable, run before currentControlablePT changes,
            // so anything they call still sees the old value.
            if (ControlablePTStateUpdated != null)
                ControlablePTStateUpdated(isControlablePT);

            if (!isControlablePT)
            {
                // Without pan/tilt the view takes a 4:3 shape: width 400 gives height 300.
                this.Height = this.Width * 3 / 4;
                UserControl_Initialized(null, null);
                if (MovableAreaInfoUpdated != null)
                {
                    // A clone is edited, so the stored movableAreaInfo is not changed here. Zero
                    // pan and tilt limits shrink the movable area to the fixed view, and the
                    // handlers redraw the visible area and all masks.
                    MovableAreaInfo patcheInfo = (MovableAreaInfo)movableAreaInfo.Clone();
                    patcheInfo.PanMin = patcheInfo.PanMax = patcheInfo.TiltMin = patcheInfo.TiltMax = 0;
                    MovableAreaInfoUpdated(patcheInfo);
                }
                SetImageCtrlMarginAndSize(Rect.Empty, Size.Empty);
            }

            // Stored last; CameraInformationCompleted, SetMaskInfo and GetMaskInfosFromCameraReply
            // read it on later calls.
            currentControlablePT = isControlablePT;
        }
        #endregion

        #region マスク枠関連
        /// <summary>
        /// マスクの情報のみを更新。表示を変更しない
        /// </summary>
        /// <param name="info">新たなマスク情報</param>
        /// <param name="maskNum">表示するマスクコントロールの番号(0〜MASK_COUNT-1)</param>
        /// <param name="setItem">セットする項目</param>
        protected void SetMaskInfo(MaskInfo info, int maskNum, MaskInfo.ItemFlag setItem)
        {
            // A negative number goes to slot 0, and a larger number grows the array, so the
            // indexing below stays in range.
            if (maskNum < 0)
                maskNum = 0;

            if (this.maskInfos.Length < (maskNum + 1))
                Array.Resize(ref maskInfos, maskNum + 1);

            // A null info clears the slot; SetMaskToRectangle then returns without touching the
            // rectangle.
            if (info == null)
            {
                this.maskInfos[maskNum] = null;
                return;
            }
            if (maskInfos[maskNum] == null)
                maskInfos[maskNum] = new MaskInfo();
            // A None update on a stored, non-empty mask means "clear": its location items are
            // overwritten from a blank MaskInfo.
            if (!maskInfos[maskNum].IsEmpty && setItem == MaskInfo.ItemFlag.None)
            {
                info = new MaskInfo();
                setItem = MaskInfo.ItemFlag.LocationItems;
            }

            // Only the items flagged in setItem are passed to SetInfo, together with the current
            // pan/tilt controllability.
            maskInfos[maskNum].SetInfo(info, setItem, this.currentControlablePT);
        }

        /// <summary>
        /// マスク情報に合わせてマスク枠の表示を変更する
        /// </summary>
        /// <param name="info">マスク情報</param>
        /// <param name="maskNum">表示するマスクコントロールの番号(0〜MASK_COUNT-1)</param>
        /// <param name="setItem">セットする項目</param>
        private void SetMaskToRectangle(MaskInfo info, int maskNum, MaskInfo.ItemFlag setItem)
        {
            // The info argument is not read; drawing uses maskInfos, which SetMaskInfo has already
            // updated. While the movable area is incomplete nothing is drawn, and
            // UpdateAllMaskRectangle redraws every slot once the area changes.
            if (maskNum < 0 || !movableAreaInfo.IsFill || maskInfos[maskNum] == null)
                return;

            // 位置を測る
            Rect pos = maskInfos[maskNum].DegreeMaskRect;

            // 消去する
            if (pos.IsEmpty)
            {
                // A color-only update to an empty mask leaves the rectangle as it is.
                if (setItem == MaskInfo.ItemFlag.MaskColorType)
                    return;
                // Collapsed, with zero margin and size, so VisibleMaskCount stops counting this
                // slot and AddMaskRectangle can reuse it.
                maskControls[maskNum].Visibility = Visibility.Collapsed;
                maskControls[maskNum].Margin = new Thickness(0, 0, 0, 0);
                maskControls[maskNum].Width = 0;
                maskControls[maskNum].Height = 0;

                // 次の有効なマスクに飛ぶ
                if (Select == maskNum)
                {
                    // The removed mask was selected, so the selection moves to the next non-empty
                    // mask, or to -1 if there is none.
                    SelectNextMask();
                }
                else if (maskNum > 0)
                {
                    // Reassigning Select to itself re-places the focus frame and re-raises
                    // MaskSelected for the current selection.
                    Rect detectRect = maskInfos[maskNum - 1].DegreeMaskRect;
                    if (!detectRect.IsEmpty)
                        Select = Select;
                }
                return;
            }
            // 更新項目がなく表示中の場合は消去する
            else if ((setItem == MaskInfo.ItemFlag.None) && maskControls[maskNum].Visibility == Visibility.Visible)
            {
                // 消去する
                maskControls[maskNum].Visibility = Visibility.Collapsed;
                // A None update to a shown mask removes it exactly as an empty position does
                // above.
                maskControls[maskNum].Margin = new Thickness(0, 0, 0, 0);
                maskControls[maskNum].Width = 0;
                maskControls[maskNum].Height = 0;

                // 次の有効なマスクに飛ぶ
                if (Select == maskNum)
                {
                    SelectNextMask();
                }
                else if (maskNum > 0)
                {
                    Rect detectRegion = maskInfos[maskNum - 1].DegreeMaskRect;
                    if (!detectRegion.IsEmpty)
                        Select = Select;
                }
                return;
            }

            //位置・色を変更する
            Thickness beforeMargin = maskControls[maskNum].Margin;
            // The previous on-screen rect is kept to decide below whether the focus frame must
            // move.
            Rect before = new Rect(beforeMargin.Left, maskControls[maskNum].Margin.Top, maskControls[maskNum].Width, maskControls[maskNum].Height);
            Rect after = DegreeToCtrl(pos);
            // The minimum-size expansion comes first, and the result is then moved back inside the
            // clip area.
            ExpandMaskRect(ref after, maskNum);
            KeepInClipCtrlRect(ref after);

            // 描画する
            maskControls[maskNum].Margin = new Thickness(after.Left, after.Top, maskControls[maskNum].Margin.Right, maskControls[maskNum].Margin.Bottom);
            maskControls[maskNum].Width = after.Width;
            maskControls[maskNum].Height = after.Height;
            // One brush serves as both the outline and the solid fill.
            Brush brush = new SolidColorBrush(maskInfos[maskNum].MaskColor);
            maskControls[maskNum].Stroke = brush;

            // 無効なマスクは対角線で表示する
            if (!maskInfos[maskNum].IsApply)
            {
                // A mask that is not applied gets, instead of a solid fill, a single diagonal line
                // in the mask color from its top-left to its bottom-right.
                GeometryDrawing drawing = new GeometryDrawing();
                drawing.Geometry = new LineGeometry(new Point(0, 0), new Point(after.Width, after.Height));
                drawing.Pen = new Pen(brush, MASK_RECT_THICKNESS);
                brush = new DrawingBrush(drawing);
            }
            maskControls[maskNum].Fill = brush;
            maskControls[maskNum].Visibility = Visibility.Visible;

            // フォーカスの置換
            if (Select == -1)
            {
                // When nothing is selected, the mask just drawn becomes the selection.
                Select = maskNum;
            }
            else if (maskNum == Select && !before.Equals(after))
            {
                // Only the frame moves here; MaskSelected is not raised for a move.
                Control_CommonControl_Focus.RectValue = new Rect(after.Left - 1, after.Top - 1, after.Width + FOCUS_RECT_THICKNESS * 2, after.Height + FOCUS_RECT_THICKNESS * 2);
            }
        }
        /// <summary>
        /// 枠を最小値の大きさに拡大します
        /// </summary>
        /// <param name="rect">拡大する枠</param>
        /// <param name="maskNum">マスク番号</param>
        private void ExpandMaskRect(ref Rect rect, int maskNum)
        {
            // Grows the rect around its centre: width 4 with MinWidth 10 gives diff 6, width 10,
            // and X shifted left by 3. Height is handled the same way.
            if (rect.Width < maskControls[maskNum].MinWidth)
            {
                double diff = maskControls[maskNum].MinWidth - rect.Width;
                rect.Width += diff;
                rect.X -= diff / 2;
            }
            if (rect.Height < maskControls[maskNum].MinHeight)
            {
                double diff = maskControls[maskNum].MinHeight - rect.Height;
                rect.Height += diff;
                rect.Y -= diff / 2;
            }
        }
        /// <summary>
        /// 画像枠の中に枠を収まるように調整する
        /// </summary>
        /// <param name="rect">調整する枠</param>
        private void KeepInClipCtrlRect(ref Rect rect)
        {
            // Each edge is clamped to the clip area, and the size is capped at the clip size.
            double left = Math.Max(rect.Left, clipCtrlRect.Left);
            double top = Math.Max(rect.Top, clipCtrlRect.Top);
            double right = Math.Min(rect.Right, clipCtrlRect.Right);
            double bottom = Math.Min(rect.Bottom, clipCtrlRect.Bottom);
            double width = Math.Min(rect.Width, clipCtrlRect.Width);
            double height = Math.Min(rect.Height, clipCtrlRect.Height);
            // A rect that overflows on the right is shifted left rather than shrunk: with the clip
            // at 0–400 and a rect at X 390 of width 20, right becomes 400 and left 380, so the
            // width stays 20. The bottom works the same way.
            if (right != rect.Right)
                left = right - width;
            if (bottom != rect.Bottom)
                top = bottom - height;
            // rect is replaced only when something actually changed.
            if (left != rect.Left || top != rect.Top || width != rect.Width || height != rect.Height)
                rect = new Rect(left, top, width, height);
        }
        /// <summary>
        /// マスク枠の描画をすべて更新する
        /// </summary>
        private void UpdateAllMaskRectangle(Object obj)
        {
            for (int idx = 0; idx < MASK_COUNT; ++idx)
            {
                // AllItems keeps the removal branch for None updates from hiding masks; each slot
                // is redrawn from maskInfos.
                SetMaskToRectangle(maskInfos[idx], idx, MaskInfo.ItemFlag.AllItems);
            }
        }

        #region UI
        /// <summary>
        /// 現在のマスクの次にある有効なマスクを選択します
        /// </summary>
        public void SelectNextMask()
        {
            // Does nothing while no mask is selected.
            if (Select < 0)
                return;
            // The search wraps around: with non-empty masks at 2 and 5 and Select at 5, slots 6
            // and 7 are checked, then 0 to 4, which gives 2.
            for (int idx = Select + 1; idx < maskInfos.Length; ++idx)
            {
                if (maskInfos[idx] != null && !maskInfos[idx].IsEmpty)
                {
                    Select = idx;
                    return;
                }
            }
            for (int idx = 0; idx < Select; ++idx)
            {
                if (maskInfos[idx] != null && !maskInfos[idx].IsEmpty)
                {
                    Select = idx;
                    return;
                }
            }
            // If no other mask qualifies, the current one stays selected only while it is still
            // non-empty; otherwise the selection becomes -1.
            Select = (maskInfos[Select] == null || maskInfos[Select].IsEmpty) ? -1 : Select;
        }

        /// <summary>
        /// マスクを追加する
        /// </summary>
        /// <param name="maskInfo">追加するマスクの情報</param>
        public void AddMaskRectangle(MaskInfo maskInfo)
        {
            for (int idx = 0; idx < maskControls.Length; ++idx)
            {
                // Uses the first slot whose rectangle is not Visible; if all eight are visible,
                // nothing is added.
                if (maskControls[idx].Visibility != Visibility.Visible)
                {
                    if (MaskInfoUpdated != null)
                    {
                        // A clone is stored, so later changes to the caller's object do not reach
                        // maskInfos. IsApply is excluded from the flags passed.
                        MaskInfoUpdated((MaskInfo)maskInfo.Clone(), idx, MaskInfo.ItemFlag.AllItems & ~MaskInfo.ItemFlag.IsApply);
                        // The new mask becomes the selection even when another mask was selected
                        // before.
                        Select = idx;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// マスクを上書き変更する
        /// </summary>
        /// <param name="info">上書きする情報</param>
        public void SetMask(MaskInfo info)
        {
            if (MaskInfoUpdated != null)
            {
                // Overwrites every item of the selected mask.
                MaskInfoUpdated(info, Select, MaskInfo.ItemFlag.AllItems);
            }
        }
        /// <summary>
        /// マスクを上書き変更する
        /// </summary>
        /// <param name="info">上書きする情報</param>
        /// <param name="maskNum">マスク番号</param>
        /// <param name="setItem">上書きする項目</param>
        public void SetMask(MaskInfo info, int maskNum, MaskInfo.ItemFlag setItem)
        {
            if (MaskInfoUpdated != null)
            {
                MaskInfoUpdated(info, maskNum, setItem);
            }
        }

        /// <summary>
        /// マスクの有効・無効を変更する
        /// </summary>
        /// <param name="isApply">有効にするかどうか</param>
        public void SetMaskApply(bool isApply)
        {
            // Only IsApply is flagged, so the blank MaskInfo's other fields are not passed on.
            MaskInfo info = new MaskInfo()
            {
                IsApply = isApply
            };
            if (MaskInfoUpdated != null)
            {
                MaskInfoUpdated(info, Select, MaskInfo.ItemFlag.IsApply);
            }
        }
        /// <summary>
        /// マスクの色を変更する
        /// </summary>
        /// <param name="colorType">変更する色</param>
        public void SetMaskColor(MaskInfo.ColorType colorType)
        {
            MaskInfo info = new MaskInfo()
            {
                MaskColorType = colorType
            };
            // One color goes to every slot, matching the single "ma01" value read from the camera.
            // Empty slots stay hidden because of the color-only check in SetMaskToRectangle.
            for (int idx = 0; idx < maskControls.Length; ++idx)
            {
                if (MaskInfoUpdated != null)
                {
                    MaskInfoUpdated(info, idx, MaskInfo.ItemFlag.MaskColorType);
                }
            }
        }

        #endregion

        /// <summary>
        /// マスク枠がクリックされたときにそのマスクを選択するイベント
        /// </summary>
        private void MaskRectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //sender が一致するインデックスを取得
            int key = -1;
            // The clicked rectangle is matched by reference to find its slot.
            for (int i = 0; i < maskControls.Length; ++i)
            {
                if (sender == maskControls[i])
                {
                    key = i;
                    break;
                }
            }
            // 選択中以外のマスクがクリックされた場合は選択を変更する
            if (key != -1 && key != Select)
            {
                //●ユーザへのマスク選択開始前に問い合わせる                
                try
                {
                    // A handler can veto the change by throwing UserCancelException, and the
                    // selection then stays as it was.
                    if (this.StartMaskSelectionByUser != null)
                        this.StartMaskSelectionByUser();
                }
                catch (UserCancelException)
                {
                    return;
                }

                // The setter raises MaskSelected before the completion notice below.
                Select = key;

                //●マスク選択完了を通知                
                if (MaskSelectionCompletedByUser != null)
                    MaskSelectionCompletedByUser();
            }
        }
        #endregion

        #region フォーカス枠
        /// <summary>
        /// フォーカス枠が移動可能かどうか設定する
        /// </summary>
        /// <param name="isMovable">移動可能かどうか</param>
        private void SetFocusCtrlMovable(bool isMovable)
        {
            // Handlers are detached only on a change from movable to not movable, and attached
            // only when the frame was not movable, so repeated calls never subscribe twice.
            if (Control_CommonControl_Focus.IsMovable == true && isMovable == false)
            {
                Control_CommonControl_Focus.DragMoveCompleted -= Control_CommonControl_Focus_DragMoved;
                Control_CommonControl_Focus.DragEnterCompleted -= Control_CommonControl_Focus_DragEntered;
                Control_CommonControl_Focus.DragLeaveCompleted -= Control_CommonControl_Focus_DragLeft;
            }

            if (Control_CommonControl_Focus.IsMovable == false)
            {
                if (isMovable == true)
                {
                    Control_CommonControl_Focus.DragMoveCompleted += Control_CommonControl_Focus_DragMoved;
                    Control_CommonControl_Focus.DragEnterCompleted += Control_CommonControl_Focus_DragEntered;
                    Control_CommonControl_Focus.DragLeaveCompleted += Control_CommonControl_Focus_DragLeft;
                }
            }

            Control_CommonControl_Focus.IsMovable = isMovable;

        }
        /// <summary>
        /// フォーカス枠の可動範囲を変更する
        /// </summary>
        private void UpdateFocusCtrlMovableRegion()
        {
            // Outside a drag, or with nothing selected, the frame may go anywhere in the clip
            // area, widened by its own border.
            if(!movableAreaInfo.IsFill || !IsDragging || Select == -1)
            {
                Control_CommonControl_Focus.MovableRegion = new Rect(-FOCUS_RECT_THICKNESS, -FOCUS_RECT_THICKNESS, clipCtrlRect.Width + FOCUS_RECT_THICKNESS * 2, clipCtrlRect.Height + FOCUS_RECT_THICKNESS * 2);
                return;
            }

            Rect focusDegRect = maskInfos[Select].CameraAngleRect;
            Size imageSize = maskInfos[Select].BaseImageSize;
            // Angle per image pixel: a camera angle width of 6000 over a BaseImageSize width of
            // 640 gives 9.375.
            double degPixel_X = focusDegRect.Width / imageSize.Width;
            double degPixel_Y = focusDegRect.Height / imageSize.Height;

            // The mask's edges as angle offsets from the camera view's top-left corner.
            double left = maskInfos[Select].Left * degPixel_X;
            double top = maskInfos[Select].Top * degPixel_Y;
            double right = left + maskInfos[Select].Width * degPixel_X;
            double bottom = top + maskInfos[Select].Height * degPixel_Y;

            // The camera view's left edge is pan minus half its width. At PanMin the mask's left
            // edge therefore sits at PanMin - width/2 + left, and at PanMax its right edge sits at
            // PanMax - width/2 + right; for example, PanMin -17000, width 6000 and left 900 give
            // -19100.
            double panMin = movableAreaInfo.PanMin - focusDegRect.Width / 2 + left;
            double panMax = movableAreaInfo.PanMax - focusDegRect.Width / 2 + right;
            // Tilt mirrors this, with the top edge at tilt plus half the height. tiltMin is the
            // mask's top at TiltMax and tiltMax is its bottom at TiltMin, so the rect below runs
            // down from tiltMin by tiltMin - tiltMax.
            double tiltMin = movableAreaInfo.TiltMax + focusDegRect.Height / 2 - top;
            double tiltMax = movableAreaInfo.TiltMin + focusDegRect.Height / 2 - bottom;

            Rect movableDeg = DegreeToCtrl(new Rect(panMin, tiltMin, panMax - panMin, tiltMin - tiltMax));
            // Widened by the minimum-size expansion, so the larger drawn rectangle still fits.
            Size diffSize = GetExpandSize(Select);

            movableDeg.Inflate(diffSize.Width, diffSize.Height);

            // Clamped to the clip area's own coordinates, from 0 to its width and height.
            double newLeft = Math.Max(movableDeg.Left, 0);
            double newTop = Math.Max(movableDeg.Top, 0);
            double newRight = Math.Min(movableDeg.Right, clipCtrlRect.Width);
            double newBottom = Math.Min(movableDeg.Bottom, clipCtrlRect.Height);

            movableDeg = new Rect(newLeft, newTop, newRight - newLeft, newBottom - newTop);

            // Grown by the frame border so the frame itself, not just the mask, can reach the
            // edges.
            Control_CommonControl_Focus.MovableRegion = Rect.Inflate(movableDeg, FOCUS_RECT_THICKNESS, FOCUS_RECT_THICKNESS);
        }

        /// <summary>
        /// マスク枠が最小サイズへの拡大でどれだけ広がっているかを計算する
        /// </summary>
        /// <param name="maskNum">マスク番号</param>
        /// <returns>拡張サイズ</returns>
        private Size GetExpandSize(int maskNum)
        {            
            Rect degToCtrl = DegreeToCtrl(maskInfos[maskNum].DegreeMaskRect);
            // Half the extra size per side: a rectangle drawn 10 wide for an angle width that
            // converts to 4 gives 3.
            double diffWidth = (maskControls[maskNum].Width - degToCtrl.Width) / 2;
            double diffHeight = (maskControls[maskNum].Height - degToCtrl.Height) / 2;
            return new Size(diffWidth, diffHeight);
        }

        /// <summary>
        /// フォーカス枠の位置からマスク情報を取得する
        /// </summary>
        /// <returns>マスク情報</returns>
        private MaskInfo GetMaskInfoFromFocusCtrl()
        {
            if (Select == -1 || Control_CommonControl_Focus.RectValue.IsEmpty)
                return null;
            // Undoes, in reverse order, what the Select setter and SetMaskToRectangle added: first
            // the frame border, then the minimum-size expansion. What remains is the screen rect
            // of the mask's angles.
            Rect focusCtrlRect = Rect.Inflate(Control_CommonControl_Focus.RectValue, -FOCUS_RECT_THICKNESS, -FOCUS_RECT_THICKNESS);
            Size diffSize = GetExpandSize(Select);
            focusCtrlRect.Inflate(-diffSize.Width, -diffSize.Height);

            Rect focusMaskDegRect = CtrlToDegree(focusCtrlRect);
            Rect focusDegRect = maskInfos[Select].CameraAngleRect;
            Size imageSize = maskInfos[Select].BaseImageSize;
            double degPixel_X = focusDegRect.Width / imageSize.Width;
            double degPixel_Y = focusDegRect.Height / imageSize.Height;

            double left = maskInfos[Select].Left * degPixel_X;
            double top = maskInfos[Select].Top * degPixel_Y;
            MaskInfo newMaskInfo = (MaskInfo)maskInfos[Select].Clone();
            // The inverse of UpdateFocusCtrlMovableRegion: pan is the mask's left edge minus its
            // offset plus half the view width, and tilt is its top edge plus its offset minus half
            // the view height. Both are rounded to int; the other fields come from the clone.
            newMaskInfo.Pan = (int)Math.Round((focusMaskDegRect.Left - left + focusDegRect.Width / 2));
            newMaskInfo.Tilt = (int)Math.Round(focusMaskDegRect.Top + top - focusDegRect.Height / 2);

            return newMaskInfo;
        }

        /// <summary>
        /// パン・チルトの位置に枠を表示する
        /// </summary>
        /// <param name="info">マスク情報</param>
        private void DrawPanTiltRectangle(MaskInfo info)
        {
            // A ZoomMax of int.MinValue counts as unknown, and so does a null info; either one
            // hides the rectangle.
            if (movableAreaInfo.ZoomMax == int.MinValue || info == null)
            {
                Control_Rectangle_PanTilt.Visibility = Visibility.Collapsed;
                return;
            }
            // A 4:3 frame centred on the pan and tilt, sized from ZoomMax with integer rounding
            // up. ZoomMax 6000 gives a half width of 3000 and a half height of (18000 + 7) / 8 =
            // 2250, so a 6000 × 4500 angle rect.
            Rect panTiltRegion = DegreeToCtrl(new Rect(info.Pan - (movableAreaInfo.ZoomMax + 1) / 2, info.Tilt + (movableAreaInfo.ZoomMax * 3 + 7) / 8, (movableAreaInfo.ZoomMax + 1) / 2 * 2, (movableAreaInfo.ZoomMax * 3 + 7) / 8 * 2));
            Control_Rectangle_PanTilt.Margin = new Thickness(panTiltRegion.Left, panTiltRegion.Top, 0, 0);
            // The size is set only when the rectangle first appears; later calls while it stays
            // visible only move it.
            if (!Control_Rectangle_PanTilt.Visibility.Equals(Visibility.Visible))
            {
                Control_Rectangle_PanTilt.Width = panTiltRegion.Width;
                Control_Rectangle_PanTilt.Height = panTiltRegion.Height;
                Control_Rectangle_PanTilt.Visibility = Visibility.Visible;
            }
        }

        #endregion
        #endregion
        #endregion
    }
}
