/*
 * Static helpers that show dialogs for the Intelligent setting tool through a MessageBoxEx object.
 * Each MessageCode name is also the key of a string resource found through Application.Current, so
 * renaming an enum member breaks its lookup. ShowMessage formats that text with an optional status
 * text, picks Yes/No or OK buttons from a fixed list of codes and an icon from the name prefix,
 * then shows it in one of three ways. ShowMessageWithErrorInfo passes detail text to an error
 * dialog instead, and GetMessageList returns every resource text for listing. All failures are
 * swallowed rather than thrown to the caller.
 */
using System;
using System.Collections;
using System.Windows;
using Selnevel.SXGATools.Common.Tools;

namespace Selnevel.SXGATools.Intelligent
{
    /// <summary>
    /// Intelligent設定ツールで使うメッセージボックスクラス
    /// </summary>
    public class IntelligentSettingToolMessageBox
    {
        //ステータスメッセージの表示数
        private const int MAX_STATUS_MESSAGE_NUMBER = 20;

        /// <summary>
        /// メッセージコード
        /// </summary>
        public enum MessageCode
        {
            /// <summary>
            /// None has no icon prefix, and GetMessageList leaves it out of the list.
            /// </summary>
            None = 0,
            /// <summary>
            /// メモリ不足のメッセージを表示する
            /// </summary>
            Error_OutOfMemory = 1,
            /// <summary>
            /// 上記以外のエラーメッセージを表示する
            /// </summary>
            Error_Other = 2,
            /// <summary>
            /// カメラに接続できないメッセージを表示する
            /// </summary>
            Error_Connection = 3,
            /// <summary>
            /// カメラから設定情報を取得できないメッセージを表示する
            /// </summary>
            Error_LoadSettings = 4,
            /// <summary>
            /// 接続先のカメラが安全でないメッセージを表示する
            /// </summary>
            Error_ConnectionDestinationNotSafe = 5,
            /// <summary>
            /// 別ツールまたは別PCから競合操作はできないメッセージを表示する
            /// </summary>  
            Warning_Conflict = 6,
            /// <summary>
            /// 同じPCから競合操作はできないメッセージを表示する
            /// </summary>  
            Warning_ConflictInSamePC = 7,
            /// <summary>
            /// カメラの正しいパスワードを入力してくださいの注意メッセージを表示する
            /// </summary>
            Warning_CameraAuthentication = 8,
            /// <summary>
            /// 別ツールと競合するのでユーザ(Administrator)で編集を進めますか？の注意メッセージを表示する
            /// </summary>
            Warning_InsifficientPrivilege = 9,
            /// <summary>
            /// カメラを再起動してください。の注意メッセージを表示する
            /// </summary>
            Warning_UrgedRestart = 10,
            /// <summary>
            /// 設定・確認をおこなうにはカメラ操作権を取得してください。の注意メッセージを表示する
            /// </summary>  
            Warning_CanNotGetCameraControlRight = 11,
            /// <summary>
            /// [1]の警戒メッセージを表示する
            /// </summary>
            Warning_Intelligent = 12,
            /// <summary>
            /// [3]の警戒メッセージを表示する
            /// </summary>
            Warning_Copy = 13,
            /// <summary>
            /// [4]の警戒メッセージを表示する
            /// </summary>
            Warning_Mail = 14,
            /// <summary>
            /// [5]の警戒メッセージを表示する
            /// </summary>
            Warning_Upload = 15,
            /// <summary>
            /// ファイルが存在しませんの警戒メッセージを表示する
            /// </summary>
            Warning_AudioFile = 16,
            /// <summary>
            /// 無効な設定が含まれたまま[適用]しました。の警戒メッセージを表示する
            /// </summary>
            Warning_ApplySettingsWithInvalidSettings = 17,
            /// <summary>
            /// 設定を保存せずに終了しますか？の警戒メッセージを表示する
            /// </summary>
            Warning_CloseWithoutSaving = 18,
            /// <summary>
            /// Intelligent設定ツールに接続できませんの警戒メッセージを表示する
            /// </summary>
            Warning_CouldNotConnect = 19,
            /// <summary>
            /// ディクロードされていませんので「追加」で設定します。よろしいですか？の注意メッセージを表示する
            /// </summary>
            Information_NotRegist_Add = 20,
            /// <summary>
            /// 該当のメッセージなし
            /// </summary>
            Information_NotRegist_Edit = 21,
            /// <summary>
            /// 別ツールと競合するのでユーザ(Administrator)で編集を進めますか？の注意メッセージを表示する
            /// </summary>
            Information_AdminConflict = 22,
            /// <summary>
            /// 情報取得中に更新が発生したメッセージを表示する
            /// </summary>
            Information_Update = 23,
            /// <summary>
            /// 無効なアクション設定ルールがありました。アクション設定ルールの項目から確認してください。の注意メッセージを表示する
            /// </summary>
            Information_InvalidRule = 24,
            /// <summary>
            /// 指定したアクション設定ルール以降を削除します。よろしいですか？の注意メッセージを表示する
            /// </summary>
            Information_DeleteRule = 25,
            /// <summary>
            /// カメラの起動中は誤操作を防止するために
            /// Intelligent設定ツールが以下の動作をすべて満たした場合にカメラを動作させることを推奨するメッセージを表示する
            /// </summary>
            Information_CameraPosition1 = 26,
            /// <summary>
            /// カメラの起動中は誤操作を防止するために
            /// Intelligent設定ツールが以下のいずれかの動作を行った場合にカメラを動作させることを推奨するメッセージを表示する
            /// </summary>
            Information_CameraPosition2 = 27,
            /// <summary>
            /// プリセットに登録できるカメラ位置情報がありません。
            /// </summary>
            Information_NoPreset = 28,
            /// <summary>
            /// カメラを操作できるお知らせメッセージを表示する。
            /// </summary>
            Information_NoSetCameraPosition = 29,
        }

        /// <summary>
        /// StatusBarの表示メッセージコード
        /// </summary>
        public enum StatusMessageCode
        {
            /// <summary>
            /// すでに同じ名前があります。
            /// </summary>
            Warning_DuplicateRuleName = 0,
            /// <summary>
            /// メール
            /// </summary>
            Warning_Mail = 1,
            /// <summary>
            /// アップロード
            /// </summary>
            Warning_Upload = 2,
            /// <summary>
            /// 音声ファイル
            /// </summary>
            Warning_AudioFile = 3,
            /// <summary>
            /// 自動バックアップ
            /// </summary>
            Warning_Copy = 4,
            /// <summary>
            /// パン、チルト、ズームの他の画面への反映
            /// </summary>
            Information_NoSetCameraPosition = 5,
        }



        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxExオブジェクト</param>
        /// <param name="msgCode">メッセージコード</param>
        /// <returns>選択ボタン</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode)
        {
            // An empty status text is not split, fails the number check and is formatted with "\n"
            // as {0} and an empty {1}.
            return ShowMessage(msgBoxEx, msgCode, string.Empty);
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxExオブジェクト</param>
        /// <param name="msgCode">メッセージコード</param>
        /// <returns>選択ボタン</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode, string statusMessage)
        {
            //選択ボタン
            MessageBoxResult buttonType = MessageBoxResult.None;

            //ステータスメッセージ
            int statusMsgNum;
            // Stays empty only until the try block formats it; the dialog is never shown with an
            // empty text unless formatting succeeds.
            string message = string.Empty;

            // A null MessageBoxEx shows nothing and the method returns MessageBoxResult.None.
            if (msgBoxEx != null)
            {
                try
                {
                    // Keeps at most MAX_STATUS_MESSAGE_NUMBER lines. For example, 25 lines split
                    // on '\n' become the first 20, joined again with "\n".
                    if (!string.IsNullOrEmpty(statusMessage))
                    {
                        //ステータスメッセージを改行で分割する
                        string[] arrayStatus = statusMessage.Split('\n');
                        if (arrayStatus.Length > MAX_STATUS_MESSAGE_NUMBER)
                        {
                            //表示数だけ残して、それ以降を削除する
                            Array.Resize<string>(ref arrayStatus, MAX_STATUS_MESSAGE_NUMBER);

                            //配列を結合して、複数行のメッセージを作成する
                            statusMessage = string.Join("\n", arrayStatus);
                        }
                    }

                    //パラメータが数値かどうか
                    if (int.TryParse(statusMessage, out statusMsgNum))
                    {
                        // A status text that parses as an int, such as "3", fills {0} in the
                        // resource text directly, with no line break argument.
                        message = string.Format((string)Application.Current.FindResource(msgCode.ToString()), statusMessage);
                    }
                    else
                    {
                        // Any other text fills {1}, with "\n" as {0}, so the resource text decides
                        // where the break and the detail appear.
                        if (statusMessage != null)
                        {
                            // int.TryParse returns false for null, so a null status text reaches
                            // this check rather than the numeric branch.
                            message = string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n", statusMessage);
                        }
                        else
                        {
                            // With only one argument, a resource text that refers to {1} throws
                            // FormatException here, and the catch turns that into a None result
                            // without a dialog.
                            message = string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n");
                        }
                    }

                    //ボタン
                    MessageBoxButton buttons;
                    // Only the codes listed here get Yes and No; every other code, including all
                    // other Error and Warning codes, gets a single OK button.
                    switch (msgCode)
                    {
                        //はい・いいえのメッセージボタンを設定
                        case MessageCode.Error_ConnectionDestinationNotSafe:
                        // Error_ConnectionDestinationNotSafe above is the only Error code that
                        // asks a Yes/No question.
                        case MessageCode.Information_NotRegist_Add:
                        case MessageCode.Information_NotRegist_Edit:
                        case MessageCode.Information_AdminConflict:
                        case MessageCode.Information_Update:
                        case MessageCode.Information_InvalidRule:
                        case MessageCode.Information_DeleteRule:
                        case MessageCode.Information_CameraPosition1:
                        case MessageCode.Information_CameraPosition2:
                            buttons = MessageBoxButton.YesNo;
                            break;
                        default:
                            buttons = MessageBoxButton.OK;
                            break;
                    }

                    // アイコンのイメージを設定
                    MessageBoxImage iconKind = MessageBoxImage.None;
                    // The icon comes from the enum name's prefix: Error gives Hand, Warning gives
                    // Exclamation and Information gives Asterisk. A code whose name has none of
                    // these prefixes, such as None, keeps MessageBoxImage.None.
                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        iconKind = MessageBoxImage.Hand;
                    }
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        iconKind = MessageBoxImage.Exclamation;
                    }
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        iconKind = MessageBoxImage.Asterisk;
                    }

                    //メッセージボックスを表示し、選択したボタンを返す
                    switch (msgCode)
                    {
                        // The modeless dialog returns nothing to this method, so buttonType stays
                        // None and the caller cannot read a choice for this code.
                        case MessageCode.Warning_ApplySettingsWithInvalidSettings:
                            msgBoxEx.ShowModeless(message, buttons, iconKind);
                            break;
                        case MessageCode.Warning_UrgedRestart:
                        case MessageCode.Warning_CloseWithoutSaving:
                            // These two codes use the top-most display, whose result is cast to
                            // MessageBoxResult before it is returned.
                            buttonType = (MessageBoxResult)msgBoxEx.ShowTopMost(message, buttons, iconKind);
                            break;
                        default:
                            buttonType = msgBoxEx.Show(message, buttons, iconKind);
                            break;
                    }

                }
                catch (Exception)
                {
                    // 例外時は何も返さない 
                }
            }

            // None is returned when msgBoxEx is null, when anything above throws, or when the
            // dialog was modeless.
            return buttonType;
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxExオブジェクト</param>
        /// <param name="msgCode">メッセージコード</param>
        public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
        {
            // With a null MessageBoxEx nothing is shown, and there is no return value to signal
            // it.
            if (msgBoxEx != null)
            {
                try
                {
                    // アイコンのイメージを設定
                    MessageBoxImage iconKind = MessageBoxImage.None;
                    // Uses the same name-prefix icon mapping as ShowMessage.
                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        iconKind = MessageBoxImage.Hand;
                    }
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        iconKind = MessageBoxImage.Exclamation;
                    }
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        iconKind = MessageBoxImage.Asterisk;
                    }
                    // The resource text gets only "\n" as {0}, while errorInfo goes to ShowExcept
                    // as separate detail. Unlike the status text in ShowMessage, errorInfo is not
                    // cut to 20 lines.
                    msgBoxEx.ShowExcept(string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n"), iconKind, errorInfo);
                }
                catch
                {
                    // 例外時は何も返さない 
                }
            }
        }

        /// <summary>
        /// メッセージコードの一覧表を取得する
        /// </summary>
        /// <param name="messageList">一覧表のメッセージ配列</param>
        /// <param name="statusMessageList">一覧表のステータスメッセージ配列</param>
        public static void GetMessageList(out string[] messageList, out string[] statusMessageList)
        {
            // Both outputs start as null, so a caller must check for null after a failure.
            messageList = null;
            statusMessageList = null;

            // If the status loop fails, messageList has already been assigned while
            // statusMessageList stays null.
            try
            {
                //メッセージ一覧をArrayListに追加する
                ArrayList arrList = new ArrayList();
                // Enum.GetValues returns codes in value order. Because None is skipped,
                // messageList[i] holds the text for code value i + 1, for example index 0 for
                // Error_OutOfMemory.
                foreach (MessageCode code in Enum.GetValues(typeof(MessageCode)))
                {
                    // Only None is left out; every other code needs a matching resource, or
                    // FindResource throws and the lists are not built.
                    if (code.ToString() != MessageCode.None.ToString())
                    {
                        arrList.Add((string)Application.Current.FindResource(code.ToString()));
                    }
                }

                //ArrayListに格納されているオブジェクトを文字列に変換
                messageList = (string[])arrList.ToArray(typeof(string));

                //ステータスメッセージ一覧をArrayListに追加する
                {
                    // StatusMessageCode starts at 0 with no gaps, so each index in
                    // statusMessageList equals the code's value.
                    ArrayList arrListStatus = new ArrayList();
                    foreach (StatusMessageCode code in Enum.GetValues(typeof(StatusMessageCode)))
                    {
                        // Resources are keyed by name only, so status codes that share a name with
                        // a MessageCode, such as Warning_Mail or Warning_Copy, read the same
                        // resource entry as that message code.
                        arrListStatus.Add((string)Application.Current.FindResource(code.ToString()));
                    }

                    //ArrayListに格納されているオブジェクトを文字列に変換
                    statusMessageList = (string[])arrListStatus.ToArray(typeof(string));
                }
            }
            catch
            {
                // 例外時は何も返さない 
            }

        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxExオブジェクト</param>
        /// <param name="msgCode">メッセージコード</param>
        /// <returns>選択ボタン</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, int msgCode, string statusMessage)
        {
            // The int overload sends Error_Other to the error-details dialog with the status
            // text as detail and always reports OK. It does not wait for a user choice.
            if (msgCode == (int)MessageCode.Error_Other)
            {
                // The error-details path has no buttons to choose from, so the fixed OK result
                // comes from this method, not from the user.
                ShowMessageWithErrorInfo(msgBoxEx, (MessageCode)msgCode, statusMessage);
                return MessageBoxResult.OK;
            }
            else
            {
                // The int is cast without range checks. An undefined value's ToString() is its
                // number, so the resource lookup by that key fails, the exception is caught, and
                // None is returned.
                return ShowMessage(msgBoxEx, (MessageCode)msgCode, statusMessage);
            }
        }

    }
}
