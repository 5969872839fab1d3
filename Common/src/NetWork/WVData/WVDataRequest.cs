/*
 * Base for camera file requests. Start wraps a request body in a fresh BackgroundWorker, runs it
 * off the calling thread, and calls Disconnect whenever the body ends. It then picks exactly one
 * outcome: a cancel flag set by Cancel wins over any error, an error goes to Except, and otherwise
 * the subclass callback receives the body's return value. Progress from the body travels through
 * ReportProgress to the virtual OnProgressChanged.
 */
using System;
using System.ComponentModel;

namespace Selnevel.Common.NetWork.WVData
{
    /// <summary>
    /// WV-DATA(カメラ上のファイル)の要求を BackgroundWorker で1つずつ実行する基本クラス
    /// -wvdata-01-/&lt;name&gt;.cgi?... 完了は各クラスの完了イベント、例外は Except、Cancel による終了は Cancelled へ。
    /// </summary>
    public abstract class WVDataRequest : HttpProtocol
    {
        /// <summary>
        /// Written by Cancel on the caller's thread and read in RunWorkerCompleted. It is volatile
        /// so the write is seen across threads.
        /// </summary>
        private volatile bool isCancelled;

        protected WVDataRequest(ConnectionData connectionData)
            : base(connectionData)
        {
        }

        /// <summary>
        /// 要求を開始する。実行中なら false。
        /// </summary>
        protected bool Start(Func<object> work, Action<object> completed)
        {
            // Only one run per instance at a time: a second Start while busy is refused, not
            // queued.
            if ((this.backgroundWorker != null) && this.backgroundWorker.IsBusy)
            {
                return false;
            }
            this.isCancelled = false;
            // A new worker per run keeps the handlers of earlier runs from being attached again
            // and firing twice.
            this.backgroundWorker = new BackgroundWorker();
            // Required because BackgroundWorker.ReportProgress throws InvalidOperationException
            // when progress reporting is off.
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.DoWork += delegate(object sender, DoWorkEventArgs args)
            {
                try
                {
                    args.Result = work();
                }
                finally
                {
                    // Runs whether the body returned or threw, and before RunWorkerCompleted
                    // fires.
                    this.Disconnect();
                }
            };
            this.backgroundWorker.ProgressChanged += delegate(object sender, ProgressChangedEventArgs args)
            {
                this.OnProgressChanged(args.ProgressPercentage);
            };
            this.backgroundWorker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs args)
            {
                // Checked before Error so that the failure Abort causes in the body is reported as
                // Cancelled, not Except. A cancel that arrives after the body has returned also
                // suppresses completion.
                if (this.isCancelled)
                {
                    if (this.Cancelled != null)
                    {
                        this.Cancelled();
                    }
                }
                else if (args.Error != null)
                {
                    if (this.Except != null)
                    {
                        this.Except(args.Error);
                    }
                }
                else
                {
                    completed(args.Result);
                }
            };
            this.backgroundWorker.RunWorkerAsync();
            return true;
        }

        /// <summary>
        /// 実行中の要求を中断する
        /// </summary>
        public void Cancel()
        {
            if ((this.backgroundWorker != null) && this.backgroundWorker.IsBusy)
            {
                // The flag is set before Abort so the completion handler already sees it when the
                // interrupted body fails. When nothing is running, Cancel does nothing.
                this.isCancelled = true;
                this.Abort();
            }
        }

        /// <summary>
        /// 進捗の増分(%)を作業スレッドから知らせる
        /// </summary>
        protected void ReportProgress(int increment)
        {
            this.backgroundWorker.ReportProgress(increment);
        }

        /// <summary>
        /// 進捗の通知(呼び出し元のスレッド)
        /// </summary>
        protected virtual void OnProgressChanged(int increment)
        {
        }
    }
}
