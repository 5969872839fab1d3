/*
 * Static helpers for image buffers with no shared state, so they can be called in any order.
 * DecodeJpegImage turns a JPEG byte array into raw pixel bytes through WPF imaging. ResizeBitmap
 * draws a System.Drawing bitmap onto a black 24-bit canvas. ConvertBitmapToByteArray flattens a
 * bitmap into tightly packed 3-byte-per-pixel rows.
 */
using System;
using System.Drawing ;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.IO;

namespace Selnevel.Intelligent.Image
{
    public class IntelligentImageDataHelper
    {
        /// <summary>
        /// 指定されたJPEGイメージ(byte配列形式)をデコードし、ピクセルデータをbyte配列で返します。
        /// </summary>
        /// <param name="jpegImage">デコードを行うイメージデータ(byte配列)</param>
        /// <returns>デコード後のピクセルデータ(byte配列)</returns>
        public static byte[] DecodeJpegImage(byte[] jpegImage)
        {
            BitmapSource jpeg = null;
            byte[] ret = null;
            using (var ms = new MemoryStream(jpegImage, 0, jpegImage.Length))
            {
                // OnLoad makes the decoder read all data before the stream is disposed at the end
                // of the using block; PreservePixelFormat keeps the source's own pixel format, so
                // the layout of the returned bytes depends on the JPEG.
                var decoder = BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                // Only the first frame is decoded.
                jpeg = decoder.Frames[0];
                ret = GetArrayOfPixels(jpeg);
            }
            return ret;
        }

        private static byte[] GetArrayOfPixels(BitmapSource bitmapsource)
        {
            // Row size in bytes, rounded up to whole bytes: 640 pixels at 24 bpp gives (15360 + 7)
            // / 8 = 1920. The buffer has no extra row padding beyond this.
            int stride = (bitmapsource.PixelWidth * bitmapsource.Format.BitsPerPixel + 7) / 8;
            int size = stride * bitmapsource.PixelHeight;
 
            // コピー用のバッファを生成
            byte[] pixelArray = new byte[size];
 
            // pixelArrayにビットマップのピクセルをコピー
            bitmapsource.CopyPixels(pixelArray, stride, 0);
            return pixelArray;
        }

        /// <summary>
        /// Bitmapをリサイズして返します。
        /// </summary>
        /// <param name="sourceBitmap">リサイズ対象のBitmap</param>
        /// <param name="width">リサイズ後のピクセル値(横幅)</param>
        /// <param name="height">リサイズ後のピクセル値(高さ)</param>
        /// <returns>リサイズ後のBitmap</returns>
        public static Bitmap ResizeBitmap(Bitmap sourceBitmap, int width, int height)
        {
            // When the size already matches, the same instance is returned rather than a new one,
            // so the caller gets its own object back and disposing either one disposes both.
            if (width == sourceBitmap.Width && height == sourceBitmap.Height)
            {
                return sourceBitmap;
            }

            Bitmap destBitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(destBitmap))
            {
                // Clearing to black fills the side bars left when a smaller image is centered in
                // the branch below.
                g.Clear(Color.Black);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                // 4:3のソースイメージを HD の矩形に描画する為の処理
                if (Decimal.Equals(240, sourceBitmap.Height))
                {
                    // A source 240 pixels high is drawn at a fixed 360x270 and centered
                    // horizontally: for width 640, the left edge is (640 - 360) / 2 = 140. The
                    // requested height is not used in this branch.
                    float xPosition = (float)((width - 360d) / 2d);
                    g.DrawImage(sourceBitmap, xPosition, 0, 360, 270);
                }
                else
                {
                    // Any other source height is stretched to the full target size, without
                    // keeping the aspect ratio.
                    g.DrawImage(sourceBitmap, 0, 0, width, height);
                }
            }
            return destBitmap;
        }

        /// <summary>
        /// Bitmap Objectのbyte配列への変換処理を行います。
        /// </summary>
        /// <param name="bitmap">変換対象のbitmap</param>
        /// <returns>変換後のbyte配列</returns>
        public static byte[] ConvertBitmapToByteArray(Bitmap bitmap)
        {
            var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Locking with Format24bppRgb asks GDI+ for 3-byte pixels whatever the bitmap's own
            // format, which is what the fixed factor of 3 below relies on.
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            IntPtr pixelAddress = bitmapData.Scan0;
            // Rows are copied one by one so that stride padding is skipped; the result holds
            // width*3 bytes per row.
            var length = bitmap.Width * bitmap.Height * 3;
            byte[] imageData = new byte[length];

            // bitmapのbyte配列への変換
            int rowLength = bitmap.Width * 3;
            for (int y = 0; y < bitmap.Height; y++)
            {
                // Each row starts at Scan0 plus y times Stride, computed in 64 bits. For width 10,
                // rowLength is 30 while Stride is 32, so two padding bytes per row are left out.
                Marshal.Copy(new IntPtr(pixelAddress.ToInt64() + (long)y * bitmapData.Stride), imageData, y * rowLength, rowLength);
            }

            // Unlocking releases the locked buffer; imageData holds its own copy and stays valid.
            bitmap.UnlockBits(bitmapData);
            return imageData;
        }
    }
}
