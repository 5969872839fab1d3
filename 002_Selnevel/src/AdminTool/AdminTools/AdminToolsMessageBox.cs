using System;
using System.Windows;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminTools
{
    /// <summary>
    /// messageの標準ファイルから指定したメッセージを表示します
    /// </summary>
    public class AdminToolsMessageBox : MessageBoxEx
    {
        /// <summary>
        /// Each member name is also its resource key, and its prefix (Error, Warning, Information)
        /// picks the icon, so renaming a member means renaming its resource. The integer overload
        /// casts ints to this enum, so reordering changes which int means which message.
        /// </summary>
        public enum MessageCode
        {
            /// <summary>
            /// Return value is not used
            /// </summary>
            None,

            /// <summary>
            /// Failed to connect.
            /// </summary>
            Warning_CouldNotConnect,

            /// <summary>
            /// {0} is not supported.
            /// </summary>
            Warning_NotSupport,

            /// <summary>
            /// Insufficient privileges to log in using this account.
            /// </summary>
            Warning_InsifficientPrivilege,

            /// <summary>
            /// Authentication on the camera is necessary to log in using this account.
            /// </summary>
            Warning_AdminCameraAuthentication,

            /// <summary>
            /// There isn't enough memory to accomplish an operation.
            /// </summary>
            Error_OutOfMemory,

            /// <summary>
            /// An unexpected error occurred in Remote Admin Tool.
            /// </summary>
            Error_Other,

            /// <summary>
            /// The destination doesn't seem to be the one intended.
            /// </summary>
            Error_ConnectionDestinationNotSafe,

            /// <summary>
            /// Failed to load the "Settings.ini" file.
            /// </summary>
            Error_LoadSettings
        }

        /// <summary>
        /// Message Box Manager
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxEx instance</param>
        /// <param name="msgCode">Message code</param>
        /// <returns></returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode)
        {
            // Stays None when no box is given or the code is None; nothing is shown then.
            MessageBoxResult result = MessageBoxResult.None;
            if (msgBoxEx != null)
            {
                if (msgCode != MessageCode.None)
                {

                    msgBoxEx.Caption = (string)AdminToolsResource.GetResource("Other_ApplicationName");
                    // The resource text's {0} placeholder is replaced by a newline, e.g.
                    // "Failed{0}Retry" becomes "Failed\nRetry".
                    string msg = string.Format((string)AdminToolsResource.GetResource(msgCode.ToString()), "\n");
                    MessageBoxButton btn = MessageBoxButton.OK;
                    MessageBoxImage image = MessageBoxImage.None;

                    //Change to yes/no message box
                    if (msgCode == MessageCode.Error_ConnectionDestinationNotSafe)
                    {
                        // Only this code offers Yes/No; the certificate callback accepts a
                        // certificate only on a Yes result.
                        btn = MessageBoxButton.YesNo;
                    }

                    //Set a image of the message box
                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        image = MessageBoxImage.Error;
                    }
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        image = MessageBoxImage.Warning;
                    }
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        image = MessageBoxImage.Information;
                    }
                    result = msgBoxEx.Show(msg, btn, image);
                }
            }
            return result;
        }

        /// <summary>
        /// Show message with error information
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxEx instance</param>
        /// <param name="msgCode">The message code</param>
        /// <param name="errorInfo">The error informaton</param>
        public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
        {
            if (msgBoxEx != null)
            {
                msgBoxEx.Caption = (string)AdminToolsResource.GetResource("Other_ApplicationName");

                MessageBoxImage image = MessageBoxImage.None;

                //Set a image of the message box
                if (msgCode.ToString().StartsWith("Error"))
                {
                    image = MessageBoxImage.Error;
                }
                else if (msgCode.ToString().StartsWith("Warning"))
                {
                    image = MessageBoxImage.Warning;
                }
                else if (msgCode.ToString().StartsWith("Information"))
                {
                    image = MessageBoxImage.Information;
                }
                // Shows the message together with errorInfo; unlike ShowMessage, this has no
                // result and does not skip MessageCode.None.
                msgBoxEx.ShowExcept(string.Format((string)AdminToolsResource.GetResource(msgCode.ToString()), "\n"), image, errorInfo);
            }

        }

        /// <summary>
        /// Get the message list used in MesasgeDebugPage.
        /// </summary>
        /// <param name="messageList">The message list</param>
        /// <param name="statusMessageList">The status message list</param>
        public static void GetMessageList(out string[] messageList, out string[] statusMessageList)
        {
            messageList = null;
            statusMessageList = null;
            System.Collections.ArrayList messLogList = new System.Collections.ArrayList();
            // Messages come out in declaration order with None skipped, so messageList[0] is the
            // text of Warning_CouldNotConnect (value 1), and index i holds the text for value i +
            // 1.
            foreach (MessageCode msgCode in Enum.GetValues(typeof(MessageCode)))
            {
                if (msgCode.ToString() != MessageCode.None.ToString())
                {
                    messLogList.Add((string)AdminToolsResource.GetResource(msgCode.ToString()));
                }
            }
            messageList = (string[])messLogList.ToArray(typeof(string));

        }

        /// <summary>
        /// Message Box Manager(Use for MessateDebugPage)
        /// </summary>
        /// <param name="msgBoxEx">MessageBoxEx instance</param>
        /// <param name="msgCode">Message code</param>
        /// <returns></returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, int msgCode, string statusMessage)
        {
            // Error_Other has the value 6, the only code routed to the error-info box with
            // statusMessage. That box gives no result, so OK is reported.
            if (msgCode == Convert.ToUInt32(MessageCode.Error_Other))
            {
                ShowMessageWithErrorInfo(msgBoxEx, (AdminToolsMessageBox.MessageCode)msgCode, statusMessage);
                return MessageBoxResult.OK;
            }
            // Every other code goes through the plain path; 0 (None) returns None without showing
            // anything.
            return ShowMessage(msgBoxEx, (AdminToolsMessageBox.MessageCode)msgCode);
        }


    }

}
