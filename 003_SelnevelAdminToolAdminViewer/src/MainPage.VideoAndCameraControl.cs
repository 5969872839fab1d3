/*
 * Handles each received video frame and the camera commands and network errors around it.
 * SetImageData counts frames over one-second windows. UpdateImageFrameRate then moves the
 * display-rate list indices, driven by how often Hooks_DispatcherInactive was called in that
 * window. From those indices SetImageData decides whether to draw the main video and the viewer
 * PTZ preview. It builds frozen bitmaps on the calling thread and hands them to the UI through the
 * Dispatcher. DoControlCamera routes camera commands to WVHttpMan or into digital PTZ, and the
 * *Except handlers map failures to status messages, retries, reconnects or a disconnect.
 */
namespace Selnevel.AdminTool.AdminViewer {
    using System;
    using System.IO;
    using System.Net;
    using System.Security;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Selnevel.AdminTool.AdminViewer.Control;
    using Selnevel.AdminTool.AdminViewer.Network;
    using Selnevel.AdminTool.AdminViewer.Network.CardCtrl;
    using Selnevel.AdminTool.AdminViewer.Tool;
    using Selnevel.Common.Tools;
    using Selnevel.Common.NetWork.WVHttp;

    public partial class MainPage : Page {

        /// <summary>
        /// Takes one frame, either JPEG bytes or raw BGR24 pixels sized by imageSize, and updates
        /// snapshot, preview and main video. isCalcSleepTime only affects pacing on the raw path.
        /// </summary>
        private void SetImageData(byte[] imageBuf, Size imageSize, bool isJpegImage, bool isCalcSleepTime) {
            // A null or empty buffer returns before the frame counter moves, so it does not count
            // toward the measured receive rate.
            if( imageBuf == null ||  imageBuf.Length == 0)
                return;
            
            // A stopped stopwatch marks the first frame, which opens a new one-second window with
            // this frame counted as 1.
            if( !updateFramerateStopWatch.IsRunning )
            {
                updateFramerateStopWatch.Reset();
                updateFramerateStopWatch.Start();
                imageFrameCount = 1;
            }
            else
            {
                // Elapsed time is read once so that the rate below divides by the same value that
                // passed the one-second test.
                Double elapsedTime = updateFramerateStopWatch.ElapsedMilliseconds;
                // Once a second has passed, the rate is rounded to one decimal. For example, 30
                // frames over 1000 ms gives 30.0 and 29 frames over 1010 ms gives 28.7.
                if( updateFramerateStopWatch.ElapsedMilliseconds >= 1000 )
                {
                    // The list indices are adjusted before the new thresholds are computed, so the
                    // thresholds already use the new target rates.
                    UpdateImageFrameRate();
                    recvFrameRate = Math.Round( (Double)imageFrameCount*1000/elapsedTime, 1);
                    // The threshold is the number of received frames per drawn frame. For example,
                    // at 30 fps received and a list entry of 10, every third frame is drawn.
                    nextUpdateFrame = recvFrameRate / FRAMERATE_LIST[framerateListIndex];
                    nextUpdateFrameViewerPTZ = recvFrameRate / VIEWERPTZ_FRAMERATE_LIST[viewerPTZFramerateListIndex];

                    if (receivedVideoMode == ReceiveVideoType.H264Stream)
                    {
                        // The H.264 decode interval is the lower of the stream's own rate and the
                        // current display target, and the decode manager is told about it.
                        h264interval = (h264fps < FRAMERATE_LIST[framerateListIndex]) ? h264fps : FRAMERATE_LIST[framerateListIndex];
                        h264DecodeManager.SetDueTime(h264interval);
                    }
                
                    // The frame that closed the window opens the next one as count 1, so no frame
                    // is lost between windows.
                    updateFramerateStopWatch.Reset();
                    updateFramerateStopWatch.Start();
                    imageFrameCount = 1;
                }
                else
                    imageFrameCount++;
            }
            // While disconnected, frames still feed the rate measurement but nothing is drawn.
            if (isConnected == false) 
            {
                imageBuf =  null;
                return ;
            }
            


            // Only the first frame after the flag is set copies the selected receive size into the
            // video, viewer PTZ and display-size controls. Invoke blocks until the UI thread has
            // done this.
            if (isFirstImage)
            {
                isFirstImage = false;
                this.Dispatcher.Invoke(new Action<byte[]>((jpegBuffer)=>
                {
                    Size size = Control_UserControl_ReceiveImageSize.ReceiveImageSize;
                    if (receivedVideoMode != ReceiveVideoType.H264Stream)
                        Control_UserControl_ReceiveImageSize.SetReceiveJpegImageSize(size, false);
                    Control_UserControl_Video.ReceiveImageSize = size;
                    viewerPTZControl.ReceiveImageSize = size;
                    Control_UserControl_DisplayImageSize.ReceiveImageSize = size;
                }), new Object[] { imageBuf });
            }

            // Both views draw every frame unless their list index is above 0. Index 0 turns
            // skipping off.
            Boolean isUpdateFrameViewerPTZ = true, isUpdateFrame = true;


            if (viewerPTZFramerateListIndex > 0) {
                // When the count reaches the threshold, the frame is drawn and the threshold moves
                // on by one step. With a step of 3 frames are drawn at counts 3, 6, 9 and so on
                // until the window resets.
                if (nextUpdateFrameViewerPTZ <= imageFrameCount) {
                    nextUpdateFrameViewerPTZ += recvFrameRate / VIEWERPTZ_FRAMERATE_LIST[viewerPTZFramerateListIndex];
                }
                else {
                    isUpdateFrameViewerPTZ = false;
                }
            }
            
            if (framerateListIndex > 0)
            {
                if (nextUpdateFrame <= imageFrameCount) {
                    nextUpdateFrame += recvFrameRate / FRAMERATE_LIST[framerateListIndex];
                }
                else {
                    isUpdateFrame = false;
                }
            }

            // When neither view needs this frame, it is dropped before any decoding work.
            if (!isUpdateFrame && !isUpdateFrameViewerPTZ)
            {
                imageBuf = null;
                return;
            }            

           
            // The snapshot control receives every frame that at least one view will draw, before
            // any cropping.
            this.snapShotControl.ImageCompleted(imageBuf);

            Byte[] imageBytes = imageBuf;
            BitmapImage imageSource= null;
            BitmapSource bmpSource = null;
            try {
                // For JPEG the size comes from the encoded data itself, and for raw frames the
                // caller's imageSize is trusted.
                Size cameraImageSize = isJpegImage ? JpegInformation.GetJpegImageSize(imageBytes) : imageSize;
                // Anything that is not exactly 4:3 counts as 16:9 mode. For example, 640x480 gives
                // 480/3*4 = 640, so it is 4:3, while 1280x720 gives 960, which differs from 1280,
                // so it is 16:9.
                Boolean is169PictureMode = cameraImageSize.Width != cameraImageSize.Height / 3 * 4 ;
                Boolean isViewerPTZChecked = false ;
                // The toggle is a UI element, so its state is read through a blocking Invoke and
                // the local is set before the next line runs.
                this.Dispatcher.Invoke(new Action(() => {
                    isViewerPTZChecked = Control_ToggleButton_ViewerPTZ.IsChecked.Value; 
                }));
                if (isViewerPTZChecked) {
                    if (isUpdateFrameViewerPTZ) {
                        if (isJpegImage) {
                            // StreamSource and SourceRect only take effect between BeginInit and
                            // EndInit, so the crop below must be set before EndInit.
                            imageSource = new BitmapImage();
                            imageSource.BeginInit();
                            imageSource.StreamSource = new MemoryStream(imageBytes);
                        }
                        else
                        {
                            // The stride is taken as the buffer length divided by the height. A
                            // 640x480 BGR24 frame is 921600 bytes, which gives 1920 bytes per row.
                            bmpSource = BitmapSource.Create(
                                            (Int32)cameraImageSize.Width, 
                                            (Int32)cameraImageSize.Height, 
                                            96d, 
                                            96d, 
                                            PixelFormats.Bgr24,
                                            null,
                                            imageBytes, 
                                            (imageBytes.Length / (Int32)cameraImageSize.Height));
                        }
                        if (is169PictureMode) {
                            // A frame taller than the target aspect is cropped vertically around
                            // its centre. For example, 1280x1024 in 16:9 mode keeps height
                            // 1280/16*9 = 720 starting at row (1024-720)/2 = 152. Only JPEG frames
                            // get this crop.
                            if (cameraImageSize.Width / 16 * 9 < cameraImageSize.Height) {
                                Int32 height = ((Int32)cameraImageSize.Width / 16) * 9;
                                if (isJpegImage)
                                    imageSource.SourceRect = new Int32Rect(0, ((Int32)cameraImageSize.Height - height) / 2, (Int32)cameraImageSize.Width, height);
                            }
                        }
                        else {
                            if (cameraImageSize.Width / 4 * 3 < cameraImageSize.Height) {
                                Int32 height = ((Int32)cameraImageSize.Width / 4) * 3;
                                if (isJpegImage)
                                    imageSource.SourceRect = new Int32Rect(0, ((Int32)cameraImageSize.Height - height) / 2, (Int32)cameraImageSize.Width, height);
                            }
                        }

                        if (isJpegImage) {                
                            imageSource.EndInit();
                            // Freezing makes the bitmap usable from the UI thread even though it
                            // was built here. The preview is then set through a blocking Invoke.
                            imageSource.Freeze();
                            this.Dispatcher.Invoke(new Action(() => {
                                viewerPTZControl.Source = imageSource;
                            }));
                        }
                        else
                        {
                            bmpSource.Freeze();
                            this.Dispatcher.Invoke(new Action(() => {
                                viewerPTZControl.BmpSource = bmpSource;
                            }));
                        }
                    }
                }

                if (isUpdateFrame)
                {
                    // In every crop mode other than ViewerPTZ the main view shows the full frame,
                    // apart from the same centred aspect crop as the preview.
                    if (currentCameraInformation.CropMode != CurrentCameraInformation.CropModeList.ViewerPTZ)
                    {
                        if (isJpegImage)
                        {
                            imageSource = new BitmapImage();
                            imageSource.BeginInit();
                            imageSource.StreamSource = new MemoryStream(imageBytes);
                        }
                        else
                        {
                            bmpSource = BitmapSource.Create(
                                            (Int32)cameraImageSize.Width,
                                            (Int32)cameraImageSize.Height,
                                            96d, 
                                            96d, 
                                            PixelFormats.Bgr24,
                                            null,
                                            imageBytes, 
                                            (imageBytes.Length / (Int32)cameraImageSize.Height));
                        }
                        if (is169PictureMode) {
                            if (cameraImageSize.Width / 16 * 9 < cameraImageSize.Height) {
                                Int32 height = ((Int32)cameraImageSize.Width / 16) * 9;
                                if (isJpegImage)
                                    imageSource.SourceRect = new Int32Rect(0, ((Int32)cameraImageSize.Height - height) / 2, (Int32)cameraImageSize.Width, height);
                            }
                        }
                        else {
                            if (cameraImageSize.Width / 4 * 3 < cameraImageSize.Height) {
                                Int32 height = ((Int32)cameraImageSize.Width / 4) * 3;
                                if (isJpegImage)
                                    imageSource.SourceRect = new Int32Rect(0, ((Int32)cameraImageSize.Height - height) / 2, (Int32)cameraImageSize.Width, height);
                            }
                        }
                        // EndInit finishes decoding here. Freezing and hand-off happen in the
                        // shared block below.
                        if (isJpegImage) {
                            imageSource.EndInit();
                        }
                    }
                    else
                    {
                        // In ViewerPTZ crop mode the main view shows only the stored trim
                        // rectangle. Without a known image size the rectangle is used unscaled,
                        // with a scale of 1 and no margin.
                        Double trimImageRate = 1;     
                        Double topMargin = 0;
                        if (cameraImageSize != Size.Empty)
                        {
                            if (is169PictureMode) {
                                if (cameraImageSize.Width / 16 * 9 < cameraImageSize.Height) {
                                    topMargin = (Int32)(cameraImageSize.Height - (Int32)cameraImageSize.Width / 16 * 9) / 2;
                                }
                            }
                            else {
                                if (cameraImageSize.Width / 4 * 3 < cameraImageSize.Height) {
                                    topMargin = (Int32)(cameraImageSize.Height - (Int32)cameraImageSize.Width / 4 * 3) / 2;
                                }
                            }
                            // The trim rectangle is stored against an image MaxTrimImageWidth
                            // wide. An image twice that width doubles every coordinate, and
                            // topMargin adds the rows removed by the centred aspect crop.
                            trimImageRate = cameraImageSize.Width / ViewerPTZControl.MaxTrimImageWidth;
                        }

                        // トリミング位置を表すアスペクト比はカメラの画像に合わせてあるので、
                        // 表示画像と実際のカメラのアスペクト比が違う場合は為トリミング位置を補正する。
                        Rect tmpRect = currentCameraInformation.ViewerPTZTrimRect;
                        // Each edge is rounded to a whole pixel because the crop rectangles below
                        // need integer coordinates.
                        Rect trimmingRect = new Rect(
                            (Int32)Math.Round((Double)tmpRect.X * trimImageRate),
                            (Int32)Math.Round((Double)currentCameraInformation.ViewerPTZTrimRect.Y * trimImageRate + topMargin),
                            (Int32)Math.Round((Double)currentCameraInformation.ViewerPTZTrimRect.Width * trimImageRate),
                            (Double)(Int32)Math.Round((Double)currentCameraInformation.ViewerPTZTrimRect.Height * trimImageRate));

                        if (trimmingRect.Right > cameraImageSize.Width) {
                            // 右にはみ出していた場合、右合わせに補正する。
                            // ただし、枠の幅が元の画像サイズより大きい場合は全体に合わせる。
                            if (trimmingRect.Width <= cameraImageSize.Width) {
                                // For example, a 1280-wide image with X = 1000 and Width = 400
                                // moves to X = 880, so the rectangle ends at the right edge.
                                trimmingRect.X = cameraImageSize.Width - trimmingRect.Width;
                            }
                            else {
                                trimmingRect.X = 0;
                                trimmingRect.Width = cameraImageSize.Width;
                            }
                        }
                        // 下にはみ出していた場合、下合わせに補正する。
                        // ただし、枠の高さが元の画像サイズより大きい場合は全体に合わせる。
                        if (trimmingRect.Bottom > cameraImageSize.Height) {
                            if (trimmingRect.Height <= cameraImageSize.Height) {
                                trimmingRect.Y = cameraImageSize.Height - trimmingRect.Height;
                            }
                            else {
                                trimmingRect.Y = 0;
                                trimmingRect.Height = cameraImageSize.Height;
                            }
                        }

                        // JPEG の場合
                        if (isJpegImage) {
                            imageSource = new BitmapImage();
                            imageSource.BeginInit();
                            imageSource.StreamSource = new MemoryStream(imageBytes);
                            // The clamped rectangle is applied as the decode source rectangle, so
                            // only that region is decoded.
                            imageSource.SourceRect = new Int32Rect((Int32)trimmingRect.X, (Int32)trimmingRect.Y, (Int32)trimmingRect.Width, (Int32)trimmingRect.Height);
                            imageSource.EndInit();

                        }
                        // H264 の場合
                        else {
                            
                            bmpSource = BitmapSource.Create(
                                                    (Int32)cameraImageSize.Width,
                                                    (Int32)cameraImageSize.Height,
                                                    96d, 
                                                    96d, 
                                                    PixelFormats.Bgr24,
                                                    null,
                                                    imageBytes, 
                                                    (imageBytes.Length / (Int32)cameraImageSize.Height));
                            // Raw frames are built at full size first and then wrapped in a
                            // CroppedBitmap of the clamped rectangle.
                            bmpSource = new CroppedBitmap(bmpSource, new Int32Rect((Int32)trimmingRect.X, (Int32)trimmingRect.Y, (Int32)trimmingRect.Width, (Int32)trimmingRect.Height));

                        }
    	            }
                    // The main view is updated with BeginInvoke, so this thread does not wait for
                    // the UI. frameCount is only incremented on the UI thread.
                    if (isJpegImage) {
                        imageSource.Freeze();
                        this.Dispatcher.BeginInvoke(new Action<BitmapImage>((tmpImageSource) => {
                            Control_UserControl_Video.Source = tmpImageSource;
                            frameCount++;
                        }), new Object[] { imageSource });
                    }
                    else
                    {
                        bmpSource.Freeze();
                        // Raw frames are paced against the time the previous frame was handed
                        // over. The first frame starts the clock, so it sees about 0 ms elapsed.
                        if (prevTime == DateTime.MinValue)
                            prevTime = DateTime.Now;

                        TimeSpan ts = DateTime.Now - prevTime;
                        
                        double interval = 33;
                        if( h264interval > 0 )
                            interval = 1000/h264interval;

                        // The sleep covers whatever is left of the interval and is never negative.
                        // For example, with a 33 ms interval and 20 ms elapsed it sleeps 13 ms,
                        // and when isCalcSleepTime is false it always sleeps 1 ms.
                        double sleepTime = (interval - ts.TotalMilliseconds) > 0 ? interval - ts.TotalMilliseconds : 0; 
                        System.Threading.Thread.Sleep( (isCalcSleepTime == true ) ? (int)sleepTime : 1 );
                        
                        // The timestamp is taken after the sleep, so the next frame's wait is
                        // measured from this frame's hand-over.
                        prevTime = DateTime.Now;

                        this.Dispatcher.BeginInvoke(new Action<BitmapSource>((tmpBmpSource) => {
                            
                            Control_UserControl_Video.BmpSource = tmpBmpSource;
                            frameCount++;
                        }), new Object[] { bmpSource });

                    }
        	        // With a frame-based GC interval, a full collection runs on the UI thread
        	        // after every gcIntervalFrame drawn main-view frames.
        	        if (gcIntervalFrame > 0) {
                        // The counter wraps with modulo, so with an interval of 50 it goes 1 to
                        // 49, then 0, which triggers a collection and starts again.
                        if ((frameCountForGC = ++frameCountForGC % gcIntervalFrame) == 0) {
                            this.Dispatcher.Invoke(new Action(() => {
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                                GC.Collect();
                            }));
            	        }
                    }
                }
            }
            catch {
            }
            imageBytes = null;

            // Without a frame interval, collection is time-based. The first call with a positive
            // gcIntervalTime only starts the stopwatch, and later calls collect once more than
            // gcIntervalTime seconds have passed, then restart it.
            if (gcIntervalFrame <= 0) {
                if (gcIntervalTime > 0 && runGCStopWatch.IsRunning == false) {
                    runGCStopWatch.Start();
                }
                else if (runGCStopWatch.Elapsed.TotalSeconds > gcIntervalTime) {
                    this.Dispatcher.Invoke(new Action(() => {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }));
                    runGCStopWatch.Reset();
                    runGCStopWatch.Start();
                }
            }

            // The GC steps above still run when decoding fails, because every exception in the
            // drawing block is caught and the frame is simply not shown.
            imageBuf = null;
        }

        /// <summary>
        /// Called once per one-second window. It moves both display-rate indices one step, up when
        /// Hooks_DispatcherInactive was not called during the window and down toward 0 when it was,
        /// and each index stays within its list.
        /// </summary>
        private void UpdateImageFrameRate()
        {
            // A count of zero means no call reached Hooks_DispatcherInactive in the past second,
            // so the next list entry is used for both views.
            if (dispatcherInactiveCount == 0)
            {
                if (viewerPTZFramerateListIndex < VIEWERPTZ_FRAMERATE_LIST.Count - 1)
                    viewerPTZFramerateListIndex++;

                if (framerateListIndex < FRAMERATE_LIST.Count - 1)
                    framerateListIndex++;   
            }
            else
            {
                if (framerateListIndex > 0)
                    framerateListIndex--;
                if (viewerPTZFramerateListIndex > 0)
                    viewerPTZFramerateListIndex--;
            }

            // The counter is cleared so the next window is judged only on its own calls.
            dispatcherInactiveCount = 0;
        }


        /// <summary>
        /// Each call raises the count that UpdateImageFrameRate reads and clears once per window.
        /// </summary>
        private void Hooks_DispatcherInactive(Object sender, EventArgs e)
        {
            dispatcherInactiveCount++;
        }        

        #region DoControlCamera

        /// <summary>
        /// Sends a camera command and returns whether it was issued. Without the control right it
        /// only shows a warning and returns false.
        /// </summary>
        private bool DoControlCamera(Boolean isSync, Object param) {
            if (currentCameraInformation.IsControlRight) {
                // On a non-PTZ camera, a pan, tilt or zoom value outside digital PTZ mode is not
                // sent. Instead the parameter is stored and the DigitalPTZ toggle is checked.
                if (isPTZCamera == false && param is ControlCameraParameter
                    && ((((ControlCameraParameter)param).Pan != null && ((ControlCameraParameter)param).Pan != "")
                        || (((ControlCameraParameter)param).Tilt != null && ((ControlCameraParameter)param).Tilt != "")
                        || (((ControlCameraParameter)param).Zoom != null && ((ControlCameraParameter)param).Zoom != ""))
                    && currentCameraInformation.CropMode != CurrentCameraInformation.CropModeList.DigitalPTZ)
                {
                    // The result reports whether the connection object exists, not whether any
                    // camera command succeeded.
                    if (((App)Application.Current) != null && ((App)Application.Current).WVHttpMan != null) {
                        this.Dispatcher.Invoke(new Action(() => {
                            isEnabledForViewerPTZAndDigitalPTZ = false; 
                            // The parameter is stored before the toggle is set, so it is already
                            // in place when setting IsChecked raises the toggle's handlers.
                            dptzControlParameter = (ControlCameraParameter)param;
                            Control_ToggleButton_DigitalPTZ.IsChecked = true;
                        }));
                        return true;
                    } else {
                        return false;
                    }
                }
                else if (((App)Application.Current) != null && ((App)Application.Current).WVHttpMan != null) {
                    if (param is ControlCameraParameter) {
                        // A one-shot autofocus request is reported to the focus control before the
                        // command is sent.
                        if (((ControlCameraParameter)param).Focus == ControlCameraParameter.FocusMode.OneShotAF) {
                            dayNightFocusControl.ExecutedOneShotAF();
                        }

                        // In digital PTZ mode the caller's parameter is changed to target the
                        // digital PTZ stream number.
                        if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ) {
                            ((ControlCameraParameter)param).WNumber = DigitaiPTZStreamParameter.DptzStreamNum;
                        }
                        return ((App)Application.Current).WVHttpMan.ControlCamera(isSync, (ControlCameraParameter)param);
                    }
                    else if (param is OperateDayNightCameraControlParameter) {
                        // Day/night parameters are sent through the same camera-control call after
                        // a cast.
                        return ((App)Application.Current).WVHttpMan.ControlCamera(isSync, (ControlCameraParameter)(OperateDayNightCameraControlParameter)param);
                    }
                    else if (param is Selnevel.AdminTool.AdminViewer.Network.WVHttp.RecordVideoSDCardParameter) { 
                        // SD card recording goes through its own request. Any other parameter type
                        // falls through to return false.
                        return ((App)Application.Current).WVHttpMan.RecordVideoSDCard(isSync, (Selnevel.AdminTool.AdminViewer.Network.WVHttp.RecordVideoSDCardParameter)param);
                    }
                }
            }
            else {
                this.Dispatcher.Invoke(new Action(() => {
                    Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Warning_PleaseGetControlRight);
                }));
            }
            // Reached when there is no connection, the parameter type is not handled, or the
            // control right is missing.
            return false;
	    }

        /// <summary>
        /// Adds one check for the PTZ controls before DoControlCamera.
        /// </summary>
        private bool DoControlCameraForPTZControl(Boolean isSync, Object param) {
            // A fixed camera with no crop mode cannot take PTZ input, so the user is asked to
            // start digital or viewer PTZ and nothing is sent.
            if (isPTZCamera == false && currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.None) {
                this.Dispatcher.Invoke(new Action(() => {
                    Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Warning_PleaseStartDigitalPTZOrViewerPTZ);
                }));
                return false;
            }
            return DoControlCamera(isSync, param);
        }

        #endregion DoControlCamera


        /// <summary>
        /// カメラ操作権を要求し、返り値で成否を返します。
        /// </summary>
	    private Boolean DoClaimCameraControlRight() {
            // Without a connection object, claiming fails with false.
            if (((App)Application.Current) != null && ((App)Application.Current).WVHttpMan != null) {
                if (isPTZCamera) {
                    return ((App)Application.Current).WVHttpMan.ClaimCameraControlRight();
                }
                else {
                    // Fixed cameras use a separate claim request.
                    return ((App)Application.Current).WVHttpMan.ClaimCameraControlRightForFixCamera();
                }
            }
            return false;
	    }

        /// <summary>
        /// カメラ操作権を解放し、返り値で成否を返します。
        /// </summary>
        private Boolean DoYieldCameraControlRight() {
            if (((App)Application.Current) != null && ((App)Application.Current).WVHttpMan != null) {
                // The joystick loses its control-right flag before the release request is sent,
                // whatever the request returns.
                joystickManager.IsControlRight = false;
                return ((App)Application.Current).WVHttpMan.YieldCameraControlRight();
            }
            return false;
	    }

        /// <summary>
        /// Picks one status message for a finished SD card operation. A null result shows nothing.
        /// </summary>
        private void ControlSDCardCompleted(Selnevel.AdminTool.AdminViewer.Network.CardCtrl.SDCardInformation sdCardInformation)
        {
            if (sdCardInformation != null)
            {
                // This aborted-recording message is kept unless the card is mounted and one of the
                // checks below matches.
                StatusMessageControl.StatusMessageCode statusMessage = StatusMessageControl.StatusMessageCode.Information_AbortedRecordSDCard;
                if (sdCardInformation.Status == SDCardInformation.StatusList.Mount)
                {
                    // The checks run in order and only the first match is used. Free space of 20 *
                    // 1024 or less, in the units Capacity and Used share, is reported before
                    // anything else.
                    if (sdCardInformation.Capacity - sdCardInformation.Used <= 20 * 1024)
                    {
                        statusMessage = StatusMessageControl.StatusMessageCode.Warning_InsufficientCapacitySDCard;
                    }
                    else if(sdCardInformation.UsingStates != null &&
                            sdCardInformation.UsingStates.Length == 
                            Enum.GetNames(typeof(SDCardInformation.DirectoryList)).Length
                            && sdCardInformation.UsingStates[(int)SDCardInformation.DirectoryList.Man] == 
                            SDCardInformation.UsingStateList.PreservationImpossible)
                    {
                        // The per-directory arrays are indexed only when their length matches the
                        // DirectoryList count, so a short array skips the check instead of
                        // failing.
                        statusMessage = StatusMessageControl.StatusMessageCode.Warning_NotArroedRecordSDCard;
                    }
                    else if (sdCardInformation.OperatingState == SDCardInformation.OperatingStateList.ReconstructImageManagementInfo)
                    {
                        // A card that is rebuilding its image management information is reported
                        // next.
                        statusMessage = StatusMessageControl.StatusMessageCode.Warning_DuringRecreateImageInfo;
                    }
                    else if (sdCardInformation.ImageManagementInfoStates != null &&
                            sdCardInformation.ImageManagementInfoStates.Length ==
                            Enum.GetNames(typeof(SDCardInformation.DirectoryList)).Length
                            && sdCardInformation.ImageManagementInfoStates[(int)SDCardInformation.DirectoryList.Man] ==
                            SDCardInformation.ImageManagementInfoStateList.Abnormal)
                    {
                        // Abnormal image management information for the Man directory is the last
                        // check.
                        statusMessage = StatusMessageControl.StatusMessageCode.Warning_RequiredRecreateImageInfo;
                    }
                }
                // The message is set through a blocking Invoke on the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Control_UserControl_StatusMessage.SetStatusMessage(statusMessage);
                }));
            }
        }

        /// <summary>
        /// Handles a camera-information failure only while a connection object exists but has no
        /// session ID, so errors after a session is set up are ignored here.
        /// </summary>
        private void CameraInformationExceptForOpenCamera(Exception exception)
        {
            if (((App)Application.Current) != null && ((App)Application.Current).WVHttpMan != null && string.IsNullOrEmpty(((App)Application.Current).WVHttpMan.SessionID))
            {
                // The default message is that no connection could be made. HTTP 401 and 407
                // responses switch it to the authentication message.
                AdminViewerMessageBox.MessageCode messageCode = AdminViewerMessageBox.MessageCode.Warning_CouldNotConnect;
                WebException webException = exception as WebException;
                if (webException != null) {
                    HttpWebResponse response = webException.Response as HttpWebResponse;
                    if (response != null) {
                        switch (response.StatusCode) {
                            case HttpStatusCode.Unauthorized:
                            case HttpStatusCode.ProxyAuthenticationRequired:
                                messageCode = AdminViewerMessageBox.MessageCode.Warning_AdminCameraAuthentication;
                                break;
                        }
                    }
                }

                ((App)Application.Current).WVHttpMan = null;
                if (((App)Application.Current).MsgBoxEx != null)
                {
                    this.Dispatcher.Invoke(new Action(() => {
                        AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, messageCode);
                    }));
                }

                // The connection object is cleared and any message box is shown and closed before
                // reconnecting. The second argument tells Reconnect whether authentication failed.
                Reconnect(true, messageCode == AdminViewerMessageBox.MessageCode.Warning_AdminCameraAuthentication);
            }
        }

        /// <summary>
        /// Handles a failed open while the connection object has no session ID. It clears that
        /// object, shows the mapped status, and then either disconnects or reconnects.
        /// </summary>
        private void OpenCameraServerExcept(Exception exception)
        {
            if (((App)Application.Current) != null && ((App)Application.Current).WVHttpMan != null && string.IsNullOrEmpty(((App)Application.Current).WVHttpMan.SessionID))
            {
                ((App)Application.Current).WVHttpMan = null;

                // GetStatusMessageCode may replace this default. Only when it leaves the default
                // in place does the handler disconnect, and every other code leads to a reconnect.
                StatusMessageControl.StatusMessageCode statusMessageCode = StatusMessageControl.StatusMessageCode.Information_LostVideoConnection;
                GetStatusMessageCode(exception, ref statusMessageCode, true);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Control_UserControl_StatusMessage.SetStatusMessage(statusMessageCode);
                }));
                
                if (statusMessageCode == StatusMessageControl.StatusMessageCode.Information_LostVideoConnection)
                {
                    Disconnect();
                }
                else
                {
                    Reconnect(true, statusMessageCode == StatusMessageControl.StatusMessageCode.Warning_AdminCameraAuthentication);
                }

            }
        }

        /// <summary>
        /// Handles a failed single-image request, then always signals recvImageCGIEvent so that
        /// anything waiting on it can continue.
        /// </summary>
        private void GetVideoImageExcept(Exception exception)
        {
            StatusMessageControl.StatusMessageCode messageCode = StatusMessageControl.StatusMessageCode.Information_LostVideoConnection;
            GetStatusMessageCode(exception, ref messageCode, false);
            
            // An admin conflict in single JPEG mode is retried after a 500 ms pause with a new
            // default image request.
            if (messageCode == StatusMessageControl.StatusMessageCode.Warning_AdminConflict && receivedVideoMode == ReceiveVideoType.jpeg)
            {
                if (((App)Application.Current) != null && ((App)Application.Current).WVHttpMan != null)
                {
                    Thread.Sleep(500);
                    ((App)Application.Current).WVHttpMan.GetVideoImage(new VideoImageParameter());
                }
            }
            else if (exception == null || string.IsNullOrEmpty(exception.Message) || !exception.Message.StartsWith("Livescope-Status:501"))
            {
                // Errors whose message starts with the 501 status prefix are ignored, while null
                // exceptions and all other messages go to the general WVHttpExcept handler.
                WVHttpExcept(exception);
            }
            // The event is set after any retry or error handling on every path.
            recvImageCGIEvent.Set();
        }

        /// <summary>
        /// Handles a failed video stream in the same way as the single-image handler, but retries
        /// by restarting the stream.
        /// </summary>
        private void GetVideoStreamExcept(Exception exception)
        {
            StatusMessageControl.StatusMessageCode messageCode = StatusMessageControl.StatusMessageCode.Information_LostVideoConnection;
            GetStatusMessageCode(exception, ref messageCode, false);
            
            if (messageCode == StatusMessageControl.StatusMessageCode.Warning_AdminConflict)
            {
                // The retry rebuilds its parameters from the current mode instead of reusing the
                // failed request.
                VideoStreamParameter videoStreamParameter = new VideoStreamParameter();
                if (receivedVideoMode == ReceiveVideoType.jpegStream)
                {
                    // A JPEG stream is requested again as multipart JPEG at maxFramerate.
                    videoStreamParameter.VidType = new VideoType() { FrameRate = maxFramerate, Type = VideoType.RecvVideoType.JPEG_MULTI };
                }
                else
                {
                    // Any other mode asks for the stream number that is currently selected in the
                    // receive-size control.
                    videoStreamParameter.VideoStreamInfoParam = new VideoStreamInfoParameter() 
                    {
                        StreamNumber = Control_UserControl_ReceiveImageSize.SelectImageStreamNumber
                    };
                }

                if (((App)Application.Current) != null && ((App)Application.Current).WVHttpMan != null)
                {
                    // The restart waits 500 ms and only runs while a connection object exists.
                    Thread.Sleep(500);
                    ((App)Application.Current).WVHttpMan.StartReceiveVideoStream(videoStreamParameter);
                }
            }
            else if (exception == null || string.IsNullOrEmpty(exception.Message) || !exception.Message.StartsWith("Livescope-Status:501"))
            {
                WVHttpExcept(exception);
            }
            // The event is set on every path, whether the stream was retried, passed on, or
            // ignored.
            recvImageCGIEvent.Set();
        }
    }
}
