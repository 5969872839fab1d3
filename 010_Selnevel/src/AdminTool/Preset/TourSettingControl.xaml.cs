/*
 * Edits a camera's preset tour: the auto-tour mode, an optional daily time window, and a list of
 * up to 20 stops. Each stop holds a preset with a pause time on a fixed camera, or pan/tilt and
 * zoom speeds plus a pause on a PTZ camera. The parent control supplies the preset list
 * (SetPresetList), the preset tab's editing state (TabChanged) and the tour read from the camera
 * (SetPresetTourInfo). That stored tour is the baseline IsModificationSetting compares the screen
 * against to enable the save button through SetEnableSaveButton. On save,
 * IsCurrentPresetTourDurabilityProblem and GetCurrentPresetTourInfo can each ask the user to
 * accept a tour beyond the drive counts, and the caller's shared ref flag keeps one save from
 * asking twice. The stop list is a child control that calls back ChangedTourSettingList and
 * SetPresetTourListButtonsStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selnevel.AdminTool.Preset.Tools;
using static Selnevel.Common.NetWork.ConnectionData;

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// TourSettingControl.xaml の相互作用ロジック（プリセットツアー設定）
    /// </summary>
    public partial class TourSettingControl : UserControl
    {
        #region 定数
        /// <summary>
        /// プリセットツアーの最大数
        /// </summary>
        private const int MAXIMUM_PRESET_TOUR_ITEMS_COUNT = 20;
        #endregion

        #region フィールド
        /// <summary>
        /// プリセットのタイトル書式
        /// </summary>
        private string presetTitle = string.Empty;
        /// <summary>
        /// カメラタイプ
        /// </summary>
        private CameraType cameraType;
        /// <summary>
        /// プリセット情報
        /// </summary>
        private PresetPTZInfo[] presetInfos;
        /// <summary>
        /// 本体から取得したプリセットツアー情報
        /// </summary>
        private TourInfo presetTourInfo;
        /// <summary>
        /// プリセットタブで選択されているプリセットインデクス
        /// </summary>
        private int currentPresetSettingIndex = -1;
        /// <summary>
        /// プリセットタブで設定中のプリセット情報
        /// </summary>
        private PresetPTZInfo currentPresetInfo;
        #endregion

        #region Delegate / Event
        /// <summary>
        /// プレビューを行うデリゲート
        /// </summary>
        public SettingMasterControl.PreviewCameraDelegate DoPreview;
        /// <summary>
        /// 保存ボタンの入力可能状態を設定するデリゲート
        /// </summary>
        public SettingMasterControl.SetEnableSaveButtonDelegate SetEnableSaveButton;
        /// <summary>
        /// プレビュー枠位置を設定するイベント
        /// </summary>
        public event SettingMasterControl.SetPreviewFramePositionDelegate SetPreviewFramePosition;
        /// <summary>
        /// プレビュー枠の表示状態を設定するイベント
        /// </summary>
        public event SettingMasterControl.SetPreviewFrameStatusDelegate SetPreviewFrameStatus;
        #endregion

        /// <summary>
        /// Odd CameraType values are PTZ, even ones fixed, as in TourSettingListControl.
        /// </summary>
        private bool IsFixCamera
        {
            // The enum is tested on its lowest bit, so 3 & 1 = 1 gives PTZ and 4 & 1 = 0 gives
            // fixed; the default value 0 counts as fixed.
            get { return (((int)cameraType & 1) == 0); }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TourSettingControl()
        {
            this.InitializeComponent();
            // Without an application object, cameraType keeps its default 0, so the control
            // behaves as for a fixed camera.
            if (Application.Current != null)
            {
                this.cameraType = ((App)Application.Current).CameraType;
            }
            // The resource is used as a composite format string, with the 1-based preset number
            // passed as argument 0 in SetPresetList.
            this.presetTitle = (string)this.FindResource("Other_Preset");

            //--------------------自動プリセットツアーのプルダウンリスト生成（TourInfo.AutoTour の値順）
            this.Control_ComboBox_AutoPresetTour.Items.Add((string)this.FindResource("Other_AutoPresetTourNoUse"));
            // The screen's SelectedIndex is saved and compared directly as TourInfo.AutoTour, so
            // the order of these three Add calls is the value encoding.
            this.Control_ComboBox_AutoPresetTour.Items.Add((string)this.FindResource("Other_AutoPresetTourConnectedViewer"));
            this.Control_ComboBox_AutoPresetTour.Items.Add((string)this.FindResource("Other_AutoPresetTourEveryTime"));
            this.Control_ComboBox_AutoPresetTour.SelectedIndex = 0;

            //--------------------ツアー時間帯のプルダウンリスト生成
            this.Control_ComboBox_StartHour.ItemsSource = Enumerable.Range(0, 24).ToArray();
            // Each list starts at 0 in steps of 1, so SelectedIndex equals the hour or minute
            // shown; saving and the change check both read SelectedIndex as the value.
            this.Control_ComboBox_StopHour.ItemsSource = Enumerable.Range(0, 24).ToArray();
            this.Control_ComboBox_StartMinute.ItemsSource = Enumerable.Range(0, 60).ToArray();
            this.Control_ComboBox_StopMinute.ItemsSource = Enumerable.Range(0, 60).ToArray();
            // Before any tour is loaded the window is unchecked and shows 0:00 to 0:00.
            this.SetTourTimes(false, 0, 0, 0, 0);

            // Only the speed/pause panel of this camera type is shown.
            this.Control_UserControl_FixTourSetting.Visibility = this.IsFixCamera ? Visibility.Visible : Visibility.Collapsed;
            this.Control_UserControl_PTZTourSetting.Visibility = this.IsFixCamera ? Visibility.Collapsed : Visibility.Visible;

            // The list calls both on every selection change, so they are set before any item is added.
            this.Control_UserControl_TourSettingList.ChangedTourSettingList = this.ChangedTourSettingList;
            this.Control_UserControl_TourSettingList.SetButtonsStatus = this.SetPresetTourListButtonsStatus;
            // Sets the buttons for the empty list. The save-button part does nothing yet, because
            // SetEnableSaveButton is only assigned by the parent after construction.
            this.SetPresetTourListButtonsStatus();
        }

        #region 上位Controlがプリセット情報を渡す関数
        /// <summary>
        /// プリセット一覧を設定する
        /// </summary>
        /// <param name="presetList">プリセット情報</param>
        public void SetPresetList(PresetPTZInfo[] presetList)
        {
            if (presetList == null)
            {
                // A null list keeps whatever list was set before.
                return;
            }
            // Only the first call builds the combo box rows, one per preset; later calls replace
            // the data and drop the preset tab's state, which belonged to the old list.
            if (this.presetInfos == null)
            {
                this.presetInfos = presetList;
                // Row i-1 shows preset number i; for a 3-element array the rows are formatted with
                // 1, 2 and 3. SetPresetTourInfo (PresetNumber - 1) and GetCurrentTourMemberSetting
                // (SelectedIndex + 1) rely on this mapping.
                for (int i = 1; i <= presetList.Length; i++)
                {
                    this.Control_ComboBox_Preset.Items.Add(string.Format(this.presetTitle, i));
                }
                this.Control_ComboBox_Preset.SelectedIndex = 0;
            }
            else
            {
                // The rows are not rebuilt here, so they keep the first call's count. For rows
                // past the end of the new array, GetCurrentPresetInfo's bounds check returns null.
                this.presetInfos = presetList;
                this.currentPresetSettingIndex = -1;
                this.currentPresetInfo = null;
                // Refreshes the preview frame and button for the selected row from the new data.
                this.SetPreviewStatus();
            }
        }

        /// <summary>
        /// タブの切り替わりでプリセットタブの状態を受け取る
        /// </summary>
        /// <param name="presetSettingIndex">プリセットインデクス（ホーム位置は -1）</param>
        /// <param name="presetInfo">プリセットタブで設定中のプリセット情報</param>
        public void TabChanged(int presetSettingIndex, PresetPTZInfo presetInfo)
        {
            this.currentPresetSettingIndex = presetSettingIndex;
            this.currentPresetInfo = presetInfo;
            // The selected row may be the preset being edited, whose unsaved values
            // GetCurrentPresetInfo now returns, so the preview is recomputed.
            this.SetPreviewStatus();
        }

        /// <summary>
        /// 本体から取ってきたプリセットツアー情報を表示する
        /// </summary>
        /// <param name="tourInfo">本体から取ってきたデータ</param>
        public void SetPresetTourInfo(TourInfo tourInfo)
        {
            if (tourInfo == null)
            {
                return;
            }
            // Kept as the baseline for IsModificationSetting and as the tour checked by
            // IsCurrentPresetTourDurabilityProblem.
            this.presetTourInfo = tourInfo;

            // A value past the three entries falls back to index 0.
            this.Control_ComboBox_AutoPresetTour.SelectedIndex =
                (0 <= tourInfo.AutoTour && tourInfo.AutoTour < this.Control_ComboBox_AutoPresetTour.Items.Count) ? tourInfo.AutoTour : 0;
            // SetTourTimes puts out-of-range hours or minutes at 0, which the change check then
            // reports as a difference from this baseline.
            this.SetTourTimes(tourInfo.IsSetupTourTimes, tourInfo.StartHour, tourInfo.StartMinute, tourInfo.StopHour, tourInfo.StopMinute);

            List<TourMember> tourMemberList = new List<TourMember>();
            if (tourInfo.TourSchedule != null)
            {
                foreach (TourMember member in tourInfo.TourSchedule)
                {
                    // A stop whose preset has no row is left out; the count then differs from the
                    // schedule, so the loaded tour shows as changed and can be saved corrected.
                    if (member == null || member.PresetNumber < 1 || this.Control_ComboBox_Preset.Items.Count < member.PresetNumber)
                    {
                        continue;
                    }
                    // Names come from the combo rows, not from the camera data; PresetNumber 3
                    // takes row 2. With only 2 rows the check above skips it (2 < 3).
                    member.PresetName = (string)this.Control_ComboBox_Preset.Items[member.PresetNumber - 1];
                    if (!this.IsFixCamera)
                    {
                        // Only PTZ stops carry speeds, and their display strings are derived from
                        // the numeric speeds by the PTZ editor.
                        member.PanTiltSpeedString = this.Control_UserControl_PTZTourSetting.GetPanTiltSpeedString(member.PanTiltSpeed);
                        member.ZoomSpeedString = this.Control_UserControl_PTZTourSetting.GetZoomSpeedString(member.ZoomSpeed);
                    }
                    tourMemberList.Add(member);
                }
            }
            this.Control_UserControl_TourSettingList.SetTourInfo(tourMemberList);
            // Updates the list buttons and re-evaluates the save button against the tour just
            // stored.
            this.SetPresetTourListButtonsStatus();
        }
        #endregion

        #region 選択中プリセット情報取得関数
        /// <summary>
        /// プリセットプルダウンで選択されているプリセット情報を返す
        /// </summary>
        /// <returns>選択中のプリセット情報(無い場合はnull)</returns>
        public PresetPTZInfo GetCurrentPresetInfo()
        {
            // -1 when the combo has no rows yet.
            int index = this.Control_ComboBox_Preset.SelectedIndex;
            if (index > -1)
            {
                // The preset being edited on the preset tab gives its unsaved values.
                if (index == this.currentPresetSettingIndex)
                {
                    return this.currentPresetInfo;
                }
                // Guards rows that lie beyond a shorter array given by a later SetPresetList call.
                if (this.presetInfos != null && this.presetInfos.Length > index)
                {
                    return this.presetInfos[index];
                }
            }
            return null;
        }
        #endregion

        #region 保存・耐久性チェック
        /// <summary>
        /// 保存するプリセットを使った場合に、本体のプリセットツアーが耐久性の範囲内か確認する
        /// </summary>
        /// <param name="info">保存するプリセット情報</param>
        /// <param name="presetIndex">プリセット番号（ホーム位置は -1）</param>
        /// <param name="panDriveCount">PAN向駆動回数</param>
        /// <param name="tiltDriveCount">TILT向駆動回数</param>
        /// <param name="checkedAlready">今回の保存で確認済みか</param>
        /// <returns>保存してよい=true / 中止=false</returns>
        public bool IsCurrentPresetTourDurabilityProblem(PresetPTZInfo info, int presetIndex, int panDriveCount, int tiltDriveCount, ref bool checkedAlready)
        {
            // The home position takes no part in a tour.
            if (presetIndex < 0 || this.presetInfos == null || this.presetTourInfo == null || presetIndex >= this.presetInfos.Length)
            {
                // Returning true lets the save go on unchecked when no tour or presets are loaded
                // yet, or the index lies outside the array.
                return true;
            }
            // Array.Clone copies only the array, so replacing one slot leaves presetInfos
            // untouched. The check then sees the camera's tour as it would run with the preset's
            // new values.
            PresetPTZInfo[] presets = (PresetPTZInfo[])this.presetInfos.Clone();
            presets[presetIndex] = info;
            // Checks the tour stored from the camera, not the on-screen edits, with the
            // informational message.
            return this.IsDurabilityAccepted(this.presetTourInfo, presets, panDriveCount, tiltDriveCount, ref checkedAlready,
                PresetMessageBox.MessageCode.Information_PresetTourDurability);
        }

        /// <summary>
        /// 画面のプリセットツアー情報を返す（耐久性の確認を中止した場合は null）
        /// </summary>
        /// <param name="panDriveCount">PAN向駆動回数</param>
        /// <param name="tiltDriveCount">TILT向駆動回数</param>
        /// <param name="checkedAlready">今回の保存で確認済みか</param>
        /// <returns>プリセットツアー情報</returns>
        public TourInfo GetCurrentPresetTourInfo(int panDriveCount, int tiltDriveCount, ref bool checkedAlready)
        {
            // An empty list has Length 0 and is saved as a null schedule below.
            TourMember[] tourMembers = this.Control_UserControl_TourSettingList.GetCurrentPresetTourInfo();
            TourInfo tourInfo = new TourInfo()
            {
                AutoTour = this.Control_ComboBox_AutoPresetTour.SelectedIndex,
                // An empty list gives no schedule, as TourInfo.Parse does.
                TourSchedule = (tourMembers.Length > 0) ? tourMembers : null,
                IsSetupTourTimes = this.Control_CheckBox_TourTimes.IsChecked == true,
                StartHour = this.Control_ComboBox_StartHour.SelectedIndex,
                StartMinute = this.Control_ComboBox_StartMinute.SelectedIndex,
                StopHour = this.Control_ComboBox_StopHour.SelectedIndex,
                StopMinute = this.Control_ComboBox_StopMinute.SelectedIndex,
            };
            // The on-screen tour is checked against the stored preset array, not the preset tab's
            // unsaved values. A null return tells the caller to abort the save.
            if (!this.IsDurabilityAccepted(tourInfo, this.presetInfos, panDriveCount, tiltDriveCount, ref checkedAlready,
                PresetMessageBox.MessageCode.Warning_OverPTDriveCount))
            {
                return null;
            }
            return tourInfo;
        }

        /// <summary>
        /// 耐久性を超えるツアーなら確認し、OK なら今回の保存では再確認しない
        /// </summary>
        private bool IsDurabilityAccepted(TourInfo tourInfo, PresetPTZInfo[] presets, int panDriveCount, int tiltDriveCount,
            ref bool checkedAlready, PresetMessageBox.MessageCode messageCode)
        {
            // checkedAlready is tested first, so IsOverDriveCount is skipped once the user has
            // accepted. For example, accepting during the preset check sets the flag, and this
            // tour check then shows no dialog.
            if (checkedAlready || !tourInfo.IsOverDriveCount(presets, panDriveCount, tiltDriveCount))
            {
                return true;
            }
            // Any result other than OK cancels. The message box comes from the running App, so
            // this requires Application.Current to be that type.
            if (MessageBoxResult.OK != PresetMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, messageCode))
            {
                return false;
            }
            // Set only after OK, so a cancelled dialog is shown again on the next attempt.
            checkedAlready = true;
            return true;
        }

        /// <summary>
        /// 編集結果が本体のプリセットツアー情報と異なるか
        /// </summary>
        /// <returns>変更あり=true</returns>
        private bool IsModificationSetting()
        {
            if (this.presetTourInfo == null)
            {
                // Until a tour is loaded nothing counts as changed, so the save button is not
                // enabled by this control.
                return false;
            }
            // Raw camera values are compared with clamped screen indices. An AutoTour of 5 is
            // shown as index 0, and 5 != 0 reports a change.
            if (this.presetTourInfo.AutoTour != this.Control_ComboBox_AutoPresetTour.SelectedIndex
                || this.presetTourInfo.IsSetupTourTimes != (this.Control_CheckBox_TourTimes.IsChecked == true)
                || this.presetTourInfo.StartHour != this.Control_ComboBox_StartHour.SelectedIndex
                || this.presetTourInfo.StartMinute != this.Control_ComboBox_StartMinute.SelectedIndex
                || this.presetTourInfo.StopHour != this.Control_ComboBox_StopHour.SelectedIndex
                || this.presetTourInfo.StopMinute != this.Control_ComboBox_StopMinute.SelectedIndex)
            {
                return true;
            }
            int count = this.Control_UserControl_TourSettingList.ItemsCount;
            if (this.presetTourInfo.TourSchedule == null)
            {
                // A camera tour without a schedule counts as changed once the list has any stop.
                return count > 0;
            }
            // The list compares stop by stop, so the counts are compared first.
            return (this.presetTourInfo.TourSchedule.Length != count)
                || this.Control_UserControl_TourSettingList.IsModificationSetting(this.presetTourInfo);
        }

        /// <summary>
        /// 保存ボタンの入力可能状態を設定する
        /// </summary>
        private void SetSaveButtonStatus()
        {
            if (this.SetEnableSaveButton != null)
            {
                this.SetEnableSaveButton(false, this.IsModificationSetting());
            }
        }
        #endregion

        #region 画面状態
        /// <summary>
        /// 選択中プリセットのプレビュー枠とプレビューボタンを設定する
        /// </summary>
        private void SetPreviewStatus()
        {
            PresetPTZInfo info = this.GetCurrentPresetInfo();
            // int.MinValue marks an unset coordinate, and any one of pan, tilt or zoom being unset
            // disables the preview.
            bool isEnable = (info != null && info.Pan != int.MinValue && info.Tilt != int.MinValue && info.Zoom != int.MinValue);
            // The position is sent only for a usable preset, but the frame status is always sent,
            // so the frame is hidden otherwise.
            if (isEnable && this.SetPreviewFramePosition != null)
            {
                this.SetPreviewFramePosition(info, false);
            }
            if (this.SetPreviewFrameStatus != null)
            {
                this.SetPreviewFrameStatus(isEnable);
            }
            this.Control_Button_Preview.IsEnabled = isEnable;
        }

        /// <summary>
        /// ツアー時間帯を表示する（範囲外の値は 0）
        /// </summary>
        private void SetTourTimes(bool isSetupTourTimes, int startHour, int startMinute, int stopHour, int stopMinute)
        {
            this.Control_CheckBox_TourTimes.IsChecked = isSetupTourTimes;
            // Each value outside its list falls back to 0; a stopMinute of 75 shows as 0.
            this.Control_ComboBox_StartHour.SelectedIndex = (0 <= startHour && startHour < 24) ? startHour : 0;
            this.Control_ComboBox_StartMinute.SelectedIndex = (0 <= startMinute && startMinute < 60) ? startMinute : 0;
            this.Control_ComboBox_StopHour.SelectedIndex = (0 <= stopHour && stopHour < 24) ? stopHour : 0;
            this.Control_ComboBox_StopMinute.SelectedIndex = (0 <= stopMinute && stopMinute < 60) ? stopMinute : 0;
        }

        /// <summary>
        /// プリセットツアーリストのボタンのステータス設定
        /// </summary>
        private void SetPresetTourListButtonsStatus()
        {
            int selectedIndex = this.Control_UserControl_TourSettingList.SelectedIndex;
            int count = this.Control_UserControl_TourSettingList.ItemsCount;
            this.Control_Button_Up.IsEnabled = selectedIndex > 0;
            // With 3 stops and the third selected (index 2), Up is enabled and Down is not, since
            // 2 < 2 fails.
            this.Control_Button_Down.IsEnabled = selectedIndex > -1 && selectedIndex < count - 1;
            this.Control_Button_Remove.IsEnabled = selectedIndex > -1;
            // At 20 stops Add is disabled.
            this.Control_Button_Add.IsEnabled = count < MAXIMUM_PRESET_TOUR_ITEMS_COUNT;
            this.Control_Button_Edit.IsEnabled = selectedIndex > -1;
            // Every button refresh also re-evaluates the save button, so each list change reaches
            // SetEnableSaveButton.
            this.SetSaveButtonStatus();
        }

        /// <summary>
        /// プリセットツアーリストに追加するメンバー情報を作成する
        /// </summary>
        /// <returns>メンバー情報（プリセット未選択は null）</returns>
        private TourMember GetCurrentTourMemberSetting()
        {
            if (this.Control_ComboBox_Preset.SelectedIndex < 0)
            {
                // With no preset row there is nothing to add or edit, and both callers then do
                // nothing.
                return null;
            }
            // Row 0 becomes preset number 1, the inverse of the row mapping in SetPresetList.
            TourMember member = new TourMember()
            {
                PresetName = (string)this.Control_ComboBox_Preset.SelectedItem,
                PresetNumber = this.Control_ComboBox_Preset.SelectedIndex + 1,
            };
            // Only the fields of the current camera type are filled; the other type's pause and
            // speed fields keep their defaults.
            if (this.IsFixCamera)
            {
                member.PauseTimeFix = this.Control_UserControl_FixTourSetting.PauseTime;
            }
            else
            {
                member.PanTiltSpeed = this.Control_UserControl_PTZTourSetting.PanTiltSpeed;
                member.PanTiltSpeedString = this.Control_UserControl_PTZTourSetting.PanTiltSpeedString;
                member.ZoomSpeed = this.Control_UserControl_PTZTourSetting.ZoomSpeed;
                member.ZoomSpeedString = this.Control_UserControl_PTZTourSetting.ZoomSpeedString;
                member.PauseTimePTZ = this.Control_UserControl_PTZTourSetting.PauseTime;
            }
            return member;
        }
        #endregion

        #region イベント
        /// <summary>
        /// リストの選択が変わったら、選択中のメンバーを編集欄に表示する
        /// </summary>
        private void ChangedTourSettingList()
        {
            if (this.Control_UserControl_TourSettingList.SelectedIndex < 0)
            {
                // Clearing the selection leaves the editors showing their last values.
                return;
            }
            this.Control_ComboBox_Preset.SelectedIndex = this.Control_UserControl_TourSettingList.PresetNumber;
            // Loading the selected stop into the editors lets Edit start from that stop's values.
            if (this.IsFixCamera)
            {
                this.Control_UserControl_FixTourSetting.PauseTime = this.Control_UserControl_TourSettingList.PauseTime;
            }
            else
            {
                this.Control_UserControl_PTZTourSetting.PanTiltSpeed = this.Control_UserControl_TourSettingList.PanTiltSpeed;
                this.Control_UserControl_PTZTourSetting.ZoomSpeed = this.Control_UserControl_TourSettingList.ZoomSpeed;
                this.Control_UserControl_PTZTourSetting.PauseTime = this.Control_UserControl_TourSettingList.PauseTime;
            }
        }

        private void Control_ComboBox_AutoPresetTour_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While the tour is not used the list and editors are disabled, their contents kept.
            this.Control_StackPanel_TourSettingMain.IsEnabled = this.Control_ComboBox_AutoPresetTour.SelectedIndex != 0;
            // The auto-tour mode is part of the saved tour, so the save button is re-evaluated.
            this.SetSaveButtonStatus();
        }

        private void Control_TourTimes_Changed(object sender, RoutedEventArgs e)
        {
            // A change to the time window is also part of the saved tour.
            this.SetSaveButtonStatus();
        }

        private void Control_ComboBox_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The preview frame and button follow the preset chosen for a new or edited stop.
            this.SetPreviewStatus();
        }

        private void Control_Button_Preview_Click(object sender, RoutedEventArgs e)
        {
            // The parent performs the preview, and nothing happens if it has not assigned
            // DoPreview.
            if (this.DoPreview != null)
            {
                this.DoPreview();
            }
        }

        private void Control_Button_Up_Click(object sender, RoutedEventArgs e)
        {
            this.Control_UserControl_TourSettingList.ClickButtonUp();
        }

        private void Control_Button_Down_Click(object sender, RoutedEventArgs e)
        {
            this.Control_UserControl_TourSettingList.ClickButtonDown();
        }

        private void Control_Button_Remove_Click(object sender, RoutedEventArgs e)
        {
            this.Control_UserControl_TourSettingList.ClickButtonRemove();
        }

        private void Control_Button_Add_Click(object sender, RoutedEventArgs e)
        {
            // Builds the stop from the editors; a null result (no preset row) adds nothing.
            TourMember member = this.GetCurrentTourMemberSetting();
            if (member != null)
            {
                this.Control_UserControl_TourSettingList.ClickButtonAdd(member);
            }
        }

        private void Control_Button_Edit_Click(object sender, RoutedEventArgs e)
        {
            TourMember member = this.GetCurrentTourMemberSetting();
            // Edit needs both a built stop and a selected list item, which the list replaces with
            // the editors' values.
            if (member != null && this.Control_UserControl_TourSettingList.SelectedIndex > -1)
            {
                this.Control_UserControl_TourSettingList.ClickButtonEdit(member);
            }
        }
        #endregion
    }
}
