/*
 * Code-behind for a download progress panel. It accumulates progress into a progress bar, resets
 * the bar to zero whenever the bar becomes visible, and raises DownloadCancelledEvent when the
 * cancel button is clicked so the owner can stop the download.
 */
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVData;

namespace Selnevel.SXGATools.Log
{
    /// <summary>
    /// Download Process
    /// </summary>
    public partial class DownloadProcess : UserControl
    {
        #region UserControl Methods
        public DownloadProcess()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Property and Method

        /// <summary>
        /// ダウンロードキャンセル時のイベント
        /// </summary>
        public delegate void DownloadCancelledEventHandler();
                
        /// <summary>
        /// ダウンロードキャンセル時のイベント
        /// </summary>
        public event DownloadCancelledEventHandler DownloadCancelledEvent;

        /// <summary>
        ///     進捗状況をカウントアップします
        /// </summary>
        public void ProgressChanged(int percent)
        {
            // Adds to the current value rather than setting it, so callers pass increments; e.g.
            // 10 then 15 gives 25, and the bar's Maximum caps the total.
            Control_ProgressBar_DownloadProgress.Value += percent;
        }

        #endregion

        #region 処理
        /// <summary>
        /// IsVisiblity が変更された時に呼ばれる処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Visible_Changed(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Checks the bar's own visibility, so the reset happens only on a change to visible.
            if (Control_ProgressBar_DownloadProgress.Visibility == Visibility.Visible)
            {
                Control_ProgressBar_DownloadProgress.Value = 0;
            }
        }

        /// <summary>
        /// Cancel ボタンがクリックされたとき処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BT_DLCancel_Click(object sender, RoutedEventArgs e)
        {
            if (DownloadCancelledEvent != null)
            {
                DownloadCancelledEvent();
            }
        }
        #endregion

    }
}
