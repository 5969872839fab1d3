/*
 * A WPF control for editing how a custom-memory selection is switched automatically: it is either
 * not used, switched by day/night mode, or switched by four timer slots that each have a custom
 * memory and an hour and minute. SetAutoControlSetting keeps the passed object as a baseline and
 * edits a clone of it. Every selection or text handler writes into that clone and then calls
 * SetRegistButtonStatus. The register button is enabled only when the clone differs from the
 * baseline and, in timer mode, no two timer slots that use a memory share a time. On click, the
 * clone is normalized and handed to the SaveCustomMemoryAutoControlSetting delegate, and on
 * closing an unsaved-changes warning can be shown once.
 */
using System.Windows;
using System.Windows.Controls;
using Selnevel.AdminTool.AdminViewer.Tool;
using static Selnevel.AdminTool.AdminViewer.Tool.CustomMemoryInfomation;
using Selnevel.Common.Control;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// CustomMemoryAutoSettingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomMemoryAutoSettingControl : UserControl
    {
        /// <summary>
        /// デリゲート:自動設定情報の適用
        /// </summary>
        /// <param name="param">自動設定情報</param>
        public delegate bool SaveCustomMemoryAutoControlSettingDelegate(AutoSetingControlInfomation param);

        /// <summary>自動設定情報適用デリゲート</summary>
        public SaveCustomMemoryAutoControlSettingDelegate SaveCustomMemoryAutoControlSetting;

        /// <summary>変更前自動制御情報</summary>
        private AutoSetingControlInfomation _beforeAutoControlInfo = null;

        /// <summary>変更後自動制御情報</summary>
        private AutoSetingControlInfomation _afterAutoControlInfo = null;

        /// <summary>
        /// Set to true by SetAutoControlSetting and cleared by AutoControlWindow_ClosingEvent once
        /// it has shown the warning, so the warning appears at most once per loaded setting.
        /// </summary>
        private bool _isShowChengedMessage = false;
        /// <summary>
        /// 自動設定コントロール
        /// </summary>
        public CustomMemoryAutoSettingControl()
        {
            // The same time editors are set up for all four timer slots, so they behave alike.
            this.InitializeComponent();

            this.Control_DateTimeEditSpinControl_Timer1.OnlyHourMinute();
            this.Control_DateTimeEditSpinControl_Timer2.OnlyHourMinute();
            this.Control_DateTimeEditSpinControl_Timer3.OnlyHourMinute();
            this.Control_DateTimeEditSpinControl_Timer4.OnlyHourMinute();
        }

        /// <summary>
        /// 自動設定情報をセットする。
        /// </summary>
        /// <param name="param"></param>
        public void SetAutoControlSetting(AutoSetingControlInfomation param)
        {
            this._isShowChengedMessage = true;
            // The caller's object is kept unmodified as the baseline that IsEqual compares
            // against, while all edits go into the clone made next.
            this._beforeAutoControlInfo = param;
            // Handlers dereference the clone without a null check, so this method must run before
            // any user edit or before AutoControlWindow_ClosingEvent.
            this._afterAutoControlInfo = (AutoSetingControlInfomation)param.Clone();

            // Each combo box index is cast straight to and from its enum, so the enum's integer
            // values must match the item order. A None value is shown as the NotUse entry.
            this.Control_ComboBox_AutoSetting_IsUse.SelectedIndex = param.AutoControl == AutoControlSetting.None ? (int)AutoControlSetting.NotUse : (int)param.AutoControl;
            this.Control_ComboBox_DayModeCostomMemory.SelectedIndex = param.DayMode == CustomMemoryValue.None ? (int)CustomMemoryValue.NotUse : (int)param.DayMode;
            this.Control_ComboBox_NightModeCostomMemory.SelectedIndex = param.NightMode == CustomMemoryValue.None ? (int)CustomMemoryValue.NotUse : (int)param.NightMode;

            ComboBox[] comboBoxArray = {
                                   this.Control_ComboBox_Timer1_CostomMemory
                                   ,this.Control_ComboBox_Timer2_CostomMemory
                                   ,this.Control_ComboBox_Timer3_CostomMemory
                                   ,this.Control_ComboBox_Timer4_CostomMemory
                               };
            DateTimeEditSpinControl[] timeSettingArray = {
                                                    this.Control_DateTimeEditSpinControl_Timer1
                                                    , this.Control_DateTimeEditSpinControl_Timer2
                                                    , this.Control_DateTimeEditSpinControl_Timer3
                                                    , this.Control_DateTimeEditSpinControl_Timer4
                                                  };
            // Timer controls are filled only when the setting has exactly as many timer entries as
            // there are controls (four). Otherwise the timer controls keep whatever they showed
            // before.
            if (comboBoxArray.Length == timeSettingArray.Length
                && timeSettingArray.Length == param.memoryTimerList.Length)
            {
                for (int i = 0; i < param.memoryTimerList.Length; i++)
                {
                    comboBoxArray[i].SelectedIndex = param.memoryTimerList[i].CustomMemory == CustomMemoryValue.None ? (int)CustomMemoryValue.NotUse : (int)param.memoryTimerList[i].CustomMemory;
                    // Values are zero-padded to two digits, so hour 7 becomes "07" and hour 12
                    // stays "12".
                    timeSettingArray[i].Hour = (param.memoryTimerList[i].hour < 10 ? "0" : "") + param.memoryTimerList[i].hour.ToString();
                    timeSettingArray[i].Minute = (param.memoryTimerList[i].minite < 10 ? "0" : "") + param.memoryTimerList[i].minite.ToString();
                }
            }

            // Runs once after every control has been filled, so the button reflects the loaded
            // state.
            this.SetRegistButtonStatus();
        }

        /// <summary>
        /// 表示言語を更新する。
        /// </summary>
        public void SetDisplayLang()
        {
            Label[] timerArray = {
                                    this.Control_Label_CustomMemoryTimer1
                                    ,this.Control_Label_CustomMemoryTimer2
                                    ,this.Control_Label_CustomMemoryTimer3
                                    ,this.Control_Label_CustomMemoryTimer4
                                };
            for (int i = 0;i<timerArray.Length;i++)
            {
                // The resource format string receives the slot number i+1, so the labels are
                // numbered 1 to 4.
                timerArray[i].Content = string.Format((string)AdminViewerResource.GetResource("Other_AutoControlSetting_Timer"), (i+1));
            }

            ComboBox[] comboBoxArray = {
                                      this.Control_ComboBox_DayModeCostomMemory
                                     ,this.Control_ComboBox_NightModeCostomMemory
                                     ,this.Control_ComboBox_Timer1_CostomMemory
                                     ,this.Control_ComboBox_Timer2_CostomMemory
                                     ,this.Control_ComboBox_Timer3_CostomMemory
                                     ,this.Control_ComboBox_Timer4_CostomMemory
                                  };
            // The current selections are saved before Clear and reapplied after the lists are
            // rebuilt, so relabeling keeps each box on the same entry.
            int[] selectedIndexArray = new int[comboBoxArray.Length];
            ItemCollection[] itemCollectionArray = {
                                      this.Control_ComboBox_DayModeCostomMemory.Items
                                     ,this.Control_ComboBox_NightModeCostomMemory.Items
                                     ,this.Control_ComboBox_Timer1_CostomMemory.Items
                                     ,this.Control_ComboBox_Timer2_CostomMemory.Items
                                     ,this.Control_ComboBox_Timer3_CostomMemory.Items
                                     ,this.Control_ComboBox_Timer4_CostomMemory.Items
                                  };
            for (int i = 0; i < itemCollectionArray.Length; i++)
            {
                selectedIndexArray[i] = comboBoxArray[i].SelectedIndex;
                itemCollectionArray[i].Clear();
            }

            // Holds display texts, not IDs. Index 0 is the not-controlled entry and indices 1 to 4
            // are custom memories 1 to 4, which is the order the enum casts in the handlers depend
            // on.
            string[] messageIdArray = {
                                          (string)AdminViewerResource.GetResource("Other_AutoControlSetting_NotControl")
                                          , string.Format((string)AdminViewerResource.GetResource("Other_CustomMemorySettingItem"), 1)
                                          , string.Format((string)AdminViewerResource.GetResource("Other_CustomMemorySettingItem"), 2)
                                          , string.Format((string)AdminViewerResource.GetResource("Other_CustomMemorySettingItem"), 3)
                                          , string.Format((string)AdminViewerResource.GetResource("Other_CustomMemorySettingItem"), 4)
                                      };
            // The outer loop runs over the texts, so all six boxes get the entries in the same
            // order.
            for (int i = 0; i < messageIdArray.Length; i++)
            {
                for (int j = 0;j<itemCollectionArray.Length;j++)
                {
                    itemCollectionArray[j].Add(messageIdArray[i]);
                }
            }

            for (int i = 0; i < comboBoxArray.Length; i++)
            {
                comboBoxArray[i].SelectedIndex = selectedIndexArray[i];
            }
        }

        /// <summary>
        /// 自動制御使用有無選択が変わった時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ComboBox_AutoSetting_IsUse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected index becomes the mode directly. The mode then decides which settings
            // panel is editable.
            this._afterAutoControlInfo.AutoControl = (AutoControlSetting)(((ComboBox)sender).SelectedIndex);

            // The day/night panel is editable only in DayNightChenged mode and the timer panel
            // only in Timer mode. Any other value disables both panels.
            this.Control_StackPanel_DayNightSetting.IsEnabled = this._afterAutoControlInfo.AutoControl == AutoControlSetting.DayNightChenged ? true : false;
            this.Control_StackPanel_TimerSetting.IsEnabled = this._afterAutoControlInfo.AutoControl == AutoControlSetting.Timer ? true : false;
            this.SetRegistButtonStatus();
        }

        /// <summary>
        /// デイモード時のカスタムメモリが変わった時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ComboBox_DayModeCostomMemory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this._afterAutoControlInfo.DayMode = (CustomMemoryValue)(((ComboBox)sender).SelectedIndex);
            this.SetRegistButtonStatus();
        }

        /// <summary>
        /// ナイトモード時のカスタムメモリが変わった時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ComboBox_NightModeCostomMemory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this._afterAutoControlInfo.NightMode = (CustomMemoryValue)(((ComboBox)sender).SelectedIndex);
            this.SetRegistButtonStatus();
        }

        /// <summary>
        /// 時間が更新された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_DateTimeEditSpinControl_Timer_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty hour or minute is treated as an edit in progress and leaves the stored time
            // unchanged.
            if (((DateTimeEditSpinControl)sender).Hour == "" || ((DateTimeEditSpinControl)sender).Minute == "")
            {
                return;
            }
            // int.MinValue marks a sender that is not one of the four timer editors, and such
            // events are ignored.
            int timerNumber = int.MinValue;
            if (this.Control_DateTimeEditSpinControl_Timer1 == (DateTimeEditSpinControl)sender)
            {
                timerNumber = 0;
            }
            else if (this.Control_DateTimeEditSpinControl_Timer2 == (DateTimeEditSpinControl)sender)
            {
                timerNumber = 1;
            }
            else if (this.Control_DateTimeEditSpinControl_Timer3 == (DateTimeEditSpinControl)sender)
            {
                timerNumber = 2;
            }
            else if (this.Control_DateTimeEditSpinControl_Timer4 == (DateTimeEditSpinControl)sender)
            {
                timerNumber = 3;
            }
            if (timerNumber == int.MinValue)
            {
                return;
            }

            int hour = int.MinValue;
            // On failure, TryParse sets hour to 0 and overwrites the int.MinValue start value, so
            // non-numeric text is stored as 0. The clamp then keeps the value within 0 to 23, so
            // "25" is stored as 23.
            int.TryParse(((DateTimeEditSpinControl)sender).Hour, out hour);
            this._afterAutoControlInfo.memoryTimerList[timerNumber].hour = System.Math.Max(System.Math.Min(hour, 23), 0);

            int minute = int.MinValue;
            int.TryParse(((DateTimeEditSpinControl)sender).Minute, out minute);
            // The clamp keeps the minute within 0 to 59, so "75" is stored as 59.
            this._afterAutoControlInfo.memoryTimerList[timerNumber].minite = System.Math.Max(System.Math.Min(minute, 59), 0);

            this.SetRegistButtonStatus();
        }

        /// <summary>
        /// タイマー設定のカスタムメモリ選択肢が変わった時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ComboBox_Timer_CostomMemory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int timerNumber = int.MinValue;
            if (this.Control_ComboBox_Timer1_CostomMemory == (ComboBox)sender)
            {
                timerNumber = 0;
            }
            else if (this.Control_ComboBox_Timer2_CostomMemory == (ComboBox)sender)
            {
                timerNumber = 1;
            }
            else if (this.Control_ComboBox_Timer3_CostomMemory == (ComboBox)sender)
            {
                timerNumber = 2;
            }
            else if (this.Control_ComboBox_Timer4_CostomMemory == (ComboBox)sender)
            {
                timerNumber = 3;
            }
            if (timerNumber == int.MinValue)
            {
                return;
            }

            // The slot index is found by identity comparison with the four combo boxes. A sender
            // that is none of them is ignored, like in the time handler.
            this._afterAutoControlInfo.memoryTimerList[timerNumber].CustomMemory = (CustomMemoryValue)(((ComboBox)sender).SelectedIndex);
            int isUsed = 0;
            // A slot counts as used only if its memory is neither None nor 0. For example,
            // choosing memory 3 sets IsUsed to 1, and choosing the index 0 entry sets it to 0.
            if (this._afterAutoControlInfo.memoryTimerList[timerNumber].CustomMemory == CustomMemoryValue.None || (int)this._afterAutoControlInfo.memoryTimerList[timerNumber].CustomMemory == 0)
            {
                isUsed = 0;
            }
            else
            {
                isUsed = 1;
            }
            this._afterAutoControlInfo.memoryTimerList[timerNumber].IsUsed = isUsed;
            SetRegistButtonStatus();
        }

        /// <summary>
        /// 登録ボタンの状態を更新する。
        /// </summary>
        public void SetRegistButtonStatus()
        {
            bool isEnable = false;
            // With no setting loaded, the button stays disabled.
            if (_afterAutoControlInfo != null)
            {
                isEnable = !this._afterAutoControlInfo.IsEqual(this._beforeAutoControlInfo);
            }

            // 時刻が被った時の判定
            if (isEnable && this._afterAutoControlInfo.AutoControl == AutoControlSetting.Timer)
            {
                bool isCollision = false;
                // Every pair of slots is compared once (j starts at i+1), and slots with None or 0
                // as their memory are skipped. For example, slot 1 at 08:30 with memory 2 and slot
                // 3 at 08:30 with memory 4 collide and disable the button. If slot 3 had memory 0
                // instead, it would be skipped and there would be no collision.
                for (int i = 0; i < this._afterAutoControlInfo.memoryTimerList.Length; i++)
                {
                    if (this._afterAutoControlInfo.memoryTimerList[i].CustomMemory == CustomMemoryValue.None
                       || (int)this._afterAutoControlInfo.memoryTimerList[i].CustomMemory == 0 )
                    { continue; }

                    for(int j = i+1;j<this._afterAutoControlInfo.memoryTimerList.Length;j++)
                    {
                        if (this._afterAutoControlInfo.memoryTimerList[j].CustomMemory == CustomMemoryValue.None
                           || (int)this._afterAutoControlInfo.memoryTimerList[j].CustomMemory == 0)
                        {
                            continue;
                        }

                        if (this._afterAutoControlInfo.memoryTimerList[i].hour == this._afterAutoControlInfo.memoryTimerList[j].hour
                           && this._afterAutoControlInfo.memoryTimerList[i].minite == this._afterAutoControlInfo.memoryTimerList[j].minite)
                        {
                            isCollision = true;
                        }
                    }
                }

                // 登録ボタンの活性化チェック
                isEnable = !isCollision;
            }

            // The button is only enabled or disabled here; the click handler itself does not
            // repeat the collision check.
            this.Control_Button_AutoControlSettingRegist.IsEnabled = isEnable;
        }        

        /// <summary>
        /// 適用ボタンが押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_AutoControlSettingRegist_Click(object sender, RoutedEventArgs e)
        {
            // Without a save delegate or a loaded setting, the click does nothing.
            if (this.SaveCustomMemoryAutoControlSetting == null || this._afterAutoControlInfo == null)
            {
                return;
            }

            // None values are replaced by NotUse before saving. These fields are changed in place
            // on the clone that the delegate receives.
            if (this._afterAutoControlInfo.AutoControl == AutoControlSetting.None)
            {
                this._afterAutoControlInfo.AutoControl = AutoControlSetting.NotUse;
            }

            if (this._afterAutoControlInfo.DayMode == CustomMemoryValue.None)
            {
                this._afterAutoControlInfo.DayMode = CustomMemoryValue.NotUse;
            }

            if (this._afterAutoControlInfo.NightMode == CustomMemoryValue.None)
            {
                this._afterAutoControlInfo.NightMode = CustomMemoryValue.NotUse;
            }

            for (int i = 0; i < this._afterAutoControlInfo.memoryTimerList.Length; i++)
            {
                if (this._afterAutoControlInfo.memoryTimerList[i].CustomMemory == CustomMemoryValue.None)
                {
                    this._afterAutoControlInfo.memoryTimerList[i].CustomMemory = CustomMemoryValue.NotUse;
                }

                // An out-of-range time is reset to 0 rather than clamped, so an hour of 25 becomes
                // 0 here, unlike the clamping in the text handler.
                if (this._afterAutoControlInfo.memoryTimerList[i].hour < 0 || 23 < this._afterAutoControlInfo.memoryTimerList[i].hour)
                {
                    this._afterAutoControlInfo.memoryTimerList[i].hour = 0;
                }

                if (this._afterAutoControlInfo.memoryTimerList[i].minite < 0 || 59 < this._afterAutoControlInfo.memoryTimerList[i].minite)
                {
                    this._afterAutoControlInfo.memoryTimerList[i].minite = 0;
                }

                // Any IsUsed value other than 0 or 1 is stored as 0.
                if (this._afterAutoControlInfo.memoryTimerList[i].IsUsed != 0 && this._afterAutoControlInfo.memoryTimerList[i].IsUsed != 1)
                {
                    this._afterAutoControlInfo.memoryTimerList[i].IsUsed = 0;
                }
            }

            // The baseline is not replaced after saving, so later comparisons in
            // SetRegistButtonStatus and the closing check still measure against the originally
            // loaded setting.
            SaveCustomMemoryAutoControlSetting(this._afterAutoControlInfo);
        }

        /// <summary>
        /// ウィンドウが閉じるときのメソッド
        /// </summary>
        public void AutoControlWindow_ClosingEvent()
        {
            // Warns only when the clone differs from the baseline and the warning has not yet been
            // shown for this load.
            if (!this._afterAutoControlInfo.IsEqual(this._beforeAutoControlInfo) && this._isShowChengedMessage)
            {
                // The flag is cleared before the MsgBoxEx check, so the warning is also treated as
                // shown when no message box is available.
                this._isShowChengedMessage = false;
                if (((App)Application.Current).MsgBoxEx != null)
                {
                    AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Warning_CloseWithoutSaving);
                }
            }
        }
    }
}
