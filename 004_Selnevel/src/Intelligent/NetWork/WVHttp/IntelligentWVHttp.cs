using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using System;
namespace Selnevel.Intelligent.NetWork.WVHttp
{
    /// <summary>
    /// Adds the trial detection request to the shared HTTP manager and passes its callbacks to each
    /// request.
    /// </summary>
    public class IntelligentWVHttp : WVHttpManager
    {
        /// <summary>
        /// Pseudo解析完了ハンドラー
        /// </summary>
        public Action<string> PseudoCompleted { get; set; }

        /// <summary>
        /// Pseudo例外ハンドラー
        /// </summary>
        public HttpProtocol.ExceptionDelegate PseudoExcept { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectionData">
        /// 接続情報
        /// </param>
        public IntelligentWVHttp(ConnectionData connectionData)
            : base(connectionData)
        {
            this.PseudoCompleted = null;
        }

        /// <summary>
        /// 状態検知の条件確認を実行
        /// </summary>
        /// <param name="pseudoParam">
        ///  Pseudoパラメータ
        /// </param>
        /// <returns>
        /// 実行判定 true ＝ 実行した, false = 実行しなかった
        /// </returns>
        public bool PseudoControl(PseudoParameter pseudoParam)
        {
            return this.PseudoControl(pseudoParam, null);
        }

        /// <summary>
        /// 状態検知の条件確認を実行
        /// </summary>
        /// <param name="pseudoParam">
        /// サーチパラメータ
        /// </param>
        /// <param name="requestSetting">
        /// リクエスト設定
        /// </param>
        /// <returns>
        /// 実行判定 true ＝ 実行した, false = 実行しなかった
        /// </returns>
        public bool PseudoControl(PseudoParameter pseudoParam, RequestSettings requestSetting)
        {
            // A new Pseudo is made for every call, so its busy check never blocks a second
            // concurrent request from here.
            Pseudo instance = new Pseudo(this.connectionData);
            instance.PseudoCompleted = this.PseudoCompleted;
            instance.Except = this.PseudoExcept;

            if (pseudoParam != null)
            {
                // The session ID is stamped onto the caller's parameter object, which is changed
                // in place.
                pseudoParam.SessionID = this.SessionID;
            }
            return instance.StartPseudo(pseudoParam, requestSetting);
        }
    }
}
