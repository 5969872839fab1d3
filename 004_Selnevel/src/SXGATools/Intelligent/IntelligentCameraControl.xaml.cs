/*
 * Hosts the pan, tilt, zoom, exposure, shading and focus sub-controls of a camera view and
 * connects them to the surrounding window through public delegate fields that the host assigns,
 * most of which are checked for null before use. Input from the sub-controls flows through
 * ControlCamera to CtrlCamera, and results come back through ControlCameraCompleted. Polled camera
 * data arrives in CameraInformationCompleted, which maps an array of values onto the sliders and
 * records which functions the camera reports as supported. The operation right state in isControl
 * and the fixed state in isCameraFixed are combined by SetEnableCameraControl, CameraBaseLock and
 * SetEnableScreenLock to enable or disable the sub-controls. ClaimControlRightCompleted runs a
 * one-time start-up sequence guarded by isFirstLoad, and RefreshButtonCheck does nothing until
 * that sequence has finished.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using Selnevel.SXGATools.Common.NetWork.ConnectionData;
using Selnevel.SXGATools.Common.Control;
using Selnevel.SXGATools.Common.Tools;
using System.Windows.Input;
using System.Windows.Threading;

namespace Selnevel.SXGATools.Intelligent
{
    /// <summary>
    /// カメラ操作コントロールを、表すクラス
    /// </summary>
    public partial class IntelligentCameraControl : UserControl
    {
        /// <summary>
        /// MessageBox生成
        /// </summary>
        public Selnevel.SXGATools.Common.Tools.MessageBoxEx MsgBoxEx { get; set; }

        //画像サイズ固定表示モードのフラグ
        private bool isFixedReceiveVideoSize = false;
        /// <summary>
        /// Setting true hides the resolution toggle button so the viewer stays at one size, and
        /// setting false shows it again; the getter only returns the stored flag.
        /// </summary>
        public bool IsFixedReceiveVideoSize
        {
            get
            {
                return this.isFixedReceiveVideoSize;
            }
            set
            {
                this.isFixedReceiveVideoSize = value;
                // 画像サイズ固定表示モードの場合は、画像解像度変更ボタンを無効にする。
                Control_Button_ScreenResize.Visibility = (this.isFixedReceiveVideoSize) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Defaults to PTZ, so the pan, tilt and zoom sliders and the screen lock toggle start
        /// visible until CamType is set to Fixed.
        /// </summary>
        private CameraType camType = CameraType.PTZ;
        public CameraType CamType {
            get
            {
                return this.camType;
            }
            set
            {
                this.camType = value;
                // Only the Fixed case changes visibility here, hiding the sliders that move the
                // view and the screen lock toggle.
                if (value == CameraType.Fixed)
                {
                    Control_CommonControl_PanCtrl.Visibility = Visibility.Hidden;
                    Control_CommonControl_TiltCtrl.Visibility = Visibility.Hidden;
                    Control_CommonControl_ZoomCtrl.Visibility = Visibility.Hidden;
                    Control_ToggleButton_ScreenLoc.Visibility = Visibility.Hidden;
                }
                // The focus control receives the camera type whatever the value is, including PTZ.
                this.Control_CommonControl_FocusCtrl.CamType = value;
            }
        }
        #region 変数

        /// <summary>
        /// カメラ情報取得時のパラメータ
        /// </summary>
        private string[] cameraInfoParameters = new string[]
                                                {
                                                    "s.control",          //情報取得機器
                                                    "c",                  //カメラ台数
                                                    "c.1.exp",            //露出モードの取得
                                                    "c.1.ae.brightness",  //明るさの取得
                                                    "c.1.ae.brightness.max",//明るさの最大値
                                                    "c.1.shade",          //シェーディングの取得
                                                    "c.1.shade.param",    //シェーディング補正値の取得
                                                    "c.1.shade.param.min",//シェーディング補正値の最小値
                                                    "c.1.shade.param.max",//シェーディング補正値の最大値
                                                    "c.1.focus",          //フォーカスモードの取得
                                                    "c.1.focus.list",     //フォーカスリストの取得
                                                    "c.1.zoom",           //ズーム値の取得
                                                    "c.1.zoom.d",         //デジタルズーム境界値
                                                    "c.1.zoom.limit.min", //ズームの最小値
                                                    "c.1.zoom.limit.max", //ズームの最大値
                                                    "c.1.pan",            //パン値の取得
                                                    "c.1.pan.limit.min",  //パンの最小値
                                                    "c.1.pan.limit.max",  //パンの最大値
                                                    "c.1.tilt",           //チルト値の取得
                                                    "c.1.tilt.limit.min", //チルトの最小値
                                                    "c.1.tilt.limit.max", //チルトの最大値
                                                };

        /// <summary>
        /// カメラ情報取得時のパラメータの型
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[]
                                                {
                                                    typeof(string),   //情報取得機器
                                                    typeof(int),      //カメラ台数
                                                    typeof(string),   //露出モードの型
                                                    typeof(int),      //明るさの型
                                                    typeof(int),      //明るさの最大値の型
                                                    typeof(string),   //シェーディングの型
                                                    typeof(int),      //シェーディング補正値の型
                                                    typeof(int),      //シェーディング補正値の最小値の型
                                                    typeof(int),      //シェーディング補正値の最大値の型
                                                    typeof(string),   //フォーカスモードの型
                                                    typeof(string),   //フォーカスリストの型
                                                    typeof(int),      //ズーム値の型
                                                    typeof(int),      //デジタルズーム境界値の型
                                                    typeof(int),      //ズームの最小値の型
                                                    typeof(int),      //ズームの最大値の型
                                                    typeof(int),      //パン値の型
                                                    typeof(int),      //パンの最小値の型
                                                    typeof(int),      //パンの最大値の型
                                                    typeof(int),      //チルト値の型
                                                    typeof(int),      //チルトの最小値の型
                                                    typeof(int),      //チルトの最大値の型
                                                };

        /// <summary>
        /// カメラ台数
        /// </summary>
        private Boolean isCameraNumber1 = true;

        /// <summary>
        /// 一回目カメラ情報受信を表すフラグ
        /// </summary>
        private bool isFirstCameraInformation = true;

        /// <summary>
        /// 撮像装置で操作可能なコントロールを表すフラグ配列
        /// </summary>
        private bool[] isControlsPossibleToUse = new bool[Enum.GetValues(typeof(ControlType)).GetLength(0)];

        /// <summary>
        /// カメラ情報のリストのインデックス
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>コントロール情報</summary>
            ControlRight,
            /// <summary>カメラ台数</summary>
            CameraNumber,
            /// <summary>露出</summary>
            Exp,
            /// <summary>明るさ</summary>
            Brightness,
            /// <summary>明るさMAX</summary>
            BrightnessMax,
            /// <summary>シェーディング</summary>
            Shade,
            /// <summary>シェーディング補正値</summary>
            ShadeParam,
            /// <summary>シェーディング補正値Min</summary>
            ShadeParamMin,
            /// <summary>シェーディング補正値Max</summary>
            ShadeParamMax,
            /// <summary>フォーカスモード</summary>
            Focus,
            /// <summary>フォーカスモードリスト</summary>
            FocusList,
            /// <summary>ズーム位置</summary>
            Zoom,
            /// <summary>ズームデジタル境界</summary>
            ZoomDigitalBoundary,
            /// <summary>ズーム範囲（最小）</summary>
            ZoomLimitMin,
            /// <summary>ズーム範囲（最大）</summary>
            ZoomLimitMax,
            /// <summary>パン位置</summary>
            Pan,
            /// <summary>パン範囲（最小）</summary>
            PanLimitMin,
            /// <summary>パン範囲（最大）</summary>
            PanLimitMax,
            /// <summary>チルト位置</summary>
            Tilt,
            /// <summary>チルト範囲（最小）</summary>
            TiltLimitMin,
            /// <summary>チルト範囲（最大）</summary>
            TiltLimitMax
        }

        /// <summary>
        /// 操作可能なコントロールの種類
        /// </summary>
        private enum ControlType
        {
            /// <summary>パン</summary>
            Pan = 0,
            /// <summary>チルト</summary>
            Tilt = 1,
            /// <summary>ズーム</summary>
            Zoom = 2,
            /// <summary>逆光補正</summary>
            BacklightRevision = 3,
            /// <summary>シェーディング補正</summary>
            ShadeCorrection = 4,
            /// <summary>フォーカス</summary>
            Focus = 5
        }
        #endregion
        #region デリゲート

        #region 情報制御系
        #region 概要
        /// <summary>
        /// 操作対象カメラ切換のデリゲート
        /// </summary>
        public ChangeSessionDelegate ChangeSession;
        /// <summary>
        /// ChangeVideoSize invokes this with a parameter that carries only a video size; the resize
        /// button it disabled stays disabled until ChangeSessionCompleted runs.
        /// </summary>
        public delegate bool ChangeSessionDelegate(ControlSessionParameter sessionParam);

        /// <summary>
        /// オペレーション権獲得のデリゲート
        /// </summary>
        public ClaimCameraControlRightDelegate ClaimControlRight;
        /// <summary>
        /// ClaimControlRight and YieldControlRight are invoked by ControlRight, which the operation
        /// right sub-control calls with true or false; their bool results are not read by this
        /// control.
        /// </summary>
        public delegate bool ClaimCameraControlRightDelegate();

        /// <summary>
        /// オペレーション権移譲のデリゲート
        /// </summary>
        public YieldCameraControlRightDelegate YieldControlRight;
        public delegate bool YieldCameraControlRightDelegate();

        /// <summary>
        /// カメラ制御のデリゲート
        /// </summary>
        public ControlCameraDelegate CtrlCamera;
        /// <summary>
        /// The isSync flag arrives unchanged from ControlCamera, and the one-argument overload of
        /// ControlCamera passes false for it.
        /// </summary>
        public delegate bool ControlCameraDelegate(bool isSync, ControlCameraParameter controlCameraParam);

        /// <summary>
        /// 固定ロック情報出力のデリゲート
        /// </summary>
        public ScreenLockDelegate ScreenLock;
        /// <summary>
        /// Receives the toggle's checked state each time the screen lock button is clicked.
        /// </summary>
        public delegate void ScreenLockDelegate(bool isLock);

        /// <summary>
        /// スクリーンリサイズのデリゲート
        /// </summary>
        public ScreenResizeDelegate ScreenResize;
        /// <summary>
        /// ChangeVideoSize passes the width and height it read before toggling, so the host
        /// receives the old size while the new one travels through ChangeSession.
        /// </summary>
        public delegate void ScreenResizeDelegate(int width, int height);
        #endregion

        #region  パラメータ取得

        /// <summary>
        /// パラメータ取得のデリゲート
        /// </summary>
        public Selnevel.SXGATools.Common.NetWork.WVHttp.CameraInformation.InfoCompletedDelegate GetCameraInformationCompleted;

        /// <summary>
        /// 有効な最終受信データを取得する
        /// </summary>
        public GetLastCameraInformationArrayDelegate GetLastCameraInformationArray;
        /// <summary>
        /// Must return one value per entry of the parameter array, in the same order, and fill
        /// camOperators the same way; CameraInformationCompleted reads both by the same index,
        /// treats a null value as absent and compares each operator against Valid or NoneOperator.
        /// </summary>
        public delegate object[] GetLastCameraInformationArrayDelegate(CameraInformation cameraInfo, string[] parameter, Type[] type, out CameraInformation.CameraOperator[] camOperators);

        #endregion
        #region  コントロール可否制御

        /// <summary>
        /// コントロール可否制御
        /// </summary>
        public BaseLockDelegate BaseLock;
        /// <summary>
        /// MainBaseLock forwards to this, and the start-up sequence in ClaimControlRightCompleted
        /// calls it with true.
        /// </summary>
        public delegate void BaseLockDelegate(bool isLock);

        /// <summary>
        /// コントロール可否のデリゲート
        /// </summary>
        private delegate void CommunicationCompleted(bool isEnable);

        #endregion
        #endregion
        #region メイン・モード画像付

        /// <summary>
        /// カメラ制御のデリゲート
        /// </summary>
        private delegate void GetPanTtiltControlableCompletedDelegate(bool isPanControlable, bool isTiltContreolable);


        //ｺﾝﾎﾞﾎﾞｯｸｽをFocusするのデリゲート
        public ControlComboBoxShowModeFocusDelegate ControlComboBoxShowModeFocus;
        public delegate bool ControlComboBoxShowModeFocusDelegate();

        //ShowModeプレビューMouseWheelのデリゲート
        public ShowModePreviewMouseWheelDelegate ShowModePreviewMouseWheel;
        public delegate void ShowModePreviewMouseWheelDelegate(object sender, MouseWheelEventArgs e);

        //ｺﾝﾎﾞﾎﾞｯｸｽをFocusするのデリゲート
        public ControlComboBoxShowObjectFocusDelegate ControlComboBoxShowObjectFocus;
        public delegate bool ControlComboBoxShowObjectFocusDelegate();

        //ShowObjectプレビューMouseWheelのデリゲート
        public ShowObjectPreviewMouseWheelDelegate ShowObjectPreviewMouseWheel;
        public delegate void ShowObjectPreviewMouseWheelDelegate(object sender, MouseWheelEventArgs e);

        //一回目カメラ情報受信
        private bool isFirstLoad = true;

        //RuleIsFirstLoadのデリゲート
        public RuleIsFirstLoadDelegate RuleIsFirstLoad;
        /// <summary>
        /// Called with false once, after isFirstLoad has been cleared in the start-up sequence.
        /// </summary>
        public delegate void RuleIsFirstLoadDelegate(bool flg);

        //コントロール有効、login有効制御のデリゲート
        public SetEnableRuleControlDelegate SetEnableRuleControl;
        public delegate void SetEnableRuleControlDelegate();

        //保存ボタンの切換のデリゲート
        public SetEnableSaveButtonDelegate SetEnableSaveButton;
        public delegate void SetEnableSaveButtonDelegate();

        //CreateRegionのデリゲート
        public GetCameraRuleInfoToCreateRegionDelegate GetCameraRuleInfoToCreateRegion;
        /// <summary>
        /// Invoked once during the start-up sequence, before isFirstLoad is cleared.
        /// </summary>
        public delegate void GetCameraRuleInfoToCreateRegionDelegate();

        //ビデオサイズを取得するのデリゲート
        public VideoImgSizeDelegate VideoImgSize;
        /// <summary>
        /// Reports the current video width and height through the ref arguments.
        /// </summary>
        public delegate void VideoImgSizeDelegate(ref int videoWidth, ref int videoHeight);
        #endregion
        #region メイン・カメラ選択

        //ShowDialogSpecifiedPresetのデリゲート
        public ShowDialogSpecifiedPresetDelegate ShowDialogSpecifiedPreset;
        /// <summary>
        /// Its result decides the preset check box on first load: when it returns false and the
        /// operation right is held, SetCheckSpecifiedPresetCheckBox(true) runs.
        /// </summary>
        public delegate bool ShowDialogSpecifiedPresetDelegate();

        //SetPresetCheckBoxVisibilityのデリゲート
        public SetCheckSpecifiedPresetCheckBoxDelegate SetCheckSpecifiedPresetCheckBox;
        /// <summary>
        /// After first load, both this and SetEnableRefreshButton are driven by RefreshButtonCheck
        /// with the current isControl value.
        /// </summary>
        public delegate void SetCheckSpecifiedPresetCheckBoxDelegate(bool isEnable);

        //リフレッシュボタンのデリゲート
        public SetEnableRefreshButtonDelegate SetEnableRefreshButton;
        public delegate void SetEnableRefreshButtonDelegate(bool isEnable);

        //リフレッシュボタンチック管理のデリゲート
        private delegate void RefreshButtonCheckDelegate(bool flg);

        #region パラメータ

        /// <summary>
        /// コントロール権有無、カメラ固定状態を表すフラグ
        /// </summary>
        private bool isControl;
        /// <summary>
        /// isControl tracks whether the last claim reply or fetched operation right entry contained
        /// "enabled"; isCameraFixed is set only through CameraFixed. Together they decide whether
        /// the screen lock toggle and the camera sub-controls can be used.
        /// </summary>
        private bool isCameraFixed;

        #endregion
        #region ビデオ系

        /// <summary>
        /// ﾊﾟﾝ状態
        /// </summary>
        public int panSts;

        /// <summary>
        /// ﾁﾙﾄ状態
        /// </summary>
        public int tiltSts;

        /// <summary>
        /// ｽﾞｰﾑ状態
        /// </summary>
        public int zoomSts;

        /// <summary>
        /// カメラコントロール表示設定のデリゲート
        /// </summary>
        private delegate void SetVisibilityCameraControlDelegate();

        /// <summary>
        /// 固定ロックボタン可否設定のデリゲート
        /// </summary>
        private delegate void SetEnableScreenLockDelegate();



        /// <summary>
        /// ｺﾝﾄﾛｰﾙ可否設定
        /// </summary>
        public void SetEnableScreenLock()
        {
            // The screen lock toggle is usable only while the operation right is held and the
            // camera is not fixed; for example isControl true with isCameraFixed true disables it.
            if (isControl && !isCameraFixed)
            {
                this.Control_ToggleButton_ScreenLoc.IsEnabled = true;
            }
            else
            {
                this.Control_ToggleButton_ScreenLoc.IsEnabled = false;
            }
            return;
        }

        /// <summary>
        /// ビデオの解像度変更ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_ScreenResize_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled only when a session change will actually be sent, because
            // only ChangeSessionCompleted re-enables it; this blocks repeated clicks while the
            // change is pending.
            if (ChangeSession != null)
            {
                Control_Button_ScreenResize.IsEnabled = false;
                ChangeVideoSize();
            }
        }

        /// <summary>
        /// ビデオ解像度変更
        /// </summary>
        private void ChangeVideoSize()
        {
            if (ChangeSession != null)
            {
                // Both sizes start at zero, so when VideoImgSize is unassigned the toggle below
                // treats the current size as 0x0 and picks 320x240.
                int width = 0;
                int height = 0;
                if (VideoImgSize != null)
                {
                    VideoImgSize(ref width, ref height);
                }

                // 送信パラメータ作成
                ControlSessionParameter controlSessionParam = new ControlSessionParameter()
                {
                    VidType = new VideoType()
                    {
                        Width = (width == 320) ? 640 : 320,
                        Height = (height == 240) ? 480 : 240
                    }
                };
                // Width and height toggle independently: 320 becomes 640 and any other width
                // becomes 320, while 240 becomes 480 and any other height becomes 240. For example
                // 320x240 yields 640x480, and 640x480 yields 320x240. The same values resize the
                // pan and tilt sliders, and their setters lay out the rest of the panel.
                PanCtrlWidth = (width == 320) ? 640 : 320;
                TiltCtrlHeight = (height == 240) ? 480 : 240;

                if (ScreenResize != null)
                {
                    // Receives the size from before the toggle, not the new one.
                    ScreenResize(width, height);
                }
                // Sent last, after the slider layout and ScreenResize have already been updated.
                ChangeSession(controlSessionParam);
            }
        }

        /// <summary>
        /// 操作対象カメラ切換完了
        /// </summary>
        /// <param name="sessionInfo">セッション情報</param>
        public void ChangeSessionCompleted(SessionInformation sessionInfo)
        {
            // Only re-enables the resize button disabled in the click handler; the session
            // information is not used.
            Control_Button_ScreenResize.IsEnabled = true;
        }

        /// <summary>
        /// 固定ロックボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ToggleButton_ScreenLoc_Click(object sender, RoutedEventArgs e)
        {
            if (ScreenLock != null)
            {
                // Passes the toggle's new checked state, with true meaning lock.
                ScreenLock(Control_ToggleButton_ScreenLoc.IsChecked.Value);
            }
        }
        #endregion
        #region メインウィンドウのレイアウト変更時に使用するパラメータ

        /// <summary>
        /// パンコントロール幅
        /// </summary>
        [System.ComponentModel.DefaultValue(320)]
        public double PanCtrlWidth
        {
            get
            {
                return Control_CommonControl_PanCtrl.Width;
            }
            set
            {
                // The pan slider's width also becomes the viewer rectangle width, and the tilt
                // slider's left margin is set to that width minus one; a width of 640 gives a left
                // margin of 639.
                Control_CommonControl_PanCtrl.Width = value;
                Control_CommonControl_TiltCtrl.Margin = new Thickness(value - 1, Control_CommonControl_TiltCtrl.Margin.Top,
                    Control_CommonControl_TiltCtrl.Margin.Right, Control_CommonControl_TiltCtrl.Margin.Bottom);
                Control_Rectangle_ViewerBase.Width = value;
                // At 640 or wider, the focus and shading controls sit side by side and the shading
                // control switches to its large form. Below 640, for example at the default of
                // 320, they stack vertically with a 4-pixel top gap.
                if (value >= 640)
                {
                    Control_StackPanel_FocusShadeCtrl.Orientation = Orientation.Horizontal;
                    Control_CommonControl_ShadeCorrectionCtrl.Margin = new Thickness(-1, 0, 0, 0);
                    Control_CommonControl_ShadeCorrectionCtrl.IsLargeCtrl = true;
                }
                else
                {
                    Control_StackPanel_FocusShadeCtrl.Orientation = Orientation.Vertical;
                    Control_CommonControl_ShadeCorrectionCtrl.Margin = new Thickness(0, 4, 0, 0);
                    Control_CommonControl_ShadeCorrectionCtrl.IsLargeCtrl = false;
                }
            }
        }

        /// <summary>
        /// チルトコントロール高さ
        /// </summary>
        [System.ComponentModel.DefaultValue(240)]
        public double TiltCtrlHeight
        {
            get
            {
                return Control_CommonControl_TiltCtrl.Height;
            }
            set
            {
                // This mirrors PanCtrlWidth: the tilt slider height becomes the viewer rectangle
                // height, and the pan slider's top margin becomes that height minus one.
                Control_CommonControl_TiltCtrl.Height = value;
                Control_CommonControl_PanCtrl.Margin = new Thickness(Control_CommonControl_PanCtrl.Margin.Left, value - 1,
                    Control_CommonControl_PanCtrl.Margin.Right, Control_CommonControl_PanCtrl.Margin.Bottom);
                // The zoom slider's top margin is height - 240 + 32, so it is 32 at the default
                // 240 and 272 at 480, moving down by exactly the added height.
                Control_CommonControl_ZoomCtrl.Margin = new Thickness(Control_CommonControl_ZoomCtrl.Margin.Left, value - 240 + 32,
                    Control_CommonControl_ZoomCtrl.Margin.Right, Control_CommonControl_ZoomCtrl.Margin.Bottom);
                Control_Rectangle_ViewerBase.Height = value;
            }
        }
        #endregion
        #endregion
        #endregion

        #region アクション

        /// <summary>
        /// MainBaseControlの操作可否設定
        /// </summary>
        /// <param name="isEnable">MainBaseControl有効フラグ</param>
        public void MainBaseLock(bool isEnable)
        {
            // Forwards to the host's BaseLock when it is assigned; otherwise nothing happens.
            if (BaseLock != null)
            {
                BaseLock(isEnable);
            }
            return;
        }

        /// <summary>
        /// カメラ操作の操作可否制御
        /// </summary>
        /// <param name="isEnable">カメラ操作に対する有効フラグ</param>
        public void CameraBaseLock(bool isEnable)
        {
            // Enables or disables the whole control first, then sets the sub-controls: a fixed
            // camera gets them disabled, and otherwise they follow whether the operation right is
            // held.
            this.IsEnabled = isEnable;
            if (isCameraFixed)
            {
                SetEnableCameraControl(false);
            }
            else
            {
                SetEnableCameraControl(isControl);
            }
            return;
        }

        /// <summary>
        /// コントロール権取得・譲渡処理
        /// </summary>
        /// <param name="isClaim">true:獲得false:譲渡</param>
        private void ControlRight(bool isClaim)
        {
            // Wired to the operation right sub-control in the constructor: true claims the right
            // and false yields it, and an unassigned host delegate makes the request do nothing.
            if (isClaim)
            {
                if (ClaimControlRight != null)
                {
                    this.ClaimControlRight();
                }
            }
            else
            {
                if (YieldControlRight != null)
                {
                    this.YieldControlRight();
                }
            }
        }

        #region カメラ制御

        /// <summary>
        /// カメラ制御
        /// </summary>
        /// <param name="controlCameraParam">制御パラメータ</param>
        private void ControlCamera(ControlCameraParameter controlCameraParam)
        {
            // Passes false for isSync.
            ControlCamera(false, controlCameraParam);
        }

        /// <summary>
        /// カメラ制御
        /// </summary>
        /// <param name="isSync">非同期か</param>
        /// <param name="controlCameraParam">制御パラメータ</param>
        private void ControlCamera(bool isSync, ControlCameraParameter controlCameraParam)
        {
            // Commands are dropped unless the operation right sub-control currently shows the
            // right as held, CtrlCamera is assigned and a parameter was given.
            if (Control_CommonControl_ControlRightCtrl.IsControlRight &&
                CtrlCamera != null && controlCameraParam != null)
            {
                // While the most recent camera count is exactly 1, the parameter is sent
                // unchanged. This also holds before any count arrives, because the field starts
                // true. Otherwise the caller's parameter object is modified to carry
                // ChangeCameraNumber = 1 before it is sent.
                if (!this.isCameraNumber1)
                {
                    controlCameraParam.ChangeCameraNumber = 1;
                }
                this.CtrlCamera(isSync, controlCameraParam);
            }
        }

        /// <summary>
        /// カメラ制御完了
        /// </summary>
        /// <param name="controlCameraParam">制御パラメータ</param>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParam)
        {
            // Applies only the axes that produced a result: int.MinValue in ResultZoom, ResultPan
            // or ResultTilt is treated as no result, and that slider keeps its value.
            if (controlCameraParam != null)
            {
                if (controlCameraParam.ResultZoom != int.MinValue)
                {
                    this.Control_CommonControl_ZoomCtrl.Value = controlCameraParam.ResultZoom;
                }
                if (controlCameraParam.ResultPan != int.MinValue)
                {
                    this.Control_CommonControl_PanCtrl.Value = controlCameraParam.ResultPan;
                }
                if (controlCameraParam.ResultTilt != int.MinValue)
                {
                    this.Control_CommonControl_TiltCtrl.Value = controlCameraParam.ResultTilt;
                }
            }
        }
        #endregion

        #region パラメータ取得

        /// <summary>
        /// 取得成功
        /// </summary>
        /// <param name="cameraInfo">カメラ情報</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // Maps the values fetched for cameraInfoParameters onto the sub-controls and skips
            // null entries. Several entries also mark a function as supported in
            // isControlsPossibleToUse when their operator is Valid. Those flags are set to true
            // only here and cleared only by the constructor. Nothing happens when
            // GetLastCameraInformationArray is unassigned.
            int cntCameraInfo = 0;

            if (GetLastCameraInformationArray != null)
            {
                CameraInformation.CameraOperator[] camOperators;
                // Index i is cast to CameraInfoParameter, so cameraInfoParameters,
                // cameraInfoParametersType and that enum must list the same 21 entries in the same
                // order. A new parameter has to be added to all three at the same position.
                object[] cameraInfos = GetLastCameraInformationArray(cameraInfo, this.cameraInfoParameters,
                                                        this.cameraInfoParametersType, out camOperators);
                for (int i = 0; i < cameraInfos.Length; i++)
                {
                    if (cameraInfos[i] != null)
                    {
                        cntCameraInfo++;
                        switch ((CameraInfoParameter)i)
                        {
                            // A string containing "enabled" sets isControl true and any other
                            // string sets it false. A non-string leaves isControl unchanged but
                            // still disables the sub-controls. Because this index is handled first
                            // in the loop, SetEnableCameraControl sees support flags from earlier
                            // fetches, which are all false on the very first fetch.
                            case CameraInfoParameter.ControlRight:
                                bool valueControlRight = false;
                                if (cameraInfos[i] is String)
                                {
                                    if(this.isControl != ((String)cameraInfos[i]).Contains("enabled"))
                                        isControl = ((String)cameraInfos[i]).Contains("enabled");
                                        valueControlRight = ((String)cameraInfos[i]).Contains("enabled");
                                }
                                // After the sub-controls are updated, RefreshButtonCheck runs
                                // through the dispatcher with the updated isControl, and the loop
                                // waits until it finishes.
                                SetEnableCameraControl(valueControlRight);

                                //リフレッシュボタンのチック管理
                                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new RefreshButtonCheckDelegate(RefreshButtonCheck), isControl);
                                break;
                            // Only an int equal to 1 keeps isCameraNumber1 true. A count of 2, any
                            // other number or a non-int value makes later commands carry
                            // ChangeCameraNumber = 1.
                            case CameraInfoParameter.CameraNumber:
                                bool valueIsCameraNumber1 = false;
                                if (cameraInfos[i] is int &&
                                    (int)cameraInfos[i] == 1)
                                {

                                    valueIsCameraNumber1 = true;
                                }
                                this.isCameraNumber1 = valueIsCameraNumber1;
                                break;
                            // The exposure string is matched exactly and case-sensitively against
                            // four names. Any other text, or a non-string value, sets the control
                            // to the enum's default value instead of keeping its previous mode.
                            case CameraInfoParameter.Exp:
                                BacklightRevisionControl.ExposureMode valueExp = default(BacklightRevisionControl.ExposureMode);
                                if (cameraInfos[i] is String)
                                {
                                    switch ((String)cameraInfos[i])
                                    {
                                        case "auto":
                                            valueExp = BacklightRevisionControl.ExposureMode.Auto;
                                            break;
                                        case "flickerfree":
                                            valueExp = BacklightRevisionControl.ExposureMode.FlickerFree;
                                            break;
                                        case "tv":
                                            valueExp = BacklightRevisionControl.ExposureMode.TV;
                                            break;
                                        case "manual":
                                            valueExp = BacklightRevisionControl.ExposureMode.Manual;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                Control_CommonControl_BacklightRevisionCtrl.Exposure = valueExp;
                                break;
                            // Brightness, the shading values and the zoom, pan and tilt limits
                            // below are applied only when they are ints; otherwise the sub-control
                            // keeps its current value.
                            case CameraInfoParameter.Brightness:
                                if (cameraInfos[i] is int)
                                {
                                    this.Control_CommonControl_BacklightRevisionCtrl.Brightness = (int)cameraInfos[i];
                                }
                                break;
                            // The maximum brightness itself is not applied; only its operator is
                            // used, and a Valid operator marks the backlight correction control as
                            // supported.
                            case CameraInfoParameter.BrightnessMax:
                                if (camOperators[i] == CameraInformation.CameraOperator.Valid)
                                {
                                    this.isControlsPossibleToUse[(int)ControlType.BacklightRevision] = true;
                                }
                                break;
                            // Shading correction is on only for the exact string "on"; anything
                            // else, including a non-string, turns it off.
                            case CameraInfoParameter.Shade:
                                bool valueIsShadeCorrection = false;
                                if (cameraInfos[i] is string && (String)cameraInfos[i] == "on")
                                {
                                    valueIsShadeCorrection = true;
                                }
                                Control_CommonControl_ShadeCorrectionCtrl.IsShadeCorrection = valueIsShadeCorrection;
                                break;
                            case CameraInfoParameter.ShadeParam:
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_ShadeCorrectionCtrl.ShadeParameter = (int)cameraInfos[i];
                                }
                                break;
                            case CameraInfoParameter.ShadeParamMin:
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_ShadeCorrectionCtrl.ShadeParameterMinimum = (int)cameraInfos[i];
                                }
                                break;
                            // A Valid operator on the maximum marks shading correction as
                            // supported, and the maximum value is applied separately when it is an
                            // int.
                            case CameraInfoParameter.ShadeParamMax:
                                if (camOperators[i] == CameraInformation.CameraOperator.Valid)
                                {
                                    this.isControlsPossibleToUse[(int)ControlType.ShadeCorrection] = true;
                                }
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_ShadeCorrectionCtrl.ShadeParameterMaximum = (int)cameraInfos[i];
                                }
                                break;
                            // As with exposure, an unrecognised focus string or a non-string value
                            // yields the enum's default mode.
                            case CameraInfoParameter.Focus:
                                FocusControl.FocusMode valueFocus = default(FocusControl.FocusMode);
                                if (cameraInfos[i] is String)
                                {
                                    switch ((String)cameraInfos[i])
                                    {
                                        case "auto":
                                            valueFocus = FocusControl.FocusMode.Auto;
                                            break;
                                        case "infinity":
                                            valueFocus = FocusControl.FocusMode.Infinity;
                                            break;
                                        case "manual":
                                            valueFocus = FocusControl.FocusMode.Manual;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                Control_CommonControl_FocusCtrl.CameraFocusMode = valueFocus;
                                break;
                            // The list is split on commas with empty items dropped, so
                            // "auto,,manual" gives two slots, Auto and Manual. An unknown name
                            // keeps the enum default in its slot, and an empty or non-string value
                            // sends null to the focus control. A Valid operator marks focus as
                            // supported whatever the list contains.
                            case CameraInfoParameter.FocusList:
                                FocusControl.FocusMode[] valueFocusList = null;
                                if (camOperators[i] == CameraInformation.CameraOperator.Valid)
                                {
                                    this.isControlsPossibleToUse[(int)ControlType.Focus] = true;
                                }
                                if (cameraInfos[i] is String)
                                {
                                    string[] focusListString = ((String)cameraInfos[i]).Split(new char[] { ',' },
                                                                        StringSplitOptions.RemoveEmptyEntries);
                                    if (focusListString.Length > 0)
                                    {
                                        valueFocusList = new FocusControl.FocusMode[focusListString.Length];
                                        for (int j = 0; j < focusListString.Length; j++)
                                        {
                                            switch (focusListString[j])
                                            {
                                                case "auto":
                                                    valueFocusList[j] = FocusControl.FocusMode.Auto;
                                                    break;
                                                case "infinity":
                                                    valueFocusList[j] = FocusControl.FocusMode.Infinity;
                                                    break;
                                                case "manual":
                                                    valueFocusList[j] = FocusControl.FocusMode.Manual;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                                Control_CommonControl_FocusCtrl.CameraFocusList = valueFocusList;
                                break;
                            // The slider moves only when the operator is not NoneOperator and the
                            // value is an int, but zoomSts is assigned from every non-null entry
                            // regardless of the operator.
                            case CameraInfoParameter.Zoom:
                                if (camOperators[i] != CameraInformation.CameraOperator.NoneOperator &&
                                    cameraInfos[i] is int)
                                {
                                    this.Control_CommonControl_ZoomCtrl.Value = (int)cameraInfos[i];
                                }
                                zoomSts = (int)cameraInfos[i];
                                break;
                            case CameraInfoParameter.ZoomDigitalBoundary:
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_ZoomCtrl.DigitalZoomBoundary = (int)cameraInfos[i];
                                }
                                break;
                            case CameraInfoParameter.ZoomLimitMin:
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_ZoomCtrl.Minimum = (int)cameraInfos[i];
                                }
                                break;
                            // Zoom is marked supported from the operator of its maximum rather
                            // than its current position; pan and tilt below follow the same
                            // pattern.
                            case CameraInfoParameter.ZoomLimitMax:
                                if (camOperators[i] == CameraInformation.CameraOperator.Valid)
                                {
                                    this.isControlsPossibleToUse[(int)ControlType.Zoom] = true;
                                }
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_ZoomCtrl.Maximum = (int)cameraInfos[i];
                                }
                                break;
                            // Same rule as zoom: panSts takes every non-null value, and the slider
                            // moves only when the operator is not NoneOperator.
                            case CameraInfoParameter.Pan:
                                if (camOperators[i] != CameraInformation.CameraOperator.NoneOperator &&
                                    cameraInfos[i] is int)
                                {
                                    this.Control_CommonControl_PanCtrl.Value = (int)cameraInfos[i];
                                }
                                panSts = (int)cameraInfos[i];
                                break;
                            case CameraInfoParameter.PanLimitMin:
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_PanCtrl.Minimum = (int)cameraInfos[i];
                                }
                                break;
                            case CameraInfoParameter.PanLimitMax:
                                if (camOperators[i] == CameraInformation.CameraOperator.Valid)
                                {
                                    this.isControlsPossibleToUse[(int)ControlType.Pan] = true;
                                }
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_PanCtrl.Maximum = (int)cameraInfos[i];
                                }
                                break;
                            // Same rule as zoom and pan, applied to tiltSts and the tilt slider.
                            case CameraInfoParameter.Tilt:
                                if (camOperators[i] != CameraInformation.CameraOperator.NoneOperator &&
                                    cameraInfos[i] is int)
                                {
                                    this.Control_CommonControl_TiltCtrl.Value = (int)cameraInfos[i];
                                }
                                tiltSts = (int)cameraInfos[i];
                                break;
                            case CameraInfoParameter.TiltLimitMin:
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_TiltCtrl.Minimum = (int)cameraInfos[i];
                                }
                                break;
                            case CameraInfoParameter.TiltLimitMax:
                                if (camOperators[i] == CameraInformation.CameraOperator.Valid)
                                {
                                    this.isControlsPossibleToUse[(int)ControlType.Tilt] = true;
                                }
                                if (cameraInfos[i] is int)
                                {
                                    Control_CommonControl_TiltCtrl.Maximum = (int)cameraInfos[i];
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Runs once, after the first fetch has set its support flags:
                // SetVisibilityCameraControl disables sub-controls for functions not reported as
                // Valid. The flag is cleared before the call, so later fetches skip this step.
                if (this.isFirstCameraInformation)
                {
                    this.isFirstCameraInformation = false;
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetVisibilityCameraControlDelegate(SetVisibilityCameraControl));
                }
            }
        }

        /// <summary>
        /// カメラコントロールの可否設定
        /// </summary>
        /// <param name="isEnabled">true=可能 false=不可能</param>
        public void SetEnableCameraControl(bool isEnabled)
        {
            // When the sub-controls are disabled while the right is held and the camera is fixed,
            // the operation right indicator stays on. For example isEnabled false, isControl true
            // and isCameraFixed true keep IsControlRight true. Every other combination copies
            // isEnabled.
            if (!isEnabled && isControl && isCameraFixed)
            {
                this.Control_CommonControl_ControlRightCtrl.IsControlRight = true;
            }
            else
            {
                this.Control_CommonControl_ControlRightCtrl.IsControlRight = isEnabled;
            }

            // Each sub-control is enabled only when its function was marked supported and
            // isEnabled is true, so an unsupported function stays disabled even while the
            // operation right is held.
            this.Control_CommonControl_PanCtrl.IsEnabled = (isControlsPossibleToUse[(int)ControlType.Pan]) ? isEnabled : false;
            this.Control_CommonControl_TiltCtrl.IsEnabled = (isControlsPossibleToUse[(int)ControlType.Tilt]) ?
                                                                isEnabled : false;
            this.Control_CommonControl_ZoomCtrl.IsEnabled = (isControlsPossibleToUse[(int)ControlType.Zoom]) ?
                                                                isEnabled : false;
            this.Control_CommonControl_BacklightRevisionCtrl.IsEnabled =
                                                                (isControlsPossibleToUse[(int)ControlType.BacklightRevision]) ?
                                                                isEnabled : false;
            this.Control_CommonControl_ShadeCorrectionCtrl.IsEnabled =
                                                                (isControlsPossibleToUse[(int)ControlType.ShadeCorrection]) ?
                                                                isEnabled : false;
            this.Control_CommonControl_FocusCtrl.IsEnabled = (isControlsPossibleToUse[(int)ControlType.Focus]) ?
                                                                isEnabled : false;

            return;
        }

        /// <summary>
        /// カメラ固定状態を表す
        /// </summary>
        public void CameraFixed(bool fix)
        {
            // Only stores the flag; it takes effect at the next call to CameraBaseLock,
            // SetEnableCameraControl or SetEnableScreenLock.
            this.isCameraFixed = fix;
        }

        /// <summary>
        /// カメラコントロールの表示設定
        /// </summary>
        private void SetVisibilityCameraControl()
        {
            // Only disables unsupported functions and never enables anything, so supported
            // sub-controls keep whatever state SetEnableCameraControl last gave them.
            if (!isControlsPossibleToUse[(int)ControlType.Pan])
            {
                Control_CommonControl_PanCtrl.IsEnabled = false;
            }
            if (!isControlsPossibleToUse[(int)ControlType.Tilt])
            {
                Control_CommonControl_TiltCtrl.IsEnabled = false;
            }
            if (!isControlsPossibleToUse[(int)ControlType.Zoom])
            {
                Control_CommonControl_ZoomCtrl.IsEnabled = false;
            }
            if (!isControlsPossibleToUse[(int)ControlType.BacklightRevision])
            {
                Control_CommonControl_BacklightRevisionCtrl.IsEnabled = false;
            }
            if (!isControlsPossibleToUse[(int)ControlType.ShadeCorrection])
            {
                Control_CommonControl_ShadeCorrectionCtrl.IsEnabled = false;
            }
            if (!isControlsPossibleToUse[(int)ControlType.Focus])
            {
                Control_CommonControl_FocusCtrl.IsEnabled = false;
            }
        }

        #endregion

        #region オペレーション権取得・譲渡

        /// <summary>
        /// コントロール権取得完了
        /// </summary>
        /// <param name="responseValue">取得したｵﾍﾟﾚｰ権情報</param>
        public void ClaimControlRightCompleted(String responseValue)
        {
            // The right counts as held only when the reply text contains "enabled". A refusal
            // clears isControl and, when a message box helper is assigned, shows a localized
            // warning. The first time this runs, whether the claim succeeded or not, it also
            // drives the start-up sequence below and then clears isFirstLoad, so later replies
            // only update isControl.
            bool isShow = false;
            if (!(responseValue.Contains("enabled")))
            {
                isControl = false;
                if (MsgBoxEx != null)
                {
                    string message = string.Empty;
                    // If the resource is missing or is not a string, the exception is swallowed
                    // and the warning is shown with an empty message.
                    try
                    {
                        message = (string)this.FindResource("Warning_CanNotGetCameraControlRight");
                    }
                    catch
                    {
                    }
                    MsgBoxEx.Show(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
            else
            {
                isControl = true;
            }

            //1回目読込の場合、プリセット表示となる
            if (isFirstLoad)
            {
                // 指定プリセットのダイアログを表示させる。
                isShow = ShowDialogSpecifiedPreset();

                // On first load, the preset check box is ticked only when no preset dialog was
                // shown and the operation right is held.
                if (isShow == false)
                {
                    //コントロール権持ってる場合は指定プリセットﾁｪｯｸ有効
                    if (isControl == true)
                    {
                        if (SetCheckSpecifiedPresetCheckBox != null)
                        {
                            SetCheckSpecifiedPresetCheckBox(true);
                        }
                    }
                }

                //一回目カメラ制御
                MainBaseLock(true);

                //一回目CreateRegion
                if (GetCameraRuleInfoToCreateRegion != null)
                {
                    GetCameraRuleInfoToCreateRegion();
                }

                // Cleared before RuleIsFirstLoad and the remaining host callbacks run; from this
                // point RefreshButtonCheck starts acting on its argument.
                this.isFirstLoad = false;

                if (RuleIsFirstLoad != null)
                {
                    RuleIsFirstLoad(false);
                }

                //コントロール有効、login有効
                if (SetEnableRuleControl != null)
                {
                    SetEnableRuleControl();
                }

                //保存ボタン切換
                if (SetEnableSaveButton != null)
                {
                    SetEnableSaveButton();
                }
            }
        }

        /// <summary>
        /// コントロール権取得処理できない
        /// </summary>
        public void ControlRightExcept(Exception exception)
        {
            // A failed claim takes the same path as a reply without "enabled": isControl becomes
            // false, the warning is shown, and on first load the start-up sequence still runs.
            ClaimControlRightCompleted("disabled");
        }

        /// <summary>
        /// コントロール権持っているか判別処理
        /// </summary>
        public bool IsControled()
        {
            // Reflects the last claim reply or fetched operation right entry, whichever came most
            // recently.
            return isControl;
        }

        /// <summary>
        /// リフレッシュボタンのチック管理
        /// </summary>
        public void RefreshButtonCheck(bool flg)
        {
            // Ignored until the start-up sequence has cleared isFirstLoad; after that, the refresh
            // button and the preset check box both follow flg.
            if (!isFirstLoad)
            {
                SetEnableRefreshButton(flg);
                SetCheckSpecifiedPresetCheckBox(flg);
            }
        }
        #endregion

        /// <summary>
        /// マウスホイールイベント呼出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel drives the zoom slider only while the slider is visible, and it is hidden
            // once CamType is set to Fixed.
            if (Control_CommonControl_ZoomCtrl.Visibility == Visibility.Visible)
            {
                Control_CommonControl_ZoomCtrl.Control_Slider_ZoomControl_MouseWheel(sender, e);
            }

            // The event is marked handled in every case, including when the zoom slider is hidden,
            // so other handlers that skip handled events do not receive the wheel.
            e.Handled = true;
        }
        #endregion
        //コンスト

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IntelligentCameraControl()
        {
            // Must come first, because every later line touches named sub-controls that it
            // creates.
            InitializeComponent();
            MsgBoxEx = null;

            // Clears all six support flags, one per ControlType value, so every function starts
            // unsupported until a fetch marks it Valid.
            System.Array.Clear(this.isControlsPossibleToUse, 0, Enum.GetValues(typeof(ControlType)).GetLength(0));
            // The sub-controls call back through these delegates, so their claims and commands all
            // pass through ControlRight and ControlCamera with its operation right and camera
            // count handling.
            this.Control_CommonControl_ControlRightCtrl.ControlRight = ControlRight;
            this.Control_CommonControl_ZoomCtrl.ControlZoom = ControlCamera;
            this.Control_CommonControl_PanCtrl.ControlPan = ControlCamera;
            this.Control_CommonControl_TiltCtrl.ControlTilt = ControlCamera;
            this.Control_CommonControl_BacklightRevisionCtrl.ControlBacklightRevision = ControlCamera;
            this.Control_CommonControl_ShadeCorrectionCtrl.ControlShadeCorrection = ControlCamera;
            this.Control_CommonControl_FocusCtrl.ControlFocus = ControlCamera;

            // Adds CameraInformationCompleted to the public delegate that the host invokes with
            // fetched data; if the host assigns the field with = instead of +=, this handler is
            // dropped.
            this.GetCameraInformationCompleted +=
                new CameraInformation.InfoCompletedDelegate(CameraInformationCompleted);
            // Starts with the operation right indicator off and every sub-control disabled,
            // because isControl and all support flags are still false.
            SetEnableCameraControl(false);
        }
    }
}
