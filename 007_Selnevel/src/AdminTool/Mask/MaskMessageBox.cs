using System;
using System.Collections;
using System.Linq;
using System.Windows;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Mask
{
	/// <summary>
	/// Message list class for Mask function.
	/// </summary>
	public class MaskMessageBox
	{

		#region enum

		/// <summary>
		/// Message Code for Mask function.
		/// </summary>
		public enum MessageCode
		{
			/// <summary>
			/// None
			/// </summary>
			None = 0,
			/// <summary>
			/// Indicates that other error occur.
			/// </summary>
			Error_Other,
			/// <summary>
			/// Indicates that out-of-memory error occur.
			/// </summary>
			Error_OutOfMemory,
			/// <summary>
			/// Indicates that connection error occur.
			/// </summary>
			Error_Connection,
			/// <summary>
			/// Indicates that load settings error occur.
			/// </summary>
			Error_LoadSettings,
			/// <summary>
			/// Indicates error occur operating camera.
			/// </summary>
			Error_OperateCamera,
			/// <summary>
			/// Indicates that the connection destination is not safe.
			/// </summary>
			Error_ConnectionDestinationNotSafe,
			/// <summary>
			/// Indicates that other PC occupies the camera.
			/// </summary>
			Warning_Conflict,
			/// <summary>
			/// Indicates that the same PC occupies the camera.
			/// </summary>
			Warning_ConflictInSamePC,
			/// <summary>
			/// Indicates that the user name and/or password is not correct.
			/// </summary>
			Warning_CameraAuthentication,
			/// <summary>
			/// Indicates that the values are out of range.
			/// </summary>
			Warning_InvalidSettings,
			/// <summary>
			/// Indicates that control right cannot be obtained.
			/// </summary>
			Warning_CanNotGetCameraControlRight,
			/// <summary>
			/// Indicates that the user has no privilege to operate the camera.
			/// </summary>
			Warning_InsifficientPrivilege,
			/// <summary>
			/// Indicates that modification has been changed.
			/// </summary>
			Warning_CloseWithoutSaving,
			/// <summary>
			/// Indicates that restarting is required.
			/// </summary>
			Warning_UrgedRestart,
			/// <summary>
			/// Indicates that adding a mask by the same parameter.
			/// </summary>
			Warning_AddMaskBySameParameter,
			/// <summary>
			/// Indicates that adding mask bodies more than the maximum number : soft limit or invisible area mask.
			/// </summary>
			Warning_PrivacyMask,
			/// <summary>
			/// Indicates that it is failed to connect to the camera within the designated time.
			/// </summary>
			Warning_CouldNotConnect,
			/// <summary>
			/// Indicates that the other operation is happened.
			/// </summary>
			Information_AdminConflict,
			/// <summary>
			/// Indicates that creating a panorama is recommended.
			/// </summary>
			Information_RecommendCreatingPanorama,
			/// <summary>
			/// Indicates that a mask is deleted.
			/// </summary>
			Information_ConfirmDelete,
			/// <summary>
			/// Indicates that unsaving settings are to be discarded.
			/// </summary>
			Information_SelectWithoutSavingAndCancel,
			/// <summary>
			/// Indicates that unsaving settings are to be discarded.
			/// </summary>
			Information_ReloadWithoutSavingAndCancel,
		};


		/// <summary>
		/// Message Code of status message for Mask function.
		/// </summary>
		private enum StatusMessageCode
		{
			/// <summary>
			/// Indicates that the content has a non-integer character.
			/// </summary>
			Other_FormatErrorStatusMessage = 0,
			/// <summary>
			/// Indicates that the content has a non-integer character or a plus-sign.
			/// </summary>
			Other_PlusIntFormatErrorStatusMessage,
			/// <summary>
			/// Indicates that values are out of range.
			/// </summary>
			Other_OverRengeStatusMessage,
			/// <summary>
			/// Indicates that total CPU load goes over the limit.
			/// </summary>
			Other_OverVideoCtrlStatusMessage,

		}

		#endregion


		/// <summary>
		/// Maximum number of the message code which can be shown.
		/// </summary>
		private const int MAX_STATUS_MESSAGE_NUMBER = 20;

		/// <summary>
		/// Displays message 
		/// </summary>
		/// <param name="msgBoxEx">Message box class</param>
		/// <param name="msgCode">Message code</param>
		/// <param name="statusMessage">status message</param>
		public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode, string statusMessage)
		{
			// Stays None when the box is null, when the dialog is modeless, or when any step
			// throws.
			MessageBoxResult result = MessageBoxResult.None;
			if (msgBoxEx != null)
			{
				try
				{
					// Restrict the number of the status messages to 20.
					if (!string.IsNullOrEmpty(statusMessage))
					{
						// Only '\n' separates lines here, so with "\r\n" input each kept line
						// still ends in '\r'. For example, 25 lines are cut to the first 20 and
						// joined back with '\n'.
						var statusMessageArray = statusMessage.Split(new char[] { '\n' });
						// Input of exactly 20 lines or fewer is left untouched.
						if (statusMessageArray.Length > MAX_STATUS_MESSAGE_NUMBER)
						{
							Array.Resize<string>(ref statusMessageArray, MAX_STATUS_MESSAGE_NUMBER);
							statusMessage = string.Join("\n", statusMessageArray);
						}
					}


					// message template
					string messageTemplate = string.Empty;

					try
					{
						// The resource key is the enum member's name, so renaming a member breaks
						// its text lookup. Placeholder {0} receives a line break and {1} the
						// status text. If the resource is missing or the format fails, the
						// template stays empty and the dialog is still shown.
						messageTemplate = string.Format(Application.Current.FindResource(msgCode.ToString()) as string, "\n", statusMessage);
					}
					catch
					{
					}

					// Change the button contents according to the message code.
					MessageBoxButton msgBtn;
					switch (msgCode)
					{
						// Only these codes get Yes/No buttons, so callers should compare the
						// result with Yes or No for these codes and with OK for the rest.
						case MessageCode.Error_ConnectionDestinationNotSafe:
						case MessageCode.Information_AdminConflict:
						case MessageCode.Information_ConfirmDelete:
						case MessageCode.Information_SelectWithoutSavingAndCancel:
						case MessageCode.Information_ReloadWithoutSavingAndCancel:
							msgBtn = MessageBoxButton.YesNo;
							break;
						// Listed only for clarity; it falls through to OK like any unlisted code.
						case MessageCode.Information_RecommendCreatingPanorama:
						default:
							msgBtn = MessageBoxButton.OK;
							break;
					}


					// Change the message icon according to the message code.
					MessageBoxImage msgIcon = MessageBoxImage.None;
					// The icon comes from the enum member's name prefix, so a new code must start
					// with "Error", "Warning" or "Information"; any other name gets no icon.
					if (msgCode.ToString().StartsWith("Error"))
					{
						msgIcon = MessageBoxImage.Hand;
					}
					else if (msgCode.ToString().StartsWith("Warning"))
					{
						msgIcon = MessageBoxImage.Exclamation;
					}
					else if (msgCode.ToString().StartsWith("Information"))
					{
						msgIcon = MessageBoxImage.Asterisk;
					}

					// Change the showing way according to the message code.
					switch (msgCode)
					{
						case MessageCode.Warning_InvalidSettings:
							// The modeless dialog returns no answer, so the caller always gets
							// None for invalid settings.
							msgBoxEx.ShowModeless(messageTemplate, msgBtn, msgIcon);
							break;
						case MessageCode.Warning_CloseWithoutSaving:
						case MessageCode.Warning_UrgedRestart:
						case MessageCode.Information_RecommendCreatingPanorama:
							// These codes open a top-most dialog.
							result = msgBoxEx.ShowTopMost(messageTemplate, msgBtn, msgIcon);
							break;
						default:
							result = msgBoxEx.Show(messageTemplate, msgBtn, msgIcon);
							break;
					}
				}

				catch (Exception)
				{
				}
			}

			return result;
		}

		/// <summary>
		/// Shows error message with error information 
		/// </summary>
		/// <param name="msgBoxEx">Message box class</param>
		/// <param name="msgCode">Message code</param>
		/// <param name="errorInfo">Error information</param>
		public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
		{
			if (msgBoxEx != null)
			{
				try
				{
					// Change the message icon according to the message code.
					MessageBoxImage msgIcon = MessageBoxImage.None;
					if (msgCode.ToString().StartsWith("Error"))
					{
						msgIcon = MessageBoxImage.Hand;
					}
					else if (msgCode.ToString().StartsWith("Warning"))
					{
						msgIcon = MessageBoxImage.Exclamation;
					}
					else if (msgCode.ToString().StartsWith("Information"))
					{
						msgIcon = MessageBoxImage.Asterisk;
					}

					// Only placeholder {0} is filled here; a resource text that also uses {1}
					// makes Format throw, and the catch below then shows nothing.
					msgBoxEx.ShowExcept(string.Format(Application.Current.FindResource(msgCode.ToString()) as string, "\n"), msgIcon, errorInfo);
				}
				catch
				{
				}
			}

		}

		/// <summary>
		/// Gets messages from resource file.
		/// </summary>
		/// <param name="messageList">Message list</param>
		/// <param name="statusMessageList">Status message</param>
		public static void GetMessageList(out string[] messageList, out string[] statusMessageList)
		{
			messageList = null;
			statusMessageList = null;

			try
			{
				ArrayList messageArrayList = new ArrayList();
				foreach (MessageCode value in Enum.GetValues(typeof(MessageCode)))
				{
					// None has no resource text, so it is left out. The remaining messages come
					// out in enum order.
					if (value.ToString() != "None")
					{
						// A missing resource makes FindResource throw, which leaves this list
						// null.
						messageArrayList.Add(Application.Current.FindResource(value.ToString()) as string);
					}
				}
				// Both outputs stay null if any lookup throws. The message list can be non-null
				// while the status list is still null.
				messageList = (string[])messageArrayList.ToArray(typeof(string));


				ArrayList statusMessageArrayList = new ArrayList();
				foreach (StatusMessageCode value in Enum.GetValues(typeof(StatusMessageCode)))
				{
					// The status message keys are also the enum member names, so these members
					// must match the resource keys.
					statusMessageArrayList.Add(Application.Current.FindResource(value.ToString()) as string);
				}
				statusMessageList = (string[])statusMessageArrayList.ToArray(typeof(string));

			}
			catch
			{
			}
		}


		/// <summary>
		/// Displays message 
		/// </summary>
		/// <param name="msgBoxEx">Message box class</param>
		/// <param name="msgCode">Message code</param>
		/// <param name="statusMessage">status message</param>
		public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, int msgCode, string statusMessage)
		{
			// Error_Other goes to the error-info dialog instead of the status text. The status
			// message becomes the error details, and the result is always OK whatever the user did.
			if (msgCode == (int)MessageCode.Error_Other)
			{
				ShowMessageWithErrorInfo(msgBoxEx, (MessageCode)msgCode, statusMessage);
				return MessageBoxResult.OK;
			}
			else
			{
				// Any other integer is cast without checking; a value outside the enum gets OK, no
				// icon and most likely an empty message.
				return ShowMessage(msgBoxEx, (MessageCode)msgCode, statusMessage);
			}
		}

	}
}
