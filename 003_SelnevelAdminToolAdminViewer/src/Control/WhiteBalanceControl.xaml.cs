/*
 * Keeps a white-balance panel in step with a camera and sends the user's white-balance choices
 * back to it. CameraInformationCompleted reads four camera values into fields: control right,
 * white-balance mode, red/blue gains and day/night. It then calls SetControlStatus on the UI
 * thread, which maps those fields onto radio buttons, the light list, the one-shot button, the
 * gain sliders and covering rectangles. The event handlers change the same fields and send a
 * ControlCameraParameter through DoControlCamera, which drops each request unless a ControlCamera
 * delegate is set and control right is held. CloseCameraProcess resets every field so the panel
 * returns to its locked-out state.
 */
using Selnevel.Common.NetWork.WVHttp;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Selnevel.AdminTool.AdminViewer.Control
{
	/// <summary>
	///     WhiteBalanceControl.xaml の相互作用ロジック
	/// </summary>
	public partial class WhiteBalanceControl : AdminControlBase
	{
		/// <summary>
		/// Set from the "s.control" value; DoControlCamera refuses to send anything while this is
		/// false.
		/// </summary>
		private bool isControlRight;

        /// <summary>
        /// Preset last chosen or reported; SetControlStatus turns it into a combo box index through
        /// WHITE_BALANCE_LIST.
        /// </summary>
        private ControlCameraParameter.WhiteBalanceMode currentWhiteBalanceLight = ControlCameraParameter.WhiteBalanceMode.None;
        /// <summary>
        /// None means no mode is known yet, and in that state SetControlStatus keeps every control
        /// disabled.
        /// </summary>
        private MyWhiteBalanceMode currentWhiteBalanceMode = MyWhiteBalanceMode.None;
        /// <summary>
        /// Last gains reported by the camera or sent from a slider; the mouse-up handlers send only
        /// when the slider differs from these.
        /// </summary>
        private int currentRGain;
        private int currentBGain;
        private bool isNightMode;

        /// <summary>
        /// Position in this list equals the combo box index, so items here must stay in the same
        /// order as the combo box entries; index 0 (None) stands for "no preset chosen".
        /// </summary>
        private ReadOnlyCollection<ControlCameraParameter.WhiteBalanceMode> WHITE_BALANCE_LIST =
            Array.AsReadOnly(new[]
                {
					ControlCameraParameter.WhiteBalanceMode.None,
                    ControlCameraParameter.WhiteBalanceMode.PresetDayLight,
                    ControlCameraParameter.WhiteBalanceMode.PresetTungsten,
                    ControlCameraParameter.WhiteBalanceMode.PresetFluorescent,
                    ControlCameraParameter.WhiteBalanceMode.PresetShadow,
                    ControlCameraParameter.WhiteBalanceMode.PresetCloudy,
                    ControlCameraParameter.WhiteBalanceMode.PresetBulbA,
                });

		public MainPage.ControlCameraDelegate ControlCamera;

        /// <summary>
        /// Order must match CameraInfoParameter, because CameraInformationCompleted casts each
        /// array index to that enum.
        /// </summary>
        string[] cameraInfoParameters = { "s.control", "c.1.wb", "c.1.wb.value","c.1.dn" };

        /// <summary>
        /// One type per key, in the same order as cameraInfoParameters.
        /// </summary>
        Type[] cameraInfoParametersType = { typeof(string), typeof(string), typeof(string) , typeof(string) };

        private enum CameraInfoParameter
        {
            ControlRight,
            WhiteBalance,
            WhiteBalanceValue,
            DayNight
        }
        /// <summary>
        /// Panel-level grouping of the camera's modes: Lock also covers OneShotWB, and Light covers
        /// every other parsed mode.
        /// </summary>
        private enum MyWhiteBalanceMode
        { 
            None,
            Auto,
            Light,
            Lock,
        }

        public WhiteBalanceControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Close camera processing.
        /// </summary>
		public void CloseCameraProcess()
		{
			// Calls SetControlStatus without Dispatcher, so this has to run on the UI thread.
			isControlRight = false;
            currentWhiteBalanceMode = MyWhiteBalanceMode.None;
            currentWhiteBalanceLight = ControlCameraParameter.WhiteBalanceMode.None;
            currentRGain = 0;
            currentBGain = 0;
            isNightMode = false;
            SetControlStatus();
        }
        
        /// <summary>
        /// Camera Init parameter acquisition completed
        /// </summary>
        /// <param name="cameraInfo">Acquired Camera Infomation</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
			CameraInformation.CameraOperator[] cameraOperators;
			// Returns one entry per requested key, in key order; an entry is null when the camera
			// has no value for it, and that key is then skipped.
			var infomationKey = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out cameraOperators);

			var isModified = false;
			for (int i = 0; i < infomationKey.Length; i++)
			{
				if ((infomationKey[i] != null))
				{
					switch ((CameraInfoParameter)i)
					{
						case CameraInfoParameter.ControlRight:
							// Control right
							isControlRight = ((string)infomationKey[i]).Contains("enabled");
							isModified = true;
							break;
						case CameraInfoParameter.WhiteBalance:
							ControlCameraParameter.WhiteBalanceMode wb = 0;
							try
							{
								// Case-insensitive parse; if it throws, wb keeps the enum's zero
								// value and goes to the default branch below.
								wb = (ControlCameraParameter.WhiteBalanceMode)Enum.Parse(typeof(ControlCameraParameter.WhiteBalanceMode), (string)infomationKey[i], true);
							}
							catch { }
							switch (wb)
							{
								case ControlCameraParameter.WhiteBalanceMode.Auto:
									currentWhiteBalanceMode = MyWhiteBalanceMode.Auto;
									break;
                                case ControlCameraParameter.WhiteBalanceMode.Lock:
                                // A camera that reports OneShotWB is shown as Lock, since a
                                // one-shot result stays fixed afterward.
                                case ControlCameraParameter.WhiteBalanceMode.OneShotWB:
									currentWhiteBalanceMode = MyWhiteBalanceMode.Lock;
									break;
								default:
									// Every other mode counts as a light preset; a preset missing
									// from WHITE_BALANCE_LIST later shows as combo index 0.
									currentWhiteBalanceMode = MyWhiteBalanceMode.Light;
									currentWhiteBalanceLight = wb;
									break;
							}
							isModified = true;
							break;
						case CameraInfoParameter.WhiteBalanceValue:
							// Expects "R-B", for example "120-80" gives R gain 120 and B gain 80;
							// any other number of parts skips the key.
							var rbgain = ((string)infomationKey[i]).Split('-');
							if (rbgain.Length != 2)
							{
								continue;
							}
							// The sliders are UI elements, so they are set through the Dispatcher.
							// A part that does not parse leaves that gain at 0. This case does not
							// set isModified, because the gains only update the sliders.
							Dispatcher.Invoke(() =>
							{
								int.TryParse(rbgain[0], out currentRGain);
								this.Control_Slider_RGain.Value = currentRGain;

								int.TryParse(rbgain[1], out currentBGain);
								this.Control_Slider_BGain.Value = currentBGain;
							});
							break;
						case CameraInfoParameter.DayNight:
							// Only the exact string "on" counts as night mode; enabling controls
							// is blocked while it holds.
							isNightMode = ((string)infomationKey[i] == "on");
							isModified = true;
							break;
					}
				}
			}

			if (isModified)
			{
				// One status refresh after all keys are read, not one refresh per key.
				Dispatcher.Invoke(() =>
				{
					SetControlStatus();
				});
			}
		}

		private void SetControlStatus()
		{
			// All three conditions must hold for any control to be enabled. For example, with
			// control right held in Auto mode at night, controls stay disabled.
			bool isEnbledControl = (isControlRight) && (currentWhiteBalanceMode != MyWhiteBalanceMode.None) && (!isNightMode);
			// The rectangles are visible unless control right is held and a mode is known; night
			// mode does not affect them, only enabling.
			Control_Rectangle_WhiteBalanceTypeButtons.Visibility =
			Control_Rectangle_LightList.Visibility =
			Control_Rectangle_OneShotWB.Visibility =
			Control_Rectangle_RGain.Visibility =
			Control_Rectangle_BGain.Visibility =
					(isControlRight) && (currentWhiteBalanceMode != MyWhiteBalanceMode.None) ? Visibility.Collapsed : Visibility.Visible;

			switch (currentWhiteBalanceMode)
			{
				case MyWhiteBalanceMode.Auto:
					this.Control_RadioButton_Auto.IsChecked = true;
					break;
				case MyWhiteBalanceMode.Light:
					this.Control_RadioButton_Light.IsChecked = true;
					break;
				// Lock and None both check the Lock radio button.
				default:
					this.Control_RadioButton_Lock.IsChecked = true;
					break;
			}

			var wbIndex = 0;
			// Linear search for the stored preset; with no match wbIndex stays 0. SelectedIndex 0
			// is ignored by the SelectionChanged handler, so setting it here sends nothing.
			for (int i = 0; i < WHITE_BALANCE_LIST.Count; ++i)
			{
				if (this.currentWhiteBalanceLight == WHITE_BALANCE_LIST[i])
				{
					wbIndex = i;
					break;
				}
			}
			this.Control_ComboBox_LightList.SelectedIndex = wbIndex;

			if (isEnbledControl)
			{
				this.Control_StackPanel_WhiteBalanceTypeButtons.IsEnabled = true;

				// Auto enables only the mode buttons, Light adds the preset list, and Lock adds
				// the one-shot button and both gain sliders.
				switch (currentWhiteBalanceMode)
				{
					case MyWhiteBalanceMode.Auto:
						this.Control_ComboBox_LightList.IsEnabled = false;
						this.Control_Button_OneShotWB.IsEnabled = false;
						this.Control_Slider_RGain.IsEnabled = false;
						this.Control_Slider_BGain.IsEnabled = false;
						break;
					case MyWhiteBalanceMode.Light:
						this.Control_ComboBox_LightList.IsEnabled = true;
						this.Control_Button_OneShotWB.IsEnabled = false;
						this.Control_Slider_RGain.IsEnabled = false;
						this.Control_Slider_BGain.IsEnabled = false;
						break;
					default:
						this.Control_ComboBox_LightList.IsEnabled = false;
						this.Control_Button_OneShotWB.IsEnabled = true;
						this.Control_Slider_RGain.IsEnabled = true;
						this.Control_Slider_BGain.IsEnabled = true;
						break;
				}
			}
			else
			{
				this.Control_StackPanel_WhiteBalanceTypeButtons.IsEnabled = false;
				this.Control_ComboBox_LightList.IsEnabled = false;
				this.Control_Button_OneShotWB.IsEnabled = false;
				this.Control_Slider_RGain.IsEnabled = false;
				this.Control_Slider_BGain.IsEnabled = false;
			}
		}

		#region Event processing

		/// <summary>
		/// White balance setting button click event processing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void Control_RadioButton_WhiteBalanceMode_Click(object sender, RoutedEventArgs e)
        {
			ControlCameraParameter controlCameraParameter = new ControlCameraParameter();
            if (this.Control_RadioButton_Auto.IsChecked == true)
            {
                if (currentWhiteBalanceMode != MyWhiteBalanceMode.Auto)
                {
                    currentWhiteBalanceMode = MyWhiteBalanceMode.Auto;

					// The property name WhiteBlance is spelled as declared on
					// ControlCameraParameter.
					controlCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Auto;
					
					DoControlCamera(false, controlCameraParameter);
                }
            }
            else if (this.Control_RadioButton_Light.IsChecked == true)
            {
                // Choosing Light sends nothing by itself; the camera changes only when a preset is
                // chosen in the list.
                if (currentWhiteBalanceMode != MyWhiteBalanceMode.Light)
                {
                    currentWhiteBalanceMode = MyWhiteBalanceMode.Light;

                    this.currentWhiteBalanceLight = ControlCameraParameter.WhiteBalanceMode.None;

                    // Resets the list to "no preset" so the next real choice differs from
                    // currentWhiteBalanceLight and gets sent.
                    this.Control_ComboBox_LightList.SelectedIndex = 0;
                }
            }
            else
            {
                if (currentWhiteBalanceMode != MyWhiteBalanceMode.Lock)
                {
                    currentWhiteBalanceMode = MyWhiteBalanceMode.Lock;

					controlCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Lock;
					
					DoControlCamera(false, controlCameraParameter);
                }
            }

			// Runs even when the mode did not change, so enabling always follows the checked radio
			// button.
			SetControlStatus();
		}

		/// <summary>
		/// WhiteBalance　ListBox select event processing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void Control_ComboBox_LightList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			ControlCameraParameter controlCameraParameter = new ControlCameraParameter();
			
			// Index 0 (None) is never sent, and reselecting the stored preset sends nothing.
			// Because of this, the SelectedIndex writes made by SetControlStatus and the Light
			// branch do not resend a preset.
			if(Control_ComboBox_LightList.SelectedIndex > 0)
            {
                if (currentWhiteBalanceLight != WHITE_BALANCE_LIST[Control_ComboBox_LightList.SelectedIndex])
                {
                    controlCameraParameter.WhiteBlance = currentWhiteBalanceLight = WHITE_BALANCE_LIST[Control_ComboBox_LightList.SelectedIndex];
					
					DoControlCamera(false, controlCameraParameter);
                }
            }
		}

		/// <summary>
		/// OneShot WB　button click event processing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_Button_OneShotWB_Click(object sender, RoutedEventArgs e)
		{
			ControlCameraParameter controlCameraParameter = new ControlCameraParameter();
			
					controlCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.OneShotWB;
					
			// Sent whenever the button is clicked, with no check of the current mode.
			DoControlCamera(false, controlCameraParameter);
		}

		/// <summary>
		/// RGain Slider change processing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_Slider_RGain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Sends on mouse release, not on every ValueChanged. The request carries both gains
            // and takes B from the slider as it is now.
            if (currentRGain != Control_Slider_RGain.Value)
            {
				ControlCameraParameter controlCameraParameter = new ControlCameraParameter();
				
						controlCameraParameter.WhiteBlanceRGain = currentRGain = (int)Control_Slider_RGain.Value;
						controlCameraParameter.WhiteBlanceBGain = (int)Control_Slider_BGain.Value;
						
				DoControlCamera(false, controlCameraParameter);
			}
		}

		/// <summary>
		/// RGain Slider value change
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_Slider_RGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // I Fix ValueChanged event
            Control_Slider_RGain.Value = (int)Control_Slider_RGain.Value;
        }
		
        /// <summary>
        /// BGain Slider change processing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Slider_BGain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
			// Mirror of the R gain handler: records B and sends both current slider values.
			if (currentBGain != Control_Slider_BGain.Value)
			{
				ControlCameraParameter controlCameraParameter = new ControlCameraParameter();

						controlCameraParameter.WhiteBlanceRGain = (int)Control_Slider_RGain.Value;
						controlCameraParameter.WhiteBlanceBGain = currentBGain = (int)Control_Slider_BGain.Value;

				DoControlCamera(false, controlCameraParameter);
			}
		}

		private void Control_Slider_BGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// I Fix ValueChanged event
			Control_Slider_BGain.Value = (int)Control_Slider_BGain.Value;
		}

		/// <summary>
		/// do  ControlCamera process.
		/// </summary>
		private bool DoControlCamera(bool isSync, ControlCameraParameter controlCameraParameter)
		{
			// The result is false when there is no delegate or no control right, and otherwise it
			// is whatever the delegate returns. Every caller here ignores it.
			if (ControlCamera != null)
			{
				if (isControlRight)
				{
					return ControlCamera(isSync, controlCameraParameter);
				}
			}
			return false;
		}


		/// <summary>
		/// When the event processing does not pass mouse hit area change processing MouseLeftButtonUp event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Clicks on a covering rectangle call the delegate with a null parameter, with no
			// control-right check.
			if (ControlCamera != null)
			{
				ControlCamera(false, null);
			}
		}
		#endregion
	}

  
}
