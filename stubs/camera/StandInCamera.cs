// Stand-in camera: a small loopback HTTP server (127.0.0.1, a free port) that answers what the Common
// camera clients send, for the tests. It is not the camera's firmware: it keeps what is set and returns it.
//
// Protocol (one for both sides; chosen from the request and item names the code holds):
//   -wvhttp-01-/<name>.cgi?s=<session>&...   replies text lines "item:=value"
//     open.cgi, session.cgi, close.cgi   session; v=jpg:[WxH][:<fps*1000>] (no size keeps the session's), w=<stream>; reply s:=,
//                                        v:=jpg:WxH:<stream>:<fps*1000>, w:=<stream>, w.<n>.type|frate|size|crop:=
//     info.cgi[?s=&item=a,b&timeout=sec] camera information items; with a session and timeout it waits for a change and
//                                        replies the items changed since the session's last reply (its first reply has them all)
//     control.cgi?s=&c.1.pan=...         applies the items (pan/tilt/zoom as numbers, directions or v±n; e.1 and o.<n>
//                                        on|off kept as 1|0), replies them; c.1.memory.<n>=CustomMemoryRegister keeps
//                                        the current c.1.* settings as c.1.memory.<n>.*, which come back with c.1.memory.<n>
//     claim.cgi / yield.cgi?s=           control right; reply s.control:=enabled|disabled
//     image.cgi[?s=&v=jpg:WxH], video.cgi?s=   JPEG (by default in the session's size, else stream 1's), multipart JPEG stream
//                                        until the client closes it; each JPEG has a "VB" APP0 segment with its size
//     panorama.cgi   GET the registered panorama JPEG (404 when none), POST registers one, DELETE removes it
//   admin/adminset.cgi?id=<transaction>&em=<1 open|2 get|3 set|4 save|5 close|6 exist>&el=a,b&item=value
//     replies "CommandResult=0", "Return=0|1 (open elsewhere)|2 (not open)", "Reboot=0", "Val<item>=<url-encoded>";
//     a close while another transaction holds the items releases them (Return=2 only when nobody holds them)
// Authentication: HTTP Basic with UserName/Password.
//
// Other paths: a file of its own declares "partial class StandInCamera" with a method whose name starts
// with "AddPaths" and calls Handle("path", handler) there; the constructor runs every such method.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Selnevel.Stubs.Camera
{
    public partial class StandInCamera : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Action<HttpListenerContext>> handlers = new Dictionary<string, Action<HttpListenerContext>>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<int> UsedPorts = new HashSet<int>();
        private volatile bool isStopped;

        /// <summary>
        /// Starts the camera on a free loopback port.
        /// </summary>
        public StandInCamera()
        {
            // A port no camera of this process has had: Mono's listeners share one port, and a stopped
            // camera's port stays unreachable.
            lock (UsedPorts)
            {
                do
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    this.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                while (!UsedPorts.Add(this.Port));
            }

            foreach (MethodInfo method in typeof(StandInCamera).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (method.Name.StartsWith("AddPaths", StringComparison.Ordinal) && (method.GetParameters().Length == 0))
                {
                    method.Invoke(this, null);
                }
            }

            this.listener.Prefixes.Add("http://127.0.0.1:" + this.Port + "/");
            this.listener.Start();
            new Thread(this.Listen) { IsBackground = true }.Start();
        }

        /// <summary>Port the camera listens on.</summary>
        public int Port { get; private set; }

        /// <summary>"host:port" for ConnectionData.HostName.</summary>
        public string HostName
        {
            get { return "127.0.0.1:" + this.Port; }
        }

        /// <summary>User the camera accepts.</summary>
        public string UserName { get; } = "root";

        /// <summary>Password of UserName.</summary>
        public string Password { get; } = "camera";

        /// <summary>
        /// Serves a path (without the leading "/", e.g. "cgi-bin/cardctrl") with a handler.
        /// </summary>
        public void Handle(string path, Action<HttpListenerContext> handler)
        {
            this.handlers[path] = handler;
        }

        /// <summary>The decoded query of a request, in the order sent.</summary>
        public static NameValueCollection Query(HttpListenerContext context)
        {
            return context.Request.QueryString;
        }

        /// <summary>Sends text lines.</summary>
        public static void Reply(HttpListenerContext context, string text)
        {
            Reply(context, Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8");
        }

        /// <summary>Sends a body.</summary>
        public static void Reply(HttpListenerContext context, byte[] data, string contentType)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>Sends an HTTP error status.</summary>
        public static void Fail(HttpListenerContext context, int status)
        {
            context.Response.StatusCode = status;
            context.Response.Close();
        }

        /// <summary>Stops the camera.</summary>
        public void Dispose()
        {
            this.isStopped = true;
            lock (this.info)
            {
                Monitor.PulseAll(this.info);
            }
            this.listener.Close();
        }

        private void Listen()
        {
            while (!this.isStopped)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // A thread of its own: a waiting information request or a video stream does not hold a pool thread.
                new Thread(() => this.Serve(context)) { IsBackground = true }.Start();
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                if (!this.IsAuthorized(context.Request))
                {
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"camera\"");
                    Fail(context, 401);
                    return;
                }
                Action<HttpListenerContext> handler;
                if (this.handlers.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out handler))
                {
                    handler(context);
                }
                else
                {
                    Fail(context, 404);
                }
            }
            catch (Exception)
            {
                try
                {
                    Fail(context, 500);
                }
                catch (Exception)
                {
                }
            }
        }

        private bool IsAuthorized(HttpListenerRequest request)
        {
            string authorization = request.Headers["Authorization"] ?? string.Empty;
            if (!authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
            return pair == this.UserName + ":" + this.Password;
        }
    }
}
