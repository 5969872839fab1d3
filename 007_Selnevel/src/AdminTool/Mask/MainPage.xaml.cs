/*
 * Runs the privacy-mask settings page. It opens the camera server, and on the first camera
 * information it opens the admin CGI connection, reads the mask colour parameter and then the mask
 * parameters, starts the video stream and panorama image, and enables the screen. The panorama
 * control receives each admin Get result before this page and reports mask changes through
 * MaskInfoUpdated. That handler keeps maskInfos and maskColorType as the copy that Save
 * serializes. Edits clear IsSavedSetting, and Save runs Set, then Save, then the same
 * colour-then-data read, which marks the page saved again. Moving the camera to a mask waits for
 * the control right, with moveMaskNum holding the target until the reply arrives.
 */
using System;
using System.Globalization;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Mask
{
    /// <summary>
    /// プライバシーゾーン設定画面
    /// 起動の流れ: カメラサーバー接続 → 初回のカメラ情報 → 管理CGI接続 → マスク色(ma01) → マスク設定(ma10～ma19)
    /// → 映像・パノラマ画像の取得 → 画面有効化
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>マスク色の取得パラメタ</summary>
        private const string MASK_COLOR_PARAM = "ma01";
        /// <summary>マスク設定の取得パラメタ</summary>
        private const string MASK_DATA_PARAM = "ma10,ma12,ma13,ma14,ma15,ma17,ma18,ma19";
        /// <summary>プライバシーゾーンの総数</summary>
        private const int MASK_COUNT = 8;

        /// <summary>マスク位置の基準画像サイズ</summary>
        private static readonly Size BaseImageSize = MaskInfo.ConvertImageSizeTypeToSize(MaskInfo.ImageSizeType.VGA);

        /// <summary>マスク情報 (パノラマコントロールに通知された内容の写し。保存に使う)</summary>
        private MaskInfo[] maskInfos = new MaskInfo[MASK_COUNT];
        /// <summary>マスク色</summary>
        private MaskInfo.ColorType maskColorType = MaskInfo.DefaultColor;
        /// <summary>パンチルト可能なカメラか</summary>
        private bool isControlablePT = true;
        /// <summary>初回のカメラ情報取得か</summary>
        private bool isFirstCameraInfoLoading = true;
        /// <summary>初回のマスク設定取得か</summary>
        private bool isFirstMaskLoading = true;
        /// <summary>最新のカメラ位置</summary>
        private int currentPan = int.MinValue;
        /// <summary>
        /// Stays int.MinValue until a camera information update includes the value.
        /// SetCurrentPosition copies whatever is here, so a mask placed before the first update
        /// gets int.MinValue angles.
        /// </summary>
        private int currentTilt = int.MinValue;
        private int currentZoom = int.MinValue;
        /// <summary>制御権を得たらカメラを向けるマスクの番号 (-1:なし)</summary>
        private int moveMaskNum = -1;
        /// <summary>ネットワークエラーが発生しているか</summary>
        private bool isOccurredNetworkError = false;
        /// <summary>画面項目の更新中か (更新による変更イベントを無視する)</summary>
        private bool isUpdatingControls = false;

        /// <summary>
        /// MainPage コンストラクタ
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            TextFormattingModeSetup.SetTextFormattingMode(this);

            // Builds the colour list from every ColorType except OutOfRange. The text comes from
            // the resource "Other_Color" plus the enum name, and Tag holds the enum that the
            // selection handler and UpdateColorControl compare against.
            foreach (MaskInfo.ColorType colorType in Enum.GetValues(typeof(MaskInfo.ColorType)))
            {
                if (colorType != MaskInfo.ColorType.OutOfRange)
                {
                    Control_ComboBox_Color.Items.Add(new ComboBoxItem() { Content = TryFindResource("Other_Color" + colorType), Tag = colorType });
                }
            }
            // Input ranges are relative to the base image: Left and Top run from 0 to size minus
            // 1, and Width and Height from 1 to size. For 640x480 that gives Left 0..639 and Width
            // 1..640. CheckValue enforces these bounds inclusively.
            Control_RengeLabel_Left.SetRenge(0, BaseImageSize.Width - 1);
            Control_RengeLabel_Top.SetRenge(0, BaseImageSize.Height - 1);
            Control_RengeLabel_Width.SetRenge(1, BaseImageSize.Width);
            Control_RengeLabel_Height.SetRenge(1, BaseImageSize.Height);
            // Starts with no mask selected, so Delete, Apply, location entry and Set are disabled
            // and the text boxes are empty.
            UpdateMaskControls(null, true);
        }

        /// <summary>
        /// パンチルト可能なカメラかを設定する
        /// </summary>
        /// <param name="isControlablePT">true:パンチルト可能</param>
        public void SetControlablePT(bool isControlablePT)
        {
            // The flag also decides whether WideCameraType returns a value, whether
            // SetCurrentPosition uses the live position, and whether MoveCameraToMask does
            // anything.
            this.isControlablePT = isControlablePT;
            Control_UserControl_Panorama.SetControlablePT(isControlablePT);
            Control_UserControl_Video.CurrentControlablePT = isControlablePT;
        }

        /// <summary>
        /// 16:9映像のカメラでズームを4:3の画角に換算する機種 (それ以外は null)
        /// </summary>
        private AngleTable.CameraType? WideCameraType
        {
            get
            {
                App app = Application.Current as App;
                // Returns null when the video series is not Video7 (set from the video list in
                // CameraInformationCompleted) or when the camera cannot pan and tilt. In that case
                // zoom values are stored and sent without conversion.
                if (app.VideoSeries != ImageSizeForVBAdminTools.VideoSeriesType.Video7 || !isControlablePT)
                {
                    return null;
                }
                // The angle table type is picked from the application's camera type. It is then
                // passed to every 4:3/16:9 zoom conversion and to MaskSettingValues.GetValues.
                return (app.CameraType == ConnectionData.CameraType.Mulan) ? AngleTable.CameraType.MulanAndTerus : AngleTable.CameraType.NecAndSelnevel;
            }
        }

        #region 起動

        /// <summary>
        /// 画面読込完了：通知を登録してカメラサーバーに接続する
        /// </summary>
        private void Page_Title_Main_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first keeps the wiring below to a single run. If Loaded were raised again,
            // every handler would be added twice and each event handled twice.
            Loaded -= Page_Title_Main_Loaded;
            AdminSetManager adminSetMan = (Application.Current as App).AdminSetMan;
            WVHttpManager wvHttpMan = (Application.Current as App).WVHttpMan;
            SelectMaskPanoramaControl panorama = Control_UserControl_Panorama;

            // カメラ操作・映像表示
            Control_CommonControl_Camera.ScreenLock += Control_UserControl_Video.ScreenLock;
            // A resize goes both to the video control and to the App, which keeps the display
            // size.
            Control_CommonControl_Camera.ScreenResize += Control_UserControl_Video.ScreenResize;
            Control_CommonControl_Camera.ScreenResize += (Application.Current as App).ChangeDisplayImageSize; // 画像表示サイズを保持
            Control_CommonControl_Camera.ClaimControlRight = wvHttpMan.ClaimCameraControlRight;
            Control_CommonControl_Camera.YieldControlRight = wvHttpMan.YieldCameraControlRight;
            Control_CommonControl_Camera.CtrlCamera = wvHttpMan.ControlCamera;
            Control_CommonControl_Camera.ChangeSession = wvHttpMan.ChangeSession;
            Control_UserControl_Video.Control_CommonControl_Video.ControlCamera = wvHttpMan.ControlCamera;
            Control_UserControl_Video.PreviewFrameMoved += SetSelectedMaskLocation;
            Control_UserControl_Video.PreviewMouseWheel += Control_CommonControl_Camera.OnPreviewMouseWheel;
            PreviewKeyDown += Control_UserControl_Video.OnKeyDown;
            PreviewKeyUp += Control_UserControl_Video.OnKeyUp;
            GotKeyboardFocus += Control_UserControl_Video.OnGotKeyboardFocus;

            // マスク操作
            panorama.MaskInfoUpdated += MaskInfoUpdated;
            // The panorama control owns mask selection and editing. These handlers mirror its
            // changes into this page and react to user selection and drag.
            panorama.MaskSelected += MaskSelected;
            panorama.MaskDragMoved += MaskDragMoved;
            panorama.MaskDragLeft += MaskDragLeft;
            panorama.StartMaskSelectionByUser += StartMaskSelectionByUser;
            panorama.MaskSelectionCompletedByUser += MaskSelectionCompletedByUser;

            // カメラ情報・映像・制御の通知
            wvHttpMan.OpenCameraServerCompleted += OpenCameraServerCompleted;
            // Session, camera information and stream failures all go to NetworkExcept, which
            // reports only the first one.
            wvHttpMan.ControlSessionExcept += NetworkExcept;
            wvHttpMan.ChangeSessionCompleted += Control_CommonControl_Camera.ChangeSessionCompleted;
            wvHttpMan.ChangeSessionExcept += NetworkExcept;
            // Multicast handlers run in subscription order, so the panorama, video and camera
            // controls see each update before this page's CameraInformationCompleted.
            wvHttpMan.GetCameraInformationStreamCompleted += panorama.CameraInformationCompleted;
            wvHttpMan.GetCameraInformationStreamCompleted += Control_UserControl_Video.CameraInformationCompleted;
            wvHttpMan.GetCameraInformationStreamCompleted += Control_UserControl_Video.Control_CommonControl_Video.CameraInformationCompleted;
            wvHttpMan.GetCameraInformationStreamCompleted += Control_CommonControl_Camera.CameraInformationCompleted;
            wvHttpMan.GetCameraInformationStreamCompleted += CameraInformationCompleted;
            wvHttpMan.GetCameraInformationStreamExcept += NetworkExcept;
            wvHttpMan.ReceiveVideoStreamImageCompleted += Control_UserControl_Video.VideoImageCompleted;
            wvHttpMan.ReceiveVideoStreamExcept += NetworkExcept;
            wvHttpMan.GetPanoramaImageCompleted += GetPanoramaImageCompleted;
            wvHttpMan.GetPanoramaImageExcept += GetPanoramaImageExcept;
            wvHttpMan.ControlCameraExcept += ControlCameraExcept;
            wvHttpMan.ClaimCameraControlRightCompleted += ClaimControlRightCompleted;
            wvHttpMan.ControlRightExcept += ControlRightExcept;

            // 管理CGIの通知 (マスク設定はパノラマコントロールが先に受ける)
            adminSetMan.OpenCompleted += AdminOpenCompleted;
            adminSetMan.OpenExcept += AdminException;
            // The panorama control is subscribed before this page. It has therefore taken the mask
            // values before AdminGetCompleted reads Select and maskInfos to refresh the inputs.
            adminSetMan.GetCompleted += panorama.AdminGetCompleted;
            adminSetMan.GetCompleted += AdminGetCompleted;
            adminSetMan.SetCompleted += AdminSetCompleted;
            adminSetMan.SaveCompleted += AdminSaveCompleted;
            adminSetMan.Except += AdminException;

            // マスクの位置は640x480の映像上で指定する
            wvHttpMan.OpenCameraServer(new ControlSessionParameter()
            {
                VidType = new VideoType() { Width = (int)BaseImageSize.Width, Height = (int)BaseImageSize.Height }
            });
        }

        /// <summary>
        /// カメラサーバー接続完了：カメラ情報の取得を開始する
        /// </summary>
        private void OpenCameraServerCompleted()
        {
            WVHttpManager wvHttpMan = (Application.Current as App).WVHttpMan;
            if (wvHttpMan != null)
            {
                // Starts the repeating camera information retrieval. Each result reaches every
                // GetCameraInformationStreamCompleted subscriber, this page last.
                wvHttpMan.StartGetCameraInformation((string[])null, CameraInformation.CameraInformationType.Info, 30);
            }
        }

        /// <summary>
        /// カメラ情報：カメラ位置と映像の種類を保持し、初回は管理CGIに接続する
        /// </summary>
        private void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] operators;
            // A null entry means the item was absent from this update, so the matching field keeps
            // its previous value.
            object[] values = cameraInfo.GetLastCameraInformationArray(
                new string[] { "c.1.pan", "c.1.tilt", "c.1.zoom", "v.list" },
                new Type[] { typeof(int), typeof(int), typeof(int), typeof(string) },
                out operators);
            if (values[0] != null) currentPan = (int)values[0];
            if (values[1] != null) currentTilt = (int)values[1];
            if (values[2] != null) currentZoom = (int)values[2];
            // A video list containing "x720" or "x1080" (for example "1280x720") marks the camera
            // as the Video7 series; any other list gives QuickCamControl. WideCameraType depends
            // on this.
            if (values[3] != null)
            {
                // 16:9の映像を持つカメラはズームを4:3の画角に換算する
                string videoList = (string)values[3];
                (Application.Current as App).VideoSeries = (videoList.Contains("x720") || videoList.Contains("x1080"))
                    ? ImageSizeForVBAdminTools.VideoSeriesType.Video7 : ImageSizeForVBAdminTools.VideoSeriesType.QuickCamControl;
            }

            // Only the first update opens the admin CGI, so the camera position and video series
            // are already known when the masks load. Later updates only refresh pan, tilt and
            // zoom.
            if (isFirstCameraInfoLoading)
            {
                // 起動位置と可動範囲が決まってからマスク設定を読む
                isFirstCameraInfoLoading = false;
                (Application.Current as App).AdminSetMan.Open();
            }
        }

        /// <summary>
        /// パノラマ画像取得完了
        /// </summary>
        private void GetPanoramaImageCompleted(byte[] panoramaImageData)
        {
            (Application.Current as App).IsRegisteredPanorama = (panoramaImageData != null) && (panoramaImageData.Length > 0);
            // The panorama control is updated on the UI thread through Dispatcher.Invoke.
            // IsRegisteredPanorama is true only for non-null, non-empty data.
            Dispatcher.Invoke(new Action(() => Control_UserControl_Panorama.GetPanoramaImageCompleted(panoramaImageData)));
        }

        /// <summary>
        /// パノラマ画像取得エラー (未登録の404は無視する)
        /// </summary>
        private void GetPanoramaImageExcept(Exception exception)
        {
            // A 404 means no panorama image is registered, which is not treated as an error. Any
            // other exception, including a non-HTTP one, goes to NetworkExcept.
            HttpWebResponse response = (exception is WebException) ? ((WebException)exception).Response as HttpWebResponse : null;
            if ((response != null) && (response.StatusCode == HttpStatusCode.NotFound))
            {
                (Application.Current as App).IsRegisteredPanorama = false;
                return;
            }
            NetworkExcept(exception);
        }

        #endregion

        #region 管理CGI

        /// <summary>
        /// 管理CGI接続完了：マスク設定を読む
        /// </summary>
        private void AdminOpenCompleted(AdminSetManager.Code code)
        {
            AdminSetManager adminSetMan = (Application.Current as App).AdminSetMan;
            // The colour parameter is always requested first. AdminGetCompleted requests the mask
            // parameters only after the colour reply arrives.
            switch (code)
            {
                case AdminSetManager.Code.Seccess:
                    adminSetMan.Get(new string[] { MASK_COLOR_PARAM });
                    break;

                // The question is asked synchronously on the UI thread, so isTakeOver is set
                // before it is tested below.
                case AdminSetManager.Code.AdminAlreadyOpen:
                    bool isTakeOver = false;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        isTakeOver = MessageBoxResult.Yes == ShowMessage(MaskMessageBox.MessageCode.Information_AdminConflict);
                    }));
                    if (isTakeOver)
                    {
                        // 他の接続を閉じてから開き直す
                        adminSetMan.CloseCompleted += AdminCloseCompleted;
                        // CloseCompleted is subscribed only for this forced close.
                        // AdminCloseCompleted removes the subscription and opens again, which
                        // leads back into AdminOpenCompleted.
                        adminSetMan.Close(true);
                    }
                    else
                    {
                        (Application.Current as App).ApplicationDisabled();
                    }
                    break;

                default:
                    // Any other open result becomes a connection error that disables the page.
                    AdminException(code);
                    break;
            }
        }

        /// <summary>
        /// 管理CGI切断完了：開き直す
        /// </summary>
        private void AdminCloseCompleted(AdminSetManager.Code code)
        {
            AdminSetManager adminSetMan = (Application.Current as App).AdminSetMan;
            // Unsubscribing first stops a later, unrelated close from triggering another Open.
            adminSetMan.CloseCompleted -= AdminCloseCompleted;
            if (code == AdminSetManager.Code.Seccess)
            {
                adminSetMan.Open();
            }
            else
            {
                AdminException(code);
            }
        }

        /// <summary>
        /// 管理CGI取得完了：マスク色の次にマスク設定を読み、読み終えたら画面に反映する
        /// </summary>
        private void AdminGetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            // A failed read shows the load-settings message unless the code maps to a more
            // specific warning in AdminException.
            if (code != AdminSetManager.Code.Seccess)
            {
                AdminException(code, MaskMessageBox.MessageCode.Error_LoadSettings);
                return;
            }

            // The request is identified by joining the returned item names. "ma01" alone is the
            // colour reply, which chains into the mask read. The full mask list finishes loading.
            // Any other item list is ignored here.
            string itemList = string.Join(",", items);
            if (itemList == MASK_COLOR_PARAM)
            {
                (Application.Current as App).AdminSetMan.Get(MASK_DATA_PARAM.Split(','));
            }
            else if (itemList == MASK_DATA_PARAM)
            {
                WVHttpManager wvHttpMan = (Application.Current as App).WVHttpMan;
                // Without the camera connection the load stops and the panels stay disabled.
                if (wvHttpMan == null)
                {
                    return;
                }
                // Video and panorama fetching start only after the first mask load. Reloads after
                // Save or ReloadSettings skip this.
                if (isFirstMaskLoading)
                {
                    isFirstMaskLoading = false;
                    wvHttpMan.StartReceiveVideoStream(new VideoStreamParameter());
                    wvHttpMan.GetPanoramaImage(new PanoramaImageParameter());
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    (Application.Current as App).IsSavedSetting = true;
                    // The refresh runs on the UI thread. The loaded values match the camera, so
                    // the page is marked saved. The setting panel that Save and ReloadSettings
                    // disabled is enabled again.
                    int select = Control_UserControl_Panorama.Select;
                    // A negative Select means no selection, which clears and disables the inputs.
                    UpdateMaskControls((select < 0) ? null : maskInfos[select], true);
                    Control_CommonControl_Camera.SetAdminControlFirstStatus(true);
                    Control_StackPanel_Setting.IsEnabled = true;
                    Control_StackPanel_Main.IsEnabled = true;
                }));
            }
        }

        /// <summary>
        /// 管理CGI設定完了：カメラに保存する
        /// </summary>
        private void AdminSetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            // The save chain is Set, then Save here, then AdminSaveCompleted re-reading from the
            // colour parameter. A failure at any step goes to AdminException, which disables the
            // page.
            if (code != AdminSetManager.Code.Seccess)
            {
                AdminException(code);
                return;
            }
            (Application.Current as App).AdminSetMan.Save();
        }

        /// <summary>
        /// 管理CGI保存完了：保存した設定を読み直す
        /// </summary>
        private void AdminSaveCompleted(AdminSetManager.Code code)
        {
            // After a successful save the settings are read back in full, and that read ends by
            // enabling the setting panel again.
            if (code != AdminSetManager.Code.Seccess)
            {
                AdminException(code);
                return;
            }
            (Application.Current as App).IsSavedSettingOnce = true;
            (Application.Current as App).AdminSetMan.Get(new string[] { MASK_COLOR_PARAM });
        }

        /// <summary>
        /// 管理CGIエラー
        /// </summary>
        private void AdminException(AdminSetManager.Code code)
        {
            // Uses the generic connection message as the fallback for codes without a specific
            // warning.
            AdminException(code, MaskMessageBox.MessageCode.Error_Connection);
        }

        /// <summary>
        /// 管理CGIエラー：結果コードに応じたメッセージを出して画面を無効化する
        /// </summary>
        private void AdminException(AdminSetManager.Code code, MaskMessageBox.MessageCode defaultMessage)
        {
            // Nothing is shown while the application is disconnecting or already gone.
            if (Application.Current == null || (Application.Current as App).IsDisconnecting)
            {
                return;
            }
            MaskMessageBox.MessageCode messageCode = defaultMessage;
            switch (code)
            {
                // Success needs no message. Only conflict, privilege and authentication codes
                // replace the default message.
                case AdminSetManager.Code.Seccess:
                    return;
                case AdminSetManager.Code.AdminAlreadyOpen:
                    messageCode = MaskMessageBox.MessageCode.Warning_Conflict;
                    break;
                case AdminSetManager.Code.NoPriv:
                    messageCode = MaskMessageBox.MessageCode.Warning_InsifficientPrivilege;
                    break;
                case AdminSetManager.Code.AuthenticationAdminFailed:
                    messageCode = MaskMessageBox.MessageCode.Warning_CameraAuthentication;
                    break;
            }
            (Application.Current as App).ShowMessageAndDisabled(messageCode);
        }

        #endregion

        #region カメラ制御

        /// <summary>
        /// 制御権の応答：得られなければ警告し、マスクへカメラを向ける要求中なら向ける。ドラッグ中の応答はパノラマへ渡す
        /// </summary>
        private void ClaimControlRightCompleted(string responseValue)
        {
            // The pending target is taken and cleared before the reply is checked, so a refused or
            // failed claim never moves the camera later.
            int maskNum = moveMaskNum;
            moveMaskNum = -1;
            // A reply that does not contain "enabled" means the control right was not granted. The
            // warning is shown and no move is made.
            if (!responseValue.Contains("enabled"))
            {
                Dispatcher.Invoke(new Action(() => ShowMessage(MaskMessageBox.MessageCode.Warning_CanNotGetCameraControlRight)));
            }
            else if (maskNum >= 0)
            {
                // Deleted (null) or empty masks are skipped, so the camera stays put.
                MaskInfo info = maskInfos[maskNum];
                WVHttpManager wvHttpMan = (Application.Current as App).WVHttpMan;
                if (info != null && !info.IsEmpty && wvHttpMan != null)
                {
                    AngleTable.CameraType? wideCameraType = WideCameraType;
                    // Mask zoom is kept in 4:3 terms. For wide cameras it is converted to the 16:9
                    // value before it is sent, the reverse of SetCurrentPosition.
                    int zoom = wideCameraType.HasValue ? AngleConversion.ConvertAngle4_3To16_9(info.Zoom, wideCameraType.Value) : info.Zoom;
                    wvHttpMan.ControlCamera(new ControlCameraParameter()
                    {
                        Pan = info.Pan.ToString(CultureInfo.InvariantCulture),
                        Tilt = info.Tilt.ToString(CultureInfo.InvariantCulture),
                        Zoom = zoom.ToString(CultureInfo.InvariantCulture)
                    });
                }
            }
            // Every reply is also passed to the panorama, including refusals, so it can finish or
            // undo a drag.
            Control_UserControl_Panorama.ClaimControlRightCompleted(responseValue);
        }

        /// <summary>
        /// 制御権要求エラー
        /// </summary>
        private void ControlRightExcept(Exception exception)
        {
            // Clears the pending target so a later successful claim does not move to a stale mask.
            moveMaskNum = -1;
            Control_UserControl_Panorama.ControlRightExcept(exception);
            Dispatcher.Invoke(new Action(() => ShowMessage(MaskMessageBox.MessageCode.Warning_CanNotGetCameraControlRight)));
        }

        /// <summary>
        /// カメラ制御エラー
        /// </summary>
        private void ControlCameraExcept(Exception exception)
        {
            // Camera command failures only warn. They do not disable the page the way
            // NetworkExcept does.
            Dispatcher.Invoke(new Action(() => ShowMessage(MaskMessageBox.MessageCode.Error_OperateCamera)));
        }

        /// <summary>
        /// 制御権を取ってからカメラをマスクの位置へ向ける
        /// </summary>
        private void MoveCameraToMask(int maskNum)
        {
            // Nothing happens for fixed cameras or when no mask is selected.
            if (!isControlablePT || maskNum < 0)
            {
                return;
            }
            // The target is stored before the claim. ClaimControlRightCompleted moves the camera
            // once the right is granted.
            moveMaskNum = maskNum;
            (Application.Current as App).WVHttpMan.ClaimCameraControlRight();
        }

        /// <summary>
        /// ネットワークエラー：最初の1回だけメッセージを出して画面を無効化する
        /// </summary>
        private void NetworkExcept(Exception exception)
        {
            // isOccurredNetworkError is never reset here, so only the first network error is
            // reported and later ones are dropped.
            if (Application.Current == null || (Application.Current as App).IsDisconnecting || isOccurredNetworkError)
            {
                return;
            }
            isOccurredNetworkError = true;
            // Used for non-HTTP failures and for status codes not listed below.
            MaskMessageBox.MessageCode messageCode = MaskMessageBox.MessageCode.Error_Connection;
            WebException webException = exception as WebException;
            if (webException != null)
            {
                HttpWebResponse response = webException.Response as HttpWebResponse;
                if (response != null)
                {
                    // 401 and 407 map to the authentication warning and 403 to the privilege
                    // warning.
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.ProxyAuthenticationRequired:
                            messageCode = MaskMessageBox.MessageCode.Warning_CameraAuthentication;
                            break;
                        case HttpStatusCode.Forbidden:
                            messageCode = MaskMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;
                    }
                }
                // A timeout overrides any status-based choice with the could-not-connect warning.
                if (webException.Status == WebExceptionStatus.Timeout)
                {
                    messageCode = MaskMessageBox.MessageCode.Warning_CouldNotConnect;
                }
            }
            (Application.Current as App).ShowMessageAndDisabled(messageCode);
        }

        #endregion

        #region マスク操作

        /// <summary>
        /// マスク情報の更新を写す (SelectMaskPanoramaControl.SetMaskInfo と同じ規則)。
        /// 位置を変えた更新ではカメラから読んだ角度を引き継がない
        /// </summary>
        private void MaskInfoUpdated(MaskInfo info, int maskNum, MaskInfo.ItemFlag setItem)
        {
            // Mask numbers outside 0..MASK_COUNT-1 are ignored.
            if (maskNum < 0 || maskNum >= MASK_COUNT)
            {
                return;
            }
            // A null update clears the slot. Save receives null for that mask.
            if (info == null)
            {
                maskInfos[maskNum] = null;
                return;
            }
            // Creates the page's copy on the first update for this slot.
            if (maskInfos[maskNum] == null)
            {
                maskInfos[maskNum] = new MaskInfo();
            }
            // ItemFlag.None is what the Delete button sends. The slot is kept but its location
            // items are overwritten from a fresh MaskInfo.
            if (setItem == MaskInfo.ItemFlag.None)
            {
                info = new MaskInfo();
                setItem = MaskInfo.ItemFlag.LocationItems;
            }
            // Copies only the flagged items, following the same rule as the panorama control.
            maskInfos[maskNum].SetInfo(info, setItem, isControlablePT);
            // Degree values come only with location updates. They are taken from the update, so
            // angles read earlier from the camera are not carried over.
            if ((setItem & MaskInfo.ItemFlag.LocationItems) != 0)
            {
                maskInfos[maskNum].DegLeft = info.DegLeft;
                maskInfos[maskNum].DegTop = info.DegTop;
                maskInfos[maskNum].DegWidth = info.DegWidth;
                maskInfos[maskNum].DegHeight = info.DegHeight;
                maskInfos[maskNum].isUseSubstituteValue = info.isUseSubstituteValue;
            }
            // The colour is shared by all masks, so it goes to the page-wide maskColorType and the
            // combo box is refreshed.
            if ((setItem & MaskInfo.ItemFlag.MaskColorType) != 0)
            {
                maskColorType = info.MaskColorType;
                UpdateColorControl();
            }
        }

        /// <summary>
        /// マスク選択：プレビュー枠と入力項目に反映する
        /// </summary>
        private void MaskSelected(MaskInfo info)
        {
            UpdateMaskControls(info, true);
        }

        /// <summary>
        /// ユーザーによるマスク選択の開始：未保存なら破棄の確認をして読み直す (いいえなら選択を取り消す)
        /// </summary>
        private void StartMaskSelectionByUser()
        {
            // No prompt is needed when nothing is unsaved.
            if ((Application.Current as App).IsSavedSetting)
            {
                return;
            }
            if (MessageBoxResult.Yes != ShowMessage(MaskMessageBox.MessageCode.Information_SelectWithoutSavingAndCancel))
            {
                // The exception propagates back into the panorama control's call, and per the
                // summary answering No cancels the selection.
                throw new UserCancelException();
            }
            // Saying Yes discards edits by reloading from the camera.
            ReloadSettings();
        }

        /// <summary>
        /// ユーザーによるマスク選択の完了：カメラを選択したマスクへ向ける
        /// </summary>
        private void MaskSelectionCompletedByUser()
        {
            // Select may be -1, which MoveCameraToMask ignores.
            MoveCameraToMask(Control_UserControl_Panorama.Select);
        }

        /// <summary>
        /// パノラマ上のマスクのドラッグ移動
        /// </summary>
        private void MaskDragMoved(MaskInfo info, MaskInfo.ItemFlag setItem)
        {
            (Application.Current as App).IsSavedSetting = false;
        }

        /// <summary>
        /// パノラマ上のマスクのドラッグ終了：カメラを移動先へ向ける (制御権が得られなければパノラマが元に戻す)
        /// </summary>
        private void MaskDragLeft()
        {
            // Unlike MoveCameraToMask, there is no pan-tilt or selection check here. The claim
            // reply is always forwarded to the panorama.
            moveMaskNum = Control_UserControl_Panorama.Select;
            (Application.Current as App).WVHttpMan.ClaimCameraControlRight();
        }

        /// <summary>
        /// 選択中のマスクを、今の映像 (カメラ位置) 上の位置にする (映像上のプレビュー枠の移動・リサイズ、数値入力)
        /// </summary>
        private void SetSelectedMaskLocation(MaskInfo info, MaskInfo.ItemFlag item)
        {
            // Edits apply only to the selected mask.
            int select = Control_UserControl_Panorama.Select;
            if (select < 0)
            {
                return;
            }
            // The new frame is tied to the current camera position, so pan, tilt and zoom are set
            // before the mask is updated.
            SetCurrentPosition(info);
            // The Pan, Tilt and Zoom flags are added to the edited items so the panorama stores
            // the position together with the frame.
            Control_UserControl_Panorama.SetMask(info, select, item | MaskInfo.ItemFlag.Pan | MaskInfo.ItemFlag.Tilt | MaskInfo.ItemFlag.Zoom);
            (Application.Current as App).IsSavedSetting = false;
            // isOverlay is false so the preview frame being dragged or resized is not reset
            // underneath the user.
            UpdateMaskControls(maskInfos[select], false);
        }

        /// <summary>
        /// マスクのパンチルトズームを今のカメラ位置にする (パンチルトできないカメラは正面)
        /// </summary>
        private void SetCurrentPosition(MaskInfo info)
        {
            // Cameras without pan and tilt store pan 0, tilt 0 and a fixed zoom value.
            if (!isControlablePT)
            {
                info.Pan = 0;
                info.Tilt = 0;
                info.Zoom = MaskInfo.ZOOM_POSOTION_VALUE;
                return;
            }
            AngleTable.CameraType? wideCameraType = WideCameraType;
            info.Pan = currentPan;
            info.Tilt = currentTilt;
            // The camera reports zoom in 16:9 terms on wide cameras. It is converted back to 4:3
            // for storage, matching the conversion in ClaimControlRightCompleted.
            info.Zoom = wideCameraType.HasValue ? AngleConversion.ConvertAngle16_9To4_3(currentZoom, wideCameraType.Value) : currentZoom;
        }

        /// <summary>
        /// 追加：今の映像に既定の枠でマスクを追加する
        /// </summary>
        private void Control_Button_Add_Click(object sender, RoutedEventArgs e)
        {
            // The limit counts the masks the panorama shows, not the slots in maskInfos.
            if (Control_UserControl_Panorama.VisibleMaskCount >= MASK_COUNT)
            {
                ShowMessage(MaskMessageBox.MessageCode.Warning_PrivacyMask);
                return;
            }
            // A new mask gets the default frame and the shared colour.
            MaskInfo info = MaskInfo.Default;
            info.MaskColorType = maskColorType;
            SetCurrentPosition(info);
            // Adding is refused when a non-empty mask already has identical location items at this
            // camera position.
            foreach (MaskInfo maskInfo in maskInfos)
            {
                if (maskInfo != null && !maskInfo.IsEmpty && maskInfo.Equals(info, MaskInfo.ItemFlag.LocationItems))
                {
                    ShowMessage(MaskMessageBox.MessageCode.Warning_AddMaskBySameParameter);
                    return;
                }
            }
            Control_UserControl_Panorama.AddMaskRectangle(info);
            (Application.Current as App).IsSavedSetting = false;
        }

        /// <summary>
        /// 削除：確認のうえ選択中のマスクを消す
        /// </summary>
        private void Control_Button_Delete_Click(object sender, RoutedEventArgs e)
        {
            int select = Control_UserControl_Panorama.Select;
            // The || short-circuits, so no confirmation is asked when nothing is selected.
            if (select < 0 || MessageBoxResult.Yes != ShowMessage(MaskMessageBox.MessageCode.Information_ConfirmDelete))
            {
                return;
            }
            // The None flag makes MaskInfoUpdated treat this as a deletion.
            Control_UserControl_Panorama.SetMask(new MaskInfo(), select, MaskInfo.ItemFlag.None);
            (Application.Current as App).IsSavedSetting = false;
        }

        /// <summary>
        /// 適用の切替
        /// </summary>
        private void Control_CheckBox_Apply_Click(object sender, RoutedEventArgs e)
        {
            if (Control_UserControl_Panorama.Select < 0)
            {
                return;
            }
            // The panorama control applies the change and reports it back through MaskInfoUpdated.
            Control_UserControl_Panorama.SetMaskApply(Control_CheckBox_Apply.IsChecked == true);
            (Application.Current as App).IsSavedSetting = false;
        }

        /// <summary>
        /// 色の変更 (全マスク共通)
        /// </summary>
        private void Control_ComboBox_Color_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // isUpdatingControls ignores the SelectionChanged raised when UpdateColorControl sets
            // SelectedItem, so loading a colour does not mark the page unsaved.
            ComboBoxItem item = Control_ComboBox_Color.SelectedItem as ComboBoxItem;
            if (isUpdatingControls || item == null)
            {
                return;
            }
            // The colour applies to all masks. The page's copy changes when the panorama reports
            // MaskColorType through MaskInfoUpdated.
            Control_UserControl_Panorama.SetMaskColor((MaskInfo.ColorType)item.Tag);
            (Application.Current as App).IsSavedSetting = false;
        }

        /// <summary>
        /// 数値入力の設定：範囲を確認して選択中のマスクの位置・サイズにする
        /// </summary>
        private void Control_Button_Set_Click(object sender, RoutedEventArgs e)
        {
            // The text boxes, range labels and names arrays are index-aligned: Left, Top, Width,
            // Height.
            TextBox[] textBoxes = { Control_TextBox_Left, Control_TextBox_Top, Control_TextBox_Width, Control_TextBox_Height };
            RengeLabel[] rengeLabels = { Control_RengeLabel_Left, Control_RengeLabel_Top, Control_RengeLabel_Width, Control_RengeLabel_Height };
            string[] names = { "Other_MaskLeft", "Other_MaskTop", "Other_MaskWidth", "Other_MaskHeight" };
            int[] values = new int[textBoxes.Length];
            for (int i = 0; i < textBoxes.Length; i++)
            {
                // Validation stops at the first invalid field, and the message names that field
                // and the problem.
                string status = CheckValue(textBoxes[i].Text, rengeLabels[i], out values[i]);
                if (status != null)
                {
                    ShowMessage(MaskMessageBox.MessageCode.Warning_InvalidSettings, FindResource(names[i]) + " : " + FindResource(status));
                    return;
                }
            }
            // Each value can be in range while the frame still overflows. For example, Left 600
            // plus Width 100 equals 700, which is over 640 and is rejected.
            if (values[0] + values[2] > BaseImageSize.Width || values[1] + values[3] > BaseImageSize.Height)
            {
                ShowMessage(MaskMessageBox.MessageCode.Warning_InvalidSettings, (string)FindResource("Other_OverVideoCtrlStatusMessage"));
                return;
            }
            MaskInfo info = new MaskInfo() { Left = values[0], Top = values[1], Width = values[2], Height = values[3] };
            // Goes through the same path as a preview-frame edit, so the current camera position
            // is attached too.
            SetSelectedMaskLocation(info, MaskInfo.ItemFlag.Left | MaskInfo.ItemFlag.Top | MaskInfo.ItemFlag.Width | MaskInfo.ItemFlag.Height);
            // Redisplays with overlay so the preview frame moves to the typed values.
            UpdateMaskControls(maskInfos[Control_UserControl_Panorama.Select], true);
        }

        /// <summary>
        /// 入力値の確認
        /// </summary>
        /// <returns>問題があればステータスメッセージのキー、なければ null</returns>
        private static string CheckValue(string text, RengeLabel rengeLabel, out int value)
        {
            // value is 0 on every failure path.
            value = 0;
            text = text.Trim();
            // A leading "+" is rejected explicitly because AllowLeadingSign would otherwise accept
            // it.
            if (text.StartsWith("+"))
            {
                return "Other_PlusIntFormatErrorStatusMessage";
            }
            // The text was trimmed above because AllowLeadingSign alone does not allow whitespace.
            // A minus sign parses, and a value such as "-5" then fails the range check.
            if (!int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
            {
                return "Other_FormatErrorStatusMessage";
            }
            // The bounds are inclusive, using the ranges set in the constructor.
            if (value < rengeLabel.Min || rengeLabel.Max < value)
            {
                return "Other_OverRengeStatusMessage";
            }
            return null;
        }

        /// <summary>
        /// 保存：全マスクの設定をカメラに書き込む
        /// </summary>
        private void Control_Button_Save_Click(object sender, RoutedEventArgs e)
        {
            // A null result means the settings cannot be built, which is reported with the mask
            // warning and nothing is sent.
            string[] values = MaskSettingValues.GetValues(maskInfos, maskColorType, Control_UserControl_Video.CurrentISMode, WideCameraType);
            if (values == null)
            {
                ShowMessage(MaskMessageBox.MessageCode.Warning_PrivacyMask);
                return;
            }
            // The panel stays disabled until the post-save reload in AdminGetCompleted enables it
            // again.
            Control_StackPanel_Setting.IsEnabled = false;
            (Application.Current as App).AdminSetMan.Set(MaskSettingValues.Items, values);
        }

        /// <summary>
        /// 再読込：未保存なら確認のうえカメラの設定を読み直す
        /// </summary>
        private void Control_Button_Reload_Click(object sender, RoutedEventArgs e)
        {
            // The prompt is shown only when there are unsaved edits.
            if (!(Application.Current as App).IsSavedSetting
                && MessageBoxResult.Yes != ShowMessage(MaskMessageBox.MessageCode.Information_ReloadWithoutSavingAndCancel))
            {
                return;
            }
            ReloadSettings();
        }

        /// <summary>
        /// カメラの設定を読み直す (完了で保存済みの状態になる)
        /// </summary>
        private void ReloadSettings()
        {
            // The read starts from the colour parameter, so AdminGetCompleted runs the full chain
            // and ends by enabling the panel and marking the page saved.
            Control_StackPanel_Setting.IsEnabled = false;
            (Application.Current as App).AdminSetMan.Get(new string[] { MASK_COLOR_PARAM });
        }

        #endregion

        #region 画面表示

        /// <summary>
        /// 選択中のマスクを入力項目に表示する
        /// </summary>
        /// <param name="info">選択中のマスク (null:選択なし)</param>
        /// <param name="isOverlay">プレビュー枠も合わせるか (枠の操作中は合わせない)</param>
        private void UpdateMaskControls(MaskInfo info, bool isOverlay)
        {
            // A null or empty mask counts as no selection.
            bool isSelected = (info != null) && !info.IsEmpty;
            // Suppresses change events raised by the control updates below.
            isUpdatingControls = true;
            Control_Button_Delete.IsEnabled = isSelected;
            Control_CheckBox_Apply.IsEnabled = isSelected;
            Control_Grid_Location.IsEnabled = isSelected;
            Control_Button_Set.IsEnabled = isSelected;
            // The && short-circuits, so info is not read when it is null.
            Control_CheckBox_Apply.IsChecked = isSelected && info.IsApply;
            Control_TextBox_Left.Text = isSelected ? info.Left.ToString(CultureInfo.InvariantCulture) : string.Empty;
            Control_TextBox_Top.Text = isSelected ? info.Top.ToString(CultureInfo.InvariantCulture) : string.Empty;
            Control_TextBox_Width.Text = isSelected ? info.Width.ToString(CultureInfo.InvariantCulture) : string.Empty;
            Control_TextBox_Height.Text = isSelected ? info.Height.ToString(CultureInfo.InvariantCulture) : string.Empty;
            isUpdatingControls = false;
            // Skipped while the user is moving the frame, which keeps the frame in place.
            if (isOverlay)
            {
                Control_UserControl_Video.OverlayMaskPreviewFrame(isSelected ? info : null);
                Control_UserControl_Video.Control_UserControl_PreviewFrame.IsDraggable = isSelected;
            }
        }

        /// <summary>
        /// マスク色を色の選択に表示する
        /// </summary>
        private void UpdateColorControl()
        {
            isUpdatingControls = true;
            foreach (ComboBoxItem item in Control_ComboBox_Color.Items)
            {
                // The loop selects the item whose Tag matches, with the same guard flag as
                // UpdateMaskControls.
                if ((MaskInfo.ColorType)item.Tag == maskColorType)
                {
                    Control_ComboBox_Color.SelectedItem = item;
                }
            }
            isUpdatingControls = false;
            // The preview frame on the video takes the mask colour as well.
            Control_UserControl_Video.SetPreviewFrameColor(MaskInfo.ConvertColorTypeToColor(maskColorType));
        }

        /// <summary>
        /// メッセージ表示
        /// </summary>
        private MessageBoxResult ShowMessage(MaskMessageBox.MessageCode messageCode, string statusMessage = null)
        {
            // Every message goes through the application's shared message box, and the result lets
            // callers act on Yes.
            return MaskMessageBox.ShowMessage((Application.Current as App).MsgBoxEx, messageCode, statusMessage);
        }

        #endregion
    }
}
