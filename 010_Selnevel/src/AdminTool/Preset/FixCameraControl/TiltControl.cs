/*
 * Drives the camera's tilt through a slider that works directly in camera tilt units, from tiltMin
 * to tiltMax in steps of 50. CameraInformationCompleted stores the tilt, its limits, the zoom
 * limits and the video-series type. The slider is configured only once all five numbers are
 * present, and it is enabled only while the control right is also held. Incoming tilt values and
 * released slider positions are rounded up to a multiple of 50 and clamped. Mouse-up, or Up/Down
 * key-up, sends the result through the ControlTilt delegate.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System;

using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Preset.FixCameraControl
{
    public partial class TiltControl : UserControl
    {
        /// <summary>
        /// int.MinValue means not yet received. In this class the zoom limits take part only in
        /// this check; the tilt slider itself does not use them.
        /// </summary>
        private bool IsFillDigitalPZ
        {
            get { return (this.tilt != int.MinValue && this.tiltMin != int.MinValue && this.tiltMax != int.MinValue && this.zoomLimitMin != int.MinValue && this.zoomLimitMax != int.MinValue); }
        }

        public delegate void ControlTiltDelegate(ControlCameraParameter controlCameraParam);
        /// <summary>
        /// Set by the parent to its shared command routine; tilt changes are not sent while it is
        /// null.
        /// </summary>
        public ControlTiltDelegate ControlTilt;

        private int tilt = int.MinValue;
        private int tiltMin = int.MinValue;
        private int tiltMax = int.MinValue;
        private int zoomLimitMin = int.MinValue;
        private int zoomLimitMax = int.MinValue;

        private bool isControlRight;                                    //< カメラ操作権
        /// <summary>
        /// Static, and so shared by every TiltControl instance; it is assigned from the video list
        /// below.
        /// </summary>
        private static ImageSizeForVBAdminTools.VideoSeriesType videoSeries; //< ビデオシリーズ

        #region カメラインフォメーションパラメータ

        /// <summary>
        /// Positions must match cameraInfoParameters, cameraInfoParametersType and the returned
        /// value array.
        /// </summary>
        private enum CameraInfoParameter : int
        {
            ControlRight = 0,
            Tilt,
            TiltMin,
            TiltMax,
            ZoomLimitMin,
            ZoomLimitMax,
            VideoList,
        }

        private string[] cameraInfoParameters = { "s.control", "w.{0}.tilt", "w.{0}.tilt.min", "w.{0}.tilt.max", "w.{0}.zoom.limit.min", "w.{0}.zoom.limit.max", "v.list" };

        private Type[] cameraInfoParametersType = {
                                                     typeof(string), 
                                                     typeof(int), 
                                                     typeof(int), 
                                                     typeof(int), 
                                                     typeof(int), 
                                                     typeof(int), 
                                                     typeof(string), 
                                                  };
        /// <summary>
        /// カメラインフォメーション取得終了
        /// </summary>
        /// <param name="cameraInfo">カメラインフォメーション</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOperator;
            // The "{0}" names pass through DigitaiPTZStreamParameter.GetCameraInfoParameterList
            // before the lookup. The index-based switch relies on the result keeping the same
            // positions.
            object[] valueObject = cameraInfo.GetLastCameraInformationArray(
                DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, this.cameraInfoParameters),
                this.cameraInfoParametersType,
                out cameraOperator);

            // Set once either zoom limit is read. From then on the range is rebuilt after every
            // remaining entry, including the video list.
            bool isUpdateMinMax = false;
            // 値を設定
            for (int i = 0; i < valueObject.Length; i++)
            {
                if (valueObject[i] != null)
                {
                    CameraInfoParameter parameter = (CameraInfoParameter)i;

                    switch (parameter)
                    {
                        case CameraInfoParameter.ControlRight:
                            this.isControlRight = ((string)valueObject[i]).Contains("enabled");
                            this.Dispatcher.Invoke(delegate()
                            {
                                SetControlEnable();
                            });
                            break;
                        case CameraInfoParameter.Tilt:
                            // Tilt values whose operator is Gui are skipped, so the stored tilt
                            // and the slider stay unchanged.
                            if (cameraOperator[i] == CameraInformation.CameraOperator.Gui)
                                break;
                            this.tilt = (int)valueObject[i];
                            this.Dispatcher.Invoke(delegate()
                            {
                                SetControlValue();
                            });
                            break;
                        case CameraInfoParameter.TiltMin:
                            this.tiltMin = (int)valueObject[i];
                            break;
                        case CameraInfoParameter.TiltMax:
                            this.tiltMax = (int)valueObject[i];
                            break;
                        case CameraInfoParameter.ZoomLimitMin:
                            this.zoomLimitMin = (int)valueObject[i];
                            isUpdateMinMax = true;
                            break;
                        case CameraInfoParameter.ZoomLimitMax:
                            this.zoomLimitMax = (int)valueObject[i];
                            isUpdateMinMax = true;
                            break;
                        default:
                            // Checked in order: "jpg:1280x960" gives JPEG, "jpg:1280x720" gives
                            // H264, and anything else gives LowResolutionVBS.
                            if (((string)valueObject[i]).Contains("jpg:1280x960"))
                            {
                                videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.JPEG;
                            }
                            else if (((string)valueObject[i]).Contains("jpg:1280x720"))
                            {
                                videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.H264;
                            }
                            else
                            {
                                videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.LowResolutionVBS;
                            }
                            break;
                    }
                }
                if (isUpdateMinMax)
                {
                    this.Dispatcher.Invoke(delegate()
                    {
                        SetControlMinMaxValue();
                    });
                }
            }
        }

        /// <summary>
        /// カメラ操作メソッドの終了
        /// </summary>
        /// <param name="controlCameraParameter">カメラ操作パラメータ</param>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            // int.MinValue in ResultTilt means no tilt was reported, so the slider is left as it
            // is.
            if (controlCameraParameter != null && controlCameraParameter.ResultTilt != int.MinValue)
            {
                this.tilt = controlCameraParameter.ResultTilt;
                this.Dispatcher.Invoke(delegate()
                {
                    SetControlValue();
                });
            }
        }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TiltControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// コントロールの有効無効を設定する
        /// </summary>
        private void SetControlEnable()
        {
            // Needs both complete data and the control right.
            this.IsEnabled = IsFillDigitalPZ && isControlRight;
        }

        /// <summary>
        /// コントロールの最大値、最小値を設定する
        /// </summary>
        private void SetControlMinMaxValue()
        {
            if (IsFillDigitalPZ)
            {
                // Unlike the pan slider, this range is the raw tilt limits and the step is a fixed
                // 50. Snapping keeps dragged values on that grid.
                this.Control_Slider_TiltControl.Maximum = this.tiltMax;
                this.Control_Slider_TiltControl.Minimum = this.tiltMin;
                this.Control_Slider_TiltControl.TickFrequency = this.Control_Slider_TiltControl.LargeChange = this.Control_Slider_TiltControl.SmallChange = 50;
                this.Control_Slider_TiltControl.IsSnapToTickEnabled = true;

                // Re-applies the stored tilt so that it is rounded and clamped against the new
                // limits.
                SetControlValue();
                SetControlEnable();
            }
        }

        /// <summary>
        /// コントロールの値を設定する
        /// </summary>
        private void SetControlValue()
        {
            if (IsFillDigitalPZ)
            {
                this.Control_Slider_TiltControl.Value = RoundTiltPanSlider(this.tilt);
            }
        }

        private int RoundTiltPanSlider(int val)
        {
            if (IsFillDigitalPZ)
            {
                // The value is rounded up to the next multiple of 50 unless it is already a
                // multiple. For example, 100 stays 100 and 49 becomes 50. The result
                // is then clamped to tiltMin to tiltMax.
                int value = (int)Math.Ceiling(val / 50.0) * 50;
                return Math.Min(Math.Max(value, tiltMin), tiltMax);
            }
            return int.MinValue;
        }

        /// <summary>
        /// チルトスライダーマウスアップ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void Control_Slider_TiltControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsFillDigitalPZ)
            {
                // The slider value is first rounded to the nearest integer, then rounded up to a
                // multiple of 50 and clamped. For example, 1201.4 becomes 1201 and then 1250.
                this.Control_Slider_TiltControl.Value = RoundTiltPanSlider((int)Math.Round(this.Control_Slider_TiltControl.Value));
                this.ControlCameraTilt();
            }
        }

        /// <summary>
        /// スライダーキーダウンイベント<BR/>
        /// 苦肉の策
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void Control_Slider_TiltControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Up, Down and Tab get through to the slider; every other key is swallowed.
            if (e.Key != System.Windows.Input.Key.Up && e.Key != System.Windows.Input.Key.Down && e.Key != System.Windows.Input.Key.Tab)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// スライダーキーアップイベント<BR/>
        /// 苦肉の策
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void Control_Slider_TiltControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Sending on key release gives one request per press.
            if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
            {
                this.ControlCameraTilt();
            }
        }

        /// <summary>
        /// パンチルトコントロール呼出
        /// </summary>
        private void ControlCameraTilt()
        {
            if (this.ControlTilt != null && IsFillDigitalPZ && isControlRight)
            {
                // The slider value is clamped to tiltMin..tiltMax, rounded up to a multiple of 50
                // and clamped again, then sent as a string. With limits of -1000..2000, a value of
                // 1234 is sent as 1250.
                ControlCameraParameter controlCameraParam = new ControlCameraParameter()
                {
                    Tilt = RoundTiltPanSlider((int)(Math.Min(Math.Max((int)this.Control_Slider_TiltControl.Value, this.tiltMin), this.tiltMax))).ToString()
                };

                this.ControlTilt(controlCameraParam);
            }
        }
    }
}
