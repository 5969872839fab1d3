/*
 * Reads a local log file as UTF-8 into a string, rejecting files over 4,000,000 bytes and cutting
 * the text back to its last CRLF so only complete lines are returned. Results come out through ref
 * parameters plus a Boolean, and msgCode is set on every path.
 */
using System;
using System.Text;
using System.IO;

namespace Selnevel.SXGATools.Log
{
    /// <summary>ログデータ更新クラス</summary>
    public class FileInfoManagement
    {
        #region 内部定数定義

        /// <summary>読み込みファイルの最大サイズ</summary>
        private const int FILE_SIZE_MAX = 4000000;

        #endregion

        #region コンストラクタ

        /// <summary>コンストラクタ</summary>
        public FileInfoManagement()
        {
        }

        #endregion

        #region データベース内のテキストファイル情報 を 読み取る 処理

        /// <summary>
        /// 指定されたログファイルを読み込む
        /// </summary>
        /// <param name="fileName">読み込むファイルパス</param>
        /// <param name="logFileStr">読み込んだログ情報</param>
        /// <param name="msgCode">結果のメッセージコード</param>
        /// <returns>取得成功の場合はTrue、失敗の場合はfalse</returns>
        public Boolean ReadLogFile(string fileName, ref string logFileStr, ref LogMessageBox.MessageCode msgCode)
        {
            StreamReader reader = null;           // ファイルを開くストリーム
            string strLogInfo = string.Empty;
            msgCode = LogMessageBox.MessageCode.None;

            try
            {
                // ファイル情報の作成
                FileInfo fileInfo = new FileInfo(fileName);

                //For IMP03.20.06: 取得したファイルサイズが、想定以上の場合は処理しない
                if (fileInfo.Length > FILE_SIZE_MAX)
                {
                    // The size is checked on disk before any read, so an oversized file returns
                    // false without being opened.
                    msgCode = LogMessageBox.MessageCode.Error_LVFileOpenFailed;
                    return false;
                }

                // For IMP03.18.01: ファイルサイズが0の場合は、後続処理を行わず終了する
                if (fileInfo.Length == 0)
                {
                    // An empty file counts as success with code None, and logFileStr keeps
                    // whatever value the caller passed in.
                    msgCode = LogMessageBox.MessageCode.None;
                    return true;
                }

                // Streamの作成
                reader = new StreamReader(fileName, Encoding.UTF8);

                // ストリームを全て読み組む
                strLogInfo = reader.ReadToEnd();

                // 文字列チェック
                if (strLogInfo.Trim(new char[] { '\r', '\n' }).Length <= 0 )
                {
                    // Content made only of CR and LF characters is treated as invalid, not as an
                    // empty log.
                    msgCode = LogMessageBox.MessageCode.Warning_LVFileFormatInvalid;
                    return false;
                }

                //　最後の改行位置を検索する
                int logDataEndPoint = strLogInfo.LastIndexOf("\r\n");
                // Only CRLF counts as a line end here, so a file with LF-only endings returns
                // false. Text after the last CRLF is dropped, e.g. "a\r\nb\r\nc" yields "a\r\nb".
                if (logDataEndPoint == -1)
                {
                    // For IMP03.12.01: 改行が含まれていない場合、「ログなし」扱いにする
                    msgCode = LogMessageBox.MessageCode.Warning_LVFileFormatInvalid;
                    return false;
                }

                // ログ情報を取得
                logFileStr = strLogInfo.Substring(0, logDataEndPoint);
            }
            catch 
            { 
                // Any exception, such as a missing file, yields empty text and
                // Error_LVFileOpenFailed; on the other false returns, logFileStr is left
                // unchanged.
                logFileStr = string.Empty;

                msgCode = LogMessageBox.MessageCode.Error_LVFileOpenFailed;
                return false;
            }
            finally
            {
                 // ストリームを閉じる
                 if (reader != null)
                 {
                    // The finally block closes the reader on every path once it has been opened.
                    reader.Close();
                 }
            }

            return true;
        }

        #endregion
    }
}
