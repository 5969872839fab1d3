using Selnevel.Common.NetWork.WVHttp;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// Operation panel controlling panoramic remote base
    /// </summary>
    public partial class PanoramaBaseControl : UserControl
    {
        /// <summary>
        /// Write-only: the delegate is stored only on the inner panorama control.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera
        {
            set { Control_UserControl_Panorama.ControlCamera = value; }
        }
        /// <summary>
        /// Handlers are attached to the inner control, so the sender they receive is that control,
        /// not this panel.
        /// </summary>
        public event MouseEventHandler PanoramaControl_MouseEnter
        {
            add { Control_UserControl_Panorama.MouseEnter += value; }
            remove { Control_UserControl_Panorama.MouseEnter -= value; }
        }
        public event MouseEventHandler PanoramaControl_MouseLeave
        {
            add { Control_UserControl_Panorama.MouseLeave += value; }
            remove { Control_UserControl_Panorama.MouseLeave -= value; }
        }
        /// <summary>
        /// This panel keeps no copy of the flag, and reads and writes go straight to the inner
        /// control.
        /// </summary>
        public bool IsAdmin
        {
            get { return Control_UserControl_Panorama.IsAdmin; }
            set { Control_UserControl_Panorama.IsAdmin = value; }
        }

        public PanoramaBaseControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles when camera connection is closed
        /// </summary>
        public void CloseCameraProcess()
        {
            // Every method here only forwards to the inner control, which owns all connection and
            // camera state.
            Control_UserControl_Panorama.CloseCameraProcess();
        }

        /// <summary>
        /// Set the remote operation of the camera is valid in the joystick
        /// </summary>
        public void ChangePTZControlStateInJoystick(bool isControl)
        {
            Control_UserControl_Panorama.ChangePTZControlStateInJoystick(isControl);
        }

        /// <summary>
        /// Handles when received camera information
        /// </summary>
        /// <param name="cameraInfo">Camera information</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            Control_UserControl_Panorama.CameraInformationCompleted(cameraInfo);
        }

        /// <summary>
        /// Handles when panorama image is successfully captured
        /// </summary>
        /// <param name="panoramaImageData">Panorama image data</param>
        public virtual void GetPanoramaImageCompleted(byte[] panoramaImageData)
        {
            // An override that skips the base call stops the image from reaching the panorama
            // control.
            Control_UserControl_Panorama.GetPanoramaImageCompleted(panoramaImageData);
        }

        /// <summary>
        /// Handles when exception occurs in getting panorama image
        /// </summary>
        /// <param name="exception">Exception</param>
        public virtual void GetPanoramaImageExcept(Exception exception)
        {
            // Same rule as above: an override must call the base to forward the exception.
            Control_UserControl_Panorama.GetPanoramaImageExcept(exception);
        }

        /// <summary>
        /// Handles when camera is successfully controlled
        /// </summary>
        /// <param name="controlCameraParameter">Control camera parameter</param>
        public void ControlCameraCompleted(ControlCameraParameter controlCameraParameter)
        {
            // The overload is picked at compile time from the argument's static type.
            Control_UserControl_Panorama.ControlCameraCompleted(controlCameraParameter);
        }

        /// <summary>
        /// Handles when camera is successfully controlled
        /// </summary>
        /// <param name="controlCameraParameter">Control camera parameter</param>
        public void ControlCameraCompleted(OperateDayNightCameraControlParameter controlCameraParameter)
        {
            // This takes the day/night control parameter type, and the inner control's overload
            // with the same type receives it.
            Control_UserControl_Panorama.ControlCameraCompleted(controlCameraParameter);
        }

        /// <summary>
        /// Changes valid/invalid state of Viewer operation
        /// </summary>
        /// <param name="trimRect">Trim rectangle</param>
        public void ChangeViewerPTZState(Rect trimRect)
        {
            Control_UserControl_Panorama.ChangeViewerPTZState(trimRect);
        }

        /// <summary>
        /// Changes valid/invalid state of Digital PTZ operation
        /// </summary>
        /// <param name="isDigitalPTZMode">Is Digital PTZ mode flag</param>
        public void ChangeDigitalPTZState(bool isDigitalPTZMode)
        {
            Control_UserControl_Panorama.ChangeDigitalPTZState(isDigitalPTZMode);
        }
    }
}
