/*
 * Shows and sets the camera zoom with a slider ranging over zoomMin..zoomMax.
 * CameraInformationCompleted reads the control right, the current zoom and its limits. Each time a
 * limit arrives, the range, step and value are reapplied. The slider is enabled only once the
 * zoom, both limits and the control right are all present. Mouse-up, Up/Down key-up and the mouse
 * wheel send the new position through ControlCameraZoom. The wheel handler is public so that the
 * parent can forward wheel events from the video area.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

using Selnevel.Common.Control;
using Selnevel.Common.Tools;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.Preset.FixCameraControl
{
    public partial class ZoomControl : UserControl
    {
        public delegate void ControlZoomDelegate(ControlCameraParameter controlCameraParam);
        /// <summary>
        /// Assigned by the parent to its shared command routine.
        /// </summary>
        public ControlZoomDelegate ControlZoom;

        /// <summary>
        /// int.MinValue means not yet received. zoom, zoomMin and zoomMax must all be set before
        /// the slider is configured, updated or used to send.
        /// </summary>
        private int zoom = int.MinValue;
        private int zoomMin = int.MinValue;
        private int zoomMax = int.MinValue;

        private bool isControlRight;                                    //< カメラ操作権

        #region カメラインフォメーションパラメータ

        /// <summary>
        /// Positions index the name, type and returned value arrays.
        /// </summary>
        private enum CameraInfoParameter : int
        {
            ControlRight = 0,
            Zoom,
            ZoomMin,
            ZoomMax
        }

        private string[] cameraInfoParameters = { "s.control", "w.{0}.zoom", "w.{0}.zoom.min", "w.{0}.zoom.max" };

        private Type[] cameraInfoParametersType = {
                                                     typeof(string), 
                                                     typeof(int), 
                                                     typeof(int), 
                                                     typeof(int), 
                                                  };
        /// <summary>
        /// カメラインフォメーション取得終了
        /// </summary>
        /// <param name="cameraInfo">カメラインフォメーション</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOperator;
            // Unlike the pan and tilt controls, these names, "{0}" templates included, go straight
            // to the lookup without DigitaiPTZStreamParameter.
            object[] valueObject = cameraInfo.GetLastCameraInformationArray(
                           cameraInfoParameters,
                           cameraInfoParametersType,
                           out cameraOperator);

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
                        case CameraInfoParameter.Zoom:
                            // A zoom value whose operator is Gui is skipped, leaving the stored
                            // zoom and the slider unchanged.
                            if (cameraOperator[i] == CameraInformation.CameraOperator.Gui)
                                break;
                            this.zoom = (int)valueObject[i];
                            this.Dispatcher.Invoke(delegate()
                            {
                                SetControlValue(true);
                            });
                            break;
                        case CameraInfoParameter.ZoomMin:
                            // Each limit reapplies the range at once. The call does nothing until
                            // the zoom and both limits are present, so the order in which they
                            // arrive does not matter.
                            this.zoomMin = (int)valueObject[i];
                            this.Dispatcher.Invoke(delegate()
                            {
                                SetControlMinMaxValue();
                            });
                            break;
                        case CameraInfoParameter.ZoomMax:
                            this.zoomMax = (int)valueObject[i];
                            this.Dispatcher.Invoke(delegate()
                            {
                                SetControlMinMaxValue();
                            });
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// カメラ操作メソッドの終了
        /// </summary>
        /// <param name="controlCameraParameter">カメラ操作パラメータ</param>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            // int.MinValue in ResultZoom means no zoom was reported.
            if (controlCameraParameter != null && controlCameraParameter.ResultZoom != int.MinValue)
            {
                this.zoom = controlCameraParameter.ResultZoom;
                this.Dispatcher.Invoke(delegate()
                {
                    SetControlValue(true);
                });
            }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZoomControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コントロールの有効無効を設定する
        /// </summary>
        private void SetControlEnable()
        {
            // Repeats the completeness check used elsewhere in this class and adds the control
            // right.
            this.IsEnabled = this.zoom != int.MinValue && this.zoomMin != int.MinValue && this.zoomMax != int.MinValue && this.isControlRight;
        }

        /// <summary>
        /// コントロールの最大値、最小値を設定する
        /// </summary>
        private void SetControlMinMaxValue()
        {
            if (this.zoom != int.MinValue && this.zoomMin != int.MinValue && this.zoomMax != int.MinValue)
            {
                // The direction is reversed on purpose, so the slider runs from zoomMax at
                // one end to zoomMin at the other.
                this.Control_Slider_ZoomControl.Maximum = this.zoomMax;
                this.Control_Slider_ZoomControl.Minimum = this.zoomMin;
                this.Control_Slider_ZoomControl.IsDirectionReversed = true;
                // GetUnit supplies the tick, large and small step, and snapping holds dragged
                // values on that grid.
                this.Control_Slider_ZoomControl.TickFrequency = this.Control_Slider_ZoomControl.LargeChange = this.Control_Slider_ZoomControl.SmallChange = GetUnit();
                this.Control_Slider_ZoomControl.IsSnapToTickEnabled = true;

                SetControlValue(true);
                SetControlEnable();
            }
        }

        /// <summary>
        /// コントロールの値を設定する
        /// </summary>
        private void SetControlValue(bool isSetValue)
        {
            // Every caller here passes true, so the value is re-applied whenever the data is
            // complete.
            if (this.zoom != int.MinValue && this.zoomMin != int.MinValue && this.zoomMax != int.MinValue)
            {
                if (isSetValue)
                {
                    this.Control_Slider_ZoomControl.Value = RoundX(this.zoom);
                }
            }
        }

        /// <summary>
        /// ズームスライダーマウスアップ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void Control_Slider_ZoomControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Writes the raw slider value to the debug output before any rounding.
            System.Diagnostics.Debug.Print(this.Control_Slider_ZoomControl.Value.ToString());
            if (this.zoom != int.MinValue && this.zoomMin != int.MinValue && this.zoomMax != int.MinValue)
            {
                // The int cast truncates the value toward zero; RoundX is then applied before the
                // command is sent.
                this.Control_Slider_ZoomControl.Value = RoundX((int)this.Control_Slider_ZoomControl.Value);
                this.ControlCameraZoom();
            }
        }

        /// <summary>
        /// Called by the parent for wheel events over the video. The step is taken from the last
        /// known camera zoom, not from the slider's current position.
        /// </summary>
        public void Control_Slider_ZoomControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta gives +1; any other Delta, zero included, gives -1.
            int unit  = (e.Delta > 0) ? 1 : -1;
            
            if (this.zoom != int.MinValue && this.zoomMin != int.MinValue && this.zoomMax != int.MinValue)
            {
                // Positive wheel motion subtracts one unit. With a unit of 10 and a rounded zoom
                // of 500, a notch with positive Delta sets 490, and a negative one sets 510.
                this.Control_Slider_ZoomControl.Value = RoundX(this.zoom) - (GetUnit() * unit);
                this.ControlCameraZoom();
            }
        }

        /// <summary>
        /// スライダーキーダウンイベント<BR/>
        /// 苦肉の策
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void Control_Slider_ZoomControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Up, Down and Tab pass through to the slider.
            if (e.Key != System.Windows.Input.Key.Up
             && e.Key != System.Windows.Input.Key.Down
             && e.Key != System.Windows.Input.Key.Tab
           )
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
        private void Control_Slider_ZoomControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Sending on key release gives one request per press.
            if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
            {
                this.ControlCameraZoom();
            }
        }
    }
}
