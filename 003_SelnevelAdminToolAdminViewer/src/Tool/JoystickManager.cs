/*
 * Polls a joystick through a native DirectInput wrapper on thread-pool timers and turns its stick
 * and buttons into camera pan/tilt/zoom, preset and home-position requests, which it sends through
 * delegates the owner assigns. The constructor hooks the main window's message procedure to track
 * focus and arms a one-shot initialization timer. Once initialization succeeds, a 100 ms polling
 * timer re-arms itself after each poll. Polls act only while the window has focus and the
 * operation is not terminated. That terminated flag is cleared only by CameraInformationCompleted
 * once pan, tilt and zoom limits have all arrived. The control-right, snapshot-control and
 * joystick-control flags are shared by all three per-poll handlers and gate one another.
 */
using System;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Selnevel.Common;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// Joystick制御を実行するクラス
    /// </summary>
    public class JoystickManager : PTZStateByMovement
    {
        #region Position Parameters
        // ボタン
        private const int CONTROL_RIGHT_BUTTON_NO      = 10;    // コントロール権ボタン

        /// <summary>
        /// Sentinel meaning no preset or home button is pressed; it is also the starting value of
        /// the previous-button state.
        /// </summary>
        private const int PRESET_HOME_BUTTON_NO_SELECTED              =   -1;    // PresetホームportisionボタンNo
        /// <summary>
        /// Preset buttons are joystick buttons 0 to 9, which map straight to preset indexes 0 to 9
        /// in PresetInformations.
        /// </summary>
        private const int PRESET_BUTTON_NO_MIN          =    0;	// PresetボタンNo最小値
        private const int PRESET_BUTTON_NO_MAX          =    9;	// PresetボタンNo最大値
        /// <summary>
        /// Button 11 sits outside the preset range, so a home press can be told apart from any
        /// preset index.
        /// </summary>
        private const int HOME_POSITION_BUTTON_NO      = 11;    // ホームポジションボタン
        #endregion

        #region Window message ID
        /// <summary>
        /// Standard Win32 focus-gained message ID, handled in WndProc.
        /// </summary>
        private const int WM_SETFOCUS   = 0x0007;
        /// <summary>
        /// Standard Win32 focus-lost message ID; receiving it stops any joystick-driven movement.
        /// </summary>
        private const int WM_KILLFOCUS  = 0x0008;
        #endregion

        #region Delegate
        /// <summary>
        /// Invoked when the control-right button is pressed while control is not held; the bool
        /// result is not read here.
        /// </summary>
        public delegate bool ClaimControlRightDelegate();
        /// <summary>
        /// Invoked when the control-right button is pressed while control is held; the bool result
        /// is not read here.
        /// </summary>
        public delegate bool YieldControlRightDelegate();
        public delegate void ChangePTZControlStateInJoystickDelegate(bool isControl);
        public delegate void NotifyJoystickOperationAmountDelegate( int x, int y );
        #endregion

        #region Public Events
        // コントロール権、PTZコントロール状態をJoystick制御で変更した場合に呼び出し元へ通知する
        public ClaimControlRightDelegate ClaimControlRight;  
        /// <summary>
        /// All the delegates below are checked for null before each call, so an unassigned one
        /// simply skips that action.
        /// </summary>
        public YieldControlRightDelegate YieldControlRight;
        /// <summary>
        /// Receives every pan/tilt/zoom, stop, preset and home request; the first argument selects
        /// a synchronous call and is true only from TerminateJoystickOperation.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;  
        /// <summary>
        /// Reports whether the camera is currently being moved by the joystick; true comes from the
        /// base class's IsControlPTZ, and false comes after a stop.
        /// </summary>
        public ChangePTZControlStateInJoystickDelegate ChangePTZControlStateInJoystick;
        /// <summary>
        /// Reports the stick deflection with values inside the start margin reported as 0, and
        /// reports (0, 0) after a stop.
        /// </summary>
        public NotifyJoystickOperationAmountDelegate NotifyJoystickOperationAmount;
        #endregion

        #region Private Field
        /// <summary>
        /// JoystickによるPTZ制御が有効かを保持
        /// true: 有効
        /// false: 無効
        /// </summary>
        private bool isEnabledPTZ = false;

        /// <summary>
        /// One-shot timer that retries native initialization every 500 ms until it returns 0.
        /// </summary>
        private Timer initializeDirectInputTimer;
        /// <summary>
        /// One-shot timer re-armed at the end of each poll, so two polls never overlap.
        /// </summary>
        private Timer updateInputStateTimer;

        /// <summary>
        /// Written through IsControlRight so that losing control always sends a stop first.
        /// </summary>
        private bool isControlRight = false;                                    // コントロール権がMVにあるかを保持

        /// <summary>
        /// Joystick制御がアクティブかどうかを保持
        /// true: WM_SETFOCUS受信(アプリケーションあり)
        /// false: WM_KILLFOCUS受信(アプリケーションなし)
        /// </summary>
        private bool isActive = true;

        /// <summary>
        /// Retry delay in milliseconds for initialization, used both at startup and after a failed
        /// poll.
        /// </summary>
        private int INITIALIZE_DIRECTINPUT_TIMER_INTERVAL = 500;
        private int UPDATE_INPUT_STATE_TIMER_INTERVAL = 100;

        /// <summary>
        /// Filled in place by the native UpdateInputState; the control methods read it only after a
        /// successful update.
        /// </summary>
        private JoystickDLLManager.DIJOYSTATE2 joystickState = new JoystickDLLManager.DIJOYSTATE2();

        /// <summary>
        /// Last sampled state of the control-right button, used to act once per press edge instead
        /// of on every poll.
        /// </summary>
        private bool preSontrolRightButtonState = false;                        // 1つ前のコントロール権ボタン状態
        private bool isSSPTZControl = false;                                    // SunapshotPanel, Tool(AddMotionDetectionWindow, PresetPositionMenu)の操作時に
                                                                                // 上記のパネル or Tool内のボタンより、PTZ制御を行った場合のJoystick制御を無効にする判定用

        private PresetInformations presetInfos = new PresetInformations();  // プリセット位置情報保持クラス
        /// <summary>
        /// Both this and presetInfos are replaced with empty instances on termination and refilled
        /// by CameraInformationCompleted.
        /// </summary>
        private HomePositionInformation homePositionInfo = new HomePositionInformation();  // ホームポジション位置情報保持クラス

        /// <summary>
        /// Last selected preset or home button, so a held button triggers only one move.
        /// </summary>
        private int prePresetAndHomePosButtonState = PRESET_HOME_BUTTON_NO_SELECTED; // 1つ前のPresetHomポジションボタン状態
    
        // Joystick操作を続行できなくなった場合(視野角情報が取得できない機種、API)、
        // 「初期状態」、「SecurityPolicy(アプリケーション単位】でJoystick操作が無効になった」場合、
        // そのApplicationでのJoystick操作が無効となる
        private bool isTerminatedJoystickOperation = true;

        /// <summary>
        /// The setter runs StopPTZ before storing false, while the old true value is still in
        /// place, because StopPTZ sends nothing unless control is held.
        /// </summary>
        public bool IsControlRight                                              // 読み書きはpublicとする
        {
            get { return this.isControlRight; }
            set
            {
                if (!value)
                {
                    StopPTZ(false); // コントロール権が変わったので必ずStopをかける
                }
                this.isControlRight = value;
            }
        }

        /// <summary>
        /// Set from IsControlPTZ after each joystick move and cleared by StopPTZ; while it is true,
        /// the control-right and preset/home buttons are ignored.
        /// </summary>
        private bool isJoystickControl = false;                                   // PTZコントロールがJoystickに変化したかを保持

        /// <summary>
        /// Application Handle for object[JoystickManager] creator
        /// </summary>
        private IntPtr ancestorHandle = IntPtr.Zero;

        #region Camera Information Parameter
        /// <summary>
        /// Each member's ordinal indexes cameraInfoParameters, cameraInfoParametersType and the
        /// returned value array, so all three must keep the same order.
        /// </summary>
        private enum CameraInfoParameter
        {
            ControlRight,               // コントロール権
            PanMovableLimitMax,         // パン 可動範囲MAX
            TiltMovableLimitMax,        // チルト可動範囲MAX
            ZoomMovableLimitMax,        // ズーム可動範囲MAX
            PanSpeedMin,                // パン回転方向最遅速度
            TiltSpeedMin,               // チルト回転方向最遅速度
            PanSpeedRatioMin,           // パン回転方向比例角度速度最遅速度
            TiltSpeedRatioMin,          // チルト回転方向比例角度速度最遅速度
        }
        private string[] cameraInfoParameters =
            {
                "s.control",
                "c.1.pan.limit.max",
                "c.1.tilt.limit.max",
                "c.1.zoom.limit.max",
                "c.1.pan.speed.min",
                "c.1.tilt.speed.min",
                "c.1.pan.speed.ratio.min",
                "c.1.tilt.speed.ratio.min",
            };
        /// <summary>
        /// Only the control entry is a string; the limits and speeds are read as int and cast
        /// straight to int in CameraInformationCompleted.
        /// </summary>
        private Type[] cameraInfoParametersType =
            {
                typeof(string),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
            };
        #endregion

        /// <summary>
        /// Registry key for the stick dead-zone margin that is applied to both the pan and tilt
        /// axes.
        /// </summary>
        private readonly string BEGINNING_MARGIN_KEY_NAME = "PTZControlAngleMargin";   // 余白の値を操作する際に使用するキー名
        #endregion

        #region Contractor
        /// <summary>
        /// The hook and ancestor lookup are skipped when there is no running App with a main
        /// window; polling is still started either way.
        /// </summary>
        public JoystickManager()
        {
            if (null != System.Windows.Application.Current && null != ((App)System.Windows.Application.Current).MainWindow)
            {
                // Adds WndProc to the main window's message chain so focus changes can enable or
                // disable polling work.
                HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(((App)System.Windows.Application.Current).MainWindow).Handle);
                source.AddHook(WndProc);
                // Flag 2 is GetAncestor's GA_ROOT, which gives the top-level window that
                // DirectInput is bound to.
                this.ancestorHandle = GetAncestor(new WindowInteropHelper(((App)System.Windows.Application.Current).MainWindow).Handle, 2);
            }
            // The polling timer is created disarmed; only a successful initialization callback
            // starts it.
            updateInputStateTimer = new Timer(new TimerCallback(UpdateInputStateTimerCallback));
            initializeDirectInputTimer = new Timer(new TimerCallback(InitializeDirectInputTimerCallback));
            // Starts the first initialization attempt 500 ms after construction, as a one-shot.
            initializeDirectInputTimer.Change(INITIALIZE_DIRECTINPUT_TIMER_INTERVAL, Timeout.Infinite);
            //余白の値をレジストリから読み込む
            object value = RegistryControlForVBAdminTools.ReadRegistryValue(BEGINNING_MARGIN_KEY_NAME);
            // A missing or non-int registry value falls back to 10, and the result is clamped to 0
            // to 100; for example 150 becomes 100, -5 becomes 0, and missing becomes 10.
            BeginningAnglePlayPanDirection = BeginningAnglePlayTiltDirection =
                Math.Min(Math.Max(((value != null && value is int) ? (int)value : CONTROL_RIGHT_BUTTON_NO), 0), 100);
        }

        #endregion

        #region WndProc
        /// <summary>
        /// Runs on the UI thread and only updates isActive; it returns zero without setting
        /// handled, so the window still processes the focus messages.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // アプリケーションでのJoystick制御が有効になったときにこのイベントが発生する
                case WM_SETFOCUS:
                    isActive = true;
                    break;

                // アプリケーションでのJoystick制御が無効になったときにこのイベントが発生する
                case WM_KILLFOCUS:
                    isActive = false;
                    // Movement started before focus was lost is stopped at once, because later
                    // polls skip all control while isActive is false.
                    StopPTZ(false);
                    break;
            }
            return (IntPtr.Zero);
        }
        #endregion

        #region RCU PTZ Control State wiil change, necessitating cancel SunapshotPanel, Tool(AddMotionDetectionWindow, PresetPositionMenu) Control
        /// <summary>
        /// SunapshotPanel, Tool(AddMotionDetectionWindow, PresetPositionMenu)でPTZ制御が開始、終了したときの状態を外部から受け取る
        /// </summary>
        /// <param name="isControl">状態</param>
        public void ChangeSSPTZControlState(bool isControl)
        {
            // While true, the stick, control-right button and preset buttons are all ignored, so
            // the joystick does not compete with panel-driven PTZ.
            this.isSSPTZControl = isControl;
        }
        #endregion

        #region TerminateJoystickOperation
        /// <summary>
        /// Joystick操作が操作できなくなったときに外部から受け取る
        /// </summary>
        public void TerminateJoystickOperation()
        {
            // Setting this first makes any poll already running skip the control handlers from its
            // next pass on.
            this.isTerminatedJoystickOperation = true;
            // Runs while ControlCamera is still assigned, so the synchronous stop is actually sent
            // before the delegates are cleared below.
            StopPTZ(true);
            this.ClaimControlRight = null;
            this.YieldControlRight = null;
            this.ControlCamera = null;
            // The setter calls StopPTZ again, but ControlCamera is null by now, so nothing more is
            // sent.
            this.IsControlRight = false;
            this.homePositionInfo = new HomePositionInformation();
            this.presetInfos = new PresetInformations();

            this.isSSPTZControl = false;
            this.isJoystickControl = false;
        }
        #endregion

        #region StopPTZ
        /// <summary>
        /// Joystick制御が無効になったとき、MVのコントロール権がなくなったときにJoytickでのPTZ制御を終了させる
        /// </summary>
        private void StopPTZ(bool isSync)
        {
            // Sends nothing unless ControlCamera is set and control is held, and also nothing if
            // the base class returns no stop parameter.
            ControlCameraParameter param = null;
            if ((null != this.ControlCamera) && this.IsControlRight)
            {
                if (null != (param = GetControlCameraParameterForStop()))
                {
                    this.ControlCamera(isSync, param);
                    // PTZを実行した場合
                    if (null != this.ChangePTZControlStateInJoystick)
                    {
                        // PTZ状態が変わった
                        this.ChangePTZControlStateInJoystick(this.isJoystickControl = false);
                    }
                    if (null != this.NotifyJoystickOperationAmount)
                    {
                        this.NotifyJoystickOperationAmount(0, 0);
                    }
                }
            }
        }
        #endregion

        #region CameraInformationCompleted
        /// <summary>
        /// 可動範囲情報のみを取得したときに呼び出す
        /// </summary>
        /// <param name="cameraInfo">CameraInfomation</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // Values come back in the order of cameraInfoParameters, and a null entry means that
            // parameter was not in the last response.
            CameraInformation.CameraOperator[] operators;
            object[] infos = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out operators);

            bool panMovableLimitMaxIsFilled = false;
            bool tiltMovableLimitMaxIsFilled = false;
            bool zoomMovableLimitMaxIsFilled = false;
            for (int i = 0; i < infos.Length; i++)
            {
                if (null != infos[i])
                {
                    switch ((CameraInfoParameter)i)
                    {
                        case CameraInfoParameter.ControlRight:                      // コントロール権
                            // Any control string containing "enabled" grants control; any other
                            // non-null value revokes it through the setter, which first stops
                            // movement.
                            this.IsControlRight = ((string)infos[i]).Contains("enabled");
                            break;
                        case CameraInfoParameter.PanMovableLimitMax:                // パン可動範囲最大値
                            panMovableLimitMaxIsFilled = true;
                            break;
                        case CameraInfoParameter.TiltMovableLimitMax:               // チルト可動範囲最大値
                            tiltMovableLimitMaxIsFilled = true;
                            break;
                        case CameraInfoParameter.ZoomMovableLimitMax:               // ズーム可動範囲最大値
                            zoomMovableLimitMaxIsFilled = true;
                            // Only the zoom limit value is used; the pan and tilt limits just mark
                            // that they were received.
                            CalculateAbsoluteSpeedFastest((int)infos[i]);
                            break;
                        case CameraInfoParameter.PanSpeedMin:                       // パン回転方向最遅速度
                            PanDirectionAbsoluteSpeedSlowest = (int)infos[i];
                            break;
                        case CameraInfoParameter.TiltSpeedMin:                      // チルト回転方向最遅速度
                            TiltDirectionAbsoluteSpeedSlowest = (int)infos[i];
                            break;
                        case CameraInfoParameter.PanSpeedRatioMin:                  // パン回転方向比例角度速度最遅速度
                            PanDirectionProportionallyAngleSpeedSlowest = (int)infos[i];
                            break;
                        case CameraInfoParameter.TiltSpeedRatioMin:                 // チルト回転方向比例角度速度最遅速度
                            TiltDirectionProportionallyAngleSpeedSlowest = (int)infos[i];
                            break;
                    }
                }
            }
            // Joystick operation is enabled only when pan, tilt and zoom limits all came in the
            // same response; a partial response leaves the state unchanged.
            if (panMovableLimitMaxIsFilled && tiltMovableLimitMaxIsFilled && zoomMovableLimitMaxIsFilled)
            {
                if (this.isTerminatedJoystickOperation)
                {
                    this.isTerminatedJoystickOperation = false;
                    isEnabledPTZ = true;
                }
            }

            // In the shown code isEnabledPTZ is never reset to false after this, so preset and
            // home data keep refreshing on later calls even after termination.
            if (isEnabledPTZ)
            {
                this.homePositionInfo.CameraInformationCompleted(cameraInfo);
                this.presetInfos.CameraInformationCompleted(cameraInfo);
            }
        }
        #endregion

        #region Timer Callback
        /// <summary>
        /// DirectInputの初期化を行う
        /// 成功したら入力状態の更新を開始し、失敗したら再度初期化を試みる
        /// </summary>
        private void InitializeDirectInputTimerCallback(object state)
        {
            // Disarms first so a slow native call cannot let the timer fire again before this
            // attempt finishes.
            this.initializeDirectInputTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // A return of 0 means success; on a 64-bit process the wrapper returns 1 without
            // calling native code, so this keeps retrying every 500 ms.
            if (0 == JoystickDLLManager.InitializeDirectInput(this.ancestorHandle))
            {
                this.updateInputStateTimer.Change(UPDATE_INPUT_STATE_TIMER_INTERVAL, Timeout.Infinite);
                return;
            }
            this.initializeDirectInputTimer.Change(INITIALIZE_DIRECTINPUT_TIMER_INTERVAL, Timeout.Infinite);
        }

        /// <summary>
        /// Joystickの入力状態を更新し、各制御を行う
        /// 取得に失敗したらPTZを停止して初期化からやり直す
        /// </summary>
        private void UpdateInputStateTimerCallback(object state)
        {
            // Disarmed for the whole callback and re-armed at the end, so the 100 ms is measured
            // from the end of one poll to the start of the next.
            this.updateInputStateTimer.Change(Timeout.Infinite, Timeout.Infinite);
            if (0 != JoystickDLLManager.UpdateInputState(ref this.joystickState))
            {
                // A failed read stops any joystick movement and goes back to initialization,
                // leaving polling disarmed until that succeeds.
                StopPTZ(false);
                this.initializeDirectInputTimer.Change(INITIALIZE_DIRECTINPUT_TIMER_INTERVAL, Timeout.Infinite);
                return;
            }
            if (this.isActive && !this.isTerminatedJoystickOperation)
            {
                // Order matters: control-right toggles first, then stick PTZ sets
                // isJoystickControl, which the preset/home step checks right after in the same
                // poll.
                ControlControlRight();
                ControlPTZ();
                ControlPresetAndHomePosition();
            }
            this.updateInputStateTimer.Change(UPDATE_INPUT_STATE_TIMER_INTERVAL, Timeout.Infinite);
        }
        #endregion

        #region ControlControlRight
        /// <summary>
        /// コントロール権ボタンが押されたときにコントロール権の取得、解放を行う
        /// </summary>
        private void ControlControlRight()
        {
            // Bit 0x80 of a DirectInput button byte marks the button as pressed.
            bool buttonState = (0 != (this.joystickState.rgbButtons[CONTROL_RIGHT_BUTTON_NO] & 0x80));
            // The previous state is stored only when not blocked, so a button held through a
            // blocked period counts as a new press once the block ends.
            if ((this.preSontrolRightButtonState != buttonState) && !this.isSSPTZControl && !this.isJoystickControl)
            {
                this.preSontrolRightButtonState = buttonState;
                // Only the press edge toggles control; the release edge just records the state.
                if (buttonState)
                {
                    if (this.IsControlRight)
                    {
                        if (null != this.YieldControlRight)
                        {
                            this.YieldControlRight();
                        }
                    }
                    else if (null != this.ClaimControlRight)
                    {
                        this.ClaimControlRight();
                    }
                }
            }
        }
        #endregion

        #region ControlPTZ
        /// <summary>
        /// Joystickの傾きに応じてPTZ制御を行う
        /// </summary>
        private void ControlPTZ()
        {
            // The stick is read on every poll while control is held; the base class decides from
            // the axes whether a new camera request is needed.
            if ((null != this.ControlCamera) && this.IsControlRight && !this.isSSPTZControl)
            {
                ControlCameraParameter param = null;
                if (null != (param = GetControlCameraParameterForControl(this.joystickState.lX, this.joystickState.lY, this.joystickState.lZ)))
                {
                    this.ControlCamera(false, param);
                    if (null != this.ChangePTZControlStateInJoystick)
                    {
                        // PTZ状態が変わった
                        this.ChangePTZControlStateInJoystick(this.isJoystickControl = IsControlPTZ);
                    }
                }
                if (null != this.NotifyJoystickOperationAmount)
                {
                    // Deflections at or inside the margin are reported as 0; for example, with a
                    // margin of 10, lX 8 is sent as 0 and lX -25 is sent as -25.
                    this.NotifyJoystickOperationAmount(
                        (Math.Abs(this.joystickState.lX) > BeginningAnglePlayPanDirection) ? this.joystickState.lX : 0,
                        (Math.Abs(this.joystickState.lY) > BeginningAnglePlayTiltDirection) ? this.joystickState.lY : 0);
                }
            }
        }
        #endregion

        #region ControlPresetAndHomePosition
        /// <summary>
        /// プリセットボタン、ホームポジションボタンが押されたときに該当位置へ移動する
        /// </summary>
        private void ControlPresetAndHomePosition()
        {
            // Skipped while the stick is moving the camera, so a preset or home jump never
            // interrupts a joystick move.
            if ((null != this.ControlCamera) && this.IsControlRight && !this.isSSPTZControl && !this.isJoystickControl)
            {
                int buttonNo = PRESET_HOME_BUTTON_NO_SELECTED;
                // Scanning from 9 down to 0 leaves the lowest pressed preset number; for example,
                // with buttons 3 and 7 both held, the result is 3.
                for (int index = PRESET_BUTTON_NO_MAX; index >= PRESET_BUTTON_NO_MIN; index--)
                {
                    if (0 != (this.joystickState.rgbButtons[index] & 0x80))
                    {
                        buttonNo = index;
                    }
                }
                // Home overrides any preset held at the same time; for example, buttons 3 and 11
                // together select home.
                if (0 != (this.joystickState.rgbButtons[HOME_POSITION_BUTTON_NO] & 0x80))
                {
                    buttonNo = HOME_POSITION_BUTTON_NO;
                }
                // Acts only on a change, so holding a button sends one move, and releasing
                // everything resets to -1 so the same button can fire again.
                if (this.prePresetAndHomePosButtonState != buttonNo)
                {
                    this.prePresetAndHomePosButtonState = buttonNo;
                    if (PRESET_HOME_BUTTON_NO_SELECTED != this.prePresetAndHomePosButtonState)
                    {
                        if (HOME_POSITION_BUTTON_NO == this.prePresetAndHomePosButtonState)
                        {
                            if (this.homePositionInfo.IsFill)
                            {
                                this.ControlCamera(false, this.homePositionInfo.CameraParameter);
                            }
                        }
                        else if (!string.IsNullOrEmpty(this.presetInfos.GetPresetName(this.prePresetAndHomePosButtonState)))
                        {
                            this.ControlCamera(false, this.presetInfos.GetPresetInfo(this.prePresetAndHomePosButtonState).CameraParameter);
                        }
                    }
                }
            }
        }
        #endregion

        #region DllImport
        /// <summary>
        /// Used only to get the main window's root handle for DirectInput initialization.
        /// </summary>
        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        /// <summary>
        /// Joystickパッケージの管理用クラス
        /// 各機能の呼び出しのみを行い、実際の処理はパッケージ内で行う
        /// </summary>
        private class JoystickDLLManager
        {
            /// <summary>
            /// ボタン状態保持構造体
            /// </summary>
            public struct DIJOYSTATE2
            {
                /// <summary>
                /// The field order and the fixed array sizes copy DirectInput's DIJOYSTATE2 layout
                /// exactly, because the native call writes into this struct by reference.
                /// </summary>
                public int lX;
                public int lY;
                public int lZ;
                public int lRx;
                public int lRy;
                public int lRz;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
                public int[] rglSlider;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
                public uint[] rgdwPOV;
                /// <summary>
                /// 128 button bytes; the code reads indexes 0 to 9, 10 and 11.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
                public byte[] rgbButtons;
                public int lVX;
                public int lVY;
                public int lVZ;
                public int lVRx;
                public int lVRy;
                public int lVRz;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
                public int[] rglVSlider;
                public int lAX;
                public int lAY;
                public int lAZ;
                public int lARx;
                public int lARy;
                public int lARz;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
                public int[] rglASlider;
                public int lFX;
                public int lFY;
                public int lFZ;
                public int lFRx;
                public int lFRy;
                public int lFRz;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
                public int[] rglFSlider;
            }

            /// <summary>
            /// dll初期化用メソッド
            /// dllを使ってdirectInputを初期化する
            /// </summary>
            public static int InitializeDirectInput(IntPtr hDlg)
            {
                // The native library is called only when pointers are 4 bytes; any other process
                // size reports failure (1).
                return (IntPtr.Size == 4 ? JoystickDLLManager32.InitializeDirectInput(hDlg) : 1);
            }

            /// <summary>
            /// ボタンの状態更新用メソッド
            /// dllを使いbuttunsStateに全ボタンの状態を格納する
            /// </summary>
            public static int UpdateInputState(ref DIJOYSTATE2 pButtunsState)
            {
                // Called without the size check; it is reached only after InitializeDirectInput
                // has returned 0.
                return JoystickDLLManager32.UpdateInputState(ref pButtunsState);
            }

            private class JoystickDLLManager32
            {
                /// <summary>
                /// Both entry points return 0 on success, which is how the timer callbacks read
                /// them.
                /// </summary>
                [DllImport("Joystick.dll", CharSet = CharSet.Auto)]
                public static extern int InitializeDirectInput(IntPtr hDlg);

                [DllImport("Joystick.dll", CharSet = CharSet.Auto)]
                public static extern int UpdateInputState(ref DIJOYSTATE2 pButtunsState);
            }
        }
        #endregion
    }
}
