/*
 * A WPF user control that shows a preset tour as a list of TourMember rows in one of two list
 * views, chosen from the application's camera type: one for fixed cameras and one for PTZ cameras.
 * Every public property and method branches on IsFixCamera and acts only on the visible list, so
 * callers see a single list. The host loads a tour with SetTourInfo, changes it through the Click*
 * methods, checks it against the saved tour with IsModificationSetting and reads it back with
 * GetCurrentPresetTourInfo. Selection changes call the two host callbacks. The first non-null
 * selection starts a short timer that measures a row to estimate how many rows fit on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Selnevel.AdminTool.Preset.Tools;
using static Selnevel.Common.NetWork.ConnectionData;

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// TourSettingListControl.xaml の相互作用ロジック
    /// </summary>
    public partial class TourSettingListControl : UserControl
    {
        #region Members

        /// <summary>
        /// Called by both SelectionChanged handlers without a null check, so the host must assign
        /// it before any selection can change, including selections made by the add, remove and
        /// edit methods.
        /// </summary>
        public delegate void ChangedTourSettingListDelegate();
        public ChangedTourSettingListDelegate ChangedTourSettingList;

        /// <summary>
        /// Called after every selection change and directly by the move and remove methods. The
        /// move methods detach the handler, so this is the only callback they raise.
        /// </summary>
        public delegate void SetButtonsStatusDelegate();
        public SetButtonsStatusDelegate SetButtonsStatus;

        /// <summary>
        /// Read once in the constructor. If Application.Current is null it keeps the enum default
        /// of 0, which IsFixCamera treats as a fixed camera.
        /// </summary>
        private CameraType cameraType;

        /// <summary>
        /// Polls until the selected row has a measured height, then stops for good.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer itemCalcTimer;

        /// <summary>
        /// Estimated number of whole rows visible below the column header. It is meaningful only
        /// once isExistItemCalc is true.
        /// </summary>
        private int listViewItemCount;

        /// <summary>
        /// Set once by TimerTick and never cleared, so the row measurement runs at most once per
        /// control instance.
        /// </summary>
        private bool isExistItemCalc;

        #endregion

        #region Properties

        /// <summary>
        /// Only the lowest bit of the camera type decides the list: even values use the fixed list
        /// and odd values the PTZ list, e.g. 2 gives fixed and 3 gives PTZ.
        /// </summary>
        private bool IsFixCamera
        {
            get { return (((int)cameraType & 1) == 0); }
        }

        /// <summary>
        /// Returns the selected row's stored preset number minus one, e.g. a row holding 5 gives 4.
        /// Returns -1 when nothing is selected.
        /// </summary>
        public int PresetNumber
        {
            get
            {
                if (this.IsFixCamera)
                {
                    if (this.Control_ListView_FixTour.SelectedItem != null)
                    {
                        return ((TourMember)this.Control_ListView_FixTour.SelectedItem).PresetNumber - 1;
                    }
                }
                else
                {
                    if (this.Control_ListView_PTZTour.SelectedItem != null)
                    {
                        return ((TourMember)this.Control_ListView_PTZTour.SelectedItem).PresetNumber - 1;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// PTZ only. Returns -1 for a fixed camera or when no row is selected.
        /// </summary>
        public int PanTiltSpeed
        {
            get
            {
                if (this.IsFixCamera == false)
                {
                    if (this.Control_ListView_PTZTour.SelectedItem != null)
                    {
                        return ((TourMember)this.Control_ListView_PTZTour.SelectedItem).PanTiltSpeed;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// PTZ only. Returns -1 for a fixed camera or when no row is selected.
        /// </summary>
        public int ZoomSpeed
        {
            get
            {
                if (this.IsFixCamera == false)
                {
                    if (this.Control_ListView_PTZTour.SelectedItem != null)
                    {
                        return ((TourMember)this.Control_ListView_PTZTour.SelectedItem).ZoomSpeed;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// Reads PauseTimeFix or PauseTimePTZ depending on the camera type, since each list keeps
        /// its pause in a separate field. Returns -1 when nothing is selected.
        /// </summary>
        public int PauseTime
        {
            get
            {
                if (this.IsFixCamera)
                {
                    if (this.Control_ListView_FixTour.SelectedItem != null)
                    {
                        return ((TourMember)this.Control_ListView_FixTour.SelectedItem).PauseTimeFix;
                    }
                }
                else
                {
                    if (this.Control_ListView_PTZTour.SelectedItem != null)
                    {
                        return ((TourMember)this.Control_ListView_PTZTour.SelectedItem).PauseTimePTZ;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// The visible list's selection, -1 when none.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                if (this.IsFixCamera)
                {
                    return this.Control_ListView_FixTour.SelectedIndex;
                }
                else
                {
                    return this.Control_ListView_PTZTour.SelectedIndex;
                }
            }
        }

        public int ItemsCount
        {
            get
            {
                if (this.IsFixCamera)
                {
                    return this.Control_ListView_FixTour.Items.Count;
                }
                else
                {
                    return this.Control_ListView_PTZTour.Items.Count;
                }
            }
        }

        #endregion Properties

        #region Control Events

        /// <summary>
        /// Builds the visual tree, prepares the measuring timer and shows only the list that
        /// matches the camera type.
        /// </summary>
        public TourSettingListControl()
        {
            // 画面項目の初期化
            this.InitializeComponent();

            this.itemCalcTimer = new System.Windows.Threading.DispatcherTimer();
            // With a 1 ms interval the timer ticks as often as the dispatcher allows, so the row
            // is measured soon after layout.
            this.itemCalcTimer.Interval = TimeSpan.FromMilliseconds(1);
            this.itemCalcTimer.Tick += new System.EventHandler(this.TimerTick);

            if (Application.Current != null)
            {
                this.cameraType = ((App)Application.Current).CameraType;
            }

            // The hidden list stays collapsed, and no member of this control reads or changes it
            // afterwards.
            if (this.IsFixCamera)
            {
                // 固定カメラの場合
                // コントロールの表示切替
                this.Control_ListView_FixTour.Visibility = Visibility.Visible;
                this.Control_ListView_PTZTour.Visibility = Visibility.Collapsed;
            }
            else
            {
                // PTZカメラの場合
                // コントロールの表示切替
                this.Control_ListView_PTZTour.Visibility = Visibility.Visible;
                this.Control_ListView_FixTour.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Measures the selected row of the visible list and derives listViewItemCount from it.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            double itemHeight = 0;

            if (this.IsFixCamera)
            {
                itemHeight = ((ListViewItem)this.Control_ListView_FixTour.ItemContainerGenerator.ContainerFromIndex(this.Control_ListView_FixTour.SelectedIndex)).ActualHeight;
            }
            else
            {
                itemHeight = ((ListViewItem)this.Control_ListView_PTZTour.ItemContainerGenerator.ContainerFromIndex(this.Control_ListView_PTZTour.SelectedIndex)).ActualHeight;
            }

            // Before layout a new row's ActualHeight is 0. The timer keeps running and tries again
            // on the next tick instead of dividing by zero.
            if (itemHeight == 0)
            {
                return;
            }

            this.itemCalcTimer.Stop();

            if (this.IsFixCamera)
            {
                // Example: list height 300, header 30, row 25 gives 270 / 25 = 10.8, minus 0.5 is
                // 10.3, truncated to 10. With list height 280 it gives 10 - 0.5 = 9.5, truncated
                // to 9.
                this.listViewItemCount = (int)((this.Control_ListView_FixTour.ActualHeight - this.Control_ListViewColumnHeader_PresetFix.ActualHeight) / itemHeight - 0.5);
            }
            else
            {
                this.listViewItemCount = (int)((this.Control_ListView_PTZTour.ActualHeight - this.Control_ListViewColumnHeader_Preset.ActualHeight) / itemHeight - 0.5);
            }

            // From here on SetTourInfo can use listViewItemCount, and the selection handlers no
            // longer start the timer.
            this.isExistItemCalc = true;
        }

        #region xaml Events

        /// <summary>
        /// Keeps the selected PTZ row scrolled into view and starts the one-time measurement on the
        /// first real selection.
        /// </summary>
        private void Control_ListView_PTZTour_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.Control_ListView_PTZTour.SelectedItem != null)
            {
                this.Control_ListView_PTZTour.ScrollIntoView(this.Control_ListView_PTZTour.SelectedItem);

                // Starts the timer only if no measurement exists yet and the timer is not already
                // running, so repeated selections do not restart it.
                if (this.isExistItemCalc == false && this.itemCalcTimer.IsEnabled == false)
                {
                    this.itemCalcTimer.Start();
                }
            }

            // Both callbacks run even when the selection has become null, e.g. after the selected
            // row was removed.
            this.ChangedTourSettingList();
            this.SetButtonsStatus();
        }

        /// <summary>
        /// Fixed-camera counterpart of the PTZ handler, with the same scroll, timer and callback
        /// steps.
        /// </summary>
        private void Control_ListView_FixTour_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.Control_ListView_FixTour.SelectedItem != null)
            {
                this.Control_ListView_FixTour.ScrollIntoView(this.Control_ListView_FixTour.SelectedItem);

                if (this.isExistItemCalc == false && this.itemCalcTimer.IsEnabled == false)
                {
                    this.itemCalcTimer.Start();
                }
            }

            this.ChangedTourSettingList();
            this.SetButtonsStatus();
        }

        #endregion xaml Events

        #endregion Control Events

        #region Public Methods

        /// <summary>
        /// 上へ
        /// </summary>
        public void ClickButtonUp()
        {
            // Moves the selected row one place up. Nothing happens for the first row (index 0) or
            // with no selection.
            if (this.IsFixCamera)
            {
                int selectedIndex = this.Control_ListView_FixTour.SelectedIndex;

                if (selectedIndex > 0 && this.Control_ListView_FixTour.SelectedItem != null)
                {
                    TourMember tourInfo = (TourMember)this.Control_ListView_FixTour.SelectedItem;
                    // The handler is detached so the remove, insert and reselect below do not call
                    // ChangedTourSettingList. Removing a new delegate instance works because
                    // delegates compare equal by target and method.
                    this.Control_ListView_FixTour.SelectionChanged -= new SelectionChangedEventHandler(this.Control_ListView_FixTour_SelectionChanged);

                    // Example: selected index 3 is removed and the same row is inserted at 2, then
                    // index 2 is reselected and scrolled to.
                    this.Control_ListView_FixTour.Items.RemoveAt(selectedIndex);
                    this.Control_ListView_FixTour.Items.Insert(selectedIndex - 1, tourInfo);
                    this.Control_ListView_FixTour.SelectedIndex = selectedIndex - 1;
                    this.Control_ListView_FixTour.ScrollIntoView(this.Control_ListView_FixTour.SelectedItem);

                    this.SetButtonsStatus();

                    // イベント再登録
                    this.Control_ListView_FixTour.SelectionChanged += new SelectionChangedEventHandler(this.Control_ListView_FixTour_SelectionChanged);
                }
            }
            else
            {
                // PTZ branch, with the same steps and guard as the fixed branch above.
                int selectedIndex = this.Control_ListView_PTZTour.SelectedIndex;

                if (selectedIndex > 0 && this.Control_ListView_PTZTour.SelectedItem != null)
                {
                    TourMember tourInfo = (TourMember)this.Control_ListView_PTZTour.SelectedItem;
                    this.Control_ListView_PTZTour.SelectionChanged -= new SelectionChangedEventHandler(this.Control_ListView_PTZTour_SelectionChanged);

                    this.Control_ListView_PTZTour.Items.RemoveAt(selectedIndex);
                    this.Control_ListView_PTZTour.Items.Insert(selectedIndex - 1, tourInfo);
                    this.Control_ListView_PTZTour.SelectedIndex = selectedIndex - 1;
                    this.Control_ListView_PTZTour.ScrollIntoView(this.Control_ListView_PTZTour.SelectedItem);

                    this.SetButtonsStatus();

                    // イベント再登録
                    this.Control_ListView_PTZTour.SelectionChanged += new SelectionChangedEventHandler(this.Control_ListView_PTZTour_SelectionChanged);
                }
            }
        }

        /// <summary>
        /// 下へ
        /// </summary>
        public void ClickButtonDown()
        {
            // Moves the selected row one place down. With 5 rows, index 4 is rejected as the last
            // row. Index 2 moves to 3.
            if (this.IsFixCamera)
            {
                int selectedIndex = this.Control_ListView_FixTour.SelectedIndex;

                if (selectedIndex >= 0 && selectedIndex != this.Control_ListView_FixTour.Items.Count - 1 && this.Control_ListView_FixTour.SelectedItem != null)
                {
                    TourMember tourInfo = (TourMember)this.Control_ListView_FixTour.SelectedItem;
                    this.Control_ListView_FixTour.SelectionChanged -= new SelectionChangedEventHandler(this.Control_ListView_FixTour_SelectionChanged);

                    this.Control_ListView_FixTour.Items.RemoveAt(selectedIndex);
                    // After the removal the list has Count - 1 rows. Because the index was below
                    // the last position, inserting at index + 1 is at most the new count and stays
                    // in range.
                    this.Control_ListView_FixTour.Items.Insert(selectedIndex + 1, tourInfo);
                    this.Control_ListView_FixTour.SelectedIndex = selectedIndex + 1;
                    this.Control_ListView_FixTour.ScrollIntoView(this.Control_ListView_FixTour.SelectedItem);

                    this.SetButtonsStatus();

                    // イベント再登録
                    this.Control_ListView_FixTour.SelectionChanged += new SelectionChangedEventHandler(this.Control_ListView_FixTour_SelectionChanged);
                }
            }
            else
            {
                // PTZ branch. Its guard uses > -1, which is the same test as >= 0 in the fixed
                // branch.
                int selectedIndex = this.Control_ListView_PTZTour.SelectedIndex;

                if (selectedIndex > -1 && selectedIndex != this.Control_ListView_PTZTour.Items.Count - 1 && this.Control_ListView_PTZTour.SelectedItem != null)
                {
                    TourMember tourInfo = (TourMember)this.Control_ListView_PTZTour.SelectedItem;
                    this.Control_ListView_PTZTour.SelectionChanged -= new SelectionChangedEventHandler(this.Control_ListView_PTZTour_SelectionChanged);

                    this.Control_ListView_PTZTour.Items.RemoveAt(selectedIndex);
                    this.Control_ListView_PTZTour.Items.Insert(selectedIndex + 1, tourInfo);
                    this.Control_ListView_PTZTour.SelectedIndex = selectedIndex + 1;
                    this.Control_ListView_PTZTour.ScrollIntoView(this.Control_ListView_PTZTour.SelectedItem);

                    this.SetButtonsStatus();

                    // イベント再登録
                    this.Control_ListView_PTZTour.SelectionChanged += new SelectionChangedEventHandler(this.Control_ListView_PTZTour_SelectionChanged);
                }
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        public void ClickButtonRemove()
        {
            // Removes the selected row and selects its successor, or the new last row when the
            // last row was removed. The selection handler stays attached, so both host callbacks
            // run.
            if (this.IsFixCamera)
            {
                int selectedIndex = this.Control_ListView_FixTour.SelectedIndex;

                if (selectedIndex > -1)
                {
                    this.Control_ListView_FixTour.Items.RemoveAt(selectedIndex);

                    // Example: with 4 rows, removing index 1 leaves 3 and reselects index 1, the
                    // row that slid up. Removing index 3 reselects index 2. Removing the only row
                    // sets -1, which clears the selection.
                    if (selectedIndex < this.Control_ListView_FixTour.Items.Count)
                    {
                        this.Control_ListView_FixTour.SelectedIndex = selectedIndex;
                    }
                    else
                    {
                        this.Control_ListView_FixTour.SelectedIndex = this.Control_ListView_FixTour.Items.Count - 1;
                    }

                    this.SetButtonsStatus();
                }
            }
            else
            {
                int selectedIndex = this.Control_ListView_PTZTour.SelectedIndex;

                if (selectedIndex > -1)
                {
                    this.Control_ListView_PTZTour.Items.RemoveAt(selectedIndex);

                    if (selectedIndex < this.Control_ListView_PTZTour.Items.Count)
                    {
                        this.Control_ListView_PTZTour.SelectedIndex = selectedIndex;
                    }
                    else
                    {
                        this.Control_ListView_PTZTour.SelectedIndex = this.Control_ListView_PTZTour.Items.Count - 1;
                    }

                    this.SetButtonsStatus();
                }
            }
        }

        /// <summary>
        /// 追加
        /// </summary>
        /// <param name="tourInfo">PTZTour</param>
        public void ClickButtonAdd(TourMember tourInfo)
        {
            // Appends the row and selects it. The attached selection handler scrolls it into view
            // and calls the host callbacks.
            if (this.IsFixCamera)
            {
                this.Control_ListView_FixTour.Items.Add(tourInfo);
                this.Control_ListView_FixTour.SelectedIndex = this.Control_ListView_FixTour.Items.Count - 1;
            }
            else
            {
                this.Control_ListView_PTZTour.Items.Add(tourInfo);
                this.Control_ListView_PTZTour.SelectedIndex = this.Control_ListView_PTZTour.Items.Count - 1;
            }
        }

        /// <summary>
        /// 編集
        /// </summary>
        /// <param name="tourInfo">PTZTour</param>
        public void ClickButtonEdit(TourMember tourInfo)
        {
            // Replaces the selected row in place by removing it and inserting the new row at the
            // same index. It expects a selection; with none, the index is -1 and goes straight to
            // RemoveAt.
            if (this.IsFixCamera)
            {
                int selectedIndex = this.Control_ListView_FixTour.SelectedIndex;

                this.Control_ListView_FixTour.Items.RemoveAt(selectedIndex);
                this.Control_ListView_FixTour.Items.Insert(selectedIndex, tourInfo);
                this.Control_ListView_FixTour.SelectedIndex = selectedIndex;
            }
            else
            {
                int selectedIndex = this.Control_ListView_PTZTour.SelectedIndex;

                this.Control_ListView_PTZTour.Items.RemoveAt(selectedIndex);
                this.Control_ListView_PTZTour.Items.Insert(selectedIndex, tourInfo);
                this.Control_ListView_PTZTour.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// 取得したツアー情報をビューに反映
        /// </summary>
        /// <param name="tourMemberList">ツアー情報</param>
        public void SetTourInfo(List<TourMember> tourMemberList)
        {
            // Replaces the visible list's contents with the given members in order. An empty list
            // leaves the view empty.
            if (this.IsFixCamera)
            {
                this.Control_ListView_FixTour.Items.Clear();

                if (0 < tourMemberList.Count)
                {
                    for (int i = 0; i < tourMemberList.Count; i++)
                    {
                        this.Control_ListView_FixTour.Items.Add(tourMemberList[i]);
                    }

                    // Only after the row count has been measured: if all rows fit, e.g. 8 rows
                    // with 10 visible, the list is scrolled to its first row. With 12 rows the
                    // scroll position is left as it is.
                    if (this.isExistItemCalc)
                    {
                        if (this.Control_ListView_FixTour.Items.Count <= this.listViewItemCount)
                        {
                            this.Control_ListView_FixTour.ScrollIntoView(this.Control_ListView_FixTour.Items.GetItemAt(0));
                        }
                    }
                }
            }
            else
            {
                // PTZ branch, with the same clear, fill and scroll steps.
                this.Control_ListView_PTZTour.Items.Clear();

                if (0 < tourMemberList.Count)
                {
                    for (int i = 0; i < tourMemberList.Count; i++)
                    {
                        this.Control_ListView_PTZTour.Items.Add(tourMemberList[i]);
                    }

                    if (this.isExistItemCalc)
                    {
                        if (this.Control_ListView_PTZTour.Items.Count <= this.listViewItemCount)
                        {
                            this.Control_ListView_PTZTour.ScrollIntoView(this.Control_ListView_PTZTour.Items.GetItemAt(0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 設定変更の有無を判断
        /// </summary>
        /// <param name="tourInfo">変更前のプリセットツアーのメンバー情報</param>
        /// <returns>設定変更の有無</returns>
        public bool IsModificationSetting(TourInfo tourInfo)
        {
            // Compares the saved TourSchedule slot by slot with the row at the same index of the
            // visible list and returns true at the first difference. It returns false when every
            // compared slot matches or the schedule has no non-null slot.
            bool isModificationSetting = false;

            // 変更前のプリセットツアーのメンバー情報の数だけ繰り返す
            for (int i = 0; i < tourInfo.TourSchedule.Length; i++)
            {
                // 変更前のプリセット情報がnullの場合は次へ
                if (tourInfo.TourSchedule[i] == null)
                {
                    // Null slots are skipped but still use up their index, so slot i is always
                    // compared with row i.
                    continue;
                }

                // 変更前のプリセットツアーのメンバー情報
                TourMember before = tourInfo.TourSchedule[i];
                // 現在のプリセットツアーのメンバー情報
                TourMember after;

                if (this.IsFixCamera)
                {
                    // 固定カメラの場合
                    after = (TourMember)this.Control_ListView_FixTour.Items.GetItemAt(i);

                    // A saved entry with IsRound set counts as a change even when its preset
                    // number and pause time match. The fixed list compares only the preset number
                    // and PauseTimeFix.
                    if (before.PresetNumber == after.PresetNumber
                        && before.PauseTimeFix == after.PauseTimeFix
                        && !before.IsRound)
                    {
                        continue;
                    }
                    else
                    {
                        isModificationSetting = true;
                        // Stops at the first difference, since one is enough for the result.
                        break;
                    }
                }
                else
                {
                    // PTZカメラの場合
                    after = (TourMember)this.Control_ListView_PTZTour.Items.GetItemAt(i);

                    // The PTZ comparison adds the pan-tilt and zoom speeds and uses PauseTimePTZ
                    // instead of PauseTimeFix. IsRound is treated as in the fixed branch.
                    if (before.PresetNumber == after.PresetNumber
                        && before.PanTiltSpeed == after.PanTiltSpeed
                        && before.ZoomSpeed == after.ZoomSpeed
                        && before.PauseTimePTZ == after.PauseTimePTZ
                        && !before.IsRound)
                    {
                        continue;
                    }
                    else
                    {
                        isModificationSetting = true;
                        break;
                    }
                }
            }

            return isModificationSetting;
        }

        /// <summary>
        /// 現在表示しているプリセットツアー情報を返す
        /// </summary>
        /// <returns>現在表示しているプリセットツアー情報(TourMember[])</returns>
        public TourMember[] GetCurrentPresetTourInfo()
        {
            // Starts with an empty array, so an empty list gives a zero-length result and never
            // null.
            TourMember[] tourMembers = new TourMember[0];

            if (this.IsFixCamera == true)
            {
                if (this.Control_ListView_FixTour.Items.Count > 0)
                {
                    // Copies the rows in display order, so the array reflects any reordering done
                    // by the move methods.
                    tourMembers = new TourMember[this.Control_ListView_FixTour.Items.Count];

                    for (int i = 0; i < this.Control_ListView_FixTour.Items.Count; i++)
                    {
                        tourMembers[i] = (TourMember)this.Control_ListView_FixTour.Items.GetItemAt(i);
                    }
                }
            }
            else
            {
                if (this.Control_ListView_PTZTour.Items.Count > 0)
                {
                    tourMembers = new TourMember[this.Control_ListView_PTZTour.Items.Count];

                    for (int i = 0; i < this.Control_ListView_PTZTour.Items.Count; i++)
                    {
                        tourMembers[i] = (TourMember)this.Control_ListView_PTZTour.Items.GetItemAt(i);
                    }
                }
            }

            return tourMembers;
        }

        #endregion Public Methods
   }
}
