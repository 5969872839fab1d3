/*
 * A settings record of camera values read from the camera, all held as strings except the two
 * on-screen and mask flags. The constructor sets every string to empty except Pan, Tilt and Zoom,
 * which stay null until they are assigned. Clone gives a shallow copy, which is enough here
 * because every field is a string or a bool.
 */
using Selnevel.SXGATools.Common.NetWork.WVHttp;

namespace Selnevel.SXGATools.Panorama
{
	/// <summary>
	///  カメラの設定を保持するクラス
	/// </summary>
    public class CameraSetting
	{
		public string exp
		{
			get;
			set;
		}
		public string meIris
		{
			get;
			set;
		}
		public string meGain
		{
			get;
			set;
		}
		public string meShutter
		{
			get;
			set;
		}
		public string wb
		{
			get;
			set;
		}

		public string wbValue
		{
			get;
			set;
		}

		public string focus
		{
			get;
			set;
		}

		public string focusValue
		{
			get;
			set;
		}

		public string Shade
		{
			get;
			set;
		}
		public string Pan
		{
			get;
			set;
		}
		public string Tilt
		{
			get;
			set;
		}
		public string Zoom
		{
			get;
			set;
		}
		public bool onscreenSetting
		{
			get;
			set;
		}
		public bool maskSetting
		{
			get;
			set;
		}

		public CameraSetting()
		{
			exp = string.Empty;
			meIris = string.Empty;
			meGain = string.Empty;
			meShutter = string.Empty;
			wb = string.Empty;
			wbValue = string.Empty;
			focus = string.Empty;
			focusValue = string.Empty;
			Shade = string.Empty;
			onscreenSetting = false;
			maskSetting = false;
		}


		/// <summary>
		/// Returns a memberwise copy as object, so callers cast it back to CameraSetting.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

    }
}
