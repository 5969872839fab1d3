/*
 * Moves a digital pan-zoom crop horizontally with a slider whose value is a pixel position, from 0
 * up to the received image width minus the crop width. CameraInformationCompleted fills the pan
 * value, its limits, the zoom limits and the video-series type. Until all five numbers have
 * arrived, the slider stays disabled and ignores input. Camera values are converted to slider
 * positions with ValueConversionForDigitalPTZ. Mouse-up, or Left/Right key-up, converts the slider
 * back into a clamped pan value and sends it through the ControlPan delegate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;

using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Control;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Preset.FixCameraControl
{
    public partial class PanControl : UserControl
    {
        /// <summary>
        /// int.MinValue marks a value not yet received. All five must be present before the slider
        /// is configured, updated, enabled or able to send.
        /// </summary>
        private bool IsFillDigitalPZ
        {
            get { return (this.pan != int.MinValue && this.panMin != int.MinValue && this.panMax != int.MinValue && this.zoomLimitMin != int.MinValue && this.zoomLimitMax != int.MinValue); }
        }

        public delegate void ControlPanDelegate(ControlCameraParameter controlCameraParam);
        /// <summary>
        /// Assigned by the parent to its shared command routine; while it is unset, slider moves
        /// are not sent.
        /// </summary>
        public ControlPanDelegate ControlPan;

        private int pan = int.MinValue;
        private int panMin = int.MinValue;
        private int panMax = int.MinValue;
        private int zoomLimitMin = int.MinValue;
        private int zoomLimitMax = int.MinValue;

        private bool isControlRight;                                    //< カメラ操作権
        /// <summary>
        /// Static, so the last video list read by any PanControl instance sets the series for all
        /// of them. It selects the image width and the conversion units.
        /// </summary>
        private static ImageSizeForVBAdminTools.VideoSeriesType videoSeries; //< ビデオシリーズ種別

        /// <summary>
        /// 1920 for LowResolutionVBS and 1280 for every other series; the slider range is this
        /// width minus the crop width.
        /// </summary>
        private int ReceiveImageWidth
        {
            get
            {
                switch (videoSeries)
                {
                    case ImageSizeForVBAdminTools.VideoSeriesType.LowResolutionVBS:
                        return 1920;
                    default:
                        return 1280;
                }
            }
        }

        #region カメラインフォメーションパラメータ

        /// <summary>
        /// Members index the name, type and returned value arrays, so those three arrays must stay
        /// in this order.
        /// </summary>
        private enum CameraInfoParameter : int
        {
            ControlRight = 0,
            Pan,
            PanMin,
            PanMax,
            ZoomLimitMin,
            ZoomLimitMax,
            VideoList,
        }

        private string[] cameraInfoParameters = { "s.control", "w.{0}.pan", "w.{0}.pan.min", "w.{0}.pan.max", "w.{0}.zoom.limit.min", "w.{0}.zoom.limit.max", "v.list" };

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
            // before the lookup, while the type array is used as it stands. The index-based switch
            // below relies on positions staying the same.
            object[] valueObject = cameraInfo.GetLastCameraInformationArray(
                DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, this.cameraInfoParameters),
                this.cameraInfoParametersType,
                out cameraOperator);

            // Once either zoom limit has been read, the slider range is rebuilt after that entry
            // and after each later one. A video list read later in the same pass is therefore
            // taken into account.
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
                            // UI changes go through Dispatcher.Invoke, which runs them
                            // synchronously on the thread that owns this control.
                            this.Dispatcher.Invoke(delegate()
                            {
                                SetControlEnable();
                            });
                            break;
                        case CameraInfoParameter.Pan:
                            // A pan value whose operator is Gui is skipped, leaving the stored pan
                            // and the slider unchanged.
                            if (cameraOperator[i] == CameraInformation.CameraOperator.Gui)
                                break;
                            this.pan = (int)valueObject[i];
                            this.Dispatcher.Invoke(delegate()
                            {
                                SetControlValue();
                            });
                            break;
                        case CameraInfoParameter.PanMin:
                            // The pan limits are only stored. They clamp outgoing commands and,
                            // through IsFillDigitalPZ, gate the control.
                            this.panMin = (int)valueObject[i];
                            break;
                        case CameraInfoParameter.PanMax:
                            this.panMax = (int)valueObject[i];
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
                            // The list string is tested for "jpg:1280x960" first and
                            // "jpg:1280x720" second; anything else selects LowResolutionVBS.
                            if (((string)valueObject[i]).Contains("jpg:1280x960"))
                            {
                                videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.JPEG;
                            }
                            else if (((string)valueObject[i]).Contains("jpg:1280x720"))
                            {
                                videoSeries = ImageSizeForVBAdminTools.VideoSeriesType.MobileH264;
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
            // int.MinValue in ResultPan means the command reported no pan, and the slider is left
            // as it is.
            if (controlCameraParameter != null && controlCameraParameter.ResultPan != int.MinValue)
            {
                this.pan = controlCameraParameter.ResultPan;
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
        public PanControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コントロールの有効無効を設定する
        /// </summary>
        private void SetControlEnable()
        {
            // Needs both complete data and the control right, so losing either one disables the
            // whole control.
            this.IsEnabled = IsFillDigitalPZ && isControlRight;
        }

        /// <summary>
        /// コントロールの最大値、最小値を設定する
        /// </summary>
        private void SetControlMinMaxValue()
        {
            if (IsFillDigitalPZ)
            {
                // The range is 0 to the image width minus the crop width. For example, a 1280
                // image with a 320 crop width gives a slider from 0 to 960.
                this.Control_Slider_PanControl.Maximum = ReceiveImageWidth - ValueConversionForDigitalPTZ.ZoomToWidth(this.zoomLimitMin, this.zoomLimitMax, videoSeries);
                this.Control_Slider_PanControl.Minimum = 0;
                // Tick, large and small steps all equal the horizontal position unit, and snapping
                // keeps dragged values on that grid.
                this.Control_Slider_PanControl.TickFrequency = this.Control_Slider_PanControl.LargeChange = this.Control_Slider_PanControl.SmallChange = ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries);
                this.Control_Slider_PanControl.IsSnapToTickEnabled = true;

                // The stored pan is re-applied after the range changes, so it is converted with
                // the new crop width.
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
                this.Control_Slider_PanControl.Value = RoundX(ValueConversionForDigitalPTZ.PanToX(this.pan, GetCropWidth(), zoomLimitMax, videoSeries));
            }
        }

        /// <summary>
        /// パンスライダーマウスアップ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void Control_Slider_PanControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsFillDigitalPZ)
            {
                // The dragged value is rounded to the nearest whole number, snapped with RoundX
                // and written back before the command reads it.
                this.Control_Slider_PanControl.Value = RoundX((int)Math.Round(this.Control_Slider_PanControl.Value));
                this.ControlCameraPan();
            }
        }

        /// <summary>
        /// スライダーキーダウンイベント<BR/>
        /// 苦肉の策
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void Control_Slider_PanControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Left, Right and Tab reach the slider; every other key is swallowed here.
            if (e.Key != System.Windows.Input.Key.Left && e.Key != System.Windows.Input.Key.Right && e.Key != System.Windows.Input.Key.Tab)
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
        private void Control_Slider_PanControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The command is sent on key release, so there is one request per press however long
            // the key is held.
            if (e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Right)
            {
                this.ControlCameraPan();
            }
        }

        /// <summary>
        /// パンチルトコントロール呼出
        /// </summary>
        private void ControlCameraPan()
        {
            if (this.ControlPan != null && IsFillDigitalPZ && isControlRight)
            {
                // The slider position is converted back to a pan value with the current crop
                // width, clamped to panMin..panMax and sent as a string.
                ControlCameraParameter controlCameraParam = new ControlCameraParameter()
                {
                    Pan = Math.Min(Math.Max(ValueConversionForDigitalPTZ.XToPan((int)this.Control_Slider_PanControl.Value, GetCropWidth(), zoomLimitMax, videoSeries), this.panMin), this.panMax).ToString(),
                };
                this.ControlPan(controlCameraParam);
            }
        }

        /// <summary>
        /// 座標値を画面の拡大幅の整数値にする
        /// </summary>
        /// <param name="x">座標X</param>
        /// <returns>整数値</returns>
        private int RoundX(int x)
        {
            if (IsFillDigitalPZ)
            {
                // Rounds x to the nearest multiple of the horizontal unit, and exact halves go
                // down because the test is strict. With a unit of 8, x = 13 first gives 8; then 16
                // - 13 = 3 < 5, so the result is 16. For x = 12, 4 < 4 is false, so the result
                // stays 8. The result is then clamped to 0 through image width minus crop width.
                int value = (x / ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries)) * ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries);
                if (value + ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries) - x < x - value)
                {
                    value += ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries);
                }
                return Math.Min(Math.Max(value, 0), ReceiveImageWidth - GetCropWidth());
            }
            return int.MinValue;
        }

        /// <summary>
        /// 切り出し幅を取得する
        /// </summary>
        /// <returns>切り出し幅</returns>
        private int GetCropWidth()
        {
            if (IsFillDigitalPZ)
            {
                // Depends on both zoom limits and on the static video series, so it changes
                // whenever any of them is updated.
                return ValueConversionForDigitalPTZ.ZoomToWidth(this.zoomLimitMin, this.zoomLimitMax, videoSeries);
            }
            return int.MinValue;
        }
    }
}
