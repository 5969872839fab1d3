using System.Collections;
using System.Windows;
using Selnevel.Common.Tools;

namespace Selnevel.RecordedVideoUtility
{
    /// <summary>
    /// Message dialogs of the recorded-video utility
    /// </summary>
    public class SDCardMessageBox
    {
        /// <summary>
        /// Message code; the resource key of each text is the member name
        /// </summary>
        public enum MessageCode
        {
            /// <summary>Nothing to show (dummy)</summary>
            None,
            /// <summary>Error: other</summary>
            Error_Other,
            /// <summary>Error: out of memory</summary>
            Error_OutOfMemory,
            /// <summary>Error: connection failed</summary>
            Error_Connection,
            /// <summary>Error: the connection destination's certificate is not safe (Yes/No)</summary>
            Error_ConnectionDestinationNotSafe,
            /// <summary>Error: a recording could not be downloaded</summary>
            Error_DownloadFailed,
            /// <summary>Warning: no connection data was passed in</summary>
            Warning_CouldNotConnect,
            /// <summary>Warning: another recorded-video utility runs on this PC</summary>
            Warning_ConflictRecUtilitySamePC,
            /// <summary>Warning: restart after the PC resumed</summary>
            Warning_UrgedRestart,
            /// <summary>Warning: no SD card mounted</summary>
            Warning_NoSd,
            /// <summary>Warning: the camera is reconstructing the SD card's management information</summary>
            Warning_CameraAction,
            /// <summary>Warning: the SD card's management information is abnormal</summary>
            Warning_SdManagedInfoUnusual,
            /// <summary>Warning: the camera's recording memory is locked by another client</summary>
            Warning_MemoryLocked,
            /// <summary>Warning: the recording changed its file type while it was fetched</summary>
            Warning_FileTypeChange,
            /// <summary>Information: confirm deleting recordings (OK/Cancel)</summary>
            Information_ConfirmDelete,
        }

        /// <summary>
        /// Shows the message of a code
        /// </summary>
        /// <param name="msgCode">message code</param>
        /// <returns>the button chosen; None when nothing is shown</returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode)
        {
            MessageBoxResult result = MessageBoxResult.None;

            if (msgBoxEx != null && msgCode != MessageCode.None)
            {
                // {0} in the resource text is the line break.
                string displayText = string.Format(
                    (string)Application.Current.FindResource(msgCode.ToString()),
                    "\n"
                    );

                MessageBoxButton buttons = MessageBoxButton.OK;
                switch (msgCode)
                {
                    case MessageCode.Error_ConnectionDestinationNotSafe:
                        buttons = MessageBoxButton.YesNo;
                        break;
                    case MessageCode.Information_ConfirmDelete:
                        buttons = MessageBoxButton.OKCancel;
                        break;
                }

                if (msgCode == MessageCode.Warning_UrgedRestart)
                {
                    result = msgBoxEx.ShowTopMost(displayText, buttons, GetIcon(msgCode));
                }
                else
                {
                    result = msgBoxEx.Show(displayText, buttons, GetIcon(msgCode));
                }
            }

            return result;
        }

        /// <summary>
        /// Shows the message of a code with the error detail
        /// </summary>
        public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
        {
            if (msgBoxEx != null)
            {
                try
                {
                    string displayText = string.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n");
                    msgBoxEx.ShowExcept(displayText, GetIcon(msgCode), errorInfo);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The icon comes from the name prefix
        /// </summary>
        private static MessageBoxImage GetIcon(MessageCode msgCode)
        {
            if (msgCode.ToString().StartsWith("Error"))
            {
                return MessageBoxImage.Hand;
            }
            else if (msgCode.ToString().StartsWith("Warning"))
            {
                return MessageBoxImage.Exclamation;
            }
            else if (msgCode.ToString().StartsWith("Information"))
            {
                return MessageBoxImage.Asterisk;
            }
            return MessageBoxImage.None;
        }

        /// <summary>
        /// Every message text in code order without None, for the message debug page;
        /// statusMessageList is left null
        /// </summary>
        public static void GetMessageList(out string[] messageList, out string[] statusMessageList)
        {
            statusMessageList = null;

            ArrayList list = new ArrayList();
            foreach (MessageCode msgCode in typeof(MessageCode).GetEnumValues())
            {
                if (msgCode != MessageCode.None)
                {
                    list.Add((string)Application.Current.FindResource(msgCode.ToString()));
                }
            }

            messageList = (string[])list.ToArray(typeof(string));
        }

        /// <summary>
        /// Shows a message from the message debug page
        /// </summary>
        /// <param name="msgCode">message code</param>
        /// <param name="statusMessage">status message</param>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, int msgCode, string statusMessage)
        {
            if (msgCode == (int)MessageCode.Error_Other)
            {
                ShowMessageWithErrorInfo(msgBoxEx, (MessageCode)msgCode, statusMessage);
                return MessageBoxResult.OK;
            }
            return ShowMessage(msgBoxEx, (MessageCode)msgCode);
        }
    }
}
