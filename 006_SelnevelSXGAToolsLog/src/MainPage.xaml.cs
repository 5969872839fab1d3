/*
 * Drives a WPF page that lists log files held in a camera's RAM or on its SD card, downloads one
 * file's log data and shows it, and also opens and saves log files on local disk. A button click
 * sets the file list control's DownloadOper and then asks the App's DownloadInfo for a file list.
 * The list comes back to LogFileListDownloadComp and ProcessByOper, which use DownloadOper to pick
 * the file to fetch, and LogDataDownloadComp then fills the log list view. DownloadingGUIStatus
 * locks the page while a transfer runs, and DownloadingControlHidden unlocks it and sets Prev/Next
 * by data source. Network exceptions end the application after a message, and saving refuses paths
 * under system folders that SHGetFolderPath reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Text;
using Selnevel.Common.NetWork.WVData;
using Selnevel.Common.Tools; using System.Resources; using System.Reflection;
using Microsoft.Win32;
using Selnevel.Common.NetWork;

namespace Selnevel.SXGATools.Log
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Capacity in characters of the buffer passed to SHGetFolderPath, the Windows maximum path
        /// length.
        /// </summary>
        private const int MAX_PATH = 260;
        /// <summary>
        /// Shell folder IDs (CSIDL) for the common application data, Program Files and Windows
        /// folders; IsValidFolder lists them ahead of a 0 that ends its loop.
        /// </summary>
        private const int CSIDL_COMMON_APPDATA = 35;
        private const int CSIDL_PROGRAM_FILES = 38;
        private const int CSIDL_WINDOWS = 36;
        /// <summary>
        /// Suffix that IsValidFolder strips from a Program Files path; X86_LEN is its length, 6
        /// characters counting the leading space.
        /// </summary>
        private const string STR_X86 = " (x86)";
        private const int X86_LEN = 6;
        /// <summary>
        /// Folder name matched at the end of the common application data path; PROGRAM_DATA_LEN is
        /// its 11 characters.
        /// </summary>
        private const string STR_PROGRAM_DATA = "ProgramData";
        private const int PROGRAM_DATA_LEN = 11;
        /// <summary>
        /// Older common application data location, appended to a drive root so that folder is
        /// refused as well.
        /// </summary>
        private const string STR_APP_DATA = "Documents and Settings\\All Users\\Application Data";
        /// <summary>
        /// Length of a drive root such as "C:\", the part kept from the ProgramData path.
        /// </summary>
        private const int DRIVE_LEN = 3;
        /// <summary>
        /// HRESULT success value that SHGetFolderPath returns.
        /// </summary>
        private const int S_OK = 0;
        /// <summary>
        /// Path of the last local file chosen in Open_Click; Reload_Click reads it again when the
        /// shown data came from disk.
        /// </summary>
        private string logFileName = String.Empty;
        /// <summary>
        /// Set on the first Loaded so AddEvent runs once and each handler is attached a single
        /// time.
        /// </summary>
        private bool isStartupDone = false;
        /// <summary>
        /// Reads local log files for ReadFileDataFromLocalFile.
        /// </summary>
        private FileInfoManagement fileInfoMgm;
        /// <summary>
        /// Started by ShowErrorMessage; its tick stops it and makes the page and its child controls
        /// redraw.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer ShowErrorMessageTimer = new System.Windows.Threading.DispatcherTimer();

        public MainPage()
        {
            InitializeComponent();
            TextFormattingModeSetup.SetTextFormattingMode(this);
            fileInfoMgm = new FileInfoManagement();
            // With a zero interval the tick runs at the dispatcher's first chance after Start, not
            // after a delay.
            ShowErrorMessageTimer.Interval = TimeSpan.FromMilliseconds(0);
            ShowErrorMessageTimer.Tick += new EventHandler(ShowErrorMessageTimerEvent);
        }

        /// <summary>
        /// Page initialization handler: when the runtime's major version is below 4 it calls
        /// LoadCRuntimeDLL.LoadDLL before the page is used.
        /// </summary>
        private void Page_Main_Initialized(object sender, EventArgs e)
        {
            if (CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                LoadCRuntimeDLL.LoadDLL();
            }
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e) 
        {
            // Loaded can fire again when the page is shown again. Handlers are attached and the
            // first list download starts only on the first load, so handlers are never attached
            // twice.
            if (!isStartupDone && Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.Init)
            {
                isStartupDone = true;
                // Handlers are attached before the first list request so that this page receives
                // its progress and completion events. DownloadOper is still Init here, so
                // ProcessByOper then opens the current file, or "messages", by itself.
                AddEvent();
                (((App)(Application.Current)).DownloadInfo).DownloadFileListFromRAM();
            }
        }

        /// <summary>
        /// Wires DownloadInfo's progress, start, completion and exception events to this page and
        /// connects the child controls to one another. Calling it a second time would add a second
        /// copy of every handler, so MainPage_Loaded calls it once.
        /// </summary>
        private void AddEvent()
        {
            ((App)(Application.Current)).DownloadInfo.LogFileDataGet.FileDataGetProgressChanged += 
                new FileDataGet.FileDataGetProgressChangedDelegate(this.Control_DownloadProcess_Progress.ProgressChanged);
            ((App)(Application.Current)).DownloadInfo.DownloadingEvent += new DownloadInfoManagement.DownloadingEventHandler(this.DownloadingGUIStatus);
            ((App)(Application.Current)).DownloadInfo.LogFileListDownloadCompletedEvent += 
                new DownloadInfoManagement.LogFileListDownloadCompletedHandler(this.LogFileListDownloadComp);
            ((App)(Application.Current)).DownloadInfo.LogDataDownloadCompletedEvent += new DownloadInfoManagement.LogDataDownloadCompletedHandler(this.LogDataDownloadComp);

            ((App)(Application.Current)).DownloadInfo.DownloadingExcept += new HttpProtocol.ExceptionDelegate(this.NetworkExcept);
            // The Cancel button on the progress control is wired straight to
            // DownloadInfo.DownloadStop.
            Control_DownloadProcess_Progress.DownloadCancelledEvent += 
                new DownloadProcess.DownloadCancelledEventHandler(((App)(Application.Current)).DownloadInfo.DownloadStop);

            // The file list control can ask the page to unlock itself through
            // DownloadingControlHidden.
            Control_LogFileListControl_LogFileList.DownloadingControlHiddenEvent += new LogFileListControl.DownloadingControlHidden(this.DownloadingControlHidden);
            // Search and filter run on the log list view. The search control tells the list to
            // drop its selection, and the list can disable the search control's up/down buttons.
            Control_SearchControl_Search.SearchRunEvent += new SearchControl.SearchRunEventHandler(Control_LogListControl_LogListView.Search);
            Control_FilterControl_Filter.FilterRunEvent += new FilterControl.FilterRunEventHandler(Control_LogListControl_LogListView.Filter);
            Control_SearchControl_Search.NoSelectedItemsInListViewEvent +=
                new SearchControl.NoSelectedItemsInListViewHandler(Control_LogListControl_LogListView.CancelSelect);

            Control_LogListControl_LogListView.SearchUpAndDownDisabledEvent +=
                new LogListControl.SearchUpAndDownDisabledHandler(Control_SearchControl_Search.UpAndDownDisabled);
        }

        /// <summary>
        /// Called when the downloading is triggered.
        /// </summary>
        /// <param name="isLogDataDownloading">true:Log Data is downloading.false:Log File is downloading.</param>
        private void DownloadingGUIStatus(bool isLogDataDownloading)
        {
            // The overlay grid and progress control cover the page. Every button and child control
            // that could start another action stays disabled until DownloadingControlHidden runs.
            Control_DownloadProcess_Progress.Visibility = Visibility.Visible;
            Control_Grid_PageDisable.Visibility = Visibility.Visible;
            Control_Button_Download.IsEnabled = false;
            Control_Button_Reload.IsEnabled = false;
            Control_Button_PreFile.IsEnabled = false;
            Control_Button_NextFile.IsEnabled = false;
            Control_Button_Open.IsEnabled = false;
            Control_Button_Save.IsEnabled = false;
            Control_LogListControl_LogListView.IsEnabled = false;
            Control_SearchControl_Search.IsEnabled = false;
            Control_FilterControl_Filter.IsEnabled = false;
            try
            {
                // Only log data downloads show a progress bar; a file list download shows just a
                // message.
                if (isLogDataDownloading)
                {
                    Control_DownloadProcess_Progress.Control_ProgressBar_DownloadProgress.Visibility = Visibility.Visible;
                    Control_DownloadProcess_Progress.Control_Label_Message.Content = 
                        this.FindResource("Other_LogDataDownloading").ToString();
                }
                else
                {
                    Control_DownloadProcess_Progress.Control_ProgressBar_DownloadProgress.Visibility = Visibility.Collapsed;
                    Control_DownloadProcess_Progress.Control_Label_Message.Content = 
                        this.FindResource("Other_LogFileDownloading").ToString();
                }
                // FindResource throws when a resource key is missing. The catch then leaves the
                // message unchanged and skips focusing Cancel.
                Control_DownloadProcess_Progress.Control_Button_Cancel.Focus();            
            }
            catch { }           
        }

        /// <summary>
        /// Called when Log File list downloading is completed.
        /// </summary>
        /// <param name="fileList">Log File list. If isCancled is true, fileList is null.</param>
        /// <param name="isCanceled">true:
        ///                          1.Downloading Log File list is cancled. 
        ///                          2.For ListType value is MODIFY, only ErrorTypeValue is 100.
        ///          false:Log File list is downloaded.
        /// </param>
        private void LogFileListDownloadComp(FileProperty[] fileList, bool isCancelled)
        {
            // Files kept for the current source. On the empty-list path it stays empty, so the
            // list view is cleared.
            List<FileProperty> validFileList = new List<FileProperty>();

            // A cancelled list download only unlocks the page; fileList is not read.
            if (isCancelled)
            {
                DownloadingControlHidden();
                return;
            }

            // A null or empty list clears the list view and shows a no-logs warning. After
            // Download or a source toggle the list control stays visible. After other operations,
            // such as startup, Prev, Next or Reload, it is hidden and the page is unlocked.
            if (fileList == null || fileList.Length == 0)
            {
                Control_LogFileListControl_LogFileList.RefreshLogFileListView(validFileList);
                if(Control_LogFileListControl_LogFileList.DownloadOper==LogFileListControl.DownloadOperEnum.DownloadBtn||
                    Control_LogFileListControl_LogFileList.DownloadOper==LogFileListControl.DownloadOperEnum.RAMToggleBtn||
                    Control_LogFileListControl_LogFileList.DownloadOper==LogFileListControl.DownloadOperEnum.SDToggleBtn)
                {
                    //The download button clicked event
                    Control_LogFileListControl_LogFileList.Visibility = Visibility.Visible;
                    ShowErrorMessage(LogMessageBox.MessageCode.Warning_LVNotExistLogs);
                }
                else
                {
                    Control_LogFileListControl_LogFileList.Visibility = Visibility.Collapsed;
                    ShowErrorMessage(LogMessageBox.MessageCode.Warning_LVNotExistLogs);
                    DownloadingControlHidden();
                }
                return;
            }

            // Set true by any non-directory entry, whatever its name; ProcessByOper uses it to
            // choose between the FileNotFound and MessagesNotFound warnings.
            bool isInvalidFileExist = false;

            // Directories are skipped, and only names beginning with "messages" (RAM) or "MSG"
            // (SD) are kept. For example, RAM entries "messages", "messages.old" and "syslog" plus
            // one folder give a valid list of the first two, with isInvalidFileExist true.
            if (Control_LogFileListControl_LogFileList.IsRAMSelected)
            {
                for (int i = 0; i < fileList.Length; i++)
                {
                    if (fileList[i].IsDirectory == false)
                    {
                        if (fileList[i].FileName.StartsWith("messages"))
                        {
                            validFileList.Add(fileList[i]);
                        }
                        isInvalidFileExist = true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < fileList.Length; i++)
                {
                    if (fileList[i].IsDirectory == false)
                    {
                        if (fileList[i].FileName.StartsWith("MSG"))
                        {
                            validFileList.Add(fileList[i]);
                        }
                        isInvalidFileExist = true;
                    }
                }
            }
            ProcessByOper(isInvalidFileExist, validFileList);
        }

        /// <summary>
        /// Acts on the filtered list according to DownloadOper, the operation that started the list
        /// download. Init opens the current file, Previous/Next step to a neighbour, Reload fetches
        /// the same file again, and any other operation shows the list for the user to pick from.
        /// Every path that finds nothing to fetch shows a warning and unlocks the page.
        /// </summary>
        private void ProcessByOper(bool isInvalidFileExist,List<FileProperty> validFileList)
        {
            // With no file shown yet, "messages" becomes the name to look for, so the first load
            // opens it.
            if (((App)(Application.Current)).DownloadInfo.DownloadedLogFileName.Length == 0)
            {
                //If doesn't exist log data in GUI, show a "messages" log data.
                ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName = "messages";
            }

            // At startup the current file is fetched from RAM only if it is in the list. The list
            // control is hidden because the log data is shown instead.
            if (Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.Init)
            {
                for (int j = 0; j < validFileList.Count; j++)
                {
                    if (validFileList[j].FileName.CompareTo(
                        ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName) == 0)
                    {
                        ((App)(Application.Current)).DownloadInfo.DownloadFileDataFromRAM(
                            ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName);
                                                
                        Control_LogFileListControl_LogFileList.Visibility = Visibility.Collapsed;
                        return;
                    }
                }

                // The warning is FileNotFound when the list had any plain files and
                // MessagesNotFound when it had none.
                ShowErrorMessage(isInvalidFileExist ?
                            LogMessageBox.MessageCode.Warning_LVFileNotFound : LogMessageBox.MessageCode.Warning_LVMessagesNotFound);
                DownloadingControlHidden();
            }
            else if (Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.PreviousFileBtn ||
                Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.NextFileBtn)
            {
                string fileName = String.Empty;
                int index = -1;
                Control_LogFileListControl_LogFileList.Visibility = Visibility.Collapsed;

                // The shown file must still be in the fresh list to step from it; its position is
                // the anchor for Previous/Next.
                for (int j = 0; j < validFileList.Count; j++)
                {
                    if (validFileList[j].FileName.CompareTo(
                        ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName) == 0)
                    {
                        index = j;
                        break;
                    }
                }
                if (-1 == index)
                {
                    ShowErrorMessage(isInvalidFileExist ?
                            LogMessageBox.MessageCode.Warning_LVFileNotFound : LogMessageBox.MessageCode.Warning_LVMessagesNotFound);
                    DownloadingControlHidden();
                    return;
                }

                // On SD the code steps through the list in the order the list gives. With MSG001,
                // MSG002, MSG003 and MSG002 shown, Previous fetches MSG001 and Next fetches
                // MSG003. Previous on MSG001 or Next on MSG003 gives a warning instead.
                if (LogDataFromEnum.FromCameraSD == Control_LogFileListControl_LogFileList.LogFileFrom)
                {
                    if ((Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.PreviousFileBtn && 0 == index)
                         || (Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.NextFileBtn && (validFileList.Count - 1) == index))
                    {
                        ShowErrorMessage(isInvalidFileExist ? 
                            LogMessageBox.MessageCode.Warning_LVFileNotFound : LogMessageBox.MessageCode.Warning_LVMessagesNotFound);
                        DownloadingControlHidden();
                        return;
                    }
                    if (Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.PreviousFileBtn)
                    {
                        fileName = validFileList[index - 1].FileName;
                    }
                    else if (Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.NextFileBtn)
                    {
                        fileName = validFileList[index + 1].FileName;
                    }
                    ((App)(Application.Current)).DownloadInfo.DownloadFileDataFromSDCard(fileName);
                }
                else if (LogDataFromEnum.FromRAM == Control_LogFileListControl_LogFileList.LogFileFrom)
                {
                    // RAM has only two files to step between: Previous moves from "messages" to
                    // "messages.old", and Next moves back. Any other step, such as Previous on
                    // "messages.old", gives a warning.
                    if (Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.PreviousFileBtn)
                    {
                        if (0 == ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName.CompareTo("messages"))
                        {
                            fileName = "messages.old";
                        }
                        else
                        {
                            //1.Can't download "messages.old". 2.Log Data resourece is CM/SP. So disable PRV button.
                            ShowErrorMessage(LogMessageBox.MessageCode.Warning_LVFileNotFound);
                            DownloadingControlHidden();
                            return;
                        }
                    }
                    else if (Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.NextFileBtn)
                    {
                        if (0 == ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName.CompareTo("messages.old"))
                        {
                            fileName = "messages";
                        }
                        else
                        {
                            //1.Can't download "messages.old". 2.Log Data resourece is CM/SP. So disable NEXT button.
                            ShowErrorMessage(LogMessageBox.MessageCode.Warning_LVFileNotFound);
                            DownloadingControlHidden();
                            return ;
                        }
                    }
                    ((App)(Application.Current)).DownloadInfo.DownloadFileDataFromRAM(fileName);
                }
            }
            else if (Control_LogFileListControl_LogFileList.DownloadOper == LogFileListControl.DownloadOperEnum.ReloadFileBtn)
            {
                // Reload fetches the shown file again from its source, but only after confirming
                // it is still in the fresh list.
                for (int j = 0; j < validFileList.Count; j++)
                {
                    if (validFileList[j].FileName.CompareTo(
                        ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName) == 0)
                    {
                        if (LogDataFromEnum.FromRAM == Control_LogFileListControl_LogFileList.LogFileFrom)
                        {
                            ((App)(Application.Current)).DownloadInfo.DownloadFileDataFromRAM(
                                ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName);
                        }
                        else if (LogDataFromEnum.FromCameraSD == Control_LogFileListControl_LogFileList.LogFileFrom)
                        {
                            ((App)(Application.Current)).DownloadInfo.DownloadFileDataFromSDCard(
                                ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName);
                        }
                        return;
                    }
                }
                ShowErrorMessage(isInvalidFileExist ? 
                    LogMessageBox.MessageCode.Warning_LVFileNotFound : LogMessageBox.MessageCode.Warning_LVMessagesNotFound);
                DownloadingControlHidden();
                return;
            }
            else
            {
                // After Download or a source toggle the list is shown so the user can choose a
                // file. An empty filtered list adds a no-logs warning.
                Control_LogFileListControl_LogFileList.Visibility = Visibility.Visible;
                Control_LogFileListControl_LogFileList.RefreshLogFileListView(validFileList);

                if (0 == validFileList.Count)
                {
                    ShowErrorMessage(LogMessageBox.MessageCode.Warning_LVNotExistLogs);
                }
            }
        }
        /// <summary>
        /// Called when Log Data downloading is completed.
        /// </summary>
        /// <param name="strLogInfo">Log Data.If isCancled is true, fileList is null.</param>
        /// <param name="errCode">MessageCode.Error_Connecting: Created Tcp connection failed</param>
        /// <param name="isCanceled">true:Downloading Log Data is cancled. 
        ///                          false:Log Data Downloading is completed.
        /// </param>
        private void LogDataDownloadComp(string strLogInfo, LogMessageBox.MessageCode errCode, bool isCancelled)
        {
            // A cancel clears any rows already in the log list, so no partial data stays on
            // screen.
            if (isCancelled)
            {
                if (Control_LogListControl_LogListView.Control_ListView_LogListView.Items.Count != 0)
                {
                    Control_LogListControl_LogListView.Control_ListView_LogListView.Items.Clear();
                }
                DownloadingControlHidden();
                return;
            }

            // After a failed camera connection, the file list's source is set back to the source
            // of the data still on screen, so the selection matches what is shown; local data
            // counts as RAM here.
            if (errCode == LogMessageBox.MessageCode.Error_ConnectingCameraFailed)
            {
                ShowErrorMessage(errCode);
                DownloadingControlHidden();
                Control_LogFileListControl_LogFileList.LogFileFrom = Control_LogListControl_LogListView.LogDataFrom;
                if(LogDataFromEnum.FromRAM==Control_LogListControl_LogListView.LogDataFrom||
                   LogDataFromEnum.FromLocal==Control_LogListControl_LogListView.LogDataFrom)
                {
                    Control_LogFileListControl_LogFileList.IsRAMSelected=true;
                }
                else
                {
                    Control_LogFileListControl_LogFileList.IsRAMSelected=false;
                }
                return;
            }
            // From here the result belongs to the file list's current source, so the log list
            // takes that source even when the file was not found.
            Control_LogListControl_LogListView.SetDataFrom(Control_LogFileListControl_LogFileList.LogFileFrom);
            if (errCode == LogMessageBox.MessageCode.Warning_LVFileNotFound)
            {
                ShowErrorMessage(errCode);
                DownloadingControlHidden();
                return;
            }

            // Parses the text into rows, redraws the view, then clears the three header flags.
            Control_LogListControl_LogListView.TurnLogDataStringToList(strLogInfo);
            Control_LogListControl_LogListView.RefreshLogDataListView();
            Control_LogListControl_LogListView.IsCodeHeaderFlag = false;
            Control_LogListControl_LogListView.IsDateAndTimeHeaderFlag = false;
            Control_LogListControl_LogListView.IsMessageHeaderFlag = false;
            
            // Empty data shows the format warning when that code was passed in, and otherwise a
            // no-logs warning. Each path through this method unlocks the page before it returns.
            if (0 == strLogInfo.Length)
            {
                if (errCode == LogMessageBox.MessageCode.Warning_LVFileFormatInvalid)
                    ShowErrorMessage(errCode);
                else
                    ShowErrorMessage(LogMessageBox.MessageCode.Warning_LVNotExistLogs);
            }
            DownloadingControlHidden();
        }

        /// <summary>
        /// Reads a local file through FileInfoManagement. Fully valid content and content flagged
        /// with an invalid format are both shown, the latter followed by its warning. Any other
        /// result shows only the message and leaves the current view as it was.
        /// </summary>
        private void ReadFileDataFromLocalFile(string fileName)
        {
            LogMessageBox.MessageCode msgCode = LogMessageBox.MessageCode.None;
            string fileContent = String.Empty;
            bool isFullValid = fileInfoMgm.ReadLogFile(fileName, ref fileContent, ref msgCode);

            if (isFullValid || msgCode == LogMessageBox.MessageCode.Warning_LVFileFormatInvalid)
            {
				//Because the LogFilde is loaded from local, the pre/next button can not be enable.
				Control_Button_PreFile.IsEnabled = false;
                Control_Button_NextFile.IsEnabled = false;
                Control_LogListControl_LogListView.ShowingLogFileName = fileName;
                Control_LogListControl_LogListView.SetDataFrom(LogDataFromEnum.FromLocal);
                Control_LogListControl_LogListView.TurnLogDataStringToList(fileContent);
                Control_LogListControl_LogListView.RefreshLogDataListView();
                Control_LogListControl_LogListView.IsCodeHeaderFlag = false;
                Control_LogListControl_LogListView.IsDateAndTimeHeaderFlag = false;
                Control_LogListControl_LogListView.IsMessageHeaderFlag = false;
                if (LogMessageBox.MessageCode.Warning_LVFileFormatInvalid == msgCode)
                {
                    ShowErrorMessage(msgCode);
                }
            }
            else
            {
                ShowErrorMessage(msgCode);
            }
        }
        
        /// <summary>
        /// Stores the code in the timer's Tag and starts the timer before showing the message box
        /// through the App's MsgBoxEx.
        /// </summary>
        private void ShowErrorMessage(LogMessageBox.MessageCode msgCode)
        {
            ShowErrorMessageTimer.Tag = msgCode;
            ShowErrorMessageTimer.Start();
            LogMessageBox.ShowMessage(((App)(Application.Current)).MsgBoxEx, msgCode);
        
        }

        /// <summary>
        /// Stops the timer first so the tick runs once per ShowErrorMessage, then asks the page and
        /// each child control to redraw.
        /// </summary>
        private void ShowErrorMessageTimerEvent(object sender, EventArgs e)
        {
            ShowErrorMessageTimer.Stop();
            this.InvalidateVisual();
            Control_DownloadProcess_Progress.InvalidateVisual();
            Control_Grid_PageDisable.InvalidateVisual();
            Control_LogFileListControl_LogFileList.InvalidateVisual();
            Control_LogListControl_LogListView.InvalidateVisual();
            Control_FilterControl_Filter.InvalidateVisual();
            Control_SearchControl_Search.InvalidateVisual();
        }

        /// <summary>
        /// Maps a download exception to a message code and calls App.ShowMessageAndShutdown, so
        /// every network exception ends the application. Exceptions that are not a WebException
        /// keep Error_Connection.
        /// </summary>
        private void NetworkExcept(Exception exception)
        {
            LogMessageBox.MessageCode msgCode = LogMessageBox.MessageCode.Error_Connection;
            if (exception is WebException)
            {

                // HTTP 401 and 407 map to the authentication warning and 403 to the privilege
                // warning; other statuses keep Error_Connection.
                if (((WebException)exception).Response is HttpWebResponse)
                {
                    HttpStatusCode code = ((HttpWebResponse)((WebException)exception).Response).StatusCode;
                    switch (code)
                    {
                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.ProxyAuthenticationRequired:
                            msgCode = LogMessageBox.MessageCode.Warning_CameraAuthentication;
                            break;
                        case HttpStatusCode.Forbidden:
                            msgCode = LogMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;
                        default:
                            break;
                    }
                }
                // This check comes after the HTTP status, so a timeout replaces any code set above
                // it.
                switch (((WebException)exception).Status)
                {
                    case WebExceptionStatus.Timeout:
                        msgCode = LogMessageBox.MessageCode.Warning_UrgedRestart;
                        break;
                    default:
                        break;
                }
            }
            ((App)(Application.Current)).ShowMessageAndShutdown(msgCode);            
        }

        /// <summary>
        /// Hide the progress bar and shadow.when downloadig ends which due to something wrong or cancled.
        /// </summary>
        private void DownloadingControlHidden()
        {
            // Undoes DownloadingGUIStatus. Prev/Next are not simply enabled; they follow the
            // source of the shown data.
            Control_DownloadProcess_Progress.Visibility = Visibility.Collapsed;
            Control_Grid_PageDisable.Visibility = Visibility.Collapsed;
            Control_Button_Download.IsEnabled = true;
            Control_Button_Reload.IsEnabled = true;
            Control_Button_Open.IsEnabled = true;
            Control_Button_Save.IsEnabled = true;
            Control_LogListControl_LogListView.IsEnabled = true;
            Control_SearchControl_Search.IsEnabled = true;
            Control_FilterControl_Filter.IsEnabled = true;

            // SD enables both, and ProcessByOper checks the list ends. RAM enables them for
            // "messages", for "messages.old" or when no file has been named, and disables them for
            // any other name. Local data and any other source disable both.
            if (LogDataFromEnum.FromCameraSD == Control_LogListControl_LogListView.LogDataFrom)
            {
                Control_Button_PreFile.IsEnabled = true;
                Control_Button_NextFile.IsEnabled = true;
            }
            else if (LogDataFromEnum.FromRAM == Control_LogListControl_LogListView.LogDataFrom)
            {
                string strLogFileName = ((App)(Application.Current)).DownloadInfo.DownloadedLogFileName;
                if (strLogFileName.Length != 0)
                {
                    if (0 == strLogFileName.CompareTo("messages.old") || 0 == strLogFileName.CompareTo("messages"))
                    {
                        Control_Button_PreFile.IsEnabled = true;
                        Control_Button_NextFile.IsEnabled = true;
                    }
                    else
                    {
                        Control_Button_PreFile.IsEnabled = false;
                        Control_Button_NextFile.IsEnabled = false;
                    }
                }
                else
                {
                    Control_Button_PreFile.IsEnabled = true;
                    Control_Button_NextFile.IsEnabled = true;
                }
            }
            else
            {
                Control_Button_PreFile.IsEnabled = false;
                Control_Button_NextFile.IsEnabled = false;
            }
        }

        #region Button Click Event

        /// <summary>
        /// DownloadOper must be set before the list request, because the completion handlers branch
        /// on it. Local data lists RAM files here.
        /// </summary>
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            Control_LogFileListControl_LogFileList.DownloadOper = LogFileListControl.DownloadOperEnum.DownloadBtn;
            if (LogDataFromEnum.FromRAM == Control_LogFileListControl_LogFileList.LogFileFrom 
                || LogDataFromEnum.FromLocal == Control_LogFileListControl_LogFileList.LogFileFrom)
            {
                ((App)(Application.Current)).DownloadInfo.DownloadFileListFromRAM();
            }
            else if (LogDataFromEnum.FromCameraSD == Control_LogFileListControl_LogFileList.LogFileFrom)
            {
                ((App)(Application.Current)).DownloadInfo.DownloadFileListFromSDCard();
            }
        }

        /// <summary>
        /// Local data is read again from logFileName on disk. Camera data goes through a fresh file
        /// list, so ProcessByOper can confirm the file still exists before fetching it.
        /// </summary>
        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            if (LogDataFromEnum.FromLocal == Control_LogListControl_LogListView.LogDataFrom)
            {
                ReadFileDataFromLocalFile(logFileName);
            }
            else
            {
                Control_LogFileListControl_LogFileList.DownloadOper = LogFileListControl.DownloadOperEnum.ReloadFileBtn;
                if (LogDataFromEnum.FromRAM == Control_LogFileListControl_LogFileList.LogFileFrom)
                {
                    ((App)(Application.Current)).DownloadInfo.DownloadFileListFromRAM();
                }
                else if (LogDataFromEnum.FromCameraSD == Control_LogFileListControl_LogFileList.LogFileFrom)
                {
                    ((App)(Application.Current)).DownloadInfo.DownloadFileListFromSDCard();
                }
            }
        }

        /// <summary>
        /// ShowDialog returns a nullable bool whose Value is true when the user confirms. The
        /// chosen path is kept in logFileName for Reload.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e) 
        {
            OpenFileDialog ofd = new OpenFileDialog();
            try
            {
                // A missing filter resource is ignored and the dialog opens without a filter.
                ofd.Filter = this.FindResource("String_FileOpenAndSaveDialog_Filter").ToString();
            }
            catch { }           
            if (ofd.ShowDialog().Value)
            {
                logFileName = ofd.FileName;
                ReadFileDataFromLocalFile(logFileName);
            }
        }
        
        /// <summary>
        /// Previous and Next only set DownloadOper and request a file list; ProcessByOper picks the
        /// neighbouring file once the list arrives. A local source starts no request.
        /// </summary>
        private void PreviousFile_Click(object sender, RoutedEventArgs e)
        {
            Control_LogFileListControl_LogFileList.DownloadOper = LogFileListControl.DownloadOperEnum.PreviousFileBtn;
            if (LogDataFromEnum.FromRAM == Control_LogFileListControl_LogFileList.LogFileFrom)
            {
                ((App)(Application.Current)).DownloadInfo.DownloadFileListFromRAM();
            }
            else if (LogDataFromEnum.FromCameraSD == Control_LogFileListControl_LogFileList.LogFileFrom)
            {
                ((App)(Application.Current)).DownloadInfo.DownloadFileListFromSDCard();
            }
        }

        private void NextFile_Click(object sender, RoutedEventArgs e)
        {
            Control_LogFileListControl_LogFileList.DownloadOper = LogFileListControl.DownloadOperEnum.NextFileBtn;
            if (LogDataFromEnum.FromRAM == Control_LogFileListControl_LogFileList.LogFileFrom)
            {
                ((App)(Application.Current)).DownloadInfo.DownloadFileListFromRAM();
            }
            else if (LogDataFromEnum.FromCameraSD == Control_LogFileListControl_LogFileList.LogFileFrom)
            {
                ((App)(Application.Current)).DownloadInfo.DownloadFileListFromSDCard();
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e) 
        {

            // With no rows there is nothing to save, so a warning is shown. When
            // TurnListToStrForSave returns false, the method returns without a message.
            if (Control_LogListControl_LogListView.Control_ListView_LogListView.Items.Count == 0)
            {
                ShowErrorMessage(LogMessageBox.MessageCode.Warning_LVNotExistLogs);
                return;
            }
            string strForSave = String.Empty;
            if (!Control_LogListControl_LogListView.TurnListToStrForSave(ref strForSave))
            {
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            try
            {
                sfd.Filter = this.FindResource("String_FileOpenAndSaveDialog_Filter").ToString();
            }
            catch { }
            
            if(!(bool)sfd.ShowDialog().Value)
            {
                return;
            }
            string saveFileName = sfd.FileName;

            // A path under a system folder is refused with the save-failed message before any file
            // is opened.
            if (!IsValidFolder(saveFileName))
            {
                ShowErrorMessage(LogMessageBox.MessageCode.Error_LVSaveFileFailed);
                return;
            }

            // Encoding.UTF8.GetBytes adds no byte order mark, and FileMode.Create replaces an
            // existing file.
            byte[] strArr = Encoding.UTF8.GetBytes(strForSave);
            
            System.IO.FileStream saveFile = null;
            try
            {
                saveFile = new System.IO.FileStream(saveFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                saveFile.Write(strArr, 0, strArr.Length);
                saveFile.Close();
            }
            catch
            {
                // If the stream had been opened, it is closed, or emptied when closing fails, and
                // the file is deleted so no partial file remains. If opening itself failed,
                // nothing is deleted. The save-failed message is shown in either case.
                if (saveFile != null)
                {
                    //Delete or clear the saveFile with zero length if write stream has been opened and writted the exception content
                    try
                    {
                        saveFile.Close();
                        saveFile = null;
                    }
                    catch
                    {
                        try
                        {
                            saveFile.SetLength(0);
                            saveFile.Close();
                        }
                        catch
                        {
                        }
                        saveFile = null;
                    }
                    
                    if (System.IO.File.Exists(saveFileName))
                    {
                        System.IO.File.Delete(saveFileName);
                    }
                }
                ShowErrorMessage(LogMessageBox.MessageCode.Error_LVSaveFileFailed);
            }
        }
        #endregion Click Event

        /// <summary>
        /// Returns false when saveFileName lies inside Program Files, Windows or common application
        /// data, and also inside the related folders checked below. Returns true otherwise.
        /// </summary>
        private bool IsValidFolder(string saveFileName)
        {
            // The trailing 0 ends the loop. A folder whose path cannot be obtained is skipped.
            int[] nFolderArr = {CSIDL_PROGRAM_FILES, CSIDL_WINDOWS, CSIDL_COMMON_APPDATA, 0};
            StringBuilder path = new StringBuilder(MAX_PATH);
            int i = 0;

            while (nFolderArr[i] != 0)
            {
                if (SHGetFolderPath(IntPtr.Zero, nFolderArr[i], IntPtr.Zero, 0, path) != S_OK)
                {
                    i++;
                    continue;
                }
                
                // The prefix match includes the backslash, so a sibling folder does not match.
                // With path "C:\Windows" (10 characters), the first 11 characters of the name are
                // compared with "C:\Windows\"; "C:\WindowsLogs\a.txt" gives "C:\WindowsL" and
                // passes.
                if (0 == String.Compare(saveFileName, 0, path.ToString() + "\\", 0, path.Length + 1))
                {
                    return false;
                }
                
                //Shall check C:\Program Files (x86)
                if (CSIDL_PROGRAM_FILES == nFolderArr[i] && 
                    path.Length >= X86_LEN &&
                    0 == String.Compare(path.ToString().Substring(path.Length - X86_LEN, X86_LEN), STR_X86))
                {
                    // When the Program Files path ends in " (x86)", the folder without that suffix
                    // is refused too, so "C:\Program Files (x86)" also blocks "C:\Program Files\".
                    string parentFolder = path.ToString().Substring(0, path.Length - X86_LEN);
                    if (0 == String.Compare(saveFileName, 0, parentFolder + "\\", 0, parentFolder.Length + 1))
                    {
                        return false;
                    }
                    
                }
                
                //Shall check C:\ProgramData
                if (CSIDL_COMMON_APPDATA == nFolderArr[i])
                {
                    // When common application data ends in "ProgramData", as in "C:\ProgramData",
                    // the drive root "C:\" is joined with STR_APP_DATA and that older folder is
                    // refused as well.
                    string checkFolder = path.ToString();
                    if (0 == String.Compare(path.ToString().Substring(path.Length - PROGRAM_DATA_LEN, PROGRAM_DATA_LEN), STR_PROGRAM_DATA))
                    {
                        string driver = checkFolder.Substring(0, DRIVE_LEN);
                        checkFolder = driver + STR_APP_DATA;
                        if (0 == String.Compare(saveFileName, 0, checkFolder + "\\", 0, checkFolder.Length + 1))
                        {
                            return false;
                        }
                    }
                }
                i++;
            }            
            return true;
        }

        /// <summary>
        /// SHGetFolderPath from shfolder.dll writes the path of the folder for a CSIDL value into
        /// lpszPath and returns an HRESULT. The StringBuilder is created with MAX_PATH capacity for
        /// it.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);
    }
}
