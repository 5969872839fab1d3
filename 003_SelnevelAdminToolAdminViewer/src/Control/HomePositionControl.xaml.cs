/*
 * Manages the home-position button of a camera view: it reads control rights and pan/tilt limits
 * from camera information, then enables the button only when the camera grants control and
 * home-position data is filled. On the first CameraInformationCompleted after construction or
 * CloseCameraProcess, it chooses PTZ or digital-PTZ home-position data and loads both. Clicks go
 * through the ControlCamera delegate. CloseCameraProcess resets all state so the next information
 * update counts as a first connection again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Selnevel.Common.NetWork.WVHttp;
using Selnevel.AdminTool.AdminViewer.Tool;


namespace Selnevel.AdminTool.AdminViewer.Control
{
	public partial class HomePositionControl : UserControl
	{
		/// <summary>
		/// The enum values are used as indices into cameraInfoParameters and
		/// cameraInfoParametersType, so all three must keep the same order.
		/// </summary>
		private enum CameraInfoParameter : int
		{
			ControlRight,
			PanMovableLimitMax,
			TiltMovableLimitMax,
		}


		public MainPage.ControlCameraDelegate ControlCamera;


		private bool isFirestConnection = true;
		private bool isControlRight = false;
		private bool isEnabledPTZ = false;
		private HomePositionInformation homePositionInfo = new HomePositionInformation();
		private DPTZHomePositionInformation dptzHomePositionInfo = new DPTZHomePositionInformation();
		private string[] cameraInfoParameters = new[] { "s.control", "c.1.pan.limit.max", "c.1.tilt.limit.max" };
		private Type[] cameraInfoParametersType = new[] { typeof(string), typeof(int), typeof(int) };

		

		public HomePositionControl()
		{
			InitializeComponent();
		}


		public bool IsFillHomePositionInfo
		{
			get
			{
				// True when either the PTZ or the digital-PTZ home-position data is filled,
				// whichever mode is active.
				return homePositionInfo.IsFill || dptzHomePositionInfo.IsFill;
			}
		}


		public void CloseCameraProcess()
		{
			ControlCamera = null;
			isFirestConnection = true;
			isControlRight = false;
			homePositionInfo = new HomePositionInformation();
			dptzHomePositionInfo = new DPTZHomePositionInformation();
			isEnabledPTZ = false;
			Control_Button_HomePosition.IsEnabled = false;
		}


		//コントロールを有効/無効状態にする
		public void ChangePTZControlStateInJoystick(bool isControl)
		{
			Dispatcher.Invoke(new Action(() =>
			{
				// Disables the whole control while the joystick has control.
				IsEnabled = !isControl;
			}));
		}


		public void CameraInformationCompleted(CameraInformation cameraInfo)
		{
			CameraInformation.CameraOperator[] adjustOp;
			// state lines up index by index with cameraInfoParameters; a null entry means that
			// value was not returned, so its case is skipped.
			var state = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out adjustOp);
			var isHavePanLimitMax = false;
			var isHaveTiltLimitMax = false;
			for (int i = 0; i < state.Length; i++)
			{
				if (state[i] != null)
				{
					switch ((CameraInfoParameter)i)
					{
						case CameraInfoParameter.ControlRight:
							//操作権の確認
							isControlRight = ((string)state[i]).Contains("enabled");
							Dispatcher.Invoke(new Action(() =>
							{
								SetControlStatus(true);
							}));
							break;

						case CameraInfoParameter.PanMovableLimitMax:
							isHavePanLimitMax = true;
							break;

						case CameraInfoParameter.TiltMovableLimitMax:
							isHaveTiltLimitMax = true;
							break;

						default:
							break;
					}
				}
			}

			// Runs only once per connection: PTZ mode is chosen only when both pan and tilt
			// maximum limits were present; otherwise the digital-PTZ data drives the button.
			if (isFirestConnection)
			{
				isFirestConnection = false;
				isEnabledPTZ = isHavePanLimitMax && isHaveTiltLimitMax;
				homePositionInfo.CameraInformationCompleted(cameraInfo);
				dptzHomePositionInfo.CameraInformationCompleted(cameraInfo);
				Dispatcher.Invoke(new Action(() =>
				{
					SetControlStatus(true);
				}));
			}
		}


		public void SetControlStatus(bool isEnable)
		{
			if (isEnabledPTZ)
			{
				// The requested state applies only with control right and filled data for the
				// active mode; otherwise the button is forced off.
				Control_Button_HomePosition.IsEnabled = isControlRight && homePositionInfo.IsFill ? isEnable : false;
			}
			else
			{
				Control_Button_HomePosition.IsEnabled = isControlRight && dptzHomePositionInfo.IsFill ? isEnable : false;
			}
			// The rectangle is shown exactly when the button is disabled.
			Control_Rectangle_HomePosition.Visibility = Control_Button_HomePosition.IsEnabled ? Visibility.Collapsed : Visibility.Visible;
		}


		private void Control_Button_HomePosition_Click(object sender, RoutedEventArgs e)
		{
			if (ControlCamera != null)
			{
				if (isEnabledPTZ)
				{
					if (homePositionInfo.IsFill)
					{
						// Sends the stored home-position parameter for the active mode; nothing is
						// sent if that data is not filled.
						ControlCamera(false, homePositionInfo.CameraParameter);
					}
				}
				else
				{
					if (dptzHomePositionInfo.IsFill)
					{
						ControlCamera(false, dptzHomePositionInfo.CameraParameter);
					}
				}
			}
		}


		private void Control_Rectangle_HomePosition_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (ControlCamera != null)
			{
				if (isEnabledPTZ)
				{
					if (homePositionInfo.IsFill)
					{
						// A click on the rectangle calls ControlCamera with a null parameter,
						// under the same mode and fill checks as the button.
						ControlCamera(false, null);
					}
				}
				else
				{
					if (dptzHomePositionInfo.IsFill)
					{
						ControlCamera(false, null);
					}
				}
			}
		}
	}
}
