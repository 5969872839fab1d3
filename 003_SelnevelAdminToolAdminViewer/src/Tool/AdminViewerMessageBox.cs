/*
 * Shows the admin viewer's message boxes through a given MessageBoxEx, choosing the text, buttons
 * and icon from the MessageCode. Each code's name is the resource key for its text, and the
 * caption comes from the Other_ApplicationName resource. The name prefixes Error, Warning and
 * Information pick the icon, so renaming a code changes how its box looks. The int overload sends
 * Error_Other to the variant that attaches extra error text.
 */
using System;
using System.Collections;
using System.Windows;
using Selnevel.Common;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Tool
{
	public class AdminViewerMessageBox : MessageBoxEx
	{
		public enum MessageCode
		{
			None,
			Information_AdminConflictForADV,
			Information_DNFPositionNotRegisterd,
			Information_DNFPositionClear,
			Information_CustomMemorySetting_SaveSusccess,
			Information_CustomMemorySetting_ViewRestriction,
			Information_CustomMemoryAutoSettingNotRunning,
			Information_SelectJPEG,
			Warning_CloseWithoutSaving,
			Warning_CouldNotConnect,
			Warning_AdminCameraAuthentication,
			Warning_NotSupport,
			Error_OutOfMemory,
			Error_Other,
			Error_ConnectionDestinationNotSafe,
			Error_SaveFileFailed,
			Error_Connection
		}

		/// <summary>
		/// Returns MessageBoxResult.None without showing anything when the box is null or the code
		/// is None.
		/// </summary>
		public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, MessageCode msgCode)
		{
			MessageBoxResult result = MessageBoxResult.None;
			if (msgBoxEx != null && msgCode != 0)
			{
				msgBoxEx.Caption = (string)AdminViewerResource.GetResource("Other_ApplicationName");
				string message = string.Empty;
				// The resource text is a format string whose {0} becomes a line break.
				message = string.Format((string)AdminViewerResource.GetResource(msgCode.ToString()), "\n");
				MessageBoxButton btn = MessageBoxButton.OK;
				MessageBoxImage img = MessageBoxImage.None;
				// Only these six codes ask a yes/no question; every other code gets a single OK
				// button.
				switch (msgCode)
				{
				case MessageCode.Information_AdminConflictForADV:
				case MessageCode.Information_DNFPositionNotRegisterd:
				case MessageCode.Information_DNFPositionClear:
				case MessageCode.Information_CustomMemorySetting_ViewRestriction:
				case MessageCode.Information_SelectJPEG:
				case MessageCode.Error_ConnectionDestinationNotSafe:
					btn = MessageBoxButton.YesNo;
					break;
				}
				// E.g. Warning_NotSupport gets OK with the exclamation icon, and Error_Connection
				// gets OK with the hand icon.
				if (msgCode.ToString().StartsWith("Error"))
				{
					img = MessageBoxImage.Hand;
				}
				else if (msgCode.ToString().StartsWith("Warning"))
				{
					img = MessageBoxImage.Exclamation;
				}
				else if (msgCode.ToString().StartsWith("Information"))
				{
					img = MessageBoxImage.Asterisk;
				}
				result = msgBoxEx.Show(message, btn, img);
			}
			return result;
		}

		public static MessageBoxResult ShowH264EULA(MessageBoxEx msgBoxEx)
		{
			MessageBoxResult result = MessageBoxResult.None;
			if (msgBoxEx != null)
			{
				result = msgBoxEx.ShowH264EULA();
			}
			return result;
		}

		public static void ShowMessageWithErrorInfo(MessageBoxEx msgBoxEx, MessageCode msgCode, string errorInfo)
		{
			if (msgBoxEx != null && msgCode != 0)
			{
				msgBoxEx.Caption = (string)AdminViewerResource.GetResource("Other_ApplicationName");
				MessageBoxImage img = MessageBoxImage.None;
				// Only the error and warning icons are set here, so an Information code shows no
				// icon.
				if (msgCode.ToString().StartsWith("Error"))
				{
					img = MessageBoxImage.Hand;
				}
				else if (msgCode.ToString().StartsWith("Warning"))
				{
					img = MessageBoxImage.Exclamation;
				}
				msgBoxEx.ShowExcept(string.Format((string)AdminViewerResource.GetResource(msgCode.ToString()), "\n"), img, errorInfo);
			}
		}

		/// <summary>
		/// statusMessageList is always returned null; messageList holds each code's text in
		/// declaration order without None, because the codes run from 0 to 16 and GetValues sorts
		/// them by value.
		/// </summary>
		public static void GetMessageList(out string[] messageList, out string[] statusMessageList)
		{
			messageList = null;
			statusMessageList = null;
			ArrayList messageCodeList = new ArrayList();
			MessageCode[] array;
			array = (MessageCode[])Enum.GetValues(typeof(MessageCode));
			foreach (MessageCode msgCode in array)
			{
				if (msgCode.ToString() != "None")
				{
					messageCodeList.Add((string)AdminViewerResource.GetResource(msgCode.ToString()));
				}
			}
			messageList = (string[])messageCodeList.ToArray(typeof(string));
		}

		/// <summary>
		/// Error_Other (13) passes statusMessage along as error info and returns OK without reading
		/// a result; any other int is cast and shown with the plain overload, which ignores
		/// statusMessage.
		/// </summary>
		public static MessageBoxResult ShowMessage(MessageBoxEx msgBoxEx, int msgCode, string statusMessage)
		{
			if (msgCode == (int)MessageCode.Error_Other)
			{
				AdminViewerMessageBox.ShowMessageWithErrorInfo(msgBoxEx, (MessageCode)msgCode, statusMessage);
				return MessageBoxResult.OK;
			}
			return AdminViewerMessageBox.ShowMessage(msgBoxEx, (MessageCode)msgCode);
		}
	}
}
