// Stand-in camera (see StandInCamera.cs): the WV-HTTP session, information, control, control right and
// image paths. It holds the camera information items, applies control requests to them and reports them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Selnevel.Stubs.Camera
{
    public partial class StandInCamera
    {
        private const string WVHTTP = "-wvhttp-01-/";

        /// <summary>Camera information items ("c.1.pan" → "0"); lock it when changing it, then call Changed().</summary>
        private readonly Dictionary<string, string> info = new Dictionary<string, string>
        {
            { "c.1.pan", "0" }, { "c.1.tilt", "0" }, { "c.1.zoom", "6000" },
            { "c.1.pan.min", "-17000" }, { "c.1.pan.max", "17000" }, { "c.1.pan.limit.min", "-17000" }, { "c.1.pan.limit.max", "17000" },
            { "c.1.tilt.min", "-9000" }, { "c.1.tilt.max", "1000" }, { "c.1.tilt.limit.min", "-9000" }, { "c.1.tilt.limit.max", "1000" },
            { "c.1.zoom.min", "300" }, { "c.1.zoom.max", "6000" }, { "c.1.zoom.limit.min", "300" }, { "c.1.zoom.limit.max", "6000" },
            { "c.1.zoom.d", "300" },
            { "v.list", "jpg:1280x960" },
            { "s.hardware", "VB-S30D" },
            { "w.count", "1" }, { "w.1.status", "enabled" }, { "w.1.type", "jpg" }, { "w.1.size", "480x270" }, { "w.1.crop", "off" },
            { "w.1.frate.max", "30000" }, { "w.1.frate.min", "1000" },
            { "c.1.exp", "auto" }, { "c.1.ae.brightness", "0" }, { "c.1.me.shutter", "0" }, { "c.1.me.iris", "0" }, { "c.1.me.gain", "0" },
            { "c.1.wb", "auto" }, { "c.1.wb.value", "0-0" }, { "c.1.shade", "off" }, { "c.1.shade.param", "0" },
            { "c.1.defog", "off" }, { "c.1.defog.param", "0" }, { "c.1.focus", "auto" }, { "c.1.focus.value", "0" },
        };

        /// <summary>The camera settings that a custom memory keeps (c.1.memory.N.&lt;setting&gt;, from c.1.&lt;setting&gt;).</summary>
        private static readonly string[] MemorySettings =
        {
            "exp", "ae.brightness", "me.shutter", "me.autoshutter", "me.iris", "me.gain", "photometry", "focus", "focus.value",
            "wb", "wb.value", "shade", "shade.param", "defog", "defog.param", "dn", "dn.mode", "nr", "ac", "saturation",
        };

        /// <summary>Open sessions: id → the information items last reported to it and their values.</summary>
        private readonly Dictionary<string, Dictionary<string, string>> sessions = new Dictionary<string, Dictionary<string, string>>();
        private readonly Dictionary<string, string> sessionVideo = new Dictionary<string, string>();
        private string controlRightHolder;
        private byte[] panorama;

        /// <summary>Reads an information item (null if the camera has none).</summary>
        public string GetInfo(string item)
        {
            lock (this.info)
            {
                return this.GetInfoLocked(item);
            }
        }

        private string GetInfoLocked(string item)
        {
            string value;
            return this.info.TryGetValue(item, out value) ? value : null;
        }

        /// <summary>Sets an information item, as the camera itself or another client would.</summary>
        public void SetInfo(string item, string value)
        {
            lock (this.info)
            {
                this.info[item] = value;
                this.Changed();
            }
        }

        /// <summary>Wakes the sessions waiting for a change; call it holding the info lock.</summary>
        private void Changed()
        {
            Monitor.PulseAll(this.info);
        }

        private void AddPathsWVHttp()
        {
            this.Handle(WVHTTP + "open.cgi", context => this.Session(context, true));
            this.Handle(WVHTTP + "session.cgi", context => this.Session(context, false));
            this.Handle(WVHTTP + "close.cgi", this.CloseSession);
            this.Handle(WVHTTP + "info.cgi", this.Information);
            this.Handle(WVHTTP + "control.cgi", this.Control);
            this.Handle(WVHTTP + "claim.cgi", context => this.ControlRight(context, true));
            this.Handle(WVHTTP + "yield.cgi", context => this.ControlRight(context, false));
            this.Handle(WVHTTP + "image.cgi", this.Image);
            this.Handle(WVHTTP + "panorama.cgi", this.Panorama);
            this.Handle(WVHTTP + "video.cgi", this.Video);
        }

        /// <summary>The session of a request, or null after answering 404 when it is unknown.</summary>
        private string GetSession(HttpListenerContext context)
        {
            string session = Query(context)["s"];
            lock (this.info)
            {
                if ((session != null) && this.sessions.ContainsKey(session))
                {
                    return session;
                }
            }
            Fail(context, 404);
            return null;
        }

        private void Session(HttpListenerContext context, bool isOpen)
        {
            string session = isOpen ? Guid.NewGuid().ToString("N").Substring(0, 16) : this.GetSession(context);
            if (session == null)
            {
                return;
            }
            var query = Query(context);
            string video;
            lock (this.info)
            {
                if (isOpen)
                {
                    this.sessions[session] = new Dictionary<string, string>();
                    this.sessionVideo[session] = "jpg:480x270:1:30000";
                }
                string[] current = this.sessionVideo[session].Split(':');
                string[] asked = (query["v"] ?? string.Empty).Split(':');
                if (asked.Length >= 2)
                {
                    current[0] = asked[0];
                    current[1] = (asked[1].Length > 0) ? asked[1] : current[1];
                    current[3] = (asked.Length > 2) ? asked[2] : current[3];
                }
                if (query["w"] != null)
                {
                    current[2] = query["w"];
                    // a stream the camera describes (w.<n>.type, w.<n>.size items) sends that form
                    current[0] = this.GetInfoLocked("w." + current[2] + ".type") ?? current[0];
                    current[1] = this.GetInfoLocked("w." + current[2] + ".size") ?? current[1];
                    current[3] = query["w." + query["w"] + ".frate"] ?? current[3];
                }
                video = this.sessionVideo[session] = string.Join(":", current);
            }
            string[] parts = video.Split(':');
            string prefix = "w." + parts[2] + ".";
            Reply(context, "s:=" + session + "\nv:=" + video + "\nw:=" + parts[2] + "\n" + prefix + "type:=" + parts[0] + "\n"
                + prefix + "frate:=" + parts[3] + "\n" + prefix + "size:=" + parts[1] + "\n" + prefix + "crop:=" + (Query(context)[prefix + "crop"] ?? "off") + "\n");
        }

        private void CloseSession(HttpListenerContext context)
        {
            string session = this.GetSession(context);
            if (session == null)
            {
                return;
            }
            lock (this.info)
            {
                this.sessions.Remove(session);
                this.sessionVideo.Remove(session);
                if (this.controlRightHolder == session)
                {
                    this.controlRightHolder = null;
                }
                this.Changed();
            }
            Reply(context, string.Empty);
        }

        private void Information(HttpListenerContext context)
        {
            var query = Query(context);
            string session = null;
            if ((query["s"] != null) && ((session = this.GetSession(context)) == null))
            {
                return;
            }
            int timeout;
            int.TryParse(query["timeout"], out timeout);
            string[] items = (query["item"] == null) ? null : query["item"].Split(',');
            StringBuilder reply = new StringBuilder();
            lock (this.info)
            {
                // A session's waiting request is answered with the items changed since its last reply.
                DateTime end = DateTime.UtcNow.AddSeconds(timeout);
                Dictionary<string, string> values;
                while (((values = this.Report(session, items, timeout > 0)).Count == 0) && (session != null) && (timeout > 0) && !this.isStopped
                    && this.sessions.ContainsKey(session) && (DateTime.UtcNow < end))
                {
                    Monitor.Wait(this.info, end - DateTime.UtcNow);
                }
                foreach (KeyValuePair<string, string> value in values)
                {
                    if ((session != null) && this.sessions.ContainsKey(session))
                    {
                        this.sessions[session][value.Key] = value.Value;
                    }
                    reply.Append(value.Key + ":=" + value.Value + "\n");
                }
            }
            Reply(context, reply.ToString());
        }

        /// <summary>
        /// The asked items (all when null) that the camera has, with the session's s.control; when onlyChanged,
        /// only those whose value differs from the session's last reply. Call it holding the info lock.
        /// </summary>
        private Dictionary<string, string> Report(string session, string[] items, bool onlyChanged)
        {
            Dictionary<string, string> reported = null;
            if ((session != null) && this.sessions.TryGetValue(session, out reported))
            {
                this.info["s.control"] = (this.controlRightHolder == session) ? "enabled" : "disabled";
            }
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string item in items ?? new List<string>(this.info.Keys).ToArray())
            {
                string value, last;
                if (this.info.TryGetValue(item, out value) && !(onlyChanged && (reported != null) && reported.TryGetValue(item, out last) && (last == value)))
                {
                    values[item] = value;
                }
            }
            this.info.Remove("s.control");
            return values;
        }

        private void ControlRight(HttpListenerContext context, bool isClaim)
        {
            string session = this.GetSession(context);
            if (session == null)
            {
                return;
            }
            bool isEnabled;
            lock (this.info)
            {
                if (isClaim && (this.controlRightHolder == null))
                {
                    this.controlRightHolder = session;
                }
                else if (!isClaim && (this.controlRightHolder == session))
                {
                    this.controlRightHolder = null;
                }
                isEnabled = this.controlRightHolder == session;
                this.Changed();
            }
            Reply(context, "s.control:=" + (isEnabled ? "enabled" : "disabled") + "\n");
        }

        private void Control(HttpListenerContext context)
        {
            string session = this.GetSession(context);
            if (session == null)
            {
                return;
            }
            var query = Query(context);
            StringBuilder reply = new StringBuilder();
            lock (this.info)
            {
                if ((this.controlRightHolder != null) && (this.controlRightHolder != session))
                {
                    Fail(context, 403);
                    return;
                }
                foreach (string item in query.AllKeys)
                {
                    if ((item == null) || (item == "s"))
                    {
                        continue;
                    }
                    string value = query[item];
                    if (item.EndsWith(".pan") || item.EndsWith(".tilt") || item.EndsWith(".zoom"))
                    {
                        value = this.Move(item, value, query[item + ".speed.dir"]);
                    }
                    else if ((item == "e.1") || item.StartsWith("o."))
                    {
                        // SD recording and the outputs are switched with on/off and report 1/0.
                        value = (value == "on") ? "1" : (value == "off") ? "0" : value;
                    }
                    this.info[item] = value;
                    reply.Append(item + ":=" + value + "\n");
                    // Registering a custom memory keeps the current camera settings as that memory.
                    if (item.StartsWith("c.1.memory.") && (value == "CustomMemoryRegister"))
                    {
                        foreach (string setting in MemorySettings)
                        {
                            if (this.info.ContainsKey("c.1." + setting))
                            {
                                this.info[item + "." + setting] = this.info["c.1." + setting];
                            }
                        }
                    }
                }
                // What is stored under a sent item (e.g. c.1.memory.2.exp under c.1.memory.2) comes back too.
                foreach (KeyValuePair<string, string> stored in this.info)
                {
                    foreach (string item in query.AllKeys)
                    {
                        if ((item != null) && (query[stored.Key] == null) && stored.Key.StartsWith(item + ".")
                            && !item.EndsWith(".pan") && !item.EndsWith(".tilt") && !item.EndsWith(".zoom"))
                        {
                            reply.Append(stored.Key + ":=" + stored.Value + "\n");
                            break;
                        }
                    }
                }
                this.Changed();
            }
            Reply(context, reply.ToString());
        }

        /// <summary>
        /// New pan/tilt/zoom (hundredths of a degree) from an absolute number, a direction word (one speed step),
        /// STOP, or v±n (pan/tilt: n percent of the view angle; zoom: n percent of the view angle), within the limits.
        /// </summary>
        private string Move(string item, string text, string speedText)
        {
            int current = Number(item, 0);
            int view = Number("c.1.zoom", 6000);
            int speed;
            if (!int.TryParse(speedText, out speed) || (speed <= 0))
            {
                speed = 100;
            }
            int value;
            string word = text.ToUpperInvariant();
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
            }
            else if (word.StartsWith("V") && int.TryParse(text.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                value = item.EndsWith(".zoom") ? current * Math.Abs(value) / 100 : current + value * view / 100;
            }
            else if ((word == "LEFT") || (word == "DOWN") || (word == "WIDE"))
            {
                value = current + (word == "WIDE" ? speed : -speed);
            }
            else if ((word == "RIGHT") || (word == "UP") || (word == "TELE"))
            {
                value = current + (word == "TELE" ? -speed : speed);
            }
            else
            {
                value = current;
            }
            int min = Number(item + ".limit.min", Number(item + ".min", int.MinValue));
            int max = Number(item + ".limit.max", Number(item + ".max", int.MaxValue));
            return Math.Max(min, Math.Min(max, value)).ToString(CultureInfo.InvariantCulture);
        }

        private int Number(string item, int fallback)
        {
            string text;
            int value;
            return this.info.TryGetValue(item, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        /// <summary>
        /// The registered panorama: POST keeps the JPEG and takes c.1.panorama.1.view ("left,top,width,height")
        /// and c.1.panorama.1.image ("WxH") from its APP0 header (big-endian 16-bit fields at bytes 6-17),
        /// DELETE drops it, GET returns it (404 when none).
        /// </summary>
        private void Panorama(HttpListenerContext context)
        {
            string method = context.Request.HttpMethod;
            byte[] data = null;
            if (method == "POST")
            {
                using (MemoryStream body = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(body);
                    data = body.ToArray();
                }
                if (data.Length < 18)
                {
                    Fail(context, 400);
                    return;
                }
            }
            lock (this.info)
            {
                if (method == "GET")
                {
                    data = this.panorama;
                }
                else
                {
                    this.panorama = data;
                    this.info.Remove("c.1.panorama.1.view");
                    this.info.Remove("c.1.panorama.1.image");
                    if (data != null)
                    {
                        this.info["c.1.panorama.1.view"] = (short)(data[6] << 8 | data[7]) + "," + (short)(data[8] << 8 | data[9]) + ","
                            + (data[10] << 8 | data[11]) + "," + (data[12] << 8 | data[13]);
                        this.info["c.1.panorama.1.image"] = (data[14] << 8 | data[15]) + "x" + (data[16] << 8 | data[17]);
                    }
                    this.Changed();
                    data = new byte[0];
                }
            }
            if (data == null)
            {
                Fail(context, 404);
                return;
            }
            Reply(context, data, "image/jpeg");
        }

        private void Video(HttpListenerContext context)
        {
            string session = this.GetSession(context);
            if (session == null)
            {
                return;
            }
            string[] video;
            lock (this.info)
            {
                video = this.sessionVideo[session].Split(':');
            }
            int frameRate = Math.Max(1, int.Parse(video[3], CultureInfo.InvariantCulture) / 1000);
            context.Response.ContentType = "multipart/x-mixed-replace; boundary=frame";
            context.Response.SendChunked = true;
            try
            {
                // It runs until the client goes away (or the camera stops).
                while (!this.isStopped)
                {
                    byte[] jpeg = this.MakeJpeg(null, video[1]);
                    byte[] header = Encoding.ASCII.GetBytes("--frame\r\nContent-Type: image/jpeg\r\nContent-Length: " + jpeg.Length + "\r\n\r\n");
                    context.Response.OutputStream.Write(header, 0, header.Length);
                    context.Response.OutputStream.Write(jpeg, 0, jpeg.Length);
                    context.Response.OutputStream.Write(new byte[] { 13, 10 }, 0, 2);
                    context.Response.OutputStream.Flush();
                    Thread.Sleep(1000 / frameRate);
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }

        /// <summary>A JPEG of the asked size (v=), else of the session's video, else of stream 1.</summary>
        private void Image(HttpListenerContext context)
        {
            string video;
            lock (this.info)
            {
                video = this.sessionVideo.TryGetValue(Query(context)["s"] ?? string.Empty, out video) ? video : "jpg:" + this.GetInfoLocked("w.1.size");
            }
            Reply(context, this.MakeJpeg(Query(context)["v"], video), "image/jpeg");
        }

        /// <summary>
        /// A JPEG of the asked size ("jpg:WxH" or "WxH") whose colour follows pan, tilt and zoom; after its SOI a "VB" APP0
        /// segment carries the frame's width and height (big-endian at bytes 34-37 of the segment).
        /// </summary>
        private byte[] MakeJpeg(string size, string fallback)
        {
            string[] text = (size ?? fallback).Split(':');
            string[] numbers = text[text.Length > 1 ? 1 : 0].Split('x');
            int width, height;
            if ((numbers.Length != 2) || !int.TryParse(numbers[0], out width) || !int.TryParse(numbers[1], out height))
            {
                return this.MakeJpeg(null, "640x480");
            }
            Color color;
            lock (this.info)
            {
                color = Color.FromArgb(Math.Abs(this.Number("c.1.pan", 0)) % 256, Math.Abs(this.Number("c.1.tilt", 0)) % 256, Math.Abs(this.Number("c.1.zoom", 0)) % 256);
            }
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (MemoryStream memory = new MemoryStream())
            {
                graphics.Clear(color);
                bitmap.Save(memory, ImageFormat.Jpeg);
                byte[] jpeg = memory.ToArray();
                byte[] frame = new byte[jpeg.Length + 38];
                Array.Copy(jpeg, frame, 2);
                new byte[] { 0xFF, 0xE0, 0, 36, (byte)'V', (byte)'B' }.CopyTo(frame, 2);
                new byte[] { (byte)(width >> 8), (byte)width, (byte)(height >> 8), (byte)height }.CopyTo(frame, 36);
                Array.Copy(jpeg, 2, frame, 40, jpeg.Length - 2);
                return frame;
            }
        }
    }
}
