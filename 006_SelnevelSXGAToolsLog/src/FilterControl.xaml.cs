/*
 * Lets the user build a log filter and hands it to whoever subscribes to FilterRunEvent when OK is
 * pressed. GetFilterValue copies the radio buttons, checkboxes, code text box and date spin
 * controls into the single FilterInfo this control owns. That same instance is passed on every
 * run, so subscribers see later edits to it. The click handlers only switch which inputs are
 * enabled and which icon templates are shown; nothing is read from them until OK is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Selnevel.SXGATools.Log
{
    /// <summary>
    /// Interaction logic for FilterControl.xaml
    /// </summary>
    public partial class FilterControl : UserControl
    {
        /// <summary>
        /// Receives the control's own FilterInfo instance, not a copy.
        /// </summary>
        public delegate void FilterRunEventHandler( FilterInfo filterInfo );
        public event FilterRunEventHandler FilterRunEvent;

        /// <summary>
        /// Created once in the constructor and overwritten field by field on each OK click. Fields
        /// the chosen mode does not touch keep whatever they held from an earlier run.
        /// </summary>
        private FilterInfo filterInfo;

        #region Constructor
        public FilterControl()
        {
            InitializeComponent();

            this.filterInfo = new FilterInfo();
        }
        #endregion


        #region Event handler
        private void BT_Ok_Click( object sender, RoutedEventArgs e )
        {
            // GetFilterValue has already written all fields before it returns false. The warning
            // only stops the event; it does not undo those changes.
            if ( !GetFilterValue() )
            {
                LogMessageBox.ShowMessage ( ( ( App ) Application.Current ).MsgBoxEx , LogMessageBox.MessageCode.Warning_LVTooEarlierDate );
                return;
            }

            // With no subscribers, pressing OK only updates filterInfo.
            if ( this.FilterRunEvent != null )
            {
                this.FilterRunEvent( this.filterInfo );
            }
        }

        private bool GetFilterValue()
        {
            // Both start at Undefine and each checked box is ORed in. If no box is checked,
            // Undefine is what gets stored.
            FilterInfo.LogLevelEnum logLevel = FilterInfo.LogLevelEnum.Undefine;
            FilterInfo.LogModuleEnum logModule = FilterInfo.LogModuleEnum.Undefine;

            // The (bool) casts throw if IsChecked is null, so these inputs must not be left in an
            // indeterminate state.
            if ( ( bool ) this.Control_RadioButton_NoType.IsChecked )
            {
                this.filterInfo.LogType = FilterInfo.LogTypeEnum.TypeFilterNone;
            }
            else if ( ( bool ) this.Control_RadioButton_Type.IsChecked )
            {
                this.filterInfo.LogType = FilterInfo.LogTypeEnum.TypeFilterType;

                if ( ( bool ) this.Control_CheckBox_Error.IsChecked )
                    logLevel |= FilterInfo.LogLevelEnum.Error;
                if ( ( bool ) this.Control_CheckBox_Warning.IsChecked )
                    logLevel |= FilterInfo.LogLevelEnum.Warning;
                if ( ( bool ) this.Control_ChechBox_Information.IsChecked )
                    logLevel |= FilterInfo.LogLevelEnum.Information;
                this.filterInfo.LogLevel = logLevel;

                if ( ( bool ) this.Control_CheckBox_Application.IsChecked )
                    logModule |= FilterInfo.LogModuleEnum.Application;
                if ( ( bool ) this.Control_CheckBox_HttpServer.IsChecked )
                    logModule |= FilterInfo.LogModuleEnum.HttpServer;
                if ( ( bool ) this.Control_CheckBox_System.IsChecked )
                    logModule |= FilterInfo.LogModuleEnum.System;
                this.filterInfo.LogModule = logModule;
            }
            else
            {
                this.filterInfo.LogType = FilterInfo.LogTypeEnum.TypeFilterCode;
                this.filterInfo.LogCode = this.Control_TextBox_LogCode.Text;
            }

            if ( ( bool ) this.Control_CheckBox_StartDateAndTime.IsChecked )
            {
                this.filterInfo.HaveStartDateAndTime = true;
                this.filterInfo.StartDateAndTime = this.Control_DateTimeEditSpinControl_StartDateAndTime.Text;
            }
            else
                this.filterInfo.HaveStartDateAndTime = false;

            if ( ( bool ) this.Control_CheckBox_EndDateAndTime.IsChecked )
            {
                this.filterInfo.HaveEndDateAndTime = true;
                this.filterInfo.EndDateAndTime = this.Control_DateTimeEditSpinControl_EndDateAndTime.Text;
            }
            else
                this.filterInfo.HaveEndDateAndTime = false;

            if ( ( bool ) this.Control_CheckBox_StartDateAndTime.IsChecked )
            {
                if ( ( bool ) this.Control_CheckBox_EndDateAndTime.IsChecked )
                {
                    // The two values are compared as text with culture-sensitive CompareTo, not
                    // parsed as dates. The order therefore depends on the spin control's text
                    // layout. Returns false only when both bounds are enabled and start sorts
                    // after end; equal values pass.
                    if ( this.Control_DateTimeEditSpinControl_StartDateAndTime.Text.CompareTo( this.Control_DateTimeEditSpinControl_EndDateAndTime.Text ) > 0 )
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Keeps the start spin control usable only while its checkbox is ticked, mirroring what
        /// GetFilterValue will read.
        /// </summary>
        private void StartDateAndTime_Clicked( object sender, RoutedEventArgs e )
        {
            if ( ( bool ) this.Control_CheckBox_StartDateAndTime.IsChecked )
                this.Control_DateTimeEditSpinControl_StartDateAndTime.IsEnabled = true;
            else
                this.Control_DateTimeEditSpinControl_StartDateAndTime.IsEnabled = false;
        }

        private void EndDateAndTime_Clicked( object sender, RoutedEventArgs e )
        {
            if ( ( bool ) this.Control_CheckBox_EndDateAndTime.IsChecked )
                this.Control_DateTimeEditSpinControl_EndDateAndTime.IsEnabled = true;
            else
                this.Control_DateTimeEditSpinControl_EndDateAndTime.IsEnabled = false;
        }

        /// <summary>
        /// Shared by all three filter-mode radios. Level and module checkboxes are enabled only in
        /// Type mode, and the code box only in SetCode mode.
        /// </summary>
        private void RB_Clicked( object sender, RoutedEventArgs e )
        {
            if ( ( bool ) this.Control_RadioButton_NoType.IsChecked || ( bool ) this.Control_RadioButton_SetCode.IsChecked )
            {
                // FindResource throws when a key is missing. Swallowing that leaves the old icons
                // in place but still lets the enable flags below be updated.
                try
                {
                    this.Control_ContentControl_ErrorIcon.ContentTemplate = ( System.Windows.DataTemplate ) this.FindResource( "Icon_LogErrorMiniDisable" );
                    this.Control_ContentControl_WarningIcon.ContentTemplate = ( System.Windows.DataTemplate ) this.FindResource( "Icon_LogWarningMiniDisable" );
                    this.Control_ContentControl_InformationIcon.ContentTemplate = ( System.Windows.DataTemplate ) this.FindResource( "Icon_LogInfoMiniDisable" );
                }
                catch
                {
                    // Do nothing.
                }

                this.Control_Grid_Types.IsEnabled = false;

                if ( ( bool ) this.Control_RadioButton_SetCode.IsChecked )
                    this.Control_TextBox_LogCode.IsEnabled = true;
                else
                    this.Control_TextBox_LogCode.IsEnabled = false;
            }
            else
            {
                try
                {
                    this.Control_ContentControl_ErrorIcon.ContentTemplate = ( System.Windows.DataTemplate ) this.FindResource( "Icon_LogErrorMini" );
                    this.Control_ContentControl_WarningIcon.ContentTemplate = ( System.Windows.DataTemplate ) this.FindResource( "Icon_LogWarningMini" );
                    this.Control_ContentControl_InformationIcon.ContentTemplate = ( System.Windows.DataTemplate ) this.FindResource( "Icon_LogInfoMini" );
                }
                catch
                {
                    // Do nothing.
                }

                this.Control_Grid_Types.IsEnabled = true;
                this.Control_TextBox_LogCode.IsEnabled = false;
            }

        }
        #endregion
    }
}
