/*
 * Drives the main page of the intelligent detection setting tool: it talks to a camera through two
 * controllers, one for the image stream, preview and camera control and one for reading and
 * writing admin settings, and routes their completion and error events to the rule, camera and
 * video user controls. On start-up Page_Loaded starts both controllers, the first admin Get
 * completion claims control right once, and isFirstLoaded stays true until ClaimCompleted
 * finishes. Two state machines sit in fields: controlRightState decides which controls are usable
 * with or without camera control, and drawArea decides how each received frame is drawn. Rule data
 * lives in App.AllParameters, which nearly every handler reads for the selected rule, and any
 * fatal error ends in ShowMessageAndApplicationDisabled, which empties the data, unhooks handlers
 * and disables the page for good.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using Selnevel.Common;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using Selnevel.Intelligent.AutoSetting;
using Selnevel.Intelligent.Control;
using Selnevel.Intelligent.Idc;
using Selnevel.Intelligent.Image;
using Selnevel.Intelligent.Model;
using Selnevel.Intelligent.NetWork.AdminSet;
using Selnevel.Intelligent.NetWork.WVHttp;
using Selnevel.Intelligent.Util;
using Selnevel.Intelligent.View;
using VideoSeriesType = Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType;

namespace Selnevel.Intelligent
{
    public partial class MainPage : Page
    {
        #region 定数
        /// <summary>
        /// Compared with the msg argument in WndProc, which is hooked into the page's window by
        /// registerHandlers.
        /// </summary>
        private const int WM_KILLFOCUS = 8;

        #region レジストリキー
        /// <summary>
        /// レジストリ：RenderingMode
        /// </summary>
        private const string REGISTRY_KEY_RENDERINGMODE = "RenderingMode";

        /// <summary>
        /// レジストリ：GCの実行間隔（時間）
        /// </summary>
        private const string REGISTRY_KEY_GC_INTERVAL_TIME = "GCIntervalTime";

        /// <summary>
        /// レジストリ：GCの実行間隔（フレーム）
        /// </summary>
        private const string REGISTRY_KEY_GC_INTERVAL_FRAME = "GCIntervalFrame";
        #endregion

        #region タイマー
        /// <summary>
        /// 仮想メモリサイズをチェックする間隔(ms)
        /// </summary>
        private const int VIRTUAL_MEMORY_SIZE_CHECK_TIMER_PERIOD = 1000 * 10;

        /// <summary>
        /// 仮想メモリサイズのしきい値
        /// </summary>
        private const long THRESHOLD_VALUE_OF_VIRTUAL_MEMORY_SIZE = 1024 * 1024*1024;
        #endregion
        #endregion

        #region コピーのフラグ
        /// <summary>コピー無体のフラグ</summary>
        private int copyFlg = 0;

        /// <summary>
        /// 読込みフラグ. 明示的に読込ボタンを押せた場合に、trueになる.
        /// </summary>
        private bool isReloaded;
        /// <summary>
        /// 保存フラグ. 明示的に保存ボタンを押せた場合に、trueになる.
        /// </summary>
        private bool isSaved;
        #endregion

        #region private fields
        #region WV-HTTP
        /// <summary>
        /// Created again in Page_Loaded whenever App.WVHttpManager has been replaced, so handlers
        /// always sit on the current instance; null until the first Page_Loaded, which
        /// StopCommunication allows for.
        /// </summary>
        private WVHttpController wvHttpController;
        #endregion

        #region VBAdmin
        /// <summary>
        /// Admin settings channel: GetAdmin and SetAdmin read and write the rules, GetAdminOption
        /// and SetAdminOption the option settings, and completions arrive at
        /// adminCommunicationCompleted or adminOptionCommunicationCompleted; it is rebuilt together
        /// with wvHttpController.
        /// </summary>
        private VBAdminController networkController;
        #endregion

        #region 状態パターン相関
        /// <summary>
        /// 操作権の状態パターンを表現するフィールド。
        /// </summary>
        private IControlRight controlRightState;
        /// <summary>
        /// 描画処理の状態パターンを表現するフィールド。
        /// </summary>
        private IDrawArea drawArea;
        #endregion

        #region SDKメソッド群
        /// <summary>
        /// IC認識用SDKメソッド群を使用するサービス
        /// </summary>
        private IntelligentService intelligentService;
        /// <summary>
        /// IC認識台形描画用SDKメソッド群を使用するサービス
        /// </summary>
        private Selnevel.Intelligent.View.DrawBlockService drawDetectedBlock;
        #endregion

        #region 別画面ウィンドウの開閉を制御するフィールド
        /// <summary>
        /// イベントウィンドウが表示されているかどうかを示すフラグ
        /// </summary>
        private bool isEventWindowOpend;
        /// <summary>
        /// 管理者制御ウィンドウが表示されているかどうかを示すフラグ
        /// </summary>
        private bool isAdminWindowOpend;
        #endregion

        /// <summary>
        /// WindowHwndをフックするためのハンドラ
        /// </summary>
        private HwndSource hwndSource;

        /// <summary>
        /// Set when an authentication failure has sent the user to the login window, so further
        /// failures do not stack more dialogs; LoginWindowClosed clears it in its finally block
        /// whatever the user chose.
        /// </summary>
        private bool isStartUpAuthErr;

        /// <summary>
        /// FrameMetaDataからデコードする値
        /// </summary>
        public volatile int[] objectIdMask;
        /// <summary>
        /// 前回GCを実行してからの待ち時間
        /// </summary>
        private int gcIntervalTime;
        /// <summary>
        /// フレーム数のカウンタ
        /// </summary>
        private int frameCountForGC;

        /// <summary>
        /// GCを実行する時間間隔を測定する為のストップウォッチ
        /// </summary>
        private Stopwatch runGCStopWatch = new Stopwatch();

        /// <summary>
        /// このプロセスの情報
        /// </summary>
        private Process processInfo = Process.GetCurrentProcess();

        /// <summary>
        /// 仮想メモリサイズをチェックするタイマー
        /// </summary>
        private Timer virtualMemorySizeCheckTimer;

        /// <summary>
        /// GC実行するフレーム間隔
        /// </summary>
        private int gcIntervalFrame;

        /// <summary>
        /// 二重起動で起動しているか
        /// </summary>
        private bool isConflict;

        /// <summary>
        /// Compares the camera's current pan, tilt and zoom with a preset's values in
        /// PresetPosMargin; its Aspect and Model are set from the first camera information of a
        /// session.
        /// </summary>
        private Idc.IdcLogic idcLogic = new Idc.IdcLogic();
        #endregion

        #region まな板の上で理解してみる。
        /// <summary>
        /// 初回起動時:<i>true</i>、それ以外:<i>false</i>の値をとるフラグ。
        /// </summary>
        private bool isFirstLoaded = true;

        /// <summary>
        /// 初回起動時true、それ以外false.
        /// </summary>
        public bool IsFirstLoaded
        {
            get
            {
                return isFirstLoaded;
            }
        }

        /// <summary>
        /// 読込みフラグ。<i>readConfigButton</i>が、クリックされると<i>true</i>になる。
        /// </summary>
        public bool IsReloaded
        {
            get
            {
                return isReloaded;
            }
        }

        /// <summary>
        /// 保存フラグ。<i>saveConfigButton</i>が、クリックされると<i>true</i>になる。
        /// </summary>
        public bool IsSaved
        {
            get
            {
                return isSaved;
            }
        }

        /// <summary>
        /// Read-through to the camera control; GetSessionParameter and the zoom correction after a
        /// read depend on the series it reports.
        /// </summary>
        public VideoSeriesType VideoSeries
        {
            get
            {
                return Control_UserControl_Camera.VideoSeries;
            }
        }

        /// <summary>
        /// 定期的にGCを実行するかどうか
        /// </summary>
        public bool IsRunGC
        {
            // Turned on by the constructor when a registry interval is set, or later by the memory
            // timer; drawImage checks it after every frame.
            get;
            set;
        }

        /// <summary>
        /// アプリケーションが無効化されているかどうか
        /// </summary>
        public bool IsApplicationDisabled
        {
            get;
            // Set only by ShowMessageAndApplicationDisabled and never cleared in this class;
            // drawImage and ClaimCompleted test it.
            private set;
        }

        /// <summary>
        /// Cached delegate to drawImage, passed to Dispatcher.BeginInvoke for each received frame.
        /// </summary>
        private System.Action<byte[]> drawImageDelegate;
        #endregion

        #region Constructor
		/// <summary>
		/// Initializes a new instance of the MainPage class.
		/// </summary>
		public MainPage( bool isConflict )
		{
            // Builds the page without touching the network: GC settings, the initial control-right
            // and image states, the drawing services and the child controls' back-references. The
            // controllers are made later in Page_Loaded, since they wrap the managers stored on
            // App.
            InitializeComponent();
            TextFormattingModeSetup.SetTextFormattingMode(this);
            #region Interval GC Settings
            IsRunGC = false;

            // Every 10 seconds (1000 * 10 ms) a thread-pool callback refreshes the process data;
            // once virtual memory exceeds 1024 * 1024 * 1024 bytes, 1 GiB, the timer is stopped
            // with Change(-1, -1) and periodic GC is forced on every 10 frames, overriding any
            // time-based registry setting.
            virtualMemorySizeCheckTimer = new Timer(
                (obj =>
                {
                    processInfo.Refresh();
                    if (processInfo.VirtualMemorySize64 > THRESHOLD_VALUE_OF_VIRTUAL_MEMORY_SIZE)
                    {
                        virtualMemorySizeCheckTimer.Change(-1, -1);
                        //フレーム数か、時間か、いずれかを指定する
                        gcIntervalFrame = 10;
                        // Clearing the time interval and stopping the stopwatch leaves drawImage
                        // using the frame branch only.
                        gcIntervalTime = 0;
                        runGCStopWatch.Stop();

                        IsRunGC = true;
                    }
                })
                , null, VIRTUAL_MEMORY_SIZE_CHECK_TIMER_PERIOD, VIRTUAL_MEMORY_SIZE_CHECK_TIMER_PERIOD);
            #region GC
            // The frame interval key wins: the time key is read only when the frame key is absent
            // or not an int. For example GCIntervalFrame = 30 gives a collection every 30 frames
            // and any GCIntervalTime is ignored.
            object gcIntervalFrameLocal = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_GC_INTERVAL_FRAME);
            if (gcIntervalFrameLocal != null && gcIntervalFrameLocal is int)
            {
                gcIntervalFrame = (int)gcIntervalFrameLocal;
            }
            else
            {
                object gcIntervalTimeLocal = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_GC_INTERVAL_TIME);
                if (gcIntervalTimeLocal != null && gcIntervalTimeLocal is int)
                {
                    gcIntervalTime = (int)gcIntervalTimeLocal;
                }
            }
            #endregion

            // Either interval above zero turns periodic GC on from the start; with both at 0 it
            // waits for the memory timer to switch it on.
            if (0 < gcIntervalFrame
                || 0 < gcIntervalTime)
            {
                IsRunGC = true;
            }
            #endregion

            // Runs before any rule is selected, so every copy, paste and clear menu item starts
            // disabled.
            SetEnableContextMenu();
            
            //ルール名の入力文字数制限を64文字に
            ((TextBox)this.Control_UserControl_Rule.Control_TextBox_Name).MaxLength = 64;

            // Control right is taken as absent at start; the disable state turns off the preset,
            // control-right and PTZ controls until a claim succeeds.
            controlRightState = new ControlRightStateDisable(this);
            controlRightState.ControlGuiComponents();

            // The returned object is not kept; the call matters for the running state the factory
            // provides, because IntelligentStateRunning's constructor is what fills the static
            // drawing sub-state that the DrawArea calls of either image state use.
            IntelligentStateFlyweightFactory.GetInstance().GetIntelligentState(typeof(IntelligentStateRunning), this);

			// Drawing starts in the rebooting state, so changeIntelligentState has a current state
			// to call Leave on when the first frame arrives.
			drawArea = (IDrawArea)IntelligentStateFlyweightFactory.GetInstance().GetIntelligentState(typeof(IntelligentStateRebooting), this);
            
			intelligentService = new IntelligentService();
            drawImageDelegate = new System.Action<byte[]>(drawImage);

            // Sized 480 by 270 like the buffer from GetJpegImage; the fisheye series changes its
            // limits in cameraInformationCompleted. The same 60 and 34 are passed again in
            // OnClickAutoSetting.
            drawDetectedBlock = new DrawBlockService(480, 270, 60, 34);

            // The three user controls call back into this page through ParentPage.
            this.Control_UserControl_Camera.ParentPage = this;
            this.Control_UserControl_Video.ParentPage = this;
            this.Control_UserControl_Rule.ParentPage = this;

            // Skipped without a running WPF Application, since InitializeRenderMode casts
            // Application.Current to App.
            if (System.Windows.Application.Current != null)
            { 
                InitializeRenderMode();
            }

            this.isConflict = isConflict;
		}

        /// <summary>
        /// このアプリケーションのRenderingModeを初期化する。
        /// <see cref="System.Windows.Interop.CompositionTarget.RenderMode"/>
        /// </summary>
        private void InitializeRenderMode()
        {
            // Only a registry value equal to RenderMode.SoftwareOnly changes anything, and only
            // once the App has a main window; any other value or an absent key leaves the render
            // mode unchanged.
            object renderingModeSetting 
                = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_RENDERINGMODE);

            if (renderingModeSetting != null
                && renderingModeSetting is int 
                && (int)renderingModeSetting == (int)System.Windows.Interop.RenderMode.SoftwareOnly 
                && ((App)System.Windows.Application.Current).MainWindow != null)
            {
                // The main window's HwndTarget carries the render mode for that window.
                System.Windows.Interop.HwndSource hwndSource = System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(((App)System.Windows.Application.Current).MainWindow).Handle);
                System.Windows.Interop.HwndTarget hwndTarget = hwndSource.CompositionTarget;
                hwndTarget.RenderMode = (System.Windows.Interop.RenderMode)renderingModeSetting;
            }
        }
        #endregion

		/// <summary>
		/// Change the state of pattern.<br />
		/// 状態パターンの内部状態を変更する。
		/// </summary>
		/// <param name="nextState">
		/// 変更したい状態。
		/// </param>
		private void changeControlRightState(IControlRight nextState)
		{
		    // Transitions are keyed on the state's type, not the object: asking for the type
		    // already in place discards nextState and runs no Leave or Enter. Otherwise Leave runs
		    // on the old state before the field changes and Enter on the new one afterwards, so
		    // Enter already sees itself as current. For example, a claim from
		    // ControlRightStateDisable builds a ControlRightStateEnable, which passes the check.
		    if (nextState.GetType() != controlRightState.GetType())
		    {
                controlRightState.Leave();
		        this.controlRightState = nextState;
                controlRightState.Enter();
		    }
		}

		/// <summary>
		/// Change DrawArea's state.
		/// </summary>
		/// <param name="nextState">
		/// Change state.
		/// </param>
		private void changeIntelligentState(IDrawArea nextState)
		{
			// Compared by reference, so this relies on the factory handing back the same object
			// for a given type; a new object of the same type would run Leave and Enter again.
			// Unlike changeControlRightState, the new state's Enter runs before the field is
			// switched.
			if (this.drawArea != nextState)
			{
                this.drawArea.Leave();
                nextState.Enter();
				this.drawArea = nextState;
			}
		}

        #region UI Event Handlers
        #region Main Event Handlers
        /// <summary>
        /// Handle during the initial state of the user control page.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Events of row state.
        /// </param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked at once so later Loaded events do not rerun start-up; LoginWindowClosed
            // calls this method directly instead.
            this.Loaded -= new RoutedEventHandler(Page_Loaded);
            this.Focusable = true;
            this.Focus();
            // Controllers and handlers are built on the first load and again after a login, when
            // Terminate has unhooked them and LoginWindowClosed has put new managers on App.
            if (isFirstLoaded || this.wvHttpController.intelligentWVHttp != ((App)System.Windows.Application.Current).WVHttpManager)
            {
                // Sizes are set from App.DisplayImageSize before the controllers exist;
                // InitializeScreenSize hands ResizeView the opposite size so that its toggles land
                // on the stored one.
                InitializeScreenSize(
                    (int)(((App)System.Windows.Application.Current).DisplayImageSize.Width),
                    (int)(((App)System.Windows.Application.Current).DisplayImageSize.Height)
                    );

                // Each controller wraps the manager currently on App, and registerHandlers
                // attaches this page to both before they are started further down.
                this.wvHttpController = new WVHttpController(((App)System.Windows.Application.Current).WVHttpManager);
                this.networkController = new VBAdminController(((App)System.Windows.Application.Current).AdminManager);

                registerHandlers();
            }

            // The UI culture's two-letter language, falling back to ViewLanguage.EN when
            // ViewLanguage does not accept it, becomes the admin manager's language name.
            string lang = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();

            if (!ViewLanguage.IsGlobalModelTwoLetter(lang))
            {
                lang = ViewLanguage.EN;
            }

            IntelligentAdmin.LangName = lang.ToLower();

            // A second running copy on this PC and an empty host name both end start-up with the
            // page disabled; the controllers have been built and hooked by then but are never
            // started.
            if (isConflict)
            {
                ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_ConflictInSamePC);
                return;
            }

            if (string.IsNullOrEmpty(((App)System.Windows.Application.Current).ConnectionData.HostName))
            {
                ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_CouldNotConnect);
                return;
            }

            // Start order is the stream controller's Start and StartUp, then the admin controller;
            // the control-right claim comes later, from adminCommunicationGetComplete.
            this.wvHttpController.Start();
            this.wvHttpController.StartUp();
            networkController.Start();

            Control_UserControl_Camera.SetAdminControlFirstStatus(false);
            Control_UserControl_Camera.SetEventControlFirstStatus(false);
        }

        /// <summary>
        /// 各コントローラの別クラスで行ったハンドル処理を、
        /// 模倣Pageクラスで振り分けるために追加する。
        /// </summary>
        private void registerHandlers()
        {
            // Every subscription here has a matching removal in unregisterHandlers, and every
            // plain delegate property set here is reset to null there; a handler added here but
            // not removed there would stay attached to old controllers after a re-login.
            this.wvHttpController.OpenCgiCompletedEventHandler += this.openCgiCompleted;
            this.wvHttpController.CameraInformationCompletedEventHandler += this.cameraInformationCompleted;

            this.networkController.adminCommunicationCompletedEventHandler += this.adminCommunicationCompleted;
            this.networkController.adminOptionCommunicationCompletedEventHandler += this.adminOptionCommunicationCompleted;

            this.Control_UserControl_Rule.RuleModifyEvent += ruleModifyEventHandler;
            this.Control_UserControl_Rule.DeleteRuleEventHandler += DeleteRuleEvent;
            this.Control_UserControl_Rule.RuleSelectionChangedEventHandler += RuleSelectionChangedEvent;
            this.Control_UserControl_Rule.IncludeRectCheckedEventHandler += IncludeRectChecked;
            this.Control_UserControl_Rule.IncludePolygonCheckedEventHandler += includePolygonChecked;
            this.Control_UserControl_Rule.OnClickAutoSettingEventHandler += OnClickAutoSetting;
            this.Control_UserControl_Rule.OnClickRegionClearEventHandler += onClickRegionClear;
            this.Control_UserControl_Rule.ObjectSizeSlider_ValueChangedEventHandler += ObjectSizeSlider_ValueChanged;
            this.Control_UserControl_Rule.Control_Slider_PreviewMouseLeftButtonDownEventHandler += Control_Slider_PreviewMouseLeftButtonDown;
            this.Control_UserControl_Rule.Control_Slider_PreviewMouseLeftButtonUpEventHandler += Control_Slider_PreviewMouseLeftButtonUp;
            this.Control_UserControl_Rule.Control_Slider_PreviewKeyDownEventHandler += Control_Slider_PreviewKeyDown;
            this.Control_UserControl_Rule.Control_Slider_PreviewKeyUpEventHandler += Control_Slider_PreviewKeyUp;
            this.Control_UserControl_Rule.ObjectSizeNumericTextBox_LostKeyboardFocusEventHandler += ObjectSizeNumericTextBox_LostKeyboardFocus;
            this.Control_UserControl_Rule.DetectTimeNumericTextBox_LostKeyboardFocusEventHandler += DetectTimeNumericTextBox_LostKeyboardFocus;
            this.Control_UserControl_Rule.Control_TextBox_RegionCovered_LostKeyboardFocusEventHandler += Control_TextBox_RegionCovered_LostKeyboardFocus;
            this.Control_UserControl_Rule.RegionCoveredSlider_ValueChangedEventHandler += RegionCoveredSlider_ValueChanged;
            this.Control_UserControl_Rule.ChangeColorEventHandler += this.color_changed;
            this.Control_UserControl_Rule.ControlCheckBoxValidCheckedEventHandler += ControlCheckBoxValidChecked;
            this.Control_UserControl_Rule.ControlCheckBoxValidUncheckedEventHandler += ControlCheckBoxValidUnchecked;
            this.Control_UserControl_Camera.ChangeVideoSizeEventHandler += this.ChangeVideoSize;
            this.wvHttpController.ChangeSessionCompletedEventHandler += this.ChangeSessionCompleted;
            this.Control_UserControl_Camera.ChangeCameraControlRightEventHandler += this.ChangeControlRight;
            this.wvHttpController.ClaimCompletedEventHandler += this.ClaimCompleted;
            this.wvHttpController.YieldCompletedEventHandler += this.YieldCompeted;
            this.wvHttpController.PseudoControlCompletedEventHandler += this.PseudoCompleted;
            this.wvHttpController.PseudoExceptionEventHandler += AuthExceptOnRunning;
            this.Control_UserControl_Camera.ControlCameraEventHandler += this.ControlCamera;
            this.Control_UserControl_Video.ControlCameraEventHandler += this.ControlCamera;
            this.wvHttpController.ControlCompletedEventHandler += this.ControlCameraCompleted;
            this.wvHttpController.ControlExceptionEventHandler += AuthExceptOnRunning;
            this.wvHttpController.ControlRightExceptionEventHandler += AuthExceptOnRunning;
            this.Control_UserControl_Camera.ScreenLockEventHandler += this.ScreenLock;
            // IsControled, SetMainPageAddRule, ReconnectNeed and the other plain assignments are
            // single delegates, not events, so assigning replaces any earlier value.
            this.Control_UserControl_Video.IsControled = this.GetCameratControlRight;
            this.Control_UserControl_Rule.CameraFixEventHandler += this.CameraFix;
            this.wvHttpController.GetImageCompletedEventHandler += GetImageCompleted;
            this.Control_UserControl_Video.ShowModeComboBox_SelectionChangedEventHandler += showModeComboBox_SelectionChanged;
            this.Control_UserControl_Video.ShowObjectComboBox_SelectionChangedEventHandler += showObjectComboBox_SelectionChanged;
            this.Control_UserControl_Video.RegionOnMoveEventHandler += RegionOnMoveEvent;
            this.Control_UserControl_Video.RegionOnShapeUpEventHandler += RegionOnShapeUpEvent;
            this.Control_UserControl_Video.RegionOnShapeEnterEventHandler += RegionOnShapeEnter;
            this.Control_UserControl_Video.RegionOnShapeLeaveEventHandler += RegionOnShapeLeave;
            this.Control_UserControl_Video.AdornedElementDragDeltaEventHandler += AdornedElementDragDelta;
            this.Control_UserControl_Video.AdornedElementDragOverEventHandler += AdornedElementDragOver;
            this.Control_UserControl_Video.PolygonOnLeftDownEventHandler += PolygonOnLeftDown;
            this.Control_UserControl_Video.PtMouseDownEventHandler += PtMouseDown;
            this.Control_UserControl_Video.RefreshButton_ClickEventHandler += RefreshButton_Click;
            this.Control_UserControl_Video.VideoOnKeyDownEventHandler += videoOnKeyDown;
            this.Control_UserControl_Video.VideoOnKeyUpEventHandler += videoOnKeyUp;
            this.Control_UserControl_Video.OnGotKeyboardFocusEventHandler += onGotKeyboardFocus;
            // The camera control handles mouse-wheel movement over the video image.
            this.Control_UserControl_Video.PreviewMouseWheel += this.Control_UserControl_Camera.OnPreviewMouseWheel;

            // The admin controller asks ConfirmReConnect for agreement to reconnect; that method
            // moves itself to the UI thread.
            networkController.ReconnectNeed = ConfirmReConnect;
            wvHttpController.NetworkExceptionEventHandler += NetworkError;
            wvHttpController.ChangeSessionExceptionEventHandler += NetworkErrorOnSessionChanged;

            this.Control_UserControl_Rule.SetMainPageAddRule = this.AddRule;

            this.Control_UserControl_Rule.DirectionOfPassingSettingEventHandler += DirectionOfPassingSetting;
            this.Control_UserControl_Rule.PositionOfPassingCriteriaEventHandler += PositionOfPassingCriteriaSetting;
            this.Control_UserControl_Rule.Control_TextBox_TrackSize_LostKeyboardFocusEventHandler += Control_TextBox_TrackSize_LostKeyboardFocus;
            this.Control_UserControl_Rule.TrackSizeValueChangedEventHandler += TrackSizeValueChanged;

            // PresentationSource.FromVisual returns null while the page is not in a window, so
            // this needs the page loaded; the hook routes window messages to WndProc.
            hwndSource = (HwndSource)PresentationSource.FromVisual(this);
            hwndSource.AddHook(WndProc);

            this.Control_UserControl_Video.OptionButton_ClickEventHandler += OptionButton_Click;

            this.Control_UserControl_Rule.SetEnableContextMenu = SetEnableContextMenu;

            this.Control_UserControl_Camera.BaseLock = this.BaseLock;
            this.Control_UserControl_Camera.SetEnableRefreshButton = Control_UserControl_Video.SetEnableRefreshButton;

            // The camera control is handed OnGetFirstCameraInformation, which starts the admin
            // controller's StartUp.
            this.Control_UserControl_Camera.GetFirstCameraInformation = OnGetFirstCameraInformation;
        }

        /// <summary>
        /// 各コントローラの別クラスで行ったハンドル処理を、
        /// 模倣Pageクラスで振り分けるために追加したハンドルを削除する。
        /// </summary>
        private void unregisterHandlers()
        {
            // Mirror of registerHandlers, called from Terminate and from
            // ShowMessageAndApplicationDisabled; removing an event handler that is not attached
            // has no effect, so the events are left clean even if this runs twice.
            this.wvHttpController.OpenCgiCompletedEventHandler -= this.openCgiCompleted;
            this.wvHttpController.CameraInformationCompletedEventHandler -= this.cameraInformationCompleted;

            this.networkController.adminCommunicationCompletedEventHandler -= this.adminCommunicationCompleted;
            this.networkController.adminOptionCommunicationCompletedEventHandler -= this.adminOptionCommunicationCompleted;

            this.Control_UserControl_Rule.RuleModifyEvent -= ruleModifyEventHandler;
            this.Control_UserControl_Rule.DeleteRuleEventHandler -= DeleteRuleEvent;
            this.Control_UserControl_Rule.RuleSelectionChangedEventHandler -= RuleSelectionChangedEvent;
            this.Control_UserControl_Rule.IncludeRectCheckedEventHandler -= IncludeRectChecked;
            this.Control_UserControl_Rule.IncludePolygonCheckedEventHandler -= includePolygonChecked;
            this.Control_UserControl_Rule.OnClickAutoSettingEventHandler -= OnClickAutoSetting;
            this.Control_UserControl_Rule.OnClickRegionClearEventHandler -= onClickRegionClear;
            this.Control_UserControl_Rule.ObjectSizeSlider_ValueChangedEventHandler -= ObjectSizeSlider_ValueChanged;
            this.Control_UserControl_Rule.Control_Slider_PreviewMouseLeftButtonDownEventHandler -= Control_Slider_PreviewMouseLeftButtonDown;
            this.Control_UserControl_Rule.Control_Slider_PreviewMouseLeftButtonUpEventHandler -= Control_Slider_PreviewMouseLeftButtonUp;
            this.Control_UserControl_Rule.Control_Slider_PreviewKeyDownEventHandler -= Control_Slider_PreviewKeyDown;
            this.Control_UserControl_Rule.Control_Slider_PreviewKeyUpEventHandler -= Control_Slider_PreviewKeyUp;
            this.Control_UserControl_Rule.ObjectSizeNumericTextBox_LostKeyboardFocusEventHandler -= ObjectSizeNumericTextBox_LostKeyboardFocus;
            this.Control_UserControl_Rule.DetectTimeNumericTextBox_LostKeyboardFocusEventHandler -= DetectTimeNumericTextBox_LostKeyboardFocus;
            this.Control_UserControl_Rule.Control_TextBox_RegionCovered_LostKeyboardFocusEventHandler -= Control_TextBox_RegionCovered_LostKeyboardFocus;
            this.Control_UserControl_Rule.RegionCoveredSlider_ValueChangedEventHandler -= RegionCoveredSlider_ValueChanged;
            this.Control_UserControl_Rule.ChangeColorEventHandler -= this.color_changed;
            this.Control_UserControl_Rule.ControlCheckBoxValidCheckedEventHandler -= ControlCheckBoxValidChecked;
            this.Control_UserControl_Rule.ControlCheckBoxValidUncheckedEventHandler -= ControlCheckBoxValidUnchecked;
            this.Control_UserControl_Camera.ChangeVideoSizeEventHandler -= this.ChangeVideoSize;
            this.wvHttpController.ChangeSessionCompletedEventHandler -= this.ChangeSessionCompleted;
            this.Control_UserControl_Camera.ChangeCameraControlRightEventHandler -= this.ChangeControlRight;
            this.wvHttpController.ClaimCompletedEventHandler -= this.ClaimCompleted;
            this.wvHttpController.YieldCompletedEventHandler -= this.YieldCompeted;
            this.wvHttpController.PseudoControlCompletedEventHandler -= this.PseudoCompleted;
            this.wvHttpController.PseudoExceptionEventHandler -= AuthExceptOnRunning;
            this.Control_UserControl_Camera.ControlCameraEventHandler -= this.ControlCamera;
            this.Control_UserControl_Video.ControlCameraEventHandler -= this.ControlCamera;
            this.wvHttpController.ControlCompletedEventHandler -= this.ControlCameraCompleted;
            this.wvHttpController.ControlExceptionEventHandler -= AuthExceptOnRunning;
            this.wvHttpController.ControlRightExceptionEventHandler -= AuthExceptOnRunning;
            this.Control_UserControl_Camera.ScreenLockEventHandler -= this.ScreenLock;
            this.Control_UserControl_Video.IsControled = null;
            this.Control_UserControl_Rule.CameraFixEventHandler -= this.CameraFix;
            this.wvHttpController.GetImageCompletedEventHandler -= GetImageCompleted;
            this.Control_UserControl_Video.ShowModeComboBox_SelectionChangedEventHandler -= showModeComboBox_SelectionChanged;
            this.Control_UserControl_Video.ShowObjectComboBox_SelectionChangedEventHandler -= showObjectComboBox_SelectionChanged;
            this.Control_UserControl_Video.RegionOnMoveEventHandler -= RegionOnMoveEvent;
            this.Control_UserControl_Video.RegionOnShapeUpEventHandler -= RegionOnShapeUpEvent;
            this.Control_UserControl_Video.RegionOnShapeEnterEventHandler -= RegionOnShapeEnter;
            this.Control_UserControl_Video.RegionOnShapeLeaveEventHandler -= RegionOnShapeLeave;
            this.Control_UserControl_Video.AdornedElementDragDeltaEventHandler -= AdornedElementDragDelta;
            this.Control_UserControl_Video.AdornedElementDragOverEventHandler -= AdornedElementDragOver;
            this.Control_UserControl_Video.PolygonOnLeftDownEventHandler -= PolygonOnLeftDown;
            this.Control_UserControl_Video.PtMouseDownEventHandler -= PtMouseDown;
            this.Control_UserControl_Video.RefreshButton_ClickEventHandler -= RefreshButton_Click;
            this.Control_UserControl_Video.VideoOnKeyDownEventHandler -= videoOnKeyDown;
            this.Control_UserControl_Video.VideoOnKeyUpEventHandler -= videoOnKeyUp;
            this.Control_UserControl_Video.OnGotKeyboardFocusEventHandler -= onGotKeyboardFocus;

            this.Control_UserControl_Video.PreviewMouseWheel -= this.Control_UserControl_Camera.OnPreviewMouseWheel;

            networkController.ReconnectNeed = null;
            wvHttpController.NetworkExceptionEventHandler -= NetworkError;
            wvHttpController.ChangeSessionExceptionEventHandler -= NetworkErrorOnSessionChanged;

            this.Control_UserControl_Rule.SetMainPageAddRule = null;

            this.Control_UserControl_Rule.DirectionOfPassingSettingEventHandler -= DirectionOfPassingSetting;
            this.Control_UserControl_Rule.PositionOfPassingCriteriaEventHandler -= PositionOfPassingCriteriaSetting;
            this.Control_UserControl_Rule.Control_TextBox_TrackSize_LostKeyboardFocusEventHandler -= Control_TextBox_TrackSize_LostKeyboardFocus;
            this.Control_UserControl_Rule.TrackSizeValueChangedEventHandler -= TrackSizeValueChanged;

            hwndSource.RemoveHook(WndProc);

            this.Control_UserControl_Video.OptionButton_ClickEventHandler -= OptionButton_Click;

            this.Control_UserControl_Rule.SetEnableContextMenu = null;

            this.Control_UserControl_Camera.BaseLock = null;
            this.Control_UserControl_Camera.SetEnableRefreshButton = null;

            this.Control_UserControl_Camera.GetFirstCameraInformation = null;
        }

        #region 設定値の変更
        private void ruleModifyEventHandler(object sender, EventArgs args)
        {
            // Rule edits raised while the first load or a Read is filling the controls are not
            // user changes, so Save is left alone until adminCommunicationGetComplete clears
            // isReloaded and computes it.
            if (isFirstLoaded || isReloaded)
            {
                return;
            }

            setEnableSaveButton();
        }

        /// <summary>
        /// 保存ボタンを制御する。
        /// </summary>
        private void setEnableSaveButton()
        {
            // Read always stays enabled; Save needs all three conditions: no rule with an empty
            // ASCII name, no invalid drawn area, and a change reported by IsModified. For example
            // a modified rule with an empty name keeps Save off.
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;

            bool isEnable = !ruleManager.CheckNameAsciiEmpty();
            bool isEnable2 = !ruleManager.CheckInvalidDrawSetting();
            bool isEnable3 = ruleManager.IsModified();

            SetEnableControl(
                           true,
                           isEnable
                           && isEnable2
                           && isEnable3
                           );
        }
        #endregion
        #endregion

        #region Network Event Handlers
        /// <summary>
        /// Start network errors.
        /// </summary>
        /// <param name="sender">Network Sender.</param>
        /// <param name="args">Network Error Value.</param>
        private void NetworkError(object sender, NetworkExceptionEventArgs args)
        {
            // Errors from the stream controller: on 401 or 407 the delegate opens the login window
            // through NetworkAuthErrOnStartUp and returns None, which tells NetworkErrorCommon to
            // end without disabling the page.
            NetworkErrorCommon(args, () => { NetworkAuthErrOnStartUp(); return IntelligentSettingToolMessageBox.MessageCode.None; });
        }

        private void NetworkErrorCommon(
            NetworkExceptionEventArgs args,
            System.Func<IntelligentSettingToolMessageBox.MessageCode> authErrorDelegate)
        {
            // Any error not matched below, including non-web exceptions and HTTP 402, reports
            // Error_Connection.
            IntelligentSettingToolMessageBox.MessageCode msgCode
                = IntelligentSettingToolMessageBox.MessageCode.Error_Connection;

            // ２重起動が起きるので、再起動を促すように、次の処理も追加を行う。
            this.wvHttpController.Stop();
            // Both controllers are stopped before the error is examined, whatever it is;
            // communication resumes only through a new start-up from LoginWindowClosed.
            this.networkController.Stop();

            WebException exception = args.NetworkException as WebException;
            if (exception != null)
            {
                // With an HTTP response the status code decides; without one the
                // WebExceptionStatus does.
                if (exception.Response is HttpWebResponse)
                {
                    HttpStatusCode httpStatusCode = ((HttpWebResponse)exception.Response).StatusCode;
                    switch (httpStatusCode)
                    {
                        case HttpStatusCode.PaymentRequired:
                            break;

                        case HttpStatusCode.ProxyAuthenticationRequired:
                        case HttpStatusCode.Unauthorized:
                            // The delegate decides what an authentication error means; a None
                            // result says it has handled the error itself, and the method ends
                            // with no message and no disabling.
                            msgCode = authErrorDelegate.Invoke();
                            if (IntelligentSettingToolMessageBox.MessageCode.None == msgCode)
                            {
                                return;
                            }
                            break;

                        case HttpStatusCode.Forbidden:
                            msgCode = IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;

                        case HttpStatusCode.OK:
                            // A 200 response can still carry an error as a message starting with a
                            // status prefix, and the three characters after the prefix are the
                            // status. For example 408 there gives Warning_Conflict, 507 or 508
                            // gives Warning_InsifficientPrivilege, and any other value keeps
                            // Error_Connection.
                            if (exception.Message.StartsWith("Livescope-Status:"))
                            {
                                string statusCode = exception.Message.Substring("Livescope-Status:".Length, 3);
                                switch (statusCode)
                                {
                                    case "408":
                                        msgCode = IntelligentSettingToolMessageBox.MessageCode.Warning_Conflict;
                                        break;

                                    case "507":
                                    case "508":
                                        msgCode = IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege;
                                        break;
                                }
                            }

                            break;
                    }
                }
                else
                {
                    switch (exception.Status)
                    {
                        // Timeouts and receive failures ask the user to restart; other statuses
                        // keep Error_Connection.
                        case WebExceptionStatus.Timeout:
                        case WebExceptionStatus.ReceiveFailure:
                            msgCode = IntelligentSettingToolMessageBox.MessageCode.Warning_UrgedRestart;
                            break;
                    }
                }
            }

            ShowMessageAndApplicationDisabled(msgCode);
        }

        private void NetworkAuthErrOnStartUp()
        {
            // Re-invokes itself synchronously on the UI thread when called from another, since it
            // shows dialogs and changes controls.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new System.Action(NetworkAuthErrOnStartUp), new object[] { });
                return;
            }

            // Only the first authentication failure acts; later ones return until
            // LoginWindowClosed resets isStartUpAuthErr.
            if (isStartUpAuthErr)
            {
                return;
            }
            isStartUpAuthErr = true;

            // Open admin and event windows are passed to their toggle's Checked handler directly,
            // with this page as sender and null event data.
            if (UtilConverter.ConvertToBool(Control_UserControl_Camera.IsOpenAdmin) == true)
            {
                Control_UserControl_Camera.Control_ToggleButton_AdminCtrl_Checked(this, null);
            }

            if (UtilConverter.ConvertToBool(Control_UserControl_Camera.IsOpenEvent) == true)
            {
                Control_UserControl_Camera.Control_ToggleButton_Event_Checked(this, null);
            }

            // The message is shown before the main panel is disabled and the login window opened
            // with isFailedAuth true.
            showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Warning_CameraAuthentication, null);
            SetMainPanelEnable(false);
            OpenLoginWindow(true);
        }

        private void NetworkErrorOnSessionChanged(object sender, NetworkExceptionEventArgs args)
        {
            // For a session change an authentication failure is reported as
            // Warning_PasswordChanged and the page is disabled, without the login dialog.
            NetworkErrorCommon(args, () => IntelligentSettingToolMessageBox.MessageCode.Warning_PasswordChanged);
        }
        #endregion

        #region WV-HTTP Command Event Handler
        public void PseudoCompleted(object sender, PseudoControlCompletedEventArgs args)
        {
            // A failed preview request disables the page with Error_Connection; success needs
            // nothing further.
            if (false == args.IsSucceed)
            {
                ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Error_Connection);
            }
        }

        /// <summary>
        /// 運転中の認証エラーを通知する。
        /// </summary>
        /// <param name="sender">
        /// 通知角。
        /// </param>
        /// <param name="args">
        /// 通知された行動の内容が書かれた引数。
        /// </param>
        private void AuthExceptOnRunning(object sender, NetworkExceptionEventArgs args)
        {
            // ４０１エラーのレスポンスが返ってきた場合の処理
            this.wvHttpController.Stop();
            // Shared by the preview, camera-control and control-right error events. Communication
            // stops for any error, but only 401 or 407 disables the page with
            // Warning_PasswordChanged; other errors end here without a message.
            this.networkController.Stop();

            WebException exception = args.NetworkException as WebException;
            if (exception != null)
            {
                if (exception.Response is HttpWebResponse)
                {
                    switch (((HttpWebResponse)exception.Response).StatusCode)
                    {
                        case HttpStatusCode.ProxyAuthenticationRequired:
                        case HttpStatusCode.Unauthorized:
                            ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_PasswordChanged);
                            break;
                    }
                }
            }
        }
        #endregion

        #region AddRuleEvent
        private void AddRule()
        {
            // Shows the shaded filter and the add-rule dialog, then gives the dialog its
            // callbacks: AddRuleList to create a rule, the rule control's CancelRuleList for
            // cancel, and CloseAddDialog to close.
            Grid_Filter.Visibility = Visibility.Visible;
            Control_UserControl_AddRuleDialog.Visibility = Visibility.Visible;

            Control_UserControl_AddRuleDialog.InitDialog();
            Control_UserControl_AddRuleDialog.SetRuleControlAddRuleList = AddRuleList;
            Control_UserControl_AddRuleDialog.CancelBtnClick = Control_UserControl_Rule.CancelRuleList;
            Control_UserControl_AddRuleDialog.CloseAddDialog = CloseAddDialog;

            BringToFrontDialog(Control_UserControl_AddRuleDialog);
        }

        private void BringToFrontDialog(FrameworkElement element)
        {
            // Locks the base controls and records whether the event and admin windows are open,
            // since BringToBack needs those flags to put them back.
            BaseLock(false);

            isEventWindowOpend = UtilConverter.ConvertToBool(
              Control_UserControl_Camera.IsOpenEvent);
            isAdminWindowOpend = UtilConverter.ConvertToBool(
                Control_UserControl_Camera.IsOpenAdmin);

            // Rearranging applies only when the scroll viewer's content is the grid named
            // GridForFloatingWindow; otherwise only the locking and the redraw below happen.
            Grid floatingGrid = Control_ScrollViewer_Main.Content as Grid;

            if ((floatingGrid != null)
                && (floatingGrid.Name.Equals("GridForFloatingWindow")))
            {
                if (isEventWindowOpend == true)
                {
                    // An open event window is disabled and moved from the floating grid into the
                    // main grid, where the filter added next covers it; the Contains checks keep a
                    // window from being added twice. The admin window gets the same treatment
                    // below.
                    Control_UserControl_Camera.EventWindow.IsEnabled = false;
                    if (floatingGrid.Children.Contains(
                        Control_UserControl_Camera.EventWindow))
                    {
                        floatingGrid.Children.Remove(
                            Control_UserControl_Camera.EventWindow);
                    }

                    if (!Control_Grid_Main.Children.Contains(
                        Control_UserControl_Camera.EventWindow))
                    {
                        Control_Grid_Main.Children.Add(
                            Control_UserControl_Camera.EventWindow);
                    }
                }
                if (isAdminWindowOpend == true)
                {
                    Control_UserControl_Camera.AdminControlWindow.IsEnabled = false;
                    if (floatingGrid.Children.Contains(
                        Control_UserControl_Camera.AdminControlWindow))
                    {
                        floatingGrid.Children.Remove(
                            Control_UserControl_Camera.AdminControlWindow);
                    }

                    if (!Control_Grid_Main.Children.Contains(
                        Control_UserControl_Camera.AdminControlWindow))
                    {
                        Control_Grid_Main.Children.Add(
                            Control_UserControl_Camera.AdminControlWindow);
                    }
                }

				// Removing and re-adding puts the filter, then the dialog, last among the main
				// grid's children, which WPF draws on top when their ZIndex values are equal.
				Control_Grid_Main.Children.Remove(Grid_Filter);
				Control_Grid_Main.Children.Add(Grid_Filter);

                Control_Grid_Main.Children.Remove(element);
                Control_Grid_Main.Children.Add(element);
            }
            // The selected rule's canvas is redrawn with true as the second argument while the
            // dialog is up; with no selected rule nothing is redrawn.
            int selectedRuleNo = Control_UserControl_Rule.SelectedRuleNo;
            IntelligentRuleParameter rule = null;

            rule = ((App)System.Windows.Application.Current).AllParameters.RuleManager.GetByRuleNo(selectedRuleNo);

            if (rule != null)
            {
                Control_UserControl_Video.UpdateCanvas(rule, true);
            }
        }

        /// <summary>
        /// ルールリストに新規ルールを追加する際に値を設定する
        /// </summary>
        /// <returns>追加の可否</returns>
        public bool AddRuleList(int ruleNo, int ruleType)
        {
            // Rule numbers are one-based and list slots zero-based: rule 3 gets color index 2 and
            // is stored at slot 2. The name comes from GetAutoSettingRuleName and the rule starts
            // enabled.
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;

            IntelligentRuleParameter ruleParam = new IntelligentRuleParameter(ruleNo);

            ruleParam.SetRuleType((IntelligentSettingToolValue.RuleType)ruleType);
            ruleParam.NameAscii = ruleManager.GetAutoSettingRuleName(ruleNo);
            ruleParam.IsEnable = true;
            ruleParam.Color = ruleNo - 1;

            // A rule type drawn as a rectangle is given a default rectangle region.
            if (IntelligentSettingToolValue.DrawMode.Rect == ruleParam.SettingToolInfo)
            {
                Control_UserControl_Video.AddDefaultRect(ruleParam);
            }

            ((App)System.Windows.Application.Current).AllParameters.RuleManager.AddRule(ruleParam, ruleNo - 1);

            // The list is rebuilt from AllParameters, then the new rule is shown in the tabs,
            // selected and scrolled into view; the method always reports success.
            AdminGetEventArgs args = new AdminGetEventArgs(((App)System.Windows.Application.Current).AllParameters);
            Control_UserControl_Rule.UpdateRuleList(this, args);
            Control_UserControl_Rule.UpdateTabControl(ruleParam);

            Control_UserControl_Rule.SelectRule(ruleNo);
            Control_UserControl_Rule.Control_ListView_Rule.ScrollIntoView(Control_UserControl_Rule.Control_ListView_Rule.SelectedItem);

            return true;
        }

        private void CloseAddDialog()
        {
            // Hides the dialog and filter and drops two of the dialog's callbacks before
            // BringToBack restores the floating windows and unlocks the base controls; Save is
            // then recomputed, as a rule may have been added.
            Grid_Filter.Visibility = Visibility.Hidden;
            Control_UserControl_AddRuleDialog.Visibility = Visibility.Hidden;

            Control_UserControl_AddRuleDialog.SetRuleControlAddRuleList = null;
            Control_UserControl_AddRuleDialog.CloseAddDialog = null;
            BringToBack();

            setEnableSaveButton();
        }

		private void BringToBack()
		{
			// Reverses BringToFrontDialog from the flags it recorded: each window that was open is
			// re-enabled, moved back to the floating grid and its flag cleared. BaseLock(true)
			// runs even when the content is not the floating grid.
			Grid floatingGrid = Control_ScrollViewer_Main.Content as Grid;
            if ((floatingGrid != null) && (floatingGrid.Name.Equals("GridForFloatingWindow")))
			{
				if (isEventWindowOpend == true)
				{
					isEventWindowOpend = false;

					Control_UserControl_Camera.EventWindow.IsEnabled = true;
                    if (Control_Grid_Main.Children.Contains(Control_UserControl_Camera.EventWindow))
					{
                        Control_Grid_Main.Children.Remove(Control_UserControl_Camera.EventWindow);
					}

					if (!floatingGrid.Children.Contains(Control_UserControl_Camera.EventWindow))
					{
						floatingGrid.Children.Add(Control_UserControl_Camera.EventWindow);
					}
				}
				if (isAdminWindowOpend == true)
				{
					isAdminWindowOpend = false;

					Control_UserControl_Camera.AdminControlWindow.IsEnabled = true;
					if (Control_Grid_Main.Children.Contains(Control_UserControl_Camera.AdminControlWindow))
					{
                        Control_Grid_Main.Children.Remove(Control_UserControl_Camera.AdminControlWindow);
					}
					if (!floatingGrid.Children.Contains(Control_UserControl_Camera.AdminControlWindow))
					{
						floatingGrid.Children.Add(Control_UserControl_Camera.AdminControlWindow);
					}
				}
			}
			BaseLock(true);
		}
		#endregion

        #region DeleteRuleEvent
        /// <summary>
        /// 選択中のルールを削除する。
        /// </summary>
        /// <param name="sender">The Event sender object.</param>
        /// <param name="e">イベント引数。</param>
        private void DeleteRuleEvent(object sender, EventArgs e)
        {
            // Nothing happens without a selected list row.
            ListViewData data = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
            if (data == null)
            {
                return;
            }

            IntelligentRuleParameter ruleInfo = ((App)System.Windows.Application.Current).AllParameters.RuleManager.GetByRuleNo(data.No);

            // Confirmation is asked only for rules that IsNeedDeleteConfirm reports; only an
            // explicit No cancels, any other result proceeds.
            if (ruleInfo.IsNeedDeleteConfirm())
            {
                MessageBoxResult result = MessageBoxResult.None;
                result = IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, IntelligentSettingToolMessageBox.MessageCode.Information_DeleteRule);
                if (result == MessageBoxResult.No)
                {
                    return;
                }
            }

            // The region shape is dropped after DeleteRule; the direction arrow is cleared from
            // the video and the row removed from the list.
            ruleInfo.DeleteRule();
            ruleInfo.Region = null;

            Control_UserControl_Video.ClearArrow();
            Control_UserControl_Rule.DeleteListView(data);
            Control_UserControl_Rule.SetEnableRuleControl();

            // If a row is still selected after removal, preview restarts for it; otherwise preview
            // stops.
            if (this.Control_UserControl_Rule.Control_ListView_Rule.SelectedItem == null)
            {
                StopPreview();
            }
            else
            {
                StartPreview();
            }
        }
        #endregion

        #region RuleSelectEvent
        private void RuleSelectionChangedEvent(object sender, EventArgs e)
        {
            IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
            // Blocks and the ratio rectangle are hidden first, and isChangeRule is raised so the
            // slider handlers fired while UpdateTabControl loads values skip redrawing the ratio
            // rectangle.
            Control_UserControl_Video.IsShowBlock(false);
            Control_UserControl_Video.ChangeRatioRect(null);
            Control_UserControl_Rule.isChangeRule = true;
            ListViewData data = (ListViewData)this.Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
            IntelligentRuleParameter ruleInfo = null;
            int ruleNo = -1;
            if (data != null)
            {
                ruleNo = data.No;
                ruleInfo = allParameters.RuleManager.GetByRuleNo(ruleNo);
            }
            else
            {
                // With no selection, region handlers are detached, the canvas emptied and the list
                // index set to -1; the tabs are cleared only when neither Ctrl key is down.
                Control_UserControl_Video.EventHandlerManager(false, ruleInfo);
                Control_UserControl_Video.CanvasManager.RemoveAllChildren();
                Control_UserControl_Rule.Control_ListView_Rule.SelectedIndex = -1;
                if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.None
                    && (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.None)
                {
                    Control_UserControl_Rule.UpdateTabControl(null);
                }
                return;
            }

            // Without Ctrl the canvas is redrawn for the new rule and its region handlers enabled
            // only if the rule is enabled; with Ctrl held the canvas is left as it is and handlers
            // are detached, while the tabs update in both cases.
            if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.None
                && (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.None)
            {
                Control_UserControl_Video.CanvasManager.RemoveAllChildren();
                Control_UserControl_Video.UpdateCanvas(ruleInfo, Control_UserControl_Rule.OpenAddRuleDialog());
                if (ruleInfo != null && ruleInfo.IsEnable)
                {
                    Control_UserControl_Video.EventHandlerManager(true, ruleInfo);
                }

                Control_UserControl_Rule.UpdateTabControl(ruleInfo);
                Control_UserControl_Rule.SetEnableRuleControl();
            }
            else
            {
                Control_UserControl_Video.EventHandlerManager(false, ruleInfo);
                Control_UserControl_Rule.UpdateTabControl(ruleInfo);
                Control_UserControl_Rule.SetEnableRuleControl();
            }
            Control_UserControl_Rule.isChangeRule = false;
            // Detection and action settings are usable only while the Valid checkbox is checked;
            // both scroll views then return to the top.
            this.Control_UserControl_Rule.Control_Grid_DetectSetting.IsEnabled
                = this.Control_UserControl_Rule.Control_Grid_ActionSetting.IsEnabled
                = UtilConverter.ConvertToBool(this.Control_UserControl_Rule.Control_CheckBox_Valid.IsChecked);
            if (this.Control_UserControl_Rule.Control_ListView_Rule.SelectedItem == null)
            {
                StopPreview();
            }
            else
            {
                StartPreview();
            }
            Control_UserControl_Rule.Control_ScrollViewer_DetectionDetail.ScrollToVerticalOffset(0);
            Control_UserControl_Rule.Control_ScrollViewer_ActionSetting.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// ベースとなるコントロールをロックする。
        /// </summary>
        /// <param name="isEnable">
        /// ロックを解除する際は<i>true</i>を、ロックする際は<i>false</i>を渡す。
        /// </param>
        public void BaseLock(bool isEnable)
        {
            // Re-invokes itself synchronously on the UI thread when called from another thread.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new System.Action<bool>(BaseLock), new object[] { isEnable });
                return;
            }

            // The camera controls are always unlocked but locked only when no Read or Save is
            // pending; for example during a Save isSaved is true, so BaseLock(false) leaves the
            // camera controls as they are.
            if (isEnable || (!isReloaded && !isSaved))
            {
                Control_UserControl_Camera.CameraBaseLock(isEnable);
            }

            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(Control_UserControl_Rule.SelectedRuleNo);

            // The video and rule controls follow isEnable every time; the selected rule handed to
            // the video control may be null.
            Control_UserControl_Video.VideoBaseLock(isEnable, ruleInfo);
            Control_UserControl_Rule.RuleBaseLock(isEnable);
            // Unlocking does not turn Read and Save back on; setEnableSaveButton sets them.
            // Locking disables both buttons and hides the context menu.
            if (isEnable)
            {
                Control_UserControl_Rule.SetEnableRuleControl();
                Control_ContextMenu_Menu.Visibility = Visibility.Visible;
            }
            else
            {
                Control_Button_Read.IsEnabled = isEnable;
                Control_Button_Save.IsEnabled = isEnable;
                Control_ContextMenu_Menu.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        /// <summary>
        /// 映像枠のサイズを変更する。
        /// </summary>
        /// <param name="videoWidth">映像の幅</param>
        /// <param name="videoHeight">映像の高さ</param>
        public void ScreenResize(double videoWidth, double videoHeight)
        {
            // Exactly 960 by 540 selects the large border size from the resources; any other pair,
            // such as 480 by 270, selects the small one.
            if (960 == videoWidth
                && 540 == videoHeight)
            {
                Control_Border_Video.Width
                    = (int)this.FindResource("ScreenResize_LargeSize_Video_Width");
                Control_Border_Video.Height
                    = (int)this.FindResource("ScreenResize_LargeSize_Video_Height");
            }
            else
            {
                Control_Border_Video.Width
                    = (int)this.FindResource("ScreenResize_SmallSize_Video_Width");
                Control_Border_Video.Height
                    = (int)this.FindResource("ScreenResize_SmallSize_Video_Height");
            }
        }

        /// <summary>
        /// 読込みボタン、保存ボタンを有効/無効を変える。
        /// </summary>
        /// <param name="isReadEnable">読込みボタンを有効にするなら true</param>
        /// <param name="isSaveEnable">保存ボタンを有効にするなら true</param>
        private void SetEnableControl(bool isReadEnable, bool isSaveEnable)
        {
            // Marshals like BaseLock; Read and Save are set independently.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new System.Action<bool, bool>(SetEnableControl), new object[] { isReadEnable, isSaveEnable });
                return;
            }

            Control_Button_Read.IsEnabled = isReadEnable;
            Control_Button_Save.IsEnabled = isSaveEnable;
        }
        #endregion

        #region 読込みボタンの処理
        /// <summary>
        /// カメラから設定を読み込む。
        /// </summary>
        /// <param name="sender">(<b>required</b>) Event source object.</param>
        /// <param name="e">(<i>optional</i>) Event data.</param>
        private void Control_Button_Read_Click(object sender, RoutedEventArgs e)
        {
            // A warning is picked from pending local changes: any added rule gives
            // Information_NotRegist_Add, otherwise any modified or deleted rule gives
            // Information_NotRegist_Edit.
            IntelligentSettingToolMessageBox.MessageCode msgCode
                = IntelligentSettingToolMessageBox.MessageCode.None;
            bool isAdd = ((App)System.Windows.Application.Current).AllParameters.RuleManager.IsStateAddExist();
            bool isModify = ((App)System.Windows.Application.Current).AllParameters.RuleManager.IsStateModifyExist();
            bool isDelete = ((App)System.Windows.Application.Current).AllParameters.RuleManager.IsStateDeleteExist();

            if (isAdd)
            {
                msgCode = IntelligentSettingToolMessageBox.MessageCode.Information_NotRegist_Add;
            }
            else if ((!isAdd && isModify) || (!isAdd && isDelete))
            {
                msgCode = IntelligentSettingToolMessageBox.MessageCode.Information_NotRegist_Edit;
            }

            // The warning appears only while Save is enabled; answering No cancels the read, and
            // any other answer continues with it.
            if (Control_Button_Save.IsEnabled
                && IntelligentSettingToolMessageBox.MessageCode.None != msgCode)
            {
                if (MessageBoxResult.No == IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, msgCode))
                {
                    return;
                }
            }

            // isReloaded, set right after GetAdmin, makes the rule-edit, camera-fix, key and focus
            // handlers ignore updates until adminCommunicationGetComplete clears it.
            this.networkController.GetAdmin();
            isReloaded = true;
            BaseLock(false);

            // カメラ映像画面をビューモードにする
            Control_UserControl_Video.RegionSettingEventHandler(false, null);
        }
        #endregion

        #region 保存ボタンの処理
        /// <summary>
        /// 設定値を検証し、カメラへ保存する。
        /// </summary>
        /// <param name="sender">The instance that raised the event handler.</param>
        /// <param name="e">Event data.</param>
        private void Control_Button_Save_Click(object sender, RoutedEventArgs e)
        {
            // Validation runs in a fixed order and stops at the first failure: duplicate ASCII
            // names, duplicate Unicode names, mail settings, then recording settings. Each check
            // sets isInvalid through the assignment inside its if, and the finally block shows one
            // warning with the list index that check reported.
            IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
            IntelligentRuleManager ruleManager = allParameters.RuleManager;

            string warningMsg = string.Empty;
            bool isInvalid = false;

            int selectedRuleNo = 0;
            int selectedRuleListIndex = 0;

            try
            {
                // ルール名英字の重複チェック
                if (isInvalid = ruleManager.CheckDuplicateNameAscii(
                        out selectedRuleNo,
                        out selectedRuleListIndex))
                {
                    // The rule-name label's text, with ASCII and full-width colons removed and
                    // trailing spaces trimmed, fills the warning template together with the
                    // duplicate's rule number and list index.
                    warningMsg += string.Format(
                       ((App)System.Windows.Application.Current).MessageStatusList[
                           (int)IntelligentSettingToolMessageBox.StatusMessageCode.Warning_DuplicateRuleName],
                       ((string)this.Control_UserControl_Rule.Control_Label_Name.Content).Replace(":", "").Replace("：", "").TrimEnd(),
                       selectedRuleNo.ToString(),
                       selectedRuleListIndex.ToString());

                    return;
                }

                // ルール名Unicodeの重複チェック
                if (isInvalid = ruleManager.CheckDuplicateNameUnicode(
                    out selectedRuleNo,
                    out selectedRuleListIndex))
                {
                    // Only ASCII colons are removed from the Unicode name label.
                    warningMsg += string.Format(
                    ((App)System.Windows.Application.Current).MessageStatusList[
                        (int)IntelligentSettingToolMessageBox.StatusMessageCode.Warning_DuplicateRuleName],
                    ((string)this.Control_UserControl_Rule.Control_Label_UtfName.Content).Replace(":", "").TrimEnd(),
                    selectedRuleNo.ToString(),
                    selectedRuleListIndex.ToString());

                    return;
                }

                // 不正なメール設定のチェック
                if (isInvalid = ruleManager.CheckInvalidMailSetting(allParameters, out selectedRuleListIndex))
                {
                    // メール設定の画面遷移
                    warningMsg += ((App)System.Windows.Application.Current).MessageStatusList[(int)IntelligentSettingToolMessageBox.StatusMessageCode.Warning_Mail];

                    return;
                }

                // 不正な記録設定のチェック
                if (isInvalid = ruleManager.CheckInvalidRecordingSetting(allParameters, out selectedRuleListIndex))
                {
                    // 記録設定の画面遷移
                    warningMsg += ((App)System.Windows.Application.Current).MessageStatusList[(int)IntelligentSettingToolMessageBox.StatusMessageCode.Warning_Upload];

                    return;
                }

                // On success the rule control is disabled and SetAdmin sends the settings; isSaved
                // makes BaseLock keep the camera controls as they are, and
                // adminCommunicationSetComplete undoes all three.
                Control_UserControl_Rule.IsEnabled = false;
                networkController.SetAdmin();
                isSaved = true;
                BaseLock(false);
            }
            finally
            {
                if (isInvalid)
                {
                    IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, IntelligentSettingToolMessageBox.MessageCode.Warning_ApplySettingsWithInvalidSettings, warningMsg, selectedRuleListIndex);
                }
            }
        }
        #endregion

        #region Intelligent Preview
        /// <summary>
        /// プレビューを開始する
        /// </summary>
        public void StartPreview()
        {
            // The selected rule, possibly none, is converted into preview parameters in start mode
            // and sent through the stream controller; handlers call this after each edit that
            // changes detection.
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter parameter = ruleManager.GetByRuleNo(Control_UserControl_Rule.SelectedRuleNo);

            PseudoParameter pp = IntelligentPseudoTranslater.ConvertToPseudoParameter(parameter);
            pp.PseMode = PseudoParameter.PseudoMode.start;

            wvHttpController.PseudoControl(pp);
        }

        /// <summary>
        /// プレビューを停止する
        /// </summary>
        public void StopPreview()
        {
            // Stopping sends a freshly constructed parameter object in end mode, so no rule data
            // goes with it.
            IntelligentRuleParameter parameter = new IntelligentRuleParameter();

            PseudoParameter pp = IntelligentPseudoTranslater.ConvertToPseudoParameter(parameter);
            pp.PseMode = PseudoParameter.PseudoMode.end;

            wvHttpController.PseudoControl(pp);
        }
        #endregion

        #region ContextMenu
        /// <summary>
        /// 領域のコピーを押した際に呼び出されるイベント
        /// </summary>
        private void AreaCopyContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // Records which kind was copied and has the rule manager copy that part of the
            // selected rule; copyFlg holds one kind, so paste follows the last copy.
            this.copyFlg = (int)CopyType.AreaCopy;

            ((App)System.Windows.Application.Current).AllParameters.RuleManager.CopyRegion(Control_UserControl_Rule.SelectedRuleNo);
            CopyContextMenu();
        }

        /// <summary>
        /// 検出方法、判定時間のコピーを押した際に呼び出されるイベント
        /// </summary>
        private void DetectedCopyContextMenu_Click(object sender, RoutedEventArgs e)
        {
            this.copyFlg = (int)CopyType.DetectCopy;

            ((App)System.Windows.Application.Current).AllParameters.RuleManager.CopyDetection(Control_UserControl_Rule.SelectedRuleNo);
            CopyContextMenu();
        }

        /// <summary>
        /// 動作設定のコピーを押した際に呼び出されるイベント
        /// </summary>
        private void ActionCopyContextMenu_Click(object sender, RoutedEventArgs e)
        {
            this.copyFlg = (int)CopyType.ActionCopy;

            ((App)System.Windows.Application.Current).AllParameters.RuleManager.CopyEvent(Control_UserControl_Rule.SelectedRuleNo);
            CopyContextMenu();
        }

        /// <summary>
        /// コンテキストメニューのコピーボタン押下時の表示設定
        /// </summary>
        private void CopyContextMenu()
        {
            SetEnableContextMenu();
        }

        /// <summary>
        /// コンテキストメニューで貼付けボタンを押下したときに貼り付けの値を代入する
        /// </summary>
        public void PasteContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // Pastes into the selected rule according to copyFlg, which is not reset here, so one
            // copy can be pasted into several rules until adminCommunicationGetComplete resets it.
            ListViewData data = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;

            if (data == null)
            {
                return;
            }

            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(data.No);


            switch (copyFlg)
            {
                case (int)CopyType.AreaCopy:
                    // Area paste hides the blocks, pastes the region data, rebuilds the shape from
                    // its points and redraws; a rule whose draw mode is None then leaves
                    // region-setting mode.
                    Control_UserControl_Video.IsShowBlock(false);
                    ruleManager.PasteRegion(data.No);
                    ruleInfo.Region = Control_UserControl_Video.CreatePolyXYToShape(ruleInfo);
                    Control_UserControl_Video.CanvasManager.RemoveAllChildren();
                    Control_UserControl_Video.UpdateCanvas(ruleInfo, false);
                    Control_UserControl_Rule.UpdateTabControl(ruleInfo);
                    if (IntelligentSettingToolValue.DrawMode.None == ruleInfo.SettingToolInfo)
                    {
                        Control_UserControl_Video.RegionSettingEventHandler(false, ruleInfo);
                    }
                    Control_UserControl_Video.EventHandlerManager(true, ruleInfo);

                    this.SetEnableContextMenu();

                    // Blocks are shown again and their timer started for every detection type
                    // except passing detection.
                    if (IntelligentSettingToolValue.RuleType.PassingDetection != ruleInfo.Detection)
                    {
                        Control_UserControl_Video.IsShowBlock(true);
                        Control_UserControl_Video.BlockTimerStart();
                    }
                    Control_UserControl_Video.ChangeRatioRect(ruleInfo);
                    Control_UserControl_Video.IndicationTimerStart();
                    this.StartPreview();

                    break;

                case (int)CopyType.DetectCopy:

                    // ペーストする物がカメラから取得した値の場合に、IsModifyに差分があるかチェックを行う。
                    // IsModifyに差分があった場合は、コピーが出来ない。
                    if (!ruleManager.IsCopyPasteDetectionSame(data.No))
                    {
                        // On a mismatch the warning names the source rule's number and nothing is
                        // pasted, though Save is still recomputed at the end.
                        IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx,
                                                  IntelligentSettingToolMessageBox.MessageCode.Warning_Copy,
                                                  ruleManager.CopyDetectionRuleObject.RuleNo.ToString());
                        break;
                    }

                    ruleManager.PasteDetection(data.No);
                    Control_UserControl_Rule.UpdateTabControl(ruleInfo);
                    this.StartPreview();

                    break;

                case (int)CopyType.ActionCopy:

                    // Action paste also refreshes which action and output settings are enabled.
                    ruleManager.PasteEvent(data.No);
                    Control_UserControl_Rule.UpdateTabControl(ruleInfo);
                    Control_UserControl_Rule.SetEnableActionSetting();
                    Control_UserControl_Rule.SetEnableOutputSetting();
                    this.StartPreview();
                    break;

                case (int)CopyType.Non:
                default:
                    break;
            }

            setEnableSaveButton();
        }

        /// <summary>
        /// エリアクリアを押した際に呼び出されるイベント
        /// </summary>
        public void AreaClearContextMenu_Click(object sender, RoutedEventArgs e)
        {
            ListViewData data = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;

            if (data == null)
            {
                return;
            }

            IntelligentRuleParameter ruleInfo = ((App)System.Windows.Application.Current).AllParameters.RuleManager.GetByRuleNo(data.No);

            // Only polygon and line regions are cleared through the rule control; any non-arrow
            // cursor on the preview becomes an arrow and preview restarts for every draw mode.
            if (IntelligentSettingToolValue.DrawMode.Polygon == ruleInfo.SettingToolInfo
                || IntelligentSettingToolValue.DrawMode.Line == ruleInfo.SettingToolInfo)
            {
                Control_UserControl_Rule.RegionClear(null, null);
            }
            if (Control_UserControl_Video.Control_Canvas_PreviewImage.Cursor != Cursors.Arrow)
            {
                Control_UserControl_Video.Control_Canvas_PreviewImage.Cursor = Cursors.Arrow;
            }

            this.StartPreview();
        }

        /// <summary>
        /// コンテキストメニューの貼付けボタンの制御
        /// 【ビジネスロジック】コンテキストメニュー設定処理
        /// </summary>
        private void SetEnableContextMenu()
        {
            // Enables menu items from the selected rule and copyFlg. With no selection everything
            // is off; with one, copying detection and action is always allowed, and area copy
            // needs a region and a type other than tamper detection.
            ListViewData ruleData = (ListViewData)this.Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;

            if (ruleData == null)
            {
                Control_MenuItem_AreaCopy.IsEnabled = false;
                Control_MenuItem_DetectedCopy.IsEnabled = false;
                Control_MenuItem_ActionCopy.IsEnabled = false;

                Control_MenuItem_AreaPaste.IsEnabled = false;
                Control_MenuItem_DetectedPaste.IsEnabled = false;
                Control_MenuItem_ActionPaste.IsEnabled = false;

                Control_MenuItem_AreaClear.IsEnabled = false;
            }
            else
            {
                IntelligentRuleParameter ruleInfo = ((App)System.Windows.Application.Current).AllParameters.RuleManager.GetByRuleNo(ruleData.No);

                if (ruleInfo.IsRegionExist)
                {
                    Control_MenuItem_AreaCopy.IsEnabled = !(ruleInfo.Detection == IntelligentSettingToolValue.RuleType.TamperDetection);

                    // Clearing applies to polygon and line regions only.
                    if (IntelligentSettingToolValue.DrawMode.Polygon == ruleInfo.SettingToolInfo
                        || IntelligentSettingToolValue.DrawMode.Line == ruleInfo.SettingToolInfo)
                    {
                        Control_MenuItem_AreaClear.IsEnabled = true;
                    }
                    else
                    {
                        Control_MenuItem_AreaClear.IsEnabled = false;
                    }
                }
                else
                {
                    Control_MenuItem_AreaCopy.IsEnabled = false;
                    Control_MenuItem_AreaClear.IsEnabled = false;
                }

                Control_MenuItem_DetectedCopy.IsEnabled = true;
                Control_MenuItem_ActionCopy.IsEnabled = true;

                // A disabled rule can receive no paste and no clear.
                if (!ruleInfo.IsEnable)
                {
                    Control_MenuItem_AreaPaste.IsEnabled = false;
                    Control_MenuItem_DetectedPaste.IsEnabled = false;
                    Control_MenuItem_ActionPaste.IsEnabled = false;

                    Control_MenuItem_AreaClear.IsEnabled = false;
                }
                else
                {
                    // Only the paste item matching copyFlg can be on. For example after an area
                    // copy, pasting into an enabled rule depends on CanPasteArea, and is always
                    // off for a tamper-detection rule.
                    switch (copyFlg)
                    {
                        case (int)CopyType.AreaCopy:
                            if (IntelligentSettingToolValue.RuleType.TamperDetection == ruleInfo.Detection)
                            {
                                // 侵入物体検知Aの場合は貼付け禁止
                               Control_MenuItem_AreaPaste.IsEnabled = false;
                            }
                            else
                            {
                                Control_MenuItem_AreaPaste.IsEnabled = ((App)System.Windows.Application.Current).AllParameters.RuleManager.CanPasteArea(ruleData.No);
                            }
                            Control_MenuItem_DetectedPaste.IsEnabled = false;
                            Control_MenuItem_ActionPaste.IsEnabled = false;

                            break;

                        case (int)CopyType.DetectCopy:
                            Control_MenuItem_AreaPaste.IsEnabled = false;
                            Control_MenuItem_ActionPaste.IsEnabled = false;
                            Control_MenuItem_DetectedPaste.IsEnabled = true;

                            break;

                        case (int)CopyType.ActionCopy:
                            Control_MenuItem_AreaPaste.IsEnabled = false;
                            Control_MenuItem_DetectedPaste.IsEnabled = false;
                            Control_MenuItem_ActionPaste.IsEnabled = true;

                            break;

                        case (int)CopyType.Non:
                        default:
                            Control_MenuItem_AreaPaste.IsEnabled = false;
                            Control_MenuItem_DetectedPaste.IsEnabled = false;
                            Control_MenuItem_ActionPaste.IsEnabled = false;

                            break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 操作権が認証されているかを判定
        /// </summary>
        /// <param name="isVisible">認証されているならtrue、されていないならfalse</param>
        public void SetControlablePT(bool isVisible)
        {
            // Only false acts, refreshing the rule controls; true does nothing.
            if (isVisible == false)
            {
                Control_UserControl_Rule.RuleControlGuiControl();
            }
        }

        /// <summary>
        /// メッセージをモードレスで表示する。
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        private void ShowMessage(string message)
        {
            // A new MessageBoxEx is made for each modeless message instead of the App's shared
            // one.
            MessageBoxEx msgBoxEx = new MessageBoxEx();
            msgBoxEx.ShowModeless(message, MessageBoxButton.OK, MessageBoxImage.None);

        }
        /// <summary>
        /// Page key events are passed on to the video control's handlers.
        /// </summary>
        public void OnKeyDown(object sender, KeyEventArgs e)
        {
            this.Control_UserControl_Video.VideoOnKeyDown(sender, e);
        }
        public void OnKeyUp(object sender, KeyEventArgs e)
        {
            this.Control_UserControl_Video.VideoOnKeyUp(sender, e);
        }

        #region まな板の上で理解してみる。
        /// <summary>
        /// プリセット位置の有効性を判定する。
        /// </summary>
        /// <param name="param">プリセット位置</param>
        /// <returns>現在位置がプリセット位置の範囲内ならtrue</returns>
        private bool PresetPosMargin(ControlCameraParameter param)
        {
            // Returns false as soon as one axis is out of range, a compare result of 1 meaning the
            // current value misses the preset. If any preset value converts to int.MinValue,
            // nothing is compared and the position counts as valid.
            int presetPan = Convert.ToInt32(param.Pan);
            int presetTilt = Convert.ToInt32(param.Tilt);
            int presetZoom = Convert.ToInt32(param.Zoom);

            if (int.MinValue != presetPan
                && int.MinValue != presetTilt
                && int.MinValue != presetZoom)
            {
                // PAN位置の判定
                if (1 == idcLogic.idc_p_position_comp(Control_UserControl_Camera.PanSts, presetPan))
                {
                    return false;
                }

                // TILT位置の判定
                if (1 == idcLogic.idc_t_position_comp(Control_UserControl_Camera.TiltSts, presetTilt))
                {
                    return false;
                }

                // ZOOM位置の判定
                if (presetZoom >= Control_UserControl_Camera.ZoomDigitalBoundary)
                {
                    // At or above ZoomDigitalBoundary the zoom is compared with
                    // idc_z_position_comp, below it with idc_ez_position_comp; for example with a
                    // boundary of 4000, a preset zoom of 4000 takes the first and 3999 the second.
                    if (1 == idcLogic.idc_z_position_comp(Control_UserControl_Camera.ZoomSts, presetZoom))
                    {
                        return false;
                    }
                }
                else
                {
                    if (1 == idcLogic.idc_ez_position_comp(Control_UserControl_Camera.ZoomSts, presetZoom))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public bool IsCamTypeFix()
        {
            // Tests bit 0 of CamType, a clear bit meaning true; for example a CamType of 6 gives
            // true and 7 gives false.
            if (0 == ((int)Control_UserControl_Camera.CamType & 1))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region まな板の上で尽きてしまった人はまな板の上に挑戦してもらおう
		#region AdminCommunication
		#region AdminCommunication Events
		private void adminCommunicationCompleted(object sender, AdminCommunicationCompletedEventArgs e)
        {
            // Dispatches by communication kind; Get and Set completions receive the delegate that
            // updates the screen on success, and Close is ignored.
            switch (e.CommunicationKind)
            {
                case AdminCommunicationKind.Open:
                    adminOpenCompletedHandler(e.Code);
                    break;
                case AdminCommunicationKind.Get:
                    adminCommunicationGetCompletedHandler(e.Code, this.adminCommunicationGetComplete);
                    break;
                case AdminCommunicationKind.Set:
                    adminCommunicationSetCompletedHandler(e.Code, this.adminCommunicationSetComplete);
                    break;
                case AdminCommunicationKind.Close:
                    break;
            }
        }

        /// <summary>管理サーバー通信完了ハンドラ</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void adminOptionCommunicationCompleted(object sender, AdminCommunicationCompletedEventArgs e)
        {
            // Same dispatch for the option settings, with the option dialog's delegates; Open and
            // Close are not handled here.
            switch (e.CommunicationKind)
            {
                case AdminCommunicationKind.Get:
                    adminCommunicationGetCompletedHandler(e.Code, this.adminOptionCommunicationGetComplete);
                    break;
                case AdminCommunicationKind.Set:
                    adminCommunicationSetCompletedHandler(e.Code, this.adminOptionCommunicationSetComplete);
                    break;
            }
        }
        #endregion

        #region AdminCommunication OpenCompleteHandler
        private void adminOpenCompletedHandler(AdminSetManager.Code result)
        {
            IntelligentSettingToolMessageBox.MessageCode msgCode
                = IntelligentSettingToolMessageBox.MessageCode.None;
            string messageKey = string.Empty;

            // Any result other than Ok stops both controllers first, including NotSupported, which
            // then shows nothing.
            if (AdminSetManager.Code.Ok != result)
            {
                this.wvHttpController.Stop();
                this.networkController.Stop();
            }

            switch ((int)result)
            {
                case (int)AdminSetManager.Code.NoPriv:
                    msgCode
                        = IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege;
                    break;

                // Conflict disables the page without a message box, since None is passed.
                case (int)AdminSetManager.Code.Conflict:
                    ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.None);
                    break;

                // 認証エラー時
                case (int)AdminSetManager.Code.AuthenticationAdminFailed:
                    // Authentication failure goes to the login flow and returns, so the page is
                    // not disabled.
                    NetworkAuthErrOnStartUp();
                    return;

                case (int)AdminSetManager.Code.Ok:
                    ((App)System.Windows.Application.Current).ConnectionData.SetConnectionData();
                    break;

                case (int)AdminSetManager.Code.NotSupported:
                    break;

                default:
                    msgCode = IntelligentSettingToolMessageBox.MessageCode.Error_Connection;
                    break;
            }

            if (IntelligentSettingToolMessageBox.MessageCode.None != msgCode)
            {
                ShowMessageAndApplicationDisabled(msgCode);
            }
        }
        #endregion

        #region operational functions
        public bool ConfirmReConnect()
        {
            // Re-invokes itself on the UI thread and unboxes the result; only Yes agrees to
            // reconnect.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                return (bool)this.Dispatcher.Invoke(
                    new Func<bool>(ConfirmReConnect), new object[] { });
            }

            //再接続確認ダイアログ
            if (MessageBoxResult.Yes == IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, IntelligentSettingToolMessageBox.MessageCode.Information_AdminConflict, string.Empty))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region AdminCommunication CloseCompleteHandler
        private void adminCloseCompletedHandler(AdminSetManager.Code result)
        {
            // Any result other than Ok disables the page with Error_Connection.
            switch ((int)result)
            {
                case (int)AdminSetManager.Code.Ok:
                    break;

                default:
                    ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Error_Connection);
                    break;
            }
        }
        #endregion

        #region AdminCommunication CompleteHandlers
        /// <summary>
        /// Executes a completion process of Get communication.
        /// </summary>
        /// <param name="result">
        /// Camera group data acquisition result.
        /// </param>
        /// <param name="getCompleteDelegate">
        /// 読込(Get)のUI更新の処理
        /// </param>
        private void adminCommunicationGetCompletedHandler(AdminSetManager.Code result, Action getCompleteDelegate)
        {
            IntelligentSettingToolMessageBox.MessageCode msgCode
                = IntelligentSettingToolMessageBox.MessageCode.None;
            bool isLocal = false;

            // Non-Ok results stop both controllers before the code is mapped to a message.
            if (AdminSetManager.Code.Ok != result)
            {
                this.wvHttpController.Stop();
                this.networkController.Stop();
            }

            switch ((int)result)
            {
                case (int)AdminSetManager.Code.NoPriv:
                    msgCode
                        = IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege;
                    break;

                case (int)AdminSetManager.Code.Timeout:
                case (int)AdminSetManager.Code.Incomplete_Data:
                case (int)AdminSetManager.Code.SslError:
                    msgCode = IntelligentSettingToolMessageBox.MessageCode.Error_Connection;
                    break;

                // 認証エラー時
                case (int)AdminSetManager.Code.AuthenticationAdminFailed:
                    // An authentication failure during Get is reported as a changed password and
                    // the page disabled, without the login dialog used at start-up.
                    ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_PasswordChanged);
                    return;

                case (int)AdminSetManager.Code.Ok:
                    // 成功時には、読込完了の処理を実行する
                    if (null != getCompleteDelegate)
                    {
                        // The screen-update delegate runs only on Ok, and only when one was given.
                        getCompleteDelegate();
                    }
                    break;

                case (int)AdminSetManager.Code.NotBinary:
                    msgCode = IntelligentSettingToolMessageBox.MessageCode.Error_LoadSettings;
                    break;

                // NotSupported disables the page without a message; other unmatched codes give
                // Error_LoadSettings.
                case (int)AdminSetManager.Code.NotSupported:
                    // 出荷・廃版
                    isLocal = true;
                    break;

                default:
                    msgCode = IntelligentSettingToolMessageBox.MessageCode.Error_LoadSettings;
                    break;
            }

            // ゲットに失敗した際の処理とROMでのデータ取得に失敗（出荷・廃版）
            if (isLocal)
            {
                ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.None);
            }
            else
            {
                if (!isLocal
                    && IntelligentSettingToolMessageBox.MessageCode.None != msgCode)
                {
                    ShowMessageAndApplicationDisabled(msgCode);
                }
            }
        }

        /// <summary>
        /// 読込(Get)完了時に画面を更新する。
        /// </summary>
        private void adminCommunicationGetComplete()
        {
            // Runs after each successful settings read, at start-up and after Read. It corrects
            // rule values for zoom, rebuilds the preset and rule lists while keeping the
            // selection, checks the preset, claims control right on the start-up read, then
            // unlocks the page and clears isReloaded.
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentPresetManager presetManager = ((App)System.Windows.Application.Current).AllParameters.PresetManager;

            // When the rule manager reports IsEnable false, communication stops and the page is
            // disabled with Warning_Intelligent.
            if (ruleManager != null && ruleManager.IsEnable == false)
            {
                StopCommunication();
                ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_Intelligent);
                return;
            }

            // プリセット関連処理
            presetManager.CheckOutOfRage(
                                                Control_UserControl_Camera.PanCtrlMinimum,
                                                Control_UserControl_Camera.PanCtrlMaximum,
                                                Control_UserControl_Camera.TiltCtrlMinimum,
                                                Control_UserControl_Camera.TiltCtrlMaximum,
                                                Control_UserControl_Camera.ZoomCtrlMinimum,
                                                Control_UserControl_Camera.ZoomCtrlMaximum);

            #region Out of Range Check And Correction
            // The correction ratio compares ConvertZoomValue's result with the zoom it was given:
            // the camera's current zoom, or the preset's zoom when the rule is camera-fixed to a
            // valid preset. For example 2000 converted to 3000 gives multiple 1.5; a zoom of 0
            // makes the double division give infinity or NaN rather than an exception.
            int correctionZoom = Control_UserControl_Camera.ZoomSts;

            bool cameraFix = ruleManager.IsCameraFixed;
            bool isValidPreset = false;
            if (cameraFix)
            {
                IntelligentPresetInfo preset = presetManager.GetByPresetNo(ruleManager.Preset);
                isValidPreset = (preset != null) && (preset.IsValid);
                if (isValidPreset)
                {
                    correctionZoom = preset.Zoom;
                }
            }

            int convertedZoomValue = ViewConverter.ConvertZoomValue(
                                                                                                                correctionZoom,
                                                                                                                VideoSeries,
                                                                                                                IntelligentAllParameters.TargetCameraType);

            double multiple = ((double)convertedZoomValue) / correctionZoom;

            // Whether the preset's zoom was used is passed on with the ratio.
            ruleManager.CorrectRuleValues(
                multiple, (cameraFix && isValidPreset));
            #endregion

            #region まな板の上でもっと理解してみる。
            // プリセット関連処理
            Control_UserControl_Rule.SetPresetList(this, EventArgs.Empty);

            // 管理者取得時のルールのプリセット番号をセットする。
            Control_UserControl_Rule.SetPresetNumber(this, EventArgs.Empty);
            #endregion

            // After the first load the control-right state re-checks presets against the new data;
            // on the first load ClaimCompleted does the preset checks instead.
            if (isFirstLoaded == false)
            {
                this.controlRightState.ReloadPreset();
            }

            // The selected rule number is saved before the list is rebuilt and selected again
            // afterwards, with the shapes recreated from rule data in between.
            int selectedRuleNo = Control_UserControl_Rule.SelectedRuleNo;
            Control_UserControl_Rule.UpdateRuleList(this, new AdminGetEventArgs(((App)System.Windows.Application.Current).AllParameters));
            Control_UserControl_Video.CreateShapeFromRule();
            Control_UserControl_Rule.SelectRule(selectedRuleNo);

            if (isFirstLoaded == false)
            {
                SetMainPanelEnable(true);
            }

            // On a later read with pan/tilt enabled, a preset that no longer matches is set to 0
            // on the rule manager before the message is shown.
            if (isFirstLoaded == false && IntelligentAllParameters.IsPTEnabled())
            {
                PresetMismatchCheckResult checkResult = presetManager.CheckMismatch(ruleManager.Preset);
                if (PresetMismatchCheckResult.OK != checkResult)
                {
                    ((App)System.Windows.Application.Current).AllParameters.RuleManager.Preset = 0;
                    showMismatchMessage(checkResult);
                }
            }

            // The flag is cleared before claiming, so this path claims once each time the stream
            // controller sets IsStartUpClaim.
            if (this.wvHttpController.IsStartUpClaim)
            {
                this.wvHttpController.IsStartUpClaim = false;

                // 起動時は、ここで操作権を取得する。
                this.wvHttpController.ClaimCameraControlRight();
            }

            // A read drops any pending copy, unlocks the base controls and recomputes Save, and
            // only then clears isReloaded.
            this.copyFlg = (int)CopyType.Non;
            BaseLock(true);
            setEnableSaveButton();
            isReloaded = false;

            //機種によって保存ボタンスタイルを制御
            Control_UserControl_Rule.SetEnableRuleControl();
        }
        #endregion

        /// <summary>
        /// オプション設定ダイアログを表示する。
        /// </summary>
        private void adminOptionCommunicationGetComplete()
        {
            // Re-invokes itself on the UI thread when called from another thread.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new System.Action(adminOptionCommunicationGetComplete), new object[] { });
                return;
            }

            IntelligentAllParameters allParameters 
                = ((App)System.Windows.Application.Current).AllParameters;
            // The dialog edits a clone of the camera's option settings, so cancelling leaves
            // CameraOptionSetting as it was; saving calls SetAdminOption through
            // SaveOptionSettingDialog.
            allParameters.OptionSetting = (IntelligentOptionSetting)allParameters.CameraOptionSetting.Clone();
            Control_UserControl_OptionSettingDialog.SetValue(allParameters.OptionSetting);

            Grid_Filter.Visibility = Visibility.Visible;
            Control_UserControl_OptionSettingDialog.Visibility = Visibility.Visible;
            Control_UserControl_OptionSettingDialog.SaveOptionSettingDialog = this.SaveOptionSettingDialog;
            Control_UserControl_OptionSettingDialog.CancelOptionSettingDialog = this.CancelOptionSettingDialog;
            BringToFrontDialog(Control_UserControl_OptionSettingDialog);
        }

        /// <summary>
        /// Executes a completion process of Set communication.
        /// </summary>
        /// <param name="result">
        /// カメラのグループデータ取得成否
        /// </param>
        private void adminCommunicationSetCompletedHandler(AdminSetManager.Code result, Action setCompleteDelegate)
        {
            // As with Get, non-Ok results stop both controllers; here each error shows its message
            // directly, and NotSupported shows nothing.
            if (AdminSetManager.Code.Ok != result)
            {
                this.wvHttpController.Stop();
                this.networkController.Stop();
            }

            switch ((int)result)
            {
                case (int)AdminSetManager.Code.NoPriv:
                    ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege);
                    break;

                case (int)AdminSetManager.Code.Conflict:
                    ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_Conflict);
                    break;

                case (int)AdminSetManager.Code.AuthenticationAdminFailed:
                    ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_PasswordChanged);
                    break;

                case (int)AdminSetManager.Code.Ok:
                    if (null != setCompleteDelegate)
                    {
                        setCompleteDelegate();
                    }
                    break;

                case (int)AdminSetManager.Code.NotSupported:
                    // 出荷・廃版
                    break;

                default:
                    ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Error_Connection);
                    break;
            }
        }

        public void adminCommunicationSetComplete()
        {
            // Undoes what the save click did: re-enables the rule control, unlocks the base
            // controls, recomputes Save and clears isSaved, in that order.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new System.Action(adminCommunicationSetComplete), new object[] { });
                return;
            }

            Control_UserControl_Rule.IsEnabled = true;
            BaseLock(true);
            setEnableSaveButton();
            isSaved = false;
        }

        public void adminOptionCommunicationSetComplete()
        {
            // A successful option save closes the dialog, which re-enables the main panel.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new System.Action(adminOptionCommunicationSetComplete), new object[] { });
                return;
            }

            CloseOptionSettingDialog();
        }

        /// <summary>
        /// 通信を終了し、ハンドラを解除する。
        /// </summary>
        public void Terminate()
        {
            // Handlers are removed before both controllers stop; the GC stopwatch is reset so
            // drawImage starts a fresh time interval.
            unregisterHandlers();
            this.wvHttpController.Stop();
            this.networkController.Stop();
            runGCStopWatch.Reset();
        }
        #endregion

        #region WV-HTTP Command Event Handlers
        /// <summary>
        /// Waiting for a response action using a WV-HTTPControl library of.
        /// </summary>
        /// <param name="sender">Network sender.</param>
        /// <param name="e">Network event data.</param>
        private void openCgiCompleted(object sender, EventArgs e)
        {
        }

        private void cameraInformationCompleted(object sender, CameraInformationCompletedEventArgs e)
        {
            // Control right is compared before and after the controls take the new camera
            // information; only a change drives the state machine, a claim when it appeared and a
            // yield when it went away, followed by a control update.
            bool isControlRightExisted = Control_UserControl_Camera.IsControl;

            Control_UserControl_Camera.CameraInformationCompleted(e.CameraInfo);
            Control_UserControl_Video.CameraInformationCompleted(e.CameraInfo);

            bool isNewControlRightExisted = Control_UserControl_Camera.IsControl;

            if (isControlRightExisted != isNewControlRightExisted)
            {
                if (isNewControlRightExisted)
                {
                    controlRightState.ClaimControlRight();
                }
                else
                {
                    controlRightState.YieldControlRight();
                }

                controlRightState.ControlGuiComponents();
            }

            // Cleared here, so this block runs once each time the stream controller sets
            // IsStartUpSession.
            if (this.wvHttpController.IsStartUpSession)
            {
                this.wvHttpController.IsStartUpSession = false;

                ControlSessionParameter sp = GetSessionParameter();

                this.wvHttpController.ChangeSession(sp);

                // The fisheye series uses a horizontal offset of -4 and limits of 53 by 34 block
                // points and 424 by 270 image points, in place of the constructor's values.
                if (VideoSeriesType.FisheyeSeries == Control_UserControl_Camera.VideoSeries)
                {
                    this.drawDetectedBlock.HorizontalOffset = -4;
                    this.drawDetectedBlock.MaxBlockPointX = 53;
                    this.drawDetectedBlock.MaxBlockPointY = 34;
                    this.drawDetectedBlock.MaxImageX = 424;
                    this.drawDetectedBlock.MaxImageY = 270;
                }

                // The series is stored in a static field of IntelligentRuleParameter, so every
                // rule object sees it.
                IntelligentRuleParameter.ReceivingVideoSeriesType
                     = Convert.ToUInt16(Control_UserControl_Camera.VideoSeries);

                // Aspect and model are set from the series and the connection's camera type for
                // use in PresetPosMargin.
                this.idcLogic.Aspect = IdcConstantValues.ConvertToAspect(Control_UserControl_Camera.VideoSeries);
                this.idcLogic.Model
                    = IdcConstantValues.ConvertToModel(((App)System.Windows.Application.Current).ConnectionData.CamType);
            }
        }
        #endregion

        #region WV-HTTP Connect Event Handlers
        public void ChangeVideoSize(object sender, EventArgs args)
        {
            // Reads the video's current image size, resizes the view, refits the selected rule's
            // region, then asks for a session at the fixed size for the series.
            int imagWidth, imagHeight;
            Control_UserControl_Video.GetVideoImgSize(out imagWidth, out imagHeight);
            ControlSessionParameter sp = GetSessionParameter();
            ResizeView(imagWidth, imagHeight);

            int ruleNo = this.Control_UserControl_Rule.SelectedRuleNo;
            IntelligentRuleParameter rule = ((App)System.Windows.Application.Current).AllParameters.RuleManager.GetByRuleNo(ruleNo);

            Control_UserControl_Video.ResizeDetectRegion(rule);
            this.wvHttpController.ChangeSession(sp);
        }

        private ControlSessionParameter GetSessionParameter()
        {
            ControlSessionParameter sp = new ControlSessionParameter();
            // The stream size depends only on the series: 480 by 270 for BeforeSeries, 320 by 180
            // for AfterSeries, 320 by 240 for fisheye; any other series leaves VidType unset.
            switch (Control_UserControl_Camera.VideoSeries)
            {
                case VideoSeriesType.BeforeSeries:
                    sp.VidType = new VideoType() { Width = 480, Height = 270 };
                    break;
                case VideoSeriesType.AfterSeries:
                    sp.VidType = new VideoType() { Width = 320, Height = 180 };
                    break;
                case VideoSeriesType.FisheyeSeries:
                    sp.VidType = new VideoType() { Width = 320, Height = 240 };
                    break;
            }

            return sp;
        }

        /// <summary>
        /// 映像の表示サイズを変更する。
        /// </summary>
        /// <param name="width">映像の幅</param>
        /// <param name="height">映像の高さ</param>
        private void ResizeView(int width, int height)
        {
            // The control lengths toggle: a width of 480 gives the pan control 960 and any other
            // width 480; a height of 270 gives the tilt control 540 and anything else 270. The
            // video control returns the displayed size, which sets the border and is stored on
            // App.
            Control_UserControl_Camera.PanCtrlWidth = (480 == width) ? 960 : 480;
            Control_UserControl_Camera.TiltCtrlHeight = (270 == height) ? 540 : 270;
            int vidWidth, vidHeight;
            Control_UserControl_Video.VideoImgScreenResize(width, height, out vidWidth, out vidHeight);
            ScreenResize(vidWidth, vidHeight);
            ((App)System.Windows.Application.Current).ChangeDisplayImageSize(vidWidth, vidHeight);
        }

        private void InitializeScreenSize(int width, int height)
        {
            // Hands ResizeView the opposite size so it ends on the stored one: a stored 960 by 540
            // becomes 480 by 270, giving pan 960 and tilt 540; any stored width other than 960
            // becomes 960.
            int presetWidth = (width == 960) ? 480 : 960;
            int presetHeight = (height == 540) ? 270 : 540;
            ResizeView(presetWidth, presetHeight);
        }

        public void ChangeSessionCompleted(object sender, EventArgs args)
        {
            // Re-raised on the UI thread with this page as sender before the camera control
            // handles it.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(
                    new System.EventHandler(ChangeSessionCompleted),
                    new object[] { this, System.EventArgs.Empty });
                return;
            }

            Control_UserControl_Camera.ChangeSessionCompleted(this, System.EventArgs.Empty);
        }
        #endregion

        #region Control Event Handler
		#region 操作権関係
        public void ChangeControlRight(object sender, ChangeCameraControlRightEventArgs args)
        {
            // The toggle only sends the request; the state machine changes when ClaimCompleted or
            // YieldCompeted reports back.
            if (args.IsControlRight)
            {
                this.wvHttpController.ClaimCameraControlRight();
            }
            else
            {
                this.wvHttpController.YieldCameraControlRight();
            }
        }

		private bool confirmFixCamera()
		{
			// Asks about fixing the camera to the preset only when the preset checkbox is off, a
			// valid preset exists and the rule's preset is valid or not found. For example, an
			// unchecked box, 2 valid presets and a rule preset that is known but invalid returns
			// false without asking.
			bool isCheck = Control_UserControl_Rule.GetCheckBoxSpecifiedPresetChecked();

            IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
			if (isCheck)
			{
				return false;
			}

			// プリセットポジション有効ポジション数が0件の場合は処理を飛ばして終了
			if (allParameters.PresetManager.GetListCountOfValidAllPreset() == 0)
			{
				return false;
			}

			// ルールにセットされたプリセットポジションが有効なポジションでない場合は処理を飛ばして終了
            IntelligentPresetInfo presetInfo = allParameters.PresetManager.GetByPresetNo(allParameters.RuleManager.Preset);
			if (presetInfo != null && !presetInfo.IsValid)
			{
				return false;
			}

            MessageBoxResult result = showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Information_CameraPosition1, null);
            return result == MessageBoxResult.Yes;
        }

        private MessageBoxResult showMessageBox(
            IntelligentSettingToolMessageBox.MessageCode messageCode, string message)
        {
            // Dispatcher.Invoke returns object, so the result is unboxed to MessageBoxResult for
            // callers on other threads.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                return (MessageBoxResult)this.Dispatcher.Invoke(
                    new Func<IntelligentSettingToolMessageBox.MessageCode, string, MessageBoxResult>(showMessageBox),
                    new object[] { messageCode, message });
            }

            return IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, messageCode, message);
        }

        public void ClaimCompleted(object sender, ClaimCompletedEventArgs args)
        {
            // Keeps whether this call is the first load, because the finally block clears
            // isFirstLoaded before it tests this flag.
            bool isInitialDisabled = false;
            try
            {
                // 画像設定は初回起動時のみ
                if (isFirstLoaded)
                {
                    isInitialDisabled = true;

                    IntelligentRuleManager ruleManager
                        = ((App)System.Windows.Application.Current).AllParameters.RuleManager;

                    // On the first load only, the user is told when IsAspectRatioChanged reports a
                    // change, before the claim result is looked at.
                    if (ruleManager.IsAspectRatioChanged())
                    {
                        showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Information_AspectRatio_Changed, null);
                    }
                }

                if (args.IsSucceed)
                {
                    // On success the camera control is told first; then the state machine claims,
                    // moving from disable to enable and running its Enter, and the controls are
                    // updated.
                    ChangeControlRightCompletedEventArgs e = new ChangeControlRightCompletedEventArgs(true);
                    Control_UserControl_Camera.ChangeControlRightCompleted(this, e);
                    this.controlRightState.ClaimControlRight();
                    controlRightState.ControlGuiComponents();

                    // 操作権が認証されたら、UIを動的に変更
                    IntelligentAllParameters allParameters
                        = ((App)System.Windows.Application.Current).AllParameters;

                    #region まな板の上で理解してみる。

                    // 初回起動時:プリセット切り替えチェック
                    if (isFirstLoaded)
                    {
                        // On the first load a preset mismatch resets the rule preset to 0,
                        // recomputes Save, shows the message only with pan/tilt enabled and
                        // returns early; the finally block still runs, so the page is enabled.
                        PresetMismatchCheckResult checkResult
                            =
                            allParameters.PresetManager.CheckMismatch(allParameters.RuleManager.Preset);

                        if (PresetMismatchCheckResult.OK != checkResult)
                        {
                            ((App)System.Windows.Application.Current).AllParameters.RuleManager.Preset = 0;
                            setEnableSaveButton();

                            if (IntelligentAllParameters.IsPTEnabled())
                            {
                                showMismatchMessage(checkResult);
                            }

                            return;
                        }
                    }

                    // With pan/tilt enabled the user may be asked to fix the camera; if the
                    // checkbox is checked afterwards, by this answer or earlier, cameraFixEnable
                    // moves the camera to the preset.
                    if (IntelligentAllParameters.IsPTEnabled())
                    {
                        if (confirmFixCamera())
                        {
                            Control_UserControl_Rule.SetCheckBoxSpecifiedPresetChecked(true);
                        }

                        if (Control_UserControl_Rule.GetCheckBoxSpecifiedPresetChecked())
                        {
                            cameraFixEnable();
                        }
                        setEnableSaveButton();
                    }
                    #endregion
                }
                else
                {
                    // A refused claim shows a warning and leaves the state as it was.
                    showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Warning_CanNotGetCameraControlRight, string.Empty);
                }
            }
            finally
            {
                // Skipped when the page was disabled during this call; otherwise the first claim
                // result, success or not, ends the first load and enables the main panel.
                if (!this.IsApplicationDisabled)
                {
                    if (isFirstLoaded)
                    {
                        isFirstLoaded = false;

                        SetMainPanelEnable(true);
                    }

                    if (isInitialDisabled)
                    {
                        Control_UserControl_Rule.SetEnableRuleControl();
                    }
                }
            }
        }

        /// <summary>
        /// プリセット不一致のメッセージを表示する。
        /// </summary>
        /// <param name="checkResult">プリセット不一致の判定結果</param>
        private void showMismatchMessage(
            PresetMismatchCheckResult checkResult)
        {
            string message;
            // I_11A and I_11B show Information_NoSetCameraPosition with the Information_NoPreset
            // resource text, I_12 shows Information_NoPreset, and OK or any other value shows
            // nothing.
            switch (checkResult)
            {
                case PresetMismatchCheckResult.OK:
                    return;

                case PresetMismatchCheckResult.I_11A:
                case PresetMismatchCheckResult.I_11B:
                    message = string.Format((string)System.Windows.Application.Current.FindResource("Information_NoPreset"), "\n");
                    showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Information_NoSetCameraPosition, message);
                    break;

                case PresetMismatchCheckResult.I_12:
                    showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Information_NoPreset, null);
                    break;
            }
        }
		#endregion

        public void YieldCompeted(object sender, System.EventArgs args) {
            // Mirrors a successful claim without checking any result: the camera control is told
            // control right is gone, the state yields and the controls are updated.
            ChangeControlRightCompletedEventArgs e = new ChangeControlRightCompletedEventArgs(false);
            Control_UserControl_Camera.ChangeControlRightCompleted(this, e);

            this.controlRightState.YieldControlRight();
            controlRightState.ControlGuiComponents();
        }
		#endregion

		#region カメラパラメータ更新関係
        public void ControlCamera(object sender, ControlCameraEventArgs args) {
			// The parameter already has this type, so the check fails only for null args, reported
			// as ArgumentOutOfRangeException.
			ControlCameraEventArgs controlValue = args as ControlCameraEventArgs;
            if(controlValue == null)
            {
				throw new System.ArgumentOutOfRangeException("args is not ControlCameraEventArgs.");
			}

			wvHttpController.ControlCamera(controlValue.ControlCamaraParam);
		}

        public void ControlCameraCompleted(object sender, System.EventArgs args) {
			// Invoke hands the completion to the camera control on the UI thread and waits until
			// it has run.
			this.Dispatcher.Invoke(
				new System.EventHandler(Control_UserControl_Camera.ControlCameraCompleted),
				new object[] { this, args }
				);
		}
		#endregion

		#region スクリーンロック、固定関係
		public void ScreenLock(object sender, ScreenLockEventArgs args)
		{
            // The selected rule, possibly null, is attached to the arguments before the video
            // control handles the lock click.
            IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
            IntelligentRuleManager ruleManager = allParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.GetByRuleNo(Control_UserControl_Rule.SelectedRuleNo);

            args.SelectedRule = rule;

            Control_UserControl_Video.ScreenLockButtonClick(this, args);
        }

        public bool GetCameratControlRight()
        {
            return Control_UserControl_Camera.IsControl;
        }

		public void CameraFix( object sender, CameraFixEventArgs e )
		{
			// The checkbox event fixes or unfixes the camera; Save is recomputed afterwards except
			// during the first load or a Read.
			if ( e.IsFix ) {
				cameraFixEnable();
			}
			else {
				cameraFixDisable();
			}

            if (isFirstLoaded || isReloaded)
            {
                return;
            }
            setEnableSaveButton();
		}

		private void cameraFixEnable()
		{
		    // Re-invokes itself synchronously on the UI thread when called from another thread.
		    if (this.Dispatcher.Thread != Thread.CurrentThread)
		    {
		        this.Dispatcher.Invoke(new System.Action(cameraFixEnable), new object[] { });
		        return;
            }

            // コンテキストメニュー画像の更新
            Control_UserControl_Camera.CameraFixed(true);

            // int.MinValue from GetSelectedPreset means no preset is chosen; only the camera
            // control's fixed display set just above has happened by then.
            int presetsIndex = Control_UserControl_Rule.GetSelectedPreset();
            if (int.MinValue == presetsIndex)
            {
                return;
            }

            ((App)System.Windows.Application.Current).AllParameters.RuleManager.Preset = presetsIndex;
            // The rule's preset is stored before the control-right check, so without control right
            // the choice is kept but the camera does not move; the check also guards the FixCamera
            // call below, which throws in ControlRightStateDisable.
            bool isControlRight = Control_UserControl_Camera.IsControl;
            if (!isControlRight)
            {
                return;
            }

			Control_UserControl_Rule.SetPresetEnable(isControlRight);
			Control_UserControl_Video.CameraFixed(true, isControlRight);

            IntelligentPresetInfo preset = ((App)System.Windows.Application.Current).AllParameters.PresetManager.GetByPresetNo(
                                                                                                                presetsIndex);
            // A preset number without preset data stops before the state change and the move.
            if (preset == null)
            {
                return;
            }

            // In ControlRightStateEnable this moves manual control to preset control; then the
            // camera is sent to the preset's position.
            controlRightState.FixCamera();
            controlRightState.ControlGuiComponents();

            ControlCameraParameter controlCameraParameter = preset.ToControlCameraParameter();
            wvHttpController.ControlCamera(controlCameraParameter);
        }

        public bool IsPresetPosValid(int presetNumber)
        {
            ControlCameraParameter controlCameraParameter;
            return IsPresetPosValid(presetNumber, out controlCameraParameter);
        }

        public bool IsPresetPosValid(int presetNumber, out ControlCameraParameter controlCameraParameter)
        {
            // With the preset checkbox off, or no preset for the number, the position counts as
            // valid; otherwise PresetPosMargin compares the camera with the preset. The finally
            // block keeps the out parameter from being null, giving a default
            // ControlCameraParameter on the early returns.
            controlCameraParameter = null;

            try
            {
                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
                if (!Control_UserControl_Rule.GetCheckBoxSpecifiedPresetChecked())
                {
                    return true;
                }

                IntelligentPresetInfo preset = allParameters.PresetManager.GetByPresetNo(presetNumber);
                if (preset == null)
                {
                    return true;
                }

                controlCameraParameter = preset.ToControlCameraParameter();

                return PresetPosMargin(controlCameraParameter);
            }
            finally
            {
                if (controlCameraParameter == null)
                {
                    controlCameraParameter = new ControlCameraParameter();
                }
            }
        }

        private void cameraFixDisable()
		{
		    if (this.Dispatcher.Thread != Thread.CurrentThread)
		    {
		        this.Dispatcher.Invoke(new System.Action(cameraFixDisable), new object[] { });
		        return;
            }

            // Unfixing needs confirmation. On No the checkbox is checked again with CameraFix
            // detached, so that change raises no second CameraFix and dialog.
            MessageBoxResult result = IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, IntelligentSettingToolMessageBox.MessageCode.Information_CameraPosition2);

            if (result == MessageBoxResult.No)
            {
                Control_UserControl_Camera.CameraFixed(true);
                Control_UserControl_Rule.CameraFixEventHandler -= CameraFix;
                Control_UserControl_Rule.SetCheckBoxSpecifiedPresetChecked(true);
                Control_UserControl_Rule.CameraFixEventHandler += CameraFix;
            }
            else
            {
                // Any other answer removes the fix: the state moves back to manual control, the
                // rule preset becomes 0 and the video shows unfixed.
                Control_UserControl_Camera.CameraFixed(false);
                bool isControlRight = Control_UserControl_Camera.IsControl;
                Control_UserControl_Rule.SetPresetEnable(isControlRight);
                controlRightState.UnFixCamera();
                controlRightState.ControlGuiComponents();
                ((App)System.Windows.Application.Current).AllParameters.RuleManager.Preset = 0;

                Control_UserControl_Video.CameraFixed(false, isControlRight);
            }
		}
		#endregion

        #region 制御権
        /// <summary>
        /// Thin forwarders that the control-right states call; SetEnable_ControlRightCtrl does
        /// nothing.
        /// </summary>
        public void SetEnable_Control_CheckBox_SpecifiedPreset(bool enable)
        {
            Control_UserControl_Rule.SetEnable_Control_CheckBox_SpecifiedPreset(enable);
        }

        public void SetEnable_Control_ComboBox_HomePreset(bool enable)
        {
            Control_UserControl_Rule.SetEnable_Control_ComboBox_HomePreset(enable);
        }

        public void SetEnable_ControlRightCtrl(bool enable)
        {
            // 管理者表示中ボタンの操作可否にも整合性を持たせるため、制御権に関係なく操作可能にします。
        }

        public void SetEnable_PTZ_Ctrls(bool enable)
        {
            Control_UserControl_Camera.SetEnable_PTZ_Ctrls(enable);
        }
        #endregion
		#region 検知領域関係
		private void IncludeRectChecked( object sender, RoutedEventArgs e )
		{
            // Switches the selected rule to a rectangle region; rules with draw mode None take no
            // region. The region is replaced by a new rectangle and the clear button disabled,
            // with blocks shown only when Ctrl is not held.
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);
		    if (ruleInfo == null || IntelligentSettingToolValue.DrawMode.None == ruleInfo.SettingToolInfo)
		    {
                return;
            }

            if (!Control_UserControl_Video.CtrlKeyOnChecked())
            {
                Control_UserControl_Video.IsShowBlock(true);
            }
            Control_UserControl_Video.ClearRegion(ruleInfo);
			Control_UserControl_Video.CreateRectRegion( true, ruleInfo);
			Control_UserControl_Rule.Control_Button_Clear.IsEnabled = false;

		    ruleInfo.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Rect;
            Control_UserControl_Rule.SetEnableRuleControl();
            Control_UserControl_Video.BlockTimerStart();
            this.StartPreview();
        }

        private void includePolygonChecked(object sender, RoutedEventArgs e)
        {
            // Nothing happens when the rule already uses a polygon; otherwise the region becomes
            // an empty polygon, the block points are emptied and the clear button is enabled only
            // if the draw setting is valid.
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);

			if (ruleInfo == null || IntelligentSettingToolValue.DrawMode.Polygon == ruleInfo.SettingToolInfo)
			{
				return;
			}

			Control_UserControl_Video.ClearRegion(ruleInfo);
			Control_UserControl_Video.CreatePoryRegion(ruleInfo);

			ruleInfo.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Polygon;
			ruleInfo.PixelBlockPoints = new List<Point>();

			Control_UserControl_Rule.SetEnableRuleControl();

            bool isEnableClear = !ruleInfo.CheckInvalidDrawSetting();

			Control_UserControl_Rule.ControlButtonClearEnabled(isEnableClear);
            this.StartPreview();
        }

        /// <summary>
        /// 自動設定ボタンのイベント
        /// </summary>
        /// <param name="sender">(<b>required</b>) Event source object.</param>
        /// <param name="e">(<i>optional</i>) Event data.</param>
        private void OnClickAutoSetting(object sender, RoutedEventArgs e)
        {
            // The volatile mask is read once into a local so every step below uses one array.
            int[] _ObjectIdMask = this.objectIdMask;

            if (_ObjectIdMask == null)
            {
                //検知しているところがないことを知らせるメッセージボックス 基本設計書4-6-1
                this.showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Information_SimpleDetectAreaSetting, null);
                return;
            }

            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);

            // Object IDs in the mask are grouped with their block lists and the largest group is
            // chosen; no group means nothing is detected, and the message is shown.
            Dictionary<int, List<int>> dictionatyIDAndAreaList = AutoAreaSettingService.ScanObjectID(_ObjectIdMask, -2);
            KeyValuePair<int, List<int>> maximalBlock;

            if (!AutoAreaSettingService.GetMaximalAreaID(dictionatyIDAndAreaList, out maximalBlock))
            {
                //検知しているところがないことを知らせるメッセージボックス 基本設計書4-6-1
                this.showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Information_SimpleDetectAreaSetting, null);
                return;
            }

            // The contour of that group is traced from its first block, its corners collected, and
            // a polygon built by AutoAreaSettingService with MAX_VERTEX_COUNT and the other fixed
            // arguments.
            List<KeyValuePair<int, BlockInfo>> bolckInfoList
                = AutoAreaSettingService.ContourTracing(_ObjectIdMask, maximalBlock.Key, maximalBlock.Value[0],
                                                        60,
                                                        34);

            List<Point> cornerList = AutoAreaSettingService.GetCornerList(bolckInfoList);

            AutoAreaSettingService autoPointCreate
                = new AutoAreaSettingService(
                    IntelligentVideoControl.MAX_VERTEX_COUNT,
                        60,
                        34,
                        8, 0.9, 0.8);

            List<Point> pointList;
            bool iSuccessful
                = autoPointCreate.GetPolygonPoints(cornerList, ref maximalBlock, out pointList);

            // 自動設定ボタンのIsEndabled制御を行ってあるので、
            // ポイントが無い場合のメッセージは必要無い
            ClearRegion(ruleInfo);
            // The generated points replace the region, the rule switches to polygon mode and the
            // shape is rebuilt and drawn; handlers, blocks, menus, clear buttons, Save and the
            // polygon radio button follow.
            ruleInfo.PixelBlockPoints = pointList;

            ruleInfo.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Polygon;
            ruleInfo.Region = Control_UserControl_Video.CreatePolyXYToShape(ruleInfo);
            Control_UserControl_Video.UpdateCanvas(ruleInfo, Control_UserControl_Rule.OpenAddRuleDialog());

            Control_UserControl_Video.EventHandlerManager(true, ruleInfo);
            Control_UserControl_Video.IsShowBlock(true);
            Control_UserControl_Video.BlockTimerStart();

            SetEnableContextMenu();

            Control_UserControl_Rule.Control_Button_Clear.IsEnabled  = Control_UserControl_Rule.Control_Button_LineClear.IsEnabled = ruleInfo.IsRegionExist;
            setEnableSaveButton();
            this.Control_UserControl_Rule.Control_RadioButton_Polygon.IsChecked = true;

            this.StartPreview();
        }

        private void onClickRegionClear(object sender, RoutedEventArgs e)
        {
            // Clears the selected rule's region, then updates the menu, both clear buttons from
            // IsRegionExist, Save and the preview.
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);
            ClearRegion(ruleInfo);

            SetEnableContextMenu();

            Control_UserControl_Rule.Control_Button_Clear.IsEnabled = Control_UserControl_Rule.Control_Button_LineClear.IsEnabled = ruleInfo.IsRegionExist;
            setEnableSaveButton();
            this.StartPreview();
        }

		private void ClearRegion(IntelligentRuleParameter rule)
		{
			// After clearing, an empty polygon region is created and any passing-direction arrow
			// removed.
			Control_UserControl_Video.ClearRegion(rule);
			Control_UserControl_Video.CreatePoryRegion(rule);
			Control_UserControl_Video.ClearArrow();
		}
		#endregion

		#region 動体サイズ関係
		private void ObjectSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
            ListViewData data = (ListViewData)this.Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
			if (data == null)
			{
				return;
			}

			// The slider value is truncated to an integer and stored as OverlayRatioMin; the text
			// box shows it divided by 100, so 37 becomes 0.37 before formatting.
			this.Control_UserControl_Rule.Control_Slider_ObjectSize.Value = (int)e.NewValue;
            IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
            IntelligentRuleParameter bufferRuleInfo = allParameters.RuleManager.GetByRuleNo(data.No);
			bufferRuleInfo.OverlayRatioMin = (int)this.Control_UserControl_Rule.Control_Slider_ObjectSize.Value;

			((TextBox)this.Control_UserControl_Rule.Control_TextBox_ObjectSize).Text = DoubleForVBAdminTools.ConvertString(bufferRuleInfo.OverlayRatioMin / 100.0, true);

			this.Control_UserControl_Rule.SetEnableRuleControl();
            // The ratio rectangle is redrawn only when Ctrl is not held and no rule change is
            // loading values; the indication timer restarts unless the object size slider is being
            // dragged with the mouse.
            if (!Control_UserControl_Video.CtrlKeyOnChecked() && !Control_UserControl_Rule.isChangeRule)
            {
                Control_UserControl_Video.ChangeRatioRect(bufferRuleInfo);
                if (!Control_UserControl_Rule.IsMouseDown || !Control_UserControl_Rule.IsObjectSizeSlider)
                {
                    Control_UserControl_Video.IndicationTimerStart();
                }
            }

            // isChangeRule is cleared once the value is handled, whether or not it was set.
            Control_UserControl_Rule.isChangeRule = false;
            this.setEnableSaveButton();
		}

		private void RegionCoveredSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
            ListViewData data = (ListViewData)this.Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
			if (data != null)
			{
				// Same as the object size handler for RegionCoveredMin, except the timer restarts
				// whenever the mouse is up and Save goes through ruleModifyEventHandler, which
				// skips it during the first load or a Read.
				this.Control_UserControl_Rule.Control_Slider_RegionCovered.Value = (int)e.NewValue;
                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
                IntelligentRuleParameter bufferRuleInfo = allParameters.RuleManager.GetByRuleNo(data.No);
				bufferRuleInfo.RegionCoveredMin = (int)this.Control_UserControl_Rule.Control_Slider_RegionCovered.Value;

				((TextBox)this.Control_UserControl_Rule.Control_TextBox_RegionCovered).Text = DoubleForVBAdminTools.ConvertString(bufferRuleInfo.RegionCoveredMin / 100.0, true);

                this.Control_UserControl_Rule.SetEnableRuleControl();
                if (!Control_UserControl_Video.CtrlKeyOnChecked() && !Control_UserControl_Rule.isChangeRule)
                {
                    Control_UserControl_Video.ChangeRatioRect(bufferRuleInfo);
                    if (!Control_UserControl_Rule.IsMouseDown)
                    {
                        Control_UserControl_Video.IndicationTimerStart();
                    }
                }

                Control_UserControl_Rule.isChangeRule = false;
                this.ruleModifyEventHandler(this, System.EventArgs.Empty);
				
			}
		}

        /// <summary>
        /// スライダーのマウス押下時に表示タイマーを止める。
        /// </summary>
        private void Control_Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the object size, region covered or track size slider pauses the indication
            // timer until the button is released.
            if (sender == Control_UserControl_Rule.Control_Slider_ObjectSize
                || sender == Control_UserControl_Rule.Control_Slider_RegionCovered
                || sender == Control_UserControl_Rule.Control_Slider_TrackSize)
            {
                Control_UserControl_Video.IndicationTimerStop();
            }
        }

        /// <summary>
        /// スライダーのマウス解放時に値を確定してプレビューを開始する。
        /// </summary>
        private void Control_Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Without mouse movement the press was a click, and the value jumps to the clicked
            // spot: Minimum + |Maximum - Minimum| * x / ActualWidth. For example a 0 to 100 slider
            // 200 wide clicked at x = 50 gets 25.
            if (!Control_UserControl_Rule.IsMouseMove)
            {
                System.Windows.Controls.Slider slider = sender as System.Windows.Controls.Slider;
                if (slider == null)
                {
                    return;
                }

                double clickedValue = slider.Minimum
                    + Math.Abs(slider.Maximum - slider.Minimum) * e.GetPosition(slider).X / slider.ActualWidth;
                slider.Value = clickedValue;
            }

            Control_UserControl_Rule.IsMouseDown = false;
            Control_UserControl_Rule.IsMouseMove = false;

            if (sender == Control_UserControl_Rule.Control_Slider_ObjectSize
                || sender == Control_UserControl_Rule.Control_Slider_RegionCovered
                || sender == Control_UserControl_Rule.Control_Slider_TrackSize)
            {
                Control_UserControl_Video.IndicationTimerStart();
            }

            // Preview restarts for all four rule sliders, including detection time, which has no
            // indication timer.
            if (sender == Control_UserControl_Rule.Control_Slider_ObjectSize
                || sender == Control_UserControl_Rule.Control_Slider_RegionCovered
                || sender == Control_UserControl_Rule.Control_Slider_DetectTime
                || sender == Control_UserControl_Rule.Control_Slider_TrackSize)
            {
                this.StartPreview();
            }

            if (sender == Control_UserControl_Rule.Control_Slider_ObjectSize)
            {
                Control_UserControl_Rule.IsObjectSizeSlider = false;
            }
        }

        /// <summary>
        /// スライダーのキー押下時に表示タイマーを止める。
        /// </summary>
        private void Control_Slider_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard changes pause the indication timer on key down and restart it, with the
            // preview, on key up, as the mouse handlers do.
            if (sender == Control_UserControl_Rule.Control_Slider_ObjectSize
                || sender == Control_UserControl_Rule.Control_Slider_RegionCovered
                || sender == Control_UserControl_Rule.Control_Slider_TrackSize)
            {
                Control_UserControl_Video.IndicationTimerStop();
            }
        }

        /// <summary>
        /// スライダーのキー解放時にプレビューを開始する。
        /// </summary>
        private void Control_Slider_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (sender == Control_UserControl_Rule.Control_Slider_ObjectSize
                || sender == Control_UserControl_Rule.Control_Slider_RegionCovered
                || sender == Control_UserControl_Rule.Control_Slider_TrackSize)
            {
                Control_UserControl_Video.IndicationTimerStart();
            }

            if (sender == Control_UserControl_Rule.Control_Slider_ObjectSize
                || sender == Control_UserControl_Rule.Control_Slider_RegionCovered
                || sender == Control_UserControl_Rule.Control_Slider_DetectTime
                || sender == Control_UserControl_Rule.Control_Slider_TrackSize)
            {
                this.StartPreview();
            }
        }

        /// <summary>
        /// 動体サイズのテキストボックスのフォーカスが外れた時に値を確定する。
        /// </summary>
        private void ObjectSizeNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The text is rounded and clamped by RoundTextBoxValue; preview restarts only if the
            // rule's value changes, and the slider takes the result in every case.
            int value;
            RoundTextBoxValue(Control_UserControl_Rule.Control_TextBox_ObjectSize,
                                                Control_UserControl_Rule.Control_Slider_ObjectSize,
                                                out value);

            ListViewData ruleData
                = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
            if (ruleData != null)
            {
                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
                IntelligentRuleParameter ruleInfo = allParameters.RuleManager.GetByRuleNo(ruleData.No);
                if (ruleInfo.OverlayRatioMin != value)
                {
                    ruleInfo.OverlayRatioMin = value;
                    StartPreview();
                }
            }

            Control_UserControl_Rule.Control_Slider_ObjectSize.Value = value;
        }

        /// <summary>
        /// 判定時間のテキストボックスのフォーカスが外れた時に値を確定する。
        /// </summary>
        private void DetectTimeNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Unparsable text leaves 0, which is then clamped to the slider range, so "abc" with a
            // range of 1 to 10 becomes 1. The rule stores frames from SecondToFrame and the text
            // is rewritten with the clamped seconds.
            int value = 0;
            int.TryParse(((TextBox)Control_UserControl_Rule.Control_TextBox_DetectTime).Text, out value);
            value = Math.Max(value, (int)Control_UserControl_Rule.Control_Slider_DetectTime.Minimum);
            value = Math.Min(value, (int)Control_UserControl_Rule.Control_Slider_DetectTime.Maximum);

            ListViewData ruleData
                = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
            if (ruleData != null)
            {
                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
                IntelligentRuleParameter ruleInfo = allParameters.RuleManager.GetByRuleNo(ruleData.No);
                int frame = ViewConverter.SecondToFrame(value);
                if (frame != ruleInfo.ExistenceTimeMin)
                {
                    ruleInfo.ExistenceTimeMin = frame;
                    StartPreview();
                }
            }

            ((TextBox)Control_UserControl_Rule.Control_TextBox_DetectTime).Text = value.ToString();
        }

        /// <summary>
        /// 領域占有率のテキストボックスのフォーカスが外れた時に値を確定する。
        /// </summary>
        private void Control_TextBox_RegionCovered_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Same steps as the object size text box, for RegionCoveredMin.
            int value;
            RoundTextBoxValue(Control_UserControl_Rule.Control_TextBox_RegionCovered,
                                                Control_UserControl_Rule.Control_Slider_RegionCovered,
                                                out value);

            ListViewData ruleData
                = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
            if (ruleData != null)
            {
                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
                IntelligentRuleParameter ruleInfo = allParameters.RuleManager.GetByRuleNo(ruleData.No);
                if (ruleInfo.RegionCoveredMin != value)
                {
                    ruleInfo.RegionCoveredMin = value;
                    StartPreview();
                }
            }

            Control_UserControl_Rule.Control_Slider_RegionCovered.Value = value;
        }
		#endregion

		#region 包含関係
		public void GetImageCompleted(object sender, GetImageCompletedEventArgs e)
		{
			// Frames without data are dropped; the rest are queued to the video control's
			// dispatcher at Normal priority, so drawing happens on the UI thread after this
			// handler returns.
			byte[] btConvert = e.ImageData;

			if (btConvert == null)
			{
				return;
			}

			Control_UserControl_Video.Dispatcher.BeginInvoke(DispatcherPriority.Normal, drawImageDelegate, btConvert);
		}

		private void drawImage(byte[] imageData)
		{
            // Once the page is disabled no frame is drawn or counted toward GC.
            if (this.IsApplicationDisabled)
            {
                return;
            }

            // 基本設計書4-3-1の振る舞いとして、起動中以外で背景にしない。
            if (CheckAPP0Result.VodInitializing == JpegDataParser.CheckJpegSegmentAPP0(imageData))
            {
                // The JPEG APP0 segment picks the image state for every frame, VodInitializing the
                // rebooting state and anything else the running state; changeIntelligentState runs
                // Leave and Enter only when that differs from the current one.
                IDrawArea nextState
                        = (IDrawArea)IntelligentStateFlyweightFactory.GetInstance()
                            .GetIntelligentState(typeof(IntelligentStateRebooting), this);
                this.changeIntelligentState(nextState);
            }
            else
            {
                IDrawArea nextState
                        = (IDrawArea)IntelligentStateFlyweightFactory.GetInstance()
                            .GetIntelligentState(typeof(IntelligentStateRunning), this);

                this.changeIntelligentState(nextState);
            }

            try
            {
                // Any exception from drawing or from the indicator update is discarded, and the GC
                // step still runs.
                this.drawArea.Draw(imageData);
                this.drawArea.ViewDetectEvent();
            }
            catch
            {
                // むしる。
            }

            if (this.IsRunGC)
            {
                // Frame mode collects every gcIntervalFrame frames: with 10, the counter goes 1 to
                // 9 and the tenth frame gives 0, which triggers a collection, a wait for
                // finalizers and a second collection.
                if (this.gcIntervalFrame > 0)
                {
                    this.frameCountForGC = (++this.frameCountForGC) % this.gcIntervalFrame;
                    if (this.frameCountForGC == 0)
                    {
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        System.GC.Collect();
                        this.frameCountForGC = 0;
                    }
                }
                else
                {
                    // Time mode starts the stopwatch on the first frame and collects on the first
                    // frame after more than gcIntervalTime seconds, then restarts it; with 30, a
                    // frame at 30.5 seconds triggers it.
                    if (this.gcIntervalTime > 0)
                    {
                        if (!this.runGCStopWatch.IsRunning)
                        {
                            this.runGCStopWatch.Start();
                        }
                        else if (this.runGCStopWatch.Elapsed.TotalSeconds > this.gcIntervalTime)
                        {
                            System.GC.Collect();
                            System.GC.WaitForPendingFinalizers();
                            System.GC.Collect();

                            this.runGCStopWatch.Reset();
                            this.runGCStopWatch.Start();
                        }
                    }
                }
            }
		}

		private void setImageToVideoControl(byte[] decodedData)
		{
			try
			{
				// Builds a 96 dpi Bgr24 bitmap at the viewer size, with the stride taken as buffer
				// length divided by height; a 388,800-byte buffer and a height of 270 give 1,440
				// bytes per row. Freezing makes it read-only, and any failure keeps the previous
				// image.
				BitmapSource bmp = BitmapSource.Create(
												IntelligentVideoControl.VIEWER_REC_XSIZE,
												IntelligentVideoControl.VIEWER_REC_YSIZE,
												96,
												96,
												PixelFormats.Bgr24,
												null,
												decodedData,
												decodedData.Length / IntelligentVideoControl.VIEWER_REC_YSIZE);

				bmp.Freeze();

                Control_UserControl_Video.Control_Image_VideoImg.Source = bmp;
			}
			catch
			{
			}
		}

		#endregion

		#region 表示設定関係
		private void showModeComboBox_SelectionChanged( object sender, EventArgs args )
		{
            // A new show mode redraws the selected rule's canvas from scratch.
            int selectedRuleNo = Control_UserControl_Rule.SelectedRuleNo;
            IntelligentRuleParameter rule = ((App)System.Windows.Application.Current).AllParameters.RuleManager.GetByRuleNo(selectedRuleNo);

            Control_UserControl_Video.CanvasManager.RemoveAllChildren();
            Control_UserControl_Video.UpdateCanvas(rule, false);
        }
		#endregion

		#region 色セレクタ関係
		private void color_changed(object sender, EventArgs args)
		{
            // The combo index becomes the row's brush, through ToColor with the rule number, and
            // the rule's stored color index; the row is selected again and the list refreshed to
            // show it.
            ListViewData rule = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
			if (rule != null)
			{
				Control_UserControl_Video.CanvasManager.RemoveAllChildren();

				int cmbIndex = Control_UserControl_Rule.Control_ComboBox_Color.SelectedIndex;
				Control_UserControl_Rule.Control_ListView_Rule.SelectedItem = rule;
				rule.Color = new SolidColorBrush(ViewConverter.ToColor(cmbIndex, rule.No));
				Control_UserControl_Rule.Control_ListView_Rule.Items.Refresh();
                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
                IntelligentRuleParameter ruleInfo = allParameters.RuleManager.GetByRuleNo(rule.No);

				if (ruleInfo != null)
				{
					ruleInfo.Color = cmbIndex;
					Control_UserControl_Video.UpdateCanvas(ruleInfo, false);
				}
			}

			Control_UserControl_Rule.SetEnableRuleControl();
            setEnableSaveButton();
		}
		#endregion

		#region 有効/無効関係
		private void ControlCheckBoxValidChecked(object sender, RoutedEventArgs e)
		{
            // Enables the rule, labels the row with the Other_ValidLabel resource and turns on
            // region handlers; Save is recomputed even with no selection.
            ListViewData data = (ListViewData)this.Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;

			if (data != null)
			{
                IntelligentRuleParameter ruleInfo = ((App)System.Windows.Application.Current).AllParameters.RuleManager.GetByRuleNo(data.No);
                ruleInfo.IsEnable = true;
				data.Active = (string)System.Windows.Application.Current.FindResource("Other_ValidLabel");
				Control_UserControl_Rule.Control_ListView_Rule.SelectedItem = data;
				Control_UserControl_Rule.Control_ListView_Rule.Items.Refresh();
				Control_UserControl_Rule.SetEnableRuleControl();

                Control_UserControl_Video.EventHandlerManager(true, ruleInfo);
            }
            setEnableSaveButton();
        }

        private void ControlCheckBoxValidUnchecked(object sender, RoutedEventArgs e)
        {
            ListViewData data = (ListViewData)this.Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;

            if (data != null)
            {
                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;

                IntelligentRuleParameter rule = allParameters.RuleManager.GetByRuleNoFromCameraRuleList(data.No);
                IntelligentRuleParameter ruleInfo = allParameters.RuleManager.GetByRuleNo(data.No);

                // Confirmation is asked when the row shows the valid label and either the camera's
                // copy of the rule is enabled or the rule has just been added. On No the checkbox
                // is checked again, which raises the checked handler, and nothing is disabled.
                if (
                    (
                        rule != null
                        && data.Active == (string)System.Windows.Application.Current.FindResource("Other_ValidLabel")
                        && rule.IsEnable)
                    ||
                    (
                        ruleInfo != null
                        && data.Active == (string)System.Windows.Application.Current.FindResource("Other_ValidLabel")
                        && (ruleInfo.CurrentState is RuleStateAdd)
                    )
                )
                {
                    MessageBoxResult result = IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, IntelligentSettingToolMessageBox.MessageCode.Information_InvalidRule);
                    if (result == MessageBoxResult.No)
                    {
                        Control_UserControl_Rule.Control_CheckBox_Valid.IsChecked = true;
                        return;
                    }
                }

                ruleInfo.IsEnable = false;
                data.Active = (string)System.Windows.Application.Current.FindResource("Other_InvalidLabel");
                Control_UserControl_Rule.Control_ListView_Rule.SelectedItem = data;
                Control_UserControl_Rule.Control_ListView_Rule.Items.Refresh();
                Control_UserControl_Rule.SetEnableRuleControl();

                Control_UserControl_Video.EventHandlerManager(false, ruleInfo);
            }
            setEnableSaveButton();
        }
        #endregion

		#region 追加場面関係
        /// <summary>
        /// 検知物体の表示対象を切り替える。
        /// </summary>
        /// <param name="sender">Event source object.</param>
        /// <param name="args">Event data.</param>
		private void showObjectComboBox_SelectionChanged( object sender, EventArgs args )
		{
		    // Passes the show-object choice to the current image state, which in either state
		    // reaches the shared drawing sub-state that decides whose outlines are drawn; a value
		    // outside the four cases changes nothing.
		    switch (Control_UserControl_Video.ShowObject)
		    {
                case (int)IntelligentSettingToolValue.ShowObject.SelectRule:
                    this.drawArea.DrawAreaSelected();
                    break;
                case (int)IntelligentSettingToolValue.ShowObject.AllRule:
                    this.drawArea.DrawAreaAll();
                    break;
                case (int)IntelligentSettingToolValue.ShowObject.Detect:
                    this.drawArea.DrawAreaSameKind();
                    break;
                case (int)IntelligentSettingToolValue.ShowObject.None:
                    this.drawArea.DrawAreaNothing();
                    break;
            }
        }
		#endregion

        #region 領域描画関係
        private void RegionOnMoveEvent(object sender, MouseEventArgs args)
        {
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);
            if (ruleInfo == null)
	        {
	            return;
	        }
            // The moved shape becomes the rule's region; the ratio rectangle follows only while
            // the shape holds the mouse capture.
            ruleInfo.Region = (Shape)sender;

            if (((Shape)sender).IsMouseCaptured)
            {
                Control_UserControl_Video.ChangeRatioRect(ruleInfo);
            }
        }

        private void RegionOnShapeUpEvent(object sender, MouseEventArgs args)
        {
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);
            if (ruleInfo == null)
            {
                return;
            }

            // After a region is released its points are read back, then a rectangle gets its
            // corner points and a polyline its direction arrow, before preview and Save update.
            Control_UserControl_Video.UpdatePolyPoints(ruleInfo);

            if (ruleInfo.Region is Rectangle)
            {
                Control_UserControl_Video.RectanglePoint(ruleInfo);
            }
            else if (ruleInfo.Region is Polyline)
            {
                Control_UserControl_Video.DrawArrow(ruleInfo);
            }

            this.StartPreview();
            setEnableSaveButton();
        }

        private void RegionOnShapeEnter(object sender, MouseEventArgs args)
        {
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);

            if (ruleInfo != null
                && ruleInfo.Region != null)
            {
                // Tamper-detection rules with a region keep their cursor; all others, and no rule
                // at all, get the move cursor.
                if (IntelligentSettingToolValue.RuleType.TamperDetection == ruleInfo.Detection)
                {
                    return;
                }
            }
            Control_UserControl_Video.Control_Canvas_PreviewImage.Cursor = Cursors.SizeAll;
        }

        private void RegionOnShapeLeave(object sender, MouseEventArgs args)
        {
            Control_UserControl_Video.Control_Canvas_PreviewImage.Cursor = Cursors.Arrow;
        }

        private void AdornedElementDragDelta(object sender, DragDeltaEventArgs e)
        {
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);

            // For a rectangle the adorner's left and top are copied and right and bottom derived
            // from its size: left 10, top 20, width 100 and height 50 give right 110 and bottom
            // 70.
            if (ruleInfo.Region is Rectangle)
            {
                Rectangle ruleRectangle = (Rectangle)ruleInfo.Region;

                RectResize rectResizeInfo = (RectResize)Control_UserControl_Video.CanvasManager.ResizeAdorner;

                if (rectResizeInfo != null)
                {
                    ruleRectangle.SetValue(Canvas.LeftProperty, rectResizeInfo.Left);
                    ruleRectangle.SetValue(Canvas.TopProperty, rectResizeInfo.Top);
                    ruleRectangle.SetValue(Canvas.BottomProperty, rectResizeInfo.Top + ruleRectangle.Height);
                    ruleRectangle.SetValue(Canvas.RightProperty, rectResizeInfo.Left + ruleRectangle.Width);

                    Control_UserControl_Video.UpdatePolyPoints(ruleInfo);
                    Control_UserControl_Video.RectanglePoint(ruleInfo);
                }
            }
            else if (ruleInfo.Region is Polygon)
            {
                Control_UserControl_Video.UpdatePolyPoints(ruleInfo);

            }
            else if (ruleInfo.Region is Polyline)
            {
                // A polyline's arrow is removed while dragging and drawn again when the drag ends.
                Control_UserControl_Video.ClearArrow();
                Control_UserControl_Video.UpdatePolyPoints(ruleInfo);
            }
            else
            {
                // Other regions are ignored; handled ones update the ratio rectangle and record
                // that the mouse moved.
                return;
            }

            Control_UserControl_Video.ChangeRatioRect(ruleInfo);
            Control_UserControl_Video.IsMouseMove = true;
        }

        private void AdornedElementDragOver(object sender, DragCompletedEventArgs e)
        {
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);

            // Marks rectangle and polygon drags, which release the canvas capture; blocks reappear
            // only if such a drag actually moved.
            bool isSetMouseCapture = false;

            if (ruleInfo.Region is Rectangle)
            {
                Rectangle ruleRectangle = (Rectangle)ruleInfo.Region;

                RectResize rectResizeInfo = (RectResize)Control_UserControl_Video.CanvasManager.ResizeAdorner;

                if (rectResizeInfo != null)
                {
                    ruleRectangle.SetValue(Canvas.LeftProperty, rectResizeInfo.Left);
                    ruleRectangle.SetValue(Canvas.TopProperty, rectResizeInfo.Top);
                    ruleRectangle.SetValue(Canvas.BottomProperty, rectResizeInfo.Top + ruleRectangle.Height);
                    ruleRectangle.SetValue(Canvas.RightProperty, rectResizeInfo.Left + ruleRectangle.Width);

                    Control_UserControl_Video.UpdatePolyPoints(ruleInfo);
                    Control_UserControl_Video.RectanglePoint(ruleInfo);
                }
                
                Control_UserControl_Video.Control_Canvas_PreviewImage.ReleaseMouseCapture();

                isSetMouseCapture = true;
            }
            else if (ruleInfo.Region is Polygon)
            {
                Control_UserControl_Video.UpdatePolyPoints(ruleInfo);

                Control_UserControl_Video.Control_Canvas_PreviewImage.ReleaseMouseCapture();

                isSetMouseCapture = true;
            }
            else if (ruleInfo.Region is Polyline)
            {
                Control_UserControl_Video.DrawArrow(ruleInfo);
            }

            if (isSetMouseCapture && Control_UserControl_Video.IsMouseMove)
            {
                Control_UserControl_Video.isShowBlock = true;
                Control_UserControl_Video.BlockTimerStart();
                Control_UserControl_Video.ChangeRatioRect(ruleInfo);
                Control_UserControl_Video.IsMouseMove = false;
            }

            Control_UserControl_Video.IndicationTimerStart();
            this.StartPreview();
            setEnableSaveButton();
        }

        private void PolygonOnLeftDown(object sender, MouseEventArgs args)
        {
            // Clicks outside the viewer's horizontal range are ignored; a polygon or line in
            // progress locks the base controls until PtMouseDown closes it and unlocks them.
            double xPos = args.GetPosition(Control_UserControl_Video.Control_Canvas_PreviewImage).X;
            if (xPos < Control_UserControl_Video.GetViewerXMin() || xPos > Control_UserControl_Video.GetViewerXMax())
            {
                return;
            }

            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);

            if (ruleInfo == null)
            {
                return;
            }

            bool isDrawing = false;
            if (IntelligentSettingToolValue.DrawMode.Polygon == ruleInfo.SettingToolInfo)
            {
                isDrawing = Control_UserControl_Video.DrawPolygon(args);
            }
            else if (IntelligentSettingToolValue.DrawMode.Line == ruleInfo.SettingToolInfo)
            {
                isDrawing = Control_UserControl_Video.DrawLine(args, ruleInfo.DirectionOfPassing);
            }

            if (isDrawing)
            {
                BaseLock(false);
            }
        }

        private void PtMouseDown(object sender, MouseEventArgs args)
        {
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);
            if (ruleInfo == null)
            {
                return;
            }

            // Only a click that closes the line through CloseLine enables the clear button, Save,
            // the base controls and the preview.
            if (!Control_UserControl_Video.CloseLine((IntelligentThumb)sender, ruleInfo))
            {
                return;
            }

            Control_UserControl_Rule.ControlButtonClearEnabled(true);
            setEnableSaveButton();
            BaseLock(true);
            this.StartPreview();
        }
        #endregion

        #region 更新ボタンの処理
        /// <summary>
        /// 確認後、カメラへ再起動要求を送信する。
        /// </summary>
        /// <param name="sender">(<b>required</b>) Event source object.</param>
        /// <param name="e">(<b>required</b>) Event data.</param>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // The restart request needs control right and a Yes answer; it goes out as a camera
            // control with RRestart set to 1.
            if (!this.Control_UserControl_Camera.IsControl)
            {
                return;
            }

            MessageBoxResult result = IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, IntelligentSettingToolMessageBox.MessageCode.Information_Update);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }


            ControlCameraParameter controlCameraParameter = new ControlCameraParameter();
            controlCameraParameter.RRestart = 1;
            this.wvHttpController.ControlCamera(controlCameraParameter);

        }
        #endregion

        private void OptionButton_Click(object sender, RoutedEventArgs e)
        {
            // The main panel stays disabled until CloseOptionSettingDialog enables it again.
            this.SetMainPanelEnable(false);
            this.networkController.GetAdminOption();
        }
        private void SaveOptionSettingDialog()
        {
            // The dialog stays open until adminOptionCommunicationSetComplete closes it after a
            // successful write.
            this.networkController.SetAdminOption();
        }

        private void CancelOptionSettingDialog()
        {
            this.CloseOptionSettingDialog();
        }

        private void CloseOptionSettingDialog()
        {
            // Also called by ShowMessageAndApplicationDisabled, which disables the panel again
            // right after.
            this.SetMainPanelEnable(true);
            Grid_Filter.Visibility = Visibility.Hidden;
            Control_UserControl_OptionSettingDialog.Visibility = Visibility.Hidden;
            Control_UserControl_OptionSettingDialog.SaveOptionSettingDialog = null;
            Control_UserControl_OptionSettingDialog.CancelOptionSettingDialog = null;
            this.BringToBack();
            this.setEnableSaveButton();
        }
        private void videoOnKeyDown(object sender, KeyEventArgs e)
        {
            // Key and focus handlers do nothing before parameters exist, during the first load or
            // during a Read; otherwise the selected rule is handed to screen-lock handling, with
            // the control-right flag on key down.
            if(((App)System.Windows.Application.Current).AllParameters == null)
            {
                return;
            }
            if(isFirstLoaded)
            {
                return;
            }
            if(isReloaded)
            {
                return;
            }

            bool controlRightFlag = Control_UserControl_Camera.IsControl;
            IntelligentRuleManager ruleList = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleList.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);
            Control_UserControl_Video.OnKeyDownScreenLock(controlRightFlag, rule);
        }

        private void videoOnKeyUp(object sender, KeyEventArgs e)
        {
            if(((App)System.Windows.Application.Current).AllParameters == null)
            {
                return;
            }
            if(isFirstLoaded)
            {
                return;
            }
            if(isReloaded)
            {
                return;
            }
            
            IntelligentRuleManager ruleList = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleList.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);
            
            Control_UserControl_Video.OnKeyUpScreenLock(rule);
        }

        private void onGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            if(((App)System.Windows.Application.Current).AllParameters == null)
            {
                return;
            }
            if(isFirstLoaded)
            {
                return;
            }
            if(isReloaded)
            {
                return;
            }
            
            IntelligentRuleManager ruleList = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleList.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);
            Control_UserControl_Video.OnGotKeyboardFocusScreenLock(rule);
        }
        #endregion

		#region ProxyAuth認証ダイアログを表示してOK押された場合にコンフィグを消して画面リセット、キャンセルの場合何もしない。
        public int GetAdminCtrlMaxHeight()
        {
			return Control_UserControl_Camera.GetAdminControlMaxHeight();
		}

		/// <summary>
		/// ログインダイアログが閉じられた時の処理
		/// </summary>
		/// <param name="isOK">OKが押された場合true</param>
		/// <param name="e">イベント引数</param>
		private void LoginWindowClosed( bool isOK, System.EventArgs e )
		{
			// OK with a bad port on a proxy-auth version shows a message and reopens the dialog;
			// OK otherwise rebuilds the connection and reruns start-up; cancel keeps host and user
			// without passwords and disables the page. isStartUpAuthErr is cleared in every case.
			try
			{
				if ( isOK )
				{
					if ( Control_UserControl_LoginControl.IsProxyAuthVersion )
					{
						int portNumber = 0;
						// The port must parse and lie in 1 to 65535; 0, 70000 or an empty field
						// fails.
						if ( !int.TryParse( Control_UserControl_LoginControl.PortNumber, out portNumber ) || 1 > portNumber || 65535 < portNumber )
						{
							if ( this.Dispatcher.Thread != Thread.CurrentThread )
							{
								Dispatcher.Invoke( new System.Action(() => { showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Warning_CouldNotConnect, null); }), new object[] { } );
							}
							else
							{
								showMessageBox(IntelligentSettingToolMessageBox.MessageCode.Warning_CouldNotConnect, null);
							}

							// 現在と同じログイン画面を再度開く
							OpenLoginWindow();

							return;
						}
					}

					// The panel is disabled and the old controllers terminated before new
					// connection data and managers are put on App.
					SetMainPanelEnable(false);
					// Terminate removes the handlers; Page_Loaded builds new controllers on the new
					// managers and registers them again.
					this.Terminate();

					( ( App )System.Windows.Application.Current ).ConnectionData = new Selnevel.Common.NetWork.ConnectionData()
					{
						HostName = Control_UserControl_LoginControl.HostName + ( string.IsNullOrEmpty( Control_UserControl_LoginControl.PortNumber ) ? string.Empty : ":" + Control_UserControl_LoginControl.PortNumber ),
						ConnectType = Control_UserControl_LoginControl.IsUseSSL ? ConnectionData.ConnectionType.HTTPS : ConnectionData.ConnectionType.HTTP,
						UserName = Control_UserControl_LoginControl.UserName,
						Password = Control_UserControl_LoginControl.Password,
                        ProxyUserName = Control_UserControl_LoginControl.ProxyUserName,
                        ProxyPassword = Control_UserControl_LoginControl.ProxyPassword,
                        CamType = IntelligentAllParameters.TargetCameraType
					};
					( ( App )System.Windows.Application.Current ).AdminManager = new Selnevel.Intelligent.NetWork.AdminSet.IntelligentAdmin( ( ( App )System.Windows.Application.Current ).ConnectionData );
					( ( App )System.Windows.Application.Current ).WVHttpManager = new Selnevel.Intelligent.NetWork.WVHttp.IntelligentWVHttp( ( ( App )System.Windows.Application.Current ).ConnectionData );

					// Called directly with null arguments; it sees that App.WVHttpManager differs
					// from the old controller's, builds new controllers, registers handlers and
					// starts them.
					Page_Loaded( null, null );
				}
				else
				{
					( ( App )System.Windows.Application.Current ).ConnectionData = new Selnevel.Common.NetWork.ConnectionData()
					{
                        HostName = Control_UserControl_LoginControl.HostName + ( string.IsNullOrEmpty( Control_UserControl_LoginControl.PortNumber ) ? string.Empty : ":" + Control_UserControl_LoginControl.PortNumber ),
						ConnectType = Control_UserControl_LoginControl.IsUseSSL ? ConnectionData.ConnectionType.HTTPS : ConnectionData.ConnectionType.HTTP,
						UserName = string.IsNullOrEmpty( Control_UserControl_LoginControl.UserName ) ? string.Empty : Control_UserControl_LoginControl.UserName,
						Password = string.Empty,
                        ProxyUserName = Control_UserControl_LoginControl.ProxyUserName,
						ProxyPassword = string.Empty,
                        CamType = IntelligentAllParameters.TargetCameraType
					};

					( ( App )System.Windows.Application.Current ).ConnectionData.SetConnectionData();

					// A cancelled login ends in a disabled page asking for a restart.
					ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode.Warning_UrgedRestart);
				}
			}
			finally
			{
				isStartUpAuthErr = false;
			}
		}

		/// <summary>
		/// メインパネルの有効/無効を切り替える
		/// </summary>
		private void SetMainPanelEnable( bool enable )
		{
		    // The context menu's visibility and the dock panel's IsEnabled follow the flag
		    // together.
		    if (this.Dispatcher.Thread != Thread.CurrentThread)
		    {
                this.Dispatcher.Invoke(new System.Action<bool>(SetMainPanelEnable), new object[] { enable });
                return;
            }

            Control_ContextMenu_Menu.Visibility = enable ? Visibility.Visible : Visibility.Hidden;
            Control_DockPanel_Main.IsEnabled = enable;
		}

		/// <summary>
		/// ログイン認証ダイアログを表示する
		/// </summary>
		private void OpenLoginWindow()
		{
		    if (this.Dispatcher.Thread != Thread.CurrentThread)
		    {
		        this.Dispatcher.Invoke(new System.Action(OpenLoginWindow), new object[] { });
		        return;
            }
			Control_UserControl_LoginControl.Open();
		}

		/// <summary>
		/// ログイン認証ダイアログを表示する
		/// </summary>
		private void OpenLoginWindow( bool isFailedAuth )
		{
		    // Both overloads open the login control on the UI thread; this one tells it the
		    // previous authentication failed.
		    if (this.Dispatcher.Thread != Thread.CurrentThread)
		    {
		        this.Dispatcher.Invoke(new System.Action<bool>(OpenLoginWindow), new object[] { isFailedAuth });
		        return;
            }
			Control_UserControl_LoginControl.Open( isFailedAuth );
		}
		#endregion

        /// <summary>
        /// 通過方向の設定
        /// </summary>
        /// <param name="sender">(<b>required</b>) イベント通知元。</param>
        /// <param name="e">(<b>required</b>) 通知されたイベントの状態。</param>
        /// <remarks>
        /// 通過方向を設定するメソッド。<br />
        /// 通過方向の結果をルール情報へ反映させて変更する。
        /// </remarks>
        private void DirectionOfPassingSetting(object sender, RoutedEventArgs e)
        {
            // The checked radio button sets the rule's passing direction, and with none checked it
            // stays; the arrow is redrawn before preview and Save update.
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);

            if (ruleInfo == null)
            {
                return;
            }

            //RadioButiton状況を取得
            if (UtilConverter.ConvertToBool(Control_UserControl_Rule.Control_RadioButton_DirectionOfPassing_LeftToRight.IsChecked))
            {
                ruleInfo.DirectionOfPassing = (int)IntelligentSettingToolValue.DirectionOfPassingMode.LeftToRight;
            }
            else if (UtilConverter.ConvertToBool(Control_UserControl_Rule.Control_RadioButton_DirectionOfPassing_RightToLeft.IsChecked))
            {
                ruleInfo.DirectionOfPassing = (int)IntelligentSettingToolValue.DirectionOfPassingMode.RightToLeft;
            }
            else if (UtilConverter.ConvertToBool(Control_UserControl_Rule.Control_RadioButton_DirectionOfPassing_Both.IsChecked))
            {
                ruleInfo.DirectionOfPassing = (int)IntelligentSettingToolValue.DirectionOfPassingMode.Both;
            }

            Control_UserControl_Video.ClearArrow();
            Control_UserControl_Video.DrawArrow(ruleInfo);
            this.StartPreview();
            this.setEnableSaveButton();
        }

        /// <summary>
        /// 通過判定位置の設定
        /// </summary>
        /// <param name="sender">(<b>required</b>) イベント通知元。</param>
        /// <param name="e">(<b>required</b>) 通知されたイベントの状態。</param>
        /// <remarks>
        /// 通過判定位置を設定するメソッド。<br />
        /// 通過判定位置の結果をルール情報へ反映させて変更する。
        /// </remarks>
        private void PositionOfPassingCriteriaSetting(object sender, RoutedEventArgs e)
        {
            // Same pattern for PositionOfPassingCriteria, which DrawTrack receives for
            // passing-detection rules.
            IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
            IntelligentRuleParameter ruleInfo = ruleManager.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);

            if (ruleInfo == null)
            {
                return;
            }

            if (UtilConverter.ConvertToBool(Control_UserControl_Rule.Control_RadioButton_PositionOfPassingCriteria_Center.IsChecked))
            {

                ruleInfo.PositionOfPassingCriteria = (int)IntelligentSettingToolValue.PositionOfPassingCriteriaMode.Center;
            }
            else if (UtilConverter.ConvertToBool(Control_UserControl_Rule.Control_RadioButton_PositionOfPassingCriteria_TopLine_Center.IsChecked))
            {
                ruleInfo.PositionOfPassingCriteria = (int)IntelligentSettingToolValue.PositionOfPassingCriteriaMode.TopLine_Center;
            }
            else if (UtilConverter.ConvertToBool(Control_UserControl_Rule.Control_RadioButton_PositionOfPassingCriteria_RightLine_Center.IsChecked))
            {
                ruleInfo.PositionOfPassingCriteria = (int)IntelligentSettingToolValue.PositionOfPassingCriteriaMode.RightLine_Center;
            }
            else if (UtilConverter.ConvertToBool(Control_UserControl_Rule.Control_RadioButton_PositionOfPassingCriteria_BottomLine_Center.IsChecked))
            {
                ruleInfo.PositionOfPassingCriteria = (int)IntelligentSettingToolValue.PositionOfPassingCriteriaMode.BottomLine_Center;
            }
            else if (UtilConverter.ConvertToBool(Control_UserControl_Rule.Control_RadioButton_PositionOfPassingCriteria_LeftLine_Center.IsChecked))
            {
                ruleInfo.PositionOfPassingCriteria = (int)IntelligentSettingToolValue.PositionOfPassingCriteriaMode.LeftLine_Center;
            }
            this.StartPreview();
            this.setEnableSaveButton();
        }

        /// <summary>
        /// 動きの大きさのテキストボックスのフォーカスが外れた時に発生するイベント
        /// </summary>
        /// <param name="sender">(<b>required</b>) イベント通知元。</param>
        /// <param name="e">(<b>required</b>) 通知されたイベントの状態。</param>
        /// <remarks>
        /// 動きの大きさのテキストボックスのフォーカスが外れた時に発生するメソッド。<br />
        /// 動きの大きさのスライダーの値を設定する。
        /// </remarks>
        private void Control_TextBox_TrackSize_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Same rounding and clamping as the other ratio text boxes, stored as TrackSize.
            int value;
            RoundTextBoxValue(Control_UserControl_Rule.Control_TextBox_TrackSize,
                                                Control_UserControl_Rule.Control_Slider_TrackSize,
                                                out value);

            ListViewData ruleData
                = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
            if (ruleData != null)
            {
                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
                IntelligentRuleParameter ruleInfo = allParameters.RuleManager.GetByRuleNo(ruleData.No);
                if(ruleInfo.TrackSize != value)
                {
                    ruleInfo.TrackSize = value;
                    StartPreview();
                }
            }

            Control_UserControl_Rule.Control_Slider_TrackSize.Value = value;
        }

        private void RoundTextBoxValue(TextBox targetTextBox, System.Windows.Controls.Slider targetSlider, out int value)
        {
            value = 0;
            int roundMin = (int)targetSlider.Minimum;
            int roundMax = (int)targetSlider.Maximum;
            // The minimum divided by 100 is the starting value handed to TryParse by reference.
            double sliderMinValue = roundMin != 0 ? roundMin / 100.0 : 0;
            if (DoubleForVBAdminTools.TryParse(targetTextBox.Text, ref sliderMinValue))
            {
                // If ConvertString formats 0.37 as "0.37", removing the dot gives "037" and the
                // value 37, which is then clamped to the slider range.
                value
                        = int.Parse(DoubleForVBAdminTools.ConvertString(sliderMinValue, true).Replace(".",
                                                                                                                                        string.Empty));
                value = Math.Max(value, roundMin);
                value = Math.Min(value, roundMax);
            }
            else
            {
                // Unparsable text gives the slider minimum.
                value = roundMin;
            }

            // The text box is always rewritten from the final value divided by 100.
            targetTextBox.Text = DoubleForVBAdminTools.ConvertString(value / 100.0, true);
        }

        private void TrackSizeValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ListViewData data = (ListViewData)this.Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
            if (data == null)
            {
                return;
            }

            // Same as the object size handler for TrackSize, with the indication timer restarting
            // whenever the mouse is up.
            this.Control_UserControl_Rule.Control_Slider_TrackSize.Value = (int)e.NewValue;
            IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
            IntelligentRuleParameter bufferRuleInfo = allParameters.RuleManager.GetByRuleNo(data.No);
            bufferRuleInfo.TrackSize = (int)this.Control_UserControl_Rule.Control_Slider_TrackSize.Value;

            ((TextBox)this.Control_UserControl_Rule.Control_TextBox_TrackSize).Text = DoubleForVBAdminTools.ConvertString(bufferRuleInfo.TrackSize / 100.0, true);

            this.Control_UserControl_Rule.SetEnableRuleControl();
            if (!Control_UserControl_Video.CtrlKeyOnChecked() && !Control_UserControl_Rule.isChangeRule)
            {
                Control_UserControl_Video.ChangeRatioRect(bufferRuleInfo);
                if (!Control_UserControl_Rule.IsMouseDown)
                {
                    Control_UserControl_Video.IndicationTimerStart();
                }
            }

            Control_UserControl_Rule.isChangeRule = false;
            this.setEnableSaveButton();
        }

        private void OnGetFirstCameraInformation()
        {
            // Callback given to the camera control in registerHandlers; it starts the admin
            // controller's StartUp.
            networkController.StartUp();
        }
        public void Application_KillFocus_Handler()
        {
            // When the window loses focus with a Ctrl key still down, the video control releases
            // its screen lock for the selected rule, under the same guards as the key handlers.
            if(((App)System.Windows.Application.Current).AllParameters == null)
            {
                return;
            }
            if(isFirstLoaded)
            {
                return;
            }
            if(isReloaded)
            {
                return;
            }
            if(((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) != KeyStates.None)
                || ((Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) != KeyStates.None))
            {
                IntelligentRuleManager ruleList = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
                IntelligentRuleParameter rule = ruleList.GetByRuleNo(this.Control_UserControl_Rule.SelectedRuleNo);

                Control_UserControl_Video.OnFreeScreenLock(rule);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only WM_KILLFOCUS with a zero wParam, meaning no window receives the focus, runs the
            // handler; every WM_KILLFOCUS is marked handled, so WPF's own processing of it is
            // skipped.
            if (WM_KILLFOCUS == msg)
            {
                if (IntPtr.Zero == wParam)
                {
                    this.Application_KillFocus_Handler();
                }

                handled = true;
            }

            return IntPtr.Zero;
        }

        #region まな板
        private void Control_UserControl_Main_Initialized(object sender, EventArgs e)
        {
            //CLRDLLのバージョンを確認　.Net3.5なら.Net2.0で動作するDLLを強制的にロードする
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }
        }
        #endregion

        public void StopCommunication()
        {
            // The null checks let this run before Page_Loaded has built the controllers.
            if (this.wvHttpController != null)
            {
                this.wvHttpController.Stop();
            }
            if (this.networkController != null)
            {
                this.networkController.Stop();
            }

        }

        /// <summary>
        /// アプリケーションを無効化します。
        /// </summary>
        /// <param name="msgCode">表示するメッセージ</param>
        public void ShowMessageAndApplicationDisabled(IntelligentSettingToolMessageBox.MessageCode msgCode)
        {
            // Runs on the UI thread and only once: IsApplicationDisabled is never reset here, so
            // later calls return at once, whatever their message.
            if (System.Threading.Thread.CurrentThread != this.Dispatcher.Thread)
            {
                this.Dispatcher.Invoke(new System.Action<IntelligentSettingToolMessageBox.MessageCode>(ShowMessageAndApplicationDisabled), new object[] { msgCode });
                return;
            }

            if (this.IsApplicationDisabled)
            {
                return;
            }
            this.IsApplicationDisabled = true;

            Control_UserControl_Camera.Control_ToggleButton_Event.IsChecked = false;
            Control_UserControl_Camera.Control_ToggleButton_AdminCtrl.IsChecked = false;

            // Presets and rules are emptied and their lists refreshed; handlers are unhooked, the
            // preset checkbox cleared and both dialogs closed, which briefly re-enables the panel
            // before it is disabled below.
            if (((App)System.Windows.Application.Current).AllParameters != null
                && ((App)System.Windows.Application.Current).AllParameters.PresetManager != null)
            {
                ((App)System.Windows.Application.Current).AllParameters.PresetManager.RemovePresetAll();
                this.Control_UserControl_Rule.SetPresetList(this, System.EventArgs.Empty);
            }

            if (((App)System.Windows.Application.Current).AllParameters != null
                && ((App)System.Windows.Application.Current).AllParameters.RuleManager != null)
            {
                ((App)System.Windows.Application.Current).AllParameters.RuleManager.RemoveAll();
                this.Control_UserControl_Rule.UpdateRuleList(this, new AdminGetEventArgs(((App)System.Windows.Application.Current).AllParameters));
                this.unregisterHandlers();

                this.Control_UserControl_Rule.Control_CheckBox_SpecifiedPreset.IsChecked = false;
                this.CloseAddDialog();
                this.CloseOptionSettingDialog();

                this.Control_UserControl_Rule.UpdateTabControl(null);
            }

            // The video image, start-up label and show selections are reset; with None the page is
            // disabled without a message box.
            Control_UserControl_Video.Control_Image_VideoImg.Source = null;

            Control_UserControl_Video.Control_Label_Initialize.Visibility = Visibility.Hidden;
            Control_UserControl_Video.Control_ComboBox_ShowMode.SelectedIndex = 0;
            Control_UserControl_Video.Control_ComboBox_ShowObject.SelectedIndex = 0;

            SetMainPanelEnable(false);

            if (IntelligentSettingToolMessageBox.MessageCode.None == msgCode)
            {
                return;
            }

            IntelligentSettingToolMessageBox.ShowMessage(((App)System.Windows.Application.Current).MsgBoxEx, msgCode);
        }
        #region 固定カメラ制御のメソッド
        public void ResetCameraFix(bool controlRight)
        {
            // CameraFix is detached while the checkbox is cleared, so no unfix confirmation
            // appears; then the camera and video controls show unfixed, the video with
            // controlRight.
            Control_UserControl_Rule.CameraFixEventHandler -= CameraFix;
            Control_UserControl_Rule.SetCheckBoxSpecifiedPresetChecked(false);
            Control_UserControl_Rule.CameraFixEventHandler += CameraFix;

            Control_UserControl_Camera.CameraFixed(false);
            Control_UserControl_Video.CameraFixed(false, controlRight);
        }
        #endregion


        public void ContextMenuOpenHandler( object sender, ContextMenuEventArgs e )
        {
            // While BaseLock or SetMainPanelEnable keep the menu hidden, marking the event handled
            // stops the context menu from opening.
            if ( Control_ContextMenu_Menu.Visibility != System.Windows.Visibility.Visible )
            {
                e.Handled = true;
            }
        }
    }
}
