using System.Windows;

namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// JPEG画像情報ユーティリティクラス
    /// </summary>
    public class JpegInformation
    {
        #region Methods

        #region GetJpegImageSize
        /// <summary>
        /// JPEG画像情報ユーティリティクラス
        /// JPEGロゴマーク検索
        /// JPEGロゴマークの次の項目から画像サイズ(Width x Height)を取得
        /// </summary>
        /// <param name="jpegImageData">JPGE画像データ</param>
        /// <returns>Struct サイズ</returns>
        public static Size GetJpegImageSize(byte[] jpegImageData)
        {
            // The loop stops 8 bytes before the end; the size is read only when the data reaches
            // offset i+37. Width and height are each read as two big-endian bytes.
            for (int i = 0; (i + 8) < jpegImageData.Length; i++)
            {
                //FF(接頭辞)に引き続き、E0(APP0)と続くタグのデータを表示
                if (jpegImageData[i] == 0xFF)
                {
                    if (jpegImageData[i + 1] == 0xE0)
                    {
                        //FF E0 .. .. ("VB")
                        if (jpegImageData[i + 4] == 0x56 && jpegImageData[i + 5] == 0x42 && (i + 37) < jpegImageData.Length)
                        {
                            // Example: bytes 0x02 0x80 at i+34 and i+35 give a width of 640.
                            return new Size(((jpegImageData[i + 34] << 8) + jpegImageData[i + 35]), ((jpegImageData[i + 36] << 8) + jpegImageData[i + 37]));
                        }
                    }
                    else if (jpegImageData[i + 1] == 0xDA)
                    {
                        //FF DA (Tag of Scanning Data. )
                        return Size.Empty;
                    }
                }
            }
            //All Data End and can't get
            return Size.Empty;
        }

        #endregion

        #endregion
    }
}
