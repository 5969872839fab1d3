/*
 * Declares the delegate types, enums and small structs that MainPage uses, plus a few handlers
 * that each do one step: a memory-check timer callback, floating-window close actions, and message
 * or status displays. The bit-flag enums let one value track several floating windows or
 * preparation steps at once. These handlers share MainPage fields such as the floating windows,
 * the process info and the GC pacing values.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Selnevel.AdminTool.AdminCommon;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common;
using Selnevel.Common.Control;
using Selnevel.Common.Tools;
using Microsoft.Win32;

namespace Selnevel.AdminTool.AdminViewer
{
	public partial class MainPage : Page
	{
		public delegate void ChangeFrameRateDelegate(int frameRate);
		public delegate void ChangeOperationPTSpeedDelegate(PTZStateByMovement.PanTiltSpeedList ptSpeed);
		public delegate void ChangeOperationZoomSpeedDelegate(PTZStateByMovement.ZoomSpeedList zSpeed);
		public delegate void ChangeReceiveJpegImageSizeDelegate(Size imageSize);
		public delegate void ChangeReceiveH264ImageSizeDelegate(int streamNumber);
		public delegate void ExitFullScreenModeDelegate();
		public delegate bool ControlCameraDelegate(bool isSync, object param);
		public delegate void SetChangeReceiveImageControlStatusDelegate(bool isEnable);
		public delegate void ChangeOperationSpeedModeDelegate(bool isOperationSpeedProportionallyAngle);
		public delegate void UnLoadDecodeDllDeleagete();
		private delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData);
		private enum AdminRunMode
		{
			None,
			DayNightFocus,
			CustomMemorySetting,
			CustomMemoryAutoControl
		}
		private enum AdminSetStatus
		{
			None,
			Open,
			Set,
			Save
		}
		/// <summary>
		/// Each bit marks one floating-window part that is still being prepared; Complete is zero,
		/// so a value equals Complete only once every bit has been cleared.
		/// </summary>
		[Flags]
		private enum FloatingWindowPreparationFlag
		{
			Complete = 0x0,
			AdminControls = 0x1,
			RecvAudio = 0x2,
			SendAudio = 0x4,
			SnapShot = 0x8,
			Event = 0x10,
			ViewerPTZ = 0x20,
			DigitalPTZ = 0x40,
			Panorama = 0x80,
			CameraControl = 0x100
		}
		/// <summary>
		/// Bits combine, e.g. DayNight | CustomMemoryAutoControl = 0x5 records two open windows in
		/// one value.
		/// </summary>
		[Flags]
		private enum OpenWindow
		{
			None = 0x0,
			DayNight = 0x1,
			CustomMemorySetting = 0x2,
			CustomMemoryAutoControl = 0x4
		}
		public enum ReceiveVideoType
		{
			None,
			jpeg,
			jpegStream,
			H264Stream
		}
		private struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}
		/// <summary>
		/// Fields follow the Win32 MONITORINFO order: structure size, monitor rectangle, work-area
		/// rectangle, then flags.
		/// </summary>
		private struct MonitorInfo
		{
			public uint size;
			public RECT monitor;
			public RECT work;
			public uint flags;
		}
		/// <summary>
		/// Tracks whether a floating window is open and the point where it was opened.
		/// </summary>
		private class FloatingWindowStatus
		{
			public bool IsOpen
			{
				get;
				set;
			}
			public Point OpenPoint
			{
				get;
				set;
			}
			public FloatingWindowStatus()
			{
				this.IsOpen = false;
				this.OpenPoint = new Point(-1.0, -1.0);
			}
		}
		private enum CameraInfoParameter
		{
			ControlRight,
			PanMovableLimitMin,
			PanMovableLimitMax,
			Pan,
			TiltMovableLimitMin,
			TiltMovableLimitMax,
			Tilt,
			ZoomControlLimitMin,
			ZoomControlLimitMax,
			ZoomMovableLimitMin,
			ZoomMovableLimitMax,
			Zoom,
			IS,
			View,
			ViewRestriction,
			SDCardRecordState,
			DigitalPTZPan,
			DigitalPTZTiltControlLimitMin,
			DigitalPTZTiltControlLimitMax,
			DigitalPTZTilt,
			DigitalPTZZoom,
			ReceiveImageCategoryCount,
			SendAudio,
			RecvAudio
		}
		/// <summary>
		/// Timer callback that refreshes the process snapshot first, since without Refresh
		/// VirtualMemorySize64 would keep returning an earlier value.
		/// </summary>
		private void virtualMemorySizeCheckMethod(object state)
		{
			this.processInfo.Refresh();
			// Once the threshold is passed, the check stops running: Change(-1, -1) sets an
			// infinite due time and period, the frame interval becomes 10, the time interval
			// becomes 0 and the GC stopwatch stops.
			if (this.processInfo.VirtualMemorySize64 > THRESHOLD_VALUE_OF_VIRTUAL_MEMORY_SIZE)
			{
				this.virtualMemorySizeCheckTimer.Change(-1, -1);
				this.gcIntervalFrame = 10;
				this.gcIntervalTime = 0;
				this.runGCStopWatch.Stop();
			}
		}
		private void Page_Main_ScreenModeChanged(object sender, EventArgs e)
		{
			this.Page_Main_SizeChangedForScreenModeChangeSub();
		}
		/// <summary>
		/// Static, so it needs no page instance; it only shows the not-supported warning.
		/// </summary>
		private static void Control_StackPanel_SendAndRecvAudio_Visibility_InvalidTarget_PreviewKeyDownForCheck()
		{
			AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Warning_NotSupport);
		}
		/// <summary>
		/// Shows the password-changed status, then opens the login control with false and closes it
		/// again at once.
		/// </summary>
		private void Control_UserControl_StatusMessage_CameraAuthentication()
		{
			this.Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_PasswordChanged, new object[0]);
			this.Control_CommonControl_LoginControl.Open(false);
			this.Control_CommonControl_LoginControl.Close();
		}
		private void DayNightFocus_btnClose_Click()
		{
			this.dayNightFocusWindow.Close();
		}
		private void CustomMemorySetting_btnClose_Click()
		{
			this.customMemorySettingWindow.Close();
		}
		private void CustomMemoryAutoSetting_btnClose_Click()
		{
			this.customMemoryAutoSettingWindow.Close();
		}
		/// <summary>
		/// The admin command controls are re-enabled before the connection error box is shown.
		/// </summary>
		private void OutProcess_DrawText_ConnectError()
		{
			this.SetUsedAdminCommandControlStatus(true);
			AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Error_Connection);
		}
	}
}
