/*
 * Mirrors a camera's shade-correction state in WPF radio buttons and sends the user's choices back
 * through the ControlCamera delegate. CameraInformationCompleted reads five values by the keys in
 * cameraInfoParameters, converts each with the type at the same index, and caches them in fields.
 * It then refreshes the buttons through SetControlStatus on the dispatcher thread.
 * SetControlStatus unlocks the buttons only while control right is held and a shade mode is known;
 * otherwise it shows the covering rectangles. The radio-button handlers update the cache and call
 * ControlCamera only when the choice differs from it, and CloseCameraProcess clears the cache so
 * the buttons lock again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
	/// <summary>
	/// ShadeCorrectionControl.xaml の相互作用ロジック
	/// </summary>
	public partial class ShadeCorrectionControl : AdminControlBase
	{
		public MainPage.ControlCameraDelegate ControlCamera;

		/// <summary>
		/// Member order must match cameraInfoParameters and cameraInfoParametersType, because
		/// CameraInformationCompleted casts each array index to this enum.
		/// </summary>
		private enum CameraInfoParameter
		{
			ControlRight,
			Shade,
			ShadeParam,
			Exp,
			Defog,
		}

		private bool isControlRight = false;
		private ControlCameraParameter.ShadeCorrectionMode? currentShadeCorrectionMode;
		private int? currentShadeParam;
		/// <summary>
		/// Null or false leaves the Auto shade button enabled; only a known manual exposure
		/// disables it.
		/// </summary>
		private bool? isExposureModeManual = false;
		/// <summary>
		/// Defog is tracked so that choosing a shade mode other than Off can turn defog off in the
		/// same request.
		/// </summary>
		private ControlCameraParameter.DefogMode? currentDefogMode = ControlCameraParameter.DefogMode.Off;

		/// <summary>
		/// Index i of this array pairs with cameraInfoParametersType[i] and with
		/// CameraInfoParameter value i.
		/// </summary>
		private string[] cameraInfoParameters = new string[]{
			"s.control",
			"c.1.shade",
			"c.1.shade.param",
			"c.1.exp",
			"c.1.defog",
		};
		/// <summary>
		/// The shade parameter is requested as int, which CameraInformationCompleted unboxes
		/// directly into currentShadeParam.
		/// </summary>
		private Type[] cameraInfoParametersType = new Type[]{
			typeof(string),
			typeof(string),
			typeof(int),
			typeof(string),
			typeof(string),
		};

		public ShadeCorrectionControl()
		{
			InitializeComponent();
		}

		public void CloseCameraProcess()
		{
			this.isControlRight = false;
			this.currentShadeCorrectionMode = null;
			this.currentShadeParam = null;
			this.currentDefogMode = ControlCameraParameter.DefogMode.Off;

			SetControlStatus();
		}

		public void CameraInformationCompleted(CameraInformation cameraInfo)
		{
			CameraInformation.CameraOperator[] ops;
			object[] cameraInformationArray = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out ops);
			bool isGetParam = false;

			for (int i = 0; i < cameraInformationArray.Length; i++)
			{
				// A null entry is skipped, so the cached field keeps its earlier value.
				if (cameraInformationArray[i] != null)
				{
					switch ((CameraInfoParameter)i)
					{
						case CameraInfoParameter.ControlRight:
							// Control right counts as held when the returned text contains
							// "enabled".
							this.isControlRight = ((string)cameraInformationArray[i]).Contains("enabled");
							isGetParam = true;
							break;
						case CameraInfoParameter.Shade:
							try
							{
								// Parsing ignores case; an unrecognised string falls back to Off,
								// which still counts as a known mode and unlocks the buttons.
								this.currentShadeCorrectionMode = (ControlCameraParameter.ShadeCorrectionMode)Enum.Parse(typeof(ControlCameraParameter.ShadeCorrectionMode), (string)cameraInformationArray[i], true);
							}
							catch
							{
								this.currentShadeCorrectionMode = ControlCameraParameter.ShadeCorrectionMode.Off;
							}
							isGetParam = true;
							break;
						case CameraInfoParameter.ShadeParam:
							this.currentShadeParam = (int)cameraInformationArray[i];
							isGetParam = true;
							break;
						case CameraInfoParameter.Exp:
							try
							{
								isExposureModeManual = ((ControlCameraParameter.ExposureMode)Enum.Parse(typeof(ControlCameraParameter.ExposureMode), (string)cameraInformationArray[i], true)) == ControlCameraParameter.ExposureMode.Manual;
							}
							catch
							{
								isExposureModeManual = false;
							}
							isGetParam = true;
							break;
						// Defog does not set isGetParam, so a reply carrying only defog updates
						// the field without refreshing the buttons.
						case CameraInfoParameter.Defog:
							try
							{
								this.currentDefogMode = (ControlCameraParameter.DefogMode)Enum.Parse(typeof(ControlCameraParameter.DefogMode), (string)cameraInformationArray[i], true);
							}
							catch
							{
								this.currentDefogMode = ControlCameraParameter.DefogMode.Off;
							}
							break;
					}
				}
			}

			if (isGetParam == true)
			{
				// Dispatcher.Invoke makes the refresh touch the WPF elements on their owning
				// thread.
				this.Dispatcher.Invoke(new Action(() =>
				{
					SetControlStatus();
				}));
			}
		}

		private void SetControlStatus()
		{
			if (isControlRight == true && currentShadeCorrectionMode != null)
			{
				Control_Rectangle_ShadeCorrectionONOFFButtons.Visibility = Control_Rectangle_ShadeCorrectionParameterButtons.Visibility = Visibility.Collapsed;
				Control_StackPanel_ShadeCorrectionONOFFButtons.IsEnabled = true;
				// Auto stays enabled unless exposure is known to be manual.
				Control_RadioButton_ShadeAuto.IsEnabled = (isExposureModeManual == null || isExposureModeManual == false);

				switch (this.currentShadeCorrectionMode)
				{
					case ControlCameraParameter.ShadeCorrectionMode.Auto:
						this.Control_RadioButton_ShadeAuto.IsChecked = true;
						this.Control_StackPanel_ShadeCorrectionParameterButtons.IsEnabled = false;
						break;
					case ControlCameraParameter.ShadeCorrectionMode.On:
						this.Control_RadioButton_ShadeOn.IsChecked = true;
						this.Control_StackPanel_ShadeCorrectionParameterButtons.IsEnabled = true;
						break;
					default:
						this.Control_RadioButton_ShadeOff.IsChecked = true;
						this.Control_StackPanel_ShadeCorrectionParameterButtons.IsEnabled = false;
						break;
				}

				// Checks the parameter button whose Uid equals the cached value as text; for
				// example, a currentShadeParam of 3 checks the button with Uid "3".
				foreach (UIElement child in this.Control_StackPanel_ShadeCorrectionParameterButtons.Children)
				{
					if (child is RadioButton && child.Uid == currentShadeParam.ToString())
					{
						((RadioButton)child).IsChecked = true;
						break;
					}
				}
			}
			else
			{
				Control_StackPanel_ShadeCorrectionONOFFButtons.IsEnabled =
				Control_StackPanel_ShadeCorrectionParameterButtons.IsEnabled = false;
				Control_Rectangle_ShadeCorrectionONOFFButtons.Visibility =
				Control_Rectangle_ShadeCorrectionParameterButtons.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// One handler serves the Auto, On and Off buttons; it reads which one is checked rather
		/// than the sender, and enables the parameter panel only for On.
		/// </summary>
		private void Control_RadioButton_Shade_Click(object sender, RoutedEventArgs e)
		{
			var parameter = new ControlCameraParameter();

			if (this.Control_RadioButton_ShadeAuto.IsChecked == true)
			{
				this.Control_StackPanel_ShadeCorrectionParameterButtons.IsEnabled = false;
				parameter.Shade = ControlCameraParameter.ShadeCorrectionMode.Auto;
			}
			else if (this.Control_RadioButton_ShadeOn.IsChecked == true)
			{
				this.Control_StackPanel_ShadeCorrectionParameterButtons.IsEnabled = true;
				parameter.Shade = ControlCameraParameter.ShadeCorrectionMode.On;
			}
			else
			{
				this.Control_StackPanel_ShadeCorrectionParameterButtons.IsEnabled = false;
				parameter.Shade = ControlCameraParameter.ShadeCorrectionMode.Off;
			}

			// MainPageのControlCameraへ
			if (ControlCamera != null && this.currentShadeCorrectionMode != parameter.Shade)
			{
				// The cache is updated before sending, so a repeated click on the same mode sends
				// nothing.
				this.currentShadeCorrectionMode = parameter.Shade;

                //シェーディング補正がOff以外の場合は、鮮明化をOffに
				if (this.currentShadeCorrectionMode != ControlCameraParameter.ShadeCorrectionMode.Off && this.currentDefogMode != ControlCameraParameter.DefogMode.Off)
				{
					this.currentDefogMode = parameter.Defog = ControlCameraParameter.DefogMode.Off;
				}

				ControlCamera(false, parameter);
			}
		}

		private void Control_RadioButton_ShadeCorrectionButton_Click(object sender, RoutedEventArgs e)
		{
			// MainPageのControlCameraへ
			if (sender is RadioButton && ControlCamera != null)
			{
				// The clicked button's Uid holds the numeric parameter; int.Parse throws if it is
				// not a number.
				ControlCameraParameter ctrlPram = new ControlCameraParameter()
				{
					ShadeParam = int.Parse(((RadioButton)sender).Uid)
				};
				// Comparing with the cache avoids resending a value the camera already reported or
				// was already sent.
				if (this.currentShadeParam != ctrlPram.ShadeParam)
				{
					this.currentShadeParam = ctrlPram.ShadeParam;
					ControlCamera(false, ctrlPram);
				}
			}
		}

		/// <summary>
		/// The rectangles cover the locked panels, so a click on them sends ControlCamera with a
		/// null parameter.
		/// </summary>
		private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (ControlCamera != null)
			{
				// MainPageのControlCameraへ
				ControlCamera(false, null);
			}
		}

	}
}
