/*
 * Links a panorama thumbnail to a camera's pan/tilt/zoom presets: a yellow preview frame the user
 * drags or clicks shows the target view, and a visible-area frame shows the configured viewing
 * limits. CameraInformationCompleted reads camera limits and panorama geometry and passes them to
 * the update handlers on the dispatcher thread. The constructor hooks SetVisibleAreaFrame to both
 * area updates, so the limit frame, the preview frame's movable region and its maximum size are
 * rebuilt whenever either changes. User moves go through PreviewFrameDraggedOrMoved, which
 * converts the frame into clamped pan/tilt/zoom values and pushes them out through SetPTZValue and
 * SetButtonStatus; SetPreviewFrame does the reverse, placing the frame from given values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Selnevel.AdminTool.Preset.Tools;
using Selnevel.Common.Control;

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// Panorama thumbnail page of SettingPanoramaControl
    /// </summary>
    public partial class SettingPanoramaControl : PanoramaControl
    {
        #region - Propaty / Field -
        /// <summary>
        /// Receives every PTZ value the user picks on the panorama; SetPreviewFrame returns at once
        /// while it is null, and drags only notify out when it is set.
        /// </summary>
        public SettingControl.SetPTZValueDelegate SetPTZValue;
        public SettingControl.SetButtonStatusDelegate SetButtonStatus;
        /// <summary>
        /// Called with no null check by the mouse handlers, SetPreviewFrame and SetPreviewStatus,
        /// so it must be assigned before the control gets input or those calls.
        /// </summary>
        public SettingMasterControl.IsPresetModeDelegate IsPresetMode;

        /// <summary>
        /// Set on a mouse move with the left button held and cleared on a move without it; the move
        /// handler reads it before updating it, so it reflects the previous move event.
        /// </summary>
        bool isMouseLeftButtonDown = false;

        /// <summary>
        /// Set-only switch for dragging and resizing the preview frame together; the
        /// left-button-down handler turns it on in preset mode and mouse leave turns it off.
        /// </summary>
        private bool IsPreviewFrameControlable
        {
            set
            {
                Control_CommonControl_PreviewFrame.IsMovable = value;
                Control_CommonControl_PreviewFrame.IsResizeable = value;
            }
        }

        /// <summary>
        /// Last PTZ value shown by the preview frame, updated by drags and by SetPreviewFrame;
        /// SetVisibleAreaFrameColor tests it against the visible-area limits.
        /// </summary>
        private PresetPTZInfo PreviewFrameInfo { get; set; }

        /// <summary>
        /// The movable region on Control_CommonControl_PreviewFrame of thumbnailZmax
        /// </summary>
        private Rect movableRegionOfMaxWide = Rect.Empty;

        /// <summary>
        /// Parameter names read from the camera; the position of each name must match
        /// cameraInfoParametersType and the CameraInfoParameter enum, because
        /// CameraInformationCompleted casts result index i to that enum.
        /// </summary>
        private static string[] cameraInfoParameters =
        {
            "v.list",
            "c.1.zoom.d",
            "c.1.zoom.limit.min",
            "c.1.zoom.limit.max",
            "c.1.pan.limit.min",
            "c.1.pan.limit.max",
            "c.1.tilt.limit.min",
            "c.1.tilt.limit.max",
            "c.1.panorama.1.view",
            "c.1.panorama.1.image"
        };
        /// <summary>
        /// Type each value in cameraInfoParameters is read as, in the same order; the casts in
        /// CameraInformationCompleted depend on these types.
        /// </summary>
        private static Type[] cameraInfoParametersType = 
        {
            typeof(string), 
            typeof(int), 
            typeof(int), 
            typeof(int), 
            typeof(int), 
            typeof(int), 
            typeof(int), 
            typeof(int), 
            typeof(Rect), 
            typeof(string)
        };
        /// <summary>
        /// Member order equals the index of each entry in cameraInfoParameters, so entries must be
        /// added in the same place in all three lists.
        /// </summary>
        private enum CameraInfoParameter
        {
            VideoList,
            ZoomDigitalBoundary,
            ZoomLimitMin,
            ZoomLimitMax,
            PanLimitMin,
            PanLimitMax,
            TiltLimitMin,
            TiltLimitMax,
            PanoramaView,
            PanoramaImage,
        }

        /// <summary>
        /// Starts true, so SetMouseUpEvent(true) does nothing until a call with false has detached
        /// the mouse-up handler.
        /// </summary>
        private bool isMouseUpEventRegist = true;
        #endregion

        /// <summary>
        /// construct method
        /// </summary>
        public SettingPanoramaControl()
        {
            InitializeComponent();
            PreviewFrameInfo = new PresetPTZInfo();

            // regist events MovableAreaInfoUpdated and VisibleAreaInfoUpdated
            MovableAreaInfoUpdated += SetVisibleAreaFrame;
            // Both updates rebuild the same frames because the limit frame is drawn from the
            // movable-area data clipped by the visible-area data.
            VisibleAreaInfoUpdated += SetVisibleAreaFrame;
        }

        /// <summary>
        /// Call back function from WVHTTP
        /// </summary>
        public override void CameraInformationCompleted(Common.NetWork.WVHttp.CameraInformation cameraInfo)
        {
            Common.NetWork.WVHttp.CameraInformation.CameraOperator[] resultOperator;
            // result[i] holds the value of cameraInfoParameters[i] converted to
            // cameraInfoParametersType[i]; a null entry is skipped below, leaving that field at
            // its initial value.
            object[] result = cameraInfo.GetLastCameraInformationArray(
                cameraInfoParameters, 
                cameraInfoParametersType,
                out resultOperator
                );

            MovableAreaInfo infoTemp = new MovableAreaInfo();
            Rect panoramaView = Rect.Empty;
            Size panoramaImage = Size.Empty;
            // int.MinValue marks a value the camera did not report; these two are needed only to
            // choose ZoomMin after the loop.
            int zoomDigitalBoundry = int.MinValue;
            int zoomLimitMin = int.MinValue;

            for (int index = 0; index < result.Length; index++)
            {
                if(result[index]!=null)
                {
                    switch ((CameraInfoParameter)index)
                    {
                        case CameraInfoParameter.VideoList :
                            // IsHD is set false when the video list contains this exact entry and
                            // true otherwise.
                            infoTemp.IsHD = !((string)result[index]).Contains("jpg:1280x960");
                            break;
                        case CameraInfoParameter.ZoomDigitalBoundary:
                            zoomDigitalBoundry = (int)result[index];
                            break;
                        case CameraInfoParameter.ZoomLimitMin :
                            zoomLimitMin = (int)result[index];
                            break;
                        case CameraInfoParameter.ZoomLimitMax :
                            infoTemp.ZoomMax = (int)result[index];
                            break;
                        case CameraInfoParameter.PanLimitMin :
                            infoTemp.PanMin = (int)result[index];
                            break;
                        case CameraInfoParameter.PanLimitMax :
                            infoTemp.PanMax = (int)result[index];
                            break;
                        case CameraInfoParameter.TiltLimitMin :
                            infoTemp.TiltMin = (int)result[index];
                            break;
                        case CameraInfoParameter.TiltLimitMax :
                            infoTemp.TiltMax = (int)result[index];
                            break;
                        case CameraInfoParameter.PanoramaView :
                            panoramaView = (Rect)result[index];
                            break;
                        case CameraInfoParameter.PanoramaImage:
                            // Splitting on ":" and "x" with empty entries removed turns "640x480"
                            // into ["640", "480"], giving Size(640, 480); with fewer than two
                            // pieces the size stays Empty.
                            string sizeStr = (string)result[index];
                            string[] sizeStrArr = sizeStr.Split(new string[] { ":", "x" } , 
                                StringSplitOptions.RemoveEmptyEntries);
                            if (sizeStrArr.Length >= 2 
                                && sizeStrArr[0] != null && sizeStrArr[1] != null)
                            {
                                panoramaImage = new Size(int.Parse(sizeStrArr[0]),
                                    int.Parse(sizeStrArr[1]));
                            }
                            break;
                        default :
                            break;
                    }
                }
            }

            // Movable-area handlers are called only when some limit was filled in and someone is
            // listening.
            if (!infoTemp.IsEmpty && MovableAreaInfoUpdated != null)
            {
                // Example: boundary 6000 with ZoomMax 6000 gives ZoomMin = zoomLimitMin; boundary
                // 3000 with ZoomMax 6000 gives ZoomMin = 3000.
                infoTemp.ZoomMin = (zoomDigitalBoundry == infoTemp.ZoomMax) ? zoomLimitMin : zoomDigitalBoundry;
                Dispatcher.Invoke(new UpdateMovableAreaInfoCompleted(MovableAreaInfoUpdated), infoTemp);
            }
            // Panorama data is forwarded if either the view rectangle or the image size arrived,
            // so the handler may receive one of them still Empty.
            if (!panoramaView.IsEmpty || !panoramaImage.IsEmpty)
            {
                if (PanoramaInfoUpdated != null)
                {
                    // Dispatcher.Invoke runs the update and the frame rebuild on the control's
                    // dispatcher thread and blocks until both finish; the rebuild follows because
                    // the frames are placed in panorama coordinates.
                    Dispatcher.Invoke((Action)(() =>
                    {
                        PanoramaInfoUpdated(panoramaView, panoramaImage);
                        SetVisibleAreaFrame(null);
                    }));
                }
            }
        }

        /// <summary>
        /// Loaded method
        /// </summary>
        private void Control_UserControl_SettingPanoramaControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching itself makes this setup run once, even if Loaded fires again when the
            // control is re-added to the visual tree.
            Loaded -= Control_UserControl_SettingPanoramaControl_Loaded;

            Control_CommonControl_VisibleAreaFrame.BorderThickness = 1.5;
            Control_CommonControl_PreviewFrame.BorderThickness = 1.5;

            Control_CommonControl_PreviewFrame.BorderBrush = Brushes.Yellow;

            // Drag enter narrows the movable region to the frame's current size, drag leave
            // restores it, and a finished drag or move recomputes the PTZ value.
            Control_CommonControl_PreviewFrame.DragEnterCompleted += PreviewFrameDragEnterCompleted;
            Control_CommonControl_PreviewFrame.DragLeaveCompleted += PreviewFrameDragLeaveCompleted;
            Control_CommonControl_PreviewFrame.DragMoveCompleted += PreviewFrameDraggedOrMoved;
        }

        /// <summary>
        /// DragEnter method of Control_CommonControl_PreviewFrame
        /// </summary>
        private void PreviewFrameDragEnterCompleted()
        {
            // The region is narrowed only for a move, not for a resize.
            if (Control_CommonControl_PreviewFrame.IsMoving)
            {
                AdjustMovableRegionForPreviewFrame();
            }
        }

        /// <summary>
        /// DragLeave method of Control_CommonControl_PreviewFrame
        /// </summary>
        private void PreviewFrameDragLeaveCompleted()
        {
            // Puts back the region sized for the widest frame, so the next adjustment starts from
            // a known base.
            ResetMovableRegion();
        }

        /// <summary>
        /// Drag or Move method of Control_CommonControl_PreviewFrame
        /// </summary>
        private void PreviewFrameDraggedOrMoved()
        {
            // The marker follows the frame's centre and turns yellow, since a dragged frame always
            // gives a usable value.
            SetCenterMarker(new Point(
                Control_CommonControl_PreviewFrame.RectValue.Left + Control_CommonControl_PreviewFrame.RectValue.Width / 2,
                Control_CommonControl_PreviewFrame.RectValue.Top + Control_CommonControl_PreviewFrame.RectValue.Height / 2));
            SetCenterMarkerColor(true);

            PresetPTZInfo resultInfo = new PresetPTZInfo();
            Rect tempRect = CtrlToDegree(Control_CommonControl_PreviewFrame.RectValue);

            // Pan is the horizontal centre in degrees and zoom is the frame width in degrees; tilt
            // subtracts half the height from Top, so degree space has Top above Bottom with tilt
            // growing upward.
            resultInfo.Pan = (int)(tempRect.Left + tempRect.Width / 2);
            resultInfo.Tilt = (int)(tempRect.Top - tempRect.Height / 2);
            resultInfo.Zoom = (int)tempRect.Width;

            // When limits are known each value is clamped into range, e.g. pan 17500 with PanMax
            // 17000 becomes 17000.
            if(movableAreaInfo.IsFill)
            {
                resultInfo.Pan = Math.Min(movableAreaInfo.PanMax, resultInfo.Pan);
                resultInfo.Pan = Math.Max(movableAreaInfo.PanMin, resultInfo.Pan);
                resultInfo.Tilt = Math.Min(movableAreaInfo.TiltMax, resultInfo.Tilt);
                resultInfo.Tilt = Math.Max(movableAreaInfo.TiltMin, resultInfo.Tilt);
                resultInfo.Zoom = Math.Min(movableAreaInfo.ZoomMax, resultInfo.Zoom);
                resultInfo.Zoom = Math.Max(movableAreaInfo.ZoomMin, resultInfo.Zoom);

            }

            // Stores the clamped value before recolouring, since SetVisibleAreaFrameColor reads
            // PreviewFrameInfo.
            PreviewFrameInfo.Copy(resultInfo);
            SetVisibleAreaFrameColor();

            // SetButtonStatus is called only after a value was actually pushed out.
            if (SetPTZValue != null)
            {
                SetPTZValue(resultInfo);

                SetButtonStatus();
            }
        }

        #region - Set view -
        /// <summary>
        /// Set the center marker to the point
        /// </summary>
        private void SetCenterMarker(Point point)
        {
            // A NaN centre, e.g. from an Empty frame rectangle, leaves the marker where it was.
            if (!double.IsNaN(point.X) && !double.IsNaN(point.Y))
            {
                Control_Grid_CenterMarkerGroup.Margin = new Thickness(
                    point.X - Control_Grid_CenterMarkerGroup.Width / 2,
                    point.Y - Control_Grid_CenterMarkerGroup.Height / 2,
                    Control_Grid_CenterMarkerGroup.Margin.Right,
                    Control_Grid_CenterMarkerGroup.Margin.Bottom);
            }
        }

        /// <summary>
        /// Set the color of center marker
        /// </summary>
        private void SetCenterMarkerColor(bool isPreviewValueEnable)
        {
            if (isPreviewValueEnable)
            {
                Control_Line_CenterH.Stroke = Brushes.Yellow;
                Control_Line_CenterV.Stroke = Brushes.Yellow;
            }
            else
            {
                Control_Line_CenterH.Stroke = Brushes.Red;
                Control_Line_CenterV.Stroke = Brushes.Red;
            }
        }

        /// <summary>
        /// Set the border brush color of Control_CommonControl_VisibleAreaFrame
        /// </summary>
        private void SetVisibleAreaFrameColor()
        {
            // Colours the frame only when visible-area limits apply: red if the preview frame
            // crosses any set limit, blue otherwise; unset limits hold int.MinValue and are
            // ignored.
            if (visibleAreaInfo.IsApply)
            {
                bool isExceed = false;

                int valuePan = PreviewFrameInfo.Pan;
                int valueTile = PreviewFrameInfo.Tilt;
                int valueZoom = PreviewFrameInfo.Zoom;

                // With any preview value missing, isExceed stays false and the frame is blue.
                if (valuePan != int.MinValue && valueTile != int.MinValue && valueZoom != int.MinValue)
                {
                    if (int.MinValue != visibleAreaInfo.Top)
                    {
                        int iTop = int.MinValue;
                        // IsHD is nullable, so "!IsHD ?? false" is true only for a known false; an
                        // unknown IsHD uses the 16:9 branch. Half height for 4:3 is zoom*3/8
                        // rounded up: zoom 4000 gives 12007/8 = 1500; for 16:9, zoom 4000 gives
                        // 36031/32 = 1125.
                        if (movableAreaInfo.IsFill && (!movableAreaInfo.IsHD ?? false))
                        {
                            iTop = valueTile + (valueZoom * 3 + 7) / 8;
                        }
                        else
                        {
                            iTop = valueTile + (valueZoom * 9 + 31) / 32;
                        }
                        // Example: tilt 0, zoom 4000 in 4:3 puts the frame top at 1500, so a Top
                        // limit of 1000 marks it red.
                        if (visibleAreaInfo.Top < iTop) { isExceed = true; }
                    }
                    if (int.MinValue != visibleAreaInfo.Bottom)
                    {
                        int iBottom = int.MinValue;
                        if (movableAreaInfo.IsFill && (!movableAreaInfo.IsHD ?? false))
                        {
                            iBottom = valueTile - (valueZoom * 3 + 7) / 8;
                        }
                        else
                        {
                            iBottom = valueTile - (valueZoom * 9 + 31) / 32;
                        }
                        if (visibleAreaInfo.Bottom > iBottom) { isExceed = true; }
                    }
                    if (int.MinValue != visibleAreaInfo.Left)
                    {
                        // Half width rounds up; zoom 4001 gives 2001 on each side of pan.
                        int iLeft = valuePan - (valueZoom + 1) / 2;
                        if (visibleAreaInfo.Left > iLeft) { isExceed = true; }
                    }
                    if (int.MinValue != visibleAreaInfo.Right)
                    {
                        int iRight = valuePan + (valueZoom + 1) / 2;
                        if (visibleAreaInfo.Right < iRight) { isExceed = true; }
                    }
                    // Zoom is the view width, so a zoom narrower than Tele or wider than Wide also
                    // turns the frame red.
                    if (int.MinValue != visibleAreaInfo.Tele && visibleAreaInfo.Tele > valueZoom) { isExceed = true; }
                    if (int.MinValue != visibleAreaInfo.Wide && visibleAreaInfo.Wide < valueZoom) { isExceed = true; }
                }

                Control_CommonControl_VisibleAreaFrame.BorderBrush = isExceed ? Brushes.Red : Brushes.Blue;
            }
        }

        /// <summary>
        /// The MouseLeftButtonUp method of Control_PanoramaControl
        /// </summary>
        private void Control_UserControl_SettingPanoramaControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click jumps the frame to the cursor only in preset mode once limits are known; the
            // region is narrowed for the frame's size during the move and restored after.
            if (movableAreaInfo.IsFill&&IsPresetMode())
            {
                AdjustMovableRegionForPreviewFrame();

                // The cursor is taken relative to this control and to the named inner element;
                // MoveByMouseClick uses both to place the frame.
                Control_CommonControl_PreviewFrame.MoveByMouseClick(
                    e.GetPosition(this), e.GetPosition(Control_UserControl_SettingPanoramaControl));
                PreviewFrameDraggedOrMoved();

                ResetMovableRegion();
            }
        }

        /// <summary>
        /// The MouseMove method of Control_PanoramaControl
        /// </summary>
        private void Control_UserControl_SettingPanoramaControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Outside preset mode mouse moves do nothing, including the flag and mouse-up
            // bookkeeping below.
            if (!IsPresetMode()) { return; }
            // Once the button is released, the mouse-up handler is re-attached in case
            // SetMouseUpEvent(false) removed it.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                SetMouseUpEvent(true);
                isMouseLeftButtonDown = false;
            }
            // Because the flag is set only at the end of this method, the first move with the
            // button held only sets it; from the second move on the frame jumps to the cursor
            // unless it is already being dragged.
            if (isMouseLeftButtonDown && movableAreaInfo.IsFill)
            {
                if (!Control_CommonControl_PreviewFrame.IsMoving)
                {
                    AdjustMovableRegionForPreviewFrame();

                    Control_CommonControl_PreviewFrame.MoveByMouseClick(
                        e.GetPosition(this), e.GetPosition(Control_UserControl_SettingPanoramaControl));
                    PreviewFrameDraggedOrMoved();

                    ResetMovableRegion();
                }


            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                isMouseLeftButtonDown = true;
            }
        }

        /// <summary>
        /// The MouseLeave method of Control_PanoramaControl
        /// </summary>
        private void Control_UserControl_SettingPanoramaControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the panorama in preset mode locks the frame until the next left-button
            // press.
            if (IsPresetMode())
            {
                IsPreviewFrameControlable = false;
            }
        }

        /// <summary>
        /// The MouseLeftButtonDown Method of Control_PanoramaControl
        /// </summary>
        private void Control_UserControl_SettingPanoramaControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview (tunnelling) handler, so the frame becomes movable before it handles the
            // same press itself.
            if (IsPresetMode())
            {
                IsPreviewFrameControlable = true;
            }
        }

        /// <summary>
        /// Set Control_CommonControl_VisibleAreaFrame
        /// </summary>
        private void SetVisibleAreaFrame(object info)
        {
            // The argument is not used; nothing is placed until the movable-area limits are
            // filled.
            if (!movableAreaInfo.IsFill) { return; }

            
            // The whole visible area in panorama coordinates, used as the base region for the
            // widest frame.
            movableRegionOfMaxWide = DegreeToCtrl(new Rect(
                movableAreaInfo.VisibleArea.Left,
                movableAreaInfo.VisibleArea.Top,
                movableAreaInfo.VisibleArea.Width,
                movableAreaInfo.VisibleArea.Height));

            // Each side is the tighter of the two areas, or the movable area's side when no
            // visible limit is set; Left and Right take the inner value with Max and Min, Top uses
            // Min and Bottom uses Max because tilt grows upward.
            int iLeft = int.MinValue == visibleAreaInfo.Left ? movableAreaInfo.VisibleArea.Left :
                Math.Max(visibleAreaInfo.Left, movableAreaInfo.VisibleArea.Left);
            int iTop = int.MinValue == visibleAreaInfo.Top ? movableAreaInfo.VisibleArea.Top :
                Math.Min(visibleAreaInfo.Top, movableAreaInfo.VisibleArea.Top);
            int iRight = int.MinValue == visibleAreaInfo.Right ? movableAreaInfo.VisibleArea.Right :
                Math.Min(visibleAreaInfo.Right, movableAreaInfo.VisibleArea.Right);
            int iBottom = int.MinValue == visibleAreaInfo.Bottom ? movableAreaInfo.VisibleArea.Bottom :
                Math.Max(visibleAreaInfo.Bottom, movableAreaInfo.VisibleArea.Bottom);

            // Abs keeps width and height non-negative even when a visible limit lies outside the
            // movable area on the other side.
            int iWidth = Math.Abs(iLeft - iRight);
            int iHeight = Math.Abs(iTop - iBottom);

            Control_CommonControl_VisibleAreaFrame.RectValue = DegreeToCtrl(new Rect(iLeft, iTop, iWidth, iHeight));

            // Tiny rounding errors are allowed; if the limit frame falls outside the panorama, its
            // visibility, the preview frame's movable region and the colour are left unchanged.
            double tolerance = 1e-13;
            if (Control_CommonControl_VisibleAreaFrame.RectValue.Left >= -tolerance
                && Control_CommonControl_VisibleAreaFrame.RectValue.Top >= -tolerance
                && clipCtrlRect.Right - Control_CommonControl_VisibleAreaFrame.RectValue.Right >= -tolerance
                && clipCtrlRect.Bottom - Control_CommonControl_VisibleAreaFrame.RectValue.Bottom >= -tolerance)
            {
                Control_CommonControl_VisibleAreaFrame.Visibility =
                    visibleAreaInfo.IsApply ? Visibility.Visible : Visibility.Collapsed;
                Control_CommonControl_PreviewFrame.MovableRegion = DegreeToCtrl(new Rect(
                    movableAreaInfo.VisibleArea.Left,
                    movableAreaInfo.VisibleArea.Top,
                    movableAreaInfo.VisibleArea.Width,
                    movableAreaInfo.VisibleArea.Height));
                SetVisibleAreaFrameColor();
            }

            // The widest frame is ZoomMax wide with a rounded-up 4:3 or 16:9 height; ZoomMax 6000
            // gives 4500 for 4:3 and (54000+15)/16 = 3375 for 16:9.
            Size maxWideSize = Size.Empty;
            if (!movableAreaInfo.IsHD ?? false)
            {
                // 4 : 3
                maxWideSize = DegreeToCtrl(new Size(movableAreaInfo.ZoomMax, (movableAreaInfo.ZoomMax * 3 + 3) / 4));
            }
            else
            {
                // 16 : 9
                maxWideSize = DegreeToCtrl(new Size(movableAreaInfo.ZoomMax, (movableAreaInfo.ZoomMax * 9 + 15) / 16));
            }
            // Caps frame size at the widest zoom and fixes its aspect ratio as height over width.
            Control_CommonControl_PreviewFrame.MaxWidth = maxWideSize.Width;
            Control_CommonControl_PreviewFrame.MaxHeight = maxWideSize.Height;
            Control_CommonControl_PreviewFrame.AspectRatio = maxWideSize.Height / maxWideSize.Width;
        }

        /// <summary>
        /// Adjust the movable region for preview frame
        /// </summary>
        private void AdjustMovableRegionForPreviewFrame()
        {
            // Insets the region by half the size difference on each side, e.g. MaxWidth 200, Width
            // 120 moves Left in by 40 and makes it 80 narrower, so the smaller frame's centre
            // stays within the positions the widest frame's centre can reach.
            if (!movableRegionOfMaxWide.IsEmpty)
            {
                double dWidthDif = Control_CommonControl_PreviewFrame.MaxWidth - Control_CommonControl_PreviewFrame.Width;
                double dHeightDif = Control_CommonControl_PreviewFrame.MaxHeight - Control_CommonControl_PreviewFrame.Height;
                Control_CommonControl_PreviewFrame.MovableRegion = new Rect(
                    movableRegionOfMaxWide.Left + dWidthDif / 2,
                    movableRegionOfMaxWide.Top + dHeightDif / 2,
                    movableRegionOfMaxWide.Width - dWidthDif,
                    movableRegionOfMaxWide.Height - dHeightDif);
            }
        }

        /// <summary>
        /// Reset the movable region
        /// </summary>
        private void ResetMovableRegion()
        {
            // Does nothing until SetVisibleAreaFrame has computed the base region.
            if (!movableRegionOfMaxWide.IsEmpty)
            {
                Control_CommonControl_PreviewFrame.MovableRegion = movableRegionOfMaxWide;
            }
        }
        #endregion

        /// <summary>
        /// Set the mouse up event registing or not
        /// </summary>
        public void SetMouseUpEvent(bool isRegist)
        {
            // The flag stops the handler from being attached twice or detached when not attached.
            if (isRegist && !isMouseUpEventRegist)
            {
                Control_UserControl_SettingPanoramaControl.PreviewMouseLeftButtonUp +=
                    Control_UserControl_SettingPanoramaControl_PreviewMouseLeftButtonUp;
                isMouseUpEventRegist = true;
            }
            else if (!isRegist && isMouseUpEventRegist)
            {
                Control_UserControl_SettingPanoramaControl.PreviewMouseLeftButtonUp -=
                    Control_UserControl_SettingPanoramaControl_PreviewMouseLeftButtonUp;
                isMouseUpEventRegist = false;
            }
        }

        #region - Other methed -
        /// <summary>
        /// Set the preset value to the PreviewFrame
        /// </summary>
        /// <param name="isSetPTZ">Whether or not to set PTZ</param>
        public void SetPreviewFrame(PresetPTZInfo info, bool isSetPTZ)
        {
            // Works on a copy so clamping never changes the caller's object.
            if (info == null || SetPTZValue == null) { return; }
            PresetPTZInfo copyInfo;
            copyInfo = new PresetPTZInfo();
            copyInfo.Copy(info);

            // Default rectangle used when the value is incomplete or limits are unknown; the
            // centre marker is then drawn red.
            Rect previewFrameRect = DegreeToCtrl(new Rect(0, 0, 0, 0));

            bool isPreviewValueEnable = false;

            // Out-of-range values are clamped into the movable limits before the frame is placed.
            if (info.Pan != int.MinValue && info.Tilt != int.MinValue && info.Zoom != int.MinValue && movableAreaInfo.IsFill)
            {
                if (copyInfo.Pan < movableAreaInfo.PanMin || copyInfo.Pan > movableAreaInfo.PanMax
                    || copyInfo.Tilt < movableAreaInfo.TiltMin || copyInfo.Tilt > movableAreaInfo.TiltMax
                    || copyInfo.Zoom < movableAreaInfo.ZoomMin || copyInfo.Zoom > movableAreaInfo.ZoomMax)
                {
                    copyInfo.Pan = Math.Max(copyInfo.Pan, movableAreaInfo.PanMin);
                    copyInfo.Pan = Math.Min(copyInfo.Pan, movableAreaInfo.PanMax);
                    copyInfo.Tilt = Math.Max(copyInfo.Tilt, movableAreaInfo.TiltMin);
                    copyInfo.Tilt = Math.Min(copyInfo.Tilt, movableAreaInfo.TiltMax);
                    copyInfo.Zoom = Math.Max(copyInfo.Zoom, movableAreaInfo.ZoomMin);
                    copyInfo.Zoom = Math.Min(copyInfo.Zoom, movableAreaInfo.ZoomMax);
                }

                int nPan = copyInfo.Pan;
                int nTile = copyInfo.Tilt;
                int nZoom = copyInfo.Zoom;
                int iTop = int.MinValue;
                int iLeft = nPan - (nZoom + 1) / 2;
                int iWidth = nZoom;
                int iHeight = int.MinValue;

                int iTopMeigin = int.MinValue;
                // Half the width gap between this frame and the widest frame, rounded up; with
                // ZoomMax 6000 and zoom 4000 it is 1000.
                int iHeightMeigin = (movableAreaInfo.ZoomMax - nZoom + 1) / 2;
                int iWidthMeigin = int.MinValue;

                // Unknown IsHD uses the 16:9 branch. For 4:3, zoom 4000 gives half height 1500,
                // height 12007/4 = 3001, and with ZoomMax 6000 the other margin is (4501 - 3001 +
                // 1)/2 = 750.
                if (!movableAreaInfo.IsHD ?? false)
                {
                    iTop = nTile + (nZoom * 3 + 7) / 8;
                    iHeight = (nZoom * 3 + 7) / 4;
                    iWidthMeigin = ((movableAreaInfo.ZoomMax * 3 + 7) / 4 - iHeight + 1) / 2;
                }
                else
                {
                    iTop = nTile + (nZoom * 9 + 31) / 32;
                    iHeight = (nZoom * 9 + 31) / 16;
                    iWidthMeigin = ((movableAreaInfo.ZoomMax * 9 + 31) / 16 - iHeight + 1) / 2;
                }
                // Moves the frame down until it sits below the visible top by the margin, then up
                // if its bottom plus margin would fall below the visible bottom, so the bottom
                // rule wins when both conflict.
                iTop = Math.Min(iTop, movableAreaInfo.VisibleArea.Top - iWidthMeigin);
                if (iTop - iHeight - iWidthMeigin < movableAreaInfo.VisibleArea.Bottom)
                {
                    iTop = movableAreaInfo.VisibleArea.Bottom + iHeight + iWidthMeigin;
                }
                // Same for pan: pushed right of the visible left by the margin, then back left if
                // the right edge plus margin passes the visible right.
                iLeft = Math.Max(iLeft, movableAreaInfo.VisibleArea.Left + iHeightMeigin);
                if (iLeft + iWidth + iHeightMeigin > movableAreaInfo.VisibleArea.Right)
                {
                    iLeft = movableAreaInfo.VisibleArea.Right - iWidth - iHeightMeigin;
                }

                previewFrameRect = DegreeToCtrl(new Rect(iLeft, iTop, iWidth, iHeight));
                isPreviewValueEnable = true;
            }

            // The clamped copy is what colour checks use, while SetPTZValue below receives the
            // caller's info.
            PreviewFrameInfo.Copy(copyInfo);

            Control_CommonControl_PreviewFrame.RectValue = previewFrameRect;
            SetCenterMarkerColor(isPreviewValueEnable);
            Control_CommonControl_PreviewFrame.Visibility = Visibility.Visible;

            SetVisibleAreaFrameColor();

            SetCenterMarker(new Point(
                    previewFrameRect.Left + previewFrameRect.Width / 2,
                    previewFrameRect.Top + previewFrameRect.Height / 2));

            // Outside preset mode the frame is only drawn; nothing is sent and button state is
            // unchanged.
            if (IsPresetMode())
            {
                if (isSetPTZ)
                {
                    SetPTZValue(info);
                }
                SetButtonStatus();
            }
        }

        /// <summary>
        /// Set preview visible status
        /// </summary>
        public void SetPreviewStatus(bool isStatus)
        {
            // In preset mode the preview frame and its centre marker are always shown, whatever is
            // passed.
            if (IsPresetMode())
            {
                isStatus = true;
            }
            Control_Grid_CenterMarkerGroup.Visibility = isStatus ? Visibility.Visible : Visibility.Hidden;
            Control_CommonControl_PreviewFrame.Visibility = isStatus ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion
    }
}
