/*
 * Runs one pseudo.cgi request on a BackgroundWorker and reduces the reply to a status code.
 * StartPseudo packs the parameter and request settings into the worker argument. PseudoWorker
 * builds the command string, connects, reads lines until an empty one and keeps the last non-empty
 * line. PseudoWorkerCompleted maps that line to "100", "200", "201" or "300" for PseudoCompleted,
 * or routes cancellation and errors to the base class's Cancelled and Except callbacks. The
 * command is built in a fixed order: session, type, mode, shared fields, then detection-specific
 * fields.
 */
using Selnevel.Common.NetWork;
using System.ComponentModel;

namespace Selnevel.Intelligent.NetWork.WVHttp
{
    /// <summary>
    /// Pseudo.cgiにアクセスし解析を行う
    /// </summary>
    public class Pseudo : HttpProtocol
    {
        /// <summary>
        /// 解析完了の通知を行うDelegateのインスタンス
        /// </summary>
        /// <param name="value">
        /// 解析結果
        /// </param>
        public System.Action<string> PseudoCompleted;

        /// <summary>
        /// Pseudoのインスタンスを初期化する。
        /// </summary>
        /// <param name="connectionData">
        /// 接続情報
        /// </param>
        public Pseudo(ConnectionData connectionData)
            : base(connectionData)
        {
        }

        /// <summary>
        /// 解析の開始を行う
        /// </summary>
        /// <param name="pseudoParam">
        /// 解析パラメータ
        /// </param>
        /// <returns>
        /// true = 開始した、false = 開始しなかった。
        /// </returns>
        public bool StartPseudo(PseudoParameter pseudoParam)
        {
            // Delegates with null settings, for which PseudoWorker later substitutes a default
            // RequestSettings.
            return this.StartPseudo(pseudoParam, null);
        }

        /// <summary>
        /// 解析の開始を行う
        /// </summary>
        /// <param name="pseudoParam">
        /// 解析パラメータ
        /// </param>
        /// <param name="requestSetting">
        /// リクエスト設定
        /// </param>
        /// <returns>
        /// true = 開始した、false = 開始しなかった。
        /// </returns>
        public bool StartPseudo(PseudoParameter pseudoParam, RequestSettings requestSetting)
        {
            // Only one request runs per instance at a time: a call made while the worker is busy
            // returns false and is not queued. IntelligentWVHttp.PseudoControl creates a fresh
            // instance for each call.
            if (this.backgroundWorker != null && this.backgroundWorker.IsBusy)
            {
                return false;
            }

            // A null parameter also returns false, and no worker is created.
            if (pseudoParam == null)
            {
                return false;
            }

            // Each run gets a fresh worker, so the DoWork and RunWorkerCompleted handlers are
            // attached exactly once per worker.
            this.backgroundWorker = new BackgroundWorker();
            // Cancellation support must be enabled, otherwise the CancelAsync call in
            // StopPseudoParam throws InvalidOperationException.
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.PseudoWorker);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.PseudoWorkerCompleted);
            // The argument order, parameter then settings, is the index order that PseudoWorker
            // unpacks.
            this.backgroundWorker.RunWorkerAsync(new object[] { pseudoParam, requestSetting });

            // true means only that the worker started, not that the request succeeded; the outcome
            // arrives through the callbacks.
            return true;
        }

        /// <summary>
        /// 解析の終了を行う
        /// </summary>
        public void StopPseudoParam()
        {
            if (this.backgroundWorker != null && this.backgroundWorker.IsBusy)
            {
                // Only sets CancellationPending. The worker notices it between reply lines or when
                // an exception occurs, and completion is then reported through Cancelled.
                this.backgroundWorker.CancelAsync();
            }
        }

        /// <summary>
        /// 解析のワーカー
        /// </summary>
        /// <param name="sender">
        /// 呼ばれ元
        /// </param>
        /// <param name="args">
        /// 引数
        /// </param>
        private void PseudoWorker(object sender, DoWorkEventArgs args)
        {
            // Runs on a thread-pool thread; indices 0 and 1 match the array built in StartPseudo.
            object[] parameters = args.Argument as object[];
            PseudoParameter pseudoParam = parameters[0] as PseudoParameter;
            RequestSettings requestSetting = parameters[1] as RequestSettings;
            BackgroundWorker worker = (BackgroundWorker)sender;

            try
            {
                // A null RequestSettings is replaced by a default instance. If Connect returns
                // false, args.Result stays null and the completion handler passes an empty string
                // to PseudoCompleted.
                if (base.Connect(this.GetCommandString(pseudoParam), requestSetting ?? new RequestSettings()))
                {
                    string readLineText = string.Empty;
                    string skipFirstLineText = string.Empty;
                    // Reads until the first empty line, leaving skipFirstLineText as the last
                    // non-empty line before it; the lines "a", "b", "" give "b".
                    while (string.Empty != (readLineText = base.ReadLine()))
                    {
                        // Cancellation is checked once per line, so a pending cancel takes effect
                        // only after the next line arrives.
                        if (worker.CancellationPending)
                        {
                            args.Cancel = true;
                            break;
                        }

                        if (string.IsNullOrEmpty(readLineText) == false)
                        {
                            skipFirstLineText = readLineText;
                        }
                    }
                    args.Result = skipFirstLineText;
                }
            }
            catch (System.Exception exp)
            {
                // An exception raised while a cancel is pending is reported as a cancellation
                // rather than an error. Other exceptions propagate, and BackgroundWorker hands
                // them to the completion handler as args.Error.
                if (worker.CancellationPending)
                {
                    args.Cancel = true;
                }
                else
                {
                    throw exp;
                }
            }
            finally
            {
                // Runs on every path, including a failed Connect and a cancelled read.
                base.Disconnect();
            }
        }

        /// <summary>
        /// 解析のワーカーの完了時の処理
        /// </summary>
        /// <param name="sender">
        /// 呼ばれ元
        /// </param>
        /// <param name="args">
        /// 引数
        /// </param>
        private void PseudoWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            // BackgroundWorker raises this on the synchronization context of the thread that
            // called RunWorkerAsync, so the callbacks run on the UI thread when the request was
            // started there. Cancellation and errors are checked first because reading Result in
            // those cases throws.
            if (args.Cancelled)
            {
                if (this.Cancelled != null)
                {
                    this.Cancelled();
                }
            }
            else if (args.Error != null)
            {
                if (this.Except != null )
                {
                    this.Except(args.Error);
                }
            }
            else if (this.PseudoCompleted != null)
            {
                string result = string.Empty;
                // The line is matched by substring in a fixed order, so a line containing both
                // "100" and "200" yields "100", and "200" wins over "201". Any other text yields
                // "300", and a non-string Result, such as null after a failed Connect, leaves the
                // empty string.
                if (args.Result is string)
                {
                    if(((string)args.Result).Contains("100"))
                    {
                        result = "100";
                    }
                    else if (((string)args.Result).Contains("200"))
                    {
                        result = "200";
                    }
                    else if (((string)args.Result).Contains("201"))
                    {
                        result = "201";
                    }
                    else
                    {
                        result = "300";
                    }
                }
                this.PseudoCompleted(result);
            }
        }

        /// <summary>
        /// パラメータからコマンド文字列を生成する
        /// </summary>
        /// <param name="pseudoParam">
        /// 解析パラメータ
        /// </param>
        /// <returns>
        /// コマンド文字列
        /// </returns>
        private string GetCommandString(PseudoParameter pseudoParam)
        {
            // The query string starts with the session; when SessionID is empty, the first
            // parameter written is still prefixed with "&".
            string command = "-wvhttp-01-/pseudo.cgi?";
            if (pseudoParam != null)
            {
                if (string.IsNullOrEmpty(pseudoParam.SessionID) == false)
                {
                    command += "s=" + pseudoParam.SessionID;
                }

                // The enum values are compared by name, so type=va is added only when PseType is
                // va.
                if (pseudoParam.PseType.ToString() == PseudoParameter.PseudoType.va.ToString())
                {
                    command += "&type=" + pseudoParam.PseType.ToString();
                }

                string mode = string.Empty;
                // start appends mode=2 and end appends mode=4, matching the PseudoMode values; any
                // other value adds no mode parameter.
                switch (pseudoParam.PseMode)
                {
                    case PseudoParameter.PseudoMode.start:
                        mode = "&mode=2"; // 2 = 開始
                        break;
                    case PseudoParameter.PseudoMode.end:
                        mode = "&mode=4"; // 4 = 終了
                        break;
                    default:
                        break;
                }
                if (string.IsNullOrEmpty(mode) == false)
                {
                    command += mode;
                }

                // Shared fields are written before the detection-specific ones, so vi09, vi32 and
                // vi50 come before the fields added below.
                this.GetPseudoCommonCommandString(pseudoParam, ref command);

                // Each detection type appends its own subset of thresholds; RuleType.None and any
                // value not listed add nothing more.
                switch (pseudoParam.Detection)
                {
                    case IntelligentSettingToolValue.RuleType.ObjectPresence:               // 侵入侵検知
                        this.GetObjectPresenceCommandString(pseudoParam, ref command);
                        break;
                    case IntelligentSettingToolValue.RuleType.AbandonedObject:              // 置き去り検知
                        this.GetAbandonedObjectCommandString(pseudoParam, ref command);
                        break;
                    case IntelligentSettingToolValue.RuleType.ObjectRemoval:                // 不審物検知
                        this.GetObjectRemovalCommandString(pseudoParam, ref command);
                        break;
                    case IntelligentSettingToolValue.RuleType.TamperDetection:              // 改ざん検知
                        this.GetTamperDetectionCommandString(pseudoParam, ref command);
                        break;
                    case IntelligentSettingToolValue.RuleType.PassingDetection:             // 通行検知
                        this.GetPassingDetectionCommandString(pseudoParam, ref command);
                        break;
                    default:
                        break;
                }
            }

            return command;
        }

        /// <summary>
        /// パラメータからPseudo共通コマンド文字列を生成する
        /// </summary>
        /// <param name="pseudoParam">
        /// 解析パラメータ
        /// </param>
        private void GetPseudoCommonCommandString(PseudoParameter pseudoParam, ref string command)
        {
            // Negative numeric values mean "omit": each optional field in this class is appended
            // only when it is zero or more, and Detection is tested by its integer value.
            if ((int)pseudoParam.Detection >= 0)
            {
                command += "&vi09=" + ((int)pseudoParam.Detection).ToString();
            }

            // vi32 is always present, even when PolyXy is null or empty, in which case its value
            // is empty.
            command += "&vi32=";
            if (pseudoParam.PolyXy != null)
            {
                // Bytes are written as X:Y pairs separated by commas, with no separator after the
                // last byte. {10,20,30,40} gives "10:20,30:40", and an odd length such as
                // {10,20,30} gives "10:20,30".
                for (int i = 0; i < pseudoParam.PolyXy.Length; i++)
                {
                    if (i == (pseudoParam.PolyXy.Length - 1))
                    {
                        command += pseudoParam.PolyXy.GetValue(i);
                    }
                    else if (i % 2 == 0)
                    {
                        command += pseudoParam.PolyXy.GetValue(i) + ":";
                    }
                    else
                    {
                        command += pseudoParam.PolyXy.GetValue(i) + ",";
                    }
                }
            }

            if (pseudoParam.Fopft >= 0)
            {
                command += "&vi50=" + pseudoParam.Fopft.ToString();
            }
        }

        /// <summary>
        /// パラメータからPseudoの 侵入侵検知 コマンド文字列を生成する
        /// </summary>
        /// <param name="pseudoParam">
        /// Pseudoパラメータ
        /// </param>
        private void GetObjectPresenceCommandString(PseudoParameter pseudoParam, ref string command)
        {
            // Presence detection sends only the overlap threshold.
            if (pseudoParam.OverRapSizeMin >= 0)
            {
                command += "&vi22=" + pseudoParam.OverRapSizeMin.ToString();
            }
        }

        /// <summary>
        /// パラメータからPseudoの 置き去り検知 コマンド文字列を生成する
        /// </summary>
        /// <param name="pseudoParam">
        /// Pseudoパラメータ
        /// </param>
        private void GetAbandonedObjectCommandString(PseudoParameter pseudoParam, ref string command)
        {
            // Abandoned-object detection sends duration, appearance ratio and overlap, each only
            // when it is zero or more.
            if (pseudoParam.AgeMin >= 0)
            {
                command += "&vi16=" + pseudoParam.AgeMin.ToString();
            }

            if (pseudoParam.HitcountRatioMin >= 0)
            {
                command += "&vi18=" + pseudoParam.HitcountRatioMin.ToString();
            }

            if (pseudoParam.OverRapSizeMin >= 0)
            {
                command += "&vi22=" + pseudoParam.OverRapSizeMin.ToString();
            }
        }

        /// <summary>
        /// パラメータからPseudoの 不審物検知 コマンド文字列を生成する
        /// </summary>
        /// <param name="pseudoParam">
        /// Pseudoパラメータ
        /// </param>
        private void GetObjectRemovalCommandString(PseudoParameter pseudoParam, ref string command)
        {
            // Removal detection sends region cover, object cover, size, duration and appearance
            // ratio, each only when it is zero or more.
            if (pseudoParam.RegionCoveredMin >= 0)
            {
                command += "&vi10=" + pseudoParam.RegionCoveredMin.ToString();
            }

            if (pseudoParam.ObjectCoveredMin >= 0)
            {
                command += "&vi12=" + pseudoParam.ObjectCoveredMin.ToString();
            }

            if (pseudoParam.SizeMin >= 0)
            {
                command += "&vi14=" + pseudoParam.SizeMin.ToString();
            }

            if (pseudoParam.AgeMin >= 0)
            {
                command += "&vi16=" + pseudoParam.AgeMin.ToString();
            }

            if (pseudoParam.HitcountRatioMin >= 0)
            {
                command += "&vi18=" + pseudoParam.HitcountRatioMin.ToString();
            }
        }

        /// <summary>
        /// パラメータからPseudoの 改ざん検知 コマンド文字列を生成する
        /// </summary>
        /// <param name="pseudoParam">
        /// Pseudoパラメータ
        /// </param>
        private void GetTamperDetectionCommandString(PseudoParameter pseudoParam, ref string command)
        {
            // Tamper detection sends only the region-cover threshold.
            if (pseudoParam.RegionCoveredMin >= 0)
            {
                command += "&vi10=" + pseudoParam.RegionCoveredMin.ToString();
            }
        }

        /// <summary>
        /// パラメータからPseudoの 検知なし用 コマンド文字列を生成する
        /// </summary>
        /// <param name="pseudoParam">
        /// Pseudoパラメータ
        /// </param>
        private void GetDetectNoneCommandString(PseudoParameter pseudoParam, ref string command)
        {
            if (pseudoParam.RegionCoveredMin >= 0)
            {
                command += "&vi10=" + pseudoParam.RegionCoveredMin.ToString();
            }

            if (pseudoParam.ObjectCoveredMin >= 0)
            {
                command += "&vi12=" + pseudoParam.ObjectCoveredMin.ToString();
            }

            if (pseudoParam.SizeMin >= 0)
            {
                command += "&vi14=" + pseudoParam.SizeMin.ToString();
            }

            if (pseudoParam.AgeMin >= 0)
            {
                command += "&vi16=" + pseudoParam.AgeMin.ToString();
            }

            if (pseudoParam.HitcountRatioMin >= 0)
            {
                command += "&vi18=" + pseudoParam.HitcountRatioMin.ToString();
            }

            if (pseudoParam.OverRapSizeMin >= 0)
            {
                command += "&vi22=" + pseudoParam.OverRapSizeMin.ToString();
            }
        }

        /// <summary>
        /// パラメータからPseudoの 通行検知 コマンド文字列を生成する
        /// </summary>
        /// <param name="pseudoParam">
        /// Pseudoパラメータ
        /// </param>
        private void GetPassingDetectionCommandString(PseudoParameter pseudoParam, ref string command)
        {
            // Passing detection sends direction, reference position and track size, each only when
            // it is zero or more.
            if (pseudoParam.DirectionOfPassing >= 0)
            {
                command += "&vi43=" + pseudoParam.DirectionOfPassing.ToString();
            }

            if (pseudoParam.PositionOfPassingCriteria >= 0)
            {
                command += "&vi44=" + pseudoParam.PositionOfPassingCriteria.ToString();
            }

            if (pseudoParam.TrackSize >= 0)
            {
                command += "&vi45=" + pseudoParam.TrackSize.ToString();
            }
        }
    }
}
