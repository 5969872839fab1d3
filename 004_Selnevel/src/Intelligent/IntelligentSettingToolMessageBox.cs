/*
 * Builds and shows the tool's message boxes from a message code. Each text is looked up as an
 * application resource whose key is the enum member name, and its placeholders are filled from an
 * optional status text and rule number. The shorter ShowMessage overloads pass an empty status and
 * rule number -1 to the four-argument one, and the int overload reroutes two codes before doing
 * the same. The code decides the buttons, the icon and the display mode, and any exception in the
 * display path is swallowed, so the caller then gets MessageBoxResult.None.
 * ShowMessageWithErrorInfo and GetMessageList use the same resource keys for a detail box and for
 * listing all texts.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common.Tools;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// メッセージ名を格納するクラスを定義する
    /// </summary>
    public class IntelligentSettingToolMessageBox
    {
        /// <summary>
        /// Upper bound on the newline-separated lines kept from a status message; a 25-line status
        /// is cut to its first 20 before formatting.
        /// </summary>
        private const int MAX_STATUS_MESSAGE_NUMBER = 20;

        /// <summary>
        /// Member names double as resource keys through ToString, and their Error, Warning or
        /// Information prefix picks the icon, so renaming a member changes both the text loaded and
        /// the icon shown. Values run consecutively from None = 0, and GetMessageList skips only
        /// the member named None.
        /// </summary>
        public enum MessageCode : int
        {
            None = 0,
            Error_OutOfMemory, // メモリ不足エラー(5000)
            Error_Other, // その他エラー(5010)
            Error_Connection, // 接続エラー(5018)
            Error_LoadSettings, // デフォルト値読み込みエラー(5020)
            Error_ConnectionDestinationNotSafe, // 接続先が不正(5030)
            Warning_Conflict, // 競合エラー(5100)
            Warning_ConflictInSamePC, // 同一ＰＣからの競合エラー(5101)
            Warning_CameraAuthentication, // カメラのユーザ認証エラー(5110)
            Warning_InsifficientPrivilege, // カメラのユーザ権限不足エラー(5112)
            Warning_UrgedRestart, // 機能の再起動を促す(5121)
            Warning_CanNotGetCameraControlRight, // カメラ排他エラー(5130)
            Warning_Intelligent, // 未対応設定を含めて適用しようとした場合(5200)
            Warning_Copy, // コピー先を指定しなかった場合(5210)
            Warning_ApplySettingsWithInvalidSettings, // 有効なルールが存在しない状態で、ルールが有効である事で動作する設定(自動撮影トリガーの変更等）を適用
            Warning_CloseWithoutSaving, // 警告 設定が保存されていません、保存せずに閉じてもよろしいですか？(5230)
            Warning_CouldNotConnect,
            Warning_ImageFlip, // 画像を左右反転する設定にしているとき 機能の自動停止(5250)
            Warning_PasswordChanged, // 警告 パスワード設定を行うと再起動します（5280）
            Information_NotRegist_Add, // 登録されていないルールの変更(5300)
            Information_NotRegist_Edit, // 登録されていないルールの編集中に他のルールを選択(5310)
            Information_AdminConflict, // 管理者競合(5320)
            Information_Update, // アップデート情報(5330)
            Information_InvalidRule, // 有効なルールが存在しない状態で、保存(適用、OK)を行う場合(5340)
            Information_DeleteRule, // 有効なルールが存在しない状態で、ルールを削除(5350)
            Information_CameraPosition1, // カメラの位置異常1(5360)
            Information_CameraPosition2, // カメラの位置異常2(5370)
            Information_NoPreset, // プリセットポジションを検知エリアに指定していない(5390)
            Information_NoSetCameraPosition, // カメラ位置をアクティベートしていない(5400)
            Information_Set_Area, // 登録されていないルールの変更に設定したルール名ルールの新規作成(5410)
            Information_Set_Line, // 登録されていないルールの変更に設定したルール名ルールの新規作成(5410)
            Information_AspectRatio_Changed, // 設定可能な範囲を超えて提示された値を解像度の値と一緒に設定しようとした場合(5430)
            Information_SimpleDetectAreaSetting, // シンプル検知エリア設定処理を行おうとしたとき(5440)
        }

        /// <summary>
        /// Names are resource keys read only by GetMessageList, where Warning_Upload's text is
        /// formatted with a newline argument and the others are taken as stored.
        /// </summary>
        public enum StatusMessageCode : int
        {
            Warning_Mail = 0,
            Warning_Upload,
            Warning_DuplicateRuleName,
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxクラスのインスタンス</param>
        /// <param name="msgCode">メッセージコード</param>
        /// <returns>処理結果</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode)
        {
            // An empty status is not null, so unless the standalone Warning_Copy case applies, the
            // text gets a newline as {0} and the empty string as {1}.
            return ShowMessage(msgBoxEx, msgCode, string.Empty);
        }

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxクラスのインスタンス</param>
        /// <param name="msgCode">メッセージコード</param>
        /// <param name="statusMessage">ステータスメッセージ管理テーブルのメッセージID(この引数の値がnullの場合はメッセージコードによるメッセージID以降のメッセージをメッセージボックスに表示しない</param>
        /// <returns>処理結果</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode, string statusMessage)
        {
            // Rule number -1 means no rule number argument is passed to the text, unless
            // standalone mode forces it to 1.
            return ShowMessage(msgBoxEx, msgCode, statusMessage, -1);
        }
        
        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxクラスのインスタンス</param>
        /// <param name="msgCode">メッセージコード</param>
        /// <param name="statusMessage">ステータスメッセージ管理テーブルのメッセージID(この引数の値がnullの場合はメッセージコードによるメッセージID以降のメッセージをメッセージボックスに表示しない</param>
        /// <param name="ruleNo">ルール番号</param>
        /// <returns>処理結果</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode, string statusMessage,int ruleNo)
        {
            // Stays None when msgBoxEx is null, when any step throws, or for the modeless code,
            // because only Show and ShowTopMost assign it.
            MessageBoxResult msgResult = MessageBoxResult.None;
            int value;
            string disMessage = string.Empty;
            // In standalone launch with connection data present, every message is tied to rule 1;
            // the cast to App here sits outside the try below, so its catch does not cover it.
            if (((App)Application.Current).ConnectionData != null
                && ((App)Application.Current).AppLaunchMode == LaunchModeOnRegistry.LaunchMode.STANDALONE)
            {
                ruleNo = 1;
                // Only an exactly empty status (not null) for Warning_Copy is replaced; "1" then
                // parses as an integer, so the text gets {0} = "1" and {1} = "1".
                if (string.Empty.Equals(statusMessage) && msgCode == MessageCode.Warning_Copy)
                {
                    statusMessage = "1";
                }
            }
            if (msgBoxEx != null)
            {
                try
                {
                    string[] msgs;
                    // Null and empty statuses skip trimming, and a numeric status has no newline,
                    // so it is never cut.
                    if (!string.IsNullOrEmpty(statusMessage))
                    {
                        msgs = statusMessage.Split(new Char[] { '\n' });
                        if (msgs.Length > MAX_STATUS_MESSAGE_NUMBER)
                        {
                            // Example: 23 lines give msgs.Length 23, which is resized to keep
                            // indexes 0 to 19 and rejoined with \n, so the status holds 20 lines.
                            Array.Resize<string>(ref msgs, MAX_STATUS_MESSAGE_NUMBER);
                            statusMessage = string.Join("\n", msgs);
                        }
                    }
                    // Three argument layouts follow. A numeric status such as "3" with rule 2
                    // gives {0} = "3", {1} = "2". Any other non-null status, including empty,
                    // moves to {1} behind a newline in {0}, with the rule number in {2}. A null
                    // status gives {0} = newline and {1} = rule number. If a resource text uses
                    // more placeholders than its layout supplies, string.Format throws and the
                    // catch below suppresses the box.
                    if (int.TryParse(statusMessage, out value))
                    {
                        if (0 < ruleNo)
                        {
                            disMessage = string.Format((string)Application.Current.FindResource(msgCode.ToString()), statusMessage, ruleNo.ToString());
                        }
                        else
                        {
                            disMessage = string.Format((string)Application.Current.FindResource(msgCode.ToString()), statusMessage);
                        }
                    }
                    else if (statusMessage != null)
                    {
                        if (0 < ruleNo)
                        {
                            disMessage = string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n", statusMessage, ruleNo.ToString());
                        }
                        else
                        {
                            disMessage = string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n", statusMessage);
                        }
                    }
                    else
                    {
                        if (0 < ruleNo)
                        {
                            disMessage = string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n", ruleNo.ToString());
                        }
                        else
                        {
                            disMessage = string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n");
                        }
                    }

                    MessageBoxButton msgBtn;
                    // These nine codes get Yes/No buttons, and the answer comes back as the return
                    // value; every other code gets a single OK button.
                    switch (msgCode)
                    {
                        case MessageCode.Error_ConnectionDestinationNotSafe:
                        case MessageCode.Information_NotRegist_Add:
                        case MessageCode.Information_NotRegist_Edit:
                        case MessageCode.Information_AdminConflict:
                        case MessageCode.Information_Update:
                        case MessageCode.Information_InvalidRule:
                        case MessageCode.Information_DeleteRule:
                        case MessageCode.Information_CameraPosition1:
                        case MessageCode.Information_CameraPosition2:
                            msgBtn = MessageBoxButton.YesNo;
                            break;

                        default:
                            msgBtn = MessageBoxButton.OK;
                            break;
                    }

                    MessageBoxImage msgImg = MessageBoxImage.None;
                    // The icon follows the member-name prefix; None matches no prefix and keeps
                    // MessageBoxImage.None.
                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        msgImg = MessageBoxImage.Error;
                    }
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        msgImg = MessageBoxImage.Warning;
                    }
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        msgImg = MessageBoxImage.Information;
                    }

                    // Display mode by code: the invalid-settings warning is shown modelessly and
                    // its result is not captured, so the method returns None for it; four warnings
                    // use the top-most variant; everything else uses a normal Show.
                    switch (msgCode)
                    {
                        // 有効なルールが存在しない状態で、ルールが有効である事で動作する設定
                        // (自動撮影トリガーの変更等）を適用
                        case MessageCode.Warning_ApplySettingsWithInvalidSettings:
                            msgBoxEx.ShowModeless(disMessage, msgBtn, msgImg, true);
                            break;
                        case MessageCode.Warning_UrgedRestart:
                        case MessageCode.Warning_CloseWithoutSaving:
                        case MessageCode.Warning_ImageFlip:
                        case MessageCode.Warning_PasswordChanged:
                            msgResult = msgBoxEx.ShowTopMost(disMessage, msgBtn, msgImg);
                            break;
                        default:
                            msgResult = msgBoxEx.Show(disMessage, msgBtn, msgImg);
                            break;
                    }


                }
                catch (Exception)
                {
                    // no operation
                }
            }
            return msgResult;
        }

        /// <summary>
        /// Shows the code's text, formatted with only a newline as {0}, with errorInfo passed
        /// separately to ShowExcept. The icon follows the same prefix rule as ShowMessage. Nothing
        /// is returned and exceptions are swallowed, so a caller cannot tell whether a box
        /// appeared.
        /// </summary>
        public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
        {
            if (msgBoxEx != null)
            {
                try
                {
                    MessageBoxImage msgImg = MessageBoxImage.None;
                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        msgImg = MessageBoxImage.Error;
                    }
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        msgImg = MessageBoxImage.Warning;
                    }
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        msgImg = MessageBoxImage.Information;
                    }

                    msgBoxEx.ShowExcept(string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n"), msgImg, errorInfo);

                }
                catch
                {
                    // no operation
                }
            }
        }

        /// <summary>
        /// Fills both arrays with resource texts in enum value order, so messageList[i] holds the
        /// text of MessageCode value i + 1. If a lookup throws, a failure in the first loop leaves
        /// both outputs null, and a failure in the second leaves messageList filled and
        /// statusMessageList null.
        /// </summary>
        public static void GetMessageList(out string[] messageList, out string[] statusMessageList)
        {
            messageList = null;
            statusMessageList = null;

            try
            {
                ArrayList messageLst = new ArrayList();
                foreach (MessageCode code in Enum.GetValues(typeof(MessageCode)))
                {
                    if (code.ToString() != "None")
                    {
                        messageLst.Add((string)Application.Current.FindResource(code.ToString()));
                    }
                }

                messageList = (string[])messageLst.ToArray(typeof(string));

                ArrayList statusMessageLst = new ArrayList();
                foreach (StatusMessageCode code in Enum.GetValues(typeof(StatusMessageCode)))
                {
                    if (code == StatusMessageCode.Warning_Upload)
                    {
                        statusMessageLst.Add(string.Format((string)Application.Current.FindResource(code.ToString()), "\n"));
                    }
                    else
                    {
                        statusMessageLst.Add((string)Application.Current.FindResource(code.ToString()));
                    }
                }

                statusMessageList = (string[])statusMessageLst.ToArray(typeof(string));
            }
            catch
            {
                // no operation
            }
        }

        /// <summary>
        /// Entry point for callers that hold the code as an int. The int is cast to MessageCode as
        /// is, and the rule number falls to the -1 default of the three-argument overload.
        /// </summary>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, int msgCode, string statusMessage)
        {
            // Error_Other is sent to the error-info box with the status text as detail. This overload then
            // reports OK, because ShowMessageWithErrorInfo returns no result.
            if (msgCode == (int)IntelligentSettingToolMessageBox.MessageCode.Error_Other)
            {
                IntelligentSettingToolMessageBox.ShowMessageWithErrorInfo(msgBoxEx, (IntelligentSettingToolMessageBox.MessageCode)msgCode, statusMessage);
                return MessageBoxResult.OK;
            }
            else if (msgCode == (int)IntelligentSettingToolMessageBox.MessageCode.Information_NoSetCameraPosition)
            {
                // Information_NoSetCameraPosition ignores the passed status and uses
                // Information_NoPreset's text, formatted with a newline, as its status. That text
                // then goes through the same layout rules as any other status.
                statusMessage = string.Format((string)Application.Current.FindResource(MessageCode.Information_NoPreset.ToString()), "\n");
            }
            return IntelligentSettingToolMessageBox.ShowMessage(msgBoxEx, (IntelligentSettingToolMessageBox.MessageCode)msgCode, statusMessage);
        }
    }
}
