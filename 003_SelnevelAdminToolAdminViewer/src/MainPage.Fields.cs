/*
 * Holds the constants, state fields and Win32 declarations that the rest of the MainPage partial
 * class works on. SetPTZSliderStatus is the only method here. The registry value names come in
 * normal and full-screen pairs for the saved panel state. The camera information keys have a
 * parallel type list, and both must stay in the order of CameraInfoParameter. The floating windows
 * and their content controls are created once with the page and reused. The remaining fields cover
 * connection, administrator, video, frame rate, garbage collection and layout state. Most of the
 * state fields start at their defaults, and the few reference-type ones among them start null
 * until code elsewhere in the class assigns them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminCommon;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.h264;
using Selnevel.AdminTool.AdminViewer.Network.CardCtrl;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer
{
    /// <summary>
    /// MainPage の定数・フィールド・Win32 API 宣言
    /// </summary>
    public partial class MainPage : Page
    {
        #region Win32 API
        /// <summary>
        /// EnumDisplayMonitors calls the delegate once for each display monitor and passes dwData
        /// through unchanged. Returning false from the delegate stops the enumeration.
        /// </summary>
        [DllImport("user32")]
        private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        /// <summary>
        /// GetMonitorInfo requires the size field of MonitorInfo to be set to the structure's size
        /// before the call; otherwise the call fails.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo lpmi);

        /// <summary>
        /// The flags argument selects the parent, the root or the root owner of the window.
        /// </summary>
        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        /// <summary>
        /// GetWindowRect returns the window's bounds in screen coordinates, including its frame.
        /// </summary>
        [DllImport("user32")]
        private static extern bool GetWindowRect(IntPtr hwnd, ref RECT lpRect);

        /// <summary>
        /// PostMessage only queues the message and returns at once without waiting for it to be
        /// handled. Its result says whether queuing succeeded.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        #endregion

        #region レジストリキー
        /// <summary>レジストリ：H.264 デコード失敗回数</summary>
        private const string REGISTRY_KEY_DECODE_FAILED_COUNT = "DecodeFailedCount";
        /// <summary>レジストリ：RenderingMode</summary>
        private const string REGISTRY_KEY_RENDERINGMODE = "RenderingMode";
        /// <summary>レジストリ：GCの実行間隔（時間）</summary>
        private const string REGISTRY_KEY_GC_INTERVAL_TIME = "GCIntervalTime";
        /// <summary>レジストリ：GCの実行間隔（フレーム）</summary>
        private const string REGISTRY_KEY_GC_INTERVAL_FRAME = "GCIntervalFrame";
        /// <summary>ブラウザー（IE）の設定のキー</summary>
        private const string REGISTRY_SUB_KEY_NAME_IEMAIN = @"Software\Microsoft\Internet Explorer\Main";
        /// <summary>ブラウザーのフルスクリーン（"yes"/"no"）</summary>
        private const string REGISTRY_KEY_FULLSCREEN = "FullScreen";

        /// <summary>パネル（フローティングウィンドウ）の開閉状態と位置：通常表示</summary>
        private const string REGISTRY_KEY_PANEL_STATUS_NORMAL_ADMINCONTROL = "PanelStatusNormalAdminControl";
        private const string REGISTRY_KEY_PANEL_STATUS_NORMAL_RECEIVEAUDIO = "PanelStatusNormalReceiveAudio";
        private const string REGISTRY_KEY_PANEL_STATUS_NORMAL_SNAPSHOT = "PanelStatusNormalSnapShot";
        private const string REGISTRY_KEY_PANEL_STATUS_NORMAL_PANORAMA = "PanelStatusNormalPanorama";
        private const string REGISTRY_KEY_PANEL_STATUS_NORMAL_EVENTDISPLAY = "PanelStatusNormalEventDisplay";
        private const string REGISTRY_KEY_PANEL_STATUS_NORMAL_VIEWERPTZ = "PanelStatusNormalViewerPTZ";
        private const string REGISTRY_KEY_PANEL_STATUS_NORMAL_DIGITALPTZ = "PanelStatusNormalDigitalPTZ";
        /// <summary>パネル（フローティングウィンドウ）の開閉状態と位置：フルスクリーン表示</summary>
        private const string REGISTRY_KEY_PANEL_STATUS_FULL_ADMINCONTROL = "PanelStatusFullAdminControl";
        private const string REGISTRY_KEY_PANEL_STATUS_FULL_RECEIVEAUDIO = "PanelStatusFullReceiveAudio";
        private const string REGISTRY_KEY_PANEL_STATUS_FULL_SNAPSHOT = "PanelStatusFullSnapShot";
        private const string REGISTRY_KEY_PANEL_STATUS_FULL_PANORAMA = "PanelStatusFullPanorama";
        private const string REGISTRY_KEY_PANEL_STATUS_FULL_EVENTDISPLAY = "PanelStatusFullEventDisplay";
        private const string REGISTRY_KEY_PANEL_STATUS_FULL_VIEWERPTZ = "PanelStatusFullViewerPTZ";
        private const string REGISTRY_KEY_PANEL_STATUS_FULL_DIGITALPTZ = "PanelStatusFullDigitalPTZ";
        /// <summary>
        /// Only the full-screen set has a camera control entry, matching the single full-screen
        /// status field kept for that window.
        /// </summary>
        private const string REGISTRY_KEY_PANEL_STATUS_FULL_CAMERACONTROL = "PanelStatusFullCameraControl";
        #endregion

        #region 定数
        /// <summary>管理者ユーザー名</summary>
        private const string ADMINISTRATOR_USER_NAME = "root";

        /// <summary>対応カメラ（s.hardware）</summary>
        private readonly ReadOnlyCollection<string> SUPPORTED_CAMERAS =
            Array.AsReadOnly(new string[] { "VB-S30D", "VB-S31D", "VB-S800D", "VB-S900F", "VB-S805D", "VB-S905F" });

        /// <summary>
        /// デイナイト・フォーカス設定の管理者設定項目：モード、デイ／ナイトのフォーカス位置（固定カメラは照明も）
        /// </summary>
        private static readonly string DAYNIGHT_SETTING_PARAM = DayNightFocusInformation.PARAM_KEY_MODE + "," + DayNightFocusInformation.PARAM_KEY_DAY_MODE_POSITION + "," + DayNightFocusInformation.PARAM_KEY_NIGHT_MODE_POSITION;
        /// <summary>
        /// Fixed cameras add one further item to the comma-separated list. Its {0} must be filled
        /// with string.Format before the list is sent.
        /// </summary>
        private static readonly string DAYNIGHT_SETTING_PARAM_FIX = DAYNIGHT_SETTING_PARAM + ",db57-{0}";

        /// <summary>自動制御のタイマー 1 件分の管理者設定項目（{0} はタイマー番号）</summary>
        private static readonly string[] AUTO_CONTROL_TIMER_PARAMS = new string[] {
            CustomMemoryInfomation.PARAM_AUTO_CONTROL_USE_TIMER,
            CustomMemoryInfomation.PARAM_AUTO_CONTROL_TIMER_HOUR,
            CustomMemoryInfomation.PARAM_AUTO_CONTROL_TIMER_MINUTE,
            CustomMemoryInfomation.PARAM_AUTO_CONTROL_TIMER };
        /// <summary>自動制御のモード、デイ、ナイトの管理者設定項目</summary>
        private static readonly string[] AUTO_CONTROL_DAYNIGHT_PARAMS = new string[] {
            CustomMemoryInfomation.PARAM_AUTO_CONTROL_MODE,
            CustomMemoryInfomation.PARAM_AUTO_CONTROL_DAY,
            CustomMemoryInfomation.PARAM_AUTO_CONTROL_NIGHT };
        /// <summary>自動制御を使っているか（モード）の管理者設定項目</summary>
        private static readonly string AUTO_COUTROL_IS_USE_PARAM = CustomMemoryInfomation.PARAM_AUTO_CONTROL_MODE;

        /// <summary>
        /// カメラ情報の項目。CameraInfoParameter と同じ順（{0} はデジタルPTZのストリーム番号）
        /// </summary>
        private readonly ReadOnlyCollection<string> CAMERA_INFO_PARAM_LIST = Array.AsReadOnly(new string[] {
            "s.control",
            "c.1.pan.limit.min", "c.1.pan.limit.max", "c.1.pan",
            "c.1.tilt.limit.min", "c.1.tilt.limit.max", "c.1.tilt",
            "c.1.zoom.min", "c.1.zoom.max", "c.1.zoom.limit.min", "c.1.zoom.limit.max", "c.1.zoom",
            "c.1.is",
            "c.1.view",
            "c.1.view.restriction",
            "e.1",
            "w.{0}.pan",
            "w.{0}.tilt.min", "w.{0}.tilt.max", "w.{0}.tilt",
            "w.{0}.zoom",
            "w.count",
            "s.audio.send",
            "s.audio.recv" });
        /// <summary>CAMERA_INFO_PARAM_LIST の各項目の型</summary>
        private readonly Type[] cameraInfoParametersType = new Type[] {
            typeof(string),
            typeof(int), typeof(int), typeof(int),
            typeof(int), typeof(int), typeof(int),
            typeof(int), typeof(int), typeof(int), typeof(int), typeof(int),
            typeof(string),
            typeof(Rect),
            typeof(bool),
            typeof(int),
            typeof(int),
            typeof(int), typeof(int), typeof(int),
            typeof(int),
            typeof(int),
            typeof(bool),
            typeof(bool) };

        /// <summary>受信した映像の表示フレームレート（fps）。添字 0 は間引きなし</summary>
        private readonly ReadOnlyCollection<int> FRAMERATE_LIST = Array.AsReadOnly(new int[] { 30, 25, 15, 10, 5, 3, 1 });
        /// <summary>仮想PTZ表示のフレームレート（fps）。添字 0 は間引きなし</summary>
        private readonly ReadOnlyCollection<int> VIEWERPTZ_FRAMERATE_LIST = Array.AsReadOnly(new int[] { 30, 15, 10, 5, 1 });
        /// <summary>受信フレームレートの上限（1/1000 fps、FrameRateControl の一覧の先頭と同じ）</summary>
        private const int MAX_FRAMERATE = 30000;

        /// <summary>仮想メモリサイズのしきい値</summary>
        private const long THRESHOLD_VALUE_OF_VIRTUAL_MEMORY_SIZE = 1024 * 1024 * 1024;

        /// <summary>フルスクリーン時のパン／チルトスライダーの太さ、余白、背景色</summary>
        private const double PTSLIDER_SIZE_FOR_FULL_SCREEN = 32.0;
        private const double PTSLIDER_MARGIN_FOR_FULL_SCREEN = 8.0;
        /// <summary>
        /// Alpha 0x80 out of 0xFF makes the slider background about half transparent over the
        /// video.
        /// </summary>
        private static readonly SolidColorBrush PTSLIDERRECT_BGCOLOR_FOR_FULL_SCREEN = new SolidColorBrush(Color.FromArgb(0x80, 0x22, 0x22, 0x22));
        /// <summary>カメラ制御ウィンドウ内の操作権コントロールの余白</summary>
        private static readonly Thickness CONTROL_RIGHT_CONTROL_MARGIN_FOR_CAMERA_CONTROL = new Thickness(0, 8, 0, 0);
        #endregion

        #region フローティングウィンドウ
        /// <summary>
        /// Each window object lives as long as the page and is reopened rather than recreated. The
        /// dialog-style windows further down have open points instead of saved statuses.
        /// </summary>
        private FloatingWindow adminControlsWindow = new FloatingWindow();
        private FloatingWindow cameraControlWindow = new FloatingWindow();
        private FloatingWindow customMemoryAutoSettingWindow = new FloatingWindow();
        private FloatingWindow customMemorySettingWindow = new FloatingWindow();
        private FloatingWindow dayNightFocusWindow = new FloatingWindow();
        private FloatingWindow digitalPTZWindow = new FloatingWindow();
        private FloatingWindow eventWindow = new FloatingWindow();
        private FloatingWindow panoramaWindow = new FloatingWindow();
        private FloatingWindow recvAudioWindow = new FloatingWindow();
        private FloatingWindow sendAudioWindow = new FloatingWindow();
        private FloatingWindow snapShotWindow = new FloatingWindow();
        private FloatingWindow viewerPTZWindow = new FloatingWindow();

        /// <summary>各ウィンドウの開閉状態と位置（通常表示／フルスクリーン表示）</summary>
        private FloatingWindowStatus adminControlsWindowStatus = new FloatingWindowStatus();
        /// <summary>
        /// The normal and full-screen statuses are separate objects, so the two layouts are kept
        /// independently. Each pair corresponds to a PanelStatusNormal* and PanelStatusFull*
        /// registry value above.
        /// </summary>
        private FloatingWindowStatus adminControlsWindowStatusForFullScreen = new FloatingWindowStatus();
        private FloatingWindowStatus recvAudioWindowStatus = new FloatingWindowStatus();
        private FloatingWindowStatus recvAudioWindowStatusForFullScreen = new FloatingWindowStatus();
        private FloatingWindowStatus sendAudioWindowStatus = new FloatingWindowStatus();
        private FloatingWindowStatus sendAudioWindowStatusForFullScreen = new FloatingWindowStatus();
        private FloatingWindowStatus snapShotWindowStatus = new FloatingWindowStatus();
        private FloatingWindowStatus snapShotWindowStatusForFullScreen = new FloatingWindowStatus();
        private FloatingWindowStatus eventWindowStatus = new FloatingWindowStatus();
        private FloatingWindowStatus eventWindowStatusForFullScreen = new FloatingWindowStatus();
        private FloatingWindowStatus viewerPTZWindowStatus = new FloatingWindowStatus();
        private FloatingWindowStatus viewerPTZWindowStatusForFullScreen = new FloatingWindowStatus();
        private FloatingWindowStatus digitalPTZWindowStatus = new FloatingWindowStatus();
        private FloatingWindowStatus digitalPTZWindowStatusForFullScreen = new FloatingWindowStatus();
        private FloatingWindowStatus panoramaWindowStatus = new FloatingWindowStatus();
        private FloatingWindowStatus panoramaWindowStatusForFullScreen = new FloatingWindowStatus();
        /// <summary>
        /// The camera control window has a full-screen status only; no normal-display status field
        /// exists for it.
        /// </summary>
        private FloatingWindowStatus cameraControlWindowStatusForFullScreen = new FloatingWindowStatus();

        /// <summary>ウィンドウを開く位置（負の値は未設定）</summary>
        private Point dayNightFocusOpenPoint = new Point(-1, -1);
        private Point customMemorySettingOpenPoint = new Point(-1, -1);
        private Point customMemoryAutoSettingOpenPoint = new Point(-1, -1);
        private Point digitalPTZWindowOpenPoint = new Point(-1, -1);
        private Point viewerPTZWindowOpenPoint = new Point(-1, -1);
        #endregion

        #region ウィンドウの中身とコントロール
        /// <summary>
        /// Content controls are built once with the page, so their state persists while their
        /// windows are closed.
        /// </summary>
        private AdminControls adminControls = new AdminControls();
        /// <summary>カメラ制御ウィンドウ（フルスクリーン時にズーム、逆光補正、操作権を入れる）</summary>
        private StackPanel cameraControl = new StackPanel();
        private StackPanel cameraControlContent = new StackPanel();
        private CustomMemoryAutoSettingControl customMemoryAutoSettingControl = new CustomMemoryAutoSettingControl();
        private CustomMemorySettingControl customMemorySettingControl = new CustomMemorySettingControl();
        private DayNightFocus dayNightFocusControl = new DayNightFocus();
        private DigitalPTZControl digitalPTZControl = new DigitalPTZControl();
        private EULAControl eulaControl = new EULAControl();
        private EventControl eventControl = new EventControl();
        private PanoramaBaseControl panoramaControl = new PanoramaBaseControl();
        private RecvAudioControl recvAudioControl = new RecvAudioControl();
        private SendAudioControl sendAudioControl = new SendAudioControl();
        private SnapShotControl snapShotControl = new SnapShotControl();
        private ViewerPTZControl viewerPTZControl = new ViewerPTZControl();
        private JoystickManager joystickManager = new JoystickManager();
        /// <summary>録画ユーティリティのウィンドウ検索タイマー</summary>
        private WindowSearchTimer searchWindowTimerForRecord = new WindowSearchTimer();
        #endregion

        #region 接続とカメラの状態
        private CurrentCameraInformation currentCameraInformation = new CurrentCameraInformation();
        /// <summary>
        /// Unlike the fields around it, this field and the next two start null. Code that reads
        /// them must handle the time before they are assigned.
        /// </summary>
        private ControlSDCard controlSDCard;
        private H264DecoderManager h264DecodeManager;
        private ReceiveImageSizeInformations receiveImageSizeInfo;
        /// <summary>カメラ情報の項目（{0} を埋めたもの）。接続ごとに作り直す</summary>
        private string[] cameraInfoParameters;
        /// <summary>表示範囲（c.1.view）</summary>
        private Rect visibleAreaInfo;
        /// <summary>
        /// Starts at the enum's default value until a connection sets it.
        /// </summary>
        private ImageSizeForVBAdminTools.VideoSeriesType videoSeries;

        private bool isConnected;
        private bool isPTZCamera;
        private bool isAdmin;
        private bool isEnabled;
        /// <summary>ビュワーPTZ・デジタルPTZボタンの有効／無効（ストリーム切替中はロックする）</summary>
        private bool isEnabledForViewerPTZAndDigitalPTZ { set { Control_ToggleButton_ViewerPTZ.IsEnabled = Control_ToggleButton_DigitalPTZ.IsEnabled = value; } }
        /// <summary>
        /// All of these flags start false, and needsClose and doRetryVideoCgi below likewise.
        /// </summary>
        private bool isRecvAudio;
        private bool isSendAudio;
        private bool isFirstImage;
        private bool isFirstProcess;
        private bool isOccurredNetworkError;
        private bool isRecordOpening;
        private bool isJoystickControl;
        private bool isCustomMemoryApply;
        private bool isSelectedJpegForDigitalPTZ;
        private bool isArrangementInFullScreenMode;
        private bool isAfterOpenViewerPTZWindow;
        /// <summary>管理者設定を閉じる必要があるか</summary>
        private bool needsClose;
        /// <summary>デコード失敗時に映像要求をやり直すか</summary>
        private bool doRetryVideoCgi;
        #endregion

        #region 管理者設定
        /// <summary>
        /// Both arrays start null until administrator values are read or prepared.
        /// </summary>
        private string[] adminGetValues;
        private string[] adminSetValues;
        private AdminRunMode adminRunMode;
        private AdminSetStatus adminSetStatus;
        private OpenWindow openWindowStatus;
        #endregion

        #region 映像受信
        /// <summary>
        /// The received type and the requested type are separate fields, so a request can be
        /// outstanding while the earlier type is still being received.
        /// </summary>
        private ReceiveVideoType receivedVideoMode;
        private ReceiveVideoType receiveVideoRequest;
        private CurrentCameraInformation.CropModeList nextCropMode;
        /// <summary>デジタルPTZへ切り替えた後に送るカメラ制御</summary>
        private ControlCameraParameter dptzControlParameter;
        /// <summary>映像要求（CGI）の完了待ち。要求中のみ非シグナル</summary>
        private ManualResetEvent recvImageCGIEvent = new ManualResetEvent(true);
        /// <summary>
        /// The worker and the lock below are created with the page. The lock object is readonly, so
        /// every lock on it uses the same monitor.
        /// </summary>
        private BackgroundWorker decodeImageWorkerThread = new BackgroundWorker();
        private readonly object decodeImageThreadLock = new object();
        /// <summary>
        /// Null until a thread is created and assigned here.
        /// </summary>
        private Thread waitAndStartWorkerThread;
        #endregion

        #region フレームレートとGC
        /// <summary>表示フレームレート（fps、10秒ごとに算出）</summary>
        private double frameRate;
        private int frameCount;
        /// <summary>
        /// The value is in thousandths of a frame per second, so 30000 / 1000 = 30 fps, the first
        /// entry of FRAMERATE_LIST.
        /// </summary>
        private int maxFramerate = MAX_FRAMERATE;
        private double recvFrameRate;
        /// <summary>
        /// Index 0 selects 30 fps in FRAMERATE_LIST. Likewise, index 0 in VIEWERPTZ_FRAMERATE_LIST
        /// below means no frames are skipped.
        /// </summary>
        private int framerateListIndex;
        private int viewerPTZFramerateListIndex;
        private int imageFrameCount;
        private double nextUpdateFrame;
        private double nextUpdateFrameViewerPTZ;
        private int h264fps;
        private int h264interval;
        private DateTime prevTime = DateTime.MinValue;
        private int dispatcherInactiveCount;
        private Stopwatch updateFramerateStopWatch = new Stopwatch();
        private Stopwatch updateFramerateInfoStopWatch = new Stopwatch();
        /// <summary>
        /// This is a System.Threading.Timer, so its callbacks run on thread-pool threads and must
        /// go through the Dispatcher to touch controls. Keeping it in a field keeps it reachable
        /// while it runs.
        /// </summary>
        private Timer updateFramerateInfoTimer;

        private int frameCountForGC;
        private int gcIntervalFrame;
        private int gcIntervalTime;
        private Stopwatch runGCStopWatch = new Stopwatch();
        /// <summary>
        /// A Process object caches its memory figures until Refresh is called. The checked value is
        /// compared with the 1 GiB threshold, 1024 × 1024 × 1024 = 1,073,741,824 bytes.
        /// </summary>
        private Process processInfo = Process.GetCurrentProcess();
        /// <summary>
        /// Null until created. Like updateFramerateInfoTimer, it fires on thread-pool threads.
        /// </summary>
        private Timer virtualMemorySizeCheckTimer;
        #endregion

        #region 画面配置
        /// <summary>
        /// Null until the monitor rectangles are collected.
        /// </summary>
        private RECT[] monitorList;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread and does nothing until Start is called.
        /// </summary>
        private DispatcherTimer fullScreenModeChangeAuxiliaryTimer = new DispatcherTimer();
        /// <summary>通常表示の背景と余白（フルスクリーンから戻すときに使う）</summary>
        private SolidColorBrush normalModeThisBackground;
        /// <summary>
        /// These Thickness values start at zero on every side until the normal layout is saved into
        /// them.
        /// </summary>
        private Thickness videoControlMargin;
        private Thickness statusMessageMargin;
        private Thickness backlightRevisionControlMargin;
        private Thickness controlRightControlMargin;
        #endregion

        /// <summary>
        /// H.264 受信状態が変わったときに受信画像サイズと映像のコントロールへ知らせる
        /// </summary>
        private event FrameRateControl.ChangeH264StatusCompletedDelegate ChangeH264StatusCompletedForRecvImageSize;

        /// <summary>
        /// パン／チルトスライダーの表示：フルスクリーンでは映像の上に重ねるので、メニューの指定に従う
        /// </summary>
        private void SetPTZSliderStatus()
        {
            // IsChecked is bool?, so a null state counts as unchecked. With full screen on and the
            // pan-tilt toggle off, both sliders collapse. With full screen off, they are always
            // visible, whatever the toggle says.
            Visibility sliderVisibility = (Control_ToggleButton_FullScreen.IsChecked == true && Control_ToggleButton_PanTiltSlider.IsChecked != true)
                ? Visibility.Collapsed : Visibility.Visible;
            Control_Grid_Pan.Visibility = sliderVisibility;
            Control_StackPanel_Tilt.Visibility = sliderVisibility;
        }
    }
}
