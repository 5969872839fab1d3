/*
 * Forwards events and requests from the browser-hosted WPF application to JavaScript functions on
 * the hosting page. Each method calls BrowserInteropHelper.HostScript, which is dynamic, so the
 * script function of the same name is resolved only at run time, and its arguments are passed
 * through unchanged. Every call is wrapped in a catch-all block that turns any failure into false
 * and success into true. Failures include having no host page, a missing function, or an error
 * thrown by the script. Script return values are never read, and the methods share no state, so
 * they can be called in any order.
 */
using System.Windows.Interop;

namespace JsXbapIF40
{
    public static class CallJSFunction
    {
        /// <summary>
        /// Hands the callback object to the page as-is; the result only tells whether the call
        /// reached the script without throwing, not what the script did with the object.
        /// </summary>
        public static bool CallMeBack(object callback)
        {
            try
            {
                // If HostScript is null, as when not running inside a browser, the dynamic call
                // throws and the method reports false instead.
                BrowserInteropHelper.HostScript.CallMeBack(callback);
            }
            catch
            {
                // The bare catch discards the exception details, so callers learn only that the
                // call failed.
                return false;
            }
            return true;
        }

        public static bool ChangeAdminToolsMutex(bool isOpenAdminTool)
        {
            try
            {
                // The flag is forwarded as given; no local record of the mutex state is kept, so
                // the page is the only place that state lives.
                BrowserInteropHelper.HostScript.ChangeAdminToolsMutex(isOpenAdminTool);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool InitInterface(object callback)
        {
            try
            {
                BrowserInteropHelper.HostScript.InitInterface(callback);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool OnErrorInterfaceXBAP(string retstatus)
        {
            try
            {
                // retstatus goes to the page unchanged, including when it is null or empty.
                BrowserInteropHelper.HostScript.OnErrorInterfaceXBAP(retstatus);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool OnErrorVptzViewXBAP(string retstatus)
        {
            try
            {
                BrowserInteropHelper.HostScript.OnErrorVptzViewXBAP(retstatus);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool OnTakeFirstPicture()
        {
            try
            {
                BrowserInteropHelper.HostScript.OnTakeFirstPicture();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool OnNoticeInfoCGI(string infodata)
        {
            try
            {
                BrowserInteropHelper.HostScript.OnNoticeInfoCGI(infodata);
            }
            catch
            {
                return false;
            }
            return true;
        }

        //ホイール情報をブラウザへ渡す
        public static bool MousewheelViewer(int delta)
        {
            try
            {
                // delta is forwarded without scaling or sign change.
                BrowserInteropHelper.HostScript.MousewheelViewer(delta);
            }
            catch
            {
                return false;
            }
            return true;
        }

        //クリック座標をブラウザへ渡す
        public static bool OnClickLive(int x, int y, double w, double h)
        {
            try
            {
                // Arguments keep this order, x and y as ints followed by w and h as doubles, so
                // the page function must read them in that order.
                BrowserInteropHelper.HostScript.OnClickLive(x, y, w, h);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool OnRightClickLive(int x, int y, double w, double h)
        {
            try
            {
                // Same argument order as OnClickLive, sent to a separate page function.
                BrowserInteropHelper.HostScript.OnRightClickLive(x, y, w, h);
            }
            catch
            {
                return false;
            }
            return true;
        }

        //マウスが移動した時の処理（編集モードのとき）
        public static bool OnMouseMove()
        {
            try
            {
                BrowserInteropHelper.HostScript.OnMouseMove();
            }
            catch
            {
                return false;
            }
            return true;
        }

        //マウスが映像画面から外に出たときの処理（編集モードのとき）
        public static bool MouseoutHelpMessage(string e)
        {
            try
            {
                // The page function is named with a lower-case m and is called with no arguments.
                BrowserInteropHelper.HostScript.mouseoutHelpMessage();
            }
            catch
            {
                return false;
            }
            return true;
        }

        //コントローラで全制御のトグル
        public static bool OnClickVptz()
        {
            try
            {
                BrowserInteropHelper.HostScript.OnClickVptz();
            }
            catch
            {
                return false;
            }
            return true;
        }

        //JSにカメラサーバを閉じた通知を行う
        public static bool CloseCameraServerCompleted()
        {
            try
            {
                BrowserInteropHelper.HostScript.CloseCameraServerCompleted();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool InitInterfaceForAdminViewer(object callback)
        {
            try
            {
                // Works like InitInterface, with the same callback handling, but reaches a
                // different page function.
                BrowserInteropHelper.HostScript.InitInterfaceForAdminViewer(callback);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool OpenWindow(string url)
        {
            try
            {
                // The url string goes to the page unchanged; opening the window is left entirely
                // to the script.
                BrowserInteropHelper.HostScript.OpenWindow(url);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool OpenToolWindow(string url)
        {
            try
            {
                BrowserInteropHelper.HostScript.OpenToolWindow(url);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// portNumber is a string here and is not parsed or checked before being sent.
        /// </summary>
        public static bool SetWindowTitle(bool isConnected, string hostName, string portNumber, bool isSSL)
        {
            try
            {
                // The page function is named with a lower-case s.
                BrowserInteropHelper.HostScript.setWindowTitle(isConnected, hostName, portNumber, isSSL);
            }
            catch
            {
                // False covers both a missing setWindowTitle function and an error thrown inside
                // it.
                return false;
            }
            return true;
        }
    }
}
