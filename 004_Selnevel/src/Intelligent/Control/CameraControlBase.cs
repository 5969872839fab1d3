/*
 * Runs admin settings traffic on a background command queue. AbstractThread keeps a queue of
 * ControlCommand items guarded by lockObject. A worker started by Start wakes every 50 ms, takes
 * at most one command and runs its handler outside the lock. VBAdminController queues open, get,
 * set, save and close commands against the app's AdminManager. Completion callbacks wired in
 * registerDelegate often queue the next step, so sequences such as open then get, or set per batch
 * then save, move forward through the queue. Results reach listeners through two events that carry
 * a communication kind and a result code.
 */
using Selnevel.Intelligent.Control;
using Selnevel.Intelligent.NetWork.AdminSet;
using Selnevel.Common.NetWork.AdminSet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Selnevel.Intelligent.Model;
using Selnevel.Common;
using System.Windows;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Intelligent.Control
{
    /// <summary>
    /// カメラ制御部の基底クラスです
    /// </summary>
    public abstract class AbstractThread
    {
        /// <summary>
        /// スレッドを終了させるために待つ時間(ミリ秒)
        /// </summary>
        public const int ThreadTerminateWaitTime = 3000;
        /// <summary>
        /// コマンド実行間隔(ミリ秒)
        /// </summary>
        public const int CommandExecuteInterval = 50;           // 50ms周期

        /// <summary>
        /// Guards commandQueue. Every enqueue and the worker's dequeue take this lock.
        /// </summary>
        protected object lockObject;
        /// <summary>
        /// This event is Set to end the worker loop and Reset when a new worker is started.
        /// </summary>
        protected ManualResetEvent resetEvent;
        /// <summary>
        /// Assigned in Start and set back to null by doCommand when its loop ends.
        /// </summary>
        protected Thread workerThread;
        protected Queue<ControlCommand> commandQueue;
        /// <summary>
        /// Volatile because Start and Stop read and write it on caller threads while the worker
        /// runs.
        /// </summary>
        protected volatile bool isRunning;

        /// <summary>
        /// Called by Start before the worker runs and by Stop after it ends, to wire and unwire
        /// callbacks.
        /// </summary>
        protected abstract void registerDelegate();
        protected abstract void unregisterDelegate();

        /// <summary>
        /// The event starts unsignaled, so the worker loop keeps waiting until Stop signals it.
        /// </summary>
        public AbstractThread()
        {
            lockObject = new object();
            resetEvent = new ManualResetEvent(false);
            commandQueue = new Queue<ControlCommand>();
        }

        public virtual void Start()
        {
            // A second Start while running does nothing.
            if (isRunning)
            {
                return;
            }

            // Throws if a previous worker is still alive, instead of starting a second loop on the
            // same queue.
            if (this.isThreadAvailable() == true)
            {
                throw new InvalidOperationException();
            }

            isRunning = true;

            // Callbacks are wired before the worker starts, so they are in place before any queued
            // command runs.
            this.registerDelegate();

            // Clears the signal left by an earlier Stop. Without this, WaitOne would return true
            // at once and the new loop would exit immediately.
            resetEvent.Reset();
            workerThread = new Thread(new ThreadStart(this.doCommand));
            // As a background thread, the worker does not keep the process alive at exit.
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        public virtual void Stop()
        {
            if (!isRunning)
            {
                return;
            }

            // Returns early when no live worker exists, leaving isRunning and the wired delegates
            // unchanged.
            if (this.isThreadAvailable() == false)
            {
                return;
            }

            isRunning = false;
            // Signalling the event makes the loop's WaitOne return true, so the loop exits after
            // any handler in progress finishes.
            resetEvent.Set();
            // Waits up to 3000 ms for the worker to finish. If it is still busy in a handler after
            // that, it is aborted.
            if ((workerThread != null) && (workerThread.Join(ThreadTerminateWaitTime) == false))
            {
                workerThread.Abort();
            }
            this.unregisterDelegate();
        }

        /// <summary>
        /// コマンド実行スレッド
        /// </summary>
        protected void doCommand()
        {
            try
            {
                // WaitOne returns false on each 50 ms timeout, so at most one command starts per
                // tick. For example, three queued commands need about 150 ms to all begin.
                while (resetEvent.WaitOne(CommandExecuteInterval) == false)
                {
                    EventHandler handler = null;
                    EventArgs args = null;
                    // Only the dequeue is locked. The handler runs after the lock is released, so
                    // other threads can keep enqueuing while a slow admin call is in progress.
                    lock (lockObject)
                    {
                        if (0 < commandQueue.Count)
                        {
                            ControlCommand command = commandQueue.Dequeue();
                            handler = command.eventHandler;
                            args = command.eventArgs;
                        }
                        else
                        {
                            // Jumps back to the WaitOne test and releases the lock on the way out.
                            continue;
                        }
                    }

                    handler(this, args);
                }
            }
            catch (ThreadAbortException)
            {
                // Cancels the abort raised through Stop, so the thread reaches the next line and
                // clears workerThread.
                Thread.ResetAbort();
            }
            workerThread = null;
        }

        private bool isThreadAvailable()
        {
            return ((workerThread != null) && (workerThread.IsAlive));
        }
    }

    /// <summary>
    /// VBAdminの制御を行う
    /// </summary>
    public class VBAdminController : AbstractThread
    {
        /// <summary>
        /// Raised with the operation kind and result code for the open, close, get, set and save
        /// steps, and for errors reported through Except and OpenExcept.
        /// </summary>
        public event EventHandler<AdminCommunicationCompletedEventArgs> adminCommunicationCompletedEventHandler;
        /// <summary>
        /// Raised only for the results of option get and option set.
        /// </summary>
        public event EventHandler<AdminCommunicationCompletedEventArgs> adminOptionCommunicationCompletedEventHandler;

        /// <summary>
        /// 通信中相手と再接続するか問うデリゲート
        /// </summary>
        /// <remarks>
        /// trueの場合は再接続し、falseの場合は再接続せずAdminManagerをクローズする
        /// Adminで通信相手を再考する可能性を考慮してクロージャーでなくこのデリゲートを作った
        /// </remarks>
        public Func<bool> ReconnectNeed;

        /// <summary>
        /// True from StartUp until the first full get result arrives, or until Stop.
        /// </summary>
        public bool IsStartUp
        {
            get { return isStartUp; }
        }

        protected IntelligentAdmin AdminController
        {
            get;
            set;
        }

        /// <summary>
        /// isReconnect is set when an open reports Busy and ReconnectNeed returns true. The close
        /// path consumes it by queuing a new open. isConflict is set when the user declines the
        /// reconnect; Stop then skips closeAdminCommand.
        /// </summary>
        private volatile bool isStartUp;
        private volatile bool isReconnect;
        private volatile bool isConflict;

        // VBAdminに送るパラメータ
        private List<Dictionary<string, string>> setParameterList;
        // アドミン送信のためのロックオブジェクト
        private object lockObjectParameterList;

        /// <summary>
        /// The delegates are wired on this object, but the command methods call
        /// ((App)App.Current).AdminManager.
        /// </summary>
        public VBAdminController(IntelligentAdmin adminController)
        {
            this.AdminController = adminController;
            this.lockObjectParameterList = new object();
        }

        /// <summary>
        /// Adminへの命令実行インターバルを止める
        /// </summary>
        public override void Stop()
        {
            // Returns when not running, so the admin close and disconnect run only on a real
            // shutdown.
            if (!isRunning)
            {
                return;
            }

            // The worker is ended first, so closeAdminCommand below runs directly on the caller's
            // thread and is not queued.
            base.Stop();
            isStartUp = false;

            if (!isConflict)
            {
                this.closeAdminCommand(this, EventArgs.Empty);
            }

            IntelligentAdmin VBAdmin = ((App)App.Current).AdminManager;
            VBAdmin.CloseConnection();  // コネクション切断
        }

        /// <summary>
        /// Queues an open. A successful open then queues a full get, and that get's result clears
        /// isStartUp.
        /// </summary>
        public void StartUp()
        {
            lock (lockObject)
            {
                isStartUp = true;
                ControlCommand command = new ControlCommand(new EventHandler(this.openAdminCommand), null);
                commandQueue.Enqueue(command);
            }
        }

        /// <summary>
        /// Queues a full settings read. On OK its result replaces App.AllParameters.
        /// </summary>
        public void GetAdmin()
        {
            lock (lockObject)
            {
                ControlCommand command = new ControlCommand(new EventHandler(this.getAdminCommand), null);
                commandQueue.Enqueue(command);
            }
        }
        /// <summary>
        /// Queues an option read whose result is merged into the current AllParameters.
        /// </summary>
        public void GetAdminOption()
        {
            lock (lockObject)
            {
                ControlCommand command = new ControlCommand(new EventHandler(this.getAdminOptionCommand), null);
                commandQueue.Enqueue(command);
            }
        }

        /// <summary>
        /// Queues sending the rule parameters batch by batch, followed by a save.
        /// </summary>
        public void SetAdmin()
        {
            lock (lockObject)
            {
                ControlCommand command = new ControlCommand(new EventHandler(this.setAdminCommand), null);
                commandQueue.Enqueue(command);
            }
        }
        /// <summary>
        /// Queues sending the option parameters as a single batch, followed by a save.
        /// </summary>
        public void SetAdminOption()
        {
            lock (lockObject)
            {
                ControlCommand command = new ControlCommand(new EventHandler(this.setAdminOptionCommand), null);
                commandQueue.Enqueue(command);
            }
        }
        /// <summary>
        /// イベントデリゲートを構築するメソッド
        /// </summary>
        protected override void registerDelegate()
        {
            // GetCompleted and SaveCompleted are reassigned later by individual commands, so the
            // values set here are only the initial handlers.
            this.AdminController.OpenCompleted = this.openAdminCompleted;
            this.AdminController.CloseCompleted = this.closeAdminCompleted;
            this.AdminController.GetCompleted = this.getAdminCompleted;
            this.AdminController.SetCompleted = this.setAdminCompleted;
            this.AdminController.SaveCompleted = this.setSaveCompleted;
            this.AdminController.Except = this.adminExceptionHandler;
            this.AdminController.OpenExcept = this.adminOpenExceptionHandler;
        }

        /// <summary>
        /// イベントデリゲートを破棄するメソッド
        /// </summary>
        protected override void unregisterDelegate()
        {
            this.AdminController.OpenCompleted = null;
            this.AdminController.CloseCompleted = null;
            this.AdminController.GetCompleted = null;
            this.AdminController.SetCompleted = null;
            this.AdminController.SaveCompleted = null;
            this.AdminController.Except = null;
            this.AdminController.OpenExcept = null;
        }

        #region Admin通信コマンド実行系 時間のかかるAdminとの通信は別スレッド上で処理されます

        /// <summary>
        /// Admin通信コマンド：Adminとのコネクション接続命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void openAdminCommand(object sender, EventArgs args)
        {
            IntelligentAdmin VBAdmin = ((App)App.Current).AdminManager;
            VBAdmin.Open();
        }

        /// <summary>
        /// Admin通信コマンド : 接続命令結果ハンドラ
        /// </summary>
        /// <param name="code"></param>
        protected void openAdminCompleted(AdminSetManager.Code code)
        {
            // OK queues a full get and reports Open. Busy asks ReconnectNeed. Any other code is
            // reported as Open.
            switch (code)
            {
                case AdminSetManager.Code.OK:
                    lock (lockObject)
                    {
                        ControlCommand command = new ControlCommand(new EventHandler(this.getAdminCommand), null);
                        commandQueue.Enqueue(command);
                    }
                    if (this.adminCommunicationCompletedEventHandler != null)
                    {
                        AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Open, code);
                        adminCommunicationCompletedEventHandler(this, args);
                    }
                    break;
                case AdminSetManager.Code.Busy:
                    // If ReconnectNeed is not set, a Busy result neither reconnects nor raises an
                    // event.
                    if (this.ReconnectNeed != null)
                    {
                        if (ReconnectNeed())
                        {
                            // Sets the flag and then queues a close. Both closeAdminCommand and
                            // closeAdminCompleted queue openAdminCommand and clear the flag when
                            // they see it set.
                            isReconnect = true;
                            lock (lockObject)
                            {

                                ControlCommand command = new ControlCommand(new EventHandler(this.closeAdminCommand), null);
                                commandQueue.Enqueue(command);
                            }
                        }
                        else
                        {
                            // Recorded so that Stop does not send a close for a connection that
                            // was declined.
                            isConflict = true;
                            if (this.adminCommunicationCompletedEventHandler != null)
                            {
                                AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Open, code);
                                adminCommunicationCompletedEventHandler(this, args);
                            }
                        }
                    }
                    break;
                default:
                    if (this.adminCommunicationCompletedEventHandler != null)
                    {
                        AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Open, code);
                        adminCommunicationCompletedEventHandler(this, args);
                    }
                    break;
            }
        }

        /// <summary>
        /// Admin通信コマンド：Adminとのコネクション切断命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void closeAdminCommand(object sender, EventArgs args)
        {
            IntelligentAdmin VBAdmin = ((App)App.Current).AdminManager;
            VBAdmin.Close(true);
            // In the reconnect path, a new open is queued after the close.
            if (isReconnect)
            {
                lock (lockObject)
                {
                    ControlCommand command = new ControlCommand(new EventHandler(this.openAdminCommand), null);
                    commandQueue.Enqueue(command);
                    isReconnect = false;
                }
            }
        }

        /// <summary>
        /// Admin通信コマンド：切断命令結果ハンドラ
        /// </summary>
        /// <param name="code"></param>
        protected void closeAdminCompleted(AdminSetManager.Code code)
        {
            // OK is handled silently, apart from a pending reconnect. Other codes are reported as
            // Close.
            switch (code)
            {
                case AdminSetManager.Code.OK:
                    if (isReconnect)
                    {
                        lock (lockObject)
                        {
                            ControlCommand command = new ControlCommand(new EventHandler(this.openAdminCommand), null);
                            commandQueue.Enqueue(command);
                            isReconnect = false;
                        }
                    }
                    break;
                default:
                    if (this.adminCommunicationCompletedEventHandler != null)
                    {
                        AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Close, code);
                        adminCommunicationCompletedEventHandler(this, args);
                    }
                    break;
            }
        }

        /// <summary>
        /// Admin通信コマンド：パラメータ参照命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void getAdminCommand(object sender, EventArgs args)
        {
            IntelligentAdmin VBAdmin = ((App)App.Current).AdminManager;
            // Resets the handler because getAdminOptionCommand points GetCompleted at the option
            // parser. Without this reset, a full get after an option get would be parsed as
            // options.
            AdminController.GetCompleted = this.getAdminCompleted;

            VBAdmin.Get(IntelligentAdminTranslater.GenerateGetAllSettingsParameter());
        }

        /// <summary>
        /// Admin通信コマンド：パラメータ参照結果ハンドラ
        /// </summary>
        /// <param name="code"></param>
        protected void getAdminCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            // AllParameters is replaced only on OK, but the event is raised for every code.
            if (code == AdminSetManager.Code.OK)
            {
                IntelligentAllParameters allParams = IntelligentAdminTranslater.ParseGetAllSettingParameter(items, values);
                ((App)App.Current).AllParameters = allParams;
            }
            if (this.adminCommunicationCompletedEventHandler != null)
            {
                AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Get, code);
                adminCommunicationCompletedEventHandler(this, args);
            }
            // Cleared after the first get result, whatever the code.
            if (isStartUp)
            {
                isStartUp = false;
            }
        }

        protected void getAdminOptionCommand(object sender, EventArgs args)
        {
            IntelligentAdmin VBAdmin = ((App)App.Current).AdminManager;
            // Sends this response to the option handler, which merges it into the existing
            // AllParameters.
            AdminController.GetCompleted = this.getAdminOptionCompleted;
            VBAdmin.Get(IntelligentAdminTranslater.GenerateGetOptionSettingParameter());
        }



        protected void getAdminOptionCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            // Unlike getAdminCompleted, this parses into the current AllParameters without
            // checking the code and then reports on the option event.
            IntelligentAllParameters allParams = ((App)App.Current).AllParameters;
            IntelligentAdminTranslater.ParseOptionSettingParameter(items, values,allParams);
            if (this.adminOptionCommunicationCompletedEventHandler != null)
            {
                AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Get, code);
                adminOptionCommunicationCompletedEventHandler(this, args);
            }
        }
        /// <summary>
        /// Admin通信コマンド：パラメータ設定命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void setAdminCommand(object sender, EventArgs args)
        {
            IntelligentAdmin VBAdmin = ((App)App.Current).AdminManager;
            IntelligentRuleManager ruleManager = ((App)App.Current).AllParameters.RuleManager;
            lock (this.lockObjectParameterList)
            {
                // Builds the parameter dictionaries to send. If the list is empty, nothing is sent
                // and no event is raised.
                this.setParameterList = ruleManager.BuildAdminParameterList();
                if (this.setParameterList.Count == 0)
                {
                    return;
                }

                // Reset because setAdminOptionCommand switches SaveCompleted to the option
                // handler.
                AdminController.SaveCompleted = this.setSaveCompleted;

                // Only the first batch is sent here; setAdminCompleted sends the rest. With three
                // batches: Set[0]; OK removes it and sends the next; OK again removes it and sends
                // the last; the final OK sees a count of 1, clears the list and queues the save.
                VBAdmin.Set(this.setParameterList[0].Keys.ToArray(), this.setParameterList[0].Values.ToArray());
            }
        }

        /// <summary>
        /// Admin通信コマンド：パラメータ設定結果ハンドラ
        /// </summary>
        /// <param name="code"></param>
        protected void setAdminCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            switch (code)
            {
                case AdminSetManager.Code.OK:
                    lock (this.lockObjectParameterList)
                    {
                        // The last batch was accepted, so the list is emptied and the save is
                        // queued rather than sending another Set.
                        if (1 == this.setParameterList.Count)
                        {
                            this.setParameterList.Clear();
                            lock (lockObject)
                            {
                                ControlCommand command = new ControlCommand(new EventHandler(this.setSaveCommand), null);
                                commandQueue.Enqueue(command);
                            }
                        }
                        else if (0 < this.setParameterList.Count)
                        {
                            // Drops the accepted batch so that index 0 becomes the next one to
                            // send.
                            this.setParameterList.RemoveAt(0);

                            IntelligentAdmin VBAdmin = ((App)App.Current).AdminManager;
                            VBAdmin.Set(this.setParameterList[0].Keys.ToArray(), this.setParameterList[0].Values.ToArray());
                        }
                    }
                    break;
                default:
                    // A non-OK code ends the chain with the remaining batches still in the list,
                    // and it is reported as Set.
                    if (this.adminCommunicationCompletedEventHandler != null)
                    {
                        AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Set, code);
                        adminCommunicationCompletedEventHandler(this, args);
                    }
                    break;
            }
        }

        protected void setAdminOptionCommand(object sender, EventArgs args)
        {
            // オプションパラメータを取得
            IntelligentOptionSetting optionSetting = ((App)App.Current).AllParameters.OptionSetting;

            // オプションパラメータの設定値でなければ処理を抜ける
            if (optionSetting == null)
            {
                return;
            }
            // VBAdminの取得
            IntelligentAdmin VBAdmin = ((App)App.Current).AdminManager;
            // オプションパラメータのParamKeyとParamValueを取得する
            Dictionary<string, string> tmpParamList = new Dictionary<string, string>();
            optionSetting.BuildAdminParameter(0, tmpParamList);
            // ParamKey,ParamValueが無かった場合は処理を抜ける
            if (tmpParamList.Count == 0)
            {
                return;
            }
            lock (this.lockObjectParameterList)
            {
                // The list is replaced with one batch. When setAdminCompleted gets OK it sees a
                // count of 1 and queues the save, which then reaches setSaveOptionCompleted.
                this.setParameterList = new List<Dictionary<string, string>>();
                this.setParameterList.Add(tmpParamList);
            }

            AdminController.SaveCompleted = this.setSaveOptionCompleted;

            // Unlike setAdminCommand, this Set call is made outside the parameter-list lock.
            VBAdmin.Set(tmpParamList.Keys.ToArray(), tmpParamList.Values.ToArray());
        }

        /// <summary>
        /// Admin通信コマンド：パラメータ設定保存命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void setSaveCommand(object sender, EventArgs args)
        {
            IntelligentAdmin VBAdmin = ((App)App.Current).AdminManager;
            // The result goes to whichever SaveCompleted handler the last set command installed.
            VBAdmin.Save();
        }

        /// <summary>
        /// Admin通信コマンド：パラメータ設定保存結果ハンドラ
        /// </summary>
        /// <param name="code"></param>
        protected void setSaveCompleted(AdminSetManager.Code code)
        {
            // On OK, the rules are marked saved, the rule list is copied as the camera's copy, and
            // the current preset is recorded as the camera preset.
            if (code == AdminSetManager.Code.OK)
            {
                IntelligentAllParameters allParams = ((App)App.Current).AllParameters;
                allParams.RuleManager.SetSavedState();
                allParams.RuleManager.CloneCameraRuleList();
                allParams.RuleManager.CameraPreset = allParams.RuleManager.Preset;
            }
            if (this.adminCommunicationCompletedEventHandler != null)
            {
                AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Set, code);
                adminCommunicationCompletedEventHandler(this, args);
            }
        }

        protected void setSaveOptionCompleted(AdminSetManager.Code code)
        {
            if (code == AdminSetManager.Code.OK)
            {
                IntelligentAllParameters allParams = ((App)App.Current).AllParameters;
                // A clone is stored, so later edits to OptionSetting do not change the camera
                // copy.
                allParams.CameraOptionSetting = (IntelligentOptionSetting)allParams.OptionSetting.Clone();
            }

            if (this.adminOptionCommunicationCompletedEventHandler != null)
            {
                AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Set, code);
                adminOptionCommunicationCompletedEventHandler(this, args);
            }
        }
        /// <summary>
        /// VBAdmin.Exceptイベントハンドラ
        /// </summary>
        protected void adminExceptionHandler(Selnevel.Common.NetWork.AdminSet.AdminSetManager.Code code)
        {
            if (this.adminCommunicationCompletedEventHandler != null)
            {
                // Every error received through Except is reported with the Set kind, whichever
                // operation was running.
                AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Set, code);
                adminCommunicationCompletedEventHandler(this, args);
            }
        }

        protected void adminOpenExceptionHandler(Selnevel.Common.NetWork.AdminSet.AdminSetManager.Code code)
        {
            if (this.adminCommunicationCompletedEventHandler != null)
            {
                // Errors received through OpenExcept are reported with the Open kind.
                AdminCommunicationCompletedEventArgs args = new AdminCommunicationCompletedEventArgs(AdminCommunicationKind.Open, code);
                adminCommunicationCompletedEventHandler(this, args);
            }
        }

        #endregion
    }

    /// <summary>
    /// VBAdminのイベントハンドラの引数
    /// </summary>
    public class AdminCommunicationCompletedEventArgs : EventArgs
    {
        public AdminCommunicationKind CommunicationKind { get; set; }
        public AdminSetManager.Code Code { get; set; }
        public AdminCommunicationCompletedEventArgs(AdminCommunicationKind communicationKind, AdminSetManager.Code code)
        {
            this.CommunicationKind = communicationKind;
            this.Code = code;
        }
    }
}
