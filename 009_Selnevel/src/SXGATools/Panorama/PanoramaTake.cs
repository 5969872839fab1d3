/*
 * Runs a panorama capture by stepping the camera through a chain of lock states, then shooting one
 * schedule block after another and stitching the images into one canvas. StartPanoramaTake builds
 * the schedule and either shoots at once or claims the control right. The claim result goes to
 * ClaimControlRightCompleted, and each finished camera command goes to ControlCameraCompleted.
 * That method advances currentActivity and calls ChangeCameraSettings again, until
 * TakeOnePicture(0) starts the run. Each returned image goes to OnTakePicture, which merges it and
 * requests the next block. CameraInformationCompleted must run before StartPanoramaTake, and
 * FinishPanoramaTake restores the snapshot taken at start and then yields the control right.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.ComponentModel;

using Selnevel.SXGATools.Common;
using Selnevel.SXGATools.Common.NetWork;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using System.IO;

namespace Selnevel.SXGATools.Panorama
{
	/// <summary>
	/// パノラマ撮影を行うクラス
	/// </summary>
	public class PanoramaTake
	{
		/// <summary>
		///  撮影時の露出モード
		/// なし，センター位置でのAE固定，現在位置（現時点での設定値）を固定して撮影
		/// </summary>
		public enum PanoramaTakeParameter
		{
			/// <summary>
			/// Only Current and Center are acted on by ChangeCameraSettings, so a mode set to
			/// Unlock is left as the camera has it.
			/// </summary>
			Unlock,
			Center,
			Current
		};


		/// <summary>
		/// 撮影時のエラー
		/// </summary>
		public enum PanoramaTakeError
		{
			/// <summary>
			/// エラーなし
			/// </summary>
			Noerror,
		};

		/// <summary>
		/// 撮影時にBlackの部分がある場合の処理
		/// </summary>
		public enum ExpConvMode
		{
			Normal,     ///< 通常
			TopBlack,   ///< 上部に黒がある
			BottomBlack,///< 下部に黒がある
			BothBlack	///< 上下に黒がある
		};

		/// <summary>
		/// 全撮影の処理状態。転回の撮影とRetakeの撮影は区別している。
		/// </summary>
		public enum PanoramaCurrentAction
		{

			/// <summary>
			/// This class assigns only halt and none; taking and retaking must be set by callers
			/// through the public currentAction field, and TakeOnePicture moves the camera only in
			/// those two states.
			/// </summary>
			taking,		///< 撮影中
			retaking,	///< 撮影しなおし中
			halt,		///< カメラの制御権を渡さないで撮影を終わる
			finish,		///< カメラの制御権を渡す
			none		///< なし
		};

		/// <summary>
		/// Copied into Schedule.TakeImageWidth each time StartPanoramaTake builds a new schedule.
		/// </summary>
		private const int PANORAMA_IMAGE_WIDTH = 160;

		/// <summary>
		/// カメラの設定を変えたときに待つ時間(ms)
		/// </summary>
		private const int PANORAMA_WAIT_TIME = 6000;

		/// <summary>
		/// カメラの設定を変えたときに待つ時間(ms)
		/// </summary>
		private const int PANORAMA_WAIT_TIME_AE_AUTO = 4000;

		/// <summary>
		/// カメラの設定を変えたときに待つ時間(ms)
		/// </summary>
		private const int PANORAMA_WAIT_TIME_AE_MANUAL = 10000;

		/// <summary>
		/// カメラの設定を変えたときに待つ時間(ms)
		/// </summary>
		private const int PANORAMA_WAIT_TIME_AF = 6000;

		/// <summary>
		/// カメラの設定を変えたときに待つ時間(ms)
		/// </summary>
		private const int PANORAMA_WAIT_TIME_WB = 3000;

		/// <summary>
		/// パノラマ連写時の取得画像の横幅の充填率（値域は1～100であり、100に近いほど継ぎ目が目立ち、1に近いほど画像間の隙間も目立つ）
		/// </summary>
		private const int PANORAMA_HRATE = 50;

		/// <summary>
		/// パノラマ連写時の取得画像の縦幅の充填率（値域は1～100であり、100に近いほど継ぎ目が目立ち、1に近いほど画像間の隙間も目立つ）
		/// </summary>
		private const int PANORAMA_WRATE = 50;
		/// <summary>
		/// Exposureモード
		/// </summary>
		private PanoramaTakeParameter exposureMode;

		/// <summary>
		/// whitebalanceモード
		/// </summary>
		public PanoramaTakeParameter whitebalanceMode;
		/// <summary>
		/// フォーカスモード
		/// </summary>
		public PanoramaTakeParameter focusMode;
		/// <summary>
		/// retake用のブロックID記憶
		/// </summary>
		private int retakeID;
		/// <summary>
		/// １度目に撮影するブロックのID記録用
		/// </summary>
		private int firstBlockID;
		/// <summary>
		/// パン・チルト・ズームの制御後に、動作完了を確実に待つための時間
		/// </summary>
		private int ptzControlWaitTime;
		/// <summary>
		/// パノラマ画像変更用バッファ
		/// </summary>
		private byte[] panoramaBitmapData;
		/// <summary>
		/// パノラマ画像データ
		/// </summary>
		private WV32PIX panoramaBitmapWVPIX;
		/// <summary>
		/// いまのカメラの設定を行う。
		/// </summary>
		private CameraSetting currentSettings;
		/// <summary>
		/// 直前のパノラマ撮影のときのカメラの設定。
		/// </summary>
		private CameraSetting prevPanoSet;
		/// <summary>
		/// 現在のハードリミット
		/// </summary>
		public WVPanoPTZHLimit CurrentHardLimit;

		/// <summary>
		/// retakeのbackgroundworker
		/// </summary>
		public BackgroundWorker Retake_backgroundworker;
		/// <summary>
		/// いまのカメラの制御状態を表す。
		/// </summary>
		private WVPanoramaActivity currentActivity;
		/// <summary>
		/// 撮影の状態を表す。
		/// </summary>
		public PanoramaCurrentAction currentAction;

		/// <summary>
		/// 撮影画像更新の際に呼び出す通知先を登録するハンドラ（メイン撮影用）
		/// </summary>
		public event TakePictureEventHandler OnTakePictureForMain;

		/// <summary>
		/// エラー発生の際に呼び出す通知先を登録するハンドラ
		/// </summary>
		public event TakePictureErrorHandler ErrorTakePicture;

		/// <summary>
		/// パノラマ撮影クラスから、カメラ制御権の取得状況を通知するハンドラ
		/// </summary>
		public event PanoramaHasControlRightDelegate SetUIByCameraControlRightState;

		/// <summary>
		/// パノラマ撮影クラスが持っているカメラ制御権の取得状況を通知する
		/// </summary>
		public bool HaveCameraCtrlRight
		{
			get;
			set;
		}

		/// <summary>
		/// 露出モード
		/// </summary>
		public PanoramaTakeParameter ExposureMode
		{
			set
			{
				exposureMode = value;
				((App)Application.Current).ExposureMode = value;
			}
			get
			{
				return exposureMode;

			}
		}

		/// <summary>
		/// ホワイトバランスのモード
		/// </summary>
		public PanoramaTakeParameter WhitebalanceMode
		{
			set
			{
				whitebalanceMode = value;
				((App)Application.Current).WhitebalanceMode = value;
			}
			get
			{
				return whitebalanceMode;
			}
		}

		/// <summary>
		/// フォーカスのモード
		/// </summary>
		public PanoramaTakeParameter FocusMode
		{
			set
			{
				focusMode = value;
				((App)Application.Current).FocusMode = value;
			}
			get
			{
				return focusMode;
			}
		}

		/// <summary>
		/// スケジュール情報
		/// </summary>
		public WVPanoSchedule Schedule
		{
			get;
			set;
		}
		/// <summary>
		/// 撮影してきた画像の集合
		/// </summary>
		public byte[] PanoramaBitmapData
		{
			get
			{
				// Null until OnTakePicture receives the first image after StartPanoramaTake.
				return panoramaBitmapData;
			}
		}

		/// <summary>
		/// 撮影してきた画像のDPI横
		/// </summary>
		public double DpiX
		{
			get;
			set;
		}

		/// <summary>
		/// 撮影してきた画像のDPI
		/// 
		/// </summary>
		public double DpiY
		{
			get;
			set;
		}

		/// <summary>
		/// 撮影してきた画像のカラーパレッド
		/// </summary>
		public BitmapPalette Palette
		{
			get;
			set;
		}

		/// <summary>
		/// 撮影してきた画像のビット数
		/// </summary>
		public System.Windows.Media.PixelFormat Format
		{
			get;
			set;
		}

		/// <summary>
		/// Starts as the cast of -1. After ChangeCameraSettings sends shade ON it stays ON, so that
		/// command goes out at most once per instance.
		/// </summary>
		private ControlCameraParameter.OnOff currentCameraShade = (ControlCameraParameter.OnOff)(-1);

		/// <summary>
		/// 文字列は18
		/// </summary>
		protected static string[] infoParameters = new string[]
		{	"c.1.pan.limit.min",		 // 0 : Pan
			"c.1.pan.limit.max",
			"c.1.tilt.limit.min",		 // 2 : Tilt
			"c.1.tilt.limit.max",
			"c.1.zoom.limit.min",	   // 4 : Zoom
			"c.1.zoom.limit.max",
			"c.1.exp",	   // 6 : Exposure
			"c.1.me.shutter",
			"c.1.me.iris",
			"c.1.me.gain",
			"c.1.wb",				  // 10 : White Balance
			"c.1.wb.value",
			"c.1.focus",				// 12 : Focus
			"c.1.focus.value",
			"c.1.shade",				// 14 : Shade
			"c.1.pan",				// 15 : Pan値 
			"c.1.tilt",				// 16 : Tilt値 
			"c.1.zoom",				// 17 : Zoom値 
		};

		/// <summary>
		/// parameterのタイプ
		/// </summary>
		protected static Type[] infoTypes = new Type[]
		{
			typeof(string),		  // 0 : Pan
			typeof(string),
			typeof(string),		 // 2 : Tilt
			typeof(string),
			typeof(string),		 // 4 : Zoom
			typeof(string),
			typeof(string),		 // 6 : Exposure
			typeof(string),
			typeof(string),
			typeof(string),
			typeof(string),		  // 10 : White Balance
			typeof(string),
			typeof(string),		  // 12 : Focus
			typeof(string),
			typeof(string),		  // 14 : Shade
			typeof(string),		  // 15 : Pan値
			typeof(string),		  // 16 : Tilt値
			typeof(string),		  // 17 : Zoom値
		};

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PanoramaTake()
		{
			// Assigns through the property setters, so the App instance also receives these
			// starting modes.
			WhitebalanceMode = PanoramaTakeParameter.Unlock;
			FocusMode = PanoramaTakeParameter.Unlock;
			ExposureMode = PanoramaTakeParameter.Center;

			HaveCameraCtrlRight = false;
			DpiX = 0f;
			DpiY = 0f;
			Palette = null;
			CurrentHardLimit = new WVPanoPTZHLimit();
			currentActivity = WVPanoramaActivity.none;
			Schedule = new WVPanoSchedule();

			currentSettings = null;
			currentAction = PanoramaCurrentAction.none;
			Retake_backgroundworker = new BackgroundWorker();
			// The worker's argument must be a boxed int block ID, or the cast in DoWork throws.
			Retake_backgroundworker.DoWork += new DoWorkEventHandler(Retake_backgroundworker_DoWork);
		}


		private void Retake_backgroundworker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Stored so that OnTakePicture can map the incoming image to this block.
			retakeID = (int)e.Argument;

			bool ret = TakeOnePicture(retakeID);

			if (!ret)
			{
				if (ErrorTakePicture != null)
				{
					ErrorTakePicture();
				}
			}

		}
		/// <summary>
		/// 情報取得先から制御情報取得完了の通知を受け取る
		/// ここで、ハードリミットに関する情報を取得する
		/// </summary>
		/// <param name="cameraInfo">取得先</param>
		public void CameraInformationCompleted(CameraInformation cameraInfo)
		{
			try
			{
				// Created only once, so later information callbacks update the same object that
				// StartPanoramaTake clones.
				if (currentSettings == null)
				{
					currentSettings = new CameraSetting();
				}

				// ハードリミット取得 
				CameraInformation.CameraOperator[] co;
				//	値を取得
				object[] resultValues = cameraInfo.GetLastCameraInformationArray(PanoramaTake.infoParameters, PanoramaTake.infoTypes, out co);
				// Each case reads a fixed index equal to its key's position in infoParameters, so
				// that array's order must match these indices.
				for (int i = 0; i < resultValues.Length; i++)
				{
					// Null results are skipped, which keeps the previous value for that field.
					if (resultValues[i] != null)
					{	//	取得した値の中で、nullでないものがあれば
						switch (PanoramaTake.infoParameters[i])
						{
							case "c.1.pan.limit.min":
								// int.Parse throws on a non-numeric value; the catch below then
								// shows an error and shuts the application down.
								this.CurrentHardLimit.Left = int.Parse(resultValues[0].ToString());
								break;
							case "c.1.pan.limit.max":
								this.CurrentHardLimit.Right = int.Parse(resultValues[1].ToString());
								break;
							case "c.1.tilt.limit.min":
								this.CurrentHardLimit.Down = int.Parse(resultValues[2].ToString());
								break;
							case "c.1.tilt.limit.max":
								this.CurrentHardLimit.Up = int.Parse(resultValues[3].ToString());
								break;
							case "c.1.zoom.limit.min":
								this.CurrentHardLimit.Tele = int.Parse(resultValues[4].ToString());
								break;
							case "c.1.zoom.limit.max":
								this.CurrentHardLimit.Wide = int.Parse(resultValues[5].ToString());
								break;

							case "c.1.exp":
								currentSettings.exp = resultValues[6].ToString();
								break;
							case "c.1.me.shutter":
								currentSettings.meShutter = resultValues[7].ToString();
								break;
							case "c.1.me.iris":
								currentSettings.meIris = resultValues[8].ToString();
								break;
							case "c.1.me.gain":
								currentSettings.meGain = resultValues[9].ToString();
								break;
							case "c.1.wb":
								currentSettings.wb = resultValues[10].ToString();
								break;
							case "c.1.wb.value":
								currentSettings.wbValue = resultValues[11].ToString();
								break;
							case "c.1.focus":
								currentSettings.focus = resultValues[12].ToString();
								break;
							case "c.1.focus.value":
								currentSettings.focusValue = resultValues[13].ToString();
								break;
							case "c.1.shade":
								currentSettings.Shade = resultValues[14].ToString();
								break;
							case "c.1.pan":
								currentSettings.Pan = resultValues[15].ToString();
								break;
							case "c.1.tilt":
								currentSettings.Tilt = resultValues[16].ToString();
								break;
							case "c.1.zoom":
								currentSettings.Zoom = resultValues[17].ToString();
								break;

						}
					}
				}
				// Ensures Down <= Up; for example, a min of 90 and a max of -30 become Down = -30
				// and Up = 90.
				if (this.CurrentHardLimit.Down > this.CurrentHardLimit.Up)
				{
					int temp = this.CurrentHardLimit.Down;
					this.CurrentHardLimit.Down = this.CurrentHardLimit.Up;
					this.CurrentHardLimit.Up = temp;
				}
			}
			catch (Exception ex)
			{
				((App)Application.Current).ShowMessageAndShutdown(PanoramaMessageBox.MessageCode.Error_Other, ex.Message);

			}
		}

		/// <summary>
		/// カメラ制御権の取得
		/// </summary>
		/// <param name="responseValue">取得結果</param>
		public void ClaimControlRightCompleted(string responseValue)
		{
			//	ここで、CANNOT ESTABLISHを受ける。
			//	({"c.SelnevelVbAPI.EnableControlRight":"CAMERA CONTROL ENABLED"})
			if (responseValue.Length == 0 || responseValue.IndexOf("enabled", StringComparison.OrdinalIgnoreCase) < 0)
			{//コンポーネントのInvoke必要であったらここからInvokeする
				// Reached on an empty response or one without "enabled" in any case;
				// ControlRightExcept passes an empty string to take this path.
				currentAction = PanoramaCurrentAction.halt;
				PanoramaMessageBox.ShowMessage(
				 ((App)Application.Current).MsgBoxEx,
				 PanoramaMessageBox.MessageCode.Warning_CanNotGetCameraControlRight);
				ErrorTakePicture();
			}
			else
			{
				this.HaveCameraCtrlRight = true;
				// If any mode is Current, the chain starts with the current-lock states, and
				// ControlCameraCompleted later moves on to the center states if any mode is
				// Center. Otherwise it starts directly at centerLock_Auto.
				if (((this.WhitebalanceMode == PanoramaTakeParameter.Current) ||
				(this.ExposureMode == PanoramaTakeParameter.Current) ||
				(this.FocusMode == PanoramaTakeParameter.Current)))
				{
					currentActivity = WVPanoramaActivity.currentLock_Auto;
				}
				else
				{
					currentActivity = WVPanoramaActivity.centerLock_Auto;
				}
				ChangeCameraSettings();
				//パノラマ画撮影へ
			}
		}

		/// <summary>
		/// カメラ制御権の放棄完了
		/// </summary>
		public void YieldControlRightCompleted()
		{
			// Clears the flag before notifying the UI, so a handler that reads HaveCameraCtrlRight
			// sees false.
			HaveCameraCtrlRight = false;
			SetUIByCameraControlRightState(false);
		}


		/// <summary>
		/// パノラマ撮影時のカメラの設定．
		/// </summary>
		/// <param>
		/// なし
		/// </param>
		private void ChangeCameraSettings()
		{
			WVHttpManager wvhttp = ((App)Application.Current).WVHttpMan;
			ControlCameraParameter ccp = new ControlCameraParameter();
			//PCのアプリの場合、シェードを外す
			if (currentCameraShade != ControlCameraParameter.OnOff.ON &&
				prevPanoSet != null && prevPanoSet.Shade == ControlCameraParameter.OnOff.OFF.ToString())
			{
				// Sent only when the snapshot recorded shade OFF and this instance has not already
				// sent ON.
				ccp.Shade = ControlCameraParameter.OnOff.ON;
				currentCameraShade = ControlCameraParameter.OnOff.ON;
			}
			int waitTime = 0;
			switch (currentActivity)
			{
				// Switches each Current mode to AUTO so the camera adjusts; the completion
				// callback moves on to currentLock_Manual.
				case WVPanoramaActivity.currentLock_Auto:
					if (WhitebalanceMode == PanoramaTakeParameter.Current)
					{
						ccp.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.AUTO;
					}
					if (ExposureMode == PanoramaTakeParameter.Current)
					{
						ccp.Exposure = ControlCameraParameter.ExposureMode.AUTO;
					}
					if (FocusMode == PanoramaTakeParameter.Current)
					{
						ccp.Focus = ControlCameraParameter.FocusMode.AUTO;
					}
					wvhttp.ControlCamera(ccp);
					break;

				// Sleeps for the longest settle time among the locked modes, then sends HOLD or
				// MANU to freeze the values the camera settled on. The sleep blocks the calling
				// thread.
				case WVPanoramaActivity.currentLock_Manual:
					waitTime = 0;
					if (WhitebalanceMode == PanoramaTakeParameter.Current)
					{
						if (waitTime < PANORAMA_WAIT_TIME_WB)
						{
							waitTime = PANORAMA_WAIT_TIME_WB;
						}
						ccp.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.MANU;
					}
					if (ExposureMode == PanoramaTakeParameter.Current)
					{
						// prevPanoSet must be non-null here, which StartPanoramaTake ensures
						// before any claim.
						if (prevPanoSet.exp == "auto")
						{
							if (waitTime < PANORAMA_WAIT_TIME_AE_AUTO)
							{
								waitTime = PANORAMA_WAIT_TIME_AE_AUTO;
							}
						}
						else
						{
							if (waitTime < PANORAMA_WAIT_TIME_AE_MANUAL)
							{
								waitTime = PANORAMA_WAIT_TIME_AE_MANUAL;
							}
						}
						ccp.Exposure = ControlCameraParameter.ExposureMode.HOLD;
					}
					if (FocusMode == PanoramaTakeParameter.Current)
					{
						if (waitTime < PANORAMA_WAIT_TIME_AF)
						{
							waitTime = PANORAMA_WAIT_TIME_AF;
						}
						ccp.Focus = ControlCameraParameter.FocusMode.MANU;
					}
					System.Threading.Thread.Sleep(waitTime);
					wvhttp.ControlCamera(ccp);
					break;
				// Same as the current-lock auto step, but for Center modes, and it also points the
				// camera at pan 0, tilt 0 and the widest zoom so the auto values are measured
				// there.
				case WVPanoramaActivity.centerLock_Auto:

					if (WhitebalanceMode == PanoramaTakeParameter.Center)
					{
						ccp.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.AUTO;
					}
					if (ExposureMode == PanoramaTakeParameter.Center)
					{
						ccp.Exposure = ControlCameraParameter.ExposureMode.AUTO;
					}
					if (FocusMode == PanoramaTakeParameter.Center)
					{
						ccp.Focus = ControlCameraParameter.FocusMode.AUTO;
					}
					ccp.Pan = "0";
					ccp.Tilt = "0";
					ccp.Zoom = CurrentHardLimit.Wide.ToString();
					wvhttp.ControlCamera(ccp);
					break;
				case WVPanoramaActivity.centerLock_Manual:
					if (currentAction == PanoramaCurrentAction.taking)
					{
						// For example, 6000 - 3000 leaves 3000 ms before the first block. The
						// subtraction repeats each time this state runs while taking, and
						// StartPanoramaTake resets it.
						ptzControlWaitTime -= PANORAMA_WAIT_TIME_WB; //1度目の連写時は、制御コマンド終了まで待つ時間が短くなっている。
					}
					waitTime = 0;
					if (WhitebalanceMode == PanoramaTakeParameter.Center)
					{
						if (waitTime < PANORAMA_WAIT_TIME_WB)
						{
							waitTime = PANORAMA_WAIT_TIME_WB;
						}
						ccp.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.MANU;
					}
					if (ExposureMode == PanoramaTakeParameter.Center)
					{
						if (prevPanoSet.exp == "auto")
						{
							if (waitTime < PANORAMA_WAIT_TIME_AE_AUTO)
							{
								waitTime = PANORAMA_WAIT_TIME_AE_AUTO;
							}
						}
						else
						{
							if (waitTime < PANORAMA_WAIT_TIME_AE_MANUAL)
							{
								waitTime = PANORAMA_WAIT_TIME_AE_MANUAL;
							}
						}
						ccp.Exposure = ControlCameraParameter.ExposureMode.HOLD;
					}
					if (FocusMode == PanoramaTakeParameter.Center)
					{
						if (waitTime < PANORAMA_WAIT_TIME_AF)
						{
							waitTime = PANORAMA_WAIT_TIME_AF;
						}
						ccp.Focus = ControlCameraParameter.FocusMode.MANU;
					}
					ccp.Pan = "0";
					ccp.Tilt = "0";
					ccp.Zoom = CurrentHardLimit.Wide.ToString();
					System.Threading.Thread.Sleep(waitTime);
					wvhttp.ControlCamera(ccp);
					break;
				// Reached only after FinishPanoramaTake's restore command completes.
				case WVPanoramaActivity.control_Finish:
					((App)Application.Current).SetCamerSettingsToApp(null);
					wvhttp.YieldCameraControlRight();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// カメラ制御
		/// </summary>
		/// <param name="cameraParam">設定完了の通知をくれたアクション</param>
		public void ControlCameraCompleted(ControlCameraParameter cameraParam)
		{
			// Example with white balance Current and exposure Center: currentLock_Auto, then
			// currentLock_Manual, then centerLock_Auto, then centerLock_Manual, then none with
			// TakeOnePicture(0).
			switch (currentActivity)
			{
				case WVPanoramaActivity.currentLock_Auto:
					currentActivity = WVPanoramaActivity.currentLock_Manual;
					break;
				case WVPanoramaActivity.currentLock_Manual:
					// When no mode is Center, the center states are skipped and shooting starts
					// straight after the current lock.
					if ((WhitebalanceMode != PanoramaTakeParameter.Center) &&
					(ExposureMode != PanoramaTakeParameter.Center) &&
					(FocusMode != PanoramaTakeParameter.Center))
					{
						currentActivity = WVPanoramaActivity.none;
						bool ret = TakeOnePicture(0);
						//	カメラコントロール失敗した場合
						if (!ret)
						{
							if (ErrorTakePicture != null)
							{
								ErrorTakePicture();
							}
						}
						return;
					}
					else
					{
						currentActivity = WVPanoramaActivity.centerLock_Auto;
					}
					break;
				case WVPanoramaActivity.centerLock_Auto:
					{
						currentActivity = WVPanoramaActivity.centerLock_Manual;
					}
					break;
				case WVPanoramaActivity.centerLock_Manual:
					currentActivity = WVPanoramaActivity.none;
					//	ここでパノラマ撮影本体へ
					if (TakeOnePicture(0) == false)
					{
						//ユーザーにエラー表示
						if (ErrorTakePicture != null)
						{
							ErrorTakePicture();
						}
					}
					return;
				// Returns without calling ChangeCameraSettings, so a stray completion sends no
				// further command.
				case WVPanoramaActivity.none:   //ここは来ない
					currentActivity = WVPanoramaActivity.none;
					return;
				// control_Finish lands here and falls through to ChangeCameraSettings, which
				// clears the App settings and yields the control right.
				default:
					break;
			}
			ChangeCameraSettings();

		}

		// ===============================================================================
		// << ControlRightExcept >>
		// ===============================================================================
		public void ControlRightExcept(Exception exception)
		{
			//+++++++++++++++++++
			// Activityを変更ない
			// エラー処理を行う
			//+++++++++++++++++++
			ClaimControlRightCompleted(string.Empty);
		}

		/// <summary>
		/// パノラマ撮影を実行する
		/// 呼び出し元： MainWindowTakeWindow_Panorama_buttonTake_Click
		/// 呼び出し先(1)： cv_pantiltzoom_colltroller::ControlCamera wvhttp Get
		/// 呼び出し先(2)： cv_pantiltzoom_colltroller::GetVideoImage wvhttp Get
		/// </summary>
		/// <param name="domemode">ドームモード</param>
		/// <returns>パノラマ画像連写の実行の成否</returns>
		public bool StartPanoramaTake(bool domemode)
		{
			WVHttpManager wvhttp = ((App)Application.Current).WVHttpMan;
			// Requires a prior CameraInformationCompleted call.
			if (currentSettings == null)
			{
				return false;
			}
			// Snapshots only when none exists, so repeated starts before FinishPanoramaTake keep
			// the original settings for restoring.
			if (prevPanoSet == null)
			{
				prevPanoSet = (CameraSetting)currentSettings.Clone();
				((App)Application.Current).SetCamerSettingsToApp(currentSettings);
			}
			// Clearing both makes the next OnTakePicture allocate a canvas sized for the new
			// schedule.
			panoramaBitmapWVPIX = null;
			panoramaBitmapData = null;
			Schedule = new WVPanoSchedule();
			//スケジュール束作成
			Schedule.TakeImageWidth = PANORAMA_IMAGE_WIDTH;

			ptzControlWaitTime = PANORAMA_WAIT_TIME;

			if (!Schedule.CreateSchedule(CurrentHardLimit, PANORAMA_HRATE, PANORAMA_WRATE, true, domemode))
			{
				return false;
			}

			int count = Schedule.GetDataCnt();
			if (count <= 0)
			{
				return false;
			}

			// When the right is already held, the lock chain is skipped and shooting starts at
			// block 0.
			if (this.HaveCameraCtrlRight)
			{
				//カメラの制御権を持っているのでパノラマ画像の撮影へ
				if (!TakeOnePicture(0) && ErrorTakePicture != null)
				{
					ErrorTakePicture();
					return false;
				}
			}
			else
			{
				//カメラ制御権を取って、設定・設定監視・撮影へ。
				//カメラの制御情報を変更する
				//	ここで制御権を取得して、そのあと、カメラの制御情報を変更しています。
				//	制御権を獲得しない限り、ユーザーが操作した内容が上書きされてしまいました。
				//	(ロックが取られた時、他クライアントはカメラを制御できない仕様になっています)

				if (wvhttp.ClaimCameraControlRight() == false)
				{
					PanoramaMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx,
									   PanoramaMessageBox.MessageCode.Warning_CanNotGetCameraControlRight);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 撮影する
		/// </summary>
		/// <param name="blockID">撮影するブロックID</param>
		/// <returns></returns>
		public bool TakeOnePicture(int blockID)
		{
			//	撮った枚数 スケジュール束取得
			if (currentAction == PanoramaCurrentAction.taking || currentAction == PanoramaCurrentAction.retaking)
			{
				// Outside taking and retaking, nothing is sent, and the method returns true after
				// turning halt into none.
				WVHttpManager wvhttp = ((App)Application.Current).WVHttpMan;
				VideoImageParameter vip = new VideoImageParameter();
				ControlCameraParameter cameraControl = new ControlCameraParameter();

				cameraControl.Pan = Schedule.GetScheduleDataFromID(blockID).Pan.ToString();
				cameraControl.Tilt = Schedule.GetScheduleDataFromID(blockID).Tilt.ToString();
				cameraControl.Zoom = Schedule.GetScheduleDataFromID(blockID).Zoom.ToString();

				bool ret = wvhttp.ControlCamera(true, cameraControl);
				if (ret == false)
				{
					return false;
				}

				// The first block and every retake wait ptzControlWaitTime; each later block waits
				// a fixed 1000 ms after the move command.
				if (blockID == 0
					|| currentAction == PanoramaCurrentAction.retaking)
				{
					System.Threading.Thread.Sleep(ptzControlWaitTime);
					// Makes the next OnTakePicture use its takecount as the new baseline.
					firstBlockID = -1;
				}
				else
				{
					System.Threading.Thread.Sleep(1000);
				}


				// Only the request's success is checked here; the pixels are not read in this
				// method.
				ret = wvhttp.GetVideoImage(vip);
				if (ret == false)
				{
					return false;
				}
			}
			if (currentAction == PanoramaCurrentAction.halt)
			{
				currentAction = PanoramaCurrentAction.none;
			}
			return true;

		}

		/// <summary>
		/// 呼び出し元：MainWindowPanorama Completed
		/// 呼び出し先： BitmapSourse
		/// デコード後、それを受信した画像のビットマップイメージと一緒に、使用者に渡す。
		/// </summary>
		/// <param name="takecount"></param>
		/// <param name="panoramaImageData"></param>
		public void OnTakePicture(int takecount, byte[] panoramaImageData)
		{
			//UIエラーの場合、HTTPエラーの場合
			if ((panoramaImageData == null) || (currentAction == PanoramaCurrentAction.halt))
			{
				// A null image or a halt ends the run; OnTakePictureForMain(1, null) signals the
				// end to the listener.
				if (HaveCameraCtrlRight)  //エラーで撮影終了の時は最後に制御権を放棄
				{
					ErrorTakePicture();
				}
				currentAction = PanoramaCurrentAction.none;
				OnTakePictureForMain(1, null);
				return;
			}

			//最初の撮影
			if (firstBlockID == -1)
			{
				firstBlockID = takecount - 1;
			}

			int newid = 0;
			// Both branches yield a 1-based block number, which is converted to a zero-based ID
			// further down.
			if (currentAction == PanoramaCurrentAction.retaking)
			{
				newid = retakeID + 1;
			}
			else
			{
				newid = takecount - firstBlockID;
			}

			//	スケジュールサイズより大きい撮影回数の場合
			if (newid > Schedule.GetDataCnt())
			{
				// Ends the run in the same way as a null image when the computed block lies past
				// the schedule.
				if (HaveCameraCtrlRight)
				{
					ErrorTakePicture();
				}
				currentAction = PanoramaCurrentAction.none;
				OnTakePictureForMain(1, null);
				return;
			}

			//	撮影してきた静止画像を1枚のパノラマ画像にするため
			BitmapImage panoimage = new BitmapImage();
			panoimage.BeginInit();
			panoimage.StreamSource = new MemoryStream(panoramaImageData);
			panoimage.EndInit();

			// The first image of a run fixes DPI, palette and format and sizes the canvas. For
			// example, a 1000 x 500 schedule at 24 bits per pixel gives 1000*500*24/8 = 1,500,000
			// bytes.
			if (panoramaBitmapWVPIX == null)
			{
				//	横幅、ピクセル幅、ビット数、高さを取ってくる
				DpiX = panoimage.DpiX;
				DpiY = panoimage.DpiY;
				Palette = panoimage.Palette;
				Format = panoimage.Format;
				panoramaBitmapData = new byte[Schedule.Twidth * Schedule.Theight * panoimage.Format.BitsPerPixel / 8];
				//		パノラマのビマップイメージが無い場合、つくる
				if (panoramaBitmapWVPIX == null)
				{
					panoramaBitmapWVPIX = new WV32PIX((uint)Schedule.Twidth, (uint)Schedule.Theight, panoramaBitmapData, panoimage.Format.BitsPerPixel / 8);
				}
			}

			// The stride is width times bytes per pixel; for example, 160 pixels at 24 bits gives
			// 480 bytes per row.
			byte[] newpanorama = new byte[panoimage.PixelHeight * panoimage.PixelWidth * panoimage.Format.BitsPerPixel / 8];
			panoimage.CopyPixels(newpanorama, (int)(panoimage.PixelWidth * panoimage.Format.BitsPerPixel / 8), 0);

			//	検索している画像を得る
			WVPanoScheduleData sch = Schedule.GetScheduleDataFromID(newid - 1);

			//	スケジュールに入れる
			sch.WVPIXImage = new WV32PIX(
				(uint)panoimage.PixelWidth,
				(uint)panoimage.PixelHeight,
				newpanorama,
				panoimage.Format.BitsPerPixel / 8);

			//つなげていくの処理、カメラの位置関係は変えていない前提
			//panoramaBitmapData => おおぜん画像
			//retake
			if (currentAction == PanoramaCurrentAction.retaking)
			{
				//リテイクの場合は全画像再構築、おおぜん画像を消す
				Array.Clear(panoramaBitmapData, 0, panoramaBitmapData.Length);

				// A retake clears the canvas and re-merges every block in ID order until
				// GetScheduleDataFromID returns null, so the replaced block is drawn among its
				// neighbours. The current image's size is used for all blocks.
				int idix = 0;	//閲覧する画像ID
				while ((sch = Schedule.GetScheduleDataFromID(idix)) != null)
				{
					Schedule.OmniImg.MargeOmniImage(sch.Pan - sch.Centerpan, sch.Tilt - sch.Centertilt, panoimage.PixelWidth, panoimage.PixelHeight, sch.Pos, sch.Margin, panoramaBitmapWVPIX, sch.WVPIXImage);
					idix++;
				}
			}
			else
			{
				//	おおぜん画像に画像を書き込む
				Schedule.OmniImg.MargeOmniImage(sch.Pan - sch.Centerpan, sch.Tilt - sch.Centertilt, panoimage.PixelWidth, panoimage.PixelHeight, sch.Pos, sch.Margin, panoramaBitmapWVPIX, sch.WVPIXImage);
			}

			// Listeners get the 1-based block number and the raw encoded bytes, not the decoded
			// pixels.
			OnTakePictureForMain(newid, panoramaImageData);

			//次の撮影へ
			if ((newid < Schedule.GetDataCnt()) && (currentAction == PanoramaCurrentAction.taking))
			{
				if (TakeOnePicture(newid) == false)
				{
					//ユーザーにエラー表示
					if (ErrorTakePicture != null)
					{
						ErrorTakePicture();
					}
				}
			}
		}

		/// <summary>
		/// 呼び出し元：MainWindowボタンを押して終了
		/// 呼び出し先： cv_pantiltzoom_colltroller::ControlCamera(ControlCameraParameter cameraParam) wvhttp->Get
		/// </summary>
		/// <returns>成功時：true.失敗時：false</returns>
		public bool FinishPanoramaTake()
		{
			WVHttpManager wvhttp = ((App)Application.Current).WVHttpMan;
			//	パラメータ変更後の制御を復元する
			if (prevPanoSet == null)
			{
				// Without a snapshot there is nothing to restore, so no command is sent and the
				// right is kept.
				return false;
			}

			ControlCameraParameter cameraParam = ((App)Application.Current).SetControlCameraParameter(prevPanoSet); //いまの制御は撮影直前のカメラの制御に戻す

			// Set before the command is sent so that its completion takes the control_Finish path
			// and yields the control right.
			currentActivity = WVPanoramaActivity.control_Finish;
			// Cleared so the next StartPanoramaTake snapshots fresh settings.
			prevPanoSet = null;
			panoramaBitmapWVPIX = null;
			wvhttp.ControlCamera(cameraParam);
			return true;
		}

		/// <summary>
		/// 画像取得に関連する額縁の情報を返す
		/// </summary>
		/// <param name="id">ブロックID</param>
		/// <param name="rect"></param>
		/// <returns>成功時：true.失敗時：false</returns>
		public bool GetFrameData(int id, ref System.Drawing.Rectangle rect)
		{
			WVPanoScheduleData sch = Schedule.GetScheduleDataFromID(id);
			// For an unknown ID, rect is left unchanged and false is returned.
			if (sch == null)
			{
				return false;
			}

			// The rectangle is set to the block's top-left and the block's size.
			rect = new System.Drawing.Rectangle(sch.Pos.Left, sch.Pos.Top, sch.Pos.Width(), sch.Pos.Height());
			return true;
		}

		/// <summary>
		/// プライベート：カメラの制御状態
		/// </summary>
		private enum WVPanoramaActivity
		{
			currentLock_Auto,	///< 現在の設定をロックするための情報の取得:AUTO
			currentLock_Manual, ///< 現在の設定をロックする:MANUAL
			centerLock_Auto,    ///< 中心で固定する:AUTO
			centerLock_Manual,  ///< 中心で固定する:MANUAL
			control_Finish, ///< 制御の終了
			none			///< どれでもない
		};

		/// <summary>
		/// 撮影成功のイベント通知関数のデリゲート
		/// </summary>
		/// <param name="blockid">撮ってきたブロックID</param>
		/// <param name="panoramaImageData">撮ってきた画像データ</param>
		public delegate void TakePictureEventHandler(int blockid, byte[] panoramaImageData);

		/// <summary>
		/// 撮影失敗の通知関数のデリゲート
		/// </summary>
		public delegate void TakePictureErrorHandler();

		/// <summary>
		/// カメラ制御権の取得状況を通知するデリゲート
		/// </summary>
		public delegate void PanoramaHasControlRightDelegate(bool haveCtrlRight);
	}
}
