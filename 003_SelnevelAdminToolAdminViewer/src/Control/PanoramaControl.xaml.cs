using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// PanoramaControl.xaml の相互作用ロジック
    /// Shows the camera's registered panorama image (Common's PanoramaControl maps its angles) with
    /// the current view as a frame; a click turns the camera to the clicked point.
    /// </summary>
    public partial class PanoramaControl : Selnevel.Common.Control.PanoramaControl
    {
        /// <summary>
        /// Order must match cameraInfoParameters and cameraInfoParametersType, because
        /// CameraInformationCompleted casts each array index to this enum.
        /// </summary>
        private enum CameraInfoParameter
        {
            ControlRight,
            PanoramaView,
            Pan,
            Tilt,
            Zoom,
        }

        private string[] cameraInfoParameters = new string[]{
            "s.control",
            "c.1.panorama.1.view",
            "c.1.pan",
            "c.1.tilt",
            "c.1.zoom",
        };
        private Type[] cameraInfoParametersType = new Type[]{
            typeof(string),
            typeof(Rect),
            typeof(int),
            typeof(int),
            typeof(int),
        };

        public MainPage.ControlCameraDelegate ControlCamera;

        public bool IsAdmin { get; set; }

        private bool isControlRight = false;
        private bool isDigitalPTZMode = false;
        private bool isViewerPTZMode = false;
        private bool isJoystickControl = false;
        private bool hasPanoramaImage = false;
        private int currentPan = int.MinValue;
        private int currentTilt = int.MinValue;
        private int currentZoom = int.MinValue;

        public PanoramaControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles when camera connection is closed. Call it on the UI thread.
        /// </summary>
        public void CloseCameraProcess()
        {
            ControlCamera = null;

            isControlRight = false;
            isDigitalPTZMode = false;
            isViewerPTZMode = false;
            isJoystickControl = false;
            hasPanoramaImage = false;
            currentPan = currentTilt = currentZoom = int.MinValue;

            SetImageCtrlMarginAndSize(Rect.Empty, Size.Empty);
            SetPanoramaImage(null);
            SetViewFrame();
        }

        /// <summary>
        /// A null entry means that key was not returned, and the previous value is kept.
        /// </summary>
        public override void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] ops;
            object[] infos = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out ops);
            bool isUpdated = false;
            // The area the image covers (a degree rectangle whose Top is its higher tilt).
            Rect? panoramaView = null;

            for (int i = 0; i < infos.Length; i++)
            {
                if (infos[i] == null)
                {
                    continue;
                }

                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ControlRight:
                        isControlRight = ((string)infos[i]).Contains("enabled");
                        break;
                    case CameraInfoParameter.PanoramaView:
                        panoramaView = (Rect)infos[i];
                        break;
                    case CameraInfoParameter.Pan:
                        currentPan = (int)infos[i];
                        break;
                    case CameraInfoParameter.Tilt:
                        currentTilt = (int)infos[i];
                        break;
                    case CameraInfoParameter.Zoom:
                        currentZoom = (int)infos[i];
                        break;
                }
                isUpdated = true;
            }

            if (isUpdated)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (panoramaView.HasValue)
                    {
                        SetImageCtrlMarginAndSize(panoramaView.Value, Size.Empty);
                    }
                    SetViewFrame();
                }));
            }
        }

        /// <summary>
        /// Handles when panorama image is successfully captured
        /// </summary>
        /// <param name="panoramaImageData">JPEG data of the panorama image</param>
        public override void GetPanoramaImageCompleted(byte[] panoramaImageData)
        {
            base.GetPanoramaImageCompleted(panoramaImageData);
            hasPanoramaImage = panoramaImageData != null && panoramaImageData.Length > 0;
            Dispatcher.Invoke(new Action(() => SetViewFrame()));
        }

        /// <summary>
        /// Handles when exception occurs in getting panorama image: the camera has none, so the
        /// panel stays empty.
        /// </summary>
        /// <param name="exception">Exception</param>
        public void GetPanoramaImageExcept(Exception exception)
        {
            GetPanoramaImageCompleted(null);
        }

        /// <summary>
        /// Handles when camera is successfully controlled: the reply carries the new position.
        /// </summary>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            if (controlCameraParameter == null)
            {
                return;
            }
            if (controlCameraParameter.ResultPan != int.MinValue)
            {
                currentPan = controlCameraParameter.ResultPan;
            }
            if (controlCameraParameter.ResultTilt != int.MinValue)
            {
                currentTilt = controlCameraParameter.ResultTilt;
            }
            if (controlCameraParameter.ResultZoom != int.MinValue)
            {
                currentZoom = controlCameraParameter.ResultZoom;
            }
            Dispatcher.Invoke(new Action(() => SetViewFrame()));
        }

        public void ControlCameraCompleted(OperateDayNightCameraControlParameter controlCameraParameter)
        {
            ControlCameraCompleted((ControlCameraParameter)controlCameraParameter);
        }

        /// <summary>
        /// Changes valid/invalid state of Viewer operation: while the viewer crops the image, a
        /// click does not move the camera.
        /// </summary>
        public void ChangeViewerPTZState(Rect trimRect)
        {
            isViewerPTZMode = (trimRect != Rect.Empty);
        }

        /// <summary>
        /// Changes valid/invalid state of Digital PTZ operation
        /// </summary>
        public void ChangeDigitalPTZState(bool isDigitalPTZMode)
        {
            this.isDigitalPTZMode = isDigitalPTZMode;
        }

        /// <summary>
        /// While the joystick operates the camera, a click does not move it.
        /// </summary>
        public void ChangePTZControlStateInJoystick(bool isControl)
        {
            isJoystickControl = isControl;
        }

        /// <summary>
        /// Places the frame of the current view over the image. The frame's width is the zoom
        /// (horizontal view angle); its height follows the 16:9 image.
        /// </summary>
        private void SetViewFrame()
        {
            Rect frame = Rect.Empty;
            if (hasPanoramaImage && currentPan != int.MinValue && currentTilt != int.MinValue && currentZoom != int.MinValue)
            {
                double viewHeight = currentZoom * 9.0 / 16.0;
                frame = DegreeToCtrl(new Rect(currentPan - currentZoom / 2.0, currentTilt + viewHeight / 2, currentZoom, viewHeight));
            }
            if (frame.IsEmpty)
            {
                Control_Rectangle_View.Visibility = Visibility.Collapsed;
                return;
            }

            Control_Rectangle_View.Width = frame.Width;
            Control_Rectangle_View.Height = frame.Height;
            Canvas.SetLeft(Control_Rectangle_View, frame.Left);
            Canvas.SetTop(Control_Rectangle_View, frame.Top);
            Control_Rectangle_View.Visibility = Visibility.Visible;
        }

        private void Control_UserControl_Panorama_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Rect clicked = CtrlToDegree(new Rect(e.GetPosition(this), new Size(0, 0)));
            if (ControlCamera == null || !hasPanoramaImage || clicked.IsEmpty)
            {
                return;
            }
            if (!isControlRight)
            {
                // Without the right to move the camera, ControlCamera is called with no parameter.
                ControlCamera(false, null);
                return;
            }
            if (isDigitalPTZMode || isViewerPTZMode || isJoystickControl)
            {
                return;
            }

            int pan = (int)Math.Round(clicked.X);
            int tilt = (int)Math.Round(clicked.Y);
            ControlCamera(false, new ControlCameraParameter() { Pan = pan.ToString(), Tilt = tilt.ToString() });
        }
    }
}
