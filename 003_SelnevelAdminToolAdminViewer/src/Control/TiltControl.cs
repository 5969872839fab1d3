/*
 * Drives a vertical tilt slider in one of three crop modes. In Normal mode, and in ViewerPTZ mode
 * once a movable tilt limit is known, the slider tilts the camera through ControlCamera. In
 * ViewerPTZ mode with no such limit it moves a trim rectangle through SetTrimCoordinates, and in
 * DigitalPTZ mode it sends a digital tilt. The public Completed methods feed camera information,
 * image size results and control results into currentCameraInformation and the other fields, then
 * push slider updates to the UI thread through Dispatcher.Invoke. SetControlMinMaxValue sets the
 * range before SetControlValue and SetControlEnable run, and CloseCameraProcess resets the
 * per-camera state.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selnevel.AdminTool.AdminViewer.Tool;
using static Selnevel.AdminTool.AdminViewer.Tool.ReceiveImageSizeInformations;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    public partial class TiltControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set by the host; when null, releasing the slider or the overlay rectangle sends nothing.
        /// CloseCameraProcess clears it.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;

        /// <summary>
        /// Used only in ViewerPTZ trim mode: the first argument is always Int32.MinValue and the
        /// second is the new trim top Y worked out from the slider.
        /// </summary>
        public ViewerPTZControl.SetTrimCoordinatesDelegate SetTrimCoordinates;

        /// <summary>
        /// Shared state read by every update method; CloseCameraProcess replaces it with a fresh
        /// instance instead of clearing its fields.
        /// </summary>
        private Selnevel.AdminTool.AdminViewer.Tool.CurrentCameraInformation currentCameraInformation =
            new Selnevel.AdminTool.AdminViewer.Tool.CurrentCameraInformation();
        /// <summary>
        /// Rectangle received for "c.1.view"; its Top and Height bound the tilt that a
        /// view-restricted user gets after a memory recall.
        /// </summary>
        private Rect visibleAreaInfo = new Rect();
        /// <summary>
        /// True only when all six digital PTZ values have been received, with Int32.MinValue
        /// standing for a value not received yet. Slider range, snapping and enablement in
        /// DigitalPTZ mode wait on this.
        /// </summary>
        private bool isFillCameraInformationForDigitalPTZ
        {
            get
            {
                return this.currentCameraInformation.DigitalPTZTiltControlLimitMin != Int32.MinValue
                    && this.currentCameraInformation.DigitalPTZTiltControlLimitMax != Int32.MinValue
                    && this.currentCameraInformation.DigitalPTZTilt != Int32.MinValue
                    && this.currentCameraInformation.DigitalPTZZoomMovableLimitMax != Int32.MinValue
                    && this.currentCameraInformation.DigitalPTZZoomMovableLimitMin != Int32.MinValue
                    && this.currentCameraInformation.DigitalPTZZoom != Int32.MinValue;
            }
        }
        /// <summary>
        /// Inverse of IsViewRestriction. The getter is private, so outside callers can only set it;
        /// false makes memory recalls clamp tilt to visibleAreaInfo.
        /// </summary>
        public Boolean IsAdmin
        {
            private get
            {
                return !this.currentCameraInformation.IsViewRestriction;
            }
            set
            {
                this.currentCameraInformation.IsViewRestriction = !value;
            }
        }

        /// <summary>
        /// Each member's position is the index into CAMERA_INFO_PARAM_LIST,
        /// cameraInfoParametersType and the result array in CameraInformationCompleted. All three
        /// hold 15 entries in the same order, so reordering one without the others routes values
        /// into the wrong fields.
        /// </summary>
        private enum CameraInfoParameter
        {
            ControlRight,
            TiltControlLimitMin,
            TiltControlLimitMax,
            TiltMovableLimitMin,
            TiltMovableLimitMax,
            Tilt,
            ZoomControlLimitMin,
            ZoomControlLimitMax,
            View,
            DigitalPTZTiltControlLimitMin,
            DigitalPTZTiltControlLimitMax,
            DigitalPTZTilt,
            DigitalPTZZoomMovableLimitMax,
            DigitalPTZZoomMovableLimitMin,
            DigitalPTZZoom,
        };
        /// <summary>
        /// Parameter names in the same order as CameraInfoParameter; this list is copied and passed
        /// through DigitaiPTZStreamParameter.GetCameraInfoParameterList before it is used.
        /// </summary>
        private readonly ReadOnlyCollection<string> CAMERA_INFO_PARAM_LIST =
            Array.AsReadOnly(new String[] {
                        "s.control",
                        "c.1.tilt.min",
                        "c.1.tilt.max",
                        "c.1.tilt.limit.min",
                        "c.1.tilt.limit.max",
                        "c.1.tilt",
                        "c.1.zoom.min",
                        "c.1.zoom.max",
                        "c.1.view",
                        "w.{0}.tilt.min",
                        "w.{0}.tilt.max",
                        "w.{0}.tilt",
                        "w.{0}.zoom.limit.max",
                        "w.{0}.zoom.limit.min",
                        "w.{0}.zoom" });
        /// <summary>
        /// Type expected for each parameter at the same index: String for the control right, Rect
        /// for the view, and Int32 for the rest. The loop casts results to exactly these types.
        /// </summary>
        private Type[] cameraInfoParametersType = {
            typeof(String),
            typeof(Int32),
            typeof(Int32),
            typeof(Int32),
            typeof(Int32),
            typeof(Int32),
            typeof(Int32),
            typeof(Int32),
            typeof(Rect),
            typeof(Int32),
            typeof(Int32),
            typeof(Int32),
            typeof(Int32),
            typeof(Int32),
            typeof(Int32) };
        /// <summary>
        /// Set from the receive image type; it picks the aspect factors in the memory recall clamp
        /// and is passed to every ValueConversionForDigitalPTZ call.
        /// </summary>
        private ImageSizeForVBAdminTools.VideoSeriesType videoSeries;
        /// <summary>
        /// Width of the last JPEG size entry; it is used only in the DigitalPTZ tick frequency.
        /// </summary>
        private Int32 receiveMaxImageWidth;
        /// <summary>
        /// Set by a MemoryApply result and consumed by the next MemoryRecall result, so a recall
        /// without a prior apply is ignored.
        /// </summary>
        private Boolean isCustomMemoryApply = false;

        /// <summary>
        /// Parameter names built on the first CameraInformationCompleted call and reused after
        /// that; setting it to null forces a rebuild for the next camera.
        /// </summary>
        private String[] cameraInfoParameters = null;


        public TiltControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Touches the slider directly without the dispatcher, so it must run on the UI thread. The
        /// range and value go to zero and SetControlEnable then recomputes enablement from the
        /// empty information. SetTrimCoordinates and receiveMaxImageWidth are left as they are.
        /// </summary>
        public void CloseCameraProcess()
        {
            this.ControlCamera = null;
            this.currentCameraInformation = new CurrentCameraInformation();
            this.Control_Slider_Tilt.Minimum = 0d;
            this.Control_Slider_Tilt.Maximum = 0d;
            this.Control_Slider_Tilt.Value = 0d;
            this.videoSeries = 0;
            this.cameraInfoParameters = null;
            this.isCustomMemoryApply = false;
            this.visibleAreaInfo = new Rect();
            this.SetControlEnable();
        }

        /// <summary>
        /// Stores trimRect whatever it holds. A non-empty rect switches to ViewerPTZ, and an empty
        /// one returns to Normal only when the mode was ViewerPTZ, so DigitalPTZ mode is left
        /// alone. In both changes the range, value and enablement are refreshed on the UI thread.
        /// </summary>
        public void ChangeViewerPTZState(Rect trimRect)
        {
            if ((this.currentCameraInformation.ViewerPTZTrimRect = trimRect) != Rect.Empty)
            {
                this.currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.ViewerPTZ;
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.SetControlMinMaxValue();
                }));
            }
            else if (this.currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.ViewerPTZ)
            {
                this.currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.Normal;
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.SetControlMinMaxValue();
                }));
            }
        }
        /// <summary>
        /// To distinguish ViewerPTZMode and DigitalPTZMode, we should call ChangeViewerPTZState first, then call ChangeDigitalPTZState.
        /// </summary>
        public void ChangeDigitalPTZState(Boolean isDigitalPTZMode)
        {
            if (isDigitalPTZMode)
            {
                this.currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.DigitalPTZ;
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.SetControlMinMaxValue();
                }));
            }
            else if (this.currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
            {
                this.currentCameraInformation.CropMode = CurrentCameraInformation.CropModeList.Normal;
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.SetControlMinMaxValue();
                }));
            }
        }

        /// <summary>
        /// Disables the whole control, not just the slider, while a joystick is operating the
        /// camera.
        /// </summary>
        public void ChangePTZControlStateInJoystick(Boolean isControl)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                this.IsEnabled = !isControl;
            }));
        }

        /// <summary>
        /// The values come back as an object array aligned with CameraInfoParameter, and a null
        /// entry means that parameter was not in this update. Changed limits set
        /// isFillTiltForDigitalPTZ (the non-digital tilt limits too), which triggers a full range
        /// refresh. A changed tilt triggers only a value refresh. Zoom limits, the view and the
        /// digital zoom are stored without any UI refresh.
        /// </summary>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // The parameter list is built once per camera; the copy keeps the read-only list
            // untouched.
            if (this.cameraInfoParameters == null)
            {
                String[] cameraInfoPTParams = new String[this.CAMERA_INFO_PARAM_LIST.Count];
                this.CAMERA_INFO_PARAM_LIST.CopyTo(cameraInfoPTParams, 0);
                this.cameraInfoParameters = DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, cameraInfoPTParams);
            }

            CameraInformation.CameraOperator[] cameraOperators;
            Object[] cameraInfos = cameraInfo.GetLastCameraInformationArray(this.cameraInfoParameters, this.cameraInfoParametersType, out cameraOperators);

            Boolean isFillTiltForDigitalPTZ = false;
            Boolean isTilt = false;
            for (Int32 cameraInfoListIndex = 0; cameraInfoListIndex < cameraInfos.Length; cameraInfoListIndex++)
            {
                if (cameraInfos[cameraInfoListIndex] == null)
                {
                    continue;
                }

                switch ((CameraInfoParameter)cameraInfoListIndex)
                {
                    case CameraInfoParameter.ControlRight:
                        // Control right is granted when the returned string contains "enabled",
                        // and enablement is refreshed at once.
                        this.currentCameraInformation.IsControlRight = ((String)(cameraInfos[cameraInfoListIndex])).Contains("enabled");
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            this.SetControlEnable();
                        }));
                        break;
                    case CameraInfoParameter.TiltControlLimitMin:
                        this.currentCameraInformation.TiltControlLimitMin = (Int32)(cameraInfos[cameraInfoListIndex]);
                        isFillTiltForDigitalPTZ = true;
                        break;
                    case CameraInfoParameter.TiltControlLimitMax:
                        this.currentCameraInformation.TiltControlLimitMax = (Int32)(cameraInfos[cameraInfoListIndex]);
                        isFillTiltForDigitalPTZ = true;
                        break;
                    case CameraInfoParameter.TiltMovableLimitMin:
                        this.currentCameraInformation.TiltMovableLimitMin = (Int32)(cameraInfos[cameraInfoListIndex]);
                        isFillTiltForDigitalPTZ = true;
                        break;
                    case CameraInfoParameter.TiltMovableLimitMax:
                        this.currentCameraInformation.TiltMovableLimitMax = (Int32)(cameraInfos[cameraInfoListIndex]);
                        isFillTiltForDigitalPTZ = true;
                        break;
                    case CameraInfoParameter.Tilt:
                        // Tilt values whose operator is the joystick are skipped, so the slider
                        // does not chase a joystick move.
                        if (cameraOperators[cameraInfoListIndex] != CameraInformation.CameraOperator.Joystick)
                        {
                            // The limits are widened to Int64 because Math.Abs(Int32.MinValue)
                            // throws OverflowException, and a limit not yet received holds
                            // Int32.MinValue. The flag tells RoundTilt whether the magnitude of
                            // the lower movable limit is below that of the upper one.
                            this.currentCameraInformation.Tilt =
                                RoundPTValue.RoundTilt(
                                    (Int32)(cameraInfos[cameraInfoListIndex]),
                                    Math.Abs((Int64)this.currentCameraInformation.TiltMovableLimitMin) < Math.Abs((Int64)this.currentCameraInformation.TiltMovableLimitMax));
                            isTilt = true;
                        }
                        break;
                    case CameraInfoParameter.ZoomControlLimitMin:
                        this.currentCameraInformation.ZoomControlLimitMin = (Int32)(cameraInfos[cameraInfoListIndex]);
                        break;
                    case CameraInfoParameter.ZoomControlLimitMax:
                        this.currentCameraInformation.ZoomControlLimitMax = (Int32)(cameraInfos[cameraInfoListIndex]);
                        break;
                    case CameraInfoParameter.View:
                        this.visibleAreaInfo = (Rect)(cameraInfos[cameraInfoListIndex]);
                        break;
                    case CameraInfoParameter.DigitalPTZTiltControlLimitMin:
                        this.currentCameraInformation.DigitalPTZTiltControlLimitMin = (Int32)(cameraInfos[cameraInfoListIndex]);
                        isFillTiltForDigitalPTZ = true;
                        break;
                    case CameraInfoParameter.DigitalPTZTiltControlLimitMax:
                        this.currentCameraInformation.DigitalPTZTiltControlLimitMax = (Int32)(cameraInfos[cameraInfoListIndex]);
                        isFillTiltForDigitalPTZ = true;
                        break;
                    case CameraInfoParameter.DigitalPTZTilt:
                        if (cameraOperators[cameraInfoListIndex] != CameraInformation.CameraOperator.Joystick)
                        {
                            this.currentCameraInformation.DigitalPTZTilt = (Int32)(cameraInfos[cameraInfoListIndex]);
                            isTilt = true;
                        }
                        break;
                    case CameraInfoParameter.DigitalPTZZoomMovableLimitMax:
                        this.currentCameraInformation.DigitalPTZZoomMovableLimitMax = (Int32)(cameraInfos[cameraInfoListIndex]);
                        isFillTiltForDigitalPTZ = true;
                        break;
                    case CameraInfoParameter.DigitalPTZZoomMovableLimitMin:
                        this.currentCameraInformation.DigitalPTZZoomMovableLimitMin = (Int32)(cameraInfos[cameraInfoListIndex]);
                        isFillTiltForDigitalPTZ = true;
                        break;
                    case CameraInfoParameter.DigitalPTZZoom:
                        if (cameraOperators[cameraInfoListIndex] != CameraInformation.CameraOperator.Joystick)
                        {
                            this.currentCameraInformation.DigitalPTZZoom = (Int32)(cameraInfos[cameraInfoListIndex]);
                        }
                        break;
                    default:
                        break;
                }
            }

            // SetControlMinMaxValue also ends by calling SetControlValue, so when both flags are
            // set the value is applied twice; the second pass only repeats it.
            if (isFillTiltForDigitalPTZ)
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.SetControlMinMaxValue();
                }));
            }

            if (isTilt)
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.SetControlValue();
                }));
            }
        }

        /// <summary>
        /// Anything other than HighDefinition or QuadVGA counts as VGA.
        /// </summary>
        public void ReceiveImageSizeInfoCompleted(ReceiveImageInformation[] jpgInfoList, ReceiveImageInformation[] h264InfoList, ReceiveImageType receiveImageType)
        {
            switch (receiveImageType)
            {
                case ReceiveImageType.HighDefinition:
                    this.videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.HD;
                    break;

                case ReceiveImageType.QuadVGA:
                    this.videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.QuadVGA;
                    break;

                default:
                    this.videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.VGA;
                    break;
            }

            // Takes the last JPEG entry's width; an empty jpgInfoList makes the index -1, and the
            // array access throws IndexOutOfRangeException.
            this.receiveMaxImageWidth = (Int32)(jpgInfoList[jpgInfoList.Length - 1].ImageSizeValue.Width);
        }
        /// <summary>
        /// Int32.MinValue in a result field means the camera reported no value. In Normal and
        /// ViewerPTZ modes the tilt is rounded as in CameraInformationCompleted. In DigitalPTZ mode
        /// the tilt and zoom go to the digital fields. Only a tilt change refreshes the slider.
        /// </summary>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            if (controlCameraParameter == null)
            {
                return;
            }

            Boolean isTilt = false;
            switch (this.currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (controlCameraParameter.ResultTilt != Int32.MinValue)
                    {
                        this.currentCameraInformation.Tilt =
                            RoundPTValue.RoundTilt(
                                controlCameraParameter.ResultTilt,
                                Math.Abs((Int64)this.currentCameraInformation.TiltMovableLimitMin) < Math.Abs((Int64)this.currentCameraInformation.TiltMovableLimitMax));
                        isTilt = true;
                    }

                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (controlCameraParameter.ResultTilt != Int32.MinValue)
                    {
                        this.currentCameraInformation.DigitalPTZTilt = controlCameraParameter.ResultTilt;
                        isTilt = true;
                    }

                    if (controlCameraParameter.ResultZoom != Int32.MinValue)
                    {
                        this.currentCameraInformation.DigitalPTZZoom = controlCameraParameter.ResultZoom;
                    }
                    break;

                default:
                    break;
            }

            if (isTilt)
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.SetControlValue();
                }));
            }
        }

        /// <summary>
        /// Only ParamNum 1 to 4 is handled. A recall result is used only right after an apply, and
        /// for a view-restricted user its tilt is clamped so the crop stays inside visibleAreaInfo.
        /// The result is then handled as an ordinary control result.
        /// </summary>
        public void ControlCameraCompleted(OperateDayNightCameraControlParameter controlCameraParameter)
        {
            if (controlCameraParameter.ParamNum < 1 || 4 < controlCameraParameter.ParamNum)
            {
                return;
            }

            if (controlCameraParameter.Command == OperateDayNightCameraControlParameter.CommandList.MemoryApply)
            {
                this.isCustomMemoryApply = true;
            }
            else if (controlCameraParameter.Command == OperateDayNightCameraControlParameter.CommandList.MemoryRecall)
            {
                if (this.isCustomMemoryApply)
                {
                    this.isCustomMemoryApply = false;

                    if (!this.IsAdmin)
                    {
                        if(controlCameraParameter.ResultTilt != Int32.MinValue
                            && controlCameraParameter.ResultZoom != Int32.MinValue)
                        {
                            // Zoom is clamped to ZoomMin..ZoomMax, then halved and scaled by the
                            // frame aspect to give half the crop height. Division runs before
                            // multiplication, so it truncates: 1600 gives 800/16*9 = 450 for
                            // non-QuadVGA and 800/4*3 = 600 for QuadVGA, while 1000 gives 500/16*9
                            // = 279.
                            Int32 cropHeight = Math.Max(currentCameraInformation.ZoomMin, Math.Min(controlCameraParameter.ResultZoom, currentCameraInformation.ZoomMax));
                            if (videoSeries != ImageSizeForVBAdminTools.VideoSeriesType.QuadVGA)
                            {
                                cropHeight = cropHeight / 2 / 16 * 9;
                            }
                            else
                            {
                                cropHeight = cropHeight / 2 / 4 * 3;
                            }
                            // Tilt is clamped to [Top - Height + half crop, Top - half crop]: with
                            // Top 1000, Height 1500 and half crop 450 the range is -50..550, so a
                            // recalled tilt of 700 becomes 550.
                            controlCameraParameter.ResultTilt = Math.Max((Int32)this.visibleAreaInfo.Top - (Int32)this.visibleAreaInfo.Height + cropHeight, Math.Min(controlCameraParameter.ResultTilt, (Int32)this.visibleAreaInfo.Top - cropHeight));
                        }
                    }
                    // The edited parameter is handed on as a ControlCameraParameter, so its tilt
                    // is rounded and shown as in any other result.
                    this.ControlCameraCompleted((ControlCameraParameter)controlCameraParameter);
                }
            }
        }

        /// <summary>
        /// The same condition appears in three methods. It picks camera tilt when a movable tilt
        /// limit is known or the mode is Normal, and picks trim movement only in ViewerPTZ mode
        /// with no movable limit.
        /// </summary>
        private void SetControlEnable()
        {
            switch (this.currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (this.currentCameraInformation.TiltMovableLimitMax != Int32.MinValue
                        || this.currentCameraInformation.TiltMovableLimitMax == Int32.MinValue && this.currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal)
                    {
                        // The overlay rectangle hides when tilt is known and control is granted,
                        // even if a range where TiltMin equals TiltMax still leaves the slider
                        // disabled.
                        Boolean isEnebled = this.currentCameraInformation.IsFillTilt && this.currentCameraInformation.IsControlRight;
                        this.Control_Slider_Tilt.IsEnabled = isEnebled && !(this.currentCameraInformation.TiltMin == this.currentCameraInformation.TiltMax);
                        this.Control_Rectangle_Tilt.Visibility = isEnebled ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else
                    {
                        // In trim mode the slider stays enabled unless the trim covers the whole
                        // height, that is Y is 0 and Height equals MaxTrimImageHeight, since then
                        // there is nothing to move. The rectangle stays visible in this branch.
                        this.Control_Slider_Tilt.IsEnabled = this.currentCameraInformation.ViewerPTZTrimRect.Y != 0
                            || this.currentCameraInformation.ViewerPTZTrimRect.Height != ViewerPTZControl.MaxTrimImageHeight;
                        this.Control_Rectangle_Tilt.Visibility = Visibility.Visible;
                    }
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    this.Control_Slider_Tilt.IsEnabled = this.isFillCameraInformationForDigitalPTZ && this.currentCameraInformation.IsControlRight;
                    this.Control_Rectangle_Tilt.Visibility = this.Control_Slider_Tilt.IsEnabled ? Visibility.Collapsed : Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Ranges are set before SetControlValue because a WPF Slider coerces Value into
        /// Minimum..Maximum, so a value written against the old range would be clipped.
        /// </summary>
        private void SetControlMinMaxValue()
        {
            switch (this.currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (this.currentCameraInformation.TiltMovableLimitMax != Int32.MinValue
                        || this.currentCameraInformation.TiltMovableLimitMax == Int32.MinValue && this.currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal)
                    {
                        if (this.currentCameraInformation.IsFillTilt)
                        {
                            this.Control_Slider_Tilt.Maximum = this.currentCameraInformation.TiltMax;
                            this.Control_Slider_Tilt.Minimum = this.currentCameraInformation.TiltMin;
                        }
                    }
                    else if (this.currentCameraInformation.ViewerPTZTrimRect != Rect.Empty)
                    {
                        // Trim mode uses negated center Y so that moving the slider up raises the
                        // crop. The range runs from -(MaxTrimImageHeight - MinTrimImageHeight/2)
                        // to -MinTrimImageHeight/2. With heights 1080 and 120 that gives -1020 to
                        // -60.
                        this.Control_Slider_Tilt.Maximum = -(Double)ViewerPTZControl.MinTrimImageHeight / 2d;
                        this.Control_Slider_Tilt.Minimum = -(ViewerPTZControl.MaxTrimImageHeight - (Double)ViewerPTZControl.MinTrimImageHeight / 2d);
                    }
                    this.Control_Slider_Tilt.TickFrequency = 1d;
                    this.Control_Slider_Tilt.IsSnapToTickEnabled = false;
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (this.isFillCameraInformationForDigitalPTZ)
                    {
                        this.Control_Slider_Tilt.Maximum = this.currentCameraInformation.DigitalPTZTiltControlLimitMax;
                        this.Control_Slider_Tilt.Minimum = this.currentCameraInformation.DigitalPTZTiltControlLimitMin;

                        Double tiltWidth = this.currentCameraInformation.DigitalPTZTiltControlLimitMax - this.currentCameraInformation.DigitalPTZTiltControlLimitMin;
                        // Converts the smallest crop from zoom to a width and then into the
                        // matching height through the crop width and height ratios. The slider
                        // then has (receiveMaxImageWidth - that height) / unit snap positions
                        // across the tilt range. With range 2000, width 1920, height 1080 and unit
                        // 8, that gives 105 steps and a tick of about 19.05.
                        Double cropHeightDisplayMinRatioWidth = ValueConversionForDigitalPTZ.ZoomToWidth(this.currentCameraInformation.DigitalPTZZoomMovableLimitMin, this.currentCameraInformation.DigitalPTZZoomMovableLimitMax, this.videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(this.videoSeries) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(this.videoSeries);
                        this.Control_Slider_Tilt.TickFrequency = tiltWidth / ((this.receiveMaxImageWidth - cropHeightDisplayMinRatioWidth) / ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(this.videoSeries));
                        this.Control_Slider_Tilt.IsSnapToTickEnabled = true;
                    }
                    else
                    {
                        this.Control_Slider_Tilt.TickFrequency = 1d;
                        this.Control_Slider_Tilt.IsSnapToTickEnabled = false;
                    }
                    break;
            }

            this.SetControlValue();
            this.SetControlEnable();
        }

        /// <summary>
        /// Writes the stored tilt into the slider, and in DigitalPTZ mode skips a tilt still at
        /// Int32.MinValue.
        /// </summary>
        private void SetControlValue()
        {
            switch (this.currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (this.currentCameraInformation.TiltMovableLimitMax != Int32.MinValue
                        || this.currentCameraInformation.TiltMovableLimitMax == Int32.MinValue && this.currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal)
                    {
                        if (this.currentCameraInformation.IsFillTilt)
                        {
                            this.Control_Slider_Tilt.Value = this.currentCameraInformation.Tilt;
                        }
                    }
                    else if (this.currentCameraInformation.ViewerPTZTrimRect != Rect.Empty)
                    {
                        // Slider value is the negated trim center: Y 200 and Height 400 give -400.
                        this.Control_Slider_Tilt.Value = -(this.currentCameraInformation.ViewerPTZTrimRect.Y + this.currentCameraInformation.ViewerPTZTrimRect.Height / 2d);
                    }
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (this.currentCameraInformation.DigitalPTZTilt != Int32.MinValue)
                    {
                        this.Control_Slider_Tilt.Value = this.currentCameraInformation.DigitalPTZTilt;
                    }
                    break;
            }
        }

        /// <summary>
        /// Snaps the released value before sending it. Normal mode rounds to an integer, ViewerPTZ
        /// is left as is, and DigitalPTZ snaps to the nearest vertical image position unit. The
        /// result is sent whether or not snapping happened.
        /// </summary>
        private void Control_Slider_Tilt_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            switch (this.currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                    this.Control_Slider_Tilt.Value = Math.Round(this.Control_Slider_Tilt.Value);
                    break;

                case CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (this.isFillCameraInformationForDigitalPTZ)
                    {
                        // The conversion uses the largest movable zoom limit rather than the
                        // current digital zoom.
                        Int32 cropHeight = this.currentCameraInformation.GetCropHeight(this.videoSeries);

                        Int32 zoom = this.currentCameraInformation.DigitalPTZZoomMovableLimitMax;
                        Int32 yCoordinate = ValueConversionForDigitalPTZ.TiltToY((Int32)this.Control_Slider_Tilt.Value, cropHeight, zoom, this.videoSeries);

                        // Rounds y to the nearest multiple of the unit, with ties going down. With
                        // unit 8, y 13 gives minUp 8, and because 3 < 5 it becomes 16. With y 12,
                        // 4 < 4 is false, so it stays 8.
                        Int32 minUp = yCoordinate / ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(this.videoSeries) * ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(this.videoSeries);
                        if (minUp + ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(this.videoSeries) - yCoordinate < yCoordinate - minUp)
                        {
                            minUp += ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(this.videoSeries);
                        }

                        this.Control_Slider_Tilt.Value = ValueConversionForDigitalPTZ.YToTilt(minUp, cropHeight, zoom, this.videoSeries);
                    }
                    break;
            }

            this.ControlCameraTilt();
        }

        /// <summary>
        /// Camera commands need both a ControlCamera delegate and the control right, and send the
        /// slider value truncated to an integer as text. In trim mode the center is turned back
        /// into a top Y: -400 with Height 400 gives -round(-400 + 200) = 200.
        /// </summary>
        private void ControlCameraTilt()
        {
            switch (this.currentCameraInformation.CropMode)
            {
                case CurrentCameraInformation.CropModeList.Normal:
                case CurrentCameraInformation.CropModeList.ViewerPTZ:
                    if (this.currentCameraInformation.TiltMovableLimitMax != Int32.MinValue
                        || this.currentCameraInformation.TiltMovableLimitMax == Int32.MinValue && this.currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.Normal)
                    {
                        if (this.ControlCamera != null && this.currentCameraInformation.IsControlRight)
                        {
                            ControlCameraParameter controlCameraParameter = new ControlCameraParameter();
                            controlCameraParameter.Tilt = ((Int32)(this.Control_Slider_Tilt.Value)).ToString();

                            this.ControlCamera(false, controlCameraParameter);
                        }
                    }
                    else if (this.SetTrimCoordinates != null && this.currentCameraInformation.ViewerPTZTrimRect != Rect.Empty)
                    {
                        this.SetTrimCoordinates(Int32.MinValue, -(Int32)Math.Round(this.Control_Slider_Tilt.Value + this.currentCameraInformation.ViewerPTZTrimRect.Height / 2d));
                    }
                    break;

                case Selnevel.AdminTool.AdminViewer.Tool.CurrentCameraInformation.CropModeList.DigitalPTZ:
                    if (this.ControlCamera != null && this.currentCameraInformation.IsControlRight)
                    {
                        ControlCameraParameter controlCameraParameter = new ControlCameraParameter();
                        controlCameraParameter.Tilt = ((Int32)(this.Control_Slider_Tilt.Value)).ToString();

                        this.ControlCamera(false, controlCameraParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Clicking the overlay rectangle sends ControlCamera a null parameter. In ViewerPTZ mode
        /// this happens only when a movable tilt limit is known, meaning the slider is driving the
        /// camera and not the trim.
        /// </summary>
        private void Control_Rectangle_Tilt_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ControlCamera != null)
            {
                switch (this.currentCameraInformation.CropMode)
                {
                    case CurrentCameraInformation.CropModeList.Normal:
                    case CurrentCameraInformation.CropModeList.DigitalPTZ:
                        this.ControlCamera(false, (ControlCameraParameter)null);
                        break;

                    case CurrentCameraInformation.CropModeList.ViewerPTZ:
                        if (this.currentCameraInformation.TiltMovableLimitMax != Int32.MinValue)
                        {
                            this.ControlCamera(false, (ControlCameraParameter)null);
                        }
                        break;
                }
            }
        }
    }
}
