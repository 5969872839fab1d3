/*
 * Drives a WPF panel that starts and stops receiving sound through AudioDllManeger and mirrors
 * receive volume and mute in a slider and a checkbox. Checking the receive box runs StartRecvAudio
 * on a BackgroundWorker, and the library then reports results through OnRecvAudio. An error ends
 * in unchecking the box, which leads to StopRecvSound raising RecvAudioStopEvent. During a start
 * or stop the receive box stays disabled until two paired signals have arrived, counted with
 * isEnabledRecvSoundCheckBox. Open must be called to get volume and mute reports, and Close stops
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace Selnevel.AdminTool.AdminViewer.Control
{
	/// <summary>
	/// RecvAudioControl.xaml の相互作用ロジック
	///***************************************
	///	サウンド受信コントロール
	///***************************************
	/// </summary>
	public partial class RecvAudioControl : UserControl
	{
		// サウンド停止イベントのデリゲート
		public delegate void RecvAudioStopDelegate(AudioDllManeger.WVAudioError errCode, bool isAuthControlOpen);
		// サウンド停止イベント
		public event RecvAudioStopDelegate RecvAudioStopEvent;
		// サウンド受信状態変更イベントのデリゲート
		public delegate void RecvStateDelegate(bool isPlay);
		// サウンド受信状態変更イベント
		public event RecvStateDelegate RecvStateChangedEvent;

		//サウンド受信
		private AudioDllManeger.WVAudioError errCode;
		/// <summary>
		/// Kept in a field so the delegate handed to StartRecvAudio stays referenced after
		/// StartRecvSound returns.
		/// </summary>
		private AudioDllManeger.OnRecvAudio recvEvent;

		//受信ボリューム
		private AudioDllManeger.OnAudioVolume recvVolumeEvent;
		//ミュート
		private AudioDllManeger.OnAudioMute recvMuteEvent;
		//スライダのドラッグフラグ
		private bool isDragging;

		//連打対策
		private bool isEnabledRecvSoundCheckBox;

		//受信状態
		private bool isPlay;

		//認証再接続済みか否かのフラグ
		private bool isAuthControlOpen;
		/// <summary>
		/// A new worker is created for each start.
		/// </summary>
		private BackgroundWorker startAudioWorker;

		/// <summary>
		/// 初期化処理
		/// </summary>
		public RecvAudioControl()
		{
			InitializeComponent();

			// Slider and mute stay disabled until ChangeReceivingControl(true) shows active
			// reception.
			Dispatcher.Invoke((Action)(() =>
			{
				Control_Slider_RecvVolume.IsEnabled = false;
			}));
			Dispatcher.Invoke((Action)(() =>
			{
				Control_CheckBox_Mute.IsEnabled = false;
			}));
		}

		/// <summary>
		/// サウンドの受信初期化処理
		/// </summary>
		public void Open()
		{
			//受信ボリューム取得
			recvVolumeEvent = new AudioDllManeger.OnAudioVolume(this.OnAudioVolume);
			// The callback delegate is kept in a field so it stays referenced while registered.
			AudioDllManeger.StartGetRecvAudioVolume(recvVolumeEvent);

			//ミュート取得
			recvMuteEvent = new AudioDllManeger.OnAudioMute(this.OnAudioMute);
			AudioDllManeger.StartGetRecvAudioMute(recvMuteEvent);
		}

		/// <summary>
		/// サウンドの受信終了処理
		/// </summary>
		public void Close()
		{
			// Stops only the volume and mute reports started by Open; reception itself is stopped
			// by unchecking the receive box.
			AudioDllManeger.StopGetRecvAudioVolume();
			AudioDllManeger.StopGetRecvAudioMute();
		}

		/// <summary>
		/// サウンドの受信状態初期化処理
		/// </summary>
		public void SoundInitialize()
		{
			// Shows the idle icon, disables slider and mute, and reports false through
			// RecvStateChangedEvent.
			ChangeReceivingControl(false);
		}

		/// <summary>
		/// サウンドの受信終了処理
		/// </summary>
		public void SoundFinalize()
		{
			if (Control_CheckBox_RecvSound.IsChecked == true)
			{
				// Unchecking is how a stop is requested; the receive handler stops reception when
				// it sees the box unchecked.
				Control_CheckBox_RecvSound.IsChecked = false;
			}
		}

		/// <summary>
		/// 認証再接続後の処理
		/// </summary>
		/// <param name="isStart">認証再接続の結果。True:成功、False:失敗</param>
		public void SoundRestart(bool isStart)
		{
			// Acts only after an Authentication error set isAuthControlOpen; clearing the flag
			// makes each reconnection result count once.
			if (isAuthControlOpen)
			{
				isAuthControlOpen = false;
				if (isStart)
				{
					// Rechecking the box starts reception again through the normal StartRecvSound
					// path.
					Control_CheckBox_RecvSound.IsChecked = true;
				}
				else
				{
					// Clears the authentication error so a later stop does not report it again.
					errCode = AudioDllManeger.WVAudioError.OK;
				}
			}
		}

		/// <summary>
		/// 受信ボタンを押したときのイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_CheckBox_RecvSound_Checked(object sender, RoutedEventArgs e)
		{
			if (Control_CheckBox_RecvSound.IsChecked == true)
			{
				//サウンド受信開始
				StartRecvSound();
			}
			else
			{
				//サウンド受信停止
				StopRecvSound();
			}
		}
	
		#region ボリューム関係

		/// <summary>
		/// The cast truncates, so 42.7 becomes 42; this also runs when SetSpeakerVolume moves the
		/// slider, sending the reported value back to the library.
		/// </summary>
		private void Control_Slider_RecvVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			//スピーカ音量設定
			AudioDllManeger.SetRecvAudioVolume((int)Control_Slider_RecvVolume.Value);
		}

		/// <summary>
		/// Sends 1 for muted and 0 otherwise, and disables the slider while muted.
		/// </summary>
		private void Control_CheckBox_Mute_Checked(object sender, RoutedEventArgs e)
		{
			//ミュート設定
			AudioDllManeger.SetRecvAudioMute(Control_CheckBox_Mute.IsChecked == true ? 1 : 0);

			//ボリュームスライダを無効にする
			Control_Slider_RecvVolume.IsEnabled = Control_CheckBox_Mute.IsChecked == true ? false : true;
		}

		#endregion
		
		#region 受信関連

		/// <summary>
		/// サウンド受信開始処理
		/// </summary>
		private void StartRecvSound()
		{
			// The box stays disabled until both the worker's completion and the OnRecvAudio result
			// have arrived.
			Control_CheckBox_RecvSound.IsEnabled = false;
			isEnabledRecvSoundCheckBox = false;
			errCode = AudioDllManeger.WVAudioError.OK;
			isPlay = false;
			isAuthControlOpen = false;

			isDragging = false;

			recvEvent = new AudioDllManeger.OnRecvAudio(OnRecvAudio);

			// StartRecvAudio runs off the UI thread so a slow start does not block the window.
			startAudioWorker = new BackgroundWorker();
			startAudioWorker.DoWork += new DoWorkEventHandler(StartAudio_DoWork);
			startAudioWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(StartAudio_Completed);
			startAudioWorker.RunWorkerAsync();
		}

		private void StartAudio_DoWork(object sender, DoWorkEventArgs e)
		{
			e.Result = AudioDllManeger.StartRecvAudio(recvEvent);
		}

		private void StartAudio_Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			errCode = (AudioDllManeger.WVAudioError)e.Result;
			Dispatcher.Invoke((Action)(() =>
			{
				if (errCode == AudioDllManeger.WVAudioError.OK)
				{
					// The first of the two signals sets the flag and the second enables the box
					// and clears it; if the OK callback came first, this completion enables the
					// box.
					if (isEnabledRecvSoundCheckBox)
					{
						Control_CheckBox_RecvSound.IsEnabled = true;
						isEnabledRecvSoundCheckBox = false;
					}
					else
					{
						isEnabledRecvSoundCheckBox = true;
					}
				}
				else
				{
					// After a failed start the flag is set here, so StopRecvSound, reached by
					// unchecking, finds it set and re-enables the box.
					isEnabledRecvSoundCheckBox = true;
					Control_CheckBox_RecvSound.IsChecked = false;
				}
			}));
		}

		/// <summary>
		/// サウンド受信停止処理
		/// </summary>
		private void StopRecvSound()
		{
			//サウンド受信ボタン無効化
			Control_CheckBox_RecvSound.IsEnabled = false;

			//サウンド受信停止
			AudioDllManeger.StopRecvAudio();
			//スライダ、ミュートを無効化
			ChangeReceivingControl(false);

			//サウンド受信停止イベント
			if (RecvAudioStopEvent != null)
			{
				// Passes the stored error and whether it was an authentication failure;
				// SoundRestart later consumes that flag.
				RecvAudioStopEvent(errCode, isAuthControlOpen);
			}
			// Same two-signal handshake as the start path: a failed start has already set the
			// flag, otherwise a later callback supplies the second signal.
			if (isEnabledRecvSoundCheckBox)
			{
				Control_CheckBox_RecvSound.IsEnabled = true;
				isEnabledRecvSoundCheckBox = false;
			}
			else
			{
				isEnabledRecvSoundCheckBox = true;
			}
		}

		/// <summary>
		/// スライダ、ミュートの状態遷移
		/// </summary>
		/// <param name="isReceiving">受信状態</param>
		private void ChangeReceivingControl(bool isReceiving)
		{
			//サウンド受信状態を通知するイベント
			if (isReceiving && Control_CheckBox_RecvSound.IsChecked == true)
			{
				if (RecvStateChangedEvent != null)
				{
					RecvStateChangedEvent(true);
				}
				// Requiring the box to be checked means a late OK after unchecking shows the idle
				// state instead.
				Control_Image_Recv.Source = new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/speakerL_on.gif"));

				// The slider is enabled only when mute is explicitly false; a muted or undefined
				// state leaves it disabled.
				if (Control_CheckBox_Mute.IsChecked == false)
				{
					Control_Slider_RecvVolume.IsEnabled = true;
				}
				Control_CheckBox_Mute.IsEnabled = true;
			}
			else
			{
				if (RecvStateChangedEvent != null)
				{
					RecvStateChangedEvent(false);
				}
				Control_Image_Recv.Source = new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/speakerL.gif"));

				Control_Slider_RecvVolume.IsEnabled = false;
				Control_CheckBox_Mute.IsEnabled = false;
				
			}
		}

		/// <summary>
		/// サウンド受信のコールバック
		/// </summary>
		/// <param name="error">受信結果</param>
		private void OnRecvAudio(int error)
		{
			// UI work in this callback goes through Dispatcher because it may run on another
			// thread.
			AudioDllManeger.WVAudioError e = (AudioDllManeger.WVAudioError)error;
			if (e == AudioDllManeger.WVAudioError.OK)
			{
				isPlay = true;

				Dispatcher.Invoke((Action)(() =>
				{
					ChangeReceivingControl(true);
					// Counts as a handshake signal only while the box is still disabled.
					if (Control_CheckBox_RecvSound.IsEnabled == false)
					{
						if (isEnabledRecvSoundCheckBox)
						{
							Control_CheckBox_RecvSound.IsEnabled = true;
							isEnabledRecvSoundCheckBox = false;
						}
						else
						{
							isEnabledRecvSoundCheckBox = true;
						}
					}
				}));
			}
			else if (e == AudioDllManeger.WVAudioError.ConnectCloseOk)
			{
				// 再接続による接続断
				isPlay = false;
				// A reconnection disconnect ends playback without unchecking the box, and still
				// counts as a handshake signal.
				Dispatcher.Invoke((Action)(() =>
				{
					if (Control_CheckBox_RecvSound.IsEnabled == false)
					{
						if (isEnabledRecvSoundCheckBox)
						{
							Control_CheckBox_RecvSound.IsEnabled = true;
							isEnabledRecvSoundCheckBox = false;
						}
						else
						{
							isEnabledRecvSoundCheckBox = true;
						}
					}
				}));
			}
			else
			{
				Dispatcher.Invoke((Action)(() =>
				{
					Control_CheckBox_RecvSound.IsEnabled = false;
				}));

				if (e == AudioDllManeger.WVAudioError.Authentication)
				{
					isAuthControlOpen = true;
				}

				// An error after playback began is reported as OK, so RecvAudioStopEvent carries
				// an error only for failures before the first OK callback.
				errCode = e;
				if (isPlay)
				{
					errCode = AudioDllManeger.WVAudioError.OK;
				}

				//サウンド受信チェックを外す
				Dispatcher.BeginInvoke((Action)(() =>
				{
					// BeginInvoke queues the uncheck, so this callback does not wait for the stop.
					SoundFinalize();
				}));
			}
		}

		#endregion

		private void OnAudioVolume(int volume)
		{
			// 受信状態に関わらず音量を反映する
			{
				bool isConnected = false;
				// Reads the box state synchronously on the UI thread before choosing how to apply
				// the volume.
				Dispatcher.Invoke((Action)(() =>
				{
					isConnected = Control_CheckBox_RecvSound.IsChecked == true;
				}));
				if (isConnected)
				{
					// While receiving, the slider is updated before the callback returns.
					Dispatcher.Invoke((Action)(() =>
					{
						SetSpeakerVolume(volume);
					}));
					return;
				}
			}
			// A volume report while the receive box is unchecked only updates the slider.
			Dispatcher.BeginInvoke((Action)(() =>
				{
					SetSpeakerVolume(volume);
				}));
		}

		private void OnAudioMute(int mute)
		{
			// Only 1 means muted; any other value unmutes.
			bool isMute = (mute == 1) ? true : false;
			Dispatcher.Invoke((Action)(() =>
			{
				SetMuteStatus(isMute);
			}));
		}

		/// <summary>
		/// スピーカーボリューム設定
		/// </summary>
		/// <param name="volume">ボリューム値(0～100)</param>
		private void SetSpeakerVolume(int volume)
		{
			// Reports are ignored while the user drags the slider so the thumb is not pulled away.
			if (!isDragging)
			{
				try
				{
					// Sets only on a change; a change raises ValueChanged, which sends the value
					// back through SetRecvAudioVolume.
					if (Control_Slider_RecvVolume.Value != volume)
					{
						Control_Slider_RecvVolume.Value = volume;
					}
				}
				catch
				{
				}
			}
		}

		private void SetMuteStatus(bool isMute)
		{
			// Mute reports are also held back during a slider drag.
			if (!isDragging)
			{
				try
				{
					if (Control_CheckBox_Mute.IsChecked != isMute)
					{
						Control_CheckBox_Mute.IsChecked = isMute;
						// Keeps the slider disabled while muted, matching the mute handler.
						Control_Slider_RecvVolume.IsEnabled = !isMute;
					}
				}
				catch
				{
				}
			}
		}

		private void Control_Slider_RecvVolume_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The preview event fires before the slider handles the press, so reports are blocked
			// from the start of a drag.
			isDragging = true;
		}

		private void Control_Slider_RecvVolume_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			isDragging = false;
		}
	}
}
