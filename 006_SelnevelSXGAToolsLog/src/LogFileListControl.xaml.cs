/*
 * Shows the list of log files available on the camera and lets the user pick one to download, from
 * either RAM or SD card. Switching the RAM/SD radio asks App.DownloadInfo for the other source's
 * file list and hides this control. RefreshLogFileListView is the entry point that fills the list
 * and selects the first file. IsRAMSelected is the shared state: it decides which radio is checked
 * when the control becomes visible, and it is reset from LogFileFrom on cancel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Selnevel.Common.NetWork.WVData;
using Selnevel.Common;

namespace Selnevel.SXGATools.Log
{
    /// <summary>
    /// Interaction logic for LogFileListControl.xaml
    /// </summary>
    public partial class LogFileListControl : UserControl
    {
        #region Delegates and events declaration
        public delegate void DownloadingControlHidden();
        public event DownloadingControlHidden DownloadingControlHiddenEvent;

        public enum DownloadOperEnum
        {
            None,
            /// <summary>
            /// Alias of None; both have the same underlying value.
            /// </summary>
            Init = None,
            ReloadFileBtn,
            PreviousFileBtn,
            NextFileBtn,
            DownloadBtn,
            RAMToggleBtn,
            SDToggleBtn,
        };

        public delegate void SetDataFrom( LogDataFromEnum eGetFrom );
        #endregion

        #region Variables and constants definition
        /// <summary>
        /// Tracks which source's list is loaded. The toggle handlers compare against it so that
        /// re-clicking the current source does not fetch again.
        /// </summary>
        public bool IsRAMSelected = true;
        /// <summary>
        /// Set when a download starts. Cancel uses it to restore IsRAMSelected.
        /// </summary>
        public LogDataFromEnum LogFileFrom;
        /// <summary>
        /// Written by the toggle handlers even when no fetch happens. It is only assigned here;
        /// nothing in this control reads it.
        /// </summary>
        public DownloadOperEnum DownloadOper = DownloadOperEnum.None;
        #endregion


        #region Constructor
        public LogFileListControl()
        {
            InitializeComponent();
        }
        #endregion


        #region Event handler
        private void Visible_Changed( object sender, DependencyPropertyChangedEventArgs e )
        {
            // Re-syncs the radios with IsRAMSelected each time the control is shown.
            if ( this.Visibility == Visibility.Visible )
            {
                if ( this.IsRAMSelected == true )
                    this.Control_RadioButton_RAM.IsChecked = true;
                else
                    this.Control_RadioButton_SD.IsChecked = true;
            }
        }

        private void LV_LogFileView_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if ( this.Control_ListView_LogFileList.SelectedItems.Count == 0 )
            {
                this.Control_Button_Download.IsEnabled = false;
            }
            else
            {
                this.Control_Button_Download.IsEnabled = true;
            }
        }

        private void Download_Clicked( object sender, RoutedEventArgs e )
        {
            this.Visibility = Visibility.Hidden;

            // SelectedItem is cast without a null check. The Download button is only enabled while
            // a selection exists, which is set by the handler above and by RefreshLogFileListView.
            var fileInfo = ( FileProperty ) this.Control_ListView_LogFileList.SelectedItem;
            var selectedFileName = fileInfo.FileName;

            if ( ( bool ) this.Control_RadioButton_RAM.IsChecked )
            {
                LogFileFrom = LogDataFromEnum.FromCameraRAM;
                ( ( App ) System.Windows.Application.Current ).DownloadInfo.DownloadFileDataFromRAM( selectedFileName );
            }
            else
            {
                LogFileFrom = LogDataFromEnum.FromCameraSD;
                ( ( App ) System.Windows.Application.Current ).DownloadInfo.DownloadFileDataFromSDCard( selectedFileName );
            }
        }

        private void Cancel_Clicked( object sender, RoutedEventArgs e )
        {
            this.Visibility = Visibility.Hidden;
            // True for RAM or local sources, false only for SD. The radio shown next time
            // therefore follows the last downloaded file's source rather than the list just
            // browsed.
            this.IsRAMSelected = ( this.LogFileFrom == LogDataFromEnum.FromCameraRAM || LogDataFromEnum.FromLocal == this.LogFileFrom );

            if ( this.DownloadingControlHiddenEvent != null )
            {
                this.DownloadingControlHiddenEvent();
            }
        }

        private void DownloadFromRAM_Clicked( object sender, RoutedEventArgs e )
        {
            this.DownloadOper = DownloadOperEnum.RAMToggleBtn;

            // Fetches only when actually switching from SD to RAM. A click on the already-selected
            // source does nothing beyond recording DownloadOper.
            if ( !this.IsRAMSelected )
            {
                ( ( App ) System.Windows.Application.Current ).DownloadInfo.DownloadFileListFromRAM();
                this.IsRAMSelected = true;
                this.Visibility = Visibility.Hidden;
            }
        }

        private void DownloadFromSD_Clicked( object sender, RoutedEventArgs e )
        {
            this.DownloadOper = DownloadOperEnum.SDToggleBtn;

            if ( this.IsRAMSelected )
            {
                ( ( App ) System.Windows.Application.Current ).DownloadInfo.DownloadFileListFromSDCard();
                this.IsRAMSelected = false;
                this.Visibility = Visibility.Hidden;
            }
        }

        public void RefreshLogFileListView( List<FileProperty> validFileList )
        {
            // Old entries are always cleared first, so a null or empty list leaves the view blank
            // with Download disabled.
            if ( this.Control_ListView_LogFileList.Items.Count != 0 )
            {
                this.Control_ListView_LogFileList.Items.Clear();
            }

            if ( validFileList == null || validFileList.Count == 0 )
            {
                this.Control_Button_Download.IsEnabled = false;
                return;
            }

            for ( int i = 0 ; i < validFileList.Count ; i++ )
                this.Control_ListView_LogFileList.Items.Add( validFileList[ i ] );

            if ( this.Control_ListView_LogFileList.Items.Count != 0 )
            {
                // Pre-selecting the first file fires SelectionChanged, and the button is also
                // enabled here directly.
                this.Control_ListView_LogFileList.SelectedIndex = 0;
                this.Control_Button_Download.IsEnabled = true;
            }
            else
            {
                this.Control_Button_Download.IsEnabled = false;
            }
        }
        #endregion
    }
}
