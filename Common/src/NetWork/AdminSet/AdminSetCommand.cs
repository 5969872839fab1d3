/*
 * Sends admin-set requests to the camera one at a time over HTTP. StartAdminSet queues a parameter
 * with its request settings, and a BackgroundWorker builds the query string from it and reads the
 * whole reply as UTF-8 text. The completion handler then dequeues the entry, starts the next
 * queued one, and passes the text or the error to the owning AdminSetManager. Every request from
 * one instance carries the same transaction id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Net;

namespace Selnevel.Common.NetWork.AdminSet
{
    /// <summary>
    /// アドミンSETコマンドの送信処理
    /// GET admin/adminset.cgi?id=取引ID&amp;em=モード&amp;lg=言語[&amp;el=アイテム,...][&amp;アイテム=値...]
    /// 応答は "CommandResult=n", "Return=n", "Reboot=n" と GET/EXIST の "Valアイテム=URLエンコードした値" の行。
    /// 要求は1つずつ順に送り、結果は AdminSetManager.AdminCompleted か例外処理へ渡す。
    /// </summary>
    public class AdminSetCommand : HttpProtocol
    {
        /// <summary>
        /// This is shared by all instances and seeded from the tick count masked to 0–65535. Each
        /// constructor's Interlocked.Increment therefore gets a distinct id, even when instances
        /// are created concurrently.
        /// </summary>
        private static int lastTransactionId = Environment.TickCount & 0xFFFF;

        private readonly AdminSetManager owner;
        private readonly string transactionId;
        /// <summary>
        /// Each entry is {AdminSetParameter, RequestSettings}. The head stays queued while its
        /// request runs and is removed only on completion, so a non-empty queue means a worker is
        /// busy.
        /// </summary>
        private readonly Queue<object[]> queue = new Queue<object[]>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner">結果を受けるマネージャ</param>
        /// <param name="connectionData">接続情報</param>
        public AdminSetCommand(AdminSetManager owner, ConnectionData connectionData)
            : base(connectionData)
        {
            this.owner = owner;
            this.transactionId = System.Threading.Interlocked.Increment(ref lastTransactionId).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// アドミンSETコマンドを開始する(実行中なら順番を待つ)
        /// </summary>
        /// <param name="param">パラメータ</param>
        /// <param name="requestSetting">リクエスト設定</param>
        /// <returns>受け付けたら true</returns>
        public bool StartAdminSet(AdminSetParameter param, RequestSettings requestSetting)
        {
            if (param == null)
            {
                return false;
            }
            lock (this.queue)
            {
                this.queue.Enqueue(new object[] { param, requestSetting });
                // A count of 1 means nothing was running, so the request starts now; otherwise the
                // completion handler starts this entry when its turn comes.
                if (this.queue.Count == 1)
                {
                    this.RunNext();
                }
            }
            return true;
        }

        private void RunNext()
        {
            this.backgroundWorker = new BackgroundWorker();
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.AdminSetWorker);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.AdminSetWorkerCompleted);
            this.backgroundWorker.RunWorkerAsync(this.queue.Peek());
        }

        private void AdminSetWorker(object sender, DoWorkEventArgs args)
        {
            object[] inputArgument = (object[])args.Argument;
            try
            {
                this.Connect(this.GetCommandString((AdminSetParameter)inputArgument[0]), inputArgument[1] as RequestSettings);
                // Any exception from connecting or reading leaves DoWork and reaches the
                // completion handler as args.Error.
                args.Result = Encoding.UTF8.GetString(this.ReadToEnd());
            }
            finally
            {
                this.Disconnect();
            }
        }

        private void AdminSetWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            AdminSetParameter param;
            lock (this.queue)
            {
                // The next request is started before the owner is notified, so a callback that
                // queues a new command lines up behind those already waiting.
                param = (AdminSetParameter)this.queue.Dequeue()[0];
                if (this.queue.Count > 0)
                {
                    this.RunNext();
                }
            }

            if (args.Error != null)
            {
                this.owner.AdminExcept(param, args.Error);
            }
            else
            {
                this.owner.AdminCompletedFromCommand(param, (string)args.Result);
            }
        }

        private string GetCommandString(AdminSetParameter param)
        {
            // Example: Em 2, Lg "en" and El "a,b" give
            // admin/adminset.cgi?id=4660&em=2&lg=en&el=a%2Cb, where the id is this instance's
            // transaction id.
            StringBuilder command = new StringBuilder("admin/adminset.cgi?id=" + this.transactionId);
            command.Append("&em=" + param.Em.ToString(CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(param.Lg))
            {
                command.Append("&lg=" + WebUtility.UrlEncode(param.Lg));
            }
            if (!string.IsNullOrEmpty(param.El))
            {
                command.Append("&el=" + WebUtility.UrlEncode(param.El));
            }
            if (param.Settings != null)
            {
                foreach (string setting in param.Settings)
                {
                    // Settings are appended without encoding because Set has already URL-encoded
                    // each value.
                    command.Append("&" + setting);
                }
            }
            return command.ToString();
        }
    }
}
