/*
 * Drives a vertical slider that sets a camera's digital tilt, meaning the vertical position of a
 * cropped window inside the received image. CameraInformationCompleted reads a batch of camera
 * values into int fields. Those fields start at int.MinValue to mean "not yet received". It then
 * moves to the UI thread to refresh the slider's enablement, range and position. The slider holds
 * the negated crop top Y, so its range runs from -(image height - crop height) up to 0. On release
 * of the mouse or the Up/Down key, the slider position is turned back into a clamped tilt and
 * handed to the ControlTilt subscriber. ControlCameraCompleted feeds the camera's resulting tilt
 * back into the slider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Preset.FixCameraControl
{
    public partial class TiltControl : UserControl
    {
        /// <summary>
        /// Signature of the callback that receives the request built in ControlCameraTilt; nothing
        /// is sent while ControlTilt is null.
        /// </summary>
        public delegate void ControlTiltDelegate(ControlCameraParameter controlCameraParam);
        public ControlTiltDelegate ControlTilt;

        /// <summary>
        /// Set from the s.control value, true only when that string contains "enabled"; it gates
        /// both enablement and sending.
        /// </summary>
        bool isControlRight;

        /// <summary>
        /// True once all five tilt and zoom-limit fields hold received values; every slider update
        /// and conversion checks it first so int.MinValue never enters the arithmetic.
        /// </summary>
        private bool IsFillDigitalTZ
        {
            get
            {
                return tilt != int.MinValue &&
                       tiltMin != int.MinValue &&
                       tiltMax != int.MinValue &&
                       zoomLimitMin != int.MinValue &&
                       zoomLimitMax != int.MinValue;
            }
        }

        /// <summary>
        /// int.MinValue is the not-received sentinel tested by IsFillDigitalTZ.
        /// </summary>
        int tilt = int.MinValue;
        int tiltMin = int.MinValue;
        int tiltMax = int.MinValue;
        int zoomLimitMin = int.MinValue;
        int zoomLimitMax = int.MinValue;

        /// <summary>
        /// Static, so one detected series is shared by every TiltControl instance; it holds the
        /// enum's zero value until a v.list value arrives.
        /// </summary>
        private static ImageSizeForVBAdminTools.VideoSeriesType videoSeries;

        /// <summary>
        /// Height in pixels of the received image for the detected series: H264 gives 1080,
        /// MobileH264 gives 720, and MegaPixcel or any other value gives 960.
        /// </summary>
        private int ReceiveImageHeight
        {
            get
            {
                switch (videoSeries)
                {
                    case ImageSizeForVBAdminTools.VideoSeriesType.H264:
                        return 1080;
                    case ImageSizeForVBAdminTools.VideoSeriesType.MobileH264:
                        return 720;
                    default:
                        return 960;
                }
            }
        }

        /// <summary>
        /// Ordinals must match the positions in cameraInfoParameters and cameraInfoParametersType,
        /// because CameraInformationCompleted casts the array index straight to this enum.
        /// </summary>
        enum CameraInfoParameter
        {
            ControlRight,
            Tilt,
            TiltMin,
            TiltMax,
            ZoomLimitMin,
            ZoomLimitMax,
            VideoList,
        }

        string[] cameraInfoParameters = new string[] { 
            "s.control", 
            "w.{0}.tilt", 
            "w.{0}.tilt.min",
            "w.{0}.tilt.max",
            "w.{0}.zoom.limit.min", 
            "w.{0}.zoom.limit.max",
            "v.list",
         };

        /// <summary>
        /// Expected type of each requested value, in the same order; the int and string casts in
        /// CameraInformationCompleted rely on it.
        /// </summary>
        Type[] cameraInfoParametersType = new Type[] { 
            typeof(string), 
            typeof(int), 
            typeof(int),
            typeof(int),
            typeof(int), 
            typeof(int),
            typeof(string),
        };

        public TiltControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called with each camera-information batch; each non-null entry is handled according to
        /// its index. Slider work goes through Dispatcher.Invoke, which runs it on the control's UI
        /// thread and waits for it.
        /// </summary>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraInfoIsChanged;
            object[] receiveCameraInfo = cameraInfo.GetLastCameraInformationArray(DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, cameraInfoParameters), cameraInfoParametersType, out cameraInfoIsChanged);
            // Deferred so the range is recomputed once, after the whole batch has been stored,
            // including v.list, which comes last in order.
            bool isNeedSetControlMinMaxValue = false;

            for (var i = 0; i < receiveCameraInfo.Length; i++)
            {
                if (receiveCameraInfo[i] == null)
                {
                    continue;
                }

                CameraInfoParameter parameter = (CameraInfoParameter)i;

                switch (parameter)
                {
                    case CameraInfoParameter.ControlRight:
                        isControlRight = ((string)receiveCameraInfo[i]).Contains("enabled");
                        Dispatcher.Invoke(new Action(() =>
                        {
                            SetControlEnable();
                        }));
                        break;

                    case CameraInfoParameter.Tilt:
                        // A tilt flagged Initial is ignored, leaving the stored tilt unchanged.
                        if (cameraInfoIsChanged[i] == CameraInformation.CameraOperator.Initial)
                        {
                            continue;
                        }
                        tilt = (int)receiveCameraInfo[i];
                        Dispatcher.Invoke(new Action(() =>
                        {
                            SetControlValue();
                        }));
                        break;

                    case CameraInfoParameter.TiltMin:
                        tiltMin = (int)receiveCameraInfo[i];
                        break;

                    case CameraInfoParameter.TiltMax:
                        tiltMax = (int)receiveCameraInfo[i];
                        break;

                    case CameraInfoParameter.ZoomLimitMin:
                        zoomLimitMin = (int)receiveCameraInfo[i];
                        isNeedSetControlMinMaxValue = true;
                        break;

                    case CameraInfoParameter.ZoomLimitMax:
                        zoomLimitMax = (int)receiveCameraInfo[i];
                        isNeedSetControlMinMaxValue = true;
                        break;

                    case CameraInfoParameter.VideoList:
                        // The first matching substring wins: a 1280x960 JPEG entry means
                        // MegaPixcel, otherwise 1280x720 means MobileH264, otherwise H264.
                        if (((string)receiveCameraInfo[i]).Contains("jpg:1280x960"))
                        {
                            videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.MegaPixcel;
                        }
                        else if (((string)receiveCameraInfo[i]).Contains("jpg:1280x720"))
                        {
                            videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.MobileH264;
                        }
                        else
                        {
                            videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.H264;
                        }
                        break;
                }
            }

            if (isNeedSetControlMinMaxValue)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    SetControlMinMaxValue();
                }));
            }
        }

        /// <summary>
        /// Applies the tilt the camera reports after a request; a null parameter or a ResultTilt of
        /// int.MinValue carries no tilt and is ignored.
        /// </summary>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            if (controlCameraParameter == null || controlCameraParameter.ResultTilt == int.MinValue)
            {
                return;
            }

            this.tilt = controlCameraParameter.ResultTilt;
            Dispatcher.Invoke(new Action(() =>
            {
                SetControlValue();
            }));
        }

        /// <summary>
        /// Enabled only when every value has arrived and control is permitted, so the slider cannot
        /// be moved before its value can be converted.
        /// </summary>
        private void SetControlEnable()
        {
            this.IsEnabled = IsFillDigitalTZ && isControlRight;
        }

        private void SetControlMinMaxValue()
        {
            if (!IsFillDigitalTZ)
            {
                return;
            }

            // Range is set before value because the slider coerces Value into [Minimum, Maximum].
            // Maximum 0 means crop top at Y 0. For example, a 1080 image with a crop height of 480
            // gives Minimum -600.
            this.Control_Slider_TiltControl.Maximum = 0;
            this.Control_Slider_TiltControl.Minimum = -(ReceiveImageHeight - GetCropHeight());
            // Tick, step and snap intervals all equal the vertical position unit, so mouse and
            // keyboard land on whole units.
            this.Control_Slider_TiltControl.TickFrequency = Control_Slider_TiltControl.LargeChange = Control_Slider_TiltControl.SmallChange = ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries);
            this.Control_Slider_TiltControl.IsSnapToTickEnabled = true;
            SetControlValue();
            SetControlEnable();
        }

        private void SetControlValue()
        {
            if (!IsFillDigitalTZ)
            {
                return;
            }

            // tilt becomes a crop top Y via TiltToY, is rounded and clamped by RoundY, then
            // negated for the slider.
            this.Control_Slider_TiltControl.Value = -RoundY(ValueConversionForDigitalPTZ.TiltToY(tilt, GetCropHeight(), zoomLimitMax, videoSeries));
        }

        private void Control_Slider_TiltControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsFillDigitalTZ)
            {
                return;
            }

            // The slider value is negated back to Y, rounded to a unit and clamped, re-negated,
            // and then sent.
            this.Control_Slider_TiltControl.Value = -RoundY(-(int)this.Control_Slider_TiltControl.Value);
            ControlCameraTilt();
        }

        private void Control_Slider_TiltControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab is left unhandled so focus can move; every other key is marked handled, so the
            // slider's own key handling does not run. Up adds one SmallChange, which lowers Y by
            // one unit.
            if (e.Key == Key.Tab)
            {
                return;
            }
            else if (e.Key == Key.Up)
            {
                this.Control_Slider_TiltControl.Value = -RoundY(-(int)(this.Control_Slider_TiltControl.Value + Control_Slider_TiltControl.SmallChange));
            }
            else if (e.Key == Key.Down)
            {
                this.Control_Slider_TiltControl.Value = -RoundY(-(int)(this.Control_Slider_TiltControl.Value - Control_Slider_TiltControl.SmallChange));
            }
            e.Handled = true;
        }

        private void Control_Slider_TiltControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Sending on key release means a held key moves the slider repeatedly but sends once.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                ControlCameraTilt();
            }
        }

        private void ControlCameraTilt()
        {
            if (ControlTilt == null || !IsFillDigitalTZ || !isControlRight)
            {
                return;
            }

            // YToTilt converts the negated slider value back to a tilt; the result is clamped to
            // [tiltMin, tiltMax] and sent as a string.
            ControlCameraParameter camParam = new ControlCameraParameter
            {
                Tilt = Math.Min(Math.Max(ValueConversionForDigitalPTZ.YToTilt(-(int)Control_Slider_TiltControl.Value, GetCropHeight(), zoomLimitMax, videoSeries), tiltMin), tiltMax).ToString(),
            };
            ControlTilt(camParam);
        }

        /// <summary>
        /// Rounds y to the nearest multiple of the vertical unit, ties going down, then clamps to
        /// [0, image height - crop height]. With a unit of 8 and y 13: 13/8*8 = 8, and 8+8-13 = 3
        /// &lt; 13-8 = 5, so 16 is returned; y 12 ties and stays 8. Returns int.MinValue before all
        /// values arrive.
        /// </summary>
        private int RoundY(int y)
        {
            if (IsFillDigitalTZ)
            {
                int roundedVertical = y / ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries) * ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries);
                if (roundedVertical + ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries) - y < y - roundedVertical)
                    roundedVertical += ValueConversionForDigitalPTZ.GetImagePositionUnitVertical(videoSeries);
                return Math.Min(Math.Max(
                roundedVertical,
                0),
                ReceiveImageHeight - GetCropHeight());
            }
            return int.MinValue;
        }

        /// <summary>
        /// Crop height derived from the crop width at zoomLimitMin: width divided by the width
        /// ratio, then multiplied by the height ratio, in integer arithmetic. A width of 640 with
        /// ratios 4 and 3 gives 640/4*3 = 480; any remainder of the division is dropped.
        /// </summary>
        public int GetCropHeight()
        {
            if (IsFillDigitalTZ)
            {
                return (ValueConversionForDigitalPTZ.ZoomToWidth(zoomLimitMin, zoomLimitMax, videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries)) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries);
            }
            else
            {
                return int.MinValue;
            }
        }
    }
}
