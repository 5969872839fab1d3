/*
 * Exposes a COM-visible bridge object that script code calls to drive an AdminViewerFrame. Apart
 * from the constructor, every method first checks that an owner frame was supplied and returns a
 * default or does nothing when it was not. Getters read frame properties directly on the calling
 * thread, while most setters queue their work onto the frame's Dispatcher with BeginInvoke so it
 * runs later on the UI thread. SetConnectionInfo builds a fresh WVHttpManager, attaches the
 * frame's completion and exception handlers to it, and then either opens the camera server in
 * Panorama mode or starts a status information request. Display and receive sizes and the admin
 * control status are also written to the registry, and the trim rectangle is parsed from "XxY" and
 * "WxH" text with its size capped at 320 by 240.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Windows;
using Selnevel.SXGATools.Common.NetWork;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using Microsoft.Win32;
using Selnevel.SXGATools.Common.Tools;
//
//クラス名：Selnevel.SXGATools.AdminViewer.CallbackObject.cs
//機能　　：JavaScriptからコールされる処理のAPI定義
//

namespace Selnevel.SXGATools.AdminViewer
{
/// <summary>
/// ComVisible exposes this class's public methods through COM, which is how script code reaches
/// them; the parameter and return types are kept to strings, numbers, booleans and an enum.
/// </summary>
[ComVisibleAttribute(true)]
//公開クラス
public class CallbackObject
{
   /// <summary>
   /// The frame every call acts on, set only by the constructor; if it is null, each method skips
   /// its work and returns false, 0, an empty string or Viewer.
   /// </summary>
   private AdminViewerFrame ownerPage;


   public CallbackObject(AdminViewerFrame owner)
   {
      ownerPage = owner;
   }


   /// <summary>
   /// All setup runs inside one queued delegate, so the new manager, its session ID and its
   /// handlers are all in place before the open or info request is issued.
   /// </summary>
   public void SetConnectionInfo(string hostName, string port, string userName, string password, string connectionid, bool isSSL, string proxyUserName, string proxyPassword, bool isInfoStart, int infoTimeout, int videoTimeout)
   {
      if (ownerPage != null)
      {
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               // A colon in the host marks an IPv6 literal, which needs brackets before the port
               // is added, e.g. host "fe80::1" and port "80" give "[fe80::1]:80", while "camera1"
               // gives "camera1:80".
               if (hostName.Contains(":"))
                  ownerPage.ConnectionData.HostName = "[" + hostName + "]:" + port;
               else
                  ownerPage.ConnectionData.HostName = hostName + ":" + port;
               ownerPage.ConnectionData.UserName = userName;
               ownerPage.ConnectionData.Password = password;
               ownerPage.ConnectionData.ProxyUserName = proxyUserName;
               ownerPage.ConnectionData.ProxyPassword = proxyPassword;
               ownerPage.VideoTimeout = videoTimeout;
               ownerPage.TakingPicture = false;
               if (isSSL)
                  ownerPage.ConnectionData.ConnectType = ConnectionData.ConnectionType.Https;
               else
                  ownerPage.ConnectionData.ConnectType = ConnectionData.ConnectionType.Http;
               // Each call replaces the frame's manager with a new one that uses the script's
               // connection id as its session ID.
               ownerPage.WvhttpManager = new WVHttpManager(ownerPage.ConnectionData, true);
               ownerPage.WvhttpManager.SessionID = connectionid;

               WVHttpManager videoManager = ownerPage.WvhttpManager;
               // Delegate.Combine appends the frame's handler to whatever chain the new manager
               // already holds; handlers added on an earlier call stay on the earlier manager
               // object.
               videoManager.GetVideoImageCompleted = (VideoImage.VideoImageCompletedDelegate)Delegate.Combine(videoManager.GetVideoImageCompleted, new VideoImage.VideoImageCompletedDelegate(ownerPage.OnTakePicture));
               WVHttpManager videoExceptManager = ownerPage.WvhttpManager;
               videoExceptManager.GetVideoImageExcept = (HttpProtocol.ExceptionDelegate)Delegate.Combine(videoExceptManager.GetVideoImageExcept, new HttpProtocol.ExceptionDelegate(ownerPage.NetworkInfoExcept));
               WVHttpManager infoManager = ownerPage.WvhttpManager;
               infoManager.GetCameraInformationRawStreamCompleted = (CameraInformation.InfoForRawStreamCompletedDelegate)Delegate.Combine(infoManager.GetCameraInformationRawStreamCompleted, new CameraInformation.InfoForRawStreamCompletedDelegate(ownerPage.OnTakeInfo));
               WVHttpManager infoExceptManager = ownerPage.WvhttpManager;
               infoExceptManager.GetCameraInformationStreamExcept = (HttpProtocol.ExceptionDelegate)Delegate.Combine(infoExceptManager.GetCameraInformationStreamExcept, new HttpProtocol.ExceptionDelegate(ownerPage.NetworkInfoExcept));
               // In Panorama mode the camera server is opened here. Open completion goes to
               // OpenCameraServerCompleted and control session errors go to NetworkExcept, while
               // video and info errors go to NetworkInfoExcept.
               if (AdminViewerFrame.DispModeEnum.Panorama == ownerPage.DispMode)
               {
                  WVHttpManager openManager = ownerPage.WvhttpManager;
                  openManager.OpenCameraServerCompleted = (WVHttpManager.OpenCompletedDelegate)Delegate.Combine(openManager.OpenCameraServerCompleted, new WVHttpManager.OpenCompletedDelegate(ownerPage.OpenCameraServerCompleted));
                  WVHttpManager sessionManager = ownerPage.WvhttpManager;
                  sessionManager.ControlSessionExcept = (HttpProtocol.ExceptionDelegate)Delegate.Combine(sessionManager.ControlSessionExcept, new HttpProtocol.ExceptionDelegate(ownerPage.NetworkExcept));
                  ownerPage.OpenCameraServer();
               }
               else
               {
                  if (isInfoStart)
                  {
                     // A non-negative infoTimeout is in seconds. The server wait is half of it and
                     // the read timeout is the full value in milliseconds, e.g. 10 gives waitTime
                     // 5 and ReadTimeout 10000. A negative value gives -1 for both.
                     int waitTime = (infoTimeout >= 0) ? (infoTimeout / 2) : -1;
                     RequestSettings requestSettings = new RequestSettings();
                     requestSettings.ReadTimeout = (infoTimeout >= 0) ? (infoTimeout * 1000) : -1;
                     // Over SSL the wait is halved again with integer division, so an infoTimeout
                     // of 10 ends with waitTime 2.
                     if (isSSL)
                        waitTime /= 2;
                     ownerPage.WvhttpManager.StartGetCameraInformation(null, CameraInformation.CameraInformationType.Status, waitTime, requestSettings);
                  }
               }
            }));
      }
   }


   /// <summary>
   /// The host, user name and password are cleared on the calling thread, while stopping capture,
   /// closing the server and resetting the view are queued to the UI thread.
   /// </summary>
   public void ClearConnectionInfo()
   {
      if (ownerPage != null)
      {
         ownerPage.ConnectionData.HostName = "";
         ownerPage.ConnectionData.UserName = "";
         ownerPage.ConnectionData.Password = "";
         this.StopTakePicture();
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               ownerPage.CloseCameraServer();
               // This resets the trim to the full 320x240 area at the origin. Since SetTrimRect
               // queues its own delegate, the new trim values are applied after this delegate has
               // finished.
               this.SetTrimRect("0x0,320x240");
               ownerPage.Control_Image_Live.Source = null;
               ownerPage.ShowViewerFrame(false);
            }));
      }
   }


   /// <summary>
   /// Expects "WxH" text such as "640x480", which sends a ChangeSession with a VideoType of width
   /// 640 and height 480. Text without exactly one 'x' is ignored. The session change is made
   /// directly on the calling thread.
   /// </summary>
   public void SetImageSize(string imagesize)
   {
      if (ownerPage != null
         && ownerPage.WvhttpManager != null
         && null != imagesize)
      {
         string[] parts = imagesize.Split(new char[]
         {
            'x'
         });
         if (parts.Length == 2)
         {
            ControlSessionParameter controlSessionParameter = new ControlSessionParameter();
            controlSessionParameter.VidType = new VideoType();
            controlSessionParameter.VidType.Width = int.Parse(parts[0]);
            controlSessionParameter.VidType.Height = int.Parse(parts[1]);
            ownerPage.WvhttpManager.ChangeSession(controlSessionParameter);
         }
      }
   }


   public void StartTakePicture()
   {
      if (ownerPage != null)
      {
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               ownerPage.StartTakePictureWorker();
            }));
      }
   }


   public void StopTakePicture()
   {
      if (ownerPage != null)
      {
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               ownerPage.StopTakePictureWorker();
            }));
      }
   }


   /// <summary>
   /// Reports the frame's AgreeEula flag, or false when there is no frame.
   /// </summary>
   public bool isAgreementEULA()
   {
      return null != ownerPage
         && ownerPage.AgreeEula;
   }


   /// <summary>
   /// Returns false at once when there is no frame; otherwise the ShowEULA value 0 is written
   /// inside a delegate queued to the UI thread, and that delegate sets ret to false if the write
   /// throws.
   /// </summary>
   public bool AgreeEULA()
   {
      if (null == ownerPage)
      {
         bool result = false;
         return result;
      }
      bool ret = true;
      ownerPage.Dispatcher.BeginInvoke((Action)(
         delegate()
         {
            try
            {
               RegistryControlForVBAdminTools.WriteRegistryValue("ShowEULA", 0, RegistryValueKind.DWord);
            }
            catch (Exception)
            {
               ret = false;
            }
         }));
      bool agreed = ret;
      return agreed;
   }


   /// <summary>
   /// Returns 0 when there is no frame.
   /// </summary>
   public int GetDisplayAdminControlStatus()
   {
      if (null != ownerPage)
      {
         int result = ownerPage.DisplayAdminCtrlStatus;
         return result;
      }
      int defaultResult = 0;
      return defaultResult;
   }


   public void SetDisplayAdminControlStatus(int status)
   {
      if (ownerPage != null)
      {
         // In Panorama mode the call is ignored, so neither the frame value nor the registry is
         // changed.
         if (AdminViewerFrame.DispModeEnum.Panorama == ownerPage.DispMode)
            return;
         // The frame property and the registry value are updated together in one queued delegate.
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               ownerPage.DisplayAdminCtrlStatus = status;
               RegistryControlForVBAdminTools.WriteRegistryValue("DisplayAdminControlStatus", status, RegistryValueKind.DWord);
            }));
      }
   }


   public string GetDisplayVideoSize()
   {
      if (null != ownerPage)
      {
         string result = ownerPage.DisplayVideoSize;
         return result;
      }
      string defaultResult = string.Empty;
      return defaultResult;
   }


   /// <summary>
   /// Same pattern as SetDisplayAdminControlStatus, but the size text is stored as a registry
   /// string under DisplayImageSize with no parsing or checks.
   /// </summary>
   public void SetDisplayVideoSize(string size)
   {
      if (ownerPage != null)
      {
         if (AdminViewerFrame.DispModeEnum.Panorama == ownerPage.DispMode)
            return;
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               ownerPage.DisplayVideoSize = size;
               RegistryControlForVBAdminTools.WriteRegistryValue("DisplayImageSize", size, RegistryValueKind.String);
            }));
      }
   }


   public string GetReceiveVideoSize()
   {
      if (null != ownerPage)
      {
         string result = ownerPage.ReceiveVideoSize;
         return result;
      }
      string defaultResult = string.Empty;
      return defaultResult;
   }


   /// <summary>
   /// Stores the text unparsed under ReceiveImageSize and, like the other size setter, does nothing
   /// in Panorama mode.
   /// </summary>
   public void SetReceiveVideoSize(string size)
   {
      if (ownerPage != null)
      {
         if (AdminViewerFrame.DispModeEnum.Panorama == ownerPage.DispMode)
            return;
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               ownerPage.ReceiveVideoSize = size;
               RegistryControlForVBAdminTools.WriteRegistryValue("ReceiveImageSize", size, RegistryValueKind.String);
            }));
      }
   }


   public void ChangeCursor(string cursor)
   {
      if (ownerPage != null)
      {
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               // Only the exact text "Cross" selects the cross cursor; any other value, including
               // null or a different case, falls back to the arrow.
               switch (cursor)
               {
                  case "Cross":
                     ownerPage.Cursor = System.Windows.Input.Cursors.Cross;
                     break;
                  default:
                     ownerPage.Cursor = System.Windows.Input.Cursors.Arrow;
                     break;
               }
            }));
      }
   }


   /// <summary>
   /// Returns the count read now on the calling thread, while the reset to zero is queued to the UI
   /// thread and runs later.
   /// </summary>
   public uint GetAndResetFrameCount()
   {
      uint result = 0u;
      if (ownerPage != null)
      {
         result = ownerPage.FrameCount;
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               ownerPage.FrameCount = 0u;
            }));
      }
      return result;
   }


   public string GetTrimPoint()
   {
      if (null != ownerPage)
      {
         // Joins the two coordinates with 'x', e.g. TrimX 10 and TrimY 20 give "10x20", the same
         // form SetTrimPoint reads.
         string result = ownerPage.TrimX.ToString() + "x" + ownerPage.TrimY.ToString();
         return result;
      }
      string defaultResult = string.Empty;
      return defaultResult;
   }


   /// <summary>
   /// Takes "XxY" text such as "12.5x40", which sets TrimX 12.5 and TrimY 40. Text without exactly
   /// one 'x', or with a part that does not parse, leaves the trim unchanged. The point is not
   /// limited to any range.
   /// </summary>
   public void SetTrimPoint(string point)
   {
      if (ownerPage != null && null != point)
      {
         string[] parts = point.Split(new char[]
         {
            'x'
         });
         if (parts.Length == 2)
         {
            double pointX = 0.0;
            double pointY = 0.0;
            try
            {
               pointX = double.Parse(point.Split(new char[]
               {
                  'x'
               })[0]);
               pointY = double.Parse(point.Split(new char[]
               {
                  'x'
               })[1]);
            }
            catch
            {
               return;
            }
            // Parsing happens on the calling thread and only the assignment is queued, so bad
            // input returns before anything is dispatched.
            ownerPage.Dispatcher.BeginInvoke((Action)delegate()
            {
               ownerPage.TrimX = pointX;
               ownerPage.TrimY = pointY;
            }, new object[0]);
         }
      }
   }


   public string GetTrimSize()
   {
      if (null != ownerPage)
      {
         string result = ownerPage.TrimWidth.ToString() + "x" + ownerPage.TrimHeight.ToString();
         return result;
      }
      string defaultResult = string.Empty;
      return defaultResult;
   }


   /// <summary>
   /// Width and height are capped at 320 and 240 after assignment, e.g. "400x300" ends as 320 by
   /// 240 and "160x120" is kept, with no lower bound.
   /// </summary>
   public void SetTrimSize(string size)
   {
      if (ownerPage != null && null != size)
      {
         string[] parts = size.Split(new char[]
         {
            'x'
         });
         if (parts.Length == 2)
         {
            double width = 0.0;
            double height = 0.0;
            try
            {
               width = double.Parse(size.Split(new char[]
               {
                  'x'
               })[0]);
               height = double.Parse(size.Split(new char[]
               {
                  'x'
               })[1]);
            }
            catch
            {
               return;
            }
            ownerPage.Dispatcher.BeginInvoke((Action)(
               delegate()
               {
                  ownerPage.TrimWidth = width;
                  if (ownerPage.TrimWidth > 320.0)
                  {
                     ownerPage.TrimWidth = 320.0;
                  }
                  ownerPage.TrimHeight = height;
                  if (ownerPage.TrimHeight > 240.0)
                  {
                     ownerPage.TrimHeight = 240.0;
                  }
               }));
         }
      }
   }


   /// <summary>
   /// Takes "X x Y,W x H" text without spaces, e.g. "10x20,160x120" sets the point to 10,20 and the
   /// size to 160 by 120. Parsing happens inside the queued delegate, so bad input is dropped
   /// silently on the UI thread.
   /// </summary>
   public void SetTrimRect(string rect)
   {
      if (ownerPage != null && null != rect)
      {
         string[] parts = rect.Split(new char[]
         {
            ','
         });
         if (parts.Length == 2)
         {
            ownerPage.Dispatcher.BeginInvoke((Action)(
               delegate()
               {
                  string pointText = string.Empty;
                  string sizeText = string.Empty;
                  try
                  {
                     pointText = rect.Split(new char[]
                     {
                        ','
                     })[0];
                     sizeText = rect.Split(new char[]
                     {
                        ','
                     })[1];
                  }
                  catch
                  {
                     return;
                  }
                  double x = 0.0;
                  double y = 0.0;
                  double width = 0.0;
                  double height = 0.0;
                  try
                  {
                     x = double.Parse(pointText.Split(new char[]
                     {
                        'x'
                     })[0]);
                     y = double.Parse(pointText.Split(new char[]
                     {
                        'x'
                     })[1]);
                     width = double.Parse(sizeText.Split(new char[]
                     {
                        'x'
                     })[0]);
                     height = double.Parse(sizeText.Split(new char[]
                     {
                        'x'
                     })[1]);
                  }
                  catch
                  {
                     return;
                  }
                  // The point is stored as given and only the size is capped, as in SetTrimSize.
                  ownerPage.TrimX = x;
                  ownerPage.TrimY = y;
                  ownerPage.TrimWidth = width;
                  if (ownerPage.TrimWidth > 320.0)
                  {
                     ownerPage.TrimWidth = 320.0;
                  }
                  ownerPage.TrimHeight = height;
                  if (ownerPage.TrimHeight > 240.0)
                  {
                     ownerPage.TrimHeight = 240.0;
                  }
                  // In Panorama mode the operation and visible frames are recomputed so the new
                  // trim shows at once.
                  if (AdminViewerFrame.DispModeEnum.Panorama == ownerPage.DispMode)
                  {
                     ownerPage.SetOperationFrame();
                     ownerPage.SetVisibleFrame();
                  }
               }));
         }
      }
   }


   public AdminViewerFrame.DispModeEnum GetMode()
   {
      if (null != ownerPage)
      {
         AdminViewerFrame.DispModeEnum result = ownerPage.DispMode;
         return result;
      }
      // Returns Viewer when there is no frame.
      AdminViewerFrame.DispModeEnum defaultResult = AdminViewerFrame.DispModeEnum.Viewer;
      return defaultResult;
   }


   /// <summary>
   /// The mode is stored before InitViewerFrame runs, so the frame is rebuilt for the new mode.
   /// </summary>
   public void SetMode(AdminViewerFrame.DispModeEnum mode)
   {
      if (ownerPage != null)
      {
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               ownerPage.DispMode = mode;
               ownerPage.InitViewerFrame();
            }));
      }
   }


   /// <summary>
   /// Forwards to the frame's own SetMouseWheelEvent on the UI thread.
   /// </summary>
   public void SetMouseWheelEvent()
   {
      if (ownerPage != null)
      {
         ownerPage.Dispatcher.BeginInvoke((Action)(
            delegate()
            {
               ownerPage.SetMouseWheelEvent();
            }));
      }
   }
}
}
