/*
 * Hosts a vertical stack of camera adjustment panels and passes the host's delegates and
 * connection flags through to them. It also saves and restores three things in one registry
 * multi-string value: which panels are open, the stack's height limit, and the panel order. The
 * constructor records the markup order by Uid before loading the saved state, and falls back to
 * that order when the saved one cannot be restored. After each connection, the first camera
 * information notice decides whether the PTZ and Focus panels show and sets MinHeight and
 * MaxHeight. That step uses heights loaded by SetDisplayLang.
 */
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.Common.NetWork.WVHttp;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// 調整を行います
    /// </summary>
    public partial class AdminControls : UserControl
    {
        #region 定数
        /// <summary>
        /// 調整コントロールの表示状態を保存するレジストリキー
        /// </summary>
        /// <remarks>
        /// 構成は以下の様にする
        /// [0]:表示状態
        /// [1]:カメラコントロールの高さ
        /// [2]:調整コントロールの並び順
        /// </remarks>
        private const string REGISTRY_KEY_DISPLAY_ADMIN_CONTROL_STATUS = "DisplayAdminControlStatus";

        /// <summary>
        /// フォーカスモードAutoボタンの高さ
        /// </summary>
        private const int FOCUSMODE_AUTO_BUTTON_HEIGHT = 22;

        /// <summary>
        /// 調整コントロール
        /// </summary>
        private enum AdminControlHeight
        {
            /// <summary>PTZ</summary>
            PTZ,

            /// <summary>SSC</summary>
            SSC,

            /// <summary>Focus</summary>
            Focus,

            /// <summary>Exposure</summary>
            Exposure,

            /// <summary>White Balance</summary>
            WB,

            /// <summary>Day/Night</summary>
            DayNight,

            /// <summary>Output Device</summary>
            OutputDevice,

            /// <summary>Custom Memory</summary>
            CustomMemory,

            /// <summary>Quality adjustment</summary>
            QualityAdjustment,

            /// <summary>Receive Image</summary>
            ReceiveImage,

            /// <summary>Haze</summary>
            Haze
        }
        #endregion

        #region 変数

        /// <summary>
        /// レジストリ保存用の定数
        /// </summary>
        [Flags]
        private enum DisplayAdminControlStatus : int
        {
            /// <summary>none</summary>
            None = 0,
            /// <summary>PTZ操作ボタン</summary>
            PTZ = 1,
            /// <summary>シェーディング補正ボタン</summary>
            SSC = 2,
            /// <summary>Focus操作ボタン</summary>
            Focus = 4,
            /// <summary>露出操作ボタン</summary>
            Exposure = 8,
            /// <summary>昼夜画質操作ボタン</summary>
            DayNight = 16,
            /// <summary>WB調整ボタン</summary>
            WB = 32,
            /// <summary>出力機器調整ボタン</summary>
            OutputDevice = 64,
            /// <summary>カスタムメモリ操作ボタン</summary>
            CustomMemory = 128,
            /// <summary>画質調整ボタン</summary>
            QualityAdjustment = 256,
            /// <summary>受信フレームレートボタン</summary>
            ReceiveImage = 512,
            /// <summary>ヘイズ操作ボタン</summary>
            Haze = 1024,
        }

        /// <summary>
        /// カメラ情報のパラメータ
        /// </summary>
        /// <remarks>
        /// カメラ情報パラメータ配列の場所
        /// </remarks>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Each value is the index of the matching entry in cameraInfoParameters and
            /// cameraInfoParametersType, and of the matching slot in the array returned by
            /// GetLastCameraInformationArray, so all three must keep the same order.
            /// </summary>
            PanMovableLimitMax = 0,
            TiltMovableLimitMax = 1,
            ZoomDigitalBoundary = 2,
            ZoomMovableLimitMax = 3,
            FocusList = 4,
        }

        /// <summary>
        /// コントロールカメラ用デリゲート
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera
        {
            // Write-only: the same delegate is handed to the ten panels in the chain below; the
            // frame rate panel is not among them and gets its delegate through ChangeFrameRate
            // instead.
            set
            {
                this.Control_UserControl_PTZ.ControlCamera =
                this.Control_UserControl_ShadeCorrection.ControlCamera =
                this.Control_UserControl_Focus.ControlCamera =
                this.Control_UserControl_Exposure.ControlCamera =
                this.Control_UserControl_WhiteBalance.ControlCamera =
                this.Control_UserControl_NightVision.ControlCamera =
                this.Control_UserControl_OutputDevice.ControlCamera =
                this.Control_UserControl_QualityAdjustment.ControlCamera =
                this.Control_UserControl_CustomMemory.ControlCamera =
                 this.Control_UserControl_Haze.ControlCamera = value;
            }
        }

        /// <summary>
        /// フレームレート変更用デリゲート
        /// </summary>
        public MainPage.ChangeFrameRateDelegate ChangeFrameRate
        {
            // Pure pass-through to the frame rate panel; this control keeps no copy, so a read
            // returns whatever the panel currently holds, as with the next few delegate
            // properties.
            get { return Control_UserControl_FrameRate.ChangeFrameRate; }
            set { Control_UserControl_FrameRate.ChangeFrameRate = value; }
        }

        /// <summary>
        /// H.264状態取得用のデリゲート
        /// </summary>
        public FrameRateControl.ChangeH264StatusCompletedDelegate ChangeH264StatusCompleted
        {
            get { return Control_UserControl_FrameRate.ChangeH264StatusCompleted; }
            set { Control_UserControl_FrameRate.ChangeH264StatusCompleted = value; }
        }

        /// <summary>
        ///受信イメージサイズ用デリゲート
        /// </summary>
        public MainPage.ChangeReceiveJpegImageSizeDelegate ChangeReceiveJpegImageSize
        {
            get { return Control_UserControl_FrameRate.ChangeReceiveJpegImageSize; }
            set { Control_UserControl_FrameRate.ChangeReceiveJpegImageSize = value; }
        }

        /// <summary>
        /// デコードDll解放用デリゲート
        /// </summary>
        public MainPage.UnLoadDecodeDllDeleagete UnLoadDecodeDll
        {
            get { return Control_UserControl_FrameRate.UnLoadDecodeDll; }
            set { Control_UserControl_FrameRate.UnLoadDecodeDll = value; }
        }

        /// <summary>
        /// ステータスメッセージ設定メソッド
        /// </summary>
        public StatusMessageControl.SetStatusMessageDelegate SetStatusMessage
        {
            get { return Control_UserControl_FrameRate.SetStatusMessage; }
            set { Control_UserControl_FrameRate.SetStatusMessage = value; }
        }

        /// <summary>
        /// PTZコントロール状態設定用デリゲート
        /// </summary>
        public PTZControl.ChangeSSPTZControlStateDelegate ChangeSSPTZControlState
        {
            // Forwarded straight to the PTZ panel, which alone holds this delegate.
            get
            {
                return this.Control_UserControl_PTZ.ChangeSSPTZControlState;
            }
            set
            {
                this.Control_UserControl_PTZ.ChangeSSPTZControlState = value;
            }
        }

        /// <summary>
        /// コンボボックスのドロップダウン状態変更デリゲート
        /// (mainpageのcontrolcameramainpageに知らせる用．)
        /// </summary>
        public AdminControlBase.ChangeComboBoxDropDownStateDelegate ChangeComboBoxDropDownState
        {
            // Write-only; only the Exposure, White Balance and frame rate panels receive this
            // delegate, and the other panels are left as they are.
            set
            {
                this.Control_UserControl_Exposure.ChangeComboBoxDropDownState = value;
                this.Control_UserControl_WhiteBalance.ChangeComboBoxDropDownState = value;
                this.Control_UserControl_FrameRate.ChangeComboBoxDropDownState = value;
            }
        }

        /// <summary>
        /// カメラが接続しているか
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// 管理者権限で接続しているか
        /// </summary>
        public bool IsConnectedAdmin
        {
            // Reads true only when both the night vision and custom memory panels hold true; the
            // getter is private, so outside code can set the flag but not read it.
            private get { return (this.Control_UserControl_NightVision.IsConnectedAdmin && this.Control_UserControl_CustomMemory.IsConnectedAdmin); }
            set
            {
                this.Control_UserControl_NightVision.IsConnectedAdmin = value;
                this.Control_UserControl_CustomMemory.IsConnectedAdmin = value;
            }
        }

        /// <summary>
        /// 昼夜フォーカス調整画面を開いているか
        /// </summary>
        public bool IsOpenDayNightFocusControl
        {
            get { return Control_UserControl_NightVision.IsOpenDayNightFocusControl; }
            set { Control_UserControl_NightVision.IsOpenDayNightFocusControl = value; }
        }

        /// <summary>
        /// 昼夜フォーカス調整画面を開け閉めするデリゲート
        /// </summary>
        public NightVisionControl.OpenCloseDayNightFocusControlDelegate OpenDayNightFocusControl
        {
            get { return Control_UserControl_NightVision.OpenCloseDayNightFocusControl; }
            set { Control_UserControl_NightVision.OpenCloseDayNightFocusControl = value; }
        }

        /// <summary>
        /// 昼夜フォーカス調整画面のボタン
        /// </summary>
        public ToggleButton DayNightFocusSettingButton
        {
            // Exposes the night vision panel's toggle button itself; the setter assigns a new
            // reference to that member rather than changing the existing button's state.
            get { return Control_UserControl_NightVision.Control_ToggleButton_DayNightFocusSetting; }
            set { Control_UserControl_NightVision.Control_ToggleButton_DayNightFocusSetting = value; }
        }

        /// <summary>
        /// カスタムメモリ設定画面を開け閉めするデリゲート
        /// </summary>
        public CustomMemoryControl.OpenCloseCustomMemorySettingControlDelegate OpenCustomMemorySettingControl
        {
            get { return Control_UserControl_CustomMemory.OpenCloseCustomMemorySettingControl; }
            set { Control_UserControl_CustomMemory.OpenCloseCustomMemorySettingControl = value; }
        }

        /// <summary>
        /// カスタムメモリ設定画面を開いているか
        /// </summary>
        public bool IsOpenCustomMemorySettingControl
        {
            // IsChecked is a nullable bool read through Value, so the toggle must not be in its
            // null (indeterminate) state when this is read.
            get { return Control_UserControl_CustomMemory.Control_ToggleButton_CustomMemorySettingButton.IsChecked.Value; }
            set { Control_UserControl_CustomMemory.Control_ToggleButton_CustomMemorySettingButton.IsChecked = value; }
        }

        /// <summary>
        /// 接続状態
        /// </summary>
        public Selnevel.Common.NetWork.ConnectionData FrameRateConnectData
        {
            // Write-only; connection data goes only to the frame rate panel.
            set { this.Control_UserControl_FrameRate.ConnectData = value; }
        }

        /// <summary>
        /// 調整コントロールの最大高さ
        /// </summary>
        /// <remarks>
        /// 接続の度に最小になる値
        /// </remarks>
        private int adminControlMaxHeight = int.MinValue;

        /// <summary>
        /// 最低限必要なウィンドウの高さ
        /// WBコントロールが開いている分含まれていない
        /// </summary>
        private double minHeightForPTZ = double.NaN;

        /// <summary>
        /// PTのみ操作の時の最低限必要なウィンドウの高さ
        /// </summary>
        private double minHeightForPT = double.NaN;

        /// <summary>
        /// 最低限必要なウィンドウの高さ
        /// PTZコントロールが開いている分含まれていない
        /// </summary>
        private double minHeightForFix = double.NaN;

        /// <summary>
        /// 接続後初めてカメラ情報取得完了を受けたかどうか
        /// </summary>
        private bool isFirestConnection = true;

        /// <summary>
        /// 高さを保存しているか
        /// </summary>
        private bool isRegisteredRegistryKey = false;

        /// <summary>
        /// 調整ボタンそれぞれの高さ
        /// </summary>
        private double[] adminControlHeights;

        /// <summary>
        /// 受信要求コマンドのパラメータ
        /// </summary>
        private string[] cameraInfoParameters = new string[]
        {
            // パン可動範囲MAX値
			"c.1.pan.limit.max",
            // チルト可動範囲MAX値
			"c.1.tilt.limit.max",
            // デジタルズーム開始値
			"c.1.zoom.d",
            // ズーム可動範囲MAX値
			"c.1.zoom.limit.max",
            // フォーカス制御モードリスト
			"c.1.focus.list"
        };

        /// <summary>
        /// 受信要求コマンドのパラメータの種類
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[]
        {
            // パン可動範囲MAX値
			typeof(int),
            // チルト可動範囲MAX値
			typeof(int),
            // デジタルズーム開始値
			typeof(int),
            // ズーム可動範囲MAX値
			typeof(int),
            // フォーカス制御モードリスト
			typeof(string)
        };

        /// <summary>
        /// Controlsの初期の順番
        /// </summary>
        private string[] defaultControlsOrder;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AdminControls()
        {
            // Must run first so the stack panel and its children exist before their Uids are read.
            this.InitializeComponent();

            // Snapshot of the markup order by Uid, taken before LoadDisplayStatus moves any child;
            // LoadDisplayStatus uses it to put the panels back when the saved order cannot be
            // restored.
            this.defaultControlsOrder = new string[this.Control_StackPanel_AdminControls.Children.Count];

            for (int i = 0; i < this.Control_StackPanel_AdminControls.Children.Count; i++)
            {
                this.defaultControlsOrder[i] = this.Control_StackPanel_AdminControls.Children[i].Uid;
            }

            this.LoadDisplayStatus();
        }

        #endregion

        #region メソッド

        /// <summary>
        /// カメラを切断したら画面を初期状態にします
        /// </summary>
        public void CloseCameraProcess()
        {
            // The flag is cleared first, so a camera information notice that arrives after this
            // point returns before touching the layout or the panels.
            this.IsConnected = false;
            // Assigning null through the properties clears the camera delegate in ten panels and
            // the frame rate delegate in the frame rate panel.
            this.ControlCamera = null;
            this.ChangeFrameRate = null;

            // PTZ and Focus may have been collapsed for the previous camera; showing them again
            // lets the next connection's first notice decide afresh.
            this.Control_UserControl_PTZ.Visibility = Visibility.Visible;
            this.Control_UserControl_Focus.Visibility = Visibility.Visible;
            // Re-arms the one-time layout step in CameraInformationCompleted for the next
            // connection.
            this.isFirestConnection = true;
            // Every panel, the frame rate panel included, then resets its own state.
            this.Control_UserControl_PTZ.CloseCameraProcess();
            this.Control_UserControl_ShadeCorrection.CloseCameraProcess();
            this.Control_UserControl_Focus.CloseCameraProcess();
            this.Control_UserControl_Exposure.CloseCameraProcess();
            this.Control_UserControl_WhiteBalance.CloseCameraProcess();
            this.Control_UserControl_NightVision.CloseCameraProcess();
            this.Control_UserControl_OutputDevice.CloseCameraProcess();
            this.Control_UserControl_QualityAdjustment.CloseCameraProcess();
            this.Control_UserControl_CustomMemory.CloseCameraProcess();
            this.Control_UserControl_FrameRate.CloseCameraProcess();
            this.Control_UserControl_Haze.CloseCameraProcess();
        }

        /// <summary>
        /// Forwards the joystick control state unchanged to the PTZ panel.
        /// </summary>
        public void ChangePTZControlStateInJoystick(bool isControl)
        {
            this.Control_UserControl_PTZ.ChangePTZControlStateInJoystick(isControl);
        }

        /// <summary>
        /// 前回起動時の 調整ボタンの表示状態 と 調整ボタンの高さ をレジストリから読み込む
        /// </summary>
        private void LoadDisplayStatus()
        {
            // The value is expected as a string array: [0] open-panel flags, [1] height limit, [2]
            // comma-separated Uids; no value, or a value of any other type, takes the defaults
            // branch below.
            object value = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_DISPLAY_ADMIN_CONTROL_STATUS);

            string[] registryValue = null;

            // Set only by the saved-order loop; while it stays false the markup order is applied
            // at the end.
            bool isRestoredOrder = false;

            //前回の表示状態を復元する．登録がない場合，フォーカスと出力機器の調整を開く
            if (value != null && (registryValue = value as string[]) != null)
            {
                // Each entry is guarded by the array length, so a shorter saved array still
                // restores its leading parts.
                if (0 < registryValue.Length)
                {
                    int displayStatus = int.MinValue;

                    // An unparsable flag entry leaves every panel's open state as it is in markup.
                    if (int.TryParse(registryValue[0], out displayStatus))
                    {
                        this.SetDisplayStatus((DisplayAdminControlStatus)displayStatus);
                    }
                }

                if (1 < registryValue.Length)
                {
                    // A failed parse or a negative number puts back the int.MinValue sentinel,
                    // meaning no saved limit, and leaves isRegisteredRegistryKey false so the
                    // first connection will not resize the window; the empty string
                    // SaveDisplayStatus writes for a NaN height also lands here.
                    if (!int.TryParse(registryValue[1], out this.adminControlMaxHeight) ||
                       this.adminControlMaxHeight < 0)
                    {
                        this.adminControlMaxHeight = int.MinValue;
                    }
                    else
                    {
                        // 調整コントロールの高さが保存されていたらOK
                        isRegisteredRegistryKey = true;
                    }
                }

                if (2 < registryValue.Length)
                {
                    // Empty entries are dropped, and the saved list is used only when its length
                    // equals the current panel count, so a list saved for a different number of
                    // panels is ignored.
                    string[] orders = registryValue[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    if (orders.Length == this.Control_StackPanel_AdminControls.Children.Count)
                    {
                        // For each saved position src, the panel with that Uid is searched for
                        // from src onward and moved to src. Example: children A, B, C and saved C,
                        // A, B: src 0 finds C at 2 and moves it to the front, giving C, A, B; src
                        // 1 and src 2 find A and B already in place. A saved Uid with no match is
                        // skipped, and that slot keeps whatever panel is there.
                        for (int src = 0; src < orders.Length; src++)
                        {
                            for (int now = src; now < this.Control_StackPanel_AdminControls.Children.Count; now++)
                            {
                                if (this.Control_StackPanel_AdminControls.Children[now].Uid == orders[src])
                                {
                                    UIElement swap = this.Control_StackPanel_AdminControls.Children[now];
                                    this.Control_StackPanel_AdminControls.Children.RemoveAt(now);
                                    this.Control_StackPanel_AdminControls.Children.Insert(src, swap);

                                    // Raised whenever a match is found at the last index; at the
                                    // final src only that index is searched, so finding the last
                                    // saved Uid there always sets it, as src 2 finding B in the
                                    // example above.
                                    if (now == this.Control_StackPanel_AdminControls.Children.Count - 1)
                                    {
                                        // 最後の要素まで並べ替えられた ⇒ 保存された順序を復元できた
                                        isRestoredOrder = true;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no saved value, only Focus and Output Device start open, the same result as
                // flags 4 + 64 = 68.
                this.Control_UserControl_PTZ.IsOpenControl = false;
                this.Control_UserControl_ShadeCorrection.IsOpenControl = false;
                this.Control_UserControl_Focus.IsOpenControl = true;
                this.Control_UserControl_Exposure.IsOpenControl = false;
                this.Control_UserControl_NightVision.IsOpenControl = false;
                this.Control_UserControl_WhiteBalance.IsOpenControl = false;
                this.Control_UserControl_OutputDevice.IsOpenControl = true;
                this.Control_UserControl_CustomMemory.IsOpenControl = false;
                this.Control_UserControl_QualityAdjustment.IsOpenControl = false;
                this.Control_UserControl_FrameRate.IsOpenControl = false;
                this.Control_UserControl_Haze.IsOpenControl = false;
            }

            // Also runs after a partly applied saved order, returning the panels to the markup
            // order captured in the constructor with the same move-to-position loop.
            if (!isRestoredOrder && this.defaultControlsOrder != null && this.Control_StackPanel_AdminControls.Children.Count == this.defaultControlsOrder.Length)
            {
                for (int src = 0; src < this.Control_StackPanel_AdminControls.Children.Count; src++)
                {
                    for (int now = src; now < this.Control_StackPanel_AdminControls.Children.Count; now++)
                    {
                        if (this.Control_StackPanel_AdminControls.Children[now].Uid == this.defaultControlsOrder[src])
                        {
                            UIElement swap = this.Control_StackPanel_AdminControls.Children[now];
                            this.Control_StackPanel_AdminControls.Children.RemoveAt(now);
                            this.Control_StackPanel_AdminControls.Children.Insert(src, swap);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 画面終了時，調整ボタンの表示状態をレジストリに保存します
        /// </summary>
        public void SaveDisplayStatus()
        {
            // Keeps the field in step with what is saved; a NaN MaxHeight becomes the int.MinValue
            // sentinel, otherwise it is rounded up, e.g. 412.3 becomes 413.
            this.adminControlMaxHeight = double.IsNaN(MaxHeight) ? int.MinValue : (int)Math.Ceiling(MaxHeight);

            string[] registryValue = new string[3];

            DisplayAdminControlStatus status = this.GetDisplayStatus();

            registryValue[0] = ((int)status).ToString();
            // An empty string stands for a NaN MaxHeight, which LoadDisplayStatus reads back as no
            // saved limit.
            registryValue[1] = double.IsNaN(MaxHeight) ? string.Empty : ((int)Math.Ceiling(MaxHeight)).ToString();


            // Joins the current Uids in stack order with commas, e.g. panels A then B give "A,B",
            // matching the split in LoadDisplayStatus.
            string orderStr = string.Empty;
            foreach (UIElement element in this.Control_StackPanel_AdminControls.Children)
            {
                if (!string.IsNullOrEmpty(orderStr))
                {
                    orderStr += ",";
                }

                orderStr += element.Uid;
            }

            registryValue[2] = orderStr;

            // Written as a multi-string so it reads back as the string array LoadDisplayStatus
            // expects.
            RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_KEY_DISPLAY_ADMIN_CONTROL_STATUS, registryValue, Microsoft.Win32.RegistryValueKind.MultiString);
            // From now on the first camera information after a connection may resize the parent
            // window to MaxHeight.
            isRegisteredRegistryKey = true;
        }

        /// <summary>
        /// 表示状態を調整ボタンに設定する
        /// </summary>
        /// <param name="status">表示状態</param>
        private void SetDisplayStatus(AdminControls.DisplayAdminControlStatus status)
        {
            // Each panel is open exactly when its bit is set; e.g. 68 = Focus (4) + OutputDevice
            // (64) opens just those two. Bits outside the eleven defined flags have no effect.
            // These flag values are separate from the AdminControlHeight indexes: DayNight is bit
            // 16 and WB bit 32 here, while their height indexes are 5 and 4.
            Control_UserControl_PTZ.IsOpenControl = ((status & DisplayAdminControlStatus.PTZ) == DisplayAdminControlStatus.PTZ);
            Control_UserControl_ShadeCorrection.IsOpenControl = ((status & DisplayAdminControlStatus.SSC) == DisplayAdminControlStatus.SSC);
            Control_UserControl_Focus.IsOpenControl = ((status & DisplayAdminControlStatus.Focus) == DisplayAdminControlStatus.Focus);
            Control_UserControl_Exposure.IsOpenControl = ((status & DisplayAdminControlStatus.Exposure) == DisplayAdminControlStatus.Exposure);
            Control_UserControl_NightVision.IsOpenControl = ((status & DisplayAdminControlStatus.DayNight) == DisplayAdminControlStatus.DayNight);
            Control_UserControl_WhiteBalance.IsOpenControl = ((status & DisplayAdminControlStatus.WB) == DisplayAdminControlStatus.WB);
            Control_UserControl_OutputDevice.IsOpenControl = ((status & DisplayAdminControlStatus.OutputDevice) == DisplayAdminControlStatus.OutputDevice);
            Control_UserControl_CustomMemory.IsOpenControl = ((status & DisplayAdminControlStatus.CustomMemory) == DisplayAdminControlStatus.CustomMemory);
            Control_UserControl_QualityAdjustment.IsOpenControl = ((status & DisplayAdminControlStatus.QualityAdjustment) == DisplayAdminControlStatus.QualityAdjustment);
            Control_UserControl_FrameRate.IsOpenControl = ((status & DisplayAdminControlStatus.ReceiveImage) == DisplayAdminControlStatus.ReceiveImage);
            Control_UserControl_Haze.IsOpenControl = ((status & DisplayAdminControlStatus.Haze) == DisplayAdminControlStatus.Haze);
        }

        /// <summary>
        /// 調整ボタンから表示状態を取得する
        /// </summary>
        private AdminControls.DisplayAdminControlStatus GetDisplayStatus()
        {
            // Inverse of SetDisplayStatus: starts from None and ORs in the bit of each open panel,
            // so the result round-trips through registry entry [0].
            DisplayAdminControlStatus status = DisplayAdminControlStatus.None;

            if (Control_UserControl_PTZ.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.PTZ;
            }
            if (Control_UserControl_ShadeCorrection.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.SSC;
            }
            if (Control_UserControl_Focus.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.Focus;
            }
            if (Control_UserControl_Exposure.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.Exposure;
            }
            if (Control_UserControl_NightVision.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.DayNight;
            }
            if (Control_UserControl_WhiteBalance.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.WB;
            }
            if (Control_UserControl_OutputDevice.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.OutputDevice;
            }
            if (Control_UserControl_CustomMemory.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.CustomMemory;
            }
            if (Control_UserControl_QualityAdjustment.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.QualityAdjustment;
            }
            if (Control_UserControl_FrameRate.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.ReceiveImage;
            }
            if (Control_UserControl_Haze.IsOpenControl)
            {
                status |= DisplayAdminControlStatus.Haze;
            }

            return status;
        }

        /// <summary>
        /// カメラ情報取得完了通知からパラメータを取り出して調整を行います
        /// </summary>
        /// <param name="cameraInfo">カメラ情報</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOperators;
            // values lines up with cameraInfoParameters by index; a null slot is treated below as
            // not reported by the camera.
            object[] values = cameraInfo.GetLastCameraInformationArray(this.cameraInfoParameters, this.cameraInfoParametersType, out cameraOperators);

            bool isPanTilt = false;
            bool isTilt = false;
            // int.MinValue marks a zoom value the camera did not report.
            int digitalBound = int.MinValue;
            int zoomLimitMax = int.MinValue;
            bool isFocusAutoVisible = false;

            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    // The array index is cast straight to CameraInfoParameter, relying on the enum
                    // values matching the parameter order.
                    CameraInfoParameter param = (CameraInfoParameter)i;
                    switch (param)
                    {
                        case CameraInfoParameter.PanMovableLimitMax:
                            // For pan and tilt only their presence matters; the values themselves
                            // are not read.
                            isPanTilt = true;
                            break;
                        case CameraInfoParameter.TiltMovableLimitMax:
                            isTilt = true;
                            break;
                        case CameraInfoParameter.ZoomDigitalBoundary:
                            digitalBound = (int)values[i];
                            break;
                        case CameraInfoParameter.ZoomMovableLimitMax:
                            zoomLimitMax = (int)values[i];
                            break;
                        case CameraInfoParameter.FocusList:
                            // Auto focus counts as available when any comma-separated mode equals
                            // the Auto mode name, ignoring case.
                            string[] focusList = ((string)values[i]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string focus in focusList)
                            {
                                if (focus.Equals(ControlCameraParameter.FocusMode.Auto.ToString(), StringComparison.OrdinalIgnoreCase))
                                {
                                    isFocusAutoVisible = true;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // Tilt reported without pan returns before both the layout and the panel
            // notifications; pan without tilt carries on and is treated as no PTZ.
            if (isTilt && !isPanTilt)
            {
                // チルト情報はあるがパン情報がない場合は何もしない
                return;
            }

            // Returns before any panel is notified, so notices arriving after CloseCameraProcess
            // are dropped.
            if (!this.IsConnected)
            {
                // カメラとの接続を切った
                return;
            }

            if (this.isFirestConnection)
            {
                // Cleared at once so the layout below runs only once per connection.
                this.isFirestConnection = false;

                // The PTZ panel needs both pan and tilt. isEnablePT requires both zoom values to
                // be reported and the digital boundary to equal the zoom limit; Focus is shown
                // only when PTZ is enabled and isEnablePT is false.
                bool isEnablePTZ = (isPanTilt && isTilt);
                bool isEnablePT = (digitalBound != int.MinValue && zoomLimitMax != int.MinValue && digitalBound == zoomLimitMax);

                // Dispatcher.Invoke runs the layout synchronously on the UI thread, so this method
                // may be called from another thread and continues only after the layout is done.
                this.Dispatcher.Invoke(new Action(
                () =>
                {
                    this.Control_UserControl_PTZ.Visibility = isEnablePTZ ? Visibility.Visible : Visibility.Collapsed;
                    this.Control_UserControl_Focus.Visibility = isEnablePTZ && !isEnablePT ? Visibility.Visible : Visibility.Collapsed;

                    // Runs after the visibility change so the first and last visible panels are
                    // found in the new layout.
                    this.SetAdminControlUpDownButtonStatus();

                    // Skipped when there is no WPF Application object, leaving the height limits
                    // untouched.
                    if (Application.Current != null)
                    {
                        double height = double.NaN;

                        // Base height: the PT minimum when isEnablePT, the PTZ minimum when only
                        // PTZ is enabled, otherwise the fixed-camera minimum; all three come from
                        // SetDisplayLang and stay NaN until it has run.
                        if (isEnablePTZ)
                        {
                            height = isEnablePT ? this.minHeightForPT : this.minHeightForPTZ;
                        }
                        else
                        {
                            height = this.minHeightForFix;
                        }

                        // Each open panel's height is added to the base; IsOpenControl is checked
                        // rather than Visibility, so an open but collapsed panel still adds its
                        // height. Example: base 300, Focus 120 and Output Device 80 open, camera
                        // without Auto focus: 300 + (120 - 22) + 80 = 478.
                        double ctrlHeight = height;

                        if (this.Control_UserControl_PTZ.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.PTZ];
                        }
                        if (this.Control_UserControl_ShadeCorrection.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.SSC];
                        }
                        if (this.Control_UserControl_Focus.IsOpenControl)
                        {
                            // The stored Focus height includes the Auto button row, so 22 is taken
                            // off when the camera lists no Auto mode.
                            int focusAutoButtonHeight = (isFocusAutoVisible) ? 0 : FOCUSMODE_AUTO_BUTTON_HEIGHT;
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.Focus] - focusAutoButtonHeight;
                        }
                        if (this.Control_UserControl_Exposure.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.Exposure];
                        }
                        if (this.Control_UserControl_WhiteBalance.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.WB];
                        }
                        if (this.Control_UserControl_NightVision.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.DayNight];
                        }
                        if (this.Control_UserControl_OutputDevice.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.OutputDevice];
                        }
                        if (this.Control_UserControl_CustomMemory.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.CustomMemory];
                        }
                        if (this.Control_UserControl_QualityAdjustment.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.QualityAdjustment];
                        }
                        if (this.Control_UserControl_FrameRate.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.ReceiveImage];
                        }
                        if (this.Control_UserControl_Haze.IsOpenControl)
                        {
                            ctrlHeight += this.adminControlHeights[(int)AdminControlHeight.Haze];
                        }

                        // The sentinel means no saved limit, so the computed height is taken,
                        // truncated to an int. Otherwise the smaller of saved and computed wins,
                        // so the limit never grows past the saved one; saved 400 with computed 478
                        // gives 400.
                        if (this.adminControlMaxHeight == int.MinValue)
                        {
                            this.adminControlMaxHeight = (int)ctrlHeight;
                        }
                        else
                        {
                            this.adminControlMaxHeight = Math.Min(this.adminControlMaxHeight, (int)ctrlHeight);
                        }

                        // MaxHeight never drops below the base height: saved 250 with base 300
                        // gives MaxHeight 300. MinHeight is the base alone, so closing every panel
                        // does not shrink the control below it.
                        this.MaxHeight = Math.Max(height, this.adminControlMaxHeight);
                        this.MinHeight = height;

                        Selnevel.Common.Control.FloatingWindow parent = this.GetParentFloatingWindow();
                        // The window is resized only when a height was loaded from or saved to the
                        // registry; NaN is passed as the width alongside MaxHeight.
                        if (parent != null && this.isRegisteredRegistryKey)
                        {
                            parent.SetWindowSize(new Size(double.NaN, MaxHeight));
                        }
                    }
                }));
            }

            // Runs on every notice, not just the first; each of the ten panels other than the
            // frame rate panel reads what it needs from the same camera information.
            this.Control_UserControl_PTZ.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_ShadeCorrection.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_Focus.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_Exposure.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_WhiteBalance.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_NightVision.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_OutputDevice.CameraInformationCompleted(cameraInfo);
            this.Control_UserControl_CustomMemory.CameraInfomationCompleted(cameraInfo);
            this.Control_UserControl_QualityAdjustment.CameraInfomationCompleted(cameraInfo);
            this.Control_UserControl_Haze.CameraInformationCompleted(cameraInfo);
        }

        /// <summary>
        /// コントロールカメラ実行完了通知
        /// </summary>
        /// <param name="controlCameraParameter">コントロールカメラの種類</param>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            // Only the PTZ panel is told that a camera control finished.
            this.Control_UserControl_PTZ.ControlCameraCompleted(controlCameraParameter);
        }

        /// <summary>
        /// 昼夜カメラ調整パラメータ送信結果通知完了メソッド
        /// </summary>
        /// <param name="param">昼夜カメラ調整パラメータ送信結果</param>
        public void ControlCameraCompleted(OperateDayNightCameraControlParameter param)
        {
            // The day/night result goes only to the custom memory panel.
            this.Control_UserControl_CustomMemory.OperateDayNightCameraControlCompleted(param);
        }

        // 上移動
        private void Control_Button_ControlPositionUp_Click(object sender, RoutedEventArgs e)
        {
            // sender is the panel itself, located by its position in the stack; the panel at index
            // 0 cannot move up.
            int index = Control_StackPanel_AdminControls.Children.IndexOf((UIElement)sender);
            if (index > 0)
            {
                this.Control_StackPanel_AdminControls.Children.RemoveAt(index);

                // Searches backwards for the nearest visible panel and inserts in front of it,
                // jumping over collapsed panels. Example: A, B (collapsed), C with C moving up:
                // after removal A, B; B is skipped, A at 0 is visible, giving C, A, B.
                for (int i = index - 1; 0 <= i; i--)
                {
                    if (this.Control_StackPanel_AdminControls.Children[i].Visibility != Visibility.Collapsed)
                    {
                        this.Control_StackPanel_AdminControls.Children.Insert(i, (UIElement)sender);
                        break;
                    }
                }

                // Refreshes the arrow buttons for the new first and last visible panels.
                this.SetAdminControlUpDownButtonStatus();
            }
        }

        /// <summary>
        /// 下移動
        /// </summary>
        private void Control_Button_ControlPositionDown_Click(object sender, RoutedEventArgs e)
        {
            int index = Control_StackPanel_AdminControls.Children.IndexOf((UIElement)sender);
            // The last panel in the stack cannot move down.
            if (index < Control_StackPanel_AdminControls.Children.Count - 1)
            {
                this.Control_StackPanel_AdminControls.Children.RemoveAt(index);

                // After removal, index points at the old next panel; the first visible one from
                // there is found and the panel is inserted just after it. Example: A, B
                // (collapsed), C with A moving down: after removal B, C; B is skipped, C at 1 is
                // visible, A goes to 2, giving B, C, A.
                for (int i = index; i < this.Control_StackPanel_AdminControls.Children.Count; i++)
                {
                    if (this.Control_StackPanel_AdminControls.Children[i].Visibility != Visibility.Collapsed)
                    {
                        this.Control_StackPanel_AdminControls.Children.Insert(i + 1, (UIElement)sender);
                        break;
                    }
                }

                this.SetAdminControlUpDownButtonStatus();
            }
        }

        /// <summary>
        /// 調整ボタンの上移動，下移動ボタンの表示状態をセットする
        /// </summary>
        private void SetAdminControlUpDownButtonStatus()
        {
            // 最初に表示されているエレメントを調べる
            int index_begin = 0;
            // Finds the first panel that is not collapsed; Hidden panels count as shown.
            for (; index_begin < this.Control_StackPanel_AdminControls.Children.Count; index_begin++)
            {
                if (this.Control_StackPanel_AdminControls.Children[index_begin].Visibility != Visibility.Collapsed)
                {
                    break;
                }
            }

            // Finds the last panel that is not collapsed, scanning from the end.
            int index_end = this.Control_StackPanel_AdminControls.Children.Count - 1;
            // 最後に表示されているエレメントを調べる
            for (; 0 <= index_end; index_end--)
            {
                if (this.Control_StackPanel_AdminControls.Children[index_end].Visibility != Visibility.Collapsed)
                {
                    break;
                }
            }

            // Every child is treated as an AdminControlBase with up and down position buttons.
            AdminControlBase beginAdminControl = this.Control_StackPanel_AdminControls.Children[index_begin] as AdminControlBase;
            AdminControlBase endAdminControl = this.Control_StackPanel_AdminControls.Children[index_end] as AdminControlBase;

            // Hidden rather than Collapsed keeps each button's space, so the row does not shift;
            // the first panel's down button also gets a right margin of 20.
            beginAdminControl.Control_Button_ControlPositionUp.Visibility = Visibility.Hidden;
            beginAdminControl.Control_Button_ControlPositionDown.Visibility = Visibility.Visible;
            Thickness beginDownButtonMargin = beginAdminControl.Control_Button_ControlPositionDown.Margin;
            beginDownButtonMargin.Right = 20;
            beginAdminControl.Control_Button_ControlPositionDown.Margin = beginDownButtonMargin;

            // When only one panel is visible it is both first and last, and these later settings
            // leave it with the up button shown and the down button hidden.
            endAdminControl.Control_Button_ControlPositionUp.Visibility = Visibility.Visible;
            endAdminControl.Control_Button_ControlPositionDown.Visibility = Visibility.Hidden;
            // The last panel's down-button margin is read here and applied below to every panel in
            // between.
            Thickness endDownButtonMargin = endAdminControl.Control_Button_ControlPositionDown.Margin;

            // Panels strictly between first and last, collapsed ones included, get both buttons
            // shown.
            for (int i = index_begin + 1; i < index_end; i++)
            {
                AdminControlBase whichAdminControl = this.Control_StackPanel_AdminControls.Children[i] as AdminControlBase;

                whichAdminControl.Control_Button_ControlPositionUp.Visibility = Visibility.Visible;
                whichAdminControl.Control_Button_ControlPositionDown.Visibility = Visibility.Visible;
                whichAdminControl.Control_Button_ControlPositionDown.Margin = endDownButtonMargin;
            }

            return;
        }

        // 調整コントロールを前に出す
        private void Control_UserControl_AdminControls_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Handled in the tunnelling preview phase, so any left click inside the stack brings
            // the hosting floating window to the top before the clicked child handles it.
            Selnevel.Common.Control.FloatingWindow parent = this.GetParentFloatingWindow();
            if (parent != null)
            {
                parent.ShowTop();
            }
        }

        /// <summary>
        /// レジストリからフレームレートにかかわるステータスをロードします
        /// </summary>
        /// <param name="isAutoFrameRate">
        /// HC共用：AutoFramerateServerの有効/無効
        /// VBAdminPlugin:不使用
        /// </param>
        /// <param name="frameRate">フレームレート</param>
        public void LoadFramerateStatus(ref bool isAutoFrameRate, ref int frameRate)
        {
            this.Control_UserControl_FrameRate.LoadFramerateStatus(ref isAutoFrameRate, ref frameRate);
        }

        /// <summary>
        /// レジストリにフレームレートにかかわるステータスを保存します
        /// </summary>
        public void SaveFramerateStatus()
        {
            Control_UserControl_FrameRate.SaveFramerateStatus();
        }

        /// <summary>
        /// 親のフローティングウィンドウを探す
        /// </summary>
        /// <returns>親のフローティングウィンドウ / null</returns>
        private Selnevel.Common.Control.FloatingWindow GetParentFloatingWindow()
        {
            // Walks the logical Parent chain and returns the first FloatingWindow found; null when
            // the control is not hosted in one, which both callers check.
            FrameworkElement parent = this;

            while ((parent = parent.Parent as FrameworkElement) != null)
            {
                if (parent is Selnevel.Common.Control.FloatingWindow)
                {
                    return parent as Selnevel.Common.Control.FloatingWindow;
                }
            }

            return null;
        }

        /// <summary>
        /// 表示言語を変更する
        /// </summary>
        public void SetDisplayLang()
        {
            // Per-language panel heights; the order must match AdminControlHeight, which
            // CameraInformationCompleted uses as the index.
            this.adminControlHeights = new double[]
            {
                (double)AdminViewerResource.GetResource("Height_AdminControl_PTZ"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_SSC"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_FOC"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_EXP"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_WB"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_NV"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_OPD"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_CM"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_QA"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_FR"),
                (double)AdminViewerResource.GetResource("Height_AdminControl_HAZE"),
            };

            // Base heights for the PT, PTZ and fixed cases; until this runs they are NaN and
            // adminControlHeights is null, so it must run before the first camera information
            // notice.
            this.minHeightForPTZ = (double)AdminViewerResource.GetResource("MinHeight_AdminControlForPTZ");
            this.minHeightForPT = (double)AdminViewerResource.GetResource("MinHeight_AdminControlForPT");
            this.minHeightForFix = (double)AdminViewerResource.GetResource("MinHeight_AdminControlForFIX");

            // The frame rate panel then updates its own language-dependent content.
            this.Control_UserControl_FrameRate.SetDisplayLang();
        }
        #endregion
    }
}
