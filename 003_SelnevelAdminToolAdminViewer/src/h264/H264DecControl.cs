using System.Runtime.InteropServices;

namespace Selnevel.AdminTool.AdminViewer.h264
{
    /// <summary>
    /// Static P/Invoke entry points into the native decoder; calls share the native library's
    /// global state, so they follow the sequence load, init, start, stop, term, free.
    /// </summary>
    internal class H264DecControl
    {
        /// <summary>
        /// H.264デコードDLLを読み込である
        /// </summary>
        /// <returns>読み込めたらtrue、読み込めなかったらfalse</returns>
        [DllImport("H264DecodeController.dll")]
        public static extern bool LoadDecLib();

        /// <summary>
        /// H.264デコードDLLを解放する
        /// </summary>
        [DllImport("H264DecodeController.dll")]
        public static extern void FreeDecLib();

        /// <summary>
        /// H.264デコードDLLを初期化する
        /// </summary>
        /// <param name="queueSize">キューサイズ</param>
        /// <returns>初期化に成功したらtrue、失敗したらfalse</returns>
        [DllImport("H264DecodeController.dll")]
        public static extern bool DecodeInit(int queueSize);

        /// <summary>
        /// H.264デコードDLLの後始末をする
        /// </summary>
        [DllImport("H264DecodeController.dll")]
        public static extern void DecodeTerm();

        /// <summary>
        /// H.264ストリームのSPS/PPSを入力する
        /// </summary>  
        /// <param name="buf">SPS/PPSを含んだデータ</param>
        /// <param name="size">SPS/PPSを含んだデータのサイズ</param>
        [DllImport("H264DecodeController.dll")]
        public static extern void PutSPSPPSData(byte[] buf, int size);

        /// <summary>
        /// 入力されたSPS/PPSをデコードする
        /// </summary>
        [DllImport("H264DecodeController.dll")]
        public static extern void DecodeSPSPPS();

        /// <summary>
        /// H.264データを入力する
        /// </summary>
        /// <param name="buf">H.264フレームが入っているバッファ</param>
        /// <param name="index">バッファにはいっているH.264フレームの先頭位置</param>
        /// <param name="size">H.264フレームのサイズ</param>
        /// <param name="dueTime">少なくともこの時間経過したらフレームを描く</param>
        [DllImport("H264DecodeController.dll")]
        public static extern void AddData(byte[] buf, int index, int size, int dueTime);

        /// <summary>
        /// H.264のデコードの動作を開始する
        /// </summary>
        /// <returns>デコードの動作が開始できたらtrue、失敗したらfalse</returns>
        [DllImport("H264DecodeController.dll")]
        public static extern bool StartDecode();

        /// <summary>
        /// H.264のデコードの動作を停止する
        /// </summary>
        [DllImport("H264DecodeController.dll")]
        public static extern void StopDecode();

        /// <summary>
        /// 現在の動作がポーズ制御中かを取得する
        /// </summary>
        /// <returns>デコードの動作がポーズ制御中ならtrue、そうでないならfalse</returns>
        [DllImport("H264DecodeController.dll")]
        public static extern bool IsPause();

        /// <summary>
        /// デコードの動作のポーズを設定する
        /// </summary>
        /// <param name="isPause">ポーズするならtrue、解除するならfalse</param>
        [DllImport("H264DecodeController.dll")]
        public static extern void SetPause(bool isPause);

        /// <summary>
        /// デコード状態を取得する
        /// </summary>
        /// <returns>-1:初期化前、0:アイドル状態、1:デコード実行中</returns>
        [DllImport("H264DecodeController.dll")]
        public static extern int GetDecodeStatus();

        /// <summary>
        /// デコード前のキューサイズを取得する
        /// </summary>
        /// <returns>キューサイズ</returns>
        [DllImport("H264DecodeController.dll")]
        public static extern int GetReaderQueueSize();

        /// <summary>
        /// デコードが完了した時のコールバック
        /// </summary>
        /// <param name="callback">コールバックのアドレス</param>
        [DllImport("H264DecodeController.dll")]
        public static extern void SetDecodedImageCallback([MarshalAs(UnmanagedType.FunctionPtr)] DecodedImageCallback callback);

        /// <summary>
        /// デコードが失敗した時のコールバック
        /// </summary>
        /// <param name="callback">コールバックのアドレス</param>
        [DllImport("H264DecodeController.dll")]
        public static extern void SetDecodeFailedCallback([MarshalAs(UnmanagedType.FunctionPtr)] DecodeFailedCallback callback);

        /// <summary>
        /// ディレイタイムの設定
        /// </summary>
        /// <param name="dueTime">ディレイタイム</param>
        [DllImport("H264DecodeController.dll")]
        public static extern void SetDueTime(int dueTime);

        /// <summary>
        /// キューサイズの設定
        /// </summary>
        /// <param name="queueSize">キューサイズ</param>
        [DllImport("H264DecodeController.dll")]
        public static extern void SetReaderQueueSize(int queueSize);


        /// <summary>
        /// デコード失敗時のコールバック
        /// </summary>
        /// <param name="decodeResult">デコードの結果</param>
        public delegate void DecodeFailedCallback(int decodeResult);

        /// <summary>
        /// デコード完了時のコールバック
        /// </summary>
        /// <param name="imageInfo">デコード後の画像</param>
        public delegate void DecodedImageCallback(DecodedImageInfo imageInfo);
    }
}
