/*
 * Shows and changes a camera's noise reduction (three levels), sharpness and chroma (seven radio
 * buttons each). CameraInfomationCompleted reads a fixed list of camera parameters into
 * current/min/max fields and, once all six bounds are known, updates the buttons on the UI thread.
 * The buttons are enabled only when the control-right value contains "enabled". The click handlers
 * turn the checked button into a number and pass it to the ControlCamera delegate only when it
 * differs from the cached value. CloseCameraProcess resets every field to the int.MinValue
 * sentinel, so the UI waits for fresh bounds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
	public partial class QualityAdjustmentControl : AdminControlBase
	{
		/// <summary>
		/// Called as (false, param) when a value changes and as (false, null) when the overlay
		/// rectangle is released.
		/// </summary>
		public MainPage.ControlCameraDelegate ControlCamera;

		private bool isControlRight = false;

		/// <summary>
		/// int.MinValue marks a value not yet received from the camera. This applies to every
		/// min/max/current field below.
		/// </summary>
		private int minNoiseReduction = int.MinValue;
		private int maxNoiseReduction = int.MinValue;
		private int currentNoiseReduction = int.MinValue;

		private int maxSharpness = int.MinValue;
		private int minSharpness = int.MinValue;
		private int currentSharpnes = int.MinValue;

		private int minChroma = int.MinValue;
		private int maxChroma = int.MinValue;
		private int currentChroma = int.MinValue;

		/// <summary>
		/// True once all six bounds have arrived; the current values are not part of this check.
		/// </summary>
		private bool isMinMaxValue
		{
			get
			{
				return minNoiseReduction != int.MinValue
					&& maxNoiseReduction != int.MinValue
					&& minChroma != int.MinValue
					&& maxChroma != int.MinValue
					&& minSharpness != int.MinValue
					&& maxSharpness != int.MinValue;
			}
		}

		/// <summary>
		/// The order must match CameraInfoParameter and cameraInfoParametersType, because the loop
		/// casts each array index to that enum. "c.1.ac" lands on Sharpness and "c.1.saturation" on
		/// Chroma.
		/// </summary>
		private string[] cameraInfoParameters = new string[]{
			"s.control",
			"c.1.nr",
			"c.1.nr.min",
			"c.1.nr.max",
			"c.1.ac",
			"c.1.ac.min",
			"c.1.ac.max",
			"c.1.saturation",
			"c.1.saturation.min",
			"c.1.saturation.max"
		};

		private Type[] cameraInfoParametersType = new Type[]{
				typeof(string),
				typeof(int),
				typeof(int),
				typeof(int),
				typeof(int),
				typeof(int),
				typeof(int),
				typeof(int),
				typeof(int),
				typeof(int)
		};

		/// <summary>
		/// Each member's value is its index in cameraInfoParameters.
		/// </summary>
		private enum CameraInfoParameter
		{
			ControlRight = 0,
			NoiseReduction,
			MinNoiseReduction,
			MaxNoiseReduction,
			Sharpness,
			MinSharpness,
			MaxSharpness,
			Chroma,
			MinChroma,
			MaxChroma
		}

		/// <summary>
		/// These numbers are the values stored in currentNoiseReduction and sent as
		/// ControlCameraParameter.NoiseReduction.
		/// </summary>
		private enum NoiseReductionValue
		{
			Low = 0,
			Middle,
			High
		}

		public QualityAdjustmentControl()
		{
			InitializeComponent();
		}

		//===================================================================================
		#region close
		//===================================================================================
		public void CloseCameraProcess()
		{
			// Disabling the panels first stops clicks from sending values against ranges that are
			// being cleared.
			Control_StackPanel_NoiseReductionButtons.IsEnabled = false;
			Control_StackPanel_SharpnessButtons.IsEnabled = false;
			Control_StackPanel_ChromaButtons.IsEnabled = false;

			//max,minを初期化
			minNoiseReduction = int.MinValue;
			maxNoiseReduction = int.MinValue;
			currentNoiseReduction = int.MinValue;

			minChroma = int.MinValue;
			maxChroma = int.MinValue;
			currentChroma = int.MinValue;

			minSharpness = int.MinValue;
			maxSharpness = int.MinValue;
			currentSharpnes = int.MinValue;

			isControlRight = false;
		}
		#endregion close

		//===================================================================================
		#region public method
		//===================================================================================
		/// <summary>CameraInformation取得通知</summary>
		public void CameraInfomationCompleted(CameraInformation info)
		{
			CameraInformation.CameraOperator[] cameraOperators;
			// The returned array follows cameraInfoParameters. A null entry means that parameter
			// is absent and is skipped, so its earlier value is kept.
			object[] objects = info.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out cameraOperators);

			// Only the control right and the three current values set this; receiving a bound
			// alone does not trigger a UI refresh.
			bool isCompleted = false;

			for (int i = 0; i < objects.Length; i++)
			{
				if (objects[i] != null)
				{
					switch ((CameraInfoParameter)i)
					{
						case CameraInfoParameter.ControlRight:
							// Any string containing "enabled" grants the right.
							isControlRight = ((string)objects[i]).Contains("enabled");
							isCompleted = true;
							break;
						case CameraInfoParameter.NoiseReduction:
							currentNoiseReduction = (int)objects[i];
							isCompleted = true;
							break;
						case CameraInfoParameter.MinNoiseReduction:
							minNoiseReduction = (int)objects[i];
							break;
						case CameraInfoParameter.MaxNoiseReduction:
							maxNoiseReduction = (int)objects[i];
							break;
						case CameraInfoParameter.Chroma:
							currentChroma = (int)objects[i];
							isCompleted = true;
							break;
						case CameraInfoParameter.MinChroma:
							minChroma = (int)objects[i];
							break;
						case CameraInfoParameter.MaxChroma:
							maxChroma = (int)objects[i];
							break;
						case CameraInfoParameter.Sharpness:
							currentSharpnes = (int)objects[i];
							isCompleted = true;
							break;
						case CameraInfoParameter.MinSharpness:
							minSharpness = (int)objects[i];
							break;
						case CameraInfoParameter.MaxSharpness:
							maxSharpness = (int)objects[i];
							break;
						default:
							break;
					}
				}

				// This check runs inside the loop. Once it holds, the refresh is queued again for
				// every later index. With bounds stored from an earlier call and all ten entries
				// present, it runs ten times.
				if (isCompleted && isMinMaxValue)
				{
					//現在の値を反映する
					this.Dispatcher.Invoke(new Action(() =>
					{
						Control_StackPanel_NoiseReductionButtons.IsEnabled = isControlRight;
						Control_StackPanel_SharpnessButtons.IsEnabled = isControlRight;
						Control_StackPanel_ChromaButtons.IsEnabled = isControlRight;
						// Without the control right, the rectangles stay visible over the disabled
						// buttons and catch mouse releases for
						// Control_Rectangle_PreviewMouseLeftButtonUp.
						Control_Rectangle_NoiseReductionButtons.Visibility = isControlRight ? Visibility.Collapsed : Visibility.Visible;
						Control_Rectangle_SharpnessButtons.Visibility = isControlRight ? Visibility.Collapsed : Visibility.Visible;
						Control_Rectangle_ChromaButtons.Visibility = isControlRight ? Visibility.Collapsed : Visibility.Visible;

						//ノイズリダクション処理
						if (minNoiseReduction <= currentNoiseReduction &&
							currentNoiseReduction <= maxNoiseReduction)
						{
							// Any in-range value above Middle, e.g. 2 or 3, checks High.
							switch ((NoiseReductionValue)currentNoiseReduction)
							{
								case NoiseReductionValue.Low:
									Control_RadioButton_NoiseReduction_Low.IsChecked = true;
									break;
								case NoiseReductionValue.Middle:
									Control_RadioButton_NoiseReduction_Middle.IsChecked = true;
									break;
								default:
									Control_RadioButton_NoiseReduction_High.IsChecked = true;
									break;
							}
						}
						else
						{
							Control_RadioButton_NoiseReduction_Low.IsChecked = false;
							Control_RadioButton_NoiseReduction_Middle.IsChecked = false;
							Control_RadioButton_NoiseReduction_High.IsChecked = false;
						}

						//輪郭強調処理
						RadioButton[] sharpnessButton = new RadioButton[]{
							Control_RadioButton_Sharpness_1,
							Control_RadioButton_Sharpness_2,
							Control_RadioButton_Sharpness_3,
							Control_RadioButton_Sharpness_4,
							Control_RadioButton_Sharpness_5,
							Control_RadioButton_Sharpness_6,
							Control_RadioButton_Sharpness_7
						};

						if (minSharpness <= currentSharpnes &&
							currentSharpnes <= maxSharpness)
						{
							// The value is used directly as the array index: 0 checks Sharpness_1
							// and 6 checks Sharpness_7.
							sharpnessButton[currentSharpnes].IsChecked = true;
						}
						else
						{
							for (int j = 0; j < sharpnessButton.Length; j++)
							{
								sharpnessButton[j].IsChecked = false;
							}
						}

						//色調補正処理
						RadioButton[] chromaButton = new RadioButton[]{
							Control_RadioButton_Chroma_1,
							Control_RadioButton_Chroma_2,
							Control_RadioButton_Chroma_3,
							Control_RadioButton_Chroma_4,
							Control_RadioButton_Chroma_5,
							Control_RadioButton_Chroma_6,
							Control_RadioButton_Chroma_7
						};

						if (minChroma <= currentChroma &&
							currentChroma <= maxChroma)
						{
							// As with sharpness, the chroma value is the button index: 3 checks
							// Chroma_4.
							chromaButton[currentChroma].IsChecked = true;
						}
						else
						{
							for (int j = 0; j < chromaButton.Length; j++)
							{
								chromaButton[j].IsChecked = false;
							}
						}
					}));
				}
			}
		}

		#endregion public method

		//===================================================================================
		#region イベント
		//===================================================================================
		private void Control_RadioButton_NoiseReduction_Click(object sender, RoutedEventArgs e)
		{
			ControlCameraParameter param = new ControlCameraParameter();

			// Buttons are tested Low, then Middle; when neither is checked the value falls through
			// to High.
			if (Control_RadioButton_NoiseReduction_Low.IsChecked == true)
			{
				param.NoiseReduction = (int)NoiseReductionValue.Low;
			}
			else if (Control_RadioButton_NoiseReduction_Middle.IsChecked == true)
			{
				param.NoiseReduction = (int)NoiseReductionValue.Middle;
			}
			else
			{
				param.NoiseReduction = (int)NoiseReductionValue.High;
			}

			// Comparing with the cached value means clicking the already-selected level sends
			// nothing. The cache is updated even if DoControlCamnera then sends nothing because
			// the right is missing.
			if (currentNoiseReduction != param.NoiseReduction)
			{
				currentNoiseReduction = param.NoiseReduction;
				DoControlCamnera(param);
			}
		}

		private void Control_RadioButton_Sharpness_Click(object sender, RoutedEventArgs e)
		{
			ControlCameraParameter param = new ControlCameraParameter();

			RadioButton[] sharpnessButton = new RadioButton[]{
							Control_RadioButton_Sharpness_1,
							Control_RadioButton_Sharpness_2,
							Control_RadioButton_Sharpness_3,
							Control_RadioButton_Sharpness_4,
							Control_RadioButton_Sharpness_5,
							Control_RadioButton_Sharpness_6,
							Control_RadioButton_Sharpness_7
						};

			// i ends as the index of the first checked button, e.g. Sharpness_3 gives 2. If none
			// is checked, the loop runs out and i is 7.
			int i = 0;
			for (; i < sharpnessButton.Length; i++)
			{
				if (sharpnessButton[i].IsChecked == true)
				{
					break;
				}
			}

			param.ApertureCompensation = i;
			if (currentSharpnes != param.ApertureCompensation)
			{
				currentSharpnes = param.ApertureCompensation;
				DoControlCamnera(param);
			}
		}

		private void Control_RadioButton_Chroma_Click(object sender, RoutedEventArgs e)
		{
			ControlCameraParameter param = new ControlCameraParameter();
			RadioButton[] chromaButton = new RadioButton[]{
							Control_RadioButton_Chroma_1,
							Control_RadioButton_Chroma_2,
							Control_RadioButton_Chroma_3,
							Control_RadioButton_Chroma_4,
							Control_RadioButton_Chroma_5,
							Control_RadioButton_Chroma_6,
							Control_RadioButton_Chroma_7
						};

			// Same scan as sharpness: Chroma_5 gives 4, and no checked button gives 7.
			int i = 0;
			for (; i < chromaButton.Length; i++)
			{
				if (chromaButton[i].IsChecked == true)
				{
					break;
				}
			}

			param.Saturation = i;
			if (currentChroma != param.Saturation)
			{
				currentChroma = param.Saturation;
				DoControlCamnera(param);
			}
		}

		/// <summary>カメラ制御を行う</summary>
		private void DoControlCamnera(ControlCameraParameter param)
		{
			// Both a subscriber and the control right are required; without them the cached value
			// changes but nothing is sent.
			if (ControlCamera != null && isControlRight)
			{
				ControlCamera(false, param);
			}
		}

		/// <summary>マウス左ボタンUP</summary>
		private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (ControlCamera != null)
			{
				// The rectangle has no parameter to pass, so it sends null.
				ControlCamera(false, null);
			}
		}
		#endregion イベント
	}
}
