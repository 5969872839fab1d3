/*
 * Drives a button that starts and stops recording to the camera's SD card.
 * CameraInformationCompleted reads the control right, SD mount state and recording state from
 * camera information. It keeps the first two as flags and shows the third through the button
 * style. The button is enabled only with control right and a mounted card, and a clickable overlay
 * covers it while control right is missing. Clicks are sent through the ControlCamera delegate,
 * which CloseCameraProcess clears along with all other state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.AdminTool.AdminViewer.Network.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// SDカード記録をコントロールする機能を持つユーザーコントロールクラス
    /// </summary>
    public partial class SDCardRecControl : UserControl
    {
        /// <summary>
        /// Set by the owner; clicks do nothing while it is null.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;
        /// <summary>
        /// カメラアイコンを取得する CameraInformation のパラメータ名
        /// </summary>
        private string[] cameraInfoParameters = { 
                                                    "s.control"
                                                  , "f.sd"
                                                  , "e.1"
                                                };

        /// <summary>
        /// カメラアイコンを取得する CameraInformation のパラメータの型
        /// </summary>
        private Type[] cameraInfoParametersType = { 
                                                      typeof(System.String)
                                                    , typeof(System.Int32)      // 0:Unmount 1:Mount 2:Inspect
                                                    , typeof(System.Int32)      // 0:Off 1:On
                                                  };
        /// <summary>
        /// CameraInformation で使用するパラメータ名の列挙体
        /// </summary>
        /// <remarks>
        /// cameraInfoParameters および cameraInfoParametersType の順番に対応
        /// </remarks>
        private enum CameraInfoParameter { 
            /// <summary>
            /// Each value is the index of the matching entry in cameraInfoParameters,
            /// cameraInfoParametersType and the returned values array.
            /// </summary>
            ControlRight = 0
            ,SD = 1
            ,SDCardRecordState = 2
        };

        /// <summary>
        /// Index into RECORD_STATE_STYLE; the camera's recording value maps to On for any non-zero
        /// value.
        /// </summary>
        private enum RecordState { 
            Off = 0
            ,On = 1
        }

        /// <summary>
        /// 録画状態のスタイル
        /// </summary>
        private static System.Collections.ObjectModel.ReadOnlyCollection<Style> RECORD_STATE_STYLE;

        private bool isControlRight;
        private bool isMountSDCard;

        public SDCardRecControl()
        {
            InitializeComponent();

            // Static field assigned from this instance's resources, with the Off style first and
            // the On style second to match RecordState.
            RECORD_STATE_STYLE = Array.AsReadOnly(new Style[] {
                                                   (Style) this.FindResource("StopRecToSDButton"),       // Off
                                                   (Style) this.FindResource("StartRecToSDButton")                   // On
                                               });
        }

        /// <summary>
        /// カメラ情報を遷移する
        /// </summary>
        public void CloseCameraProcess()
        {
            ControlCamera = null;
            this.isControlRight = false;
            this.isMountSDCard = false;
            // Shows the not-recording style; with both flags false, the button is disabled and the
            // overlay is visible.
            Control_Button_SDCardRec.Style = RECORD_STATE_STYLE[(int)RecordState.Off];
            SetControlEnable();
        }

        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOp = null;
            // CameraInformation から取得した値
            object[] values = cameraInfo.GetLastCameraInformationArray(this.cameraInfoParameters, this.cameraInfoParametersType, out cameraOp);

            // Null entries are skipped, leaving that state as it was.
            for (int i = 0; i < values.Length; i++)
            {
                if(values[i] != null)
                {
                    switch (((CameraInfoParameter)i))
                    {
                        // 操作権限
                        case CameraInfoParameter.ControlRight:
                            // Control right counts as held when the returned text contains
                            // "enabled".
                            this.isControlRight = ((string)values[i]).Contains("enabled");
                            this.Dispatcher.Invoke(delegate()
                            {
                                SetControlEnable();
                            });
                            break;

                        // SDカード
                        case CameraInfoParameter.SD:
                            // Any non-zero mount state counts as mounted.
                            this.isMountSDCard = ((int)values[i] != 0);
                            this.Dispatcher.Invoke(delegate()
                            {
                                SetControlEnable();
                            });
                            break;

                        // SDカード記録状態
                        case CameraInfoParameter.SDCardRecordState:
                            this.Dispatcher.Invoke(delegate() {
                                // Dispatcher.Invoke runs synchronously, so values[i] still reads
                                // this iteration's entry; any non-zero state shows the On style.
                                Control_Button_SDCardRec.Style = RECORD_STATE_STYLE[(int)((int)values[i] == (int)RecordState.Off ? RecordState.Off : RecordState.On)];
                            });
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// ボタンの状態を決定する
        /// </summary>
        private void SetControlEnable()
        {
            // The overlay hides only when control right is held, so it intercepts clicks
            // otherwise.
            Control_Button_SDCardRec.IsEnabled = (this.isControlRight && this.isMountSDCard);
            Control_Rectangle_SDCardRec.Visibility = (this.isControlRight ? Visibility.Collapsed : Visibility.Visible);
        }

        private void Control_Button_SDCardRec_Click(object sender, RoutedEventArgs e)
        {
            if (ControlCamera != null && this.isControlRight)
            {
                // Requests the opposite of what the style shows: the Off style sends on, and any
                // other style sends off.
                RecordVideoSDCardParameter sdCardRecParam =
                    new RecordVideoSDCardParameter
                    {
                        SDCardRecManual = (Control_Button_SDCardRec.Style == RECORD_STATE_STYLE[(int)RecordState.Off] ? RecordVideoSDCardParameter.OnOff.on :
                                                                                                                                                                                    RecordVideoSDCardParameter.OnOff.off)
                    };
                ControlCamera.Invoke(false, sdCardRecParam);
            }
        }

        private void Control_Rectangle_SDCardRec_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ControlCamera != null)
            {
                // The overlay is shown only without control right; clicking it passes null
                // parameters instead of a recording request.
                ControlCamera.Invoke(false, null);
            }
        }
    }
}
