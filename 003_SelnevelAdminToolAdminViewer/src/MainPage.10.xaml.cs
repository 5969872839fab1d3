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
	public partial class MainPage : Page, IComponentConnector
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
		private struct MonitorInfo
		{
			public uint size;
			public RECT monitor;
			public RECT work;
			public uint flags;
		}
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
		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.Page_Main = (MainPage)target;
				this.Page_Main.Loaded += this.Page_Main_Loaded;
				this.Page_Main.Initialized += this.Page_Title_Main_Initialized;
				this.Page_Main.SizeChanged += this.Page_Main_SizeChanged;
				break;
			case 2:
				this.Control_ScrollViewer_Main = (ScrollViewer)target;
				this.Control_ScrollViewer_Main.ScrollChanged += this.Control_ScrollViewer_Main_ScrollChanged;
				break;
			case 3:
				this.Control_Grid_Base = (GridBase)target;
				break;
			case 4:
				this.Control_CommonControl_AudioAuthControl = (LoginControl)target;
				this.Control_CommonControl_AudioAuthControl.Closed += this.Control_UserControl_AudioAuthControl_Closed;
				break;
			case 5:
				this.Control_StackPanel_JumpPageButtons = (StackPanel)target;
				break;
			case 6:
				this.Control_Button_ToCameraSettingPage = (AdminLinkButton)target;
				break;
			case 7:
				this.Control_Button_ToTopPage = (AdminLinkButton)target;
				break;
			case 8:
				this.Control_Grid_Main = (Grid)target;
				break;
			case 9:
				this.Control_Grid_Viewer = (Grid)target;
				break;
			case 10:
				this.Control_StackPanel_Viewer = (StackPanel)target;
				this.Control_StackPanel_Viewer.PreviewMouseWheel += this.Control_PreviewMouseWheel;
				break;
			case 11:
				this.Control_Grid_ViewerTop = (Grid)target;
				break;
			case 12:
				this.Control_StackPanel_ImageSize = (StackPanel)target;
				break;
			case 13:
				this.Control_Grid_ReceiveImageSize = (Grid)target;
				this.Control_Grid_ReceiveImageSize.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_ReceiveImageSize.MouseLeave += this.Control_MouseLeave;
				break;
			case 14:
				this.Control_UserControl_ReceiveImageSize = (ReceiveImageSizeControl)target;
				break;
			case 15:
				this.Control_Grid_DisplayImageSize = (Grid)target;
				this.Control_Grid_DisplayImageSize.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_DisplayImageSize.MouseLeave += this.Control_MouseLeave;
				break;
			case 16:
				this.Control_UserControl_DisplayImageSize = (DisplayImageSizeControl)target;
				break;
			case 17:
				this.Control_StackPanel_VW_Audio = (StackPanel)target;
				break;
			case 18:
				this.Control_Grid_FullScreen = (Grid)target;
				this.Control_Grid_FullScreen.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_FullScreen.MouseLeave += this.Control_MouseLeave;
				break;
			case 19:
				this.Control_ToggleButton_FullScreen = (ToggleButton)target;
				break;
			case 20:
				this.Control_Grid_Reconnect = (Grid)target;
				this.Control_Grid_Reconnect.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_Reconnect.MouseLeave += this.Control_MouseLeave;
				break;
			case 21:
				this.Control_Button_Reconnect = (Control.Button)target;
				break;
			case 22:
				this.Control_Grid_SendAudio = (Grid)target;
				this.Control_Grid_SendAudio.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_SendAudio.MouseLeave += this.Control_MouseLeave;
				this.Control_Grid_SendAudio.PreviewMouseLeftButtonUp += this.Control_Grid_ControlAtNoConnect_PreviewMouseLeftButtonUp;
				break;
			case 23:
				this.Control_ToggleButton_SendAudio = (ToggleButton)target;
				break;
			case 24:
				this.Control_Grid_RecvAudio = (Grid)target;
				this.Control_Grid_RecvAudio.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_RecvAudio.MouseLeave += this.Control_MouseLeave;
				this.Control_Grid_RecvAudio.PreviewMouseLeftButtonUp += this.Control_Grid_ControlAtNoConnect_PreviewMouseLeftButtonUp;
				break;
			case 25:
				this.Control_ToggleButton_RecvAudio = (ToggleButton)target;
				break;
			case 26:
				this.Control_StackPanel_ViewerBottom = (StackPanel)target;
				break;
			case 27:
				this.Control_Grid_ViewerBottom_Left = (Grid)target;
				break;
			case 28:
				this.Control_StackPanel_Pan_CamBtn_PresetHomePos = (StackPanel)target;
				break;
			case 29:
				this.Control_Grid_Pan = (Grid)target;
				break;
			case 30:
				this.Control_UserControl_Pan = (PanControl)target;
				break;
			case 31:
				this.Control_UserControl_StatusMessage = (StatusMessageControl)target;
				break;
			case 32:
				this.Control_Grid_CameraButtons = (Grid)target;
				break;
			case 33:
				this.Control_StackPanel_SnapShotAndRecToSD = (StackPanel)target;
				break;
			case 34:
				this.Control_Grid_SnapShot = (Grid)target;
				this.Control_Grid_SnapShot.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_SnapShot.MouseLeave += this.Control_MouseLeave;
				break;
			case 35:
				this.Control_Button_SnapShot = (Control.Button)target;
				break;
			case 36:
				this.Control_UserControl_SDCardStatus = (SDCardMountStateControl)target;
				break;
			case 37:
				this.Control_Grid_SDCardRec = (Grid)target;
				this.Control_Grid_SDCardRec.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_SDCardRec.MouseLeave += this.Control_MouseLeave;
				break;
			case 38:
				this.Control_UserControl_SDCardRec = (SDCardRecControl)target;
				break;
			case 39:
				this.Control_Grid_SDCardUtility = (Grid)target;
				this.Control_Grid_SDCardUtility.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_SDCardUtility.MouseLeave += this.Control_MouseLeave;
				break;
			case 40:
				this.Control_Grid_SDCardUtilityOuter = (Grid)target;
				break;
			case 41:
				this.Control_Hyperlink_SDCardUtility = (Hyperlink)target;
				break;
			case 42:
				this.Control_Button_SDCardUtility = (Control.Button)target;
				break;
			case 43:
				this.Control_StackPanel_Panorama_VWPTZ_Event_AdminControl = (StackPanel)target;
				break;
			case 44:
				this.Control_Grid_VectorDragBoxZoom = (Grid)target;
				this.Control_Grid_VectorDragBoxZoom.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_VectorDragBoxZoom.MouseLeave += this.Control_MouseLeave;
				break;
			case 45:
				this.Control_Button_VectorDragBoxZoom = (Control.Button)target;
				break;
			case 46:
				this.Control_Grid_Event = (Grid)target;
				this.Control_Grid_Event.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_Event.MouseLeave += this.Control_MouseLeave;
				break;
			case 47:
				this.Control_ToggleButton_Event = (ToggleButton)target;
				break;
			case 48:
				this.Control_StackPanel_Panorama_VWPTZ = (StackPanel)target;
				break;
			case 49:
				this.Control_Grid_DigitalPTZ = (Grid)target;
				this.Control_Grid_DigitalPTZ.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_DigitalPTZ.MouseLeave += this.Control_MouseLeave;
				break;
			case 50:
				this.Control_ToggleButton_DigitalPTZ = (ToggleButton)target;
				break;
			case 51:
				this.Control_Grid_ViewerPTZ = (Grid)target;
				this.Control_Grid_ViewerPTZ.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_ViewerPTZ.MouseLeave += this.Control_MouseLeave;
				break;
			case 52:
				this.Control_ToggleButton_ViewerPTZ = (ToggleButton)target;
				break;
			case 53:
				this.Control_Grid_Panorama = (Grid)target;
				this.Control_Grid_Panorama.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_Panorama.MouseLeave += this.Control_MouseLeave;
				break;
			case 54:
				this.Control_ToggleButton_Panorama = (ToggleButton)target;
				break;
			case 55:
				this.Control_Grid_AdminControls = (Grid)target;
				this.Control_Grid_AdminControls.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_AdminControls.MouseLeave += this.Control_MouseLeave;
				break;
			case 56:
				this.Control_ToggleButton_AdminControls = (ToggleButton)target;
				break;
			case 57:
				this.Control_StackPanel_PresetAndHomePosition = (StackPanel)target;
				break;
			case 58:
				this.Control_Grid_Preset = (Grid)target;
				this.Control_Grid_Preset.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_Preset.MouseLeave += this.Control_MouseLeave;
				break;
			case 59:
				this.Control_UserControl_Preset = (PresetControl)target;
				break;
			case 60:
				this.Control_Grid_HomePosition = (Grid)target;
				this.Control_Grid_HomePosition.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_HomePosition.MouseLeave += this.Control_MouseLeave;
				break;
			case 61:
				this.Control_UserControl_HomePosition = (HomePositionControl)target;
				break;
			case 62:
				this.Control_StackPanel_Tilt = (StackPanel)target;
				break;
			case 63:
				this.Control_UserControl_Tilt = (TiltControl)target;
				break;
			case 64:
				this.Control_StackPanel_ViewerBottom_Right = (StackPanel)target;
				break;
			case 65:
				this.Control_Grid_Zoom = (Grid)target;
				this.Control_Grid_Zoom.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_Zoom.MouseLeave += this.Control_MouseLeave;
				break;
			case 66:
				this.Control_UserControl_Zoom = (ZoomControl)target;
				break;
			case 67:
				this.Control_Grid_BacklightRevision = (Grid)target;
				this.Control_Grid_BacklightRevision.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_BacklightRevision.MouseLeave += this.Control_MouseLeave;
				break;
			case 68:
				this.Control_UserControl_BacklightRevision = (BacklightRevisionControl)target;
				break;
			case 69:
				this.Control_Grid_ControlRight = (Grid)target;
				this.Control_Grid_ControlRight.MouseEnter += this.Control_MouseEnter;
				this.Control_Grid_ControlRight.MouseLeave += this.Control_MouseLeave;
				this.Control_Grid_ControlRight.PreviewMouseLeftButtonUp += this.Control_Grid_ControlAtNoConnect_PreviewMouseLeftButtonUp;
				break;
			case 70:
				this.Control_UserControl_ControlRight = (ControlRightControl)target;
				break;
			case 71:
				this.Control_UserControl_Video = (VideoControl)target;
				break;
			case 72:
				this.Control_CommonControl_LoginControl = (LoginControl)target;
				this.Control_CommonControl_LoginControl.Closed += this.Control_CommonControl_LoginControl_Closed;
				break;
			case 73:
				this.Control_ToggleButton_CameraControl = (ToggleButton)target;
				break;
			case 74:
				this.Control_ToggleButton_PanTiltSlider = (ToggleButton)target;
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}
		private void virtualMemorySizeCheckMethod(object state)
		{
			this.processInfo.Refresh();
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
		private static void Control_StackPanel_SendAndRecvAudio_Visibility_InvalidTarget_PreviewKeyDownForCheck()
		{
			AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Warning_NotSupport);
		}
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
		private void OutProcess_DrawText_ConnectError()
		{
			this.SetUsedAdminCommandControlStatus(true);
			AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Error_Connection);
		}
	}
}
