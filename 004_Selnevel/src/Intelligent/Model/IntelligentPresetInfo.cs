/*
 * Describes one camera preset on top of the inherited pan/tilt/zoom and image fields, and turns it
 * into a ControlCameraParameter. The constructor sets every optional image setting to NO_VALUE
 * (int.MinValue). ToControlCameraParameter and its set helpers use that marker to tell an unstored
 * setting from a real one, and send it as -1 or NO_VALUE. The PTZ correction overloads pull Pan,
 * Tilt and Zoom into caller-given bounds, either on this instance or on loose ref values.
 */
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using Selnevel.Intelligent.Util;

namespace Selnevel.Intelligent.Model
{
	public class IntelligentPresetInfo : PTZInfo
	{
		public int PresetNumber { get; set;}

		public ControlCameraParameter CameraParameter { get; set; }
		public bool IsValid { get; set; }
		public ShadeAutoMode ShadeMode { get; set; }
		public DefogAutoMode DefogAMode { get; set; }
		public int DefogCorrection { get; set; }

		public const int HOME_PRESET_NUMBER = -1;
		/// <summary>
		/// Sentinel for "not stored". The two enums below reuse it as NoValue, and the switch cases
		/// cast it to FocusMode or WhiteBalanceMode to detect an unset mode.
		/// </summary>
		public const int NO_VALUE = int.MinValue;

		public IntelligentPresetInfo()
		{
			WhiteBalance = (WhiteBalanceMode)NO_VALUE;
			WhiteBalanceRGain = NO_VALUE;
			WhiteBalanceBGain = NO_VALUE;
			Focus = (FocusMode)NO_VALUE;
			FocusValue = NO_VALUE;
			Brightness = NO_VALUE;
			ShadeMode = ShadeAutoMode.NoValue;
			DefogAMode = IntelligentPresetInfo.DefogAutoMode.NoValue;
			DefogCorrection = NO_VALUE;
		}

		public ControlCameraParameter ToControlCameraParameter()
		{
			var param = new ControlCameraParameter();
			param.Pan = this.Pan.ToString();
			param.Tilt = this.Tilt.ToString();
			param.Zoom = this.Zoom.ToString();
			// The sentinel passes through undoubled, since doubling int.MinValue would overflow;
			// otherwise Brightness 5 becomes AEBrightness 10.
			param.AEBrightness = (NO_VALUE == this.Brightness) ? NO_VALUE : this.Brightness * 2;
			param.RMeta = 1;

			// Each helper writes only its own fields of param, so the order of these four calls
			// does not matter.
			setFocus(this.Focus, this.FocusValue, param);
			setWhiteBalance(this.WhiteBalance, this.WhiteBalanceRGain, this.WhiteBalanceBGain, param);
			setSmartShade(this.ShadeMode, this.ShadeCorrection, param);
			setDefog(DefogAMode, DefogCorrection, param);

			return param;
		}

		public enum ShadeAutoMode
		{
			NoValue = IntelligentPresetInfo.NO_VALUE,
			Off = 0,
			Manual = 1,
			Auto = 2,
		}
		public enum DefogAutoMode
		{
			NoValue = IntelligentPresetInfo.NO_VALUE,
			Off = 0,
			Manual = 1,
			Auto = 2,
		}

		/// <summary>
		/// Works on local copies, so this instance changes only through the three write-backs.
		/// </summary>
		public void CorrectPTZMinMax(int panMin, int panMax, int tiltMin, int tiltMax
			, int zoomMin, int zoomMax
		)
		{
			var p = this.Pan;
			var t = this.Tilt;
			var z = this.Zoom;

			CorrectPTZMinMax(panMin, panMax, tiltMin, tiltMax, zoomMin, zoomMax
				, ref p, ref t, ref z
			);

			this.Pan = p;
			this.Tilt = t;
			this.Zoom = z;
		}

		public static void CorrectPTZMinMax(int panMin, int panMax, int tiltMin, int tiltMax
			, int zoomMin, int zoomMax, ref int pan, ref int tilt, ref int zoom
		)
		{
			UtilConverter.CorrectMinMax(panMin, panMax, ref pan);
			UtilConverter.CorrectMinMax(tiltMin, tiltMax, ref tilt);
			UtilConverter.CorrectMinMax(zoomMin, zoomMax, ref zoom);
		}

		private static void setFocus(FocusMode focusMode, int focusValue,  ControlCameraParameter value
		)
		{
			// An unstored mode gives focus -1 and FocusValue NO_VALUE, Fixed becomes MF carrying
			// the stored value, and any other mode becomes Auto; OnePush and Auto leave FocusValue
			// untouched.
			switch (focusMode)
			{
				case (FocusMode)NO_VALUE:
				{
					value.Focus = (ControlCameraParameter.FocusMode)(-1);
					value.FocusValue = IntelligentPresetInfo.NO_VALUE;
					break;
				}
				case FocusMode.OnePush:
				{
					value.Focus = ControlCameraParameter.FocusMode.OneShot;
					break;	
				}
				case FocusMode.Fixed:
				{
					value.Focus = ControlCameraParameter.FocusMode.MF;
					value.FocusValue = focusValue;
					break;
				}
				default:
				{
					value.Focus = ControlCameraParameter.FocusMode.Auto;
					break;
				}
			}
		}

		private static void setWhiteBalance(WhiteBalanceMode wbMode, int rGain, int bGain, ControlCameraParameter value)
		{
			// White_Preset maps to Manual and is the only case carrying the R and B gains; an
			// unlisted mode falls to Auto.
			switch (wbMode)
			{
				case (WhiteBalanceMode)NO_VALUE:
				{
					value.WhiteBlance = (ControlCameraParameter.WhiteBalanceMode)(-1);
					break;
				}
				case WhiteBalanceMode.White_Preset:
				{
					value.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Manual;
					value.WhiteBlanceRGain = rGain;
					value.WhiteBlanceBGain = bGain;
					break;
				}
				case WhiteBalanceMode.Outdoor_1:
				{
					value.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Outdoor_1;
					break;
				}
				case WhiteBalanceMode.Outdoor_2:
				{
					value.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Outdoor_2;
					break;
				}
				case WhiteBalanceMode.Sodium_lighting:
				{
					value.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Sodium_Lighting;
					break;
				}
				case WhiteBalanceMode.Fluorescent:
				{
					value.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Fluorescent;
					break;
				}
				case WhiteBalanceMode.Incandescent_lamp:
				{
					value.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Incandescent_Lamp;
					break;
				}
				case WhiteBalanceMode.Mercury_lamp:
				{
					value.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Mercury_Lamp;
					break;
				}
				default:
				{
					value.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Auto;
					break;
				}
			}
		}

		private static void setSmartShade(ShadeAutoMode shadeMode, PTZInfo.ShadeCorrectionMode shadeLevel
			, ControlCameraParameter value
		)
		{
			// The converter maps NoValue to Off, so an unstored shade mode is sent as Off and
			// ShadeParam is left alone.
			value.Shade = ConvertToCameraShadeCorrectionMode(shadeMode);

			if (ControlCameraParameter.ShadeCorrectionMode.Manual == value.Shade)
			{
				// A positive stored level is one above the camera parameter: level 3 is sent as 2,
				// while 0 or a negative level is sent unchanged.
				if (0 < (int)shadeLevel)
				{
					value.ShadeParam = (int)shadeLevel - 1;
				}
				else
				{
					value.ShadeParam = (int)shadeLevel;
				}
			}
		}

		protected static void setDefog(DefogAutoMode defogMode, int defogCorrection
			, ControlCameraParameter value
		)
		{
			// Unlike shade, an unstored defog mode converts to -1; that is not Manual, so
			// DefogParam is also sent as -1.
			value.Defog = ConvertToCameraDefogMode(defogMode);

			if (ControlCameraParameter.DefogMode.Manual == value.Defog)
			{
				// Same shift as shade: correction 1 is sent as 0 and 4 as 3, while 0, negatives
				// and NO_VALUE pass through.
				if (0 < defogCorrection)
				{
					value.DefogParam = defogCorrection - 1;
				}
				else
				{
					value.DefogParam = defogCorrection;
				}
			}
			else
			{
				value.DefogParam = -1;
			}
		}

		private static ControlCameraParameter.ShadeCorrectionMode ConvertToCameraShadeCorrectionMode(ShadeAutoMode shadeMode)
		{
			var ret = ControlCameraParameter.ShadeCorrectionMode.Off;

			switch (shadeMode)
			{
				case ShadeAutoMode.Off:
				{
					ret = ControlCameraParameter.ShadeCorrectionMode.Off;
					break;
				}
				case ShadeAutoMode.Manual:
				{
					ret = ControlCameraParameter.ShadeCorrectionMode.Manual;
					break;
				}
				case ShadeAutoMode.Auto:
				{
					ret = ControlCameraParameter.ShadeCorrectionMode.Auto;
					break;
				}
			}

			return ret;
		}

		private static ControlCameraParameter.DefogMode ConvertToCameraDefogMode(DefogAutoMode defogMode)
		{
			var ret = (ControlCameraParameter.DefogMode)(-1);

			switch (defogMode)
			{
				case DefogAutoMode.Off:
					{
						ret = ControlCameraParameter.DefogMode.Off;
						break;
					}
				case DefogAutoMode.Manual:
					{
						ret = ControlCameraParameter.DefogMode.Manual;
						break;
					}
				case DefogAutoMode.Auto:
					{
						ret = ControlCameraParameter.DefogMode.Auto;
						break;
					}
			}

			return ret;
		}
	}

}
