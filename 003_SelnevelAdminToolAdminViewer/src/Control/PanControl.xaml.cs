/*
 * Drives a single WPF pan slider for a network camera in three crop modes: Normal, ViewerPTZ and
 * DigitalPTZ. Callbacks such as CameraInformationCompleted, ControlCameraCompleted and the
 * ViewerPTZ/DigitalPTZ state changers update one shared CurrentCameraInformation. They then
 * marshal onto the dispatcher to refresh the slider's range, value and enabled state, with
 * SetControlMinMaxValue running all three in that order. Releasing the slider sends the new pan
 * out through the ControlCamera delegate or, for a client-side trim, through SetTrimCoordinates,
 * while a covering rectangle shown over a locked slider turns a click into a ControlCamera call
 * without parameters. CloseCameraProcess resets this state for the next camera.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using System;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>PanControl.xaml の相互作用ロジック</summary>
    public partial class PanControl : UserControl
    {
        #region 定数、列挙体、変数定義

        /// <summary>カメラ情報取得パラメータリスト</summary>
        private ReadOnlyCollection<string> CAMERA_INFO_PARAM_LIST = System.Array.AsReadOnly(new string[]
            {
                //00..制御権の状態
                "s.control",
                //01..パン制御範囲の最小値
                "c.1.pan.min",
                //02..パン制御範囲の最大値
                "c.1.pan.max",
                //03..パン可動範囲の最小値
                "c.1.pan.limit.min",
                //04..パン可動範囲の最大値
                "c.1.pan.limit.max",
                //05..水平(パン)角度
                "c.1.pan",
                //06..ズーム値 (可動範囲・最小値)
                "c.1.zoom.min",
                //07..ズーム値 (可動範囲・最大値)
                "c.1.zoom.max",
                //08..指定された部分切り出し画像(Region of Interest,ROI)の矩形座標
                "c.1.view",
                //09..パン制御範囲の最小値(デジタルパン・チルト・ビューワPTZ)
                "w.{0}.pan.min",
                //10..パン制御範囲の最大値(デジタルパン・チルト・ビューワPTZ)
                "w.{0}.pan.max",
                //11..水平(パン)値(デジタルパン・チルト・ビューワPTZ)
                "w.{0}.pan",
                //12..ズーム値 (可動範囲・最大値)(デジタルパン・チルト・ビューワPTZ)
                "w.{0}.zoom.limit.max",
                //13..ズーム値 (可動範囲・最小値)(デジタルパン・チルト・ビューワPTZ)
                "w.{0}.zoom.limit.min",
                //14..ズーム値(デジタルパン・チルト・ビューワPTZ)
                "w.{0}.zoom"
            });

        /// <summary>カメラ情報取得パラメータのタイプ列挙体</summary>
        private Type[] cameraInfoParametersType = { typeof(string), typeof(int), typeof(int), typeof(int), typeof(int),
                                                        typeof(int), typeof(int), typeof(int), typeof(Rect), typeof(int), typeof(int),  
                                                        typeof(int), typeof(int), typeof(int), typeof(int)};

        /// <summary>カメラ情報取得パラメータのリストを定義した列挙体</summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Each member's value is the index of its query string in CAMERA_INFO_PARAM_LIST and
            /// of its type in cameraInfoParametersType; CameraInformationCompleted casts the loop
            /// index to this enum, so all three must keep the same 15-entry order.
            /// </summary>
            ControlRight = 0,
            PanControlLimitMin = 1,
            PanControlLimitMax = 2,
            PanMovableLimitMin = 3,
            PanMovableLimitMax = 4,
            Pan = 5,
            ZoomControlLimitMin = 6,
            ZoomControlLimitMax = 7,
            View = 8,
            DigitalPTZPanControlLimitMin = 9,
            DigitalPTZPanControlLimitMax = 10,
            DigitalPTZPan = 11,
            DigitalPTZZoomMovableLimitMax = 12,
            DigitalPTZZoomMovableLimitMin = 13,
            DigitalPTZZoom = 14
        };

        /// <summary>ビデオ方式（VGA/HD/QVGA）</summary>
        private ImageSizeForVBAdminTools.VideoSeriesType videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.VGA;

        /// <summary>カスタムメモリ値切り替え時のフラグ</summary>
        private bool isCustomMemoryApply = false;

        /// <summary>制御対象カメラへ情報取得要求を送る時に使用するパラメータ</summary>
        private string[] cameraInfoParameters = null;

        /// <summary>制御対象カメラの現在のカメラ情報</summary>
        private CurrentCameraInformation currentCameraInformation = new CurrentCameraInformation();

        /// <summary>有効画像領域(映像上における画角の枠と撮影可能な位置の枠の差分情報)</summary>
        private Rect visibleAreaInfo = new Rect();
        
        /// <summary>カメラからの情報取得に成功したかどうか</summary>
        private bool isFillCameraInformationForDigitalPTZ
        {
            get
            {
                // True only once all six digital PTZ fields differ from int.MinValue, the value
                // this class treats as not yet received; until then the DigitalPTZ branches use
                // plain tick settings and keep the slider disabled.
                return
                    currentCameraInformation.DigitalPTZPanControlLimitMin != int.MinValue &&
                    currentCameraInformation.DigitalPTZPanControlLimitMax != int.MinValue &&
                    currentCameraInformation.DigitalPTZPan != int.MinValue &&
                    currentCameraInformation.DigitalPTZZoomMovableLimitMax != int.MinValue &&
                    currentCameraInformation.DigitalPTZZoomMovableLimitMin != int.MinValue &&
                    currentCameraInformation.DigitalPTZZoom != int.MinValue;
            }
        }

        #endregion

        #region メインページで定義されているデリゲート

        /// <summary>カメラ制御デリゲート</summary>
        public MainPage.ControlCameraDelegate ControlCamera;

        /// <summary>トリミング座標設定デリゲート</summary>
        public ViewerPTZControl.SetTrimCoordinatesDelegate SetTrimCoordinates;



        #endregion

        #region 制御対象カメラの管理者のURLかどうか

        /// <summary>制御対象カメラの管理者のURLかどうか</summary>
        public bool IsAdmin
        {
            // The getter is private and the flag is stored inverted as IsViewRestriction, so
            // setting IsAdmin to false marks the view as restricted; the custom memory handler
            // uses !IsAdmin to decide whether to clamp the returned pan.
            private get
            { return !currentCameraInformation.IsViewRestriction; }
            set
            { currentCameraInformation.IsViewRestriction = !value; }
        }

        #endregion

        #region コンストラクタ

        /// <summary>コンストラクタ</summary>
        public PanControl()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>カメラとのコネクションを閉じる</summary>
        public void CloseCameraProcess()
        {
            // Dropping the delegate means slider releases and rectangle clicks send nothing until
            // a caller assigns ControlCamera again.
            ControlCamera = null;

            // A fresh information object discards the limits, pan, crop mode and control right of
            // the previous camera.
            currentCameraInformation = new CurrentCameraInformation();

            // The slider is collapsed to a zero range and value so it shows nothing from the
            // previous camera.
            Control_Slider_Pan.Minimum = 0;
            Control_Slider_Pan.Maximum = 0;
            Control_Slider_Pan.Value = 0;

            videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.VGA;

            // Clearing the cached query list makes the next CameraInformationCompleted rebuild it
            // for the new camera.
            cameraInfoParameters = null;
            isCustomMemoryApply = false;
            visibleAreaInfo = new Rect();
            // Recomputes the slider's enabled state and the covering rectangle from the reset
            // information.
            SetControlEnable();
        }

        /// <summary>ViewerPTZ状態変更</summary>
        /// <param name="trimRect">トリミング範囲のRect</param>
        public void ChangeViewerPTZState(Rect trimRect)
        {
            // The rectangle is stored before the mode check so SetControlValue and
            // ControlCameraPan can read its X and Width.
            currentCameraInformation.ViewerPTZTrimRect = trimRect;
            // A non-empty trim switches to ViewerPTZ even from DigitalPTZ; an empty one reverts to
            // Normal only when ViewerPTZ was active, so it never cancels DigitalPTZ.
            if (currentCameraInformation.ViewerPTZTrimRect != System.Windows.Rect.Empty)
            {
                currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.ViewerPTZ;
                // Dispatcher.Invoke runs the refresh synchronously on the control's UI thread,
                // which WPF requires for slider properties.
                Dispatcher.Invoke(new Action(() =>
                {
                    SetControlMinMaxValue();
                }));
            }
            else
            {
                if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.ViewerPTZ)
                {
                    currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.Normal;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        SetControlMinMaxValue();
                    }));
                }
            }
        }

        /// <summary>デジタルPTZ状態変更</summary>
        /// <param name="isDigitalPTZMode">デジタルPTZ設定が可能かどうか</param>
        public void ChangeDigitalPTZState(bool isDigitalPTZMode)
        {
            // Turning on always switches to DigitalPTZ; turning off returns to Normal only from
            // DigitalPTZ, so an active ViewerPTZ trim stays in place.
            if (isDigitalPTZMode)
            {
                currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.DigitalPTZ;
                Dispatcher.Invoke(new Action(() =>
                {
                    SetControlMinMaxValue();
                }));
            }
            else
            {
                if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                {
                    currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.Normal;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        SetControlMinMaxValue();
                    }));
                }
            }
        }

        /// <summary>ジョイスティック操作でPTZ操作中かどうか</summary>
        /// <param name="isControl">ジョイスティック操作でPTZ操作中かどうか</param>
        public void ChangePTZControlStateInJoystick(bool isControl)
        {
            // The whole control is disabled while the joystick drives PTZ, so the slider and
            // rectangle cannot send a competing pan.
            Dispatcher.Invoke(new Action(() =>
            {
                IsEnabled = !isControl;
            }));
        }

        /// <summary>カメラ情報取得完了</summary>
        /// <param name="cameraInfo">カメラ情報</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            //カメラ情報取得パラメータ取得
            if (cameraInfoParameters == null)
            {
                // The read-only list is copied into a plain array to hand to
                // GetCameraInfoParameterList together with cameraInfo, {0} entries included; the
                // result is cached until CloseCameraProcess clears it.
                String[] cameraInfoParams = new String[CAMERA_INFO_PARAM_LIST.Count];
                CAMERA_INFO_PARAM_LIST.CopyTo(cameraInfoParams, 0);
                cameraInfoParameters = DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, cameraInfoParams);
            }

            CameraInformation.CameraOperator[] cameraOperators;
            // values and cameraOperators come back in the order of cameraInfoParameters, so index
            // i names the same parameter in both arrays and in CameraInfoParameter.
            object[] values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out cameraOperators);

            bool isMinMaxChanged = false;
            bool isCropModeChanged = false;
            for (int i = 0; i < values.Length; i++)
            {
                // Null entries are skipped, so a parameter missing from this response keeps its
                // previous value.
                if (values[i] != null)
                {
                    switch ((CameraInfoParameter)i)
                    {
                        case CameraInfoParameter.ControlRight:
                            // Control right counts as held whenever the returned string contains
                            // "enabled"; enabling is refreshed at once rather than waiting for the
                            // flags below.
                            currentCameraInformation.IsControlRight = ((string)values[i]).Contains("enabled");
                            Dispatcher.Invoke(new Action(() =>
                            {
                                SetControlEnable();
                            }));
                            break;
                        case CameraInfoParameter.PanControlLimitMin:
                            // Each camera pan limit flags a range refresh, since the slider bounds
                            // in Normal and ViewerPTZ come from CurrentCameraInformation.
                            currentCameraInformation.PanControlLimitMin = (int)values[i];
                            isMinMaxChanged = true;
                            break;
                        case CameraInfoParameter.PanControlLimitMax:
                            currentCameraInformation.PanControlLimitMax = (int)values[i];
                            isMinMaxChanged = true;
                            break;
                        case CameraInfoParameter.PanMovableLimitMin:
                            currentCameraInformation.PanMovableLimitMin = (int)values[i];
                            isMinMaxChanged = true;
                            break;
                        case CameraInfoParameter.PanMovableLimitMax:
                            currentCameraInformation.PanMovableLimitMax = (int)values[i];
                            isMinMaxChanged = true;
                            break;
                        case CameraInfoParameter.Pan:
                            // When the operator for this entry is ThisNetwork the reported pan is
                            // ignored and no refresh is flagged, so the slider keeps the value
                            // last set, for example by ControlCameraCompleted.
                            if (cameraOperators[i] == CameraInformation.CameraOperator.ThisNetwork)
                            {
                                break;
                            }
                            // Other pan values pass through RoundPTValue.RoundPan, as in
                            // ControlCameraCompleted, and flag only a value refresh, not a range
                            // refresh.
                            currentCameraInformation.Pan = RoundPTValue.RoundPan((int)values[i]);
                            isCropModeChanged = true;
                            break;
                        case CameraInfoParameter.ZoomControlLimitMin:
                            // Zoom control limits set no flag, so they cause no slider refresh.
                            currentCameraInformation.ZoomControlLimitMin = (int)values[i];
                            break;
                        case CameraInfoParameter.ZoomControlLimitMax:
                            currentCameraInformation.ZoomControlLimitMax = (int)values[i];
                            break;
                        case CameraInfoParameter.View:
                            // The view rectangle is kept for the custom memory clamp in the
                            // OperateDayNightCameraControlParameter overload and flags nothing.
                            visibleAreaInfo = (Rect)values[i];
                            break;
                        case CameraInfoParameter.DigitalPTZPanControlLimitMin:
                            currentCameraInformation.DigitalPTZPanControlLimitMin = (int)values[i];
                            isMinMaxChanged = true;
                            break;
                        case CameraInfoParameter.DigitalPTZPanControlLimitMax:
                            currentCameraInformation.DigitalPTZPanControlLimitMax = (int)values[i];
                            isMinMaxChanged = true;
                            break;
                        case CameraInfoParameter.DigitalPTZPan:
                            if (cameraOperators[i] == CameraInformation.CameraOperator.ThisNetwork)
                            {
                                break;
                            }
                            // Digital pan follows the same ThisNetwork rule as camera pan but is
                            // stored without RoundPan.
                            currentCameraInformation.DigitalPTZPan = (int)values[i];
                            isCropModeChanged = true;
                            break;
                        case CameraInfoParameter.DigitalPTZZoomMovableLimitMax:
                            currentCameraInformation.DigitalPTZZoomMovableLimitMax = (int)values[i];
                            isMinMaxChanged = true;
                            break;
                        case CameraInfoParameter.DigitalPTZZoomMovableLimitMin:
                            currentCameraInformation.DigitalPTZZoomMovableLimitMin = (int)values[i];
                            isMinMaxChanged = true;
                            break;
                        case CameraInfoParameter.DigitalPTZZoom:
                            if (cameraOperators[i] == CameraInformation.CameraOperator.ThisNetwork)
                            {
                                break;
                            }
                            // Digital zoom is stored without flagging a refresh, as the slider
                            // shows only pan.
                            currentCameraInformation.DigitalPTZZoom = (int)values[i];
                            break;
                    }
                }
            }
            // A range refresh also sets the value and enabled state, so when both flags are set
            // SetControlValue runs twice, the second time against the new range.
            if (isMinMaxChanged)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    SetControlMinMaxValue();
                }));
            }
            if (isCropModeChanged)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    SetControlValue();
                }));
            }
        }

        /// <summary>カメラ制御完了(パン・チルトのみ）</summary>
        /// <param name="controlCameraParameter">カメラ制御パラメータ</param>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            // A null parameter is ignored.
            if (controlCameraParameter != null)
            {
                bool isChangeValue = false;
                // In Normal and ViewerPTZ the result updates the camera pan; in DigitalPTZ it
                // updates digital pan and zoom. A result field of int.MinValue leaves that field
                // unchanged.
                switch (currentCameraInformation.CropMode)
                {
                    case CurrentCameraInformation.CropModeList.Normal:
                    case CurrentCameraInformation.CropModeList.ViewerPTZ:
                        if (controlCameraParameter.ResultPan != int.MinValue)
                        {
                            currentCameraInformation.Pan = RoundPTValue.RoundPan(controlCameraParameter.ResultPan);
                            isChangeValue = true;
                        }
                        break;
                    case CurrentCameraInformation.CropModeList.DigitalPTZ:
                        if (controlCameraParameter.ResultPan != int.MinValue)
                        {
                            currentCameraInformation.DigitalPTZPan = controlCameraParameter.ResultPan;
                            isChangeValue = true;
                        }
                        if (controlCameraParameter.ResultZoom != int.MinValue)
                        {
                            // Zoom alone does not set isChangeValue, because the slider shows only
                            // pan.
                            currentCameraInformation.DigitalPTZZoom = controlCameraParameter.ResultZoom;
                        }
                        break;
                }
                if (isChangeValue)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        SetControlValue();
                    }));
                }
            }
        }

        /// <summary>カスタムメモリ適用完了</summary>
        /// <param name="controlCameraParameter">カメラ制御パラメータ</param>
        public void ControlCameraCompleted(OperateDayNightCameraControlParameter controlCameraParameter)
        {
            // Only ParamNum 1 to 4 are handled; anything else returns before the flag is touched.
            if (controlCameraParameter.ParamNum < 1 || 4 < controlCameraParameter.ParamNum)
            {
                return;
            }
            // A CustomMemory command arms the flag and the next RecallPreset consumes it, so a
            // RecallPreset without a preceding CustomMemory leaves the slider as it is.
            if (controlCameraParameter.Command == OperateDayNightCameraControlParameter.CommandList.CustomMemory)
            {
                isCustomMemoryApply = true;
            }
            else if (controlCameraParameter.Command == OperateDayNightCameraControlParameter.CommandList.RecallPreset && isCustomMemoryApply)
            {
                isCustomMemoryApply = false;

                //遠隔操作用カスタムメモリ応答パラメータの変換
                if (!IsAdmin && controlCameraParameter.ResultPan != int.MinValue && controlCameraParameter.ResultZoom != int.MinValue)
                {
                    // The zoom is clamped to ZoomMin..ZoomMax and halved, then the pan is clamped
                    // so that half width stays inside visibleAreaInfo. Example: ZoomMin 100,
                    // ZoomMax 5000, ResultZoom 6000 gives half 2500; with Left -5000 and Width
                    // 20000 the pan range is -2500..12500, so a ResultPan of 14000 becomes 12500.
                    int halfViewWidth = Math.Max(currentCameraInformation.ZoomMin, Math.Min(controlCameraParameter.ResultZoom, currentCameraInformation.ZoomMax)) / 2;
                    controlCameraParameter.ResultPan = Math.Max((int)visibleAreaInfo.Left + halfViewWidth, Math.Min(controlCameraParameter.ResultPan, (int)visibleAreaInfo.Left + (int)visibleAreaInfo.Width - halfViewWidth));
                }
                // The adjusted parameter, written back into controlCameraParameter, goes to the
                // pan overload as a ControlCameraParameter, which applies it per crop mode.
                ControlCameraCompleted((ControlCameraParameter)controlCameraParameter);
            }
        }

        /// <summary>ストリーム情報取得完了</summary>
        /// <param name="jpgInfoList">JPEG画像サイズリスト</param>
        /// <param name="h264InfoList">H.264画像サイズリスト</param>
        /// <param name="receiveImageType">受信する画像種類</param>
        public void ReceiveImageSizeInfoCompleted(ReceiveImageSizeInformations.ReceiveImageInformation[] jpgInfoList, ReceiveImageSizeInformations.ReceiveImageInformation[] h264InfoList, ReceiveImageSizeInformations.ReceiveImageType receiveImageType)
        {
            // Only receiveImageType decides the series; any type other than HighDefinition or
            // QuadVGA falls back to VGA. The series feeds the digital PTZ conversions in
            // SetControlMinMaxValue and the release handler.
            switch (receiveImageType)
            {
                case ReceiveImageSizeInformations.ReceiveImageType.HighDefinition:
                    videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.HD;
                    break;
                case ReceiveImageSizeInformations.ReceiveImageType.QuadVGA:
                    videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.QVGA;
                    break;
                default:
                    videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.VGA;
                    break;
            }
        }

        #region UI操作関連

        /// <summary>パン・チルト操作可否状態を設定する</summary>
        private void SetControlEnable()
        {
            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    // The condition reduces to movable pan limits being known or the mode being
                    // Normal; only ViewerPTZ without camera limits falls to the trim branch below.
                    if (currentCameraInformation.PanMovableLimitMax != int.MinValue || (currentCameraInformation.PanMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        // The slider also stays disabled when PanMin equals PanMax, since the
                        // range would be empty, although the rectangle hides whenever pan is
                        // filled and control is held.
                        bool isPTZEnable = currentCameraInformation.IsFillPan && currentCameraInformation.IsControlRight;
                        Control_Slider_Pan.IsEnabled = isPTZEnable && currentCameraInformation.PanMin != currentCameraInformation.PanMax;
                        Control_Rectangle_Pan.Visibility = isPTZEnable ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else
                    {
                        // Enabled unless the trim starts at X 0 with the full MaxTrimImageWidth,
                        // where there is no room to pan; the rectangle is Hidden, so it neither
                        // shows nor takes clicks.
                        Control_Slider_Pan.IsEnabled = currentCameraInformation.ViewerPTZTrimRect.X != 0 || currentCameraInformation.ViewerPTZTrimRect.Width != ViewerPTZControl.MaxTrimImageWidth;
                        Control_Rectangle_Pan.Visibility = Visibility.Hidden;
                    }
                    break;
                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    // The rectangle is shown exactly when the slider is disabled, so clicks on a
                    // locked slider reach Control_Rectangle_Pan_PreviewMouseLeftButtonUp.
                    Control_Slider_Pan.IsEnabled = isFillCameraInformationForDigitalPTZ && currentCameraInformation.IsControlRight;
                    Control_Rectangle_Pan.Visibility = Control_Slider_Pan.IsEnabled ? Visibility.Collapsed : Visibility.Visible;
                    break;
            }
        }

        /// <summary>パン・チルト最大値・最小値を設定する</summary>
        private void SetControlMinMaxValue()
        {
            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (currentCameraInformation.PanMovableLimitMax != int.MinValue || (currentCameraInformation.PanMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        // Without a filled pan the previous Minimum and Maximum are kept.
                        if (currentCameraInformation.IsFillPan)
                        {
                            Control_Slider_Pan.Maximum = currentCameraInformation.PanMax;
                            Control_Slider_Pan.Minimum = currentCameraInformation.PanMin;
                        }
                    }
                    else if (currentCameraInformation.ViewerPTZTrimRect != System.Windows.Rect.Empty)
                    {
                        // The trim range is in image pixels, so the slider value is the trim's
                        // center X, from MinTrimImageWidth / 2.0 up to the bound computed here.
                        Control_Slider_Pan.Maximum = ViewerPTZControl.MaxTrimImageWidth - ViewerPTZControl.MinTrimImageWidth / 2.0;
                        Control_Slider_Pan.Minimum = ViewerPTZControl.MinTrimImageWidth / 2.0;
                    }
                    // Outside DigitalPTZ the slider moves freely; Normal rounds to an integer only
                    // on release.
                    Control_Slider_Pan.TickFrequency = 1;
                    Control_Slider_Pan.IsSnapToTickEnabled = false;
                    break;
                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (isFillCameraInformationForDigitalPTZ)
                    {
                        Control_Slider_Pan.Maximum = currentCameraInformation.DigitalPTZPanControlLimitMax;
                        Control_Slider_Pan.Minimum = currentCameraInformation.DigitalPTZPanControlLimitMin;
                        // TickFrequency is the pan range divided by the number of image position
                        // units the crop can travel across 1920.0 minus the crop width. Example:
                        // limits -100..100 give 200; a width of 640 and a unit of 8 give 1280 / 8
                        // = 160 steps, so each tick is 1.25 pan units.
                        double videoPanTickFrequency = currentCameraInformation.DigitalPTZPanControlLimitMax - currentCameraInformation.DigitalPTZPanControlLimitMin;
                        double imageWidth = ValueConversionForDigitalPTZ.ZoomToWidth(currentCameraInformation.DigitalPTZZoomMovableLimitMin, currentCameraInformation.DigitalPTZZoomMovableLimitMax, videoSeries);
                        Control_Slider_Pan.TickFrequency = videoPanTickFrequency / ((1920.0 - imageWidth) / ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries));
                        Control_Slider_Pan.IsSnapToTickEnabled = true;
                    }
                    else
                    {
                        Control_Slider_Pan.TickFrequency = 1;
                        Control_Slider_Pan.IsSnapToTickEnabled = false;
                    }
                    break;
            }
            // Range first, then value, then enabled state, so the value is placed inside the new
            // range before enabling is decided.
            SetControlValue();
            SetControlEnable();
        }

        /// <summary>パン・チルト値を設定する</summary>
        private void SetControlValue()
        {
            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (currentCameraInformation.PanMovableLimitMax != int.MinValue || (currentCameraInformation.PanMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        if (currentCameraInformation.IsFillPan)
                        {
                            // Values are written only when known; otherwise the slider keeps its
                            // previous position.
                            Control_Slider_Pan.Value = currentCameraInformation.Pan;
                        }
                    }
                    else if (currentCameraInformation.ViewerPTZTrimRect != System.Windows.Rect.Empty)
                    {
                        // The slider holds the trim's center: X 200 and Width 400 give 400;
                        // ControlCameraPan reverses this.
                        Control_Slider_Pan.Value = currentCameraInformation.ViewerPTZTrimRect.X + currentCameraInformation.ViewerPTZTrimRect.Width / 2;
                    }
                    break;
                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    // A digital pan of int.MinValue means not yet received, so the slider is left
                    // as is.
                    if (currentCameraInformation.DigitalPTZPan != int.MinValue)
                    {
                        Control_Slider_Pan.Value = currentCameraInformation.DigitalPTZPan;
                    }
                    break;
            }
        }

        /// <summary>パンスライダーでドラッグ終了時の座標を制御する</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        private void Control_Slider_Pan_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            switch (currentCameraInformation.CropMode)
            {
                // ViewerPTZ is left fractional here; ControlCameraPan truncates it with an int
                // cast when it sends the trim X.
                case CurrentCameraInformation.CropModeList.Normal:
                    //通常モードの場合のみ、整数値に変換する
                    Control_Slider_Pan.Value = (int)Math.Round(Control_Slider_Pan.Value);
                    break;
                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (isFillCameraInformationForDigitalPTZ)
                    {
                        //ドラッグ終了座標を画像位置単位の近い方へ丸める
                        int imageWidth = currentCameraInformation.GetCropWidth(videoSeries);
                        int zoom = currentCameraInformation.DigitalPTZZoomMovableLimitMax;
                        int imageX = ValueConversionForDigitalPTZ.PanToX((int)Control_Slider_Pan.Value, imageWidth, zoom, videoSeries);
                        int imageXForRounding = imageX / ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries) * ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries);
                        if (imageXForRounding + ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries) - imageX < imageX - imageXForRounding)
                        {
                            imageXForRounding += ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries);
                        }
                        Control_Slider_Pan.Value = ValueConversionForDigitalPTZ.XToPan(imageXForRounding, imageWidth, zoom, videoSeries);
                    }
                    break;
            }
            // The pan is sent after every release, even when rounding did not change it.
            ControlCameraPan();
        }

        /// <summary>パンチルト制御イベント</summary>
        private void ControlCameraPan()
        {
            switch (currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    // The same Normal-or-known-limits test as SetControlEnable decides between
                    // moving the camera and moving the client trim.
                    if (currentCameraInformation.PanMovableLimitMax != int.MinValue || (currentCameraInformation.PanMovableLimitMax == int.MinValue && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal))
                    {
                        // Camera moves need both the delegate and control right; otherwise the
                        // release changes only the slider.
                        if (ControlCamera != null && currentCameraInformation.IsControlRight)
                        {
                            // The slider value is truncated to int and sent as text in Pan only,
                            // with false as the first delegate argument.
                            ControlCameraParameter cameraControlParams = new ControlCameraParameter
                            {
                                Pan = ((int)Control_Slider_Pan.Value).ToString()
                            };
                            ControlCamera.Invoke(false, cameraControlParams);
                        }
                    }
                    else if (SetTrimCoordinates != null && currentCameraInformation.ViewerPTZTrimRect != System.Windows.Rect.Empty)
                    {
                        // The trim's left edge is the center minus half its width: value 400 and
                        // width 400 give X 200. The second argument is int.MinValue rather than a
                        // coordinate.
                        SetTrimCoordinates((int)(Control_Slider_Pan.Value - currentCameraInformation.ViewerPTZTrimRect.Width / 2), int.MinValue);
                    }
                    break;
                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    // DigitalPTZ sends the slider value, already snapped by the release handler,
                    // in the same Pan field as camera pan.
                    if (ControlCamera != null && currentCameraInformation.IsControlRight)
                    {
                        ControlCameraParameter cameraControlParams = new ControlCameraParameter
                        {
                            Pan = ((int)Control_Slider_Pan.Value).ToString()
                        };
                        ControlCamera.Invoke(false, cameraControlParams);
                    }
                    break;
            }
        }

        /// <summary>パン・チルト矩形クリック時の処理</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        private void Control_Rectangle_Pan_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With no delegate, clicks on the rectangle do nothing.
            if (ControlCamera != null)
            {
                switch (currentCameraInformation.CropMode)
                {
                    case CurrentCameraInformation.CropModeList.Normal:
                    case CurrentCameraInformation.CropModeList.DigitalPTZ:
                        // The delegate gets false and no parameters.
                        ControlCamera.Invoke(false, null);
                        break;
                    case CurrentCameraInformation.CropModeList.ViewerPTZ:
                        // In ViewerPTZ a click is forwarded only when movable pan limits are
                        // known; otherwise the trim branch applies and the rectangle is Hidden
                        // anyway.
                        if (currentCameraInformation.PanMovableLimitMax != int.MinValue)
                        {
                            ControlCamera.Invoke(false, null);
                        }
                        break;
                }
            }
        }

        #endregion
    }
}
