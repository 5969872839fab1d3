/*
 * Holds one JPEG together with panorama metadata (view position and size, image size, quality,
 * camera id and capture time) and converts between the two forms. setJPEGData writes the metadata
 * properties into a new APP0 segment right after the SOI marker, then copies the rest of a plain
 * JPEG while dropping that JPEG's own APP0 segments before its scan. setPanoramaJPEGData does the
 * reverse: it copies a JPEG that already carries the segment and reads the properties back from
 * the same fixed offsets. BitmapImage decodes whichever bytes were stored last.
 */
using System;
using System.Windows.Media.Imaging;
using System.IO;

namespace Selnevel.AdminTool.Panorama
{
    /// <summary>
    /// 回転台向けの画像クラス
    /// </summary>
    public class WVPanoramaImage
    {
        /// <summary>
        /// パノラマ情報部のサイズ
        /// </summary>
        private const byte panoramaInfoSize = 24;

        /// <summary>
        /// パノラマ情報部のヘッダサイズ
        /// </summary>
        private const byte panoramaInfoHeaderSize = 2;

        #region メンバ変数

        /// <summary>
        /// 画像データ
        /// </summary>
        private byte[] panoramaImage;

        #endregion

        #region プロパティ

        /// <summary>
        /// 撮影したJpegそのもの
        /// </summary>
        public byte[] PanoramaImage
        {
            get
            {
                // Returns the stored array itself, not a copy, so changes by the caller reach this
                // object.
                return panoramaImage;
            }
        }

        /// <summary>
        /// パノラマ左位置
        /// </summary>
        public short View_left
        {
            get;
            set;
        }

        /// <summary>
        /// パノラマ上位置
        /// </summary>
        public short View_top
        {
            get;
            set;
        }

        /// <summary>
        /// パノラマ幅
        /// </summary>
        public ushort View_width
        {
            get;
            set;
        }

        /// <summary>
        /// パノラマ高さ
        /// </summary>
        public ushort View_height
        {
            get;
            set;
        }

        /// <summary>
        /// 画像幅
        /// </summary>
        public ushort Image_width
        {
            get;
            set;
        }

        /// <summary>
        /// 画像高さ
        /// </summary>
        public ushort Image_height
        {
            get;
            set;
        }

        /// <summary>
        /// 画質
        /// </summary>
        public byte Image_quality
        {
            get;
            set;
        }

        /// <summary>
        /// カメラID
        /// </summary>
        public byte Camera_id
        {
            get;
            set;
        }


        /// <summary>
        /// 撮影日時
        /// </summary>
        public DateTime Take_datetime
        {
            get;
            set;
        }

        #endregion




        /// <summary>
        /// These defaults apply until a set method fills the properties. Take_datetime starts at
        /// DateTime's default value, DateTime.MinValue.
        /// </summary>
        public WVPanoramaImage()
        {
            panoramaImage = null;
            View_left = -17000;
            View_top = 9000;
            View_width = 34000;
            View_height = 11500;
            Image_width = 480;
            Image_height = 165;
            Image_quality = 100;
            Camera_id = 1;
            Take_datetime = new DateTime();
        }



        /// <summary>
        /// このオブジェクトを複製します。
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the panoramaImage array. The set
            // methods replace the array rather than writing into it.
            return MemberwiseClone();
        }


        /// <summary>
        /// パノラマ撮影情報を付加したJPEGデータを設定します
        /// </summary>
        /// <param name="srcImage"></param>
        /// <returns></returns>
        public bool setJPEGData(byte[] srcImage)
        {
            #region NULL処理
            // A null source clears the stored image and counts as success.
            if (srcImage == null)
            {
                panoramaImage = null;
                return true;
            }
            #endregion
            // 付加サイズ分大きな領域を用意する
            byte[] tmpPanoramaImage = new byte[panoramaInfoSize + srcImage.Length];

            #region APP0 パノラマ情報
            // SOIマーカー
            tmpPanoramaImage[0] = 0xFF;
            // The buffer is panoramaInfoSize bytes larger than the source: the 26 header bytes
            // written here minus the source's own 2-byte SOI, which is skipped below.
            tmpPanoramaImage[1] = 0xD8;

            // APP0マーカー
            tmpPanoramaImage[2] = 0xFF;
            tmpPanoramaImage[3] = 0xE0;

            // app0データの長さ
            tmpPanoramaImage[4] = 0x00;
            // Length 0x0016 = 22 covers the two length bytes plus the 20 data bytes up to offset
            // 25, as JPEG segment lengths include their own length field.
            tmpPanoramaImage[5] = 0x16;

            // パノラマ左位置
            tmpPanoramaImage[6] = (byte)((View_left & 0xFF00) >> 8);
            // Multi-byte fields are big-endian. View_left -200 (0xFF38) is written as 0xFF, 0x38.
            tmpPanoramaImage[7] = (byte)(View_left & 0xFF);

            // パノラマ上位置
            tmpPanoramaImage[8] = (byte)((View_top & 0xFF00) >> 8);
            tmpPanoramaImage[9] = (byte)(View_top & 0xFF);

            // パノラマ幅
            tmpPanoramaImage[10] = (byte)((View_width & 0xFF00) >> 8);
            tmpPanoramaImage[11] = (byte)(View_width & 0xFF);

            // パノラマ高さ
            tmpPanoramaImage[12] = (byte)((View_height & 0xFF00) >> 8);
            tmpPanoramaImage[13] = (byte)(View_height & 0xFF);

            // 画像幅
            tmpPanoramaImage[14] = (byte)((Image_width & 0xFF00) >> 8);
            tmpPanoramaImage[15] = (byte)(Image_width & 0xFF);

            // 画像高さ
            tmpPanoramaImage[16] = (byte)((Image_height & 0xFF00) >> 8);
            tmpPanoramaImage[17] = (byte)(Image_height & 0xFF);

            // 画質
            tmpPanoramaImage[18] = Image_quality;

            // カメラID
            tmpPanoramaImage[19] = Camera_id;

            // 予約
            tmpPanoramaImage[20] = 0x00;
            tmpPanoramaImage[21] = 0x00;

            // 撮影日時
            int sec = (int)Take_datetime.Subtract(new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
#pragma warning disable 675
            // sec is Take_datetime minus the Unix epoch converted with ToLocalTime, which treats
            // the unspecified-kind epoch as UTC. It is stored big-endian in bytes 22 to 25.
            tmpPanoramaImage[22] = (byte)((sec & 0xFF000000) >> 24);
            tmpPanoramaImage[23] = (byte)((sec & 0xFF0000) >> 16);
            tmpPanoramaImage[24] = (byte)((sec & 0xFF00) >> 8);
            tmpPanoramaImage[25] = (byte)(sec & 0xFF);
#pragma warning restore 675
            #endregion

            #region APP0 パノラマ情報以外
            // Copying resumes at offset 26, just past the new segment.
            int index = 26;
            int srcIndex = 0;
            bool isSOSDetected = false;

            // 先頭のSOI(0xFFD8)は設定済みのため、２byte分スキップする
            srcIndex = 2;

            for (; srcIndex < srcImage.Length; srcIndex++)
            {
                // SOSの検出以降はAPP0を探さない
                if (srcImage[srcIndex] == 0xFF && srcImage[srcIndex + 1] == 0xDA)
                {
                    // Once an SOS marker (0xFFDA) is seen, scan data follows. Later 0xFFE0 byte
                    // pairs are then copied as data, not skipped.
                    isSOSDetected = true;
                }

                // APP0の検出で、大きさ分だけ処理を飛ばす
                if (isSOSDetected == false && srcImage[srcIndex] == 0xFF && srcImage[srcIndex + 1] == 0xE0)
                {
                    // The skip adds the segment length, which counts its two length bytes, plus 2
                    // for the marker, landing on the first byte after the segment. A marker at 20
                    // with length 16 moves srcIndex to 38, and that byte is copied in the same
                    // pass.
                    srcIndex += (short)(((short)srcImage[srcIndex + 2] << 8) + (short)srcImage[srcIndex + 3]) + 2;
                }
                //取得に失敗したら終了（IndexOutOfRangeExceptionが発生するため）
                if (srcIndex >= srcImage.Length)
                {
                    // A segment length that runs past the source end fails the call and leaves
                    // panoramaImage unchanged.
                    return false;
                }

                tmpPanoramaImage[index] = srcImage[srcIndex];
                index++;
            }
            #endregion

            // 実際の大きさに切り出す
            panoramaImage = new byte[index];
            // index is the real output length, shorter than the buffer when APP0 segments were
            // dropped. A 1000-byte source with one 18-byte APP0 segment gives 26 + 998 - 18 = 1006
            // bytes.
            System.Buffer.BlockCopy(tmpPanoramaImage, 0, panoramaImage, 0, index);

            return true;
        }

        /// <summary>
        /// Accepts a JPEG that already carries the metadata segment and reads the properties from
        /// the offsets setJPEGData writes. Anything of 24 bytes or fewer returns false and leaves
        /// the object unchanged.
        /// </summary>
        public bool setPanoramaJPEGData(byte[] srcImage)
        {
            // パノラマ情報付きでない場合はエラー
            if (srcImage.Length <= panoramaInfoSize)
                return false;

            // データをそのまま複製する
            panoramaImage = new byte[srcImage.Length];
            // The bytes are copied, so later changes to the caller's array do not reach this
            // object.
            System.Buffer.BlockCopy(srcImage, 0, panoramaImage, 0, srcImage.Length);

            // パノラマ左位置
            View_left = (short)(((short)srcImage[6] << 8) + (short)srcImage[7]);

            // パノラマ上位置
            View_top = (short)(((short)srcImage[8] << 8)+ (short)srcImage[9]);

            // パノラマ幅
            View_width = (ushort)(((short)srcImage[10] << 8) + (short)srcImage[11]);

            // パノラマ高さ
            View_height = (ushort)(((short)srcImage[12] << 8) + (short)srcImage[13]);

            // 画像幅
            Image_width = (ushort)(((short)srcImage[14] << 8) + (short)srcImage[15]);

            // 画像高さ
            Image_height = (ushort)(((short)srcImage[16] << 8) + (short)srcImage[17]);

            // 画質
            Image_quality = panoramaImage[18];

            // カメラID
            Camera_id = panoramaImage[19];

            // 撮影日時
            int sec = (srcImage[22] << 24) + (srcImage[23] << 16) + (srcImage[24] << 8) + srcImage[25];

            // The bytes are read in the writer's big-endian order. The seconds are added to the
            // epoch and converted with ToLocalTime, which treats the unspecified kind as UTC.
            Take_datetime = (new DateTime(1970, 1, 1).AddSeconds(sec)).ToLocalTime();


            return true;
        }

        /// <summary>
        /// パノラマ画像クラスからBitmapImageを取得する
        /// </summary>
            /// <returns>Jpegのカメラの画像情報</returns>
        public BitmapImage BitmapImage()
        {
            // Returns null when nothing is stored, or below when decoding in EndInit throws, for
            // instance for bytes that are not an image.
            if (panoramaImage == null) return null;

            BitmapImage imageSource = new BitmapImage();
            try
            {
                imageSource.BeginInit();
                // The stream wraps the stored array without copying it.
                imageSource.StreamSource = new MemoryStream(panoramaImage);
                imageSource.EndInit();
            }
            catch
            {
                return null;
            }

            return imageSource;
        }
    }
}
