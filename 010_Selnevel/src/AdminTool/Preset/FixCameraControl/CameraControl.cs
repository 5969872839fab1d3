/*
 * Hosts the pan, tilt, zoom and backlight-revision child controls and a floating admin-settings
 * window, and funnels every camera command they raise through ControlCamera. ControlCamera passes
 * a command on to the owner's CtrlCamera delegate only while this control holds the camera control
 * right. Results flow the other way: the owner calls CameraInformationCompleted and
 * ControlCameraCompleted, which refresh this control's own flags and then forward the same object
 * to the children. It also swaps the video area between 480x270 and 960x540 and, through a
 * one-shot dispatcher timer, recomputes where the admin window opens so that it follows the
 * resized layout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Primitives = System.Windows.Controls.Primitives;

using Selnevel.Common;
using Selnevel.Common.Control;

using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

using System.Timers;

namespace Selnevel.AdminTool.Preset.FixCameraControl
{
    public partial class CameraControl : UserControl
    {
        #region 変数

        /// <summary>
        /// Set by the owner; the only route by which commands from this control and its children
        /// reach the camera. Its bool result is what ControlCamera(bool, ...) returns.
        /// </summary>
        public ControlCameraDelegate CtrlCamera;        // コントロール
        public delegate bool ControlCameraDelegate(bool isSync, ControlCameraParameter controlCameraParam);
        /// <summary>
        /// Raised with the lock toggle's checked state each time that toggle is clicked; while
        /// unset, the click only changes the toggle itself.
        /// </summary>
        public ScreenLockDelegate ScreenLock;         // スクリーンロックイベント
        public delegate void ScreenLockDelegate(bool isLock);
        /// <summary>
        /// Raised by ChangeVideoSize after the child sizes have been updated, with the new pair
        /// 480x270 or 960x540.
        /// </summary>
        public ScreenResizeDelegate ScreenResize;       // スクリーンサイズ切替イベント
        public delegate void ScreenResizeDelegate(int width, int height);

        /// <summary>
        /// Created once and reused for every open and close. Its Closed event unchecks the settings
        /// toggle and clears the stored open point.
        /// </summary>
        private FloatingWindow adminControlWindow = new FloatingWindow();                     //< AdminControlを表示する浮動ウィンドウ
        private AdminControl adminControl = new AdminControl();                             //< AdminControl

        /// <summary>
        /// NaN in both coordinates means no position has been computed, so the window opens at its
        /// default place. SetAdminControlPosition sets it, and closing the window resets it to NaN.
        /// </summary>
        private Point adminControlWindowOpenPoint = new Point(double.NaN, double.NaN);                     //< AdminControlのオープン時のポジション
        /// <summary>
        /// Used as a one-shot deferral: each Start leads to a single SetAdminControlPosition tick,
        /// which stops the timer first. Its Tag carries the open state, as a bool, that the tick
        /// restores.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer adminControlWindowPositionTimer = new System.Windows.Threading.DispatcherTimer();  //< AdminControlの位置調整用タイマ

        /// <summary>
        /// Mirrors the "s.control" camera value; ControlCamera drops every command while it is
        /// false.
        /// </summary>
        private bool isControlRight;                                    //< カメラ操作権
        /// <summary>
        /// True while the "c" camera value is 1, and also before any value arrives. While it is
        /// false, ControlCamera sets ChangeCameraNumber to 1 on every outgoing parameter.
        /// </summary>
        private bool isCameraNumber1 = true;                                   //< パンチルトの切り替えフラグ
        #endregion

        #region プロパティ

        /// <summary>
        /// Pass-through to the control-right child control. Nothing is stored here, so the getter
        /// returns whatever was last assigned there.
        /// </summary>
        public ControlRightControl.ClaimCameraControlRightDelegate ClaimControlRight
        {
            get { return Control_CommonControl_ControlRightCtrl.ClaimControlRight;; }
            set { Control_CommonControl_ControlRightCtrl.ClaimControlRight = value; }
        }
        public ControlRightControl.YieldCameraControlRightDelegate YieldControlRight
        {
            get { return Control_CommonControl_ControlRightCtrl.YieldControlRight; }
            set { Control_CommonControl_ControlRightCtrl.YieldControlRight = value; }
        }
        /// <summary>
        /// Taken from the application object in the constructor. While it is null, the
        /// control-right warning is skipped without a message.
        /// </summary>
        public MessageBoxEx MsgBoxEx { get; set; }                                        //< MessageBoxEx

        /// <summary>
        /// カメラ種別
        /// </summary>
        public Selnevel.Common.NetWork.ConnectionData.CameraType CamType
        {
            // Write-only: the value goes straight to the admin-settings control and is not kept
            // here.
            set { adminControl.CamType = value; }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraControl()
        {
            InitializeComponent();

            // Without an application object, MsgBoxEx stays null unless the owner assigns it
            // later.
            if (Application.Current != null)
            {
                MsgBoxEx = ((App)Application.Current).MsgBoxEx;
            }
            // Each child's single-argument delegate binds to the one-argument ControlCamera
            // overload. All child commands therefore share the same control-right check and
            // camera-number handling.
            Control_UserControl_ZoomControl.ControlZoom = ControlCamera;
            Control_UserControl_PanControl.ControlPan = ControlCamera;
            Control_UserControl_TiltControl.ControlTilt = ControlCamera;
            Control_CommonControl_BacklightRevisionCtrl.ControlBacklightRevision = ControlCamera;
            adminControl.ControlCamera = ControlCamera;
            // 管理者設定ウィンドウ
            adminControlWindow.Title = (string)this.FindResource("Other_AdminControlWindowTitle");
            adminControlWindow.IsResizableHeight = true;
            adminControlWindow.Content = adminControl;
            // Closing the window by any means runs AdminSettingControls_CloseEvent, which keeps
            // the toggle button in step with the window.
            adminControlWindow.Closed += AdminSettingControls_CloseEvent;
            adminControl.ChangeComboBoxDropDownState = adminControlWindow.PauseResizingEvents;

            // 管理者設定ウィンドウの位置の再設定
            adminControlWindowPositionTimer.Interval = TimeSpan.FromMilliseconds(0);
            // A zero interval makes the tick run at the dispatcher's next opportunity rather than
            // inside the caller. The position is then computed from the layout as it stands at
            // that moment.
            adminControlWindowPositionTimer.Tick += SetAdminControlPosition;
        }

        /// <summary>
        /// GetCameraControlRightメソッドの実行完了を通知するイベントハンドラ
        /// </summary>
        /// <param name="responseValue">用途毎のパラメータに合わせた値</param>
        /// <remarks>
        /// disable：操作権ボタンがオフの状態にある。（またはほかのユーザーが操作権を行使している）。
        /// enable：操作権ボタンがオンの状態にある。（あなたが操作権を行使中）
        /// </remarks>
        public void ClaimControlRightCompleted(string responseValue)
        {
            // A response without the substring "enabled" counts as a refused claim and shows a
            // warning, provided MsgBoxEx is set.
            if (!responseValue.Contains("enabled"))
            {
                if (MsgBoxEx != null)
                {
                    string message = string.Empty;
                    message = (string)this.FindResource("Warning_CanNotGetCameraControlRight");
                    MsgBoxEx.Show(message, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// GetCameraControlRightメソッドの実行例外を通知するイベントハンドラ
        /// </summary>
        /// <param name="exception">実行例外</param>
        public void ControlRightExcept(Exception exception)
        {
            // "disabled" does not contain "enabled", so any exception ends in the same warning as
            // a refused claim.
            this.ClaimControlRightCompleted("disabled");
        }

        /// <summary>
        /// カメラコントロールメソッドを実行する。<BR/>
        /// パンチルトの切り替えを行ってから実行する。
        /// </summary>
        /// <param name="controlCameraParam">カメラ操作パラメータ</param>
        private void ControlCamera(ControlCameraParameter controlCameraParam)
        {
            // Passes false for isSync and discards the result; this is the overload the child
            // controls call.
            ControlCamera(false, controlCameraParam);
        }

        /// <summary>
        /// カメラコントロールメソッドを実行する。<BR/>
        /// パンチルトの切り替えを行ってから実行する。
        /// </summary>
        /// <param name="isSync">通信モード</param>
        /// <param name="controlCameraParam">カメラ操作パラメータ</param>
        /// <returns>通信成功:True,通信失敗: False</returns>
        private bool ControlCamera(bool isSync, ControlCameraParameter controlCameraParam)
        {
            // A command is sent only when the control right is held, CtrlCamera is set and a
            // parameter exists. Otherwise nothing is sent and false is returned.
            if (isControlRight && CtrlCamera != null && controlCameraParam != null)
            {
                if (!isCameraNumber1)
                {
                    // The parameter is changed in place before it is handed on, so the caller's
                    // instance also carries the camera number.
                    controlCameraParam.ChangeCameraNumber = 1;
                }

                return CtrlCamera(isSync, controlCameraParam);
            }

            return false;
        }

        /// <summary>
        /// カメラ操作メソッドの終了
        /// </summary>
        /// <param name="controlCameraParam">カメラ操作パラメータ</param>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParam)
        {
            // Only pan, tilt and zoom receive the result. Each of them ignores it when its own
            // result field is int.MinValue.
            Control_UserControl_PanControl.ControlCameraCompleted(controlCameraParam);
            Control_UserControl_TiltControl.ControlCameraCompleted(controlCameraParam);
            Control_UserControl_ZoomControl.ControlCameraCompleted(controlCameraParam);
        }

        #region カメラインフォメーションパラメータ管理

        /// <summary>
        /// Each member's value is an index into cameraInfoParameters, cameraInfoParametersType and
        /// the returned value array, so all three must keep the same order.
        /// </summary>
        private enum CameraInfoParameter : int
        {
            ControlRight = 0,
            CameraNumber,
        }

        private string[] cameraInfoParameters = { "s.control", "c" };

        private Type[] cameraInfoParametersType = {
                                                      typeof(string), 
                                                      typeof(int), 

                                                  };

        /// <summary>
        /// カメラインフォメーション取得終了
        /// </summary>
        /// <param name="cameraInfo">カメラインフォメーション</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOperator;
            // Returns one value per requested name, converted to the type at the same index, with
            // null where a value is absent. The cameraOperator output is not read here.
            object[] valueObject = cameraInfo.GetLastCameraInformationArray(
                           cameraInfoParameters,
                           cameraInfoParametersType,
                           out cameraOperator);

            // 値を設定
            for (int i = 0; i < valueObject.Length; i++)
            {
                // A null entry leaves the previous flag value in place.
                if (valueObject[i] != null)
                {
                    CameraInfoParameter parameter = (CameraInfoParameter)i;

                    switch (parameter)
                    {
                        case CameraInfoParameter.ControlRight:
                            this.isControlRight = ((string)valueObject[i]).Contains("enabled");
                            break;
                        case CameraInfoParameter.CameraNumber:
                            // Any value other than 1 makes later commands carry ChangeCameraNumber
                            // = 1.
                            this.isCameraNumber1 = ((int)valueObject[i]) == 1;
                            break;
                        default:
                            break;
                    }
                }
            }

            // The same object then goes, unchanged, to every child and to the admin control. Each
            // reads its own subset of values.
            this.Control_CommonControl_ControlRightCtrl.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_PanControl.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_TiltControl.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_ZoomControl.CameraInformationCompleted(cameraInfo);
            this.Control_CommonControl_BacklightRevisionCtrl.CameraInformationCompleted(cameraInfo);
            this.adminControl.CameraInformationCompleted(cameraInfo);
        }

        #endregion

        #region ビデオサイズパラメータ

        /// <summary>
        /// パンコントロール幅
        /// </summary>
        [System.ComponentModel.DefaultValue(480)]
        public int PanCtrlWidth
        {
            get { return (int)this.Control_UserControl_PanControl.Width; }
            set
            {
                // Besides the pan width, this sets the tilt control's left margin to the new width
                // minus one and gives the viewer backdrop the same width.
                this.Control_UserControl_PanControl.Width = value;
                this.Control_UserControl_TiltControl.Margin = new Thickness(value - 1, this.Control_UserControl_TiltControl.Margin.Top, this.Control_UserControl_TiltControl.Margin.Right, this.Control_UserControl_TiltControl.Margin.Bottom);
                this.Control_Rectangle_ViewerBase.Width = value;
            }
        }

        /// <summary>
        /// チルトコントロール高さ
        /// </summary>
        [System.ComponentModel.DefaultValue(270)]
        public int TiltCtrlHeight
        {
            get { return (int)this.Control_UserControl_TiltControl.Height; }
            set
            {
                this.Control_UserControl_TiltControl.Height = value;
                this.Control_UserControl_PanControl.Margin = new Thickness(this.Control_UserControl_PanControl.Margin.Left, value - 1, this.Control_UserControl_PanControl.Margin.Right, this.Control_UserControl_PanControl.Margin.Bottom);
                // The zoom margin keeps a 37-pixel offset relative to the 270 default: a height of
                // 270 gives 37, and 540 gives 307. The pan top margin becomes the height minus
                // one.
                this.Control_UserControl_ZoomControl.Margin = new Thickness(this.Control_UserControl_ZoomControl.Margin.Left, value - 270 + 37, this.Control_UserControl_ZoomControl.Margin.Right, this.Control_UserControl_ZoomControl.Margin.Bottom);
                this.Control_Rectangle_ViewerBase.Height = value;
            }
        }

        #endregion

        #region 画面サイズ関連操作

        private void Control_Button_ScreenResize_Click(object sender, RoutedEventArgs e)
        {
            // 画面サイズを通常と大きいサイズで交互に切り替える
            ChangeVideoSize();

            // カメラ設定操作窓が開いている時は追従して位置を変更する
            this.adminControlWindowPositionTimer.Tag = this.adminControlWindow.IsOpen;
            // The Tag records whether the settings window is open now, so the tick reopens it at
            // the newly computed position after the resize.
            this.adminControlWindowPositionTimer.Start();
        }

        private void ChangeVideoSize()
        {
            // Each dimension toggles on its own: exactly 480 becomes 960 and any other width
            // becomes 480; exactly 270 becomes 540 and any other height becomes 270.
            int width = this.PanCtrlWidth == 480 ? 960 : 480;
            int height = this.TiltCtrlHeight == 270 ? 540 : 270;

            // モデル変更通知
            this.PanCtrlWidth = width;
            this.TiltCtrlHeight = height;

            // ビデオ幅高さ切り替えイベント
            if (ScreenResize != null)
            {
                ScreenResize(width, height);
            }
        }
        private void Control_ToggleButton_ScreenLock_Click(object sender, RoutedEventArgs e)
        {
            // スクリーンロックイベント
            if (this.ScreenLock != null)
            {
                this.ScreenLock(Control_ToggleButton_ScreenLock.IsChecked.Value);
            }
        }

        #endregion

        #region ビデオ上マウスホイール操作

        public void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // When the zoom control is hidden the wheel does nothing. The event is still marked
            // handled below, so it goes no further in either case.
            if (this.Control_UserControl_ZoomControl.Visibility == Visibility.Visible)
            {
                //ビデオ上マウスホイールのズーム操作を行う。
                this.Control_UserControl_ZoomControl.Control_Slider_ZoomControl_MouseWheel(sender, e);
            }
            e.Handled = true;
        }

        #endregion

        #region カメラ詳細設定

        /// <summary>
        /// AdminControlの表示切替ボタンクリック時処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void Control_ToggleButton_CameraSettingCtrl_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so a null state is treated like unchecked and closes the
            // window.
            if (this.Control_ToggleButton_CameraSettingCtrl.IsChecked == true)
            {
                // オープン位置が決まっている場合
                if (!double.IsNaN(this.adminControlWindowOpenPoint.X) && !double.IsNaN(this.adminControlWindowOpenPoint.Y))
                {
                    // カメラ詳細設定ウィンドウをオープン
                    this.adminControlWindow.Open(this.adminControlWindowOpenPoint);
                }
                else
                {
                    // カメラ詳細設定ウィンドウをオープン
                    this.adminControlWindow.Open();
                }
            }
            else
            {
                // カメラ詳細設定ウィンドウを閉じる
                this.adminControlWindow.Close();
            }
        }

        /// <summary>
        /// AdminControlのウィンドウを閉じる
        /// </summary>
        public void CloseAdminControl()
        {
            this.adminControlWindow.Close();
        }

        /// <summary>
        /// AdminControlWindowのクローズイベント
        /// </summary>
        private void AdminSettingControls_CloseEvent()
        {
            // AdminControlの表示ボタンを「非表示状態」にする
            this.Control_ToggleButton_CameraSettingCtrl.IsChecked = false;
            // AdminControlのオープン位置をリセットする
            this.adminControlWindowOpenPoint = new Point(double.NaN, double.NaN);
        }

        /// <summary>
        /// AdminControlの初期表示状態を設定する
        /// </summary>
        /// <param name="isOpen">開いている場合はTrue</param>
        public void SetAdminControlFirstStatus(bool isOpen)
        {
            // AdminControlの表示状態を記憶しておく
            this.adminControlWindowPositionTimer.Tag = isOpen;

            // 管理者設定位置移動開始
            this.adminControlWindowPositionTimer.Start();
        }

        /// <summary>
        /// 管理者設定位置移動
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void SetAdminControlPosition(object sender, EventArgs e)
        {
            // 管理者設定位置移動停止
            this.adminControlWindowPositionTimer.Stop();

            // Null when the Tag holds no bool. In that case only the open point is updated, and
            // the toggle and window are left alone.
            bool? isOpen = this.adminControlWindowPositionTimer.Tag as Boolean?;

            // ウィンドウ位置変更
            double x = 4 +
                        this.Control_StackPanel_CameraControl.Margin.Left +
                        this.Control_StackPanel_CameraControl.ActualWidth -
                        (this.Control_StackPanel_ZoomBacklightControlRightCtrl.ActualWidth +
                        this.Control_StackPanel_ZoomBacklightControlRightCtrl.Margin.Left +
                        this.Control_StackPanel_ZoomBacklightControlRightCtrl.Margin.Right +
                        this.Control_ToggleButton_CameraSettingCtrl.Margin.Right +
                        (this.Control_ToggleButton_CameraSettingCtrl.Width / 2)) -
                        this.adminControl.TotalWidth;
            double y = 4 +
                        this.Control_StackPanel_CameraControl.Margin.Top +
                        this.Control_StackPanel_ScreenButton.Margin.Top +
                        this.Control_StackPanel_ScreenButton.Margin.Bottom +
                        this.Control_StackPanel_ScreenButton.ActualHeight +
                        this.Control_StackPanel_PanTiltFocusShadeCtrl.ActualHeight -
                        (this.Control_ToggleButton_CameraSettingCtrl.Height / 2);
            // x starts at the camera panel's right edge and subtracts four things: the
            // zoom/backlight/control-right panel's width and margins, the toggle's right margin,
            // half the toggle's width, and the admin control's total width. y adds the camera
            // panel's top margin, the screen-button panel's margins and height, and the pan/tilt
            // panel's height, then subtracts half the toggle height. Both include a 4-pixel
            // offset, and the int casts truncate both toward zero.
            this.adminControlWindowOpenPoint = new Point((int)x, (int)y);

            if (isOpen != null)
            {
                // The assignment both restores the toggle to the remembered state and supplies the
                // value tested. A remembered false therefore unchecks the toggle without opening
                // anything.
                if ((this.Control_ToggleButton_CameraSettingCtrl.IsChecked = (bool)isOpen) == true)
                {
                    // 管理者設定の表示状態が開いている場合は、再び開く
                    this.adminControlWindow.Open(this.adminControlWindowOpenPoint);
                }
            }
        }
        #endregion //カメラ詳細設定
    }
}
