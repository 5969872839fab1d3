using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.Control;
namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// Declares the entry points of AudioManager64.dll for a 64-bit process; the delegate types
    /// come from AudioDllManeger, so callbacks passed here must match those signatures. Each
    /// callback is marshaled as a function pointer, and the native side may call it after the Start
    /// call returns, so the caller must keep the delegate instance referenced until the matching
    /// Stop call, or the garbage collector can free it while native code still holds the pointer.
    /// The calls carry no camera handle: address, login, proxy login, SSL and priority are set on
    /// the library as a whole, so they are set before StartRecvAudio or StartSendAudio.
    /// StartRecvAudio and StartSendAudio return an Int32 result code, while the other Start, Stop
    /// and Set calls return bool, so results are checked differently for each group. Strings use
    /// the default DllImport marshaling, and no charset is declared.
    /// </summary>
    public class AudioDllManeger64
    {
        #region 基本操作
        /// <summary>
        ///  接続カメラの情報を設定する
        /// </summary>
        /// <param name="Host">識別名 or IPアドレス</param>
        /// <param name="port">HTTPポート</param>
        [DllImport("AudioManager64.dll")]
        public static extern void SetAddress(string Host, Int32 port);

        /// <summary>
        ///   接続カメラに対し認証情報を設定する
        /// </summary>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        [DllImport("AudioManager64.dll")]
        public static extern void SetAuth(string userName, string password);

        /// <summary>
        ///   Proxyサーバーに対し認証情報を設定する
        /// </summary>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        [DllImport("AudioManager64.dll")]
        public static extern void SetProxyServerAuth(string userName, string password);

        /// <summary>
        ///   SSLで通信するか設定する
        /// </summary>
        /// <param name="isSSL">TRUE=SSL通信する</param>
        [DllImport("AudioManager64.dll")]
        public static extern void IsSSL(bool isSSL);

        /// <summary>
        ///   スレッド優先度を設定する
        /// </summary>
        /// <param name="priority">優先度</param>
        [DllImport("AudioManager64.dll")]
        public static extern void SetPriority(Int32 priority);
        #endregion
        #region 受信
        /// <summary>
        /// 接続カメラからの音声受信スレッドを開始する
        /// 受信終了時に呼ばれるコールバック関数は設定していない
        /// </summary>
        /// <param name="callbackRecvAudio">接続カメラからの受信音声コールバック関数</param>
        /// <returns>結果コード（CapiErrorCode）</returns>
        [DllImport("AudioManager64.dll")]
        public static extern Int32 StartRecvAudio([MarshalAs(UnmanagedType.FunctionPtr)] AudioDllManeger.OnRecvAudio callbackRecvAudio);

        /// <summary>
        /// 接続カメラからの音声受信スレッドを停止する <BR />
        /// </summary>
        /// <returns>成功：TRUE　失敗：FALSE</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool StopRecvAudio();
        #endregion
        #region 受信　ボリューム
        /// <summary>
        ///  受信音声のボリューム取得を開始する
        /// </summary>
        /// <param name="callbackAudioVolume">受信音声のボリューム取得のコールバック関数</param>
        /// <returns>失敗：FALSE</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool StartGetRecvAudioVolume([MarshalAs(UnmanagedType.FunctionPtr)] AudioDllManeger.OnAudioVolume callbackAudioVolume);

        /// <summary>
        ///  受信音声のボリュームを取得を停止する
        /// </summary>
        /// <returns>成功：TRUE　失敗：FALSE</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool StopGetRecvAudioVolume();

        /// <summary>
        ///  接続カメラの受信音声ボリュームを設定する
        /// </summary>
        /// <param name="volume">ボリューム値</param>
        /// <returns>TRUE:成功　FALSE:失敗</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool SetRecvAudioVolume(Int32 volume);
        #endregion
        #region 受信 ミュート
        /// <summary>
        ///  受信音声のミュート取得を開始する
        /// </summary>
        /// <param name="callbackAudioMute">受信音声のミュート取得のコールバック関数</param>
        /// <returns>TRUE：成功　FALSE：失敗</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool StartGetRecvAudioMute([MarshalAs(UnmanagedType.FunctionPtr)] AudioDllManeger.OnAudioMute callbackAudioMute);

        /// <summary>
        ///  受信音声のミュート取得を停止する
        /// </summary>
        /// <returns>成功：TRUE　失敗：FALSE</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool StopGetRecvAudioMute();

        /// <summary>
        ///  接続カメラの受信音声ミュートを設定する
        /// </summary>
        /// <param name="mute">ミュート値</param>
        /// <returns>TRUE:成功　FALSE:失敗</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool SetRecvAudioMute(Int32 mute);
        #endregion
        #region 送信
        /// <summary>
        ///   カメラへの音声送信スレッドを開始する
        /// </summary>
        /// <param name="callbackSendAudio">送信音声コールバック関数</param>
        /// <returns>送信コードCapiErrorCode</returns>
        [DllImport("AudioManager64.dll")]
        public static extern Int32 StartSendAudio([MarshalAs(UnmanagedType.FunctionPtr)] AudioDllManeger.OnSendAudio callbackSendAudio);

        /// <summary>
        ///   送信スレッド(AudioManager64.dll)を停止する
        /// </summary>
        /// <returns>成功：TRUE　失敗：FALSE</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool StopSendAudio();
        #endregion
        #region 送信 ボリューム
        /// <summary>
        ///  送信音声のボリューム取得を開始する
        /// </summary>
        /// <param name="callbackAudioVolume">送信音声のボリューム取得のコールバック関数</param>
        /// <returns>失敗：FALSE</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool StartGetSendAudioVolume([MarshalAs(UnmanagedType.FunctionPtr)] AudioDllManeger.OnAudioVolume callbackAudioVolume);

        /// <summary>
        ///  送信音声のボリュームを取得を停止する
        /// </summary>
        /// <returns>成功：TRUE　失敗：FALSE</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool StopGetSendAudioVolume();

        /// <summary>
        /// 送信音声のボリュームを設定する
        /// </summary>
        /// <param name="volume">ボリューム値</param>
        /// <returns>TRUE:成功　FALSE:失敗</returns>
        [DllImport("AudioManager64.dll")]
        public static extern bool SetSendAudioVolume(Int32 volume);
        #endregion
    }
}
