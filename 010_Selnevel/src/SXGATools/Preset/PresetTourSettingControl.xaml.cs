/*
 * Edits a camera's preset tour: an ordered list of at most 20 entries, each holding a 1-based
 * preset number, a pan/tilt speed index, a zoom speed index and a pause time, plus an auto-run
 * mode. The parent control supplies data through four calls: SetPresetList for the presets,
 * SetPresetTourInfo for the stored tour, CameraInformationCompleted for the camera's movement
 * limits, and TabChanged for the preset tab's in-progress values. SetPreviewStatus combines these
 * into the panorama frame position, which it raises as SetPanoramaPreviewFramePosition, and into
 * whether Preview is enabled. List edits refresh the buttons and then compare the list against the
 * stored tour to decide the save state. GetCurrentPresetTourInfo hands the edited tour back.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Selnevel.SXGATools.Common;
using Selnevel.SXGATools.Common.Data;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using Selnevel.SXGATools.Common.View;
using Selnevel.SXGATools.Common.Tools;

namespace Selnevel.SXGATools.Preset
{
    /// <summary>
    /// PresetTourSettingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class PresetTourSettingControl : UserControl
    {
        #region 定数
        /// <summary>
        /// PTZ移動即座換算値(左右)
        /// </summary>
        private const double PANLIMIT_PER_DAY = 465434.6338124572;

        /// <summary>
        /// PTZ移動即座換算値(上下)
        /// </summary>
        private const double TILTLIMIT_PER_DAY = 157426.42026009582;

        /// <summary>
        /// プリセットツアーの最大数
        /// </summary>
        private const Int32 MAXIMUM_PRESET_TOUR_ITEMS_COUNT = 20;
        #endregion

        #region フィールド
        /// <summary>
        /// プリセットのタイトル書式
        /// </summary>
        private String presetTitle = String.Empty;

        /// <summary>
        /// プリセット情報
        /// </summary>
        private PresetInfo[] presetInfos;

        /// <summary>
        /// 本体から取得したプリセットツアー情報
        /// </summary>
        private PresetTourInfo presetTourInfo;

        /// <summary>
        /// プリセットタブで選択されているプリセットインデクス
        /// </summary>
        private Int32 currentPresetSettingIndex = -1;

        /// <summary>
        /// プリセットタブで設定中のプリセット情報
        /// </summary>
        private PTZInfo currentPresetInfo;

        /// <summary>
        /// プリセットタブで設定中のパノラマプレビュー枠位置
        /// </summary>
        private PTZInfo currentPanoramaPreviewPosition;

        /// <summary>
        /// カメラの可動範囲情報
        /// </summary>
        private MovableAreaInfo movableAreaInfo = new MovableAreaInfo();
        #endregion

        #region Delegate / Event

        /// <summary>
        /// パノラマプレビューを行うデリゲート
        /// </summary>
        public PresetSettingMasterControl.PreviewCameraDelegate DoPreview;
        /// <summary>
        /// 保存ボタンの文字色設定デリゲート
        /// </summary>
        public PresetSettingMasterControl.SetEnableSaveButtonDelegate SetEnableSaveButton;
        /// <summary>
        /// プリセットタブ選択状態を設定するデリゲート
        /// </summary>
        public PresetSettingMasterControl.SetSelectedSettingTabDelegate SetSelectedSettingTab;
        /// <summary>
        /// パノラマプレビューの枠位置を設定するイベント
        /// </summary>
        public event PresetSettingMasterControl.SetPanoramaPreviewFramePositionDelegate SetPanoramaPreviewFramePosition;

        #endregion

        #region コントロール内関数

        #region <<< 基本処理 >>>

        #region PresetTourSettingControlの初期化関数
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PresetTourSettingControl()
        {
            // InitializeComponent has to run first, because FindResource and every named control
            // used below depend on the loaded XAML.
            InitializeComponent();
            // If any step fails, such as a missing resource, the combos after that point stay
            // unfilled and no error is shown.
            try
            {
                // Used as a composite format string with the 1-based preset number as its argument
                // when SetPresetList builds the preset rows.
                presetTitle = (String)FindResource("Other_Preset");
                //--------------------自動プリセットツアーのプルダウンリスト生成
                DataTable FocusDistanceTable = new DataTable("AutoPresetTourList");
                // Each combo row has this single column, and SetPresetTourInfo reads it as
                // ItemArray[0] to copy the display text into list entries.
                FocusDistanceTable.Columns.Add("Member", typeof(String));

                // The row order is the AutoPresetTour value. Index 0 is "no use", which disables
                // the tour editing panel, and indices 1 and 2 are the two auto modes.
                FocusDistanceTable.Rows.Add(new Object[] { (String)FindResource("Other_AutoPresetTourNoUse") });
                FocusDistanceTable.Rows.Add(new Object[] { (String)FindResource("Other_AutoPresetTourConnectedViewer") });
                FocusDistanceTable.Rows.Add(new Object[] { (String)FindResource("Other_AutoPresetTourEveryTime") });

                Control_ComboBox_AutoPresetTour.ItemsSource = FocusDistanceTable.DefaultView;
                Control_ComboBox_AutoPresetTour.DisplayMemberPath = "Member";
                Control_ComboBox_AutoPresetTour.SelectedIndex = 0;
                //--------------------パン・チルトスピードのプルダウンリスト生成
                DataTable PanTiltSpeedTable = new DataTable("FocusList");
                PanTiltSpeedTable.Columns.Add("Member", typeof(String));

                // A row's index is the PanTiltSpeed value stored in each tour entry, so valid
                // values are 0 to 2.
                PanTiltSpeedTable.Rows.Add(new Object[] { (String)FindResource("Other_PTZSpeedSlow") });
                PanTiltSpeedTable.Rows.Add(new Object[] { (String)FindResource("Other_PTZSpeedNormal") });
                PanTiltSpeedTable.Rows.Add(new Object[] { (String)FindResource("Other_PTZSpeedFast") });

                Control_ComboBox_PanTiltSpeed.ItemsSource = PanTiltSpeedTable.DefaultView;
                Control_ComboBox_PanTiltSpeed.DisplayMemberPath = "Member";
                Control_ComboBox_PanTiltSpeed.SelectedIndex = 0;
                //--------------------ズームスピードのプルダウンリスト生成
                DataTable ZoomSpeedTable = new DataTable("FocusList");
                ZoomSpeedTable.Columns.Add("Member", typeof(String));


                // Zoom speed has only two rows, so valid values are 0 and 1. SetPresetTourInfo
                // drops any stored entry with a higher zoom speed.
                ZoomSpeedTable.Rows.Add(new Object[] { (String)FindResource("Other_PTZSpeedSlow") });
                ZoomSpeedTable.Rows.Add(new Object[] { (String)FindResource("Other_PTZSpeedFast") });

                Control_ComboBox_ZoomSpeed.ItemsSource = ZoomSpeedTable.DefaultView;
                Control_ComboBox_ZoomSpeed.DisplayMemberPath = "Member";
                Control_ComboBox_ZoomSpeed.SelectedIndex = 0;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 複数のカメラのパラメータを取得(結果を取得した直ぐにそのイベントは発生する)
        /// </summary>
        /// <param name="cameraInfo"></param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // Without the parent's delegate the limits are not updated. movableAreaInfo then keeps
            // its Int32.MinValue sentinels, IsFill stays false and Preview stays disabled.
            if (GetLastCameraInformationArray == null)
            {
                return;
            }


            CameraInformation.CameraOperator[] cameraOperaters;
            // カメラ情報解析

            Object[] objArray = GetLastCameraInformationArray(cameraInfo, cameraInfoParameters, cameraInfoParametersType, out cameraOperaters);

            // Result slot i matches cameraInfoParameters[i] and CameraInfoParameter value i. A
            // null slot, a non-Int32 slot or an index past the enum leaves the limit unchanged.
            for (int i = 0; i < objArray.Length; i++)
            {
                if (objArray[i] != null)
                {
                    switch ((CameraInfoParameter)i)
                    {
                        //ズームデジタル割り込み境界位置
                        case CameraInfoParameter.ZoomDigitalBoundary:
                            if (objArray[i] is Int32)
                            {
                                // The digital zoom boundary is stored as the lower zoom limit.
                                // SetPreviewStatus treats any zoom below it as out of range.
                                movableAreaInfo.OpticalZoomMin = ((Int32)objArray[i]);
                            }
                            break;

                        //ズーム上限
                        case CameraInfoParameter.ZoomLimitMax:
                            if (objArray[i] is Int32)
                            {
                                movableAreaInfo.ZoomMax = ((Int32)objArray[i]);
                            }
                            break;

                        //左右移動範囲下限
                        case CameraInfoParameter.PanLimitMin:
                            if (objArray[i] is Int32)
                            {
                                movableAreaInfo.PanMin = ((Int32)objArray[i]);
                            }
                            break;

                        //左右移動範囲上限
                        case CameraInfoParameter.PanLimitMax:
                            if (objArray[i] is Int32)
                            {
                                movableAreaInfo.PanMax = ((Int32)objArray[i]);
                            }
                            break;

                        //上下移動範囲下限
                        case CameraInfoParameter.TiltLimitMin:
                            if (objArray[i] is Int32)
                            {
                                movableAreaInfo.TiltMin = ((Int32)objArray[i]);
                            }
                            break;

                        //上下移動範囲上限
                        case CameraInfoParameter.TiltLimitMax:
                            if (objArray[i] is Int32)
                            {
                                movableAreaInfo.TiltMax = ((Int32)objArray[i]);
                            }
                            break;

                    }
                }
            }

            // Dispatcher.Invoke runs SetPreviewStatus synchronously on the UI thread, because it
            // touches controls and this callback may arrive on another thread.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(SetPreviewStatus));
        }

        #endregion

        #region 上位Controlがプリセット情報を渡す関数
        /// <summary>
        /// プリセット初期化
        /// </summary>
        /// <param name="presetList"></param>
        public void SetPresetList(PresetInfo[] presetList)
        {
            // A null list is ignored, and the previous presets and combo rows stay as they were.
            if (presetList == null)
            {
                return;
            }

            // Only the first call builds the combo rows, one per preset, formatted as
            // String.Format(presetTitle, i) for i = 1..Length. Later calls replace the data but
            // keep the first call's row count.
            if (presetInfos == null)
            {
                presetInfos = presetList;
                DataTable Table = new DataTable("PresetList");
                Table.Columns.Add("Member", typeof(String));

                for (int i = 1; i <= presetList.Length; i++)
                {
                    Table.Rows.Add(new Object[] { String.Format(presetTitle, i) });
                }

                Control_ComboBox_Preset.ItemsSource = Table.DefaultView;
                Control_ComboBox_Preset.DisplayMemberPath = "Member";
                Control_ComboBox_Preset.SelectedIndex = 0;
            }
            else
            {
                presetInfos = presetList;

                // Clearing the tab state makes SetPreviewStatus and GetCurrentPresetInfo fall back
                // to the new array, because -1 never equals a valid combo selection.
                this.currentPresetSettingIndex = -1;
                this.currentPresetInfo = null;
                this.currentPanoramaPreviewPosition = null;

                // Needed here because the combo selection does not change, so its SelectionChanged
                // handler would not refresh the frame.
                SetPreviewStatus();
            }
        }

        /// <summary>
        /// ボタンやパノラマ画像の情報を設定する
        /// </summary>
        private void SetPreviewStatus()
        {
            // setData becomes the frame position sent to the parent. presetData is the candidate
            // that decides the Preview button, and both stay as fresh PTZInfo objects when no
            // preset is selected.
            PTZInfo setData = new PTZInfo();
            PTZInfo presetData = new PTZInfo();
            if (this.Control_ComboBox_Preset.SelectedIndex > -1)
            {
                // The preset tab's in-progress values are used only when the limits are known, the
                // tab is editing this same preset and the tab supplied both values.
                Boolean hasAreaInfo = (this.movableAreaInfo.IsFill && this.Control_ComboBox_Preset.SelectedIndex == this.currentPresetSettingIndex && this.currentPanoramaPreviewPosition != null && this.currentPresetInfo != null);
                if (hasAreaInfo)
                {
                    // Only the candidate is taken from the tab here. setData is chosen after the
                    // range checks.
                    presetData.Copy(this.currentPresetInfo);
                }
                else if (presetInfos != null && presetInfos.Length > Control_ComboBox_Preset.SelectedIndex && presetInfos[Control_ComboBox_Preset.SelectedIndex] != null)
                {
                    // For a stored preset, setData copies the raw values before the range checks,
                    // so the frame follows the preset even when an axis later turns out to be out
                    // of range.
                    presetData.Copy(presetInfos[Control_ComboBox_Preset.SelectedIndex]);

                    setData.Copy(presetData);
                }

                // An out-of-range axis is marked with Int32.MinValue. Before any limits arrive,
                // PanMax is Int32.MinValue, so a pan of 1000 is marked and Preview stays disabled.
                if (presetData.Pan > movableAreaInfo.PanMax || presetData.Pan < movableAreaInfo.PanMin)
                {
                    presetData.Pan = Int32.MinValue;
                }
                if (presetData.Tilt > movableAreaInfo.TiltMax || presetData.Tilt < movableAreaInfo.TiltMin)
                {
                    presetData.Tilt = Int32.MinValue;
                }
                // The zoom range runs from the digital boundary (OpticalZoomMin) up to ZoomMax,
                // not from zero.
                if (presetData.Zoom > movableAreaInfo.ZoomMax || presetData.Zoom < movableAreaInfo.OpticalZoomMin)
                {
                    presetData.Zoom = Int32.MinValue;
                }
                if (hasAreaInfo)
                {
                    // With tab values, any out-of-range axis makes the frame fall back to the
                    // tab's own panorama position. Otherwise the frame follows the checked values.
                    if (presetData.Pan == Int32.MinValue || presetData.Tilt == Int32.MinValue || presetData.Zoom == Int32.MinValue)
                    {
                        setData.Copy(this.currentPanoramaPreviewPosition);
                    }
                    else
                    {
                        setData.Copy(presetData);
                    }
                }
            }

            // No frame update is sent while nothing is subscribed.
            if (SetPanoramaPreviewFramePosition != null)
            {
                SetPanoramaPreviewFramePosition(setData);
            }

            // Preview is enabled only when all three axes passed their range checks. Any axis
            // still at Int32.MinValue disables it.
            this.Control_Button_Preview.IsEnabled = (presetData.Pan > Int32.MinValue && presetData.Tilt > Int32.MinValue && presetData.Zoom > Int32.MinValue);
        }
        #endregion

        #region プリセットタブ切り替わりによる状態通知を受け取る関数
        /// <summary>
        /// タブの切り替わりで変った値を受けるメソッド
        /// </summary>
        /// <param name="presetSettingIndex">プリセットインデクス(-1の状態でこのデータを受けたらscreenMasterは存在しないと削除する)</param>
        /// <param name="presetInfo">ＰＴＺ値を基にパノラマ画像から切り取られた範囲系の値</param>
        /// <param name="panoramaPreviewPosition">パノラマプレビュー枠位置</param>
        public void TabChanged(Int32 presetSettingIndex, PTZInfo presetInfo, PTZInfo panoramaPreviewPosition)
        {
            // パノラマプレビュー枠位置をプリセットツアー用に保存
            this.currentPresetSettingIndex = presetSettingIndex;
            // An index of -1 never matches the preset combo, so the stored presetInfo and panorama
            // position are ignored until a real index arrives.
            this.currentPresetInfo = presetInfo;
            this.currentPanoramaPreviewPosition = panoramaPreviewPosition;

            // プリセットツアーだけが使用しているパノラマプレビュー枠位置を設定する関数を呼び出します
            SetPreviewStatus();
        }
        #endregion


        #endregion

        #region <<< プリセットボタン・プレビューボタンに関する処理 >>>

        #region <<<プリセットプルダウン関連>>>

        private void Control_ComboBox_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each change of the chosen preset recomputes the frame position and the Preview
            // state.
            SetPreviewStatus();
        }

        #endregion

        #region プレビューボタン押下状態操作関数
        private void Control_Button_Preview_Click(object sender, RoutedEventArgs e)
        {
            // Preview itself is done by the parent, so nothing happens until DoPreview is
            // assigned.
            if (this.DoPreview != null)
            {
                this.DoPreview();
            }
        }
        #endregion

        #endregion

        #region プリセットツアー情報変換用関数

        #region 上位Controlの呼び出しによるPresetTourInfo(人に見やすいデータ)情報の表示
        /// <summary>
        /// 本体から取ってきたプリセットツアーデータを表示するメソッド
        /// </summary>
        /// <param name="tourInfo">本体から取ってきたデータ</param>
        public void SetPresetTourInfo(PresetTourInfo tourInfo)
        {
            // A null tour is ignored, and the current list and baseline stay as they were.
            if (tourInfo == null)
            {
                return;
            }

            // Kept as the baseline that IsInputEffectiveValueAndModificationSetting compares the
            // edited list against.
            this.presetTourInfo = tourInfo;

            // A stored mode with no matching row falls back to 0. With three rows, a stored value
            // of 5 selects "no use".
            Control_ComboBox_AutoPresetTour.SelectedIndex = Control_ComboBox_AutoPresetTour.Items.Count > presetTourInfo.AutoPresetTour ? presetTourInfo.AutoPresetTour : 0;

            // 一旦リストを消去しておく
            Control_ListView_PresetTour.Items.Clear();

            if (presetTourInfo.PresetTourSchedule != null)
            {
                for (int i = 0; i < presetTourInfo.PresetTourSchedule.Length; i++)
                {
                    if (presetTourInfo.PresetTourSchedule[i] != null)
                    {
                        // Stored preset numbers are 1-based and combo rows are 0-based, so preset
                        // 3 maps to row 2.
                        Int32 presetNumIndex = presetTourInfo.PresetTourSchedule[i].PresetNumber - 1;       // プリセット番号

                        Int32 panTiltSpeed = presetTourInfo.PresetTourSchedule[i].PanTiltSpeed;             // PT移動速度
                        Int32 zoomSpeed = presetTourInfo.PresetTourSchedule[i].ZoomSpeed;                   // Zoom移動速度

                        // Entries whose preset, pan/tilt speed or zoom speed index has no matching
                        // combo row are skipped. The list then holds fewer items than the
                        // baseline, so the save state reports a change.
                        if (Control_ComboBox_Preset.Items.Count > presetNumIndex)
                        {
                            if (Control_ComboBox_Preset.Items[presetNumIndex] != null && ((System.Data.DataRowView)Control_ComboBox_Preset.Items[presetNumIndex]).Row.ItemArray.Length > 0)
                            {
                                if (Control_ComboBox_PanTiltSpeed.Items.Count > panTiltSpeed)
                                {
                                    if (Control_ComboBox_PanTiltSpeed.Items[panTiltSpeed] != null && ((System.Data.DataRowView)Control_ComboBox_PanTiltSpeed.Items[panTiltSpeed]).Row.ItemArray.Length > 0)
                                    {
                                        if (Control_ComboBox_ZoomSpeed.Items.Count > zoomSpeed)
                                        {
                                            if (Control_ComboBox_ZoomSpeed.Items[zoomSpeed] != null && ((System.Data.DataRowView)Control_ComboBox_ZoomSpeed.Items[zoomSpeed]).Row.ItemArray.Length > 0)
                                            {
                                                // The display strings come from the combo rows, so
                                                // list entries show the same text the editors do.
                                                PresetTourMember presetSettingMember = new PresetTourMember()
                                                {
                                                    PresetNumber = presetTourInfo.PresetTourSchedule[i].PresetNumber,
                                                    PresetName = (String)((System.Data.DataRowView)Control_ComboBox_Preset.Items[presetNumIndex]).Row.ItemArray[0],

                                                    PanTiltSpeed = presetTourInfo.PresetTourSchedule[i].PanTiltSpeed,
                                                    PanTiltSpeedString = (String)((System.Data.DataRowView)Control_ComboBox_PanTiltSpeed.Items[panTiltSpeed]).Row.ItemArray[0],

                                                    ZoomSpeed = presetTourInfo.PresetTourSchedule[i].ZoomSpeed,
                                                    ZoomSpeedString = (String)((System.Data.DataRowView)Control_ComboBox_ZoomSpeed.Items[zoomSpeed]).Row.ItemArray[0],

                                                    PauseTime = presetTourInfo.PresetTourSchedule[i].PauseTime
                                                };

                                                Control_ListView_PresetTour.Items.Add(presetSettingMember);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Refreshes the buttons and the save state for the newly loaded list.
            SetPresetTourListButtonsStatus();
        }
        #endregion

        #region プリセットツアーリスト選択状態状態変化イベント
        /// <summary>
        /// Loads the selected entry back into the editors, so Edit and Add start from its values.
        /// </summary>
        private void Control_ListView_PresetTour_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Control_ListView_PresetTour.SelectedItem != null)
            {
                // This reverses the 1-based storage: preset number 4 selects combo row 3.
                Control_ComboBox_Preset.SelectedIndex = (Int32)((PresetTourMember)Control_ListView_PresetTour.SelectedItem).PresetNumber - 1;
                Control_ComboBox_PanTiltSpeed.SelectedIndex = (Int32)((PresetTourMember)Control_ListView_PresetTour.SelectedItem).PanTiltSpeed;
                Control_ComboBox_ZoomSpeed.SelectedIndex = (Int32)((PresetTourMember)Control_ListView_PresetTour.SelectedItem).ZoomSpeed;
                // The slider's ValueChanged handler then rounds this value down to a multiple of
                // 5.
                Control_Slider_PauseTime.Value = ((PresetTourMember)Control_ListView_PresetTour.SelectedItem).PauseTime;
                Control_ListView_PresetTour.ScrollIntoView(Control_ListView_PresetTour.SelectedItem);
            }

            // This runs even when the selection is cleared, so the buttons that need a selection
            // get disabled.
            SetPresetTourListButtonsStatus();
        }
        #endregion

        #region プリセットツアーリストのボタンのステータス設定
        /// <summary>
        /// プリセットツアーリストのボタンのステータス設定
        /// </summary>
        private void SetPresetTourListButtonsStatus()
        {
            // With 3 items and index 2 selected, Up is enabled and Down is disabled because index
            // 2 is the last row. With nothing selected (index -1), both are disabled.
            Control_Button_Up.IsEnabled = (Control_ListView_PresetTour.SelectedIndex > 0 ? true : false);
            Control_Button_Down.IsEnabled = (Control_ListView_PresetTour.SelectedIndex > -1 && !(Control_ListView_PresetTour.SelectedIndex == Control_ListView_PresetTour.Items.Count - 1) ? true : false);
            Control_Button_Remove.IsEnabled = (Control_ListView_PresetTour.Items.Count > 0 && Control_ListView_PresetTour.SelectedIndex > -1 ? true : false);
            // Add is disabled once the list holds MAXIMUM_PRESET_TOUR_ITEMS_COUNT (20) entries.
            Control_Button_Add.IsEnabled = Control_ListView_PresetTour.Items.Count < MAXIMUM_PRESET_TOUR_ITEMS_COUNT;
            Control_Button_Edit.IsEnabled = (Control_ListView_PresetTour.SelectedIndex > -1 ? true : false);

            // 保存ボタンの文字色設定
            SetSaveButtonStatus();
        }
        #endregion



        #region プリセットツアーリストの追加・削除・編集ボタンのクリックイベント
        /// <summary>
        /// プリセットツアーリストの順序を上にするボタンクリック
        /// </summary>
        private void Control_Button_Up_Click(object sender, RoutedEventArgs e)
        {
            // Moves the selected entry one row up, keeping it selected.
            Int32 selectedIndex = Control_ListView_PresetTour.SelectedIndex;
            if (selectedIndex > 0 && Control_ListView_PresetTour.SelectedItem != null)
            {
                PresetTourMember obj = (PresetTourMember)Control_ListView_PresetTour.SelectedItem;     // 移動するためのデータを保存しておく

                // The selection handler is detached during the move so the transient selection
                // changes from RemoveAt and Insert do not reload the editors. Removal with a new
                // delegate works because delegates compare by target and method.
                Control_ListView_PresetTour.SelectionChanged -= new SelectionChangedEventHandler(Control_ListView_PresetTour_SelectionChanged);

                // SelectedItemを上に移動させる
                Control_ListView_PresetTour.Items.RemoveAt(selectedIndex);
                // Re-inserting one row earlier swaps it with its neighbour. An item at index 2
                // moves to 1, and the former item at 1 moves to 2.
                Control_ListView_PresetTour.Items.Insert(selectedIndex - 1, obj);

                Control_ListView_PresetTour.SelectedIndex = selectedIndex - 1;

                Control_ListView_PresetTour.ScrollIntoView(Control_ListView_PresetTour.SelectedItem);

                // Called directly because the detached handler would otherwise have refreshed the
                // buttons and save state.
                SetPresetTourListButtonsStatus();

                // Reattached only after the move is complete, so later user selections behave
                // normally again.
                Control_ListView_PresetTour.SelectionChanged += new SelectionChangedEventHandler(Control_ListView_PresetTour_SelectionChanged);
            }
        }

        /// <summary>
        /// プリセットツアーリストの順序を下にするボタンクリック
        /// </summary>
        private void Control_Button_Down_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the Up handler. The last row cannot move down, and no selection means no
            // move.
            Int32 selectedIndex = Control_ListView_PresetTour.SelectedIndex;
            if (selectedIndex > -1 && selectedIndex != Control_ListView_PresetTour.Items.Count - 1 && Control_ListView_PresetTour.SelectedItem != null)
            {
                PresetTourMember obj = (PresetTourMember)Control_ListView_PresetTour.SelectedItem;     // 移動するためのデータを保存しておく

                Control_ListView_PresetTour.SelectionChanged -= new SelectionChangedEventHandler(Control_ListView_PresetTour_SelectionChanged);

                // SelectedItemを下に移動させる
                Control_ListView_PresetTour.Items.RemoveAt(selectedIndex);
                // An item at index 1 moves to 2, and the former item at 2 moves to 1.
                Control_ListView_PresetTour.Items.Insert(selectedIndex + 1, obj);

                Control_ListView_PresetTour.SelectedIndex = selectedIndex + 1;

                Control_ListView_PresetTour.ScrollIntoView(Control_ListView_PresetTour.SelectedItem);

                SetPresetTourListButtonsStatus();

                Control_ListView_PresetTour.SelectionChanged += new SelectionChangedEventHandler(Control_ListView_PresetTour_SelectionChanged);
            }
        }

        /// <summary>
        /// プリセットツアーリストの選択されているアイテムを削除ボタンのクリック
        /// </summary>
        private void Control_Button_Remove_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected entry and selects the one that takes its place.
            Int32 selectedIndex = Control_ListView_PresetTour.SelectedIndex;

            if (selectedIndex > -1)
            {
                Control_ListView_PresetTour.Items.RemoveAt(selectedIndex);
                // The selection stays at the same index when a later item moved into it. When the
                // last item was removed it moves to the new last item: with 3 items, removing
                // index 2 selects index 1, and an emptied list gets -1.
                if (selectedIndex < Control_ListView_PresetTour.Items.Count)
                {
                    Control_ListView_PresetTour.SelectedIndex = selectedIndex;
                }
                else
                {
                    Control_ListView_PresetTour.SelectedIndex = Control_ListView_PresetTour.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// プリセットツアーリストにアイテムを追加ボタンのクリック
        /// </summary>
        private void Control_Button_Add_Click(object sender, RoutedEventArgs e)
        {
            // A null result (some editor has no selection) adds nothing.
            PresetTourMember currentMemberSetting = GetCurrentPresetTourMemberSetting();

            if (currentMemberSetting != null)
            {
                Control_ListView_PresetTour.Items.Add(currentMemberSetting);
                // Selecting the new last row raises the selection handler, which refreshes the
                // buttons and the save state.
                Control_ListView_PresetTour.SelectedIndex = Control_ListView_PresetTour.Items.Count - 1;
            }
        }


        /// <summary>
        /// プリセットツアーリストの選択されているアイテムの情報を編集ボタンのクリック
        /// </summary>
        private void Control_Button_Edit_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the selected entry with a fresh entry built from the editors, at the same
            // position.
            Int32 selectedIndex = Control_ListView_PresetTour.SelectedIndex;

            if (selectedIndex > -1)
            {
                PresetTourMember currentMemberSetting = GetCurrentPresetTourMemberSetting();
                if (currentMemberSetting != null)
                {
                    // Removing the selected row and inserting the new one both change the
                    // selection, and the final assignment restores it so the selection handler
                    // refreshes the state.
                    Control_ListView_PresetTour.Items.RemoveAt(selectedIndex);
                    Control_ListView_PresetTour.Items.Insert(selectedIndex, currentMemberSetting);
                    Control_ListView_PresetTour.SelectedIndex = selectedIndex;
                }
            }
        }

        /// <summary>
        /// プリセットツアーリストに追加するMember情報を作成する関数
        /// </summary>
        /// <returns>プリセットツアーリストに追加するMember情報</returns>
        private PresetTourMember GetCurrentPresetTourMemberSetting()
        {
            // Every combo needs a selection and the truncated pause time must not be negative.
            // Otherwise null is returned and the caller does nothing.
            if (Control_ComboBox_Preset.SelectedIndex > -1
                && Control_ComboBox_PanTiltSpeed.SelectedIndex > -1
                && Control_ComboBox_ZoomSpeed.SelectedIndex > -1
                && ((int)Control_Slider_PauseTime.Value) > -1)
            {
                PresetTourMember tmpMemberSetting = new PresetTourMember()
                {
                    PresetName = Control_ComboBox_Preset.Text,
                    PresetNumber = Control_ComboBox_Preset.SelectedIndex + 1,
                    PanTiltSpeedString = Control_ComboBox_PanTiltSpeed.Text,
                    PanTiltSpeed = Control_ComboBox_PanTiltSpeed.SelectedIndex,
                    ZoomSpeedString = Control_ComboBox_ZoomSpeed.Text,
                    ZoomSpeed = Control_ComboBox_ZoomSpeed.SelectedIndex,
                    PauseTime = (Int32)Control_Slider_PauseTime.Value
                };

                return tmpMemberSetting;
            }

            return null;
        }
        #endregion


        #region プリセットツアーの自動実行を設定するプルダウンの選択状態が変化したときのイベント
        /// <summary>
        /// プリセットツアーの自動実行を設定するプルダウンの選択状態が変化したときのイベント
        /// </summary>
        private void Control_ComboBox_AutoPresetTour_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 ("no use") disables the tour editing panel. Any change of mode counts as a
            // modification, so the save state is recomputed.
            Control_StackPanel_PresetSettingMain.IsEnabled = Control_ComboBox_AutoPresetTour.SelectedIndex == 0 ? false : true;
            // プリセット一覧の中の項目数が増減する＝保存ボタンの文字色状態が変わる
            // 保存ボタンの文字色設定
            SetPresetTourListButtonsStatus();
        }
        #endregion

        #region 一時停止時間テキストボックスのフォーカス喪失時のイベント
        /// <summary>
        /// 一時停止時間テキストボックスのフォーカス喪失時
        /// </summary>
        private void Control_Commoncontrol_PauseTimeNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Text that fails to parse becomes 0. The value is then clamped to the slider range:
            // "abc" becomes the slider Minimum, and a value above Maximum becomes Maximum.
            Int32 tmpNum = 0;
            Int32.TryParse(Control_Commoncontrol_PauseTimeNumericTextBox.Text, out tmpNum);
            tmpNum = Math.Max(tmpNum, (Int32)Control_Slider_PauseTime.Minimum);
            tmpNum = Math.Min(tmpNum, (Int32)Control_Slider_PauseTime.Maximum);
            Control_Commoncontrol_PauseTimeNumericTextBox.Text = tmpNum.ToString();
        }
        #endregion

        #region 一時停止時間スライダーコントロールの設定値が変化したときのイベント
        /// <summary>
        /// 一時停止時間スライダーの値が変化したとき
        /// 5刻みにさせます
        /// </summary>
        private void Control_Slider_PauseTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncates down to a multiple of 5: 17.8 becomes 17, then 15. Setting Value raises
            // this handler again, but a multiple of 5 is then left unchanged, so it stops.
            Control_Slider_PauseTime.Value = ((Int32)Control_Slider_PauseTime.Value / 5) * 5;
        }

        /// <summary>
        /// 一時停止設定スライダーのマウス左ボタンが離されたとき
        /// </summary>
        private void Control_Slider_PauseTime_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Jumps the slider to the clicked point instead of stepping toward it.
            var slider = sender as Slider;
            if (slider != null)
            {
                // The click position maps linearly across the slider width. With Minimum 0,
                // Maximum 300 and a width of 150, a click at x = 75 gives 150, which ValueChanged
                // then rounds to a multiple of 5.
                var x = e.GetPosition(slider).X;

                // マウスクリックしたところを設定値に代入する
                slider.Value = slider.Minimum + Math.Abs(slider.Maximum - slider.Minimum) * x / slider.ActualWidth;
            }
        }
        #endregion

        #endregion

        #region 選択中プリセット情報取得関数
        /// <summary>
        /// プリセットプルダウンで選択されているプリセット情報を返す
        /// </summary>
        /// <returns>選択中のプリセット情報(無い場合はnull)</returns>
        public PTZInfo GetCurrentPresetInfo()
        {
            // Returns null when no preset is selected or the array does not cover the selection.
            if (Control_ComboBox_Preset.SelectedIndex > -1)
            {
                // The tab's in-progress value wins for the preset the tab is editing. Unlike
                // SetPreviewStatus, no range check or IsFill check is applied, and the value
                // returned may itself be null.
                if (Control_ComboBox_Preset.SelectedIndex == this.currentPresetSettingIndex)
                {
                    return this.currentPresetInfo;
                }

                if (presetInfos != null && presetInfos.Length > Control_ComboBox_Preset.SelectedIndex)
                {
                    return presetInfos[Control_ComboBox_Preset.SelectedIndex];
                }
            }

            return null;
        }
        #endregion

        #region 保存ボタン制御関数
        /// <summary>
        /// 保存ボタンの文字色設定関数を呼び出す
        /// </summary>
        private void SetSaveButtonStatus()
        {
            // The first argument is always false here. The second reports whether the list or mode
            // differs from the stored tour.
            if (this.SetEnableSaveButton != null)
            {
                // 保存ボタンの文字色設定
                this.SetEnableSaveButton(false, IsInputEffectiveValueAndModificationSetting());
            }
        }
        #endregion

        #region 設定条件変更チェッカー関数
        /// <summary>
        /// 編集結果に対する値入力チェック・ボタン保存状態を行う関数
        /// Changedメソッド以外で上位Controlに値を渡すためのフラグを操作してはいけません
        /// 例：SetSaveEnableButton(true)などを行わないでください
        /// 不適切な箇所で変更されると、読み込みタブに戻り想定でないタイミングで読み込み確認ダイアログが表示されます
        /// </summary>
        /// <returns>押すことが可能＝true / 押すことが不可能＝false</returns>
        private Boolean IsInputEffectiveValueAndModificationSetting()
        {
            // Without a baseline tour, no change is ever reported.
            if (this.presetTourInfo != null)
            {

                #region 自動プリセットツアーの選択を変更したかどうか
                if (presetTourInfo.AutoPresetTour != Control_ComboBox_AutoPresetTour.SelectedIndex)    // 自動プリセットプルダウンインデックスを変更したとき
                {
                    return true;
                }
                #endregion

                #region プリセットツアーの内容に変更があったかどうか
                // A missing stored schedule counts as unchanged only while the list is empty.
                if (presetTourInfo.PresetTourSchedule == null)  // PresetTourSchedule要素がnullのとき
                {
                    if (Control_ListView_PresetTour.Items.Count > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    // Any difference in entry count counts as a change before the individual
                    // entries are compared.
                    if (presetTourInfo.PresetTourSchedule.Length != Control_ListView_PresetTour.Items.Count) // リストの登録項目数に変更があったとき
                    {
                        return true;
                    }
                    else
                    {
                        for (int i = 0; i < presetTourInfo.PresetTourSchedule.Length; i++)
                        {
                            // Null stored entries are skipped, so the list item at that position
                            // is not compared.
                            if (presetTourInfo.PresetTourSchedule[i] != null)   // 同じ位置のMemberがnullだった場合がありうる
                            {
                                PresetTourMember orgMember = presetTourInfo.PresetTourSchedule[i];
                                PresetTourMember currentMember = (PresetTourMember)Control_ListView_PresetTour.Items.GetItemAt(i);

                                // Only the numeric fields are compared. The display strings cannot
                                // differ on their own, because they are derived from these same
                                // indices.
                                if ((orgMember.PresetNumber != currentMember.PresetNumber)
                                     || (orgMember.PanTiltSpeed != currentMember.PanTiltSpeed)
                                     || (orgMember.ZoomSpeed != currentMember.ZoomSpeed)
                                     || (orgMember.PauseTime != currentMember.PauseTime)
                                    )
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                #endregion

            }

            return false;
        }
        #endregion

        #region <<< 情報変換用関数 >>>

        #region コントロールで保持しているプリセットツアー情報を上位Controlに渡す関数

        /// <summary>
        /// コントロールで保持しているプリセットツアー情報をデバイスに設定する形式で返す
        /// </summary>
        /// <returns>ScheduleIndexはその人が把握しやすい形で渡しますので-1する必要があります</returns>
        public PresetTourInfo GetCurrentPresetTourInfo()
        {
            // Returns null until the parent has assigned SetSelectedSettingTab.
            if (SetSelectedSettingTab != null)
            {
                PresetTourInfo presetTourInfo = new PresetTourInfo();
                presetTourInfo.AutoPresetTour = Control_ComboBox_AutoPresetTour.SelectedIndex;
                // An empty list leaves PresetTourSchedule unassigned rather than setting an empty
                // array.
                if (Control_ListView_PresetTour.Items.Count > 0)
                {
                    presetTourInfo.PresetTourSchedule = new PresetTourMember[Control_ListView_PresetTour.Items.Count];
                    for (int i = 0; i < Control_ListView_PresetTour.Items.Count; i++)
                    {
                        // The schedule holds the list's own entry objects, not copies.
                        presetTourInfo.PresetTourSchedule[i] = (PresetTourMember)Control_ListView_PresetTour.Items.GetItemAt(i);
                    }
                }
                return presetTourInfo;
            }

            return null;
        }
        #endregion

        #region カメラコントロール情報を上位Controlに渡す関数

        /// <summary>
        /// 上位Controlにプリセットツアー情報の取得リクエスト関数が存在するかどうか
        /// </summary>
        public PresetSettingMasterControl.GetLastCameraInformationArrayDelegate GetLastCameraInformationArray;

        /// <summary>
        /// カメラから取得したいパラメータ(追加したい時は配列の最後に追加してみてください。かつ、追加したパラメータはこのクラスのEnumにもよろしくお願いします)
        /// </summary>
        private String[] cameraInfoParameters = new String[]
        {
            "c.1.zoom.d",           // カメラからOpticalZoomMin数値を取得
            "c.1.zoom.limit.max",   // カメラからZoomMax数値を取得
            "c.1.pan.limit.min",    // カメラからPanMin数値を取得
            "c.1.pan.limit.max",    // カメラからPanMax数値を取得
            "c.1.tilt.limit.min",   // カメラからTiltMin数値を取得
            "c.1.tilt.limit.max",   // カメラからTiltMax数値を取得
        };

        /// <summary>
        /// カメラから取得したいパラメータの種類
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[]
        {
            typeof(Int32),  // ズームデジタル割り込み境界位置
            typeof(Int32),  // ズーム上限
            typeof(Int32),  // 左右移動範囲下限
            typeof(Int32),  // 左右移動範囲上限
            typeof(Int32),  // 上下移動範囲下限
            typeof(Int32),  // 上下移動範囲上限
            
        };

        /// <summary>
        /// カメラから取得したいパラメータ
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// ズームデジタル割り込み境界位置
            /// </summary>
            ZoomDigitalBoundary = 0,
            /// <summary>
            /// ズーム上限
            /// </summary>
            ZoomLimitMax = 1,
            /// <summary>
            /// 左右移動範囲下限
            /// </summary>
            PanLimitMin = 2,
            /// <summary>
            /// 左右移動範囲上限
            /// </summary>
            PanLimitMax = 3,
            /// <summary>
            /// 上下移動範囲下限
            /// </summary>
            TiltLimitMin = 4,
            /// <summary>
            /// 上下移動範囲上限
            /// </summary>
            TiltLimitMax = 5,
        };

        #endregion

        #endregion

        #endregion

        #region クラス定義
        /// <summary>
        /// カメラパラメータ保持用クラス
        /// </summary>
        protected class MovableAreaInfo
        {
            /// <summary>
            /// パン最小値
            /// </summary>
            public Int32 PanMin { get; set; }

            /// <summary>
            /// パン最大値
            /// </summary>
            public Int32 PanMax { get; set; }

            /// <summary>
            /// チルト最小値
            /// </summary>
            public Int32 TiltMin { get; set; }

            /// <summary>
            /// チルト最大値
            /// </summary>
            public Int32 TiltMax { get; set; }

            /// <summary>
            /// オプティカルズーム最小値
            /// </summary>
            public Int32 OpticalZoomMin { get; set; }

            /// <summary>
            /// ズーム最大値
            /// </summary>
            public Int32 ZoomMax { get; set; }


            /// <summary>
            /// すべての値が入っているかのチェック
            /// Int32.MinValueが入っていたらfalseで帰ってきます
            /// </summary>
            public Boolean IsFill
            {
                get
                {
                    // Int32.MinValue marks a limit that has not been received yet, so IsFill
                    // becomes true only after all six limits arrive from
                    // CameraInformationCompleted.
                    if (this.PanMin == Int32.MinValue
                        || this.PanMax == Int32.MinValue
                        || this.TiltMin == Int32.MinValue
                        || this.TiltMax == Int32.MinValue
                        || this.OpticalZoomMin == Int32.MinValue
                        || this.ZoomMax == Int32.MinValue)
                    {
                        return false;
                    }

                    return true;
                }
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public MovableAreaInfo()
            {
                // Every limit starts at the Int32.MinValue sentinel, so IsFill is false until real
                // limits arrive. Until then, SetPreviewStatus marks any preset value above a limit
                // as out of range.
                this.PanMin = Int32.MinValue;
                this.PanMax = Int32.MinValue;
                this.TiltMin = Int32.MinValue;
                this.TiltMax = Int32.MinValue;
                this.OpticalZoomMin = Int32.MinValue;
                this.ZoomMax = Int32.MinValue;
            }
        }
        #endregion
    }
}
