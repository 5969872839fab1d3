using System.Windows;
using System.Windows.Controls;

namespace Selnevel.SXGATools.Log {
    /// <summary>
    /// A common logic of searching
    /// </summary>
    public partial class SearchControl : UserControl {

        /// <summary>
        /// Raised by Search, Up and Down. The first argument is true for Search and Down and false
        /// for Up. The Up and Down buttons are enabled only when a handler returns true.
        /// </summary>
        public event SearchRunEventHandler SearchRunEvent;
        /// <summary>
        /// Raised when the search text becomes empty, so the host can clear its current matches.
        /// </summary>
        public event NoSelectedItemsInListViewHandler NoSelectedItemsInListViewEvent;

        /// <summary>
        /// Settings of Searching
        /// </summary>
        public SearchInfo SearchInfo { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SearchControl() {
            this.InitializeComponent();
            // Created after InitializeComponent, but the text box events only fire on user input,
            // so SearchInfo is set before any handler reads it.
            this.SearchInfo = new SearchInfo();
        }

        /// <summary>
        /// Search executing
        /// </summary>
        /// <param name="sender">The sender of this function</param>
        /// <param name="e">Event Arguments</param>
        private void Search_Click(object sender, RoutedEventArgs e) {
            // The settings are read again on every click, so a Match case change made since the
            // last search is picked up here.
            this.GetSearchInfo();
            //ToUp and ToDown buttons are enabled if there are search-results.
            if (this.SearchRunEvent != null && this.SearchRunEvent(true, this.SearchInfo)) {
                Control_Button_ToDown.IsEnabled = true;
                Control_Button_ToUp.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reserve SeachInfo object which is to keep searching info.
        /// </summary>
        private void GetSearchInfo() {
            this.SearchInfo.SearchStr = this.Control_Textbox_SearchStr.Text;
            // IsChecked is a nullable bool. The cast holds only because the box is not
            // three-state; an indeterminate box would throw here.
            this.SearchInfo.MatchCase = (bool)this.Control_CheckBox_MatchCase.IsChecked;
        }

        /// <summary>
        /// Change method when inputting a text chenged.
        /// </summary>
        /// <param name="sender">The sender of this method</param>
        /// <param name="e">Event Arguments</param>
        private void InputText_Change(object sender, TextChangedEventArgs e) {
            //Clear function is called when the length of the input character strings changed to "0"
            if (this.Control_Textbox_SearchStr.Text.Length == 0) {
                // With no text, searching is not allowed, and the host is told to drop its
                // results.
                this.Control_Button_Search.IsEnabled = false;
                if (NoSelectedItemsInListViewEvent != null) {
                    this.NoSelectedItemsInListViewEvent();
                }
            } else {
                this.Control_Button_Search.IsEnabled = true;
                // Only SearchStr is stored here. MatchCase is left as it was until the next click
                // reads it.
                this.SearchInfo.SearchStr = this.Control_Textbox_SearchStr.Text;
            }
            // Any edit makes earlier results stale, so Up and Down wait for a fresh successful
            // search.
            Control_Button_ToUp.IsEnabled = false;
            Control_Button_ToDown.IsEnabled = false;
        }

        /// <summary>
        /// Do this function when the "Match case" checkbox is clicked
        /// </summary>
        /// <param name="sender">The sender of this method</param>
        /// <param name="e">Event Arguments</param>
        private void MatchCase_Click(object sender, RoutedEventArgs e) {
            //ToUp and ToDown buttons are disabled once you set matchcase.
            Control_Button_ToDown.IsEnabled = false;
            Control_Button_ToUp.IsEnabled = false;
        }

        /// <summary>
        /// Execute searching up to the top
        /// </summary>
        /// <param name="sender">The sender of this method</param>
        /// <param name="e">Event Arguments</param>
        private void ToUp_Click(object sender, RoutedEventArgs e) {
            this.GetSearchInfo();
            if (this.SearchRunEvent != null && this.SearchRunEvent(false, this.SearchInfo)) {
                Control_Button_ToDown.IsEnabled = true;
                Control_Button_ToUp.IsEnabled = true;
            }
        }

        /// <summary>
        /// Execute searching down to the bottom
        /// </summary>
        /// <param name="sender">The sender of this method</param>
        /// <param name="e">Event Arguments</param>
        private void ToDown_Click(object sender, RoutedEventArgs e) {
            this.GetSearchInfo();
            if (this.SearchRunEvent != null && this.SearchRunEvent(true, this.SearchInfo)) {
                Control_Button_ToDown.IsEnabled = true;
                Control_Button_ToUp.IsEnabled = true;
            }
        }

        /// <summary>
        /// "ToUp" and "ToDown" buttons need to be disabled when 
        /// TraceMessage has been modified.
        /// </summary>
        public void UpAndDownDisabled() {
            // The host calls this when the shown entries change, because the old match positions
            // no longer apply.
            Control_Button_ToDown.IsEnabled = false;
            Control_Button_ToUp.IsEnabled = false;
        }

        /// <summary>
        /// The delegate function that runs a search and tells whether something was found.
        /// </summary>
        public delegate bool SearchRunEventHandler(bool IsUpToDown, SearchInfo searchInfo);

        /// <summary>
        /// The delegate function when the ListView has no data.
        /// </summary>
        public delegate void NoSelectedItemsInListViewHandler();
    }
}
