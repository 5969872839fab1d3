/*
 * Hosts a preset settings tab, a preset tour settings tab and a panorama control, and connects
 * them to host-supplied delegates for camera control, control-right claims, reloading and saving.
 * The constructor wires the child controls' callbacks to this control, so their previews,
 * dirty-state reports and tab requests all pass through here. A preview runs at once when the last
 * camera information showed the control right as held; otherwise it claims the right first and
 * finishes in ClaimControlRightCompleted. The saveState flags track which tab has unsaved edits,
 * and SaveSettings works through a copy of them, saving at most one setting per call.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selnevel.SXGATools.Common.Tools;
using Selnevel.SXGATools.Common.NetWork.WVHttp;

namespace Selnevel.SXGATools.Preset
{
    /// <summary>
    /// プリセット設定マスターパネルを実装するクラス
    /// </summary>
    public partial class PresetSettingMasterControl : UserControl
    {
        /// <summary>
        /// Both child controls get the same wiring for panorama frame moves, previews, save-button
        /// state and tab selection. Only the preset settings control can start a save directly.
        /// </summary>
        public PresetSettingMasterControl()
        {
            InitializeComponent();
            // Frame positions from the preset settings control go straight to the panorama
            // control, not through this control.
            Control_UserControl_PresetSettingCtrl.SetPanoramaPreviewFramePosition +=
                new SetPanoramaPreviewFramePositionDelegate(
                Control_UserControl_PanoramaCtrl.SetPreviewFrame);
            Control_UserControl_PresetSettingCtrl.DoPreview +=
                new PreviewCameraDelegate(PreviewCamera);
            Control_UserControl_PresetSettingCtrl.SetEnableSaveButton +=
                new SetEnableSaveButtonDelegate(SetEnableSaveButton);
            Control_UserControl_PresetSettingCtrl.SetSelectedSettingTab +=
                new SetSelectedSettingTabDelegate(SetSelectedSettingTab);
            // The child passes a bool? that StartSaveSettings turns into the set of settings to
            // skip.
            Control_UserControl_PresetSettingCtrl.SavePresetSetting +=
                new PresetSettingControl.SavePresetSettingDelegate(StartSaveSettings);

            Control_UserControl_PresetTourSettingCtrl.SetPanoramaPreviewFramePosition +=
                new SetPanoramaPreviewFramePositionDelegate(
                Control_UserControl_PanoramaCtrl.SetPreviewFrame);
            Control_UserControl_PresetTourSettingCtrl.DoPreview +=
                new PreviewCameraDelegate(PreviewCamera);
            Control_UserControl_PresetTourSettingCtrl.SetEnableSaveButton +=
                new SetEnableSaveButtonDelegate(SetEnableSaveButton);
            Control_UserControl_PresetTourSettingCtrl.SetSelectedSettingTab +=
                new SetSelectedSettingTabDelegate(SetSelectedSettingTab);
        }

        /// <summary>
        /// カメラ側にリクエストを行うデリゲート
        /// </summary>
        /// <param name="controlCameraParam">カメラ側にリクエストする情報（カメラ側定義）</param>
        /// <returns>true:リクエスト送信成功、false:リクエスト送信失敗</returns>
        public delegate bool ControlCameraDelegate(ControlCameraParameter controlCameraParam);
        /// <summary>
        /// カメラ性能情報取得のデリゲート
        /// </summary>
        /// <param name="cameraInfo">カメラ性能情報のクラス</param>
        /// <param name="parameter">取得したいカメラ性能の名称の配列</param>
        /// <param name="type">各パラメータに対あるカメラ性能値の型の配列</param>
        /// <param name="camOperators">カメラ性能パラメータ</param>
        /// <returns>取得したカメラ性能の配列</returns>
        public delegate object[] GetLastCameraInformationArrayDelegate(
            CameraInformation cameraInfo, string[] parameter,
            Type[] type, out CameraInformation.CameraOperator[] camOperators);
        /// <summary>
        /// 現在のプリセット情報を指定したプリセット情報に合わせるためのデリゲート
        /// </summary>
        /// <param name="presetIndex">切り替えたいプリセットのインデックス</param>
        public delegate void ReloadPresetSettingDelegate(int presetIndex);
        /// <summary>
        /// 現在指定しているプリセット情報を保存するデリゲート
        /// </summary>
        /// <param name="info">保存したいプリセット情報</param>
        /// <param name="presetIndex">保存したいプリセットインデックス</param>
        public delegate void SavePresetSettingDelegate(PTZInfo info, int presetIndex);
        /// <summary>
        /// 現在指定しているプリセットツアー情報を保存するデリゲート
        /// </summary>
        /// <param name="presetTourInfo">保存したいプリセットツアー情報</param>
        public delegate void SavePresetTourSettingDelegate(PresetTourInfo presetTourInfo);
        /// <summary>
        /// 排他制御を行うデリゲート
        /// </summary>
        /// <returns>true:排他制御成功、false:排他制御失敗</returns>
        public delegate bool ClaimCameraControlRightDelegate();

        /// <summary>
        /// The setter passes the same accessor to both child controls, so all three read camera
        /// information the same way. Assigning the backing field directly would leave the children
        /// without it.
        /// </summary>
        public GetLastCameraInformationArrayDelegate GetLastCameraInformationArray
        {
            get
            {
                return this.getLastCameraInformationArray;
            }
            set
            {
                this.getLastCameraInformationArray = value;
                this.Control_UserControl_PresetSettingCtrl.GetLastCameraInformationArray = value;
                this.Control_UserControl_PresetTourSettingCtrl.GetLastCameraInformationArray = value;
            }
        }

        /// <summary>
        /// Supplied by the host. PreviewCamera calls it when the control right is not held, and the
        /// host is expected to report the result through ClaimControlRightCompleted.
        /// </summary>
        public ClaimCameraControlRightDelegate ClaimControlRight;

        /// <summary>
        /// Supplied by the host to send preview parameters. DoPreview does nothing while this is
        /// null.
        /// </summary>
        public ControlCameraDelegate ControlCamera;

        /// <summary>
        /// Called by the reload button with the index of the preset selected in the preset settings
        /// control.
        /// </summary>
        public ReloadPresetSettingDelegate ReloadPresetSetting;

        /// <summary>
        /// Both save delegates must be non-null, or StartSaveSettings and SaveSettings do nothing.
        /// </summary>
        public SavePresetSettingDelegate SavePresetSetting;

        public SavePresetTourSettingDelegate SavePresetTourSetting;

        /// <summary>
        /// Set only by CameraInformationCompleted. While true, PreviewCamera skips the claim step.
        /// </summary>
        private bool isControlRight;

        /// <summary>
        /// Set when a claim is sent for a preview, so ClaimControlRightCompleted ignores responses
        /// to claims that this control did not start.
        /// </summary>
        private bool isDoPreview;

        /// <summary>
        /// カメラ性能情報パラメータ
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>排他制御の設定の取得</summary>
            ControlRight
        };

        /// <summary>
        /// The position of each name must match its CameraInfoParameter value and its entry in
        /// cameraInfoParametersType, because CameraInformationCompleted casts the array index to
        /// the enum.
        /// </summary>
        private string[] cameraInfoParameters = { "s.control"};

        private Type[] cameraInfoParametersType = { typeof(string) };

        private GetLastCameraInformationArrayDelegate getLastCameraInformationArray;

        /// <summary>
        /// Reads the "s.control" value through the accessor and sets isControlRight to whether that
        /// string contains "enabled". If the accessor is null, or the entry is null or not a
        /// string, the previous isControlRight value stays.
        /// </summary>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            if (this.getLastCameraInformationArray != null)
            {
                CameraInformation.CameraOperator[] listAvailable;
                object[] cameraInfoArray = this.getLastCameraInformationArray(
                    cameraInfo, cameraInfoParameters, cameraInfoParametersType,
                    out listAvailable);

                // カメラ性能情報から、排他制御を現在持っているかを解析
                for (int cnt = 0; cnt < cameraInfoArray.Length; cnt++)
                {
                    if (cameraInfoArray[cnt] != null)
                    {
                        // Index 0 maps to ControlRight, the only member.
                        CameraInfoParameter param = (CameraInfoParameter)cnt;
                        if (param == CameraInfoParameter.ControlRight)
                        {
                            if (cameraInfoArray[cnt] is string)
                            {
                                this.isControlRight =
                                    ((string)cameraInfoArray[cnt]).Contains("enabled");
                            }
                        }
                    }
                }
            }
        }

        #region プリセット情報系

        /// <summary>
        /// Used to move the panorama control's preview frame to a PTZ position.
        /// </summary>
        public delegate void SetPanoramaPreviewFramePositionDelegate(PTZInfo info);
        
        /// <summary>
        /// プリセットのリストをセットする
        /// </summary>
        /// <param name="presetList">プリセットリスト</param>
        /// <param name="homePos">ホーム位置情報</param>
        /// <param name="visibleArea">可動範囲情報</param>
        public void SetPresetList(PresetInfo[] presetList, HomeInfo homePos,
            VisibleAreaInfo visibleArea)
        {
            // Both child controls get the list whichever tab is shown, but the hidden tab's
            // control is updated first and the visible one last. If neither tab is selected,
            // neither control is updated.
            if (this.Control_TabItem_PresetSetting.IsSelected)
            {
                this.Control_UserControl_PresetTourSettingCtrl.SetPresetList(presetList);
                this.Control_UserControl_PresetSettingCtrl.SetPresetList(
                    presetList, homePos, visibleArea);
            }
            else if (this.Control_TabItem_PresetTourSetting.IsSelected)
            {
                this.Control_UserControl_PresetSettingCtrl.SetPresetList(
                    presetList, homePos, visibleArea);
                this.Control_UserControl_PresetTourSettingCtrl.SetPresetList(presetList);
            }
        }

        /// <summary>
        /// プリセットツアー情報をセットする
        /// </summary>
        /// <param name="presetTourInfo">プリセットツアー情報</param>
        public void SetPresetTourInfo(PresetTourInfo presetTourInfo)
        {
            // Only the tour control keeps tour information.
            this.Control_UserControl_PresetTourSettingCtrl.SetPresetTourInfo(presetTourInfo);
        }

        #endregion                

        #region カメラ撮影画像プレビュー

        /// <summary>
        /// The child controls invoke this delegate to request a preview of their current settings.
        /// </summary>
        public delegate void PreviewCameraDelegate();

        /// <summary>
        /// If the control right is known to be held, the preview runs now. Otherwise the preview
        /// waits for the claim result. If no claim delegate is set and the right is not held,
        /// nothing happens.
        /// </summary>
        private void PreviewCamera()
        {
            if (this.isControlRight)
            {
                this.DoPreview();
            }
            else
            {
                if (this.ClaimControlRight != null)
                {
                    // The flag is set before the call so that a completion reported during the
                    // call still finds the preview pending.
                    this.isDoPreview = true;
                    this.ClaimControlRight();
                }
            }
        }

        /// <summary>
        /// Clears the pending flag before checking the response, so one claim produces at most one
        /// preview. The preview runs only when the response contains "enabled". isControlRight is
        /// not changed here.
        /// </summary>
        public void ClaimControlRightCompleted(string responseValue)
        {
            if (!this.isDoPreview)
            {
                return;
            }
            this.isDoPreview = false;
            if (responseValue.Contains("enabled"))
            {
                this.DoPreview();
            }
        }

        /// <summary>
        /// プレビュー実行
        /// </summary>
        private void DoPreview()
        {
            // The PTZ values come from the visible tab: the preset tab uses its preview values and
            // the tour tab uses its current preset. If neither tab is selected, info stays null,
            // so ControlCamera receives null and the frame is set from null.
            if (this.ControlCamera != null)
            {
                PTZInfo info = null;
                if (this.Control_TabItem_PresetSetting.IsSelected)
                {
                    info =
                        this.Control_UserControl_PresetSettingCtrl.
                        GetCurrentPresetInfoForPreview();
                }
                else if (this.Control_TabItem_PresetTourSetting.IsSelected)
                {
                    info =
                        this.Control_UserControl_PresetTourSettingCtrl.
                        GetCurrentPresetInfo();
                }
                this.ControlCamera(this.GetControlCameraParameterByPresetInfo(info));
                // The panorama frame is moved to the same position that was sent to the camera.
                this.Control_UserControl_PanoramaCtrl.SetPreviewFrame(info);
            }
        }

        /// <summary>
        /// 指定したプリセット情報からカメラへ送信するパラメータを取得する
        /// </summary>
        /// <param name="info">プリセット情報</param>
        /// <returns>カメラへ送信するパラメータ</returns>
        private ControlCameraParameter GetControlCameraParameterByPresetInfo(PTZInfo info)
        {
            // A null input gives a null result, and DoPreview passes that null to ControlCamera.
            if (info == null)
            {
                return null;
            }

            ControlCameraParameter controlCameraParam = new ControlCameraParameter();
            // int.MinValue marks an axis with no value, and that axis keeps the parameter's
            // default. For example, Pan 1000 with Tilt int.MinValue sets Pan to "1000" and leaves
            // Tilt unset.
            if (info.Pan != int.MinValue)
            {
                controlCameraParam.Pan = info.Pan.ToString();
            }
            if (info.Tilt != int.MinValue)
            {
                controlCameraParam.Tilt = info.Tilt.ToString();
            }
            if (info.Zoom != int.MinValue)
            {
                controlCameraParam.Zoom = info.Zoom.ToString();
            }
            // Exposure is always set to auto. Brightness is doubled on the way to the camera, so 3
            // becomes 6.
            controlCameraParam.Exposure = ControlCameraParameter.ExposureMode.Auto;
            controlCameraParam.AEBrightness = info.Brightness * 2;
            if (info.ShadeCorrection == PTZInfo.ShadeCorrectionMode.Invalid)
            {
                controlCameraParam.Shade = ControlCameraParameter.OnOff.Off;
            }
            else
            {
                controlCameraParam.Shade = ControlCameraParameter.OnOff.On;
                // The shade parameter is one below the mode's integer value, so a mode whose value
                // is 2 sends ShadeParam 1.
                controlCameraParam.ShadeParam = (int)info.ShadeCorrection - 1;
            }
            // Auto maps to OnePush, and EightMeter maps to Manual with the stored focus value.
            // Infinity and any other value map to Auto.
            switch (info.Focus)
            {
                case PTZInfo.FocusMode.Auto:
                    controlCameraParam.Focus = ControlCameraParameter.FocusMode.OnePush;
                    break;
                case PTZInfo.FocusMode.EightMeter:
                    controlCameraParam.Focus = ControlCameraParameter.FocusMode.Manual;
                    controlCameraParam.FocusValue = info.FocusValue;
                    break;
                case PTZInfo.FocusMode.Infinity:
                default:
                    controlCameraParam.Focus = ControlCameraParameter.FocusMode.Auto;
                    break;
            }
            // Each preset mode maps to the camera mode named in its case. Only Auto also copies
            // the R and B gains. Manual and any unlisted value map to ATWPrioriy.
            switch (info.WhiteBalance)
            {
                case PTZInfo.WhiteBalanceMode.Auto:
                    controlCameraParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.OnePush;
                    controlCameraParam.WhiteBlanceRGain = info.WhiteBalanceRGain;
                    controlCameraParam.WhiteBlanceBGain = info.WhiteBalanceBGain;
                    break;
                case PTZInfo.WhiteBalanceMode.Candle:
                    controlCameraParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.ATW;
                    break;
                case PTZInfo.WhiteBalanceMode.Cloudy:
                    controlCameraParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.In;
                    break;
                case PTZInfo.WhiteBalanceMode.Fluor1:
                    controlCameraParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Indoor1;
                    break;
                case PTZInfo.WhiteBalanceMode.Fluor2:
                    controlCameraParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Fl1;
                    break;
                case PTZInfo.WhiteBalanceMode.Fluor3:
                    controlCameraParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Fl2;
                    break;
                case PTZInfo.WhiteBalanceMode.Fluor4:
                    controlCameraParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Fl3;
                    break;
                case PTZInfo.WhiteBalanceMode.Manual:
                default:
                    controlCameraParam.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.ATWPrioriy;
                    break;
            }

            return controlCameraParam;
        }
        
        #endregion

        #region 設定制御系

        /// <summary>
        /// プリセットタブが変更されたらイベントが発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_TabControl_PresetSettingMaster_SelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors too, so only changes whose added
            // item is a TabItem are handled here.
            if ((e.AddedItems.Count > 0) && (e.AddedItems[0] is TabItem))
            {
                if (this.Control_TabItem_PresetSetting.IsSelected)
                {
                    // On the preset tab, moving the panorama frame feeds the new PTZ values back
                    // into the preset settings control, and the frame can be dragged.
                    this.Control_UserControl_PanoramaCtrl.ChangePreviewFrameCompleted +=
                        new PresetSettingPanoramaControl.
                        ChangePreviewFrameCompletedDelegate(
                        this.Control_UserControl_PresetSettingCtrl.SetPTZValue);
                    this.Control_UserControl_PresetSettingCtrl.TabChanged();
                    this.Control_UserControl_PanoramaCtrl.IsPreviewFrameControlable = true;
                }
                else if (this.Control_TabItem_PresetTourSetting.IsSelected)
                {
                    // Removing a new delegate with the same target and method removes a matching
                    // subscription, which stops frame edits from reaching the preset settings
                    // while the tour tab is shown.
                    this.Control_UserControl_PanoramaCtrl.ChangePreviewFrameCompleted -=
                        new PresetSettingPanoramaControl.
                        ChangePreviewFrameCompletedDelegate(
                        this.Control_UserControl_PresetSettingCtrl.SetPTZValue);
                    // The tour control starts from the preset index and preview values being
                    // edited on the preset tab and from the panorama's current frame. The frame is
                    // then locked.
                    this.Control_UserControl_PresetTourSettingCtrl.TabChanged(
                        this.Control_UserControl_PresetSettingCtrl.CurrentSelectedPresetIndex,
                        this.Control_UserControl_PresetSettingCtrl.GetCurrentPresetInfoForPreview(),
                        this.Control_UserControl_PanoramaCtrl.PreviewFrameInfo);
                    this.Control_UserControl_PanoramaCtrl.IsPreviewFrameControlable = false;
                }
            }
        }

        /// <summary>
        /// リロードボタンが押されたらイベントが発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_Reload_Click(object sender, RoutedEventArgs e)
        {
            if (this.ReloadPresetSetting != null)
            {
                this.ReloadPresetSetting(
                    this.Control_UserControl_PresetSettingCtrl.CurrentSelectedPresetIndex);
            }
        }

        /// <summary>
        /// セーブボタンが押されたらイベントが発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_Save_Click(object sender, RoutedEventArgs e)
        {
            // Null means the save covers whatever saveState marks as unsaved.
            this.StartSaveSettings(null);
        }

        /// <summary>
        /// セーブする設定を明示的に指定して保存開始
        /// </summary>
        /// <param name="saveType">保存するプリセット情報のタイプ</param>
        private void StartSaveSettings(bool? saveType)
        {
            if ((this.SavePresetSetting != null) && (this.SavePresetTourSetting != null))
            {
                if (saveType != null)
                {
                    if ((bool)saveType == false)
                    {
                        this.saveStateForSave = SaveSettingFlag.PresetSettingSaved;
                    }
                    else
                    {
                        this.saveStateForSave = SaveSettingFlag.PresetTourSettingSaved;
                    }
                }
                else
                {
                    this.saveStateForSave = this.saveState;
                }
                this.SaveSettings();
            }
        }

        /// <summary>
        /// 未保存の設定を保存開始
        /// </summary>
        public void SaveSettings()
        {
            // Each call saves at most one setting: the first whose bit is clear, with the preset
            // before the tour. The bit is set before saving, so the next call moves on. Starting
            // from None, the first call saves the preset (0x01), the second saves the tour (0x03),
            // and a third does nothing. If the child returns null, the bit stays set and that
            // setting is skipped.
            if ((this.SavePresetSetting != null) && (this.SavePresetTourSetting != null))
            {
                if ((this.saveStateForSave & SaveSettingFlag.PresetSettingSaved) == 0)
                {
                    this.saveStateForSave |= SaveSettingFlag.PresetSettingSaved;
                    PTZInfo ptzInfo =
                        this.Control_UserControl_PresetSettingCtrl.GetCurrentPresetInfoForSave();
                    if (ptzInfo != null)
                    {
                        this.SavePresetSetting(
                            ptzInfo, this.Control_UserControl_PresetSettingCtrl.CurrentSelectedPresetIndex);
                    }
                }
                else if ((this.saveStateForSave & SaveSettingFlag.PresetTourSettingSaved) == 0)
                {
                    this.saveStateForSave |= SaveSettingFlag.PresetTourSettingSaved;
                    PresetTourInfo presetTourInfo =
                        this.Control_UserControl_PresetTourSettingCtrl.GetCurrentPresetTourInfo();
                    if (presetTourInfo != null)
                    {
                        this.SavePresetTourSetting(presetTourInfo);
                    }
                }
            }
        }

        /// <summary>
        /// 状態管理用のフラグ
        /// </summary>
        [Flags()]
        private enum SaveSettingFlag
        {
            /// <summary>未保存</summary>
            None = 0x00,
            /// <summary>プリセット設定保存済み</summary>
            PresetSettingSaved = 0x01,
            /// <summary>プリセットツアー設定保存済み</summary>
            PresetTourSettingSaved = 0x02,
            /// <summary>全設定保存済み</summary>
            AllSaved = PresetSettingSaved | PresetTourSettingSaved
        }

        /// <summary>
        /// 保存するべき設定を保持するフラグ
        /// 同時に排他制御の解除を行うか判定する
        /// </summary>
        private SaveSettingFlag saveState = SaveSettingFlag.AllSaved;

        /// <summary>
        /// Working copy of the flags for the current save sequence. SaveSettings changes only this
        /// copy, never saveState.
        /// </summary>
        private SaveSettingFlag saveStateForSave;

        public delegate void SetEnableSaveButtonDelegate(bool isPresetSetting, bool isEnable);

        /// <summary>
        /// isEnable true means the named setting has unsaved edits, so its saved bit is cleared.
        /// false sets the bit again. For example, editing a preset from AllSaved gives 0x02, which
        /// enables the save button and sets IsSavedSetting to false.
        /// </summary>
        private void SetEnableSaveButton(bool isPresetSetting, bool isEnable)
        {
            if (isPresetSetting)
            {
                if (isEnable == true)
                {
                    this.saveState &= ~SaveSettingFlag.PresetSettingSaved;
                }
                else
                {
                    this.saveState |= SaveSettingFlag.PresetSettingSaved;
                }
            }
            else
            {
                if (isEnable == true)
                {
                    this.saveState &= ~SaveSettingFlag.PresetTourSettingSaved;
                }
                else
                {
                    this.saveState |= SaveSettingFlag.PresetTourSettingSaved;
                }
            }
            // Holds whether both bits are set. The same value goes to the application and,
            // negated, to the save button.
            bool enable;

            ((App)App.Current).IsSavedSetting = (enable = this.saveState == SaveSettingFlag.AllSaved);
            this.Control_Button_Save.IsEnabled = !enable;
            if ((Keyboard.FocusedElement == this.Control_Button_Save)
                && (!this.Control_Button_Save.IsEnabled))
            {
                // 保存ボタンにフォーカスがある際に無効になってしまうと、
                // キーボードによるプレビューができず、画像がまったく引かれなくなるため、
                // プリセット設定マスターのタブコントロールへ制御を移す
                Keyboard.Focus(this.Control_TabControl_PresetSettingMaster);
            }
        }

        public delegate void SetSelectedSettingTabDelegate(bool isSelectedPresetSettingTab);

        /// <summary>
        /// Lets a child control switch tabs. Changing IsSelected raises the tab control's
        /// SelectionChanged, which rewires the panorama control for the new tab.
        /// </summary>
        private void SetSelectedSettingTab(bool isSelectedPresetSettingTab)
        {
            if (isSelectedPresetSettingTab)
            {
                this.Control_TabItem_PresetSetting.IsSelected = true;
            }
            else
            {
                this.Control_TabItem_PresetTourSetting.IsSelected = true;
            }
        }

        #endregion
    }
}
