/*
 * Runs a camera's recording utility screen. On load it locks the camera's recording memory and
 * starts the ack, then shows the SD card state and the camera's GMT offset, and sets the date
 * filter from the saved registry value or from the last week. List fills the list view with
 * recording ids of one type and range, each with its local path from the index. Download and
 * Delete act on the selected rows of that list, DeleteRange acts on the whole filter, and
 * MainPage_Exit stores the filter that the next load reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Selnevel.Common.Tools;
using Selnevel.RecordedVideoUtility.Data;
using Selnevel.RecordedVideoUtility.Logic;
using Selnevel.RecordedVideoUtility.Logic.Network;

namespace Selnevel.RecordedVideoUtility.UI
{
    /// <summary>
    /// The utility's screen: locks the camera's recording memory, lists the recordings on the SD
    /// card by type and date range, downloads them to the camera's download folder and deletes
    /// them from the camera
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Registry value holding the last filter: type, from, to
        /// </summary>
        private const string REGISTRY_FILTER = "RecUtilityFilter";
        /// <summary>
        /// Invariant culture on both write and read, so the saved dates parse the same under any
        /// locale.
        /// </summary>
        private const string FILTER_DATE_FORMAT = "yyyy-MM-dd";

        public MainPage()
        {
            InitializeComponent();
            TextFormattingModeSetup.SetTextFormattingMode(this);

            Control_ComboBox_RecType.ItemsSource = Enum.GetValues(typeof(BaseMovieData.RecType));
            // Selecting the first type makes sure SelectedRecType's cast has an item from the
            // start.
            Control_ComboBox_RecType.SelectedIndex = 0;
        }

        private App App
        {
            get { return (App)Application.Current; }
        }

        private CameraCommunicator Communicator
        {
            get { return RiUtilityGlobal.Instance.CameraCommunicator; }
        }

        private BaseMovieData.RecType SelectedRecType
        {
            get { return (BaseMovieData.RecType)Control_ComboBox_RecType.SelectedItem; }
        }

        private DateTime StartDate
        {
            // An unset picker means today, and .Date drops the time so the range starts at
            // midnight.
            get { return (Control_DatePicker_From.SelectedDate ?? DateTime.Today).Date; }
        }

        /// <summary>
        /// The range includes the whole "to" day
        /// </summary>
        private DateTime EndDate
        {
            // Midnight of the "to" day plus one day minus one second gives 23:59:59 of that same
            // day, and formatting with FILTER_DATE_FORMAT on exit gives back that day.
            get { return (Control_DatePicker_To.SelectedDate ?? DateTime.Today).Date.AddDays(1).AddSeconds(-1); }
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The recording memory stays locked for this utility while it runs; the ack keeps the
            // lock alive.
            int lockResult = Communicator.Lock();
            // Any status other than 200 ends setup with no ack: 501 is shown as a connection error
            // and every other status as memory already locked.
            if (lockResult != (int)HttpStatusCode.OK)
            {
                App.ShowMessageAndDisabled(lockResult == 501
                    ? SDCardMessageBox.MessageCode.Error_Connection
                    : SDCardMessageBox.MessageCode.Warning_MemoryLocked);
                return;
            }
            App.StartAck();

            SDCardMessageBox.MessageCode sdStatus = Communicator.CheckSdStatus();
            // The resource key is "Other_SdReady" when the card reports no problem, and otherwise
            // the message code's own name; a space fills the format's first placeholder.
            Control_Label_SdStatus.Content = string.Format((string)FindResource(
                sdStatus == SDCardMessageBox.MessageCode.None ? "Other_SdReady" : sdStatus.ToString()), " ");
            SDCardMessageBox.ShowMessage(App.MsgBoxEx, sdStatus);

            // The default range is the last week up to the camera's today.
            double offset = Communicator.GetGMTOffset();
            // 9 shows as "+9", -3.5 as "-3.5" and 0 as "0".
            Control_Label_GMTOffset.Content = offset.ToString("+0.##;-0.##;0");
            // UTC plus the camera's offset, so with +9 at 20:00 UTC the camera's today is already
            // the next day.
            DateTime cameraToday = DateTime.UtcNow.AddHours(offset).Date;
            Control_DatePicker_From.SelectedDate = cameraToday.AddDays(-7);
            Control_DatePicker_To.SelectedDate = cameraToday;

            string[] filter = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_FILTER) as string[];
            BaseMovieData.RecType savedType;
            // The saved filter replaces the defaults only if it holds three strings and the type
            // parses; the two dates must then be in FILTER_DATE_FORMAT.
            if (filter != null && filter.Length == 3 && Enum.TryParse(filter[0], out savedType))
            {
                Control_ComboBox_RecType.SelectedItem = savedType;
                Control_DatePicker_From.SelectedDate = DateTime.ParseExact(filter[1], FILTER_DATE_FORMAT, CultureInfo.InvariantCulture);
                Control_DatePicker_To.SelectedDate = DateTime.ParseExact(filter[2], FILTER_DATE_FORMAT, CultureInfo.InvariantCulture);
            }

            Control_Label_DownloadFolder.Content = RiUtilityGlobal.Instance.HostDownloadFolderPath;
        }

        /// <summary>
        /// Stream recordings are in the recording memory, which the file list does not cover:
        /// they can only be deleted by range.
        /// </summary>
        private void RecType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Control_Button_List.IsEnabled = (SelectedRecType != BaseMovieData.RecType.STRM);
        }

        private void List_Click(object sender, RoutedEventArgs e)
        {
            BaseMovieData.RecType type = SelectedRecType;
            // The file API names a type by the first letter of the recording type (EVNT → E …).
            ExFileType fileType = (ExFileType)Enum.Parse(typeof(ExFileType), type.ToString().Substring(0, 1));

            List<BaseMovieData> movies = new List<BaseMovieData>();
            // The camera returns the ids of that type from StartDate through the end of the "to"
            // day.
            foreach (string id in Communicator.GetExFileList(fileType, StartDate, EndDate))
            {
                movies.Add(new BaseMovieData()
                {
                    Id = id,
                    Type = type,
                    DownloadedFilePath = RiUtilityGlobal.Instance.IndexMng.GetFilePath(id)
                });
            }
            Control_ListView_Recordings.ItemsSource = movies;
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            string folderPath = RiUtilityGlobal.Instance.HostDownloadFolderPath;
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(folderPath);

            foreach (BaseMovieData movie in Control_ListView_Recordings.SelectedItems)
            {
                string filePath = Path.Combine(folderPath, movie.Id);
                // Each file is saved under its id. The first failure stops the loop, and the files
                // before it keep their paths. The result code is read from the communicator after
                // the failed call.
                if (!Communicator.GetFileData(movie.Type, movie.Id, filePath))
                {
                    SDCardMessageBox.ShowMessage(App.MsgBoxEx,
                        Communicator.cameraCommunicationResult == CameraCommunicator.CameraCommunicationResult.FileTypeChange
                        ? SDCardMessageBox.MessageCode.Warning_FileTypeChange
                        : SDCardMessageBox.MessageCode.Error_DownloadFailed);
                    break;
                }
                movie.DownloadedFilePath = filePath;
                // Recording the path in the index lets a later List show the file as downloaded.
                RiUtilityGlobal.Instance.IndexMng.Add(movie.Id, filePath);
            }
            // The rows changed in place, so the view must redraw them.
            Control_ListView_Recordings.Items.Refresh();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            List<BaseMovieData> movies = Control_ListView_Recordings.ItemsSource as List<BaseMovieData>;
            // Nothing happens when no list is loaded, no row is selected or the confirmation is
            // not OK.
            if (movies == null || Control_ListView_Recordings.SelectedItems.Count == 0
                || SDCardMessageBox.ShowMessage(App.MsgBoxEx, SDCardMessageBox.MessageCode.Information_ConfirmDelete) != MessageBoxResult.OK)
            {
                return;
            }

            // The selection is copied first because removing from the source list changes
            // SelectedItems; a recording whose delete fails stays listed.
            foreach (BaseMovieData movie in Control_ListView_Recordings.SelectedItems.Cast<BaseMovieData>().ToList())
            {
                if (Communicator.DeleteMovie(movie.Type, movie.Id))
                {
                    movies.Remove(movie);
                }
            }
            Control_ListView_Recordings.Items.Refresh();
        }

        private void DeleteRange_Click(object sender, RoutedEventArgs e)
        {
            if (SDCardMessageBox.ShowMessage(App.MsgBoxEx, SDCardMessageBox.MessageCode.Information_ConfirmDelete) != MessageBoxResult.OK)
            {
                return;
            }

            // Works for every type, STRM included, and its result is not checked; the list is
            // cleared because its ids may be gone.
            Communicator.DeleteMovie(SelectedRecType, StartDate, EndDate);
            Control_ListView_Recordings.ItemsSource = null;
        }

        /// <summary>
        /// Keeps the filter for the next start
        /// </summary>
        public void MainPage_Exit()
        {
            // Written as a multi-string in the order type, from, to, which is the order
            // MainPage_Loaded reads.
            RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_FILTER, new string[]
                {
                    SelectedRecType.ToString(),
                    StartDate.ToString(FILTER_DATE_FORMAT, CultureInfo.InvariantCulture),
                    EndDate.ToString(FILTER_DATE_FORMAT, CultureInfo.InvariantCulture)
                }, RegistryValueKind.MultiString);
        }
    }
}
