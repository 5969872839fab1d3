/*
 * Lets a user recall one of four camera custom memory presets and open or close a separate
 * settings panel. A preset click disables the button panel, records the preset number and asks the
 * owner's ControlCamera delegate to send a recall command. The panel is enabled again only when
 * OperateDayNightCameraControlCompleted reports that same number. CameraInfomationCompleted reads
 * the "s.control" setting and enables or masks the buttons. The owner attaches both public
 * delegates and calls CloseCameraProcess when the camera closes; UI updates go through
 * Dispatcher.Invoke so these callbacks can come from a non-UI thread.
 */
using Selnevel.Common.NetWork.WVHttp;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Input;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// カスタムメモリー操作画面
    /// </summary>
    public partial class CustomMemoryControl : AdminControlBase
    {
        /// <summary>
        /// 管理画面の設定画面を開く、閉じる処理を実行することを管理クラスに知らせるためのデリゲード
        /// </summary>
        /// <param name="isOpen">設定画面の開閉状態</param>
        public delegate void OpenCloseCustomMemorySettingControlDelegate(bool isOpen, Point offset);

        /// <summary>
        /// 定義されたイベントの登録
        /// </summary>
        public OpenCloseCustomMemorySettingControlDelegate OpenCloseCustomMemorySettingControl;

        /// <summary>
        /// カメラ制御を行うことを管理クラスに知らせるためのデリゲート
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;

        /// <summary>
        /// 管理制御中か
        /// </summary>
        private bool isConnectedAdmin = false;

        /// <summary>
        /// 管理制御中か
        /// </summary>
        public bool IsConnectedAdmin
        {
            get
            {
                return this.isConnectedAdmin;
            }
            // The flag is stored first and then copied to the settings toggle on the UI thread, so
            // while it is false the settings panel cannot be opened from this control.
            set
            {
                this.isConnectedAdmin = value;
                this.Dispatcher.Invoke(() =>
                {
                    Control_ToggleButton_CustomMemorySettingButton.IsEnabled = this.isConnectedAdmin;
                });
            }
        }

        /// <summary>
        /// 実行中のカスタムメモリーナンバー
        /// </summary>
        private int runCustomMemoryNo = int.MinValue;

        /// <summary>
        /// カメラ設定取得項目
        /// </summary>
        private string[] cameraInfoParameters = { "s.control" };

        /// <summary>
        /// カメラ設定取得項目の型
        /// </summary>
        private Type[] cameraInfoParametersType = { typeof(string) };

        /// <summary>
        /// カメラ設定取得項目
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// The value is used as an index into cameraInfoParameters and
            /// cameraInfoParametersType, so all three must keep the same order; index 0 is
            /// "s.control".
            /// </summary>
            ControlRight = 0
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CustomMemoryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// カメラクローズ用
        /// </summary>
        public void CloseCameraProcess()
        {
            // Clearing the running number means a late completion for an earlier recall no longer
            // matches, so it cannot re-enable the buttons; the IsConnectedAdmin setter also
            // disables the settings toggle.
            this.Control_StackPanel_CustomControlCorrectionButtons.IsEnabled = false;
            this.runCustomMemoryNo = int.MinValue;
            this.IsConnectedAdmin = false;
        }

        #region カメラ設定内容取得

        /// <summary>
        /// カメラ設定内容情報取得完了用
        /// </summary>
        /// <param name="info">カメラ設定情報</param>
        public void CameraInfomationCompleted(CameraInformation info)
        {
            // 最新のカメラ情報を取得
            var lastCameraInfoArray = info.GetLastCameraInformationArray(this.cameraInfoParameters, this.cameraInfoParametersType, out CameraInformation.CameraOperator[] infoCameraOperators);

            // Each index i of the returned array is treated as CameraInfoParameter i; null entries
            // are skipped, which leaves the current button state unchanged.
            for (int i = 0; i < lastCameraInfoArray.Length; i++)
            {
                if (lastCameraInfoArray[i] != null)
                {
                    switch ((CameraInfoParameter)i)
                    {
                        case CameraInfoParameter.ControlRight:
                            // A plain substring test: any value containing "enabled" grants
                            // control and any other string removes it.
                            var isControlRight = ((string)lastCameraInfoArray[i]).Contains("enabled");
                            this.Dispatcher.Invoke(() =>
                            {
                                //操作権限がない場合にはカスタムメモリーボタンを選択不可にする
                                Control_StackPanel_CustomControlCorrectionButtons.IsEnabled = isControlRight;
                                // Without control rights the rectangle covers the buttons, and a
                                // click on it goes to Control_Rectangle_PreviewMouseLeftButtonUp.
                                if (isControlRight == false)
                                {
                                    //黒塗りして見えなくする
                                    Control_Rectangle_CustomControlCorrectionButtons.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    Control_Rectangle_CustomControlCorrectionButtons.Visibility = Visibility.Collapsed;
                                }

                            });
                            break;
                    }
                }
            }
        }

        #endregion

        #region カメラ制御用

        /// <summary>
        /// カメラ制御用監視機能 カメラ送信完了通知
        /// </summary>
        /// <param name="param"></param>
        public void OperateDayNightCameraControlCompleted(OperateDayNightCameraControlParameter param)
        {
            // Only the completion for the recall in flight re-enables the buttons: after pressing
            // button 3, ParamNum 3 enables them, but ParamNum 2 leaves them disabled until
            // something else, such as CameraInfomationCompleted, enables them.
            if (this.runCustomMemoryNo == param.ParamNum)
            {
                this.Dispatcher.Invoke(() =>
                {
                    Control_StackPanel_CustomControlCorrectionButtons.IsEnabled = true;
                });
            }
            // Reset whether or not the numbers matched, so a second completion for the same recall
            // has no effect.
            this.runCustomMemoryNo = int.MinValue;
        }

        #endregion

        #region ボタンクリック

        /// <summary>
        /// カスタムメモリー番号指定を開く
        /// </summary>
        private void Control_ToggleButton_CustomMemorySettingButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.OpenCloseCustomMemorySettingControl != null)
            {
                // Passes the toggle state and the last stored click point, which is (-1, -1) until
                // the preview mouse-up handler has run once.
                this.OpenCloseCustomMemorySettingControl(this.Control_ToggleButton_CustomMemorySettingButton.IsChecked.Value, this.clickPoint);
            }
        }


        //クリック座標を保存する
        Point clickPoint = new Point() { X = -1, Y = -1 };
        private void Control_ToggleButton_CustomMemorySettingButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to the MainPage that is the main window's content; if
            // the content is not a MainPage, the previously stored point is kept.
            if (System.Windows.Application.Current is App app &&
                app.MainWindow is Window window &&
                window.Content is MainPage mainPage)
            {
                //クリック座標を保存する
                this.clickPoint = e.GetPosition(mainPage);
            }
        }

        /// <summary>
        /// カスタムメモリー補正ボタン
        /// </summary>
        private void Control_Button_CustomControlCorectionButton_Click(object sender, RoutedEventArgs e)
        {
            // Button n maps to preset n, so presets 1 to 4 are the only numbers that reach
            // DoControlCamera.
            var customMemoryNo = int.MinValue;

            //カスタムメモリーボタン1押下
            if (this.Control_Button_CustomControlCorectionButton1 == (Button)sender)
            {
                customMemoryNo = 1;
            }
            else if (this.Control_Button_CustomControlCorectionButton2 == (Button)sender)
            {
                customMemoryNo = 2;
            }
            else if (this.Control_Button_CustomControlCorectionButton3 == (Button)sender)
            {
                customMemoryNo = 3;
            }
            else if (this.Control_Button_CustomControlCorectionButton4 == (Button)sender)
            {
                customMemoryNo = 4;
            }
            else
            {
                // A sender that is none of the four buttons sends nothing and leaves the panel
                // enabled.
                return;
            }

            this.DoControlCamera(customMemoryNo);
        }

        /// <summary>
        /// カメラ制御実行
        /// </summary>
        /// <param name="customMemoryNo">カスタムメモリーナンバー</param>
        private void DoControlCamera(int customMemoryNo)
        {
            var setParameter = new OperateDayNightCameraControlParameter();
            setParameter.Command = OperateDayNightCameraControlParameter.CommandList.recall;
            setParameter.ParamNum = customMemoryNo;

            // Disabling the panel before sending keeps a second preset from being started until
            // the matching completion arrives.
            this.Dispatcher.Invoke(() =>
            {
                //カスタムメモリーボタンを排他処理する
                Control_StackPanel_CustomControlCorrectionButtons.IsEnabled = false;
            });

            if (this.ControlCamera != null)
            {
                // The running number is recorded only when a handler is attached, and before the
                // command is sent, so a completion that arrives during the call still matches it.
                // With no handler the buttons stay disabled, because no completion can match the
                // sentinel.
                this.runCustomMemoryNo = customMemoryNo;
                this.ControlCamera(false, setParameter);
            }
        }

        /// <summary>
        /// 調整してください非表示ボタン
        /// </summary>
        private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The mask rectangle only forwards a call with a null parameter; it changes no button
            // state here, and what the owner does with it depends on its handler.
            if (this.ControlCamera != null)
            {
                this.ControlCamera(false, null);
            }
        }

        #endregion
    }
}
