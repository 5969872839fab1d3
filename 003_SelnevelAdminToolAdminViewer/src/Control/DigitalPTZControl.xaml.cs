/*
 * Shows a regularly refreshed still image from a camera and lets the user mark a rectangle on it.
 * The rectangle is turned into digital pan, tilt and zoom values, and camera values are turned
 * back into a rectangle. Turning the mode on creates a WVHttpManager that fetches one image at a
 * time; each image is drawn on the dispatcher, and a one-shot timer schedules the next fetch until
 * the mode is turned off or a fetch fails. Camera information and control results update the
 * shared currentCameraInformation, from which SetControlValue redraws the frame. Mouse drags and
 * frame moves or resizes snap the rectangle to limits set in ReceiveImageSizeInfoCompleted;
 * OperateCameraControl then converts the rectangle and passes it to the ControlCamera delegate.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common;
using Selnevel.Common.Control;
using Selnevel.Common.Tools;
using static Selnevel.Common.Tools.ImageSizeForVBAdminTools;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using System.Windows.Interop;
using System.Threading;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// DigitalPTZControl.xaml の相互作用ロジック
    /// </summary>
    public partial class DigitalPTZControl : UserControl
    {
        #region delegate methods

        /// <summary>
        /// Signature of the ChangeDigitalPTZState callback, which ChangeDigitalPTZMode calls with
        /// the new mode after it has started or stopped the image polling.
        /// </summary>
        public delegate void ChangeDigitalPTZStateDelegate(bool isDigitalPTZMode);

        #endregion

        #region enum types

        /// <summary>
        /// The values are used as indexes into PREVIEW_FRAME_COLOR, so their order must match the
        /// order of the brushes in that list.
        /// </summary>
        private enum PreviewFrameColor
        {
            BLUE,
            ORANGE,
            TRANSPARENT
        }

        /// <summary>
        /// Each value is an index shared by CAMERA_INFO_PARAM_LIST, cameraInfoParametersType and
        /// the result array in CameraInformationCompleted. All four must keep the same order and
        /// count, or values would be cast to the wrong type or stored in the wrong field.
        /// </summary>
        private enum CameraInfoParameter
        {
            ControlRight,
            DigitalPTZPanMovableLimitMin,
            DigitalPTZPanMovableLimitMax,
            DigitalPTZPan,
            DigitalPTZTiltMovableLimitMin,
            DigitalPTZTiltMovableLimitMax,
            DigitalPTZTilt,
            DigitalPTZZoomMovableLimitMin,
            DigitalPTZZoomMovableLimitMax,
            DigitalPTZZoom,

        }

        #endregion

        #region  constant

        /// <summary>
        /// Indexed with (int)PreviewFrameColor, so BLUE is item 0, ORANGE item 1 and TRANSPARENT
        /// item 2.
        /// </summary>
        private static readonly ReadOnlyCollection<Brush> PREVIEW_FRAME_COLOR = Array.AsReadOnly(new Brush[]{
            new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0xCC, 0xFF)),
            new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0x99, 0x00)),
            Brushes.Transparent,
        });

        /// <summary>
        /// Copied and passed to DigitaiPTZStreamParameter.GetCameraInfoParameterList the first time
        /// camera information arrives. The result is cached in cameraInfoParameters until
        /// CloseCameraProcess clears it.
        /// </summary>
        private ReadOnlyCollection<string> CAMERA_INFO_PARAM_LIST = Array.AsReadOnly(new string[]
        {
            "s.control",
            "w.{0}.pan.limit.min", "w.{0}.pan.limit.max", "w.{0}.pan",
            "w.{0}.tilt.limit.min", "w.{0}.tilt.limit.max", "w.{0}.tilt",
            "w.{0}.zoom.limit.min", "w.{0}.zoom.limit.max", "w.{0}.zoom",
        });

        //直线图片接收形式
        private const int FRAMERATE = 1000;
        //图片用于优化的宽度
        private int receiveImageWidthRatio = int.MinValue;
        //图片显示优化的宽度
        private int displayImageWidthRatio = int.MinValue;

        //判断是否正在磁动外框：根据剪切出图片的尺寸大小以及拖动一定距离后开始拖动
        private const int DRAG_OUTSIDE_PREVIEWFRAME_THRESHOLD_VALUE = 5;

        #endregion

        #region field

        /// <summary>
        /// Holds the latest known control right, positions and limits. CloseCameraProcess replaces
        /// the whole object rather than clearing its fields one by one.
        /// </summary>
        private CurrentCameraInformation currentCameraInformation = new CurrentCameraInformation();
        //DigitalPTZ控制画面显示尺寸（临时）
        private Size displayImageSize = new Size(480, 270);
        //直线区域图片大小 
        private Size receiveImageSize = Size.Empty;
        //画面剪切的最大允许值 
        private Size maxCropImageSize = new Size();
        //画面剪切的最小允许值 
        private Size minCropImageSize = new Size();
        //切换剪切画面尺寸的间隔 
        private Size cropImageInterval = new Size();
        //获取控制画面CGI所需时间计时器
        private Stopwatch imageCGIStopWatch = new Stopwatch();
        //画面剪切位置发生偏移
        private Point dragStartPoint = new Point();
        //临时变量1
        private Point dragStartPointNoAdjust = new Point();

        /// <summary>
        /// Grid steps that AdjustFramePosition snaps a frame corner to, in display pixels. While
        /// they are 0, which is the case until ReceiveImageSizeInfoCompleted runs, snapping is
        /// skipped.
        /// </summary>
        private int cropImagePositionHorizontalInterval;
        /// <summary>
        /// Fixed at 8 / receiveImageWidthRatio * displayImageWidthRatio with integer division. That
        /// gives 2 for FullHD (8/4*1) and 3 for HD or QuadVGA (8/8*3).
        /// </summary>
        private int cropImagePositionVarticalInterval;

        /// <summary>
        /// Chooses which aspect ratio, crop limits and conversions ValueConversionForDigitalPTZ
        /// applies. It is set by ReceiveImageSizeInfoCompleted and put back to FullHD by
        /// CloseCameraProcess.
        /// </summary>
        private VideoSeriesType videoSeries;

        //控制画面句柄
        private WVHttpManager wvHttpManager = null;
        //计时器
        private Timer imageTimer;
        //判断鼠标移动后是否移出了剪切区域（拖动创建操作框的触发条件）
        private bool isDraggingOutsideThePreviewFrame = false;
        //判断是否在使用digitalPTZ功能 
        public bool IsDigitalPTZMode { get; private set; }
        //获得摄照信息时作为参数传入
        private string[] cameraInfoParameters = null;
        /// <summary>
        /// Tells GetLastCameraInformationArray how to type each result. The control-right entry is
        /// read as a string and the nine position and limit entries as ints, matching the casts in
        /// CameraInformationCompleted.
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[]
        {
            typeof(string),
            typeof(int),typeof(int),typeof(int),
            typeof(int),typeof(int),typeof(int),
            typeof(int),typeof(int),typeof(int)
        };

        #endregion

        #region property

        //连接数据
        public ConnectionData ConnectData { get; set; }

        //变换数字Pan/Tilt/Zoom的处理委托
        public MainPage.ControlCameraDelegate ControlCamera;
        //变换数字Pan/Tilt/Zoom模式的委托
        public ChangeDigitalPTZStateDelegate ChangeDigitalPTZState;
        //判断当前的摄照信息是否获得成功
        private bool isFillCameraInformation
        {
            get
            {
                // int.MinValue marks a value that has not been received. The frame is drawn, and
                // camera commands are sent, only once all nine pan, tilt and zoom values and
                // limits are known.
                return
                (   //获取摄照信息成功后再决定是摆放摄照按钮
                    currentCameraInformation.DigitalPTZPan != int.MinValue &&
                    currentCameraInformation.DigitalPTZPanMovableLimitMin != int.MinValue &&
                    currentCameraInformation.DigitalPTZPanMovableLimitMax != int.MinValue &&
                    currentCameraInformation.DigitalPTZTilt != int.MinValue &&
                    currentCameraInformation.DigitalPTZTiltMovableLimitMin != int.MinValue &&
                    currentCameraInformation.DigitalPTZTiltMovableLimitMax != int.MinValue &&
                    currentCameraInformation.DigitalPTZZoom != int.MinValue &&
                    currentCameraInformation.DigitalPTZZoomMovableLimitMin != int.MinValue &&
                    currentCameraInformation.DigitalPTZZoomMovableLimitMax != int.MinValue
                );
            }
        }

        #endregion

        #region public method


        /// <summary>
        /// Builds the image timer and sets the look of the three frames. The timer does not poll
        /// until ChangeDigitalPTZMode creates a manager and an image completes.
        /// </summary>
        public DigitalPTZControl()
        {
            // Due time and period are both Infinite, so the timer never fires on its own.
            // ImageCompleted arms it for one shot each time a frame arrives.
            InitializeComponent();
            //画面获取计数器
            imageTimer = new Timer(delegate(object obj)
            {
                // The stopwatch is reset and then restarted just before the request, so
                // ImageCompleted measures how long this single request took.
                imageCGIStopWatch.Reset();
                // The field is read once into a local. The null check and the call then use the
                // same reference even if ChangeDigitalPTZMode or WVHttpExcept clears the field on
                // another thread in between.
                WVHttpManager manager = wvHttpManager;
                if (manager != null)
                {
                    //重新开始记住连接时间
                    imageCGIStopWatch.Start();
                    // Asks for an image at receiveImageSize. The reply comes back through
                    // ImageCompleted or WVHttpExcept, which were subscribed when the manager was
                    // created.
                    manager.GetVideoImage(
                        new VideoImageParameter()
                        {
                            //分辨率：接收画面尺寸
                            VidType = new VideoType
                            {
                                Width = (int)receiveImageSize.Width,
                                Height = (int)receiveImageSize.Height,
                            }
                        });
                }
            }, null, Timeout.Infinite, Timeout.Infinite);

            //设置画面剪切用格子的外观
            Control_CommonControl_OperationFrame.BorderThickness = 2;
            // The frame stays hidden (transparent border) until a drag enters it, when
            // OperationFrameDragEnterCompleted colours it blue.
            Control_CommonControl_OperationFrame.IsUniform = true;

            Control_CommonControl_OperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.TRANSPARENT];
            // Enter, move and leave events drive the frame colour and, on leave, the camera
            // command. Together they form the drag path for moving or resizing the existing frame.
            Control_CommonControl_OperationFrame.DragEnterCompleted += OperationFrameDragEnterCompleted;
            Control_CommonControl_OperationFrame.DragMoveCompleted += OperationFrameDragMoveCompleted;
            // Starting bounds from the live grid. ReceiveImageSizeInfoCompleted replaces them with
            // displayImageSize once the image type is known.
            Control_CommonControl_OperationFrame.MovableRegion = new Rect(new Size(Control_Grid_Live.Width, Control_Grid_Live.Height));
            // Lets OperationFrame ask this control how large a resize may be, so resizes follow
            // the same grid, limits and aspect ratio as drawn frames.
            Control_CommonControl_OperationFrame.GetOperationFrameSize += new OperationFrame.GetOperationFrameSizeDelegate(GetOperationFrameSize);


            //设置画面剪切操作过程中的外观
            Control_CommonControl_DrawingOperationFrame.BorderThickness = 2;
            // The drawing frame only becomes visible and blue while a new rectangle is dragged out
            // in the grid's mouse handlers.
            Control_CommonControl_DrawingOperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.TRANSPARENT];

            //设置已被剪切出来的画面框的外观
            Control_CommonControl_VisibleFrame.BorderThickness = 2;
            // The visible frame marks the area in use. It is orange when editing is allowed and
            // blue otherwise (see SetControlEnable).
            Control_CommonControl_VisibleFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.BLUE];
        }

        /// <summary>
        /// 关闭摄像头
        /// </summary>
        public void CloseCameraProcess()
        {
            // Clearing the information first makes isFillCameraInformation false for the calls
            // that follow, so no frame is redrawn from old values.
            currentCameraInformation = new CurrentCameraInformation();

            dragStartPoint = new Point();
            IsDigitalPTZMode = false;

            // Stops polling, drops the manager and notifies ChangeDigitalPTZState, the same as a
            // user turning the mode off.
            ChangeDigitalPTZMode(IsDigitalPTZMode);

            // Nulled after the mode change. A later ChangeDigitalPTZMode(true) does nothing until
            // ConnectData is set again.
            this.ConnectData = null;
            this.Control_Image_Live.Source = null;
            this.cameraInfoParameters = null;
            this.receiveImageWidthRatio = int.MinValue;
            this.displayImageWidthRatio = int.MinValue;
            this.receiveImageSize = Size.Empty;
            // The scale ratios above are back to int.MinValue, so ReceiveImageSizeInfoCompleted
            // must run again before any frame is drawn or converted.
            videoSeries = VideoSeriesType.FullHD;

        }

        /// <summary>
        /// 转换digitalPTZ模式(当切换动态影像显示时若转为能开启此模式则开启，若转为不能则关闭)
        /// </summary>
        /// <param name="isEnablePTZMode">是否渠道了digitalPTZ模式</param>
        public void ChangeDigitalPTZMode(bool isEnablePTZMode)
        {
            // The flag is set even when ConnectData is null, so the mode can read as on while no
            // images are fetched.
            IsDigitalPTZMode = isEnablePTZMode;
            if (isEnablePTZMode)
            {
                // Without connection data no manager is created and no image request is sent.
                if (this.ConnectData != null)
                {
                    // The stopwatch must be running when the first image completes, or
                    // ImageCompleted would not arm the timer and polling would stop after one
                    // frame.
                    if (!imageCGIStopWatch.IsRunning)
                    {
                        imageCGIStopWatch.Start();
                    }
                    // A new manager is made on each enable. Its completion and failure events
                    // drive the rest of the polling loop.
                    wvHttpManager = new WVHttpManager(ConnectData);
                    wvHttpManager.GetVideoImageExcept += this.WVHttpExcept;
                    // Each image requested through this manager is handed to ImageCompleted as a
                    // native pointer and size.
                    wvHttpManager.GetVideoImageCompletedPassedByPointer += this.ImageCompleted;
                    //首次取得画面直接调用
                    wvHttpManager.GetVideoImage(
                        new VideoImageParameter()
                        {
                            //分辨率：接收画面尺寸
                            VidType = new VideoType
                            {
                                Width = (int)receiveImageSize.Width,
                                Height = (int)receiveImageSize.Height,
                            }
                        });
                }
            }
            else
            {
                // Stopping the stopwatch is what ends polling: ImageCompleted for a request still
                // in flight sees it stopped and does not re-arm the timer.
                imageCGIStopWatch.Stop();
                imageCGIStopWatch.Reset();
                // Cancels a fetch that is scheduled but has not fired yet.
                imageTimer.Change(Timeout.Infinite, Timeout.Infinite);
                if (this.wvHttpManager != null)
                {
                    wvHttpManager = null;
                }
            }

            // Listeners hear the new mode after polling has been started or stopped.
            if (ChangeDigitalPTZState != null)
            {
                ChangeDigitalPTZState(isEnablePTZMode);
            }

            // Redraws the frame from currentCameraInformation and refreshes whether it can be
            // edited, because that depends on IsDigitalPTZMode.
            this.SetControlValue();
        }

        /// <summary>
        /// 图片显示接收完成
        /// </summary>
        /// <param name="serialNumber">序号</param>
        /// <param name="jpegImageData">图片指针</param>
        /// <param name="jpegDataSize">图片大小</param>
        private void ImageCompleted(int serialNumber, System.IntPtr jpegImageData, int jpegDataSize)
        {
            // The image is shown before the next fetch is scheduled.
            this.imageCompleted(jpegImageData, jpegDataSize);
            
            //按帧率设定下次获取画面的时间
            if (imageCGIStopWatch.IsRunning)
            {
                // The next fetch is timed so that fetches start about FRAMERATE (1000) ms apart. A
                // request that took 300 ms schedules the next in 700 ms; one that took 1200 ms
                // gives a negative value, clamped to 0, so it fires at once.
                imageTimer.Change(Math.Max(0, FRAMERATE - (int)imageCGIStopWatch.Elapsed.TotalMilliseconds), Timeout.Infinite);
            }
        }

        /// <summary>
        /// Takes ownership of the native JPEG buffer: it copies the bytes into a managed array,
        /// frees the native memory, and decodes on the dispatcher.
        /// </summary>
        private void imageCompleted(System.IntPtr jpegImageData, int jpegDataSize)
        {
            // A null pointer or an empty size shows nothing and frees nothing.
            if (jpegImageData != System.IntPtr.Zero && jpegDataSize > 0)
            {
                // The bytes must be copied out before FreeCoTaskMem, since the native block cannot
                // be read after it is freed.
                byte[] jpegBuffer = new byte[jpegDataSize];
                Marshal.Copy(jpegImageData, jpegBuffer, 0, jpegDataSize);
                Marshal.FreeCoTaskMem(jpegImageData);
                jpegImageData = System.IntPtr.Zero;

                // Decoding and setting Source must happen on the UI thread. BeginInvoke queues the
                // work without making the image callback's thread wait.
                this.Dispatcher.BeginInvoke((Action<byte[]>)((imageBuffer) =>
                {
                    try
                    {
                        // GCのタイミング問題を回避して画像表示を行うために一度戻り値用bufferにコピー
                        BitmapImage bmp = new BitmapImage();
                        bmp.BeginInit();
                        bmp.StreamSource = new System.IO.MemoryStream(imageBuffer);
                        bmp.EndInit();
                        // Freezing makes the bitmap read-only before it is assigned.
                        bmp.Freeze();
                        Control_Image_Live.Source = bmp;
                    }
                    catch (System.Exception ex)
                    {
                    }
                    // If a frame fails to decode, the exception is caught and the previous image
                    // stays on screen.
                    imageBuffer = null;
                }), jpegBuffer);
                jpegBuffer = null;
            }
        }

        //异常处理
        private void WVHttpExcept(Exception exception)
        {

            // A failed fetch stops polling the same way turning the mode off does.
            // IsDigitalPTZMode is left unchanged, so the mode still reads as on.
            imageCGIStopWatch.Stop();
            imageCGIStopWatch.Reset();
            // Cancels any pending timer shot so no further request is made through the dropped
            // manager.
            imageTimer.Change(Timeout.Infinite, Timeout.Infinite);
            if (this.wvHttpManager != null)
            {
                wvHttpManager = null;
            }
            // Invoke waits for the UI thread to clear the image before the handler returns.
            this.Dispatcher.Invoke(new Action(()=>
            {
                Control_Image_Live.Source = null;
            }));
        }

        /// <summary>
        /// 获得摄照信息处理
        /// </summary>
        /// <param name="cameraInfo">摄照信息</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // The parameter names are resolved only once per connection. CloseCameraProcess sets
            // the cache to null so the next camera builds it again.
            if (this.cameraInfoParameters == null)
            {
                string[] paramList = new string[CAMERA_INFO_PARAM_LIST.Count];
                CAMERA_INFO_PARAM_LIST.CopyTo(paramList, 0);
                // A copy of the list is passed so the read-only constant is never handed over as a
                // mutable array.
                cameraInfoParameters = DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, paramList);
            }

            CameraInformation.CameraOperator[] cameraOperators;
            // Returns one value per parameter in CameraInfoParameter order, plus one operator per
            // entry. Entries with no value come back null and are skipped.
            object[] cameraInfos = cameraInfo.GetLastCameraInformationArray(this.cameraInfoParameters, this.cameraInfoParametersType, out cameraOperators);

            bool reflashCameraInfoState = false;
            for (int index = 0; index < cameraInfos.Length; index++)
            {
                // A missing entry keeps the value already stored, so partial updates are allowed.
                if (cameraInfos[index] == null) continue;
                switch ((CameraInfoParameter)index)
                {
                    case CameraInfoParameter.ControlRight:
                        // Control right is granted when the returned string contains "enabled".
                        // Editability is refreshed at once, even when no position changed.
                        currentCameraInformation.IsControlRight = ((string)cameraInfos[index]).Contains("enabled");
                        this.Dispatcher.Invoke(new Action(()=>
                        {
                            this.SetControlEnable();
                        }));
                        break;
                    case CameraInfoParameter.DigitalPTZPanMovableLimitMin:
                        this.currentCameraInformation.DigitalPTZPanMovableLimitMin = (int)cameraInfos[index];
                        break;
                    case CameraInfoParameter.DigitalPTZPanMovableLimitMax:
                        this.currentCameraInformation.DigitalPTZPanMovableLimitMax = (int)cameraInfos[index];
                        break;
                    case CameraInfoParameter.DigitalPTZPan:
                        // Pan, tilt and zoom whose operator is CameraApi are ignored. They neither
                        // overwrite the stored position nor cause a redraw; limits are always
                        // stored without a redraw.
                        if (cameraOperators[index] != CameraInformation.CameraOperator.CameraApi)
                        {
                            this.currentCameraInformation.DigitalPTZPan = (int)cameraInfos[index];
                            reflashCameraInfoState = true;
                        }
                        break;
                    case CameraInfoParameter.DigitalPTZTiltMovableLimitMin:
                        this.currentCameraInformation.DigitalPTZTiltMovableLimitMin = (int)cameraInfos[index];
                        break;
                    case CameraInfoParameter.DigitalPTZTiltMovableLimitMax:
                        this.currentCameraInformation.DigitalPTZTiltMovableLimitMax = (int)cameraInfos[index];
                        break;
                    case CameraInfoParameter.DigitalPTZTilt:
                        if (cameraOperators[index] != CameraInformation.CameraOperator.CameraApi)
                        {
                            this.currentCameraInformation.DigitalPTZTilt = (int)cameraInfos[index];
                            reflashCameraInfoState = true;
                        }
                        break;
                    case CameraInfoParameter.DigitalPTZZoomMovableLimitMin:
                        this.currentCameraInformation.DigitalPTZZoomMovableLimitMin = (int)cameraInfos[index];
                        break;
                    case CameraInfoParameter.DigitalPTZZoomMovableLimitMax:
                        this.currentCameraInformation.DigitalPTZZoomMovableLimitMax = (int)cameraInfos[index];
                        break;
                    case CameraInfoParameter.DigitalPTZZoom:
                        if (cameraOperators[index] != CameraInformation.CameraOperator.CameraApi)
                        {
                            this.currentCameraInformation.DigitalPTZZoom = (int)cameraInfos[index];
                            reflashCameraInfoState = true;
                        }
                        break;
                }
            }

            // One redraw covers any mix of pan, tilt and zoom changes in this update.
            if (reflashCameraInfoState)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.SetControlValue();
                }));
            }
        }

        /// <summary>
        /// 处理摄照变更后的摄照信息
        /// </summary>
        /// <param name="controlCameraParameter">变更摄照信息</param>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            // Results are ignored until all positions and limits are known, because
            // SetControlValue needs every limit to place the frame.
            if (isFillCameraInformation && controlCameraParameter != null)
            {
                bool reflashCameraInfoState = false;
                // int.MinValue in a result field means that axis was not reported, so only the
                // reported axes replace stored values.
                if (controlCameraParameter.ResultPan != int.MinValue)
                {
                    this.currentCameraInformation.DigitalPTZPan = controlCameraParameter.ResultPan;
                    reflashCameraInfoState = true;
                }
                if (controlCameraParameter.ResultTilt != int.MinValue)
                {
                    this.currentCameraInformation.DigitalPTZTilt = controlCameraParameter.ResultTilt;
                    reflashCameraInfoState = true;
                }
                if (controlCameraParameter.ResultZoom != int.MinValue)
                {
                    this.currentCameraInformation.DigitalPTZZoom = controlCameraParameter.ResultZoom;
                    reflashCameraInfoState = true;
                }
                if (reflashCameraInfoState)
                {
                    this.Dispatcher.Invoke(new Action(()=>
                    {
                        this.SetControlValue();
                    }));
                }
            }
        }

        /// <summary>
        /// 处理获得照相机最优尺寸信息后的图片大小信息
        /// </summary>
        /// <param name="jpgInfoList">图片信息</param>
        /// <param name="h264InfoList">H264信息</param>
        /// <param name="receiveImageType">图像最优大小种类</param>
        public void ReceiveImageSizeInfoCompleted(ReceiveImageSizeInformations.ReceiveImageInformation[] jpgInfoList, ReceiveImageSizeInformations.ReceiveImageInformation[] h264InfoList, ReceiveImageSizeInformations.ReceiveImageType receiveImageType)
        {
            // An empty JPEG list leaves every size, ratio and limit as it was.
            if (jpgInfoList.Length <= 0)
            {
                return;
            }
            //显示尺寸换算
            this.displayImageSize.Height = receiveImageType == ReceiveImageSizeInformations.ReceiveImageType.QuadVGA ? 360 : 270;
            //图片大小
            this.receiveImageSize = jpgInfoList[0].ImageSizeValue;

            // Picks the scale from receive pixels to display pixels. HD and QuadVGA use 3/8, so
            // 1280 receive pixels show as 480. FullHD uses 1/4, so 1920 shows as 480. Any other
            // type keeps the previous series and ratios.
            switch (receiveImageType)
            {
                case ReceiveImageSizeInformations.ReceiveImageType.HighDefinition:
                    videoSeries = VideoSeriesType.HD;
                    receiveImageWidthRatio = 8;
                    displayImageWidthRatio = 3;
                    break;
                case ReceiveImageSizeInformations.ReceiveImageType.QuadVGA:
                    videoSeries = VideoSeriesType.QuadVGA;
                    receiveImageWidthRatio = 8;
                    displayImageWidthRatio = 3;
                    break;
                case ReceiveImageSizeInformations.ReceiveImageType.FullHD:
                    videoSeries = VideoSeriesType.FullHD;
                    receiveImageWidthRatio = 4;
                    displayImageWidthRatio = 1;
                    break;
            }

            // Every crop limit is scaled from receive pixels to display pixels with the same
            // ratio, dividing before multiplying.
            maxCropImageSize.Width = ValueConversionForDigitalPTZ.GetMaxCropImageSize(videoSeries).Width / receiveImageWidthRatio * displayImageWidthRatio;
            // Heights are derived from widths through the series' crop width:height ratio, so
            // every limit keeps the crop aspect.
            maxCropImageSize.Height = ValueConversionForDigitalPTZ.GetMaxCropImageSize(videoSeries).Width / receiveImageWidthRatio / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) * displayImageWidthRatio;
            minCropImageSize.Width = ValueConversionForDigitalPTZ.GetMinCropImageSize(videoSeries).Width / receiveImageWidthRatio * displayImageWidthRatio;
            // The cast truncates the height in receive pixels before scaling it to display pixels.
            minCropImageSize.Height = (int)(ValueConversionForDigitalPTZ.GetMinCropImageSize(videoSeries).Width / receiveImageWidthRatio / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries)) * displayImageWidthRatio;
            cropImageInterval.Width = ValueConversionForDigitalPTZ.GetCropImageUnitWidth(videoSeries) / receiveImageWidthRatio * displayImageWidthRatio;
            // The resize step for heights, derived from the width step through the aspect ratio.
            cropImageInterval.Height = ValueConversionForDigitalPTZ.GetCropImageUnitWidth(videoSeries) / receiveImageWidthRatio / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries);
            cropImagePositionHorizontalInterval = ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal(videoSeries) / receiveImageWidthRatio * displayImageWidthRatio;
            // The vertical snap step does not depend on the series tables; see
            // cropImagePositionVarticalInterval for its values.
            cropImagePositionVarticalInterval = 8 / receiveImageWidthRatio * displayImageWidthRatio;

            // The layout changes are applied synchronously on the UI thread.
            this.Dispatcher.Invoke(new Action(delegate
                {
                    Control_CommonControl_OperationFrame.MovableRegion = new Rect(new Size(displayImageSize.Width, displayImageSize.Height));
                    Control_Grid_Live.Height = displayImageSize.Height;
                    Control_Grid_Live.Width = displayImageSize.Width;
                    // Starts the frame at the top-left at the maximum crop width, with a height
                    // from the aspect ratio (multiplying before dividing). Later camera values
                    // move it through SetControlValue.
                    Control_CommonControl_OperationFrame.RectValue = new Rect(new Size((int)maxCropImageSize.Width, (int)maxCropImageSize.Width * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries)));
                }));
        }

        #endregion

        #region private method
        /// <summary>
        /// 设置控件是否可用
        /// </summary>
        private void SetControlEnable()
        {
            // Editing needs all three conditions: the mode is on, the camera grants control right,
            // and every position and limit is known.
            if (IsDigitalPTZMode && currentCameraInformation.IsControlRight && isFillCameraInformation)
            {
                //图片剪切外框及十字光标显示为橙色
                Control_CommonControl_VisibleFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.ORANGE];
                Control_Line_CenterH.Stroke = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.ORANGE];

                //画面剪切外框，背景方格的所有控件可用
                Control_CommonControl_OperationFrame.IsMovable = true;
                // Turning these off leaves the frame visible but fixed. Drawing a new one is
                // limited too, since the mouse-move handler only grows a rectangle when control
                // right is granted.
                Control_CommonControl_OperationFrame.IsResizeable = true;

                //Grid的鼠标光标效果
                Control_Grid_Live.Cursor = Cursors.Cross;
            }
            else
            {
                //图片剪切外框及十字光标显示为蓝色
                Control_CommonControl_VisibleFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.BLUE];
                Control_Line_CenterH.Stroke = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.BLUE];

                //画面剪切外框，背景方格的所有控件不可用
                Control_CommonControl_OperationFrame.IsMovable = false;
                Control_CommonControl_OperationFrame.IsResizeable = false;

                Control_Grid_Live.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// 根据当前摄照值计算画面剪切格子
        /// </summary>
        private void SetControlValue()
        {
            // Without full camera information the frame and its enabled state stay as they are.
            if (this.isFillCameraInformation)
            {

                //画面剪切外框左上角坐标横信息
                int rectX = currentCameraInformation.RoundX(ValueConversionForDigitalPTZ.PanToX(currentCameraInformation.DigitalPTZPan, currentCameraInformation.GetCropWidth(videoSeries), currentCameraInformation.DigitalPTZZoomMovableLimitMax, videoSeries), videoSeries) / receiveImageWidthRatio * displayImageWidthRatio;
                //画面剪切外框左上角坐标纵信息
                int rectY = currentCameraInformation.RoundY(ValueConversionForDigitalPTZ.TiltToY(Math.Abs(currentCameraInformation.DigitalPTZTilt), currentCameraInformation.GetCropHeight(videoSeries), currentCameraInformation.DigitalPTZZoomMovableLimitMax, videoSeries), videoSeries) / receiveImageWidthRatio * displayImageWidthRatio;
                //画面剪切外框宽度信息
                int width = currentCameraInformation.GetCropWidth(videoSeries) / receiveImageWidthRatio * displayImageWidthRatio;
                //画面剪切外框高度信息
                int height = currentCameraInformation.GetCropHeight(videoSeries) / receiveImageWidthRatio * displayImageWidthRatio;
                //判断画面剪切外框的Tilt是否为负值，如果是负值则将最终的Y坐标点给予倒转处理
                if (currentCameraInformation.DigitalPTZTilt < 0)
                {
                    // The absolute tilt gives the distance from one edge, and a negative tilt
                    // mirrors it from the other. With display height 270, rectY 30 and height 90,
                    // the result is 270 - 30 - 90 = 150.
                    rectY = (int)displayImageSize.Height - rectY - height;
                }
                // Only the editable frame is set here. ChangeTrimImage then copies it to the
                // visible frame, the inner area, the centre marker and the size label.
                Control_CommonControl_OperationFrame.RectValue = new Rect(rectX, rectY, width, height);
                
                // Redrawing from camera values sends no command back, unlike the mouse paths,
                // which also call OperateCameraControl.
                ChangeTrimImage();

                //刷新控件是否可用
                this.SetControlEnable();
            }

        }

        /// <summary>
        /// MouseDown发生后在剪切范围内，鼠标移动终止后MouseDown发生剪切
        /// </summary>
        /// <param name="sender">Grid_Live</param>
        /// <param name="e"></param>
        private void Control_Grid_Live_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The move and up handlers exist only from a left press outside the frame until its
            // release. Removing them here ends that gesture.
            Control_Grid_Live.PreviewMouseMove -= this.Control_Grid_Live_PreviewMouseMove;
            Control_Grid_Live.PreviewMouseLeftButtonUp -= this.Control_Grid_Live_PreviewMouseLeftButtonUp;

            // A non-empty drawing rectangle means a valid drag, so it becomes the new frame. An
            // empty one means a click, a drag under 5 px, a drag without control right, or one
            // below the minimum size.
            if (!Control_CommonControl_DrawingOperationFrame.RectValue.Size.Equals(new Size()))
            {
                Control_CommonControl_OperationFrame.RectValue = Control_CommonControl_DrawingOperationFrame.RectValue;
            }
            else
            {
                // On a click the frame is moved using the click point. Its corner is then snapped
                // to the position grid.
                Control_CommonControl_OperationFrame.MoveByMouseClick(e.GetPosition(this.Control_Grid_Live), e.GetPosition(this.Control_Grid_Live));
                // Snapping is needed here because MoveByMouseClick places the frame without using
                // the grid steps.
                Control_CommonControl_OperationFrame.RectValue = new Rect(AdjustFramePosition(Control_CommonControl_OperationFrame.RectValue.Location), Control_CommonControl_OperationFrame.RectValue.Size);
            }

            //图片剪切临时剪切外框回原状态
            Control_CommonControl_DrawingOperationFrame.Visibility = Visibility.Hidden;
            Control_CommonControl_DrawingOperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.TRANSPARENT];
            Control_CommonControl_DrawingOperationFrame.RectValue = new Rect();
            // Releases the mouse capture taken on the left press, so other elements get mouse
            // input again.
            Control_CommonControl_DrawingOperationFrame.ReleaseMouseCapture();

            //改变画面剪切信息
            ChangeTrimImage();
            //变更论控信息
            OperateCameraControl();
        }

        /// <summary>
        /// 发生MouseDown时开始画面剪切操作
        /// </summary>
        /// <param name="sender">全画面Grid格子</param>
        /// <param name="e"></param>
        private void Control_Grid_Live_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            #region 在已剪切画面范围外按下鼠标左键时开始创建剪切外框

            // Starts a new rectangle only when the press is outside the current frame and its
            // border. Presses on the frame are left to OperationFrame, which moves or resizes it.
            if (e == null) return;
            Point p = e.GetPosition(this.Control_Grid_Live);
            // The hit area is the frame grown by half the border plus 2 px on each side. With
            // border 2 it reaches 3 px past each edge.
            Rect rect = Control_CommonControl_OperationFrame.RectValue;
            //在已剪切画面范围外按下鼠标
            if (!(
                p.X >= rect.X - Control_CommonControl_OperationFrame.BorderThickness / 2 - 2 &&
                p.X <= rect.X + rect.Width + Control_CommonControl_OperationFrame.BorderThickness / 2 + 2 &&
                p.Y >= rect.Y - Control_CommonControl_OperationFrame.BorderThickness / 2 - 2 &&
                p.Y <= rect.Y + rect.Height + Control_CommonControl_OperationFrame.BorderThickness / 2 + 2
            ))
            {
                //画面剪切开始点的坐标
                dragStartPoint = AdjustFramePosition(p);
                // The snapped point anchors the new rectangle. The raw point is kept to measure
                // the drag threshold from where the mouse really was.
                dragStartPointNoAdjust = p;
                // Reset for every press, so each gesture must again move 5 px before it counts as
                // a drag.
                isDraggingOutsideThePreviewFrame = false;
                //图片剪切临时剪切外框变更为选中框
                Control_CommonControl_DrawingOperationFrame.RectValue = new Rect(dragStartPoint, new Size());
                Control_CommonControl_DrawingOperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.BLUE];
                Control_CommonControl_DrawingOperationFrame.Visibility = Visibility.Visible;
                // Capture keeps move and up events coming while the pointer leaves the grid, so
                // the gesture always ends in the up handler.
                Control_CommonControl_DrawingOperationFrame.CaptureMouse();

                //按下鼠标激活MouseMove与MouseUp
                Control_Grid_Live.PreviewMouseMove += this.Control_Grid_Live_PreviewMouseMove;
                Control_Grid_Live.PreviewMouseLeftButtonUp += this.Control_Grid_Live_PreviewMouseLeftButtonUp;
            }

            #endregion
        }

        /// <summary>
        /// MouseDown发生后移动鼠标创建画面剪切并剪切区域不小于最小剪切要求
        /// </summary>
        /// <param name="sender">Grid_Live</param>
        /// <param name="e"></param>
        private void Control_Grid_Live_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Without event data the drawing rectangle is collapsed, which makes a later release
            // act as a click.
            if (e == null)
            {
                Control_CommonControl_DrawingOperationFrame.RectValue = new Rect(Control_CommonControl_DrawingOperationFrame.RectValue.Location, new Size());
                return;
            }
            Point p = e.GetPosition(Control_Grid_Live);

            //剪切过程中拖动剪切外框
            if (Math.Abs(p.X - dragStartPointNoAdjust.X) >= DRAG_OUTSIDE_PREVIEWFRAME_THRESHOLD_VALUE || Math.Abs(p.Y - dragStartPointNoAdjust.Y) >= DRAG_OUTSIDE_PREVIEWFRAME_THRESHOLD_VALUE)
            {
                // Once set, the flag stays true for the rest of the gesture, even if the pointer
                // comes back near the start.
                isDraggingOutsideThePreviewFrame = true;
            }

            //设置剪切外框的大小以及最小剪切尺寸
            if (currentCameraInformation.IsControlRight && isDraggingOutsideThePreviewFrame)
            {
                // A copy of the anchor is adjusted so at least one resize step of room is left in
                // the drag direction. With width 480 and step 30, an anchor at 470 dragged right
                // becomes 450.
                Point dcrPoint = dragStartPoint;

                #region 设置剪切外框相对鼠标按下位置

                // Only the edge the rectangle grows toward matters. Dragging right checks the
                // right edge, dragging left checks the left edge.
                if (dcrPoint.X <= p.X && dcrPoint.X > displayImageSize.Width - cropImageInterval.Width)
                {
                    dcrPoint.X = displayImageSize.Width - cropImageInterval.Width;
                }
                else if (dcrPoint.X > p.X && dcrPoint.X < cropImageInterval.Width)
                {
                    dcrPoint.X = cropImageInterval.Width;
                }

                if (dcrPoint.Y <= p.Y && dcrPoint.Y > displayImageSize.Height - cropImageInterval.Height)
                {
                    dcrPoint.Y = displayImageSize.Height - cropImageInterval.Height;
                }
                else if (dcrPoint.Y > p.Y && dcrPoint.Y < cropImageInterval.Height)
                {
                    dcrPoint.Y = cropImageInterval.Height;
                }

                #endregion

                //剪切外框变化形式
                Rect rect = new Rect(dcrPoint, p);

                #region 根据剪切数值，设置剪切外框大小，与剪切数值一致

                // The longer side decides the size. It is clamped between the minimum and maximum
                // crop, rounded down to a whole step, and the other side follows the aspect. Width
                // 137 with min 60, step 30 and ratio 16:9 gives width 120 and height 120/16*9 =
                // 63.
                if (rect.Height <= rect.Width)
                {
                    // The clamp happens before rounding down, so a minimum that is not a multiple
                    // of the step can end up below the minimum. The check near the end catches
                    // that.
                    rect.Width = (int)Math.Min(Math.Max((int)rect.Width, (int)minCropImageSize.Width), (int)maxCropImageSize.Width) / (int)cropImageInterval.Width * (int)cropImageInterval.Width;
                    rect.Height = (int)rect.Width / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries);
                }
                else
                {
                    rect.Height = (int)Math.Min(Math.Max((int)rect.Height, (int)minCropImageSize.Height), (int)maxCropImageSize.Height) / (int)cropImageInterval.Height * (int)cropImageInterval.Height;
                    rect.Width = (int)rect.Height / ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) * ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries);
                }

                // Pulling right or down keeps the anchor at the left or top. Pulling left or up
                // places the rectangle so its far edge sits on the anchor.
                if (dcrPoint.X <= p.X)
                {
                    if (displayImageSize.Width < rect.Right)
                    {
                        // When the rectangle passes the right edge, its width is cut to the space
                        // left, rounded down to a step but not below the minimum. It is then
                        // pinned to the edge.
                        rect.Width = (displayImageSize.Width - rect.Left) / (int)cropImageInterval.Width * (int)cropImageInterval.Width;
                        rect.Width = Math.Max((int)rect.Width, (int)minCropImageSize.Width);
                        rect.Height = (int)rect.Width / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries);
                        rect.X = displayImageSize.Width - rect.Width;
                    }
                }
                else
                {
                    // Dragging left puts the right edge on the anchor. If the left edge goes below
                    // 0, the width is cut to the anchor's x and pinned at 0.
                    rect.X = dcrPoint.X - rect.Width;
                    if (rect.Left < 0)
                    {
                        rect.Width = rect.Right / (int)cropImageInterval.Width * (int)cropImageInterval.Width;
                        rect.Width = Math.Max((int)rect.Width, (int)minCropImageSize.Width);
                        rect.Height = (int)rect.Width / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries);
                        rect.X = 0;
                    }
                }

                // xIsMoved records that the vertical fit rewrote the width, so the horizontal
                // position is worked out again below.
                bool xIsMoved = false;
                // Same fitting as the horizontal case, but height is cut and width is derived from
                // it.
                if (dcrPoint.Y <= p.Y)
                {
                    if (displayImageSize.Height < rect.Bottom)
                    {
                        rect.Height = (displayImageSize.Height - rect.Top) / (int)cropImageInterval.Height * (int)cropImageInterval.Height;
                        rect.Height = Math.Max((int)rect.Height, (int)minCropImageSize.Height);
                        rect.Width = (int)rect.Height / ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) * ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries);
                        rect.Y = displayImageSize.Height - rect.Height;
                        xIsMoved = true;
                    }
                }
                else
                {
                    rect.Y = dcrPoint.Y - rect.Height;
                    if (rect.Top < 0)
                    {
                        rect.Height = rect.Bottom / (int)cropImageInterval.Height * (int)cropImageInterval.Height;
                        rect.Height = Math.Max((int)rect.Height, (int)minCropImageSize.Height);
                        rect.Width = (int)rect.Height / ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) * ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries);
                        rect.Y = 0;
                        xIsMoved = true;
                    }
                }

                // A narrower width from the vertical fit moves the right edge. The rectangle is
                // pinned again to the display edge or to the anchor.
                if (xIsMoved)
                {
                    if (dcrPoint.X <= p.X)
                    {
                        if (displayImageSize.Width < rect.Right)
                        {
                            rect.X = displayImageSize.Width - rect.Width;
                        }
                    }
                    else
                    {
                        rect.X = dcrPoint.X - rect.Width;
                        if (rect.Left < 0)
                        {
                            rect.X = 0;
                        }
                    }
                }
                #endregion

                //防止出现剪切外框超出最小限制尺寸
                if (rect.Width < minCropImageSize.Width)
                {
                    // Too small to use: the rectangle is collapsed so the release treats the
                    // gesture as a click.
                    Control_CommonControl_DrawingOperationFrame.RectValue = new Rect(Control_CommonControl_DrawingOperationFrame.RectValue.Location, new Size());
                    return;
                }
                // The drawing frame shows the fitted rectangle. It becomes the real frame only on
                // release.
                Control_CommonControl_DrawingOperationFrame.RectValue = rect;
            }
            else
            {
                // Before the threshold, or without control right, the drawing rectangle stays
                // collapsed at its start point.
                Control_CommonControl_DrawingOperationFrame.RectValue = new Rect(Control_CommonControl_DrawingOperationFrame.RectValue.Location, new Size());
            }
        }

        /// <summary>
        /// 进入到剪切框后设置FlameBorder为蓝色
        /// </summary>
        private void OperationFrameDragEnterCompleted()
        {
            // The leave handler is added on each enter and removes itself when it runs, so every
            // enter is paired with one leave.
            Control_CommonControl_OperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.BLUE];
            Control_CommonControl_OperationFrame.DragLeaveCompleted += OperationFrameDragLeaveCompleted;
        }

        /// <summary>
        /// 离开剪切框后改变剪切外框，便设置FlameBorder为透明，并变更论控信息
        /// </summary>
        private void OperationFrameDragLeaveCompleted()
        {
            // Removed first so a repeated leave event cannot run the update twice.
            Control_CommonControl_OperationFrame.DragLeaveCompleted -= OperationFrameDragLeaveCompleted;
            Control_CommonControl_OperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.TRANSPARENT];

            // The visible frame is updated before the command, because OperateCameraControl reads
            // the visible frame's rectangle.
            ChangeTrimImage();
            OperateCameraControl();
        }

        /// <summary>
        /// 剪切条移动完成后实施摄像机Pan/Tilt/Zoom变更
        /// </summary>
        private void OperationFrameDragMoveCompleted()
        {
            //切割外框不在移动中
            if (!Control_CommonControl_OperationFrame.IsMoving)
            {
                //切割外框移动前后的中心点坐标
                Point midPointOld = new Point((Control_CommonControl_OperationFrame.OldRect.X + Control_CommonControl_OperationFrame.OldRect.Width / 2), Control_CommonControl_OperationFrame.OldRect.Y + Control_CommonControl_OperationFrame.OldRect.Height / 2);

                // After a resize, the new size is centred where the old rectangle's centre was,
                // then clamped into the movable region. Old (100,50,200,112) has centre (200,106);
                // size 120x68 then starts at (140,72).
                Size sizeRect = new Size(Control_CommonControl_OperationFrame.RectValue.Width, Control_CommonControl_OperationFrame.RectValue.Height);
                Rect movableRegion = Control_CommonControl_OperationFrame.MovableRegion;
                // Math.Max keeps the left and top edges inside the region. Math.Min then pulls the
                // rectangle back so its right and bottom edges fit as well.
                Control_CommonControl_OperationFrame.RectValue = new Rect(
                    new Point(
                        Math.Min(Math.Max(midPointOld.X - sizeRect.Width / 2, movableRegion.Left), movableRegion.Right - sizeRect.Width),
                        Math.Min(Math.Max(midPointOld.Y - sizeRect.Height / 2, movableRegion.Top), movableRegion.Bottom - sizeRect.Height)
                    ),
                    sizeRect
                );
            }
            else
            {
                // While moving, only the corner is snapped to the position grid. The size stays
                // unchanged.
                Control_CommonControl_OperationFrame.RectValue = new Rect(AdjustFramePosition(Control_CommonControl_OperationFrame.RectValue.Location), Control_CommonControl_OperationFrame.RectValue.Size);
            }
        }

        /// <summary>
        /// 调整剪切操作框的座标位置，遵循剪切间隔距离，鼠标拖拽操作后座标Point向近处靠近。
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private Point AdjustFramePosition(Point position)
        {
            // The point is clamped to the display and each axis is rounded to the nearest grid
            // multiple, with a tie rounding down. With a step of 3, X 7 goes to 6 and X 8 goes to
            // 9. With a step of 0 (sizes not received yet) the clamped point is returned as is.
            position = new Point(Math.Min(Math.Max(position.X, 0), displayImageSize.Width), Math.Min(Math.Max(position.Y, 0), displayImageSize.Height));
            // Before ReceiveImageSizeInfoCompleted the steps are 0. Skipping the rounding here
            // also avoids a division by zero.
            if (cropImagePositionHorizontalInterval == 0 || cropImagePositionVarticalInterval == 0)
            {
                return position;
            }
            // Cutting to int drops fractions before rounding. For example, x = 7.9 is treated as
            // 7.
            int newX = (int)position.X;
            int position1 = newX / cropImagePositionHorizontalInterval * cropImagePositionHorizontalInterval;
            if ((position1 + cropImagePositionHorizontalInterval) - newX < (newX - position1))
            {
                position1 = position1 + cropImagePositionHorizontalInterval;
            }
            // The vertical step (see cropImagePositionVarticalInterval) is used for y the same way
            // as the horizontal step is used for x.
            int newY = (int)position.Y;
            int position2 = newY / cropImagePositionVarticalInterval * cropImagePositionVarticalInterval;
            if ((position2 + cropImagePositionVarticalInterval) - newY < (newY - position2))
            {
                position2 = position2 + cropImagePositionVarticalInterval;
            }
            return new Point(position1, position2);
        }

        /// <summary>
        /// 摄照控制变更后的数值变更
        /// </summary>
        private void ChangeTrimImage()
        {
            // The visible frame, its inner area, the centre marker and the size label all follow
            // the editable frame.
            Control_CommonControl_VisibleFrame.RectValue = Control_CommonControl_OperationFrame.RectValue;
            // The area is set 2 px inside on every side, matching the border thickness of 2. The
            // width and height cannot go below 0.
            Control_CommonControl_VisibleFrameArea.RectValue = new Rect(Control_CommonControl_OperationFrame.RectValue.X + 2, Control_CommonControl_OperationFrame.RectValue.Y + 2, Math.Max(Control_CommonControl_OperationFrame.RectValue.Width - 4, 0), Math.Max(Control_CommonControl_OperationFrame.RectValue.Height - 4, 0));
            // Places the marker group so its centre sits on the frame's centre. Its right and
            // bottom margins are kept.
            Control_Grid_CenterMarkerGroup.Margin = new Thickness(
                Control_CommonControl_VisibleFrame.RectValue.X + Control_CommonControl_VisibleFrame.RectValue.Width / 2 - Control_Grid_CenterMarkerGroup.Width / 2,
                Control_CommonControl_VisibleFrame.RectValue.Y + Control_CommonControl_VisibleFrame.RectValue.Height / 2 - Control_Grid_CenterMarkerGroup.Height / 2,
                Control_Grid_CenterMarkerGroup.Margin.Right,
                Control_Grid_CenterMarkerGroup.Margin.Bottom);
            // The size is shown in receive pixels by undoing the display scale. In FullHD, 480
            // display pixels show as 480 * 4 / 1 = 1920.
            Control_Label_TrimImageSize.Content = string.Format((string)AdminViewerResource.GetResource("Other_ViewerDigitalPTZImageSize"), (int)(Control_CommonControl_VisibleFrame.RectValue.Width * receiveImageWidthRatio / displayImageWidthRatio), (int)(Control_CommonControl_VisibleFrame.RectValue.Height * receiveImageWidthRatio / displayImageWidthRatio));
        }

        /// <summary>
        /// 摄照控制变更后的处理
        /// </summary>
        private void OperateCameraControl()
        {
            // No delegate means no command. Without control right, a command with null parameters
            // is sent.
            if (ControlCamera != null)
            {
                if (this.currentCameraInformation.IsControlRight)
                {
                    // Display values are turned back into receive pixels (width * receive /
                    // display). The height comes from the aspect ratio, not from the drawn height.
                    // Pan, tilt and zoom are then clamped to the camera's limits before sending.
                    if (this.isFillCameraInformation)
                    {
                        //Zoom允许最大值
                        int maxZoom = currentCameraInformation.DigitalPTZZoomMovableLimitMax;
                        //图片剪切务界格宽信息（按最优画面比率换算）
                        int trimingWidth = (int)Control_CommonControl_VisibleFrame.RectValue.Width * receiveImageWidthRatio / displayImageWidthRatio;
                        //画面剪切界限高信息
                        int trimingHeight = trimingWidth / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(this.videoSeries) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(this.videoSeries);
                        //画面剪切左上坐标值横位
                        int trimingX = (int)Control_CommonControl_VisibleFrame.RectValue.X * receiveImageWidthRatio / displayImageWidthRatio;
                        //画面剪切左上坐标值纵位
                        int trimingY = (int)Control_CommonControl_VisibleFrame.RectValue.Y * receiveImageWidthRatio / displayImageWidthRatio;
                        //计算Pan值
                        int intPan = ValueConversionForDigitalPTZ.XToPan(trimingX, trimingWidth, maxZoom, this.videoSeries);
                        //计算Tilt值
                        int intTilt = ValueConversionForDigitalPTZ.YToTilt(trimingY, trimingHeight, maxZoom, this.videoSeries);
                        //计算Zoom值
                        int intZoom = ValueConversionForDigitalPTZ.WidthToZoom(trimingWidth, maxZoom, this.videoSeries);
                        //Pan的限制位于允许设置的范围内
                        intPan = Math.Min(Math.Max(intPan, this.currentCameraInformation.DigitalPTZPanMovableLimitMin), this.currentCameraInformation.DigitalPTZPanMovableLimitMax);
                        //Tilt的限制位于允许设置的范围内
                        intTilt = Math.Min(Math.Max(intTilt, this.currentCameraInformation.DigitalPTZTiltMovableLimitMin), this.currentCameraInformation.DigitalPTZTiltMovableLimitMax);
                        //Zoom的限制位于允许设置的范围内
                        intZoom = Math.Min(Math.Max(intZoom, this.currentCameraInformation.DigitalPTZZoomMovableLimitMin), this.currentCameraInformation.DigitalPTZZoomMovableLimitMax);

                        // The delegate receives the values as strings.
                        ControlCameraParameter controlParameter = new ControlCameraParameter()
                        {
                            Pan = intPan.ToString(),
                            Tilt = intTilt.ToString(),
                            Zoom = intZoom.ToString(),
                        };
                        //执行摄照机控制
                        this.ControlCamera(false, controlParameter);
                    }
                }
                else
                {
                    // Called when the camera has not granted control right. A frame the user has
                    // just changed is not turned into pan, tilt or zoom in this case.
                    this.ControlCamera(false, null);
                }
            }
        }

        /// <summary>
        /// 计算剪切格子的最终数值（宽度+高度）
        /// </summary>
        /// <param name="width">剪切格子宽度</param>
        /// <param name="height">剪切格子高度</param>
        /// <param name="basePoint"></param>
        /// <param name="beforeOverPoint"></param>
        /// <param name="overPoint"></param>
        private void GetOperationFrameSize(ref double width, ref double height, Point basePoint, Point beforeOverPoint, Point overPoint)
        {
            //设置宽度
            width = (int)(width / this.cropImageInterval.Width) * this.cropImageInterval.Width;
            // The width is first rounded down to a whole resize step, then clamped to the crop
            // limits. Width 215 with step 30, min 60 and max 480 becomes 210.
            width = Math.Min(Math.Max(width, this.minCropImageSize.Width), this.maxCropImageSize.Width);

            // If the snapped width is smaller than the current one, it is thrown away when
            // beforeOverPoint lies between basePoint and overPoint on either axis. That means the
            // point moved away from basePoint, so the frame does not shrink while it is pulled
            // outward.
            if (width < Control_CommonControl_OperationFrame.RectValue.Width)
            {
                if (
                    (overPoint.X < beforeOverPoint.X && beforeOverPoint.X < basePoint.X) ||
                    (basePoint.X < beforeOverPoint.X && beforeOverPoint.X < overPoint.X) ||
                    (overPoint.Y < beforeOverPoint.Y && beforeOverPoint.Y < basePoint.Y) ||
                    (basePoint.Y < beforeOverPoint.Y && beforeOverPoint.Y < overPoint.Y)
                )
                {
                    width = (int)Control_CommonControl_OperationFrame.RectValue.Width;
                }
            }
            else
            {
                // The opposite case: a larger snapped width is thrown away when overPoint lies
                // between basePoint and beforeOverPoint, meaning the point moved back toward
                // basePoint.
                if (Control_CommonControl_OperationFrame.RectValue.Width < width)
                {
                    if (
                        (beforeOverPoint.X < overPoint.X && overPoint.X < basePoint.X) ||
                        (basePoint.X < overPoint.X && overPoint.X < beforeOverPoint.X) ||
                        (beforeOverPoint.Y < overPoint.Y && overPoint.Y < basePoint.Y) ||
                        (basePoint.Y < overPoint.Y && overPoint.Y < beforeOverPoint.Y))
                    {
                        width = (int)Control_CommonControl_OperationFrame.RectValue.Width;
                    }
                }
            }
            // The height always follows the final width through the aspect ratio. Multiplying
            // before dividing keeps more precision than the divide-first order used elsewhere.
            height = width * ValueConversionForDigitalPTZ.GetCropImageHeightRatio(videoSeries) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio(videoSeries);
        }

        #endregion
    }
}
