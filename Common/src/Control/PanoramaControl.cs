using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// The registered panorama of the camera with the frames of the tools on it. It maps angles
    /// (hundredths of a degree; a degree rectangle's Top is its higher tilt) to its own pixels: the
    /// panorama's view when one is registered, else the whole area the camera can show (the movable
    /// area at the widest zoom), fills clipCtrlRect. It has no view of its own: the mask and preset
    /// tools' panoramas derive from it and put their frames in its content.
    /// </summary>
    public class PanoramaControl : UserControl
    {
        public delegate void UpdateMovableAreaInfoCompleted(MovableAreaInfo info);
        public delegate void UpdateVisibleAreaInfoCompleted(object info);
        public delegate void UpdatePanoramaInfoCompleted(Rect panoramaView, Size panoramaImage);

        /// <summary>Raised with new pan, tilt and zoom limits; the control takes the values that are set first.</summary>
        public UpdateMovableAreaInfoCompleted MovableAreaInfoUpdated;
        /// <summary>Raised with a new view restriction (VisibleAreaInfo); the control takes it first.</summary>
        public UpdateVisibleAreaInfoCompleted VisibleAreaInfoUpdated;
        /// <summary>Raised with the panorama's view (degrees) and image size; the control lays itself out first.</summary>
        public UpdatePanoramaInfoCompleted PanoramaInfoUpdated;

        /// <summary>Pan, tilt and zoom limits (int.MinValue unset) and whether the image is 16:9.</summary>
        public class MovableAreaInfo : ICloneable
        {
            public int PanMin = int.MinValue;
            public int PanMax = int.MinValue;
            public int TiltMin = int.MinValue;
            public int TiltMax = int.MinValue;
            public int ZoomMin = int.MinValue;
            public int ZoomMax = int.MinValue;
            public bool? IsHD;

            /// <summary>Nothing is set.</summary>
            public bool IsEmpty
            {
                get { return !IsHD.HasValue && Array.TrueForAll(Limits, value => value == int.MinValue); }
            }

            /// <summary>Every limit is set.</summary>
            public bool IsFill
            {
                get { return Array.TrueForAll(Limits, value => value != int.MinValue); }
            }

            /// <summary>
            /// The area the camera can show: the pan and tilt limits widened by half the widest
            /// view (ZoomMax wide, 16:9 high, or 4:3 when IsHD is false).
            /// </summary>
            public VisibleAreaInfo VisibleArea
            {
                get
                {
                    int halfHeight = (IsHD == false) ? (ZoomMax * 3 + 7) / 8 : (ZoomMax * 9 + 31) / 32;
                    return new VisibleAreaInfo()
                    {
                        Left = PanMin - (ZoomMax + 1) / 2,
                        Right = PanMax + (ZoomMax + 1) / 2,
                        Top = TiltMax + halfHeight,
                        Bottom = TiltMin - halfHeight,
                    };
                }
            }

            private int[] Limits
            {
                get { return new int[] { PanMin, PanMax, TiltMin, TiltMax, ZoomMin, ZoomMax }; }
            }

            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        protected MovableAreaInfo movableAreaInfo = new MovableAreaInfo();
        protected VisibleAreaInfo visibleAreaInfo = new VisibleAreaInfo();
        /// <summary>The pixels that the mapped angles fill.</summary>
        protected Rect clipCtrlRect = Rect.Empty;

        private Rect panoramaView = Rect.Empty;
        private BitmapSource panoramaBitmap;

        public PanoramaControl()
        {
            Width = 480;
            Height = 270;
            ClipToBounds = true;
            Initialized += UserControl_Initialized;
            MovableAreaInfoUpdated += SetMovableAreaInfo;
            VisibleAreaInfoUpdated += info => visibleAreaInfo = (info as VisibleAreaInfo) ?? visibleAreaInfo;
            PanoramaInfoUpdated += SetImageCtrlMarginAndSize;
        }

        /// <summary>Camera information; the tools read the limits and the panorama's view and size from it.</summary>
        public virtual void CameraInformationCompleted(CameraInformation cameraInfo)
        {
        }

        /// <summary>The view restriction (the reply to db20 to db26) raises VisibleAreaInfoUpdated.</summary>
        public virtual void AdminGetCompleted(AdminSetManager.Code code, string[] items, string[] values)
        {
            if ((code != AdminSetManager.Code.Success) || (items == null) || (items.Length < 7) || !items[0].StartsWith("db20"))
            {
                return;
            }
            VisibleAreaInfo info = VisibleAreaInfo.Parse(values);
            if (VisibleAreaInfoUpdated != null)
            {
                Dispatcher.Invoke(VisibleAreaInfoUpdated, info);
            }
        }

        /// <summary>The registered panorama JPEG (null: none); it may be called from the receiving thread.</summary>
        public virtual void GetPanoramaImageCompleted(byte[] panoramaImageData)
        {
            Dispatcher.Invoke(new Action(() => SetPanoramaImage(panoramaImageData)));
        }

        /// <summary>Angles to pixels.</summary>
        protected Rect DegreeToCtrl(Rect degree)
        {
            Rect view = MappedView;
            if (view.IsEmpty || clipCtrlRect.IsEmpty || degree.IsEmpty)
            {
                return Rect.Empty;
            }
            Size size = DegreeToCtrl(degree.Size);
            return new Rect(clipCtrlRect.Left + (degree.Left - view.Left) * clipCtrlRect.Width / view.Width,
                clipCtrlRect.Top + (view.Top - degree.Top) * clipCtrlRect.Height / view.Height, size.Width, size.Height);
        }

        /// <summary>An angle's width and height to pixels.</summary>
        protected Size DegreeToCtrl(Size degree)
        {
            Rect view = MappedView;
            if (view.IsEmpty || clipCtrlRect.IsEmpty || degree.IsEmpty)
            {
                return Size.Empty;
            }
            return new Size(Math.Abs(degree.Width) * clipCtrlRect.Width / view.Width, Math.Abs(degree.Height) * clipCtrlRect.Height / view.Height);
        }

        /// <summary>Pixels to angles.</summary>
        protected Rect CtrlToDegree(Rect ctrl)
        {
            Rect view = MappedView;
            if (view.IsEmpty || clipCtrlRect.IsEmpty || ctrl.IsEmpty)
            {
                return Rect.Empty;
            }
            return new Rect(view.Left + (ctrl.Left - clipCtrlRect.Left) * view.Width / clipCtrlRect.Width,
                view.Top - (ctrl.Top - clipCtrlRect.Top) * view.Height / clipCtrlRect.Height,
                ctrl.Width * view.Width / clipCtrlRect.Width, ctrl.Height * view.Height / clipCtrlRect.Height);
        }

        /// <summary>Shows the JPEG (null clears it).</summary>
        protected void SetPanoramaImage(byte[] panoramaImageData)
        {
            panoramaBitmap = VideoControl.DecodeJpeg(panoramaImageData);
            InvalidateVisual();
        }

        /// <summary>
        /// Takes the panorama's view (degrees) and image size: the view becomes the mapped area,
        /// which the image fills. An empty view maps the area the camera can show.
        /// </summary>
        protected virtual void SetImageCtrlMarginAndSize(Rect panoramaView, Size panoramaImage)
        {
            this.panoramaView = panoramaView;
            LayOut();
        }

        /// <summary>Maps to the whole control, as sized now (before any camera information).</summary>
        protected void UserControl_Initialized(object sender, EventArgs e)
        {
            clipCtrlRect = new Rect(0, 0, Width, Height);
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (clipCtrlRect.IsEmpty)
            {
                return;
            }
            drawingContext.DrawRectangle(Brushes.Black, null, clipCtrlRect);
            if (panoramaBitmap != null)
            {
                drawingContext.DrawImage(panoramaBitmap, clipCtrlRect);
            }
        }

        /// <summary>The registered panorama's view, else the area the camera can show, else none.</summary>
        private Rect MappedView
        {
            get
            {
                if (!panoramaView.IsEmpty && (panoramaView.Width > 0) && (panoramaView.Height > 0))
                {
                    return panoramaView;
                }
                if (!movableAreaInfo.IsFill)
                {
                    return Rect.Empty;
                }
                VisibleAreaInfo area = movableAreaInfo.VisibleArea;
                return ((area.Width > 0) && (area.Height > 0)) ? new Rect(area.Left, area.Top, area.Width, area.Height) : Rect.Empty;
            }
        }

        /// <summary>Keeps the width and makes the height follow the mapped area's shape.</summary>
        private void LayOut()
        {
            Rect view = MappedView;
            if (!view.IsEmpty && !double.IsNaN(Width))
            {
                Height = Width * view.Height / view.Width;
                clipCtrlRect = new Rect(0, 0, Width, Height);
            }
            InvalidateVisual();
        }

        /// <summary>Takes the limits that are set (a later update may carry only some).</summary>
        private void SetMovableAreaInfo(MovableAreaInfo info)
        {
            if (info == null)
            {
                return;
            }
            movableAreaInfo.PanMin = (info.PanMin != int.MinValue) ? info.PanMin : movableAreaInfo.PanMin;
            movableAreaInfo.PanMax = (info.PanMax != int.MinValue) ? info.PanMax : movableAreaInfo.PanMax;
            movableAreaInfo.TiltMin = (info.TiltMin != int.MinValue) ? info.TiltMin : movableAreaInfo.TiltMin;
            movableAreaInfo.TiltMax = (info.TiltMax != int.MinValue) ? info.TiltMax : movableAreaInfo.TiltMax;
            movableAreaInfo.ZoomMin = (info.ZoomMin != int.MinValue) ? info.ZoomMin : movableAreaInfo.ZoomMin;
            movableAreaInfo.ZoomMax = (info.ZoomMax != int.MinValue) ? info.ZoomMax : movableAreaInfo.ZoomMax;
            movableAreaInfo.IsHD = info.IsHD ?? movableAreaInfo.IsHD;
            LayOut();
        }
    }
}
