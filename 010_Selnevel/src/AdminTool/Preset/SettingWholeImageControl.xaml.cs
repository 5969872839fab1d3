/*
 * A WPF user control shows a wide-angle JPEG with a movable, resizable trimming frame over it, and
 * converts between the frame's place and size and pan, tilt and zoom values for a preset.
 * CameraInformationCompleted has to run first. It stores the camera's pan/tilt/zoom ranges and
 * limits, sets the static videoSeries from the camera's video list, and derives the display-scaled
 * frame sizes and snapping steps that the resize callback and AdjustOperationFramePosition divide
 * by. In preset mode, presses, drags and pointer moves snap the frame and move the center marker.
 * They then push a computed PresetPTZInfo out through the SetPTZValue and SetButtonStatus
 * delegates set by the owner. SetPreviewFrame goes the other way, placing the frame from given PTZ
 * values, and SetWholeImage replaces the picture. Positions are converted between display pixels
 * and received-image pixels by DisplayImageWidth over ReceiveImageWidth.
 */
#region 使用するNameSpaceのdefine
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Selnevel.AdminTool.Preset.Tools;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using static Selnevel.Common.Tools.ImageSizeForVBAdminTools;
using System.Linq;
#endregion

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// 設定広角画像コントロールクラスの定義
    /// </summary>
    public partial class SettingWholeImageControl
    {
        #region メンバ変数

        /// <summary>PTZ値の変更を行うメソッドのデリゲートを格納する</summary>
        public SettingControl.SetPTZValueDelegate SetPTZValue;
        /// <summary>操作ボタンのステータスを変更するメソッドのデリゲートを格納する</summary>
        public SettingControl.SetButtonStatusDelegate SetButtonStatus;
        /// <summary>プリセットモードかどうか判定するデリゲートを格納する</summary>
        public SettingMasterControl.IsPresetModeDelegate IsPresetMode;

        /// <summary>広角画像マウス左ボタン押下</summary>
        private bool isMouseLeftButtonDown = false;
        /// <summary>トリミングサイズ最大の横幅</summary>
        private int maxTrimImageWidth;
        /// <summary>トリミングサイズ最小の横幅</summary>
        private int minTrimImageWidth;
        /// <summary>トリミングサイズの横幅間隔</summary>
        private int trimImageWidthInterval;
        /// <summary>トリミングサイズの開始位置横幅間隔</summary>
        private int trimImagePositionHorizontalInterval;
        /// <summary>トリミングサイズの開始位置縦幅間隔</summary>
        private int trimImagePositionVerticalInterval;
        /// <summary>映像シリーズ</summary>
        private static VideoSeriesType videoSeries;
        /// <summary>
        /// 画像送信時生成の広角画像サイズ
        /// </summary>
        private static int ReceiveImageWidth => videoSeries == VideoSeriesType.P5 ? 1920 : 1280;
        /// <summary>
        /// 画像送信時生成の広角画像サイズ
        /// </summary>
        private static int ReceiveImageHeight =>
            videoSeries switch
            {
                VideoSeriesType.P5 => 1080,
                VideoSeriesType.P3 => 720,
                _ => 960,
            };
        /// <summary>
        /// 画面表示時の広角画像サイズ(横)
        /// </summary>
        private int DisplayImageWidth
        {
            // When Width is unset (NaN, as with automatic layout), a fixed 240 is used so the
            // display-to-received scale factor stays defined; otherwise the layout width is
            // truncated to an int.
            get
            {
                if (double.IsNaN(Width))
                {
                    return 240;
                }
                else
                {
                    return (int)Width;
                }
            }
        }
        /// <summary>
        /// 画面表示時の広角画像サイズ(縦)
        /// </summary>
        private int DisplayImageHeight
        {
            // Same fallback as the width, 135 when Height is NaN; only the negative-tilt
            // recalculation in AdjustOperationFramePosition reads it, while every other vertical
            // scaling uses the width ratio.
            get
            {
                if (double.IsNaN(Height))
                {
                    return 135;
                }
                else
                {
                    return (int)Height;
                }
            }
        }

        /// <summary>
        /// 中心起点トリミング枠コントロールの使用を管理するプロパティ
        /// </summary>
        public bool IsOperationPreviewFrameControl
        {
            // Write-only switch: one value turns both dragging and resizing of the trimming frame
            // on or off together; the mouse handlers set it true on a press and false when the
            // pointer leaves, both only in preset mode.
            set
            {
                this.Control_UserControl_OperationFrame.IsMovable = value;
                this.Control_UserControl_OperationFrame.IsResizeable = value;
            }
        }
        #endregion

        #region プロパティ
        /// <summary>移動可能範囲情報</summary>  
        private MovableAreaInfo movableAreaInfo = new MovableAreaInfo();
        /// <summary>zoom最小値</summary>  
        private int zoomMin = int.MinValue;
        /// <summary>zoom最大値</summary>  
        private int zoomMax = int.MinValue;
        /// <summary>pan最小値</summary>  
        private int panMin = int.MinValue;
        /// <summary>pan最大値</summary>  
        private int panMax = int.MinValue;
        /// <summary>tilt最小値</summary>  
        private int tiltMin = int.MinValue;
        /// <summary>tilt最大値</summary>  
        private int tiltMax = int.MinValue;
        /// <summary>
        /// 右下ボタンをクリック可能　⇒　true
        /// </summary>
        private bool IsFillControl
        {
            get
            {
                // int.MinValue is the not-yet-received marker for the six range fields, so the
                // frame only produces PTZ output once CameraInformationCompleted has filled every
                // one of them and movableAreaInfo reports IsFillFix.
                return movableAreaInfo.IsFillFix && zoomMin != int.MinValue && zoomMax != int.MinValue && panMin != int.MinValue && panMax != int.MinValue && tiltMin != int.MinValue && tiltMax != int.MinValue;
            }
        }
        /// <summary>
        /// 画角範囲情報取得のパラメータ名
        /// </summary>
        private string[] cameraInfoParameterList =
            {
                "w.{0}.zoom.min", "w.{0}.zoom.max", "w.{0}.zoom.limit.min", "w.{0}.zoom.limit.max",
                "w.{0}.pan.min", "w.{0}.pan.max", "w.{0}.pan.limit.min", "w.{0}.pan.limit.max",
                "w.{0}.tilt.min", "w.{0}.tilt.max", "w.{0}.tilt.limit.min", "w.{0}.tilt.limit.max",
                "v.list"
            };
        /// <summary>
        /// 画角範囲情報取得のパラメータタイプ
        /// </summary>
        private Type[] cameraInfoParameterListType =
            {
                typeof(int), typeof(int), typeof(int), typeof(int),
                typeof(int), typeof(int), typeof(int), typeof(int),
                typeof(int), typeof(int), typeof(int), typeof(int),
                typeof(string),
            };
        /// <summary>
        /// 画角範囲情報取得のパラメータID
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Each member's value is the index of the matching entry in cameraInfoParameterList
            /// and cameraInfoParameterListType, so the three must keep the same order and length
            /// (13); CameraInformationCompleted casts its loop index straight to this enum.
            /// </summary>
            ZoomMin, ZoomMax, ZoomLimitMin, ZoomLimitMax,
            PanMin, PanMax, PanLimitMin, PanLimitMax,
            TiltMin, TiltMax, TiltLimitMin, TiltLimitMax,
            VideoList
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// SettingControlのコンストラクタ。
        /// MainWindowのinitializeComponentが呼ばれたときに生成されます。
        /// </summary>
        public SettingWholeImageControl()
        {
            InitializeComponent();

            // DragMoveCompleted recentres and converts the frame after the frame control finishes
            // a drag, and GetOperationFrameSize lets this control snap and clamp every proposed
            // resize.
            this.Control_UserControl_OperationFrame.DragMoveCompleted += new RectControl.DragDelegate(OperationFrameDragMoveCompleted);
            this.Control_UserControl_OperationFrame.GetOperationFrameSize += GetOperationFrameSize;
            this.Control_UserControl_OperationFrame.IsUniform = true;
        }
        #endregion

        #region パブリック関数

        /// <summary>
        /// 画像生成システムから受け取ったVBSettingToolの情報より、使用情報の初期化を行う
        /// </summary>
        /// <param name="cameraInfo">画像生成システムから受け取った情報値</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // The {0} parameter names are passed with cameraInfo to GetCameraInfoParameterList,
            // and the returned array is read back by position, each entry cast to the type at the
            // same index in cameraInfoParameterListType.
            var valueList = cameraInfo.GetLastCameraInformationArray(
                                                        DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, cameraInfoParameterList), cameraInfoParameterListType,
                                                        out _);

            for (int i = 0; i < valueList.Length; i++)
            {
                // A null entry leaves the matching field at its int.MinValue marker or previous
                // value, which keeps IsFillControl false when it is one of the six range fields.
                if (Equals(null, valueList[i]))
                {
                    continue;
                }

                // The plain Min/Max entries set the fields that clamp computed PTZ output, while
                // the Limit entries fill movableAreaInfo, which SetPreviewFrame uses to clamp
                // incoming values and whose ZoomMax every converter call receives.
                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ZoomMin:
                        zoomMin = (int)valueList[i];
                        break;
                    case CameraInfoParameter.ZoomMax:
                        zoomMax = (int)valueList[i];
                        break;
                    case CameraInfoParameter.ZoomLimitMin:
                        movableAreaInfo.ZoomMin = (int)valueList[i];
                        break;
                    case CameraInfoParameter.ZoomLimitMax:
                        movableAreaInfo.ZoomMax = (int)valueList[i];
                        break;
                    case CameraInfoParameter.PanMin:
                        panMin = (int)valueList[i];
                        break;
                    case CameraInfoParameter.PanMax:
                        panMax = (int)valueList[i];
                        break;
                    case CameraInfoParameter.PanLimitMin:
                        movableAreaInfo.PanMin = (int)valueList[i];
                        break;
                    case CameraInfoParameter.PanLimitMax:
                        movableAreaInfo.PanMax = (int)valueList[i];
                        break;
                    case CameraInfoParameter.TiltMin:
                        tiltMin = (int)valueList[i];
                        break;
                    case CameraInfoParameter.TiltMax:
                        tiltMax = (int)valueList[i];
                        break;
                    case CameraInfoParameter.TiltLimitMin:
                        movableAreaInfo.TiltMin = (int)valueList[i];
                        break;
                    case CameraInfoParameter.TiltLimitMax:
                        movableAreaInfo.TiltMax = (int)valueList[i];
                        break;
                    case CameraInfoParameter.VideoList:
                        // This branch sets WPF properties, so it runs on the UI dispatcher; Invoke
                        // is synchronous, so the lambda still reads the loop index i of the
                        // current iteration.
                        Dispatcher.Invoke(() =>
                        {
                            // The series is chosen by substring: a 1280x960 JPEG gives P4 and a
                            // 4:3 control (Height 135 gives Width 180), 1280x720 gives P3, and any
                            // other list falls to P5. Because videoSeries is static, the choice is
                            // shared by every instance of this control and also switches
                            // ReceiveImageWidth (1920 for P5, else 1280) and ReceiveImageHeight.
                            if (((string)valueList[i]).Contains("jpg:1280x960"))
                            {
                                Width = Height * 4 / 3;
                                videoSeries = VideoSeriesType.P4;
                            }
                            else if (((string)valueList[i]).Contains("jpg:1280x720"))
                            {
                                videoSeries = VideoSeriesType.P3;
                            }
                            else
                            {
                                videoSeries = VideoSeriesType.P5;
                            }
                            // トリミング枠を移動できる範囲を変更する
                            Control_UserControl_OperationFrame.MovableRegion = new Rect(new Size(Control_Image_WholeImage.Width, Control_Image_WholeImage.Height));
                            // 映像から作られたトリミング画像のサイズ情報
                            maxTrimImageWidth = (int)(ValueConversionForDigitalPTZ.GetMaxCropImageSize(videoSeries).Width * DisplayImageWidth / ReceiveImageWidth);
                            // Crop sizes from the converter are in received-image pixels and are
                            // scaled to display pixels by DisplayImageWidth / ReceiveImageWidth;
                            // for example a P5 image 1920 wide shown 240 wide scales by 1/8, so a
                            // 960-wide crop becomes 120.
                            minTrimImageWidth = (int)(ValueConversionForDigitalPTZ.GetMinCropImageSize(videoSeries).Width * DisplayImageWidth / ReceiveImageWidth);
                            // The steps use integer division and truncate, e.g. the vertical step
                            // is 8 × 240 / 1280 = 1. After the steps are set, the frame starts at
                            // the maximum crop width at the origin of MovableRegion, with its
                            // height from the crop ratio, and the center marker is placed on it.
                            trimImageWidthInterval = ValueConversionForDigitalPTZ.GetCropImageUnitWidth(videoSeries) * DisplayImageWidth / ReceiveImageWidth;
                            // x
                            trimImagePositionHorizontalInterval = ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries) * DisplayImageWidth / ReceiveImageWidth;
                            // y
                            trimImagePositionVerticalInterval = 8 * DisplayImageWidth / ReceiveImageWidth;
                            // トリミングサイズのトリミング枠の大枠を最大に設定する
                            Control_UserControl_OperationFrame.RectValue = new Rect(new Size(maxTrimImageWidth, maxTrimImageWidth * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries)));
                            // 中心位置のトリミング枠の中心位置マーカーを中心位置に設定する
                            SetCenterMarker();
                        });
                        break;
                }
            }
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// SettingControlがWindowのタブコントロールにロードされたとき、最初に呼び出されます。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時のイベントハンドラ</param>
        private void Control_UsetControl_SettingWholeImageContol_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes this handler run only on the first Loaded event, so the
            // border thickness is set once.
            this.Loaded -= Control_UsetControl_SettingWholeImageContol_Loaded;

            // 太さを定義
            this.Control_UserControl_OperationFrame.BorderThickness = 1.5;
        }

        /// <summary>
        /// 広角画像領域外マウス移動イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時のイベントハンドラ</param>
        private void Control_UserControl_SettingWholeImageContol_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the area in preset mode switches off dragging and resizing; the next left
            // press turns them back on.
            if (IsPresetMode())
            {
                this.IsOperationPreviewFrameControl = false;
            }
        }
        /// <summary>
        /// 広角画像マウス領域外クリックイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時のイベントハンドラ</param>
        private void Control_UserControl_SettingWholeImageContol_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only in preset mode does a press start a frame operation; otherwise the click is
            // ignored.
            if (IsPresetMode())
            {
                this.IsOperationPreviewFrameControl = true;

                // クリックした座標を取得
                Point start = e.GetPosition(this);
                // 起点を指定する
                // ※これを指定しないとドラッグの挙動が変になる
                Point end = start;

                // Passing the same point as start and end moves the frame to the click before any
                // drag, and capturing the mouse on the frame keeps mouse input going to it while
                // the pointer is dragged outside.
                Control_UserControl_OperationFrame.MoveByMouseClick(start, end);
                Control_UserControl_OperationFrame.CaptureMouse();
                // Snapping and sending wait until every range value has arrived; the frame then
                // turns yellow, red being used only for the default centred frame from
                // SetPreviewFrame.
                if (IsFillControl)
                {
                    AdjustOperationFramePosition();
                }
                ChangeOperationPreviewFrameColor(false);
            }
        }

        /// <summary>
        /// Makes the frame follow the pointer while the left button stays held in preset mode.
        /// isMouseLeftButtonDown is set only at the end of the handler, so the first move after a
        /// press just arms the flag and following starts on the next move; a released button clears
        /// it at the top.
        /// </summary>
        private void Control_Image_Area_Group_MouseMove(object sender, MouseEventArgs e)
        {
            if (!IsPresetMode())
            {
                return;
            }

            // マウスボタンの左ボタンがクリックしていなかったらドラック操作を終了する処理
            if (e.LeftButton == MouseButtonState.Released)
            {
                // 画像上でドラック操作する為にマウスボタンの左ボタンをクリックするフラグをINACTIVEに設定する
                isMouseLeftButtonDown = false;
            }

            // クリック操作している間はトリミングサイズ枠の項か場所を調整する処理
            if (isMouseLeftButtonDown)
            {
                // トリミングサイズ枠をドラック操作している時はマウス描画（マウス押し時は除く）しない 
                // OperationFrameコントロールのIsMovationがTrueの時はトリミングサイズ枠操作中

                // トリミング映像操作中か判定する処理
                if (!Control_UserControl_OperationFrame.IsMoving)
                {
                    // Nothing happens here while the frame control reports IsMoving, leaving
                    // movement to its own drag or resize. Otherwise the current frame is snapped
                    // and sent, moved to the pointer, then OperationFrameDragMoveCompleted clamps
                    // it into the region and snaps and sends again.
                    if (IsFillControl)
                    {
                        // プレビュー枠の位置調整
                        AdjustOperationFramePosition();
                        // マウスクリック箇所を起点にプレビュー枠の位置を調整する処理
                        Control_UserControl_OperationFrame.MoveByMouseClick(e.GetPosition(this), e.GetPosition(Control_Image_Area_Group));

                        OperationFrameDragMoveCompleted();
                    }
                }
            }

            // マウスボタンの左ボタンがクリックしていたときドラック操作できるようにフラグをACTIVEに設定する
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                isMouseLeftButtonDown = true;
            }
        }

        /// <summary>
        /// 中心枠ドラッグ完了時に呼ばれるメソッド
        /// </summary>
        public void OperationFrameDragMoveCompleted()
        {
            // Called by the frame control after a drag and by the mouse-move handler; outside
            // preset mode it does nothing.
            if (!IsPresetMode())
            {
                return;
            }

            // トリミングサイズ枠をドラック操作している時はセンターマーカーを移動させない
            // OperationFrameコントロールのIsMovationがTrueの時はトリミングサイズ枠操作中
            if (!Control_UserControl_OperationFrame.IsMoving)
            {
                // 中心枠の位置
                Rect oldRect = Control_UserControl_OperationFrame.OldRect;
                // The frame is rebuilt around the center of OldRect with the current RectValue
                // size and clamped into MovableRegion. Example: a region 240 wide and a frame 60
                // wide centred at x 230 give left = min(max(200, 0), 240 − 60) = 180, so the frame
                // rests against the right edge.
                Point center = new Point(oldRect.X + Control_UserControl_OperationFrame.OldRect.Width / 2, Control_UserControl_OperationFrame.OldRect.Y + Control_UserControl_OperationFrame.OldRect.Height / 2);
                // 中心枠のサイズ
                Size trimSize = new Size(Control_UserControl_OperationFrame.RectValue.Width, Control_UserControl_OperationFrame.RectValue.Height);
                Rect movableRegion = Control_UserControl_OperationFrame.MovableRegion;
                Control_UserControl_OperationFrame.RectValue = new Rect(
                    new Point(
                                Math.Min(Math.Max(center.X - trimSize.Width / 2, movableRegion.Left), movableRegion.Right - trimSize.Width),
                                Math.Min(Math.Max(center.Y - trimSize.Height / 2, movableRegion.Top), movableRegion.Bottom - trimSize.Height)
                             ),
                    trimSize
                );
            }

            // トリミングサイズ枠を操作中の色に変更する
            ChangeOperationPreviewFrameColor(false);
            // アクティブな状態でトリミングサイズ枠の位置調整メソッドを呼び出す
            if (IsFillControl)
            {
                // After clamping, the position is snapped and converted to PTZ only when all range
                // data is present.
                AdjustOperationFramePosition();
            }
        }
        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 中心位置のトリミング枠の中心位置マーカーの初期位置へ移動コントロール
        /// </summary>
        private void SetCenterMarker()
        {
            // 中心位置マーカー
            this.Control_Grid_Operation_CenterMarkerGroup.Margin = new Thickness(
                                Control_UserControl_OperationFrame.RectValue.X + Control_UserControl_OperationFrame.RectValue.Width / 2 - Control_Grid_Operation_CenterMarkerGroup.Width / 2,
                                Control_UserControl_OperationFrame.RectValue.Y + Control_UserControl_OperationFrame.RectValue.Height / 2 - Control_Grid_Operation_CenterMarkerGroup.Height / 2,
                                Control_Grid_Operation_CenterMarkerGroup.Margin.Right,
                                Control_Grid_Operation_CenterMarkerGroup.Margin.Bottom
                        );
        }

        /// <summary>
        /// トリミング枠の位置を調整し、算出したPTZ値を設定するメソッド
        /// </summary>
        private void AdjustOperationFramePosition()
        {
            // Without both output delegates the frame is neither snapped nor converted. Otherwise
            // X and Y are first truncated down to multiples of the display-scaled horizontal and
            // vertical steps (X 37 with step 5 becomes 35), and the center marker follows the
            // frame.
            if (null == SetPTZValue || null == SetButtonStatus)
            {
                return;
            }

            // トリミングサイズの開始XY座標を表示状態によって正しい情報に調整をする
            // 開始X座標
            Control_UserControl_OperationFrame.RectValue = new Rect(
                                                        (int)Control_UserControl_OperationFrame.RectValue.X / trimImagePositionHorizontalInterval * trimImagePositionHorizontalInterval,
                                                        (int)Control_UserControl_OperationFrame.RectValue.Y / trimImagePositionVerticalInterval * trimImagePositionVerticalInterval,
                                                        Control_UserControl_OperationFrame.RectValue.Width,
                                                        Control_UserControl_OperationFrame.RectValue.Height);
            // 中心位置のトリミング枠の中心位置マーカーの初期位置へ移動コントロール
            SetCenterMarker();

            // トリミングサイズと座標の値を計算し横幅から横幅はトリミングサイズ上限下限が決まっているためここで切り捨てられても構わない
            int width = (int)(Control_UserControl_OperationFrame.RectValue.Width * ReceiveImageWidth / DisplayImageWidth);
            // カメラに渡す座標と横幅は映像とmslistによって決まった切り捨てする必要がある値を調整する
            // 前もって決められた切り捨て値になるように調整
            // 横幅
            int w = width / ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries) * ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries);
            // width is the frame width in received pixels; w rounds it to the nearest multiple of
            // the horizontal position unit, ties going down. With unit 8, width 483 gives 480 (3
            // below against 5 above), 486 gives 488, and 484 stays at 480.
            if (((w + ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries)) - width) < (width - w))
            {
                w += ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries);
            }
            // 横幅から縦幅はトリミングサイズ上限下限が決まっていないため縦横比に合わせて調整をおこなう
            int h = ((width / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries)) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries));
            // 前もって決められた切り捨て値になるように調整
            // 縦幅
            int y = h / ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries) * ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries);
            // h scales width by the crop aspect ratio, dividing before multiplying so width is
            // first truncated to whole ratio units; y, as named, holds that height rounded to the
            // nearest vertical unit in the same way and is sent as CropAreaSize.y.
            if (((y + ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries)) - h) < (h - y))
            {
                y += ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries);
            }
            // xとyから画像のパン値を算出する
            Rect rect = Control_UserControl_OperationFrame.RectValue;
            // Pan comes from the frame's left edge scaled to received pixels, the rounded width w
            // and the camera's zoom limit maximum.
            int x = ValueConversionForDigitalPTZ.XToPan(((int)rect.X * ReceiveImageWidth / DisplayImageWidth), w, movableAreaInfo.ZoomMax, videoSeries);
            // xとyから画像のチルト値を算出する
            rect = Control_UserControl_OperationFrame.RectValue;
            // Tilt uses the top edge, scaled by the same width ratio as X, together with the
            // rounded height y.
            int tilt = ValueConversionForDigitalPTZ.YToTilt((int)(rect.Y * ReceiveImageWidth / DisplayImageWidth), y, movableAreaInfo.ZoomMax, videoSeries);
            {
                // y座標が負の値の場合に再計算する必要がある
                if (tilt < 0)
                {
                    // チルト値を画像下端からの位置で再計算し、符号を反転する
                    double restY = DisplayImageHeight - (Control_UserControl_OperationFrame.RectValue.Y + Control_UserControl_OperationFrame.RectValue.Height);
                    // When the top-edge result is negative, tilt is recomputed from the gap
                    // between the frame's bottom and the display's bottom and negated;
                    // SetPreviewFrame mirrors this by measuring from the bottom whenever tilt is
                    // below zero.
                    tilt = ValueConversionForDigitalPTZ.YToTilt((int)(restY * ReceiveImageWidth / DisplayImageWidth), y, movableAreaInfo.ZoomMax, videoSeries);
                    tilt *= -1;
                }
                // トリミングサイズよりズーム値を算出する
                int zoom = ValueConversionForDigitalPTZ.WidthToZoom(((int)(Control_UserControl_OperationFrame.RectValue.Width * ReceiveImageWidth / DisplayImageWidth)), movableAreaInfo.ZoomMax, videoSeries);
                // パン、チルト、ズーム値を有効範囲内に収める
                x = Math.Min(Math.Max(x, panMin), panMax);
                // Zoom comes from the unrounded frame width, and all three outputs are clamped to
                // the camera's full min/max ranges, not to the narrower movableAreaInfo limits.
                tilt = Math.Min(Math.Max(tilt, tiltMin), tiltMax);
                zoom = Math.Min(Math.Max(zoom, zoomMin), zoomMax);

                // 算出したパン、チルト、ズーム値を設定部分にセットする
                PresetPTZInfo info = new PresetPTZInfo { Pan = x, Tilt = tilt, Zoom = zoom, CropAreaSize = new CropSize { x = w, y = y } };
                // The result goes out through SetPTZValue before SetButtonStatus runs.
                SetPTZValue(info);
                // 操作ボタンの使用状態の初期化
                SetButtonStatus();
            }
        }
        /// <summary>
        /// 点灯制御
        /// </summary>
        private void ChangeOperationPreviewFrameColor(bool isInitial)
        {
            // true paints the frame and both center lines red, which SetPreviewFrame uses for its
            // default centred frame; false paints them yellow, used once the frame has been placed
            // from PTZ values or moved by the user.
            if (isInitial)
            {
                // 赤色
                this.Control_UserControl_OperationFrame.BorderBrush = Brushes.Red;
                // 横線
                this.Control_Operation_Line_CenterH.Stroke = Brushes.Red;
                // 縦線
                this.Control_Operation_Line_CenterV.Stroke = Brushes.Red;
            }
            else
            {
                // 黄色
                this.Control_UserControl_OperationFrame.BorderBrush = Brushes.Yellow;
                // 横線
                this.Control_Operation_Line_CenterH.Stroke = Brushes.Yellow;
                // 縦線
                this.Control_Operation_Line_CenterV.Stroke = Brushes.Yellow;
            }
        }
        #endregion

        #region
        /// <summary>
        /// 広角画像にトリミング枠表示処理
        /// </summary>
        /// <param name="info">パン、チルト、ズーム値</param>
        /// <param name="isSetPTZ">PTZ値を設定部分にセットするかどうか</param>
        public void SetPreviewFrame(PresetPTZInfo info, bool isSetPTZ)
        {
            // info is copied so the clamping below never changes the caller's object; a null info
            // or missing SetPTZValue leaves the frame untouched.
            if (Equals(null, info) || null == SetPTZValue)
            {
                return;
            }

            PresetPTZInfo value = new PresetPTZInfo();
            value.Copy(info);

            Rect rect = Control_UserControl_OperationFrame.RectValue;
            bool isInit = false;
            // The frame is placed from PTZ only when all three values are set and movableAreaInfo
            // is complete; otherwise the else branch centres a small default frame.
            if (int.MinValue != value.Pan && int.MinValue != value.Tilt && int.MinValue != value.Zoom && movableAreaInfo.IsFillFix)
            {
                // Values outside movableAreaInfo are pulled to the nearest limit; for example pan
                // 500 with limits −300..300 becomes 300.
                if (value.Pan < movableAreaInfo.PanMin ||
                    value.Pan > movableAreaInfo.PanMax ||
                    value.Tilt < movableAreaInfo.TiltMin ||
                    value.Tilt > movableAreaInfo.TiltMax ||
                    value.Zoom < movableAreaInfo.ZoomMin ||
                    value.Zoom > movableAreaInfo.ZoomMax)
                {
                    value.Pan = Math.Max(value.Pan, movableAreaInfo.PanMin);
                    value.Pan = Math.Min(value.Pan, movableAreaInfo.PanMax);
                    value.Tilt = Math.Max(value.Tilt, movableAreaInfo.TiltMin);
                    value.Tilt = Math.Min(value.Tilt, movableAreaInfo.TiltMax);
                    value.Zoom = Math.Max(value.Zoom, movableAreaInfo.ZoomMin);
                    value.Zoom = Math.Min(value.Zoom, movableAreaInfo.ZoomMax);
                }

                // The crop width in received pixels comes from zoom, and the height follows by the
                // crop aspect ratio with integer division.
                int width = ValueConversionForDigitalPTZ.ZoomToWidth(value.Zoom, movableAreaInfo.ZoomMax, videoSeries);
                int height = width * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries);

                // X and Y are computed in received pixels, rounded to the nearest position unit
                // and kept inside the image by RoundX and RoundY, then scaled to display pixels;
                // both axes use the width ratio, and Y uses the absolute tilt.
                rect.X = RoundX(ValueConversionForDigitalPTZ.PanToX(value.Pan, width, movableAreaInfo.ZoomMax, videoSeries), value.Zoom, movableAreaInfo.ZoomMax) * this.DisplayImageWidth / ReceiveImageWidth;
                rect.Y = RoundY(ValueConversionForDigitalPTZ.TiltToY(Math.Abs(value.Tilt), height, movableAreaInfo.ZoomMax, videoSeries), value.Zoom, movableAreaInfo.ZoomMax) * this.DisplayImageWidth / ReceiveImageWidth;
                // Height is rederived from the scaled width so the frame keeps the crop aspect
                // ratio in display pixels.
                rect.Width = width * this.DisplayImageWidth / ReceiveImageWidth;
                rect.Height = (int)(rect.Width * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries));

                if (value.Tilt < 0)
                {
                    // For negative tilt, Y was measured from the bottom: dh is the display height
                    // implied by the crop ratio (240 wide at 16:9 gives 135), and the frame is
                    // flipped so its bottom sits that far above the lower edge.
                    int dh = this.DisplayImageWidth * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries);
                    rect.Y = dh - rect.Y - rect.Height;
                }
            }
            else
            {
                // The default height comes from minTrimImageWidth by the crop ratio with integer
                // division, then the width is recomputed from that height in double arithmetic; at
                // 16:9, 40 gives height 22 and width about 39.1. The frame is centred on the Width
                // and Height of Control_UserControl_SettingWholeImageContol and flagged as initial
                // (red).
                rect.Height = minTrimImageWidth * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries);
                rect.Width = rect.Height * ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries);
                rect.X = (int)(Control_UserControl_SettingWholeImageContol.Width) / 2 - rect.Width / 2;
                rect.Y = (int)(Control_UserControl_SettingWholeImageContol.Height) / 2 - rect.Height / 2;
                isInit = true;
            }

            Control_UserControl_OperationFrame.RectValue = rect;
            ChangeOperationPreviewFrameColor(isInit);
            SetCenterMarker();

            // Outside preset mode only the frame is redrawn; in preset mode the caller's original
            // info, not the clamped copy, is forwarded when isSetPTZ is true, and the button state
            // is refreshed either way.
            if (IsPresetMode())
            {
                if (isSetPTZ)
                {
                    SetPTZValue(info);
                }

                SetButtonStatus();
            }
        }

        /// <summary>
        /// Rounds a received-pixel X to the nearest horizontal position unit (ties down) and clamps
        /// it to 0..ReceiveImageWidth − crop width so the crop stays inside the image; on a 1920
        /// image with a 480 crop the upper bound is 1440. Returns int.MinValue when zoom data is
        /// missing.
        /// </summary>
        private int RoundX(int x, int zoom, int zoomMax)
        {
            if (zoom != int.MinValue && zoomMax != int.MinValue)
            {
                int round_x = (x / ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries)) * ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries);

                if ((round_x + ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries)) - x < (x - round_x))
                {
                    round_x += ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries);
                }

                return Math.Min(Math.Max(round_x, 0),
                           ReceiveImageWidth - GetCropWidth(zoom, zoomMax));
            }
            else
            {
                return int.MinValue;
            }
        }

        /// <summary>
        /// Crop width in received pixels for a zoom value, or the int.MinValue marker when either
        /// input is missing.
        /// </summary>
        private int GetCropWidth(int zoom, int zoomMax)
        {
            if (zoom != int.MinValue && zoomMax != int.MinValue)
            {
                return ValueConversionForDigitalPTZ.ZoomToWidth(zoom, zoomMax, videoSeries);
            }
            else
            {
                return int.MinValue;
            }
        }

        /// <summary>
        /// Vertical counterpart of RoundX, using the vertical position unit and ReceiveImageHeight
        /// (1080, 720 or 960 by series) minus the crop height as the upper bound.
        /// </summary>
        private int RoundY(int y, int zoom, int zoomMax)
        {
            if (zoom != int.MinValue && zoomMax != int.MinValue)
            {
                int round_y = (y / ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries)) * ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries);

                if ((round_y + ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries)) - y < (y - round_y))
                {
                    round_y += ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries);
                }

                return Math.Min(Math.Max(round_y, 0),
                           ReceiveImageHeight - GetCropHeight(zoom, zoomMax));
            }
            else
            {
                return int.MinValue;
            }
        }

        /// <summary>
        /// Crop height from the zoom-derived width by the crop aspect ratio, the same formula
        /// SetPreviewFrame uses for its height.
        /// </summary>
        private int GetCropHeight(int zoom, int zoomMax)
        {
            if (zoom != int.MinValue && zoomMax != int.MinValue)
            {
                int width = ValueConversionForDigitalPTZ.ZoomToWidth(zoom, zoomMax, videoSeries);
                int height = width * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries);

                return height;
            }
            else
            {
                return int.MinValue;
            }
        }

        /// <summary>
        /// トリミング枠の表示を切り替える
        /// </summary>
        /// <param name="isVisible">表示状態</param>
        public void SetOperationFrameStatus(bool isVisible)
        {
            // In preset mode the frame and center marker are always shown, whatever isVisible
            // says; Hidden keeps their layout space when they are not shown.
            if (IsPresetMode())
            {
                isVisible = true;
            }

            this.Control_Grid_Operation_CenterMarkerGroup.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
            this.Control_UserControl_OperationFrame.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// 広角画像の設定
        /// </summary>
        /// <param name="jpgData">jpg画像データ</param>
        public void SetWholeImage(byte[] jpgData)
        {
            // The bitmap is built and assigned inside a synchronous dispatcher call, so it runs on
            // the UI thread; null data keeps the current picture.
            this.Dispatcher.Invoke(
                () =>
                {
                    if (jpgData != null)
                    {
                        // jpg画像データからビットマップ生成
                        BitmapImage bmp = new BitmapImage();
                        bmp.BeginInit();
                        bmp.StreamSource = new System.IO.MemoryStream(jpgData);
                        bmp.EndInit();

                        // 画面に画像をセット
                        this.Control_Image_WholeImage.Source = bmp;
                    }
                });
        }
        #endregion

        /// <summary>
        /// Resize callback from the frame control, which hands in the proposed width and height by
        /// ref and gets them back rewritten. The width is truncated to a multiple of
        /// trimImageWidthInterval and clamped to min..max (with step 5, 63 becomes 60), and the
        /// height always follows from the final width by the crop ratio.
        /// </summary>
        private void GetOperationFrameSize(ref double width, ref double height, Point basePoint, Point beforeOverPoint, Point overPoint)
        {
            width = (int)(width / trimImageWidthInterval) * trimImageWidthInterval;
            width = Math.Min(Math.Max(width, minTrimImageWidth), maxTrimImageWidth);
            // A shrink is refused, keeping the current width, when on either axis beforeOverPoint
            // lies strictly between overPoint and basePoint, that is when the pointer moved away
            // from the base point.
            if (width < Control_UserControl_OperationFrame.RectValue.Width)
            {
                if (((overPoint.X < beforeOverPoint.X) && (beforeOverPoint.X < basePoint.X))
                    || ((basePoint.X < beforeOverPoint.X) && (beforeOverPoint.X < overPoint.X))
                    || ((overPoint.Y < beforeOverPoint.Y) && (beforeOverPoint.Y < basePoint.Y))
                    || ((basePoint.Y < beforeOverPoint.Y) && (beforeOverPoint.Y < overPoint.Y)))
                {
                    width = (int)Control_UserControl_OperationFrame.RectValue.Width;
                }
            }
            else
            {
                var nowRect = Control_UserControl_OperationFrame.RectValue;
                // A growth is refused in the opposite case, when overPoint lies strictly between
                // beforeOverPoint and basePoint, meaning the pointer moved toward the base point;
                // an unchanged width passes straight through.
                if (nowRect.Width < width)
                {
                    if (((beforeOverPoint.X < overPoint.X) && (overPoint.X < basePoint.X))
                        || ((basePoint.X < overPoint.X) && (overPoint.X < beforeOverPoint.X))
                        || ((beforeOverPoint.Y < overPoint.Y) && (overPoint.Y < basePoint.Y))
                        || ((basePoint.Y < overPoint.Y) && (overPoint.Y < beforeOverPoint.Y)))
                    {
                        width = (int)Control_UserControl_OperationFrame.RectValue.Width;
                    }
                }
            }
            height = width * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries);
        }

        /// <summary>広角画像ビットマップ取得のデリゲート</summary>
        public delegate void SetWholeImageDelegate(byte[] jpgData);
    }
}
