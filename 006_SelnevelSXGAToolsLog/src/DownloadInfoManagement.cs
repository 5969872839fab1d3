/*
 * Drives log retrieval from the connected device over HTTP. It starts either a directory listing
 * or a single-file fetch under one of two fixed remote folders, and a pair of flags records which
 * of the two is in flight. The constructor wires both helpers, FileList and FileDataGet, to this
 * class, so their completion, cancellation and exceptions come back through FileListCompleted,
 * FileDataGetCompleted and DownloadInfoExcept and are re-raised as this class's three events. The
 * in-flight flags decide both which helper DownloadStop cancels and how an HTTP error is reported.
 * Fetched data is decoded as UTF-8, capped at 2 MB and cut back to its last full line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Selnevel.Common.NetWork.WVData;
using Selnevel.Common.NetWork;
using System.Net;


namespace Selnevel.SXGATools.Log
{
    /// <summary>
    /// Log File の 「List Check」 および 「取得」 処理ＣＬＡＳＳ
    /// </summary>
    public class DownloadInfoManagement
    {
        #region 内部関数変数定義

        /// <summary>
        /// Log File の取得開始・終了を通知する処理
        /// </summary>
        /// <param name="isLogDataLoading">Log File 取得中ならtrue、Log File List 取得中ならfalse</param>
        public delegate void DownloadingEventHandler(bool isLogDataLoading);

        /// <summary>
        /// ファイルリストの取得結果通知用処理
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="isCancelled"></param>
        public delegate void LogFileListDownloadCompletedHandler(
            FileProperty[] fileList, bool isCancelled);

        /// <summary>
        /// ファイル内容の取得結果通知用処理
        /// </summary>
        /// <param name="strLogInfo"></param>
        /// <param name="errCode"></param>
        /// <param name="isCancelled"></param>
        public delegate void LogDataDownloadCompletedHandler(string strLogInfo, 
            LogMessageBox.MessageCode errCode, bool isCancelled);
                                    
        #endregion

        #region 内部定数定義

        /// <summary>データベース一時データの格納先ファイルPath（ＲＡＭ上）</summary>
        private const string DOWNLOAD_FILE_PATH_RAM = "/var/log";
        /// <summary>データベース一時データの格納先ファイルPath（ＳＤカード上）</summary>
        private const string DOWNLOAD_FILE_PATH_SD = "/mnt/card/selnevel/log";

        /// <summary>Download するログデータのサイズ</summary>
        private const int LOGDATA_BYTE_COUNT = 2 * 1024 * 1024;     // 2 * 1024 * 1024 = 2MB
                                                      
        #endregion

        #region メンバ変数定義

        /// <summary>取得開始・終了を通知する処理</summary>
        private DownloadingEventHandler downloadingEvent;
        /// <summary>ファイルリストの取得結果通知用処理</summary>
        private LogFileListDownloadCompletedHandler logFileListDownloadCompletedEvent;
        /// <summary>ファイル内容の取得結果通知用処理</summary>
        private LogDataDownloadCompletedHandler logDataDownloadCompletedEvent;

        /// <summary>Log List 取得時のException用処理（上位から指定）</summary>
        private HttpProtocol.ExceptionDelegate downloadingExcept;

        /// <summary>ログファイルのData取得中ならtrue</summary>
        private bool isLogDataDownloading;
        /// <summary>ログファイルのList取得中ならtrue</summary>
        private bool isLogFileListDownloading;

        /// <summary>
        /// 取得中のログファイル名称
        /// </summary>
        public string DownloadedLogFileName { get; set; }
        /// <summary>
        /// ログファイル名称（一時変数）
        /// </summary>
        private string downloadFileName = string.Empty;

        /// <summary>ファイルリスト取得クラスのインスタンス</summary>
        private FileList fileList;
        /// <summary>ファイル情報取得クラスのインスタンス</summary>
        public FileDataGet LogFileDataGet;
        /// <summary>ＷＶへの接続情報格納クラスのインスタンス</summary>
        private ConnectionData connectionData;

        #endregion

        #region 使用するdelegeteクラスのイベントを下位クラスのイベントとして定義する。

        /// <summary>取得開始・終了を通知する処理</summary>
        public event DownloadingEventHandler DownloadingEvent
        {
            // The event accessors store handlers in private delegate fields so the class can
            // invoke them directly; every invocation site checks the field for null first, since
            // it stays null until a handler is added.
            add { this.downloadingEvent += value; }
            remove { this.downloadingEvent -= value; }
        }

        /// <summary>ファイルリストの取得結果通知用処理</summary>
        public event LogFileListDownloadCompletedHandler LogFileListDownloadCompletedEvent
        {
            add { this.logFileListDownloadCompletedEvent += value; }
            remove { this.logFileListDownloadCompletedEvent -= value; }
        }

        /// <summary>ファイル内容の取得結果通知用処理</summary>
        public event LogDataDownloadCompletedHandler LogDataDownloadCompletedEvent
        {
            add { this.logDataDownloadCompletedEvent += value; }
            remove { this.logDataDownloadCompletedEvent -= value; }
        }

        /// <summary>
        /// Handler for any exception that DownloadInfoExcept does not settle itself; it must be set
        /// before a request can fail, because it is called without a null check.
        /// </summary>
        public HttpProtocol.ExceptionDelegate DownloadingExcept
        {
            get { return downloadingExcept; }
            set { downloadingExcept = value; }
        }
            
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectData"></param>
        public DownloadInfoManagement(ConnectionData connectData)
        {
            // The connection data is kept so DownloadInfoExcept can clear it on an authentication
            // failure; the same object is handed to both helpers below.
            this.connectionData = connectData;

            DownloadedLogFileName = string.Empty;

            LogFileDataGet = new FileDataGet(connectData);
            LogFileDataGet.FileDataGetCompleted += FileDataGetCompleted;
            LogFileDataGet.Cancelled += FileDataGetCancelled;
            // Both helpers share one exception handler, which uses the two in-flight flags to tell
            // whose request failed.
            LogFileDataGet.Except += DownloadInfoExcept;

            this.fileList = new FileList(connectData);
            this.fileList.FileListCompleted += FileListCompleted;
            this.fileList.Cancelled += FileListCancelled;
            this.fileList.Except += DownloadInfoExcept;
        }

        #endregion

        #region 通信系(例外処理時)にかかわるイベント処理（特定エラーのみログ取得部で取り扱う）

        /// <summary>
        /// Log 取得中の Exception Event 処理（Log 取得部/特定のエラー以外は上位に通知する）
        /// </summary>
        /// <param name="exception"></param>
        private void DownloadInfoExcept(Exception exception)
        {
            // Exception 種類
            //   Cannot connect to the remote server（Web Service 稼動状態ではない or 不正パス ）
            //   Unable to connect to the remote server
            //   （コネクション無関係なのか、事前条件でどちらが引っかかるかは不明。どちらも同じ内容で処理する）
            //   The remote name could not be resolved:  '××××'
            //   Timeout（450証明書チェックで処理に時間がかかりすぎた場合）
            //   （Proxy の仕様のようだが、通常時はスルー->WS_Download(TimeOut)）

            #region 特定のExceptionのみログ部分を参照してもらい、その他はあげる

            if (exception is WebException &&
                ((WebException)exception).Response is HttpWebResponse)
            {
                // 401 Unauthorized状態に陥った場合
                // or 407 Proxy Authentication Required状態に陥った場合、Connect関連情報を無効にして、
                // 再度450証明書チェックを行って、Connect関連情報を取得しなおす。
                if (((HttpWebResponse)((WebException)exception).Response).StatusCode == HttpStatusCode.Unauthorized
                    || ((HttpWebResponse)((WebException)exception).Response).StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    // A 401 or 407 clears the stored connection data, but the exception is not
                    // consumed here: the 404 and 400 checks below cannot match, so execution
                    // continues to downloadingExcept.
                    connectionData.ClearConnectionData();
                }

                // ファイルが存在しない場合
                if (((HttpWebResponse)((WebException)exception).Response).StatusCode == HttpStatusCode.NotFound)
                {
                    // A 404 is settled here for whichever request is in flight. A data fetch
                    // reports empty text with Warning_LVFileNotFound, and a list fetch reports a
                    // null, not-cancelled list through FileListCompleted, which also clears the
                    // list flag; the upper handler is not called.
                    if (isLogDataDownloading && logDataDownloadCompletedEvent != null)
                    {
                        //警告(Log失敗)
                        logDataDownloadCompletedEvent(string.Empty,
                            LogMessageBox.MessageCode.Warning_LVFileNotFound, false);
                    }
                    if (isLogFileListDownloading)
                    {
                        FileListCompleted(null, false);
                    }
                    return;
                }

                // A 400 is settled here only during a data fetch, reported as
                // Error_ConnectingCameraFailed with empty text; during a list fetch a 400 goes on
                // to the upper handler.
                if (((HttpWebResponse)((WebException)exception).Response).StatusCode == HttpStatusCode.BadRequest &&
                    isLogDataDownloading)
                {
                    if (logDataDownloadCompletedEvent != null)
                    {
                        // For IMP03.27.07: 場所とデータの整合がとれない場合、ログ取得を取りやめる
                        // エラー(装置接続処理失敗)
                        logDataDownloadCompletedEvent(
                            string.Empty,
                            LogMessageBox.MessageCode.Error_ConnectingCameraFailed, false);
                    }
                    return;
                }
            }

            // Reached for non-web exceptions, web exceptions without an HTTP response, and HTTP
            // statuses not handled above, including 401 and 407.
            downloadingExcept(exception);               // その他の 例外処理

            #endregion

        }
                
        /// <summary>
        /// Log File List の取得開始
        /// </summary>
        public void DownloadFileListFromRAM()
        {
            // Lists the RAM log folder and marks a list request in flight, so DownloadStop and
            // DownloadInfoExcept act on the list helper; DownloadingEvent subscribers receive
            // false.
            this.fileList.StartFileList(DOWNLOAD_FILE_PATH_RAM);
            this.isLogFileListDownloading = true;
            this.isLogDataDownloading = false;

            if (downloadingEvent != null)
            {
                downloadingEvent(this.isLogDataDownloading);
            }
        }

        /// <summary>
        /// Log File List の取得開始
        /// </summary>
        public void DownloadFileListFromSDCard()
        {
            // Same sequence as DownloadFileListFromRAM, but lists the SD card folder.
            this.fileList.StartFileList(DOWNLOAD_FILE_PATH_SD);
            this.isLogFileListDownloading = true;
            this.isLogDataDownloading = false;

            if (downloadingEvent != null)
            {
                downloadingEvent(this.isLogDataDownloading);
            }
        }

        /// <summary>
        /// File List の 取得キャンセルの場合の通知。
        /// </summary>
        private void FileListCancelled()
        {
            // A cancelled list is reported as a null list with isCancelled true.
            FileListCompleted(null, true);
        }
        
        /// <summary>
        /// FileList の 取得完了通知。（顧客側指定処理へもパラメータを渡す）
        /// </summary>
        /// <param name="fileList"></param>
        private void FileListCompleted(FileProperty[] fileList)
        {
            this.FileListCompleted(fileList, false);
        }

        /// <summary>
        /// FileList の 取得完了通知。（顧客側指定処理へもパラメータを渡す）
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="isCancelled"></param>
        private void FileListCompleted(FileProperty[] fileList, bool isCancelled)
        {
            // Clearing the list flag means a later DownloadStop no longer cancels the list helper;
            // subscribers must accept a null list, both on cancellation and on a 404.
            this.isLogFileListDownloading = false;

            if (logFileListDownloadCompletedEvent != null)
            {
                logFileListDownloadCompletedEvent(fileList, isCancelled);
            }
        }

        /// <summary>
        /// Log File の取得開始
        /// </summary>
        /// <param name="logFileName"></param>
        public void DownloadFileDataFromRAM(string logFileName)
        {
            // The RAM path uses the name unchanged, e.g. "messages" gives "/var/log/messages"; the
            // name is saved so FileDataGetCompleted can publish it as DownloadedLogFileName.
            LogFileDataGet.StartFileDataGet(DOWNLOAD_FILE_PATH_RAM + "/" + logFileName);   

            this.downloadFileName = logFileName;
            this.isLogFileListDownloading = false;
            // DownloadingEvent receives true for a data fetch, telling it apart from a list fetch.
            this.isLogDataDownloading = true;

            if (downloadingEvent != null)
            {
                downloadingEvent(this.isLogDataDownloading);
            }
        }

        /// <summary>
        /// Log File の取得開始
        /// </summary>
        /// <param name="logFileName"></param>
        public void DownloadFileDataFromSDCard(string logFileName)
        {
            // For IMP03.10.09: ファイル名を指定してLogを取得する際に、大文字小文字が区別されるため小文字に変換
            string lowerLogFileName = logFileName.ToLower();  
            // The saved name keeps the caller's casing while the request path uses the lower-cased
            // name, so "MSG" requests "/mnt/card/selnevel/log/msg" but DownloadedLogFileName later
            // shows "MSG".
            this.downloadFileName = logFileName;        // For IMP03.10.11

            LogFileDataGet.StartFileDataGet(DOWNLOAD_FILE_PATH_SD + "/" + lowerLogFileName);

            this.isLogFileListDownloading = false;
            this.isLogDataDownloading = true;

            if (downloadingEvent != null)
            {
                downloadingEvent(this.isLogDataDownloading);
            }
        }

        /// <summary>
        /// File Data Get の キャンセルの場合の通知。
        /// </summary>
        private void FileDataGetCancelled()
        {
            // A cancelled fetch reaches the completion handler with null data and isCancelled
            // true, which skips decoding and leaves DownloadedLogFileName unchanged.
            FileDataGetCompleted(null, true);
        }

        /// <summary>
        /// File Data Get の 取得完了通知。（顧客側指定処理へもパラメータを渡す）
        /// </summary>
        /// <param name="fileData"></param>
        private void FileDataGetCompleted(byte[] fileData)
        {
            this.FileDataGetCompleted(fileData, false);
        }

        /// <summary>
        /// File Data Get の 取得完了通知。（顧客側指定処理へもパラメータを渡す）
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="isCancelled"></param>
        private void FileDataGetCompleted(byte[] fileData, bool isCancelled)
        {
            LogMessageBox.MessageCode errCode = LogMessageBox.MessageCode.None;
            string strLogInfo = string.Empty;

            if (isCancelled == false)
            {
                byte[] downloadLogData = null;
                // Only a finished, not cancelled, fetch clears the data flag and publishes the
                // saved file name.
                this.isLogDataDownloading = false;
                this.DownloadedLogFileName = downloadFileName;            // 取得しているログファイル名は一時変数の値  

                // Null or empty data yields empty text with code None, so subscribers see an empty
                // log rather than an error.
                if (fileData != null && fileData.Length > 0)
                {
                    if (fileData.Length > LOGDATA_BYTE_COUNT)
                    {
                        // Data over LOGDATA_BYTE_COUNT (2,097,152 bytes) is cut to its first 2 MB
                        // before decoding; e.g. a 3,000,000-byte file keeps bytes 0 to 2,097,151.
                        downloadLogData = (byte[])Array.CreateInstance(typeof(byte), LOGDATA_BYTE_COUNT);
                        Array.Copy(fileData, 0, downloadLogData, 0, LOGDATA_BYTE_COUNT);
                        strLogInfo = UTF8Encoding.UTF8.GetString(downloadLogData);

                        //　最後の改行位置を検索する
                        int logDataEndPoint = strLogInfo.LastIndexOf('\n');
                        // Text after the last '\n' is dropped. This removes the partial last line
                        // and any UTF-8 character split by the byte cut, since '\n' never occurs
                        // inside a multi-byte sequence. The '\n' itself is excluded, so with CRLF
                        // endings the kept text ends in '\r'. With no '\n' in the first 2 MB, the
                        // result is empty text with Warning_LVFileFormatInvalid.
                        if (logDataEndPoint == -1)
                        {
                            // For IMP03.12.01: 改行が含まれていない場合、「ログなし」扱いにする
                            strLogInfo = string.Empty;
                            errCode = LogMessageBox.MessageCode.Warning_LVFileFormatInvalid;
                        }
                        else
                        {
                            strLogInfo = strLogInfo.Substring(0, logDataEndPoint);
                        }
                    }
                    else
                    {
                        // Data within the limit is decoded whole, with no trimming of a last
                        // partial line.
                        strLogInfo = UTF8Encoding.UTF8.GetString(fileData);
                    }
                }
                else
                {
                    strLogInfo = string.Empty;
                }
            }

            // Raised for success and for cancellation alike; errCode is None unless no line break
            // was found in oversized data.
            if (logDataDownloadCompletedEvent != null)
            {
                // 結果を通知する
                logDataDownloadCompletedEvent(strLogInfo, errCode, isCancelled);
            }
        }

        /// <summary>
        /// ログ取得処理のキャンセル要求処理
        /// </summary>
        public void DownloadStop()
        {
            // ログファイル取得キャンセル
            if (this.isLogDataDownloading == true)
            {
                // Each flag is checked separately; a cancel result, if the helper reports one,
                // returns through FileDataGetCancelled or FileListCancelled.
                this.LogFileDataGet.Cancel();
            }

            // ログファイルリスト取得キャンセル
            if (this.isLogFileListDownloading == true)
            {
                this.fileList.Cancel();
            }
        }

        #endregion
    }
}
