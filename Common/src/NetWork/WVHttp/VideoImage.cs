/*
 * Fetches a single JPEG still from image.cgi without opening a session. Each StartVideoImage call
 * builds a new WVHttpRequest and passes it no exception handler, so a failed request reports
 * nothing. A successful body is copied into CoTaskMem and handed to the event together with an
 * increasing serial number.
 */
using System;

namespace Selnevel.Common.NetWork.WVHttp
{
    /// <summary>
    /// セッションを使わずに静止画(JPEG)を1枚取得する処理クラス (image.cgi)
    /// </summary>
    public class VideoImage
    {
        /// <summary>
        /// 取得完了デリゲート (JPEG は CoTaskMem に写したもの。受け手が解放する)
        /// </summary>
        public delegate void VideoImageCompletedPassedByPointerDelegate(int serialNumber, IntPtr jpegImageData, int jpegDataSize);

        /// <summary>
        /// 取得完了
        /// </summary>
        public event VideoImageCompletedPassedByPointerDelegate VideoImageCompletedPassedByPointer;

        private readonly ConnectionData connectionData;
        private readonly RequestSettings requestSetting = new RequestSettings();
        private int serialNumber;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectionData">接続情報</param>
        public VideoImage(ConnectionData connectionData)
        {
            this.connectionData = connectionData;
        }

        /// <summary>
        /// 静止画の取得を開始する
        /// </summary>
        public bool StartVideoImage(VideoImageParameter videoImageParameter)
        {
            VideoType videoType = (videoImageParameter == null) ? null : videoImageParameter.VidType;
            // The size is the only parameter, so it has no leading '&'. Width 640 and Height 480
            // give "v=jpg:640x480". A missing parameter, or a zero width or height, sends
            // "image.cgi?" with nothing after it.
            string size = ((videoType != null) && (videoType.Width > 0) && (videoType.Height > 0)) ? "v=jpg:" + videoType.Width + "x" + videoType.Height : string.Empty;
            return new WVHttpRequest(this.connectionData, this.requestSetting).Start(
                request => request.RequestData("-wvhttp-01-/image.cgi?" + size),
                result =>
                {
                    byte[] data = (byte[])result;
                    VideoImageCompletedPassedByPointerDelegate completed = this.VideoImageCompletedPassedByPointer;
                    if ((completed != null) && (data.Length > 0))
                    {
                        // The serial is incremented before use, so the first image is 1. An empty
                        // body raises no event, so nothing is allocated for it. The subscriber
                        // owns the pointer and must free it.
                        completed(++this.serialNumber, WVHttpRequest.CopyToNative(data), data.Length);
                    }
                },
                null);
        }
    }
}
