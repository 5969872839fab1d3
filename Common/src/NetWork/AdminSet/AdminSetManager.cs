/*
 * Turns camera admin-set operations (open, get, set, save, close) into requests queued on one
 * AdminSetCommand, and turns each reply back into a Code passed to the matching delegate field.
 * The reply is read as name=value lines: CommandResult and Return choose the code, Reboot marks a
 * save that restarts the camera, and lines starting with Val carry GET values. Open, save and
 * close each reuse one parameter object, so a reply is matched to its operation by reference,
 * while get and set build a fresh parameter per call. The outcome of Open sets isOpen, which gates
 * Close.
 */
using System;
using System.Globalization;
using System.Net;

namespace Selnevel.Common.NetWork.AdminSet
{
    /// <summary>
    /// カメラのアドミンSET(設定アイテムの OPEN / GET / SET / SAVE / CLOSE)管理クラス
    /// 要求は非同期。結果は各デリゲートフィールドへ結果コードで返す。
    /// </summary>
    public class AdminSetManager
    {
        /// <summary>
        /// OPEN / SAVE / CLOSE と例外の完了デリゲート
        /// </summary>
        public delegate void AdminTransactionCompletedDelegate(Code code);

        /// <summary>
        /// GET / SET / EXIST の完了デリゲート (アイテムと値は要求の順)
        /// </summary>
        public delegate void AdminGetSetCompletedDelegate(Code code, string[] items, string[] values);

        /// <summary>
        /// 結果コード (同じ意味の綴りは同じ値)
        /// </summary>
        public enum Code
        {
            Success = 0, OK = 0, Ok = 0, Seccess = 0, SucceededByCommon = 0, NoError = 0, Complete = 0,
            AdminAlreadyOpen = 1, Busy = 1, Conflict = 1, AlreadyOpened = 1, Other_Conflict = 1,
            AdminIsNotOpen = 2, NoOpened = 2,
            AuthenticationAdminFailed = 3, AuthenticationNG = 3, OtherErrorAuth = 3, WVHttp_AuthFailed = 3,
            NoPriv = 4, Forbidden = 4, OtherErrorPrivilege = 4,
            ProxyAuthenticationNG = 5,
            Timeout = 6,
            Incomplete_Data = 7, ReceiveFailure = 7, OtherPostNormal = 7,
            Error = 8, UnknownException = 8, Other_Crash = 8, OtherPreNormal = 8,
            Reboot = 9,
            CommandFailed = 10,
            UncertainResult = 11,
            AbortCommand = 12,
            NotSupported = 13,
            SslError = 14,
            NotBinary = 15,
        }

        /// <summary>
        /// 応答の CommandResult の値
        /// </summary>
        public enum CommandResult
        {
            Success = 0,
            Failed = -1,
            /// <summary>
            /// These match the number on the reply's CommandResult line. A missing line is reported
            /// as int.MinValue, which matches none of them.
            /// </summary>
            UncertainResult = -2,
        }

        /// <summary>
        /// EXIST の結果
        /// </summary>
        public enum ExistCode
        {
            /// <summary>
            /// ExistCompleted receives these names as its value strings, "NotExist" or "Exist".
            /// </summary>
            NotExist,
            Exist,
        }

        /// <summary>
        /// A null field means no listener; every call site checks for null first.
        /// </summary>
        public AdminTransactionCompletedDelegate OpenCompleted;
        public AdminTransactionCompletedDelegate CloseCompleted;
        public AdminTransactionCompletedDelegate SaveCompleted;
        /// <summary>
        /// OpenExcept receives only failures of the open request; Except receives failures of every
        /// other command.
        /// </summary>
        public AdminTransactionCompletedDelegate OpenExcept;
        public AdminTransactionCompletedDelegate Except;
        public AdminGetSetCompletedDelegate GetCompleted;
        public AdminGetSetCompletedDelegate SetCompleted;
        public AdminGetSetCompletedDelegate ExistCompleted;

        /// <summary>
        /// コマンド送信処理
        /// </summary>
        protected AdminSetCommand adminSet;

        /// <summary>
        /// 中断要求中かどうか
        /// </summary>
        protected bool isAbort;

        /// <summary>
        /// OPEN 済みかどうか
        /// </summary>
        protected bool isOpen;

        /// <summary>
        /// 「他の PC が OPEN 中」の OPEN 完了を通知している間 true (そこで呼ぶ Close() は送って奪い取る)
        /// </summary>
        private bool isTakingOver;

        /// <summary>
        /// OPEN / SAVE / CLOSE のパラメータ(結果がどのコマンドのものか見分ける)
        /// </summary>
        protected AdminSetParameter OpenParam = new AdminSetParameter { Em = 1 };
        protected AdminSetParameter SaveParam = new AdminSetParameter { Em = 4 };
        protected AdminSetParameter CloseParam = new AdminSetParameter { Em = 5 };

        /// <summary>
        /// OPEN 時のリクエスト設定(以後のコマンドでも使う)
        /// </summary>
        private RequestSettings requestSetting;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectionData">接続情報</param>
        /// <param name="flag">呼び出し元の区別(動作は変わらない)</param>
        public AdminSetManager(ConnectionData connectionData, bool flag = false)
        {
            // One command object serves the whole manager, so all its requests share a single
            // queue and a single transaction id.
            this.adminSet = new AdminSetCommand(this, connectionData);
        }

        /// <summary>
        /// OPEN (設定の排他を取る)
        /// </summary>
        public bool Open(RequestSettings requestSetting = null)
        {
            // The settings given to Open are kept and reused by every later get, set, save and
            // close.
            this.requestSetting = requestSetting;
            // Lg is written onto the shared parameter object before each send, so the language
            // reflects the UI culture at that moment.
            this.OpenParam.Lg = this.GetCurrentLanguage();
            return this.adminSet.StartAdminSet(this.OpenParam, requestSetting);
        }

        /// <summary>
        /// CLOSE (SAVE していない変更は捨てられる)
        /// </summary>
        /// <param name="force">OPEN していなくても送る</param>
        public bool Close(bool force = false)
        {
            // Without force, Close is refused unless an open succeeded or the OpenCompleted
            // callback for an already-open camera is running.
            if (!this.isOpen && !force && !this.isTakingOver)
            {
                return false;
            }
            // isOpen is cleared before the reply arrives, so a second Close without force returns
            // false while the first is still in flight.
            this.isOpen = false;
            this.CloseParam.Lg = this.GetCurrentLanguage();
            return this.adminSet.StartAdminSet(this.CloseParam, this.requestSetting);
        }

        /// <summary>
        /// GET
        /// </summary>
        /// <param name="items">アイテム (key または key-i)</param>
        public bool Get(string[] items)
        {
            if (items == null)
            {
                return false;
            }
            // Example: items {"a","b-1"} give El "a,b-1". An empty array gives an empty El, which
            // is left out of the query, and the reply is handled with zero items.
            AdminSetParameter param = new AdminSetParameter { Em = 2, El = string.Join(",", items), Lg = this.GetCurrentLanguage() };
            return this.adminSet.StartAdminSet(param, this.requestSetting);
        }

        /// <summary>
        /// SET
        /// </summary>
        /// <param name="items">アイテム</param>
        /// <param name="values">値</param>
        public bool Set(string[] items, string[] values)
        {
            if ((items == null) || (values == null) || (items.Length != values.Length))
            {
                return false;
            }
            string[] settings = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                // A null value is sent as an empty string; for example, item "x" with value "a b"
                // becomes "x=a+b".
                settings[i] = items[i] + "=" + WebUtility.UrlEncode(values[i] ?? string.Empty);
            }
            // El is filled as well as Settings so that the reply handler can split the item names
            // back out in the same order.
            AdminSetParameter param = new AdminSetParameter { Em = 3, El = string.Join(",", items), Lg = this.GetCurrentLanguage(), Settings = settings };
            return this.adminSet.StartAdminSet(param, this.requestSetting);
        }

        /// <summary>
        /// SAVE (SET した値をカメラに保存する)
        /// </summary>
        public bool Save()
        {
            this.SaveParam.Lg = this.GetCurrentLanguage();
            return this.adminSet.StartAdminSet(this.SaveParam, this.requestSetting);
        }

        /// <summary>
        /// カメラに伝える言語
        /// </summary>
        protected virtual string GetCurrentLanguage()
        {
            // This returns the two-letter code of the UI culture, for example "en" or "ja".
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// This internal entry point lets AdminSetCommand reach the protected virtual handler.
        /// </summary>
        internal void AdminCompletedFromCommand(AdminSetParameter param, string output)
        {
            this.AdminCompleted(param, output);
        }

        /// <summary>
        /// コマンドの応答を結果コードにして各デリゲートへ返す
        /// </summary>
        /// <param name="param">実行したパラメータ</param>
        /// <param name="output">応答</param>
        protected virtual void AdminCompleted(AdminSetParameter param, string output)
        {
            int returnCode;
            // This value stays only when the reply has no CommandResult line. A line whose number
            // fails to parse yields -1 instead, which maps to CommandFailed.
            Code code = Code.Incomplete_Data;
            switch (this.GetCommandResult(output, out returnCode))
            {
                case CommandResult.Success:
                    // Return 1 means AdminAlreadyOpen and 2 means AdminIsNotOpen. Any other value,
                    // including -1 when the line is missing, counts as Success.
                    code = (returnCode == 1) ? Code.AdminAlreadyOpen : (returnCode == 2) ? Code.AdminIsNotOpen : Code.Success;
                    // Reboot is reported only for a successful save whose reply has Reboot=1.
                    if ((code == Code.Success) && (param == this.SaveParam) && (this.GetRebootStatus(output) == 1))
                    {
                        code = Code.Reboot;
                    }
                    break;
                case CommandResult.Failed:
                    code = Code.CommandFailed;
                    break;
                case CommandResult.UncertainResult:
                    code = Code.UncertainResult;
                    break;
            }

            // This is a reference comparison against the three reused objects; a get or set
            // parameter never matches.
            if (param == this.OpenParam)
            {
                this.isOpen = code == Code.Success;
                // isTakingOver stays true only while OpenCompleted runs, so a Close called from
                // that handler is sent even though isOpen is false.
                this.isTakingOver = code == Code.AdminAlreadyOpen;
                Raise(this.OpenCompleted, code);
                this.isTakingOver = false;
            }
            else if (param == this.SaveParam)
            {
                Raise(this.SaveCompleted, code);
            }
            else if (param == this.CloseParam)
            {
                Raise(this.CloseCompleted, code);
            }
            else
            {
                // Items come from the request, not the reply, so the arrays always follow the
                // requested order.
                string[] items = string.IsNullOrEmpty(param.El) ? new string[0] : param.El.Split(',');
                string[] values = new string[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    if (param.IsExistParam)
                    {
                        // An item whose Val line is absent from the reply stays NotExist.
                        ExistCode exist = ExistCode.NotExist;
                        this.GetExistCode(output, items[i], ref exist);
                        values[i] = exist.ToString();
                    }
                    else if (param.IsGetParam)
                    {
                        // GetValue returns null when the reply has no line for the item.
                        values[i] = GetValue(output, items[i]);
                    }
                    else
                    {
                        // For SET, the value is echoed from what was sent. It is the text after
                        // the first '=' in the setting, URL-decoded; for example, "x=a+b" gives "a
                        // b".
                        values[i] = WebUtility.UrlDecode(param.Settings[i].Substring(param.Settings[i].IndexOf('=') + 1));
                    }
                }
                // GET goes to GetCompleted and SET to SetCompleted; any other mode falls to
                // ExistCompleted.
                AdminGetSetCompletedDelegate completed = param.IsGetParam ? this.GetCompleted : param.IsSetParam ? this.SetCompleted : this.ExistCompleted;
                if (completed != null)
                {
                    completed(code, items, values);
                }
            }
        }

        internal void AdminExcept(AdminSetParameter param, Exception exception)
        {
            // Error remains for exceptions that are not WebException and for WebException statuses
            // not listed below.
            Code code = Code.Error;
            WebException webException = exception as WebException;
            if (webException != null)
            {
                HttpWebResponse response = webException.Response as HttpWebResponse;
                switch (webException.Status)
                {
                    case WebExceptionStatus.ProtocolError:
                        // Without a response the status counts as 0 and maps to Error. Of the HTTP
                        // codes, only 401, 403, 407 and 404 get their own codes.
                        int status = (response == null) ? 0 : (int)response.StatusCode;
                        code = (status == 401) ? Code.AuthenticationAdminFailed : (status == 403) ? Code.NoPriv
                            : (status == 407) ? Code.ProxyAuthenticationNG : (status == 404) ? Code.NotSupported : Code.Error;
                        break;
                    case WebExceptionStatus.Timeout:
                        code = Code.Timeout;
                        break;
                    case WebExceptionStatus.TrustFailure:
                    case WebExceptionStatus.SecureChannelFailure:
                        code = Code.SslError;
                        break;
                    case WebExceptionStatus.ReceiveFailure:
                    case WebExceptionStatus.ConnectionClosed:
                        code = Code.Incomplete_Data;
                        break;
                }
            }

            // A failed open clears isOpen, so a later Close without force is refused.
            if (param == this.OpenParam)
            {
                this.isOpen = false;
                Raise(this.OpenExcept, code);
            }
            else
            {
                Raise(this.Except, code);
            }
        }

        /// <summary>
        /// 応答の CommandResult と Return を取り出す
        /// </summary>
        /// <param name="output">応答</param>
        /// <param name="returnCode">Return の値 (無ければ -1)</param>
        /// <returns>CommandResult (無ければ定義外の値)</returns>
        protected CommandResult GetCommandResult(string output, out int returnCode)
        {
            returnCode = GetNumber(output, "Return");
            // The presence of the line is checked separately because GetNumber returns -1 both for
            // a missing line and for Failed.
            return (GetLine(output, "CommandResult=") == null) ? (CommandResult)int.MinValue : (CommandResult)GetNumber(output, "CommandResult");
        }

        /// <summary>
        /// 応答の再起動フラグ (1 = 再起動する)
        /// </summary>
        protected int GetRebootStatus(string output)
        {
            return GetNumber(output, "Reboot");
        }

        /// <summary>
        /// EXIST の応答にアイテムがあるかどうか
        /// </summary>
        protected void GetExistCode(string output, string field, ref ExistCode code)
        {
            // Only the presence of a "Val<item>=" line counts; its value is ignored.
            code = (GetLine(output, "Val" + field + "=") != null) ? ExistCode.Exist : ExistCode.NotExist;
        }

        private static string GetValue(string output, string field)
        {
            string line = GetLine(output, "Val" + field + "=");
            // The skipped length is "Val" plus the item plus "=": for item "x", the line
            // "Valx=a%20b" is cut at 5, giving "a%20b", which decodes to "a b".
            return (line == null) ? null : WebUtility.UrlDecode(line.Substring(field.Length + 4));
        }

        private static int GetNumber(string output, string name)
        {
            string line = GetLine(output, name + "=");
            int value;
            // This returns -1 when the line is missing or its text after "=" is not an integer.
            return (line != null) && int.TryParse(line.Substring(name.Length + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : -1;
        }

        private static string GetLine(string output, string prefix)
        {
            // A null reply is treated as empty. The first line that starts with the prefix wins,
            // and because the prefix ends with '=', "Return" does not match a line like
            // "ReturnX=".
            foreach (string line in (output ?? string.Empty).Split('\n'))
            {
                if (line.StartsWith(prefix, StringComparison.Ordinal))
                {
                    // The trailing '\r' is removed so that CRLF and LF replies parse the same way.
                    return line.TrimEnd('\r');
                }
            }
            return null;
        }

        private static void Raise(AdminTransactionCompletedDelegate handler, Code code)
        {
            if (handler != null)
            {
                handler(code);
            }
        }
    }
}
