/*
 * Runs a panorama capture over the camera's HTTP interface and stitches the frames into one image
 * buffer. CameraInformationCompleted fills the hard PTZ limits and a snapshot of the camera
 * settings. StartPanoramaTake builds a block schedule and claims control.
 * ClaimControlRightCompleted, ChangeCameraSettings and ControlCameraCompleted then form a callback
 * loop that first sets white balance, exposure and focus to auto, then locks them, at the current
 * position and/or the range centre. TakeOnePicture moves to each block and starts a wait, then a
 * frame request. OnTakePicture merges each returned frame and requests the next block.
 * FinishPanoramaTake restores the snapshot and yields control.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.ComponentModel; 
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.Panorama
{
    public class PanoramaTake
    {
        /// <summary>
        /// Milliseconds to wait after moving to block 0, or to a block being retaken, before
        /// requesting a frame; later blocks use a fixed 2500 ms instead.
        /// </summary>
        private const int PANORAMA_WAIT_TIME = 6000;
        /// <summary>
        /// Settle time in ms before locking exposure when the saved exposure setting was "auto".
        /// </summary>
        private const int PANORAMA_WAIT_TIME_AE_AUTO = 4000;
        /// <summary>
        /// Settle time in ms before locking exposure when the saved exposure setting was anything
        /// other than "auto".
        /// </summary>
        private const int PANORAMA_WAIT_TIME_AE_MANUAL = 10000;
        private const int PANORAMA_WAIT_TIME_AF = 6000;
        private const int PANORAMA_WAIT_TIME_WB = 3000;
        /// <summary>
        /// Passed straight to WVPanoSchedule.CreateSchedule together with PANORAMA_WRATE when the
        /// block schedule is built.
        /// </summary>
        private const int PANORAMA_HRATE = 80;
        private const int PANORAMA_WRATE = 80;

        #region Panorama Parameter Define

        /// <summary>
        /// How each of white balance, exposure and focus is handled. Current adjusts and locks it
        /// without moving the camera. Center first moves to the midpoint of the pan and tilt limits
        /// at the Wide zoom limit. Unlock (alias NONE) leaves it untouched.
        /// </summary>
        public enum PanoramaTakeParameter
        {
            Unlock = 0,
            NONE = Unlock,
            Center = 1,
            Current = 2
        }

        public enum ExpConvMode
        {
            Normal = 0,
            TopBlack = 1,
            BottomBlack = 2,
            BothBlack = 3
        }

        /// <summary>
        /// Capture state kept in currentAction. Callers set taking or retaking; this class itself
        /// assigns only halt and none. TakeOnePicture and the timer handlers act only while it is
        /// taking or retaking.
        /// </summary>
        public enum PanoramaCurrentAction
        {
            taking,
            retaking,
            halt,
            finish,
            none
        }

        /// <summary>
        /// Steps of the lock sequence run by ChangeCameraSettings and ControlCameraCompleted:
        /// currentLock_Auto, currentLock_Manual, centerLock_Auto, centerLock_Manual, then none.
        /// control_Finish marks the restore issued by FinishPanoramaTake.
        /// </summary>
        private enum WVPanoramaActivity
        {
            currentLock_Auto,
            currentLock_Manual,
            centerLock_Auto,
            centerLock_Manual,
            control_Finish,
            none
        }

        public enum PanoramaTakeError
        {
            Noerror = 0
        }

        #endregion //Panorama Parameter Define

        #region --- member valiable ---

        //Event
        public delegate void TakePictureEventHandler(int blockid, byte[] panoramaImageData);
        /// <summary>
        /// Invoked with a 1-based block id and the raw frame bytes after each merge, with (1, null)
        /// when a capture is aborted or overruns the schedule, and with (-1, null) when a frame
        /// arrives out of sequence.
        /// </summary>
        private TakePictureEventHandler m_OnTakePictureForMain;
        public event TakePictureEventHandler OnTakePictureForMain
        {
            add { m_OnTakePictureForMain += value; }
            remove { m_OnTakePictureForMain -= value; }
        }

        public delegate void TakePictureErrorHandler();
        /// <summary>
        /// Raised when moving the camera, requesting a frame or claiming control fails, and when a
        /// capture is aborted while control is held.
        /// </summary>
        private TakePictureErrorHandler m_ErrorTakePicture;
        public event TakePictureErrorHandler ErrorTakePicture
        {
            add { m_ErrorTakePicture += value; }
            remove { m_ErrorTakePicture -= value; }
        }

        public delegate void PanoramaHasControlRightDelegate(bool haveCtrlRight);

        //Public
        /// <summary>
        /// whether the camera control right is held
        /// </summary>
        public bool HaveCameraCtrlRight { get; set; }

        //Private

        private PanoramaTakeParameter exposureMode;
        /// <summary>
        /// The setter also copies the value to the application object, so each assignment,
        /// including the ones in the constructor, updates the App-wide setting too.
        /// </summary>
        public PanoramaTakeParameter ExposureMode
        {
            get { return exposureMode; }
            set
            { 
                exposureMode = value;
                ((App)Application.Current).ExposureMode = value;
            }
        }
        private PanoramaTakeParameter whitebalanceMode;
        public PanoramaTakeParameter WhitebalanceMode
        {
            get { return whitebalanceMode; }
            set
            { 
                whitebalanceMode = value;
                ((App)Application.Current).WhitebalanceMode = value;
            }
        }
        private PanoramaTakeParameter focusMode;
        public PanoramaTakeParameter FocusMode
        {
            get { return focusMode; }
            set
            { 
                focusMode = value;
                ((App)Application.Current).FocusMode = value;
            }
        }

        /// <summary>
        /// retake Image use ID
        /// </summary>
        private int retakeID;

        /// <summary>
        /// use check mjpeg image is correct
        /// </summary>
        private int firstBlockID;

        /// <summary>
        /// count of images received in the current run
        /// </summary>
        private int checkTakecount;

        /// <summary>
        /// PTZ control wait timer
        /// </summary>
        private int ptzControlWaitTime;

        /// <summary>
        /// Pixel buffer of the stitched panorama, Twidth × Theight × bytes per pixel. It is
        /// allocated on the first frame after StartPanoramaTake clears it.
        /// </summary>
        private byte[] panoramaBitmapData;
        /// <summary>
        /// Wraps panoramaBitmapData as the merge target. A null value tells OnTakePicture to
        /// reallocate both from the next decoded frame.
        /// </summary>
        private WV32PIX panoramaBitmapWVPIX;
        /// <summary>
        /// get from control parameter
        /// </summary>
        private CameraSetting currentSettings;
        /// <summary>
        /// use rerurn old setting
        /// </summary>
        private CameraSetting prevPanoSet;

        /// <summary>
        /// Replaced by a new schedule on every StartPanoramaTake. Block ids passed to its lookups
        /// are 0-based.
        /// </summary>
        public WVPanoSchedule Schedule { get; set; }

        /// <summary>
        /// One-shot 100 ms delay used when control is already held and no lock step is pending, so
        /// the first block starts on the UI dispatcher.
        /// </summary>
        private DispatcherTimer TakePictureHaveCtrlRightTimer = new DispatcherTimer();
        /// <summary>
        /// Defers the lock command of a manual step until the camera has had time to settle.
        /// System.Timers.Timer auto-resets by default, so its handler stops it, and Elapsed runs on
        /// a thread-pool thread.
        /// </summary>
        private System.Timers.Timer changeSettingWaitTimer = new System.Timers.Timer();
        /// <summary>
        /// Delays the frame request by the interval set through MaxFramerate. Its Tag carries the
        /// block id when the sequence counters must be reset.
        /// </summary>
        private DispatcherTimer getVideoImageTimer = new DispatcherTimer();
        /// <summary>
        /// Waits for the camera to finish moving to a block before getVideoImageTimer is started.
        /// </summary>
        private System.Timers.Timer takeOnePictureWaitTimer = new System.Timers.Timer();

        /// <summary>
        /// Runs a single-block retake off the UI thread. RunWorkerAsync must be given the 0-based
        /// block id as a boxed int.
        /// </summary>
        public BackgroundWorker Retake_backgroundworker;

        /// <summary>
        /// Parameter names read in CameraInformationCompleted. The switch there reads values by
        /// fixed index 0 to 18, so the order of these entries, and of infoTypes, must not change.
        /// </summary>
        protected static string[] infoParameters = new string[]
	    {		
		    "c.1.pan.limit.min",
		    "c.1.pan.limit.max",
		    "c.1.tilt.limit.min",
		    "c.1.tilt.limit.max",
		    "c.1.zoom.limit.min",
		    "c.1.zoom.limit.max",            
		    "c.1.exp",   
            "c.1.me.shutter",
            "c.1.me.iris",
            "c.1.me.gain",
		    "c.1.wb",
            "c.1.wb.value",
		    "c.1.focus",
		    "c.1.focus.value",
            "c.1.shade",
            "c.1.pan",
            "c.1.tilt",
            "c.1.zoom",
            "w.1.size"
	    };

        /// <summary>
        /// One type per entry of infoParameters, in the same order. Every value is requested as a
        /// string and parsed afterwards.
        /// </summary>
        protected static Type[] infoTypes = new Type[]
	    {
		    typeof(string),                 //c.1.pan.limit.min	
		    typeof(string),                 //c.1.pan.limit.max	
		    typeof(string),                 //c.1.tilt.limit.min	
		    typeof(string),                 //c.1.tilt.limit.max	
		    typeof(string),                 //c.1.zoom.limit.min
		    typeof(string),                 //c.1.zoom.limit.max	            
            typeof(string),                 //c.1.exp
            typeof(string),                 //c.1.me.shutter	
            typeof(string),                 //c.1.me.iris
            typeof(string),                 //c.1.me.gain
		    typeof(string),                 //c.1.wb		
            typeof(string),                 //c.1.wb.value
		    typeof(string),                 //c.1.focus
		    typeof(string),                 //c.1.focus.value
            typeof(string),                 //c.1.shade
            typeof(string),                 //c.1.pan
            typeof(string),                 //c.1.tilt
            typeof(string),                 //c.1.zoom
            typeof(string)                  //w.1.size
	    };

        public double DpiX { get; set; }
        public double DpiY { get; set; }
        public BitmapPalette Palette { get; set; }
        public WVPanoPTZHLimit CurrentHardLimit { get; set; }
        public PixelFormat Format { get; set; }

        /// <summary>
        /// true while CurrentHardLimit holds the tilt limits in the reverse of the camera's order
        /// </summary>
        private bool tiltLimitSwapped;

        /// <summary>
        /// Sets the frame-request delay to 1/value seconds, so 25 gives 40 ms. A zero value is
        /// ignored and leaves the previous interval, which starts as TimeSpan.Zero.
        /// </summary>
        public double MaxFramerate
        {
            set
            {
                if (value != 0)
                {
                    getVideoImageTimer.Interval = TimeSpan.FromSeconds(1 / value);
                }
            }
        }

        /// <summary>
        /// Current step of the lock sequence. It is none once locking is finished, and
        /// control_Finish after FinishPanoramaTake.
        /// </summary>
        private WVPanoramaActivity currentActivity;
        /// <summary>
        /// get now photogf=taph state
        /// </summary>
        public PanoramaCurrentAction currentAction;

        /// <summary>
        /// Returns the internal buffer itself, so it reflects later merges and is replaced when the
        /// next capture allocates a new one.
        /// </summary>
        public byte[] PanoramaBitmapData
        {
            get
            {
                return this.panoramaBitmapData;
            }
        }
        #endregion //--- member valiable ---  
        #region --- sevent Handler ---
        /// <summary>
        /// Event camera control can get
        /// </summary>
        private PanoramaHasControlRightDelegate m_SetUIByCameraControlRightState;
        public event PanoramaHasControlRightDelegate SetUIByCameraControlRightState
        {
            add { m_SetUIByCameraControlRightState += value; }
            remove { m_SetUIByCameraControlRightState -= value; }
        }


        #endregion

        #region --- public method ---

        /// <summary>
        /// Default modes lock exposure at the centre and leave white balance and focus unlocked.
        /// The four timers are wired here and only started later.
        /// </summary>
        public PanoramaTake()
        {
            this.WhitebalanceMode = PanoramaTakeParameter.Unlock;
            this.FocusMode = PanoramaTakeParameter.Unlock;
            this.ExposureMode = PanoramaTakeParameter.Center;
            this.HaveCameraCtrlRight = false;
            this.DpiX = 0;
            this.DpiY = 0;
            this.Palette = null;
            this.CurrentHardLimit = new WVPanoPTZHLimit();
            currentActivity = WVPanoramaActivity.none;
            this.Schedule = new WVPanoSchedule();
            currentSettings = null;

            this.currentAction = PanoramaCurrentAction.none;

            this.Retake_backgroundworker = new BackgroundWorker();
            this.Retake_backgroundworker.DoWork += new DoWorkEventHandler(Retake_backgroundworker_DoWork);

            TakePictureHaveCtrlRightTimer.Interval = TimeSpan.FromMilliseconds(100);
            TakePictureHaveCtrlRightTimer.Tick += new EventHandler(TakePictureHaveCtrlRight);
            this.getVideoImageTimer.Interval = TimeSpan.Zero;
            this.getVideoImageTimer.Tick += new EventHandler(GetVideoImageTimer_Tick);
            takeOnePictureWaitTimer.Elapsed += new System.Timers.ElapsedEventHandler(TakeOnePictureWaitTimer_Tick);
            changeSettingWaitTimer.Elapsed += new System.Timers.ElapsedEventHandler(ChangeSettingWaitTimer_Tick);

        }
        /// <summary>
        /// single Image get 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Retake_backgroundworker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Stored so OnTakePicture numbers the retaken frame retakeID + 1 instead of deriving
            // the number from the frame counter.
            retakeID = (int)e.Argument;
            if (!TakeOnePicture(retakeID))
            {
                if (this.m_ErrorTakePicture != null)
                {
                    this.m_ErrorTakePicture();
                }
            }
        }

        /// <summary>
        /// Copies camera parameters into CurrentHardLimit and currentSettings. Values that come
        /// back null leave the earlier ones in place. Afterwards Down &lt;= Up holds in
        /// CurrentHardLimit.
        /// </summary>
        public void CameraInformationCompleted(Selnevel.Common.NetWork.WVHttp.CameraInformation cameraInfo)
        {
            try
            {
                if (currentSettings == null)
                {
                    currentSettings = new CameraSetting();
                }
                // Restore the camera's own tilt order before comparing, because the previous call
                // may have swapped Down and Up.
                if (tiltLimitSwapped)
                {
                    int swapBack = CurrentHardLimit.Down;
                    CurrentHardLimit.Down = CurrentHardLimit.Up;
                    CurrentHardLimit.Up = swapBack;
                    tiltLimitSwapped = false;
                }
                CameraInformation.CameraOperator[] operateds;
                object[] settings = cameraInfo.GetLastCameraInformationArray(infoParameters, infoTypes, out operateds);
                // The switch matches on the name but then reads settings by its fixed position,
                // which equals i only while infoParameters keeps its order.
                for (int i = 0; i < settings.Length; ++i)
                {
                    if (settings[i] != null)
                    {
                        switch (infoParameters[i])
                        {
                            case "c.1.pan.limit.min":
                                CurrentHardLimit.Left = int.Parse(settings[0].ToString());
                                break;
                            case "c.1.pan.limit.max":
                                CurrentHardLimit.Right = int.Parse(settings[1].ToString());
                                break;
                            case "c.1.tilt.limit.min":
                                // Zero means the tilt limit is not known yet. Once it is known, a
                                // different value from the camera is treated as an image flip: the
                                // warning is shown and the method returns before the swap at the
                                // end, so the limits stay in camera order.
                                if (CurrentHardLimit.Down == 0)
                                {
                                    CurrentHardLimit.Down = int.Parse(settings[2].ToString());
                                }
                                else
                                {
                                    int temp = int.Parse(settings[2].ToString());
                                    if (temp != CurrentHardLimit.Down)
                                    {
                                        ((App)Application.Current).ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Warning_ImageFlip);
                                        return;
                                    }
                                }
                                break;
                            case "c.1.tilt.limit.max":
                                if (CurrentHardLimit.Up == 0)
                                {
                                    CurrentHardLimit.Up = int.Parse(settings[3].ToString());
                                }
                                else
                                {
                                    int temp = int.Parse(settings[3].ToString());
                                    if (temp != CurrentHardLimit.Up)
                                    {
                                        ((App)Application.Current).ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Warning_ImageFlip);
                                        return;
                                    }
                                }
                                break;
                            case "c.1.zoom.limit.min":
                                // Tele is taken from the zoom minimum and Wide from the zoom
                                // maximum. Wide is the zoom used for the centre move.
                                CurrentHardLimit.Tele = int.Parse(settings[4].ToString());
                                break;
                            case "c.1.zoom.limit.max":
                                CurrentHardLimit.Wide = int.Parse(settings[5].ToString());
                                break;
                            case "c.1.exp":
                                this.currentSettings.exp = settings[6].ToString();
                                break;

                            case "c.1.me.shutter":
                                this.currentSettings.meShutter = settings[7].ToString();
                                break;

                            case "c.1.me.iris":
                                this.currentSettings.meIris = settings[8].ToString();
                                break;

                            case "c.1.me.gain":
                                this.currentSettings.meGain = settings[9].ToString();
                                break;

                            case "c.1.wb":
                                this.currentSettings.wb = settings[10].ToString();
                                break;
                            case "c.1.wb.value":
                                this.currentSettings.wbValue = settings[11].ToString();
                                break;

                            case "c.1.focus":
                                this.currentSettings.focus = settings[12].ToString();
                                break;

                            case "c.1.focus.value":
                                this.currentSettings.focusValue = settings[13].ToString();
                                break;
                            case "c.1.shade":
                                this.currentSettings.Shade = settings[14].ToString();
                                break;
                            case "c.1.pan":
                                this.currentSettings.Pan = settings[15].ToString();
                                break;
                            case "c.1.tilt":
                                this.currentSettings.Tilt = settings[16].ToString();
                                break;
                            case "c.1.zoom":
                                this.currentSettings.Zoom = settings[17].ToString();
                                break;

                            // The size string is split at 'x', so "1280x720" gives width 1280 and
                            // height 720. Without an 'x', Substring throws and the catch below
                            // reports it.
                            case "w.1.size":
                                ((App)Application.Current).ReceiveImageWidth = int.Parse(settings[18].ToString().Substring(0, settings[18].ToString().IndexOf('x')));
                                ((App)Application.Current).ReceiveImageHeight = int.Parse(settings[18].ToString().Substring(settings[18].ToString().IndexOf('x') + 1));
                                break;
                        }
                    }
                }

                // Normalise so Down is the lower tilt value, and record the swap so the next call
                // can undo it. For example, min 90 and max -30 become Down -30 and Up 90.
                if (CurrentHardLimit.Down > CurrentHardLimit.Up)
                {
                    int temp = CurrentHardLimit.Down;
                    CurrentHardLimit.Down = CurrentHardLimit.Up;
                    CurrentHardLimit.Up = temp;
                    tiltLimitSwapped = true;
                }
            }
            catch (Exception ee)
            {
                ((App)Application.Current).ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Error_Other, ee.Message);
            }
        }

        /// <summary>
        /// An empty response or one without "enabled" counts as a refusal. The capture is halted,
        /// the user is warned and ErrorTakePicture fires. Otherwise the lock sequence starts with
        /// the current-position step if any mode is Current, and with the centre step in every
        /// other case, including all modes Unlock.
        /// </summary>
        public void ClaimControlRightCompleted(string responseValue)
        {
            if (responseValue.Length == 0 || !responseValue.Contains("enabled"))
            {
                this.currentAction = PanoramaCurrentAction.halt;
                PanoramaMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, PanoramaMessageBox.MessageCode.Warning_CanNotGetCameraControlRight);
                this.m_ErrorTakePicture();
                return;
            }

            HaveCameraCtrlRight = true;
            if (WhitebalanceMode == PanoramaTakeParameter.Current || ExposureMode == PanoramaTakeParameter.Current || FocusMode == PanoramaTakeParameter.Current)
            {
                currentActivity = WVPanoramaActivity.currentLock_Auto;
            }
            else
            {
                currentActivity = WVPanoramaActivity.centerLock_Auto;
            }
            ChangeCameraSettings();

        }

        /// <summary>
        /// Clears the control flag and tells the UI that control is no longer held.
        /// </summary>
        public void YieldControlRightCompleted()
        {
            HaveCameraCtrlRight = false;
            m_SetUIByCameraControlRightState(false);
        }

        /// <summary>
        /// Sends the camera command for currentActivity. Its completion comes back through
        /// ControlCameraCompleted, which moves to the next step and calls this method again.
        /// </summary>
        private void ChangeCameraSettings()
        {
            WVHttpManager _WVHttpMan = ((App)Application.Current).WVHttpMan;
            ControlCameraParameter _ccp = new ControlCameraParameter();

            // Shade correction is set to fixState only when both the live setting and the saved
            // snapshot have some other shade mode. The comparison ignores case.
            if (currentSettings != null && !currentSettings.Shade.Equals(ControlCameraParameter.ShadeCorrectionMode.fixState.ToString(), StringComparison.OrdinalIgnoreCase) &&
               prevPanoSet != null && !string.IsNullOrEmpty(prevPanoSet.Shade) && !prevPanoSet.Shade.Equals(ControlCameraParameter.ShadeCorrectionMode.fixState.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                _ccp.Shade = ControlCameraParameter.ShadeCorrectionMode.fixState;
            }
            int delayTime = 0;
            switch (currentActivity)
            {
                // Auto step: switches every item in Current mode to auto, so the camera adjusts at
                // its present position before it is locked.
                case WVPanoramaActivity.currentLock_Auto:
                    if (WhitebalanceMode == PanoramaTakeParameter.Current)
                    {
                        _ccp.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.auto;
                    }
                    if (ExposureMode == PanoramaTakeParameter.Current)
                    {
                        _ccp.Exposure = ControlCameraParameter.ExposureMode.auto;
                    }
                    if (FocusMode == PanoramaTakeParameter.Current)
                    {
                        _ccp.Focus = ControlCameraParameter.FocusMode.auto;
                    }
                    _WVHttpMan.ControlCamera(_ccp);
                    break;
                // Manual step: locks the Current items after waiting for the slowest of them. For
                // example, white balance (3000) plus exposure with a non-auto saved setting
                // (10000) waits 10000 ms. Focus alone waits 6000 ms.
                case WVPanoramaActivity.currentLock_Manual:
                    delayTime = 0;
                    if (WhitebalanceMode == PanoramaTakeParameter.Current)
                    {
                        if (delayTime < PANORAMA_WAIT_TIME_WB)
                        {
                            delayTime = PANORAMA_WAIT_TIME_WB;
                        }
                        _ccp.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.fixWB;
                    }
                    if (ExposureMode == PanoramaTakeParameter.Current)
                    {
                        if (prevPanoSet.exp == "auto")
                        {
                            if (delayTime < PANORAMA_WAIT_TIME_AE_AUTO)
                            {
                                delayTime = PANORAMA_WAIT_TIME_AE_AUTO;
                            }
                        }
                        else
                        {
                            if (delayTime < PANORAMA_WAIT_TIME_AE_MANUAL)
                            {
                                delayTime = PANORAMA_WAIT_TIME_AE_MANUAL;
                            }
                        }
                        _ccp.Exposure = ControlCameraParameter.ExposureMode.fixExp;
                    }
                    if (FocusMode == PanoramaTakeParameter.Current)
                    {
                        if (delayTime < PANORAMA_WAIT_TIME_AF)
                        {
                            delayTime = PANORAMA_WAIT_TIME_AF;
                        }
                        _ccp.Focus = ControlCameraParameter.FocusMode.manual;
                    }
                    // Kept in a field because the command is sent later from
                    // ChangeSettingWaitTimer_Tick.
                    this.controlCameraParamForSettingTimer = _ccp;
                    this.changeSettingWaitTimer.Interval = delayTime;
                    changeSettingWaitTimer.Start();
                    break;
                // Centre auto step: moves to the midpoint of the limits at Wide zoom with Center
                // items set to auto. Integer division applies, so Left -170 and Right 170 give pan
                // 0, and Down -30 and Up 90 give tilt 30.
                case WVPanoramaActivity.centerLock_Auto:
                    if (WhitebalanceMode == PanoramaTakeParameter.Center)
                    {
                        _ccp.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.auto;
                    }
                    if (ExposureMode == PanoramaTakeParameter.Center)
                    {
                        _ccp.Exposure = ControlCameraParameter.ExposureMode.auto;
                    }
                    if (FocusMode == PanoramaTakeParameter.Center)
                    {
                        _ccp.Focus = ControlCameraParameter.FocusMode.auto;
                    }
                    _ccp.Pan = ((CurrentHardLimit.Left + CurrentHardLimit.Right) / 2).ToString();
                    _ccp.Tilt = ((CurrentHardLimit.Down + CurrentHardLimit.Up) / 2).ToString();
                    _ccp.Zoom = CurrentHardLimit.Wide.ToString();
                    _WVHttpMan.ControlCamera(_ccp);
                    break;
                // Centre manual step: same position as the auto step, but locks the Center items
                // after the longest of their settle times.
                case WVPanoramaActivity.centerLock_Manual:
                    delayTime = 0;
                    if (WhitebalanceMode == PanoramaTakeParameter.Center)
                    {
                        if (delayTime < PANORAMA_WAIT_TIME_WB)
                        {
                            delayTime = PANORAMA_WAIT_TIME_WB;
                        }
                        _ccp.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.fixWB;
                    }
                    if (ExposureMode == PanoramaTakeParameter.Center)
                    {
                        if (prevPanoSet.exp == "auto")
                        {
                            if (delayTime < PANORAMA_WAIT_TIME_AE_AUTO)
                            {
                                delayTime = PANORAMA_WAIT_TIME_AE_AUTO;
                            }
                        }
                        else
                        {
                            if (delayTime < PANORAMA_WAIT_TIME_AE_MANUAL)
                            {
                                delayTime = PANORAMA_WAIT_TIME_AE_MANUAL;
                            }
                        }
                        _ccp.Exposure = ControlCameraParameter.ExposureMode.fixExp;
                    }
                    if (FocusMode == PanoramaTakeParameter.Center)
                    {
                        if (delayTime < PANORAMA_WAIT_TIME_AF)
                        {
                            delayTime = PANORAMA_WAIT_TIME_AF;
                        }
                        _ccp.Focus = ControlCameraParameter.FocusMode.manual;
                    }
                    _ccp.Pan = ((CurrentHardLimit.Left + CurrentHardLimit.Right) / 2).ToString();
                    _ccp.Tilt = ((CurrentHardLimit.Down + CurrentHardLimit.Up) / 2).ToString();
                    _ccp.Zoom = CurrentHardLimit.Wide.ToString();
                    this.controlCameraParamForSettingTimer = _ccp;
                    // No Center item needs locking, so the move is sent at once instead of through
                    // the wait timer.
                    if (delayTime == 0)
                    {
                        _WVHttpMan.ControlCamera(_ccp);
                        break;
                    }
                    this.changeSettingWaitTimer.Interval = delayTime;
                    changeSettingWaitTimer.Start();
                    break;
                // Reached after the restore command from FinishPanoramaTake completes, because
                // ControlCameraCompleted has no case for control_Finish and falls through to this
                // method.
                case WVPanoramaActivity.control_Finish:
                    ((App)Application.Current).SetCamerSettingsToApp(null);
                    _WVHttpMan.YieldCameraControlRight();
                    break;
            }
        }
        private ControlCameraParameter controlCameraParamForSettingTimer;
        private void ChangeSettingWaitTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first because the timer auto-resets and would otherwise send the command
            // again every interval.
            this.changeSettingWaitTimer.Stop();
            WVHttpManager _WVHttpMan = ((App)Application.Current).WVHttpMan;
            _WVHttpMan.ControlCamera(this.controlCameraParamForSettingTimer);
        }

        /// <summary>
        /// Moves the lock sequence forward after each camera command completes. Steps that end the
        /// sequence take block 0 directly. With none, the completion is ignored; that covers block
        /// moves made by TakeOnePicture. Every other step calls ChangeCameraSettings to send the
        /// next command.
        /// </summary>
        public void ControlCameraCompleted(ControlCameraParameter cameraParam)
        {
            switch (currentActivity)
            {
                case WVPanoramaActivity.currentLock_Auto:
                    currentActivity = WVPanoramaActivity.currentLock_Manual;
                    break;
                case WVPanoramaActivity.currentLock_Manual:
                    // With no Center item, the centre steps are skipped and capture starts at the
                    // current position.
                    if (WhitebalanceMode != PanoramaTakeParameter.Center &&
                    ExposureMode != PanoramaTakeParameter.Center &&
                    FocusMode != PanoramaTakeParameter.Center)
                    {
                        currentActivity = WVPanoramaActivity.none;
                        if (!TakeOnePicture(0))
                        {
                            if (this.m_ErrorTakePicture != null)
                            {
                                this.m_ErrorTakePicture();
                            }
                        }
                        return;
                    }
                    currentActivity = WVPanoramaActivity.centerLock_Auto;
                    break;
                case WVPanoramaActivity.centerLock_Auto:
                    currentActivity = WVPanoramaActivity.centerLock_Manual;
                    break;
                case WVPanoramaActivity.centerLock_Manual:
                    currentActivity = WVPanoramaActivity.none;
                    if (!TakeOnePicture(0))
                    {
                        if (this.m_ErrorTakePicture != null)
                        {
                            this.m_ErrorTakePicture();
                        }
                    }
                    return;
                case WVPanoramaActivity.none:
                    currentActivity = WVPanoramaActivity.none;
                    return;
            }
            ChangeCameraSettings();
        }

        /// <summary>
        /// HTTP 401 or 407 clears the application's managers and reports a changed password. Any
        /// other failure is handled as a refused claim, which halts the capture and raises
        /// ErrorTakePicture.
        /// </summary>
        public void ControlRightExcept(Exception exception)
        {
            System.Net.WebException webException = exception as System.Net.WebException;
            if (webException != null)
            {
                System.Net.HttpWebResponse httpResponse = webException.Response as System.Net.HttpWebResponse;
                if (httpResponse != null)
                {
                    if (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized ||
                        httpResponse.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        ((App)Application.Current).AdminSetMan = null;
                        ((App)Application.Current).WVHttpMan = null;
                        ((App)Application.Current).ShowMessageAndDisabled(PanoramaMessageBox.MessageCode.Warning_PasswordChanged);
                        return;
                    }
                }
            }
            ClaimControlRightCompleted(String.Empty);
        }

        /// <summary>
        /// start Panorama photograph 
        /// </summary>
        public bool StartPanoramaTake(bool domemode)
        {
            // Returns false when no camera information has been received, when the schedule cannot
            // be built or is empty, or when the control claim cannot be sent. True means only that
            // the sequence has started.
            WVHttpManager _WVHttpMan = ((App)Application.Current).WVHttpMan;

            if (this.currentSettings == null)
            {
                return (false);
            }

            // The restore snapshot is taken only when none exists, so repeated starts before
            // FinishPanoramaTake keep the settings from before the first one.
            if (this.prevPanoSet == null)
            {
                this.prevPanoSet = (CameraSetting)this.currentSettings.Clone();
                ((App)Application.Current).SetCamerSettingsToApp(currentSettings);
            }
            this.panoramaBitmapWVPIX = null;
            this.panoramaBitmapData = null;
            this.Schedule = new WVPanoSchedule();
            // For wide frames, only a 4:3 centre slice is used, so a 1920×1080 frame gives a take
            // width of 1080 × 4 / 3 = 1440.
            if (((App)Application.Current).IsWideImageReceived)
            {
                Schedule.TakeImageWidth = ((App)Application.Current).ReceiveImageHeight * 4 / 3;
            }
            else
            {
                Schedule.TakeImageWidth = ((App)Application.Current).ReceiveImageWidth;
            }
            ptzControlWaitTime = PANORAMA_WAIT_TIME;
            if (!this.Schedule.CreateSchedule(this.CurrentHardLimit, PANORAMA_HRATE, PANORAMA_WRATE, true, domemode))
            {
                return false;
            }
            int imageCnt = Schedule.GetDataCnt();
            if (imageCnt <= 0)
            {
                return (false);
            }

            // With control already held, capture starts after a short delay if locking is done;
            // otherwise the pending lock step is resent. Without control, the claim's answer
            // arrives in ClaimControlRightCompleted.
            if (HaveCameraCtrlRight)
            {
                if (currentActivity == WVPanoramaActivity.none)
                {
                    TakePictureHaveCtrlRightTimer.Start();
                }
                else
                {
                    ChangeCameraSettings();
                }
            }
            else
            {
                bool ret = _WVHttpMan.ClaimCameraControlRight();
                if (!ret)
                {
                    PanoramaMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, PanoramaMessageBox.MessageCode.Warning_CanNotGetCameraControlRight);
                    return (false);
                }
            }
            return (true);
        }

        private void TakePictureHaveCtrlRight(object sender, EventArgs e)
        {
            // Stopped on its first tick so the 100 ms delay fires once.
            TakePictureHaveCtrlRightTimer.Stop();
            if (!TakeOnePicture(0))
            {
                if (this.m_ErrorTakePicture != null)
                {
                    this.m_ErrorTakePicture();
                }
            }
        }

        /// <summary>
        /// single Image get 
        /// </summary>
        /// <param name="blockID"></param>
        /// <returns></returns>
        public bool TakeOnePicture(int blockID)
        {
            if (this.currentAction == PanoramaCurrentAction.halt)
            {
                this.currentAction = PanoramaCurrentAction.none;
                return true;
            }

            if (this.currentAction == PanoramaCurrentAction.taking || this.currentAction == PanoramaCurrentAction.retaking)
            {
                WVHttpManager _WVHttpMan = ((App)Application.Current).WVHttpMan;
                ControlCameraParameter ccp = new ControlCameraParameter();
                ccp.Pan = this.Schedule.GetScheduleDataFromID(blockID).Pan.ToString();
                ccp.Tilt = this.Schedule.GetScheduleDataFromID(blockID).Tilt.ToString();
                ccp.Zoom = this.Schedule.GetScheduleDataFromID(blockID).Zoom.ToString();
                bool ret = _WVHttpMan.ControlCamera(true, ccp);
                if (!ret)
                {
                    return (false);
                }

                // Block 0 and retakes put their id in the Tag, so the frame counters are reset
                // before the request, and they wait the longer ptzControlWaitTime. Later blocks in
                // a normal run wait 2500 ms.
                if (blockID == 0 || this.currentAction == PanoramaCurrentAction.retaking)
                {
                    this.getVideoImageTimer.Tag = new Object[] { blockID };
                    takeOnePictureWaitTimer.Interval = ptzControlWaitTime;
                    takeOnePictureWaitTimer.Start();
                }
                else
                {
                    getVideoImageTimer.Tag = null;
                    takeOnePictureWaitTimer.Interval = 2500;
                    takeOnePictureWaitTimer.Start();

                }
            }
            return (true);
        }
        /// <summary>
        /// single Image get time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TakeOnePictureWaitTimer_Tick(object sender, EventArgs e)
        {
            // Stopped because the timer auto-resets. The state check drops the request if the
            // capture was halted or finished while waiting.
            takeOnePictureWaitTimer.Stop();
            if (this.currentAction == PanoramaCurrentAction.taking || this.currentAction == PanoramaCurrentAction.retaking)
            {
                this.getVideoImageTimer.Start();
            }
        }

        /// <summary>
        /// MJPEG get　cammand　
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetVideoImageTimer_Tick(object sender, EventArgs e)
        {
            // Stopped so only one frame is requested per start.
            this.getVideoImageTimer.Stop();
            WVHttpManager _WVHttpMan = ((App)Application.Current).WVHttpMan;
            VideoImageParameter videoImageParam = new VideoImageParameter();
            Object[] params_ = (Object[])getVideoImageTimer.Tag;
            if (params_ != null && params_.Length == 1)
            {
                int blockid = int.Parse(params_[0].ToString());
                // Resetting firstBlockID to -1 makes OnTakePicture renumber from the next frame it
                // receives, so that frame becomes id 1 or the retake id.
                if (blockid == 0 || this.currentAction == PanoramaCurrentAction.retaking)
                {
                    this.firstBlockID = -1;
                    this.checkTakecount = 0;
                    this.getVideoImageTimer.Tag = null;
                }
            }
            bool exeSuccess = _WVHttpMan.GetVideoImage(videoImageParam);
            if (!exeSuccess)
            {
                if (this.m_ErrorTakePicture != null)
                {
                    this.m_ErrorTakePicture();
                }
            }
        }

        /// <summary>
        /// off image get　timer　
        /// </summary>
        public void StopVideoImageTimer()
        {
            // Any pending wait is cancelled by sending OnTakePicture a null image, which takes its
            // abort path. If both kinds of wait are active, that path runs twice.
            if (this.changeSettingWaitTimer.Enabled)
            {
                OnTakePicture(0, null);
                changeSettingWaitTimer.Stop();
            }

            if (takeOnePictureWaitTimer.Enabled || getVideoImageTimer.IsEnabled)
            {
                OnTakePicture(0, null);
                if (takeOnePictureWaitTimer.Enabled)
                {
                    takeOnePictureWaitTimer.Stop();
                }
                if (getVideoImageTimer.IsEnabled)
                {
                    getVideoImageTimer.Stop();
                }
            }
        }

       
        /// <summary>
        /// image after get process
        /// </summary>
        /// <param name="takecount"></param>
        /// <param name="panoramaImageData"></param>
        public void OnTakePicture(int takecount, byte[] panoramaImageData)
        {

            // A null image or a halt aborts the capture. The error fires only while control is
            // held, and the main handler gets (1, null).
            if (panoramaImageData == null || this.currentAction == PanoramaCurrentAction.halt)
            {
                if (HaveCameraCtrlRight)
                { 
                    m_ErrorTakePicture();
                }
                this.currentAction = PanoramaCurrentAction.none;
                m_OnTakePictureForMain(1, null);
                return;
            }
            if (this.firstBlockID == -1)
            {
                this.firstBlockID = takecount - 1;
            }
            int id = this.currentAction == PanoramaCurrentAction.retaking ? this.retakeID + 1 : takecount - this.firstBlockID;
            this.checkTakecount++;

            if (this.currentAction != PanoramaCurrentAction.retaking && this.checkTakecount != id)
            {
                m_OnTakePictureForMain(-1, null);
                return;
            }
            // A frame beyond the schedule's last block is handled like an abort.
            if (id > Schedule.GetDataCnt())
            {
                if (HaveCameraCtrlRight)
                {
                    m_ErrorTakePicture();
                }
                this.currentAction = PanoramaCurrentAction.none;
                m_OnTakePictureForMain(1, null);
                return;
            }
            BitmapImage decoder = new BitmapImage();
            decoder.BeginInit();
            decoder.StreamSource = new MemoryStream(panoramaImageData);
            // Decode only the centred 4:3 slice of a wide frame. For example, width 1920 with take
            // width 1440 starts at x = (1920 − 1440) / 2 = 240.
            if (((App)Application.Current).IsWideImageReceived)
            {
                decoder.SourceRect = new Int32Rect((((App)Application.Current).ReceiveImageWidth - Schedule.TakeImageWidth) / 2, 0, Schedule.TakeImageWidth, ((App)Application.Current).ReceiveImageHeight);
            }
            decoder.EndInit();

            // The first frame sets the DPI, palette and pixel format, and sizes the panorama
            // buffer from the schedule dimensions and that frame's bytes per pixel.
            if (panoramaBitmapWVPIX == null)
            {
                this.DpiX = decoder.DpiX;
                this.DpiY = decoder.DpiY;
                this.Palette = decoder.Palette;
                this.Format = decoder.Format;
                this.panoramaBitmapData = new byte[this.Schedule.Twidth * this.Schedule.Theight * decoder.Format.BitsPerPixel / 8];

                if (panoramaBitmapWVPIX == null)
                {// WVPIX
                    panoramaBitmapWVPIX = new WV32PIX((uint)this.Schedule.Twidth, (uint)this.Schedule.Theight, panoramaBitmapData, decoder.Format.BitsPerPixel / 8);
                }
            }

            // Tightly packed copy of the decoded pixels. The stride is width × bytes per pixel,
            // for example 1440 × 4 = 5760 for a 32-bit frame.
            byte[] taked_image = new byte[decoder.PixelHeight * decoder.PixelWidth * decoder.Format.BitsPerPixel / 8];
            decoder.CopyPixels(taked_image, decoder.PixelWidth * decoder.Format.BitsPerPixel / 8, 0);

            WVPanoScheduleData s_data = this.Schedule.GetScheduleDataFromID(id - 1);
            // The block's pixels are kept on its schedule entry so a retake can rebuild the whole
            // panorama.
            s_data.WVPIXImage = new WV32PIX((uint)decoder.PixelWidth, (uint)decoder.PixelHeight, taked_image, decoder.Format.BitsPerPixel / 8);

            int index;
            // A retake clears the panorama and merges every block again in schedule order,
            // stopping at the first id with no entry. A normal take merges only the new block.
            if (this.currentAction == PanoramaCurrentAction.retaking)
            {
                Array.Clear(this.panoramaBitmapData, 0, this.panoramaBitmapData.Length);
                for (index = 0; (s_data = this.Schedule.GetScheduleDataFromID(index)) != null; index++)
                {
                    this.Schedule.OmniImg.MargeOmniImage(((s_data.Pan - s_data.Centerpan)), ((s_data.Tilt - s_data.Centertilt)), decoder.PixelWidth, decoder.PixelHeight, s_data.Pos, s_data.Margin, this.panoramaBitmapWVPIX, s_data.WVPIXImage);
                }
            }
            else
            {
                this.Schedule.OmniImg.MargeOmniImage(((s_data.Pan - s_data.Centerpan)), ((s_data.Tilt - s_data.Centertilt)), decoder.PixelWidth, decoder.PixelHeight, s_data.Pos, s_data.Margin, this.panoramaBitmapWVPIX, s_data.WVPIXImage);
            }

            m_OnTakePictureForMain(id, panoramaImageData);

            // ids are 1-based and blocks 0-based, so id 3 of 10 requests block index 3, the fourth
            // block. Retakes stop after their single block.
            if (id < Schedule.GetDataCnt() && this.currentAction == PanoramaCurrentAction.taking)
            {
                if (!TakeOnePicture(id))
                {
                    if (this.m_ErrorTakePicture != null)
                    {
                        this.m_ErrorTakePicture();
                    }
                }
            }
        }
        /// <summary>
        /// AUTO　setting　return 
        /// </summary>
        public bool FinishPanoramaTake()
        {
            WVHttpManager _WVHttpMan = ((App)Application.Current).WVHttpMan;
            if (this.prevPanoSet == null)
            {
                return (false);
            }
            ControlCameraParameter cameraParameter = ((App)Application.Current).SetControlCameraParameter(prevPanoSet);
            currentActivity = WVPanoramaActivity.control_Finish;
            this.prevPanoSet = null;
            this.panoramaBitmapWVPIX = null;
            _WVHttpMan.ControlCamera(cameraParameter);

            return (true);
        }

        /// <summary>
        /// Sets rect to the block's top-left corner and the block's width and height.
        /// </summary>
        public bool GetFrameData(int id,ref System.Drawing.Rectangle rect)
        {
            // id is the 0-based schedule index. An unknown index returns false and leaves rect
            // unchanged.
            WVPanoScheduleData scheduleData = Schedule.GetScheduleDataFromID(id);
            if (scheduleData == null)
            {
                return (false);
            }

            rect = new System.Drawing.Rectangle(scheduleData.Pos.Left, scheduleData.Pos.Top, scheduleData.Pos.Width(), scheduleData.Pos.Height());
            return (true);
        }

        #endregion //--- public method ---
    }
}
