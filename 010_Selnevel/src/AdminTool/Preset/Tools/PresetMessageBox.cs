using System;
using System.Windows;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Preset.Tools
{
    /// <summary>
    /// This class controls PresetTool's message boxes.
    /// </summary>
    public class PresetMessageBox
    {
        /* ADMINTOOL */
        /// <summary>
        /// Message code definitions.
        /// </summary>
        public enum MessageCode
        {
            /// <summary>
            /// Each member name, except None, doubles as the resource key for its text, and its
            /// prefix (Error, Warning, Information) selects the icon, so renaming a member needs a
            /// matching resource key and prefix.
            /// </summary>
            None = 0x0,
            Error_OutOfMemory = 0x1,
            Error_Other = 0x2,
            Error_Connection = 0x3,
            Error_LoadSettings = 0x4,
            Error_ConnectionDestinationNotSafe = 0x5,
            Warning_Conflict = 0x6,
            Warning_ConflictInSamePC = 0x7,
            Warning_CameraAuthentication = 0x8,
            Warning_CanNotGetCameraControlRight = 0x9,
            Warning_InsifficientPrivilege = 0xa,
            Warning_UrgedRestart = 0xb,
            Warning_InvalidPresetSettings = 0xc,
            Warning_CloseWithoutSaving = 0xd,
            Warning_CouldNotConnect = 0xe,
            Warning_ImageFlip = 0xf,
            Warning_PasswordChanged = 0x10,
            Warning_OverPTDriveCount = 0x11,
            Information_AdminConflict = 0x12,
            Information_PresetSettingChanged = 0x13,
            Information_ApplySettingsWithOutsidePresetAndHome = 0x14,
            Information_PresetTourDurability = 0x15,
        }

        /// <summary>
        /// Define max numbers of statusMessage display rows.
        /// </summary>
        private const int MAX_STATUS_MESSAGE_NUMBER = 20;

        /// <summary> 
        /// Message can be displayed only by using "OK" as a button.
        /// </summary>
        /// <param name="msgBoxEx">The display method Included to MessageBoxEx. </param>
        /// <param name="msgCode">MessageCode</param>
        /// <returns> The button which a user pressed </returns>
        public static MessageBoxResult ShowMessage(
            MessageBoxEx msgBoxEx,
            MessageCode msgCode
            )
        {
            // An empty status message leaves the second format slot blank.
            return ShowMessage(
                msgBoxEx,
                msgCode,
                string.Empty);
        }

        /// <summary>
        /// Displays the message of the given code with a supplementary explanation.
        /// </summary>
        /// <param name="msgBoxEx">The display method Included to MessageBoxEx. </param>
        /// <param name="msgCode">MessageCode</param>
        /// <param name="statusMessage">Supplementary explanation of an error.  </param>
        /// <returns>The button which a user pressed </returns>
        public static MessageBoxResult ShowMessage(
            MessageBoxEx msgBoxEx,
            MessageCode msgCode,
            string statusMessage)
        {
            MessageBoxResult result = MessageBoxResult.None;

            // A null display object or the None code shows nothing and returns
            // MessageBoxResult.None.
            if (msgBoxEx != null && msgCode != PresetMessageBox.MessageCode.None)
            {
                // Limit the number of status message rows.
                if (!String.IsNullOrEmpty(statusMessage))
                {                    
                    // Only '\n' counts as a row break, so a "\r\n" text keeps its '\r' on each
                    // row.
                    string[] message = statusMessage.Split('\n');
                    if (message.Length > MAX_STATUS_MESSAGE_NUMBER)
                    {
                        // Keeps the first 20 rows and drops the rest, so a 25-row detail is cut to
                        // rows 1 to 20.
                        Array.Resize(ref message, MAX_STATUS_MESSAGE_NUMBER);
                        statusMessage = string.Join("\n", message);
                    }
                }

                // NOTE: format other error info in xaml.
                string messageAll = String.Format(
                Application.Current.FindResource(msgCode.ToString()) as string,
                "\n",
                statusMessage);

                // OK with no icon is the default for codes not listed below and for names without
                // a known prefix.
                MessageBoxButton messageBoxButton = MessageBoxButton.OK;
                MessageBoxImage messageBoxImage = MessageBoxImage.None;

                // NOTE: change type of button or image code if needed.
                switch (msgCode)
                {
                    // In case message button is optional.
                    case PresetMessageBox.MessageCode.Error_ConnectionDestinationNotSafe:
                    case PresetMessageBox.MessageCode.Information_AdminConflict:
                        messageBoxButton = MessageBoxButton.YesNo;
                        break;

                    // In case message button is optional.
                    case PresetMessageBox.MessageCode.Warning_OverPTDriveCount:
                    case PresetMessageBox.MessageCode.Information_PresetSettingChanged:
                    case PresetMessageBox.MessageCode.Information_ApplySettingsWithOutsidePresetAndHome:
                    case PresetMessageBox.MessageCode.Information_PresetTourDurability:
                        messageBoxButton = MessageBoxButton.OKCancel;
                        break;
                }

                // The icon follows the name prefix, not the numeric value.
                if (msgCode.ToString().StartsWith("Error"))
                {
                    messageBoxImage = MessageBoxImage.Error; // Hand
                }
                else if (msgCode.ToString().StartsWith("Warning"))
                {
                    messageBoxImage = MessageBoxImage.Warning; // Exclamation
                }
                else if (msgCode.ToString().StartsWith("Information"))
                {
                    messageBoxImage = MessageBoxImage.Information; // Asterisk
                }

                // The code decides how the dialog is shown: modeless, topmost or normal.
                switch (msgCode)
                {
                    // A modeless dialog returns no choice, so the result stays
                    // MessageBoxResult.None.
                    case PresetMessageBox.MessageCode.Warning_InvalidPresetSettings:
                        msgBoxEx.ShowModeless(
                        messageAll,
                        messageBoxButton,
                        messageBoxImage);
                        break;

                    // These codes are shown topmost so they are not hidden behind other windows.
                    case PresetMessageBox.MessageCode.Warning_UrgedRestart:
                    case PresetMessageBox.MessageCode.Warning_CloseWithoutSaving:
                    case PresetMessageBox.MessageCode.Warning_ImageFlip:
                    case PresetMessageBox.MessageCode.Warning_PasswordChanged:
                        result = msgBoxEx.ShowTopMost(
                        messageAll,
                        messageBoxButton,
                        messageBoxImage);
                        break;
                    default :
                        result = msgBoxEx.Show(
                        messageAll,
                        messageBoxButton,
                        messageBoxImage);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// This method displays message and error infomation.
        /// </summary>
        /// <param name="msgBoxEx">The display method Included to MessageBoxEx. </param>
        /// <param name="msgCode">MessageCode</param>
        /// <param name="errorInfo">Error infomation.</param>
        public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
        {
            // A null display object shows nothing, and there is no result to return.
            if (msgBoxEx != null)
            {
                // Any failure, such as a missing resource key or a display error, is swallowed so
                // that reporting an error never throws.
                try
                {
                    MessageBoxImage messageBoxImage = MessageBoxImage.None;

                    if (msgCode.ToString().StartsWith("Error"))
                    {
                        messageBoxImage = MessageBoxImage.Error; // Hand
                    }
                    else if (msgCode.ToString().StartsWith("Warning"))
                    {
                        messageBoxImage = MessageBoxImage.Warning; // Exclamation
                    }
                    else if (msgCode.ToString().StartsWith("Information"))
                    {
                        messageBoxImage = MessageBoxImage.Information; // Asterisk
                    }

                    // The resource text gets only the line break as its first argument, and the
                    // error info is passed separately.
                    msgBoxEx.ShowExcept(
                        String.Format(
                            Application.Current.FindResource(msgCode.ToString()) as string,
                            "\n"),
                            messageBoxImage,
                            errorInfo);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// This method returns MessageList and StatusMessageList.
        /// </summary>
        public static void GetMessageList(out string[] messageList, out string[] statusMessageList)
        {
            // Both outputs stay null if anything fails, and a failure partway leaves
            // statusMessageList null while messageList may be filled.
            messageList = null;
            statusMessageList = null;

            try
            {
                System.Collections.ArrayList messageArray = new System.Collections.ArrayList();

                //To Get all the message from Resource.
                foreach (MessageCode messageKind in Enum.GetValues(typeof(MessageCode)))
                {
                    // None has no resource text, so it is left out, which gives one entry for each
                    // other code in ascending order.
                    if (messageKind.ToString() !=MessageCode.None.ToString())
                    {
                        messageArray.Add((string)Application.Current.FindResource(messageKind.ToString()));
                    }

                }

                // Whenever both lists are filled, the entries follow enum order, so index i
                // matches code i+1.
                messageList = (string[])messageArray.ToArray(typeof(string));

                System.Collections.ArrayList statusMessageArray = new System.Collections.ArrayList();

                // To Get all the statusmessage from Resource. 
                foreach (StatusMessageCode statusMessageKind in Enum.GetValues(typeof(StatusMessageCode)))
                {
                    // Every status code is included, starting at 0x0, so index i matches status
                    // code i.
                    statusMessageArray.Add((string)Application.Current.FindResource(statusMessageKind.ToString()));
                }

                statusMessageList = (string[])statusMessageArray.ToArray(typeof(string));
            }
            catch
            {

            }
        }

        /// <summary>
        /// StatusMessage definitions.
        /// </summary>
        private enum StatusMessageCode
        {
            /* Other */
            Other_PresetNameRepetitionErrorStatusMessage = 0x0,
            /// <summary>
            /// Names are resource keys and must match the resources exactly, including their
            /// spelling.
            /// </summary>
            Other_OverRengeStatusMessage = 0x1,
            Other_PTZNoInputErrorStatusMessage = 0x2,
            Other_PTZFormatErrorStatusMessage = 0x3,
            Other_TiltTopErrorStatusMessage = 0x4,
            Other_TiltBottomErrorStatusMessage = 0x5,
            Other_PanLeftErrorStatusMessage = 0x6,
            Other_PanRightErrorStatusMessage = 0x7,
            Other_ZoomTeleErrorStatusMessage = 0x8,
            Other_ZoomWideErrorStatusMessage = 0x9,
        }

        /// <summary>
        /// This function is for ScriptServer. This function displays NotificationMessage.
        /// </summary>
        /// <param name="msgBoxEx">The object who has Event Name and Description.</param>
        /// <param name="msgCode">Message Code</param>
        /// <param name="statusMessage">Supplement information</param>
        public static System.Windows.MessageBoxResult ShowMessage(
            MessageBoxEx msgBoxEx,
            int msgCode,
            string statusMessage)
        {
            // The integer is cast without a range check, so an undefined value becomes a code with
            // no resource key.
            PresetMessageBox.MessageCode messageCode = (PresetMessageBox.MessageCode)msgCode;

            // For this code any caller-supplied status message is replaced by the "Other_Preset"
            // text formatted with "?".
            if (messageCode == PresetMessageBox.MessageCode.Information_PresetSettingChanged)
            {
                statusMessage = String.Format(
                Application.Current.FindResource("Other_Preset") as string,
                "?");
            }


            // The way of test:
            if (msgCode == (int)PresetMessageBox.MessageCode.Error_Other)
            {
                // Error_Other goes to the error-info dialog with the status text as detail and
                // always reports OK, whatever the user pressed.
                PresetMessageBox.ShowMessageWithErrorInfo(msgBoxEx, (PresetMessageBox.MessageCode)msgCode, statusMessage);

                return MessageBoxResult.OK;
            }

            // Every other code uses the normal path, so 0 (None) shows nothing and returns
            // MessageBoxResult.None.
            return PresetMessageBox.ShowMessage(msgBoxEx, (PresetMessageBox.MessageCode)msgCode, statusMessage);
           
        }
        /* /ADMINTOOL */
    }
}
