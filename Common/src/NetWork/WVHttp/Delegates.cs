using System;

namespace Selnevel.Common.NetWork.WVHttp
{
    /// <summary>
    /// セッション開始の完了デリゲート
    /// </summary>
    public class ControlSession
    {
        public delegate void OpenCompletedDelegate();
        public delegate void OpenCompletedDelegate2(SessionInformation sessionInformation);
    }

    /// <summary>
    /// セッション変更の完了デリゲート
    /// </summary>
    public class ChangeSession
    {
        public delegate void ChangeSessionCompletedDelegate(SessionInformation sessionInformation);
    }

    /// <summary>
    /// 映像ストリーム受信のデリゲート
    /// </summary>
    public class VideoStream
    {
        /// <summary>
        /// JPEG 1枚 (CoTaskMem に写したもの。受け手が解放する)
        /// </summary>
        public delegate void ImageCompletedPassedByPointerDelegate(IntPtr data, int size);

        /// <summary>
        /// JPEG 1枚
        /// </summary>
        public delegate void ImageCompletedDelegate(byte[] data);

        /// <summary>
        /// H.264 (fMP4) のボックス1つ
        /// </summary>
        public delegate void h264CompletedDelegate(byte[] data);
    }

    /// <summary>
    /// パノラマ画像取得の完了デリゲート
    /// </summary>
    public class PanoramaImage
    {
        public delegate void PanoramaImageCompletedDelegate(byte[] data);
    }

    /// <summary>
    /// カメラ制御の完了デリゲート
    /// </summary>
    public class ControlCamera
    {
        public delegate void ControlCameraCompletedDelegate(ControlCameraParameter controlCameraParameter);
        public delegate void OperateDayNightCameraControlCompletedDelegate(OperateDayNightCameraControlParameter controlCameraParameter);
    }

    /// <summary>
    /// 制御権の獲得/解放の完了デリゲート
    /// </summary>
    public class ControlRight
    {
        /// <summary>
        /// 獲得の応答 (s.control の値: "enabled" を含めば獲得)
        /// </summary>
        public delegate void ClaimCompletedDelegate(string response);
        public delegate void YieldCompletedDelegate();
    }
}
