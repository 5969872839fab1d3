/*
 * Extends AdminSetManager for the admin command channel. Get builds a GET request with the current
 * language and hands it to adminSet. AdminCompleted turns each finished command's text output into
 * a result Code and calls the completion callback for that command kind. Open, save and close are
 * told apart by comparing the parameter with the base class's OpenParam, SaveParam and CloseParam,
 * while set, get and exist use flags on the parameter. GET output is parsed by GetStringValue into
 * URL-decoded field and value pairs, with the field name taken after the Val prefix.
 */
using System;
using System.Linq;
using System.Web;
using System.Collections.Generic;

using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;

namespace Selnevel.Intelligent.NetWork.AdminSet
{
    public class IntelligentAdmin : AdminSetManager
    {
        /// <summary>
        /// IT2 HTTPアドミンSETの拡張フィールドの接頭辞
        /// </summary>
        public const string PREFIX_FIELD = "Val";

        /// <summary>
        /// 改行文字
        /// </summary>
        public const string LF = "\n";

        /// <summary>
        /// イコール文字
        /// </summary>
        public const string EQUAL = "=";

        // Add for AdminSet Language[2011/10/06]---Start
        public static string LangName{get;set;}
        // Add for AdminSet Language[2011/10/06]---End
        
        public IntelligentAdmin(ConnectionData connectionData)
            : base(connectionData)
        {
        }

        /// <summary>
        /// AdminSetコマンドのGET処理を開始します。
        /// </summary>
        /// <param name="items">GET処理を取得するアイテムです。複数指定する場合はカンマ区切りで指定します。</param>
        public bool Get(string items)
        {
            // Delegates with no request settings.
            return Get(items, null);
        }

        /// <summary>
        /// AdminSetコマンドのGET処理を開始します。
        /// </summary>
        /// <param name="items">GET処理を取得するアイテムです。複数指定する場合はカンマ区切りで指定します。</param>
        /// <param name="requestSetting">リクエスト設定情報オブジェクトです。</param>
        public bool Get(string items, RequestSettings requestSetting)
        {
            AdminSetParameter param = new AdminSetParameter();
            param.Em = 2;   // GET search は 2　固定値
            param.El = items;
            // LangName is static, so one assignment applies to every instance; if it was never
            // set, Lg is null.
            param.Lg = GetCurrentLanguage();

            // Only reports whether the request was started; the values arrive later through
            // GetCompleted, called from AdminCompleted.
            if (adminSet.StartAdminSet(param, requestSetting))
            {
                return true;
            }

            return false;
        }

        public void CloseConnection()
        { 
        }
        
        protected override string GetCurrentLanguage()
        {
            return LangName;
        }

        /// <summary>
        /// AdminSetコマンドの実行が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="param">実行したパラメータが格納されています。</param>
        /// <param name="output">AdminSetコマンドからの出力データ文字列です。</param>
        protected override void AdminCompleted(AdminSetParameter param, string output)
        {
            int returnCode;
            // Error is the fallback: a successful command result whose returnCode is not 0, 1 or 2
            // keeps it.
            AdminSetManager.Code mode = Code.Error;

            // CommandResult=0 Return=0の場合は、再起動が行われるかによって分けて返却する
            switch (base.GetCommandResult(output, out returnCode))
            {
                case CommandResult.Success:
                    if (returnCode == 0)
                    {
                        // SaveParam が指定されていて、かつ AdminSetManager.Rebootに取得したReboot要求の値が1を返却していれば
                        // 次の状態を送るリブーティングを要求するコードを送る。
                        if (param.Equals(base.SaveParam) && base.GetRebootStatus(output) == 1)
                        {
                            // Reboot applies only to a successful SAVE whose output reports a
                            // reboot status of 1; other successful commands report Success.
                            mode = AdminSetManager.Code.Reboot;
                        }
                        else
                        {
                        mode = AdminSetManager.Code.Success;
                        }
                    }
                    else if (returnCode == 1)
                    {
                        mode = AdminSetManager.Code.AdminAlreadyOpen;
                    }
                    else if(returnCode == 2)
                    {
                        mode = AdminSetManager.Code.AdminIsNotOpen;
                    }
                    break;

                // CommandResult=-1 Return=Xの場合は通信処理自体がうまくいかなかった事を表している。
                case CommandResult.Failed:
                    mode = AdminSetManager.Code.CommandFailed;
                	break;
                    
                // CommandResult=-2 の場合は結果が不確定である事を表している。
                case CommandResult.UncertainResult:
                    mode = AdminSetManager.Code.UncertainResult;
                	break;
                    
                default:
                    mode = AdminSetManager.Code.Error;
                    break;
            }
            
            // アドミンSET中断コマンドが発行されていたら。
            if (isAbort)
            {
                // With an abort pending, only a successful SAVE keeps its code and leaves isAbort
                // set. Any other command, or a failed SAVE, becomes AbortCommand and clears the
                // flag.
                if (!param.Equals(base.SaveParam) || mode != AdminSetManager.Code.Success)
                {
                    mode = AdminSetManager.Code.AbortCommand;
                    // 中断コマンドの実行を完了させる。
                    isAbort = false;
                }
            }

            // OPENコマンドの場合。
            if (param.Equals(base.OpenParam) && OpenCompleted != null)
            {
                // isOpen changes only when an OpenCompleted handler is attached; without one, this
                // branch is skipped and the later branches are tested instead.
                isOpen = mode == AdminSetManager.Code.Success;
                OpenCompleted(mode);
            }
            // SAVEコマンドの場合。
            else if (param.Equals(base.SaveParam) && SaveCompleted != null)
            {
                SaveCompleted(mode);
            }
            // CLOSEコマンドの場合。
            else if (param.Equals(base.CloseParam) && CloseCompleted != null)
            {
                CloseCompleted(mode);
            }
            // SETコマンドの場合。
            else if (param.IsSetParam && SetCompleted != null)
            {
                string[] settings = param.Settings;
                string[] fields = new string[settings.Length];
                string[] values = new string[settings.Length];
                for (int i = 0; i < settings.Length; i++)
                {
                    // The field keeps its raw text and only the value is URL-decoded: 'Name=a%20b'
                    // gives field 'Name' and value 'a b'.
                    int eqIndex = settings[i].IndexOf('=');
                    fields[i] = settings[i].Remove(eqIndex);
                    values[i] = HttpUtility.UrlDecode(settings[i].Remove(0, eqIndex + 1));
                }

                SetCompleted(mode, fields, values);
            }
            // GETコマンドの場合。
            else if (param.IsGetParam && GetCompleted != null)
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();

                int currentIndex = 0;
                // When the last line has no line feed, GetStringValue sets currentIndex to -1
                // while still returning true; the next call then fails inside its try block and
                // ends the loop.
                while (currentIndex < output.Length)
                {
                    string field, value;
                    if (!GetStringValue(output, out field, out value, ref currentIndex))
                    {
                        break;
                    }
                    dictionary.Add(field, value);
                }

                // Keys and Values enumerate in matching order, so fields[i] pairs with values[i].
                GetCompleted(mode, dictionary.Keys.ToArray(), dictionary.Values.ToArray());
            }
            // EXISTコマンドの場合。
            else if (param.IsExistParam && ExistCompleted != null)
            {
                // Exist results follow the order of the requested item list, not the output; each
                // item gets its code's enumerator name as a string.
                string[] fields = param.El.Split(',');
                string[] settings = new string[fields.Length];
                // 取得コード
                AdminSetManager.ExistCode code = new AdminSetManager.ExistCode();
                for (int i = 0; i < fields.Length; i++)
                {
                    // 存在確認をやって取得コードを代入
                    base.GetExistCode(output, fields[i], ref code);
                    // 列挙子を文字列で取得
                    settings[i] = code.ToString();
                }


                // MS変更のために追加 [2013/03/21]
                if(mode == Code.AdminAlreadyOpen)
                {
                    // Only the EXIST path maps AdminAlreadyOpen to Success, and it runs after the
                    // abort check, so an AbortCommand result is kept.
                    mode = Code.Success;
                }
                // MS変更のために追加 [2013/3/21]---End

                // 返却
                ExistCompleted(mode, fields, settings);
            }
        }

        /// <summary>
        /// 出力フォーマット「ValName=VALUE」からその文字列を切り出すメソッドです。
        /// </summary>
        /// <param name="output">文字列探索する出力データ文字列</param>
        /// <param name="field">文字列出力のためのフィールド</param>
        /// <param name="value">文字列出力のための値</param>
        /// <param name="offset">現在の探索済み位置</param>
        /// <returns>検索に成功していれば true、失敗なら false</returns>
        protected bool GetStringValue(string output, out string field, out string value, ref int offset)
        {
            field = string.Empty;
            value = string.Empty;

            try
            {
                // Searches for the next Val prefix from offset: for output 'ValName=a%20b\n' at
                // offset 0, the field is 'Name', the value is 'a b', and offset moves to the line
                // feed at 13.
                int valStart = output.IndexOf(PREFIX_FIELD, offset);
                if (valStart >= 0)
                {
                    valStart += PREFIX_FIELD.Length;

                    int eqIndex = output.IndexOf(EQUAL, valStart);
                    if (eqIndex >= 0)
                    {
                        field = output.Substring(valStart, eqIndex - valStart);

                        int lfIndex = output.IndexOf(LF, eqIndex);
                        // A value with no following line feed is returned empty rather than read
                        // to the end.
                        value = (lfIndex >= 0) ? HttpUtility.UrlDecode(output.Substring(eqIndex + 1, lfIndex - eqIndex - 1)) : string.Empty;

                        // Offset lands on the line feed, not past it, which is enough because the
                        // next search looks for the prefix.
                        offset = lfIndex;
                        return true;
                    }
                }
            }
            catch
            {
            }

            // No match and any caught exception both end here, with offset -1 and empty field and
            // value.
            offset = -1;
            return false;
        }
    }
}
