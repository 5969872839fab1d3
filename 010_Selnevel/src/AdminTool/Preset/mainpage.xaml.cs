/*
 * Runs the preset administration page: it connects to the camera server, opens the admin settings
 * connection, loads preset, home-position, visible-area and tour settings, then starts the video
 * and enables the screen. Almost every step is started from the completion handler of the step
 * before it, through events on the shared App managers (WVHttpMan, AdminSetMan, VideoImageMan).
 * The order is OpenCameraServer, then AdminSetMan.Open, then a chain of Get requests, then camera
 * information, then ChangeSession, then video and the whole or panorama image. Edits go out as Set
 * followed by Save, and the cached arrays are updated from the replies. Errors become a message
 * and often drop the App managers; a new login builds new managers and runs the Loaded wiring
 * again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common.Tools;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.AdminTool.Preset.Tools;

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// MainPage.xaml の相互作用ロジック
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>プリセットMAX数の取得パラメタ</summary>
        private const String PRESET_NUM_PARAM = "ra04";
        /// <summary>カメラポジション数の取得パラメタ</summary>
        private const String CAMERA_NUM_PARAM = "ra03";
        /// <summary>PT表示可能エリアの取得パラメタ</summary>
        private const String VISIBLE_AREA_PARAM = "db20-{0},db21-{0},db22-{0},db23-{0},db24-{0},db25-{0},db26-{0}";
        /// <summary>プリセット情報取得パラメタ (PTZ)</summary>
        private const String PRESET_INFO_PTZ_PARAM = "ea00-{0},ea01-{0},ea02-{0},ea03-{0},ea04-{0},ea05-{0},ea06-{0},ea16-{0},ea12-{0},ea13-{0},ea14-{0},ea15-{0},ea07-{0},ea09-{0},ea10-{0},ea17-{0},ea18-{0}";
        /// <summary>プリセット情報取得パラメタ (PT)</summary>
        private const String PRESET_INFO_PT_PARAM = "ea00-{0},ea01-{0},ea02-{0},ea03-{0},ea04-{0},ea05-{0},ea06-{0},ea16-{0},ea12-{0},ea13-{0},ea14-{0},ea15-{0},ea07-{0},ea17-{0},ea18-{0}";
        /// <summary>プリセット情報取得パラメタ (FIX)</summary>
        private const String PRESET_INFO_FIX_PARAM = "ea00-{0},ea01-{0},ea02-{0},ea03-{0},ea04-{0},ea05-{0},ea06-{0}";
        /// <summary>ホーム情報取得パラメタ (PTZ)</summary>
        private const String HOME_POSITION_PTZ_PARAM = "db11-{0},db12-{0},db13-{0},db64-{0},db60-{0},db61-{0},db62-{0},db63-{0},db14-{0},db27-{0},db28-{0},db68-{0},db67-{0}";
        /// <summary>ホーム情報取得パラメタ (PT)</summary>
        private const String HOME_POSITION_PT_PARAM = "db11-{0},db12-{0},db13-{0},db64-{0},db60-{0},db61-{0},db62-{0},db63-{0},db14-{0},db68-{0},db67-{0}";
        /// <summary>ホーム情報取得パラメタ (FIX)</summary>
        private const String HOME_POSITION_FIX_PARAM = "db11-{0},db12-{0},db13-{0}";
        /// <summary>プリセットツアー情報取得パラメタ</summary>
        private const String PRESET_TOUR_PARAM = "ec10,ec11,ec12-{0},ec13-{0},ec14-{0},ec15-{0},ec16-{0}";
        /// <summary>Registryのキー（RenderingMode）</summary>
        private const string REGISTRY_KEY_RENDERINGMODE = "RenderingMode";

        #region util
            /// <summary>
            /// prest inforpara
            /// </summary>
            private string PresetInfoParam
            {
                // Picks the item list used to read and write one preset, by camera type. Each
                // "{0}" is later filled with the preset index by String.Format, so index 3 makes
                // every item end in "-3". The fixed-camera test comes first, so a type without
                // PanTilt bits gets the short 7-item list even if its Contorol bit is set.
                // SavePresetSetting sizes its value array to match the list chosen here: 7, 17 or
                // 15 values.
                get
                {
                    if (this.IsFixCamera)
                    {
                        return PRESET_INFO_FIX_PARAM;
                    }
                    // With the Contorol bit the 17-item list is used. By the value order in
                    // SavePresetSetting, its two extra items, the 14th and 15th, receive the focus
                    // mode and focus value. Without that bit, 15 items are used.
                    if ((this.cameraType & Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol) == Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol)
                    {
                        return PRESET_INFO_PTZ_PARAM;
                    }
                    return PRESET_INFO_PT_PARAM;
                }
            }
            /// <summary>
            /// home param
            /// </summary>
            private string HomePositionParam
            {
                // Same choice for the home-position items. Each home list is the matching preset
                // list minus the first four preset-only fields, so a home write sends 13 values
                // (Contorol), 11 (pan/tilt only) or 3 (fixed).
                get
                {
                    if (this.IsFixCamera)
                    {
                        return HOME_POSITION_FIX_PARAM;
                    }
                    if ((this.cameraType & Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol) == Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol)
                    {
                        return HOME_POSITION_PTZ_PARAM;
                    }
                    return HOME_POSITION_PT_PARAM;
                }
            }
            /// <summary>
            /// get whole image wid
            /// </summary>
            private int WholeImageWidth
            {
                // Width in pixels of the whole image: 1920 for the YZ series and 1280 for every
                // other series. The series is whatever CameraInformationCompleted last stored in
                // App.VideoSeries.
                get
                {
                    Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType videoSeries = (Application.Current as App).VideoSeries;
                    if (videoSeries == Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType.YZ)
                    {
                        return 1920;
                    }
                    return 1280;
                }
            }
            /// <summary>
            /// get whole ing hei
            /// </summary>
            private int WholeImageHeight
            {
                get
                {
                    // Height pairs with the width above. YZ gives 1080 (1920x1080) and VBStandard
                    // gives 720 (1280x720). Any other series, including Std43, falls to the
                    // default of 960, which gives 1280x960.
                    switch ((Application.Current as App).VideoSeries)
                    {
                    case Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType.YZ:
                        return 1080;

                    case Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType.VBStandard:
                        return 720;

                    default:
                        return 960;
                    }
                }
            }
            /// <summary>
            /// chk IsFixCamera
            /// </summary>
            private bool IsFixCamera
            {
                get
                {
                    // A camera counts as fixed when no PanTilt flag bit is set in cameraType. Most
                    // branches in this page split on this test: the fixed-camera control with
                    // digital pan/tilt/zoom on one side, the common camera control on the other.
                    return (this.cameraType & Selnevel.Common.NetWork.ConnectionData.CameraType.PanTilt) == 0;
                }
            }
        #endregion

        #region 内部変数(private)

        /// <summary>
        /// プリセット設定の初回ロード判別用
        /// </summary>
        private bool isPresetSettingsFirstLoaded = true;
        /// <summary>
        /// プリセット設定の有無
        /// </summary>
        private bool isSavedPresetSetting = true;
        /// <summary>
        /// 現在保持しているTiltMin値
        /// </summary>
        private int currentTiltMinValue = int.MinValue;
        /// <summary>
        /// 現在保持しているTiltMax値
        /// </summary>
        private int currentTiltMaxValue = int.MinValue;

        #endregion

        /// <summary>
        /// ホーム画面更新
        /// </summary>
        private SettingWholeImageControl.SetWholeImageDelegate SetWholeImage;
        /// <summary>
        /// プリセット情報
        /// </summary>
        private PresetPTZInfo[] presetInfos;
        /// <summary>
        /// ホーム位置・エリア
        /// </summary>
        private PresetHomeInfo[] homeInfos;
        /// <summary>
        /// プリセットツアー情報
        /// </summary>
        private TourInfo presetTourInfo;
        /// <summary>
        /// PT表示可能エリア
        /// </summary>
        private VisibleAreaInfo[] visibleAreaInfos;
        /// <summary>
        /// 管理CGI認証情報
        /// </summary>
        private ConnectionData connectionDataForReconnect = null;
        /// <summary>
        /// ネットワークエラーが発生しているか
        /// </summary>
        private bool isOccurredNetworkError = false;
        /// <summary>
        /// カメラタイプ
        /// </summary>
        private ConnectionData.CameraType cameraType;
        /// <summary>
        /// MainPage コンストラクタ
        /// </summary>
        public MainPage()
        {
            // InitializeComponent must run first so that the named controls used below exist
            // before their visibility and camera type are set.
            this.InitializeComponent();
            //テキストレンダリングモード設定対応(DefaultTextRenderingMode:csファイルのみ有効)
            TextFormattingModeSetup.SetTextFormattingMode(this);
            //RenderingModeへの対応
            Object itemStringValue = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_RENDERINGMODE);
            // Software rendering is switched on only when the RenderingMode registry value is an
            // Int32 equal to 1. A missing value, another type or another number leaves the render
            // mode unchanged.
            if ((itemStringValue != null) && (itemStringValue is System.Int32))
            {
                if ((Int32)itemStringValue == 1)
                {
                    // Without a main window there is no window handle to look up, so the switch is
                    // skipped. Otherwise the window's HwndTarget is set to SoftwareOnly, which
                    // affects the whole main window and not only this page.
                    if (Application.Current.MainWindow != null)
                    {
                        System.Windows.Interop.HwndSource hwndSource = System.Windows.Interop.HwndSource.FromHwnd(
                            new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle);
                        System.Windows.Interop.HwndTarget hwndTarget = hwndSource.CompositionTarget;
                        hwndTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                    }
                }
            }
            // cameraType is read from App once here and drives every later fixed/PTZ branch.
            // Exactly one of the two camera control panels is made visible and given the type; the
            // other is collapsed.
            this.cameraType = (Application.Current as App).CameraType;
            if (this.IsFixCamera)
            {
                this.Control_UserControl_CameraControl.Visibility = Visibility.Visible;
                this.Control_UserControl_CameraControl.CamType = this.cameraType;
                this.Control_CommonControl_CameraCtrl.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Control_CommonControl_CameraCtrl.Visibility = Visibility.Visible;
                this.Control_CommonControl_CameraCtrl.CamType = this.cameraType;
                this.Control_UserControl_CameraControl.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 画面初期化
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Page_Title_Main_Initialized(object sender, EventArgs e)
        {
            // VC++2010 SP1再頒布パッケージ(x86)がインストールされていない場合はインストールを促す
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                // Called only when the running CLR's major version is below 4, and only once,
                // during page initialization.
                LoadCRuntimeDLL.LoadDLL();
            }
        }
        /// <summary>
        /// 画面ロード：イベント登録後、カメラサーバに接続
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Page_Title_Main_Loaded(object sender, RoutedEventArgs e)
        {
            // LoginWindowClosed also calls this handler, with null arguments, after it has created
            // new managers. So the handler uses only App state, never sender or e, and the
            // managers read here are whatever App holds at that moment.
            AdminSetManager adminSetMan = (Application.Current as App).AdminSetMan;
            WVHttpManager wvHttpMan = (Application.Current as App).WVHttpMan;
            // The canvas is enabled again once the session is ready (ChangeSessionCompleted or
            // GetPanoramaImageCompleted).
            this.Control_Canvas_Main.IsEnabled = false;

            //カメラ毎で使用されているイベント登録
            if (this.IsFixCamera)
            {
                // Fixed-camera wiring. The camera control drives the video control's lock and
                // resize, resize also changes App's requested display image size, and mouse-wheel
                // input on the video goes to the camera control. LoginWindowClosed removes each of
                // these += subscriptions before Loaded runs again; one added here without a
                // matching removal there would fire twice after a re-login.
                this.Control_UserControl_CameraControl.ScreenLock += this.Control_CommonControl_VideoCtrl.ScreenLock;
                this.Control_UserControl_CameraControl.ScreenResize += this.Control_CommonControl_VideoCtrl.ScreenResize;
                this.Control_UserControl_CameraControl.ScreenResize += (Application.Current as App).ChangeDisplayImageSize; // リサイズ時の画像解像度変更
                this.Control_CommonControl_VideoCtrl.PreviewMouseWheel += this.Control_UserControl_CameraControl.OnPreviewMouseWheel;
                // SetWholeImage is this page's delegate for passing a snapshot to the whole-image
                // control; GetImageCompleted calls it with the copied JPEG bytes.
                this.SetWholeImage += this.Control_UserControl_SettingMasterCtrl.Control_UserControl_WholeImageControl.SetWholeImage;
                this.Control_UserControl_SettingMasterCtrl.UpdateWholeImage += this.UpdateWholeImage;
                // Fixed cameras claim control rights through ClaimCameraControlRightForFixCamera,
                // on both the camera control and the settings panel. Camera commands from the
                // control go through ControlCamera so the stream-number override applies to them.
                this.Control_UserControl_CameraControl.ClaimControlRight = wvHttpMan.ClaimCameraControlRightForFixCamera;
                this.Control_UserControl_CameraControl.YieldControlRight = wvHttpMan.YieldCameraControlRight;
                this.Control_UserControl_CameraControl.CtrlCamera = this.ControlCamera;
                this.Control_UserControl_SettingMasterCtrl.ClaimControlRight = wvHttpMan.ClaimCameraControlRightForFixCamera;

                // Camera information updates both the fixed control and the whole-image control.
                // Admin Get replies go to AdminGetCompletedFix, which drives the fixed-camera load
                // chain.
                wvHttpMan.GetCameraInformationStreamCompleted += this.Control_UserControl_CameraControl.CameraInformationCompleted;
                wvHttpMan.GetCameraInformationStreamCompleted += this.Control_UserControl_SettingMasterCtrl.Control_UserControl_WholeImageControl.CameraInformationCompleted;
                wvHttpMan.ControlCameraCompleted += this.Control_UserControl_CameraControl.ControlCameraCompleted;
                wvHttpMan.ClaimCameraControlRightCompleted += this.Control_UserControl_CameraControl.ClaimControlRightCompleted;
                wvHttpMan.ControlRightExcept += this.Control_UserControl_CameraControl.ControlRightExcept;
                adminSetMan.GetCompleted += this.AdminGetCompletedFix;
            }
            else
            {
                // The PTZ wiring mirrors the fixed case with the common camera control. That
                // control also receives ChangeSession, so it can request new sessions itself
                // later.
                this.Control_CommonControl_CameraCtrl.ScreenLock += this.Control_CommonControl_VideoCtrl.ScreenLock;
                this.Control_CommonControl_CameraCtrl.ScreenResize += this.Control_CommonControl_VideoCtrl.ScreenResize;
                this.Control_CommonControl_CameraCtrl.ScreenResize += (Application.Current as App).ChangeDisplayImageSize; // リサイズ時の画像解像度変更
                this.Control_CommonControl_VideoCtrl.PreviewMouseWheel += this.Control_CommonControl_CameraCtrl.OnPreviewMouseWheel;
                this.Control_CommonControl_CameraCtrl.ClaimControlRight = wvHttpMan.ClaimCameraControlRight;
                this.Control_CommonControl_CameraCtrl.YieldControlRight = wvHttpMan.YieldCameraControlRight;
                this.Control_CommonControl_CameraCtrl.CtrlCamera = this.ControlCamera;
                this.Control_CommonControl_CameraCtrl.ChangeSession = wvHttpMan.ChangeSession;
                this.Control_UserControl_SettingMasterCtrl.ClaimControlRight = wvHttpMan.ClaimCameraControlRight;

                // Camera information and panorama results also feed the panorama control. For PTZ
                // cameras GetPanoramaImageCompleted is the step that enables the canvas, and
                // GetPanoramaImageExcept treats a 404 reply as a finished load with no image.
                wvHttpMan.GetCameraInformationStreamCompleted += this.Control_CommonControl_CameraCtrl.CameraInformationCompleted;
                wvHttpMan.GetCameraInformationStreamCompleted += this.Control_UserControl_SettingMasterCtrl.Control_UserControl_PanoramaCtrl.CameraInformationCompleted;
                wvHttpMan.GetPanoramaImageCompleted += this.Control_UserControl_SettingMasterCtrl.Control_UserControl_PanoramaCtrl.GetPanoramaImageCompleted;
                wvHttpMan.GetPanoramaImageCompleted += this.GetPanoramaImageCompleted;
                wvHttpMan.GetPanoramaImageExcept += this.GetPanoramaImageExcept;
                // Both the panorama control and AdminGetCompletedPTZ receive every admin Get
                // reply. AdminGetCompletedPTZ runs the shared chain in AdminGetCompleted and then
                // requests the visible areas.
                adminSetMan.GetCompleted += this.Control_UserControl_SettingMasterCtrl.Control_UserControl_PanoramaCtrl.AdminGetCompleted;
                adminSetMan.GetCompleted += this.AdminGetCompletedPTZ;
            }
            //カメラ毎で使用されているイベント登録（ここまで）

            this.Control_UserControl_SettingMasterCtrl.ReloadPresetSetting += this.ReloadPresetSetting;
            // Save requests from the settings panel start Set requests. Their replies arrive in
            // AdminSetCompleted, which then calls Save, and the save reply arrives in
            // AdminSaveCompleted.
            this.Control_UserControl_SettingMasterCtrl.SavePresetSetting += this.SavePresetSetting;
            this.Control_UserControl_SettingMasterCtrl.SavePresetTourSetting += this.SavePresetTourSetting;
            // Key and focus events anywhere on the page are forwarded to the video control.
            this.PreviewKeyDown += this.Control_CommonControl_VideoCtrl.OnKeyDown;
            this.PreviewKeyUp += this.Control_CommonControl_VideoCtrl.OnKeyUp;
            this.GotKeyboardFocus += this.Control_CommonControl_VideoCtrl.OnGotKeyboardFocus;
            this.Control_CommonControl_VideoCtrl.ControlCamera = this.ControlCamera;
            this.Control_UserControl_SettingMasterCtrl.ControlCamera = this.ControlCamera;
            this.Control_UserControl_SettingMasterCtrl.AdminException = this.AdminException;

            // カメラ情報・映像・制御の通知
            wvHttpMan.OpenCameraServerCompleted += this.OpenCameraServerCompleted;
            wvHttpMan.ControlSessionExcept += this.OpenCameraServerExcept;
            wvHttpMan.ChangeSessionExcept += this.NetworkExcept;
            // Several handlers share this event. The page's own CameraInformationCompleted runs
            // the tilt-limit check and, on the first load only, requests the session change.
            wvHttpMan.GetCameraInformationStreamCompleted += this.CameraInformationCompleted;
            wvHttpMan.GetCameraInformationStreamCompleted += this.Control_UserControl_SettingMasterCtrl.CameraInformationCompleted;
            wvHttpMan.GetCameraInformationStreamCompleted += this.Control_CommonControl_VideoCtrl.CameraInformationCompleted;
            wvHttpMan.GetCameraInformationStreamExcept += this.NetworkExcept;
            wvHttpMan.ReceiveVideoStreamImageCompleted += this.Control_CommonControl_VideoCtrl.VideoImageCompleted;
            wvHttpMan.ReceiveVideoStreamExcept += this.NetworkExcept;
            wvHttpMan.ControlCameraCompleted += this.Control_UserControl_SettingMasterCtrl.CameraControlCompleted;
            wvHttpMan.ControlCameraExcept += this.NetworkExcept;
            wvHttpMan.ClaimCameraControlRightCompleted += this.Control_UserControl_SettingMasterCtrl.ClaimControlRightCompleted;
            // ControlRightExcept reacts only to authentication failures; any other control-right
            // error is ignored there.
            wvHttpMan.ControlRightExcept += this.ControlRightExcept;

            // 管理CGIの通知
            adminSetMan.OpenCompleted += this.AdminSetOpenCompleted;
            adminSetMan.OpenExcept += this.AdminOpenException;
            adminSetMan.SetCompleted += this.AdminSetCompleted;
            adminSetMan.SaveCompleted += this.AdminSaveCompleted;
            adminSetMan.Except += this.AdminSetException;

            // カメラサーバに接続：完了後 OpenCameraServerCompleted で管理CGIを開く
            wvHttpMan.OpenCameraServer(new ControlSessionParameter());
        }

        /// <summary>
        /// リモートカメラ制御パラメータリストを指定して、カメラを制御します。（非同期）
        /// </summary>
        /// <param name="controlCameraParam">リモートカメラ制御パラメータリスト</param>
        /// <returns>実行成否</returns>
        public Boolean ControlCamera(ControlCameraParameter controlCameraParam)
        {
            // Asynchronous form; it goes through the overload below, so the fixed-camera stream
            // override still applies.
            return ControlCamera(false, controlCameraParam);
        }

        /// <summary>
        /// リモートカメラ制御パラメータリストを指定して、カメラを制御します。
        /// </summary>
        /// <param name="isSync">同期フラグ（同期の場合Trueを設定して下さい。）</param>
        /// <param name="controlCameraParam">リモートカメラ制御パラメータリスト</param>
        /// <returns>実行成否</returns>
        public Boolean ControlCamera(Boolean isSync, ControlCameraParameter controlCameraParam)
        {
            // For fixed cameras, WNumber on the caller's own parameter object is overwritten with
            // the digital PTZ stream number before sending, so the caller sees that change
            // afterwards.
            if (this.IsFixCamera)
            {
                controlCameraParam.WNumber = DigitaiPTZStreamParameter.DptzStreamNum;    // Fix Camera はデジタルPanTiltZoomで固定
            }
            // App.WVHttpMan is read at call time, so after a re-login the command goes to the
            // newly created manager. The return value is whatever that manager's ControlCamera
            // reports.
            return (Application.Current as App).WVHttpMan.ControlCamera(isSync, controlCameraParam);
        }
        /// <summary>
        /// カメラ起動完了ハンドラ
        /// </summary>
        private void OpenCameraServerCompleted()
        {
            // 管理CGIに接続
            (Application.Current as App).AdminSetMan.Open();

        }
        /// <summary>
        /// カメラ情報完了ハンドラ
        /// </summary>
        /// <param name="cameraInfo">カメラ情報</param>
        private void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            //　再接続用の認証情報を保存
            if (this.connectionDataForReconnect != null)
            {
                // Connection details from a re-login are passed to SetConnectionData only when the
                // new connection has delivered camera information, and the field is then cleared
                // so this runs once per login. AdminSetOpenCompleted does the same, so whichever
                // succeeds first does it.
                this.connectionDataForReconnect.SetConnectionData();
                this.connectionDataForReconnect = null;
            }

            // The video series is chosen by substring of "v.list": "jpg:1280x720" gives
            // VBStandard, "jpg:1280x960" gives Std43, and anything else gives YZ. The 720 test
            // comes first, so a list containing both sizes counts as VBStandard. If the value is
            // not a string, the series stays unchanged.
            CameraInformation.CameraOperator camerOp = CameraInformation.CameraOperator.Invalid;
            Object modeObject = cameraInfo.GetLastCameraInformation("v.list", typeof(String), out camerOp);
            if (modeObject is String)
            {
                // With no running application the series is left alone.
                if (Application.Current != null)
                {
                    if (((String)modeObject).Contains("jpg:1280x720"))
                    {
                        (Application.Current as App).VideoSeries = Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType.VBStandard;
                    }
                    else if (((String)modeObject).Contains("jpg:1280x960"))
                    {
                        (Application.Current as App).VideoSeries = Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType.Std43;
                    }
                    else
                    {
                        (Application.Current as App).VideoSeries = Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType.YZ;
                    }
                }
            }
            // The tilt-limit check runs only for non-fixed cameras.
            if (!this.IsFixCamera) // FixCamera は不要
            { 
                // parnames and types are parallel arrays, and objTilt[i] answers parnames[i]; the
                // switch below relies on that order.
                String[] parnames = { "c.1.tilt.limit.min", "c.1.tilt.limit.max" };
                Type[] types = { typeof(int), typeof(int) };
                CameraInformation.CameraOperator[] cameraOpes;

                // [c.1.tilt.limit.min],[c.1.tilt.limit.max] の値が通信を行う毎に変わっていないかをチェックし
                // 値の整合が取れていない場合はワーニングメッセージを発行する
                Object[] objTilt = cameraInfo.GetLastCameraInformationArray(parnames, types, out cameraOpes);
                // For each limit, the first non-null value is stored, with int.MinValue meaning
                // "not yet stored"; later values are compared against it. Example: if the stored
                // minimum is 10 and a later report gives 12, showFlag becomes true. A null value
                // is neither stored nor compared.
                Boolean showFlag = false;
                for (Int32 i = 0; i < objTilt.Length; i++)
                {
                    if (objTilt[i] != null)
                    {
                        switch (parnames[i])
                        {
                            case "c.1.tilt.limit.min":
                                if (currentTiltMinValue != int.MinValue)      //初回時は比較チェックしないTiltMin
                                {
                                    if (currentTiltMinValue != (Int32)objTilt[i])
                                    {
                                        showFlag = true;
                                    }
                                }
                                else
                                {
                                    currentTiltMinValue = (Int32)objTilt[i];
                                }
                                break;
                            case "c.1.tilt.limit.max":
                                if (currentTiltMaxValue != int.MinValue)     //初回時は比較チェックしないTiltMax
                                {
                                    if (currentTiltMaxValue != (Int32)objTilt[i])
                                    {
                                        showFlag = true;
                                    }
                                }
                                else
                                {
                                    currentTiltMaxValue = (Int32)objTilt[i];
                                }
                                break;
                        }
                    }
                }
                // A changed limit shows Warning_ImageFlip and disables the application. The early
                // return skips the first-load block, so in that call the lists are not shown and
                // no session change is requested.
                if (showFlag)
                {
                    (Application.Current as App).ShowMessageAndDisabled(PresetMessageBox.MessageCode.Warning_ImageFlip);
                    return;
                }
            }

            // The first-load block runs once: the flag is cleared right after it. The same flag
            // also tells the admin Get handlers that later Gets are single reloads rather than
            // part of the start-up chain.
            if (this.isPresetSettingsFirstLoaded)
            {
                // プリセット設定の情報を反映
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Only home entry 0 and visible-area entry 0 are shown. For fixed cameras
                    // visibleAreaInfos is allocated but never filled, so entry 0 is null there.
                    if ((this.presetInfos != null) && (this.homeInfos != null) && (this.visibleAreaInfos != null))
                    {
                        this.Control_UserControl_SettingMasterCtrl.SetPresetList(this.presetInfos, this.homeInfos[0], this.visibleAreaInfos[0]);
                    }
                    if (this.presetTourInfo != null)
                    {
                        this.Control_UserControl_SettingMasterCtrl.SetPresetTourInfo(this.presetTourInfo);
                    }
                }));
                // Dispatcher.Invoke is synchronous, so the lists have been handed to the settings
                // panel before the flag turns false.
                this.isPresetSettingsFirstLoaded = false;

                // Fixed cameras get a session on the digital PTZ stream with cropping off. Other
                // cameras get a session with a receive size that GetRecvImageSize derives from
                // App's display size and the video series just detected.
                ControlSessionParameter sessionParam;
                if (this.IsFixCamera)
                {
                    // FixCamera はデジタルPanTiltZoomで固定
                    sessionParam = new ControlSessionParameter()
                       {
                           VideoStreamInfoParam = new VideoStreamInfoParameter()
                           {
                               StreamNumber = DigitaiPTZStreamParameter.DptzStreamNum,
                               CropMode = VideoStreamInfoParameter.OnOff.Off
                           }
                       };
                }
                else
                {
                    // Resize後のサイズを取得
                    System.Windows.Size size = ImageSizeForVBAdminTools.GetRecvImageSize((Application.Current as App).DisplayImageSize,
                                                                              (Application.Current as App).VideoSeries);
                    // サイズ指定
                    sessionParam = new ControlSessionParameter()
                    {
                        VidType = new VideoType()
                        {
                            Width = (int)size.Width,
                            Height = (int)size.Height
                        }
                    };
                }
                // ChangeSessionCompleted is subscribed just before the request so that it receives
                // this reply; it removes itself when called.
                WVHttpManager wvHttpMan = (Application.Current as App).WVHttpMan;
                wvHttpMan.ChangeSessionCompleted += this.ChangeSessionCompleted;
                wvHttpMan.ChangeSession(sessionParam);
            }
        }
        /// <summary>
        /// セッション変更完了ハンドラ
        /// </summary>
        /// <param name="sessionInfo">セッション情報</param>
        public void ChangeSessionCompleted(SessionInformation sessionInfo)
        {
            WVHttpManager wvHttpMan = (Application.Current as App).WVHttpMan;

            // Removing itself here means later session changes, such as those the camera control
            // requests, do not run the start-up steps again.
            wvHttpMan.ChangeSessionCompleted -= this.ChangeSessionCompleted;

            // Fixed cameras finish start-up here: the video stream starts, the control and the
            // canvas are enabled, and a first whole-image snapshot is requested.
            if (this.IsFixCamera)
            {
                //表示画面サイズ切替時に使用するためかこちらの切替も行います。
                if (Application.Current != null)
                {
                    wvHttpMan.StartReceiveVideoStream(new VideoStreamParameter());
                }
                // 画面領域を有効化
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Control_UserControl_CameraControl.SetAdminControlFirstStatus(true);
                    this.Control_Canvas_Main.IsEnabled = true;

                    this.UpdateWholeImage();
                }));
            }
            else
            {
                // For PTZ cameras, later session replies go to the camera control. This
                // subscription sits on the current manager; LoginWindowClosed replaces that
                // manager rather than removing it.
                wvHttpMan.ChangeSessionCompleted += Control_CommonControl_CameraCtrl.ChangeSessionCompleted;
                wvHttpMan.StartReceiveVideoStream(new VideoStreamParameter());

                //ホーム画面アイコン取得
                wvHttpMan.GetPanoramaImage(new PanoramaImageParameter());
                //前回の処理が非同期なのでココでは、画面領域の有効化を行わない
                //GetPanoramaImageCompletedの中で有効化しています。
            }
        }
        /// <summary>
        /// ホーム画面アイコン取得ハンドラ
        /// </summary>
        private void GetPanoramaImageCompleted(byte[] panoramaImageData)
        {
            // 画面領域を有効化
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The image bytes are not used here, and they are null on the 404 path. The
                // panorama control receives the same event and handles the image itself.
                this.Control_CommonControl_CameraCtrl.SetAdminControlFirstStatus(true);
                this.Control_Canvas_Main.IsEnabled = true;
            }));
        }
        /// <summary>
        /// ホーム画面更新
        /// </summary>
        private void UpdateWholeImage()
        {
            // The update button stays disabled until GetImageCompleted turns it back on, so each
            // click leads to a single snapshot request at a time.
            this.Control_UserControl_SettingMasterCtrl.Control_Button_UpdateImage.IsEnabled = false;
            Common.NetWork.WVHttp.VideoImage vi = (Application.Current as App).VideoImageMan;
            // The handler is added before StartVideoImage so that the reply cannot arrive before
            // anyone is listening.
            vi.VideoImageCompletedPassedByPointer += GetImageCompleted; // Native memory で受け取る
            vi.StartVideoImage(new VideoImageParameter());
        }
        /// <summary>
        /// ホーム画面アイコン更新
        /// </summary>
        /// <param name="serialNumber">シリアル番号</param>
        /// <param name="jpegImageData">画像データ</param>
        /// <param name="jpegDataSize">画像データサイズ</param>
        private void GetImageCompleted(Int32 serialNumber, IntPtr jpegImageData, Int32 jpegDataSize)
        {
            (Application.Current as App).VideoImageMan.VideoImageCompletedPassedByPointer -= GetImageCompleted; // Native memory で受け取る
            // GetImageCompleted removes itself first, so it runs once per request. It shows an
            // image only when a receiver is attached, the pointer is non-zero and the size is
            // positive. In any other case the image is skipped, but the button is still re-enabled
            // below.
            if ((this.SetWholeImage != null) && (jpegImageData != System.IntPtr.Zero) && (jpegDataSize > 0))
            {
                // ネイティブメモリで受け取った画像を byte 配列にコピー
                Byte[] bytes = new Byte[jpegDataSize];
                // The JPEG is copied into a managed array before the native block is released.
                // This handler owns the pointer and frees it with FreeCoTaskMem once the bytes are
                // passed on.
                System.Runtime.InteropServices.Marshal.Copy(jpegImageData, bytes, 0, jpegDataSize);
                this.SetWholeImage(bytes);
                // ネイティブメモリ解放
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(jpegImageData);
                jpegImageData = System.IntPtr.Zero;
                bytes = null;
            }
            // Re-enabling the button is done on the page's dispatcher in every case, whether or
            // not an image was shown.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Control_UserControl_SettingMasterCtrl.Control_Button_UpdateImage.IsEnabled = true;
            }));
        }

        //↓↓ネットワークエラー用処理（ここから）↓↓ ※VBからの移植

        /// <summary>
        /// 管理CGI起動エラーハンドラ
        /// </summary>
        /// <param name="exception">例外</param>
        private void OpenCameraServerExcept(Exception exception)
        {
            // A 401 or 407 from opening the control session asks for a new login and keeps the
            // managers. Any other failure drops all three App managers and is reported as an
            // opening error.
            if (exception is System.Net.WebException)
            {
                Object response = ((System.Net.WebException)exception).Response;
                if (response is System.Net.HttpWebResponse)
                {
                    System.Net.HttpStatusCode statusCode = ((System.Net.HttpWebResponse)response).StatusCode;
                    if ((statusCode == System.Net.HttpStatusCode.Unauthorized) ||
                        (statusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired))
                    {
                        LoginWindowOpenAgain(); return;
                    }
                }
            }

            (Application.Current as App).AdminSetMan = null;
            (Application.Current as App).WVHttpMan = null;
            (Application.Current as App).VideoImageMan = null;
            // isOpenCGI true is what makes a 508 status map to insufficient privilege in
            // NetworkExcept.
            NetworkExcept(exception, isOpenCGI: true);
        }
        /// <summary>
        /// Only authentication failures (401/407) on a control-right request are handled: all three
        /// managers are dropped and the password-changed message disables the application. Every
        /// other exception passes with no action.
        /// </summary>
        private void ControlRightExcept(Exception exception)
        {
            if (exception is System.Net.WebException)
            {
                Object response = ((System.Net.WebException)exception).Response;
                if (response is System.Net.HttpWebResponse)
                {
                    System.Net.HttpStatusCode statusCode = ((System.Net.HttpWebResponse)response).StatusCode;
                    if ((statusCode == System.Net.HttpStatusCode.Unauthorized) ||
                        (statusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired))
                    {
                        (Application.Current as App).AdminSetMan = null;
                        (Application.Current as App).WVHttpMan = null;
                        (Application.Current as App).VideoImageMan = null;
                        (Application.Current as App).ShowMessageAndDisabled(
                            PresetMessageBox.MessageCode.Warning_PasswordChanged);
                    }
                }
            }
        }
        /// <summary>
        /// ホーム画面アイコン取得エラーハンドラ
        /// </summary>
        /// <param name="exception">例外</param>
        private void GetPanoramaImageExcept(Exception exception)
        {
            // A 404 for the panorama image counts as "no image": calling GetPanoramaImageCompleted
            // with null still enables the canvas. Any other error goes to NetworkExcept.
            if (exception is System.Net.WebException)
            {
                Object response = ((System.Net.WebException)exception).Response;
                if (response is System.Net.HttpWebResponse)
                {
                    System.Net.HttpStatusCode statusCode = ((System.Net.HttpWebResponse)response).StatusCode;
                    if (statusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        GetPanoramaImageCompleted(null); return;    // 404 は無視
                    }
                }
            }
            NetworkExcept(exception);
        }
        /// <summary>
        /// ネットワークエラー用処理
        /// </summary>
        /// <param name="exception">例外</param>
        private void NetworkExcept(Exception exception)
        {
            // Errors from the running session are reported with isOpenCGI false, so a 508 status
            // keeps the plain connection error.
            NetworkExcept(exception, false);
        }
        /// <summary>
        /// ネットワークエラー用処理
        /// </summary>
        /// <param name="exception">e例外</param>
        /// <param name="isOpenCGI">初回ロード失敗したか</param>
        private void NetworkExcept(Exception exception, Boolean isOpenCGI)
        {
            // Only the first network error produces a message; the call is skipped while App is
            // disconnecting or when no application exists. isOccurredNetworkError is set here and
            // not cleared anywhere in this page.
            if (Application.Current == null ||
                (Application.Current as App).IsDisconnecting ||
                this.isOccurredNetworkError)
            {
                return;
            }
            this.isOccurredNetworkError = true;
            // The message starts as Error_Connection. It is refined first by the HTTP status code
            // and then by the WebExceptionStatus.
            PresetMessageBox.MessageCode messageCode = PresetMessageBox.MessageCode.Error_Connection;
            if (exception is System.Net.WebException)
            {
                if (((System.Net.WebException)exception).Response is System.Net.HttpWebResponse)
                {
                    switch (((System.Net.HttpWebResponse)((System.Net.WebException)exception).Response).StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            // A 200 reply can carry an error in the exception message. After the
                            // 17-character status prefix, the next three characters are read as a
                            // code: "408" gives Warning_Conflict, "507" gives insufficient
                            // privilege, and "508" gives it only during opening.
                            if (((System.Net.WebException)exception).Message.StartsWith("Livescope-Status:"))
                            {
                                switch (((System.Net.WebException)exception).Message.Substring(17, 3))
                                {
                                    case "408":
                                        messageCode = PresetMessageBox.MessageCode.Warning_Conflict;
                                        break;
                                    case "507":
                                        messageCode = PresetMessageBox.MessageCode.Warning_InsifficientPrivilege;
                                        break;
                                    case "508":
                                        if (isOpenCGI)
                                        {
                                            messageCode = PresetMessageBox.MessageCode.Warning_InsifficientPrivilege;
                                        }
                                        break;
                                }
                            }
                            break;
                        // 401 and 407 both mean the password changed. All three App managers are
                        // dropped, so no request can go out until LoginWindowClosed creates new
                        // ones.
                        case System.Net.HttpStatusCode.Unauthorized:
                        case System.Net.HttpStatusCode.ProxyAuthenticationRequired:
                            messageCode = PresetMessageBox.MessageCode.Warning_PasswordChanged;
                            (Application.Current as App).AdminSetMan = null;
                            (Application.Current as App).WVHttpMan = null;
                            (Application.Current as App).VideoImageMan = null;
                            break;
                        case System.Net.HttpStatusCode.Forbidden:
                            messageCode = PresetMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;
                        default:
                            break;
                    }
                }
                // This switch runs after the status-code switch, so its settings win.
                // ReceiveFailure and Timeout both become Warning_UrgedRestart; Timeout and
                // TrustFailure drop all three managers, and TrustFailure keeps whatever message
                // was chosen above.
                switch (((System.Net.WebException)exception).Status)
                {
                    case System.Net.WebExceptionStatus.ReceiveFailure:
                        messageCode = PresetMessageBox.MessageCode.Warning_UrgedRestart;
                        break;
                    case System.Net.WebExceptionStatus.Timeout:
                        messageCode = PresetMessageBox.MessageCode.Warning_UrgedRestart;
                        (Application.Current as App).AdminSetMan = null;
                        (Application.Current as App).WVHttpMan = null;
                        (Application.Current as App).VideoImageMan = null;
                        break;
                    case System.Net.WebExceptionStatus.TrustFailure:
                        (Application.Current as App).AdminSetMan = null;
                        (Application.Current as App).WVHttpMan = null;
                        (Application.Current as App).VideoImageMan = null;
                        break;
                    default:
                        break;
                }
            }
            (Application.Current as App).ShowMessageAndDisabled(messageCode);
        }
        //↑↑ネットワークエラー用処理（ここまで）↑↑ ※VBからの移植

        //↓↓管理CGIエラー用処理（ここから）↓↓ ※VBからの移植

        /// <summary>
        /// 管理CGI接続終了ハンドラ
        /// </summary>
        /// <param name="code">結果コード</param>
        private void AdminSetOpenCompleted(AdminSetManager.Code code)
        {
            AdminSetManager adminSetMan = (System.Windows.Application.Current as App).AdminSetMan;
            // A successful open stores any re-login details and starts the Get chain with the
            // preset count. AlreadyOpened asks the user whether to take over, and any other code
            // goes to AdminOpenException.
            switch (code)
            {
                case AdminSetManager.Code.SucceededByCommon:
                    //　再接続用の認証情報を保存
                    if (this.connectionDataForReconnect != null)
                    {
                        this.connectionDataForReconnect.SetConnectionData();
                        this.connectionDataForReconnect = null;
                    }
                    // プリセットMAX数を取得し、
                    // 次はカメラポジション数を取得
                    adminSetMan.Get(PRESET_NUM_PARAM.Split(','));
                    break;

                case AdminSetManager.Code.AlreadyOpened:
                    if (MessageBoxResult.Yes ==
                        PresetMessageBox.ShowMessage((Application.Current as App).MsgBoxEx,
                        PresetMessageBox.MessageCode.Information_AdminConflict))
                    {
                        // CloseCompleted is added only for this close. AdminSetCloseCompleted
                        // removes it and reopens on success, which leads back into this handler.
                        adminSetMan.CloseCompleted += this.AdminSetCloseCompleted;
                        adminSetMan.Close();
                    }
                    else
                    {
                        (Application.Current as App).AdminSetMan = null;
                        (Application.Current as App).ApplicationDisabled();
                    }
                    break;

                default:
                    this.AdminOpenException(code);
                    break;
            }
        }
        /// <summary>
        /// 管理CGI切断終了ハンドラ
        /// </summary>
        /// <param name="code">結果コード</param>
        private void AdminSetCloseCompleted(AdminSetManager.Code code)
        {
            AdminSetManager adminSetMan = (System.Windows.Application.Current as App).AdminSetMan;
            // The handler removes itself first, so a later Close on this manager does not reopen
            // it. A failed close ends with the connection error.
            adminSetMan.CloseCompleted -= this.AdminSetCloseCompleted;
            switch (code)
            {
                case AdminSetManager.Code.SucceededByCommon:
                    adminSetMan.Open();
                    break;

                default:
                    (Application.Current as App).ShowMessageAndDisabled(
                        PresetMessageBox.MessageCode.Error_Connection);
                    break;
            }
        }

        /// <summary>
        /// 管理CGI情報取得終了ハンドラ (PTZ)
        /// </summary>
        /// <param name="code">結果コード</param>
        /// <param name="items">要求項目</param>
        /// <param name="values">応答結果</param>
        private void AdminGetCompletedPTZ(AdminSetManager.Code code, String[] items, String[] values)
        {
            AdminSetManager adminSetMan = (System.Windows.Application.Current as App).AdminSetMan;
            // A true result means the shared chain is finished, and the visible-area requests
            // start at camera position 0. Those replies match no branch in AdminGetCompleted, so
            // they return false and are handled in the else branch below.
            if (this.AdminGetCompleted(code, items, values))
            {
                adminSetMan.Get(String.Format(VISIBLE_AREA_PARAM, 0).Split(','));
                // PT表示可能エリアの情報を#0から#Nまで取得
            }
            else
            {
                try
                {
                    if (code == AdminSetManager.Code.SucceededByCommon)
                    {
                        String itemException = String.Join(",", items);
                        // A reply is identified by its first five characters, and its index by
                        // exact comparison with each formatted list. Example with two positions:
                        // the index-0 reply is stored and index 1 is requested; the index-1 reply
                        // is the last one.
                        if (itemException.StartsWith(VISIBLE_AREA_PARAM.Substring(0, 5)))
                        {
                            for (Int32 i = 0; i < this.visibleAreaInfos.Length; i++)
                            {
                                if (itemException.CompareTo(String.Format(VISIBLE_AREA_PARAM, i)) == 0)
                                {
                                    this.visibleAreaInfos[i] = VisibleAreaInfo.Parse(values);
                                    if (i < this.visibleAreaInfos.Length - 1)
                                    {
                                        adminSetMan.Get(String.Format(VISIBLE_AREA_PARAM, i + 1).Split(','));
                                    }
                                    else
                                    {
                                        // After the last visible area, the first load starts the
                                        // camera-information stream in change-event mode, with the
                                        // argument 30. A later reload shows the refreshed lists
                                        // and re-enables the settings panel instead.
                                        if (this.isPresetSettingsFirstLoaded)
                                        {
                                            // PT表示可能エリアの情報を取得し終えたら、
                                            // カメラ情報を取得して表示サイズを取得
                                            WVHttpManager wvHttpMan = (System.Windows.Application.Current as App).WVHttpMan;
                                            wvHttpMan.StartGetCameraInformation((String[])null,
                                                                      CameraInformation.CameraInformationType.Mode_ChangeEvents,
                                                                      30);
                                        }
                                        else
                                        {
                                            // プリセット設定を反映
                                            if ((this.presetInfos != null) && (this.homeInfos != null) && (this.visibleAreaInfos != null))
                                            {
                                                this.Control_UserControl_SettingMasterCtrl.SetPresetList(
                                                    this.presetInfos, this.homeInfos[0], this.visibleAreaInfos[0]);
                                            }
                                            if (this.presetTourInfo != null)
                                            {
                                                this.Control_UserControl_SettingMasterCtrl.SetPresetTourInfo(
                                                    this.presetTourInfo);
                                            }
                                            this.Control_UserControl_SettingMasterCtrl.IsEnabled = true;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // A parse failure becomes UnknownException. The finally block passes the code
                    // to AdminException, which returns silently on SucceededByCommon, so only
                    // failures show Error_LoadSettings.
                    code = AdminSetManager.Code.UnknownException;
                }
                finally
                {
                    this.AdminException(code, PresetMessageBox.MessageCode.Error_LoadSettings);
                }
            }
        }
        /// <summary>
        /// 管理CGI情報取得終了ハンドラ (FIX)
        /// </summary>
        /// <param name="code">結果コード</param>
        /// <param name="items">要求項目</param>
        /// <param name="values">応答結果</param>
        private void AdminGetCompletedFix(AdminSetManager.Code code, String[] items, String[] values)
        {
            // On the first load, a finished chain starts the camera-information stream. After
            // that, a finished reload redraws the lists with no visible area and re-enables the
            // settings panel.
            if (this.AdminGetCompleted(code, items, values))
            {
                if (this.isPresetSettingsFirstLoaded)
                {
                    WVHttpManager wvHttpMan = (System.Windows.Application.Current as App).WVHttpMan;
                    wvHttpMan.StartGetCameraInformation((String[])null,
                                              CameraInformation.CameraInformationType.Mode_ChangeEvents,
                                              30);
                }
                else
                {
                    if ((this.presetInfos != null) && (this.homeInfos != null) && (this.visibleAreaInfos != null))
                    {
                        this.Control_UserControl_SettingMasterCtrl.SetPresetList(this.presetInfos, this.homeInfos[0], null);
                    }
                    if (this.presetTourInfo != null)
                    {
                        this.Control_UserControl_SettingMasterCtrl.SetPresetTourInfo(this.presetTourInfo);
                    }
                    this.Control_UserControl_SettingMasterCtrl.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// 管理CGI情報取得終了ハンドラ
        /// </summary>
        /// <param name="code">結果コード</param>
        /// <param name="items">要求項目</param>
        /// <param name="values">応答結果</param>
        /// <returns>個別実行成否</returns>
        private Boolean AdminGetCompleted(AdminSetManager.Code code, String[] items, String[] values)
        {
            // Shared Get dispatcher. A reply is recognized by joining its item names with commas
            // and comparing the result with the lists this page sends. On the first load the order
            // is count, positions, presets 0 to N-1, homes 0 to M-1, and then the tour for fixed
            // cameras. It returns true only when its part of the chain is complete.
            Boolean done = false;
            AdminSetManager adminSetMan = (System.Windows.Application.Current as App).AdminSetMan;
            try
            {
                if (code == AdminSetManager.Code.SucceededByCommon)
                {
                    String itemException = String.Join(",", items);
                    if (itemException.CompareTo(PRESET_NUM_PARAM) == 0)
                    {
                        // The preset array is sized from the first reply value, so "8" gives slots
                        // 0 to 7, which are filled in that order. A non-numeric value throws, and
                        // the catch below turns it into UnknownException.
                        this.presetInfos = new PresetPTZInfo[Int32.Parse(values[0])];
                        // プリセットMAX数を取得し、
                        // 次はカメラポジション数を取得
                        adminSetMan.Get(CAMERA_NUM_PARAM.Split(','));
                    }
                    else if (itemException.CompareTo(CAMERA_NUM_PARAM) == 0)
                    {
                        // Home positions and visible areas are both sized from the camera-position
                        // count, and are filled index by index later on.
                        this.homeInfos = new PresetHomeInfo[Int32.Parse(values[0])];
                        this.visibleAreaInfos = new VisibleAreaInfo[Int32.Parse(values[0])];
                        // カメラポジション数を取得し、
                        // 次はプリセット情報を#0から#Nまで取得
                        adminSetMan.Get(String.Format(this.PresetInfoParam, 0).Split(','));
                    }
                    else if (itemException.StartsWith(this.PresetInfoParam.Substring(0, 5)))
                    {
                        for (Int32 i = 0; i < this.presetInfos.Length; i++)
                        {
                            if (itemException.CompareTo(String.Format(this.PresetInfoParam, i)) == 0)
                            {
                                this.presetInfos[i] = PresetPTZInfo.Parse(values);
                                // On the first load each preset reply requests the next index, and
                                // the last one moves on to home position 0.
                                if (this.isPresetSettingsFirstLoaded)
                                {
                                    if (i < this.presetInfos.Length - 1)
                                    {
                                        adminSetMan.Get(String.Format(this.PresetInfoParam, i + 1).Split(','));
                                    }
                                    else
                                    {
                                        // プリセット情報を取得し終えたら、
                                        // 次はホーム位置情報を#0から#Nまで取得
                                        adminSetMan.Get(String.Format(this.HomePositionParam, 0).Split(','));
                                    }
                                }
                                else
                                {
                                    // For a single reload after start-up, a fixed camera refetches
                                    // the tour and finishes in the tour branch. Other cameras
                                    // finish at once, which lets AdminGetCompletedPTZ refetch the
                                    // visible areas.
                                    if (this.IsFixCamera)
                                    {
                                    // プリセット情報を取得し終えたら、                        
                                    // 次はプリセットツアー情報
                                        adminSetMan.Get(String.Format(PRESET_TOUR_PARAM, 0).Split(','));
                                    }
                                    else
                                    {
                                        // 個別取得成功
                                        done = true;
                                    }
                                }
                                break;
                            }
                        }
                    }
                    else if (itemException.StartsWith(this.HomePositionParam.Substring(0, 5)))
                    {
                        for (Int32 i = 0; i < this.homeInfos.Length; i++)
                        {
                            if (itemException.CompareTo(String.Format(this.HomePositionParam, i)) == 0)
                            {
                                this.homeInfos[i] = PresetHomeInfo.Parse(values);
                                // Homes follow the same pattern as presets. After the last home,
                                // fixed cameras fetch the tour and other cameras finish; a home
                                // reload finishes the same way.
                                if (this.isPresetSettingsFirstLoaded)
                                {
                                    if (i < this.homeInfos.Length - 1)
                                    {
                                        adminSetMan.Get(String.Format(this.HomePositionParam, i + 1).Split(','));
                                    }
                                    else
                                    {
                                        if (this.IsFixCamera)
                                        {
                                            adminSetMan.Get(String.Format(PRESET_TOUR_PARAM, 0).Split(','));
                                        }
                                        else
                                        {
                                            // 個別取得成功
                                            done = true;
                                        }
                                    }
                                }
                                else
                                {
                                    if (this.IsFixCamera)
                                    {
                                        // プリセット情報を取得し終えたら、                        
                                        // 次はプリセットツアー情報
                                        adminSetMan.Get(String.Format(PRESET_TOUR_PARAM, 0).Split(','));
                                    }
                                    else
                                    {
                                        // 個別取得成功
                                        done = true;
                                    }

                                }
                                break;
                            }
                        }
                    }
                    else if (itemException.StartsWith(PRESET_TOUR_PARAM.Substring(0, 5)))
                    {
                        // The tour reply always ends the chain. The tour is requested only on
                        // fixed-camera paths of this chain; elsewhere it is set from
                        // AdminSetCompleted.
                        this.presetTourInfo = TourInfo.Parse(values);
                        // プリセットツアー情報を取得し終えたら個別取得終了
                        done = true;
                    }

                }
            }
            catch
            {
                code = AdminSetManager.Code.UnknownException;
            }
            finally
            {
                // The finally block runs for every reply. Success returns silently inside
                // AdminException, so only failed or throwing replies show Error_LoadSettings.
                this.AdminException(code, PresetMessageBox.MessageCode.Error_LoadSettings);
            }
            return done;
        }
        /// <summary>
        /// 管理CGI情報設定終了ハンドラ
        /// </summary>
        /// <param name="code">結果コード</param>
        /// <param name="items">要求項目</param>
        /// <param name="values">応答結果</param>
        private void AdminSetCompleted(AdminSetManager.Code code, String[] items, String[] values)
        {
            // After a Set, the reply values replace the cached entry and Save is requested.
            // isSavedPresetSetting records whether presets or the tour were written, so that
            // AdminSaveCompleted refreshes the right view.
            switch (code)
            {
                case AdminSetManager.Code.SucceededByCommon:
                    String itemException = String.Join(",", items);
                    if (itemException.StartsWith(PRESET_TOUR_PARAM.Substring(0, 5)))
                    {
                        //プリセットツアー情報を保持
                        this.presetTourInfo = TourInfo.Parse(values);
                        this.isSavedPresetSetting = false;
                    }
                    else
                    {
                        // A preset or home entry is updated only when all three arrays exist, and
                        // only the slot whose formatted list exactly matches the reply items.
                        if ((this.presetInfos != null) && (this.homeInfos != null) && (this.visibleAreaInfos != null))
                        {
                            if (itemException.StartsWith(this.PresetInfoParam.Substring(0, 5)))
                            {
                                for (Int32 i = 0; i < this.presetInfos.Length; i++)
                                {
                                    if (itemException.CompareTo(String.Format(this.PresetInfoParam, i)) == 0)
                                    {
                                        // 設定値を反映
                                        this.presetInfos[i] = PresetPTZInfo.Parse(values);
                                    }
                                }
                            }
                            else if (itemException.StartsWith(this.HomePositionParam.Substring(0, 5)))
                            {
                                for (Int32 i = 0; i < this.homeInfos.Length; i++)
                                {
                                    if (itemException.CompareTo(String.Format(this.HomePositionParam, i)) == 0)
                                    {
                                        // 設定値を反映
                                        this.homeInfos[i] = PresetHomeInfo.Parse(values);
                                    }
                                }
                            }
                        }
                        this.isSavedPresetSetting = true;
                    }
                    (Application.Current as App).AdminSetMan.Save();
                    break;

                // AlreadyOpened during a Set means another admin session holds the settings: the
                // admin manager is dropped and the conflict message disables the application.
                case AdminSetManager.Code.AlreadyOpened:
                    (Application.Current as App).AdminSetMan = null;
                    (Application.Current as App).ShowMessageAndDisabled(
                        PresetMessageBox.MessageCode.Warning_Conflict);
                    break;

                default:
                    this.AdminException(code, PresetMessageBox.MessageCode.Error_Connection);
                    break;
            }
        }
        /// <summary>
        /// 管理CGI保存終了ハンドラ
        /// </summary>
        /// <param name="code">結果コード</param>
        private void AdminSaveCompleted(AdminSetManager.Code code)
        {
            switch (code)
            {
                case AdminSetManager.Code.SucceededByCommon:
                    // The flag set in AdminSetCompleted decides which view is redrawn: the preset
                    // list with home and visible area 0, or the tour. The panel is then re-enabled
                    // and SaveSettings is called on it.
                    if (this.isSavedPresetSetting)
                    {
                        // プリセット設定を反映
                        this.Control_UserControl_SettingMasterCtrl.SetPresetList(
                            this.presetInfos, this.homeInfos[0], this.visibleAreaInfos[0]);
                    }
                    else
                    {
                        // プリセットツアー設定を反映
                        this.Control_UserControl_SettingMasterCtrl.SetPresetTourInfo(this.presetTourInfo);
                    }
                    this.Control_UserControl_SettingMasterCtrl.IsEnabled = true;
                    this.Control_UserControl_SettingMasterCtrl.SaveSettings();
                    break;
                case AdminSetManager.Code.AlreadyOpened:
                    (Application.Current as App).AdminSetMan = null;
                    (Application.Current as App).ShowMessageAndDisabled(
                        PresetMessageBox.MessageCode.Warning_Conflict);
                    break;
                default:
                    this.AdminException(code, PresetMessageBox.MessageCode.Error_Connection);
                    break;
            }
        }

        /// <summary>
        /// 管理CGI接続エラーハンドラ
        /// </summary>
        /// <param name="code">結果コード</param>
        private void AdminOpenException(AdminSetManager.Code code)
        {
            // Nothing is shown when no application exists. A failed admin login asks for
            // credentials again; every other code goes to AdminException with the connection
            // error.
            if (Application.Current != null)
            {
                switch (code)
                {
                    case AdminSetManager.Code.AuthenticationNG:
                        LoginWindowOpenAgain();
                        break;
                    default:
                        this.AdminException(code, PresetMessageBox.MessageCode.Error_Connection);
                        break;
                }
            }
        }
        /// <summary>
        /// 管理CGI終了エラーハンドラ
        /// </summary>
        /// <param name="code">結果コード</param>
        private void AdminSetException(AdminSetManager.Code code)
        {
            // General admin failures use Error_Connection as the default message.
            this.AdminException(code, PresetMessageBox.MessageCode.Error_Connection);
        }
        /// <summary>
        /// 管理CGIエラー用処理
        /// </summary>
        /// <param name="code">結果コード</param>
        /// <param name="defaultMessage">デフォルトエラーメッセージ</param>
        private void AdminException(AdminSetManager.Code code, PresetMessageBox.MessageCode defaultMessage)
        {
            // Maps a result code to a message, starting from defaultMessage. SucceededByCommon and
            // NoOpened return without a message, which is what lets callers pass every reply
            // through here. AuthenticationNG also drops all three App managers.
            PresetMessageBox.MessageCode messageCode = defaultMessage;
            if (Application.Current != null)
            {
                switch (code)
                {
                    case AdminSetManager.Code.SucceededByCommon:
                    case AdminSetManager.Code.NoOpened:
                        return;
                    case AdminSetManager.Code.Forbidden:
                        messageCode = PresetMessageBox.MessageCode.Warning_InsifficientPrivilege;
                        break;
                    case AdminSetManager.Code.AuthenticationNG:
                        messageCode = PresetMessageBox.MessageCode.Warning_PasswordChanged;
                        (Application.Current as App).AdminSetMan = null;
                        (Application.Current as App).WVHttpMan = null;
                        (Application.Current as App).VideoImageMan = null;
                        break;
                    case AdminSetManager.Code.ProxyAuthenticationNG:
                    case AdminSetManager.Code.ReceiveFailure:
                    case AdminSetManager.Code.Timeout:
                        messageCode = PresetMessageBox.MessageCode.Error_Connection;
                        break;
                    default:
                        break;
                }
                (Application.Current as App).ShowMessageAndDisabled(messageCode);
            }
        }
        /// <summary>
        /// ログイン入力サブ画面を求めるエラー
        /// </summary>
        private void LoginWindowOpenAgain()
        {
            // Closes the admin control of whichever camera panel is active and disables the
            // canvas. It shows the authentication warning, then opens the login control on its
            // dispatcher; that login returns through LoginWindowClosed.
            if (this.IsFixCamera)
            {
                this.Control_UserControl_CameraControl.CloseAdminControl();
            }
            else
            {
                this.Control_CommonControl_CameraCtrl.CloseAdminControl();
            }
            this.Control_Canvas_Main.IsEnabled = false;
            PresetMessageBox.ShowMessage((Application.Current as App).MsgBoxEx,
                        PresetMessageBox.MessageCode.Warning_CameraAuthentication);
            this.Control_UserControl_LoginControl.Dispatcher.Invoke(new Action(() =>
            {
                this.Control_UserControl_LoginControl.Open(true);
            }));
        }

        /// <summary>
        /// プリセット情報画面再読み込みハンドラ
        /// </summary>
        /// <param name="presetIndex">プリセット番号</param>
        private void ReloadPresetSetting(Int32 presetIndex)
        {
            // The settings panel stays disabled until the reload reply path re-enables it, in
            // AdminGetCompletedPTZ or AdminGetCompletedFix. An index of -1 or lower means the home
            // position, which always uses position 0.
            AdminSetManager adminSetMan = (System.Windows.Application.Current as App).AdminSetMan;
            this.Control_UserControl_SettingMasterCtrl.IsEnabled = false;
            if (presetIndex > -1)
            {
                adminSetMan.Get(String.Format(this.PresetInfoParam, presetIndex).Split(','));
            }
            else
            {
                adminSetMan.Get(String.Format(this.HomePositionParam, 0).Split(','));
            }
        }
        /// <summary>
        /// プリセット情報画面保存ハンドラ
        /// </summary>
        /// <param name="info">プリセット情報</param>
        /// <param name="presetIndex">プリセット番号</param>
        private void SavePresetSetting(PresetPTZInfo info, Int32 presetIndex)
        {
            // The value array is sized to match the item list exactly. Presets get four
            // preset-only values first, then pan, tilt and zoom, then, for non-fixed cameras, the
            // shade pair, white balance (mode, R, B), brightness, focus (Contorol only) and the
            // defog pair. Example: a pan-only camera preset has 4+3+2+3+1+2 = 15 values.
            AdminSetManager adminSetMan = (System.Windows.Application.Current as App).AdminSetMan;
            (Application.Current as App).MsgBoxEx.HideModeless();
            if (info != null)
            {
                this.Control_UserControl_SettingMasterCtrl.IsEnabled = false;
                String[] values = null;
                Int32 count = 0;
                if (presetIndex > -1)
                {
                    if (this.IsFixCamera) { values = new String[7]; }
                    else if ((this.cameraType & Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol) == Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol) { values = new String[17]; }
                    else { values = new String[15]; }
                    values[count++] = info.IsApply ? "1" : "0";
                    values[count++] = info.PresetName;
                    values[count++] = info.PresetNameML;
                    // The fourth preset value is always sent as "0".
                    values[count++] = "0";
                }
                else
                {
                    if (this.IsFixCamera) { values = new String[3]; }
                    else if ((this.cameraType & Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol) == Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol) { values = new String[13]; }
                    else { values = new String[11]; }
                }
                // Pan, tilt and zoom are held in hundredths and sent as decimals: Pan 12345
                // becomes 123.45 before formatting. Int32.MinValue means "no value" and is sent as
                // an empty string.
                values[count++] = (info.Pan == Int32.MinValue) ? "" : ((Double)info.Pan / 100d).ConvertString(true);
                values[count++] = (info.Tilt == Int32.MinValue) ? "" : ((Double)info.Tilt / 100d).ConvertString(true);
                values[count++] = (info.Zoom == Int32.MinValue) ? "" : ((Double)info.Zoom / 100d).ConvertString(true);

                if (!this.IsFixCamera)
                {
                    // Shade correction is sent as two values: Auto gives "0","1", ExternalTrigger
                    // gives "2","1", and any other mode gives "1" followed by the mode's numeric
                    // value.
                    switch (info.ShadeCorrection)
                    {
                        case Selnevel.Common.Tools.PTZInfo.ShadeCorrectionMode.Auto:
                            values[count++] = "0";
                            values[count++] = "1";
                            break;
                        case Selnevel.Common.Tools.PTZInfo.ShadeCorrectionMode.ExternalTrigger:
                            values[count++] = "2";
                            values[count++] = "1";
                            break;
                        default:
                            values[count++] = "1";
                            values[count++] = ((Int32)info.ShadeCorrection).ToString();
                            break;
                    }
                    values[count++] = ((Int32)info.WhiteBalance).ToString();
                    values[count++] = info.WhiteBalanceRGain.ToString();
                    values[count++] = info.WhiteBalanceBGain.ToString();
                    // With external-trigger shade correction the brightness is sent as "0"
                    // whatever the stored value.
                    values[count++] = (info.ShadeCorrection == Selnevel.Common.Tools.PTZInfo.ShadeCorrectionMode.ExternalTrigger)
                        ? "0" : info.Brightness.ToString();
                    if ((this.cameraType & Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol) == Selnevel.Common.NetWork.ConnectionData.CameraType.Contorol)
                    {
                        values[count++] = ((Int32)info.Focus).ToString();
                        values[count++] = info.FocusValue.ToString();
                    }
                    // Defog uses the same two-value encoding as shade correction.
                    switch (info.Defog)
                    {
                        case Selnevel.Common.Tools.PTZInfo.DefogMode.Auto:
                            values[count++] = "0";
                            values[count++] = "1";
                            break;
                        case Selnevel.Common.Tools.PTZInfo.DefogMode.ExternalTrigger:
                            values[count++] = "2";
                            values[count++] = "1";
                            break;
                        default:
                            values[count++] = "1";
                            values[count++] = ((Int32)info.Defog).ToString();
                            break;
                    }
                }
                // The reply to this Set arrives in AdminSetCompleted, which updates the cache and
                // calls Save.
                adminSetMan.Set((presetIndex > -1)
                    ? String.Format(this.PresetInfoParam, presetIndex).Split(',')
                    : String.Format(this.HomePositionParam, 0).Split(','),
                    values);
            }
        }
        /// <summary>
        /// プリセットツアー情報画面保存ハンドラ
        /// </summary>
        /// <param name="presetTourInfo">プリセットツアー情報</param>
        private void SavePresetTourSetting(TourInfo presetTourInfo)
        {
            AdminSetManager adminSetMan = (System.Windows.Application.Current as App).AdminSetMan;
            (Application.Current as App).MsgBoxEx.HideModeless();
            if (presetTourInfo != null)
            {
                this.Control_UserControl_SettingMasterCtrl.IsEnabled = false;
                // The seven values line up with the seven tour items formatted with index 0.
                String[] values = new String[7];
                values[0] = presetTourInfo.AutoTour.ToString();
                values[1] = String.Empty;
                // Entries become "preset:speed:pause" separated by commas. Null entries are
                // skipped, and a comma is added only when an entry is already written, so the list
                // never starts with a comma.
                if (presetTourInfo.TourSchedule != null)
                {
                    for (Int32 i = 0; i < presetTourInfo.TourSchedule.Length; i++)
                    {
                        if (presetTourInfo.TourSchedule[i] != null)
                        {
                            if (!String.IsNullOrEmpty(values[1]))
                            {
                                values[1] += ",";
                            }
                            TourMember tourMember = presetTourInfo.TourSchedule[i];
                            if (this.IsFixCamera)
                            {
                                values[1] += (tourMember.PresetNumber) + ":" +
                                             (tourMember.MoveSpeed) + ":" +
                                             (tourMember.PauseTimeFix);
                            }
                            else
                            {

                                // For non-fixed cameras both speeds share one byte: pan/tilt in
                                // the upper four bits and zoom in the lower four. Example:
                                // pan/tilt 3 and zoom 5 give 3<<4 = 48, plus 5 = 53. The byte
                                // casts keep only the low 8 bits of each result.
                                Byte panTiltZoom = (Byte)(tourMember.RealPanTiltSpeed << 4);
                                panTiltZoom += (Byte)(tourMember.RealZoomSpeed);
                                values[1] += (tourMember.PresetNumber) + ":" +
                                            (panTiltZoom) + ":" +
                                            (tourMember.PauseTimeFix);
                            }
                        }
                    }
                }
                // The tour-time switch goes out as "1" or "0", followed by the start and stop hour
                // and minute.
                values[2] = presetTourInfo.IsSetupTourTimes ? "1" : "0";
                values[3] = presetTourInfo.StartHour.ToString();
                values[4] = presetTourInfo.StartMinute.ToString();
                values[5] = presetTourInfo.StopHour.ToString();
                values[6] = presetTourInfo.StopMinute.ToString();

                adminSetMan.Set(String.Format(PRESET_TOUR_PARAM, 0).Split(','), values);
            }
        }

        //↑↑管理CGIエラー用処理（ここまで）↑↑ ※VBからの移植

        #region 認証画面の終了ハンドラ

        /// <summary>
        /// 認証画面のCancel押下又は再接続ハンドラ
        /// </summary>
        /// <param name="isOK">入力結果</param>
        /// <param name="e">イベント引数</param>
        private void LoginWindowClosed(Boolean isOK, EventArgs e)
        {
            // OK rebuilds the connection from the login control and starts the whole page again.
            // Cancel stores the host and user names with empty passwords and disables the
            // application with the restart message.
            if (isOK)
            {
                if (this.Control_UserControl_LoginControl.IsProxyAuthVersion)
                {
                    int port = 0;
                    // The proxy-authentication login requires a port that parses as a number from
                    // 1 to 65535. An empty, "0" or "70000" port shows Warning_CouldNotConnect and
                    // reopens the login; the other login variant skips this check.
                    if (!int.TryParse(this.Control_UserControl_LoginControl.PortNumber, out port) || (port < 1) || (65535 < port))
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            PresetMessageBox.ShowMessage((Application.Current as App).MsgBoxEx,
                                PresetMessageBox.MessageCode.Warning_CouldNotConnect, null);
                        }));
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.Control_UserControl_LoginControl.Open();
                        }));
                        return;
                    }
                }

                //カメラ毎で使用されているイベント削除
                if (this.IsFixCamera)
                {
                    // These removals mirror the subscriptions in Page_Title_Main_Loaded, so
                    // calling it again below does not attach any page or control handler twice.
                    // Handlers on the old managers need no removal, because those managers are
                    // replaced.
                    this.Control_UserControl_CameraControl.ScreenLock -= this.Control_CommonControl_VideoCtrl.ScreenLock;
                    this.Control_UserControl_CameraControl.ScreenResize -= this.Control_CommonControl_VideoCtrl.ScreenResize;
                    this.Control_UserControl_CameraControl.ScreenResize -= (Application.Current as App).ChangeDisplayImageSize; // リサイズ時の画像解像度変更
                    this.Control_CommonControl_VideoCtrl.PreviewMouseWheel -= this.Control_UserControl_CameraControl.OnPreviewMouseWheel;
                    this.SetWholeImage -= this.Control_UserControl_SettingMasterCtrl.Control_UserControl_WholeImageControl.SetWholeImage;
                    this.Control_UserControl_SettingMasterCtrl.UpdateWholeImage -= this.UpdateWholeImage;
                    this.Control_UserControl_CameraControl.ClaimControlRight = null;
                    this.Control_UserControl_CameraControl.YieldControlRight = null;
                    this.Control_UserControl_CameraControl.CtrlCamera = null;
                }
                else
                {
                    this.Control_CommonControl_CameraCtrl.ScreenLock -= this.Control_CommonControl_VideoCtrl.ScreenLock;
                    this.Control_CommonControl_CameraCtrl.ScreenResize -= this.Control_CommonControl_VideoCtrl.ScreenResize;
                    this.Control_CommonControl_CameraCtrl.ScreenResize -= (Application.Current as App).ChangeDisplayImageSize; // リサイズ時の画像解像度変更
                    this.Control_CommonControl_VideoCtrl.PreviewMouseWheel -= this.Control_CommonControl_CameraCtrl.OnPreviewMouseWheel;
                    this.Control_CommonControl_CameraCtrl.ClaimControlRight = null;
                    this.Control_CommonControl_CameraCtrl.YieldControlRight = null;
                    this.Control_CommonControl_CameraCtrl.CtrlCamera = null;
                    this.Control_CommonControl_CameraCtrl.ChangeSession = null;
                    (Application.Current as App).AdminSetMan.GetCompleted -= this.Control_UserControl_SettingMasterCtrl.Control_UserControl_PanoramaCtrl.AdminGetCompleted;
                }
                //カメラ毎で使用されているイベント削除（ここまで）
    
                this.Control_UserControl_SettingMasterCtrl.ReloadPresetSetting -= this.ReloadPresetSetting;
                this.Control_UserControl_SettingMasterCtrl.SavePresetSetting -= this.SavePresetSetting;
                this.Control_UserControl_SettingMasterCtrl.SavePresetTourSetting -= this.SavePresetTourSetting;
                this.PreviewKeyDown -= this.Control_CommonControl_VideoCtrl.OnKeyDown;
                this.PreviewKeyUp -= this.Control_CommonControl_VideoCtrl.OnKeyUp;
                this.GotKeyboardFocus -= this.Control_CommonControl_VideoCtrl.OnGotKeyboardFocus;
                this.Control_UserControl_SettingMasterCtrl.ClaimControlRight = null;
                this.Control_CommonControl_VideoCtrl.ControlCamera = null;
                this.Control_UserControl_SettingMasterCtrl.ControlCamera = null;

                // The host gets ":port" appended when a port was entered: host "cam" and port
                // "8080" become "cam:8080". This data is passed to SetConnectionData only after
                // the new connection succeeds, in CameraInformationCompleted or
                // AdminSetOpenCompleted.
                this.connectionDataForReconnect = new ConnectionData()
                {
                    HostName = this.Control_UserControl_LoginControl.HostName +
                               (String.IsNullOrEmpty(this.Control_UserControl_LoginControl.PortNumber) ? String.Empty
                               : (":" + this.Control_UserControl_LoginControl.PortNumber)),
                    ConnectType = this.Control_UserControl_LoginControl.IsUseSSL ? ConnectionData.ConnectionType.HTTPS
                                : ConnectionData.ConnectionType.HTTP,
                    UserName = this.Control_UserControl_LoginControl.UserName,
                    Password = this.Control_UserControl_LoginControl.Password,
                    ProxyUserName = this.Control_UserControl_LoginControl.ProxyUserName,
                    ProxyPassword = this.Control_UserControl_LoginControl.ProxyPassword,
                    CamType = this.cameraType
                };
                (Application.Current as App).AdminSetMan = new AdminSetManager(this.connectionDataForReconnect);
                (Application.Current as App).WVHttpMan = new WVHttpManager(this.connectionDataForReconnect);
                (Application.Current as App).VideoImageMan = new Common.NetWork.WVHttp.VideoImage(this.connectionDataForReconnect);
                (Application.Current as App).MainWindow.Title = (Application.Current as App).MsgBoxEx.Caption +
                    " - " + this.connectionDataForReconnect.HostNameForWindowTitle;
                // The canvas stays disabled until the restarted start-up chain enables it again.
                // Loaded is called directly with null arguments, which it never reads.
                this.Control_Canvas_Main.IsEnabled = false;
                this.Page_Title_Main_Loaded(null, null);
            }
            else
            {
                // The cancelled login's host, SSL choice and user names are kept, but both
                // passwords are replaced with empty strings before SetConnectionData is called.
                ConnectionData conData = new ConnectionData()
                {
                    HostName = this.Control_UserControl_LoginControl.HostName +
                               (String.IsNullOrEmpty(this.Control_UserControl_LoginControl.PortNumber) ? String.Empty
                               : (":" + this.Control_UserControl_LoginControl.PortNumber)),
                    ConnectType = this.Control_UserControl_LoginControl.IsUseSSL ? ConnectionData.ConnectionType.HTTPS
                                : ConnectionData.ConnectionType.HTTP,
                    UserName = String.IsNullOrEmpty(this.Control_UserControl_LoginControl.UserName) ? String.Empty
                                : this.Control_UserControl_LoginControl.UserName,
                    Password = String.Empty,
                    ProxyUserName = this.Control_UserControl_LoginControl.ProxyUserName,
                    ProxyPassword = String.Empty,
                    CamType = this.cameraType
                };
                conData.SetConnectionData();
                (Application.Current as App).ShowMessageAndDisabled(
                    PresetMessageBox.MessageCode.Warning_UrgedRestart);
            }
        }
        #endregion
    }
}
