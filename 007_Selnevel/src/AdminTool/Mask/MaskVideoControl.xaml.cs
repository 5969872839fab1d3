/*
 * WPF user control that shows camera video with a draggable mask frame on top. It caches pan,
 * tilt, zoom, their limits and the IS mode from camera information updates. It scales the frame
 * rectangle between a mask's base image size and the control's own size when showing it, and back
 * to VGA when reading it. Finishing a drag reads the frame back and raises PreviewFrameMoved. Ctrl
 * key presses, keyboard focus and screen lock decide through SetClickOperateEnable whether the
 * frame is hidden (click input on) or shown.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.Mask
{
    /// <summary>
    /// MaskVideoControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MaskVideoControl : UserControl
    {
        /// <summary>初回のカメラ情報取得かどうか</summary>
        private bool isFirstCameraInfoLoading;
        /// <summary>最新のカメラ情報のパンの値</summary>
        private int currentPan = int.MinValue;
        /// <summary>最新のカメラ情報のチルトの値</summary>
        private int currentTilt = int.MinValue;
        /// <summary>最新のカメラ情報のズームの値</summary>
        private int currentZoom = int.MinValue;
        /// <summary>最新のカメラ情報のパンの下限値</summary>
        private int currentPanLimitMin = int.MinValue;
        /// <summary>最新のカメラ情報のパンの上限値</summary>
        private int currentPanLimitMax = int.MinValue;
        /// <summary>最新のカメラ情報のチルトの下限値</summary>
        private int currentTiltLimitMin = int.MinValue;
        /// <summary>最新のカメラ情報のチルトの上限値</summary>
        private int currentTiltLimitMax = int.MinValue;
        /// <summary>最新のカメラ情報のズームの下限値</summary>
        private int currentZoomLimitMin = int.MinValue;
        /// <summary>最新のカメラ情報のズームの上限値</summary>
        private int currentZoomLimitMax = int.MinValue;
        /// <summary>最新のカメラ情報のIS情報値</summary>
        private int currentISMode;
        /// <summary>最新のカメラ情報のPT操作権</summary>
        private bool currentControlablePT = true;

        /// <summary>
        /// When false, CameraInformationCompleted reads no camera values.
        /// </summary>
        public bool CurrentControlablePT
        {
            get { return currentControlablePT; }
            set { currentControlablePT = value; }
        }

        /// <summary>最新のカメラ情報のISモード</summary>
        public int CurrentISMode
        {
            set { this.currentISMode = value; }
            get { return this.currentISMode; }
        }

        /// <summary>最新のカメラ情報の現在操作権</summary>
        private bool currentControlRight;

        /// <summary>
        /// Together these two flags decide the click-input state, so the key handlers and
        /// ScreenLock each check the other's flag.
        /// </summary>
        private bool isPushingCtrlKey;
        private bool isScreenLock;

        public MaskVideoControl()
        {
            InitializeComponent();
            Control_UserControl_PreviewFrame.DragMoveCompleted = Control_UserControl_PreviewFrame_DragMoveCompleted;
            Control_UserControl_PreviewFrame.BorderThickness = 1.5;
            // The video starts at 640x480, and the frame's drag callback is wired to the handler
            // that raises PreviewFrameMoved.
            Control_CommonControl_Video.ScreenResize(640, 480);

            // Only read by CameraInformationCompleted when PT control is missing, so default
            // values are filled in just once.
            this.isFirstCameraInfoLoading = true;
        }

        #region 外部から受信する処理
        /// <summary>
        /// Without PT control, IS is forced to 0 and only the very first call fills in defaults:
        /// pan and tilt 0, zoom MaskInfo.ZOOM_POSOTION_VALUE. Later calls in that state change
        /// nothing else.
        /// </summary>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            object[] states;
            string stateIsValue = string.Empty;

            // 操作権の状態を設定
            if (currentControlablePT == false)
            {
                // PT操作権を持っていないならば
                this.currentISMode = 0;
                if (this.isFirstCameraInfoLoading == true)
                {
                    this.currentPan = 0;
                    this.currentTilt = 0;
                    this.currentZoom = MaskInfo.ZOOM_POSOTION_VALUE;
                    this.currentPanLimitMin = 0;
                    this.currentPanLimitMax = 0;
                    this.currentTiltLimitMin = 0;
                    this.currentTiltLimitMax = 0;
                    this.currentZoomLimitMin = MaskInfo.ZOOM_POSOTION_VALUE;
                    this.currentZoomLimitMax = MaskInfo.ZOOM_POSOTION_VALUE;
                    isFirstCameraInfoLoading = false;
                }
                return;
            }

            // 値を取得
            string[] names = new string[]{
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
                "c.1.is"};
            // Parallel to names, so index i requests names[i] as types[i]. The last entry is read
            // as a string.
            Type[] types = new Type[]{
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
                typeof(string)};
            CameraInformation.CameraOperator[] operators;

            // states comes back indexed like names, and a null entry leaves that field's previous
            // value.
            states = cameraInfo.GetLastCameraInformationArray(names, types, out operators);

            for (int index = 0; index < states.Length; index++)
            {
                if (states[index] != null)
                {
                    // Each non-null value is cast and stored according to the case labels below.
                    switch (names[index])
                    {
                        case ("c.1.pan"):
                            this.currentPan = (int)states[index];
                            break;
                        case ("c.1.pan.limit.min"):
                            this.currentPanLimitMin = (int)states[index];
                            break;
                        case ("c.1.pan.limit.max"):
                            this.currentPanLimitMax = (int)states[index];
                            break;
                        case ("c.1.tilt"):
                            this.currentTilt = (int)states[index];
                            break;
                        case ("c.1.tilt.limit.min"):
                            this.currentTiltLimitMin = (int)states[index];
                            break;
                        case ("c.1.tilt.limit.max"):
                            this.currentTiltLimitMax = (int)states[index];
                            break;
                        case ("c.1.zoom"):
                            this.currentZoom = (int)states[index];
                            break;
                        case ("c.1.zoom.d"):
                            this.currentZoomLimitMin = (int)states[index];
                            break;
                        case ("c.1.zoom.limit.max"):
                            this.currentZoomLimitMax = (int)states[index];
                            break;
                        case ("c.1.is"):
                            stateIsValue = string.Copy((string)states[index]);
                            break;
                    }
                }
            }
            // Ｉｓを格納する
            if (string.IsNullOrEmpty(stateIsValue) == false)
            {
                // "on1" gives 1, "on2" gives 2, and any other non-empty text gives 0, the same
                // numbering SetIS takes. A missing or empty value leaves the current mode.
                switch (stateIsValue)
                {
                    case "on1":
                        this.currentISMode = 1;
                        break;
                    case "on2":
                        this.currentISMode = 2;
                        break;
                    default:
                        this.currentISMode = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// JPEG bytes are passed to the video control to display.
        /// </summary>
        public void VideoImageCompleted(Byte[] jpegImageData)
        {
            Control_CommonControl_Video.VideoImageCompleted(jpegImageData);
        }

        #region OverlayMaskPreviewFrame
        private delegate void OverlayMaskPreviewFrameDelegate(MaskInfo info);

        /// <summary>
        /// A null or empty info falls back to MaskInfo.Default. The rectangle is then scaled by
        /// control size / base image size and rounded up. For example, base width 640 and control
        /// width 320 turn x 101 into ceil(50.5) = 51.
        /// </summary>
        public void OverlayMaskPreviewFrame(MaskInfo info)
        {
            System.Windows.Rect rect = new Rect(MaskInfo.Default.MaskLocation, MaskInfo.Default.MaskSize);
            Size imgSize = MaskInfo.Default.BaseImageSize;

            if (info != null)
            {
                if (!info.IsEmpty)
                {
                    rect = new Rect(info.Left, info.Top, info.Width, info.Height);
                    imgSize = info.BaseImageSize;
                }
            }

            // ビデオコントロールのサイズを考慮した場合のマスク枠の位置情報取得
            if (this.Width != imgSize.Width)
            {
                rect.X = Math.Ceiling(rect.X * this.Width / imgSize.Width);
                rect.Width = Math.Ceiling(rect.Width * this.Width / imgSize.Width);
            }
            if (this.Height != imgSize.Height)
            {
                rect.Y = Math.Ceiling(rect.Y * this.Height / imgSize.Height);
                rect.Height = Math.Ceiling(rect.Height * this.Height / imgSize.Height);
            }
            Control_UserControl_PreviewFrame.RectValue = rect;
            // The frame may be dragged anywhere within the control's current bounds.
            Control_UserControl_PreviewFrame.MovableRegion = new Rect(0, 0, this.Width, this.Height);
        }
        #endregion

        #region SetPreviewFrameColor
        public void SetPreviewFrameColor(Color color)
        {
            // A new brush is created on every call.
            Control_UserControl_PreviewFrame.BorderBrush = new SolidColorBrush(color);
        }
        #endregion

        #region TakeInMaskPreviewFrame
        public void TakeInMaskPreviewFrame(out MaskInfo info, out MaskInfo.ItemFlag errItem)
        {
            // Readback always targets VGA size. Each value is rounded to an int first and then
            // scaled. For example, a 320-wide control with x 50.4 gives 50, which becomes
            // 50*640/320 = 100.
            info = new MaskInfo();
            errItem = MaskInfo.ItemFlag.None;
            
            Rect rect = Control_UserControl_PreviewFrame.RectValue;
            Size vgaSize = MaskInfo.ConvertImageSizeTypeToSize(MaskInfo.ImageSizeType.VGA);
            // ビデオコントロールのサイズを考慮した場合のマスク枠の位置情報取得
            if (this.Width != vgaSize.Width)
            {
                rect.X = ((int)(rect.X + 0.5)) * vgaSize.Width / this.Width;
                rect.Width = ((int)(rect.Width + 0.5)) * vgaSize.Width / this.Width;
            }
            if (this.Height != vgaSize.Height)
            {
                rect.Y = ((int)(rect.Y + 0.5)) * vgaSize.Height / this.Height;
                rect.Height = ((int)(rect.Height + 0.5)) * vgaSize.Height / this.Height;
            }

            // 情報を格納
            info.Left = (int)Math.Round(rect.Left);
            info.Top = (int)Math.Round(rect.Top);
            info.Width = (int)Math.Round(rect.Right) - info.Left;
            info.Height = (int)Math.Round(rect.Bottom) - info.Top;

            // 値チェック
            if (info.Width < 1)
            {
                errItem |= MaskInfo.ItemFlag.Width;
            }
            if (info.Height < 1)
            {
                errItem |= MaskInfo.ItemFlag.Height;
            }
        }
        #endregion
        #endregion

        #region 外部へ通知する処理

        #region PreviewFrameMoved
        public delegate void MovePreviewFrameCompleted(MaskInfo info, MaskInfo.ItemFlag item);
        public event MovePreviewFrameCompleted PreviewFrameMoved;

        /// <summary>
        /// Does nothing when PreviewFrameMoved has no subscribers, and is skipped when the readback
        /// flags an error. Otherwise all four position and size items are reported as changed.
        /// </summary>
        public void Control_UserControl_PreviewFrame_DragMoveCompleted()
        {
            if (PreviewFrameMoved != null)
            {
                MaskInfo info;
                MaskInfo.ItemFlag errItem;
                TakeInMaskPreviewFrame(out info, out errItem);

                // エラーがある場合は処理しない
                if (errItem != MaskInfo.ItemFlag.None)
                {
                    return;
                }

                PreviewFrameMoved(info,
                                    MaskInfo.ItemFlag.Left
                                    | MaskInfo.ItemFlag.Top
                                    | MaskInfo.ItemFlag.Width
                                    | MaskInfo.ItemFlag.Height);
            }
        }
        #endregion
        #endregion

        /// <summary>ビデオコントロールに処理を振り分ける。</summary>
        public void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Ctrl keys are handled. Every other key returns before reaching the video
            // control.
            if (e.Key != Key.RightCtrl && e.Key != Key.LeftCtrl)
            {
                return;
            }
            this.isPushingCtrlKey = true;
            Control_CommonControl_Video.OnKeyDown(sender, e);
            // スクリーンロックがオンでない場合はマスク枠の操作ボタンをオン
            if (this.isScreenLock == false)
            {
                // While the screen is locked, click input is already on, so Ctrl only switches it
                // on when not locked. OnKeyUp undoes this the same way.
                this.SetClickOperateEnable(true);
            }
        }


        /// <summary>ビデオコントロールに処理を振り分ける。</summary>
        public void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.RightCtrl && e.Key != Key.LeftCtrl)
            {
                return;
            }
            this.isPushingCtrlKey = false;
            Control_CommonControl_Video.OnKeyUp(sender, e);
            // スクリーンロックがオンでない場合はマスク枠の操作ボタンをオフ
            if (this.isScreenLock == false)
            {
                this.SetClickOperateEnable(false);
            }
        }

        public void OnGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // 変更前のカーソルを保持
            Cursor oldCursor = Control_CommonControl_Video.Cursor;
            // The cursor is saved before the video control handles focus, so a change can be
            // detected.
            Control_CommonControl_Video.OnGotKeyboardFocus(sender, e);            
            // カーソルが変わった場合はクリック入力の有効状態を切替える
            if (Control_CommonControl_Video.Cursor != oldCursor)
            {
                // If the cursor changed, click input is on only when the new cursor is the cross.
                SetClickOperateEnable(Control_CommonControl_Video.Cursor == Cursors.Cross);            
            }
        }

        #region ScreenLock
        public void ScreenLock(bool isLock)
        {
            // スクリーンロックの状態を保持
            isScreenLock = isLock;

            // スクリーンロックを設定
            Control_CommonControl_Video.ScreenLock(isLock);
            
            // スクリーンロック中またはCtrlキー押下中はクリック入力を有効にする
            if (isLock == true || isPushingCtrlKey == true)
            {
                // A lock, or a Ctrl key still held down, keeps click input on.
                SetClickOperateEnable(true);
            }
            else
            {
                SetClickOperateEnable(false);
            }
        }

        #region SetClickOperateEnable
        public void SetClickOperateEnable(bool isEnable)
        {
            // With click input on, the frame is collapsed, so it takes no space and cannot be
            // dragged. Otherwise it is visible.
            if(isEnable == true)
            {
                // クリック入力が有効の場合はフレームの操作を非表示
                Control_UserControl_PreviewFrame.Visibility = Visibility.Collapsed;
            }
            else
            {
                // クリック入力が無効の場合はフレームの操作を表示
                Control_UserControl_PreviewFrame.Visibility = Visibility.Visible;
            }
        }

        #endregion
        #endregion

        #region ScreenResize
        public void ScreenResize(int width, int height)
        {
            // The old size is saved before Width and Height are overwritten, because the frame is
            // scaled by new / old.
            Size oldSize = new Size(this.Width, this.Height);
            Rect rect = Control_UserControl_PreviewFrame.RectValue;

            this.Width = width;
            this.Height = height;

            // ビデオコントロールのサイズが変更になるため、その考慮を行う
            double x, y, w, h;
            // Each edge and size is scaled and rounded up. For example, going from 640 to 320,
            // left 101 becomes ceil(50.5) = 51.
            x = Math.Ceiling(rect.Left * this.Width / oldSize.Width);
            y = Math.Ceiling(rect.Top * this.Height / oldSize.Height);
            w = Math.Ceiling(rect.Width * this.Width / oldSize.Width);
            h = Math.Ceiling(rect.Height * this.Height / oldSize.Height);
            Control_UserControl_PreviewFrame.RectValue = new Rect(x, y, w, h);
            Control_UserControl_PreviewFrame.MovableRegion = new Rect(0, 0, width, height);

            // The video control is resized after the frame has been rescaled.
            Control_CommonControl_Video.ScreenResize(width, height);
        }
        #endregion

        #region CurrentControlRightUpdated
        public void CurrentControlRightUpdated(bool? isControl)
        {
            if (isControl != null)
            {
                // A null value leaves the previous control-right state unchanged.
                currentControlRight = (bool)isControl;
            }
        }
        #endregion

    }
}
