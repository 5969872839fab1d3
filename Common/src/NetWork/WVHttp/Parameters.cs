/*
 * Plain settable data holders for the session, stream and still-image requests. VideoType and
 * VideoStreamInfoParameter are the shared pieces: the session parameter, session information and
 * stream parameter classes reference them.
 */
namespace Selnevel.Common.NetWork.WVHttp
{
    /// <summary>
    /// 受信する映像の種類とサイズ
    /// </summary>
    public class VideoType
    {
        /// <summary>
        /// 受信方式 (0 = JPEGストリーム: 既定値)
        /// </summary>
        public enum RecvVideoType
        {
            /// <summary>
            /// Several spellings share one value, so JpegStream and JPEG_MULTI compare equal, and
            /// ToString on the value may give either name.
            /// </summary>
            JpegStream = 0, JPEG_MULTI = 0,
            JPEG = 1, Jpeg = 1, jpeg = 1,
            H264 = 2,
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public int FrameRate { get; set; }
        /// <summary>
        /// Left unset, Type is 0, which is JpegStream.
        /// </summary>
        public RecvVideoType Type { get; set; }
    }

    /// <summary>
    /// 映像ストリームの情報 (ストリーム番号、フレームレート、切り出し)
    /// </summary>
    public class VideoStreamInfoParameter
    {
        public enum OnOff
        {
            /// <summary>
            /// Off is 0, so a new VideoStreamInfoParameter has CropMode off until it is set.
            /// </summary>
            Off = 0, OFF = 0, off = 0,
            on = 1, On = 1,
        }

        public int StreamNumber { get; set; }

        /// <summary>
        /// フレームレート (1/1000 fps)
        /// </summary>
        public int FrameRate { get; set; }
        public OnOff CropMode { get; set; }

        /// <summary>
        /// ストリームの画像形式 ("jpg", "h264")
        /// </summary>
        public string ImageType { get; set; } = string.Empty;

        /// <summary>
        /// ストリームの画像サイズ (応答に無ければ Size.Empty)
        /// </summary>
        public System.Windows.Size ImageSize { get; set; } = System.Windows.Size.Empty;
    }

    /// <summary>
    /// セッションの開始/変更パラメータ
    /// </summary>
    public class ControlSessionParameter
    {
        /// <summary>
        /// Left unset, OpnType is FIRST, the value 0.
        /// </summary>
        public enum OpenType
        {
            FIRST,
            RemoteCapture,
        }

        public OpenType OpnType { get; set; }
        public int Priority { get; set; }
        /// <summary>
        /// Starts null; set it before reading its members.
        /// </summary>
        public VideoType VidType { get; set; }
        /// <summary>
        /// Starts null like VidType.
        /// </summary>
        public VideoStreamInfoParameter VideoStreamInfoParam { get; set; }
    }

    /// <summary>
    /// セッションの情報
    /// </summary>
    public class SessionInformation
    {
        /// <summary>
        /// Null until it is set.
        /// </summary>
        public VideoStreamInfoParameter VideoStreamInfoParam { get; set; }

        /// <summary>
        /// 映像ストリーム ("jpg:WxH" など)
        /// </summary>
        public string VideoStream { get; set; }
    }

    /// <summary>
    /// 静止画取得パラメータ
    /// </summary>
    public class VideoImageParameter
    {
        public VideoType VidType { get; set; }
    }

    /// <summary>
    /// 映像ストリーム受信パラメータ
    /// </summary>
    public class VideoStreamParameter
    {
        public VideoType VidType { get; set; }
        /// <summary>
        /// Null until it is set, as VidType is.
        /// </summary>
        public VideoStreamInfoParameter VideoStreamInfoParam { get; set; }
    }

    /// <summary>
    /// パノラマ画像取得パラメータ
    /// </summary>
    public class PanoramaImageParameter
    {
    }
}
