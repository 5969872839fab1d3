/*
 * Opens and closes the page's floating windows (admin controls, camera control, audio receive,
 * audio send) and the day/night focus, custom memory and custom memory auto-setting admin windows.
 * A toggle handler picks an open position from a saved per-mode point or the shared
 * floatingWindowOpenPoint, then opens or closes the window. During a real show/hide it disables
 * the toggle, full-screen and reconnect buttons until a one-shot IsVisibleChanged handler restores
 * them. Audio setup passes the camera connection data to AudioDllManeger, and stop events from the
 * audio controls become status messages and may open an authentication control whose Closed
 * handler re-applies credentials. The admin setting windows share one AdminSetManager on the App,
 * set a run mode and key list before calling Open, and end the admin session once openWindowStatus
 * reaches zero.
 */
using System;
#region IDE1006対応
using System.Linq;
#endregion
#region IDE1006対応
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#endregion
#region IDE1006対応
#endregion

#region IDE1006対応
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
#endregion

namespace Selnevel.AdminTool.AdminViewer {
	/// <summary>
	/// MainPage の映像・音声・管理者ウインドウ制御処理
	/// </summary>
	public partial class MainPage : System.Windows.Controls.Page {

		#region イベントハンドラ

		/// <summary>
		/// AdminMode切り替えボタンのチェックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントパラメータ</param>
		private void Control_ToggleButton_AdminControls_Checked( object sender, RoutedEventArgs e ) {
			// The window's visibility matches the "before" state only on a real transition: it is
			// Collapsed while being checked, or Visible while being unchecked. Only then, and only
			// when floatingWindowPreparationFlag is 0, are the buttons locked and the one-shot
			// visibility handler attached.
			if( ( adminControlsWindow.Visibility == ( Control_ToggleButton_AdminControls.IsChecked == true ? Visibility.Collapsed : Visibility.Visible ) ) &&
				( 0 == floatingWindowPreparationFlag ) ) {
				// OpenEventで使われたIsEnabledを復帰する為にここで使用する
				Control_ToggleButton_AdminControls.IsEnabled = false;
				// Full screen and reconnect are locked too, so the layout and connection cannot
				// change while the window is still appearing or disappearing.
				Control_ToggleButton_FullScreen.IsEnabled = false;
				Control_Button_Reconnect.IsEnabled = false;
				// The handler removes itself on its first qualifying call, so one subscription is
				// made per transition.
				adminControlsWindow.IsVisibleChanged += AdminControlsWindow_IsVisibleChanged;
			}
			// The nullable IsChecked value is copied to the video control, and only an explicit
			// true opens the window; false or null closes it.
			Control_UserControl_Video.IsOpenAdminControl = Control_ToggleButton_AdminControls.IsChecked;
			if( Control_UserControl_Video.IsOpenAdminControl == true ) {
				if( Control_ToggleButton_FullScreen.IsChecked == false ) {
					// A negative coordinate marks floatingWindowOpenPoint as unset. In that case
					// it defaults to the right edge of the viewer grid at the stack panel's top
					// margin, for example (800, 40) for an 800-wide grid with a 40 top margin.
					floatingWindowOpenPoint = floatingWindowOpenPoint.X >= 0 && floatingWindowOpenPoint.Y >= 0 ?
						floatingWindowOpenPoint : new Point( Control_Grid_Viewer.ActualWidth, Control_StackPanel_Viewer.Margin.Top );
					// The point saved for windowed mode wins if both of its coordinates are
					// non-negative; otherwise the shared point from above is used.
					adminControlsWindow.Open( adminControlsWindowStatus.OpenPoint.X < 0 || adminControlsWindowStatus.OpenPoint.Y < 0 ?
						floatingWindowOpenPoint : adminControlsWindowStatus.OpenPoint );
				} else {
					// In full screen the separate full-screen status point is used, and the shared
					// point is used unchanged without applying the windowed default first.
					adminControlsWindow.Open( adminControlsWindowStatusForFullScreen.OpenPoint.X < 0 || adminControlsWindowStatusForFullScreen.OpenPoint.Y < 0 ?
						floatingWindowOpenPoint : adminControlsWindowStatusForFullScreen.OpenPoint );
				}
				// Resets the shared point to the (-1, -1) marker, so the next window to open does
				// not reuse this position.
				floatingWindowOpenPoint = new Point( -1, -1 );
			} else {
				// Closing keeps the window object, so the same instance is opened again on the
				// next check.
				adminControlsWindow.Close();
			}
		}


		/// <summary>
		/// AdminMode切り替えウインドウの状態変更イベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントパラメータ</param>
		private void AdminControlsWindow_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e ) {
			// The handler waits until the window is Visible or Collapsed, so the buttons are
			// restored only after a completed transition.
			if( adminControlsWindow.Visibility != Visibility.Hidden ) {
				adminControlsWindow.IsVisibleChanged -= AdminControlsWindow_IsVisibleChanged;
				// Re-enabling follows the live connection state, so after a disconnect the toggle
				// stays disabled.
				Control_ToggleButton_AdminControls.IsEnabled = isConnected;
				// Full screen and reconnect are restored only while the received video mode equals
				// the requested one. Otherwise they stay disabled, and presumably a video-mode
				// change handler restores them.
				if( receivedVideoMode == receiveVideoRequest ) {
					Control_ToggleButton_FullScreen.IsEnabled = isConnected;
					// Reconnect stays disabled while the login control is shown.
					Control_Button_Reconnect.IsEnabled = Control_CommonControl_LoginControl.Visibility != Visibility.Visible;
				}
			}
		}


#region IDE1006対応
		/// <summary>
		/// Selnevel.Common.Control.FloatingWindowの閉じるボタン押下イベントを通知する
		/// Admin選択ウインドウを閉じる（チェック解除）
		/// </summary>
		private void AdminControlsWindow_CloseEvent() {
			// Unchecking raises the Checked handler's close path. That keeps the toggle, the video
			// control flag and the window in step when the window closes itself.
			Control_ToggleButton_AdminControls.IsChecked = false;
		}


		/// <summary>
		/// カメラ制御切り替えボタンのチェックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントパラメータ</param>
		private void Control_ToggleButton_CameraControl_Checked( object sender, RoutedEventArgs e ) {
			// This uses the same transition test and lock as the admin window, also gated on
			// floatingWindowPreparationFlag.
			if( ( cameraControlWindow.Visibility == ( Control_ToggleButton_CameraControl.IsChecked == true ? Visibility.Collapsed : Visibility.Visible ) ) &&
				( 0 == floatingWindowPreparationFlag ) ) {
				// OpenEventで使われたIsEnabledを復帰する為にここで使用する
				Control_ToggleButton_CameraControl.IsEnabled = false;
				Control_ToggleButton_FullScreen.IsEnabled = false;
				Control_Button_Reconnect.IsEnabled = false;
				cameraControlWindow.IsVisibleChanged += CameraControlWindow_IsVisibleChanged;
			}
			// Mirrors the toggle state into the video control before the window is opened or
			// closed.
			Control_UserControl_Video.IsOpenCameraControl = Control_ToggleButton_CameraControl.IsChecked;
			if( Control_UserControl_Video.IsOpenCameraControl == true ) {
				// The camera window always takes the full-screen status point, falling back to the
				// shared point, whether or not full screen is active.
				cameraControlWindow.Open( cameraControlWindowStatusForFullScreen.OpenPoint.X < 0 || cameraControlWindowStatusForFullScreen.OpenPoint.Y < 0 ?
					floatingWindowOpenPoint : cameraControlWindowStatusForFullScreen.OpenPoint );
				// The shared point is cleared after use, just as for the admin window.
				floatingWindowOpenPoint = new Point( -1, -1 );
			} else {
				cameraControlWindow.Close();
			}
		}


		/// <summary>
		/// カメラ制御切り替えウインドウの状態変更イベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントパラメータ</param>
		private void CameraControlWindow_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e ) {
			// Unlike the admin window, this restores full screen and reconnect without checking
			// the received video mode.
			if( cameraControlWindow.Visibility != Visibility.Hidden ) {
				cameraControlWindow.IsVisibleChanged -= CameraControlWindow_IsVisibleChanged;
				// The toggle is restored only while connected.
				Control_ToggleButton_CameraControl.IsEnabled = isConnected;
				Control_ToggleButton_FullScreen.IsEnabled = isConnected;
				// Reconnect is restored only when the login control is not visible.
				Control_Button_Reconnect.IsEnabled = Control_CommonControl_LoginControl.Visibility != Visibility.Visible;
			}
		}


		/// <summary>
		/// Selnevel.Common.Control.FloatingWindowの閉じるボタン押下イベントを通知する
		/// カメラ制御ウインドウを閉じる（チェック解除）
		/// </summary>
		private void CameraControlWindow_CloseEvent() {
			// Unchecking the toggle runs the close path of the Checked handler.
			Control_ToggleButton_CameraControl.IsChecked = false;
		}


		/// <summary>
		/// カメラ非接続時操作禁止範囲クリックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントパラメータ</param>
		private void Control_Grid_ControlAtNoConnect_PreviewMouseLeftButtonUp( object sender, MouseButtonEventArgs e ) {
			// This warning fires only when disconnected. The click passes through unchanged in
			// both cases, because the event is not marked handled.
			if( false == isConnected ) {
				Control_UserControl_StatusMessage.SetStatusMessage( StatusMessageControl.StatusMessageCode.Warning_NoConnect );
			}
		}


		/// <summary>
		/// 音声受信切り替えボタンのチェックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントパラメータ</param>
		private void Control_ToggleButton_RecvAudio_Checked( object sender, RoutedEventArgs e ) {
			// The audio windows use the same visibility transition test but do not consult
			// floatingWindowPreparationFlag.
			if( recvAudioWindow.Visibility == ( Control_ToggleButton_RecvAudio.IsChecked == true ? Visibility.Collapsed : Visibility.Visible ) ) {
				Control_ToggleButton_RecvAudio.IsEnabled = false;
				Control_ToggleButton_FullScreen.IsEnabled = false;
				Control_Button_Reconnect.IsEnabled = false;
				recvAudioWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler( RecvAudioWindow_IsVisibleChanged );
			}

			// The receive-audio state is mirrored into the video control first; only an explicit
			// true opens the window.
			Control_UserControl_Video.IsOpenRecvAudio = Control_ToggleButton_RecvAudio.IsChecked;
			if( Control_UserControl_Video.IsOpenRecvAudio == true ) {
				if( Control_ToggleButton_FullScreen.IsChecked == false ) {
					// Windowed and full-screen modes each keep their own saved point, and the
					// shared point is the fallback when the saved one is negative.
					recvAudioWindow.Open( recvAudioWindowStatus.OpenPoint.X < 0 || recvAudioWindowStatus.OpenPoint.Y < 0 ?
						floatingWindowOpenPoint : recvAudioWindowStatus.OpenPoint );
				} else {
					recvAudioWindow.Open( recvAudioWindowStatusForFullScreen.OpenPoint.X < 0 || recvAudioWindowStatusForFullScreen.OpenPoint.Y < 0 ?
						floatingWindowOpenPoint : recvAudioWindowStatusForFullScreen.OpenPoint );
				}
				// After the window is placed, the shared point is cleared and then the
				// receive-audio control is started.
				floatingWindowOpenPoint = new Point( -1, -1 );
				recvAudioControl.Open();
			} else {
				// On close the audio control is stopped before its host window is closed, the
				// reverse of the open order.
				recvAudioControl.Close();
				recvAudioWindow.Close();
			}
		}

		/// <summary>
		/// 音声受信切り替えウインドウの状態変更イベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントパラメータ</param>
		private void RecvAudioWindow_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e ) {
			// Wait until the transition has finished before restoring the buttons.
			if( recvAudioWindow.Visibility != Visibility.Hidden ) {
				recvAudioWindow.IsVisibleChanged -= RecvAudioWindow_IsVisibleChanged;
				// Here every restored button also requires the received video mode to equal the
				// requested one, and the toggle and full screen also require a live connection.
				Control_ToggleButton_RecvAudio.IsEnabled = isConnected && receivedVideoMode == receiveVideoRequest;
				Control_ToggleButton_FullScreen.IsEnabled = isConnected && receivedVideoMode == receiveVideoRequest;
				Control_Button_Reconnect.IsEnabled = Control_CommonControl_LoginControl.Visibility != Visibility.Visible && receivedVideoMode == receiveVideoRequest;
			}
		}

		/// <summary>
		/// 音声送信切り替えボタンのチェックイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントパラメータ</param>
		private void Control_ToggleButton_SendAudio_Checked( object sender, RoutedEventArgs e ) {
			// Same transition test and button lock as the receive-audio toggle.
			if( sendAudioWindow.Visibility == ( Control_ToggleButton_SendAudio.IsChecked == true ? Visibility.Collapsed : Visibility.Visible ) ) {
				Control_ToggleButton_SendAudio.IsEnabled = false;
				Control_ToggleButton_FullScreen.IsEnabled = false;
				Control_Button_Reconnect.IsEnabled = false;
				sendAudioWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler( SendAudioWindow_IsVisibleChanged );
			}

			// The send-audio state is mirrored into the video control; only true opens the window
			// and starts sending.
			Control_UserControl_Video.IsOpenSendAudio = Control_ToggleButton_SendAudio.IsChecked;
			if( Control_UserControl_Video.IsOpenSendAudio == true ) {
				if( Control_ToggleButton_FullScreen.IsChecked == false ) {
					// The saved point for the current screen mode is chosen, with the shared point
					// used when it is negative.
					sendAudioWindow.Open( sendAudioWindowStatus.OpenPoint.X < 0 || sendAudioWindowStatus.OpenPoint.Y < 0 ?
						floatingWindowOpenPoint : sendAudioWindowStatus.OpenPoint );
				} else {
					sendAudioWindow.Open( sendAudioWindowStatusForFullScreen.OpenPoint.X < 0 || sendAudioWindowStatusForFullScreen.OpenPoint.Y < 0 ?
						floatingWindowOpenPoint : sendAudioWindowStatusForFullScreen.OpenPoint );
				}
				// The shared point is cleared, then the send-audio control is started after its
				// window is opened.
				floatingWindowOpenPoint = new Point( -1, -1 );
				sendAudioControl.Open();
			} else {
				// The control is stopped before the window is closed.
				sendAudioControl.Close();
				sendAudioWindow.Close();
			}
		}

		/// <summary>
		/// 音声送信切り替えウインドウの状態変更イベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベントパラメータ</param>
		private void SendAudioWindow_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e ) {
			// After the transition the handler always unsubscribes, but the buttons are re-enabled
			// only inside the checks below.
			if( sendAudioWindow.Visibility != Visibility.Hidden ) {
				sendAudioWindow.IsVisibleChanged -= SendAudioWindow_IsVisibleChanged;
				//管理者のみ、音声送信可能
				if( ( null != currentCameraInformation ) && ( null != currentCameraInformation.ConnectData ) ) {
					// Only when the connected user name equals ADMINISTRATOR_USER_NAME are the
					// buttons re-enabled. For any other user, or when connection data is missing,
					// they stay disabled after the transition.
					if( currentCameraInformation.ConnectData.UserName == ADMINISTRATOR_USER_NAME ) {
						Control_ToggleButton_SendAudio.IsEnabled = isConnected;
						Control_ToggleButton_FullScreen.IsEnabled = isConnected;
						Control_Button_Reconnect.IsEnabled = Control_CommonControl_LoginControl.Visibility != Visibility.Visible;
					}
				}
			}
		}

		/// <summary>
		/// 音声の再生を開始
		/// </summary>
		private void StartAudio() {
			// The scheme depends on ConnectType: Normal maps to http and every other type to
			// https. Uri then splits the host name into host and port.
			string url = null;
			if( currentCameraInformation.ConnectData.ConnectType == ConnectionData.ConnectionType.Normal ) {
				url = "http://" + currentCameraInformation.ConnectData.HostName;
			} else {
				url = "https://" + currentCameraInformation.ConnectData.HostName;
			}
			// If HostName carries no port, Uri supplies the scheme default: 80 for http, 443 for
			// https. A host name ending in ":8080" yields port 8080.
			Uri serverUri = new Uri( url );

			// The audio library receives the host and port separately, not the full URL.
			AudioDllManeger.SetAddress( serverUri.Host, serverUri.Port );
			// The login user name is passed both as the priority value and as the authentication
			// user.
			AudioDllManeger.SetPriority( currentCameraInformation.ConnectData.UserName );
			AudioDllManeger.SetAuth( currentCameraInformation.ConnectData.UserName, currentCameraInformation.ConnectData.Password );
			// SSL is turned on only for the Secure connection type, checked independently of the
			// scheme chosen above.
			AudioDllManeger.IsSSL( currentCameraInformation.ConnectData.ConnectType == ConnectionData.ConnectionType.Secure );

			// プロキシのユーザ名とパスワードを設定する
			AudioDllManeger.SetProxyServerAuth( currentCameraInformation.ConnectData.ProxyUserName, currentCameraInformation.ConnectData.ProxyPassword );
		}

		/// <summary>
		/// 音声の再生を停止
		/// </summary>
		private void StopAudio() {
			// Both audio directions are finalized, whichever of them is active.
			recvAudioControl.SoundFinalize();
			// The send side is finalized right after the receive side, before the authentication
			// control is closed.
			sendAudioControl.SoundFinalize();
			// 既にウインドウが閉じられてる可能性があるため
			Control_CommonControl_AudioAuthControl.Close();

			// 再生を再開できるボタンを活性化する
			sendAudioControl.IsEnabled = true;
			// This undoes the disable done when the authentication control was opened, so both
			// audio controls can be used again.
			recvAudioControl.IsEnabled = true;
		}

#region IDE1006対応
		/// <summary>
		/// Selnevel.Common.Control.FloatingWindowの閉じるボタン押下イベントを通知する
		/// 音声受信切り替えウインドウを閉じる（チェック解除）
		/// </summary>
		private void RecvAudioWindow_CloseEvent() {
			// Unchecking makes the Checked handler stop the receive-audio control and close its
			// window.
			Control_ToggleButton_RecvAudio.IsChecked = false;
		}

		/// <summary>
		/// Selnevel.Common.Control.FloatingWindowの閉じるボタン押下イベントを通知する
		/// 音声送信切り替えウインドウを閉じる（チェック解除）
		/// </summary>
		private void SendAudioWindow_CloseEvent() {
			// Unchecking makes the Checked handler stop the send-audio control and close its
			// window.
			Control_ToggleButton_SendAudio.IsChecked = false;
		}

		/// <summary>
		/// 音声受信停止イベント
		/// Selnevel.Common.Control.RecvAudioControlから停止発生イベントを受け取り、関数にパラメータを渡します。
		/// </summary>
		/// <param name="errCode">停止事由のエラーコード</param>
		/// <param name="isAuthControlOpen">音声認証窓を開くかどうか</param>
		private void RecvAudioStopEvent( AudioDllManeger.WVAudioError errCode, bool isAuthControlOpen ) {
			// Receive and send stops share one mapping, so the same error code gives the same
			// message in either direction.
			SetStatusMessageAudioError( errCode, isAuthControlOpen );
		}

		/// <summary>
		/// 音声送信停止イベント
		/// Selnevel.Common.Control.SendAudioControlから停止発生イベントを受け取り、関数にパラメータを渡します。
		/// </summary>
		/// <param name="errCode">停止事由のエラーコード</param>
		/// <param name="isAuthControlOpen">音声認証窓を開くかどうか</param>
		private void SendAudioStopEvent( AudioDllManeger.WVAudioError errCode, bool isAuthControlOpen ) {
			// This forwards to the same mapping as the receive side.
			SetStatusMessageAudioError( errCode, isAuthControlOpen );
		}
#endregion

		/// <summary>
		/// エラー情報を参考にステータスメッセージを表示します
		/// </summary>
		/// <param name="errcode">エラーコード</param>
		/// <param name="isAuthControlOpen">音声認証窓を開くかどうか</param>
		private void SetStatusMessageAudioError( AudioDllManeger.WVAudioError errcode, bool isAuthControlOpen ) {
			// Codes with no matching case leave messageCode at None, and nothing is shown for
			// them.
			StatusMessageControl.StatusMessageCode messageCode = StatusMessageControl.StatusMessageCode.None;
			switch( errcode ) {
				// OK is still a stop, so it is reported as a lost audio connection, not as
				// success.
				case AudioDllManeger.WVAudioError.OK:
					messageCode = StatusMessageControl.StatusMessageCode.Information_LostAudioConnection;
					break;
				case AudioDllManeger.WVAudioError.Connect:
					messageCode = StatusMessageControl.StatusMessageCode.Warning_NotConnectAudio;
					break;
				case AudioDllManeger.WVAudioError.Device:
					messageCode = StatusMessageControl.StatusMessageCode.Warning_NoAudioDevice;
					break;
				// Server and proxy authentication failures both map to the same message.
				case AudioDllManeger.WVAudioError.Authentication:
				case AudioDllManeger.WVAudioError.ProxyAuthentication:
					messageCode = StatusMessageControl.StatusMessageCode.Warning_AdminCameraAuthentication;
					break;
				case AudioDllManeger.WVAudioError.ErrorServerConnection:
					messageCode = StatusMessageControl.StatusMessageCode.Warning_RestrictAudioConnection;
					break;
				case AudioDllManeger.WVAudioError.ErrorServerReception:
					messageCode = StatusMessageControl.StatusMessageCode.Warning_RestrictAudioReception;
					break;
				case AudioDllManeger.WVAudioError.ErrorServerTransmission:
					messageCode = StatusMessageControl.StatusMessageCode.Warning_RestrictAudioTransmission;
					break;
			}

			// When the page's isEnabled flag is false, this method does nothing: no message is
			// shown and the authentication control stays closed.
			if( this.isEnabled == true ) {
				// ステータスメッセージ
				if( messageCode != StatusMessageControl.StatusMessageCode.None ) {
					// Dispatcher.Invoke runs the update synchronously on the page's UI thread, so
					// this method can be reached from a non-UI thread.
					this.Dispatcher.Invoke(
						new Action( () => { Control_UserControl_StatusMessage.SetStatusMessage( messageCode ); } )
					);
				}

				// 認証窓表示
				if( isAuthControlOpen ) {
					// 再生を再開できるボタンが、再生中に不活性になる
					sendAudioControl.IsEnabled = false;
					// Both audio controls stay disabled until the authentication control reports
					// Closed or StopAudio re-enables them.
					recvAudioControl.IsEnabled = false;
					// The flag is set before Open so the control is configured for audio
					// credentials when it appears.
					Control_CommonControl_AudioAuthControl.IsAudioControl = true;
					// This call is made directly, without the Dispatcher used for the status
					// message above.
					Control_CommonControl_AudioAuthControl.Open();
				}
			}
		}

		/// <summary>
		/// 音声送信ボタンのスタイルを変更する
		/// </summary>
		/// <param name="isPlaying">trueメッセージあり, falseメッセージは通常状態</param>
#region IDE1006対応
		public void ChangeStyleSendAudioButton( bool isPlaying ) {
			if( true == isPlaying ) {
				// FindResource throws if the style key cannot be resolved from this page's
				// resources.
				this.Control_ToggleButton_SendAudio.Style = (Style)this.FindResource( "SendAudioButtonInPlay" );
			} else {
				// The non-playing style is applied for false.
				this.Control_ToggleButton_SendAudio.Style = (Style)this.FindResource( "SendAudioButton" );
			}
		}

		/// <summary>
		/// 音声受信ボタンのスタイルを変更する
		/// </summary>
		/// <param name="isPlaying">trueメッセージあり, falseメッセージは通常状態</param>
		public void ChangeStyleRecvAudioButton( bool isPlaying ) {
			if( true == isPlaying ) {
				// Uses the same style switch as the send button, with the receive-audio resource
				// keys.
				this.Control_ToggleButton_RecvAudio.Style = (Style)this.FindResource( "RecvAudioButtonInPlay" );
			} else {
				// The plain receive-audio style is applied when not playing.
				this.Control_ToggleButton_RecvAudio.Style = (Style)this.FindResource( "RecvAudioButton" );
			}
		}

		/// <summary>
		/// 認証ウィンドウが閉じた際、ボタンを活性化する
		/// </summary>
		/// <param name="isOK">認証ウィンドウ OKボタン押下時true, Cancelボタン押下時false</param>
		/// <param name="e">イベント情報</param>
		private void Control_UserControl_AudioAuthControl_Closed( bool isOK, EventArgs e ) {
			// 再生を再開できるボタンが、認証エラーで不活性になった状態から活性になる
			sendAudioControl.IsEnabled = true;
			// Both controls are re-enabled whether OK or Cancel was pressed.
			recvAudioControl.IsEnabled = true;

			// The new credentials must reach AudioDllManeger before the restart, or the restart
			// would retry with the rejected ones.
			if( true == isOK ) {
				// 再度AudioDllにセット
				Selnevel.AdminTool.AdminViewer.Control.AudioDllManeger.SetPriority( Control_CommonControl_AudioAuthControl.UserName );
				// Only the user name and password change; the address, SSL flag and proxy settings
				// set by StartAudio are left unchanged.
				Selnevel.AdminTool.AdminViewer.Control.AudioDllManeger.SetAuth( Control_CommonControl_AudioAuthControl.UserName, Control_CommonControl_AudioAuthControl.Password );

				// Both directions are restarted with true after OK is pressed.
				sendAudioControl.SoundRestart( true );
				recvAudioControl.SoundRestart( true );
			} else {
				// Cancelボタン押下時の再生停止処理
				sendAudioControl.SoundRestart( false );
				// Both directions receive false, the same call the comment above describes as
				// stopping playback on Cancel.
				recvAudioControl.SoundRestart( false );
			}
		}
#endregion

		/// <summary>
		/// 管理者コマンドで使用するコントロールの有効・無効を選択する
		/// </summary>
		/// <param name="status"></param>
#region IDE1006対応
		private void SetUsedAdminCommandControlStatus( bool status ) {
			// The day/night focus control and its opening button follow the given status.
			dayNightFocusControl.IsEnabled = status;
			adminControls.DayNightFocusSettingButton.IsEnabled = status;
			// The auto-setting button inside the custom memory window follows the same status.
			customMemorySettingControl.Control_ToggleButton_CustomMemoryAutoSettingButton.IsEnabled = status;
			// If the auto-control mode is running, the whole auto-setting control follows status.
			// Otherwise disabling touches only its register button, and enabling lets
			// SetRegistButtonStatus decide that button's state.
			if( MainPage.AdminRunMode.CustomMemoryAutoControl == adminRunMode ) {
				customMemoryAutoSettingControl.IsEnabled = status;
			} else if( status == false ) {
				customMemoryAutoSettingControl.Control_Button_AutoControlSettingRegist.IsEnabled = false;
			} else {
				customMemoryAutoSettingControl.SetRegistButtonStatus();
			}
		}
#endregion

		/// <summary>
		/// 昼夜フォーカス設定ウィンドウの開閉制御
		/// </summary>
		/// <param name="isOpen">昼夜フォーカス設定窓を開く時はtrue、閉じる時はfalse</param>
		private void OpenDayNightFocusControl( bool isOpen, Point offset ) {
			// The isOpen flag chooses between starting an admin session to load settings and
			// simply closing the window.
			if( isOpen == true ) {
				// The admin controls flag is cleared at the start of an open request.
				adminControls.IsOpenDayNightFocusControl = false;

				// Without a current Application nothing happens, because the shared AdminSetMan
				// lives on the App instance.
				if( null != Application.Current ) {
					// The caller's offset is used only while both coordinates are still negative,
					// that is, before the window has saved a position. After that the last closed
					// position is used.
					if( dayNightFocusOpenPoint.X < 0 && dayNightFocusOpenPoint.Y < 0 ) {
						dayNightFocusOpenPoint = offset;
					}

					// Admin command controls are disabled while the settings request is in flight.
					SetUsedAdminCommandControlStatus( false );

					// ４）AdminSetManのインスタンスを生成
					if( null == ( (App)Application.Current ).AdminSetMan ) {
						( (App)Application.Current ).AdminSetMan = new AdminSetManager( currentCameraInformation.ConnectData, true );
						( (App)Application.Current ).AdminSetMan.OpenCompleted += new AdminSetManager.AdminTransactionCompletedDelegate( AdminSetOpenCompleted );
						( (App)Application.Current ).AdminSetMan.GetCompleted += new AdminSetManager.AdminGetSetCompletedDelegate( AdminGetCompleted );
						( (App)Application.Current ).AdminSetMan.SetCompleted += new AdminSetManager.AdminGetSetCompletedDelegate( AdminSetCompleted );
						( (App)Application.Current ).AdminSetMan.SaveCompleted += new AdminSetManager.AdminTransactionCompletedDelegate( AdminSaveCompleted );
						( (App)Application.Current ).AdminSetMan.Except += new AdminSetManager.AdminTransactionCompletedDelegate( AdminException );
						( (App)Application.Current ).AdminSetMan.OpenExcept += new AdminSetManager.AdminTransactionCompletedDelegate( AdminException );
					}

					// The status and run mode are set before Open, likely because the completion
					// handlers subscribed above read them to decide what to fetch and show.
					adminSetStatus = MainPage.AdminSetStatus.Open;
					adminRunMode = MainPage.AdminRunMode.DayNightFocus;

					// PTZ cameras request three keys; other cameras also request the light key,
					// making four.
					if( isPTZCamera == true ) {
						adminGetValues =
							new string[]{ DayNightFocusInformation.PARAM_KEY_MODE,
											DayNightFocusInformation.PARAM_KEY_DAY_MODE_POSITION,
											DayNightFocusInformation.PARAM_KEY_NIGHT_MODE_POSITION
										};
					} else {
						adminGetValues =
							new string[]{ DayNightFocusInformation.PARAM_KEY_MODE,
											DayNightFocusInformation.PARAM_KEY_DAY_MODE_POSITION,
											DayNightFocusInformation.PARAM_KEY_NIGHT_MODE_POSITION,
											DayNightFocusInformation.PARAM_KEY_LIGHT
										};
					}

					( (App)Application.Current ).AdminSetMan.Open( new RequestSettings() { PreAuthenticate = false } );
				}
			} else {
				// Closing goes through the window, so its closing and close events update the
				// flags and the session.
				dayNightFocusWindow.Close();
			}
		}

		/// <summary>
		/// 昼夜フォーカス設定ウィンドウを閉じる際に発生するイベントハンドラ
		/// コントロール側のボタンチェックを外す
		/// </summary>
		/// <returns>昼夜フォーカスウィンドウを閉じて良ければtrue,閉じてはいけない時はfalse</returns>
		private bool DayNightFocusWindow_ClosingEvent() {
			// The flag is set to true while the day/night control decides. Afterwards it stays
			// true only if closing was refused, so the window counts as still open.
			adminControls.IsOpenDayNightFocusControl = true;
			bool status = dayNightFocusControl.DayNightFocusWindow_ClosingEvent();
			adminControls.IsOpenDayNightFocusControl = !status;
			return status;
		}

		/// <summary>
		/// 昼夜フォーカス設定ウィンドウを閉じた時に発生するイベントハンドラ
		/// </summary>
		private void DayNightFocusWindow_CloseEvent() {
			// XOR toggles this window's bit in openWindowStatus, clearing it if it was set. When
			// no bit is left, no admin window remains and the shared session is closed.
			openWindowStatus ^= OpenWindow.DayNight;
			if( openWindowStatus == 0 ) {
				CloseAdminSession();
			}

			// The position is saved so the next open can reuse it instead of the caller's offset.
			dayNightFocusOpenPoint = dayNightFocusWindow.WindowOffset;
		}


		/// <summary>
		/// カスタムメモリ設定ウィンドウの開閉制御
		/// </summary>
		/// <param name="isOpen">カスタムメモリ設定窓を開く時はtrue、閉じる時はfalse</param>
		private void OpenCustomMemorySettingControl( bool isOpen, Point offset ) {
			// Unlike the day/night path, this checks for neither Application.Current nor a
			// disabled command-control state before using the App.
			if( isOpen == true ) {
				adminControls.IsOpenCustomMemorySettingControl = false;

				// The offset is taken only on first use, while both coordinates are negative.
				if( customMemorySettingOpenPoint.X < 0 && customMemorySettingOpenPoint.Y < 0 ) {
					customMemorySettingOpenPoint = offset;
				}

				// ４）AdminSetManのインスタンスを生成
				if( null == ( (App)Application.Current ).AdminSetMan ) {
					( (App)Application.Current ).AdminSetMan = new AdminSetManager( currentCameraInformation.ConnectData, true );
					( (App)Application.Current ).AdminSetMan.OpenCompleted += new AdminSetManager.AdminTransactionCompletedDelegate( AdminSetOpenCompleted );
					( (App)Application.Current ).AdminSetMan.GetCompleted += new AdminSetManager.AdminGetSetCompletedDelegate( AdminGetCompleted );
					( (App)Application.Current ).AdminSetMan.SetCompleted += new AdminSetManager.AdminGetSetCompletedDelegate( AdminSetCompleted );
					( (App)Application.Current ).AdminSetMan.SaveCompleted += new AdminSetManager.AdminTransactionCompletedDelegate( AdminSaveCompleted );
					( (App)Application.Current ).AdminSetMan.Except += new AdminSetManager.AdminTransactionCompletedDelegate( AdminException );
					( (App)Application.Current ).AdminSetMan.OpenExcept += new AdminSetManager.AdminTransactionCompletedDelegate( AdminException );
				}

				// The run mode tells the completion handlers which window the reply belongs to.
				adminSetStatus = MainPage.AdminSetStatus.Open;
				// Only the auto-control usage parameter is requested for this window.
				adminRunMode = MainPage.AdminRunMode.CustomMemorySetting;
				adminGetValues =
					new string[]{ AUTO_COUTROL_IS_USE_PARAM };

				( (App)Application.Current ).AdminSetMan.Open( new RequestSettings() { PreAuthenticate = false } );
			} else {
				// Closing goes through the window's closing and close events.
				customMemorySettingWindow.Close();
			}
		}


		/// <summary>
		/// カスタムメモリ設定ウィンドウを閉じる際に発生するイベントハンドラ
		/// 強制的に閉じるのでtrueを返す
		/// </summary>
		/// <returns>カスタムメモリ設定ウィンドウを閉じて良ければtrue,閉じてはいけない時はfalse</returns>
		private bool CustomMemorySettingWindow_ClosingEvent() {
			// The close is never refused: the flag is cleared and true is returned.
			adminControls.IsOpenCustomMemorySettingControl = false;
			return true;
		}

		/// <summary>
		/// カスタムメモリ設定ウィンドウを閉じた時に発生するイベントハンドラ
		/// </summary>
		private void CustomMemorySettingWindow_CloseEvent() {
			// The position is saved before the session check, so it is kept even when the session
			// ends.
			customMemorySettingOpenPoint = customMemorySettingWindow.WindowOffset;
			// This window's bit is toggled. When no bits are left, the admin session is closed.
			openWindowStatus ^= OpenWindow.CustomMemorySetting;
			if( openWindowStatus == 0 ) {
				CloseAdminSession();
			}
		}


		/// <summary>
		/// カスタムメモリ自動設定ウィンドウの開閉制御
		/// </summary>
		/// <param name="isOpen">カスタムメモリ自動設定窓を開く時はtrue、閉じる時はfalse</param>
		private void OpenCustomMemoryAutoSettingControl( bool isOpen, Point offset ) {
			// Reuses the AdminSetMan already stored on the App and does not create one, unlike the
			// two open methods above.
			if( isOpen == true ) {
				// The parent control's auto-setting flag is cleared at the start of the open
				// request.
				customMemorySettingControl.IsOpenCustomMemoryAutoControlSetting = false;

				// Only the first open takes the caller's offset.
				if( customMemoryAutoSettingOpenPoint.X < 0 && customMemoryAutoSettingOpenPoint.Y < 0 ) {
					customMemoryAutoSettingOpenPoint = offset;
				}

				// Command controls are disabled for the duration of the request.
				SetUsedAdminCommandControlStatus( false );

				adminSetStatus = MainPage.AdminSetStatus.Open;
				// With this mode set, SetUsedAdminCommandControlStatus enables or disables the
				// whole auto-setting control.
				adminRunMode = MainPage.AdminRunMode.CustomMemoryAutoControl;
				// Each timer index i yields four keys formatted with i, followed by three fixed
				// keys. If TIMER_LENGTH were 2, the list would hold 2 × 4 + 3 = 11 keys.
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				for( int i = 0; i < CustomMemoryInfomation.TIMER_LENGTH; i++ ) {
					list.Add( string.Format( CustomMemoryInfomation.PARAM_AUTO_CONTROL_USE_TIMER, i ) );
					list.Add( string.Format( CustomMemoryInfomation.PARAM_AUTO_CONTROL_TIMER_HOUR, i ) );
					list.Add( string.Format( CustomMemoryInfomation.PARAM_AUTO_CONTROL_TIMER_MINUTE, i ) );
					list.Add( string.Format( CustomMemoryInfomation.PARAM_AUTO_CONTROL_TIMER, i ) );
				}
				// The mode and day/night keys are added once, after all timer keys.
				list.Add( CustomMemoryInfomation.PARAM_AUTO_CONTROL_MODE );
				list.Add( CustomMemoryInfomation.PARAM_AUTO_CONTROL_DAY );
				list.Add( CustomMemoryInfomation.PARAM_AUTO_CONTROL_NIGHT );
				// The ArrayList holds only strings, so converting it with typeof(string) yields a
				// string array.
				adminGetValues =
					(string[])list.ToArray( typeof( string ) );

				( (App)Application.Current ).AdminSetMan.Open();
			} else {
				// Closing goes through the window's closing and close events.
				customMemoryAutoSettingWindow.Close();
			}
		}


		/// <summary>
		/// カスタムメモリ自動設定ウィンドウを閉じる際のイベントハンドラ
		/// コントロール側のボタンチェックを外す
		/// </summary>
		/// <returns>カスタムメモリ自動設定を閉じて良ければtrue,閉じてはいけない時はfalse</returns>
		public bool CustomMemoryAutoSettingWindow_ClosingEvent() {
			// The parent toggle is unchecked and the auto control is notified before the close is
			// allowed.
			customMemorySettingControl.Control_ToggleButton_CustomMemoryAutoSettingButton.IsChecked = false;
			customMemoryAutoSettingControl.AutoControlWindow_ClosingEvent();
			// Always allows the close.
			return true;
		}


		/// <summary>
		/// カスタムメモリ自動設定ウィンドウを閉じた時に発生するイベントハンドラ
		/// </summary>
		public void CustomMemoryAutoSettingWindow_CloseEvent() {
			// Saves the position for the next open, then toggles this window's bit and closes the
			// session when none remain.
			customMemoryAutoSettingOpenPoint = customMemoryAutoSettingWindow.WindowOffset;
			openWindowStatus ^= OpenWindow.CustomMemoryAutoControl;
			if( openWindowStatus == 0 ) {
				CloseAdminSession();
			}
		}


		/// <summary>
		/// ジョイスティックによるPTZ制御状態を変更する
		/// </summary>
		/// <param name="isControl">ジョイスティックで制御中の時はtrue</param>
#region IDE1006対応
		public void ChangePTZControlStateInJoystick( bool isControl ) {
			// Only the flag is stored here; whatever reads isJoystickControl acts on it.
			isJoystickControl = isControl;
		}
#endregion

		/// <summary>
		/// カメラ制御に失敗した場合に、ステータスメッセージとメッセージボックスを表示する
		/// </summary>
		/// <param name="statusMessageCode">ステータスメッセージコード（Noneの時は表示しない）</param>
		/// <param name="messageCode">メッセージボックスのコード（Noneの時は表示しない）</param>
#region IDE1006対応
		private void FailControlCameraByVideoControl( StatusMessageControl.StatusMessageCode statusMessageCode, Tool.AdminViewerMessageBox.MessageCode messageCode ) {
			// Both outputs run synchronously on the UI thread, so the caller may be on another
			// thread. The null argument means the delegate takes no parameters.
			this.Dispatcher.Invoke( new Action( () => {
				// Passing None for either code skips that output.
				if( StatusMessageControl.StatusMessageCode.None != statusMessageCode ) {
					Control_UserControl_StatusMessage.SetStatusMessage( statusMessageCode );
				}
				// The message box is shown only when a code is given and the App and its MsgBoxEx
				// both exist.
				if( Tool.AdminViewerMessageBox.MessageCode.None != messageCode &&
					null != Application.Current &&
					null != ( (App)Application.Current ).MsgBoxEx ) {
					Tool.AdminViewerMessageBox.ShowMessage( ( (App)Application.Current ).MsgBoxEx, messageCode );
				}
			} ), null );
		}


		/// <summary>
		/// 受信フレームレート更新タイマーが経過した時。
		/// </summary>
		/// <param name="o"></param>
		private void UpdateFramerateInfoTimerCallback( object o ) {
			// The frame rate is frames divided by the elapsed seconds since the last update.
			double ms;
			ms = updateFramerateInfoStopWatch.ElapsedMilliseconds;
			// A non-positive elapsed time is replaced with 10000 ms to avoid dividing by zero, so
			// that period is treated as 10 seconds.
			if( ms <= 0 ) {
				ms = 10000;
			}
			ms = ms / 1000;	// 秒に変換
			// Rounded to one decimal place: 100 frames over 3000 ms gives 100 / 3 = 33.33, shown
			// as 33.3.
			frameRate = Math.Round( frameCount / ms, 1 );
			frameCount = 0;
			// Resetting the counter and restarting the stopwatch begins a new measuring window.
			updateFramerateInfoStopWatch.Reset();
			updateFramerateInfoStopWatch.Start();
			// BeginInvoke queues the status refresh on the UI thread and returns without waiting
			// for it.
			this.Dispatcher.BeginInvoke(
				new Action(
				() => {
					SetStatusMessageFpsPTZISInformation();
				}
				) );
		}
		#endregion
#endregion

		#endregion
	}
}
