using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using Selnevel.Common.Control;
using System.Windows.Input;

namespace Selnevel.AdminTool.AdminViewer.Control
{

    /// <summary>
    /// ViewerPTZ tab Control
    /// </summary>
    public partial class ViewerPTZControl : UserControl
    {
        private enum PreviewFrameColor
        {
            BLUE,
            ORANGE,
            TRANSPARENT
        }

        #region Delegate

        public delegate void ChangeViewerPTZStateDelegate(Rect trimRect);
        public delegate bool SetTrimCoordinatesDelegate(int x, int y);
        public delegate bool SetTrimSizeDelegate(Size trimSize);

        #endregion

        #region Property for OuterDelegate
        
        public ChangeViewerPTZStateDelegate ChangeViewerPTZState;

        #endregion

        #region Property related to control

        /// <summary> Constraints related to the trimming image Width maximum value</summary>
        public static int MaxTrimImageWidth { get; private set; }

        /// <summary> Constraints related to the trimming image Height maximum value</summary>
        public static int MaxTrimImageHeight { get; private set; }

        /// <summary> constraints related to the trimming image Width lower limit</summary>
        public static int MinTrimImageWidth { get; private set; }

        /// <summary> Constraints related to the trimming image Height lower limit</summary>
        public static int MinTrimImageHeight { get; private set; }

        #endregion

        #region Image Source

        /// <summary> Value to draw shooting image </summary>
        public BitmapImage Source { set { Control_Image_Live.Source = value; } }

        /// <summary> Value to draw panoramic image</summary>
        public BitmapSource BmpSource { set { Control_Image_Live.Source = value; } }

        #endregion

        # region Property in relation to the image frame

        /// <summary>Color of preview frame at Administer Viewer</summary>
        static readonly ReadOnlyCollection<Brush> PREVIEW_FRAME_COLOR = Array.AsReadOnly<Brush>(new Brush[] { 
            new SolidColorBrush(new Color() { R = 0x00, G = 0xCC, B = 0xFF, A = 0xFF }),
            new SolidColorBrush(new Color() { R = 0xFF, G = 0x99, B = 0x00, A = 0xFF }), 
            Brushes.Transparent });

        /// <summary>View mode of frame for trimming</summary>
        public bool IsViewerPTZMode { get; private set; }

        /// <summary>
        /// Size of shooting image Get from the set value to deal with the various resolution
        /// If the set value is in the same resolution as the previous, Do not resize
        /// </summary>
        public Size ReceiveImageSize
        {
            private get { return _receiveImageSize; }
            set
            {
                _receiveImageSize = value;
                var oldIsWideSize = isWideSize;
                // Any size whose width is not exactly Height / 3 * 4 counts as wide. With 640x480,
                // 480 / 3 * 4 = 640 gives 4:3; with 1920x1080, 1080 / 3 * 4 = 1440 gives 16:9.
                isWideSize = _receiveImageSize.Width == _receiveImageSize.Height / 3 * 4 ? false : true;
                // Limits, grid size and the frame are reset only when the aspect class changes, so
                // a new size in the same class keeps the user's trimming area.
                if (oldIsWideSize != isWideSize)
                {
                    SetControlSize(isWideSize);
                    _aspectRaito = isWideSize ? new Size(16, 9) : new Size(4, 3);
                }
                // The label is refreshed on every set, because the pixel size shown depends on the
                // received width even when the aspect class is unchanged.
                SetTrimImageSizeToLabel();
            }
        }

        /// <summary>Whether or not to draw the preview frame for the first time? </summary>
        private bool isFirstRunning = true;

        /// <summary>Aspect ratio of frame for trimming</summary>
        private bool isWideSize = true;

        /// <summary>Aspect ratio of frame for trimming</summary>
        private Size _aspectRaito = new Size(16, 9);

        /// <summary>Receiving size of image</summary>
        private Size _receiveImageSize = Size.Empty;

        /// <summary>Start position of the drag for the preview frame</summary>
        private Point dragStartPoint = new Point();
        #endregion

        #region Initialize process

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewerPTZControl()
        {
            InitializeComponent();

            //Setting of OperationFrame
            Control_CommonControl_OperationFrame.BorderThickness = 2;
            // The operation frame border stays transparent until a drag starts on it;
            // OperationFrameDragEnterCompleted turns it blue and the leave handler clears it
            // again.
            Control_CommonControl_OperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.TRANSPARENT];
            Control_CommonControl_OperationFrame.DragEnterCompleted += OperationFrameDragEnterCompleted;
            Control_CommonControl_OperationFrame.DragLeaveCompleted += OperationFrameDragLeaveCompleted;
            Control_CommonControl_OperationFrame.MovableRegion = new Rect(0, 0, Control_Image_Live.Width, Control_Image_Live.Height);

            //Setting of preview frame
            Control_UserControl_DrawingOperationFrame.BorderThickness = 2;
            Control_UserControl_DrawingOperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.TRANSPARENT];
            // The static limits are still at their defaults here because they are assigned further
            // down, so these values are reapplied later by SetControlSize.
            Control_UserControl_DrawingOperationFrame.MaxWidth = MaxTrimImageWidth;
            Control_UserControl_DrawingOperationFrame.MaxHeight = MaxTrimImageHeight;
            Control_UserControl_DrawingOperationFrame.AspectRatio =  (double)MaxTrimImageHeight / (double)MaxTrimImageWidth;

            //Setting of visible frame
            Control_CommonControl_VisibleFrame.BorderThickness = 2;
            Control_CommonControl_VisibleFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.ORANGE];

            //Setting of controls size
            MinTrimImageHeight = 9;
            MinTrimImageWidth = 16;
            MaxTrimImageHeight = 270;
            MaxTrimImageWidth = 480;

        }

        /// <summary>
        /// Initialize process at Close Camera
        /// </summary>
        public void CloseCameraProcess()
        {
            SetControlSize(true);
            // This runs after SetControlSize(true), so the frame spans the full 480x270 wide area.
            Control_CommonControl_OperationFrame.RectValue = new Rect(0, 0, MaxTrimImageWidth, MaxTrimImageHeight);
            dragStartPoint = new Point();
            // This also calls ChangeTrimImage, so the host gets Rect.Empty once PTZ mode is off.
            ChangeViewerPTZMode(false);
            Control_Image_Live.Source = null;
            isWideSize = true;
            _aspectRaito = new Size(16, 9);
            _receiveImageSize = Size.Empty;
            // The next click on the picture runs the one-time first-click setup again.
            isFirstRunning = true;
        }

        #endregion

        #region PropertySetting method

        /// <summary>
        /// Set size to frame for trimming
        /// At that point, keep the center of the original frame
        /// </summary>
        /// <param name="trimSize">Size of trimming area</param>
        /// <returns>The result of whether or not it was set</returns>
        public bool SetTrimSize(Size trimSize)
        {
            // Size.Empty has negative infinite dimensions and cannot be placed, so it is rejected
            // instead of used.
            if (trimSize == Size.Empty) return false;
            // The position moves back by half the size growth so the center stays fixed, and is
            // clamped at 0. For example, X 100 at width 120 resized to 240 gives X 40.
            var x = Math.Max(Control_CommonControl_OperationFrame.RectValue.X - (trimSize.Width - Control_CommonControl_OperationFrame.RectValue.Width) / 2, 0);
            var y = Math.Max(Control_CommonControl_OperationFrame.RectValue.Y - (trimSize.Height - Control_CommonControl_OperationFrame.RectValue.Height) / 2, 0);
            // The Min keeps the right and bottom edges inside the picture, and it is applied after
            // the Max. A trim size larger than the maximum therefore produces a negative origin.
            Control_CommonControl_OperationFrame.RectValue = new Rect(Math.Min(x, MaxTrimImageWidth - trimSize.Width),
                Math.Min(y, MaxTrimImageHeight - trimSize.Height), trimSize.Width, trimSize.Height);
            ChangeTrimImage();
            return true;
        }

        /// <summary>
        /// Set trimming coordinate to frame for trimming
        /// </summary>
        /// <param name="x">Setting coordinates value of trimming area X</param>
        /// <param name="y">Setting coordinates value of trimming area Y</param>
        /// <returns>The result of whether or not it was set</returns>
        public bool SetTrimCoordinates(int x, int y)
        {
            var isSet = false;

            // Int32.MinValue means "leave this axis unchanged", so the host can set X or Y on its
            // own.
            if (x != Int32.MinValue)
            {
                if (x < 0)
                {
                    x = 0;
                }
                // The clamp uses the visible frame width. It matches the operation frame only
                // because ChangeTrimImage copies one into the other.
                if (x > MaxTrimImageWidth - Control_CommonControl_VisibleFrame.RectValue.Width)
                {
                    // The width is truncated to int, so a fractional width can leave the right
                    // edge up to one pixel outside the maximum.
                    x = MaxTrimImageWidth - (int)Control_CommonControl_VisibleFrame.RectValue.Width;
                }
                isSet = true;
            }
            else
            {
                x = (int)Control_CommonControl_OperationFrame.RectValue.X;
            }

            if (y != Int32.MinValue)
            {
                if (y < 0)
                {
                    y = 0;
                }
                else if (y > MaxTrimImageHeight - Control_CommonControl_VisibleFrame.RectValue.Height)
                {
                    y = MaxTrimImageHeight - (int)Control_CommonControl_VisibleFrame.RectValue.Height;
                }
                isSet = true;
            }
            else
            {
                y = (int)Control_CommonControl_OperationFrame.RectValue.Y;
            }
            if (isSet == true)
            {
                // The size is kept, and only the position changes.
                Control_CommonControl_OperationFrame.RectValue = new Rect(x, y,
                    Control_CommonControl_OperationFrame.RectValue.Width, Control_CommonControl_OperationFrame.RectValue.Height);
                ChangeTrimImage();
            }
            return isSet;
        }

        #endregion

        #region Control interlocking method

        /// <summary>
        /// Transition to View Digital PTZ mode / normal Administer Viewer mode
        /// </summary>
        /// <param name="isEnablePTZMode">To Digital PTZ mode if true</param>
        public void ChangeViewerPTZMode(bool isEnablePTZMode)
        {
            IsViewerPTZMode = isEnablePTZMode;
            ChangeTrimImage();
        }

        /// <summary>
        /// Supplied to the label size of the image when changing the trimming area
        /// </summary>
        private void SetTrimImageSizeToLabel()
        {
            if(ReceiveImageSize != Size.Empty)
            {
                // The height is derived from the received width and the aspect ratio, not from the
                // received height. At 1920 wide and 16:9, 1920*9/16 = 1080, and 1080/270 = 4
                // pixels per screen pixel.
                Control_Label_TrimImageSize.Content = string.Format((String)AdminViewerResource.GetResource("Other_ViewerDigitalPTZImageSize"),
                    Math.Round(ReceiveImageSize.Width / MaxTrimImageWidth * Control_CommonControl_VisibleFrame.RectValue.Width),
                    Math.Round(ReceiveImageSize.Width * (int)_aspectRaito.Height / (int)_aspectRaito.Width / MaxTrimImageHeight * Control_CommonControl_VisibleFrame.RectValue.Height));
            }
        }

        #endregion

        #region Preview frame setting process

        /// <summary>
        /// When mouse button is up, adjusted to the size of the frame with the preview operation
        /// </summary>
        /// <param name="sender">Render target</param>
        /// <param name="e">Mouse event</param>
        private void Control_Grid_Live_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The move and up handlers are attached only while drawing, so they are detached on
            // every release to avoid being attached twice on the next press.
            Control_Grid_Live.PreviewMouseMove -= Control_Grid_Live_PreviewMouseMove;
            Control_Grid_Live.PreviewMouseLeftButtonUp -= Control_Grid_Live_PreviewMouseLeftButtonUp;

            //Change only the position when only clicked
            var rect = Control_UserControl_DrawingOperationFrame.RectValue;
            var size = rect.Size;
            // A drawn rectangle of zero size means the press was a plain click, or SetRectValue
            // collapsed the rectangle for being below the minimum. In that case the frame is moved
            // to the click point instead.
            if (!size.Equals(new Size()))
            {
                Control_CommonControl_OperationFrame.RectValue = Control_UserControl_DrawingOperationFrame.RectValue;
            }
            else
            {
                Control_CommonControl_OperationFrame.MoveByMouseClick(e.GetPosition(Control_Image_Live), e.GetPosition(Control_Image_Live));
            }

            Control_UserControl_DrawingOperationFrame.Visibility = System.Windows.Visibility.Hidden;
            Control_UserControl_DrawingOperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.TRANSPARENT];
            // The preview is reset to an empty rectangle so the next press starts from zero size.
            Control_UserControl_DrawingOperationFrame.RectValue = new Rect();
            Control_UserControl_DrawingOperationFrame.ReleaseMouseCapture();

            ChangeTrimImage();

        }

        /// <summary>
        /// When mouse button is down, it starts to select frame
        /// </summary>
        /// <param name="sender">Render target</param>
        /// <param name="e">Mouse event</param>
        private void Control_Grid_Live_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if( e == null)
            {
                return;
            }

            // Before the first click completes, the limits and frame are forced to the current
            // aspect class. The one-shot handler then decides whether a click inside the frame
            // shrinks it.
            if (isFirstRunning)
            {
                SetControlSize(isWideSize);
                Control_CommonControl_OperationFrame.PreviewMouseLeftButtonUp += Control_Grid_Live_FirstPreviewMouseLeftButtonUp;
            }

            //Simple movement operation by clicking
            var eventPosition = e.GetPosition(Control_Grid_Live);
            var rect = Control_CommonControl_OperationFrame.RectValue;
            double borderThickness = Control_CommonControl_OperationFrame.BorderThickness;
            // A click inside the frame, or within 2 pixels plus half the border around it, is left
            // to the operation frame's own move and resize handling, and no new rectangle is
            // drawn.
            if ((rect.X - borderThickness / 2 - 2 <= eventPosition.X && rect.X + rect.Width + borderThickness / 2 + 2 >= eventPosition.X)
                && (rect.Y - borderThickness / 2 - 2 <= eventPosition.Y && rect.Y + rect.Height + borderThickness / 2 + 2 >= eventPosition.Y))
            {
                return;
            }

            // Select frame operation
            dragStartPoint = e.GetPosition(Control_Grid_Live);
            Control_UserControl_DrawingOperationFrame.RectValue = new Rect(dragStartPoint, new Size());
            Control_UserControl_DrawingOperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.BLUE];
            Control_UserControl_DrawingOperationFrame.Visibility = System.Windows.Visibility.Visible;
            // The mouse is captured so the release is still received if the pointer leaves the
            // picture during the drag.
            Control_UserControl_DrawingOperationFrame.CaptureMouse();
            Control_Grid_Live.PreviewMouseMove += Control_Grid_Live_PreviewMouseMove;
            Control_Grid_Live.PreviewMouseLeftButtonUp += Control_Grid_Live_PreviewMouseLeftButtonUp;

        }

        /// <summary>
        /// If not moved at the time mouse button ups on the frame operations will makes a small area that has been translated to.
        /// </summary>
        /// <param name="sender">Render target</param>
        /// <param name="e">Mouse event</param>
        private void Control_Grid_Live_FirstPreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            Control_CommonControl_OperationFrame.PreviewMouseLeftButtonUp -= Control_Grid_Live_FirstPreviewMouseLeftButtonUp;

            isFirstRunning = false;
            var oldRect = Control_CommonControl_OperationFrame.OldRect;
            // This applies only when the first click on the full frame neither resized nor moved
            // it. That click then creates a quarter-size frame centered on the click point.
            if (!Control_CommonControl_OperationFrame.IsDraggingResize() && oldRect.Width == Control_CommonControl_OperationFrame.Width && oldRect.Height == Control_CommonControl_OperationFrame.Height)
            {
                var eventPosition = e.GetPosition(Control_Grid_Live);
                // Half of the quarter size, used to center the new frame. In wide mode that is
                // 60x33.75, giving a 120x67.5 frame.
                var position = new Point((double)MaxTrimImageWidth / 8, (double)MaxTrimImageHeight / 8);
                var startPointOfNewOperationFrame = new Rect((eventPosition.X - position.X),
                    (eventPosition.Y - position.Y), (double)MaxTrimImageWidth / 4, (double)MaxTrimImageHeight / 4);

                // Each edge is shifted back inside the picture. The frame size is only a quarter
                // of the picture, so fixing one side cannot push it past the opposite side.
                if (startPointOfNewOperationFrame.Left < 0)
                {
                    startPointOfNewOperationFrame = new Rect(0, startPointOfNewOperationFrame.Top,
                        (double)MaxTrimImageWidth / 4, (double)MaxTrimImageHeight / 4);
                }
                if (startPointOfNewOperationFrame.Top < 0)
                {
                    startPointOfNewOperationFrame = new Rect(startPointOfNewOperationFrame.Left, 0,
                       (double)MaxTrimImageWidth / 4, (double)MaxTrimImageHeight / 4);
                }
                if (startPointOfNewOperationFrame.Right > MaxTrimImageWidth)
                {
                    startPointOfNewOperationFrame = new Rect(startPointOfNewOperationFrame.Left - (startPointOfNewOperationFrame.Right - MaxTrimImageWidth), startPointOfNewOperationFrame.Top,
                        (double)MaxTrimImageWidth / 4, (double)MaxTrimImageHeight / 4);
                }
                if (startPointOfNewOperationFrame.Bottom > MaxTrimImageHeight)
                {
                   startPointOfNewOperationFrame = new Rect(startPointOfNewOperationFrame.Left,startPointOfNewOperationFrame.Top - (startPointOfNewOperationFrame.Bottom - MaxTrimImageHeight),
                        (double)MaxTrimImageWidth / 4, (double)MaxTrimImageHeight / 4);
                }

                Control_CommonControl_OperationFrame.RectValue = startPointOfNewOperationFrame;
                ChangeTrimImage();
            }

        }

        /// <summary>
        /// Resize process when dragging mouse in the drawing frame
        /// </summary>
        /// <param name="sender">Render target</param>
        /// <param name="e">Mouse event</param>
        private void Control_Grid_Live_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e == null)
            {
                Control_UserControl_DrawingOperationFrame.RectValue = new Rect(
                    Control_UserControl_DrawingOperationFrame.RectValue.Location, new Size());
                return;
            }

            var eventPosition = e.GetPosition(Control_Grid_Live);
            // When the pointer is back on the start point, the rectangle collapses to zero size,
            // and the release then counts as a click.
            if (!dragStartPoint.Equals(eventPosition))
            {
                Control_UserControl_DrawingOperationFrame.SetRectValue(dragStartPoint, eventPosition);
            }
            else
            {
                Control_UserControl_DrawingOperationFrame.RectValue = new Rect(Control_UserControl_DrawingOperationFrame.RectValue.Location,
                    new Size());
            }
        }

        /// <summary>
        /// Change the line color at the time drawing entry of frame for trimming
        /// </summary>
        void OperationFrameDragEnterCompleted()
        {
            Control_CommonControl_OperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.BLUE];
            // The frame's own drag state is reset each time a drag begins on it.
            Control_CommonControl_OperationFrame.Initialize();
        }

        /// <summary>
        /// Change the line color at the time drawing end of frame for trimming
        /// </summary>
        void OperationFrameDragLeaveCompleted()
        {
            Control_CommonControl_OperationFrame.BorderBrush = PREVIEW_FRAME_COLOR[(int)PreviewFrameColor.TRANSPARENT];
            ChangeTrimImage();
        }

        /// <summary>
        /// Change the trimming image in the area
        /// And change each frame to the changed image area
        /// </summary>
        private void ChangeTrimImage()
        {
            //Correction processing of trimming area
            var rect = Control_CommonControl_OperationFrame.RectValue;
            // A frame smaller than the minimum in either direction is enlarged to exactly the
            // minimum around its center. Its position is not clamped, so it can extend slightly
            // past an edge.
            if (rect.Width < MinTrimImageWidth || rect.Height < MinTrimImageHeight)
            {
                var center = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                rect.Width = MinTrimImageWidth;
                rect.Height = MinTrimImageHeight;
                rect.X = center.X - rect.Width / 2;
                rect.Y = center.Y - rect.Height / 2;
                Control_CommonControl_OperationFrame.RectValue = rect;
            }

            Control_CommonControl_VisibleFrame.RectValue = Control_CommonControl_OperationFrame.RectValue;
            // The inner area sits inside the border on every side. The Max keeps its size from
            // going negative on tiny frames.
            Control_CommonControl_VisibleFrameArea.RectValue = new Rect(Control_CommonControl_VisibleFrame.RectValue.X + Control_CommonControl_VisibleFrame.BorderThickness,
                Control_CommonControl_VisibleFrame.RectValue.Y + Control_CommonControl_VisibleFrame.BorderThickness, Math.Max(Control_CommonControl_VisibleFrame.RectValue.Width - Control_CommonControl_VisibleFrame.BorderThickness * 2, 0),
                Math.Max(Control_CommonControl_VisibleFrame.RectValue.Height - Control_CommonControl_VisibleFrame.BorderThickness * 2, 0));

            //Center marker is displayed in the center position of the frame
            Control_Grid_CenterMarkerGroup.Margin = new Thickness((Control_CommonControl_VisibleFrame.RectValue.X + Control_CommonControl_VisibleFrame.RectValue.Width / 2) - Control_Grid_CenterMarkerGroup.Width / 2,
                (Control_CommonControl_VisibleFrame.RectValue.Y + Control_CommonControl_VisibleFrame.RectValue.Height / 2) - Control_Grid_CenterMarkerGroup.Height / 2, Control_Grid_CenterMarkerGroup.Margin.Right, Control_Grid_CenterMarkerGroup.Margin.Bottom);

            SetTrimImageSizeToLabel();
           
            if (ChangeViewerPTZState != null)
            {
                //To the process on OuterShell of area trimmed
                ChangeViewerPTZState(IsViewerPTZMode ? Control_CommonControl_VisibleFrame.RectValue : Rect.Empty);
            }
        }

        /// <summary>
        /// Set the size for controls
        /// </summary>
        /// <param name="isWide">High Image Size if true</param>
        private void SetControlSize(bool isWide)
        {
            if (isWide)
            {
                MinTrimImageHeight = 9;
                MinTrimImageWidth = 16;
                MaxTrimImageHeight = 270;
                MaxTrimImageWidth = 480;
            }
            else
            {
                MinTrimImageHeight = 3;
                MinTrimImageWidth = 4;
                MaxTrimImageHeight = 360;
                MaxTrimImageWidth = 480;
            }

            // Static limits are assigned on the calling thread. The element updates are marshalled
            // to the UI thread because ReceiveImageSize may be set from another thread.
            Dispatcher.Invoke(new Action(delegate
            {
                Control_Grid_Live.Width = MaxTrimImageWidth;
                Control_Grid_Live.Height = MaxTrimImageHeight;
                Control_CommonControl_OperationFrame.MovableRegion = new Rect(0, 0, MaxTrimImageWidth, MaxTrimImageHeight);
                // Every change of aspect class resets the frame to the whole picture.
                Control_CommonControl_OperationFrame.RectValue = new Rect(0, 0, MaxTrimImageWidth, MaxTrimImageHeight);
                Control_UserControl_DrawingOperationFrame.MovableRegion = new Rect(0, 0, MaxTrimImageWidth, MaxTrimImageHeight);
                Control_UserControl_DrawingOperationFrame.MaxWidth = MaxTrimImageWidth;
                Control_UserControl_DrawingOperationFrame.MaxHeight = MaxTrimImageHeight;
                // The ratio is height over width: 270/480 = 0.5625 wide, 360/480 = 0.75 for 4:3.
                Control_UserControl_DrawingOperationFrame.AspectRatio = (double)MaxTrimImageHeight / (double)MaxTrimImageWidth;

            }));
        }
        #endregion
    }
}
