/*
 * Drives a slider whose value is the width in pixels of the cropped image window, converted to and
 * from the camera's zoom. CameraInformationCompleted stores incoming values in fields that start
 * at int.MinValue. On the UI thread it updates enablement, sets the slider range when zoomLimitMax
 * arrives, and moves the slider when a zoom value arrives. Mouse release, arrow-key release and
 * the mouse wheel all reach ControlCameraZoom, which builds the ControlCameraParameter. Wheel
 * input waits on a 400 ms timer so only the settled value is sent. ControlCameraCompleted copies
 * the camera's resulting zoom back into the slider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Preset.FixCameraControl
{
    public partial class ZoomControl : UserControl
    {
        /// <summary>
        /// Callback type for zoom requests; ControlCameraZoom sends nothing while ControlZoom is
        /// null.
        /// </summary>
        public delegate void ControlZoomDelegate(ControlCameraParameter controlCameraParam);
        public ControlZoomDelegate ControlZoom;

        /// <summary>
        /// True only when the s.control string contains "enabled".
        /// </summary>
        bool isControlRight;
        /// <summary>
        /// All four zoom fields must be received before the slider is set, enabled or converted.
        /// </summary>
        private bool IsFillDigitalZoom
        {
            get
            {
                return zoom != int.MinValue &&
                       zoomMin != int.MinValue &&
                       zoomMax != int.MinValue &&
                       zoomLimitMax != int.MinValue;
            }
        }

        /// <summary>
        /// Static, so shared by all ZoomControl instances and separate from TiltControl's field of
        /// the same name.
        /// </summary>
        private static ImageSizeForVBAdminTools.VideoSeriesType videoSeries;

        int zoom = int.MinValue;
        int zoomMin = int.MinValue;
        int zoomMax = int.MinValue;
        int zoomLimitMax = int.MinValue;

        /// <summary>
        /// Ordinals must match the order of cameraInfoParameters and cameraInfoParametersType,
        /// since array indexes are cast directly to this enum.
        /// </summary>
        enum CameraInfoParameter
        {
            ControlRight,
            Zoom,
            ZoomMin,
            ZoomMax,
            ZoomLimitMax,
            VideoList,
        }

        string[] cameraInfoParameters = new string[] { 
                "s.control", 
                "w.{0}.zoom", 
                "w.{0}.zoom.min",
                "w.{0}.zoom.max", 
                "w.{0}.zoom.limit.max",
                "v.list",
             };

        Type[] cameraInfoParametersType = new Type[] { 
            typeof(string), 
            typeof(int), 
            typeof(int),
            typeof(int), 
            typeof(int),
            typeof(string),
        };

        /// <summary>
        /// Delay timer for the mouse wheel: each notch restarts it, so ControlCameraZoom runs only
        /// after 400 ms without a further notch.
        /// </summary>
        DispatcherTimer checkZoomTimer = new DispatcherTimer();
        public ZoomControl()
        {
            InitializeComponent();

            checkZoomTimer.Interval = TimeSpan.FromMilliseconds(400);
            checkZoomTimer.Tick += ControlCameraZoom;
        }

        /// <summary>
        /// Handles each non-null entry of the batch by its index; UI updates go through
        /// Dispatcher.Invoke, which runs them on the control's thread and waits.
        /// </summary>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraInfoIsChanged;
            object[] receiveCameraInfo = cameraInfo.GetLastCameraInformationArray(DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, cameraInfoParameters), cameraInfoParametersType, out cameraInfoIsChanged);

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

                    case CameraInfoParameter.Zoom:
                        // A zoom flagged Initial is ignored, leaving the stored zoom unchanged.
                        if (cameraInfoIsChanged[i] == CameraInformation.CameraOperator.Initial)
                        {
                            continue;
                        }
                        zoom = (int)receiveCameraInfo[i];
                        Dispatcher.Invoke(new Action(() =>
                        {
                            SetControlValue();
                        }));
                        break;

                    case CameraInfoParameter.ZoomMin:
                        zoomMin = (int)receiveCameraInfo[i];
                        break;

                    case CameraInfoParameter.ZoomMax:
                        zoomMax = (int)receiveCameraInfo[i];
                        break;

                    case CameraInfoParameter.ZoomLimitMax:
                        zoomLimitMax = (int)receiveCameraInfo[i];
                        // The range is rebuilt as soon as zoomLimitMax is stored; v.list is
                        // handled after this entry, so the series used is the one stored before
                        // this point.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            SetControlMinMaxValue();
                        }));
                        break;

                    case CameraInfoParameter.VideoList:
                        // A 1280x960 JPEG entry selects MegaPixcel, otherwise 1280x720 selects
                        // MobileH264, otherwise H264.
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
        }

        /// <summary>
        /// A null parameter or a ResultZoom of int.MinValue carries no zoom and is ignored.
        /// </summary>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            if (controlCameraParameter == null || controlCameraParameter.ResultZoom == int.MinValue)
            {
                return;
            }

            this.zoom = controlCameraParameter.ResultZoom;
            Dispatcher.Invoke(new Action(() =>
            {
                SetControlValue();
            }));
        }

        private void SetControlEnable()
        {
            this.IsEnabled = IsFillDigitalZoom && isControlRight;
        }

        private void SetControlMinMaxValue()
        {
            if (!IsFillDigitalZoom)
            {
                return;
            }

            // The range spans the minimum to maximum crop widths for the series and is set before
            // SetControlValue, because the slider coerces Value into its range; one step and tick
            // equal one crop-width unit.
            this.Control_Slider_ZoomControl.Maximum = (int)ValueConversionForDigitalPTZ.GetMaxCropImageSize(videoSeries).Width;
            this.Control_Slider_ZoomControl.Minimum = (int)ValueConversionForDigitalPTZ.GetMinCropImageSize(videoSeries).Width;
            this.Control_Slider_ZoomControl.TickFrequency = Control_Slider_ZoomControl.LargeChange = Control_Slider_ZoomControl.SmallChange = ValueConversionForDigitalPTZ.GetCropImageUnitWidth(videoSeries);
            this.Control_Slider_ZoomControl.IsSnapToTickEnabled = true;
            SetControlValue();
            SetControlEnable();
        }

        private void SetControlValue()
        {
            if (!IsFillDigitalZoom)
            {
                return;
            }

            // The stored zoom is shown as its crop width via ZoomToWidth.
            this.Control_Slider_ZoomControl.Value = ValueConversionForDigitalPTZ.ZoomToWidth(zoom, zoomLimitMax, videoSeries);
        }

        private void Control_Slider_ZoomControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Rounds the dragged width with RoundWidth before sending; ControlCameraZoom performs
            // the readiness checks.
            this.Control_Slider_ZoomControl.Value = ValueConversionForDigitalPTZ.RoundWidth((int)this.Control_Slider_ZoomControl.Value, videoSeries);
            ControlCameraZoom(null, null);
        }

        private void Control_Slider_ZoomControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab passes through for focus movement; all other keys are handled here. Up subtracts
            // one SmallChange and Down adds one; Left, Right and other keys leave the value
            // unchanged.
            if (e.Key == Key.Tab)
            {
                return;
            }
            else if (e.Key == Key.Up)
            {
                this.Control_Slider_ZoomControl.Value -= Control_Slider_ZoomControl.SmallChange;
            }
            else if (e.Key == Key.Down)
            {
                this.Control_Slider_ZoomControl.Value += Control_Slider_ZoomControl.SmallChange;
            }
            e.Handled = true;
        }

        private void Control_Slider_ZoomControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Sends on release of any arrow key, so Left and Right resend the current width.
            if (e.Key == Key.Up ||
                e.Key == Key.Left ||
                e.Key == Key.Down ||
                e.Key == Key.Right)
            {
                ControlCameraZoom(null, null);
            }
        }

        /// <summary>
        /// Each notch moves one crop-width unit whatever the delta size: a delta of 120 subtracts
        /// one unit and -120 adds one, clamped to the slider range. Restarting the timer defers the
        /// request until the wheel has rested for 400 ms.
        /// </summary>
        public void Control_Slider_ZoomControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Control_Slider_ZoomControl.IsEnabled && IsFillDigitalZoom)
            {
                double newValue = Control_Slider_ZoomControl.Value - (Math.Sign(e.Delta) * ValueConversionForDigitalPTZ.GetCropImageUnitWidth(videoSeries));
                if (Control_Slider_ZoomControl.Minimum > newValue)
                {
                    Control_Slider_ZoomControl.Value = Control_Slider_ZoomControl.Minimum;
                }
                else if (Control_Slider_ZoomControl.Maximum < newValue)
                {
                    Control_Slider_ZoomControl.Value = Control_Slider_ZoomControl.Maximum;
                }
                else
                {
                    Control_Slider_ZoomControl.Value = newValue;
                }
                checkZoomTimer.Stop();
                checkZoomTimer.Start();
            }
        }

        private void ControlCameraZoom(object sender, EventArgs e)
        {
            // Cancels any pending wheel tick, so a direct send from mouse or key release replaces
            // it and each tick sends at most once.
            checkZoomTimer.Stop();

            if (ControlZoom == null ||
                !IsFillDigitalZoom ||
                !isControlRight)
            {
                return;
            }

            ControlCameraParameter camParam = new ControlCameraParameter();
            // WidthToZoom turns the slider width back into a zoom, which is clamped to [zoomMin,
            // zoomMax] and sent as text.
            camParam.Zoom = Math.Min(Math.Max(
                ValueConversionForDigitalPTZ.WidthToZoom((int)this.Control_Slider_ZoomControl.Value,
                                                         zoomLimitMax,
                                                         videoSeries),
                zoomMin), zoomMax).ToString();
            ControlZoom(camParam);
        }
    }
}
