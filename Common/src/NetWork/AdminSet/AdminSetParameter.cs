namespace Selnevel.Common.NetWork.AdminSet
{
    /// <summary>
    /// アドミンSETコマンド1回分のパラメータ
    /// </summary>
    public class AdminSetParameter
    {
        /// <summary>
        /// 実行モード (1 = OPEN, 2 = GET, 3 = SET, 4 = SAVE, 5 = CLOSE, 6 = EXIST)
        /// </summary>
        public int Em { get; set; }

        /// <summary>
        /// 対象アイテム (カンマ区切り)
        /// </summary>
        public string El { get; set; }

        /// <summary>
        /// 言語
        /// </summary>
        public string Lg { get; set; }

        /// <summary>
        /// 設定値 ("アイテム=URLエンコードした値")
        /// </summary>
        public string[] Settings { get; set; }

        /// <summary>
        /// SETコマンドかどうか
        /// </summary>
        public bool IsSetParam
        {
            get { return this.Em == 3; }
        }

        /// <summary>
        /// GETコマンドかどうか
        /// </summary>
        public bool IsGetParam
        {
            get { return this.Em == 2; }
        }

        /// <summary>
        /// EXISTコマンドかどうか
        /// </summary>
        public bool IsExistParam
        {
            get { return this.Em == 6; }
        }
    }
}
