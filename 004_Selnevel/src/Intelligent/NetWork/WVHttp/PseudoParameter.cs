namespace Selnevel.Intelligent.NetWork.WVHttp
{
    /// <summary>
    /// Pseudoパラメーター
    /// </summary>
    public class PseudoParameter
    {
        /// <summary>
        /// セッションID
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// Psuedo 解析タイプ
        /// </summary>
        public PseudoType PseType { get; set; }

        /// <summary>
        /// Pseudo 解析モード
        /// </summary>
        public PseudoMode PseMode { get; set; }

        /// <summary>
        /// 優先度
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// 指定物体重土踏率閾値(最小)
        /// </summary>
        public int RegionCoveredMin { get; set; }

        /// <summary>
        /// 指定物体重土踏率閾値(最大)
        /// </summary>
        public int RegionCoveredMax { get; set; }

        /// <summary>
        /// 遮蔽率閾値(最小)
        /// </summary>
        public int ObjectCoveredMin { get; set; }

        /// <summary>
        /// 遮蔽率閾値(最大)
        /// </summary>
        public int ObjectCoveredMax { get; set; }

        /// <summary>
        /// サイズ閾値(最小)
        /// </summary>
        public int SizeMin { get; set; }

        /// <summary>
        /// サイズ閾値(最大)
        /// </summary>
        public int SizeMax { get; set; }

        /// <summary>
        /// 継続時間閾値(最小)
        /// </summary>
        public int AgeMin { get; set; }

        /// <summary>
        /// 継続時間閾値(最大)
        /// </summary>
        public int AgeMax { get; set; }

        /// <summary>
        /// 出現度閾値(最小)
        /// </summary>
        public int HitcountRatioMin { get; set; }

        /// <summary>
        /// 出現度閾値(最大)
        /// </summary>
        public int HitcountRatioMax { get; set; }

        /// <summary>
        /// 重なり度閾値(最小)
        /// </summary>
        public int OverRapSizeMin { get; set; }

        /// <summary>
        /// 重なり度閾値(最大)
        /// </summary>
        public int OverRapSizeMax { get; set; }

        /// <summary>
        /// 検知設定情報
        /// </summary>
        public byte[] PolyXy { get; set; }

        /// <summary>
        /// はみ出し防止設定
        /// </summary>
        public int Fopft { get; set; }

        /// <summary>
        /// 状態検知種類
        /// </summary>
        public Intelligent.IntelligentSettingToolValue.RuleType Detection { get; set; }

        /// <summary>
        /// 通行判定方式
        /// </summary>
        public int PassingDetectionMode { get; set; }

        /// <summary>
        /// 通行方向設定
        /// </summary>
        public int DirectionOfPassing { get; set; }

        /// <summary>
        /// 通行判定基準位置
        /// </summary>
        public int PositionOfPassingCriteria { get; set; }

        /// <summary>
        /// 追尾サイズ
        /// </summary>
        public int TrackSize { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PseudoParameter()
        {
            // Defaults: type va and mode start, which GetCommandString sends as mode=2.
            this.PseType = PseudoType.va;
            this.PseMode = PseudoMode.start;
        }

        /// <summary>
        /// pseudo解析タイプ
        /// </summary>
        public enum PseudoType
        {
            /// <summary>
            /// スペシャルレッドゾーン
            /// </summary>
            va = 0
        }

        /// <summary>
        /// pseudo解析モード
        /// </summary>
        public enum PseudoMode
        {
            /// <summary>
            /// The numbers here are the values sent in the mode parameter.
            /// </summary>
            start = 2, // 2 = 開始
            end = 4, // 4 = 終了
        }
    }
}
