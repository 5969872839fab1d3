/*
 * Byte-level scans over a JPEG buffer. CheckJpegSegmentAPP0 finds the first APP0 marker pair,
 * reads a flag byte at a fixed distance after it and reports Success or VodInitializing from its
 * lowest bit. APP9CutMagicNumber finds an APP9 marker pair, then a four-byte signature after it,
 * and returns a copy without those four bytes. Both scan linearly from the start without reading
 * segment lengths, so the first matching byte pair is taken as the marker.
 */
using System;

namespace Selnevel.Intelligent.Image
{
    public class JpegDataParser
    {
        //JPEGセグメント
        public static uint JPEG_SEGMENT_MARKER = 0xFF;
        public static uint JPEG_SEGMENT_APP0 = 0xE0;
        public static uint JPEG_SEGMENT_APP9 = 0xE9;
        public static uint JPEG_SEGMENT_BEFORE_STOP = 0x50;
        public static uint JPEG_SEGMENT_STOP = 0x00;

        /// <summary>
        /// The signature removed by APP9CutMagicNumber is MAGIC_NUMBER1, MAGIC_NUMBER2 and two zero
        /// bytes, four bytes in all.
        /// </summary>
        public static int MAGIC_NUMBER_LENGTH = 4;
        public static uint MAGIC_NUMBER1 = 0x56;
        public static uint MAGIC_NUMBER2 = 0x42;
        public static uint APP0_MARKER_HEADER_OFFSET = 4;
        /// <summary>
        /// The flag byte lies 4 + 59 = 63 bytes after the 0xFF of the APP0 marker.
        /// </summary>
        public static uint APP0_ENGINE_OFFSET = APP0_MARKER_HEADER_OFFSET + 59;

        /// <summary>
        /// 引数で渡されたイメージデータのAPP0セグメントをチェックして結果を返します。
        /// </summary>
        /// <param name="jpegImage">APP0セグメントをチェックするjpegイメージ</param>
        /// <returns>チェックの結果</returns>
        public static CheckAPP0Result CheckJpegSegmentAPP0(byte[] jpegImage)
        {
            bool IsInitializing = false;
            int index = searchJpegMarkerIndex(jpegImage);
            // A missing marker or a flag position at or past the end is a parse error: a marker at
            // index 2 needs at least 66 bytes, since the flag is read at 65.
            if (-1 == index || index + APP0_ENGINE_OFFSET >= jpegImage.Length)
            {
                return CheckAPP0Result.ParseError;
            }

            // Only bit 0 decides the result: flags 0x01 and 0x03 give Success, while 0x00 and 0x02
            // give VodInitializing.
            byte flag = jpegImage[index + APP0_ENGINE_OFFSET];
            if (0 < flag)
            {
                IsInitializing = Convert.ToBoolean(1 & flag); 
            }
            if (IsInitializing == false)
            {
                return CheckAPP0Result.VodInitializing;
            }
            return CheckAPP0Result.Success;
        }

        /// <summary>
        /// JPEGセグメントのマーカと、APP0を設定する値の位置を探し、
        /// ペアが見つかったインデックスを返します。
        /// </summary>
        /// <param name="jpegImage">探索するjpegイメージ</param>
        /// <returns>見つかったインデックス、見つからない場合は-1</returns>
        private static int searchJpegMarkerIndex(byte[] jpegImage)
        {
            int jpegMarkerIndex = -1;
            // Stops one short of the end so that i + 1 stays in range; the first matching pair
            // wins.
            for (int i = 0; i < jpegImage.Length - 1; i++)
            {
                if (jpegImage[i] == JpegDataParser.JPEG_SEGMENT_MARKER && jpegImage[i + 1] == JpegDataParser.JPEG_SEGMENT_APP0)
                {
                    jpegMarkerIndex = i;
                    break;
                }
            }

            return jpegMarkerIndex;
        }

        /// <summary>
        /// AAP9セグメントに、マジックナンバー(Duplicate ID)が設定されていた場合、
        /// マジックナンバーを削除する。
        /// </summary>
        /// <param name="imgBuf">解析するデータ列</param>
        public static byte[] APP9CutMagicNumber(byte[] imgBuf)
        {
            // Buffers shorter than the signature come back as the same array.
            if (imgBuf.Length < JpegDataParser.MAGIC_NUMBER_LENGTH)
            {
                return imgBuf;
            }

            // APP9設定情報を取得
            byte[] app9cut = new byte[imgBuf.Length - JpegDataParser.MAGIC_NUMBER_LENGTH];
            // 0 can stand for not found because the inner search starts on an 0xFF byte, which
            // differs from MAGIC_NUMBER1, so a match is always at index 1 or later.
            int ptn = 0;

            // Each APP9 marker pair starts an inner search; if that finds no signature, the outer
            // loop moves on to the next pair.
            for (int i = 0; i < imgBuf.Length - 1; i++)
            {
                if (imgBuf[i] == JpegDataParser.JPEG_SEGMENT_MARKER
                    && imgBuf[i + 1] == JpegDataParser.JPEG_SEGMENT_APP9)
                {
                    //MagicNumberのある位置を探索
                    for (int j = i; j < imgBuf.Length - 3; j++)
                    {
                        // The inner search runs up to Length - 4 so that j + 3 stays in range; it
                        // is not limited to the APP9 segment itself.
                        if (imgBuf[j] == MAGIC_NUMBER1
                            && imgBuf[j + 1] == MAGIC_NUMBER2
                            && imgBuf[j + 2] == 0
                            && imgBuf[j + 3] == 0)
                        {
                            ptn = j;
                            break;
                        }
                    }
                }
                if (ptn != 0)
                {
                    break;
                }
            }

            //ptn != 0の場合、マジックナンバーを切り捨て
            if (ptn != 0)
            {
                int new_index = 0;
                // The target index reaching ptn makes the source index jump past the four
                // signature bytes. For example, length 10 with the signature at 5 yields 6 bytes:
                // source 0 to 4, then source 9.
                for (int k = 0; k < app9cut.Length; k++)
                {
                    if (k == ptn)
                    {
                        new_index += MAGIC_NUMBER_LENGTH;
                    }
                    app9cut[k] = imgBuf[new_index];
                    new_index++;
                }
                // A new array is returned, and imgBuf is not modified.
                return app9cut;
            }
            // No signature found: the original array is returned unchanged.
            return imgBuf;
        }
    }
}
