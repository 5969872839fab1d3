/*
 * Displays parsed log entries in a WPF list view and lets the user filter, sort, search, copy and
 * save them. TurnLogDataStringToList parses a text blob from a camera download or a local file
 * into the source list. RefreshLogDataListView then passes that list through the stored FilterInfo
 * and the show-all checkbox into a filtered list, and adds display copies with placeholders and
 * icons to the view. The filtered list and the view rows are filled in the same order, and copy
 * and search rely on that by treating row indices as filtered-list indices. Header clicks sort or
 * reverse both lists and redraw the view from the filtered one, and the show-all setting is kept
 * in the registry.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Selnevel.Common.Tools;
using System.Collections.Generic;

namespace Selnevel.SXGATools.Log
{
    public partial class LogListControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Upper bound on the copied text, counted in characters: 2097152 is 2 × 1024 × 1024.
        /// Copy_Click shows a warning instead of writing a larger selection to the clipboard.
        /// </summary>
        private const int COPY_STR_LEN_MAX = 2097152;//2M

        /// <summary>
        /// SetDataFrom shows this in the source label when the source is neither camera RAM nor SD,
        /// so it must be set before SetDataFrom is called for a local file.
        /// </summary>
        public string ShowingLogFileName = string.Empty;
        /// <summary>
        /// Placeholders go only into the display copies. An empty code (shown only with show-all
        /// checked) becomes ERR_CODE_STR, and an empty or badly formatted date becomes
        /// ERR_DATETIME_STR, while the filtered list keeps the original values that copy, save and
        /// search use.
        /// </summary>
        private const string ERR_CODE_STR = "----";
        private const string ERR_DATETIME_STR = "---------------";

        public delegate void SearchUpAndDownDisabledHandler();

        /// <summary>
        /// Raised at the end of every RefreshLogDataListView after the rows are rebuilt; header
        /// sorting does not raise it.
        /// </summary>
        public event LogListControl.SearchUpAndDownDisabledHandler SearchUpAndDownDisabledEvent;
        /// <summary>
        /// These flags record which column's comparer was applied last. SortLogListFromFile keeps
        /// at most one of them true, and a repeat click on that column reverses the lists instead
        /// of sorting them again.
        /// </summary>
        public bool IsCodeHeaderFlag;
        public bool IsDateAndTimeHeaderFlag;
        public bool IsMessageHeaderFlag;
        /// <summary>
        /// Selects the parser in TurnLogDataStringToList. FromLocal uses the local-file parser,
        /// which can reject the whole text; every other value uses the download parser and reverses
        /// the result.
        /// </summary>
        public LogDataFromEnum LogDataFrom;
        /// <summary>
        /// Entries that passed the filter and the show-all check, in displayed row order. These are
        /// the source objects themselves, not the display copies, and copy and search use their
        /// indices as list view row indices.
        /// </summary>
        private List<LogData> logDataListWithCondition;
        /// <summary>
        /// Every entry parsed by the last TurnLogDataStringToList call, before filtering; each
        /// refresh rebuilds the view from this list.
        /// </summary>
        private List<LogData> logDataListFromFileOrCamera;
        private FilterInfo filterInfo;

        string getFrom = string.Empty;

        public LogListControl()
        {
            this.InitializeComponent();         
            logDataListWithCondition = new List<LogData>();
            logDataListFromFileOrCamera = new List<LogData>();
            filterInfo = new FilterInfo();
        }

        private void LogListControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing limits this setup to one run, because Loaded fires again whenever the
            // control is re-added to the visual tree.
            this.Loaded -= LogListControl_Loaded;
            // Get Data from Registry, sever from the property windows
            string showAllLogRegKey = string.Empty;
            try
            {
                showAllLogRegKey = this.FindResource("Other_RegistryKey").ToString();
            }
            catch { }

            object tempData = RegistryControlForVBAdminTools.ReadRegistryValue(showAllLogRegKey);
            // show all
            if (tempData != null)
            {
                // A stored 0 means show all, matching ShowAllLogs_Click, which writes 0 for
                // checked and 1 for unchecked as a DWORD. The cast expects a boxed int, and when
                // nothing is stored the checkbox keeps its XAML state.
                if ((int)tempData == 0)
                {
                    this.Control_CheckBox_ShowAllLogs.IsChecked = true;
                }
                else
                {
                    this.Control_CheckBox_ShowAllLogs.IsChecked = false;
                }
            }
            // Display where get info from
            this.Control_Label_DataGetFrom.Content = this.FindResource("Other_DownLoadTitleRAM").ToString();

            // Button disable in initial state
            Control_Button_Copy.IsEnabled = false;           
        }

        // Copy button
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // change to string
            string strSelectItems = string.Empty;
            // The full text for the selected rows is built first and only then measured against
            // COPY_STR_LEN_MAX.
            TurnSelectedItemsToStrForCopy(ref strSelectItems);

            // Judge copy string length up to 2M               
            if (strSelectItems.Length > COPY_STR_LEN_MAX)
            {
                LogMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, LogMessageBox.MessageCode.Warning_LVTooLargerData);
                return;
            }

            System.Windows.Clipboard.SetText(strSelectItems);
        }

        // change selected item to string for copy
        private void TurnSelectedItemsToStrForCopy(ref string strSelectItems)
        {
            // Each row is code, level, date and message separated by tabs and ended with
            // Environment.NewLine, the same layout TurnListToStrForSave uses. Values come from the
            // filtered list, so an entry keeps its original code and date rather than the
            // on-screen placeholders.
            List<int> selectedItemsIndex = new List<int>();
            StringBuilder sb = new StringBuilder();
            // get selected items Index
            GetSelectedItemsIndexForCopy(ref selectedItemsIndex);        

            for (int i = 0; i < selectedItemsIndex.Count; i++)
            {
                sb.Append(logDataListWithCondition[selectedItemsIndex[i]].LogCode);
                sb.Append("\t");
                sb.Append(logDataListWithCondition[selectedItemsIndex[i]].LogLevel);
                sb.Append("\t");
                sb.Append(logDataListWithCondition[selectedItemsIndex[i]].LogDateAndTime);
                sb.Append("\t");
                sb.Append(logDataListWithCondition[selectedItemsIndex[i]].LogMessage);
                sb.Append(Environment.NewLine);
            }
            strSelectItems = sb.ToString();
        }

        // Get selected Item index in list
        private void GetSelectedItemsIndexForCopy(ref List<int> indexList)
        {
            // Rows are walked in view order, so copied lines follow display order, not the order
            // in which they were selected.
            for (int i = 0; i < Control_ListView_LogListView.Items.Count; i++)
            {
                if ( Control_ListView_LogListView.SelectedItems.Contains(
                    Control_ListView_LogListView.Items[i]))
                {
                    indexList.Add(i);
                }
            }
        }

        private void Select_All_Click(object sender, RoutedEventArgs e)
        {
            Control_ListView_LogListView.SelectAll();
        }

        private void ShowAllLogs_Click(object sender, RoutedEventArgs e)
        {
            // Checked is stored as 0 and unchecked as 1, the encoding LogListControl_Loaded reads
            // back. A failed write is ignored, and the view is still rebuilt with the new setting.
            int regValue = Control_CheckBox_ShowAllLogs.IsChecked.Value?0:1;
            try
            {
                RegistryControlForVBAdminTools.WriteRegistryValue(this.FindResource("Other_RegistryKey").ToString(),
                    regValue,
                    Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch { }

            // The rebuild clears the selection, so the copy button is turned off as well.
            RefreshLogDataListView();
            // disable copy button
            Control_Button_Copy.IsEnabled = false;

        }
        // Refresh log data list view
        public void RefreshLogDataListView()
        {
            // Clear data
            if (Control_ListView_LogListView.Items.Count != 0)
            {
                // Clears the view and the filtered list, then walks the source list in order.
                // Entries rejected by filterInfo are skipped, and entries with an empty code are
                // skipped unless show-all is checked. Each kept entry goes into the filtered list
                // while its display copy goes into the view, so the two stay index-aligned.
                Control_ListView_LogListView.Items.Clear();
            }
            if (logDataListWithCondition.Count != 0)
            {
                logDataListWithCondition.Clear();
            }
            string tempLogCode = string.Empty;
            string tempDateTime = string.Empty;
            bool isInFilter = false;
            for (int i = 0; i < logDataListFromFileOrCamera.Count; i++)
            {

                // The filter sees the raw source entry, so it tests the original code and date,
                // not the placeholders.
                isInFilter = filterInfo.IsInFilter(logDataListFromFileOrCamera[i]);
                if (isInFilter)
                {
                    // Show all logs or not
                    if (logDataListFromFileOrCamera[i].LogCode.Length == 0)
                    {
                        if (Control_CheckBox_ShowAllLogs.IsChecked.Value == false)
                        {
                            continue;
                        }
                        else
                        {
                            tempLogCode = ERR_CODE_STR;
                        }
                    }
                    else
                    {
                        tempLogCode = logDataListFromFileOrCamera[i].LogCode;
                    }

                    if (logDataListFromFileOrCamera[i].LogDateAndTime.Length == 0)
                    {
                        tempDateTime = ERR_DATETIME_STR;
                    }
                    else
                    {
                        string dateStr = logDataListFromFileOrCamera[i].LogDateAndTime;
                        // IsCorrectTimeFormat may rewrite dateStr through ref, and the rewritten
                        // text is what gets displayed; a false result falls back to the
                        // placeholder.
                        bool isCorretTimeFormat = LogUtility.IsCorrectTimeFormat(ref dateStr);

                        if (isCorretTimeFormat == true)
                        {
                            tempDateTime = dateStr;
                        }
                        else
                        {
                            tempDateTime = ERR_DATETIME_STR;
                        }
                    }

                    // A separate display object keeps placeholders and the icon template from
                    // overwriting the source entry's values.
                    LogData logData = new LogData();

                    logData.LogCode = tempLogCode;
                    if (string.IsNullOrEmpty(logDataListFromFileOrCamera[i].IconResourceName) == false)
                    {
                        // An unknown icon resource name is swallowed, and the row is shown without
                        // an icon.
                        try
                        {
                            logData.IconResource = (DataTemplate)this.FindResource(logDataListFromFileOrCamera[i].IconResourceName);
                        }
                        catch { }
                    }                    
                    logData.LogLevel = logDataListFromFileOrCamera[i].LogLevel;
                    logData.LogDateAndTime = tempDateTime;
                    logData.LogMessage = logDataListFromFileOrCamera[i].LogMessage;

                    // Add to logDataInFilter
                    logDataListWithCondition.Add(logDataListFromFileOrCamera[i]);
                    // display
                    Control_ListView_LogListView.Items.Add(logData);
                }

            }

            // scroll to top
            if (Control_ListView_LogListView.Items.Count != 0)
            {
                Control_ListView_LogListView.ScrollIntoView(Control_ListView_LogListView.Items[0]);
            }
            if (SearchUpAndDownDisabledEvent != null)
            {
                SearchUpAndDownDisabledEvent();
            }
        }

        // Change Log string to List
        public void TurnLogDataStringToList(string logInfo)
        {
            // Replaces the source list with entries parsed from logInfo, one per non-empty line,
            // and clears the view. It does not touch the filtered list or rebuild the view, so
            // RefreshLogDataListView or Filter must follow to show the new data. Null or empty
            // text leaves the source list empty.
            string oneLine = string.Empty;
            LogMessageBox.MessageCode msgCode = LogMessageBox.MessageCode.None;
            if (logDataListFromFileOrCamera.Count != 0)
            {
                logDataListFromFileOrCamera.Clear();
            }

            if (Control_ListView_LogListView.Items.Count != 0)
            {
                Control_ListView_LogListView.Items.Clear();
            }

            if (logInfo != null && logInfo.Length != 0)
            {
                StringReader sr = null;
                try
                {
                    sr = new StringReader(logInfo);

                    while ((oneLine = sr.ReadLine()) != null)
                    {
                        // Empty line
                        if (oneLine.Length == 0)
                        {
                            continue;
                        }
                        LogData logdata = new LogData();

                        // XX-XXXX-XX/XX     XX:XX:XX.XXX     information    xxxxx.....xxxxx.cpp  LINE:  ...xxx
                        if (this.LogDataFrom != LogDataFromEnum.FromLocal)
                        {
                            // Lines in the download format are not validated here; whatever
                            // ProcessDownloadedLogDataLine leaves in the entry is kept.
                            logdata.ProcessDownloadedLogDataLine(oneLine);
                        }
                        else
                        {// the output xxx.log 
                            // version xx/xx/xxxx
                            // **The following is the system log**
                            // 00000000        xx:xx:xx   xxxxxxxxxxxxxxx
                            bool isLogFormatCorrect = logdata.ProcessLocalFileLogDataLine(oneLine, ref msgCode);
                            // A rejected local line discards every entry parsed so far and ends
                            // parsing, so a malformed file loads nothing rather than a partial
                            // list. The parser sets msgCode, which picks the warning shown.
                            if (isLogFormatCorrect == false)
                            {
                                if (logDataListFromFileOrCamera.Count != 0)
                                {
                                    logDataListFromFileOrCamera.Clear();
                                }

                                LogMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, msgCode);

                                break;
                            }
                        }

                        logDataListFromFileOrCamera.Add(logdata);
                    }

                    if (this.LogDataFrom != LogDataFromEnum.FromLocal)
                    {
                        // Downloaded entries are reversed after parsing, so the view lists them in
                        // the opposite order to the lines in the text.
                        logDataListFromFileOrCamera.Reverse();
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The reader is closed on every path, including the early break and
                    // exceptions.
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Records the source and labels it with a resource title for camera RAM or SD, or with
        /// ShowingLogFileName otherwise. The label text is then measured, and flow switches to
        /// right-to-left when the text is at least as wide as the label. If the label's Width was
        /// never set it is NaN, the comparison is false, and flow stays left-to-right. A failure
        /// such as a missing resource is swallowed after LogDataFrom has already been updated.
        /// </summary>
        public void SetDataFrom(LogDataFromEnum eGetFrom)
        {
            LogDataFrom = eGetFrom;
            try
            {
                if (eGetFrom == LogDataFromEnum.FromCameraRAM)
                {
                    this.Control_Label_DataGetFrom.Content = this.FindResource("Other_DownLoadTitleRAM").ToString();
                }
                else if (eGetFrom == LogDataFromEnum.FromCameraSD)
                {
                    this.Control_Label_DataGetFrom.Content = this.FindResource("Other_DownLoadTitleSD").ToString();
                }
                else
                {
                    this.Control_Label_DataGetFrom.Content = ShowingLogFileName;
                }

                FormattedText formattedText = new FormattedText(this.Control_Label_DataGetFrom.Content.ToString(),
                    System.Globalization.CultureInfo.CurrentCulture, FlowDirection.RightToLeft,
                    new Typeface(this.Control_Label_DataGetFrom.FontFamily.ToString()),
                    this.Control_Label_DataGetFrom.FontSize,
                    null);

                if (formattedText.Width >= this.Control_Label_DataGetFrom.Width)
                {
                    this.Control_Label_DataGetFrom.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                }
                else
                {
                    this.Control_Label_DataGetFrom.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                }
            }
            catch { }
        }

        // Filter
        public void Filter(FilterInfo filterInfo)
        {
            // With nothing loaded, the warning is shown and the previous filter is kept. Otherwise
            // the filter is stored, so later refreshes such as a show-all toggle keep applying it.
            if (logDataListFromFileOrCamera.Count == 0)
            {
                LogMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, LogMessageBox.MessageCode.Warning_LVNotExistLogs);
                return;
            }

            this.filterInfo = filterInfo;
            RefreshLogDataListView();

            // disable copy button
            Control_Button_Copy.IsEnabled = false;
        }

        // Search
        public bool Search(bool isUpToDown, SearchInfo search)
        {
            bool isSearchSucceed = false;
            if (Control_ListView_LogListView.Items.Count == 0)
            {
                LogMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, LogMessageBox.MessageCode.Warning_LVNotExistLogs);
                return false;
            }
            // Scans the filtered list starting after the selected row and wraps around, so the
            // selected row is checked last. For example, searching down with 5 rows and row 2
            // selected checks rows 3 and 4, then 0, 1 and 2. With nothing selected the index is
            // -1, so the first loop starts at row 0 and the second loop does not run.
            int currentSelectedIndex = Control_ListView_LogListView.SelectedIndex;
            // Search down
            if (isUpToDown == true)
            {
                // The next one of selected line
                for (int i = currentSelectedIndex + 1; i < logDataListWithCondition.Count; i++)
                {
                    isSearchSucceed = search.IsSucceedSearchInLog(logDataListWithCondition[i]);
                    if (isSearchSucceed == true)
                    {
                        Control_ListView_LogListView.SelectedIndex = i;
                        return true;
                    }
                }

                // From the top first line to the current selected line
                for (int i = 0; i < currentSelectedIndex + 1; i++)
                {
                    isSearchSucceed = search.IsSucceedSearchInLog(logDataListWithCondition[i]);
                    if (isSearchSucceed == true)
                    {
                        Control_ListView_LogListView.SelectedIndex = i;
                        return true;
                    }
                }
            }
            else   // Search up
            {
                // Treating no selection as Count starts the upward scan at the last row; the wrap
                // loop then needs i > Count-1 and does not run. For example, with 5 rows and row 2
                // selected, the order is 1 and 0, then 4, 3 and 2.
                if (currentSelectedIndex == -1) // Didn't get selected item
                {
                    currentSelectedIndex = logDataListWithCondition.Count;
                }

                // The former one of selected line
                for (int i = currentSelectedIndex - 1; i >= 0; i--)
                {
                    isSearchSucceed = search.IsSucceedSearchInLog(logDataListWithCondition[i]);
                    if (isSearchSucceed == true)
                    {
                        Control_ListView_LogListView.SelectedIndex = i;
                        return true;
                    }
                }

                // From the last line to the current selected line
                for (int i = logDataListWithCondition.Count - 1; i > currentSelectedIndex - 1; i--)
                {
                    isSearchSucceed = search.IsSucceedSearchInLog(logDataListWithCondition[i]);
                    if (isSearchSucceed == true)
                    {
                        Control_ListView_LogListView.SelectedIndex = i;
                        return true;
                    }
                }
            }
            // Search in false. Give some notification.
            LogMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, LogMessageBox.MessageCode.Warning_LVSearchResultIsNotExist);
            // Reached only when no row matched; the selection is left unchanged.
            return false;
        }

        // Judge copy button status
        public void ChangeCopyStatus()
        {
            if (Control_ListView_LogListView.SelectedItem != null)
            {
                Control_Button_Copy.IsEnabled = true;
            }
            else
            {
                Control_Button_Copy.IsEnabled = false;
            }
        }

        //  Log table column header was clicked (capture mouse clicks)
        private void GridViewColumnHeader_Clicked(object sender, RoutedEventArgs e)
        {
            // logDataListWithCondition logDataListFromFileOrCamera sort
            SortLogListFromFile(e);

            // headers sort
            AddSortedLogData();
        }

        //sort headers using List:logDataListWithCondition
        private void AddSortedLogData()
        {
            // Redraws the view from the already sorted filtered list without filtering again or
            // adding to it, so row indices still match the list. It applies the same show-all and
            // placeholder rules as RefreshLogDataListView but does not raise
            // SearchUpAndDownDisabledEvent. The copy button is turned off because the rebuild
            // drops the selection.
            if (Control_ListView_LogListView.Items.Count != 0)
            {
                Control_ListView_LogListView.Items.Clear();
            }

            string tempLogCode = string.Empty;
            string tempDateTime = string.Empty;

            for (int i = 0; i < logDataListWithCondition.Count; i++)
            {
                // Show all logs or not
                if (logDataListWithCondition[i].LogCode.Length == 0)
                {
                    if (Control_CheckBox_ShowAllLogs.IsChecked.Value == false)
                    {
                        continue;
                    }
                    else
                    {
                        tempLogCode = ERR_CODE_STR;
                    }
                }
                else
                {
                    tempLogCode = logDataListWithCondition[i].LogCode;
                }

                if (logDataListWithCondition[i].LogDateAndTime.Length == 0)
                {
                    tempDateTime = ERR_DATETIME_STR;
                }
                else
                {
                    string dateStr = logDataListWithCondition[i].LogDateAndTime;
                    bool isCorretTimeFormat = LogUtility.IsCorrectTimeFormat(ref dateStr);

                    if (isCorretTimeFormat == true)
                    {
                        tempDateTime = dateStr;
                    }
                    else
                    {
                        tempDateTime = ERR_DATETIME_STR;
                    }
                }

                LogData logData = new LogData();

                logData.LogCode = tempLogCode;
                if (string.IsNullOrEmpty(logDataListWithCondition[i].IconResourceName) == false)
                {
                    try
                    {
                        logData.IconResource = (DataTemplate)this.FindResource(logDataListWithCondition[i].IconResourceName);
                    }
                    catch { }
                }                               
                logData.LogLevel = logDataListWithCondition[i].LogLevel;
                logData.LogDateAndTime = tempDateTime;
                logData.LogMessage = logDataListWithCondition[i].LogMessage;

                // display
                Control_ListView_LogListView.Items.Add(logData);          
            }

            if (Control_ListView_LogListView.Items.Count != 0)
            {
                Control_ListView_LogListView.ScrollIntoView(Control_ListView_LogListView.Items[0]);
            }
            // disable copy button
            Control_Button_Copy.IsEnabled = false;
        }

        //make sorted list logDataListWithConditon
        private void SortLogListFromFile(RoutedEventArgs e)
        {
            // The clicked column is identified by the header's Uid, and e.OriginalSource must be a
            // GridViewColumnHeader or the cast throws. A header with any other Uid changes neither
            // list, though the view is still redrawn afterwards.
            GridViewColumnHeader header = (GridViewColumnHeader)e.OriginalSource;

            if (header.Uid.Equals("Control_GridViewColumnHeader_LogCode"))
            {
                // The first click on a column sorts both lists with its comparer and makes it the
                // only flagged column, and a repeat click reverses both lists. Sorting the source
                // list as well means a later refresh keeps this order. For example, clicking Code,
                // Code, Date gives code order, then reversed code order, then date order.
                if (IsCodeHeaderFlag == true)
                {
                    logDataListWithCondition.Reverse();
                    logDataListFromFileOrCamera.Reverse();             
                }
                else
                {
                    logDataListWithCondition.Sort(new CodeComparer());
                    logDataListFromFileOrCamera.Sort(new CodeComparer());

                    IsCodeHeaderFlag = true;
                    IsDateAndTimeHeaderFlag = false;
                    IsMessageHeaderFlag = false;
                }
                return;
            }
            if (header.Uid.Equals("Control_GridViewColumnHeader_LogDateAndTime"))
            {
                if (IsDateAndTimeHeaderFlag == true)
                {
                    logDataListWithCondition.Reverse();
                    logDataListFromFileOrCamera.Reverse();
                }
                else
                {
                    logDataListWithCondition.Sort(new DateAndTimeComparer());
                    logDataListFromFileOrCamera.Sort(new DateAndTimeComparer());

                    IsDateAndTimeHeaderFlag = true;
                    IsCodeHeaderFlag = false;
                    IsMessageHeaderFlag = false;
                }
                return;
            }
            if (header.Uid.Equals("Control_GridViewColumnHeader_LogMessage"))
            {
                if (IsMessageHeaderFlag == true)
                {
                    logDataListWithCondition.Reverse();
                    logDataListFromFileOrCamera.Reverse();
                }
                else
                {
                    logDataListWithCondition.Sort(new MessageComparer());
                    logDataListFromFileOrCamera.Sort(new MessageComparer());

                    IsMessageHeaderFlag = true;
                    IsCodeHeaderFlag = false;
                    IsDateAndTimeHeaderFlag = false;
                }
                return;
            }
        }

        // Ensures that the item is visible to the user
        private void LV_logMessView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the selected row visible, including rows chosen by Search, and sets the copy
            // button to match the new selection.
            Control_ListView_LogListView.ScrollIntoView(Control_ListView_LogListView.SelectedItem);
            ChangeCopyStatus();
        }

        public void CancelSelect()
        {
            // When a row was selected, clearing the selection raises SelectionChanged, which
            // disables the copy button through ChangeCopyStatus.
            Control_ListView_LogListView.SelectedItem = null;
        }

        // change logDatalist to string format for save
        public bool TurnListToStrForSave(ref string strFromList)
        {
            // Only the filtered entries are written, in current row order, as tab-separated code,
            // level, date and message lines, like the copy text and with original values. On
            // false, strFromList is left unchanged.
            if (logDataListWithCondition == null || logDataListWithCondition.Count == 0)
            {
                LogMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, LogMessageBox.MessageCode.Warning_LVNotExistLogs);
                return false;
            }

            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

            for (int i = 0; i < logDataListWithCondition.Count; i++)
            {
                strBuilder.Append(logDataListWithCondition[i].LogCode);
                strBuilder.Append("\t");
                strBuilder.Append(logDataListWithCondition[i].LogLevel);
                strBuilder.Append("\t");
                strBuilder.Append(logDataListWithCondition[i].LogDateAndTime);
                strBuilder.Append("\t");
                strBuilder.Append(logDataListWithCondition[i].LogMessage);
                strBuilder.Append(Environment.NewLine);
            }

            strFromList = strBuilder.ToString();
            return true;
        }

      
    }
}
