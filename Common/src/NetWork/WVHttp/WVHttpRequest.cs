/*
 * Runs one WV-HTTP command or stream over the HttpProtocol base. Start executes a work function
 * either on the caller's thread or on a BackgroundWorker. Disconnect runs after the work in both
 * modes, and Finish then reports the outcome to at most one of cancelled, except or completed.
 * Request parses text replies into name/value pairs, RequestData returns the whole body, and Open
 * leaves the response connected for streaming. The static helpers read from streams, copy bytes to
 * CoTaskMem and turn enum values into command text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Selnevel.Common.NetWork.WVHttp
{
    /// <summary>
    /// WV-HTTP の要求1つ分(またはストリーム1本)を BackgroundWorker で実行する処理クラス
    /// 応答のテキスト行は "名前:=値" または "名前==値"。
    /// </summary>
    internal class WVHttpRequest : HttpProtocol
    {
        private readonly RequestSettings requestSetting;
        /// <summary>
        /// volatile because Stop runs on another thread while work loops poll IsStopped.
        /// </summary>
        private volatile bool isStopped;

        internal WVHttpRequest(ConnectionData connectionData, RequestSettings requestSetting)
            : base(connectionData)
        {
            this.requestSetting = requestSetting;
            // Authentication methods that the base negotiates are written into the shared
            // settings, so later requests made with the same object reuse them.
            this.CameraAuthenticMethodChanged += delegate(RequestSettings.AuthenticMethodType type) { requestSetting.AuthenticMethodForCamera = type; };
            this.ProxyAuthenticMethodChanged += delegate(RequestSettings.AuthenticMethodType type) { requestSetting.AuthenticMethodForProxy = type; };
        }

        internal bool IsStopped
        {
            get { return this.isStopped; }
        }

        /// <summary>
        /// 処理を開始する。完了は completed、例外は except、Stop による終了は cancelled へ。
        /// </summary>
        internal bool Start(Func<WVHttpRequest, object> work, Action<object> completed, ExceptionDelegate except, CancelDelegate cancelled = null, bool isSync = false)
        {
            // Stored so that Finish can reach them on either path.
            this.Except = except;
            this.Cancelled = cancelled;
            if (isSync)
            {
                object result;
                try
                {
                    // In sync mode, exceptions are caught and routed through Finish instead of
                    // propagating. Disconnect in finally runs before Finish on both outcomes.
                    result = work(this);
                }
                catch (Exception exception)
                {
                    this.Finish(null, exception, completed);
                    return true;
                }
                finally
                {
                    this.Disconnect();
                }
                this.Finish(result, null, completed);
                return true;
            }

            this.backgroundWorker = new BackgroundWorker();
            this.backgroundWorker.WorkerSupportsCancellation = true;
            // BackgroundWorker captures any exception from work into args.Error.
            this.backgroundWorker.DoWork += delegate(object sender, DoWorkEventArgs args)
            {
                try
                {
                    args.Result = work(this);
                }
                finally
                {
                    this.Disconnect();
                }
            };
            this.backgroundWorker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs args)
            {
                // Result is read only when Error is null, because
                // RunWorkerCompletedEventArgs.Result throws when an error is set.
                this.Finish(args.Error == null ? args.Result : null, args.Error, completed);
            };
            this.backgroundWorker.RunWorkerAsync();
            return true;
        }

        private void Finish(object result, Exception error, Action<object> completed)
        {
            // A stop takes precedence. A result or an exception caused by the abort after Stop is
            // reported only as a cancellation.
            if (this.isStopped)
            {
                if (this.Cancelled != null)
                {
                    this.Cancelled();
                }
            }
            else if (error != null)
            {
                if (this.Except != null)
                {
                    this.Except(error);
                }
            }
            else if (completed != null)
            {
                completed(result);
            }
        }

        /// <summary>
        /// 実行中の要求を止める
        /// </summary>
        internal void Stop()
        {
            // The flag is set before Abort, so the failure that Abort causes in a pending read is
            // seen as a stop.
            this.isStopped = true;
            this.Abort();
        }

        /// <summary>
        /// コマンドを送り、応答の行を "名前", "値" の組で返す
        /// </summary>
        internal List<KeyValuePair<string, string>> Request(string command)
        {
            this.Connect(command, this.requestSetting);
            try
            {
                List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
                string line;
                // Lines are collected until ReadLine returns an empty string. The separator is
                // whichever of ":=" and "==" comes first. "c.1.pan:=100" gives ("c.1.pan","100"),
                // and "a==b:=c" gives ("a","b:=c"). A line with no separator, or with the
                // separator at position 0, is skipped.
                while (string.Empty != (line = this.ReadLine()))
                {
                    int index = line.IndexOf(":=", StringComparison.Ordinal);
                    int same = line.IndexOf("==", StringComparison.Ordinal);
                    if ((index < 0) || ((same >= 0) && (same < index)))
                    {
                        index = same;
                    }
                    if (index > 0)
                    {
                        items.Add(new KeyValuePair<string, string>(line.Substring(0, index), line.Substring(index + 2)));
                    }
                }
                return items;
            }
            finally
            {
                this.Disconnect();
            }
        }

        /// <summary>
        /// コマンドを送り、応答本体をすべて返す
        /// </summary>
        internal byte[] RequestData(string command)
        {
            this.Connect(command, this.requestSetting);
            try
            {
                return this.ReadToEnd();
            }
            finally
            {
                this.Disconnect();
            }
        }

        /// <summary>
        /// コマンドを送り、応答を開いたままにする (ストリーム用)
        /// </summary>
        internal Stream Open(string command, out string contentType)
        {
            // Nothing is disconnected here. The caller reads the stream, and Start's finally
            // closes it after the work returns.
            this.Connect(command, this.requestSetting);
            contentType = this.ResponseContentType ?? string.Empty;
            return this.ResponseStream;
        }

        /// <summary>
        /// ストリームから1行 (ヘッダ行) を読む。終わりなら null
        /// </summary>
        internal static string ReadHeaderLine(Stream stream)
        {
            // Each byte becomes one char, so only single-byte text reads correctly. A trailing
            // '\r' is removed. At the end of the stream a partial line is returned, and null only
            // when no byte was read.
            StringBuilder line = new StringBuilder();
            int value;
            while ((value = stream.ReadByte()) >= 0)
            {
                if (value == '\n')
                {
                    return line.ToString().TrimEnd('\r');
                }
                line.Append((char)value);
            }
            return (line.Length > 0) ? line.ToString() : null;
        }

        /// <summary>
        /// ストリームから指定バイト数を読む
        /// </summary>
        internal static byte[] ReadBytes(Stream stream, int size)
        {
            byte[] data = new byte[size];
            int offset = 0;
            // Loops because Read may return fewer bytes than asked for. A size of 0 returns an
            // empty array.
            while (offset < size)
            {
                int read = stream.Read(data, offset, size - offset);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                offset += read;
            }
            return data;
        }

        /// <summary>
        /// データを CoTaskMem に写す (受け手が Marshal.FreeCoTaskMem で解放する)
        /// </summary>
        internal static IntPtr CopyToNative(byte[] data)
        {
            IntPtr pointer = Marshal.AllocCoTaskMem(data.Length);
            Marshal.Copy(data, 0, pointer, data.Length);
            return pointer;
        }

        /// <summary>
        /// モードの値をカメラへ送る文字列にする (小文字だけの綴りがあればそれ、無ければ最初の綴り)
        /// </summary>
        internal static string CameraText(Enum value)
        {
            // Scans the enum's public static fields for every name with the same numeric value,
            // which includes aliases. The first all-lowercase name wins, and otherwise the first
            // match is used. A value with no matching field returns null.
            long number = Convert.ToInt64(value);
            string first = null;
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (Convert.ToInt64(field.GetValue(null)) != number)
                {
                    continue;
                }
                if (field.Name == field.Name.ToLowerInvariant())
                {
                    return field.Name;
                }
                first = first ?? field.Name;
            }
            return first;
        }
    }
}
