/*
 * A WPF user control that starts and stops outgoing audio through AudioDllManeger using a toggle
 * button, a volume slider and a send-duration combo box. The toggle handler calls StartSendSound,
 * which registers OnSendAudio as a callback. That callback runs off the UI thread and marshals
 * through the Dispatcher: it switches the controls into sending state, or records errCode and
 * unchecks the toggle through SoundFinalize. A seen-unchecked toggle runs StopSendSound, which
 * raises SendAudioStopEvent. A threading timer unchecks the toggle after the chosen minutes, and
 * Open/Close bracket volume polling that moves the slider. SetDisplayLang fills the combo box and
 * restores the saved selection, so it must run before a duration can be chosen.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common.Tools;
using Microsoft.Win32;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// SendAudioControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SendAudioControl : UserControl
    {
        #region Definition
        // レジストリキー
        private const string REGISTRY_KEY_AUDIO_SEND_TIME = "AudioSendTime";

        /// <summary>
        /// 送信停止イベント
        /// </summary>
        public delegate void SendAudioStopDelegate(AudioDllManeger.WVAudioError errCode, bool isAuthControlOpen);

        /// <summary>
        /// 音声送信状態変更イベント
        /// </summary>
        public delegate void SendStateDelegate(bool isPlay);
        #endregion

        #region Event Delegate
        /// <summary>
        /// 送信停止イベント
        /// </summary>
        public event SendAudioStopDelegate SendAudioStopEvent;

        /// <summary>
        /// 音声送信状態変更イベント
        /// </summary>
        public event SendStateDelegate SendStateChangedEvent;

        #endregion

        #region Constant Value
        /// <summary>
        /// ミキサ送信時間リスト
        /// </summary>
        private ReadOnlyCollection<int> AUDIO_SEND_TIME_LIST = Array.AsReadOnly(new int[] { 0, 1, 5, 10 });
        #endregion

        #region Field
        /// <summary>
        /// Last result from AudioDllManeger, passed to SendAudioStopEvent; reset to OK at each
        /// start and by SoundRestart(false).
        /// </summary>
        private AudioDllManeger.WVAudioError errCode = AudioDllManeger.WVAudioError.OK;

        /// <summary>
        /// Held in a field so the callback delegate stays reachable for as long as AudioDllManeger
        /// may invoke it; sendVolumeEvent is held for the same reason.
        /// </summary>
        private AudioDllManeger.OnSendAudio sendEvent = null;
        private AudioDllManeger.OnAudioVolume sendVolumeEvent;
        
        /// <summary>
        /// True between a left mouse press and release on the slider, so polled volumes do not move
        /// the thumb the user is dragging.
        /// </summary>
        private bool isDragging = false;

        /// <summary>
        /// Created disarmed; StartSendSound arms it once for the selected minutes, StopSendSound
        /// disarms it, and its callback runs on a thread-pool thread.
        /// </summary>
        private Timer sendTimer;
        
        /// <summary>
        /// Set once OnSendAudio reports OK; any error after that is passed on as OK.
        /// </summary>
        bool isPlay = false;
        /// <summary>
        /// Set when OnSendAudio reports Authentication, passed to SendAudioStopEvent, and consumed
        /// by SoundRestart.
        /// </summary>
        bool isAuthControlOpen = false;
        #endregion

        #region Constructor
        public SendAudioControl()
        {
            InitializeComponent();

            // Starts in idle state: default button style, slider disabled, duration choice
            // enabled.
            ChangeSendingControl(false);

            // 音声送信時間管理タイマ
            sendTimer = new Timer(SendTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }
        #endregion

        #region Private Method
        /// <summary>
        /// ミキサー音声送信時間設定の反映
        /// </summary>
        private void LoadAudioSendTime()
        {
            // The stored index is used only if it is an Int32 within 0..Items.Count-1, e.g. 3 with
            // four items selects the 10-minute entry, while 4 or a non-integer value falls back to
            // 0 (unlimited).
            object recodeAudioSendTime = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_AUDIO_SEND_TIME);

            // 存在する場合は設定値を利用
            if (recodeAudioSendTime != null && recodeAudioSendTime is Int32
                && (int)recodeAudioSendTime >= 0 && Control_ComboBox_SendTime.Items != null
                && (int)recodeAudioSendTime < Control_ComboBox_SendTime.Items.Count)
            {
                Control_ComboBox_SendTime.SelectedIndex = (int)recodeAudioSendTime;
            }
            // 存在しない場合は標準設定を利用
            else
            {
                Control_ComboBox_SendTime.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// ミキサー音声送信時間設定を保存
        /// </summary>
        public void SaveAudioSendTime()
        {
            // -1 means nothing is selected, and then the previously stored value is left as is.
            if (Control_ComboBox_SendTime.SelectedIndex > -1)
            {
                RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_KEY_AUDIO_SEND_TIME, Control_ComboBox_SendTime.SelectedIndex, RegistryValueKind.DWord);
            }
        }
        #endregion

        #region Public control method.
        /// <summary>
        /// Volume readings arrive on OnAudioVolume until Close stops them.
        /// </summary>
        public void Open()
        {
            sendVolumeEvent = new AudioDllManeger.OnAudioVolume(OnAudioVolume);
            AudioDllManeger.StartGetSendAudioVolume(sendVolumeEvent);
        }

        public void Close()
        {
            AudioDllManeger.StopGetSendAudioVolume();
        }

        #region Sound delegate
        /// <summary>
        /// サウンド送信状態の終了
        /// <para>指定時間送信後に呼び出されます</para>
        /// </summary>
        private void SendTimerCallback(object o)
        {
            //別スレッドから呼ばれるので、UIスレッドで呼び出す
            Dispatcher.Invoke(new Action(SoundFinalize));
        }

        /// <summary>
        /// 音声送信制御の初期化
        /// </summary>
        public void SoundInitialize()
        {
            // Only resets the controls to idle; it neither unchecks the toggle nor stops sending.
            ChangeSendingControl(false);
        }

        /// <summary>
        /// 音声送信制御の終了
        /// </summary>
        public void SoundFinalize()
        {
            // サウンド送信ボタンが切り替え済みである場合にのみ効果を期待する
            if (Control_ToggleButton_SendAudio.IsChecked == true)
            {
                // Unchecking makes the toggle handler run StopSendSound, so the timer and error
                // paths end sending the same way the user does.
                Control_ToggleButton_SendAudio.IsChecked = false;
            }
        }

        /// <summary>
        /// 音声送信制御の再スタート
        /// </summary>
        public void SoundRestart(bool isStart)
        {
            // Acts only after an authentication failure and clears the flag, so each failure is
            // handled once; true re-checks the toggle to send again, false only drops the stored
            // error.
            if (isAuthControlOpen == true)
            {
                isAuthControlOpen = false;
                if (isStart == true)
                {
                    Control_ToggleButton_SendAudio.IsChecked = true;
                }
                else
                {
                    errCode = AudioDllManeger.WVAudioError.OK;
                }
            }
        }
        #endregion
        #endregion
        #region Control event 

        private void Control_ToggleButton_SendAudio_Checked(object sender, RoutedEventArgs e)
        {
            // One handler serves both directions and decides by the current IsChecked state.
            if (Control_ToggleButton_SendAudio.IsChecked == true)
            {
                StartSendSound();
                return;
            }

            StopSendSound();
        }

        /// <summary>
        /// The value is truncated to Int32; this also fires when SetMicVolume sets the slider, so
        /// polled volumes are written back as well.
        /// </summary>
        private void Control_Slider_SendVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // 音量設定値の変更
            AudioDllManeger.SetSendAudioVolume((Int32)Control_Slider_SendVolume.Value);
        }
        #endregion

        #region Private Method

        /// <summary>
        /// サウンド送信の開始
        /// </summary>
        private void StartSendSound()
        {
            // ウィンドウを無効にして、サウンド送信中にウィンドウを無効にして、送信状態の整合性が取れない状態を防ぐ
            Control_ToggleButton_SendAudio.IsEnabled = false;

            // Per-session state is reset before the start so a previous session's error or
            // authentication flag is not reported again.
            errCode = AudioDllManeger.WVAudioError.OK;
            isPlay = false;
            isAuthControlOpen = false;

            isDragging = false;

            sendEvent = new AudioDllManeger.OnSendAudio(OnSendAudio);
            // On success the toggle stays disabled until OnSendAudio reports OK or ConnectCloseOk.
            errCode = (AudioDllManeger.WVAudioError)AudioDllManeger.StartSendAudio(sendEvent); // 失敗の時も、この後により正しい情報が取得される

            if(errCode == AudioDllManeger.WVAudioError.OK)
            {
                // サウンドの送信時間管理
                if(0 < Control_ComboBox_SendTime.SelectedIndex && Control_ComboBox_SendTime.SelectedIndex < AUDIO_SEND_TIME_LIST.Count)
                {
                    sendTimer.Change(AUDIO_SEND_TIME_LIST[Control_ComboBox_SendTime.SelectedIndex] * 60 * 1000, Timeout.Infinite);
                }
                return;
            }

            // Unchecking here re-enters the toggle handler, which runs StopSendSound and reports
            // errCode through SendAudioStopEvent.
            Control_ToggleButton_SendAudio.IsEnabled = true;
            Control_ToggleButton_SendAudio.IsChecked = false;
        }
        /// <summary>
        /// サウンド送信の停止
        /// </summary>
        private void StopSendSound()
        {
            //同期でストリームのクローズを待つ
            Control_ToggleButton_SendAudio.IsEnabled = false;

            //サウンド送信終了処理が終わるまでサウンドの送信ボタンを非活性にしておく
            bool isSync = AudioDllManeger.StopSendAudio();

            //サウンド送信終了後の処理
            sendTimer.Change(Timeout.Infinite, Timeout.Infinite);
            ChangeSendingControl(false);

            // Raised before the button is re-enabled; a listener that sees isAuthControlOpen true
            // can later call SoundRestart.
            if (SendAudioStopEvent != null)
            {
                SendAudioStopEvent(errCode, isAuthControlOpen);
            }

            // When StopSendAudio returns false, the button stays disabled until OnSendAudio
            // reports ConnectCloseOk.
            if (isSync == true)
            {
                Control_ToggleButton_SendAudio.IsEnabled = true;
            }
        }

        /// <summary>
        /// サウンド送信状態でのコントロールの切り替え
        /// </summary>
        /// <param name="isSending"></param>
        private void ChangeSendingControl(bool isSending)
        {
            //送信中
            if (isSending == true && Control_ToggleButton_SendAudio.IsChecked == true)
            {
                // Reached only while the toggle is still checked, so a late OK after the user
                // unchecked falls through to the idle layout.
                if (SendStateChangedEvent != null)
                {
                    SendStateChangedEvent(true);
                }
                Control_ToggleButton_SendAudio.Style = (Style)FindResource("SendAudioMicButtonInPlay");
                Control_Slider_SendVolume.IsEnabled = true;
                Control_ComboBox_SendTime.IsEnabled = false;
                return;
            }

            //通常時
            if (SendStateChangedEvent != null)
            {
                SendStateChangedEvent(false);
            }
            Control_ToggleButton_SendAudio.Style = (Style)FindResource("SendAudioMicButton");
            Control_Slider_SendVolume.IsEnabled = false;
            Control_ComboBox_SendTime.IsEnabled = true;
        }
        #endregion
        #region AudioDllManeger Event Method

        /// <summary>
        /// ミキサー送信ステータスの切り替え
        /// </summary>
        /// <param name="error">送信状態</param>
        private void OnSendAudio(int error)
        {
            // Runs outside the UI thread, so every control access below goes through the
            // Dispatcher.
            AudioDllManeger.WVAudioError retError = (AudioDllManeger.WVAudioError)error;
            if (retError == AudioDllManeger.WVAudioError.OK)
            {
                isPlay = true;
                //送信状態への切り替え
                Dispatcher.Invoke(() =>
                {
                    ChangeSendingControl(true);
                    Control_ToggleButton_SendAudio.IsEnabled = true;
                });
            }
            else if (retError == AudioDllManeger.WVAudioError.ConnectCloseOk)
            {
                // The stream has closed; only the button is re-enabled, and the layout was already
                // reset by StopSendSound.
                isPlay = false;
                //画面を閉じたのでコントロールを復活
                Dispatcher.Invoke(() =>
                {
                    Control_ToggleButton_SendAudio.IsEnabled = true;
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    Control_ToggleButton_SendAudio.IsEnabled = false;
                });

                // Any other code disables the button, and the SoundFinalize/StopSendSound path
                // then decides when it comes back.
                if (retError == AudioDllManeger.WVAudioError.Authentication)
                {
                    isAuthControlOpen = true;
                }
                errCode = retError;
                // Once sending had succeeded, a later error is reported as OK.
                if (isPlay == true)
                {
                    errCode = AudioDllManeger.WVAudioError.OK;
                }
                //音声処理終了
                Dispatcher.BeginInvoke(new Action(SoundFinalize));//該当の音声処理からの呼び出しに対して、親コントロールがSendAudioを止める処理が終わっていないために、別スレッド処理追加
            }
        }

        /// <summary>
        /// The toggle is read and the slider is set in two separate synchronous dispatches, so the
        /// toggle can change between them.
        /// </summary>
        private void OnAudioVolume(int volume)
        {
            bool isConnected = false;

            Dispatcher.Invoke(new Action(()=> // ドラッグ中にチェックボックスのチェックが外れたら別タスクが遅延して呼び出されるので、外れた時点で表示させないようにする
            {
                isConnected = (Control_ToggleButton_SendAudio.IsChecked == true);

            }));

            if (isConnected == true)
            {
                Dispatcher.Invoke(() =>
                {
                    SetMicVolume(volume);
                });
            }
        }

        private void SetMicVolume(int volume)
        {
            if (isDragging == true)
            {
                return;
            }

            try
            {
                // Assigning only on change avoids a needless ValueChanged and a redundant
                // SetSendAudioVolume call.
                if (Control_Slider_SendVolume.Value != volume)
                {
                    Control_Slider_SendVolume.Value = volume;
                }
                //タイミングにより画面を閉じた時にエラーが発生する事がある為
            }
            catch
            {
            }
        }

        private void Control_Slider_SendVolume_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            isDragging = true;
        }

        private void Control_Slider_SendVolume_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            isDragging = false;
        }
        #endregion
        #region publich method

        /// <summary>
        /// Item 0 is the unlimited label and item i shows AUDIO_SEND_TIME_LIST[i] minutes, so a
        /// combo index equals a list index (3 → 10 minutes). Clearing drops the selection, so
        /// LoadAudioSendTime re-applies it.
        /// </summary>
        public void SetDisplayLang()
        {
            Control_ComboBox_SendTime.Items.Clear();
            Control_ComboBox_SendTime.Items.Add((string)AdminViewerResource.GetResource("Other_SendAudio_Time_Unlimited"));
            for (int i = 1; i < AUDIO_SEND_TIME_LIST.Count; i++)
            {
                Control_ComboBox_SendTime.Items.Add(string.Format((string)AdminViewerResource.GetResource("Other_SendAudio_Time_Unit"), AUDIO_SEND_TIME_LIST[i].ToString()));
            }

            LoadAudioSendTime();
        }
        #endregion
    }
}
