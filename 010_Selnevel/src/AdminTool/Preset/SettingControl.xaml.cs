/*
 * Hosts the preset editor for a single camera. It shows either a fixed-camera child control or a
 * PTZ child control, chosen by the low bit of the camera type, and forwards most reads and writes
 * to that child. The host supplies the preset array and home position through SetPresetList. The
 * combo box then chooses which entry is copied into the child for editing. Edits are checked
 * against the stored entry, which drives the save and preview buttons, the discard prompt on
 * selection change, and the validation run before the SavePresetSetting delegate is invoked.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Globalization;
using System.Threading;
using Selnevel.Common.Tools;
using Selnevel.Common.NetWork;
using Selnevel.Common.Control;
using Selnevel.AdminTool.Preset.Tools;

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// SettingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingControl : UserControl
    {
        #region statuc field
        /// <summary>
        /// Pan applied when a PTZ camera's home position is reset by the delete button.
        /// </summary>
        private const int DEF_HOME_PAN = 0;
        /// <summary>
        /// Tilt applied on a home position reset when the movable area allows negative tilt;
        /// otherwise 90 * 100 / 2 = 4500 is used instead.
        /// </summary>
        private const int DEF_HOME_TILT = -4500;
        #endregion

        #region field
        //変数定義
        /// <summary>
        /// プリセット設定を保存するデリゲートです
        /// </summary>
        public SavePresetSettingDelegate SavePresetSetting = null;
        /// <summary>
        /// カメラのプレビューを行うデリゲートです
        /// </summary>
        public SettingMasterControl.PreviewCameraDelegate DoPreview = null;
        /// <summary>
        /// 設定タブを選択するデリゲートです
        /// </summary>
        public SettingMasterControl.SetSelectedSettingTabDelegate SetSelectedSettingTab = null;
        /// <summary>
        /// 保存ボタンの入力可能状態を設定するデリゲートです
        /// </summary>
        public SettingMasterControl.SetEnableSaveButtonDelegate SetEnableSaveButton = null;
        /// <summary>
        /// プレビュー枠位置を設定するイベントです
        /// </summary>
        public event SettingMasterControl.SetPreviewFramePositionDelegate SetPreviewFramePosition = null;
        /// <summary>
        /// Read once in the constructor from the running App; if no application exists it keeps the
        /// enum's default value 0, which IsFixCamera treats as a fixed camera.
        /// </summary>
        private Selnevel.Common.NetWork.ConnectionData.CameraType cameraType;
        /// <summary>
        /// Format string with one placeholder, filled with the 1-based preset number to build each
        /// combo item's text.
        /// </summary>
        private string presetTitle = string.Empty;
        private string homePositionTitle = string.Empty;
        /// <summary>
        /// Stored presets as last supplied by SetPresetList; combo index n (n &gt;= 1) maps to
        /// element n - 1, and edits are compared against these entries.
        /// </summary>
        private PresetPTZInfo[] presetInfos = null;
        /// <summary>
        /// Stored home position, shown at combo index 0 and used as the comparison base when that
        /// item is selected.
        /// </summary>
        private PresetHomeInfo homeInfo = null;
        /// <summary>
        /// Combo index that is currently being edited; -1 until the first selection is accepted,
        /// and reset to the old value when the user cancels a change.
        /// </summary>
        private int currentPresetComboboxIndex = -1;
        /// <summary>
        /// False while an IME composition is in progress, so the 64-element length limit is applied
        /// only to committed text.
        /// </summary>
        private bool textChangeFlag = true;
        /// <summary>
        /// Set while AdjustText queues a rewrite of the multilingual name box, so that the
        /// TextChanged it causes is marked handled rather than processed again.
        /// </summary>
        private bool isAdjustingText = false;
        #endregion

        #region properity
        /// <summary>
        /// Even enum values select the fixed-camera child and odd values the PTZ child; for example
        /// 2 &amp; 1 = 0 gives true and 3 &amp; 1 = 1 gives false.
        /// </summary>
        private bool IsFixCamera
        {
            get
            {
                return (((int)cameraType & 1) == 0);
            }
        }

        /// <summary>
        /// プリセット情報配列を取得します<br/>
        /// </summary>
        public PresetPTZInfo[] PresetInfos
        {
            get { return presetInfos; }
        }

        /// <summary>
        /// 現在選択しているプリセット番号を取得します<br/>
        /// </summary>
        public int CurrentSelectedPresetIndex
        {
            // Converts the combo index into a preset array index: combo 0 (home) gives -1, and
            // combo 3 gives 2. With nothing selected (-1) it returns -2, which the selection
            // checks below exclude separately.
            get
            {
                // if current combo is homeposition
                if (presetInfos != null && currentPresetComboboxIndex == 0)
                {
                    // selected is homeposition
                    return -1;
                }

                return currentPresetComboboxIndex - 1;
            }
        }

        /// <summary>
        /// 現在表示中のプリセット情報を取得、更新します
        /// </summary>
        private PresetPTZInfo CurrentPresetPTZInfo
        {
            // Reads from whichever child is visible, so the edited object always lives in the
            // child control and not in this class.
            get
            {
                if (this.IsFixCamera)
                {
                    return Control_UserControl_FixSetting.CurrentPresetPTZInfo;
                }
                else
                {
                    return Control_UserControl_PTZSetting.CurrentPresetPTZInfo;
                }
            }
            // Replacing the object, as the delete button does, swaps the child's info wholesale
            // instead of changing fields on the old one.
            set
            {
                if (this.IsFixCamera)
                {
                    Control_UserControl_FixSetting.CurrentPresetPTZInfo = value;
                }
                else
                {
                    Control_UserControl_PTZSetting.CurrentPresetPTZInfo = value;
                }
            }
        }

        /// <summary>
        /// プリセットかホームポジションが選択されているかを取得します
        /// </summary>
        public bool IsSelectedPresetOrHomePosition
        {
            get
            {
                // False when nothing is selected or the child has no current info; the save,
                // preview and compare paths all depend on this being true.
                return this.IsSelectedPreset || this.IsSelectedHomePosition;
            }
        }

        /// <summary>
        /// プリセットが選択されているかを取得します
        /// </summary>
        private bool IsSelectedPreset
        {
            get
            {
                // The index check also catches the -2 that CurrentSelectedPresetIndex returns when
                // the combo index is -1.
                return (currentPresetComboboxIndex != -1
                        && this.CurrentPresetPTZInfo != null
                        && this.CurrentSelectedPresetIndex != -1);
            }
        }

        /// <summary>
        /// ホームポジションが選択されているかを取得します
        /// </summary>
        private bool IsSelectedHomePosition
        {
            get
            {
                return (currentPresetComboboxIndex != -1
                        && this.CurrentPresetPTZInfo != null
                        && this.CurrentSelectedPresetIndex == -1);
            }
        }

        #endregion

        #region inner class

        /// <summary>
        /// 設定前処理を行うデリゲートです。
        /// </summary>
        public delegate void SavePresetSettingDelegate(bool? saveType);

        /// <summary>
        /// プリセット情報を表示を行うデリゲートです。
        /// </summary>
        public delegate void SetCurrentPresetInfoDelegate(bool isSetPresetName);

        /// <summary>
        /// ボタンの有効無効を制御を行うデリゲートです。
        /// </summary>
        public delegate void SetButtonStatusDelegate();

        /// <summary>
        /// PTZ値を設定を行うデリゲートです。
        /// </summary>
        public delegate void SetPTZValueDelegate(PresetPTZInfo ptzInfo);
        #endregion

        #region constractor
        /// <summary>
        /// SettingControlクラスのインスタンスを初期化します
        /// </summary>
        public SettingControl() : base()
        {
            // Must run first, because every named control used below is created here.
            InitializeComponent();

            if (Application.Current != null)
            {
                // The cameraType must be set before IsFixCamera is read below, since that choice
                // decides which child is wired and shown.
                this.cameraType = ((App)Application.Current).CameraType;
            }

            // カメラタイプによって表示の制御
            if (this.IsFixCamera)
            {
                //プリセット情報取得イベントのセット
                Control_UserControl_FixSetting.SetCurrentPresetInfo = new SetCurrentPresetInfoDelegate(this.SetStatusByCurrentPresetInfo);
                // Only the visible child gets the callbacks, so refresh and button updates always
                // come back from the control the user is editing.
                Control_UserControl_FixSetting.SetButtonStatus = new SetButtonStatusDelegate(this.SetSaveButtonAndPreviewButtonStatus);
                Control_UserControl_FixSetting.Visibility = System.Windows.Visibility.Visible;
                Control_UserControl_PTZSetting.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                //プリセット情報取得イベントのセット
                Control_UserControl_PTZSetting.SetCurrentPresetInfo = new SetCurrentPresetInfoDelegate(this.SetStatusByCurrentPresetInfo);
                Control_UserControl_PTZSetting.SetButtonStatus = new SetButtonStatusDelegate(this.SetSaveButtonAndPreviewButtonStatus);
                Control_UserControl_PTZSetting.Visibility = System.Windows.Visibility.Visible;
                Control_UserControl_FixSetting.Visibility = System.Windows.Visibility.Collapsed;
            }

            // English is the fallback if reading the UI culture throws; the multilingual name row
            // stays visible only for languages that ViewLanguage accepts.
            string nowLanguage = ViewLanguage.EN;
            try
            {
                nowLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
            }
            catch
            {
            }
            if (ViewLanguage.IsGlobalModelTwoLetterExceptEN(nowLanguage) == false)
            {
                Control_StackPanel_PresetNameMLGroup.Visibility = Visibility.Collapsed;
            }

            // Set Preset/Home
            this.presetTitle = (string)this.FindResource("Other_Preset");
            // Both titles come from resources that FindResource must resolve; a missing key throws
            // here during construction.
            this.homePositionTitle = (string)this.FindResource("Other_HomePosition");

            // イベントハンドラを追加
            System.Windows.Input.TextCompositionManager.AddPreviewTextInputHandler(this.Control_TextBox_PresetNameML, this.OnPreviewTextInput);
            // Preview handlers for composition start, update and text input toggle textChangeFlag,
            // so length trimming waits until the IME commits.
            System.Windows.Input.TextCompositionManager.AddPreviewTextInputStartHandler(this.Control_TextBox_PresetNameML, this.OnPreviewTextInputStart);
            System.Windows.Input.TextCompositionManager.AddPreviewTextInputUpdateHandler(this.Control_TextBox_PresetNameML, this.OnPreviewTextInputUpdate);
        }

        #endregion

        #region public method

        #region setter for webapplicaiton

        /// <summary>
        /// プリセット情報をセットする
        /// </summary>
        /// <param name="presetList"></param>
        /// <param name="homePos"></param>
        public void SetPresetList(
                PresetPTZInfo[] presetList,
                PresetHomeInfo homePos,
                VisibleAreaInfo visibleArea)
        {
            // Both arrays are required, and a call with either one null leaves the control
            // unchanged; visibleArea may be null and is then ignored.
            if (presetList == null || homePos == null)
            {
                return;
            }

            // The combo items are built only on the first call. Later calls refresh the data and
            // the edited entry but keep the existing items, so the item count stays at the first
            // preset list's length.
            if (this.presetInfos == null && this.homeInfo == null)
            {
                // 初期セット
                this.presetInfos = presetList;
                this.homeInfo = homePos;
                if (this.IsFixCamera == false && visibleArea != null)
                {
                    // The view-restriction area matters only to the PTZ child, which checks it
                    // later in IsPresetAndHomeInViewRestrictRange.
                    Control_UserControl_PTZSetting.VisibleAreaInfo = visibleArea;
                }

                // ホームポジション追加
                ComboBoxItem homePos2 = new ComboBoxItem();
                homePos2.Name = "Control_ComboBoxItem_HomePosition";
                homePos2.Content = this.homePositionTitle;

                // Home is added first so that it sits at index 0, which the index mapping
                // everywhere in this class depends on.
                Control_ComboBox_Preset.Items.Add(homePos2);

                // プリセット追加
                for (int i = 1; i <= presetList.Length; i++)
                {
                    ComboBoxItem presetItem2 = new ComboBoxItem();
                    presetItem2.Name = string.Format("Control_ComboBoxItem_Preset_{0}", i);
                    // Items are numbered from 1; for example, the item at combo index 3 shows the
                    // title formatted with 3 and edits presetInfos[2].
                    presetItem2.Content = string.Format(this.presetTitle, i);

                    Control_ComboBox_Preset.Items.Add(presetItem2);
                }

                // Selecting index 0 moves the combo off -1, and the selection handler then loads
                // the home position into the child.
                Control_ComboBox_Preset.SelectedIndex = 0;
            }
            else
            {
                // プリセット情報更新
                this.presetInfos = presetList;
                // Re-copy the selected entry from the new data so that the child shows the
                // refreshed values, discarding unsaved edits. Combo index 0 reads homeInfo.
                this.homeInfo = homePos;

                this.CurrentPresetPTZInfo.Copy(
                        (this.currentPresetComboboxIndex > 0)
                                ? (PTZInfo)this.presetInfos[this.currentPresetComboboxIndex - 1]
                                : (PTZInfo)this.homeInfo);
                // Passing true also overwrites both name text boxes with the refreshed entry.
                SetStatusByCurrentPresetInfo(true);
            }
            // Runs on both branches so the save and preview state always reflects the newly
            // supplied data.
            SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// 保存ボタンとプレビューボタンの状態をセットします
        /// </summary>
        public void SetSaveButtonAndPreviewButtonStatus()
        {
            if (this.SetEnableSaveButton != null)
            {
                // The second argument is true only when the input is valid and differs from the
                // stored entry, as IsModificationSetting decides.
                this.SetEnableSaveButton.Invoke(true, this.IsModificationSetting());
            }
            if (this.IsFixCamera)
            {
                // Preview depends only on the child's own quick check of its camera values, not on
                // preset names.
                Control_Button_Preview.IsEnabled = Control_UserControl_FixSetting.IsSettingPTZOKEasy();
            }
            else
            {
                Control_Button_Preview.IsEnabled = this.Control_UserControl_PTZSetting.IsInputPTZOKEasy();
            }

        }

        #endregion

        #region getter for webapplication
        /// <summary>
        /// 現在選択しているプリセット情報を取得します
        /// </summary>
        /// <returns></returns>
        public PresetPTZInfo GetCurrentPresetInfoForSave()
        {
            // Returns null when no tab-select delegate is set, when nothing is selected, or when
            // validation fails; validation may already have shown an error dialog.
            if (SetSelectedSettingTab != null && this.IsSelectedPresetOrHomePosition)
            {
                if (this.IsInputOK())
                {
                    if (this.IsFixCamera)
                    {
                        // fix camera
                        if (this.IsSelectedPreset)
                        {
                            // Only presets carry names, so the home position is returned without
                            // copying the text boxes.
                            this.CurrentPresetPTZInfo.PresetName = Control_CommonControl_PresetNameTextBox.Text;
                            this.CurrentPresetPTZInfo.PresetNameML = Control_TextBox_PresetNameML.Text;
                        }

                        return this.CurrentPresetPTZInfo;
                    }
                    else
                    {
                        // PTZ camera
                        string errItem = string.Empty;
                        // If a preset or home position falls outside the view-restriction range,
                        // the tab is brought forward and the user confirms. Cancel aborts the save
                        // with null, and OK continues.
                        if (!this.Control_UserControl_PTZSetting.IsPresetAndHomeInViewRestrictRange(out errItem))
                        {
                            SetSelectedSettingTab.Invoke(true);

                            // プリセット設定可視領域規制範囲外です。 
                            if (MessageBoxResult.Cancel ==
                                    PresetMessageBox.ShowMessage(
                                            ((App)Application.Current).MsgBoxEx,
                                            PresetMessageBox.MessageCode.Information_ApplySettingsWithOutsidePresetAndHome,
                                            errItem))
                            {
                                return null;
                            }
                        }

                        if (this.IsSelectedPreset)
                        {
                            // The names are written into the shared current info before the child
                            // builds its result, so the returned object carries them.
                            this.CurrentPresetPTZInfo.PresetName = Control_CommonControl_PresetNameTextBox.Text;
                            this.CurrentPresetPTZInfo.PresetNameML = Control_TextBox_PresetNameML.Text;
                        }

                        // The PTZ path returns the child's save object rather than
                        // CurrentPresetPTZInfo directly.
                        return this.Control_UserControl_PTZSetting.GetCurrentPresetInfoForSave();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 現在のプリセット情報でプレビュー枠位置を設定します
        /// </summary>
        public void TabChanged()
        {
            // Passes a fresh PresetPTZInfo built with Copy, and the false flag tells the receiver
            // this position comes from a tab change rather than from a data refresh.
            if (this.SetPreviewFramePosition != null)
            {
                PresetPTZInfo prePreview = new PresetPTZInfo();
                if (this.IsFixCamera)
                {
                    prePreview.Copy(this.CurrentPresetPTZInfo);
                }
                else
                {
                    // For PTZ cameras the preview values come from the child's preview accessor
                    // instead of the stored current info.
                    prePreview.Copy(this.Control_UserControl_PTZSetting.GetCurrentPresetInfoForPreview());
                }
                this.SetPreviewFramePosition.Invoke(prePreview, false);
            }
        }

        #endregion

        #endregion

        #region eventhandler

        /// <summary>
        /// プリセットコンボボックスを変更したときの動作です
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ComboBox_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against re-entry: restoring the old index after a cancel raises this event
            // again, and it then stops here.
            if (Control_ComboBox_Preset.SelectedIndex == this.currentPresetComboboxIndex)
            {
                return;
            }

            // Checks for unsaved edits only when something valid was selected before; the very
            // first selection from -1 skips the prompt.
            if (this.IsSelectedPresetOrHomePosition)
            {
                // 現在のプリセット（ホームポジション）情報と変更前のプリセット（ホームポジション）情報を比較し、
                // 一致しない場合はプリセット（ホームポジション）設定アラート切替えダイアログを起動して移る
                PTZInfo basicInfo = (this.IsSelectedPreset) ? (PTZInfo)this.presetInfos[this.currentPresetComboboxIndex - 1] : (PTZInfo)this.homeInfo;

                // IsEqualValue compares the names and the child's values against the stored entry;
                // any difference asks the user whether to discard the edits.
                if (!this.IsEqualValue(basicInfo))
                {
                    // プリセット設定が変更されています。
                    //「%1」に移動すると、変更が破棄されます。よろしいですか？
                    if (MessageBoxResult.Cancel == PresetMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx,
                            PresetMessageBox.MessageCode.Information_PresetSettingChanged,
                            Control_ComboBox_Preset.Text))
                    {
                        // Cancel puts the combo back on the old item and keeps the edits, so
                        // currentPresetComboboxIndex stays unchanged.
                        Control_ComboBox_Preset.SelectedIndex = this.currentPresetComboboxIndex;
                        return;
                    }
                }
            }

            // Updated before the copy below because the copy and the refresh both read the new
            // index.
            this.currentPresetComboboxIndex = Control_ComboBox_Preset.SelectedIndex;

            // プリセット（ホームポジション）情報を取得・更新
            this.CurrentPresetPTZInfo.Copy(
                    (this.currentPresetComboboxIndex > 0)
                            ? (PTZInfo)this.presetInfos[this.currentPresetComboboxIndex - 1]
                            : (PTZInfo)this.homeInfo);
            // True reloads the name boxes from the newly loaded entry.
            SetStatusByCurrentPresetInfo(true);
            // Re-evaluates the buttons because the new entry's values may differ in validity.
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// 登録ボタンを押したときの動作です
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_Regist_Click(object sender, RoutedEventArgs e)
        {
            // With no save delegate set, the register button does nothing at all.
            if (this.SavePresetSetting != null)
            {
                if (this.IsSelectedPreset)
                {
                    // プリセット名入力がない場合は強制自動入力
                    if (string.IsNullOrEmpty(Control_CommonControl_PresetNameTextBox.Text))
                    {
                        // プリセットIndexと同一の名前をチェック
                        string worker = this.currentPresetComboboxIndex.ToString();
                        // An empty name is filled in automatically, starting from the combo index
                        // as text and moving up while another preset already uses it. For example,
                        // with preset 3 selected and other presets named "3" and "4", the value
                        // goes 3, 4, 5, and the scan restarts from 0 after every bump.
                        int i = 0;
                        // The scan stops at the end of the array or at the first null entry;
                        // entries after a null are not checked.
                        while (i < this.presetInfos.Length && this.presetInfos[i] != null)
                        {
                            // The selected preset's own slot is skipped so that its stored name
                            // never blocks itself.
                            if (i != (this.currentPresetComboboxIndex - 1)
                                && worker == this.presetInfos[i].PresetName)
                            {
                                worker = (int.Parse(worker) + 1).ToString();
                                i = 0;
                            }
                            else
                            {
                                i++;
                            }
                        }

                        // Setting the text raises TextChanged, which re-runs the button status
                        // check with the new name.
                        Control_CommonControl_PresetNameTextBox.Text = worker;
                    }

                    // プリセット設定を適用するとする
                    this.CurrentPresetPTZInfo.IsApply = true;
                }

                // The child's inputs are written into the preset before validation, so IsInputOK
                // and the host see the values being saved.
                this.SetCameraSettingToPreset();

                // SavePresetSetting is invoked with true only after the names and camera values
                // pass; a failure shows the warning dialog instead.
                if (this.IsInputOK())
                {
                    // 設定前処理
                    SavePresetSetting.Invoke(true);
                }
            }
        }

        /// <summary>
        /// プリセット名テキスト変更時の処理です
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_CommonControl_PresetNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        private void Control_TextBox_PresetNameML_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Swallows the TextChanged raised by AdjustText's own rewrite so that the limit is not
            // applied a second time.
            if (this.isAdjustingText)
            {
                e.Handled = true;
                return;
            }

            // Only committed text is trimmed; during IME composition textChangeFlag is false, and
            // the check waits for the commit.
            if (this.textChangeFlag)
            {
                int maxLength = 64;
                string processText = Control_TextBox_PresetNameML.Text;
                StringInfo stringInfo = new StringInfo(processText);
                // Length is counted in text elements through StringInfo, so a surrogate pair or
                // combining sequence counts once. For example, 66 elements give overCount 2.
                int overCount = stringInfo.LengthInTextElements - maxLength;
                if (overCount > 0)
                {
                    AdjustText(processText, maxLength);
                }
            }
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// Removes the excess elements just before the caret, keeping the text before and after it.
        /// The rewrite is queued on the dispatcher so that it runs after the current TextChanged
        /// finishes.
        /// </summary>
        protected void AdjustText(string presetName, int maxLength)
        {
            this.isAdjustingText = true;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    //最大センテンス数を超える文字列数を計算する
                    StringInfo wholeInfo = new StringInfo(presetName);
                    // Recomputed here from the captured text rather than passed in, because the
                    // work runs later on the dispatcher.
                    int overCount = wholeInfo.LengthInTextElements - maxLength;

                    //カーソル位置情報を取得する
                    int cursorPos = Control_TextBox_PresetNameML.SelectionStart;

                    //カーソル位置＋１までの文字数を計算する
                    StringInfo pointInfo = new StringInfo(presetName.Substring(0, cursorPos));
                    // SelectionStart is a UTF-16 offset, so the substring up to it is converted
                    // into a count of text elements before any element math.
                    int pointLen = pointInfo.LengthInTextElements;

                    //カーソル時点センテンス数と超過分文字列の差異サブ文字列を取得する（カーソル位置は文字列の末尾）
                    string leftText = wholeInfo.SubstringByTextElements(0, pointLen - overCount);

                    //差異サブ文字列のセンテンス数を計算する
                    StringInfo leftTextInfo = new StringInfo(leftText);
                    string rightText = "";
                    // If leftText already reaches the maximum, the part after the caret is
                    // dropped; otherwise elements from pointLen onward are added back. In the
                    // example, 38 + 26 = 64 elements.
                    if (leftTextInfo.LengthInTextElements < maxLength)
                    {
                        //差異サブ文字列のセンテンス数が最大センテンス数を満たない場合、以降のサブ文字列を取得する
                        rightText = wholeInfo.SubstringByTextElements(pointLen);
                    }

                    //差異サブ文字列と以降のサブ文字列を再接合する
                    Control_TextBox_PresetNameML.Text = leftText + rightText;

                    //カーソル位置を更新する
                    Control_TextBox_PresetNameML.SelectionStart = leftText.Length;
                }
                catch
                {
                }
            }),null);

            this.isAdjustingText = false;
        }

        /// <summary>
        /// TextInputイベントが発生する直前に発生するイベントハンドラです。
        /// </summary>
        /// <param name="sender">ソース</param>
        /// <param name="e">イベント データ</param>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Committed text input turns length trimming back on.
            this.textChangeFlag = true;
        }

        /// <summary>
        /// IMEによる文字入力開始時に発生するイベントハンドラです。
        /// </summary>
        /// <param name="sender">ソース</param>
        /// <param name="e">イベント データ</param>
        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            // A new IME composition suspends trimming so that uncommitted text is not cut.
            this.textChangeFlag = false;
        }

        /// <summary>
        /// IMEによる文字入力中に発生するイベントハンドラです
        /// </summary>
        /// <param name="sender">ソース</param>
        /// <param name="e">イベント データ</param>
        private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // 入力中の文字列がなくなった場合
            if (e.TextComposition.CompositionText.Length == 0)
            {
                // 文字列変更処理を有効にする
                this.textChangeFlag = true;
            }
        }

        /// <summary>
        /// プレビューボタンを押したときの動作です
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_Preview_Click(object sender, RoutedEventArgs e)
        {
            // Preview needs both the host delegate and a valid selection; the button's enabled
            // state alone is not relied on.
            if (DoPreview != null && this.IsSelectedPresetOrHomePosition)
            {
                DoPreview.Invoke();
            }
        }

        /// <summary>
        /// プリセット設定削除ボタンを押したときの動作です
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_DeletePresetSetting_Click(object sender, RoutedEventArgs e)
        {
            // 削除設定とする
            // ホームポジションの場合は、初期値で表示する
            this.CurrentPresetPTZInfo = new PresetPTZInfo();
            if (this.IsSelectedHomePosition)
            {
                // Home positions are marked applied, so a reset home position still counts as a
                // value to save.
                this.CurrentPresetPTZInfo.IsApply = true;
            }

            // PTZカメラのホームポジション時はホームポジションの初期値の設定する
            if (this.IsFixCamera == false && this.CurrentSelectedPresetIndex == -1)
            {
                this.CurrentPresetPTZInfo.Pan = DEF_HOME_PAN;
                this.CurrentPresetPTZInfo.Zoom = this.Control_UserControl_PTZSetting.MovableAreaInfo.ZoomMax;
                if (this.Control_UserControl_PTZSetting.MovableAreaInfo.TiltMin < 0)
                {
                    this.CurrentPresetPTZInfo.Tilt = DEF_HOME_TILT;
                }
                else
                {
                    this.CurrentPresetPTZInfo.Tilt = 90 * 100 / 2;
                }
            }

            // True makes the name boxes show the new object's names; for the home position they
            // are cleared anyway.
            SetStatusByCurrentPresetInfo(true);
            this.SetSaveButtonAndPreviewButtonStatus();
        }



        #endregion

        #region private method
        /// <summary>
        /// 画面情報を入力されているプリセット情報で更新します。
        /// </summary>
        /// <param name="IsSetPresetName">プリセット名を更新をします。</param>
        private void SetStatusByCurrentPresetInfo(bool isSetPresetName)
        {
            // プリセット名とアラート
            if (this.IsSelectedPreset)
            {
                // Names can be edited only for presets; the home position disables both name rows
                // and empties them.
                Control_StackPanel_PresetNameGroup.IsEnabled = true;
                Control_StackPanel_PresetNameMLGroup.IsEnabled = true;

                // False keeps the text the user typed, as the SetCameraSettingToPreset path needs.
                if (isSetPresetName)
                {
                    Control_CommonControl_PresetNameTextBox.Text = this.CurrentPresetPTZInfo.PresetName;
                    Control_TextBox_PresetNameML.Text = this.CurrentPresetPTZInfo.PresetNameML;
                }
            }
            else
            {
                Control_StackPanel_PresetNameGroup.IsEnabled = false;
                Control_StackPanel_PresetNameMLGroup.IsEnabled = false;
                Control_CommonControl_PresetNameTextBox.Text = string.Empty;
                Control_TextBox_PresetNameML.Text = string.Empty;
            }

            if (this.IsFixCamera)
            {
                // The child refreshes its own inputs; the flag tells it whether a preset or the
                // home position is shown.
                Control_UserControl_FixSetting.SetStatusByCurrentPresetInfo(this.IsSelectedPreset);
            }
            else
            {
                Control_UserControl_PTZSetting.SetStatusByCurrentPresetInfo(this.IsSelectedPreset);
            }

            //プリセット位置にパンチルズームを反映
            if (this.SetPreviewFramePosition != null)
            {
                // True marks this as a data refresh, unlike TabChanged, which passes false.
                this.SetPreviewFramePosition.Invoke(this.CurrentPresetPTZInfo, true);
            }
        }

        /// <summary>
        /// プリセット名の入力チェックを行います。
        /// </summary>
        private bool IsInputPresetNameOK(ref string statusMessage)
        {
            if (this.IsSelectedPreset)
            {
                // プリセット名の入力チェック
                for (int i = 0; i < this.presetInfos.Length; i++)
                {
                    // The selected preset's own slot is skipped so that it does not clash with
                    // itself.
                    if (i == this.currentPresetComboboxIndex - 1)
                    {
                        continue;
                    }
                    if (this.presetInfos[i].PresetName == Control_CommonControl_PresetNameTextBox.Text &&
                        String.IsNullOrEmpty(this.presetInfos[i].PresetName) == false)
                    {
                        statusMessage = statusMessage + string.Format((string)Application.Current.FindResource("Other_PresetNameRepetitionErrorStatusMessage"), (string)Application.Current.FindResource("Other_PresetName"), i + 1);
                    }
                }

                // The same check is repeated for the multilingual name; these messages are
                // preceded by a newline when the message already has text.
                for (int i = 0; i < this.presetInfos.Length; i++)
                {
                    if (i == this.currentPresetComboboxIndex - 1)
                    {
                        continue;
                    }
                    if (this.presetInfos[i].PresetNameML == Control_TextBox_PresetNameML.Text &&
                        String.IsNullOrEmpty(this.presetInfos[i].PresetNameML) == false)
                    {
                        if (statusMessage.Length != 0)
                            statusMessage = statusMessage + "\n";
                        statusMessage = statusMessage + string.Format((string)Application.Current.FindResource("Other_PresetNameRepetitionErrorStatusMessage"), (string)Application.Current.FindResource("Other_PresetNameML"), i + 1);
                    }
                }
            }

            // Returns true only when the message is still empty, including any text the caller
            // passed in.
            return (String.IsNullOrEmpty(statusMessage) == true);
        }

        /// <summary>
        /// プリセット設定を変更しているか判定します
        /// </summary>
        /// <returns>ture:プリセット設定を変更している false:プリセット設定を変更していない</returns>
        private bool IsModificationSetting()
        {
            // A change counts only when the current input is valid and differs from the stored
            // entry; invalid input never enables saving.
            bool isModification = false;
            if (this.IsInputEffectiveValue())
            {
                if (this.IsSelectedPreset)
                {
                    // Presets are compared against their stored array entry and the home position
                    // against homeInfo; with nothing selected the result stays false.
                    if (this.IsEqualValue(this.presetInfos[this.currentPresetComboboxIndex - 1]) == false)
                    {
                        isModification = true;
                    }
                }
                else if (this.IsSelectedHomePosition)
                {
                    if (this.IsEqualValue(this.homeInfo) == false)
                    {
                        isModification = true;
                    }
                }
            }

            return isModification;
        }

        /// <summary>
        /// プリセット設定を有効な値を入力しているか判定します
        /// </summary>
        /// <returns>true:有効な値、false:有効値でない</returns>
        private bool IsInputEffectiveValue()
        {
            // Accepts only complete states: either all camera values are empty with no names, or
            // all are set. A partly filled input returns false.
            bool isEffective = false;

            if (this.IsFixCamera && Control_UserControl_FixSetting.IsInputEffectiveValue(this.IsSelectedPreset))
            {
                if (Control_UserControl_FixSetting.IsCameraValueAllEmpty)
                {
                    // プリセット名とアラートが未入力で、カメラ初期復帰、色温度が未入力の場合。
                    if (string.IsNullOrEmpty(Control_CommonControl_PresetNameTextBox.Text)
                        && string.IsNullOrEmpty(Control_TextBox_PresetNameML.Text))
                    {
                        // An all-empty fixed-camera input with both names blank counts as a valid
                        // cleared preset.
                        isEffective = true;
                    }
                }
                else if (Control_UserControl_FixSetting.IsCameraValueAllSetting)
                {
                    // プリセット名とアラートが未入力以外で、カメラ初期復帰、色温度が入力済みの場合。
                    if (!this.CurrentPresetPTZInfo.IsApply
                        || (this.CurrentPresetPTZInfo.IsApply
                            && !string.IsNullOrEmpty(Control_CommonControl_PresetNameTextBox.Text))
                            || this.IsSelectedHomePosition)
                    {
                        isEffective = true;
                    }
                }
            }
            else if (this.IsFixCamera == false && Control_UserControl_PTZSetting.IsInputEffectiveValue(this.IsSelectedPreset))
            {
                // The all-empty PTZ case applies only to presets; an all-empty home position falls
                // through to the all-set check and fails.
                if (this.IsSelectedPreset && Control_UserControl_PTZSetting.IsPTZTextBoxAllEmpty)
                {
                    // プリセット名とアラートが入力がなく、PTZ入力がない場合。
                    if (string.IsNullOrEmpty(Control_CommonControl_PresetNameTextBox.Text)
                        && string.IsNullOrEmpty(Control_TextBox_PresetNameML.Text))
                    {
                        isEffective = true;
                    }

                }
                else if (Control_UserControl_PTZSetting.IsPTZTextBoxAllSetting)
                {
                    // プリセット名とアラートが入力済みの場合と、PTZ入力済みの場合
                    if ((!this.CurrentPresetPTZInfo.IsApply)
                        || (this.CurrentPresetPTZInfo.IsApply
                            && !string.IsNullOrEmpty(Control_CommonControl_PresetNameTextBox.Text))
                            || this.IsSelectedHomePosition)
                    {
                        isEffective = true;
                    }
                }
            }
            return isEffective;
        }

        /// <summary>
        /// 保存の押下可否判定
        /// </summary>
        private bool IsInputOK()
        {
            //入力チェック
            string strInputErrMsg = string.Empty;

            // The name check runs first and starts the shared message that the PTZ check adds to.
            bool retval = this.IsInputPresetNameOK(ref strInputErrMsg);

            if (this.IsFixCamera)
            {
                // 固定カメラ
                if (!Control_UserControl_FixSetting.IsCurrentSettingOK())
                {
                    // The fixed-camera check adds no message, so a failure here returns false
                    // without the warning dialog.
                    retval = false;
                }
            }
            else
            {
                // PTZカメラ
                if (!Control_UserControl_PTZSetting.IsInputPTZOK(ref strInputErrMsg))
                {
                    // The PTZ check appends its own errors to the same message, which is shown in
                    // one dialog.
                    retval = false;
                }

            }

            if (!String.IsNullOrEmpty(strInputErrMsg))
            {
                // On any error the settings tab is shown and the buttons are refreshed before the
                // warning dialog appears.
                SetSelectedSettingTab.Invoke(true);
                this.SetSaveButtonAndPreviewButtonStatus();
                //入力エラーダイアログ
                PresetMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx,
                        PresetMessageBox.MessageCode.Warning_InvalidPresetSettings,
                        strInputErrMsg);
            }

            return retval;
        }
        #endregion


        /// <summary>
        /// Applies pan, tilt and zoom from outside. The fixed-camera path also writes them into the
        /// current info, while the PTZ path leaves that to its child.
        /// </summary>
        public void SetPTZValue(PresetPTZInfo info)
        {
            if (this.IsFixCamera)
            {
                this.CurrentPresetPTZInfo.Pan = info.Pan;
                this.CurrentPresetPTZInfo.Tilt = info.Tilt;
                this.CurrentPresetPTZInfo.Zoom = info.Zoom;
                Control_UserControl_FixSetting.SetPTZValue(info);
            }
            else
            {
                Control_UserControl_PTZSetting.SetPTZValue(info);
            }
        }

        /// <summary>
        /// 現在のプリセット（ホームポジション）情報と基本プリセット（ホームポジション）情報が一致しているか判定する。
        /// </summary>
        /// <param name="baseInfo">基準となるプリセット（ホームポジション）情報。</param>
        /// <returns>ture:等しい false:等しくない</returns>
        private bool IsEqualValue(PTZInfo baseInfo)
        {
            bool isEqual = false;

            // By operator precedence this reads as (a preset whose apply flag and both names
            // match) or (any home position), so the home position skips the name comparison. Other
            // PTZInfo types return false.
            if ((baseInfo is PresetPTZInfo)
                    && (this.CurrentPresetPTZInfo.IsApply == baseInfo.IsApply
                                && Control_CommonControl_PresetNameTextBox.Text == baseInfo.PresetName
                                && Control_TextBox_PresetNameML.Text == baseInfo.PresetNameML)
                    || (baseInfo is HomeInfo))
            {
                // The child compares its own camera values against the base entry and gives the
                // final result.
                if (this.IsFixCamera)
                {
                    isEqual = Control_UserControl_FixSetting.IsEqualValue(baseInfo);
                }
                else
                {
                    isEqual = Control_UserControl_PTZSetting.IsEqualValue(baseInfo);
                }
            }
            return isEqual;
        }

        /// <summary>
        /// INPUT情報をプリセット情報に設定する
        /// </summary>
        private void SetCameraSettingToPreset()
        {
            // The visible child writes its input fields into the current preset info.
            if (this.IsFixCamera)
            {
                Control_UserControl_FixSetting.SetCameraSettingToPreset();
            }
            else
            {
                Control_UserControl_PTZSetting.SetCameraSettingToPreset();
            }

            // False refreshes the view without overwriting the name boxes, so the typed names
            // survive for the save that follows.
            SetStatusByCurrentPresetInfo(false);

            // Refreshes the buttons because writing the inputs may have changed the modification
            // state.
            SetSaveButtonAndPreviewButtonStatus();
        }
    }
}
