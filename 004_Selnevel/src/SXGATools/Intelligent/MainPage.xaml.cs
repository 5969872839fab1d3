/*
 * Hosts the main page of the intelligent detection setting tool. It connects the rule, video and
 * camera user controls to each other and to the application's network managers, then drives two
 * asynchronous chains against the camera's admin settings. On load it opens a camera control
 * session. That completion starts the video stream, the camera information stream and the admin
 * connection, whose Get completions then read counts, presets, home and visible-area data, audio,
 * mail, upload and fifteen rule parameter sets, one request at a time, each handler issuing the
 * next Get. Saving runs a matching chain of Set calls that ends in Save. The shared flags
 * isReloaded, isSaved and isIntelligentSettingFirstLoaded tell the controls and BaseLock which
 * phase is running, and a one-slot copy buffer backs the context menu's copy and paste of area,
 * detection and action settings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Selnevel.SXGATools.Common.NetWork.AdminSet;
using Selnevel.SXGATools.Common.NetWork.ConnectionData;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using Selnevel.SXGATools.Common.NetWork.WVHttp.CameraInformation;
using Selnevel.SXGATools.Common.NetWork.WVHttp.ControlCamera;
using Selnevel.SXGATools.Common.NetWork.WVHttp.ControlRight;
using Selnevel.SXGATools.Common.NetWork.WVHttp.ExControl;
using Selnevel.SXGATools.Common.NetWork.WVHttp.VideoStream;
using Selnevel.SXGATools.Common.Tools;
using Selnevel.SXGATools.Common.NetWork.WVHttp.Pseudo;
using System.Collections.Generic;
using Selnevel.SXGATools.Common.NetWork.HttpProtocol;
using System.Net;
using ConnectionData = Selnevel.SXGATools.Common.NetWork.ConnectionData;
using ChangeSession = Selnevel.SXGATools.Common.NetWork.WVHttp.ChangeSession;
using ControlRight = Selnevel.SXGATools.Common.NetWork.WVHttp.ControlRight;
using ControlCamera = Selnevel.SXGATools.Common.NetWork.WVHttp.ControlCamera;

namespace Selnevel.SXGATools.Intelligent
{
    /// <summary>
    /// Main interface class.
    /// </summary>
    public partial class MainPage : Page
    {
        #region define

        #region Params

        /// <summary>Used to download the device model name.</summary>
        private const string MODEL_NAME_PARAM = "ra00";
        /// <summary>Used to download the firmware version.</summary>
        private const string FIRMWARE_VERSION_PARAM = "ra01";
        /// <summary>Used to download the number of presets.</summary>
        private const string PRESET_NUM_PARAM = "ra04";
        /// <summary>Used to download the number of cameras.</summary>
        private const string CAMERA_NUM_PARAM = "ra03";
        /// <summary>Used to download the preset data.</summary>
        private const string PRESET_DATA_PARAM = "ea00-{0},ea01-{0},ea02-{0},ea03-{0},ea04-{0},ea05-{0},ea06-{0},ea07-{0},ea09-{0},ea10-{0},ea12-{0},ea13-{0},ea14-{0},ea15-{0}";
        /// <summary>Used to download the home preset.</summary>
        private const string HOME_POSITION_PARAM = "db11-{0},db12-{0},db13-{0},db14-{0},db27-{0},db28-{0},db60-{0},db61-{0},db62-{0},db63-{0}";
        /// <summary>Used to download the visible area information.</summary>
        private const string VISIBLE_AREA_PARAM = "db20-{0},db21-{0},db22-{0},db23-{0},db24-{0},db25-{0},db26-{0}";
        /// <summary>Used to download the intelligent video detection setting.</summary>
        private const string INTELLIGENT_VOD_PARAM = "va00";
        /// <summary>Used to download the intelligent video detection preset setting.</summary>
        private const string INTELLIGENT_VOD_PRESET_PARAM = "vc00";
        /// <summary>Used to download the intelligent video operation setting.</summary>
        private const string INTELLIGENT_VOP_PARAM = "vi00-{0},vi01-{0},vi02-{0},vi03-{0},vi04-{0},vi05-{0},vi06-{0},vi10-{0},vi11-{0},vi12-{0},vi13-{0},vi14-{0},vi15-{0},vi16-{0},vi17-{0},vi18-{0},vi19-{0},vi20-{0},vi21-{0},vi22-{0},vi23-{0},vi32-{0},vj30-{0},vj31-{0},vj32-{0},vj40-{0},vj41-{0},vj42-{0},vj43-{0},vj90-{0},vj91-{0}";
        /// <summary>Multiple remainigs of dwell time between detections.</summary>
        private const string FOPFT_PARAM = "vi50-{0}";
        /// <summary>Used to download the audio file name setting.</summary>
        private const string AUDIO_FILE_PARAM = "hp10-{0}";
        /// <summary>Used to download the mail server setting parameter.</summary>
        private const string MAIL_SERVER_PARAM = "ic00-0";
        /// <summary>Used to dowonload the upload type setting parameter.</summary>
        private const string UPLOAD_PARAM = "ja03";

        #endregion

        /// <summary>Pseudo disabled</summary>
        private const int PSEUDO_DISABLED = 4;

        /// <summary>Model name of VBM40</summary>
        public const string VBM40_MODEL_NAME = "VB-M40";
        /// <summary>Old firmware version</summary>
        public const string OLD_FIRM_VERSION = "Ver. 1.0.0";

        #endregion

        #region Type declaration

        /// <summary>
        /// IsShowBlockDelegate type declaration
        /// </summary>
        /// <param name="showBlock">showBlock parameter</param>
        public delegate void IsShowBlockDelegate(bool showBlock);

        /// <summary>
        /// BlockTimerStartDelegate void() type declaration
        /// </summary>
        public delegate void BlockTimerStartDelegate();

        /// <summary>
        /// IndicationTimerStartDelegate void() type declaration
        /// </summary>
        public delegate void IndicationTimerStartDelegate();

        /// <summary>
        /// ChangeRatioRectDelegate type declaration
        /// </summary>
        /// <param name="ruleInfo">ruleInfo parameter</param>
        public delegate void ChangeRatioRectDelegate(RuleInfo ruleInfo);

        /// <summary>
        /// SendPreviewDelegate type declaration
        /// </summary>
        /// <param name="sendPreviewRule">sendPreviewRule</param>
        private delegate void SendPreviewDelegate(RuleInfo sendPreviewRule);

        /// <summary>
        /// ShowMessageDelegate type declaration
        /// </summary>
        /// <param name="message">messages</param>
        private delegate void ShowMessageDelegate(string message);

        #endregion

        #region Field declaration

        /// <summary>
        /// Indicating what to copy
        /// </summary>
        private enum CopyType
        {
            /// <summary>
            /// Non marks an empty copy buffer: SetEnableContextMenu disables all three paste items
            /// for it, and a paste click pastes nothing.
            /// </summary>
            Non = 0,
            /// <summary>
            /// AreaCopy pastes SettingToolInfo and the polygon data, then rebuilds the region shape
            /// on the video control.
            /// </summary>
            AreaCopy = 1,
            /// <summary>
            /// DetectCopy pastes only between rules of the same RuleType, and then only the
            /// threshold fields that type uses.
            /// </summary>
            DetectCopy = 2,
            /// <summary>
            /// ActionCopy pastes the event, mail, upload and audio settings, whatever the rule
            /// types are.
            /// </summary>
            ActionCopy = 3
        }
        // copy data
        private int copyFlg = 0;

        // contains copy rule data;
        private RuleInfo copyRuleInfo = new RuleInfo();

        /// <summary>Camera preset information list.</summary>
        private PresetInfo[] presetInfos;
        /// <summary>Camera home preset information list.</summary>
        private HomeInfo[] homeInfos;
        /// <summary>Camera visible area information list.</summary>
        private VisibleAreaInfo[] visibleAreaInfos;

        /// <summary>List of the rule numbers to be sent from the AdminServer.</summary>
        private List<int> sendRuleNum = new List<int>();

        /// <summary>List of audio file names.</summary>
        private string[] audioFileName = new string[3];
        /// <summary>Mail Server Configuration.</summary>
        private string mailServerInfo = string.Empty;
        /// <summary>Execute preset value.</summary>
        private int presetVOD = -2;
        /// <summary>The upload type setting value.</summary>
        private int uploadInfo;

        /// <summary>Rule information read from the camera.</summary>
        private List<RuleInfo> ruleInfos = new List<RuleInfo>();

        /// <summary>IntelligentVideoControl's IsShowBlock method delegate.</summary>
        public IsShowBlockDelegate IsShowBlock;

        /// <summary>IntelligentVideoControl's BlockTimerStart method delegate.</summary>
        public BlockTimerStartDelegate BlockTimerStart;

        /// <summary>IntelligentVideoControl's IndicationTimerStart method delegate.</summary>
        public IndicationTimerStartDelegate IndicationTimerStart;

        /// <summary>IntelligentVideoControl's ChangeRatioRect method delegate.</summary>
        public ChangeRatioRectDelegate ChangeRatioRect;

        /// <summary>Data read from the camera if true.</summary>
        private bool isReloaded;

        /// <summary>Setting is saved to the camera if true.</summary>
        private bool isSaved;

        /// <summary>It is true if this is the first load.</summary>
        private bool isFirstLoaded = true;
        /// <summary>Flag is true when the setting applet of intelligent is first load.</summary>
        private bool isIntelligentSettingFirstLoaded = true;

        /// <summary>Indication timer.</summary>
        public System.Threading.Timer indTimer;

        /// <summary>Block timer.</summary>
        public System.Threading.Timer blockTimer;

        /// <summary>Intended true if disposed.</summary>
        public bool isDisposed = false;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        public MainPage()
        {

            // InitializeComponent must run first, because the lines below reach into named child
            // controls that it creates.
            InitializeComponent();
            Selnevel.SXGATools.Common.Tools.TextFormattingModeSetup.SetTextFormattingMode(this);
            // Sets the context menu items from the current list selection and copy buffer; with
            // nothing selected, all seven items are disabled.
            SetEnableContextMenu();
            // Caps the rule name box at 64 characters; the UTF name box below gets the same limit.
            Control_UserControl_Rule.Control_TextBox_Name.MaxLength = 64;
            // UTFルール名最大文字数設定
            Control_UserControl_Rule.Control_TextBox_UtfName.MaxLength = 64;

        }

        /// <summary>
        /// JITRために、アセンブリをロードする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_UserControl_Main_Initialized(object sender, EventArgs e)
        {
            // Only runtimes below major version 4 take this path; on version 4 and later nothing
            // is loaded here.
            if (Selnevel.SXGATools.Common.Tools.CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                Selnevel.SXGATools.Common.Tools.LoadCRuntimeDLL.LoadDLL();
            }
        }
        #endregion

        #region Page event

        /// <summary>
        /// Page load event handler.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribe to the event
            this.Loaded -= this.Page_Loaded;

            // The handler has already unsubscribed itself above, so this flag is a second guard:
            // all wiring and the session open below run at most once per page instance.
            if (isFirstLoaded)
            {

                // Focusable must be true before Focus is called, since WPF does not move keyboard
                // focus to an element that is not focusable.
                this.Focusable = true;
                this.Focus();

                //It starts to GET SessionControl
                WVHttpManager wvHttpMan = ((App)Application.Current).WVHttpMan;
                // Both managers are read once from the App; their completion events are wired
                // below and routed back into this page and its three controls.
                AdminSetManager adminSetMan = ((App)Application.Current).AdminSetMan;

                isFirstLoaded = false;

                // Each control is handed the App's shared MsgBoxEx instance, so dialogs raised
                // from any control go through the same message box object.
                Control_UserControl_Camera.MsgBoxEx = ((App)Application.Current).MsgBoxEx;

                // Settings for the RegionControl
                Control_UserControl_Rule.DeleteRegion += new IntelligentRuleControl.DeleteRegionDelegate(Control_UserControl_Video.DeleteRegion);
                // Requests from the rule control, such as deleting or creating rectangle and
                // polygon regions, redrawing, key locks, colours and timers, are bound directly to
                // the video control's methods, so the rule control never needs a reference to it.
                Control_UserControl_Rule.CreateRectRegion += new IntelligentRuleControl.CreateRectRegionDelegate(Control_UserControl_Video.CreateRectRegion);
                Control_UserControl_Rule.CreatePoryRegion += new IntelligentRuleControl.CreatePoryRegionDelegate(Control_UserControl_Video.CreatePoryRegion);
                Control_UserControl_Rule.VideoReceiveParam += new IntelligentRuleControl.VideoReceiveParamDelegate(Control_UserControl_Video.VideoReceiveParam);
                Control_UserControl_Rule.DisableRegion += new IntelligentRuleControl.DisableRegionDelegate(Control_UserControl_Video.DisableRegion);
                Control_UserControl_Rule.UpdateCanvas += new IntelligentRuleControl.UpdateCanvasDelegate(Control_UserControl_Video.UpdateCanvas);
                Control_UserControl_Rule.ClearRegion += new IntelligentRuleControl.ClearRegionDelegate(Control_UserControl_Video.ClearRegion);
                Control_UserControl_Rule.EventHandlerManager += new IntelligentRuleControl.EventHandlerManagerDelegate(Control_UserControl_Video.EventHandlerManager);
                Control_UserControl_Rule.CameraFixed += new IntelligentRuleControl.CameraFixedDelegate(Control_UserControl_Video.CameraFixed);
                Control_UserControl_Rule.ScreenLockButtonChecked += new IntelligentRuleControl.ScreenLockButtonCheckedDelegate(Control_UserControl_Video.ScreenLockButtonChecked);
                Control_UserControl_Rule.KeyLockOnChecked += new IntelligentRuleControl.KeyLockOnCheckedOnCheckedDelegate(Control_UserControl_Video.KeyLockOnChecked);
                Control_UserControl_Rule.CtrlKeyOnChecked += new IntelligentRuleControl.CtrlKeyOnCheckedOnCheckedDelegate(Control_UserControl_Video.CtrlKeyOnChecked);
                Control_UserControl_Rule.SetRegionColor += new IntelligentRuleControl.SetRegionColorDelegate(Control_UserControl_Video.SetRegionColor);
                Control_UserControl_Rule.IndicationTimerStart += new IntelligentRuleControl.IndicationTimerStartDelegate(Control_UserControl_Video.IndicationTimerStart);
                Control_UserControl_Rule.IndicationTimerStop += new IntelligentRuleControl.IndicationTimerStopDelegate(Control_UserControl_Video.IndicationTimerStop);
                // The page keeps its own IndicationTimerStart, BlockTimerStart, ChangeRatioRect
                // and IsShowBlock delegates, bound to the same video control methods;
                // PasteContextMenu_Click calls them after an area paste.
                this.IndicationTimerStart += new MainPage.IndicationTimerStartDelegate(Control_UserControl_Video.IndicationTimerStart);
                Control_UserControl_Rule.BlockTimerStart += new IntelligentRuleControl.BlockTimerStartDelegate(Control_UserControl_Video.BlockTimerStart);
                this.BlockTimerStart += new MainPage.BlockTimerStartDelegate(Control_UserControl_Video.BlockTimerStart);
                this.ChangeRatioRect += new MainPage.ChangeRatioRectDelegate(Control_UserControl_Video.ChangeRatioRect);

                //Settings for the CameraControl
                Control_UserControl_Rule.SetCameraControlLock += new IntelligentRuleControl.SetCameraControlLockDelegate(Control_UserControl_Camera.SetEnableCameraControl);
                // CameraFixed is multicast: the video control's handler was added above and the
                // camera control's is added here, so one call from the rule control reaches both,
                // in that order.
                Control_UserControl_Rule.CameraFixed += new IntelligentRuleControl.CameraFixedDelegate(Control_UserControl_Camera.CameraFixed);

                // Settings for the RuleControl
                Control_UserControl_Rule.MsgBoxEx = ((App)Application.Current).MsgBoxEx;
                // These callbacks let the rule control switch the Read and Save buttons, open the
                // add-rule dialog, refresh the context menu, send a preview and query the page's
                // phase flags.
                Control_UserControl_Rule.SetMainPageControlEnable += new IntelligentRuleControl.SetMainPageControlEnableDelegate(SetEnableControl);
                Control_UserControl_Rule.SetMainPageAddRule += new IntelligentRuleControl.SetMainPageAddRuleDelegete(AddRule);
                Control_UserControl_Rule.SetEnableContextMenu += new IntelligentRuleControl.SetEnableContextMenuDelegate(SetEnableContextMenu);
                Control_UserControl_Rule.SendPreviewControl += new IntelligentRuleControl.SendPreviewControlDelegate(SendPreviewControl);
                Control_UserControl_Rule.IsReloaded += new IntelligentRuleControl.IsReloadedDelegate(IsReloaded);
                Control_UserControl_Rule.IsIntelligentSettingFirstLoaded += new IntelligentRuleControl.IsIntelligentSettingFirstLoadedDelegate(IsIntelligentSettingFirstLoaded);
                Control_UserControl_Rule.IsCamTypeFix += new IntelligentRuleControl.IsCamTypeFixDelegate(IsCamTypeFix);

                //Settings for the VideoControl
                Control_UserControl_Video.SendPreviewControl += new IntelligentVideoControl.SendPreviewControlDelegate(SendPreviewControl);
                // The video control can also lock the page through BaseLock and query the same
                // flags, so both controls see a single shared isReloaded, isSaved and first-load
                // state.
                Control_UserControl_Video.BaseLock += new IntelligentVideoControl.BaseLockDelegate(BaseLock);
                Control_UserControl_Video.ScreenResize += new IntelligentVideoControl.ScreenResizeDelegate(ScreenResize);
                // PresetPosMargin lets the video control ask whether the camera's current pan,
                // tilt and zoom are still close to the selected home preset.
                Control_UserControl_Video.PresetPosMargin += new IntelligentVideoControl.PresetPosMarginDelegate(PresetPosMargin);
                Control_UserControl_Video.IsReloaded += new IntelligentVideoControl.IsReloadedDelegate(IsReloaded);
                Control_UserControl_Video.IsIntelligentSettingFirstLoaded += new IntelligentVideoControl.IsIntelligentSettingFirstLoadedDelegate(IsIntelligentSettingFirstLoaded);
                Control_UserControl_Video.IsSaved += new IntelligentVideoControl.IsSavedDelegate(IsSaved);
                Control_UserControl_Video.IsCamTypeFix += new IntelligentVideoControl.IsCamTypeFixDelegate(IsCamTypeFix);

                // From here the rule and video controls are wired both ways: the video control
                // pulls parameters and the selected rule number from the rule control, and the
                // rule control pulls camera rule data from the video control.
                Control_UserControl_Rule.GetCameraRuleInfo += new IntelligentRuleControl.GetCameraRuleInfoDelegate(Control_UserControl_Video.GetCameraRuleInfo);
                Control_UserControl_Rule.RegionClearButtonCheck += new IntelligentRuleControl.RegionClearButtonCheckDelegate(Control_UserControl_Video.RegionClearButtonCheck);

                // Both the rule and the video control read IsControled from the camera control
                // through the same method.
                Control_UserControl_Rule.IsControled += new IntelligentRuleControl.IsControledDelegate(Control_UserControl_Camera.IsControled);
                Control_UserControl_Video.IsControled += new IntelligentVideoControl.IsControledDelegate(Control_UserControl_Camera.IsControled);
                Control_UserControl_Video.ControlButtonClearEnabled += new IntelligentVideoControl.ControlButtonClearEnabledDelegate(Control_UserControl_Rule.ControlButtonClearEnabled);
                Control_UserControl_Video.SetIsChangeRule += new IntelligentVideoControl.SetIsChangeRuleDelegate(Control_UserControl_Rule.SetIsChangeRule);
                Control_UserControl_Video.GetParamForPreview += new IntelligentVideoControl.GetParamForPreviewDelegate(Control_UserControl_Rule.GetParamForPreview);
                Control_UserControl_Video.GetParamListPreview += new IntelligentVideoControl.GetParamListPreviewDelegate(Control_UserControl_Rule.GetParamListPreview);
                Control_UserControl_Video.GetParamList += new IntelligentVideoControl.GetParamListDelegate(Control_UserControl_Rule.GetParamList);
                Control_UserControl_Video.GetSelectRuleNo += new IntelligentVideoControl.GetSelectRuleNoDelegate(Control_UserControl_Rule.GetSelectRuleNo);
                Control_UserControl_Video.RuleReceiveParam += new IntelligentVideoControl.RuleReceiveParamDelegate(Control_UserControl_Rule.RuleReceiveParam);
                Control_UserControl_Video.RuleReceiveParamList += new IntelligentVideoControl.RuleReceiveParamListDelegate(Control_UserControl_Rule.RuleReceiveParamList);
                Control_UserControl_Video.IsChangeRule += new IntelligentVideoControl.IsChangeRuleDelegate(Control_UserControl_Rule.IsChangeRule);
                Control_UserControl_Video.OpenAddRuleDialog += new IntelligentVideoControl.OpenAddRuleDialogDelegate(Control_UserControl_Rule.OpenAddRuleDialog);
                //for Show Block;
                Control_UserControl_Rule.IsShowBlock += new IntelligentRuleControl.IsShowBlockDelegate(Control_UserControl_Video.IsShowBlock);
                this.IsShowBlock += new MainPage.IsShowBlockDelegate(Control_UserControl_Video.IsShowBlock);
                Control_UserControl_Video.MsgBoxEx = ((App)Application.Current).MsgBoxEx;

                //Settings for the ControlControl
                Control_UserControl_Camera.ScreenLock += new IntelligentCameraControl.ScreenLockDelegate(Control_UserControl_Video.ScreenLockButtonClick);
                // The camera control also gets BaseLock, so any of the three controls can lock or
                // unlock the whole page.
                Control_UserControl_Camera.BaseLock += new IntelligentCameraControl.BaseLockDelegate(BaseLock);
                Control_UserControl_Camera.ControlComboBoxShowModeFocus += new IntelligentCameraControl.ControlComboBoxShowModeFocusDelegate(Control_UserControl_Video.ControlComboBoxShowModeFocus);
                Control_UserControl_Camera.ControlComboBoxShowObjectFocus += new IntelligentCameraControl.ControlComboBoxShowObjectFocusDelegate(Control_UserControl_Video.ControlComboBoxShowObjectFocus);
                Control_UserControl_Camera.ShowDialogSpecifiedPreset += new IntelligentCameraControl.ShowDialogSpecifiedPresetDelegate(Control_UserControl_Rule.ShowDialogSpecifiedPreset);
                Control_UserControl_Camera.SetCheckSpecifiedPresetCheckBox += new IntelligentCameraControl.SetCheckSpecifiedPresetCheckBoxDelegate(Control_UserControl_Rule.SetCheckSpecifiedPresetCheckBox);
                Control_UserControl_Camera.RuleIsFirstLoad += new IntelligentCameraControl.RuleIsFirstLoadDelegate(Control_UserControl_Rule.IsFirstLoad);
                Control_UserControl_Camera.SetEnableRuleControl += new IntelligentCameraControl.SetEnableRuleControlDelegate(Control_UserControl_Rule.SetEnableRuleControl);
                Control_UserControl_Camera.SetEnableSaveButton += new IntelligentCameraControl.SetEnableSaveButtonDelegate(Control_UserControl_Rule.SetEnableSaveButton);
                Control_UserControl_Camera.GetCameraRuleInfoToCreateRegion += new IntelligentCameraControl.GetCameraRuleInfoToCreateRegionDelegate(Control_UserControl_Rule.GetCameraRuleInfoToCreateRegion);
                Control_UserControl_Camera.SetEnableRefreshButton += new IntelligentCameraControl.SetEnableRefreshButtonDelegate(Control_UserControl_Video.SetEnableRefreshButton);
                Control_UserControl_Video.SetMainPageControlEnable += new IntelligentVideoControl.SetMainPageControlEnableDelegate(SetEnableControl);
                // Mouse wheel previews over the video area are handed to the camera control's
                // handler.
                Control_UserControl_Video.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(Control_UserControl_Camera.OnPreviewMouseWheel);
                Control_UserControl_Camera.ShowModePreviewMouseWheel += new IntelligentCameraControl.ShowModePreviewMouseWheelDelegate(Control_UserControl_Video.ShowModePreviewMouseWheel);
                Control_UserControl_Camera.ShowObjectPreviewMouseWheel += new IntelligentCameraControl.ShowObjectPreviewMouseWheelDelegate(Control_UserControl_Video.ShowObjectPreviewMouseWheel);
                Control_UserControl_Camera.ScreenResize += new IntelligentCameraControl.ScreenResizeDelegate(Control_UserControl_Video.VideoImgScreenResize);
                Control_UserControl_Camera.VideoImgSize += new IntelligentCameraControl.VideoImgSizeDelegate(Control_UserControl_Video.VideoImgSize);
                //Settings for the AdminSetting
                Control_UserControl_Rule.ChangeRatioRect += new IntelligentRuleControl.ChangeRatioRectDelegate(Control_UserControl_Video.ChangeRatioRect);
                Control_UserControl_Rule.SetCursor += new IntelligentRuleControl.SetCursorDelegate(Control_UserControl_Video.SetCursor);
                Control_UserControl_Rule.RegionSettingEventHandler += new IntelligentRuleControl.RegionSettingEventHandlerDelegate(Control_UserControl_Video.RegionSettingEventHandler);
                // CopyDataDelete lets the rule control empty the copy buffer when the copied rule
                // disappears from the list.
                Control_UserControl_Rule.CopyDataDelete += new IntelligentRuleControl.CopyDataDeleteDelegate(CopyDataDelete);


                //Settings for the AdminSet
                adminSetMan.OpenCompleted += new AdminSetManager.AdminTransactionCompletedDelegate(AdminSetOpenCompleted);
                // All four admin completions come back to this page; AdminGetCompleted and
                // AdminSetCompleted each issue the next request, so reads and writes move forward
                // one item group at a time.
                adminSetMan.GetCompleted += new AdminSetManager.AdminGetSetCompletedDelegate(AdminGetCompleted);
                adminSetMan.SetCompleted += new AdminSetManager.AdminGetSetCompletedDelegate(AdminSetCompleted);
                adminSetMan.SaveCompleted += new AdminSetManager.AdminTransactionCompletedDelegate(AdminSaveCompleted);

                //Settings for the WvHttpMan
                wvHttpMan.OpenCameraServerCompleted += new WVHttpManager.OpenCompletedDelegate(OpenCameraServerCompleted);
                // Failures of the control session, video stream, session change and camera
                // information stream all go to NetworkExcept, which always ends in
                // ShowMessageAndShutdown.
                wvHttpMan.ControlSessionExcept += new ExceptionDelegate(NetworkExcept);

                wvHttpMan.ReceiveVideoStreamImageCompleted += new ImageCompletedDelegate(Control_UserControl_Video.VideoImageCompleted);
                wvHttpMan.ReceiveVideoStreamExcept += new ExceptionDelegate(NetworkExcept);

                wvHttpMan.ChangeSessionCompleted += new ChangeSession.ChangeSessionCompletedDelegate(Control_UserControl_Camera.ChangeSessionCompleted);
                wvHttpMan.ChangeSessionExcept += new ExceptionDelegate(NetworkExcept);
                // Session changes run both ways: the camera control calls the manager's
                // ChangeSession, and the manager reports the result back to the camera control.
                Control_UserControl_Camera.ChangeSession += new IntelligentCameraControl.ChangeSessionDelegate(wvHttpMan.ChangeSession);

                // Three handlers share the camera information event; each control also has a pull
                // path through GetLastCameraInformationArray.
                wvHttpMan.GetCameraInformationStreamCompleted += Control_UserControl_Camera.CameraInformationCompleted;
                wvHttpMan.GetCameraInformationStreamCompleted += Control_UserControl_Rule.CameraInformationCompleted;
                wvHttpMan.GetCameraInformationStreamCompleted += Control_UserControl_Video.CameraInformationCompleted;
                wvHttpMan.GetCameraInformationStreamExcept += new ExceptionDelegate(NetworkExcept);
                Control_UserControl_Camera.GetLastCameraInformationArray += new IntelligentCameraControl.GetLastCameraInformationArrayDelegate(wvHttpMan.GetLastCameraInformationArray);
                Control_UserControl_Rule.GetLastCameraInformationArray += new IntelligentRuleControl.GetLastCameraInformationArrayDelegate(wvHttpMan.GetLastCameraInformationArray);
                Control_UserControl_Video.GetLastCameraInformationArray += new IntelligentVideoControl.GetLastCameraInformationArrayDelegate(wvHttpMan.GetLastCameraInformationArray);

                // Claim results go to the camera control; the first-load step in AdminGetCompleted
                // also calls ClaimCameraControlRight directly.
                wvHttpMan.ClaimCameraControlRightCompleted += new ControlRight.ClaimCompletedDelegate(Control_UserControl_Camera.ClaimControlRightCompleted);
                Control_UserControl_Camera.ClaimControlRight += new IntelligentCameraControl.ClaimCameraControlRightDelegate(wvHttpMan.ClaimCameraControlRight);
                Control_UserControl_Camera.YieldControlRight += new IntelligentCameraControl.YieldCameraControlRightDelegate(wvHttpMan.YieldCameraControlRight);

                wvHttpMan.ControlCameraCompleted += new ControlCamera.ControlCameraCompletedDelegate(Control_UserControl_Camera.ControlCameraCompleted);
                Control_UserControl_Camera.CtrlCamera += new IntelligentCameraControl.ControlCameraDelegate(wvHttpMan.ControlCamera);
                // The rule and video controls send camera commands through the same manager method
                // as the camera control.
                Control_UserControl_Rule.ControlCamera += new IntelligentRuleControl.ControlCameraDelegate(wvHttpMan.ControlCamera);
                Control_UserControl_Video.ControlCamera += new IntelligentVideoControl.ControlCameraDelegate(wvHttpMan.ControlCamera);

                // Pseudo responses go to PseudoCompleted, and pseudo exceptions go to
                // PseudoExcept, which ends in the same shutdown path.
                wvHttpMan.PseudoCompleted += new PseudoCompletedDelegate(PseudoCompleted);
                wvHttpMan.PseudoExcept += new ExceptionDelegate(PseudoExcept);

                // Opening the session starts the whole startup chain, because
                // OpenCameraServerCompleted runs when it finishes; the requested video size is 320
                // by 240.
                wvHttpMan.OpenCameraServer(new ControlSessionParameter()
                {
                    OpnType = ControlSessionParameter.OpenType.SynchronousResultAndEventStream,
                    VidType = new VideoType()
                    {
                        Width = 320,
                        Height = 240
                    }
                });
                // The page starts locked. Both isReloaded and isSaved are still false here, so
                // this call locks the camera control as well.
                BaseLock(false);
            }

        }

        #endregion

        #region Data synchronization control

        /// <summary>
        /// This event handler is called when the control session is opened.
        /// （End to create the control session.）
        ///
        /// This event-handler:
        /// - start relieve video-stream
        /// - start request infomation. (all of camera)
        /// - start to susbscribe admin-event.
        /// </summary>
        private void OpenCameraServerCompleted()
        {
            // Three starts follow the open, in this order: the video stream, camera information of
            // every type, and then the admin connection, whose OpenCompleted begins the settings
            // read.
            WVHttpManager wvHttpMan = ((App)Application.Current).WVHttpMan;
            wvHttpMan.StartReceiveVideoStream(new VideoStreamParameter());
            wvHttpMan.StartGetCameraInformation(null, CameraInformationType.All, -1);
            AdminSetManager adminSetMan = ((App)Application.Current).AdminSetMan;
            adminSetMan.Open();
        }

        /// <summary>
        /// Common Exception events
        /// </summary>
        /// <param name="exception">Exception</param>
        private void NetworkExcept(Exception exception)
        {
            // Error_Connection is the fallback; only a WebException can change it, and any other
            // exception is reported with it.
            IntelligentSettingToolMessageBox.MessageCode code = IntelligentSettingToolMessageBox.MessageCode.Error_Connection;

            if (exception is WebException)
            {
                // The HTTP status is read only when the exception carries an HttpWebResponse;
                // without one this block is skipped and only the Status switch below decides.
                if (((WebException)exception).Response is HttpWebResponse)
                {
                    switch (((HttpWebResponse)((WebException)exception).Response).StatusCode)
                    {
                        // Both authentication statuses map to the same camera authentication
                        // warning.
                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.ProxyAuthenticationRequired:
                            code = IntelligentSettingToolMessageBox.MessageCode.Warning_CameraAuthentication;
                            break;
                        case HttpStatusCode.Forbidden:
                            code = IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;
                        case HttpStatusCode.OK:
                            // A 200 reply can still carry an error in the message text. For
                            // example, a message beginning "Livescope-Status:408" yields the three
                            // characters "408" after the 17-character prefix, which maps to
                            // Warning_Conflict; other codes keep the value set earlier.
                            if (((WebException)exception).Message.StartsWith("Livescope-Status:"))
                            {
                                switch (((WebException)exception).Message.Substring("Livescope-Status:".Length, 3))
                                {
                                    case "408":
                                        code = IntelligentSettingToolMessageBox.MessageCode.Warning_Conflict;
                                        break;
                                    case "507":
                                        code = IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

                // This switch runs after the HTTP mapping and overrides it: a receive failure or a
                // timeout becomes Warning_UrgedRestart, whatever the status code gave.
                switch (((WebException)exception).Status)
                {
                    case WebExceptionStatus.ReceiveFailure:
                        code = IntelligentSettingToolMessageBox.MessageCode.Warning_UrgedRestart;
                        break;
                    // On a timeout, and also on a trust failure, the App's manager references are
                    // cleared before shutdown; a trust failure keeps whichever code was chosen
                    // above.
                    case WebExceptionStatus.Timeout:
                        code = IntelligentSettingToolMessageBox.MessageCode.Warning_UrgedRestart;
                        ((App)Application.Current).AdminSetMan = null;
                        ((App)Application.Current).WVHttpMan = null;
                        break;
                    case WebExceptionStatus.TrustFailure:
                        ((App)Application.Current).AdminSetMan = null;
                        ((App)Application.Current).WVHttpMan = null;
                        break;
                }
            }

            ((App)Application.Current).ShowMessageAndShutdown(code);
          }


        /// <summary>
        /// AdminSetOpenCompleted event method in AdminSetManager.
        /// Get the camera values if AdminSetManager opened successfully, otherwise close AdminSetManager.
        /// </summary>
        /// <param name="code">code result</param>
        private void AdminSetOpenCompleted(AdminSetManager.Code code)
        {
            AdminSetManager adminSetMan = ((App)Application.Current).AdminSetMan;

            // message is assigned only in the branches that shut down; messageItem carries
            // AdminSetManager.ConflictClientIp into the conflict prompt.
            IntelligentSettingToolMessageBox.MessageCode message;
            string messageItem = String.Empty;
            switch (code)
            {
                // On success the status bar shows the user type and name, the encryption icon is
                // set to 18 by 18, and the settings read chain starts.
                case AdminSetManager.Code.OK:
                    //set status bar info
                    if (adminSetMan.IsAuthenticated)
                    {
                        ((StatusBarItem)((App)Application.Current).MainWindow.Extentions["InfoUserTypeItem"]).Text = "Admin";
                        ((StatusBarItem)((App)Application.Current).MainWindow.Extentions["InfoUserItem"]).Text = Control_UserControl_Camera.UserName;
                    }
                    else
                    {
                        ((StatusBarItem)((App)Application.Current).MainWindow.Extentions["InfoUserTypeItem"]).Text = "Operator";
                        ((StatusBarItem)((App)Application.Current).MainWindow.Extentions["InfoUserItem"]).Text = "Unknown";
                    }
                    // && binds tighter than ?:, so the icon is shown only when both the window's
                    // HttpsMode and the camera control's IsHttps are true; the string round trip
                    // only compares the chosen label.
                    if ((((App)Application.Current).MainWindow.HttpsMode && this.Control_UserControl_Camera.IsHttps ? "HttpsOn" : "HttpsOff") == "HttpsOn")
                    {
                        ((Image)((App)Application.Current).MainWindow.Extentions["InfoConnectionStateEncryptionImage"]).Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ((Image)((App)Application.Current).MainWindow.Extentions["InfoConnectionStateEncryptionImage"]).Visibility = Visibility.Collapsed;
                    }
                    ((Image)((App)Application.Current).MainWindow.Extentions["InfoConnectionStateEncryptionImage"]).Width = 18;
                    ((Image)((App)Application.Current).MainWindow.Extentions["InfoConnectionStateEncryptionImage"]).Height = 18;

                    // Get the value to set automatically
                    if (Control_UserControl_Camera.CamType != ConnectionData.CameraType.VBS330)
                    {
                        // Cameras other than the VBS330 type start the chain with the preset
                        // count. The VBS330 type starts at the camera count, so presetInfos is
                        // never allocated on that path.
                        adminSetMan.Get(PRESET_NUM_PARAM.Split(','));
                    }
                    else
                    {
                        // VBS330
                        adminSetMan.Get(CAMERA_NUM_PARAM.Split(','));
                    }
                    break;
                // Another client holds the admin connection. Answering Yes closes this manager,
                // and AdminSetCloseCompleted reopens it; any other answer clears the manager and
                // shuts the application down.
                case AdminSetManager.Code.Conflict:
                    messageItem = AdminSetManager.ConflictClientIp;
                    if (IntelligentSettingToolMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx,
                        IntelligentSettingToolMessageBox.MessageCode.Information_AdminConflict, messageItem) == MessageBoxResult.Yes)
                    {
                        // The close handler is added only for this retry, and it removes itself
                        // when it runs.
                        adminSetMan.CloseCompleted += new AdminSetManager.AdminTransactionCompletedDelegate(AdminSetCloseCompleted);
                        adminSetMan.Close();

                    }
                    else
                    {
                        ((App)Application.Current).AdminSetMan = null;

                        ((App)Application.Current).ApplicationShutdown();
                    }
                    break;
                case AdminSetManager.Code.ConnectionTrouble:
                    // A connection trouble at open is reported as an authentication warning,
                    // whereas the Get path maps the same code to Error_Connection.
                    message = IntelligentSettingToolMessageBox.MessageCode.Warning_CameraAuthentication;
                    ((App)Application.Current).ShowMessageAndShutdown(message);
                    break;

                case AdminSetManager.Code.InsufficientPrivilege:
                    message = IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege;
                    ((App)Application.Current).ShowMessageAndShutdown(message);
                    break;

                // FormatError gets neither a message nor a shutdown here.
                case AdminSetManager.Code.FormatError:
                    break;

                // Any other code, including Timeout, ends with the connection error.
                default:
                    message = IntelligentSettingToolMessageBox.MessageCode.Error_Connection;
                    ((App)Application.Current).ShowMessageAndShutdown(message);
                    break;

            }

        }

        /// <summary>
        /// AdminSetCloseCompleted event method in AdminSetManager.
        /// Open AdminSetManager if AdminSetManager closed successfully, otherwise ShowMessageAndShutdown.
        /// </summary>
        /// <param name="code">code result</param>
        private void AdminSetCloseCompleted(AdminSetManager.Code code)
        {
            AdminSetManager adminSetMan = ((App)Application.Current).AdminSetMan;

            // Unsubscribing first means each conflict retry reacts to exactly one close; a second
            // conflict adds the handler again.
            adminSetMan.CloseCompleted -= this.AdminSetCloseCompleted;


            IntelligentSettingToolMessageBox.MessageCode message;

            switch (code)
            {
                case AdminSetManager.Code.OK:
                    // Reopening raises OpenCompleted again, so a successful reopen goes back
                    // through AdminSetOpenCompleted and either starts the read chain or asks again
                    // on another conflict.
                    adminSetMan.Open();
                    break;
                default:
                    message = IntelligentSettingToolMessageBox.MessageCode.Error_Connection;
                    ((App)Application.Current).ShowMessageAndShutdown(message);
                    break;

            }
        }

        /// <summary>
        /// AdminGetCompleted event-handler, which get values from adminserver when the values
        /// are loaded at start-up.
        /// </summary>
        /// <param name="code"> AdminServer Code</param>
        /// <param name="items">Get-items(The information name specified for the acquisition target)</param>
        /// <param name="values">AdminSet Values(One Value corresponds to one Item)</param>
        private void AdminGetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            AdminSetManager adminSetMan = ((App)Application.Current).AdminSetMan;

            //例外発生時
            try
            {
                // Any non-OK code skips the whole chain and goes straight to the error mapping in
                // the finally block.
                if (code == AdminSetManager.Code.OK)
                {
                    //プリセットと種類持ってくる
                    string Comm = string.Join(",", items);
                    // Each completion tells which step finished by joining the returned items with
                    // commas and comparing the result with the key string that the matching Get
                    // sent, so the chain depends on these two strings being identical.
                    if (Comm.CompareTo(PRESET_NUM_PARAM) == 0)
                    {
                        // The preset count sizes presetInfos, and the entries are filled later
                        // with one Get per preset. A count of 0 gives an empty array, and the
                        // chain then goes straight to the home position step.
                        this.presetInfos = new PresetInfo[int.Parse(values[0])];
                        adminSetMan.Get(CAMERA_NUM_PARAM.Split(','));
                    }
                    else if (Comm.CompareTo(CAMERA_NUM_PARAM) == 0)
                    {
                        // Only cameras other than the VBS330 type size the home and visible-area
                        // arrays, with one slot per camera from the camera count.
                        if (Control_UserControl_Camera.CamType != ConnectionData.CameraType.VBS330)
                        {
                            this.homeInfos = new HomeInfo[int.Parse(values[0])];
                            this.visibleAreaInfos = new VisibleAreaInfo[int.Parse(values[0])];
                        }
                        // Model name and firmware version are fetched in one Get and arrive as
                        // values[0] and values[1].
                        adminSetMan.Get((MODEL_NAME_PARAM + "," + FIRMWARE_VERSION_PARAM).Split(','));
                    }
                    else if (Comm.CompareTo(MODEL_NAME_PARAM + "," + FIRMWARE_VERSION_PARAM) == 0)
                    {
                        
                            // The static PseudoParameter.isSupportNewParam set here steers every
                            // later rule read and write. When it is false, FOPFT_PARAM is left
                            // out, so a rule read requests 31 keys instead of 32 and a write sends
                            // 29 values instead of 30. Both the model and the version must match
                            // exactly to turn it off.
                            if (values[0] == VBM40_MODEL_NAME && values[1] == OLD_FIRM_VERSION)
                            {
                                // Seting not supporting to VB-M40 of firmware version 1.0.0 
                                PseudoParameter.isSupportNewParam = false;
                            }
                            else
                            {
                                PseudoParameter.isSupportNewParam = true;
                            }
                            // VBS330
                        if (Control_UserControl_Camera.CamType != ConnectionData.CameraType.VBS330)
                        {
                            // With at least one preset, the chain reads preset 0 next; otherwise
                            // it goes straight to home position 0. The VBS330 branch skips
                            // presets, home positions and visible areas and continues at audio
                            // file 0.
                            if (this.presetInfos.Length > 0)
                                adminSetMan.Get(string.Format(PRESET_DATA_PARAM, 0).Split(','));
                            else
                                adminSetMan.Get(string.Format(HOME_POSITION_PARAM, 0).Split(','));
                        }
                        else
                        {
                            // VBS330
                            adminSetMan.Get(string.Format(AUDIO_FILE_PARAM, 0).Split(','));
                        }
                    }
                    else if (Comm.StartsWith(PRESET_DATA_PARAM.Substring(0, 5)))
                    {
                        // PRESET_DATA_PARAM.Substring(0, 5) is "ea00-", which every formatted
                        // preset request starts with; the loop then finds the index i of the
                        // request by rebuilding each key string and comparing.
                        for (int i = 0; i < this.presetInfos.Length; i++)
                        {
                            if (Comm.CompareTo(string.Format(PRESET_DATA_PARAM, i)) == 0)
                            {
                                // Example: with 3 presets, the reply for index 1 is parsed into
                                // presetInfos[1] and index 2 is requested; the reply for index 2
                                // is the last one, so home position 0 follows.
                                presetInfos[i] = PresetInfo.Parse(values);
                                if (i < this.presetInfos.Length - 1)
                                    adminSetMan.Get(string.Format(PRESET_DATA_PARAM, i + 1).Split(','));
                                else
                                    adminSetMan.Get(string.Format(HOME_POSITION_PARAM, 0).Split(','));
                            }
                        }
                    }
                    else if (Comm.StartsWith(HOME_POSITION_PARAM.Substring(0, 5)))
                    {

                        // Same per-index pattern as the presets, using the prefix "db11-"; after
                        // the last camera slot, the visible areas are read from index 0.
                        for (int i = 0; i < this.homeInfos.Length; i++)
                        {
                            if (Comm.CompareTo(string.Format(HOME_POSITION_PARAM, i)) == 0)
                            {
                                homeInfos[i] = HomeInfo.Parse(values);
                                if (i < this.homeInfos.Length - 1)
                                    adminSetMan.Get(string.Format(HOME_POSITION_PARAM, i + 1).Split(','));
                                else
                                    adminSetMan.Get(string.Format(VISIBLE_AREA_PARAM, 0).Split(','));
                            }
                        }
                    }
                    else if (Comm.StartsWith(VISIBLE_AREA_PARAM.Substring(0, 5)))
                    {
                        // The prefix "db20-" cannot match the home keys, which begin with "db11-";
                        // after the last slot, the audio file names follow.
                        for (int i = 0; i < this.visibleAreaInfos.Length; i++)
                        {
                            if (Comm.CompareTo(string.Format(VISIBLE_AREA_PARAM, i)) == 0)
                            {
                                this.visibleAreaInfos[i] = VisibleAreaInfo.Parse(values);
                                if (i < this.visibleAreaInfos.Length - 1)
                                    adminSetMan.Get(string.Format(VISIBLE_AREA_PARAM, i + 1).Split(','));
                                else
                                    adminSetMan.Get(string.Format(AUDIO_FILE_PARAM, 0).Split(','));
                            }
                        }
                    }
                    else if (Comm.StartsWith(AUDIO_FILE_PARAM.Substring(0, 5)))
                    {
                        // Exactly three audio names are read, indexes 0 to 2, matching the
                        // three-element audioFileName array; index 2 leads on to the mail server
                        // setting.
                        for (int i = 0; i < 3; i++)
                        {
                            if (Comm.CompareTo(string.Format(AUDIO_FILE_PARAM, i)) == 0)
                            {
                                audioFileName[i] = values[0];
                                if (i < 2)
                                    adminSetMan.Get(string.Format(AUDIO_FILE_PARAM, i + 1).Split(','));
                                else
                                    adminSetMan.Get(MAIL_SERVER_PARAM.Split(','));
                            }
                        }
                    }
                    else if (Comm.CompareTo(MAIL_SERVER_PARAM) == 0)
                    {
                        // Only the first returned value is kept for the mail setting, and the same
                        // holds for the upload setting below.
                        mailServerInfo = values[0];
                        // UPLOAD_PARAM has no placeholder, so string.Format returns it unchanged;
                        // the same holds for INTELLIGENT_VOD_PARAM in the next step.
                        adminSetMan.Get(string.Format(UPLOAD_PARAM, 0).Split(','));
                    }
                    else if (Comm.CompareTo(UPLOAD_PARAM) == 0)
                    {
                        // int.Parse throws on a non-numeric reply; the catch below turns that into
                        // NotInitialized, which the finally block reports as Error_LoadSettings.
                        uploadInfo = int.Parse(values[0]);
                        adminSetMan.Get(string.Format(INTELLIGENT_VOD_PARAM, 0).Split(','));
                    }
                    else if (Comm.CompareTo(INTELLIGENT_VOD_PARAM) == 0)
                    {
                        // Only kind 1 continues, and any other detection kind ends the tool with
                        // Warning_Intelligent. Cameras other than the VBS330 type read the preset
                        // setting first; the VBS330 type goes straight to rule 0 with FOPFT_PARAM
                        // appended.
                        int vodKind = int.Parse(values[0]);
                        if (vodKind == 1)
                        {
                            // Preset detection
                            if (Control_UserControl_Camera.CamType != ConnectionData.CameraType.VBS330)
                            {
                                adminSetMan.Get(INTELLIGENT_VOD_PRESET_PARAM.Split(','));
                            }
                            else
                            {
                                // VBS330
                                adminSetMan.Get(string.Format(INTELLIGENT_VOP_PARAM + "," + FOPFT_PARAM, 0).Split(','));
                            }
                        }
                        else
                        {
                            // Fixed shot detection
                            // Display MessageBox
                            ((App)Application.Current).ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Warning_Intelligent);
                        }

                    }
                    else if (Comm.CompareTo(INTELLIGENT_VOD_PRESET_PARAM) == 0)
                    {
                        // presetVOD replaces its initial -2 here. The rule reads that follow
                        // request 32 keys (31 plus FOPFT_PARAM) when new parameters are supported,
                        // and 31 otherwise.
                        presetVOD = int.Parse(values[0]);
                        if (PseudoParameter.isSupportNewParam)
                        {
                            adminSetMan.Get(string.Format(INTELLIGENT_VOP_PARAM + "," + FOPFT_PARAM, 0).Split(','));
                        }
                        else
                        {
                            adminSetMan.Get(string.Format(INTELLIGENT_VOP_PARAM, 0).Split(','));
                        }
                    }
                    else if (Comm.StartsWith(INTELLIGENT_VOP_PARAM.Substring(0, 5)))
                    {
                        // Rules are read as indexes 0 to 14, fifteen in all. The key string
                        // checked must have the same form as the one requested, with or without
                        // FOPFT_PARAM depending on isSupportNewParam.
                        for (int i = 0; i < 15; i++)
                        {
                            int chk = 0;
                            if (PseudoParameter.isSupportNewParam)
                            {
                                chk = Comm.CompareTo(string.Format(INTELLIGENT_VOP_PARAM + "," + FOPFT_PARAM, i));
                            }
                            else
                            {
                                chk = Comm.CompareTo(string.Format(INTELLIGENT_VOP_PARAM, i));
                            }
                            if (chk == 0)
                            {
                                // RuleInfo.Parse receives i + 1, so rule numbers are 1-based while
                                // parameter indexes are 0-based; for example, the reply to
                                // "vi00-4,..." becomes rule 5.
                                RuleInfo ruleinfo = RuleInfo.Parse(i + 1, values);

                                // Rules are appended in read order, so ruleInfos[j] holds rule j +
                                // 1 as long as the list was emptied before the chain began, which
                                // Control_Button_Read_Click does.
                                ruleInfos.Add(ruleinfo);
                                // Indexes below 14 request the next rule; index 14 ends the read
                                // chain and hands the collected data to the rule control.
                                if (i < 14)
                                {
                                    if (PseudoParameter.isSupportNewParam)
                                    {
                                        adminSetMan.Get(string.Format(INTELLIGENT_VOP_PARAM + "," + FOPFT_PARAM, i + 1).Split(','));
                                    }
                                    else
                                    {
                                        adminSetMan.Get(string.Format(INTELLIGENT_VOP_PARAM, i + 1).Split(','));
                                    }
                                }
                                else
                                {
                                    // initiate IntelligentSettingapp
                                    if (isIntelligentSettingFirstLoaded)
                                    {
                                        if (homeInfos != null || presetInfos != null || visibleAreaInfos != null)
                                        {
                                            Control_UserControl_Rule.SetPresetList(this.presetInfos, this.homeInfos[0], this.visibleAreaInfos[0]);
                                        }
                                        // On the first load, presets, dependent audio, mail and
                                        // upload settings and the preset setting reach the rule
                                        // control before the rule list does.
                                        Control_UserControl_Rule.SetDependenceInfo(this.audioFileName, this.mailServerInfo, this.uploadInfo);
                                        Control_UserControl_Rule.SetPreset(this.presetVOD);

                                        // The preview starts on the first rule whose RuleType is
                                        // not zero; if all fifteen are zero, PreviewRuleNo keeps
                                        // its current value.
                                        for (int j = 0; j < ruleInfos.Count; j++)
                                        {
                                            if (ruleInfos[j].RuleType != 0)
                                            {
                                                Control_UserControl_Rule.PreviewRuleNo = ruleInfos[j].RuleNo;
                                                break;
                                            }
                                        }

                                        Control_UserControl_Rule.SetRuleInfoList(ruleInfos);
                                        // Once the rule list is set, control right is claimed and
                                        // a camera command with RMeta set to 1 is sent.
                                        WVHttpManager wvHttpMan = ((App)Application.Current).WVHttpMan;
                                        wvHttpMan.ClaimCameraControlRight();

                                        ControlCameraParameter cameraParam = new ControlCameraParameter();

                                        cameraParam.RMeta = 1;
                                        wvHttpMan.ControlCamera(cameraParam);
                                        // Clearing the flag means later completions of the read
                                        // chain take only the reload branch below.
                                        isIntelligentSettingFirstLoaded = false;
                                    }
                                    // If this is the data read from the admin server
                                    if (isReloaded)
                                    {
                                        // isReloaded is set only by Control_Button_Read_Click, so
                                        // this branch runs at the end of a Read and not at
                                        // startup; ReadyReload runs before any data is pushed back
                                        // into the rule control.
                                        Control_UserControl_Rule.ReadyReload();
                                        // If the preset is cleared.
                                        if (presetInfos != null)
                                        {
                                            // preset position does not displayed to VB-1
                                            if (presetInfos.Length == 0)
                                            {
                                                // An empty preset array becomes null here, so the
                                                // rule control receives null instead of an empty
                                                // list.
                                                presetInfos = null;

                                            }
                                        }
                                        if (homeInfos != null || presetInfos != null || visibleAreaInfos != null)
                                        {
                                            Control_UserControl_Rule.SetPresetList(this.presetInfos, this.homeInfos[0], this.visibleAreaInfos[0]);
                                        }
                                        Control_UserControl_Rule.SetDependenceInfo(this.audioFileName, this.mailServerInfo, this.uploadInfo);
                                        Control_UserControl_Rule.SetPreset(this.presetVOD);

                                        // GetCameraRuleInfoToCreateRegion and
                                        // ShowDialogSpecifiedPreset run after SetRuleInfoList, so
                                        // they work on the newly read rules.
                                        Control_UserControl_Rule.SetRuleInfoList(ruleInfos);
                                        Control_UserControl_Rule.GetCameraRuleInfoToCreateRegion();
                                        Control_UserControl_Rule.ShowDialogSpecifiedPreset();
                                        // BaseLock(true) runs while isReloaded is still true,
                                        // which has no effect because BaseLock ignores the flags
                                        // when enabling. Clearing the flag afterwards returns
                                        // BaseLock to its normal locking.
                                        BaseLock(true);
                                        //Detecting end of read/setting
                                        isReloaded = false;
                                        Control_UserControl_Rule.SetEnableRuleControl();
                                        Control_UserControl_Rule.SetEnableSaveButton();
                                        // Region creation behind
                                        if (Control_UserControl_Rule.ruleInfoForPreview != null && Control_UserControl_Rule.ruleInfoForPreview.Region == null
                                        && Control_UserControl_Rule.ruleInfoForPreview.SettingToolInfo % 2 == 1)
                                        {
                                            // A polygon region is rebuilt only when the preview
                                            // rule has no Region yet and its SettingToolInfo is
                                            // odd.
                                            Control_UserControl_Video.CreatePoryRegion();
                                        }
                                    }

                                }
                            }

                        }
                    }

                }
            }
            catch
            {
                // Any exception, such as a parse failure or an index past the end of values, is
                // turned into NotInitialized, so the finally block reports Error_LoadSettings.
                code = AdminSetManager.Code.NotInitialized;
            }
            finally
            {
                // This runs both for a non-OK incoming code and for a caught exception; OK lets
                // the chain continue through the Get just issued.
                if (code != AdminSetManager.Code.OK)
                {
                    IntelligentSettingToolMessageBox.MessageCode message = IntelligentSettingToolMessageBox.MessageCode.None;
                    switch (code)
                    {
                        // NotOpen, NotRightSet, Timeout and ConnectionTrouble share
                        // Error_Connection; FormatError and every other code, NotInitialized
                        // included, get Error_LoadSettings.
                        case AdminSetManager.Code.NotOpen:
                        case AdminSetManager.Code.NotRightSet:
                        case AdminSetManager.Code.Timeout:
                        case AdminSetManager.Code.ConnectionTrouble:
                            message = IntelligentSettingToolMessageBox.MessageCode.Error_Connection;
                            break;

                        case AdminSetManager.Code.InsufficientPrivilege:
                            message = IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;
                        case AdminSetManager.Code.FormatError:
                        default:
                            message = IntelligentSettingToolMessageBox.MessageCode.Error_LoadSettings;
                            break;
                    }

                    // FormatError shuts down without showing the message chosen above.
                    if (code == AdminSetManager.Code.FormatError)
                    {
                        // When establishing a connection to another device
                        ((App)Application.Current).ApplicationShutdown();
                    }
                    else
                    {
                        ((App)Application.Current).ShowMessageAndShutdown(message);
                    }
                }
            }
        }

        /// <summary>
        /// AdminSetCompleted event method in AdminSetManager.
        /// On success send other RuleInfo.
        /// Otherwise ShowMessageAndShutdown.
        /// </summary>
        /// <param name="code">code result</param>
        /// <param name="items">item</param>
        /// <param name="values">value result</param>
        private void AdminSetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            AdminSetManager adminSetMan = ((App)Application.Current).AdminSetMan;


            // Error codes end the tool: Conflict also clears the App's manager,
            // InsufficientPrivilege has its own warning, FormatError is ignored, and any other
            // code reports Error_Connection.
            if (code == AdminSetManager.Code.OK)
            {

                // Set completions carry the keys that were written; the joined string tells
                // whether the preset setting or a particular rule was just stored.
                string Comm = string.Join(",", items);
                int index = INTELLIGENT_VOP_PARAM.IndexOf("vi20");
                // Removing 18 characters at "vi20" cuts "vi20-{0},vi21-{0},", which is two
                // 9-character entries, so the write list has 29 keys instead of the 31 that are
                // read. With FOPFT_PARAM appended it has 30, which matches the 29- and 30-element
                // value arrays below.
                string sendSetStr = INTELLIGENT_VOP_PARAM.Remove(index, 18);
                if (PseudoParameter.isSupportNewParam)
                {
                    sendSetStr = sendSetStr + "," + FOPFT_PARAM;
                }

                // When a save started with the preset setting, its completion starts the first
                // rule write, or saves at once if no rules are queued.
                if (Comm.CompareTo(INTELLIGENT_VOD_PRESET_PARAM) == 0)
                {
                    if (sendRuleNum.Count > 0)
                    {
                        string[] Val = new string[1];
                        if (PseudoParameter.isSupportNewParam)
                        {
                            Val = new string[30];
                        }
                        else
                        {
                            Val = new string[29];
                        }
                        // Send Value
                        SetSendValues(ref Val, Control_UserControl_Rule.RuleInfoListPreview[sendRuleNum[0] - 1]);

                        // Rule numbers are 1-based: RuleNo 3 picks RuleInfoListPreview[2] and
                        // writes keys formatted with index 2.
                        adminSetMan.Set(string.Format(sendSetStr, sendRuleNum[0] - 1).Split(','), Val);
                    }
                    else
                    {
                        adminSetMan.Save();
                    }
                }
                else if (Comm.StartsWith(INTELLIGENT_VOP_PARAM.Substring(0, 5)))
                {
                    // The completed key string is compared with each queued rule. On a match, the
                    // next queued rule is written; after the last one, Save is called and the
                    // queue is emptied.
                    for (int i = 0; i < sendRuleNum.Count; i++)
                    {
                        if (Comm.CompareTo(string.Format(sendSetStr, sendRuleNum[i] - 1)) == 0)
                        {
                            if (i < sendRuleNum.Count - 1)
                            {
                                string[] Val = new string[1];
                                if (PseudoParameter.isSupportNewParam)
                                {
                                    Val = new string[30];
                                }
                                else
                                {
                                    Val = new string[29];
                                }
                                // Send Value
                                SetSendValues(ref Val, Control_UserControl_Rule.RuleInfoListPreview[sendRuleNum[i + 1] - 1]);
                                adminSetMan.Set(string.Format(sendSetStr, sendRuleNum[i + 1] - 1).Split(','), Val);
                            }
                            else
                            {
                                // Save is issued before the queue is cleared; AdminSaveCompleted
                                // then unlocks the page.
                                adminSetMan.Save();
                                sendRuleNum.Clear();
                            }
                        }
                    }
                }
            }
            else if (code == AdminSetManager.Code.Conflict)
            {
                ((App)Application.Current).AdminSetMan = null;
                ((App)Application.Current).ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Warning_Conflict);
            }
            else if (code == AdminSetManager.Code.InsufficientPrivilege)
            {
                ((App)Application.Current).ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege);
            }
            else if (code != AdminSetManager.Code.FormatError)
            {
                ((App)Application.Current).ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Error_Connection);
            }

        }

        /// <summary>
        /// AdminSaveCompleted event method in AdminSetManager.
        /// Open AdminSetManager if AdminSetManager closed successfully, otherwise ShowMessageAndShutdown.
        /// </summary>
        /// <param name="code">code vaule</param>
        private void AdminSaveCompleted(AdminSetManager.Code code)
        {
            switch (code)
            {

                // On success the rule control is told first; the page then unlocks and isSaved
                // drops, ending the save phase that Control_Button_Save_Click began.
                case AdminSetManager.Code.OK:
                    Control_UserControl_Rule.SaveCompleted();
                    BaseLock(true);
                    isSaved = false;
                    break;

                // A save conflict clears the App's manager before the shutdown message.
                case AdminSetManager.Code.Conflict:
                    ((App)Application.Current).AdminSetMan = null;
                    ((App)Application.Current).ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Warning_Conflict);
                    break;

                case AdminSetManager.Code.InsufficientPrivilege:
                    ((App)Application.Current).ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Warning_InsifficientPrivilege);
                    break;

                default:
                    ((App)Application.Current).ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Error_Connection);
                    break;
            }
        }
        /// <summary>
        /// Call back function for pseudo event
        /// </summary>
        /// <param name="responseValue"></param>
        public void PseudoCompleted(string responseValue)
        {
            // Success is judged only by whether the response text contains "100" anywhere; a
            // response without it ends the tool with Error_Connection.
            if (!responseValue.Contains("100"))
            {
                ((App)Application.Current).ShowMessageAndShutdown(IntelligentSettingToolMessageBox.MessageCode.Error_Connection);
            }
        }

        /// <summary>
        /// Exception handling  for pseudo event
        /// </summary>
        /// <param name="exception"></param>
        private void PseudoExcept(Exception exception)
        {
            // The empty string never contains "100", so every pseudo exception ends in the
            // connection error shutdown.
            PseudoCompleted(string.Empty);
        }

        #endregion

        #region Main control optional methods.

        /// <summary>
        /// Add new rule.
        /// </summary>
        private void AddRule()
        {
            // Grid_Filter is shown together with the dialog, and CloseAddDialog collapses both.
            Grid_Filter.Visibility = Visibility.Visible;
            Control_UserControl_AddRuleDialog.Visibility = Visibility.Visible;
            Control_UserControl_AddRuleDialog.InitDialog(Control_UserControl_Rule.RuleInfoListPreview);
            // The three dialog handlers are added each time the dialog opens and removed in
            // CloseAddDialog; they must stay paired, because a repeated open without removal would
            // make one dialog event call AddRuleList more than once.
            Control_UserControl_AddRuleDialog.SetRuleControlAddRuleList += new AddRuleDialogControl.SetRuleControlAddRuleListDelegete(Control_UserControl_Rule.AddRuleList);
            Control_UserControl_AddRuleDialog.CancelBtnClick += new AddRuleDialogControl.CancelBtnClickDelegete(Control_UserControl_Rule.CancelRuleList);
            Control_UserControl_AddRuleDialog.CloseAddDialog += new AddRuleDialogControl.CloseAddDialogDelegete(CloseAddDialog);
            // The page stays locked while the dialog is open; CloseAddDialog unlocks it with
            // BaseLock(true).
            BaseLock(false);
        }

        /// <summary>
        /// Close the rule add dialog.
        /// </summary>
        private void CloseAddDialog()
        {
            Grid_Filter.Visibility = Visibility.Collapsed;
            Control_UserControl_AddRuleDialog.Visibility = Visibility.Collapsed;
            // Removing with new delegate instances works because delegates compare equal by target
            // and method.
            Control_UserControl_AddRuleDialog.SetRuleControlAddRuleList -= new AddRuleDialogControl.SetRuleControlAddRuleListDelegete(Control_UserControl_Rule.AddRuleList);
            Control_UserControl_AddRuleDialog.CancelBtnClick -= new AddRuleDialogControl.CancelBtnClickDelegete(Control_UserControl_Rule.CancelRuleList);
            Control_UserControl_AddRuleDialog.CloseAddDialog -= new AddRuleDialogControl.CloseAddDialogDelegete(CloseAddDialog);
            BaseLock(true);
        }




        /// <summary>
        /// Controls to read / save.
        /// </summary>
        /// <param name="isEnable">Availability.</param>
        public void BaseLock(bool isEnable)
        {

            if (isEnable || (!isReloaded && !isSaved)) // To prevent the situation that the control by the pan is enable when Detecting end of read/setting
            {
                // While a read or save is running, a lock request leaves the camera control as it
                // is; an unlock always reaches it.
                Control_UserControl_Camera.CameraBaseLock(isEnable);
            }

            Control_UserControl_Video.VideoBaseLock(isEnable);

            // The rule control also receives the camera type with each lock change.
            Control_UserControl_Rule.RuleBaseLock(isEnable, Control_UserControl_Camera.CamType);

            // Unlocking shows the context menu and re-evaluates the rule control but leaves the
            // Read and Save buttons untouched; only locking turns those buttons off.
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

        /// <summary>
        /// Adjust the screen size.
        /// </summary>
        /// <param name="videoWidth">Video width.</param>
        /// <param name="videoHeight">Video height.</param>
        public void ScreenResize(double videoWidth, double videoHeight)
        {


            // "en" is the fallback if reading the UI culture throws.
            string twoLetterISOLanguageName = "en";
            try
            {
                twoLetterISOLanguageName = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
            catch
            {
            }
            // Aspect ratio 4:3
            if (videoWidth == 640 && videoHeight == 480)
            {
                // Japanese display
                if (twoLetterISOLanguageName == "ja")
                {
                    // Only exactly 640 by 480 selects the larger border; the Japanese layout is 24
                    // pixels shorter (748 against 772).
                    this.Control_Border_Video.Width = 740;
                    this.Control_Border_Video.Height = 748;
                }
                else
                {
                    this.Control_Border_Video.Width = 740;
                    this.Control_Border_Video.Height = 772;
                }

            }
            // 16:9
            else
            {
                // Every other size, not only 16:9, takes this narrower 420-wide border; the
                // Japanese layout is 31 pixels shorter (641 against 672).
                if (twoLetterISOLanguageName == "ja")
                {
                    this.Control_Border_Video.Width = 420;
                    this.Control_Border_Video.Height = 641;
                }
                else
                {
                    this.Control_Border_Video.Width = 420;
                    this.Control_Border_Video.Height = 672;
                }

            }
        }

        /// <summary>
        /// Control functions Read / Save button.
        /// </summary>
        /// <param name="isReadEnable">Read button Availability.</param>
        /// <param name="isSaveEnable">Save button Availability.</param>
        private void SetEnableControl(bool isReadEnable, bool isSaveEnable)
        {
            // A pending empty-name or empty-region flag in the rule control forces Save off,
            // whatever isSaveEnable says; Read still follows isReadEnable.
            if (Control_UserControl_Rule.nameNullChk || Control_UserControl_Rule.regionNullChk)
            {
                Control_Button_Read.IsEnabled = isReadEnable;
                Control_Button_Save.IsEnabled = false;
            }
            else
            {
                // Set the propagation of connection status of the camera does not change the control 
                // Save Button
                Control_Button_Read.IsEnabled = isReadEnable;
                Control_Button_Save.IsEnabled = isSaveEnable;
            }
            ((App)Application.Current).IsSavedSetting = !Control_Button_Save.IsEnabled;

            // Both flags are one-shot: every call clears them, so they affect only the next button
            // update after being set.
            Control_UserControl_Rule.nameNullChk = false;
            Control_UserControl_Rule.regionNullChk = false;
        }

        /// <summary>
        /// Processing when you click the read button.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void Control_Button_Read_Click(object sender, RoutedEventArgs e)
        {
            // A non-zero DiffRuleList result asks for confirmation unless one of the null flags is
            // set; 1 selects the unregistered-add message, 2 the unregistered-edit message, and
            // any other non-zero value keeps None.
            int flag = Control_UserControl_Rule.DiffRuleList();
            // Check the contents of the rule and display a message
            if (flag != 0 && !Control_UserControl_Rule.nameNullChk && !Control_UserControl_Rule.regionNullChk)
            {
                IntelligentSettingToolMessageBox.MessageCode code = IntelligentSettingToolMessageBox.MessageCode.None;
                if (flag == 1)
                {
                    code = IntelligentSettingToolMessageBox.MessageCode.Information_NotRegist_Add;
                }
                if (flag == 2)
                {
                    code = IntelligentSettingToolMessageBox.MessageCode.Information_NotRegist_Edit;
                }
                if (IntelligentSettingToolMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx,
                    code) == MessageBoxResult.No)
                {
                    // Declining keeps the current edits and still clears the one-shot null flags.
                    Control_UserControl_Rule.nameNullChk = false;
                    Control_UserControl_Rule.regionNullChk = false;
                    return;
                }
            }
            Control_UserControl_Rule.nameNullChk = false;
            Control_UserControl_Rule.regionNullChk = false;
            // The previewed rule is remembered by number so the reload can restore it; with no
            // preview rule, rule 1 is used.
            if (Control_UserControl_Rule.RuleInfoPreview != null)
            {
                Control_UserControl_Rule.PreviewRuleNo = Control_UserControl_Rule.RuleInfoPreview.RuleNo;
            }
            else
            {
                Control_UserControl_Rule.PreviewRuleNo = 1;
            }
            // A fresh list is needed because the read chain appends each rule it reads; reusing
            // the old list would give 30 entries after a second read.
            ruleInfos = new List<RuleInfo>();

            AdminSetManager adminSetMan = ((App)Application.Current).AdminSetMan;

            // VBS330
            if (Control_UserControl_Camera.CamType != ConnectionData.CameraType.VBS330)
            {
                adminSetMan.Get(PRESET_NUM_PARAM.Split(','));
            }
            else
            {
                adminSetMan.Get(CAMERA_NUM_PARAM.Split(','));
            }
            // isReloaded sends the end of the read chain to the reload branch in
            // AdminGetCompleted, which clears it again.
            isReloaded = true;

            // Because isReloaded is already true, this lock leaves the camera control as it is.
            BaseLock(false);
            // Region editing events are switched off for the duration of the read.
            Control_UserControl_Video.RegionSettingEventHandler(false);
        }

        /// <summary>
        /// Handling of the save button.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void Control_Button_Save_Click(object sender, RoutedEventArgs e)
        {
            // Save settings in the camera.
            isSaved = true;
            // isSaved is set before validation, so when validation passes, the BaseLock(false)
            // below leaves the camera control alone; on failure the flag is cleared again.
            string errorTips = string.Empty;
            // And the release of the control if the values are incorrect.
            if (Control_UserControl_Rule.RuleInfoListPreview != null && !Control_UserControl_Rule.IsInputValueOK(out errorTips))
            {
                // Invalid input stops the save before anything is sent, and errorTips fills in the
                // message.
                IntelligentSettingToolMessageBox.ShowMessage(Control_UserControl_Rule.MsgBoxEx,
                    IntelligentSettingToolMessageBox.MessageCode.Warning_ApplySettingsWithInvalidSettings, errorTips);
                Control_UserControl_Rule.SetEnableRuleControl();
                isSaved = false;
                return;
            }

            BaseLock(false);
            AdminSetManager adminSetMan = ((App)Application.Current).AdminSetMan;

            // All fifteen rules are queued by RuleNo, so RuleInfoListPreview must hold fifteen
            // entries; AdminSetCompleted walks this queue.
            for (int i = 0; i < 15; i++)
            {
                sendRuleNum.Add(Control_UserControl_Rule.RuleInfoListPreview[i].RuleNo);
            }

            // On cameras other than the VBS330 type, a changed preset setting is written first,
            // and its completion in AdminSetCompleted starts the rule writes; otherwise the first
            // rule is written directly.
            if (Control_UserControl_Rule.PresetProtocol != Control_UserControl_Rule.SelectedPreset
                && Control_UserControl_Camera.CamType != ConnectionData.CameraType.VBS330)
            {
                string[] Val = new string[1];
                Val[0] = Control_UserControl_Rule.SelectedPreset.ToString();
                adminSetMan.Set(INTELLIGENT_VOD_PRESET_PARAM.Split(','), Val);

            }
            else if (sendRuleNum.Count > 0)
            {
                string[] Val = new string[1];
                if (PseudoParameter.isSupportNewParam)
                {
                    Val = new string[30];
                }
                else
                {
                    Val = new string[29];
                }
                // Send Value
                SetSendValues(ref Val, Control_UserControl_Rule.RuleInfoListPreview[sendRuleNum[0] - 1]);
                // Builds the same 29- or 30-key write list as AdminSetCompleted. Both must stay
                // identical, because completions are matched by rebuilding this string.
                int index = INTELLIGENT_VOP_PARAM.IndexOf("vi20");
                string sendSetStr = INTELLIGENT_VOP_PARAM.Remove(index, 18);
                if (PseudoParameter.isSupportNewParam)
                {
                    sendSetStr = sendSetStr + "," + FOPFT_PARAM;
                }
                adminSetMan.Set(string.Format(sendSetStr, sendRuleNum[0] - 1).Split(','), Val);
            }
            // Set after the first Set call has been issued, whichever branch ran.
            Control_UserControl_Rule.IsLostPresetFlg = true;
        }
        #endregion

        #region Detection preview

        /// <summary>
        /// Send preview.
        /// </summary>
        public void SendPreviewControl()
        {
            // Dispatcher.Invoke runs SendPreviewToCamera on the page's UI thread and blocks the
            // caller until it finishes, so this can be called from any thread; the preview rule is
            // read on the calling thread when the argument is evaluated.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new SendPreviewDelegate(SendPreviewToCamera), Control_UserControl_Rule.RuleInfoPreview);
        }

        /// <summary>
        /// Display preview.
        /// </summary>
        /// <param name="previewRule">Rule to send</param>
        public void SendPreviewToCamera(RuleInfo previewRule)
        {

            // A null preview rule turns the camera preview off instead.
            if (previewRule != null)
            {
                string[] values;
                // The array length must match what SetSendValues writes: 30 slots when new
                // parameters are supported, 29 otherwise.
                if (PseudoParameter.isSupportNewParam)
                {
                    values = new string[30];
                }
                else
                {
                    values = new string[29];
                }
                SetSendValues(ref values, previewRule);
                PseudoParameter param = new PseudoParameter(values);
                WVHttpManager wvHttpMan = ((App)Application.Current).WVHttpMan;
                wvHttpMan.PseudoControl(param);
            }
            else
            {
                StopPreviewToCamera();
            }
        }

        /// <summary>
        /// for detection preview stop
        /// </summary>
        public void StopPreviewToCamera()
        {
            // An empty RuleInfo supplies the values, and PseMode is switched to PsedoOFF after
            // construction.
            RuleInfo previewRule = new RuleInfo();
            string[] values;
            if (PseudoParameter.isSupportNewParam)
            {
                values = new string[30];
            }
            else
            {
                values = new string[29];
            }
            SetSendValues(ref values, previewRule);
            PseudoParameter param = new PseudoParameter(values);
            param.PseMode = PseudoParameter.PseudoMode.PsedoOFF;
            WVHttpManager wvHttpMan = ((App)Application.Current).WVHttpMan;
            wvHttpMan.PseudoControl(param);
        }

        /// <summary>
        /// Send Value to the intelligent detection CGI pseudo.
        /// </summary>
        /// <param name="values">Parameter value</param>
        /// <param name="ruleInfo">Parameter</param>
        private void SetSendValues(ref string[] values, RuleInfo ruleInfo)
        {

            //アクティブ設定
            values[0] = ruleInfo.IsActive ? "1" : "0";
            // Slots 0 to 6 hold the active flag, both names, type, colour, SettingToolInfo and
            // priority; slots 7 to 18 hold six min and max pairs, from region coverage through
            // overlap size.
            values[1] = ruleInfo.Name;
            values[2] = ruleInfo.UTFName;
            values[3] = ruleInfo.RuleType.ToString();
            values[4] = ruleInfo.RuleColor.ToString();
            values[5] = ruleInfo.SettingToolInfo.ToString();
            values[6] = ruleInfo.Priority.ToString();
            values[7] = ruleInfo.RegionCoveredMin.ToString();
            values[8] = ruleInfo.RegionCoveredMax.ToString();
            values[9] = ruleInfo.ObjectCoveredMin.ToString();
            values[10] = ruleInfo.ObjectCoveredMax.ToString();
            values[11] = ruleInfo.SizeMin.ToString();
            values[12] = ruleInfo.SizeMax.ToString();
            values[13] = ruleInfo.AgeMin.ToString();
            values[14] = ruleInfo.AgeMax.ToString();
            values[15] = ruleInfo.HitcountRatioMin.ToString();
            values[16] = ruleInfo.HitcountRatioMax.ToString();
            values[17] = ruleInfo.OverRapSizeMin.ToString();
            values[18] = ruleInfo.OverRapSizeMax.ToString();
            // Slot 19 is the polygon, null when there is no PolyXy. Otherwise each value is
            // followed by ":" at even indexes and "," at odd indexes, with nothing after the last,
            // so {10, 20, 30, 40} gives "10:20,30:40"; values[19] starts as null, which string
            // concatenation treats as empty.
            if (ruleInfo.PolyXy == null)
            {
                values[19] = null;
            }
            else
            {
                for (int i = 0; i < ruleInfo.PolyXy.Length; i++)
                {
                    if (i == ruleInfo.PolyXy.Length - 1)
                    {
                        values[19] = values[19] + ruleInfo.PolyXy.GetValue(i);
                    }
//Y coordinate odd number, x coordinates even
                    else if (i % 2 == 0)
                    {
                        values[19] = values[19] + ruleInfo.PolyXy.GetValue(i) + ":";
                    }
                    else
                    {
                        values[19] = values[19] + ruleInfo.PolyXy.GetValue(i) + ",";
                    }
                }
            }
            // 動作1
            values[20] = ruleInfo.IsOnEventAction ? "1" : "0";
            // 動作2
            values[21] = ruleInfo.IsOffEventAction ? "1" : "0";
            // 動作3
            values[22] = ruleInfo.IsContinuousMotionAction ? "1" : "0";
            // オーディオ連動(検知開始)
            values[23] = ruleInfo.IsOnEventAudio ? "1" : "0";
            // オーディオ連動(検知終了)
            values[24] = ruleInfo.IsOffEventAudio ? "1" : "0";
            // 音声ファイル
            // VB-S31D
            // If Trigger is OFF or no trigger is selected, send voice file as vp22-0
            if (ruleInfo.AudioNo == 1)
            {
                // Audio number 1 is sent as "0" when neither audio trigger is on; any other
                // AudioNo, and number 1 with a trigger on, is sent as it is.
                if (!ruleInfo.IsOnEventAudio && !ruleInfo.IsOffEventAudio)
                {
                    values[25] = "0";
                }
                else
                {
                    values[25] = ruleInfo.AudioNo.ToString();
                }
            }
            else
            {
                // VBS330
                // Voice file is displayed
                values[25] = ruleInfo.AudioNo.ToString();
            }
            // 音量
            values[26] = ruleInfo.AudioVolume.ToString();
            // メール転送
            values[27] = ruleInfo.IsMailAction ? "1" : "0";
            // アップロード
            values[28] = ruleInfo.IsUploadAction ? "1" : "0";
            // 移動検知再度動体検知回避時間用残り時間
            if (PseudoParameter.isSupportNewParam)
            {
                // Slot 29 exists only in the 30-element array used when new parameters are
                // supported.
                values[29] = ruleInfo.Fopft.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Each copy handler records which part to paste later and then snapshots the current
        /// preview rule through CopyContextMenu.
        /// </summary>
        private void AreaCopyContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // set copy flag
            copyFlg = (int)CopyType.AreaCopy;

            CopyContextMenu();
        }
        /// <summary>
        /// A detection copy can later be pasted only onto a rule of the same RuleType.
        /// </summary>
        private void DetectedCopyContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // set copy flag
            copyFlg = (int)CopyType.DetectCopy;

            CopyContextMenu();
        }
        /// <summary>
        /// An action copy later pastes the event, mail, upload and audio fields.
        /// </summary>
        private void ActionCopyContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // set copy flag
            copyFlg = (int)CopyType.ActionCopy;

            CopyContextMenu();
        }
        /// <summary>
        /// Clone gives the buffer its own RuleInfo object, so later assignments to the preview
        /// rule's fields do not change what gets pasted; the menu is then re-evaluated to enable
        /// the matching paste item.
        /// </summary>
        private void CopyContextMenu()
        {

            // Set copy Rule infomation
            copyRuleInfo = (RuleInfo)(Control_UserControl_Rule.RuleInfoPreview.Clone());

            // copy menu item or paste menu item change visibility
            SetEnableContextMenu();

        }

        /// <summary>
        /// Copied to delete data
        /// </summary>
        public void CopyDataDelete()
        {
            // The buffer is kept while any list item still has the copied RuleNo. When none does,
            // it is reset to Non with a fresh RuleInfo and the menu is re-evaluated; a copied rule
            // of type Reset is never checked.
            int sameRuleNoCount = 0;

            if (copyRuleInfo.RuleType != (int)IntelligentRuleControl.RuleType.Reset)
            {
                for (int i = 0; i < Control_UserControl_Rule.Control_ListView_Rule.Items.Count; i++)
                {
                    if (copyRuleInfo.RuleNo == ((ListViewData)Control_UserControl_Rule.Control_ListView_Rule.Items[i]).No)
                    {
                        sameRuleNoCount++;
                        break;
                    }
                }
                if (sameRuleNoCount == 0)
                {
                    copyFlg = (int)CopyType.Non;
                    copyRuleInfo = new RuleInfo();
                    SetEnableContextMenu();

                }
            }
        }
        /// <summary>
        /// paste right click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PasteContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is pasted without a selected list item. The selected item's 1-based No picks
            // the RuleInfoListPreview slot that each case writes at the end.
            ListViewData selectedListView = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;

            if (selectedListView == null)
            {
                return;
            }

            // Pasting after copy
            switch (copyFlg)
            {
                // paste area
                case (int)CopyType.AreaCopy:
                    // Let the user control redraw the region
                    // rise blockControlVisible event
                    if (IsShowBlock != null)
                    {
                        // The block display is hidden while the region is rebuilt and shown again
                        // at the end of this case.
                        IsShowBlock(false);
                    }

                    // settingToolInfo will overwrite because it does not carry when cloned
                    Control_UserControl_Rule.RuleInfoPreview.SettingToolInfo = copyRuleInfo.SettingToolInfo;

                    //Copy polys
                    Control_UserControl_Rule.RuleInfoPreview.PolyLengths = copyRuleInfo.PolyLengths;
                    // The source's polygon data is first copied onto the preview, so the clone
                    // below starts from it.
                    Control_UserControl_Rule.RuleInfoPreview.PolyFills = copyRuleInfo.PolyFills;
                    Control_UserControl_Rule.RuleInfoPreview.PolyXy = copyRuleInfo.PolyXy;

                    RuleInfo desRuleInfo = new RuleInfo();
                    desRuleInfo = (RuleInfo)Control_UserControl_Rule.RuleInfoPreview.Clone();
                    int settingToolInfo = desRuleInfo.SettingToolInfo;
                    Shape shape = null;

                    string polyFills = desRuleInfo.PolyFills;
                    string polyLengths = desRuleInfo.PolyLengths;
                    byte[] tmpPolyXYs = new byte[desRuleInfo.PolyXy.Count()];
                    tmpPolyXYs = desRuleInfo.PolyXy;

                    // CreatePolyXYToShape builds from the copy source and receives
                    // SettingToolInfo, the shape and the polygon data by ref; whatever it leaves
                    // in them is written into the new preview rule below.
                    Control_UserControl_Video.CreatePolyXYToShape(copyRuleInfo, ref settingToolInfo, ref shape, ref tmpPolyXYs, ref polyFills, ref polyLengths);
                    // The preview is replaced by the clone rather than updated in place, and the
                    // clone is then stored into the list slot of the selected item.
                    Control_UserControl_Rule.RuleInfoPreview = desRuleInfo;
                    Control_UserControl_Rule.RuleInfoPreview.SettingToolInfo = settingToolInfo;
                    Control_UserControl_Rule.RuleInfoPreview.Region = shape;

                    Control_UserControl_Rule.RuleInfoPreview.PolyXy = tmpPolyXYs;
                    Control_UserControl_Rule.RuleInfoPreview.PolyLengths = polyLengths;
                    Control_UserControl_Rule.RuleInfoPreview.PolyFills = polyFills;

                    Control_UserControl_Rule.RuleInfoListPreview[selectedListView.No - 1] = Control_UserControl_Rule.RuleInfoPreview;

                    // The video control receives the new rule, the region is disabled and the
                    // canvas redrawn, and only then are the parameter tabs refreshed.
                    Control_UserControl_Video.VideoReceiveParam(Control_UserControl_Rule.RuleInfoPreview);
                    Control_UserControl_Video.DisableRegion();
                    Control_UserControl_Video.UpdateCanvas();
                    Control_UserControl_Rule.SetParamTabControl(Control_UserControl_Rule.RuleInfoPreview);
                    // An even SettingToolInfo turns region setting events off; event handling is
                    // switched back on in either case.
                    if (Control_UserControl_Rule.RuleInfoPreview.SettingToolInfo % 2 == 0)
                    {
                        Control_UserControl_Video.RegionSettingEventHandler(false);
                    }
                    Control_UserControl_Video.EventHandlerManager(true);
                    this.SetEnableContextMenu();
                    // The pasted area is sent to the camera as a preview at once; the block, ratio
                    // rectangle and indication timer delegates wired in Page_Loaded then run if
                    // set.
                    SendPreviewControl();
                    if (IsShowBlock != null)
                    {
                        IsShowBlock(true);
                    }
                    if (BlockTimerStart != null)
                    {
                        BlockTimerStart();
                    }
                    // The rule is marked unchanged after the paste; the Save button is still
                    // driven by DiffRuleList at the end of this method.
                    Control_UserControl_Rule.SetIsChangeRule(false);
                    if (ChangeRatioRect != null)
                    {
                        ChangeRatioRect(Control_UserControl_Rule.RuleInfoPreview);
                    }
                    if (this.IndicationTimerStart != null)
                    {
                        this.IndicationTimerStart();
                    }
                    break;

                // paste detection condition
                case (int)CopyType.DetectCopy:
                    // Paste only the same rule type
                    // Set the copy source different within the same type parameters.
                    if (copyRuleInfo.RuleType != Control_UserControl_Rule.RuleInfoPreview.RuleType)
                    {
                        // A type mismatch only warns, naming the copied rule's number, and pastes
                        // nothing.
                        IntelligentSettingToolMessageBox.ShowMessage(Control_UserControl_Rule.MsgBoxEx,
                            IntelligentSettingToolMessageBox.MessageCode.Warning_Copy, copyRuleInfo.RuleNo.ToString());
                        break;
                    }
                    else
                    {

                        // Each type copies only the thresholds it uses: Invasion takes
                        // OverRapSizeMin, Appearance takes OverRapSizeMin and AgeMin,
                        // Disappearance takes AgeMin and MoveDetect takes RegionCoveredMin; other
                        // types copy nothing but are still stored back.
                        switch (copyRuleInfo.RuleType)
                        {
                            case (int)IntelligentRuleControl.RuleType.Invasion: Control_UserControl_Rule.RuleInfoPreview.OverRapSizeMin = copyRuleInfo.OverRapSizeMin; break;
                            case (int)IntelligentRuleControl.RuleType.Appearance: Control_UserControl_Rule.RuleInfoPreview.OverRapSizeMin = copyRuleInfo.OverRapSizeMin; Control_UserControl_Rule.RuleInfoPreview.AgeMin = copyRuleInfo.AgeMin; break;
                            case (int)IntelligentRuleControl.RuleType.Disappearance: Control_UserControl_Rule.RuleInfoPreview.AgeMin = copyRuleInfo.AgeMin; break;
                            case (int)IntelligentRuleControl.RuleType.MoveDetect: Control_UserControl_Rule.RuleInfoPreview.RegionCoveredMin = copyRuleInfo.RegionCoveredMin; break;
                            default:
                                break;
                        }
                        Control_UserControl_Rule.SetParamTabControl(Control_UserControl_Rule.RuleInfoPreview);
                        Control_UserControl_Rule.RuleInfoListPreview[selectedListView.No - 1] = Control_UserControl_Rule.RuleInfoPreview;
                    }
                    break;

                // paste action
                case (int)CopyType.ActionCopy:
                    // Nine action fields are copied; Fopft and the target rule's name, type and
                    // region stay as they were.
                    Control_UserControl_Rule.RuleInfoPreview.IsOnEventAction = copyRuleInfo.IsOnEventAction;
                    Control_UserControl_Rule.RuleInfoPreview.IsOffEventAction = copyRuleInfo.IsOffEventAction;
                    Control_UserControl_Rule.RuleInfoPreview.IsContinuousMotionAction = copyRuleInfo.IsContinuousMotionAction;
                    Control_UserControl_Rule.RuleInfoPreview.IsMailAction = copyRuleInfo.IsMailAction;
                    Control_UserControl_Rule.RuleInfoPreview.IsUploadAction = copyRuleInfo.IsUploadAction;
                    Control_UserControl_Rule.RuleInfoPreview.IsOnEventAudio = copyRuleInfo.IsOnEventAudio;
                    Control_UserControl_Rule.RuleInfoPreview.IsOffEventAudio = copyRuleInfo.IsOffEventAudio;
                    Control_UserControl_Rule.RuleInfoPreview.AudioNo = copyRuleInfo.AudioNo;
                    Control_UserControl_Rule.RuleInfoPreview.AudioVolume = copyRuleInfo.AudioVolume;
                    Control_UserControl_Rule.SetParamTabControl(Control_UserControl_Rule.RuleInfoPreview);
                    // Action and audio enabling are recomputed because the copied flags can change
                    // which of those controls apply.
                    Control_UserControl_Rule.SetEnableActionSetting();
                    Control_UserControl_Rule.SetEnableAudioSetting();
                    Control_UserControl_Rule.RuleInfoListPreview[selectedListView.No - 1] = Control_UserControl_Rule.RuleInfoPreview;
                    break;

                // no copy
                case (int)CopyType.Non:
                    break;

            }
            bool flag = false;

            // After any paste, including none, Save is enabled only if DiffRuleList reports a
            // difference and Read stays enabled; SetEnableControl can still force Save off through
            // its null flags.
            if (Control_UserControl_Rule.DiffRuleList() != 0)
            {
                flag = true;
            }

            this.SetEnableControl(true, flag);
        }


        /// <summary>
        /// Clear the area.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        public void AreaClearContextMenu_Click(object sender, RoutedEventArgs e)
        {
            ListViewData selectedListView = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;
            if (selectedListView == null)
            {
                return;
            }

            // Area clear applies only to rules with an odd SettingToolInfo; RegionClear is called
            // with null sender and arguments as a plain method.
            if (Control_UserControl_Rule.ruleInfoForPreview.SettingToolInfo % 2 == 1)
            {
                Control_UserControl_Rule.RegionClear(null, null);
            }
        }

        /// <summary>
        /// Associating the right button menu
        /// </summary>
        private void SetEnableContextMenu()
        {
            // With no selection, all seven items are disabled and nothing else is checked.
            ListViewData selectedListView = (ListViewData)Control_UserControl_Rule.Control_ListView_Rule.SelectedItem;

            if (selectedListView == null)
            {
                Control_MenuItem_AreaCopy.IsEnabled = false;
                Control_MenuItem_DetectedCopy.IsEnabled = false;
                Control_MenuItem_ActionCopy.IsEnabled = false;
                Control_MenuItem_AreaPaste.IsEnabled = false;
                Control_MenuItem_DetectedPaste.IsEnabled = false;
                Control_MenuItem_ActionPaste.IsEnabled = false;
                Control_MenuItem_AreaClear.IsEnabled = false;
                return;
            }

            // Area information copy if there is
            if (Control_UserControl_Rule.RuleInfoPreview.Region != null)
            {
                // Copying an area needs an existing Region; clearing it also needs an odd
                // SettingToolInfo.
                Control_MenuItem_AreaCopy.IsEnabled = true;
                if (Control_UserControl_Rule.RuleInfoPreview.SettingToolInfo % 2 == 1)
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

            //Detected information copy, the operation can be copied
            Control_MenuItem_DetectedCopy.IsEnabled = true;
            // Detection and action copy are always available once a rule is selected.
            Control_MenuItem_ActionCopy.IsEnabled = true;

            // Paste can not be performed in the deactivated area
            if (!Control_UserControl_Rule.ruleInfoForPreview.IsActive)
            {
                // An inactive ruleInfoForPreview disables all three paste items and area clear,
                // even when the buffer holds data.
                Control_MenuItem_AreaPaste.IsEnabled = false;
                Control_MenuItem_DetectedPaste.IsEnabled = false;
                Control_MenuItem_ActionPaste.IsEnabled = false;
                Control_MenuItem_AreaClear.IsEnabled = false;
                return;
            }

            // Control paste by clipboard contents
            switch (copyFlg)
            {
                case (int)CopyType.AreaCopy:
                    // An area paste is offered unless new parameters are supported and the target
                    // rule is MoveDetect; each buffer kind enables only its own paste item.
                    if (PseudoParameter.isSupportNewParam && Control_UserControl_Rule.RuleInfoPreview.RuleType == (int)IntelligentRuleControl.RuleType.MoveDetect)
                    {
                        Control_MenuItem_AreaPaste.IsEnabled = false;
                    }
                    else
                    {
                        Control_MenuItem_AreaPaste.IsEnabled = true;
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

                // no copy
                case (int)CopyType.Non:
                // Non and any unknown copyFlg value disable every paste item.
                default:
                    Control_MenuItem_AreaPaste.IsEnabled = false;
                    Control_MenuItem_DetectedPaste.IsEnabled = false;
                    Control_MenuItem_ActionPaste.IsEnabled = false;
                    break;

            }

        }

        /// <summary>
        /// setting pre-controlled
        /// </summary>
        /// <param name="isVisible"></param>
        public void SetControlablePT(Boolean isVisible)
        {
            // If the control is prohibited
            if (!isVisible)
            {
                // Only false has an effect; true leaves the rule control as it is.
                Control_UserControl_Rule.RuleControlGuiControl();
            }
        }

        /// <summary>
        /// The message display that was driving in another thread
        /// </summary>
        /// <param name="message">Messages.</param>
        private void ShowMessage(string message)
        {
            // A new MessageBoxEx is created on each call and shown modeless, unlike the App's
            // shared MsgBoxEx used elsewhere.
            Selnevel.SXGATools.Common.Tools.MessageBoxEx anotherThreadMsg = new Selnevel.SXGATools.Common.Tools.MessageBoxEx();
            anotherThreadMsg.ShowModeless(message, MessageBoxButton.OK, MessageBoxImage.None);
        }

        /// <summary>
        /// Processing when you press the key.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        public void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Key presses are forwarded unchanged to the video control, and OnKeyUp does the same
            // for key releases.
            Control_UserControl_Video.VideoOnKeyDown(sender, e);
        }

        /// <summary>
        /// Processing when you release the key.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        public void OnKeyUp(object sender, KeyEventArgs e)
        {
            Control_UserControl_Video.VideoOnKeyUp(sender, e);
        }

        /// <summary>
        /// IsReloaded method
        /// </summary>
        /// <returns>If true, data was read from the camera.</returns>
        public bool IsReloaded()
        {
            // The rule and video controls read this through the IsReloaded delegates wired in
            // Page_Loaded.
            return isReloaded;
        }

        /// <summary>
        /// IsIntelligentSettingFirstLoaded method.
        /// </summary>
        /// <returns>True for the initial load of the setting applet of intelligent.</returns>
        public bool IsIntelligentSettingFirstLoaded()
        {
            // Stays true until the read chain finishes its first-load step in AdminGetCompleted.
            return isIntelligentSettingFirstLoaded;
        }

        /// <summary>
        /// IsSaved method
        /// </summary>
        /// <returns>If true, setting is saved to the camera.</returns>
        public bool IsSaved()
        {
            // True from a Save click until AdminSaveCompleted reports OK or validation fails.
            return isSaved;
        }

        /// <summary>
        /// PresetPosMargin method
        /// </summary>
        /// <returns>Match or not</returns>
        public Boolean PresetPosMargin()
        {
            // Returns true, meaning no mismatch, whenever no usable preset is selected: a negative
            // index, a missing list, an index past the end, or a null entry or PresetParameter.
            int index = Control_UserControl_Rule.Control_ComboBox_HomePreset.SelectedIndex;

            if (index < 0 || Control_UserControl_Rule.PresetList == null
                || Control_UserControl_Rule.PresetList.Length <= index || Control_UserControl_Rule.PresetList[index] == null
                || Control_UserControl_Rule.PresetList[index].PresetParameter == null)
            {
                return true;
            }

            CameraPresetParameter selctecPreset = Control_UserControl_Rule.PresetList[index];
            // If within the range
            int zoomMargin = Control_UserControl_Camera.zoomSts / 32;
            int zoomMin = (Control_UserControl_Camera.zoomSts - zoomMargin);
            int zoomMax = (Control_UserControl_Camera.zoomSts + zoomMargin);
            int nowZoom = Convert.ToInt32(selctecPreset.PresetParameter.Zoom);
            if (nowZoom < zoomMin || zoomMax < nowZoom)
            {
                return false;
            }

            // Use when pan-tilt is wide angle of view
            if (zoomMargin < 100)
            {
                // Pan and tilt use the same margin but never less than 100: with zoomSts 640 the
                // zoom window is 620 to 660, while pan and tilt may each differ by up to 100.
                zoomMargin = 100;
            }
            int panMin = (Control_UserControl_Camera.panSts - zoomMargin);
            int panMax = (Control_UserControl_Camera.panSts + zoomMargin);
            int nowPan = Convert.ToInt32(selctecPreset.PresetParameter.Pan);
            if (nowPan < panMin || panMax < nowPan)
            {
                return false;
            }

            int tiltMin = (Control_UserControl_Camera.tiltSts - zoomMargin);
            int tiltMax = (Control_UserControl_Camera.tiltSts + zoomMargin);
            int nowTilt = Convert.ToInt32(selctecPreset.PresetParameter.Tilt);
            if (nowTilt < tiltMin || tiltMax < nowTilt)
            {
                return false;
            }
            // All three axes must fall inside their windows; the first axis outside its window
            // returns false.
            return true;
        }

        /// <summary>
        /// IsCamTypeFix method
        /// </summary>
        /// <returns>True if camera type is fixed</returns>
        public Boolean IsCamTypeFix()
        {
            // Only the VBS330 type counts as fixed here.
            if (Control_UserControl_Camera.CamType == ConnectionData.CameraType.VBS330)
            {
                return true;
            }
            return false;
        }

    }
}
