/*
 * Drives a zoom slider that shows and sets zoom in three crop modes: camera optical/digital zoom
 * (Normal), a client-side trim rectangle (ViewerPTZ) and camera digital PTZ. Camera information
 * arrives through CameraInformationCompleted, and command results arrive through the
 * ControlCameraCompleted overloads; these store values in currentCameraInformation. On the
 * dispatcher, SetControlMinMaxValue then rebuilds the slider range and unit factors,
 * SetControlValue places the thumb and SetControlEnable decides whether the slider or the blocking
 * rectangle is active. Mouse-up and wheel input leave through ControlCameraZoom, which calls
 * ControlCamera with a zoom string or SetTrimSize with a size. Wheel input waits on a 400 ms timer
 * first. CloseCameraProcess resets the per-connection state.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using Type = System.Type;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// ZoomControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ZoomControl
    {
        #region 定数
        /// <summary>
        /// Normal layout height. SetControlMinMaxValue derives the slider Maximum as Height - 5.5
        /// (264.5 here) and the single-scale span as Height - 11 (259).
        /// </summary>
        private const double CONTROL_HEIGHT_FOR_NORMAL = 270;
        /// <summary>
        /// Full-screen height, giving a slider Maximum of 198.5 and a single-scale span of 193.
        /// </summary>
        private const double CONTROL_HEIGHT_FOR_FULL = 204;
        /// <summary>
        /// Top margin of the digital zoom boundary image. digitalZoomBoundaryPosition adds 13 to
        /// it, so the boundary sits at slider value 103 in normal layout.
        /// </summary>
        private const double DIGITAL_ZOOM_BOUNDARY_MARGIN_TOP_FOR_NORMAL = 90;
        /// <summary>
        /// Full-screen counterpart, which puts the boundary at slider value 81.
        /// </summary>
        private const double DIGITAL_ZOOM_BOUNDARY_MARGIN_TOP_FOR_FULL = 68;
        #endregion

        #region 定数配列
        /// <summary>
        /// Index names for the two arrays below. CameraInformationCompleted casts each result index
        /// to this enum, so the order of all three lists must stay identical.
        /// </summary>
        private enum CameraInfoParameter { ControlRight, ZoomControlLimitMin, ZoomControlLimitMax, ZoomMovableLimitMin, ZoomMovableLimitMax, ZoomDigitalBoundary, Zoom, DigitalPTZZoomControlLimitMin, DigitalPTZZoomControlLimitMax, DigitalPTZZoomMovableLimitMax, DigitalPTZZoom };
        /// <summary>
        /// Camera information keys in enum order; the last four contain a {0} placeholder. The list
        /// is copied and passed to DigitaiPTZStreamParameter.GetCameraInfoParameterList once per
        /// connection.
        /// </summary>
        readonly ReadOnlyCollection<string> CAMERA_INFO_PARAM_LIST = Array.AsReadOnly(new[] { "s.control", "c.1.zoom.min", "c.1.zoom.max", "c.1.zoom.limit.min", "c.1.zoom.limit.max", "c.1.zoom.d", "c.1.zoom", "w.{0}.zoom.min", "w.{0}.zoom.max", "w.{0}.zoom.limit.max", "w.{0}.zoom" });
        /// <summary>
        /// Expected value type for each key, in the same order. The switch in
        /// CameraInformationCompleted casts the first item to string and every other item to int,
        /// so this list and those casts must agree.
        /// </summary>
        readonly Type[] cameraInfoParametersType = new[] { typeof(string), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int) };
        #endregion

        #region メンバ変数
        /// <summary>
        /// カメラ制御（ズーム制御）を呼び出すデリゲート
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;

        /// <summary>
        /// 映像切り出しを設定するデリゲート
        /// </summary>
        public ViewerPTZControl.SetTrimSizeDelegate SetTrimSize;

        /// <summary>
        /// 最新のカメラ情報を格納する構造体
        /// </summary>
        private CurrentCameraInformation currentCameraInformation = new CurrentCameraInformation();

        /// <summary>
        /// デジタルズームスケールの単位スクロールバー値
        /// </summary>
        private double scrollBarValueToDigitalZoomValueUnit;

        /// <summary>
        /// 光学ズームスケールの単位スクロールバー値
        /// </summary>
        private double scrollBarValueToOpticalZoomValueUnit;

        /// <summary>
        /// 単位デジタルズーム値からのスクロールバー値
        /// </summary>
        private double digitalZoomValueToScrollBarValueUnit;

        /// <summary>
        /// 単位光学ズーム値からのスクロールバー値
        /// </summary>
        private double opticalZoomValueToScrollBarValueUnit;

        /// <summary>
        /// ズーム制御を遅延させるタイマー
        /// </summary>
        private DispatcherTimer checkZoomTimer = new DispatcherTimer();

        /// <summary>
        /// 接続開始
        /// </summary>
        private bool isFirestConnection = true;

        /// <summary>
        /// 映像ビュー
        /// </summary>
        private ImageSizeForVBAdminTools.VideoSeriesType videoSeries;

        /// <summary>
        /// カメラ情報取得用パラメータ
        /// </summary>
        private string[] cameraInfoParameters;

        /// <summary>
        /// カスタムメモリ適用フラグ
        /// </summary>
        private bool isCustomMemoryApply;

        /// <summary>
        /// デジタルPTZ情報格納済みか
        /// </summary>
        private bool isFillCameraInformationForDigitalPTZ
        {
            get
            {
                // int.MinValue marks a value not yet received. For DigitalPTZ mode, the slider
                // range, the enablement and the wheel and mouse-up conversions all wait until all
                // four digital PTZ values are present.
                return (currentCameraInformation.DigitalPTZZoomControlLimitMin != int.MinValue &&
                    currentCameraInformation.DigitalPTZZoomControlLimitMax != int.MinValue &&
                    currentCameraInformation.DigitalPTZZoomMovableLimitMax != int.MinValue &&
                    currentCameraInformation.DigitalPTZZoom != int.MinValue);
            }
        }

        #endregion

        #region プロパティ
        /// <summary>
        /// FullScreenState
        /// </summary>
        public bool IsFullScreenMode
        {
            set
            {
                // The setter swaps both the control height and the boundary image margin. Both
                // feed the slider scale (Maximum and the boundary position), so the rebuild at the
                // end must run after them.
                if (value)
                {
                    Height = CONTROL_HEIGHT_FOR_FULL;
                    Control_Image_DigitalZoomBoundary.Margin = new Thickness(0, DIGITAL_ZOOM_BOUNDARY_MARGIN_TOP_FOR_FULL, 0, 0);
                }
                else
                {
                    Height = CONTROL_HEIGHT_FOR_NORMAL;
                    Control_Image_DigitalZoomBoundary.Margin = new Thickness(0, DIGITAL_ZOOM_BOUNDARY_MARGIN_TOP_FOR_NORMAL, 0, 0);
                }

                //SetControlMinMaxValue をするだけで、現在のズーム位置も光学ズーム境界線位置を考慮した位置に移動する。
                SetControlMinMaxValue();
            }
        }

        /// <summary>
        /// デジタルズーム境界線の位置を取得
        /// </summary>
        private double digitalZoomBoundaryPosition
        {
            get
            {
                // When the boundary image is hidden, the scale is optical only. The returned 5.5
                // equals the slider Minimum, so the optical formulas in SetControlValue and
                // ControlCameraZoom start from the Minimum.
                if (Control_Image_DigitalZoomBoundary.Visibility != System.Windows.Visibility.Visible)
                    return 5.5;             //最大値には影響しないので光学ズームスケール取得用の値でもOK

                // In the visible case, the boundary's slider value is its top margin plus 13; for
                // example, 90 + 13 = 103 in normal layout.
                return Control_Image_DigitalZoomBoundary.Margin.Top + 13;
            }
        }

        /// <summary>
        /// 管理者フラグ
        /// </summary>
        public bool IsAdmin
        {
            // Admin status is stored inverted, as the view-restriction flag inside
            // currentCameraInformation. CloseCameraProcess replaces that object, so the flag takes
            // the new object's value and must be set again afterwards.
            private get { return !currentCameraInformation.IsViewRestriction; }
            set { currentCameraInformation.IsViewRestriction = !value; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// ズーム表示コントロールの初期化
        /// </summary>
        public ZoomControl()
        {
            InitializeComponent();
            // Applies the normal layout, which also runs SetControlMinMaxValue before any camera
            // data exists.
            IsFullScreenMode = false;

            //タイマー設定
            checkZoomTimer.Interval = TimeSpan.FromMilliseconds(400);
            // Wheel input restarts this timer instead of sending directly, so the camera receives
            // one zoom command 400 ms after the last wheel step. ControlCameraZoom stops the timer
            // first, so each start fires at most once.
            checkZoomTimer.Tick += ControlCameraZoom;
        }

        /// <summary>
        /// カメラ画面を閉じられる際の処理
        /// </summary>
        public void CloseCameraProcess()
        {
            // Returns to the first-connection state. SetZoomIcon then shows the first-connection
            // image pair, and the next CameraInformationCompleted call switches it back.
            isFirestConnection = true;
            // With no delegate, ControlCameraZoom and the wheel and overlay handlers send nothing
            // to the camera.
            ControlCamera = null;
            // Drops any wheel command still waiting on the timer.
            checkZoomTimer.Stop();

            //CurrentCameraInformationを初期化
            currentCameraInformation = new CurrentCameraInformation();

            // These factors stay zero until SetControlMinMaxValue receives zoom limits again and
            // rebuilds the scale.
            scrollBarValueToDigitalZoomValueUnit = 0;
            scrollBarValueToOpticalZoomValueUnit = 0;
            digitalZoomValueToScrollBarValueUnit = 0;
            opticalZoomValueToScrollBarValueUnit = 0;

            //スライドバーの値を初期化
            Control_Slider_Zoom.Minimum = 0;
            Control_Slider_Zoom.Maximum = 0;
            Control_Slider_Zoom.Value = 0;

            //W方向のアイコン表示設定
            SetZoomIcon(false);

            //接続中に得られた情報もリセットする
            videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.FHD;
            // Null forces CameraInformationCompleted to rebuild the key list on the next
            // connection's first update.
            cameraInfoParameters = null;
            // Clears a custom memory recall that started but never received its end command.
            isCustomMemoryApply = false;

            //ズームボタン押下処理を無効にする
            SetControlEnable();
        }

        /// <summary>
        /// ズームのアイコン表示を設定（初期化時は光学ズーム軸）
        /// </summary>
        /// <param name="isDigitalZoomOn">true ⇒ デジタル、false ⇒ 光学</param>
        private void SetZoomIcon(bool isDigitalZoomOn)
        {
            //カメラの状態を取得できない場合は無効表示
            if (isFirestConnection)
            {
                // Before the first camera information arrives, the argument is ignored. The
                // boundary is hidden and both buttons get the first-connection images.
                Control_Image_DigitalZoomBoundary.Visibility = Visibility.Collapsed;
                Control_Image_ZoomIn.Source = new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/viewer_tele2_g.jpg", UriKind.RelativeOrAbsolute));
                Control_Image_ZoomOut.Source = new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/viewer_wide_g.jpg", UriKind.RelativeOrAbsolute));
                return;
            }

            // With digital zoom inside the range, the boundary line is shown and the zoom-in
            // button uses the digital zoom image. Otherwise both reflect an optical-only scale.
            // The zoom-out image is the same in both branches.
            if (isDigitalZoomOn)
            {
                Control_Image_DigitalZoomBoundary.Visibility = Visibility.Visible;
                Control_Image_ZoomIn.Source = new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/viewer_dzoom_n.jpg", UriKind.RelativeOrAbsolute));
            }
            else
            {
                Control_Image_DigitalZoomBoundary.Visibility = Visibility.Collapsed;
                Control_Image_ZoomIn.Source = new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/viewer_tele2_n.jpg", UriKind.RelativeOrAbsolute));
            }
            Control_Image_ZoomOut.Source = new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/viewer_wide_n.jpg", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// トリミングを変更する
        /// </summary>
        /// <param name="trimRect">トリミング矩形</param>
        public void ChangeViewerPTZState(System.Windows.Rect trimRect)
        {
            // The rectangle is stored whatever its value. A non-empty one switches to ViewerPTZ
            // mode, even from DigitalPTZ. An empty one returns to Normal only when ViewerPTZ was
            // active, leaving DigitalPTZ untouched.
            if ((currentCameraInformation.ViewerPTZTrimRect = trimRect) != System.Windows.Rect.Empty)
            {
                currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.ViewerPTZ;
                // Dispatcher.Invoke runs the rebuild synchronously on the control's UI thread, so
                // this method can be called from other threads.
                Dispatcher.Invoke(() => SetControlMinMaxValue());
            }
            else if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.ViewerPTZ)
            {
                currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.Normal;
                Dispatcher.Invoke(() => SetControlMinMaxValue());
            }
        }

        /// <summary>
        ///  ＰＴＺ制御ができない場合にＰＴＺ制御不可表示にする
        /// </summary>
        /// <param name="isControl">ＰＴＺ制御するしない</param>
        public void ChangePTZControlStateInJoystick(bool isControl)
        {
            // A true argument disables the whole control, and false enables it.
            Dispatcher.Invoke(() => IsEnabled = !isControl);
        }

        /// <summary>
        /// デジタルPTZモード切り替わり
        /// </summary>
        /// <param name="isDigitalPTZMode">true:DigitalPTZONEL  false:DigitalPTZOFF</param>
        public void ChangeDigitalPTZState(bool isDigitalPTZMode)
        {
            // Entering DigitalPTZ always overrides the current mode. Leaving it returns to Normal
            // only when DigitalPTZ is still the mode, so a ViewerPTZ state set in between is kept.
            if (isDigitalPTZMode)
            {
                currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.DigitalPTZ;
                Dispatcher.Invoke(() => SetControlMinMaxValue());
            }
            else if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
            {
                currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.Normal;
                Dispatcher.Invoke(() => SetControlMinMaxValue());
            }
        }

        #region カメラ情報取得完了
        /// <summary>
        /// カメラ情報取得完了時に呼び出されるメソッド(受信画像情報取得完了時のメソッド名と統一)
        /// </summary>
        /// <param name="cameraInfo">カメラ情報取得</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // The key list is built once per connection, and CloseCameraProcess sets it back to
            // null. The constant list is read-only, so it is first copied into a writable array.
            if (cameraInfoParameters == null)
            {
                var parameters = new string[CAMERA_INFO_PARAM_LIST.Count];
                CAMERA_INFO_PARAM_LIST.CopyTo(parameters, 0);

                cameraInfoParameters = DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, parameters);
            }

            CameraInformation.CameraOperator[] cameraOperators;
            // Results come back in key order, with one operator entry per key; a null item is
            // skipped below.
            var cameraInfomation = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out cameraOperators);
            bool isChangedCameraInfo = false;
            // isChangedCameraInfo marks limit changes, which need a full scale rebuild.
            // isChangedCameraValue marks only a zoom value change, which needs just the thumb
            // moved.
            bool isChangedCameraValue = false;

            for (int i = 0; i < cameraInfomation.Length; i++)
            {
                var item = cameraInfomation[i];

                if (item == null)
                    continue;

                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ControlRight:
                        // Control right counts as granted when the string contains "enabled".
                        // Enablement is refreshed at once, independent of the two flags.
                        currentCameraInformation.IsControlRight = ((string)item).Contains("enabled");
                        Dispatcher.Invoke(() => SetControlEnable());
                        break;

                    case CameraInfoParameter.ZoomControlLimitMin:
                        currentCameraInformation.ZoomControlLimitMin = (int)item;
                        isChangedCameraInfo = true;
                        break;

                    case CameraInfoParameter.ZoomControlLimitMax:
                        currentCameraInformation.ZoomControlLimitMax = (int)item;
                        isChangedCameraInfo = true;
                        break;

                    case CameraInfoParameter.ZoomMovableLimitMin:
                        currentCameraInformation.ZoomMovableLimitMin = (int)item;
                        isChangedCameraInfo = true;
                        break;

                    case CameraInfoParameter.ZoomMovableLimitMax:
                        currentCameraInformation.ZoomMovableLimitMax = (int)item;
                        isChangedCameraInfo = true;
                        break;

                    case CameraInfoParameter.ZoomDigitalBoundary:
                        currentCameraInformation.ZoomDigitalBoundary = (int)item;
                        isChangedCameraInfo = true;
                        break;

                    case CameraInfoParameter.Zoom:
                        // A zoom value reported with UpdateByNoOperation is ignored, so the stored
                        // zoom and the thumb keep their current state.
                        if (cameraOperators[i] != CameraInformation.CameraOperator.UpdateByNoOperation)
                        {
                            currentCameraInformation.Zoom = (int)item;
                            isChangedCameraValue = true;
                        }
                        break;

                    case CameraInfoParameter.DigitalPTZZoomControlLimitMin:
                        currentCameraInformation.DigitalPTZZoomControlLimitMin = (int)item;
                        isChangedCameraInfo = true;
                        break;

                    case CameraInfoParameter.DigitalPTZZoomControlLimitMax:
                        currentCameraInformation.DigitalPTZZoomControlLimitMax = (int)item;
                        isChangedCameraInfo = true;
                        break;

                    case CameraInfoParameter.DigitalPTZZoomMovableLimitMax:
                        currentCameraInformation.DigitalPTZZoomMovableLimitMax = (int)item;
                        isChangedCameraInfo = true;
                        break;

                    case CameraInfoParameter.DigitalPTZZoom:
                        if (cameraOperators[i] != CameraInformation.CameraOperator.UpdateByNoOperation)
                        {
                            // Same rule as the optical zoom: only operator-driven updates replace
                            // the stored digital PTZ zoom.
                            currentCameraInformation.DigitalPTZZoom = (int)item;
                            isChangedCameraValue = true;
                        }
                        break;
                }
            }

            // The first response of a connection leaves the first-connection state and shows the
            // optical icons. This must come before the rebuild below: that rebuild may switch to
            // the digital icon, which only works once SetZoomIcon no longer takes its early
            // return.
            if (isFirestConnection)
            {
                isFirestConnection = false;
                Dispatcher.Invoke(() => SetZoomIcon(false));
            }

            if (isChangedCameraInfo)
            {
                // SetControlMinMaxValue also calls SetControlValue and SetControlEnable, so a
                // limit change repositions the thumb and refreshes enablement too.
                Dispatcher.Invoke(() => SetControlMinMaxValue());
            }

            if (isChangedCameraValue)
            {
                // Only the thumb moves; the range and unit factors are left as they are.
                Dispatcher.Invoke(() => SetControlValue());
            }
        }
        #endregion

        #region 受信画像情報取得完了
        /// <summary>
        /// 受信画像情報取得完了時に呼び出されるメソッド(カメラ情報取得完了時のメソッド名と統一)
        /// </summary>
        /// <param name="jpgInfoList">jpg情報</param>
        /// <param name="h264InfoList">h264情報</param>
        /// <param name="receiveImageType">受信画像情報</param>
        public void ReceiveImageSizeInfoCompleted(ReceiveImageSizeInformations.ReceiveImageInformation[] jpgInfoList, ReceiveImageSizeInformations.ReceiveImageInformation[] h264InfoList, ReceiveImageSizeInformations.ReceiveImageType receiveImageType)
        {
            // The received image type selects the video series used by the DigitalPTZ width
            // conversions and the tick spacing. Any type other than HighDefinition or QuadVGA
            // counts as FHD.
            switch (receiveImageType)
            {
                case ReceiveImageSizeInformations.ReceiveImageType.HighDefinition:
                    videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.HD;
                    break;

                case ReceiveImageSizeInformations.ReceiveImageType.QuadVGA:
                    videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.QVGA;
                    break;

                default:
                    videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.FHD;
                    break;
            }
        }
        #endregion

        #region カメラに指示を出した後に呼び出されるメソッド
        /// <summary>
        /// ControlCamera の引数に null を渡した結果、カメラに問い合わせるメソッド
        /// </summary>
        /// <param name="controlCameraParameter">制御情報</param>
        /// <remarks>
        /// 制御情報(ControlCameraParameter)のズーム値が返ってきた場合だけ処理あり
        /// </remarks>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            //-2147483648 が ResultZoom に入ってきた時は何もメソッドも呼び出さない
            if (controlCameraParameter != null && controlCameraParameter.ResultZoom != int.MinValue)
            {
                // The result goes to the optical zoom in Normal and ViewerPTZ modes, or to the
                // digital PTZ zoom in DigitalPTZ mode. Only the thumb is moved afterwards; the
                // scale is not rebuilt.
                switch (currentCameraInformation.CropMode)
                {
                    case CurrentCameraInformation.CropModeList.Normal:
                    case CurrentCameraInformation.CropModeList.ViewerPTZ:
                        currentCameraInformation.Zoom = controlCameraParameter.ResultZoom;
                        break;

                    case CurrentCameraInformation.CropModeList.DigitalPTZ:
                        currentCameraInformation.DigitalPTZZoom = controlCameraParameter.ResultZoom;
                        break;
                }

                Dispatcher.Invoke(() => SetControlValue());
            }
        }

        /// <summary>
        /// ControlCamera の引数に Memory1～4 を渡した結果、カメラに問い合わせるメソッド
        /// </summary>
        /// <param name="controlCameraParameter">制御情報</param>
        /// <remarks>
        /// 内容はControlCamera(ControlCameraParameter)と同じだが、HTTPが数値を送信する前と送信した後に呼び出されるので、それ用に処理を追加
        /// </remarks>
        public void ControlCameraCompleted(OperateDayNightCameraControlParameter controlCameraParameter)
        {
            //カスタムメモリのみを対象とする
            if (controlCameraParameter.ParamNum < 1 || 4 < controlCameraParameter.ParamNum)
                return;

            // Only parameter numbers 1 to 4 pass the check above. A Start command sets the flag,
            // and only an End that follows a Start applies the result, so a stray End is ignored.
            if (controlCameraParameter.Command == OperateDayNightCameraControlParameter.CommandList.AHGetMemoryStart)
            {
                isCustomMemoryApply = true;
            }
            else if (controlCameraParameter.Command == OperateDayNightCameraControlParameter.CommandList.AHGetMemoryEnd)
            {
                if (isCustomMemoryApply)
                {
                    isCustomMemoryApply = false;
                    // The parameter is cast to ControlCameraParameter so the other overload can
                    // store the result and move the thumb.
                    var cameraControlParameter = (ControlCameraParameter)controlCameraParameter;
                    // int.MinValue still means there is no result, so it passes unclamped and the
                    // other overload drops it. Any other value is clamped; for example, with
                    // limits 0 to 1000, a reported 1010 becomes 1000.
                    if (cameraControlParameter.ResultZoom != int.MinValue)
                    {
                        //実カメラは値をはみ出てくることがある 8792・8816
                        cameraControlParameter.ResultZoom = Math.Max(currentCameraInformation.ZoomMin, Math.Min(cameraControlParameter.ResultZoom, currentCameraInformation.ZoomMax));
                    }

                    ControlCameraCompleted(cameraControlParameter);
                }
            }
        }
        #endregion

        #region コントロールの利用可否
        /// <summary>
        /// 制御権に合わせたコントロール利用可否を切り替える
        /// </summary>
        private void SetControlEnable()
        {
            // Runs on the dispatcher after control right changes, after each scale rebuild and on
            // close.
            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    // This test is false only in ViewerPTZ mode while ZoomMovableLimitMax is still
                    // int.MinValue. In that case the slider edits the trim width rather than
                    // camera zoom, so it is always enabled and the overlay is hidden. Every later
                    // method splits the modes with the same test.
                    if (currentCameraInformation.ZoomMovableLimitMax != int.MinValue ||
                        (currentCameraInformation.ZoomMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        // Control_Rectangle_Root covers the control when zoom limits or control
                        // right are missing, and its mouse-up handler sends a parameterless
                        // request. With a fixed range (ZoomMin == ZoomMax), the overlay stays
                        // hidden but the slider is disabled.
                        var isControl = currentCameraInformation.IsFillZoom && currentCameraInformation.IsControlRight;
                        Control_Slider_Zoom.IsEnabled = (isControl && currentCameraInformation.ZoomMin != currentCameraInformation.ZoomMax);
                        Control_Rectangle_Root.Visibility = isControl ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else
                    {
                        Control_Slider_Zoom.IsEnabled = true;
                        Control_Rectangle_Root.Visibility = Visibility.Collapsed;
                    }
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    // DigitalPTZ needs all four digital values and control right. The overlay is
                    // shown exactly when the slider ends up disabled.
                    Control_Slider_Zoom.IsEnabled = (isFillCameraInformationForDigitalPTZ && currentCameraInformation.IsControlRight);
                    Control_Rectangle_Root.Visibility = Control_Slider_Zoom.IsEnabled ? Visibility.Collapsed : Visibility.Visible;
                    break;
            }
        }
        #endregion

        #region スライダーの最大値・最小値をセットする
        /// <summary>
        /// スライダーの最大値・最小値をセットする
        /// </summary>
        private void SetControlMinMaxValue()
        {
            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    // Same mode test as in SetControlEnable. The else branch below handles trim
                    // width mode.
                    if (currentCameraInformation.ZoomMovableLimitMax != int.MinValue ||
                        (currentCameraInformation.ZoomMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        //ズーム情報が取れている時
                        if (currentCameraInformation.IsFillZoom)
                        {
                            // スライドバー最大値 ⇒ VBのcontControlHeight
                            Control_Slider_Zoom.Maximum = this.Height - 5.5;

                            /*# シーンスキャンのような打って変わって動きが無いモードでは .min と .max の値が同じで送られてくる。
                             * # その場合、 E+W ボタンと ズームスライダーを無効にする。- ワイド最大、テレ最大にする ⇒ DigitalPTZ 対応
                             * # 負の値は無いと思われるが念の為*/
                            if (currentCameraInformation.ZoomMin == currentCameraInformation.ZoomMax)
                            {
                                // A fixed range pins Minimum to Maximum, and every unit factor is
                                // zeroed. SetControlValue and ControlCameraZoom then take their
                                // fixed-range branches, which place or send ZoomMax.
                                Control_Slider_Zoom.Minimum = Control_Slider_Zoom.Maximum; // scrool bar value
                                SetZoomIcon(false);     // Zoom+,-icon

                                scrollBarValueToDigitalZoomValueUnit = 0;
                                scrollBarValueToOpticalZoomValueUnit = 0;
                                digitalZoomValueToScrollBarValueUnit = 0;
                                opticalZoomValueToScrollBarValueUnit = 0;
                            }
                            else
                            {
                                //# スライドバー最小値 ⇒ VBのcontControlHeight - 1
                                //# 一番上に移動した時に見切れてしまうので １の余白を付ける。どのサイズでもほぼ見切れなかった。
                                //# 高さ２４７ （細い状態）はどうしても何ピクセルかは見切れてしまう。その余白を付けると他のサイズで不格好になるので付けない
                                Control_Slider_Zoom.Minimum = 5.5;

                                // The two-part scale applies only when the digital boundary lies
                                // strictly between ZoomMin and ZoomMax. The slider from Minimum up
                                // to the boundary position covers ZoomMin to ZoomDigitalBoundary,
                                // and the rest covers the remaining zoom up to ZoomMax; each part
                                // has its own factor.
                                if (currentCameraInformation.ZoomMin < currentCameraInformation.ZoomDigitalBoundary &&
                                    currentCameraInformation.ZoomMax > currentCameraInformation.ZoomDigitalBoundary)
                                {
                                    //デジタルズームを含むスケール
                                    SetZoomIcon(true);              //Zoom+,-icon

                                    //単位値スライダー値（デジタル側と光学側で別々に求める）
                                    digitalZoomValueToScrollBarValueUnit = (digitalZoomBoundaryPosition - Control_Slider_Zoom.Minimum) / (currentCameraInformation.ZoomDigitalBoundary - currentCameraInformation.ZoomMin);
                                    // Example in normal layout (Minimum 5.5, boundary 103, Maximum
                                    // 264.5) with ZoomMin 0, boundary 100 and ZoomMax 1000. The
                                    // digital factor is 97.5 / 100 = 0.975, and the optical factor
                                    // is 161.5 / 900 ≈ 0.1794 slider units per zoom step.
                                    opticalZoomValueToScrollBarValueUnit = (Control_Slider_Zoom.Maximum - digitalZoomBoundaryPosition) / (currentCameraInformation.ZoomMax - currentCameraInformation.ZoomDigitalBoundary);

                                    // The reverse factors are reciprocals, used by
                                    // ControlCameraZoom to turn slider values back into zoom. In
                                    // the example above they are 100 / 97.5 ≈ 1.026 and 900 /
                                    // 161.5 ≈ 5.573.
                                    scrollBarValueToDigitalZoomValueUnit = (currentCameraInformation.ZoomDigitalBoundary - currentCameraInformation.ZoomMin) / (digitalZoomBoundaryPosition - Control_Slider_Zoom.Minimum);
                                    scrollBarValueToOpticalZoomValueUnit = (currentCameraInformation.ZoomMax - currentCameraInformation.ZoomDigitalBoundary) / (Control_Slider_Zoom.Maximum - digitalZoomBoundaryPosition);
                                }
                                else
                                {
                                    //スライダーに表示されるズームは全て光学の数値
                                    SetZoomIcon(false); //Zoom+,-icon

                                    digitalZoomValueToScrollBarValueUnit = 0;
                                    // Height - 11 equals Maximum minus Minimum (264.5 - 5.5 = 259
                                    // in normal layout), so the whole slider covers ZoomMin to
                                    // ZoomMax. For example, a zoom range of 0 to 518 gives 0.5
                                    // slider units per zoom step.
                                    opticalZoomValueToScrollBarValueUnit = (Height - 11) / (currentCameraInformation.ZoomMax - currentCameraInformation.ZoomMin); //単位値スライダー値

                                    scrollBarValueToDigitalZoomValueUnit = 0;
                                    scrollBarValueToOpticalZoomValueUnit = (currentCameraInformation.ZoomMax - currentCameraInformation.ZoomMin) / (Height - 11);
                                }
                            }
                        }
                        else
                        {
                            // Without zoom limits only the icons change. Minimum and Maximum keep
                            // their previous values until limits arrive.
                            SetZoomIcon(false); //Zoom+,-icon
                        }
                    }
                    else if (currentCameraInformation.ViewerPTZTrimRect != Rect.Empty)
                    {
                        //Zoom+,-icon
                        SetZoomIcon(false);

                        //# スライドバー最大値
                        Control_Slider_Zoom.Maximum = ViewerPTZControl.MaxTrimImageWidth;
                        //# スライドバー最小値
                        Control_Slider_Zoom.Minimum = ViewerPTZControl.MinTrimImageWidth;
                    }

                    // In the trim branch above, the slider value is a trim width between
                    // ViewerPTZControl's minimum and maximum trim widths. Normal and ViewerPTZ
                    // scales are continuous: ticks of 1 are set, but snapping stays off, unlike
                    // DigitalPTZ.
                    Control_Slider_Zoom.TickFrequency = 1;
                    Control_Slider_Zoom.IsSnapToTickEnabled = false;
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (isFillCameraInformationForDigitalPTZ)
                    {
                        // DigitalPTZ uses the camera's control limits as the slider range, so the
                        // slider value is the digital PTZ zoom itself.
                        Control_Slider_Zoom.Maximum = currentCameraInformation.DigitalPTZZoomControlLimitMax;
                        Control_Slider_Zoom.Minimum = currentCameraInformation.DigitalPTZZoomControlLimitMin;

                        double range = currentCameraInformation.DigitalPTZZoomControlLimitMax - currentCameraInformation.DigitalPTZZoomControlLimitMin;
                        // Tick spacing divides the zoom range into one step per crop width unit
                        // between the smallest and largest crop width of the current video series.
                        // Snapping is on, so each tick matches one crop size step. For example, a
                        // zoom range of 200 over crop widths 200 to 1000, in units of 8, gives 100
                        // steps and a tick of 2.
                        Control_Slider_Zoom.TickFrequency = range /
                            ((ValueConversionForDigitalPTZ.GetMaxCropImageSize(videoSeries).Width -
                            ValueConversionForDigitalPTZ.GetMinCropImageSize(videoSeries).Width) /
                            ValueConversionForDigitalPTZ.GetCropImageUnitWidth(videoSeries));
                        Control_Slider_Zoom.IsSnapToTickEnabled = true;
                    }
                    break;
            }

            // Both calls always run, so any range change also repositions the thumb and refreshes
            // enablement, including modes where no branch above applied.
            SetControlValue();
            SetControlEnable();
        }
        #endregion

        #region スライダーの値を反映する
        /// <summary>
        /// スライダーの値を反映する
        /// </summary>
        private void SetControlValue()
        {
            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (currentCameraInformation.ZoomMovableLimitMax != int.MinValue ||
                        (currentCameraInformation.ZoomMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        //ズーム情報が取れている時
                        if (currentCameraInformation.IsFillZoom)
                        {
                            // With no zoom limits yet, none of these branches runs and the thumb
                            // stays where it is.
                            if (currentCameraInformation.ZoomMin == currentCameraInformation.ZoomMax)
                            {
                                //# マニュアル設定でMINMAX値が同じになっている時は中央・右端にもきてはいけない。
                                Control_Slider_Zoom.Value = Control_Slider_Zoom.Maximum;
                            }
                            else if (Control_Image_DigitalZoomBoundary.Visibility == Visibility.Visible && currentCameraInformation.ZoomDigitalBoundary > currentCameraInformation.Zoom)
                            {
                                //デジタルズームを含むスケールであり、現在値がデジタルズームスケール上にある場合
                                Control_Slider_Zoom.Value = Control_Slider_Zoom.Minimum + (currentCameraInformation.Zoom - currentCameraInformation.ZoomMin) * digitalZoomValueToScrollBarValueUnit; //単位値スライダー値
                            }
                            else
                            {
                                //上のif文とは逆のパターン
                                var zoomBase = Control_Image_DigitalZoomBoundary.Visibility == Visibility.Visible ? currentCameraInformation.ZoomDigitalBoundary : currentCameraInformation.ZoomMin;
                                // When the boundary is hidden, digitalZoomBoundaryPosition returns
                                // 5.5 (the Minimum) and the base is ZoomMin, so one formula serves
                                // both scales. A zoom equal to the boundary lands exactly on the
                                // boundary position. In the earlier example, zoom 550 gives 103 +
                                // 450 × 0.1794 ≈ 183.75, and zoom 50 on the digital part gives 5.5
                                // + 50 × 0.975 = 54.25.
                                Control_Slider_Zoom.Value = digitalZoomBoundaryPosition + (currentCameraInformation.Zoom - zoomBase) * opticalZoomValueToScrollBarValueUnit; //単位値スライダー値
                            }
                        }
                    }
                    else if (currentCameraInformation.ViewerPTZTrimRect != Rect.Empty)
                    {
                        // Trim width mode shows the current trim rectangle's width.
                        Control_Slider_Zoom.Value = currentCameraInformation.ViewerPTZTrimRect.Width;
                    }
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    // DigitalPTZ places the stored digital zoom directly, skipping the
                    // int.MinValue marker.
                    if (currentCameraInformation.DigitalPTZZoom != int.MinValue)
                    {
                        Control_Slider_Zoom.Value = currentCameraInformation.DigitalPTZZoom;
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// スライダのマウスを離した時の処理
        /// </summary>
        /// <param name="sender">呼び出し元のオブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void Control_Slider_Zoom_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (currentCameraInformation.ZoomMovableLimitMax != int.MinValue ||
                        (currentCameraInformation.ZoomMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        // Releasing after a drag on a fixed range snaps the thumb back to Maximum,
                        // the only position that range allows.
                        if (currentCameraInformation.IsFillZoom && currentCameraInformation.ZoomMin == currentCameraInformation.ZoomMax)
                        {
                            Control_Slider_Zoom.Value = Control_Slider_Zoom.Maximum;
                        }
                    }
                    else
                    {
                        // Trim width mode drops the fraction, so the width passed to SetTrimSize
                        // is whole.
                        Control_Slider_Zoom.Value = (int)Control_Slider_Zoom.Value;
                    }
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    // The dragged zoom is converted to a crop width, rounded to a width the video
                    // series allows, then converted back. The thumb and the zoom that is sent
                    // therefore match a valid crop size.
                    if (isFillCameraInformationForDigitalPTZ)
                    {
                        //クリッページ幅を入力されたズーム値から求める
                        int cropImageWidth = ValueConversionForDigitalPTZ.RoundWidth(ValueConversionForDigitalPTZ.ZoomToWidth((int)Control_Slider_Zoom.Value,
                            currentCameraInformation.DigitalPTZZoomMovableLimitMax, videoSeries), videoSeries);
                        //o_crop_xがズーム単位の限界値に切り上げされるので、ズーム値を入力されたクリッページ幅から求める
                        Control_Slider_Zoom.Value = ValueConversionForDigitalPTZ.WidthToZoom(cropImageWidth,
                            currentCameraInformation.DigitalPTZZoomMovableLimitMax, videoSeries);
                    }
                    break;
            }

            // Mouse-up sends at once, instead of waiting on the 400 ms timer that the wheel uses.
            ControlCameraZoom(null, null);
        }

        #region デジタルズーム制御
        /// <summary>
        /// デジタルズームを制御する
        /// </summary>
        /// <param name="sender">呼び出し元のオブジェクト</param>
        /// <param name="e">マウスの移動を感知した場合だけ変化するオブジェクト</param>
        public void Control_Slider_Zoom_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (currentCameraInformation.ZoomMovableLimitMax != int.MinValue ||
                        (currentCameraInformation.ZoomMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        //ズーム情報が取れている時
                        if (Control_Slider_Zoom.IsEnabled)
                        {
                            if (currentCameraInformation.IsFillZoom && currentCameraInformation.ZoomMin != currentCameraInformation.ZoomMax)
                            {
                                // Each 120-unit wheel notch moves the value by 1% of the slider
                                // range, and a positive delta lowers it. For example, with a range
                                // of 5.5 to 264.5, one positive notch lowers the value by 2.59.
                                var sliderValue = Control_Slider_Zoom.Value - (e.Delta / 120.0) * (Control_Slider_Zoom.Maximum - Control_Slider_Zoom.Minimum) / 100;
                                Control_Slider_Zoom.Value = Math.Max(Control_Slider_Zoom.Minimum, sliderValue);
                                Control_Slider_Zoom.Value = Math.Min(Control_Slider_Zoom.Maximum, sliderValue);
                            }

                            // Restarting the timer delays the send until 400 ms after the last
                            // notch, so fast scrolling produces one command. The timer also runs
                            // for a fixed range, where it sends ZoomMax.
                            checkZoomTimer.Stop();
                            checkZoomTimer.Start();
                        }
                        else
                        {
                            // With the slider disabled, the wheel makes the same parameterless
                            // ControlCamera call as the overlay rectangle.
                            if (ControlCamera != null) ControlCamera(false, null);
                        }
                    }
                    else
                    {
                        // In trim width mode, e.Delta / 120 is integer division. One notch moves
                        // the width by the larger of 1 and ViewerPTZControl.MinTrimImageWidth, and
                        // a positive delta narrows the trim.
                        var value = (int)Control_Slider_Zoom.Value - Math.Sign(e.Delta) * Math.Max(Math.Abs(e.Delta / 120), ViewerPTZControl.MinTrimImageWidth);
                        Control_Slider_Zoom.Value = Math.Max(Control_Slider_Zoom.Minimum, value);
                        Control_Slider_Zoom.Value = Math.Min(Control_Slider_Zoom.Maximum, value);

                        checkZoomTimer.Stop();
                        checkZoomTimer.Start();
                    }
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (Control_Slider_Zoom.IsEnabled)
                    {
                        // One notch moves one tick against the delta's sign. The value then goes
                        // through the same zoom-to-width rounding as mouse-up, so it lands on a
                        // valid crop step. Without all digital values, the wheel does nothing
                        // here.
                        if (isFillCameraInformationForDigitalPTZ)
                        {
                            //ズーム値をクリッページ幅に丸める
                            int cropImageWidth = ValueConversionForDigitalPTZ.RoundWidth(ValueConversionForDigitalPTZ.ZoomToWidth((int)(Control_Slider_Zoom.Value - Math.Sign(e.Delta) * Control_Slider_Zoom.TickFrequency),
                                currentCameraInformation.DigitalPTZZoomMovableLimitMax, videoSeries), videoSeries);
                            //ズーム値に戻す
                            Control_Slider_Zoom.Value = ValueConversionForDigitalPTZ.WidthToZoom(cropImageWidth,
                                currentCameraInformation.DigitalPTZZoomMovableLimitMax, videoSeries);

                            checkZoomTimer.Stop();
                            checkZoomTimer.Start();
                        }
                    }
                    else
                    {
                        if (ControlCamera != null) ControlCamera(false, null);
                    }
                    break;
            }
            // Handling the tunnelling event stops the slider from also applying its own wheel
            // step.
            e.Handled = true;
        }
        #endregion

        #region スライダーを操作している時に、タイマーが制御を呼び出す

        /// <summary>
        /// スライダーを操作している時にズームする
        /// </summary>
        private void ControlCameraZoom(object sender, EventArgs e)
        {

            // Called by the timer and directly from mouse-up. Stopping first means each timer
            // start fires at most once.
            checkZoomTimer.Stop();

            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (currentCameraInformation.ZoomMovableLimitMax != int.MinValue ||
                        (currentCameraInformation.ZoomMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        // A zoom command needs the delegate, control right and known limits;
                        // otherwise nothing is sent.
                        if (ControlCamera != null && currentCameraInformation.IsControlRight && currentCameraInformation.IsFillZoom)
                        {
                            var cameraControlParameter = new ControlCameraParameter();
                            if (currentCameraInformation.ZoomMin == currentCameraInformation.ZoomMax)
                            {
                                cameraControlParameter.Zoom = currentCameraInformation.ZoomMax.ToString();
                            }
                            else if (Control_Image_DigitalZoomBoundary.Visibility == Visibility.Visible && digitalZoomBoundaryPosition > Control_Slider_Zoom.Value)
                            {
                                // This inverts the digital part of SetControlValue. For example,
                                // slider value 54.25 gives 0 + 48.75 × 1.026 ≈ 50 in the earlier
                                // example.
                                cameraControlParameter.Zoom = ((int)Math.Round(currentCameraInformation.ZoomMin + (Control_Slider_Zoom.Value - Control_Slider_Zoom.Minimum) * scrollBarValueToDigitalZoomValueUnit)).ToString();
                            }
                            else if (Control_Slider_Zoom.Value == Control_Slider_Zoom.Maximum)
                            {
                                // The top of the range sends ZoomMax exactly, so rounding cannot
                                // leave the camera short of its maximum.
                                cameraControlParameter.Zoom = currentCameraInformation.ZoomMax.ToString();
                            }
                            else
                            {
                                var zoomBase = Control_Image_DigitalZoomBoundary.Visibility == Visibility.Visible ? currentCameraInformation.ZoomDigitalBoundary : currentCameraInformation.ZoomMin;
                                // Optical part, capped at ZoomMax. When the boundary is hidden,
                                // the 5.5 start and the ZoomMin base make this the single-scale
                                // inverse. With the earlier example, slider value 183.75 gives 100
                                // + 80.75 × 5.573 ≈ 550.
                                cameraControlParameter.Zoom = Math.Min(currentCameraInformation.ZoomMax, (int)Math.Round(zoomBase + (Control_Slider_Zoom.Value - digitalZoomBoundaryPosition) * scrollBarValueToOpticalZoomValueUnit)).ToString();
                            }

                            ControlCamera(false, cameraControlParameter);
                        }
                    }
                    else if (SetTrimSize != null)
                    {
                        // Trim width mode sends the slider value as the width and scales the
                        // height by the minimum trim size's height-to-width ratio, keeping that
                        // aspect ratio.
                        SetTrimSize(new System.Windows.Size(Control_Slider_Zoom.Value, (Control_Slider_Zoom.Value / (double)ViewerPTZControl.MinTrimImageWidth) * ViewerPTZControl.MinTrimImageHeight));
                    }

                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (ControlCamera != null)
                    {
                        var cameraControlParameter = new ControlCameraParameter();
                        // DigitalPTZ sends the slider value, truncated to an integer, as the zoom.
                        cameraControlParameter.Zoom = ((int)Control_Slider_Zoom.Value).ToString();
                        ControlCamera(false, cameraControlParameter);
                    }
                    break;
            }

        }
        #endregion
        #endregion

        /// <summary>
        /// 四角形の領域の左ボタンが離された時に、カメラへ問い合わせる
        /// </summary>
        /// <param name="sender">呼び出し元のオブジェクト</param>
        /// <param name="e">四角形の領域の左ボタンが離された時の変数</param>
        private void Control_Rectangle_Root_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ControlCamera != null)
            {
                // Normal and DigitalPTZ modes always send a parameterless request. ViewerPTZ sends
                // one only once ZoomMovableLimitMax has arrived, matching the case where
                // SetControlEnable can show this overlay at all.
                switch (currentCameraInformation.CropMode)
                {
                    case CurrentCameraInformation.CropModeList.Normal:
                    case CurrentCameraInformation.CropModeList.DigitalPTZ:
                        if (ControlCamera != null) ControlCamera(false, null);
                        break;

                    case CurrentCameraInformation.CropModeList.ViewerPTZ:
                        //Digital PTZを使えない機種だけ発動させる
                        if (currentCameraInformation.ZoomMovableLimitMax != int.MinValue)
                        {
                            if (ControlCamera != null) ControlCamera(false, null);
                        }
                        break;
                }
            }
        }


    }


}
