/*
 * Builds dialog text from WPF application resources keyed by MessageCode names and shows it
 * through a MessageBoxEx instance. The enum name drives the display: its Error/Warning/Information
 * prefix picks the icon, a few codes pick YesNo or OKCancel buttons, and some codes are shown
 * modeless or top-most instead of as a normal modal box. Optional status text is cut to 20 lines
 * and placed into the resource string's {1} slot, with a newline in its {0} slot. The int overload
 * maps a raw number onto MessageCode, routing Error_Other to the error-info dialog. GetMessageList
 * reads every message resource back as two string arrays.
 */
using System;
using System.Linq;
using System.Windows;
using Selnevel.SXGATools.Common.Tools;

namespace Selnevel.SXGATools.Preset
{
    /// <summary>
    /// メッセージ処理クラス
    /// </summary>
    public class PresetMessageBox
    {
        /// <summary>
        /// 最大表示件数
        /// </summary>
        private const int MAX_STATUS_MESSAGE_NUMBER = 20;


        /// <summary>
        /// Messageボックスのコード
        /// </summary>
        public enum MessageCode
        {
	        /// <summary>
	        /// なし
	        /// </summary>
	        None = 0,
	        /// <summary>
	        /// メモリ不足
	        /// </summary>
	        Error_OutOfMemory = 1,
	        /// <summary>
	        /// その他のエラー
	        /// </summary>
	        Error_Other = 2,
	        /// <summary>
	        /// 接続エラー
	        /// </summary>
            Error_Connection = 3,
	        /// <summary>
	        /// プリセット設定ロードエラー
	        /// </summary>
            Error_LoadSettings = 4,
            /// <summary>
            /// 接続先がセーファーモードエラー
            /// </summary>
            Error_ConnectionDestinationNotSafe = 5,

	        /// <summary>
	        /// 他ユーザ競合
	        /// </summary>
            Warning_Conflict = 6,
	        /// <summary>
	        /// 他アプリ起動で競合
	        /// </summary>
            Warning_ConflictInSamePC = 7,
	        /// <summary>
	        /// カメラ認証スキップ警告
	        /// </summary>
            Warning_CameraAuthentication = 8,
	        /// <summary>
	        /// 権限不足
	        /// </summary>
            Warning_InsifficientPrivilege = 9,
	        /// <summary>
	        /// 再起動促し
	        /// </summary>
            Warning_UrgedRestart = 10,
	        /// <summary>
	        /// 無効な設定値
	        /// </summary>
            Warning_InvalidPresetSettings = 11,
	        /// <summary>
	        /// 保存を行わずに終了
	        /// </summary>
            Warning_CloseWithoutSaving = 12,
            /// <summary>
            /// 接続を試みたが切断されたので操作画面を開かない
            /// </summary>
            Warning_CouldNotConnect = 13,

	        /// <summary>
	        /// 管理ユーザ競合
	        /// </summary>
            Information_AdminConflict = 14,
	        /// <summary>
	        /// プリセット設定値変更
	        /// </summary>
            Information_PresetSettingChanged = 15,
	        /// <summary>
	        /// 他アプリ起動で競合したがそのまま適用
	        /// </summary>
            Information_ApplySettingsWithOutsidePresetAndHome = 16,
	        /// <summary>
	        /// Maxに設定したが光学テレ端となる設定をした
	        /// </summary>
            Information_SetToMaxOpticalTele = 17,
        }

        /// <summary>
        /// Statusメッセージバーのコード
        /// </summary>
        private enum StatusMessageCode
        {
            /// <summary>
            /// プリセット名重複
            /// </summary>
            Other_PresetNameRepetitionErrorStatusMessage = 0,
            /// <summary>
            /// 範囲外エラー
            /// </summary>
            Other_OverRengeStatusMessage = 1,
            /// <summary>
            /// PTZ入力エラー
            /// </summary>
            Other_PTZNoInputErrorStatusMessage = 2,
            /// <summary>
            /// PTZ入力形式エラー
            /// </summary>
            Other_PTZFormatErrorStatusMessage = 3,
            /// <summary>
            /// チルト(上)エラー
            /// </summary>
            Other_TiltTopErrorStatusMessage = 4,
            /// <summary>
            /// チルト(下)エラー
            /// </summary>
            Other_TiltBottomErrorStatusMessage = 5,
            /// <summary>
            /// パン(左)エラー
            /// </summary>
            Other_PanLeftErrorStatusMessage = 6,
            /// <summary>
            /// パン(右)エラー
            /// </summary>
            Other_PanRightErrorStatusMessage = 7,
            /// <summary>
            /// ズーム(テレ)エラー
            /// </summary>
            Other_ZoomTeleErrorStatusMessage = 8,
            /// <summary>
            /// ズーム(ワイド)エラー
            /// </summary>
            Other_ZoomWideErrorStatusMessage = 9,
        }


        /// <summary>
        /// Messageボックスのメッセージを表示する
        /// </summary>
        /// <param name="msgBoxEx">Messageボックスクラスのインスタンス</param>
        /// <param name="msgCode">表示するメッセージTAG</param>
        /// <returns>ダイアログの戻り値</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode)
        {
            // An empty status text makes the resource's {1} placeholder render as nothing, so only
            // the fixed message and its newline slot remain.
            return ShowMessage(msgBoxEx, msgCode, string.Empty);
        }

        /// <summary>
        /// Messageボックスのメッセージを表示する
        /// </summary>
        /// <param name="msgBoxEx">Messageボックスクラスのインスタンス</param>
        /// <param name="msgCode">表示するメッセージTAG</param>
        /// <param name="statusMessage">エラーステータスメッセージ表示文</param>
        /// <returns>ダイアログの戻り値</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode, string statusMessage)
        {
            // Stays None when msgBoxEx is null, when anything inside the try throws, or when the
            // box is shown modeless, so None cannot be told apart from a dialog that was never
            // shown.
            MessageBoxResult result = MessageBoxResult.None;


            // With no MessageBoxEx instance nothing is displayed and no resource lookup happens.
            if (msgBoxEx != null)
            {
                try
                {
                    // 表示件数をオーバした場合は制限
                    string[] itemList;

                    // Null or empty status text skips truncation; string.Format then treats a null
                    // argument as empty.
                    if (!string.IsNullOrEmpty(statusMessage))
                    {
                        // Splits on '\n' only, so text with "\r\n" endings keeps a trailing '\r'
                        // on each piece, which the later Join keeps unchanged.
                        itemList = statusMessage.Split('\n');

                        // Example: 25 status lines give 25 items; the array is shrunk to the first
                        // 20 and rejoined, and the last 5 are dropped with no marker that text was
                        // removed.
                        if (itemList.Length > MAX_STATUS_MESSAGE_NUMBER)
                        {
                            Array.Resize<string>(ref itemList, MAX_STATUS_MESSAGE_NUMBER);
                            statusMessage = string.Join("\n", itemList);
                        }
                    }

                    // The resource key is the enum name, e.g. "Warning_Conflict". A missing key
                    // (FindResource throws) or a non-string resource (the cast throws) lands in
                    // the catch below, so no dialog appears and None is returned.
                    string msgText = string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n", statusMessage);
                    MessageBoxButton button = MessageBoxButton.OK;
                    MessageBoxImage image = MessageBoxImage.None;

                    // Only these four codes ask the user a question; every other code, including
                    // Error_Other, gets a single OK button.
                    switch (msgCode)
                    {
                        case MessageCode.Error_ConnectionDestinationNotSafe:
                        case MessageCode.Information_AdminConflict:
                            button = MessageBoxButton.YesNo;
                            break;
                        case MessageCode.Information_PresetSettingChanged:
                        case MessageCode.Information_ApplySettingsWithOutsidePresetAndHome:
                            button = MessageBoxButton.OKCancel;
                            break;
                        default:
                        break;
                    }

                    // アイコン
                    // Error
                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        image = MessageBoxImage.Error;
                    }
                    // Warning
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        image = MessageBoxImage.Warning;
                    }
                    // Information
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        image = MessageBoxImage.Information;
                    }

                    // Display mode is chosen separately from buttons and icon, so a code can keep
                    // its buttons while changing how the window is shown.
                    switch( msgCode )
                    {
                    case MessageCode.Warning_InvalidPresetSettings:
                            // The modeless call returns nothing here, so result stays None and the
                            // caller cannot learn what the user clicked for this code.
                            msgBoxEx.ShowModeless(msgText, button, image);
                        break;

                    // モーダルかつ最前面表示をするタイプ
                    case MessageCode.Warning_UrgedRestart:
                    case MessageCode.Warning_CloseWithoutSaving:
                            // These two codes are shown modal and top-most, so the prompt cannot
                            // end up hidden behind other windows.
                            result = msgBoxEx.ShowTopMost(msgText, button, image);
                            break;
                    default:
                            // Every code not listed above, including the YesNo and OKCancel ones,
                            // goes through the ordinary modal Show, whose result is returned.
                            result = msgBoxEx.Show(msgText, button, image);
                            break;
					}
				}
                catch
                {
					// do nothing
                }
            }
            // Callers comparing against Yes or OK should treat None as "not shown".
            return result;
        }

        /// <summary>
        /// Message+Errorinfo
        /// </summary>
        /// <param name="msgBoxEx">Messageボックスクラスのインスタンス</param>
        /// <param name="msgCode">表示するメッセージTAG</param>
        /// <param name="errorInfo">エラー情報</param>
        public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
        {
            // A null instance makes this a silent no-op; there is no return value to report it.
            if (msgBoxEx != null)
            {
                try
                {
                    // Same prefix-to-icon rule as ShowMessage; there is no button choice here,
                    // since ShowExcept is given only text, icon and details.
                    MessageBoxImage image = MessageBoxImage.None;
                    // アイコン
                    // Error
                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        image = MessageBoxImage.Error;
                    }
                    // Warning
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        image = MessageBoxImage.Warning;
                    }
                    // Information
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        image = MessageBoxImage.Information;
                    }

                    // Only {0} is supplied to the format, so the resource text gets its newline
                    // but no status text; errorInfo is passed separately to ShowExcept as its own
                    // argument.
                    msgBoxEx.ShowExcept(string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n"),
                        image, 
                        errorInfo);
                }
                catch
                {
                    // do nothing
                }
            }
        }

        /// <summary>
        /// 全メッセージを取得する
        /// </summary>
        /// <param name="messageList">メッセージ一覧（出力用）</param>
        /// <param name="statusMessageList">ステータスメッセージ一覧（出力用）</param>
        public static void GetMessageList(out string[] messageList, out string[] statusMessageList)
        {
            // If a lookup throws in the first loop both outputs stay null; if it throws in the
            // second, messageList is filled and statusMessageList stays null.
            messageList = null;
            statusMessageList = null;
            try
            {
                //メッセージ一覧
                System.Collections.ArrayList values = new System.Collections.ArrayList();
                // Enum.GetValues yields members in ascending numeric order, so the array follows
                // the enum's declared values 1 to 17.
                foreach (MessageCode code in Enum.GetValues(typeof(MessageCode)))
                {
                    // Skipping None leaves 17 entries, so messageList[i] holds the text for code i
                    // + 1.
                    if (code.ToString() != "None")
                    {
                        values.Add((string)Application.Current.FindResource(code.ToString()));
                    }
                }
                // ToArray(typeof(string)) gives a typed string[] that the cast can accept.
                messageList = (string[])values.ToArray(typeof(string));

                //ステータスメッセージ一覧
                System.Collections.ArrayList statusValues = new System.Collections.ArrayList();
                // StatusMessageCode is private, so this loop is the only way its 10 resource texts
                // leave the class, in enum order 0 to 9.
                foreach (StatusMessageCode code in Enum.GetValues(typeof(StatusMessageCode)))
                {
                    statusValues.Add((string)Application.Current.FindResource(code.ToString()));
                }
                // Index i of statusMessageList matches StatusMessageCode value i.
                statusMessageList = (string[])statusValues.ToArray(typeof(string));
            }
            catch
            {
                // do nothing
            }
        }

		/// <summary>
		/// In order that it may use in VBS, overload is improved.
		/// Message code is defined and it passes.
		/// </summary>
		/// <param name="msgBoxEx">instance of Messagebox class</param>
		/// <param name="msgCode">Message code number</param>
		/// <param name="statusMessage">Message which you want to show</param>
		/// <returns>dialog result</returns>
		public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, int msgCode, string statusMessage)
		{
			// The cast does not check the number; an undefined value gets a numeric name, so its
			// resource lookup fails inside the called method and nothing is shown.
			MessageCode argMsg = (MessageCode)msgCode;
			if (argMsg == MessageCode.Information_PresetSettingChanged)
			{
				// For this code any status text from the caller is replaced, so this fixed text
				// always fills the {1} slot.
				statusMessage = "Preset ?";
			}
            // Error_Other goes to the error-info dialog with the status text as its details.
           if (msgCode == 2)
            {
                // The status text becomes the error-info details rather than part of the formatted
                // message.
                ShowMessageWithErrorInfo(msgBoxEx, (MessageCode)msgCode, statusMessage);
                // OK is returned whatever the user did, because ShowMessageWithErrorInfo returns
                // nothing, and it is returned even when no dialog could be shown.
                return MessageBoxResult.OK;
			}

            // All other numbers, including 15 with its replaced text, go through the normal enum
            // overload and its truncation and button rules.
            return ShowMessage(msgBoxEx, (MessageCode)msgCode, statusMessage);
        }        

    }
}
