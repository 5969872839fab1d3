/*
 * Base class for camera HTTP commands. Connect builds an http or https URL from the connection's
 * host and a command path, attaches camera and proxy credentials, sends a GET, and keeps the
 * request, the response and a UTF-8 reader in fields for the read helpers. Disconnect releases
 * those fields, and Abort cancels the stored request. After each response, the handler is told
 * which camera or proxy authentication scheme was actually sent whenever it differs from the
 * request settings.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;

namespace Selnevel.Common.NetWork
{
    /// <summary>
    /// カメラへのHTTP要求の基本クラス
    /// GET http(s)://HostName/ + コマンド。カメラの認証(Basic/Digest)は接続情報のユーザで行い、
    /// 使われた方法が変わったら Camera/ProxyAuthenticMethodChanged で知らせる。
    /// HTTPのエラーは WebException のまま投げる(呼び出し元が 401/403/407 を判断する)。
    /// </summary>
    public class HttpProtocol
    {
        /// <summary>
        /// 例外発生通知デリゲート
        /// </summary>
        public delegate void ExceptionDelegate(Exception exception);

        /// <summary>
        /// キャンセル通知デリゲート
        /// </summary>
        public delegate void CancelDelegate();

        /// <summary>
        /// 例外発生ハンドラ
        /// </summary>
        public ExceptionDelegate Except;

        /// <summary>
        /// キャンセルハンドラ
        /// </summary>
        public CancelDelegate Cancelled;

        /// <summary>
        /// Cameraの認証方法変更通知
        /// </summary>
        public event AuthenticMethodChangedDelegate CameraAuthenticMethodChanged;

        /// <summary>
        /// Proxyの認証方法変更通知
        /// </summary>
        public event AuthenticMethodChangedDelegate ProxyAuthenticMethodChanged;

        /// <summary>
        /// 接続情報
        /// </summary>
        protected ConnectionData connectionData;

        /// <summary>
        /// 要求を実行するワーカー
        /// </summary>
        protected BackgroundWorker backgroundWorker;

        /// <summary>
        /// 要求のタイムアウト(ミリ秒)
        /// </summary>
        protected int timeout = 60000;

        /// <summary>
        /// These are set by Connect and cleared by Disconnect. When they are null, the read helpers
        /// return empty or default values instead of throwing.
        /// </summary>
        private HttpWebRequest request;
        private HttpWebResponse response;
        private StreamReader reader;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectionData">接続情報</param>
        public HttpProtocol(ConnectionData connectionData)
        {
            this.connectionData = connectionData;
        }

        /// <summary>
        /// コマンドを送信し、応答を受ける
        /// </summary>
        /// <param name="command">先頭の"/"を除いたコマンド</param>
        /// <param name="requestSetting">リクエスト設定</param>
        /// <returns>応答が 200 OK なら true</returns>
        protected bool Connect(string command, RequestSettings requestSetting)
        {
            // Any previous response is released first, so one instance holds at most one open
            // response.
            this.Disconnect();
            if (requestSetting == null)
            {
                // A missing setting falls back to the defaults of a new RequestSettings.
                requestSetting = new RequestSettings();
            }

            bool isHttps = this.connectionData.ConnectType == ConnectionData.ConnectionType.Https;
            Uri uri = new Uri((isHttps ? "https://" : "http://") + this.connectionData.HostName + "/" + command);
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
            // 情報の待ち受け、映像、制御が同じカメラへ同時に接続する
            webRequest.ServicePoint.ConnectionLimit = 16;
            // The same limit applies both to getting the response and to each later read or write
            // on the stream.
            webRequest.Timeout = this.timeout;
            webRequest.ReadWriteTimeout = this.timeout;

            if (!string.IsNullOrEmpty(this.connectionData.UserName))
            {
                NetworkCredential credential = new NetworkCredential(this.connectionData.UserName, this.connectionData.Password);
                CredentialCache credentials = new CredentialCache();
                // With DIGEST only Digest credentials are registered, and with BASIC only Basic;
                // any other setting registers both, so the camera's challenge decides which is
                // used.
                if (requestSetting.AuthenticMethodForCamera != RequestSettings.AuthenticMethodType.DIGEST)
                {
                    credentials.Add(uri, "Basic", credential);
                }
                if (requestSetting.AuthenticMethodForCamera != RequestSettings.AuthenticMethodType.BASIC)
                {
                    credentials.Add(uri, "Digest", credential);
                }
                webRequest.Credentials = credentials;
                // Credentials are attached only when a user name is set; otherwise the request
                // goes without camera authentication.
                webRequest.PreAuthenticate = requestSetting.PreAuthenticate;
            }
            // Proxy credentials are set only when a proxy is configured and a proxy user name is
            // given.
            if ((webRequest.Proxy != null) && !string.IsNullOrEmpty(this.connectionData.ProxyUserName))
            {
                webRequest.Proxy.Credentials = new NetworkCredential(this.connectionData.ProxyUserName, this.connectionData.ProxyPassword);
            }

            // The request is stored before GetResponse blocks, so Abort can cancel it while it
            // waits.
            this.request = webRequest;
            // HttpWebRequest throws WebException for error statuses such as 401 or 404; this
            // method lets that exception propagate to the caller.
            HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
            this.response = webResponse;
            // ReadLine goes through this reader, while ReadToEnd and ResponseStream read the
            // response stream directly.
            this.reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);

            // The header is inspected after the exchange, so it reflects the scheme the request
            // actually ended up sending.
            this.NotifyAuthenticMethod(webRequest.Headers["Authorization"], requestSetting.AuthenticMethodForCamera, this.CameraAuthenticMethodChanged);
            this.NotifyAuthenticMethod(webRequest.Headers["Proxy-Authorization"], requestSetting.AuthenticMethodForProxy, this.ProxyAuthenticMethodChanged);

            // Only exactly 200 returns true; any other success status returns false.
            return webResponse.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// 応答を1行読む
        /// </summary>
        /// <returns>次の行、終わりなら空文字列</returns>
        protected string ReadLine()
        {
            // An empty line in the response and the end of the response both give an empty string.
            return (this.reader == null) ? string.Empty : (this.reader.ReadLine() ?? string.Empty);
        }

        /// <summary>
        /// 応答本体のストリーム(バイナリの応答用)
        /// </summary>
        protected Stream ResponseStream
        {
            get { return (this.response == null) ? Stream.Null : this.response.GetResponseStream(); }
        }

        /// <summary>
        /// 応答の Content-Type
        /// </summary>
        protected string ResponseContentType
        {
            get { return (this.response == null) ? string.Empty : this.response.ContentType; }
        }

        /// <summary>
        /// 応答本体の長さ(不明なら -1)
        /// </summary>
        protected long ResponseContentLength
        {
            // HttpWebResponse also reports -1 when the response has no Content-Length.
            get { return (this.response == null) ? -1 : this.response.ContentLength; }
        }

        /// <summary>
        /// 応答の残りをすべて読む
        /// </summary>
        protected byte[] ReadToEnd()
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // The bytes are copied raw; the caller chooses the decoding.
                this.ResponseStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// 接続を閉じる
        /// </summary>
        protected void Disconnect()
        {
            // The fields are cleared before disposing, so the read helpers see no connection from
            // that point on.
            StreamReader oldReader = this.reader;
            HttpWebResponse oldResponse = this.response;
            this.reader = null;
            this.response = null;
            this.request = null;
            if (oldReader != null)
            {
                oldReader.Dispose();
            }
            if (oldResponse != null)
            {
                oldResponse.Close();
            }
        }

        /// <summary>
        /// 実行中の要求を中断する(待ち受け中の読み込みを終わらせる)
        /// </summary>
        protected void Abort()
        {
            // Reading the field into a local keeps the null check and the call on the same object
            // even if Disconnect clears the field in between.
            HttpWebRequest current = this.request;
            if (current != null)
            {
                current.Abort();
            }
        }

        private void NotifyAuthenticMethod(string authorization, RequestSettings.AuthenticMethodType current, AuthenticMethodChangedDelegate changed)
        {
            // NONE means no such header was sent.
            RequestSettings.AuthenticMethodType used = RequestSettings.AuthenticMethodType.NONE;
            if (!string.IsNullOrEmpty(authorization))
            {
                // Any header that does not start with "Basic" is taken as Digest.
                used = authorization.StartsWith("Basic", StringComparison.OrdinalIgnoreCase)
                    ? RequestSettings.AuthenticMethodType.BASIC : RequestSettings.AuthenticMethodType.DIGEST;
            }
            // Listeners hear only of a difference. For example, with the setting NONE and a Digest
            // header sent, DIGEST is reported.
            if ((used != current) && (changed != null))
            {
                changed(used);
            }
        }
    }
}
