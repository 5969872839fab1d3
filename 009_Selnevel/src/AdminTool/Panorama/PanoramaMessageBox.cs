/*
 * Shows application message boxes through a MessageBoxEx, taking the text, buttons and icon from a
 * MessageCode. Each code's text is an application resource keyed by the enum member's name and
 * formatted with a line break as argument {0}. The icon follows the name's Error, Warning or
 * Information prefix. The int overload sends Error_Other to ShowMessageWithErrorInfo, which shows
 * added error text, and every other code to the plain ShowMessage. GetMessageList collects the
 * texts of all codes except None.
 */
using System.Collections;
using System.Windows;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Panorama
{
    /// <summary>
    /// アプリケーション共通で使用するメッセージダイアログ用クラス
    /// </summary>
    public class PanoramaMessageBox
    {
        /// <summary>
        /// メッセージコード
        /// </summary>
        public enum MessageCode
        {
            /// <summary>何も表示しない時に使用（ダミー）</summary>
            None,
            /// <summary>エラーメッセージ[その他]</summary>
            Error_Other,
            /// <summary>エラーメッセージ[アプリケーションが支障をきたすようなメモリエラー]</summary>
            Error_OutOfMemory,
            /// <summary>エラーメッセージ[ログイン処理の失敗]</summary>
            Error_LoginFailed,
            /// <summary>エラーメッセージ[データの保存に失敗]</summary>
            Error_SaveFileFailed,
            /// <summary>エラーメッセージ[ファイル読み込みに失敗]</summary>
            Error_ReadFileFailed,
            /// <summary>エラーメッセージ[撮影に失敗]</summary>
            Error_ShootImageFailed,
            /// <summary>警告メッセージ[制御権（操作権限）不足]</summary>
            Warning_InsifficientPrivilege,
            /// <summary>警告メッセージ[別釦で撮影中]</summary>
            Warning_Panorama_Conflict,
            /// <summary>警告メッセージ[同一PC内での別処理との機能競合]</summary>
            Warning_ConflictInSamePC,
            /// <summary>警告メッセージ[再起動を促すメッセージ]</summary>
            Warning_UrgedRestart,
            /// <summary>警告メッセージ[認証処理に失敗]</summary>
            Warning_CameraAuthentication,
            /// <summary>エラーメッセージ[接続失敗]</summary>
            Error_Connection,
            /// <summary>警告メッセージ[実行速度が出ないかもしれない]</summary>
            Warning_ReadOtherThanJPEG,
            /// <summary>警告メッセージ[ファイルサイズが大きすぎる警告]</summary>
            Warning_TooLargerFile,
            /// <summary>エラーメッセージ[管理ツール上での設定ファイルの中身が無効]</summary>
            Error_LoadSettings,
            /// <summary>警告メッセージ[カメラ制御権を取得できない]</summary>
            Warning_CanNotGetCameraControlRight,
            /// <summary>警告メッセージ[未保存の状態でアプリケーションを閉じる場合の警告]</summary>
            Warning_CloseWithoutSaving,
            /// <summary>エラーメッセージ[接続失敗]アップロード先に接続する場合[管理者モードのみ]安全性の低いSSL暗号の設定]</summary>
            Error_ConnectionDestinationNotSafe,
            /// <summary>情報メッセージ[管理者モードのみ]未ログイン状態からの更新処理時に、ログインを実行したカメラと現在接続している別カメラの機種が違った場合の警告]</summary>
            Information_AdminConflict,
            /// <summary>情報メッセージ[一般モードのみ]未ログイン状態からの更新処理を行う場合に、ログインを促す確認メッセージ]</summary>
            Information_NotLogin,
            /// <summary>情報メッセージ[管理者モードのみ]ブラウズユーザ選択時に、ログイン処理を促すメッセージ]</summary>
            Information_ConfirmLogin,
            /// <summary>情報メッセージ[管理者モードのみ]データ削除を促すメッセージ]</summary>
            Information_ConfirmDelete,
            /// <summary>警告メッセージ[復旧後に実施する警告]</summary>
            Warning_CouldNotConnect,
            /// <summary>警告メッセージ[画像反転状態に関する警告]</summary>
            Warning_ImageFlip,
            /// <summary>警告メッセージ[パスワード変更に関する警告]</summary>
            Warning_PasswordChanged,
        }

        /// <summary>
        /// メッセージボックスの表示
        /// </summary>
        /// <param name="msgCode">メッセージコード</param>
        /// <returns>メッセージボックスの返り値</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode)
        {
            // None is returned, and nothing is shown, when no box is given or the code is None.
            MessageBoxResult result = MessageBoxResult.None;

            if (msgBoxEx != null && msgCode != MessageCode.None)
            {
                // The resource string is used as a format string, so any {0} in it becomes a line
                // break. A missing key makes FindResource throw.
                string displayText = string.Format(
                    (string)Application.Current.FindResource(msgCode.ToString()),
                    "\n"
                    );

                // OK alone and no icon are the defaults. Only the codes listed below ask the user
                // for a choice.
                MessageBoxButton buttons = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.None;

                //個別の引数を指定
                switch (msgCode)
                {
                    case MessageCode.Error_ConnectionDestinationNotSafe:    //YES,Noボタンを表示する
                    case MessageCode.Information_AdminConflict:    //YES,Noボタンを表示する
                        buttons = MessageBoxButton.YesNo;
                        break;
                    case MessageCode.Information_NotLogin:    //OK,CANCELボタンを表示する
                    case MessageCode.Information_ConfirmLogin:    //OK,CANCELボタンを表示する
                    case MessageCode.Information_ConfirmDelete:    //OK,CANCELボタンを表示する
                        buttons = MessageBoxButton.OKCancel;
                        break;
                }

                // The icon depends only on the name prefix, so a new code needs one of these three
                // prefixes to get an icon.
                if (msgCode.ToString().StartsWith("Error"))               //Error
                {
                    icon = MessageBoxImage.Hand;
                }
                else if (msgCode.ToString().StartsWith("Warning"))          //Warning
                {
                    icon = MessageBoxImage.Exclamation;
                }
                else if (msgCode.ToString().StartsWith("Information"))      //Information
                {
                    icon = MessageBoxImage.Asterisk;
                }

                // 最前面に表示する警告メッセージ
                switch (msgCode)
                {
                    // These four warnings are shown topmost; every other code uses the normal
                    // Show.
                    case MessageCode.Warning_UrgedRestart:
                    case MessageCode.Warning_CloseWithoutSaving:
                    case MessageCode.Warning_ImageFlip:
                    case MessageCode.Warning_PasswordChanged:
                        result = msgBoxEx.ShowTopMost(displayText, buttons, icon);
                        break;

                    default:
                        result = msgBoxEx.Show(displayText, buttons, icon);
                        break;
                }
            }

            return result;
        }

        public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
        {
            if (msgBoxEx != null)
            {
                // Any exception, including a missing resource key, is swallowed. A failure here
                // shows nothing and reports nothing to the caller.
                try
                {
                    MessageBoxImage icon = MessageBoxImage.None;
                    if (msgCode.ToString().StartsWith("Error"))               //Error
                    {
                        icon = MessageBoxImage.Hand;
                    }
                    else if (msgCode.ToString().StartsWith("Warning"))          //Warning
                    {
                        icon = MessageBoxImage.Exclamation;
                    }
                    else if (msgCode.ToString().StartsWith("Information"))      //Information
                    {
                        icon = MessageBoxImage.Asterisk;
                    }
                    string displayText = string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n");
                    // The text is shown together with errorInfo through ShowExcept, which takes no
                    // button choice.
                    msgBoxEx.ShowExcept(displayText, icon, errorInfo);
                }
                catch
                {

                }
            }
        }

        public static void GetMessageList(out string[] messageList, out string[] statusMessageList)
        {
            messageList = null;
            statusMessageList = null;

            ArrayList list = new ArrayList();
            // GetEnumValues returns values in numeric order. That matches declaration order here,
            // since no member sets an explicit value.
            foreach (MessageCode msgCode in typeof(MessageCode).GetEnumValues())
            {
                if (msgCode.ToString() != "None")
                {
                    list.Add((string)Application.Current.FindResource(msgCode.ToString()));
                }
            }

            messageList = (string[])list.ToArray(typeof(string));
        }

        /// <summary>インテグレータからメッセージ表示を呼び出す</summary>
        /// <param name="msgCode">表示するメッセージコード</param>
        /// <param name="statusMessage">表示するステータスメッセージ</param>
        /// <returns>メッセージボックスの返り値</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, int msgCode, string statusMessage)
        {
            // Error_Other always reports OK after the error-info dialog, whatever the user did.
            // Any other integer is cast to MessageCode without a range check.
            if (msgCode == (int)MessageCode.Error_Other)
            {
                ShowMessageWithErrorInfo(msgBoxEx, (MessageCode)msgCode, statusMessage);
                return MessageBoxResult.OK;
            }
            else
            {
                return ShowMessage(msgBoxEx, (MessageCode)msgCode);
            }
        }
    }
}
