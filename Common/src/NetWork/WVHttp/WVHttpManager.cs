/*
 * Runs one WV-HTTP camera session and its commands. Every public operation builds a new
 * WVHttpRequest that shares one RequestSettings object, runs a work function that sends
 * "-wvhttp-01-/name.cgi" commands, and reports through the public delegate fields. The delegate
 * fields are split into completion fields and exception fields. SessionID is set only by
 * OpenSession, which runs under sessionLock. EnsureSession opens a session on demand for commands
 * that need "s=". The information stream and the video stream are each held in a field, and
 * starting one stops the running one first. lastValues and ownChanges persist across info replies,
 * so each item can be tagged by who changed it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Selnevel.Common.NetWork.WVHttp
{
    /// <summary>
    /// カメラとのセッション(WV-HTTP)管理クラス
    /// コマンドは -wvhttp-01-/名前.cgi?s=セッションID&amp;... 。要求は非同期で、結果は各デリゲートフィールドへ返す。
    /// open / session (映像の変更) / close, info (item=, timeout= で変化を待つ), image, video, panorama,
    /// control, claim / yield。
    /// </summary>
    public class WVHttpManager
    {
        /// <summary>
        /// 接続情報
        /// </summary>
        protected ConnectionData connectionData;

        /// <summary>
        /// Completion fields are invoked from the completed callback only when they are non-null,
        /// so an unset field just drops the result.
        /// </summary>
        public ControlSession.OpenCompletedDelegate OpenCameraServerCompleted;
        public ControlSession.OpenCompletedDelegate2 OpenCameraServerCompleted2;
        public WVHttp.ChangeSession.ChangeSessionCompletedDelegate ChangeSessionCompleted;
        public CameraInformation.InfoCompletedDelegate GetCameraInformationCompleted;
        public CameraInformation.InfoCompletedDelegate GetCameraInformationStreamCompleted;
        public VideoImage.VideoImageCompletedPassedByPointerDelegate GetVideoImageCompletedPassedByPointer;
        public VideoStream.ImageCompletedPassedByPointerDelegate ReceiveVideoStreamImageCompletedPassedByPointer;
        public VideoStream.ImageCompletedDelegate ReceiveVideoStreamImageCompleted;
        public VideoStream.h264CompletedDelegate ReceiveVideoStreamH264Completed;
        public HttpProtocol.CancelDelegate ReceiveVideoStreamCancelled;
        public PanoramaImage.PanoramaImageCompletedDelegate GetPanoramaImageCompleted;
        public WVHttp.ControlCamera.ControlCameraCompletedDelegate ControlCameraCompleted;
        public WVHttp.ControlCamera.OperateDayNightCameraControlCompletedDelegate OperateDayNightCameraControlCompleted;
        public ControlRight.ClaimCompletedDelegate ClaimCameraControlRightCompleted;
        public ControlRight.YieldCompletedDelegate YieldCameraControlRightCompleted;
        /// <summary>
        /// Exception fields receive errors from the work function, including session-open failures
        /// raised inside EnsureSession.
        /// </summary>
        public HttpProtocol.ExceptionDelegate ControlSessionExcept;
        public HttpProtocol.ExceptionDelegate ChangeSessionExcept;
        public HttpProtocol.ExceptionDelegate GetCameraInformationExcept;
        public HttpProtocol.ExceptionDelegate GetCameraInformationStreamExcept;
        public HttpProtocol.ExceptionDelegate GetVideoImageExcept;
        public HttpProtocol.ExceptionDelegate ReceiveVideoStreamExcept;
        public HttpProtocol.ExceptionDelegate GetPanoramaImageExcept;
        public HttpProtocol.ExceptionDelegate ControlCameraExcept;
        public HttpProtocol.ExceptionDelegate ControlRightExcept;

        private const string WVHTTP = "-wvhttp-01-/";
        /// <summary>
        /// Shared by every request that NewRequest creates. Each WVHttpRequest writes the
        /// authentication methods it negotiates back into this object, so later requests start with
        /// them.
        /// </summary>
        private readonly RequestSettings requestSetting = new RequestSettings();
        /// <summary>
        /// Serialises opening and changing the session, so that two concurrent operations never
        /// both send open.cgi.
        /// </summary>
        private readonly object sessionLock = new object();
        /// <summary>
        /// Holds the last value seen for each info item name, from both one-shot and streamed
        /// replies. Locking this object also guards ownChanges.
        /// </summary>
        private readonly Dictionary<string, string> lastValues = new Dictionary<string, string>();
        /// <summary>
        /// Holds the item names that this manager sent in control.cgi and has not yet seen change
        /// in an info reply.
        /// </summary>
        private readonly HashSet<string> ownChanges = new HashSet<string>();
        private WVHttpRequest informationStream;
        private WVHttpRequest videoStream;
        private int imageSerial;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectionData">接続情報</param>
        /// <param name="flag">呼び出し元の区別(動作は変わらない)</param>
        public WVHttpManager(ConnectionData connectionData, bool flag = false)
        {
            // The flag is not stored or read.
            this.connectionData = connectionData;
        }

        /// <summary>
        /// セッションID (未接続なら null)
        /// </summary>
        public string SessionID { get; private set; }

        /// <summary>
        /// セッションを開始する
        /// </summary>
        public bool OpenCameraServer(ControlSessionParameter controlSessionParameter)
        {
            // open.cgi is sent even when a session already exists. The ID in the reply replaces
            // SessionID.
            return this.NewRequest().Start(
                request =>
                {
                    lock (this.sessionLock)
                    {
                        return this.OpenSession(request, controlSessionParameter);
                    }
                },
                result =>
                {
                    if (this.OpenCameraServerCompleted != null)
                    {
                        // Both open delegates fire. The first one receives no data, and the second
                        // one receives the parsed SessionInformation.
                        this.OpenCameraServerCompleted();
                    }
                    if (this.OpenCameraServerCompleted2 != null)
                    {
                        this.OpenCameraServerCompleted2((SessionInformation)result);
                    }
                },
                this.ControlSessionExcept);
        }

        /// <summary>
        /// セッションを終了する (終了時にも呼ばれるので同期で送り、失敗は無視する)
        /// </summary>
        public void CloseCameraServer()
        {
            // The ID is cleared before the request is sent, so any later EnsureSession opens a new
            // session instead of using the closing one. Passing true makes close.cgi run on the
            // caller's thread before this method returns. The null handlers mean a failure is
            // dropped.
            string sessionId = this.SessionID;
            this.SessionID = null;
            if (sessionId != null)
            {
                this.NewRequest().Start(request => request.Request(WVHTTP + "close.cgi?s=" + sessionId), null, null, null, true);
            }
        }

        /// <summary>
        /// セッションの映像を変更する (セッションが無ければ開始する)
        /// </summary>
        public bool ChangeSession(ControlSessionParameter controlSessionParameter)
        {
            return this.NewRequest().Start(
                request =>
                {
                    lock (this.sessionLock)
                    {
                        // Without a session, the change turns into an open that uses the same
                        // parameters. Otherwise session.cgi gets the '&'-prefixed query right
                        // after "s=ID".
                        if (this.SessionID == null)
                        {
                            return this.OpenSession(request, controlSessionParameter);
                        }
                        return GetSessionInformation(request.Request(WVHTTP + "session.cgi?s=" + this.SessionID + GetSessionQuery(controlSessionParameter)));
                    }
                },
                result =>
                {
                    if (this.ChangeSessionCompleted != null)
                    {
                        this.ChangeSessionCompleted((SessionInformation)result);
                    }
                },
                this.ChangeSessionExcept);
        }

        /// <summary>
        /// カメラ情報を取得する
        /// </summary>
        /// <param name="items">アイテム (null ならすべて)</param>
        /// <param name="type">種類</param>
        /// <param name="timeoutSec">負なら1回だけ (GetCameraInformationCompleted)、0以上なら変化を待って繰り返す
        /// (GetCameraInformationStreamCompleted、StopGetCameraInformationStream まで)</param>
        public bool StartGetCameraInformation(string[] items = null, CameraInformation.CameraInformationType type = default(CameraInformation.CameraInformationType), int timeoutSec = -1)
        {
            // items {"a","b"} become "&item=a,b". With null, no item filter is sent.
            string itemQuery = (items == null) ? string.Empty : "&item=" + string.Join(",", items);
            if (timeoutSec < 0)
            {
                // The one-shot path does not open a session. SessionQuery adds "s=ID" only when
                // one already exists.
                return this.NewRequest().Start(
                    request => this.GetCameraInformation(request.Request(WVHTTP + "info.cgi?" + this.SessionQuery() + itemQuery)),
                    result =>
                    {
                        if (this.GetCameraInformationCompleted != null)
                        {
                            this.GetCameraInformationCompleted((CameraInformation)result);
                        }
                    },
                    this.GetCameraInformationExcept);
            }

            // Only one information stream runs at a time. The previous one is stopped before its
            // field is replaced.
            this.StopGetCameraInformationStream();
            WVHttpRequest stream = this.NewRequest();
            this.informationStream = stream;
            return stream.Start(
                request =>
                {
                    // Each pass blocks on info.cgi until the camera reports a change or the
                    // timeout passes. The loop ends only through Stop or an exception. After Stop,
                    // Finish reports cancellation, and the cancelled handler is null here, so
                    // nothing is raised.
                    while (!request.IsStopped)
                    {
                        // This path needs a session and opens one if there is none. timeoutSec 30
                        // gives "&timeout=30". The invariant culture keeps the digits ASCII.
                        string command = WVHTTP + "info.cgi?s=" + this.EnsureSession(request) + itemQuery + "&timeout=" + timeoutSec.ToString(CultureInfo.InvariantCulture);
                        CameraInformation information = this.GetCameraInformation(request.Request(command));
                        // A reply that arrives after Stop still updates lastValues but is not
                        // delivered.
                        if (!request.IsStopped && (this.GetCameraInformationStreamCompleted != null))
                        {
                            this.GetCameraInformationStreamCompleted(information);
                        }
                    }
                    return null;
                },
                null,
                this.GetCameraInformationStreamExcept);
        }

        /// <summary>
        /// カメラ情報の待ち受けを止める
        /// </summary>
        public void StopGetCameraInformationStream()
        {
            WVHttpRequest stream = this.informationStream;
            this.informationStream = null;
            if (stream != null)
            {
                stream.Stop();
            }
        }

        /// <summary>
        /// 静止画(JPEG)を1枚取得する
        /// </summary>
        public bool GetVideoImage(VideoImageParameter videoImageParameter)
        {
            // A null parameter sends no "v=" part.
            VideoType videoType = (videoImageParameter == null) ? null : videoImageParameter.VidType;
            return this.NewRequest().Start(
                request => request.RequestData(WVHTTP + "image.cgi?" + this.SessionQuery() + GetVideoQuery(videoType, true)),
                result =>
                {
                    byte[] data = (byte[])result;
                    if ((this.GetVideoImageCompletedPassedByPointer != null) && (data.Length > 0))
                    {
                        // This serial is separate from the one in VideoImage and starts at 1 for
                        // each manager. An empty body is skipped.
                        this.GetVideoImageCompletedPassedByPointer(++this.imageSerial, WVHttpRequest.CopyToNative(data), data.Length);
                    }
                },
                this.GetVideoImageExcept);
        }

        /// <summary>
        /// 映像ストリーム(JPEG の multipart または H.264 の fMP4)の受信を開始する
        /// </summary>
        public bool StartReceiveVideoStream(VideoStreamParameter videoStreamParameter)
        {
            // Stops any running video stream, so only one is active.
            this.StopReceiveVideoStream();
            WVHttpRequest stream = this.NewRequest();
            this.videoStream = stream;
            VideoType videoType = (videoStreamParameter == null) ? null : videoStreamParameter.VidType;
            return stream.Start(
                request =>
                {
                    string contentType;
                    // Open leaves the response stream connected. The work function reads from it
                    // until the end of the stream or Stop, and Start's Disconnect closes it
                    // afterwards.
                    Stream body = request.Open(WVHTTP + "video.cgi?s=" + this.EnsureSession(request) + GetVideoQuery(videoType, false), out contentType);
                    // A multipart content type is read as JPEG parts. Any other type, including an
                    // empty one, is read as length-prefixed boxes.
                    if (contentType.IndexOf("multipart", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        this.ReadJpegParts(request, body);
                    }
                    else
                    {
                        this.ReadBoxes(request, body);
                    }
                    // There is no completed callback, so a stream that simply ends reports
                    // nothing. Stop leads to ReceiveVideoStreamCancelled, and a read error leads
                    // to ReceiveVideoStreamExcept.
                    return null;
                },
                null,
                this.ReceiveVideoStreamExcept,
                () =>
                {
                    if (this.ReceiveVideoStreamCancelled != null)
                    {
                        this.ReceiveVideoStreamCancelled();
                    }
                });
        }

        /// <summary>
        /// 映像ストリームの受信を止める
        /// </summary>
        public void StopReceiveVideoStream()
        {
            WVHttpRequest stream = this.videoStream;
            this.videoStream = null;
            if (stream != null)
            {
                stream.Stop();
            }
        }

        /// <summary>
        /// パノラマ画像を取得する
        /// </summary>
        public bool GetPanoramaImage(PanoramaImageParameter panoramaImageParameter)
        {
            return this.NewRequest().Start(
                request => request.RequestData(WVHTTP + "panorama.cgi?" + this.SessionQuery()),
                result =>
                {
                    if (this.GetPanoramaImageCompleted != null)
                    {
                        this.GetPanoramaImageCompleted((byte[])result);
                    }
                },
                this.GetPanoramaImageExcept);
        }

        /// <summary>
        /// カメラを制御する (非同期)
        /// </summary>
        public bool ControlCamera(ControlCameraParameter controlCameraParameter)
        {
            return this.ControlCamera(false, controlCameraParameter);
        }

        /// <summary>
        /// カメラを制御する。デイナイトのパラメータは OperateDayNightCameraControlCompleted へ返す。
        /// </summary>
        /// <param name="isSync">同期：true 非同期：false</param>
        /// <param name="controlCameraParameter">制御パラメータ</param>
        public bool ControlCamera(bool isSync, ControlCameraParameter controlCameraParameter)
        {
            // A null parameter returns false without sending anything. Every other path returns
            // true once the request is started, whatever its outcome.
            if (controlCameraParameter == null)
            {
                return false;
            }
            return this.NewRequest().Start(
                request =>
                {
                    string query = ControlCameraQuery.Get(controlCameraParameter);
                    // The changed item names are recorded before control.cgi is sent, so an info
                    // reply racing with the command is already tagged ThisNetwork. For
                    // "&c.1.pan=10&c.1.tilt=5", the names "c.1.pan" and "c.1.tilt" are added.
                    lock (this.lastValues)
                    {
                        // この制御で変わるアイテム: 次のカメラ情報で ThisNetwork になる
                        foreach (string item in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            this.ownChanges.Add(item.Substring(0, item.IndexOf('=')));
                        }
                    }
                    // The reply lines are written back into the same parameter object, which is
                    // then the result.
                    ControlCameraQuery.SetResult(controlCameraParameter, request.Request(WVHTTP + "control.cgi?s=" + this.EnsureSession(request) + query));
                    return controlCameraParameter;
                },
                result =>
                {
                    // The runtime type of the returned parameter picks the callback. An
                    // OperateDayNightCameraControlParameter goes only to the day/night delegate,
                    // and anything else goes to ControlCameraCompleted.
                    OperateDayNightCameraControlParameter dayNight = result as OperateDayNightCameraControlParameter;
                    if (dayNight != null)
                    {
                        if (this.OperateDayNightCameraControlCompleted != null)
                        {
                            this.OperateDayNightCameraControlCompleted(dayNight);
                        }
                    }
                    else if (this.ControlCameraCompleted != null)
                    {
                        this.ControlCameraCompleted((ControlCameraParameter)result);
                    }
                },
                this.ControlCameraExcept,
                null,
                isSync);
        }

        /// <summary>
        /// 制御権を要求する
        /// </summary>
        public bool ClaimCameraControlRight()
        {
            return this.ControlRightRequest("claim.cgi");
        }

        /// <summary>
        /// 制御権を要求する (固定カメラ)
        /// </summary>
        public bool ClaimCameraControlRightForFixCamera()
        {
            // Sends the same claim.cgi command as ClaimCameraControlRight.
            return this.ControlRightRequest("claim.cgi");
        }

        /// <summary>
        /// 制御権を解放する
        /// </summary>
        public bool YieldCameraControlRight()
        {
            return this.ControlRightRequest("yield.cgi");
        }

        /// <summary>
        /// Sends claim.cgi or yield.cgi on the current session, opening one if needed. The result
        /// is the first "s.control" value in the reply, or an empty string if there is none. Only
        /// the claim callback receives that value.
        /// </summary>
        private bool ControlRightRequest(string name)
        {
            bool isClaim = name == "claim.cgi";
            return this.NewRequest().Start(
                request =>
                {
                    foreach (KeyValuePair<string, string> item in request.Request(WVHTTP + name + "?s=" + this.EnsureSession(request)))
                    {
                        if (item.Key == "s.control")
                        {
                            return item.Value;
                        }
                    }
                    return string.Empty;
                },
                result =>
                {
                    if (isClaim && (this.ClaimCameraControlRightCompleted != null))
                    {
                        this.ClaimCameraControlRightCompleted((string)result);
                    }
                    else if (!isClaim && (this.YieldCameraControlRightCompleted != null))
                    {
                        this.YieldCameraControlRightCompleted();
                    }
                },
                this.ControlRightExcept);
        }

        /// <summary>
        /// Each call gets a new request object. Only the RequestSettings object is shared.
        /// </summary>
        private WVHttpRequest NewRequest()
        {
            return new WVHttpRequest(this.connectionData, this.requestSetting);
        }

        /// <summary>
        /// The result has no leading '&amp;', so it must be the first parameter after '?'.
        /// </summary>
        private string SessionQuery()
        {
            string sessionId = this.SessionID;
            return (sessionId == null) ? string.Empty : "s=" + sessionId;
        }

        /// <summary>
        /// Checking and opening happen under sessionLock, so concurrent callers share one new
        /// session. A failed open throws out of the caller's work function into that operation's
        /// exception delegate.
        /// </summary>
        private string EnsureSession(WVHttpRequest request)
        {
            lock (this.sessionLock)
            {
                if (this.SessionID == null)
                {
                    this.OpenSession(request, null);
                }
                return this.SessionID;
            }
        }

        /// <summary>
        /// The session query is built with a leading '&amp;'. It is trimmed here because open.cgi
        /// has no earlier parameter, so Priority 2 alone gives "open.cgi?priority=2". If the reply
        /// has several "s" lines, the last one wins. The method throws only when SessionID is still
        /// null after the reply.
        /// </summary>
        private SessionInformation OpenSession(WVHttpRequest request, ControlSessionParameter controlSessionParameter)
        {
            List<KeyValuePair<string, string>> items = request.Request(WVHTTP + "open.cgi?" + GetSessionQuery(controlSessionParameter).TrimStart('&'));
            foreach (KeyValuePair<string, string> item in items)
            {
                if (item.Key == "s")
                {
                    this.SessionID = item.Value;
                }
            }
            if (this.SessionID == null)
            {
                throw new InvalidDataException("no session id");
            }
            return GetSessionInformation(items);
        }

        /// <summary>
        /// Each part begins with '&amp;', and priority is sent only when it is above zero.
        /// StreamNumber 1 with FrameRate 15 gives "&amp;w=1&amp;w.1.crop=" plus the CameraText of
        /// the crop mode, followed by "&amp;w.1.frate=15".
        /// </summary>
        private static string GetSessionQuery(ControlSessionParameter controlSessionParameter)
        {
            string query = string.Empty;
            if (controlSessionParameter != null)
            {
                if (controlSessionParameter.Priority > 0)
                {
                    query += "&priority=" + controlSessionParameter.Priority;
                }
                query += GetVideoQuery(controlSessionParameter.VidType, false);
                VideoStreamInfoParameter stream = controlSessionParameter.VideoStreamInfoParam;
                if (stream != null)
                {
                    query += "&w=" + stream.StreamNumber + "&w." + stream.StreamNumber + ".crop=" + WVHttpRequest.CameraText(stream.CropMode);
                    if (stream.FrameRate > 0)
                    {
                        query += "&w." + stream.StreamNumber + ".frate=" + stream.FrameRate;
                    }
                }
            }
            return query;
        }

        private static string GetVideoQuery(VideoType videoType, bool isImage)
        {
            // サイズの無い指定はフレームレートだけを変える (v=種類::フレームレート)
            bool hasSize = (videoType != null) && (videoType.Width > 0) && (videoType.Height > 0);
            // Returns nothing when there is no type, or when it has neither a size nor a positive
            // frame rate.
            if ((videoType == null) || (!hasSize && (videoType.FrameRate <= 0)))
            {
                return string.Empty;
            }
            // H.264 is requested only for streams and sessions.
            string kind = (!isImage && (videoType.Type == VideoType.RecvVideoType.H264)) ? "h264" : "jpg";
            string query = "&v=" + kind + ":" + (hasSize ? videoType.Width + "x" + videoType.Height : string.Empty);
            // H.264 1920x1080 at 30 gives "&v=h264:1920x1080:30". JPEG 640x480 with no rate gives
            // "&v=jpg:640x480".
            return (videoType.FrameRate > 0) ? query + ":" + videoType.FrameRate : query;
        }

        /// <summary>
        /// Reply lines go into a dictionary, so a repeated key keeps its last value. Stream details
        /// are read only when "w" parses as an integer. For w=1 the keys "w.1.frate", "w.1.type",
        /// "w.1.crop" and "w.1.size" are used.
        /// </summary>
        private static SessionInformation GetSessionInformation(List<KeyValuePair<string, string>> items)
        {
            SessionInformation information = new SessionInformation();
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> item in items)
            {
                values[item.Key] = item.Value;
            }
            string text;
            if (values.TryGetValue("v", out text))
            {
                information.VideoStream = text;
            }
            int number;
            if (values.TryGetValue("w", out text) && int.TryParse(text, out number))
            {
                string prefix = "w." + number + ".";
                int frameRate;
                values.TryGetValue(prefix + "frate", out text);
                // A missing or non-numeric frame rate leaves 0.
                int.TryParse(text, out frameRate);
                // text is reused here. A missing type sets it to null, which becomes an empty
                // ImageType below.
                values.TryGetValue(prefix + "type", out text);
                string crop, size;
                values.TryGetValue(prefix + "crop", out crop);
                values.TryGetValue(prefix + "size", out size);
                information.VideoStreamInfoParam = new VideoStreamInfoParameter
                {
                    StreamNumber = number,
                    FrameRate = frameRate,
                    ImageType = text ?? string.Empty,
                    CropMode = (crop == "on") ? VideoStreamInfoParameter.OnOff.On : VideoStreamInfoParameter.OnOff.Off,
                    ImageSize = (CameraInformation.Convert(size ?? string.Empty, typeof(System.Windows.Size)) as System.Windows.Size?) ?? System.Windows.Size.Empty,
                };
            }
            return information;
        }

        /// <summary>
        /// Tags each item by comparing it with the previous reply. A name seen for the first time
        /// is Invalid, and an equal value is UpdateByNoOperation. A changed value is ThisNetwork
        /// when it was in ownChanges, and otherwise Other. The name is removed from ownChanges, so
        /// it counts once. For example, pan is 0, ControlCamera sets pan, and the reply pan=10
        /// gives ThisNetwork. A later pan=20 with no control gives Other. A name stays in
        /// ownChanges until a changed value for it arrives.
        /// </summary>
        private CameraInformation GetCameraInformation(List<KeyValuePair<string, string>> items)
        {
            CameraInformation information = new CameraInformation();
            lock (this.lastValues)
            {
                foreach (KeyValuePair<string, string> item in items)
                {
                    string lastValue;
                    CameraInformation.CameraOperator cameraOperator;
                    if (!this.lastValues.TryGetValue(item.Key, out lastValue))
                    {
                        cameraOperator = CameraInformation.CameraOperator.Invalid;
                    }
                    else if (lastValue == item.Value)
                    {
                        cameraOperator = CameraInformation.CameraOperator.UpdateByNoOperation;
                    }
                    else
                    {
                        cameraOperator = this.ownChanges.Remove(item.Key) ? CameraInformation.CameraOperator.ThisNetwork : CameraInformation.CameraOperator.Other;
                    }
                    this.lastValues[item.Key] = item.Value;
                    information.SetValue(item.Key, item.Value, cameraOperator);
                }
            }
            return information;
        }

        /// <summary>
        /// Each part's header lines are read up to the first blank line after a Content-Length
        /// line. Earlier blank lines and boundary lines are passed over. "Content-Length: 12345"
        /// gives 12345, since 15 is the length of "Content-Length:". The end of the stream while
        /// headers are being read ends the loop quietly.
        /// </summary>
        private void ReadJpegParts(WVHttpRequest request, Stream body)
        {
            while (!request.IsStopped)
            {
                int length = -1;
                string line;
                while ((line = WVHttpRequest.ReadHeaderLine(body)) != null)
                {
                    if ((line.Length == 0) && (length >= 0))
                    {
                        break;
                    }
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    {
                        length = int.Parse(line.Substring(15).Trim(), CultureInfo.InvariantCulture);
                    }
                }
                if (line == null)
                {
                    return;
                }
                // The body is read to its exact length. A short stream throws
                // EndOfStreamException.
                byte[] jpeg = WVHttpRequest.ReadBytes(body, length);
                if (this.ReceiveVideoStreamImageCompleted != null)
                {
                    this.ReceiveVideoStreamImageCompleted(jpeg);
                }
                if (this.ReceiveVideoStreamImageCompletedPassedByPointer != null)
                {
                    // The pointer delegate gets its own CoTaskMem copy of each frame, which its
                    // handler must free.
                    this.ReceiveVideoStreamImageCompletedPassedByPointer(WVHttpRequest.CopyToNative(jpeg), jpeg.Length);
                }
            }
        }

        /// <summary>
        /// Each box starts with an 8-byte header: a 4-byte big-endian total size that includes the
        /// header, then a 4-byte type. Header bytes 00 00 00 18 give a size of 24, so 16 more bytes
        /// are read and the whole 24-byte box, header included, is delivered. The end of the stream
        /// is clean only at a box boundary, and an end inside a box throws from ReadBytes.
        /// </summary>
        private void ReadBoxes(WVHttpRequest request, Stream body)
        {
            byte[] header = new byte[8];
            while (!request.IsStopped)
            {
                int first = body.ReadByte();
                if (first < 0)
                {
                    return;
                }
                header[0] = (byte)first;
                Array.Copy(WVHttpRequest.ReadBytes(body, 7), 0, header, 1, 7);
                int size = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
                byte[] box = new byte[size];
                Array.Copy(header, box, 8);
                Array.Copy(WVHttpRequest.ReadBytes(body, size - 8), 0, box, 8, size - 8);
                if (this.ReceiveVideoStreamH264Completed != null)
                {
                    this.ReceiveVideoStreamH264Completed(box);
                }
            }
        }
    }
}
