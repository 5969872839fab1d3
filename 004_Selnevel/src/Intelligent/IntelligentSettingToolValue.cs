namespace Selnevel.Intelligent
{
    /// <summary>
    /// IntelligentSettingToolValueクラス
    /// </summary>
    public class IntelligentSettingToolValue
    {
        /// <summary>ルールの最大数</summary>
        public const int RULE_MAX = 15;

        /// <summary>ブロック数の最大数</summary>
        public const int REGION_COVERED_MAX = 10000;

        /// <summary>障害物集合数の最大数（ピクセル)</summary>
        public const int OBJECT_COVERED_MAX = 10000;

        /// <summary>物体サイズの最小数</summary>
        public const int SIZE_MIN = 0;

        /// <summary>物体サイズの最大数</summary>
        public const int SIZE_MAX = 2040;

        /// <summary>通過検知経過時間の最大数</summary>
        public const int AGE_MAX = 9000;

        /// <summary>通過検知移動距離の最大数</summary>
        public const int HITCOUNT_RATION_MAX = 100;

        /// <summary>障害物集合数の最小数（ピクセル)</summary>
        public const int OBJECT_MIN = 1;

        /// <summary>障害物集合数の最大数（ピクセル)</summary>
        public const int OBJECT_MAX = 32;

        /// <summary>物体集合数の最大数</summary>
        public const int OVERRAP_SIZE_MAX = 10000;

        /// <summary>映像解析音声アラーム音量の最小数</summary>
        public const int AUDIO_VOLUME_MINIMUM = 1;

        /// <summary>映像解析音声アラーム音量の最大数</summary>
        public const int AUDIO_VOLUME_MAXIMUM = 100;

        /// <summary>検知ルール
        ///   None             = 0  //無効
        ///   ObjectPresence   = 1  //物体検知
        ///   AbandonedObject  = 2  //置き去り検知
        ///   ObjectRemoval    = 3  //持ち去り検知
        ///   TamperDetection  = 4  //暗転検知
        ///   PassingDetection = 5  //通過検知
        ///   RuleTypeMax      = 16 //物体検知から最大数16に変更  
        /// </summary>
        public enum RuleType
        {
            /// <summary>
            /// Values 0 to 5 are sequential; RuleTypeMax is set explicitly to 16 and does not
            /// follow on.
            /// </summary>
            None,
            RuleTypeNone = None,
            ObjectPresence,
            AbandonedObject,
            ObjectRemoval,
            TamperDetection,
            PassingDetection,
            /// <summary>The first value past the valid types (IsRuleTypeValid's upper bound).</summary>
            ErrorRuleType,
            RuleTypeMax = 16,
        }

        /// <summary>指示線・領域の色
        ///   Yellow     = 0 //Yellow
        ///   Fuchsia    = 1 //Fuchsia
        ///   Red        = 2 //Red
        ///   Silver     = 3 //Silver
        ///   Gray       = 4 //Gray
        ///   Olive      = 5 //Olive
        ///   Purple     = 6 //Purple
        ///   Maroon     = 7 //Maroon
        ///   Aqua       = 8 //Aqua
        ///   Lime       = 9 //Lime
        ///   Teal       = 10 //Teal
        ///   Green      = 11 //Green
        ///   Blue       = 12 //Blue
        ///   Navy       = 13 //Navy
        ///   Black      = 14 //Black
        ///   RegionColorMax = 15
        /// </summary>
        public enum RegionColor
        {
            /// <summary>
            /// The order defines the numeric value of each colour, so reordering changes stored
            /// settings.
            /// </summary>
            Yellow,
            Fuchsia, 
            Red,
            Silver,
            Gray, 
            Olive, 
            Purple, 
            Maroon,
            Aqua, 
            Lime, 
            Teal,
            Green, 
            Blue, 
            Navy, 
            Black,    
            /// <summary>
            /// This is a count marker, not a colour: 15 entries come before it.
            /// </summary>
            RegionColorMax
        }

        /// <summary>描画モード
        ///   Rect      = 0 //矩形の描画
        ///   Polygon   = 1 //ポリゴンの描画
        ///   Line      = 2 //直線の描画
        /// </summary>
        public enum DrawMode
        {
            /// <summary>No drawing mode (unset).</summary>
            None = -1,
            Rect = 0,
            Polygon,
            Line,
        }

        /// <summary>SelectRuleMode
        ///   SelRule   = 0 //選択型
        ///   AllRule   = 1 //検知ルールすべて
        ///   Detect  = 2 //「検知」状態
        ///   None      = 3 //「非検知」状態、「無効」まで表示しない
        /// </summary>
        public enum ShowMode
        {
            SelectRule = 0,
            AllRule,
            Detect,
            None,
        }

        /// <summary>SelectRuleObject
        ///   SelRule   = 0 //選択型
        ///   AllRule   = 1 //検知ルールすべて
        ///   Detect  = 2 //「検知」状態
        ///   None      = 3 //表示しない
        /// </summary>
        public enum ShowObject
        {
            SelectRule = 0,
            AllRule,
            Detect,
            /// <summary>
            /// DrawBlockyOutlinesEx and DrawTrack compare against None (3) to turn off rule
            /// colours.
            /// </summary>
            None,
        }

        /// <summary>アップロード設定 (ja03): 0 = しない</summary>
        public static class UploadAction
        {
            public const int None = 0;
        }


        /// <summary>通過検知方向モード
        ///   Both = 0 //ARROW_2_1
        ///   LeftToRight = 1 //ARROW_0_2
        ///   RightToLeft = 2 //ARROW_2_0
        /// </summary>
        public enum DirectionOfPassingMode
        {
            Both,
            LeftToRight,
            RightToLeft,
        }

        /// <summary>通過検知方向検知位置
        ///   Center = 0 // 中心
        ///   TopLine_Center = 1 // 上辺中央
        ///   RightLine_Center = 2 // 右辺中央
        ///   BottomLine_Center = 3 // 下辺中央
        ///   LeftLine_Center = 4 // 左辺中央
        /// </summary>
        public enum PositionOfPassingCriteriaMode
        {
            /// <summary>
            /// Cast directly from passingCriteria in DrawTrack, so the values must stay 0 to 4 in
            /// this order.
            /// </summary>
            Center,
            TopLine_Center,
            RightLine_Center,
            BottomLine_Center,
            LeftLine_Center,
        }

        
    }
}
