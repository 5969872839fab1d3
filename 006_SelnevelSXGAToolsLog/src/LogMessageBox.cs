/*
 * Shows localized message boxes for a fixed set of message codes, where each code's enum name is
 * also the key of the application resource holding its text. The box's icon comes from the name's
 * prefix and its buttons from the code. The int overload lets callers pass a raw number and routes
 * Error_Other through the variant that carries extra error text. Failures, including a missing
 * resource, are swallowed, so showing a message never throws to the caller.
 */
using System;
using System.Windows;
using Selnevel.Common.Tools;
using System.Collections;

namespace Selnevel.SXGATools.Log
{

    public class LogMessageBox 
    {
        // Message Code
        public enum MessageCode
        {
            /// <summary>
            /// Values are implicit and consecutive: None is 0, Error_Other is 1, Error_OutOfMemory
            /// is 2, and so on. The int overload casts numbers back to these codes, so inserting or
            /// reordering members changes which message a given number shows.
            /// </summary>
            None = 0,
            //Error
            Error_Other,
            Error_OutOfMemory,
            Error_Connection,
            Error_ConnectionDestinationNotSafe,
            Error_LVFileOpenFailed,
            Error_LVSaveFileFailed,
            Error_ConnectingCameraFailed,           

            // Warning
            Warning_ConflictInSamePC,
            Warning_LVNotExistLogs,
            Warning_LVFileNotFound,
            Warning_LVTooLargerData,
            Warning_LVTooEarlierDate,
            Warning_CameraAuthentication,
            Warning_InsifficientPrivilege,
            Warning_LVSearchResultIsNotExist,
            Warning_LVFileFormatInvalid,
            Warning_UrgedRestart,
            Warning_CouldNotConnect, 
            Warning_LVMessagesNotFound,
        };

        /// <summary>
        /// Show message button and change message from resource
        /// </summary>
        /// <param name="msgBoxEx"></param>
        /// <param name="msgCode"></param>
        /// <returns></returns>
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode)
        {
            // Stays MessageBoxResult.None when msgBoxEx is null or any step throws, so a caller of
            // the Yes/No box gets None rather than Yes in those cases.
            MessageBoxResult msgBoxResult = MessageBoxResult.None;

            if (msgBoxEx != null)
            {
                try
                {
                    // The resource text is used as a format string with "\n" as argument {0}, so a
                    // stored message can place a line break with {0}. Unescaped braces in a
                    // resource make Format throw, and the message is then dropped.
                    string message = String.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n");

                    MessageBoxButton messageButton = MessageBoxButton.OK;
                    MessageBoxImage messageImage = MessageBoxImage.None;

                    if (msgCode == MessageCode.Error_ConnectionDestinationNotSafe)
                    {
                        messageButton = MessageBoxButton.YesNo;
                    }

                    // None matches no prefix and keeps MessageBoxImage.None.
                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        messageImage = MessageBoxImage.Hand;
                    }
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        messageImage = MessageBoxImage.Exclamation;
                    }
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        messageImage = MessageBoxImage.Asterisk;
                    }

                    msgBoxResult = msgBoxEx.Show(message, messageButton, messageImage);
                }
                catch (Exception)
                {
                }
            }

            return msgBoxResult;
        }

        /// <summary>
        /// ShowMessageWithErrorInfo
        /// </summary>
        /// <param name="msgBoxEx"></param>
        /// <param name="msgCode"></param>
        /// <param name="errorInfo"></param>
        public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
        {
            if (msgBoxEx != null)
            {
                try
                {
                    // Picks the icon by the same name prefixes as ShowMessage and passes errorInfo
                    // to ShowExcept separately; the caller chooses no buttons and gets no result.
                    MessageBoxImage messageImage = MessageBoxImage.None;
                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        messageImage = MessageBoxImage.Hand;
                    }
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        messageImage = MessageBoxImage.Exclamation;
                    }
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        messageImage = MessageBoxImage.Asterisk;
                    }

                    msgBoxEx.ShowExcept(String.Format((string)Application.Current.FindResource(msgCode.ToString()), "\n"), messageImage, errorInfo);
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

            try
            {
                ArrayList messageArrayList = new ArrayList();
                // Collects the text of every code except None, in enum order. If any resource
                // lookup fails, the exception is swallowed and messageList stays null rather than
                // partly filled.
                foreach (MessageCode item in Enum.GetValues(typeof(MessageCode)))
                {
                    if (item.ToString() != MessageCode.None.ToString())
                    {
                        messageArrayList.Add((string)Application.Current.FindResource(item.ToString()));
                    }
                }
                messageList = (string[])messageArrayList.ToArray(typeof(string));
            }
            catch
            {
            }
        }

        // Special Code: make outside function call easy
        public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, int msgCode, string statusMessage)
        {
            // Error_Other (value 1) goes to ShowMessageWithErrorInfo with statusMessage and
            // reports OK. Any other number is cast to MessageCode. A number with no matching
            // member becomes a name made of digits, so its resource lookup fails quietly and None
            // is returned.
            if (msgCode == (int)MessageCode.Error_Other)
            {
                LogMessageBox.ShowMessageWithErrorInfo(msgBoxEx, (LogMessageBox.MessageCode)msgCode, statusMessage);
                return MessageBoxResult.OK;
            }
            else
            {
                return LogMessageBox.ShowMessage(msgBoxEx, (LogMessageBox.MessageCode)msgCode);
            }
        }
    }
}
