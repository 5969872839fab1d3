/*
 * Builds the main viewer page and prepares it before it is first shown. It loads the
 * garbage-collection pacing settings from the registry and collects monitor information. It then
 * tries to open a JavaScript bridge in the hosting browser, falling back to the thread's UI
 * culture for the display language. Unless the App's IsKeepStartingSetup flag is set (or there is
 * no Application), it sets software rendering when asked, creates the memory-watch and FPS timers,
 * and places each control into its floating window. It also wires the events that connect the
 * controls, the joystick manager and this page, and records the normal-mode layout values used to
 * restore the page after full screen.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork;
using Selnevel.Common.Tools;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.h264;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.AdminTool.AdminCommon;
using Selnevel.AdminTool.AdminViewer;

namespace Selnevel.AdminTool.AdminViewer
{
    /// <summary>
    /// MainPage.xaml の相互作用ロジック
    /// </summary>
    public partial class MainPage : Page
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainPage()
        {
            // Must run first: it loads the markup and creates the named elements that every later
            // step reads or subscribes to.
            InitializeComponent();

            #region GC関連
            // The frame-based interval takes precedence. The time-based key is read only when the
            // frame key is missing or does not hold an int, and a value of any other type is
            // ignored so the field keeps its default.
            var tempValue = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_GC_INTERVAL_FRAME);
            if (tempValue != null && tempValue is int)
            {
                // Example: if the frame key holds 30, gcIntervalFrame becomes 30 and the time key
                // is never consulted.
                gcIntervalFrame = (int)tempValue;
            }
            else
            {
                // Reached only when the frame key gave no int value; if this key gives none
                // either, both intervals keep their field defaults.
                tempValue = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_GC_INTERVAL_TIME);
                if (tempValue != null && tempValue is int)
                {
                    gcIntervalTime = (int)tempValue;
                }
            }
            #endregion

            #region 表示可能なディプレイの情報の取得
            // With no device context and no clip rectangle, the Win32 call runs MonitorEnum once
            // for each display monitor, synchronously, before it returns.
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, MonitorEnum, IntPtr.Zero);
            #endregion

            #region FloatingWindowのGrid名の指定
            // The base grid gets a fixed name at run time, replacing any name it had from the
            // markup.
            Control_Grid_Base.Name = "GridForFloatingWindow";
            #endregion
            #region JavaScriptとのインターフェース初期化と言語設定
            // This stays false if any step below throws, because the empty catch swallows the
            // exception. The finally block then treats that the same as the bridge returning
            // false.
            bool initInterfaceFlags = false;
            try
            {
                // On runtime 4 or later the bridge is a separate assembly, loaded from the
                // directory of the entry assembly. On older runtimes the browser's own script
                // object is called through late-bound COM.
                if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                {
                    Assembly appAss = Assembly.GetEntryAssembly();
                    // The directory is the entry assembly's Location cut at its last backslash,
                    // with "/JsXbapIF40.dll" appended. If the path has no backslash, Substring(0,
                    // -1) throws and the fallback language path is taken.
                    Assembly jSXbapDLL = Assembly.LoadFrom(appAss.Location.Substring(0, appAss.Location.LastIndexOf('\\')) + "/JsXbapIF40.dll");
                    // GetType returns null when the type is absent; the following InvokeMember
                    // then throws, which again ends in the fallback.
                    Type jsClass = jSXbapDLL.GetType("JsXbapIF40.CallJSFunction");
                    // A null target with InvokeMethod calls a static method. The page is handed
                    // over wrapped in a CallbackFromJS, and the result must be a bool or the cast
                    // throws.
                    initInterfaceFlags = (bool)jsClass.InvokeMember("InitInterfaceForAdminViewer",
                        BindingFlags.InvokeMethod, null, null, new object[] { new CallbackFromJS(this) });
                }
                else
                {
                    // The host window object is read through a Type obtained from the "mhtmlfile"
                    // ProgID, so each InvokeMember here is a late-bound COM property read of
                    // window.document and then document.Script.
                    object windowScript = XbapFTHelper.GetHostWindow();
                    Type activeXScriptType = Type.GetTypeFromProgID("mhtmlfile");
                    object document = activeXScriptType.InvokeMember("document",
                        BindingFlags.GetProperty, null, windowScript, null);
                    object script = activeXScriptType.InvokeMember("Script",
                        BindingFlags.GetProperty, null, document, null);
                    // Calls InitInterfaceForAdminViewer as a script function on the page's script
                    // object, passing the same CallbackFromJS wrapper as the runtime-4 path.
                    initInterfaceFlags = (bool)script.GetType().InvokeMember("InitInterfaceForAdminViewer",
                        BindingFlags.InvokeMethod, null, script, new object[] { new CallbackFromJS(this) });
                }
            }
            catch
            {
            }
            finally
            {
                // When the bridge failed or reported false, the language is taken from the current
                // UI culture name, for example "ja-JP". When it reported true, no language is set
                // here.
                if (!initInterfaceFlags)
                {
                    SetDisplayLang(Thread.CurrentThread.CurrentUICulture.Name);
                }
            }
            #endregion

            #region 起動時の初期設定
            // The else branch covers two cases: no Application object, or the App asking to keep
            // its starting setup. In both cases all the setup below is skipped.
            if (Application.Current != null && !((App)Application.Current).IsKeepStartingSetup)
            {
                var renderMode = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_RENDERINGMODE);
                // Only the registry value 1 switches the main window to software rendering; a
                // missing value, a non-int or any other number leaves the default rendering. A
                // main window is required because its HWND is needed.
                if (renderMode != null && renderMode is int && ((int)renderMode) == 1 && ((App)Application.Current).MainWindow != null)
                {
                    var source = HwndSource.FromHwnd(new WindowInteropHelper(((App)Application.Current).MainWindow).Handle);
                    var compositionTarget = source.CompositionTarget;
                    // RenderMode on the composition target applies to the whole window, not only
                    // to this page.
                    compositionTarget.RenderMode = RenderMode.SoftwareOnly;
                }
        // 定常処理へのタイミングの書き換え
        this.Dispatcher.Hooks.DispatcherInactive += new EventHandler(Hooks_DispatcherInactive);

                #region 仮想メモリが閾値以上になったらガベージコレクションを止める処理
                // Runs on a thread-pool thread every 10 seconds, first after 10 seconds. The field
                // holding the timer is assigned long before the first callback reads it. Refresh
                // is needed because Process caches its figures until refreshed.
                virtualMemorySizeCheckTimer = new Timer((_) =>
                {
                    processInfo.Refresh();
                    if (processInfo.VirtualMemorySize64 > THRESHOLD_VALUE_OF_VIRTUAL_MEMORY_SIZE)
                    {
                        // Disabling the timer from inside its own callback makes the switch
                        // one-shot; nothing in this constructor re-enables it.
                        virtualMemorySizeCheckTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        // After the threshold is crossed, pacing switches to every 10 frames with
                        // the time interval zeroed, and the stopwatch is stopped so its elapsed
                        // time no longer grows.
                        gcIntervalFrame = 10;
                        gcIntervalTime = 0;
                        runGCStopWatch.Stop();
                    }
                }, null, 10000, 10000);
                #endregion
                #region FPS情報更新用タイマ
                // Created without a due time or period, so it never fires until Change is called
                // on it; the callback is the only thing attached now.
                updateFramerateInfoTimer = new Timer(UpdateFramerateInfoTimerCallback);
                #endregion

                #region 双方向音声開始時のウィンドウ設定
                /* 受信音声用 */
                recvAudioWindow.Content = recvAudioControl;

                // ウィンドウ用のクローズイベント
                recvAudioWindow.Closed += new FloatingWindow.ClosedDelegate(RecvAudioWindow_CloseEvent);
                // ウィンドウを閉じたときに再描画する
                recvAudioWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);

                // 受信音声ウィンドウ内のボタンが押下時に、受信音声ウィンドウ側のボタン押下の処理を行う
                recvAudioControl.RecvAudioStopEvent += new RecvAudioControl.RecvAudioStopDelegate(RecvAudioStopEvent);
                // 受信状態が変化した場合の処理
                recvAudioControl.RecvStateChangedEvent += new RecvAudioControl.RecvStateDelegate(ChangeStyleRecvAudioButton);

                /* 送信音声用 */
                sendAudioWindow.Content = sendAudioControl;

                // ウィンドウ用のクローズイベント
                sendAudioWindow.Closed += new FloatingWindow.ClosedDelegate(SendAudioWindow_CloseEvent);
                // ウィンドウを閉じたときに再描画する
                sendAudioWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);

                // 送信音声ウィンドウ内のボタンが押下時に、送信音声ウィンドウ側のボタン押下の処理を行う
                sendAudioControl.SendAudioStopEvent += new SendAudioControl.SendAudioStopDelegate(SendAudioStopEvent);
                // 送信状態が変化した場合の処理
                sendAudioControl.SendStateChangedEvent += new SendAudioControl.SendStateDelegate(ChangeStyleSendAudioButton);
                #endregion

                #region スナップショット配信時のウィンドウ設定

                // Unlike the audio windows, the snapshot window has no close handler of its own;
                // closing it only triggers the shared redraw.
                snapShotWindow.Content = snapShotControl;

                // ウィンドウ用のクローズイベント
                snapShotWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);

                #endregion

                #region パノラマ画像配信時のウィンドウ設定

                // パノラマ画像配信ウィンドウのマウスがウィンドウにはいったのかしらべるイベント
                panoramaControl.PanoramaControl_MouseEnter += new MouseEventHandler(Control_MouseEnter);
                // パノラマ画像配信ウィンドウのマウスがウィンドウから出たのかしらべるイベント
                panoramaControl.PanoramaControl_MouseLeave += new MouseEventHandler(Control_MouseLeave);

                // The mouse enter and leave handlers are attached to the control itself, not to
                // the window, so they track the pointer over the panorama content.
                panoramaWindow.Content = panoramaControl;

                // ウィンドウ用のクローズイベント
                panoramaWindow.Closed += new FloatingWindow.ClosedDelegate(PanoramaWindow_CloseEvent);
                // ウィンドウを閉じたときに再描画する
                panoramaWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);

                // ズーム表示をマウスホイールで行う
                panoramaWindow.PreviewMouseWheel += new MouseWheelEventHandler(Control_PreviewMouseWheel);

                #endregion

                #region デジタルPTZ制御用ウィンドウ設定

                // The digital PTZ window is wired the same way as the panorama window: a close
                // handler of its own, the shared redraw, and wheel zoom.
                digitalPTZWindow.Content = digitalPTZControl;

                // ウィンドウ用のクローズイベント
                digitalPTZWindow.Closed += new FloatingWindow.ClosedDelegate(DigitalPTZWindow_CloseEvent);
                // ウィンドウを閉じたときに再描画する
                digitalPTZWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);

                // ズーム表示をマウスホイールで行う
                digitalPTZWindow.PreviewMouseWheel += new MouseWheelEventHandler(Control_PreviewMouseWheel);

                #endregion

                #region 仮想PTZ制御用ウィンドウ設定

                // The viewer PTZ window gets the same three subscriptions as the digital PTZ
                // window.
                viewerPTZWindow.Content = viewerPTZControl;

                // ウィンドウ用のクローズイベント
                viewerPTZWindow.Closed += new FloatingWindow.ClosedDelegate(ViewerPTZWindow_CloseEvent);
                // ウィンドウを閉じたときに再描画する
                viewerPTZWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);

                // ズーム表示をマウスホイールで行う
                viewerPTZWindow.PreviewMouseWheel += new MouseWheelEventHandler(Control_PreviewMouseWheel);

                #endregion

                #region イベント情報を表示するための設定
                // The event window gets its own close handler plus the shared redraw handler, and
                // no wheel handling.
                eventWindow.Content = eventControl;

                // ウィンドウ用のクローズイベント
                eventWindow.Closed += new FloatingWindow.ClosedDelegate(EventWindow_CloseEvent);
                // 情報ウィンドウを閉じたときに再描画する
                eventWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);
                #endregion

                #region デイナイト・フォーカス設定ウィンドウ用のイベントを設定
                // デイナイト・フォーカス設定ウィンドウを開くイベントが来た時のイベントを設定
                adminControls.OpenDayNightFocusControl += OpenDayNightFocusControl;
                #endregion

                #region カスタムメモリ設定ウィンドウ用のイベントを設定
                // カスタムメモリ設定ウィンドウを開くイベントが来た時のイベントを設定
                adminControls.OpenCustomMemorySettingControl += OpenCustomMemorySettingControl;
                #endregion

                #region 運用制御情報表示部設定
                // 運用制御コントロールの表示ウィンドウ
                adminControlsWindow.IsResizableHeight = true;
                // IsResizableHeight is set just above, so this is the only window here that is
                // explicitly made height-resizable.
                adminControlsWindow.Content = adminControls;

                // ウィンドウ用のクローズイベント
                adminControlsWindow.Closed += new FloatingWindow.ClosedDelegate(AdminControlsWindow_CloseEvent);
                // 運用制御ウィンドウを閉じたときに再描画する
                adminControlsWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);

                // パン/チルト制御の速度で操作可能な速度が変わるため設定されている値を取得・設定する
                adminControls.Control_UserControl_PTZ.ChangeOperationSpeedMode
                    += new ChangeOperationSpeedModeDelegate(ChangeOperationSpeedMode);
                // 現在の速度比例モードの設定を反映する
                ChangeOperationSpeedMode(
                    adminControls.Control_UserControl_PTZ.Control_CheckBox_PTSpeedProportionallyAngle.IsEnabled &&
                    (bool)adminControls.Control_UserControl_PTZ.Control_CheckBox_PTSpeedProportionallyAngle.IsChecked
                    );

                // ビットレート算出で必要となるパン/チルトの速度の情報を受け取る
                adminControls.Control_UserControl_PTZ.ChangeOperationPTSpeed
                    += new ChangeOperationPTSpeedDelegate(ChangeOperationPTSpeed);
                // ビットレート算出で必要となるズームの速度の情報を受け取る
                adminControls.Control_UserControl_PTZ.ChangeOperationZoomSpeed
                    += new ChangeOperationZoomSpeedDelegate(ChangeOperationZoomSpeed);

                // 現在の速度を反映する
                ChangeOperationPTSpeed(adminControls.Control_UserControl_PTZ.PanTiltSpeed);
                // The current pan/tilt and zoom speeds are pushed once after subscribing, so the
                // page starts from the control's present values instead of waiting for the first
                // change event.
                ChangeOperationZoomSpeed(adminControls.Control_UserControl_PTZ.ZoomSpeed);
                #endregion

                #region 右制御パネル部設定
                // The content is added as a child of cameraControl, and the panel, not the
                // content, becomes the window content.
                cameraControl.Children.Add(cameraControlContent);
                cameraControlWindow.Content = cameraControl;

                // ウィンドウ用のクローズイベント
                cameraControlWindow.Closed += new FloatingWindow.ClosedDelegate(CameraControlWindow_CloseEvent);
                // カメラ制御ウィンドウを閉じたときに再描画する
                cameraControlWindow.Closed += new FloatingWindow.ClosedDelegate(FloatingWindow_CloseEvent);

                // ズーム表示をマウスホイールで行う
                cameraControlWindow.PreviewMouseWheel += new MouseWheelEventHandler(Control_PreviewMouseWheel);
                #endregion

                #region デイナイト・フォーカス設定ウィンドウ
                // The save event is hooked before the control is placed in its window.
                dayNightFocusControl.SaveDayNightFocusSetting += SaveDayNightFocusSetting;
                dayNightFocusWindow.Content = dayNightFocusControl;

                // ウィンドウ用のクローズイベント
                dayNightFocusWindow.Closing += new FloatingWindow.ClosingDelegate(DayNightFocusWindow_ClosingEvent);
                // The three setting windows below get Closing and Closed handlers but not the
                // shared redraw handler that the other floating windows receive.
                dayNightFocusWindow.Closed += new FloatingWindow.ClosedDelegate(DayNightFocusWindow_CloseEvent);
                #endregion

                #region カスタムメモリ設定ウィンドウ

                customMemorySettingWindow.Content = customMemorySettingControl;

                // 自動設定ウィンドウの開閉が要求されたときのイベント
                customMemorySettingControl.OpenCloseAutoSettingControl += OpenCustomMemoryAutoSettingControl;

                // カスタムメモリ設定ウィンドウ用のクローズイベント
                customMemorySettingWindow.Closing += new FloatingWindow.ClosingDelegate(CustomMemorySettingWindow_ClosingEvent);
                customMemorySettingWindow.Closed += new FloatingWindow.ClosedDelegate(CustomMemorySettingWindow_CloseEvent);

                #endregion

                #region カスタムメモリ自動設定ウィンドウ

                customMemoryAutoSettingWindow.Content = customMemoryAutoSettingControl;

                // 自動設定が保存されたときのイベント
                customMemoryAutoSettingControl.SaveCustomMemoryAutoControlSetting += SaveCustomMemoryAutoControlSetting;

                // カスタムメモリ自動設定ウィンドウ用のクローズイベント
                customMemoryAutoSettingWindow.Closing += new FloatingWindow.ClosingDelegate(CustomMemoryAutoSettingWindow_ClosingEvent);
                customMemoryAutoSettingWindow.Closed += new FloatingWindow.ClosedDelegate(CustomMemoryAutoSettingWindow_CloseEvent);

                #endregion

                #region H.264ステータス変更完了時処理
                // H.264のステータス変更完了通知時呼び出すイベントの設定
                adminControls.ChangeH264StatusCompleted += ChangeH264StatusCompleted;
                // 受信画像サイズセレクタの完了時動作
                ChangeH264StatusCompletedForRecvImageSize += Control_UserControl_ReceiveImageSize.ChangeH264StatusCompleted;
                // 映像制御の完了時動作
                ChangeH264StatusCompletedForRecvImageSize += Control_UserControl_Video.ChangeH264StatusCompleted;
                // JPEG受信画像サイズ変更時のイベントの設定
                adminControls.ChangeReceiveJpegImageSize += ChangeReceiveJpegImageSizeComboBoxItem;
                #endregion

                #region デコードエラー時処理
                // ステータス表示のイベント設定
                adminControls.SetStatusMessage += Control_UserControl_StatusMessage.SetStatusMessage;
                // H264デコーダー管理の生成
                h264DecodeManager = new H264DecoderManager();
                // デコード失敗通知時動作設定
                h264DecodeManager.DecodeFailed += DecodeFailedCallback;
                // デコードDLLのアンロード通知
                adminControls.UnLoadDecodeDll += UnLoadDecodeDll;
                #endregion

                #region 受信画像サイズ変更中の制御状態の設定
                // 受信画像サイズ変更中の制御状態の通知
                Control_UserControl_ReceiveImageSize.SetChangeReceiveImageControlStatus += SetChangeReceiveImageControlStatus;
                #endregion

                #region EULA画面設定
                // EULA画面を閉じた後の動作の設定
                eulaControl.Closed += EULAControl_Closed;
                #endregion

                #region 映像制御の通知設定
                // MJPEG 受信画像サイズ切り替え通知
                Control_UserControl_Video.ChangeReceiveJpegImageSize += ChangeReceiveJpegImageSizeComboBoxItem;
                // H.264 受信画像サイズ切り替え通知
                Control_UserControl_Video.ChangeReceiveH264ImageSize += ChangeReceiveH264ImageSizeComboBoxItem;
                // トリム座標変更値通知
                Control_UserControl_Video.SetTrimCoordinates += viewerPTZControl.SetTrimCoordinates;
                // 映像制御によるカメラ制御失敗通知
                Control_UserControl_Video.FailControlCamera += FailControlCameraByVideoControl;
                // 映像制御の制御状態変化通知
                Control_UserControl_Video.ChangeControlState += joystickManager.ChangeSSPTZControlState;
                #endregion
                #region デジタルPTZ制御
                // デジタルPTZ制御の制御許可変更値通知
                digitalPTZControl.ChangeDigitalPTZState += ChangeDigitalPTZState;
                // 受信画像サイズのデジタルPTZ制御可否の通知
                digitalPTZControl.ChangeDigitalPTZState += Control_UserControl_ReceiveImageSize.ChangeDigitalPTZState;
                // 画像表示サイズのデジタルPTZ制御可否の通知
                digitalPTZControl.ChangeDigitalPTZState += Control_UserControl_DisplayImageSize.ChangeDigitalPTZState;
                // パノラマ画像配信のデジタルPTZ制御可否の通知
                digitalPTZControl.ChangeDigitalPTZState += panoramaControl.ChangeDigitalPTZState;

                // ズーム制御のデジタルPTZ制御可否の通知
                digitalPTZControl.ChangeDigitalPTZState += Control_UserControl_Zoom.ChangeDigitalPTZState;
                // パン制御のデジタルPTZ制御可否の通知
                digitalPTZControl.ChangeDigitalPTZState += Control_UserControl_Pan.ChangeDigitalPTZState;
                // チルト制御のデジタルPTZ制御可否の通知
                digitalPTZControl.ChangeDigitalPTZState += Control_UserControl_Tilt.ChangeDigitalPTZState;
                // 映像制御のデジタルPTZ制御可否の通知
                digitalPTZControl.ChangeDigitalPTZState += Control_UserControl_Video.ChangeDigitalPTZState;
                #endregion
                #region 仮想PTZ制御
                // 仮想PTZ制御の制御許可変更値通知
                viewerPTZControl.ChangeViewerPTZState += ChangeViewerPTZState;
                // 画像表示サイズの仮想PTZ制御可否の通知
                viewerPTZControl.ChangeViewerPTZState += Control_UserControl_DisplayImageSize.ChangeViewerPTZState;
                // パノラマ画像配信の仮想PTZ制御可否の通知
                viewerPTZControl.ChangeViewerPTZState += panoramaControl.ChangeViewerPTZState;

                // ズーム制御の仮想PTZ制御可否の通知
                viewerPTZControl.ChangeViewerPTZState += Control_UserControl_Zoom.ChangeViewerPTZState;
                // パン制御の仮想PTZ制御可否の通知
                viewerPTZControl.ChangeViewerPTZState += Control_UserControl_Pan.ChangeViewerPTZState;
                // チルト制御の仮想PTZ制御可否の通知
                viewerPTZControl.ChangeViewerPTZState += Control_UserControl_Tilt.ChangeViewerPTZState;
                // 映像制御の仮想PTZ制御可否の通知
                viewerPTZControl.ChangeViewerPTZState += Control_UserControl_Video.ChangeViewerPTZState;

                // トリム枠のトリムサイズ変更を通知
                Control_UserControl_Zoom.SetTrimSize += viewerPTZControl.SetTrimSize;
                // パン制御のトリム枠移動を通知
                Control_UserControl_Pan.SetTrimCoordinates += viewerPTZControl.SetTrimCoordinates;
                // チルト制御のトリム枠移動を通知
                Control_UserControl_Tilt.SetTrimCoordinates += viewerPTZControl.SetTrimCoordinates;
                #endregion      

                #region カメラ運用制御のJoystick設定
                // 運用制御画面のPTZ制御状態の変更をJoystickManagerに通知する
                adminControls.ChangeSSPTZControlState += joystickManager.ChangeSSPTZControlState;
                // コンボボックスのドロップダウン状態に応じてウィンドウのリサイズ処理を止める
                adminControls.ChangeComboBoxDropDownState = adminControlsWindow.PauseResizingEvents;
                // Joystick操作でPTZ操作状態が変更された時のイベント
                joystickManager.ChangePTZControlStateInJoystick
                    += new JoystickManager.ChangePTZControlStateInJoystickDelegate(
                    Control_UserControl_ControlRight.ChangePTZControlStateInJoystick);
                // Nine subscribers are added to this event here in total. Each joystick-driven
                // change of PTZ control state reaches all of them in the order listed.
                joystickManager.ChangePTZControlStateInJoystick
                    += new JoystickManager.ChangePTZControlStateInJoystickDelegate(
                    Control_UserControl_Zoom.ChangePTZControlStateInJoystick);
                joystickManager.ChangePTZControlStateInJoystick
                    += new JoystickManager.ChangePTZControlStateInJoystickDelegate(
                    Control_UserControl_Pan.ChangePTZControlStateInJoystick);
                joystickManager.ChangePTZControlStateInJoystick
                    += new JoystickManager.ChangePTZControlStateInJoystickDelegate(
                    Control_UserControl_Tilt.ChangePTZControlStateInJoystick);
                joystickManager.ChangePTZControlStateInJoystick
                    += new JoystickManager.ChangePTZControlStateInJoystickDelegate(
                    Control_UserControl_Preset.ChangePTZControlStateInJoystick);
                joystickManager.ChangePTZControlStateInJoystick
                    += new JoystickManager.ChangePTZControlStateInJoystickDelegate(
                    Control_UserControl_HomePosition.ChangePTZControlStateInJoystick);
                joystickManager.ChangePTZControlStateInJoystick
                    += new JoystickManager.ChangePTZControlStateInJoystickDelegate(
                    Control_UserControl_Video.ChangePTZControlStateInJoystick);
                joystickManager.ChangePTZControlStateInJoystick
                    += new JoystickManager.ChangePTZControlStateInJoystickDelegate(
                    adminControls.ChangePTZControlStateInJoystick);
                joystickManager.ChangePTZControlStateInJoystick
                    += new JoystickManager.ChangePTZControlStateInJoystickDelegate(
                    panoramaControl.ChangePTZControlStateInJoystick);
                // Joystick operation amounts go only to the video control.
                joystickManager.NotifyJoystickOperationAmount
                    += new JoystickManager.NotifyJoystickOperationAmountDelegate(
                    Control_UserControl_Video.NotifyJoystickOperationAmount);
                #endregion

                #region フルスクリーンモード終了通知
                // Full-screen mode can be left from the status message control through this event.
                Control_UserControl_StatusMessage.ExitFullScreenMode += ExitFullScreenMode;
                #endregion

                #region フルスクリーンモード変更時に使用される各コントロール・ウィンドウの通常時の設定値取得
                // Captures the normal-mode appearance for restoring after full screen. Background
                // must be a SolidColorBrush or null, or this cast throws.
                normalModeThisBackground = (SolidColorBrush)Background;
                videoControlMargin = Control_UserControl_Video.Margin;
                statusMessageMargin = Control_UserControl_StatusMessage.Margin;
                backlightRevisionControlMargin = Control_Grid_BacklightRevision.Margin;
                controlRightControlMargin = Control_Grid_ControlRight.Margin;
                #endregion

                #region ファイルから開いているかの判定。
                // Source is a file URI when the page is opened from a local file rather than from
                // a server; in that case the button leading to the camera settings page is hidden.
                if (BrowserInteropHelper.Source != null && BrowserInteropHelper.Source.IsFile)
                {
                    this.Control_Button_ToCameraSettingPage.Visibility = Visibility.Collapsed;
                }
                #endregion

                #region 多重起動チェック用に使用してたタイマの設定
                // Reuses the App's mutex-check timer: it now ticks every second and also calls
                // this page's CheckMutexTimer handler. Nothing here starts it.
                if ((Application.Current != null) && ((App)Application.Current).CheckMutexTimer != null)
                {
                    ((App)Application.Current).CheckMutexTimer.Interval = TimeSpan.FromMilliseconds(1000);
                    ((App)Application.Current).CheckMutexTimer.Tick += new EventHandler(CheckMutexTimer);
                }
                #endregion

                #region フルスクリーンモード変更時の再描画補助タイマー設定
                // The 500 ms timer is only configured here. Each tick reruns the screen-mode size
                // handling, so a layout missed right after a mode change is redone.
                fullScreenModeChangeAuxiliaryTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                fullScreenModeChangeAuxiliaryTimer.Tick += (_, __) =>
                {
                    Page_Main_SizeChangedForScreenModeChangeSub();
                };
                #endregion

                // Set as the final step of the full startup path only; the else branch leaves the
                // field unchanged.
                isEnabled = false;
            }
            else
            {
                // Detaching the handler stops Page_Main_Loaded from running for this instance. If
                // it was never attached, the removal is a no-op.
                this.Loaded -= new RoutedEventHandler(Page_Main_Loaded);
            }
            #endregion
        }
        #endregion
    }
}
