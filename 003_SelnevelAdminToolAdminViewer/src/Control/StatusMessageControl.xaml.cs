/*
 * Shows one status message at a time in a WPF control, with an error, warning or information icon,
 * and scrolls text that is too wide for its box. SetStatusMessage looks up the text by the enum
 * name, picks the icon from the name's prefix and then decides whether the message may replace the
 * one on screen, based on EULA agreement, full-screen mode and a ten-second hold timer. Setting
 * the text raises TextChanged, which restarts a thread-pool timer that scrolls the text once from
 * left to right. When the hold timer fires it clears the message by calling
 * SetStatusMessage(None).
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Threading;


namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// StatusMessageControl.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusMessageControl : UserControl
    {
        /// <summary>
        /// Each name is also the resource key for its text, and its prefix ("Error", "Warning", or
        /// anything else) chooses the icon and the severity.
        /// </summary>
        public enum StatusMessageCode
        {
            None,
            Information_DisplayImageSize,
            Information_ReceiveImageSize,
            Information_FullScreen,
            Information_Reconnect,
            Information_RecvAudio,
            Information_SendAudio,
            Information_Zoom,
            Information_BacklightRevision,
            Information_ControlRight,
            Information_Video_PTZ,
            Information_Video_BoxZoom,
            Information_Video_VectorDrag,
            Information_Video_FIX,
            Information_Panorama,
            Information_Preset,
            Information_HomePosition,
            Information_StatusMessage,
            Information_SnapShot,
            Information_RecToSD,
            Information_VectorDragBoxZoom,
            Information_Event,
            Information_SDCardMountStatus,
            Information_ViewerPTZ,
            Information_DigitalPTZ,
            Information_AdminControl,
            Information_SDCardUtility,
            Information_LostVideoConnection,
            Information_LostAudioConnection,
            Information_GetControlRight,
            Information_LostControlRight,
            Information_CameraInformation,
            Information_BackToNormalMode,
            Information_AbortedRecordSDCard,
            Information_ImageFlip,
            Information_PasswordChanged,
            Warning_CouldNotConnect,
            Warning_Crowded,
            Warning_InsifficientPrivilege,
            Warning_PleaseGetControlRight,
            Warning_NoConnect,
            Warning_NotControlRight,
            Warning_AdminConflict,
            Warning_NoAudioDevice,
            Warning_NotConnectAudio,
            Warning_NotAgreeEULA,
            Warning_AdminCameraAuthentication,
            Warning_InsufficientCapacitySDCard,
            Warning_NotArroedRecordSDCard,
            Warning_DuringRecreateImageInfo,
            Warning_RequiredRecreateImageInfo,
            Warning_RestrictAudioReception,
            Warning_RestrictAudioTransmission,
            Warning_RestrictAudioConnection,
            Warning_PleaseEndViewerPTZ,
            Warning_PleaseStartDigitalPTZOrViewerPTZ,
            Error_Livescope302,
            Error_Livescope303,
            Error_Livescope401,
            Error_Livescope403,
            Error_Livescope406,
            Error_Livescope407,
            Error_H264DecodeInitializeFaild,
        }
        /// <summary>
        /// Used as indexes into STATUS_MESSAGE_IMAGE, so this order must match the order of the
        /// image array built in the constructor.
        /// </summary>
        private enum StatusMessageImage
        {
            Error,
            Warning,
            Information
        }

        /// <summary>
        /// Invoked by the exit-full-screen button when it is not null.
        /// </summary>
        public MainPage.ExitFullScreenModeDelegate ExitFullScreenMode;

        public delegate void SetStatusMessageDelegate(StatusMessageCode messageCode, params object[] args);

        /// <summary>
        /// Static but rebuilt by every constructor; severity checks compare the icon Source by
        /// reference against these entries.
        /// </summary>
        private static ReadOnlyCollection<BitmapImage> STATUS_MESSAGE_IMAGE = null;

        private const int FIXED_DISPLAY_STATUS_MESSAGE_TIME_SECONDS = 10;

        /// <summary>
        /// Appended to every displayed text; the scroll callback compares the width overflow with
        /// this string's Length, which is 2.
        /// </summary>
        private const string END_SPACE = "  ";

        public static readonly DependencyProperty IsEnableExitFullScreenModeProperty = DependencyProperty.Register(
            "IsEnableExitFullScreenMode", typeof(bool), typeof(StatusMessageControl), new PropertyMetadata(false));

        private bool isFullScreenMode;

        /// <summary>
        /// While running, a warning or error is being held, so only a more severe message may
        /// replace it; when it ticks, the message is cleared.
        /// </summary>
        private DispatcherTimer fixedDisplayStatusMessageTimer = new DispatcherTimer();

        /// <summary>
        /// Created with no due time, so it does not fire until TextChanged calls Change.
        /// </summary>
        private Timer messageDispTimer;

        /// <summary>
        /// Next horizontal scroll position; reset by TextChanged and advanced by one on each timer
        /// tick.
        /// </summary>
        private double offset;

        /// <summary>
        /// Set after one full pass so the scroll does not repeat until the text changes again.
        /// </summary>
        private bool isScrollCompleted;

        /// <summary>
        /// Viewer用フルスクリーンモードかどうか
        /// </summary>
        public bool IsFullScreenMode
        {
            get { return isFullScreenMode; }
            set
            {
                // The assignment stores the value and branches on it; full screen uses a wider box
                // (547 vs 455), a margin, a border and the two buttons.
                if (isFullScreenMode = value)
                {
                    Control_StackPanel_StatusMessage.Margin = new Thickness(7,5,4,5);
                    Control_TextBox_StatusMessage   .Width = 547;
                    Control_Border_StatusMessage    .BorderThickness = new Thickness(1);
                    Control_Button_ExitFullScreen.Visibility = Visibility.Visible;
                    Control_Button_Close.Visibility          = Visibility.Visible;
                }
                else
                {
                    Control_StackPanel_StatusMessage.Margin = new Thickness(0);
                    Control_TextBox_StatusMessage   .Width = 455;
                    Control_Border_StatusMessage    .BorderThickness = new Thickness(0);
                    Control_Button_ExitFullScreen.Visibility = Visibility.Collapsed;
                    Control_Button_Close.Visibility          = Visibility.Collapsed;
                }

                // Any assignment shows the control again, including after the close button
                // collapsed it.
                this.Visibility = Visibility.Visible;
            }
        }

        private bool isAgreeEULA = true;
        public bool IsAgreeEULA
        {
            // The getter is private; the setter sets the message in a set order so the EULA
            // warning can still get through.
            private get { return isAgreeEULA; }
            set
            {
                if (!value)
                {
                    // Called while the flag is still true, so the warning passes the agreement
                    // check; once the flag is false, every later message is blocked.
                    SetStatusMessage(StatusMessageCode.Warning_NotAgreeEULA);
                    isAgreeEULA = false;
                }
                else
                {
                    // The flag is set first so that the clearing call below is allowed through.
                    isAgreeEULA = true;
                    SetStatusMessage(StatusMessageCode.None);
                }                
            }
        }
	    
        public StatusMessageControl()
        {
            InitializeComponent();

            STATUS_MESSAGE_IMAGE = new ReadOnlyCollection<BitmapImage>(new BitmapImage[]{
                new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/mark_error.gif"         , UriKind.RelativeOrAbsolute)),
                new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/mark_warning.gif"       , UriKind.RelativeOrAbsolute)),
                new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/mark_info.gif"          , UriKind.RelativeOrAbsolute)),
            });

            fixedDisplayStatusMessageTimer.Tick     += FixedDisplayStatusMessageTimerCallback;
            // Built from FIXED_DISPLAY_STATUS_MESSAGE_TIME_SECONDS, giving a ten-second hold.
            fixedDisplayStatusMessageTimer.Interval  = new TimeSpan(0,0,FIXED_DISPLAY_STATUS_MESSAGE_TIME_SECONDS);

            messageDispTimer = new Timer(MessageDispTimerCallback);
        }

        /// <summary>
        /// None produces empty text with the information icon, which is how a message is cleared.
        /// </summary>
        public void SetStatusMessage(StatusMessageCode messageCode, params object[] args)
        {
            string displayMessage = string.Empty;
            StatusMessageImage displayImage = StatusMessageImage.Information;
            if (messageCode != StatusMessageCode.None)
            {
                // Camera information takes its text straight from args[0]; if that is missing or
                // not a string, the text stays empty.
                if (messageCode == StatusMessageCode.Information_CameraInformation)
                {
                    // NOTE:スタータス表示メッセージの直指定
                    if (args != null && args.Length > 0 && args[0] is string)
                    {
                        displayMessage = (string)args[0];
                    }
                }
                else
                {
                    // A call with no extra arguments passes an empty array rather than null, so
                    // string.Format still runs on the resource text.
                    displayMessage = (string)AdminViewerResource.GetResource(messageCode.ToString());
                    if (args != null)
                    {
                        displayMessage = string.Format(displayMessage, args);
                    }
                    // For example, Warning_Crowded gets the warning icon; any name that starts
                    // with neither prefix keeps the information icon.
                    if (messageCode.ToString().StartsWith("Error")) { displayImage = StatusMessageImage.Error; }
                    else if (messageCode.ToString().StartsWith("Warning")) { displayImage = StatusMessageImage.Warning; }
                }
            }

            // 表示可能条件
            bool isDisplayPossible = false;

            // 操作者の合意の有無による判定
            if (IsAgreeEULA)
            {
                // 通常モードの場合
                if (!IsFullScreenMode)
                {
                    // 固定時間が経過した場合
                    if (!fixedDisplayStatusMessageTimer.IsEnabled ||
                        // 経過していないが表示中より重要度の高いメッセージであれば表示可能
                        ((fixedDisplayStatusMessageTimer.IsEnabled &&
                        ( Control_Image_StatusMessageIcon.Source == STATUS_MESSAGE_IMAGE[(int)StatusMessageImage.Information]   && (displayImage == StatusMessageImage.Error || displayImage == StatusMessageImage.Warning)||
                          Control_Image_StatusMessageIcon.Source == STATUS_MESSAGE_IMAGE[(int)StatusMessageImage.Warning]       && (displayImage == StatusMessageImage.Error))))
                        )
                    {
                        // Normal mode accepts any message when no hold is running. During a hold
                        // it accepts only a more severe one: a warning or error over information,
                        // or an error over a warning. For example, a second warning three seconds
                        // after the first is dropped.
                        isDisplayPossible = true;
                    }
                }
                // フルスクリーンモードの場合
                else if (IsFullScreenMode)
                {
                    // 固定時間が経過した場合
                    if (!fixedDisplayStatusMessageTimer.IsEnabled &&
                        // 消去・通常モード復帰、もしくは情報以外の場合
                        (messageCode == StatusMessageCode.None || messageCode == StatusMessageCode.Information_BackToNormalMode || displayImage != StatusMessageImage.Information))
                    {
                        // With no hold running, full screen accepts only clearing, the
                        // back-to-normal notice, or a warning or error, so ordinary information
                        // does not appear.
                        isDisplayPossible = true;
                    }
                    // 経過していないが表示中より重要度の高いメッセージであれば表示可能
                    else if (fixedDisplayStatusMessageTimer.IsEnabled &&
                        (Control_Image_StatusMessageIcon.Source == STATUS_MESSAGE_IMAGE[(int)StatusMessageImage.Information] && (displayImage == StatusMessageImage.Error || displayImage == StatusMessageImage.Warning) ||
                         Control_Image_StatusMessageIcon.Source == STATUS_MESSAGE_IMAGE[(int)StatusMessageImage.Warning] && (displayImage == StatusMessageImage.Error)))
                    {
                        // The same rule as in normal mode: during a hold, only a message more
                        // severe than the current icon gets through.
                        isDisplayPossible = true;
                    }
                }
            }

            // Runs whether or not the message is displayed, so a warning or error in full screen
            // brings back a control the user closed.
            if (IsFullScreenMode && displayImage != StatusMessageImage.Information)
	        {
                this.Visibility = Visibility.Visible;
	        }

            // 表示処理が必要な場合
            if (isDisplayPossible)
            {
                // Stopping first restarts the full ten seconds for the new message instead of
                // keeping the old message's remaining time.
                fixedDisplayStatusMessageTimer.Stop();

                // 戻り表示でごないメッセージ以外であれば、固定時間を開始する
				if (displayImage != StatusMessageImage.Information && messageCode != StatusMessageCode.Warning_NotAgreeEULA)
                {
                    // Only warnings and errors start a hold. The EULA warning is left out; once
                    // the flag is false, no message can replace it anyway.
                    fixedDisplayStatusMessageTimer.Start();
                }

                Control_TextBox_StatusMessage.Text  = displayMessage + END_SPACE;	// Wrappingしな代わりに終端に空白をいれていたのを最大限に見せるため再度入れ直し
                // The icon also records the current severity for later checks against
                // STATUS_MESSAGE_IMAGE.
                Control_Image_StatusMessageIcon.Source = STATUS_MESSAGE_IMAGE[(int)displayImage];
            }
        }

        private void FixedDisplayStatusMessageTimerCallback(object sender, EventArgs e)
        {
            fixedDisplayStatusMessageTimer.Stop();
            // The timer is already stopped, so in either mode the None message passes the
            // idle-timer branch, unless the EULA was not agreed to.
            SetStatusMessage(StatusMessageCode.None);
        }

        private void Control_Button_Close_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the control; IsFullScreenMode, or a warning or error shown in full
            // screen, makes it visible again.
            this.Visibility = Visibility.Collapsed;
        }

        private void Control_Button_ExitFullScreen_Click(object sender, RoutedEventArgs e)
        {
            if (ExitFullScreenMode != null)
            {
                ExitFullScreenMode.Invoke();
            }
        }

        public bool IsEnableExitFullScreenMode
        {
            get { return (bool)this.GetValue(IsEnableExitFullScreenModeProperty); }
            set
            {
                this.SetValue(IsEnableExitFullScreenModeProperty, value);
                // The CLR setter also copies the value to the button's IsEnabled.
                Control_Button_ExitFullScreen.IsEnabled = value;
            }
        }

        private void Control_TextBox_StatusMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stops any pass in progress, then restarts from the left edge after 1 ms. offset and
            // isScrollCompleted are shared with the timer callback.
            messageDispTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // ドキュメントの先頭をScroll表示の先頭に戻す
            offset = 0;
            isScrollCompleted = false; //一回流れたら、初期化しておく。
            // ここでは、1ms後に開始
            messageDispTimer.Change(1, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so control access goes through Dispatcher.Invoke. That
        /// call is synchronous, so diffWidth is set before it is checked.
        /// </summary>
        private void MessageDispTimerCallback(object state)
        {
            // スクロール(TextBoxのTextWrappingがNoWrapでないと、うまく動かない。スペースを最後に入れて動作させる)
            messageDispTimer.Change(Timeout.Infinite, Timeout.Infinite);

			double diffWidth        = 0;

            this.Dispatcher.Invoke(new Action(() => {
				diffWidth        = Control_TextBox_StatusMessage.ExtentWidth - Control_TextBox_StatusMessage.Width;				
				Control_TextBox_StatusMessage.ScrollToHorizontalOffset(offset);
            }));

            // Example with an overflow of 50: position 0 is shown for 2 s, then positions 1 to 50
            // move one step every 20 ms. At 50 the offset resets and the pass is marked complete.
            // 2 s later the text scrolls back to 0 and the timer is not rescheduled.
            if (diffWidth > END_SPACE.Length && isScrollCompleted == false ) //スペース２つ分の幅が収まらなければ動く処理
            {
                int delay = 2000;
                if (offset >= diffWidth)
                {
                    offset = 0;
                    isScrollCompleted = true; //一回流れたら、終了
                }
                else
                {
                    if(offset > 0){
                        // Only the first step, taken from offset 0, waits 2000 ms; each step after
                        // that waits 20 ms.
                        delay = 20;
                    }
                    offset = offset + 1;
                }
                // A one-shot reschedule; the callback disables the timer at its start, so ticks
                // cannot overlap.
                messageDispTimer.Change(delay, Timeout.Infinite); // ちょっとした移動を繰り返す
            }
        }
    }
}
