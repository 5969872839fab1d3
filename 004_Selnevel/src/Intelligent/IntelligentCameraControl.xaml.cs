/*
 * Hosts the pan, tilt and zoom sliders, the screen buttons, the control-right control and two
 * floating windows, and relays every user request to the page through events or delegates. The
 * page feeds results back through the Completed and lock methods, each of which re-runs itself on
 * the UI thread. Camera state is held in int properties that start at int.MinValue, meaning "not
 * yet received". Each update ends in SetEnableCameraControl, which derives every enabled flag from
 * the control right, the page's PTZ permission, the fixed flag and whether a range is known. The
 * first camera information after each (re)start also fires the refresh-button and
 * first-information callbacks.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Intelligent.Control;
using VideoSeriesType = Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// カメラ操作コントロール
    /// </summary>
    /// <remarks>
    /// Pan and tilt sliders around the video, zoom, screen size and screen lock buttons, the
    /// control right, and the floating event and camera setting windows. The page is told of
    /// every request through the events below; the camera's state arrives through
    /// CameraInformationCompleted.
    /// </remarks>
    public partial class IntelligentCameraControl : UserControl
    {
        #region カメラ情報
        /// <summary>
        /// Index into cameraInfoParameters and cameraInfoParametersType (same order).
        /// </summary>
        private enum CameraInfoParameter
        {
            ControlRight,
            Pan,
            PanLimitMin,
            PanLimitMax,
            Tilt,
            TiltLimitMin,
            TiltLimitMax,
            Zoom,
            ZoomLimitMin,
            ZoomLimitMax,
            ZoomDigitalBoundary,
            VideoList,
        }

        /// <summary>
        /// Camera parameter names requested on every update. The switch in
        /// CameraInformationCompleted casts each result's position to CameraInfoParameter, so an
        /// entry added here needs a type in cameraInfoParametersType and an enum member at the same
        /// position.
        /// </summary>
        private static readonly string[] cameraInfoParameters =
        {
            "s.control",
            "c.1.pan", "c.1.pan.limit.min", "c.1.pan.limit.max",
            "c.1.tilt", "c.1.tilt.limit.min", "c.1.tilt.limit.max",
            "c.1.zoom", "c.1.zoom.limit.min", "c.1.zoom.limit.max", "c.1.zoom.d",
            "v.list",
        };

        /// <summary>
        /// Target type for each entry of cameraInfoParameters, position for position; the switch
        /// casts each result to exactly this type.
        /// </summary>
        private static readonly Type[] cameraInfoParametersType =
        {
            typeof(string),
            typeof(int), typeof(int), typeof(int),
            typeof(int), typeof(int), typeof(int),
            typeof(int), typeof(int), typeof(int), typeof(int),
            typeof(string),
        };
        #endregion

        #region イベント・デリゲート
        /// <summary>画面サイズ切替の要求</summary>
        public event EventHandler ChangeVideoSizeEventHandler;

        /// <summary>操作権の獲得(true)・譲渡(false)の要求</summary>
        public event EventHandler<ChangeCameraControlRightEventArgs> ChangeCameraControlRightEventHandler;

        /// <summary>カメラ制御の要求</summary>
        public event EventHandler<ControlCameraEventArgs> ControlCameraEventHandler;

        /// <summary>スクリーンロックの切替</summary>
        public event EventHandler<ScreenLockEventArgs> ScreenLockEventHandler;

        /// <summary>ベースコントロールのロック</summary>
        public Action<bool> BaseLock;

        /// <summary>更新ボタンの有効・無効 (control right held)</summary>
        public Action<bool> SetEnableRefreshButton;

        /// <summary>Called once, on the first camera information; the page then opens the admin session.</summary>
        public Action GetFirstCameraInformation;
        #endregion

        #region 変数
        private readonly FloatingWindow eventWindow = new FloatingWindow();
        private readonly FloatingWindow adminControlWindow = new FloatingWindow();
        private readonly AdminControl adminControl = new AdminControl();

        private ConnectionData.CameraType camType;
        private bool isControl;
        private bool isCameraFixed;
        private bool isPTZCtrlsEnabled;
        /// <summary>
        /// Cleared by the first CameraInformationCompleted and set again by
        /// SetAdminControlFirstStatus, so the first-information callbacks fire once per connection.
        /// </summary>
        private bool isFirstCameraInformation = true;
        #endregion

        public IntelligentCameraControl()
        {
            InitializeComponent();

            // int.MinValue marks a value not yet received; SetSliderRange and
            // SetEnableCameraControl test for it, so sliders stay disabled until both limits of
            // their axis arrive.
            PanSts = TiltSts = ZoomSts = int.MinValue;
            ZoomDigitalBoundary = int.MinValue;
            PanCtrlMinimum = PanCtrlMaximum = int.MinValue;
            TiltCtrlMinimum = TiltCtrlMaximum = int.MinValue;
            ZoomCtrlMinimum = ZoomCtrlMaximum = int.MinValue;

            EventControl = new EventControl();
            eventWindow.Title = TryFindResource("Other_EventWindowTitle") as string;
            eventWindow.Content = EventControl;
            // Closing the window from its own frame unticks the button, so the button keeps
            // matching the window.
            eventWindow.Closed += () => Control_ToggleButton_Event.IsChecked = false;

            adminControlWindow.Title = TryFindResource("CameraControl_AdminControlWindowTitle") as string;
            adminControlWindow.IsResizableHeight = true;
            adminControlWindow.Content = adminControl;
            adminControlWindow.Closed += () => Control_ToggleButton_AdminCtrl.IsChecked = false;
            // The setting window's camera commands go through ControlCamera, so they are dropped
            // the same way without the control right.
            adminControl.ControlCamera = ControlCamera;
            adminControl.ChangeComboBoxDropDownState = adminControlWindow.PauseResizingEvents;

            Control_CommonControl_ControlRightCtrl.ClaimControlRight = () => ChangeControlRight(true);
            Control_CommonControl_ControlRightCtrl.YieldControlRight = () => ChangeControlRight(false);
        }

        #region プロパティ
        /// <summary>
        /// カメラ種別. Pan, tilt and zoom are shown only for a camera with the pan bit.
        /// </summary>
        public ConnectionData.CameraType CamType
        {
            get { return camType; }
            set
            {
                camType = value;
                adminControl.CamType = value;
                // Hidden rather than Collapsed keeps the sliders' layout space, so the video and
                // buttons do not move between camera types.
                Visibility ptz = ((value & ConnectionData.CameraType.Pan) == ConnectionData.CameraType.Pan)
                    ? Visibility.Visible : Visibility.Hidden;
                Control_Slider_Pan.Visibility = ptz;
                Control_Slider_Tilt.Visibility = ptz;
                Control_Slider_Zoom.Visibility = ptz;
                Control_ToggleButton_ScreenLock.Visibility = ptz;
            }
        }

        /// <summary>
        /// 映像シリーズ, from the camera's JPEG sizes (v.list): the analysed image is a quarter of
        /// the largest frame, 1280x960 → 320x240, 1280x720 → 320x180, else (1920x1080) 480x270.
        /// </summary>
        public VideoSeriesType VideoSeries { get; private set; }

        /// <summary>The page (the camera setting window takes at most its height).</summary>
        public Page ParentPage { get; set; }

        /// <summary>操作権を持っているか (s.control)</summary>
        public bool IsControl
        {
            get { return isControl; }
        }

        public bool? IsOpenAdmin
        {
            get { return Control_ToggleButton_AdminCtrl.IsChecked; }
        }

        public bool? IsOpenEvent
        {
            get { return Control_ToggleButton_Event.IsChecked; }
        }

        /// <summary>現在のパン・チルト・ズーム (1/100 度), int.MinValue until received</summary>
        public int PanSts { get; private set; }
        public int TiltSts { get; private set; }
        public int ZoomSts { get; private set; }

        /// <summary>デジタルズーム境界 (c.1.zoom.d)</summary>
        public int ZoomDigitalBoundary { get; private set; }

        /// <summary>操作範囲 (c.1.*.limit.min/max)</summary>
        public int PanCtrlMinimum { get; private set; }
        public int PanCtrlMaximum { get; private set; }
        public int TiltCtrlMinimum { get; private set; }
        public int TiltCtrlMaximum { get; private set; }
        public int ZoomCtrlMinimum { get; private set; }
        public int ZoomCtrlMaximum { get; private set; }

        /// <summary>パンコントロール幅 (the video width)</summary>
        public int PanCtrlWidth
        {
            get { return (int)Control_Slider_Pan.Width; }
            set
            {
                Control_Slider_Pan.Width = value;
                Control_Rectangle_ViewerBase.Width = value;
                // The tilt slider sits 2 past the video's right edge and the camera buttons 26
                // past it, so both follow a width change.
                Control_Slider_Tilt.Margin = new Thickness(value + 2, 0, 0, 0);
                Control_StackPanel_CameraButtons.Margin = new Thickness(value + 26, 0, 0, 0);
            }
        }

        /// <summary>チルトコントロール高さ (the video height)</summary>
        public int TiltCtrlHeight
        {
            get { return (int)Control_Slider_Tilt.Height; }
            set
            {
                Control_Slider_Tilt.Height = value;
                Control_Rectangle_ViewerBase.Height = value;
                // The pan slider is pushed down below the video by its height.
                Control_Slider_Pan.Margin = new Thickness(0, value, 0, 0);
            }
        }

        public UIElement EventWindow
        {
            get { return eventWindow; }
        }

        public UIElement AdminControlWindow
        {
            get { return adminControlWindow; }
        }

        /// <summary>イベント表示 (shown in the event window)</summary>
        public EventControl EventControl { get; private set; }
        #endregion

        #region カメラ情報の受信
        /// <summary>
        /// Takes the camera's state. Runs on the UI thread and returns only when done, so the
        /// caller reads IsControl and VideoSeries already updated.
        /// </summary>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new Action<CameraInformation>(CameraInformationCompleted), cameraInfo);
                return;
            }

            CameraInformation.CameraOperator[] operators;
            // The results come back in the order of cameraInfoParameters; a null entry means that
            // parameter was absent, and the loop skips it so the previous value stays.
            object[] infos = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out operators);
            for (int i = 0; i < infos.Length; i++)
            {
                if (infos[i] == null)
                {
                    continue;
                }
                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ControlRight:
                        // The right is taken as held when the returned text contains "enabled"
                        // anywhere.
                        SetControlRight(((string)infos[i]).Contains("enabled"));
                        break;
                    case CameraInfoParameter.Pan:
                        PanSts = (int)infos[i];
                        SetSliderValue(Control_Slider_Pan, PanSts);
                        break;
                    case CameraInfoParameter.PanLimitMin:
                        PanCtrlMinimum = (int)infos[i];
                        break;
                    case CameraInfoParameter.PanLimitMax:
                        PanCtrlMaximum = (int)infos[i];
                        break;
                    case CameraInfoParameter.Tilt:
                        TiltSts = (int)infos[i];
                        SetSliderValue(Control_Slider_Tilt, TiltSts);
                        break;
                    case CameraInfoParameter.TiltLimitMin:
                        TiltCtrlMinimum = (int)infos[i];
                        break;
                    case CameraInfoParameter.TiltLimitMax:
                        TiltCtrlMaximum = (int)infos[i];
                        break;
                    case CameraInfoParameter.Zoom:
                        ZoomSts = (int)infos[i];
                        SetSliderValue(Control_Slider_Zoom, ZoomSts);
                        break;
                    case CameraInfoParameter.ZoomLimitMin:
                        ZoomCtrlMinimum = (int)infos[i];
                        break;
                    case CameraInfoParameter.ZoomLimitMax:
                        ZoomCtrlMaximum = (int)infos[i];
                        break;
                    case CameraInfoParameter.ZoomDigitalBoundary:
                        ZoomDigitalBoundary = (int)infos[i];
                        break;
                    case CameraInfoParameter.VideoList:
                        string videoList = (string)infos[i];
                        // 1280x960 is tested first, so a list offering both 1280x960 and 1280x720
                        // counts as the fisheye series; a list with neither falls to the last
                        // branch.
                        if (videoList.Contains("jpg:1280x960"))
                        {
                            VideoSeries = VideoSeriesType.FisheyeSeries;
                        }
                        else if (videoList.Contains("jpg:1280x720"))
                        {
                            VideoSeries = VideoSeriesType.AfterSeries;
                        }
                        else
                        {
                            VideoSeries = VideoSeriesType.BeforeSeries;
                        }
                        break;
                }
            }

            // Ranges are applied after the loop, so a minimum and maximum from the same update are
            // set together and SetSliderRange never sees one new limit with one old one.
            SetSliderRange(Control_Slider_Pan, PanCtrlMinimum, PanCtrlMaximum);
            SetSliderRange(Control_Slider_Tilt, TiltCtrlMinimum, TiltCtrlMaximum);
            SetSliderRange(Control_Slider_Zoom, ZoomCtrlMinimum, ZoomCtrlMaximum);
            Control_CommonControl_ControlRightCtrl.CameraInformationCompleted(cameraInfo);
            adminControl.CameraInformationCompleted(cameraInfo);
            // Enable states are recomputed after the control right and ranges are final for this
            // update.
            SetEnableCameraControl();

            // The first-information callbacks run last, so the page reads an updated IsControl and
            // VideoSeries when it opens the admin session.
            if (isFirstCameraInformation)
            {
                isFirstCameraInformation = false;
                if (SetEnableRefreshButton != null)
                {
                    // Sent even when SetControlRight saw no change, since the initial false never
                    // passes through SetControlRight's change test.
                    SetEnableRefreshButton(isControl);
                }
                if (GetFirstCameraInformation != null)
                {
                    GetFirstCameraInformation();
                }
            }
        }

        private void SetControlRight(bool isControlRight)
        {
            // The refresh button is told only on a real change of the right.
            if (isControl != isControlRight)
            {
                isControl = isControlRight;
                if (SetEnableRefreshButton != null)
                {
                    SetEnableRefreshButton(isControl);
                }
            }
        }

        /// <summary>
        /// A slider being dragged or holding keyboard focus keeps the user's value.
        /// </summary>
        private static void SetSliderValue(System.Windows.Controls.Slider slider, int value)
        {
            // Without this, an update arriving mid-drag would jump the thumb back before the
            // mouse-up sends the user's value.
            if (!slider.IsMouseCaptureWithin && !slider.IsKeyboardFocusWithin)
            {
                slider.Value = value;
            }
        }

        private static void SetSliderRange(System.Windows.Controls.Slider slider, int minimum, int maximum)
        {
            // A range is applied only when both limits are known and ordered. The step is a
            // twentieth of the range, at least 1: pan -17000..17000 gives 34000 / 20 = 1700, while
            // a range of 10 gives 0 and becomes 1.
            if (minimum != int.MinValue && maximum != int.MinValue && minimum <= maximum)
            {
                slider.Minimum = minimum;
                slider.Maximum = maximum;
                slider.SmallChange = slider.LargeChange = Math.Max(1, (maximum - minimum) / 20);
            }
        }
        #endregion

        #region 通信結果
        /// <summary>操作対象カメラ切換完了: the screen size button works again.</summary>
        public void ChangeSessionCompleted(object sender, EventArgs args)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new EventHandler(ChangeSessionCompleted), sender, args);
                return;
            }
            // Re-enables the button ScreenResize_Click disabled before asking for the size change.
            Control_Button_ScreenResize.IsEnabled = true;
        }

        /// <summary>操作権の獲得・譲渡の結果 (ChangeControlRightCompletedEventArgs)</summary>
        public void ChangeControlRightCompleted(object sender, EventArgs args)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new EventHandler(ChangeControlRightCompleted), sender, args);
                return;
            }
            ChangeControlRightCompletedEventArgs e = args as ChangeControlRightCompletedEventArgs;
            // Other argument types leave the right unchanged, but the enable states are still
            // recomputed below.
            if (e != null)
            {
                SetControlRight(e.IsControlRight);
            }
            SetEnableCameraControl();
        }

        /// <summary>カメラ制御完了 (ControlCameraEventArgs): the sliders take the reached position.</summary>
        public void ControlCameraCompleted(object sender, EventArgs args)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new EventHandler(ControlCameraCompleted), sender, args);
                return;
            }
            ControlCameraEventArgs e = args as ControlCameraEventArgs;
            if (e == null || e.ControlCamaraParam == null)
            {
                return;
            }
            // int.MinValue means that axis was not reported, so its slider is left alone.
            if (e.ControlCamaraParam.ResultPan != int.MinValue)
            {
                // Set directly, not through SetSliderValue, so the reached position replaces the
                // thumb even while the slider is focused.
                Control_Slider_Pan.Value = e.ControlCamaraParam.ResultPan;
            }
            if (e.ControlCamaraParam.ResultTilt != int.MinValue)
            {
                Control_Slider_Tilt.Value = e.ControlCamaraParam.ResultTilt;
            }
            if (e.ControlCamaraParam.ResultZoom != int.MinValue)
            {
                Control_Slider_Zoom.Value = e.ControlCamaraParam.ResultZoom;
            }
        }
        #endregion

        #region 操作可否
        /// <summary>カメラ操作全体のロック (false locks)</summary>
        public void CameraBaseLock(bool isEnable)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new Action<bool>(CameraBaseLock), isEnable);
                return;
            }
            this.IsEnabled = isEnable;
            // SetEnableCameraControl then narrows the setting control further to this.IsEnabled &&
            // isControl.
            adminControl.IsEnabled = isEnable;
            SetEnableCameraControl();
        }

        /// <summary>カメラ固定状態 (fixed on a preset: no pan, tilt, zoom or screen lock)</summary>
        public void CameraFixed(bool fix)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new Action<bool>(CameraFixed), fix);
                return;
            }
            isCameraFixed = fix;
            SetEnableCameraControl();
        }

        /// <summary>PTZ操作の可否 (from the control right states)</summary>
        public void SetEnable_PTZ_Ctrls(bool enable)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.Invoke(new Action<bool>(SetEnable_PTZ_Ctrls), enable);
                return;
            }
            isPTZCtrlsEnabled = enable;
            SetEnableCameraControl();
        }

        /// <summary>
        /// Pan, tilt and zoom work with the control right, when the page allows it and the camera
        /// is not fixed, each once its range is known; the screen lock with the right and an
        /// unfixed camera.
        /// </summary>
        private void SetEnableCameraControl()
        {
            // A slider is also disabled while its range is unknown, because until then its Minimum
            // and Maximum are not the camera's.
            bool isMovable = isControl && isPTZCtrlsEnabled && !isCameraFixed;
            Control_Slider_Pan.IsEnabled = isMovable && PanCtrlMinimum != int.MinValue && PanCtrlMaximum != int.MinValue;
            Control_Slider_Tilt.IsEnabled = isMovable && TiltCtrlMinimum != int.MinValue && TiltCtrlMaximum != int.MinValue;
            Control_Slider_Zoom.IsEnabled = isMovable && ZoomCtrlMinimum != int.MinValue && ZoomCtrlMaximum != int.MinValue;
            // The screen lock needs only the right and an unfixed camera, neither the page's PTZ
            // permission nor a known range.
            Control_ToggleButton_ScreenLock.IsEnabled = isControl && !isCameraFixed;
            adminControl.IsEnabled = this.IsEnabled && isControl;
        }
        #endregion

        #region カメラ操作
        private bool ChangeControlRight(bool isClaim)
        {
            // Returns false when no page listens; the request is then never sent.
            if (ChangeCameraControlRightEventHandler == null)
            {
                return false;
            }
            ChangeCameraControlRightEventHandler(this, new ChangeCameraControlRightEventArgs(isClaim));
            return true;
        }

        /// <summary>
        /// Sends a camera command through the page; dropped without the control right.
        /// </summary>
        private bool ControlCamera(bool isSync, ControlCameraParameter controlCameraParam)
        {
            // Also returns false when nobody listens or no parameter is given; true only means the
            // request was passed on, not that the camera moved.
            if (!isControl || controlCameraParam == null || ControlCameraEventHandler == null)
            {
                return false;
            }
            ControlCameraEventHandler(this, new ControlCameraEventArgs(controlCameraParam));
            return true;
        }

        private void ControlCameraBySlider(System.Windows.Controls.Slider slider)
        {
            ControlCameraParameter controlCameraParam = new ControlCameraParameter();
            // The slider's double value is rounded to a whole number, e.g. 1234.6 → "1235", before
            // being sent.
            string value = ((int)Math.Round(slider.Value)).ToString();
            if (slider == Control_Slider_Pan)
            {
                controlCameraParam.Pan = value;
            }
            else if (slider == Control_Slider_Tilt)
            {
                controlCameraParam.Tilt = value;
            }
            else
            {
                controlCameraParam.Zoom = value;
            }
            ControlCamera(false, controlCameraParam);
        }

        private void Control_Slider_PTZ_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Sent on release rather than while dragging, so one drag gives one command.
            ControlCameraBySlider((System.Windows.Controls.Slider)sender);
        }

        private void Control_Slider_PTZ_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only keys that move a slider send a command, once on key-up, so a held arrow key
            // sends only the final position.
            switch (e.Key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                case Key.PageUp:
                case Key.PageDown:
                case Key.Home:
                case Key.End:
                    ControlCameraBySlider((System.Windows.Controls.Slider)sender);
                    break;
            }
        }

        /// <summary>
        /// The wheel over the video zooms, one step a notch (forward = tele); elsewhere it is left
        /// to the control under the mouse.
        /// </summary>
        public void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Point position = e.GetPosition(Control_Rectangle_ViewerBase);
            // Nothing happens when zoom is unusable or the pointer lies outside the video
            // rectangle; the event is then not handled and scrolls the control under the mouse.
            if (!Control_Slider_Zoom.IsEnabled
                || Control_Slider_Zoom.Visibility != Visibility.Visible
                || position.X < 0 || position.Y < 0
                || position.X >= Control_Rectangle_ViewerBase.Width || position.Y >= Control_Rectangle_ViewerBase.Height)
            {
                return;
            }
            // Forward (positive Delta) lowers the zoom value by one SmallChange: ZoomSts 4000 with
            // a step of 200 gives 3800, clamped to the slider range. The step starts from the last
            // reported ZoomSts, not the thumb, and a ZoomSts still at int.MinValue clamps to the
            // minimum.
            int step = (e.Delta > 0) ? -1 : 1;
            Control_Slider_Zoom.Value = Math.Min(Math.Max(ZoomSts + step * Control_Slider_Zoom.SmallChange,
                Control_Slider_Zoom.Minimum), Control_Slider_Zoom.Maximum);
            ControlCameraBySlider(Control_Slider_Zoom);
            // Marks the wheel as used so it does not also scroll an enclosing control.
            e.Handled = true;
        }

        private void Control_Button_ScreenResize_Click(object sender, RoutedEventArgs e)
        {
            if (ChangeVideoSizeEventHandler != null)
            {
                // Enabled again by ChangeSessionCompleted.
                Control_Button_ScreenResize.IsEnabled = false;
                ChangeVideoSizeEventHandler(this, EventArgs.Empty);
            }
        }

        private void Control_ToggleButton_ScreenLock_Click(object sender, RoutedEventArgs e)
        {
            if (ScreenLockEventHandler != null)
            {
                // The page receives both the new lock state and whether this control holds the
                // right.
                ScreenLockEventHandler(this, new ScreenLockEventArgs(Control_ToggleButton_ScreenLock.IsChecked == true, isControl));
            }
        }
        #endregion

        #region 別画面ウィンドウ
        /// <summary>
        /// From the button, its state opens or closes the event window; called directly (the page
        /// passes itself), the window toggles.
        /// </summary>
        public void Control_ToggleButton_Event_Checked(object sender, RoutedEventArgs e)
        {
            // From the button, its state decides; from anywhere else, the window's current state
            // is inverted.
            bool isOpen = (sender == Control_ToggleButton_Event) ? Control_ToggleButton_Event.IsChecked == true : !eventWindow.IsOpen;
            ShowFloatingWindow(eventWindow, Control_ToggleButton_Event, isOpen);
        }

        /// <summary>
        /// The camera setting window, as Control_ToggleButton_Event_Checked.
        /// </summary>
        public void Control_ToggleButton_AdminCtrl_Checked(object sender, RoutedEventArgs e)
        {
            bool isOpen = (sender == Control_ToggleButton_AdminCtrl) ? Control_ToggleButton_AdminCtrl.IsChecked == true : !adminControlWindow.IsOpen;
            ShowFloatingWindow(adminControlWindow, Control_ToggleButton_AdminCtrl, isOpen);
        }

        /// <summary>
        /// Called on every (re)start of the communication: the next camera information is the
        /// first of the new connection again.
        /// </summary>
        public void SetAdminControlFirstStatus(bool isOpen)
        {
            isFirstCameraInformation = true;
            // Opens or closes the setting window to match the given state and sets its button to
            // match.
            ShowFloatingWindow(adminControlWindow, Control_ToggleButton_AdminCtrl, isOpen);
        }

        public void SetEventControlFirstStatus(bool isOpen)
        {
            ShowFloatingWindow(eventWindow, Control_ToggleButton_Event, isOpen);
        }

        private static void ShowFloatingWindow(FloatingWindow window, System.Windows.Controls.Primitives.ToggleButton button, bool isOpen)
        {
            // The window is opened or closed only on a change, so repeated calls with the same
            // state do nothing to it, while the button is always set to match.
            if (isOpen && !window.IsOpen)
            {
                window.Open();
            }
            else if (!isOpen && window.IsOpen)
            {
                window.Close();
            }
            button.IsChecked = isOpen;
        }

        /// <summary>
        /// The height the camera setting window may take: the page's.
        /// </summary>
        public int GetAdminControlMaxHeight()
        {
            // Without a page the height is 0.
            return (ParentPage == null) ? 0 : (int)ParentPage.ActualHeight;
        }
        #endregion
    }
}
