/*
 * Drives the preset settings page. Once the camera server session is up, it opens an admin
 * settings session and loads the preset, home-position, visible-area and preset-tour settings
 * through a chain of asynchronous Get requests, then hands them to the preset master control. Each
 * Get completion matches the returned item names against the request strings, stores the parsed
 * values in the page's arrays and issues the next request. The order is the counts, then
 * per-camera visible areas, per-preset info, per-camera home positions, and the tour last. After
 * that first pass a flag switches the handlers to single-item reloads, and edits flow back as Set,
 * then Save, then a push to the control. Any session or request failure is mapped to a message
 * code and passed to the App object's show-message-and-shutdown call.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Selnevel.SXGATools.Common.NetWork.AdminSet;
using Selnevel.SXGATools.Common.Tools;
using Selnevel.SXGATools.Common.NetWork;
using Selnevel.SXGATools.Common.NetWork.WVHttp;

namespace Selnevel.SXGATools.Preset
{
    /// <summary>
    /// MainPage.xaml の相互作用ロジック
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>プリセット数 取得パラメータ</summary>
        private const string   PRESET_NUM_PARAM           = "ra04";
        /// <summary>カメラ数 取得パラメータ</summary>
        private const string   CAMERA_NUM_PARAM           = "ra03";
        /// <summary>表示可能範囲情報 取得パラメータ</summary>
        private const string   VISIBLE_AREA_PARAM         = "db20-{0},db21-{0},db22-{0},db23-{0},db24-{0},db25-{0},db26-{0}";
        /// <summary>プリセット情報 取得パラメータ</summary>
        private const string   PRESET_INFO_PARAM          = "ea00-{0},ea01-{0},ea02-{0},ea03-{0},ea04-{0},ea05-{0},ea06-{0},ea07-{0},ea09-{0},ea10-{0},ea12-{0},ea13-{0},ea14-{0},ea15-{0}";
        /// <summary>プリセットポジション情報 取得パラメータ</summary>
        private const string   HOME_POSITION_PARAM        = "db11-{0},db12-{0},db13-{0},db14-{0},db27-{0},db28-{0},db60-{0},db61-{0},db62-{0},db63-{0}";
        /// <summary>プリセットツアー情報 取得パラメータ</summary>
        private const string   PRESET_TOUR_PARAM          = "ec10,ec11";
        /// <summary>プリセット情報</summary>
        private PresetInfo[]   presetInfos;
        /// <summary>プリセットポジション情報</summary>
        private HomeInfo[]     homeInfos;
        /// <summary>プリセットツアー情報</summary>
        private PresetTourInfo presetTourInfo;
        /// <summary>表示可能範囲情報</summary>
        private VisibleAreaInfo[] visibleAreaInfos;
        /// <summary>プリセット設定画面を初めて開いた状態かどうかのフラグ</summary>
        private bool isPresetSettingsFirstLoaded = true;
        /// <summary>最後に取得/保存した設定がプリセット情報かどうかのフラグ</summary>
        private bool isSavedPresetSetting = true;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainPage()
        {
            // InitializeComponent must run first so that the named master control used by every
            // handler below exists.
            InitializeComponent();
            // Applies the shared text formatting setup to this page once its element tree has been
            // built.
            TextFormattingModeSetup.SetTextFormattingMode(this);
        }

        /// <summary>
        /// ウィンドウ初期化時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Main_Initialized(object sender, EventArgs e)
        {
            // .Net Framework3.5使用者は、ここでCライブラリの読み込みを行う
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                // Runs only when the runtime's major version is below 4, so newer runtimes skip
                // this native library load entirely.
                LoadCRuntimeDLL.LoadDLL();
            }
        }

        /// <summary>
        /// CameraServerセッション確立成功イベントハンドラ
        /// </summary>
        private void OpenCameraServerCompleted()
        {
            // AdminSetセッションを確立する
            (App.Current as App).AdminSetMan.Open();
        }

        /// <summary>
        /// CameraServerセッション確立失敗イベントハンドラ
        /// </summary>
        /// <param name="exception">例外情報</param>
        private void OpenCameraServerExcept(Exception exception)
        {
            // WVHttpManagerのインスタンスを破棄する
            (App.Current as App).AdminSetMan = null;
            (App.Current as App).WVHttpMan = null;

            // Both session managers are dropped before reporting so a half-opened connection is
            // not reused; the error is then classified like any other network failure.
            NetworkExcept(exception);
        }

        /// <summary>
        /// 通信異常時の処理
        /// メイン画面のWeb API HTTPを通信で使用する場合はAppにはアプリを終了する処理が含まれているためこちらで処理する 
        /// </summary>
        /// <param name="exception">発生した例外</param>
        private void NetworkExcept(Exception exception)
        {
            // Starts from the generic connection error, and the checks below replace it only when
            // the exception carries more detail, so any exception that is not a WebException is
            // reported as a connection error.
            PresetMessageBox.MessageCode code = PresetMessageBox.MessageCode.Error_Connection;
            if (exception is System.Net.WebException)
            {
                // Only an HTTP response carries a status code; a WebException without one goes
                // straight to the transport-status switch below.
                if ((exception as System.Net.WebException).Response is System.Net.HttpWebResponse)
                {
                    switch ((((exception as System.Net.WebException).Response as System.Net.HttpWebResponse)).StatusCode)
                    {
                        // Either authentication challenge is reported as a camera authentication
                        // warning rather than a plain connection error.
                        case System.Net.HttpStatusCode.Unauthorized:
                        case System.Net.HttpStatusCode.ProxyAuthenticationRequired:
                            code = PresetMessageBox.MessageCode.Warning_CameraAuthentication;
                            break;

                        case System.Net.HttpStatusCode.Forbidden:
                            code = PresetMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;

                        // A 200 response can still report failure in its message: when the message
                        // begins with the 17-character status prefix, the next three characters
                        // hold a code, so 408 gives the conflict warning, 507 the privilege
                        // warning, and anything else keeps the connection error.
                        case System.Net.HttpStatusCode.OK:
                            if ((exception as System.Net.WebException).Message.StartsWith("Livescope-Status:"))
                            {
                                switch ((exception as System.Net.WebException).Message.Substring(17, 3))
                                {
                                    case "408":
                                        code = PresetMessageBox.MessageCode.Warning_Conflict;
                                        break;

                                    case "507":
                                        code = PresetMessageBox.MessageCode.Warning_InsifficientPrivilege;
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

                // This switch runs after the HTTP mapping and overrides it: a receive failure or
                // timeout always asks for a restart whatever status was seen, while a trust
                // failure keeps the code chosen above.
                switch ((exception as System.Net.WebException).Status)
                {
                    case System.Net.WebExceptionStatus.ReceiveFailure:
                        code = PresetMessageBox.MessageCode.Warning_UrgedRestart;
                        break;

                    // A timeout and a trust failure also drop both session managers, whereas a
                    // receive failure keeps them.
                    case System.Net.WebExceptionStatus.Timeout:
                        code = PresetMessageBox.MessageCode.Warning_UrgedRestart;
                        (App.Current as App).AdminSetMan = null;
                        (App.Current as App).WVHttpMan   = null;
                        break;

                    case System.Net.WebExceptionStatus.TrustFailure:
                        (App.Current as App).AdminSetMan = null;
                        (App.Current as App).WVHttpMan   = null;
                        break;

                    default:
                        break;
                }
            }

            (App.Current as App).ShowMessageAndShutdown(code);
        }

        /// <summary>
        /// AdminSetセッション確立完了処理
        /// </summary>
        /// <param name="code">処理結果</param>
        private void AdminSetOpenCompleted(AdminSetManager.Code code)
        {
            // Only Success continues loading, starting the Get chain with the preset count;
            // AdminGetCompleted recognizes that reply by its item name.
            AdminSetManager man = (App.Current as App).AdminSetMan;
            switch (code)
            {
                case AdminSetManager.Code.Success:
                    // プリセット数をGetする
                    man.Get(PRESET_NUM_PARAM.Split(new char[] { ',' }));
                    break;

                case AdminSetManager.Code.AuthenticationFail:
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Warning_CameraAuthentication);
                    break;

                case AdminSetManager.Code.Denied:
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Warning_InsifficientPrivilege);
                    break;

                case AdminSetManager.Code.Conflict:
                    // On a session conflict the user decides. Yes closes the current session and
                    // reopens it through AdminSetCloseCompleted. No drops the manager and shuts
                    // down without any message.
                    if (MessageBoxResult.Yes == PresetMessageBox.ShowMessage((App.Current as App).MsgBoxEx, PresetMessageBox.MessageCode.Information_AdminConflict))
                    {
                        // The close handler is attached only for this retry and detaches itself
                        // when it runs, so repeated conflicts do not stack handlers.
                        man.CloseCompleted += new AdminSetManager.AdminTransactionCompletedDelegate(AdminSetCloseCompleted);
                        man.Close();
                    }
                    else
                    {
                        (App.Current as App).AdminSetMan = null;
                        (App.Current as App).ApplicationShutdown();
                    }
                    break;

                // Cancel leaves everything as it is, with no message and no shutdown.
                case AdminSetManager.Code.Cancel:
                    break;

                default: // AdminSetManager.Code.Error.
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Error_Connection);
                    break;
            }
        }

        /// <summary>
        /// AdminSetセッション切断完了処理
        /// </summary>
        /// <param name="code">処理結果</param>
        private void AdminSetCloseCompleted(AdminSetManager.Code code)
        {
            AdminSetManager man = (App.Current as App).AdminSetMan;

            // Removing a new delegate instance works because delegates compare equal by target and
            // method, so this detaches the handler added in the conflict branch.
            man.CloseCompleted -= new AdminSetManager.AdminTransactionCompletedDelegate(AdminSetCloseCompleted);
            switch (code)
            {
                case AdminSetManager.Code.Success:
                    // A successful close leads to a fresh open attempt; any other result ends with
                    // a connection error.
                    man.Open();
                    break;

                default: // AdminSetManager.Code.Error.
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Error_Connection);
                    break;
            }
        }

        /// <summary>
        /// AdminSetのGet要求の完了処理
        /// </summary>
        /// <param name="code">処理結果</param>
        /// <param name="items">Getした項目名一覧</param>
        /// <param name="values">Getした設定値一覧</param>
        private void AdminGetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            AdminSetManager man = (App.Current as App).AdminSetMan;

            try
            {
                if (code == AdminSetManager.Code.Success)
                {
                    // The returned item names are joined back with commas so the reply can be
                    // compared to the exact request strings, which relies on the items coming back
                    // in request order; a visible-area reply for camera 2, for example, joins to
                    // "db20-2,db21-2,...,db26-2".
                    string cmd = String.Join(",", items);

                    if (cmd.CompareTo(PRESET_NUM_PARAM) == 0)
                    {
                        // The single value is the preset count and sizes presetInfos; a
                        // non-numeric value throws and is turned into a load error by the catch
                        // below.
                        presetInfos = new PresetInfo[int.Parse(values[0])];
                        man.Get(CAMERA_NUM_PARAM.Split(new char[] { ',' }));
                    }
                    else if (cmd.CompareTo(CAMERA_NUM_PARAM) == 0)
                    {
                        // The camera count sizes both per-camera arrays, and visible areas are
                        // then fetched one camera at a time starting at index 0.
                        homeInfos = new HomeInfo[int.Parse(values[0])];
                        visibleAreaInfos = new VisibleAreaInfo[int.Parse(values[0])];
                        man.Get(string.Format(VISIBLE_AREA_PARAM, 0).Split(new char[] { ',' }));
                    }
                    else if (cmd.StartsWith(VISIBLE_AREA_PARAM.Substring(0, 5)))
                    {
                        // 表示可能領域情報の取得
                        for (int i = 0; i < visibleAreaInfos.Length; i++)
                        {
                            // The five-character prefix only picks the category ("db20-" for
                            // visible areas and "db11-" for home positions, so the two do not
                            // collide). The loop finds the reply's index by rebuilding each
                            // request string, and after the last camera the chain moves on to
                            // preset 0.
                            if (cmd.CompareTo(string.Format(VISIBLE_AREA_PARAM, i)) == 0)
                            {
                                visibleAreaInfos[i] = VisibleAreaInfo.Parse(values);
                                if (i < visibleAreaInfos.Length - 1)
                                {
                                    // 次の表示可能領域情報を取得する
                                    man.Get(string.Format(VISIBLE_AREA_PARAM, i + 1).Split(new char[] { ',' }));
                                }
                                else
                                {
                                    // プリセット情報の取得
                                    man.Get(string.Format(PRESET_INFO_PARAM, 0).Split(new char[] { ',' }));
                                }
                            }
                        }
                    }
                    else if (cmd.StartsWith(PRESET_INFO_PARAM.Substring(0, 5)))
                    {
                        // プリセット情報の取得
                        for (int i = 0; i < presetInfos.Length; i++)
                        {
                            if (cmd.CompareTo(string.Format(PRESET_INFO_PARAM, i)) == 0)
                            {
                                // On the first load each preset reply requests the next preset,
                                // and after the last one the home position of camera 0. Afterwards
                                // a single reloaded preset is followed directly by the tour Get,
                                // which re-pushes everything and re-enables the master control.
                                presetInfos[i] = PresetInfo.Parse(values);
                                if (isPresetSettingsFirstLoaded)
                                {
                                    if (i < presetInfos.Length - 1)
                                    {
                                        // 次のプリセット情報を取得する
                                        man.Get(string.Format(PRESET_INFO_PARAM, i + 1).Split(new char[] { ',' }));
                                    }
                                    else
                                    {
                                        // プリセットポジション情報の取得
                                        man.Get(string.Format(HOME_POSITION_PARAM, 0).Split(new char[] { ',' }));
                                    }
                                }
                                else
                                {
                                    man.Get(PRESET_TOUR_PARAM.Split(new char[] { ',' }));
                                }
                            }
                        }
                    }
                    else if (cmd.StartsWith(HOME_POSITION_PARAM.Substring(0, 5)))
                    {
                        // プリセットポジション情報の取得
                        for (int i = 0; i < homeInfos.Length; i++)
                        {
                            if (cmd.CompareTo(string.Format(HOME_POSITION_PARAM, i)) == 0)
                            {
                                // Home positions follow the same per-camera pattern; after the
                                // first load, a reload of one home position is likewise followed
                                // by the tour Get.
                                homeInfos[i] = HomeInfo.Parse(values);
                                if(isPresetSettingsFirstLoaded)
                                {
                                    if (i < homeInfos.Length - 1)
                                    {
                                        // 次のプリセットポジション情報を取得する
                                        man.Get(string.Format(HOME_POSITION_PARAM, i + 1).Split(new char[] { ',' })); 
                                    }
                                    else
                                    {
                                        // プリセットツアー情報の取得
                                        man.Get(PRESET_TOUR_PARAM.Split(new char[] { ',' }));
                                    }
                                }
                                else
                                {
                                    man.Get(PRESET_TOUR_PARAM.Split(new char[] { ',' }));
                                }
                            }
                        }
                    }
                    else if (cmd.CompareTo(PRESET_TOUR_PARAM) == 0)
                    {
                        // The tour is the last request of every chain, so when it arrives the
                        // other arrays have already been filled and can be handed on.
                        presetTourInfo = PresetTourInfo.Parse(values);
                        if (isPresetSettingsFirstLoaded)
                        {
                            // Only the first camera's home position and visible area are passed,
                            // together with the whole preset array.
                            if (presetInfos  != null && homeInfos != null && visibleAreaInfos != null)
                            {
                                // プリセット情報をProxyServerから取得できた場合はほかのページに連携する
                                Control_UserControl_PresetSettingMasterCtrl.SetPresetList(presetInfos, homeInfos[0], visibleAreaInfos[0]);
                            }

                            // プリセットツアー情報をほかのページに連携する
                            if (presetTourInfo != null)
                            {
                                Control_UserControl_PresetSettingMasterCtrl.SetPresetTourInfo(presetTourInfo);
                            }
                            
                            // WVHttpManagerの要求を出して、連携するページの再設定を行う。
                            WVHttpManager wvHttpMan = (App.Current as App).WVHttpMan;

                            // カメラ情報(カメラレコーダーのタイプ)を取得する
                            wvHttpMan.StartGetCameraInformation(null, CameraInformation.CameraInformationType.CameraType, -1);
                            // 映像受信を開始する
                            wvHttpMan.StartReceiveVideoStream(new VideoStreamParameter());
                            // 背景全天映像の取得
                            wvHttpMan.GetPanoramaImage(new PanoramaImageParameter());
                            // Camera information, the video stream and the panorama image are
                            // requested only on this first pass; clearing the flag switches later
                            // replies to the single-item reload path and keeps these requests from
                            // repeating.
                            isPresetSettingsFirstLoaded = false;
                        }
                        else
                        {
                            if (presetInfos != null && homeInfos != null && visibleAreaInfos != null)
                            {
                                // プリセットページにてユーザが変更した設定情報をほかのページに連携する
                                Control_UserControl_PresetSettingMasterCtrl.SetPresetList(presetInfos, homeInfos[0], visibleAreaInfos[0]);
                            }

                            if (presetTourInfo != null)
                            {
                                // プリセットページにてユーザが変更したプリセットツアー情報をほかのページに連携する
                                Control_UserControl_PresetSettingMasterCtrl.SetPresetTourInfo(presetTourInfo);
                            }
                            // Re-enables the master control that ReloadPresetSetting disabled
                            // before issuing its Get.
                            Control_UserControl_PresetSettingMasterCtrl.IsEnabled = true;
                        }
                    }
                }
            }
            catch
            {
                // 解析できなかったメッセージが来た場合、エラー処理
                code = AdminSetManager.Code.Error;
            }
            finally
            {
                // Handles both a failed request and a parse failure caught above; a non-Success
                // code always ends the session here. Here AuthenticationFail and Timeout report a
                // connection error, unlike the open handler.
                if (code != AdminSetManager.Code.Success)
                {
                    PresetMessageBox.MessageCode msgCode = PresetMessageBox.MessageCode.None;

                    switch (code)
                    {
                        case AdminSetManager.Code.ConnectionFail:
                        case AdminSetManager.Code.AuthenticationFail:
                        case AdminSetManager.Code.Timeout:
                        case AdminSetManager.Code.TransactionFail:
                            msgCode = PresetMessageBox.MessageCode.Error_Connection;
                            break;

                        case AdminSetManager.Code.Denied:
                            msgCode = PresetMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;

                        case AdminSetManager.Code.Cancel:
                            break;

                        default:
                            msgCode = PresetMessageBox.MessageCode.Error_LoadSettings;
                            break;
                    }

                    // Cancel gets no message and shuts down directly; every other failure shows
                    // its mapped message first, with unlisted codes such as Error, including parse
                    // failures, reported as a load-settings error.
                    if (code == AdminSetManager.Code.Cancel)
                    {
                        (App.Current as App).ApplicationShutdown();
                    }
                    else
                    {
                        (App.Current as App).ShowMessageAndShutdown(msgCode); 
                    }
                }
            }
        }

        /// <summary>
        /// AdminSetのSet要求の完了処理
        /// </summary>
        /// <param name="code">処理結果</param>
        /// <param name="items">Setした項目名一覧</param>
        /// <param name="values">Setした設定値一覧</param>
        private void AdminSetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            AdminSetManager man = (App.Current as App).AdminSetMan;
            switch (code)
            {
                case AdminSetManager.Code.Success:
                    int i;
                    string cmd = String.Join(",", items);
                    // A successful Set updates the local copy from the values that were sent and
                    // then saves. The flag records which kind was set so AdminSaveCompleted pushes
                    // the matching data. Tour replies are recognized by the "ec10," prefix of the
                    // joined names.
                    if (cmd.StartsWith(PRESET_TOUR_PARAM.Substring(0, 5)))
                    {
                        // プリセットツアー情報の更新
                        presetTourInfo = PresetTourInfo.Parse(values);
                        isSavedPresetSetting = false;
                    }
                    else
                    {
                        // プリセット情報の更新
                        if (this.presetInfos != null && this.homeInfos != null && this.visibleAreaInfos != null)
                        {
                            // Only the entry whose rebuilt request string matches is replaced; a
                            // Set of preset 3, for example, replaces presetInfos[3] alone.
                            if (cmd.StartsWith(PRESET_INFO_PARAM.Substring(0, 5)))
                            {
                                for (i = 0; i < presetInfos.Length; i++)
                                {
                                    if (cmd.CompareTo(string.Format(PRESET_INFO_PARAM, i)) == 0)
                                    {
                                        presetInfos[i] = PresetInfo.Parse(values);
                                    }
                                }
                            }
                            else if (cmd.StartsWith(HOME_POSITION_PARAM.Substring(0, 5)))
                            {
                                for (i = 0; i < homeInfos.Length; i++)
                                {
                                    if (cmd.CompareTo(string.Format(HOME_POSITION_PARAM, i)) == 0)
                                    {
                                        homeInfos[i] = HomeInfo.Parse(values);
                                    }
                                }
                            }
                        }
                        // The flag is set even when the arrays were null and nothing was replaced.
                        isSavedPresetSetting = true;
                    }
                    // 変更した情報をデータベースに保存する
                    man.Save();
                    break;

                case AdminSetManager.Code.Denied:
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Warning_InsifficientPrivilege);
                    break;

                // A conflict drops the manager before reporting so it is not used again.
                case AdminSetManager.Code.Conflict:
                    (App.Current as App).AdminSetMan = null;
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Warning_Conflict);
                    break;

                case AdminSetManager.Code.Cancel:
                    break;

                default: // AdminSetManager.Code.Error.
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Error_Connection);
                    break;
            }
        }

        /// <summary>
        /// AdminSetのSave要求の完了処理
        /// </summary>
        /// <param name="code">処理結果</param>
        private void AdminSaveCompleted(AdminSetManager.Code code)
        {
            switch (code)
            {
                case AdminSetManager.Code.Success:
                    // Pushes what was just saved: either all presets with the first camera's home
                    // position and visible area, or the tour. The master control is then
                    // re-enabled and told to save its own settings.
                    if(this.isSavedPresetSetting)
                    {
                        Control_UserControl_PresetSettingMasterCtrl.SetPresetList(presetInfos, homeInfos[0], visibleAreaInfos[0]);
                    }
                    else
                    {
                        Control_UserControl_PresetSettingMasterCtrl.SetPresetTourInfo(presetTourInfo);
                    }
                    Control_UserControl_PresetSettingMasterCtrl.IsEnabled = true;
                    Control_UserControl_PresetSettingMasterCtrl.SaveSettings();
                    break;

                case AdminSetManager.Code.Denied:
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Warning_InsifficientPrivilege);
                    break;

                case AdminSetManager.Code.Conflict:
                    (App.Current as App).AdminSetMan = null;
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Warning_Conflict);
                    break;

                default: // AdminSetManager.Code.Error.
                    (App.Current as App).ShowMessageAndShutdown(PresetMessageBox.MessageCode.Error_Connection);
                    break;
            }

        }
        
        /// <summary>
        /// 背景全天映像取得成功時処理
        /// </summary>
        /// <param name="panoramaImageData">背景全天映像のデータ</param>
        private void GetPanoramaImageCompleted(byte[] panoramaImageData)
        {
            // Re-enables the whole page when the panorama step ends; the image data is not read,
            // so null is accepted.
            this.IsEnabled = true;
        }

        /// <summary>
        /// 背景全天映像取得失敗時処理
        /// </summary>
        /// <param name="exception">例外情報</param>
        private void GetPanoramaImageExcept(Exception exception)
        {
            System.Net.WebException wexception = exception as System.Net.WebException;

            if (wexception != null)
            {
                System.Net.HttpWebResponse response = wexception.Response as System.Net.HttpWebResponse;
                // A 404 means no panorama is registered and is treated as success so the page
                // still becomes usable; every other failure goes through the common network error
                // path.
                if (response != null && response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    // 背景全天映像未登録の場合はスルー
                    GetPanoramaImageCompleted(null);
                    return;
                }
            }

            NetworkExcept(exception);
        }

        /// <summary>
        /// プリセット編集マスター画面からプリセット情報またはプリセットポジション情報の再取得が呼び出された場合のイベントハンドラ
        /// </summary>
        /// <param name="presetIndex">プリセット情報一覧のインデックス。ホームポジションの場合は-1</param>
        private void ReloadPresetSetting(Int32 presetIndex)
        {
            AdminSetManager man = (App.Current as App).AdminSetMan;
            // The control stays disabled until the follow-up tour Get completes in
            // AdminGetCompleted. A non-negative index reloads that preset; any negative index
            // reloads the home position, which is always index 0.
            Control_UserControl_PresetSettingMasterCtrl.IsEnabled = false;
            if (presetIndex > -1)
            {
                // プリセット情報の再取得
                man.Get(string.Format(PRESET_INFO_PARAM, presetIndex).Split(new char[] { ',' }));
            }
            else
            {
                // プリセットポジション情報の再取得
                man.Get(string.Format(HOME_POSITION_PARAM, 0).Split(new char[] { ',' }));
            }
        }

        /// <summary>
        /// プリセット編集マスター画面からプリセット情報またはプリセットポジション情報の保存が呼び出された場合のイベントハンドラ
        /// </summary>
        /// <param name="info">登録する情報。nullの場合は保存を行わない</param>
        /// <param name="presetIndex">プリセット情報一覧のインデックス。ホームポジションの場合は-1</param>
        private void SavePresetSetting(PTZInfo info, Int32 presetIndex)
        {
            AdminSetManager man = (App.Current as App).AdminSetMan;

            (App.Current as App).MsgBoxEx.HideModeless();

            // A null info only hides the modeless message box and sends nothing.
            if (info != null)
            {
                // 情報保存中の画面操作禁止
                Control_UserControl_PresetSettingMasterCtrl.IsEnabled = false;
                if (presetIndex > -1)
                {
                    // プリセット情報の保存
                    string[] settings = new string[14];
                    // The 14 values line up one-to-one, in order, with the 14 item names of
                    // PRESET_INFO_PARAM, so a change to either list needs the same change to the
                    // other.
                    settings[ 0] = (info.IsApply ? "1" : "0");
                    settings[ 1] = info.PresetName;
                    settings[ 2] = info.PresetNameML;
                    settings[ 3] = "0";                    // サムネイル撮影フラグは常に"0"
                    // Pan, tilt and zoom are held in hundredths. int.MinValue marks an unset value
                    // and is sent as an empty string; otherwise 12345, for example, becomes 123.45
                    // before conversion.
                    settings[ 4] = (int.MinValue == info.Pan)  ? "" : DoubleForVBAdminTools.ConvertString((double)(info.Pan / 100.0) , true);
                    settings[ 5] = (int.MinValue == info.Tilt) ? "" : DoubleForVBAdminTools.ConvertString((double)(info.Tilt / 100.0), true);
                    settings[ 6] = (int.MinValue == info.Zoom) ? "" : DoubleForVBAdminTools.ConvertString((double)(info.Zoom / 100.0), true);
                    settings[ 7] = info.Brightness.ToString();
                    // Enum settings are sent as their numeric values.
                    settings[ 8] = ((int)info.Focus).ToString();
                    settings[ 9] = info.FocusValue.ToString();
                    settings[10] = ((int)info.ShadeCorrection).ToString();
                    settings[11] = ((int)info.WhiteBalance).ToString();
                    settings[12] = info.WhiteBalanceRGain.ToString();
                    settings[13] = info.WhiteBalanceBGain.ToString();
                    // The items carry the preset index, so index 5 writes ea00-5 through ea15-5.
                    man.Set(string.Format(PRESET_INFO_PARAM, presetIndex).Split(new char[] { ',' }), settings);
                }
                else
                {
                    // プリセットポジション情報の保存
                    string[] settings = new string[10];
                    // These are the same ten values without the preset-only fields, matching the
                    // ten items of HOME_POSITION_PARAM in order.
                    settings[0] = (int.MinValue == info.Pan)  ? "" : DoubleForVBAdminTools.ConvertString((double)(info.Pan / 100.0) , true);
                    settings[1] = (int.MinValue == info.Tilt) ? "" : DoubleForVBAdminTools.ConvertString((double)(info.Tilt / 100.0), true);
                    settings[2] = (int.MinValue == info.Zoom) ? "" : DoubleForVBAdminTools.ConvertString((double)(info.Zoom / 100.0), true);
                    settings[3] = info.Brightness.ToString();
                    settings[4] = ((int)info.Focus).ToString();
                    settings[5] = info.FocusValue.ToString();
                    settings[6] = ((int)info.ShadeCorrection).ToString();
                    settings[7] = ((int)info.WhiteBalance).ToString();
                    settings[8] = info.WhiteBalanceRGain.ToString();
                    settings[9] = info.WhiteBalanceBGain.ToString();
                    // The home position is always written for index 0, however many cameras were
                    // counted.
                    man.Set(string.Format(HOME_POSITION_PARAM, 0).Split(new char[] { ',' }), settings);
                }
            }
        }

        /// <summary>
        /// プリセット編集マスター画面からプリセットツアー情報の保存が呼び出された場合のイベントハンドラ
        /// </summary>
        /// <param name="presetTourInfo">登録するプリセットツアー情報。nullの場合は保存を行わない</param>
        private void SavePresetTourSetting(PresetTourInfo presetTourInfo)
        {
            AdminSetManager man = (App.Current as App).AdminSetMan;

            // A null tour sends nothing and leaves the control enabled.
            if (presetTourInfo != null)
            {
                // 情報保存中の画面操作禁止
                Control_UserControl_PresetSettingMasterCtrl.IsEnabled = false;
                // プリセットツアー情報の保存
                string[] settings = new string[2];

                settings[0] = presetTourInfo.AutoPresetTour.ToString();
                // The second value starts empty and collects one "preset:speed:pause" entry per
                // non-null schedule slot, separated by commas with none leading; if there are no
                // slots it stays empty.
                settings[1] = string.Empty;
                if (presetTourInfo.PresetTourSchedule != null)
                {
                    for (int i = 0; i < presetTourInfo.PresetTourSchedule.Length; i++)
                    {
                        if (presetTourInfo.PresetTourSchedule[i] != null)
                        {
                            if (string.IsNullOrEmpty(settings[1]) == false)
                            {
                                settings[1] += ",";
                            }
                            // The pan/tilt speed goes in the high four bits and the zoom speed in
                            // the low four. For example, 3 and 5 give 48 + 5 = 53, so preset 2
                            // with a pause of 10 becomes "2:53:10". Each speed fits its four bits
                            // only in the range 0 to 15.
                            byte speedtonejido = (byte)(presetTourInfo.PresetTourSchedule[i].RealPanTiltSpeed << 4);
                            speedtonejido += (byte)(presetTourInfo.PresetTourSchedule[i].RealZoomSpeed);
                            settings[1] += (presetTourInfo.PresetTourSchedule[i].PresetNumber.ToString() + ":");
                            settings[1] += (speedtonejido.ToString() + ":");
                            settings[1] += (presetTourInfo.PresetTourSchedule[i].PauseTime.ToString());
                        }
                    }
                }
                // Both tour items are sent together. AdminSetCompleted recognizes the reply by its
                // prefix and stores it as the new tour info before saving.
                man.Set(PRESET_TOUR_PARAM.Split(new char[] { ',' }), settings);
            }
        }
    }
}
