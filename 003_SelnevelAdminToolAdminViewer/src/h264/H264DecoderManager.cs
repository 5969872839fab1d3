/*
 * Passes H.264 data to a decoder through H264DecControl and collects the decoded frames for
 * callers. SetData takes one chunk at a time: a chunk the analyzer reads as moov supplies frame
 * count, timescale, duration and SPS/PPS and starts decoding; a moof chunk updates the sample
 * count; an mdat chunk supplies the payload. Once a payload and a sample count are both present,
 * the frame data is handed to AddData. The decoder reports each frame to DecodeCompletedCallback,
 * which copies it into a small locked queue that GetDecodeQueue drains. The expected order is
 * LoadDecodeDll, StartDecode, repeated SetData, then StopDecode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.h264
{
    /// <summary>
    /// OpenH264 デコーダー操作クラス
    /// </summary>
    internal class H264DecoderManager
    {
        // デコード済み画像データ
        public class DecodeImageParam
        {
            public byte[] Buffer;
            /// <summary>
            /// int.MinValue marks a size that has not been filled in.
            /// </summary>
            public int Width = int.MinValue;
            public int Height = int.MinValue;
        }

        // 解析済みのH264画像データ格納クラス
        // データ解析完了済みのH.264読み出しデータ1セット分を格納する。
        private class H264ImageData
        {
            public byte[] Data;             // H.264読み出しデータ
            /// <summary>
            /// uint.MaxValue marks a sample count that has not been received yet.
            /// </summary>
            public uint SampleCount = uint.MaxValue; // サンプル数
            public bool IsFill
            {
                get
                {
                    // Both a payload and a sample count are required before the data can be sent
                    // to the decoder.
                    return ((this.Data != null) && (this.SampleCount != uint.MaxValue));
                }
            }
        }

        /// <summary>
        /// The queue is trimmed only when it holds more than this count, so it can hold up to three
        /// frames.
        /// </summary>
        private const int MAX_DECODE_IMAGE_DATA_SIZE = 2;       // 画像SIZを保持するバッファサイズ
        private const int DEC_CONTROL_MAX_QUEUE_SIZE = 180;     // デコードキューの最大値
        /// <summary>
        /// Keeping the delegate in a field keeps it referenced for as long as this instance lives,
        /// which matters once it has been handed to H264DecControl.
        /// </summary>
        private H264DecControl.DecodedImageCallback DecodeCompleted;        // デコード完了通知
        public H264DecControl.DecodeFailedCallback DecodeFailed;          // デコード失敗通知
        private H264DataExtractor h264DataAnalyzer = new H264DataExtractor();   // H.264解析用クラス
        /// <summary>
        /// timescale and duration stay at uint.MaxValue until a moov chunk arrives, and no frame
        /// interval is computed before then.
        /// </summary>
        private uint timescale = uint.MaxValue;
        private uint duration = uint.MaxValue;

        private Queue decodeImageQueue = new Queue();       // 画像デコードキュー
        private object DecodeImageQueueLockObject = new object();

        /// <summary>
        /// Becomes true only in SetData after the first moov chunk, not in StartDecode; StopDecode
        /// does nothing while it is false.
        /// </summary>
        public bool DoDecode
        {
            get;
            private set;
        }

        private H264ImageData rawImageData = new H264ImageData();   // 使用中のH.264画像データ

        /// <summary>
        /// コンストラクタ。
        /// 
        /// </summary>
        public H264DecoderManager()
        {
            this.DoDecode = false;
            this.DecodeCompleted = new H264DecControl.DecodedImageCallback(this.DecodeCompletedCallback);
        }

        /// <summary>
        /// デストラクタ。
        /// 
        /// </summary>
        ~H264DecoderManager()
        {
            if (this.DoDecode)
            {
                this.StopDecode();
            }
        }

        /// <summary>
        /// Returns how many frames remain after taking the oldest one. When the queue is empty it
        /// returns int.MinValue and sets decodeImage to null.
        /// </summary>
        public int GetDecodeQueue(ref DecodeImageParam decodeImage)
        {
            int count = int.MinValue;
            decodeImage = null;

            lock (this.DecodeImageQueueLockObject)
            {
                if (this.decodeImageQueue.Count > 0)
                {
                    decodeImage = new DecodeImageParam();
                    DecodeImageParam obj = (DecodeImageParam)this.decodeImageQueue.Dequeue();
                    // The returned object is new, but its Buffer is the same array that was
                    // queued.
                    decodeImage.Buffer = obj.Buffer;
                    decodeImage.Width = obj.Width;
                    decodeImage.Height = obj.Height;
                    count = this.decodeImageQueue.Count;
                }
            }

            return count;
        }

        /// <summary>
        /// デコード終了通知
        /// </summary>
        /// <param name="imageInfo">デコードされた画像データと情報</param>
        /// <returns>なし</returns>
        private void DecodeCompletedCallback(DecodedImageInfo imageInfo)
        {
            // 画像データチェック
            if (imageInfo.imageBuffer == System.IntPtr.Zero)
            {
                // A frame with no image buffer is dropped and never queued.
                return;
            }

            // コピー(takeaway) 画像バッファはメモリプール内で管理されているため
            byte[] buff = new byte[imageInfo.imageSize];
            Marshal.Copy(imageInfo.imageBuffer, buff, 0, imageInfo.imageSize);
            // Only this local copy of the struct is cleared; after this point the managed array is
            // used instead of the native pointer.
            imageInfo.imageBuffer = System.IntPtr.Zero;

            lock (this.DecodeImageQueueLockObject)
            {
                // デコード済み画像データキューへ追加
                if (this.decodeImageQueue.Count > MAX_DECODE_IMAGE_DATA_SIZE)
                {
                    this.decodeImageQueue.Dequeue();
                }
                this.decodeImageQueue.Enqueue(new DecodeImageParam() { Buffer = buff, Width = imageInfo.width, Height = imageInfo.height });
            }
        }

        /// <summary>
        /// デコーダーライブラリの読み込み
        /// </summary>
        /// <param name="none">なし</param>
        /// <returns>デコーダーライブラリの読み込み結果</returns>
        public bool LoadDecodeDll()
        {
            // The decoder library is loaded only when IntPtr.Size is 4, which means a 32-bit
            // process; in a 64-bit process the method returns false without loading anything.
            if (IntPtr.Size == 4)
            {
                return H264DecControl.LoadDecLib();
            }

            return false;
        }

        /// <summary>
        /// デコーダーライブラリの解放
        /// </summary>
        /// <param name="none">なし</param>
        /// <returns>なし</returns>
        public void UnLoadDecodeDll()
        {
            // Same 32-bit test as LoadDecodeDll, so a library that was never loaded is never
            // freed.
            if (IntPtr.Size == 4)
            {
                H264DecControl.FreeDecLib();
            }
        }

        /// <summary>
        /// H.264データのデコード開始
        /// </summary>
        /// <param name="none">なし</param>
        /// <returns>デコード開始の結果</returns>
        public bool StartDecode()
        {
            // 通知先
            H264DecControl.SetDecodedImageCallback(this.DecodeCompleted);

            // The failure callback is registered only if one was assigned before this call.
            if (this.DecodeFailed != null)
            {
                H264DecControl.SetDecodeFailedCallback(this.DecodeFailed);
            }

            // デコード開始
            H264DecControl.SetPause(false);
            // The result of DecodeInit, with a queue limit of 180, is what the caller gets back;
            // DoDecode is not changed here.
            return H264DecControl.DecodeInit(H264DecoderManager.DEC_CONTROL_MAX_QUEUE_SIZE);
        }

        /// <summary>
        /// H.264データのデコード停止
        /// </summary>
        /// <param name="none">なし</param>
        /// <returns>なし</returns>
        public void StopDecode()
        {
            // 稼動チェック
            if (!this.DoDecode)
            {
                return;
            }

            // The decoder is paused before it is stopped and terminated, and the flag is cleared
            // only after those calls.
            H264DecControl.SetPause(true);
            H264DecControl.StopDecode();
            H264DecControl.DecodeTerm();
            this.DoDecode = false;

            lock (this.DecodeImageQueueLockObject)
            {
                // Frames that were decoded but not yet taken are thrown away, so GetDecodeQueue
                // returns int.MinValue until new frames arrive.
                this.decodeImageQueue.Clear();
            }

            // 格納領域解放
            this.rawImageData = null;
            // A half-built chunk set is discarded, so the next session must start again with a
            // moov chunk.
            this.rawImageData = new H264DecoderManager.H264ImageData();
        }

        /// <summary>
        /// デコーダーに渡すデータをインスタンスに格納する
        /// </summary>
        /// <param name="data">各データ</param>
        /// <returns>なし</returns>
        public void SetData(byte[] data)
        {
            // データ格納領域の解放と再確保
            if (this.rawImageData.IsFill)
            {
                // After a complete set has been sent, the next chunk starts a new empty set.
                this.rawImageData = null;
                this.rawImageData = new H264DecoderManager.H264ImageData();
            }

            // データの解析と格納
            uint sampleCount = 0;

            if (this.h264DataAnalyzer.AnalyzeMoov(data))
            {
                // The total frame count from moov acts as the sample count until a moof chunk with
                // a nonzero count replaces it.
                this.rawImageData.SampleCount = this.h264DataAnalyzer.TotalVideoFrameCount;
                this.timescale = this.h264DataAnalyzer.VideoTimeScale;
                this.duration = this.h264DataAnalyzer.VideoDuration;

                byte[] sps = null;
                byte[] pps = null;
                this.h264DataAnalyzer.GetSPSPPS(ref sps, ref pps);

                // SPS/PPS
                H264DecControl.PutSPSPPSData(sps, sps.Length);
                // SPS is sent first and PPS second, and DecodeSPSPPS runs only after both have
                // been passed.
                H264DecControl.PutSPSPPSData(pps, pps.Length);
                H264DecControl.DecodeSPSPPS();

                // The native decoder is started only for the first moov chunk; later moov chunks
                // refresh SPS/PPS without starting it again.
                if (!this.DoDecode)
                {
                    H264DecControl.StartDecode();
                }
                this.DoDecode = true;
            }
            else if (this.h264DataAnalyzer.AnalyzeMoof(data, ref sampleCount))
            {
                // A moof chunk that reports zero samples keeps the count that is already stored.
                if (sampleCount > 0)
                {
                    this.rawImageData.SampleCount = sampleCount;
                }
            }
            else if (this.h264DataAnalyzer.IsMdat(data))
            {
                this.rawImageData.Data = data;
            }

            // 格納完了したらdecoderへ渡す
            // 12byte : data size(4byte), data type(4byte), sample interval(4byte)
            if (this.rawImageData.IsFill && (this.rawImageData.Data.Length >= 12))
            {
                byte[] sizeArray = new byte[4];
                // Bytes 8 to 11 hold the image size in big-endian order; reversing them lets
                // BitConverter read them on a little-endian host, so 00 00 01 00 becomes 256.
                Buffer.BlockCopy(this.rawImageData.Data, 8, sizeArray, 0, sizeArray.Length);
                Array.Reverse(sizeArray);
                int imageSize = BitConverter.ToInt32(sizeArray, 0);

                // The 12-byte header is removed, and the remaining bytes are the frame data whose
                // length is checked against imageSize.
                byte[] imageData = this.rawImageData.Data.Skip(12).ToArray();
                // If the size is negative or larger than the remaining data, the set is not sent,
                // and it is replaced on the next SetData call.
                if ((imageSize < 0) || (imageSize > imageData.Length))
                {
                    return;
                }

                // If any of the three values is still unknown, uint.MaxValue is passed on, and its
                // cast to int gives -1.
                uint sampleInterval = uint.MaxValue;
                if ((this.rawImageData.SampleCount != uint.MaxValue) && (this.timescale != uint.MaxValue) && (this.duration != uint.MaxValue))
                {
                    // The interval in milliseconds per frame is duration*1000/(samples*timescale);
                    // for example, 90000*1000/(30*90000) = 33. The products are computed in
                    // 64 bits so they do not wrap.
                    sampleInterval = (uint)(((ulong)this.duration * 1000UL) / ((ulong)this.rawImageData.SampleCount * (ulong)this.timescale));
                }

                H264DecControl.AddData(imageData, 0, imageSize, (int)sampleInterval);
            }
        }

        public void SetDueTime(int dueTime)
        {
            // A value of zero or below is ignored, so no division by zero occurs.
            if (dueTime > 0)
            {
                // The value is divided into 1000 using integer division; for example, 30 becomes
                // 33 and 7 becomes 142.
                H264DecControl.SetDueTime(1000 / dueTime);
            }
        }

        public void SetReaderQueueSize(int queueSize)
        {
            // The value is passed through unchanged, with no range check here.
            H264DecControl.SetReaderQueueSize(queueSize);
        }
    }
}
