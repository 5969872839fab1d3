/*
 * Shows whether a camera has an SD card by switching the status image. A camera-information
 * callback reads the "f.sd" value, and when that value is an int, shows one image for 0 and
 * another for any other value. The change is made through the Dispatcher. On disconnect, a third
 * image is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// SDCardMountStateControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SDCardMountStateControl : System.Windows.Controls.UserControl
    {
        /// <summary>コンストラクタ</summary>
        public SDCardMountStateControl()
        {
            InitializeComponent();
        }
        /// <summary>カメラ切断の時点での最終処理</summary>
        public void CloseCameraProcess()
        {
            Control_Image_SDCardStatus.Source = System.Windows.Media.Imaging.BitmapFrame.Create(
                        new Uri("pack://application:,,,/adminviewer;component/Image/sd_no_g.gif", UriKind.RelativeOrAbsolute));
        }

        /// <summary>カメラ状態を受け取って、必要であればプロパティに設定する</summary>
        /// <param name="cameraInfo">カメラ状態</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator status;
            object statusObject = cameraInfo.GetLastCameraInformation("f.sd", typeof(int), out status);
            // When the value isn't an int, e.g. missing, the current image stays as it is.
            if (statusObject is int)
            {
                // Invoke marshals the image change to the control's thread, because the callback
                // may arrive on another thread.
                Dispatcher.Invoke(new Action(
                () =>
                {
                    Control_Image_SDCardStatus.Source = System.Windows.Media.Imaging.BitmapFrame.Create(
                        new Uri((int)statusObject == 0 ? "pack://application:,,,/adminviewer;component/Image/sd_no.gif"
                                   : "pack://application:,,,/adminviewer;component/Image/sd_ok.gif", UriKind.RelativeOrAbsolute));
                }));
            }
        }
    }
}
