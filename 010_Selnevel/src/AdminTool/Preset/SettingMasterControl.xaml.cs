/*
 * Hosts the preset (initialization) and Tour setting tabs for one camera and connects their child
 * controls to either a whole-image view (fixed camera) or a panorama view (PT/PTZ camera), chosen
 * once in the constructor from the application's camera type. Preview requests go through a
 * control-right check: the page is disabled, control is claimed through ClaimControlRight if not
 * already held, and ClaimControlRightCompleted finishes the preview and re-enables the page.
 * Saving is a chain: StartSaveSettings picks which parts are pending, fetches the pan/tilt drive
 * counts through the shared AdminSetManager, and AdminGetCompleted then calls SaveSettings. The
 * saveState bit flags track unsaved work and drive the Save button and the application's
 * IsSavedSetting flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.AdminTool.Preset.Tools;
using Selnevel.Common.Tools;


namespace Selnevel.AdminTool.Preset
{
    /// 表示初始化設定畫面的主控制項。
    public partial class SettingMasterControl : UserControl
    {
        #region 內部類別 - CameraInfoParameter
        /// 表示CameraInformation可讀取的參數清單
        private enum CameraInfoParameter
        {
            /// controlrightenabled
            ControlRight = 0,
        }
        #endregion
        #region 宣告及建構
        /// 表示是否是固定攝影機機種。
        /// 固定攝影機機種：
        /// 不是固定攝影機機種。
        private bool IsFixCamera
        {
            // A camera counts as fixed when the PT bit of the stored camera type is clear; every
            // branch between the whole-image and panorama layouts reads this property.
            get
            {
                // Bitwise test, so extra bits in cameraType (for example a zoom bit) do not affect
                // the result; only the PT bit decides.
                return ((cameraType & ConnectionData.CameraType.PT) == 0);
            }
        }

        /// 表示PAN向畫格數
        private const string PAN_DRIVE_PARAM = "ra15";
        /// 表示TILT向畫格數
        private const string TILT_DRIVE_PARAM = "ra16";
        /// 紀錄設備種類
        private ConnectionData.CameraType cameraType;
        /// 表示CameraInformation可讀取的參數清單。
        private string[] cameraInfoParameters = {"s.control"};
        /// 表示CameraInformation參數清單。
        private Type[] cameraInfoParametersType = {typeof(string)};
        /// 表示PAN向畫格數
        private int panDriveCount;
        /// 表示TILT向畫格數
        private int tiltDriveCount;

        #region 委派 - AdminException
        /// {@link #AdminException}事件的處理函式委派宣告。
        /// 表示Admin設定無法完成的原因
        /// 表示預設錯誤訊息ID
        public delegate void AdminExceptionDelegate(Selnevel.Common.NetWork.AdminSet.AdminSetManager.Code code,
            PresetMessageBox.MessageCode defaultMessage);
        /// 表示Admin設定服務處理過程發生例外狀況時發出的事件。
        public AdminExceptionDelegate AdminException;
        #endregion
        #region 委派 - ControlCamera
        /// 監聽 {@link #ControlCamera 事件}的函式委派宣告。
        /// 表示是否為同步。
        /// true：同步
        /// false：非同步
        /// 表示欲控制事項。
        /// true：控制成功。
        /// false：控制失敗。
        public delegate bool ControlCameraDelegate(bool isSync, ControlCameraParameter controlCameraParam);
        /// 表示控制PTZ攝影機時發出的事件。
        public ControlCameraDelegate ControlCamera;
        #endregion
        #region 委派 - ClaimControlRight
        /// 監聽 {@link #ClaimControlRight 事件}的函式委派宣告。
        /// true：成功
        /// false：失敗
        public delegate bool ClaimCameraControlRightDelegate();
        /// 表示要求取得PTZ攝影機控制權時發出的事件。
        public ClaimCameraControlRightDelegate ClaimControlRight;
        #endregion
        #region 委派 - IsPresetMode
        /// 監聽 {@link #IsPresetMode 事件}的函式委派宣告。
        ///         目前畫面模式<br />
        /// true：初始化設定模式<br />
        /// false：Tour 設定模式
        public delegate bool IsPresetModeDelegate();
        #endregion
        #region 委派 - PreviewCamera
        /// 視訊預覽事件
        public delegate void PreviewCameraDelegate();
        #endregion
        #region 委派 - SetEnableSaveButton
        /// 監聽 {@link #SetEnableSaveButton 事件}的函式委派宣告。
        /// true：初始化設定
        /// false：Tour 設定
        /// true：可按<br />
        /// false：不可按
        public delegate void SetEnableSaveButtonDelegate(bool isPresetSetting, bool isEnable);
        #endregion
        #region 委派 - SetSelectedSettingTab
        /// 監聽 {@link #SetSelectedSettingTab 事件}的函式委派宣告。
        /// 表示是否要選取初始化設定分頁。
        /// true：要<br />
        /// false：Tour 設定分頁。
        public delegate void SetSelectedSettingTabDelegate(bool isSelectedPresetSettingTab);
        #endregion
        #region 委派 - SetPreviewFramePosition
        /// 監聽畫格移動事件的函式委派宣告。
        /// 畫格位置的資訊
        /// 是否設定PTZ值
        public delegate void SetPreviewFramePositionDelegate(PresetPTZInfo info, bool isSetPTZ);
        #endregion
        #region 委派 - SetPreviewFrameStatus
        /// 監聽畫格狀態改變事件的函式委派宣告。
        /// 畫格狀態
        public delegate void SetPreviewFrameStatusDelegate(bool isStatus);
        #endregion
        #region 委派 - InitializationSetting.SavePresetSetting
        /// 監聽 {@link #SavePresetSetting 事件}的函式委派宣告。
        /// 欲儲存的資訊
        /// Preset 號碼，但保存在本地端
        public delegate void SavePresetSettingDelegate(PresetPTZInfo info, int presetIndex);
        /// 表示要保存初始化位置資訊時發出的事件。
        public SavePresetSettingDelegate SavePresetSetting;
        #endregion
        #region 委派 - SavePresetTourSetting
        /// 監聽 {@link #SavePresetTourSetting 事件}的函式委派宣告。
        /// TourInfo 實體
        public delegate void SavePresetTourSettingDelegate(TourInfo tourInfo);
        /// 表示要保存Tour位置資訊時發出的事件。
        public SavePresetTourSettingDelegate SavePresetTourSetting;
        #endregion

        /// 表示是否要進行控制PTZ攝影機控制權之取得。
        /// true：要<br />
        /// false：不需要
        private bool isControlRight;
        /// 表示是否要進行視訊預覽。
        /// true：要<br />
        /// false：不需要
        /// (用於PT(Z)攝影機控制權非取得的狀況)
        private bool isDoPreview;
        /// 是否檢查過耐久時限。
        private bool IsCheckDurabilityAlready;
        /// 紀錄目前存檔資訊
        private SaveSettingFlag saveState = SaveSettingFlag.AllSaved;
        /// 紀錄目前存檔資訊(for存檔用)
        private SaveSettingFlag saveStateForSave;
        /// SettingMasterControl的建構式。
        public SettingMasterControl()
        {
            // Must run first, because every Control_ field used below is created by the XAML load.
            this.InitializeComponent();
            // cameraType has to be set before IsFixCamera is read on the next line; it is read
            // only here, so a camera type changed later on App is not seen by this control.
            this.cameraType = ((App)Application.Current).CameraType;
            //初始化顯示參數
            //Set UserControl Visibility
            if (this.IsFixCamera)
            {
                // Fixed-camera layout: the whole-image panel replaces the panorama panel, and both
                // setting controls move its preview frame.
                this.Control_Border_WholeImageGroup.Visibility = Visibility.Visible;
                this.Control_Border_PanoramaGroup.Visibility = Visibility.Collapsed;

                //監聽畫格移動時，發出的事件
                this.Control_UserControl_SettingCtrl.SetPreviewFramePosition += this.Control_UserControl_WholeImageControl.SetPreviewFrame;
                // The Tour control drives the same whole-image frame as the preset control, so
                // both tabs share one preview frame on this view.
                this.Control_UserControl_TourSettingCtrl.SetPreviewFramePosition += this.Control_UserControl_WholeImageControl.SetPreviewFrame;
                // The Tour control can also toggle the frame's operation status, which is how it
                // hands the frame back and forth with the preset tab.
                this.Control_UserControl_TourSettingCtrl.SetPreviewFrameStatus += this.Control_UserControl_WholeImageControl.SetOperationFrameStatus;

                //監聽設定的模式事件
                this.Control_UserControl_WholeImageControl.IsPresetMode += this.IsPresetMode;
                //監聽初始化設定按鈕狀態改變
                this.Control_UserControl_WholeImageControl.SetPTZValue += this.Control_UserControl_SettingCtrl.SetPTZValue;
                // Closes the loop: frame moves on the whole image push PTZ values back into the
                // preset control and update its Save/Preview buttons.
                this.Control_UserControl_WholeImageControl.SetButtonStatus += this.Control_UserControl_SettingCtrl.SetSaveButtonAndPreviewButtonStatus;

                //改變顯示
                this.Control_Label_Setting.Visibility = Visibility.Visible;
                // Only one of the two setting labels is shown, matching the layout chosen above.
                this.Control_Label_SettingPTZ.Visibility = Visibility.Collapsed;
            }
            else
            {
                // PT/PTZ layout: the panorama panel is shown instead of the whole image.
                this.Control_Border_PanoramaGroup.Visibility = Visibility.Visible;
                this.Control_Border_WholeImageGroup.Visibility = Visibility.Collapsed;

                //監聽畫格移動時，發出的事件
                this.Control_UserControl_SettingCtrl.SetPreviewFramePosition += this.Control_UserControl_PanoramaCtrl.SetPreviewFrame;
                // On PTZ cameras the inner PTZSetting control also moves the panorama frame
                // directly, in addition to the outer setting control.
                this.Control_UserControl_SettingCtrl.Control_UserControl_PTZSetting.SetPreviewFramePosition += this.Control_UserControl_PanoramaCtrl.SetPreviewFrame;
                // The Tour control is still wired to the panorama even though its tab is collapsed
                // below.
                this.Control_UserControl_TourSettingCtrl.SetPreviewFramePosition += this.Control_UserControl_PanoramaCtrl.SetPreviewFrame;
                // Tour status changes go to the panorama's preview status rather than to an
                // operation-frame status as on fixed cameras.
                this.Control_UserControl_TourSettingCtrl.SetPreviewFrameStatus += this.Control_UserControl_PanoramaCtrl.SetPreviewStatus;

                //監聽設定的模式事件
                this.Control_UserControl_PanoramaCtrl.IsPresetMode += this.IsPresetMode;
                //監聽初始化設定按鈕狀態改變
                this.Control_UserControl_PanoramaCtrl.SetPTZValue += this.Control_UserControl_SettingCtrl.SetPTZValue;
                // Same feedback path as the fixed branch: panorama frame edits update the preset
                // control's PTZ values and buttons.
                this.Control_UserControl_PanoramaCtrl.SetButtonStatus += this.Control_UserControl_SettingCtrl.SetSaveButtonAndPreviewButtonStatus;
                // The panorama starts with its preview frame active, since the preset tab is the
                // only usable tab on this camera type.
                this.Control_UserControl_PanoramaCtrl.SetPreviewStatus(true);

                //不顯示 Tour 設定分頁
                this.Control_TabItem_TourSetting.Visibility = Visibility.Collapsed;

                //改變顯示
                this.Control_Label_Setting.Visibility = Visibility.Collapsed;
                // PTZ cameras get the PTZ-specific label in place of the plain setting label.
                this.Control_Label_SettingPTZ.Visibility = Visibility.Visible;
            }
            //監聽預覽按鈕
            this.Control_UserControl_SettingCtrl.DoPreview += this.PreviewCamera;
            // Both tabs share one PreviewCamera handler, which reads the selected tab to decide
            // which preset to preview.
            this.Control_UserControl_TourSettingCtrl.DoPreview += this.PreviewCamera;

            //監聽是否可存檔
            this.Control_UserControl_SettingCtrl.SetEnableSaveButton += this.SetEnableSaveButton;
            // Both tabs report save-enable changes through one handler that keeps a separate bit
            // for each in saveState.
            this.Control_UserControl_TourSettingCtrl.SetEnableSaveButton += this.SetEnableSaveButton;

            //監聽選擇分頁
            this.Control_UserControl_SettingCtrl.SetSelectedSettingTab += this.SetSelectedSettingTab;

            //監聽存檔事件
            this.Control_UserControl_SettingCtrl.SavePresetSetting += this.StartSaveSettings;
        }
        #endregion

        #region 公開方法 - CameraInformationCompleted
        /// 讀取Camera Information資訊後進行處理。
        /// Camera Information
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // Filled by the call with per-parameter operator information; it is not used further
            // here.
            CameraInformation.CameraOperator[] @operator;
            // Reads only the parameters named in cameraInfoParameters, converted to the matching
            // types, so info has one slot per parameter and index 0 is "s.control".
            object[] info = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters,
                                                                     cameraInfoParametersType,
                                                                     out @operator);
            // Null entries are skipped, so a missing control value leaves isControlRight at its
            // previous value.
            for (int i = 0; i < info.Length; i++)
            {
                if (info[i] != null)
                {
                    // Maps the array position to CameraInfoParameter; ControlRight is 0, matching
                    // the position of "s.control" in the parameter list.
                    if (i == (int)CameraInfoParameter.ControlRight)
                    {
                        //是否要取得控制權 - false：不再重複取得。true：再取得控制權。
                        this.isControlRight = ((string)info[i]).Contains("enabled");
                    }
                }
            }
            // The same camera information is then passed to whichever setting sub-control the
            // layout uses.
            if (this.IsFixCamera)
            {
                // Fixed cameras forward to the fixed-camera setting control.
                this.Control_UserControl_SettingCtrl.Control_UserControl_FixSetting.CameraInformationCompleted(cameraInfo);
            }
            else
            {
                // PT/PTZ cameras forward to the PTZ setting control.
                this.Control_UserControl_SettingCtrl.Control_UserControl_PTZSetting.CameraInformationCompleted(cameraInfo);
            }
        }
        /// 表示是否已經取得固定攝影機的控制權。
        /// true：成功
        /// false：失敗
        public void ClaimControlRightCompleted(string responseValue)
        {
            // isDoPreview is true only when PreviewCamera started this claim, so claims made for
            // other reasons only re-enable the page.
            if (this.isDoPreview)
            {
                // Cleared before previewing so a later claim response is not taken as another
                // preview request.
                this.isDoPreview = false;
                //若是操作成功，就做預覽動作，失敗什麼也不做
                if (responseValue.Contains("enabled"))
                {
                    // Runs the preview that PreviewCamera deferred until control was granted; a
                    // response without "enabled" skips it silently.
                    this.DoPreview();
                }
                //重新啟用操作設定頁面
                this.IsEnabled = true;
                // Both paths re-enable the page that PreviewCamera disabled, whether or not the
                // claim succeeded.
                return;
            }
            //重新啟用操作設定頁面
            this.IsEnabled = true;
        }
        
        #endregion
        #region 事件處理函式 - 按下Update Image 事件
        /// <summary>
        /// Only raises UpdateWholeImage; the owner that subscribes does the actual refresh, and
        /// with no subscriber the click does nothing.
        /// </summary>
        private void Control_Button_UpdateImage_Click(object sender, RoutedEventArgs e)
        {
            if (this.UpdateWholeImage != null)
            {
                this.UpdateWholeImage();
            }
        }
        /// 表示更新全體影像時，發出的事件
        public delegate void UpdateWholeImageDelegate();
        /// 表示更新全體影像時，發出的事件
        public UpdateWholeImageDelegate UpdateWholeImage;
        #endregion
        #region 事件處理函式 - 按下分頁 事件
        /// <summary>
        /// SelectionChanged is a bubbling routed event, so selection changes in nested lists or
        /// combo boxes also arrive here; the TabItem check keeps only real tab switches.
        /// </summary>
        private void Control_TabControl_SettingMaster_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //若是選擇分頁事件
            if ((e.AddedItems.Count > 0) && (e.AddedItems[0] is TabItem))
            {
                // Each camera type updates a different preview surface when tabs change.
                if (this.IsFixCamera)
                {
                    // Back on the preset tab: the setting control refreshes and the operation
                    // frame becomes the one the user drags on the whole image.
                    if (this.Control_TabItem_Setting.IsSelected)
                    {
                        // Called before the frame is raised so the preset control refreshes before
                        // it regains the frame.
                        this.Control_UserControl_SettingCtrl.TabChanged();
                        //將控制畫格提升到最上方
                        this.Control_UserControl_WholeImageControl.IsOperationPreviewFrameControl = true;
                        // Called after the control flag so the frame status is set while the
                        // operation frame is in control.
                        this.Control_UserControl_WholeImageControl.SetOperationFrameStatus(true);
                    }
                    else if (this.Control_TabItem_TourSetting.IsSelected)
                    {
                        //近接、遠景限制
                        this.Control_UserControl_TourSettingCtrl.TabChanged(
                            this.Control_UserControl_SettingCtrl.CurrentSelectedPresetIndex,
                            this.Control_UserControl_SettingCtrl.Control_UserControl_FixSetting.CurrentPresetPTZInfo);

                        //將圖片控制畫格的控制權降級
                        this.Control_UserControl_WholeImageControl.IsOperationPreviewFrameControl = false;
                    }
                }
                else
                {
                    // PTZ preset tab: the panorama preview frame is switched on and its mouse-up
                    // handling is turned off.
                    if (this.Control_TabItem_Setting.IsSelected)
                    {
                        // Same refresh of the preset control as in the fixed branch.
                        this.Control_UserControl_SettingCtrl.TabChanged();
                        //將控制畫格提升到最上方
                        //只保留縮時調整畫格
                        this.Control_UserControl_PanoramaCtrl.SetPreviewStatus(true);
                        // With mouse-up handling off, only the adjustment frame is left active on
                        // the panorama.
                        this.Control_UserControl_PanoramaCtrl.SetMouseUpEvent(false);
                    }
                    else if (this.Control_TabItem_TourSetting.IsSelected)
                    {
                            // The Tour tab is collapsed on PTZ cameras, so this branch runs only
                            // if that tab is selected another way; it uses the PTZ control's
                            // preview info instead of the fixed control's PTZ info.
                            this.Control_UserControl_TourSettingCtrl.TabChanged(
                                this.Control_UserControl_SettingCtrl.CurrentSelectedPresetIndex,
                                this.Control_UserControl_SettingCtrl.Control_UserControl_PTZSetting.GetCurrentPresetInfoForPreview());
                    }
                }
            }
        }
        #endregion
        #region 事件處理函式 - 按下Reload 按鈕 事件
        /// <summary>
        /// Asks the owner to reload only the preset currently selected in the setting control;
        /// nothing happens without a subscriber.
        /// </summary>
        private void Control_Button_Reload_Click(object sender, RoutedEventArgs e)
        {
            if (this.ReloadPresetSetting != null)
            {
                // The index comes from the setting control even if the Tour tab is visible, since
                // both tabs work on that selected preset.
                this.ReloadPresetSetting(this.Control_UserControl_SettingCtrl.CurrentSelectedPresetIndex);
            }
        }
        /// 監聽 {@link #ReloadPresetSetting}事件之函式委派宣告。
        /// Preset 號碼
        public delegate void ReloadPresetSettingDelegate(int presetIndex);
        /// 表示要求重取得指定初始化位置資訊時發出的事件。
        public ReloadPresetSettingDelegate ReloadPresetSetting;
        #endregion
        #region 事件處理函式 - 按下Save 事件
        /// <summary>
        /// Passing no argument saves everything currently marked unsaved in saveState.
        /// </summary>
        private void Control_Button_Save_Click(object sender, RoutedEventArgs e)
        {
            this.StartSaveSettings();
        }
        #endregion

        #region private method

        #region 方法 - IsPresetMode
        /// 是否在初始化設定分頁
        /// true：是在初始化設定分頁(Preset Tab)<br />
        /// false：不是在初始化設定分頁(Preset Tab)，而是在巡邏設定分頁(Tour Tab)
        private bool IsPresetMode()
        {
            // Used by the whole-image and panorama controls to tell preset-tab frame edits from
            // Tour-tab ones.
            return this.Control_TabItem_Setting.IsSelected;
        }
        #endregion
        #region 方法 - PreviewCamera
        /// 視訊預覽
        private void PreviewCamera()
        {
            //停用操作設定頁面
            this.IsEnabled = false;
            // Control already held: preview runs at once and the page is re-enabled here in the
            // same call.
            if (this.isControlRight)
            {
                //進行視訊預覽
                this.DoPreview();

                //重新啟用操作設定頁面
                this.IsEnabled = true;
            }
            else
            {
                
                //進行控制攝影機控制權的取得
                if (this.ClaimControlRight != null)
                {
                    // Set before raising the claim, so that ClaimControlRightCompleted knows to
                    // run the preview when the response arrives.
                    this.isDoPreview = true;
                    // Its bool return value is ignored; the page stays disabled until
                    // ClaimControlRightCompleted re-enables it.
                    this.ClaimControlRight();
                }
                else
                {
                    //重新啟用操作設定頁面
                    this.IsEnabled = true;
                }
            }
        }
        #endregion
        #region 方法 - SetEnableSaveButton
        /// 設定是否可以按下Save按鈕
        /// true：初始化設定<br />
        /// false：Tour 設定
        /// true：可按<br />
        /// false：不可按
        private void SetEnableSaveButton(bool isPresetSetting, bool isEnable)
        {
            // Picks the saveState bit for the reporting tab: SettingSaved for the preset tab,
            // TourSettingSaved for the Tour tab.
            SaveSettingFlag type = (isPresetSetting) ? SaveSettingFlag.SettingSaved : SaveSettingFlag.TourSettingSaved;
            //是否可以存檔
            if (isEnable)
            {
                // A set bit means that part is saved, so enabling Save clears it; e.g. AllSaved
                // 0x03 with a preset edit gives 0x03 & ~0x01 = 0x02.
                this.saveState = this.saveState & (~type);
            }
            else
            {
                // Disabling sets the bit again; e.g. 0x02 | 0x01 returns to 0x03 = AllSaved.
                this.saveState = this.saveState | type;
            }
            //有無需要存檔的資訊
            ((App)Application.Current).IsSavedSetting = (this.saveState == SaveSettingFlag.AllSaved);
            // The Save button is enabled while either bit is clear, i.e. while either tab has
            // unsaved changes.
            this.Control_Button_Save.IsEnabled = (this.saveState != SaveSettingFlag.AllSaved);
            // Focus handling below applies only when the Save button itself holds keyboard focus.
            if (this.Control_Button_Save != Keyboard.FocusedElement)
            {
                // Focus is elsewhere, so there is nothing to move.
                return;
            }
            if (this.Control_Button_Save.IsEnabled)
            {
                // A still-enabled button can keep focus.
                return;
            }
            //原本保有上次存檔面板的焦點，現在要轉給存檔分頁
            Keyboard.Focus(this.Control_TabControl_SettingMaster);
        }
        #endregion
        #region 方法 - SetSelectedSettingTab
        /// 選擇要顯示的分頁。
        /// 表示是否選擇初始化設定分頁。
        /// true：初始化設定分頁<br />
        /// false：巡邏設定分頁
        private void SetSelectedSettingTab(bool isSelectedPresetSettingTab)
        {
            // Selecting a TabItem raises the tab control's SelectionChanged, so the tab-change
            // handling above runs after this.
            if (isSelectedPresetSettingTab)
            {
                this.Control_TabItem_Setting.IsSelected = true;
            }
            else
            {
                this.Control_TabItem_TourSetting.IsSelected = true;
            }
        }
        #endregion
        #region 方法 - StartSaveSettings
        /// 開始進行儲存
        /// true：存Setting
        /// false：存Tour
        /// null：全部存
        private void StartSaveSettings(bool? saveType = null)
        {
            // Reset for every save run so the durability check in SaveSettings and the Tour
            // control is performed once again.
            this.IsCheckDurabilityAlready = false;
            // Nothing is saved unless both save events have subscribers, since SaveSettings needs
            // both.
            if ((this.SavePresetSetting != null) && (this.SavePresetTourSetting != null))
            {
                if (saveType != null)
                {
                    // The stored flags mark parts as already saved: true marks Tour as done so
                    // only the preset setting is saved, false marks Setting as done so only Tour
                    // is saved.
                    if ((bool)saveType)
                    {
                        this.saveStateForSave = SaveSettingFlag.TourSettingSaved;
                    }
                    else
                    {
                        this.saveStateForSave = SaveSettingFlag.SettingSaved;
                    }
                }
                else
                {
                    // Null copies the current unsaved state; e.g. saveState 0x02 leaves only the
                    // SettingSaved bit clear, so only the preset setting is saved.
                    this.saveStateForSave = this.saveState;
                }
                // The pan/tilt drive counts are fetched first; AdminGetCompleted stores them for the
                // durability check and then runs SaveSettings.
                Selnevel.Common.NetWork.AdminSet.AdminSetManager adminSetMan = ((App)Application.Current).AdminSetMan;
                // AdminGetCompleted removes this subscription when the response arrives, so each
                // save run adds and removes exactly one handler.
                adminSetMan.GetCompleted += this.AdminGetCompleted;
                // Requests the two drive-count parameters; saving continues in AdminGetCompleted
                // and not here.
                adminSetMan.Get(new string[] { SettingMasterControl.PAN_DRIVE_PARAM, SettingMasterControl.TILT_DRIVE_PARAM });
            }
        }
        #endregion
        #region 方法 - AdminGetCompleted
        /// 取得管理者參數後進行儲存
        /// 表示Admin設定無法完成的原因
        /// 參數名稱清單
        /// 參數值清單
        private void AdminGetCompleted(Selnevel.Common.NetWork.AdminSet.AdminSetManager.Code code, 
            string[] items, string[] values)
        {
            // Subscribed by StartSaveSettings for its one request only.
            ((App)Application.Current).AdminSetMan.GetCompleted -= this.AdminGetCompleted;
            // Any failure while reading the values or saving is turned into an error code instead
            // of escaping to the caller.
            try
            {
                // On a failed fetch nothing is saved, but the finally block still reports the
                // code.
                if (code != Selnevel.Common.NetWork.AdminSet.AdminSetManager.Code.NoError)
                {
                    return;
                }
                // Matched by exact string comparison; parameters in the response that match
                // neither name are ignored.
                for (int i = 0; i < items.Length; i++)
                {
                    // A non-numeric value makes int.Parse throw, which ends in the catch block
                    // below.
                    if (items[i].CompareTo(SettingMasterControl.PAN_DRIVE_PARAM) == 0)
                    {
                        //PAN向畫格數
                        this.panDriveCount = int.Parse(values[i]);
                    }
                    else if (items[i].CompareTo(SettingMasterControl.TILT_DRIVE_PARAM) == 0)
                    {
                        //TILT向畫格數
                        this.tiltDriveCount = int.Parse(values[i]);
                    }
                }
                // Drive counts are stored before this call because SaveSettings passes them to the
                // durability checks.
                this.SaveSettings();
            }
            catch
            {
                // Any exception, including one from SaveSettings or the save events, is reported
                // with code -100 cast to the Code type.
                code = (Selnevel.Common.NetWork.AdminSet.AdminSetManager.Code)(-100);
            }
            finally
            {
                //存檔過程發生問題
                this.AdminException(code, PresetMessageBox.MessageCode.Error_LoadSettings);
            }
        }
        #endregion

        #region 方法 - DoPreview
        /// 視訊預覽
        private void DoPreview()
        {
            // Without a ControlCamera subscriber nothing happens, and the Preview button keeps its
            // current state.
            if (this.ControlCamera != null)
            {
                // Stays null when neither tab is selected, in which case a null parameter is sent.
                PresetPTZInfo info = null;
                // The preset source depends on both the selected tab and the camera type.
                if (this.Control_TabItem_Setting.IsSelected)
                {
                    if (this.IsFixCamera)
                    {
                        // Fixed cameras preview the fixed-setting control's current PTZ info.
                        info = this.Control_UserControl_SettingCtrl.Control_UserControl_FixSetting.CurrentPresetPTZInfo;
                    }
                    else
                    {
                        // PTZ cameras use the PTZ control's preview info, which may leave fields
                        // unset (int.MinValue, see below).
                        info = this.Control_UserControl_SettingCtrl.Control_UserControl_PTZSetting.GetCurrentPresetInfoForPreview();
                    }
                }
                else if (this.Control_TabItem_TourSetting.IsSelected)
                {
                    // On the Tour tab the preset comes from the Tour control, for either camera
                    // type.
                    info = this.Control_UserControl_TourSettingCtrl.GetCurrentPresetInfo();
                }
                //進行控制
                this.ControlCamera(false, GetControlCameraParameterByPresetInfo(info));
                // Preview stays disabled until CameraControlCompleted re-enables it, which
                // prevents overlapping control requests.
                this.Control_UserControl_SettingCtrl.Control_Button_Preview.IsEnabled = false;

                //將選擇中畫格移到指定的位置
                if (!this.IsFixCamera)
                {
                    // On PTZ cameras the panorama frame moves to the previewed position; false
                    // means the move is not fed back as new PTZ values.
                    this.Control_UserControl_PanoramaCtrl.SetPreviewFrame(info, false);
                }
            }
        }
        /// <summary>
        /// Converts a preset into a camera control request; returns null for a null preset, and
        /// fixed cameras get only pan, tilt and zoom.
        /// </summary>
        private ControlCameraParameter GetControlCameraParameterByPresetInfo(PresetPTZInfo info)
        {
            // A null preset gives a null request, which DoPreview still passes to ControlCamera.
            if (info == null)
            {
                return null;
            }
            ControlCameraParameter param = new ControlCameraParameter();
            if (this.IsFixCamera)
            {
                // Fixed cameras always send all three values, with no unset check.
                param.Pan = info.Pan.ToString();
                param.Tilt = info.Tilt.ToString();
                param.Zoom = info.Zoom.ToString();
            }
            else
            {
                // int.MinValue marks an unset axis; it is left out of the request rather than sent
                // as a number.
                if (info.Pan != int.MinValue)
                {
                    param.Pan = info.Pan.ToString();
                }
                if (info.Tilt != int.MinValue)
                {
                    param.Tilt = info.Tilt.ToString();
                }
                if (info.Zoom != int.MinValue)
                {
                    param.Zoom = info.Zoom.ToString();
                }
                // Exposure is always Auto, regardless of the preset.
                param.Exposure = ControlCameraParameter.ExposureMode.Auto;        //自動亮度不送
                // Shade correction Non turns shading off and leaves the brightness unset.
                if (info.ShadeCorrection == PTZInfo.ShadeCorrectionMode.Non)
                {
                    param.Shade = ControlCameraParameter.ShadeCorrectionMode.OFF;
                }
                else
                {
                    // Brightness is sent doubled, e.g. a preset brightness of 3 becomes
                    // AEBrightness 6.
                    param.AEBrightness = info.Brightness * 2;
                    switch (info.ShadeCorrection)
                    {
                        case PTZInfo.ShadeCorrectionMode.Manual:
                            // Manual shade correction is sent as the manual-maximum mode with no
                            // ShadeParam.
                            param.Shade = ControlCameraParameter.ShadeCorrectionMode.ManualMaximum;
                            break;
                        default:
                            param.Shade = ControlCameraParameter.ShadeCorrectionMode.ON;
                            // Other modes are sent as ON with a level of the enum's underlying
                            // value minus one, e.g. a member with value 3 gives ShadeParam 2.
                            param.ShadeParam = (int)info.ShadeCorrection - 1;
                            break;
                    }
                }
                if (info.Defog == PTZInfo.DefogMode.Non)
                {
                    // Defog Non is sent as OFF with no DefogParam.
                    param.Defog = ControlCameraParameter.DefogMode.OFF;
                }
                else
                {
                    switch (info.Defog)
                    {
                        case PTZInfo.DefogMode.AUTO:
                            // AUTO defog is sent without a level.
                            param.Defog = ControlCameraParameter.DefogMode.AUTO;
                            break;
                        default:
                            param.Defog = ControlCameraParameter.DefogMode.ON;
                            // Same minus-one mapping as shade correction: a defog member with
                            // underlying value 2 gives DefogParam 1.
                            param.DefogParam = (int)info.Defog - 1;
                            break;
                    }
                }
                switch (info.Focus)
                {
                    case PTZInfo.FocusMode.Manual:
                        // The preset's Manual focus is sent as a one-push focus request.
                        param.Focus = ControlCameraParameter.FocusMode.OnePush;
                        break;
                    case PTZInfo.FocusMode.Value:
                        param.Focus = ControlCameraParameter.FocusMode.Value;
                        // Only the explicit Value mode carries a focus value.
                        param.FocusValue = info.FocusValue;
                        break;
                    // Any other focus mode is sent as Auto.
                    default:
                        param.Focus = ControlCameraParameter.FocusMode.Auto;
                        break;
                }
                switch (info.WhiteBalance)
                {
                    case PTZInfo.WhiteBalanceMode.RValueBValue:
                        // Only the R/B gain mode carries gain values, sent as manual white
                        // balance.
                        param.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Manual;
                        param.WhiteBlanceRGain = info.WhiteBalanceRGain;
                        param.WhiteBlanceBGain = info.WhiteBalanceBGain;
                        break;
                    case PTZInfo.WhiteBalanceMode.Outdoor:
                        param.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Outdoor;
                        break;
                    case PTZInfo.WhiteBalanceMode.Indoor:
                        param.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Indoor;
                        break;
                    case PTZInfo.WhiteBalanceMode.ATW:
                        param.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.ATW;
                        break;
                    case PTZInfo.WhiteBalanceMode.OnePush:
                        param.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.OnePush;
                        break;
                    case PTZInfo.WhiteBalanceMode.Outdoor2:
                        param.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Outdoor2;
                        break;
                    case PTZInfo.WhiteBalanceMode.PriorityAuto:
                        param.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.PriorityAuto;
                        break;
                    // Any white balance mode not listed above is sent as Auto.
                    default:
                        param.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Auto;
                        break;
                }
            }
            // Fields not set above keep their ControlCameraParameter defaults.
            return param;
        }
        #endregion 方法 - DoPreview
        #region 方法 - 存檔相關

        /// 儲存設定
        public void SaveSettings()
        {
            // Saves at most one part per call, the preset setting first; when both are pending,
            // SaveSettings has to be called again to reach the Tour settings.
            if ((this.SavePresetSetting != null) && (this.SavePresetTourSetting != null))
            {
                // A clear SettingSaved bit in saveStateForSave means the preset setting still has
                // to be saved in this run.
                if ((this.saveStateForSave & SaveSettingFlag.SettingSaved) == SaveSettingFlag.None)
                {
                    // The bit is set before saving, so a repeated call moves on to Tour even if
                    // this save is skipped or fails.
                    this.saveStateForSave |= SaveSettingFlag.SettingSaved;
                    // The preset and its index both come from the preset control, even when the
                    // Tour tab is visible.
                    PresetPTZInfo info = this.Control_UserControl_SettingCtrl.GetCurrentPresetInfoForSave();
                    //存 Setting
                    //確認是否需要變更耐久性
                    if ((info != null) &&
                        this.Control_UserControl_TourSettingCtrl.IsCurrentPresetTourDurabilityProblem(
                        info,
                        this.Control_UserControl_SettingCtrl.CurrentSelectedPresetIndex,
                        this.panDriveCount,
                        this.tiltDriveCount,
                        ref this.IsCheckDurabilityAlready))
                    {
                        // The preset is saved only when the Tour control's check returns true; a
                        // null preset or a false result skips the save with no further action
                        // here.
                        this.SavePresetSetting(info,
                            this.Control_UserControl_SettingCtrl.CurrentSelectedPresetIndex);
                    }
                }
                else if ((this.saveStateForSave & SaveSettingFlag.TourSettingSaved) == SaveSettingFlag.None)
                {
                    // Tour is saved only after the preset setting is already marked as done in
                    // this run.
                    this.saveStateForSave |= SaveSettingFlag.TourSettingSaved;
                    // The Tour control builds the Tour data using the drive counts and shares the
                    // same already-checked flag by ref, so a check done for the preset in this run
                    // can affect this step.
                    TourInfo tourInfo = this.Control_UserControl_TourSettingCtrl.GetCurrentPresetTourInfo(
                        this.panDriveCount, this.tiltDriveCount, ref this.IsCheckDurabilityAlready);
                    //存 Tour
                    //確認是否需要變更耐久性
                    if (tourInfo != null)
                    {
                        // A null TourInfo skips the save.
                        this.SavePresetTourSetting(tourInfo);
                    }
                }
            }
        }
        /// 設定初始化位置的資訊。
        /// PresetPTZInfo 資訊 <br />
        /// 目前畫面模式 <br />
        /// Preset 號碼，但保存在本機端 <br />
        /// (null)/指向攝影機的畫面可視區域 <br />
        /// SettingControl畫面之初始化設定連接埠
        public void SetPresetList(PresetPTZInfo[] presetList, PresetHomeInfo homeInfo, VisibleAreaInfo visibleArea)
        {
            // Both controls always get the list; the one on the visible tab is updated last.
            if (this.Control_TabItem_Setting.IsSelected)
            {
                //可以直接進行初始化位置設定之模式
                this.Control_UserControl_TourSettingCtrl.SetPresetList(presetList);
                // On the preset tab the setting control, which is visible, is updated after the
                // Tour control.
                this.Control_UserControl_SettingCtrl.SetPresetList(presetList, homeInfo, visibleArea);
            }
            else if (this.Control_TabItem_TourSetting.IsSelected)
            {
                //不可以直接進行初始化位置設定之模式
                this.Control_UserControl_SettingCtrl.SetPresetList(presetList, homeInfo, visibleArea);
                // On the Tour tab the order is reversed so the Tour control is updated last.
                this.Control_UserControl_TourSettingCtrl.SetPresetList(presetList);
            }
        }
        /// 設定Tour的資訊。
        /// TourInfo
        public void SetPresetTourInfo(TourInfo tourInfo)
        {
            // Forwarded to the Tour control only; the preset control is not updated.
            this.Control_UserControl_TourSettingCtrl.SetPresetTourInfo(tourInfo);
        }
        #endregion

        #endregion

        /// 控制PTZ攝影機完成的回應 (轉發目前有在使用的容器)
        /// ControlCameraParameter 控制物件
        public void CameraControlCompleted(ControlCameraParameter param)
        {
            // Dispatcher.Invoke runs the update on the control's UI thread and blocks the caller
            // until it finishes, so this method can be called from a network thread.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    //控制完成，恢復初始化按鈕
                    if (!this.Control_UserControl_SettingCtrl.Control_Button_Preview.IsEnabled)
                    {
                        // Preview is re-enabled only if it was disabled and the current input
                        // passes the setting control's quick check; otherwise it stays disabled.
                        if (this.IsFixCamera)
                        {
                            // Fixed cameras check the fixed-setting control's PTZ input.
                            this.Control_UserControl_SettingCtrl.Control_Button_Preview.IsEnabled = this.Control_UserControl_SettingCtrl.Control_UserControl_FixSetting.IsSettingPTZOKEasy();
                        }
                        else
                        {
                            // PTZ cameras check the PTZ setting control's input.
                            this.Control_UserControl_SettingCtrl.Control_Button_Preview.IsEnabled = this.Control_UserControl_SettingCtrl.Control_UserControl_PTZSetting.IsInputPTZOKEasy();
                        }
                    }
                }));
        }

        #region 內部類別 SaveSettingFlag - 儲存旗標
        /// 儲存旗標
        [Flags]
        private enum SaveSettingFlag
        {
            /// <summary>
            /// No bits set: neither part saved.
            /// </summary>
            None = 0x00,
            /// <summary>
            /// Set when the preset (initialization) setting has no unsaved changes.
            /// </summary>
            SettingSaved = 0x01,
            /// <summary>
            /// Set when the Tour setting has no unsaved changes.
            /// </summary>
            TourSettingSaved = 0x02,
            /// <summary>
            /// Both bits set; saveState starts here, and the Save button is enabled only when it
            /// differs from this value.
            /// </summary>
            AllSaved = 0x03
        }
        #endregion
    }
}
