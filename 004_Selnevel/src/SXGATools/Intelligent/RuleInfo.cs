/*
 * Holds one detection rule as plain settable values: a rule number and type, Min/Max threshold
 * pairs, polygon coordinates as bytes, and flags for alarm, audio, mail and upload actions. Parse
 * builds an instance from an array of at least 31 text fields. When the array is null or too short
 * it falls back to constructor defaults, and it reads an optional 32nd field into Fopft.
 * SetRuleType then overwrites only the Min thresholds, and sometimes Fopft, from the constants
 * below, according to RuleType and the PseudoParameter.isSupportNewParam flag, so RuleType must be
 * set first. Copy fills an existing instance from another and Clone makes a shallow copy; both
 * leave the polygon array and Region shape shared with the source.
 */
using System;
using System.Windows.Shapes;
using Selnevel.SXGATools.Common.NetWork.WVHttp;

namespace Selnevel.SXGATools.Intelligent
{
    /// <summary>
    /// インテリジェンス機能のルール設定情報クラス
    /// </summary>
    public class RuleInfo : ICloneable
    {
        #region 定数定義

        // ルール設定取得用定数
        public const int REGION_COVERED_MIN = 0;           // 物体検知(Received Formの重なり)の数値デフォルト
        public const int REGION_COVERED_MIN_REMOVAL = 8000;// 物体検知(Received Formの重なり)の数値(置き忘れ・置き去り)
        /// <summary>
        /// Each *_CAM_FIX constant is used by SetRuleType in place of its plain counterpart when
        /// PseudoParameter.isSupportNewParam is true; for example, a removal rule then gets
        /// RegionCoveredMin 7000 instead of 8000.
        /// </summary>
        public const int REGION_COVERED_MIN_REMOVAL_CAM_FIX = 7000;// 物体検知(Received Formの重なり)の数値(置き忘れ・置き去り)(Cam-Fix)
        public const int REGION_COVERED_MIN_TAMPER = 3000; // 物体検知(Received Formの重なり)の数値(改ざん)
        public const int REGION_COVERED_MIN_TAMPER_CAM_FIX = 5000; // 物体検知(Received Formの重なり)の数値(改ざん)(Cam-Fix)
        public const int OBJECT_COVERED_MIN = 0;           // 移動体検知(Detection Formの重なり)の数値デフォルト
        public const int OBJECT_COVERED_MIN_REMOVAL = 6500;// 移動体検知(Detection Formの重なり)の数値(置き忘れ・置き去り)
        public const int OBJECT_COVERED_MIN_REMOVAL_CAM_FIX = 3000;// 移動体検知(Detection Formの重なり)の数値(置き忘れ・置き去り)(Cam-Fix)
        public const int SIZE_MIN = 0;                     // 物体の大きさフィルターの数値デフォルト
        public const int SIZE_MIN_REMOVAL = 8;             // 物体の大きさフィルターの数値(置き忘れ・置き去り)
        public const int SIZE_MIN_TAMPER = 1200;           // 物体の大きさフィルターの数値(改ざん)
        public const int SIZE_MIN_TAMPER_CAM_FIX = 0;      // 物体の大きさフィルターの数値(改ざん)(Cam-Fix)
        /// <summary>
        /// These bound width and height; the constructor's SizeMax default of 4800 equals the upper
        /// bound.
        /// </summary>
        public const int SIZE_MIN_MINIMUM = 0;             // 幅・高さの設定最小値
        public const int SIZE_MIN_MAXIMUM = 4800;          // 幅・高さの設定最大値
        /// <summary>
        /// SetRuleType gives motion rules this value (300), while presence rules get
        /// AGE_MIN_PRESENCE (0) instead.
        /// </summary>
        public const int AGE_MIN = 300;                    // 経過時間の数値デフォルト
        public const int AGE_MIN_REMOVAL = 90;             // 経過時間の数値(置き忘れ・置き去り)
        public const int AGE_MIN_PRESENCE = 0;             // 経過時間の数値(物体検知)
        public const int AGE_MIN_TAMPER = 90;              // 物体の経過時間の数値(改ざん)
        public const int AGE_MIN_TAMPER_CAM_FIX = 0;       // 物体の経過時間の数値(改ざん)(Cam-Fix)
        /// <summary>
        /// SetRuleType uses 50 for motion and removal rules; the constructor's ratio range is 0 to
        /// 100.
        /// </summary>
        public const int HITCOUNT_RATION_MIN = 50;         // 物体含有比率フィルターの数値デフォルト
        public const int HITCOUNT_RATION_MIN_PRESENCE = 0; // 物体含有比率フィルターの数値(物体検知)
        public const int HITCOUNT_RATION_MIN_TAMPER = 90;  // 物体含有比率フィルターの数値(改ざん)
        public const int HITCOUNT_RATION_MIN_TAMPER_CAM_FIX = 0; // 物体含有比率フィルターの数値(改ざん)(Cam-Fix)

        // アクション設定デフォルト値
        public const int AUDIO_VOLUME_DEFAULT = 50;        // 音量のデフォルト値

        // 物体検知で使用する数値
        public const int OVERRAP_SIZE_DEFAULT = 0;         // デフォルト
        /// <summary>
        /// SetRuleType applies 2000 to both presence and motion rules, while removal and tamper
        /// rules get OVERRAP_SIZE_DEFAULT (0).
        /// </summary>
        public const int OVERRAP_SIZE_PRESENCE = 2000;     // 物体検知で設定している数値
        public const int FOPFT_DEFAULT = 0;             // false positive filter の値デフォルト
        /// <summary>
        /// Written only for tamper rules when isSupportNewParam is true; the other rule types get
        /// FOPFT_DEFAULT in that mode.
        /// </summary>
        public const int FOPFT_DEFAULT_TAMPER = 1;      // 改ざん検知Minifyのfalse positive filterの値

        // その他の定数
        public const int AGE_MIN_DEFAULT_MULTIPLIER = 30;  // 物体の経過時間を算出する際に使う乗数

        #endregion

        #region フィールド

        private int ruleNo;                 // ルール番号
        private bool isActive;              // ルールがアクティブかどうか
        private int ruleType;               // ルールタイプ
        private int ruleColor;              // ルールの色番号
        private int settingToolInfo;        // どの設定ツールを使用して設定されたかの情報
        private int priority;               // 優先度
        /// <summary>
        /// Each ...Min field pairs with the ...Max field after it; Parse reads them in Min, Max
        /// order from consecutive fields, and SetRuleType changes only the Min side.
        /// </summary>
        private int regionCoveredMin;       // ReceivedFormの重なり
        private int regionCoveredMax;
        private int objectCoveredMin;       // DetectionFormの重なり
        private int objectCoveredMax;
        private int sizeMin;                // 物体の大きさ
        private int sizeMax;
        private int ageMin;                 // 経過時間
        private int ageMax;
        private int hitcountRatioMin;       // 物体含有比率
        private int hitcountRatioMax;
        private int objectsMin;             // 物体数
        private int objectsMax;
        private int overRapSizeMin;         // Overlapする輪郭のサイズ
        private int overRapSizeMax;
        /// <summary>
        /// Both names start empty rather than null, and Parse assigns fields 1 and 2 to them as
        /// given.
        /// </summary>
        private string name = string.Empty;             // ルール名称
        private string utfName = string.Empty;          // ルール名称のUTF-8版
        /// <summary>
        /// Parse and the constructor do not fill these two lists, so they stay empty unless set
        /// through their properties or carried over by Copy or Clone.
        /// </summary>
        private string polyLengths = string.Empty;      // 頂点数のリスト
        private string polyFills = string.Empty;        // 領域ION／OFFのリスト
        /// <summary>
        /// Every coordinate value takes one byte, so Parse accepts only 0 to 255 per value; the
        /// array stays null when the polygon field is empty.
        /// </summary>
        private byte[] polyXy;              // polygonのx,yのリスト
        /// <summary>
        /// Parse writes this only when a 32nd field is present, and SetRuleType writes it only when
        /// isSupportNewParam is true.
        /// </summary>
        private int fopft;                  // false positive filter 値
        private bool isOnEventAction;       // ON検出でアラームを出す
        private bool isOffEventAction;      // OFF検出でアラームを出す
        private bool isContinuousMotionAction;  // 動体が継続しているときもアラームを出す
        private bool isMailAction;          // メールを送る
        private bool isUploadAction;        // 画像をアップロードする
        private bool isOnEventAudio;        // ON検出で音を出す
        private bool isOffEventAudio;       // OFF検出で音を出す
        private int audioNo;                // 音のファイル番号
        /// <summary>
        /// Starts at 50, the same value as AUDIO_VOLUME_DEFAULT.
        /// </summary>
        private int audioVolume;            // 音の音量
        /// <summary>
        /// Neither the constructor nor Parse sets this, so it is null until assigned; Copy and
        /// Clone leave both instances pointing at the same Shape.
        /// </summary>
        private Shape region;               // 設定領域
        /// <summary>
        /// Set false by the constructor and never read from the rule text by Parse.
        /// </summary>
        private bool isDiff;

        #endregion

        #region プロパティ

        /// <summary>ルール番号</summary>
        public int RuleNo
        {
            get { return this.ruleNo; }
            set { this.ruleNo = value; }
        }

        /// <summary>ルールがアクティブかどうか</summary>
        public bool IsActive
        {
            get { return this.isActive; }
            set { this.isActive = value; }
        }

        /// <summary>ルールタイプ</summary>
        public int RuleType
        {
            get { return this.ruleType; }
            set { this.ruleType = value; }
        }

        /// <summary>ルールの色番号</summary>
        public int RuleColor
        {
            get { return this.ruleColor; }
            set { this.ruleColor = value; }
        }

        /// <summary>どの設定ツールを使用して設定されたかの情報</summary>
        public int SettingToolInfo
        {
            get { return this.settingToolInfo; }
            set { this.settingToolInfo = value; }
        }

        /// <summary>優先度</summary>
        public int Priority
        {
            get { return this.priority; }
            set { this.priority = value; }
        }

        /// <summary>ルール名称</summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>ルール名称のUTF-8版</summary>
        public string UTFName
        {
            get { return this.utfName; }
            set { this.utfName = value; }
        }

        /// <summary>ReceivedFormの重なり</summary>
        public int RegionCoveredMin
        {
            get { return this.regionCoveredMin; }
            set { this.regionCoveredMin = value; }
        }

        /// <summary>ReceivedFormの重なりMax</summary>
        public int RegionCoveredMax
        {
            get { return this.regionCoveredMax; }
            set { this.regionCoveredMax = value; }
        }

        /// <summary>DetectionFormの重なり</summary>
        public int ObjectCoveredMin
        {
            get { return this.objectCoveredMin; }
            set { this.objectCoveredMin = value; }
        }

        /// <summary>DetectionFormの重なりMax</summary>
        public int ObjectCoveredMax
        {
            get { return this.objectCoveredMax; }
            set { this.objectCoveredMax = value; }
        }

        /// <summary>物体の大きさ</summary>
        public int SizeMin
        {
            get { return this.sizeMin; }
            set { this.sizeMin = value; }
        }

        /// <summary>物体の大きさMax</summary>
        public int SizeMax
        {
            get { return this.sizeMax; }
            set { this.sizeMax = value; }
        }

        /// <summary>物体の経過時間</summary>
        public int AgeMin
        {
            get { return this.ageMin; }
            set { this.ageMin = value; }
        }

        /// <summary>物体の経過時間Max</summary>
        public int AgeMax
        {
            get { return this.ageMax; }
            set { this.ageMax = value; }
        }

        /// <summary>物体含有比率</summary>
        public int HitcountRatioMin
        {
            get { return this.hitcountRatioMin; }
            set { this.hitcountRatioMin = value; }
        }

        /// <summary>物体含有比率Max</summary>
        public int HitcountRatioMax
        {
            get { return this.hitcountRatioMax; }
            set { this.hitcountRatioMax = value; }
        }

        /// <summary>物体数</summary>
        public int ObjectsMin
        {
            get { return this.objectsMin; }
            set { this.objectsMin = value; }
        }

        /// <summary>物体数Max</summary>
        public int ObjectsMax
        {
            get { return this.objectsMax; }
            set { this.objectsMax = value; }
        }

        /// <summary>Overlapする輪郭のサイズ</summary>
        public int OverRapSizeMin
        {
            get { return this.overRapSizeMin; }
            set { this.overRapSizeMin = value; }
        }

        /// <summary>Overlapする輪郭のサイズMax</summary>
        public int OverRapSizeMax
        {
            get { return this.overRapSizeMax; }
            set { this.overRapSizeMax = value; }
        }

        /// <summary>頂点数のリスト</summary>
        public string PolyLengths
        {
            get { return this.polyLengths; }
            set { this.polyLengths = value; }
        }

        /// <summary>領域ION／OFFのリスト</summary>
        public string PolyFills
        {
            get { return this.polyFills; }
            set { this.polyFills = value; }
        }

        /// <summary>polygonのx,yのリスト</summary>
        public byte[] PolyXy
        {
            get { return this.polyXy; }
            set { this.polyXy = value; }
        }

        /// <summary>false positive filter 値</summary>
        public int Fopft
        {
            get { return this.fopft; }
            set { this.fopft = value; }
        }

        /// <summary>ON検出でアラームを出す</summary>
        public bool IsOnEventAction
        {
            get { return this.isOnEventAction; }
            set { this.isOnEventAction = value; }
        }

        /// <summary>OFF検出でアラームを出す</summary>
        public bool IsOffEventAction
        {
            get { return this.isOffEventAction; }
            set { this.isOffEventAction = value; }
        }

        /// <summary>動体が継続しているときもアラームを出す</summary>
        public bool IsContinuousMotionAction
        {
            get { return this.isContinuousMotionAction; }
            set { this.isContinuousMotionAction = value; }
        }

        /// <summary>メールを送る</summary>
        public bool IsMailAction
        {
            get { return this.isMailAction; }
            set { this.isMailAction = value; }
        }

        /// <summary>画像をアップロードする</summary>
        public bool IsUploadAction
        {
            get { return this.isUploadAction; }
            set { this.isUploadAction = value; }
        }

        /// <summary>ON検出で音を出す</summary>
        public bool IsOnEventAudio
        {
            get { return this.isOnEventAudio; }
            set { this.isOnEventAudio = value; }
        }

        /// <summary>OFF検出で音を出す</summary>
        public bool IsOffEventAudio
        {
            get { return this.isOffEventAudio; }
            set { this.isOffEventAudio = value; }
        }

        /// <summary>音のファイル番号</summary>
        public int AudioNo
        {
            get { return this.audioNo; }
            set { this.audioNo = value; }
        }

        /// <summary>音の音量</summary>
        public int AudioVolume
        {
            get { return this.audioVolume; }
            set { this.audioVolume = value; }
        }

        /// <summary>設定領域</summary>
        public Shape Region
        {
            get { return this.region; }
            set { this.region = value; }
        }

        /// <summary>IVCS側で追加された領域であるかどうか</summary>
        public bool IsDiff
        {
            get { return this.isDiff; }
            set { this.isDiff = value; }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RuleInfo()
        {
            // デフォルトのルール設定情報を設定
            RuleNo = 0;
            // The minima here are a neutral start that SetRuleType or Parse overwrite later;
            // SizeMin starts at 8 and AudioVolume at 50, the same values as SIZE_MIN_REMOVAL and
            // AUDIO_VOLUME_DEFAULT.
            IsActive = false;
            RuleType = 0;
            Name = string.Empty;
            UTFName = string.Empty;
            RuleColor = 0;
            Priority = 0;
            SettingToolInfo = 0;
            RegionCoveredMin = 0;
            ObjectCoveredMin = 0;
            SizeMin = 8;
            AgeMin = 0;
            HitcountRatioMin = 0;
            OverRapSizeMin = 0;
            // The maxima give the widest ranges: 10000 for both coverage values and the overlap
            // size, 4800 for size, 9000 for age and 100 for the ratio; SetRuleType never changes
            // them.
            RegionCoveredMax = 10000;
            ObjectCoveredMax = 10000;
            SizeMax = 4800;
            AgeMax = 9000;
            HitcountRatioMax = 100;
            ObjectsMin = 1;
            ObjectsMax = 32;
            OverRapSizeMax = 10000;
            // A null PolyXy means no polygon points. IsMailAction, IsUploadAction, PolyLengths,
            // PolyFills and Region are not assigned here, so they keep their field initial values
            // of false, empty string or null.
            PolyXy = null;
            IsOnEventAction = false;
            IsOffEventAction = false;
            IsContinuousMotionAction = false;
            IsOnEventAudio = false;
            IsOffEventAudio = false;
            AudioNo = 0;
            AudioVolume = 50;
            Fopft = 0;
            IsDiff = false;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// ルールの種類に合わせ、設定値を変更する
        /// </summary>
        /// <param name="isCamTypeFix">追加機能Cam-Fixかどうか</param>
        public void SetRuleType(bool isCamTypeFix)
        {
            // The switch reads RuleType, so RuleType must be assigned before this call; a value
            // matching none of the four cases leaves every threshold unchanged. Which constant set
            // applies is decided by PseudoParameter.isSupportNewParam, and Max fields, actions and
            // audio settings are never touched.
            switch (this.RuleType)
            {
                // 物体検知
                case (int)RuleTypeInfo.RuleType.RULE_TYPE_PRESENCE:
                    // Presence rules clear the coverage, size, age and ratio minima to 0 but set
                    // OverRapSizeMin to 2000.
                    RegionCoveredMin = RuleInfo.REGION_COVERED_MIN;
                    ObjectCoveredMin = RuleInfo.OBJECT_COVERED_MIN;
                    SizeMin = RuleInfo.SIZE_MIN;
                    AgeMin = RuleInfo.AGE_MIN_PRESENCE;
                    HitcountRatioMin = RuleInfo.HITCOUNT_RATION_MIN_PRESENCE;
                    OverRapSizeMin = RuleInfo.OVERRAP_SIZE_PRESENCE;
                    // When isSupportNewParam is false, Fopft is left as it was, so a value read by
                    // Parse or set earlier survives.
                    if (PseudoParameter.isSupportNewParam == true)
                    {
                        Fopft = RuleInfo.FOPFT_DEFAULT;
                    }
                    break;
                // 動体検知
                case (int)RuleTypeInfo.RuleType.RULE_TYPE_MOTION:
                    // Motion rules differ from presence rules only in AgeMin (300 instead of 0)
                    // and HitcountRatioMin (50 instead of 0).
                    RegionCoveredMin = RuleInfo.REGION_COVERED_MIN;
                    ObjectCoveredMin = RuleInfo.OBJECT_COVERED_MIN;
                    SizeMin = RuleInfo.SIZE_MIN;
                    AgeMin = RuleInfo.AGE_MIN;
                    HitcountRatioMin = RuleInfo.HITCOUNT_RATION_MIN;
                    OverRapSizeMin = RuleInfo.OVERRAP_SIZE_PRESENCE;
                    if (PseudoParameter.isSupportNewParam == true)
                    {
                        Fopft = RuleInfo.FOPFT_DEFAULT;
                    }
                    break;
                // 置き忘れ・置き去り
                case (int)RuleTypeInfo.RuleType.RULE_TYPE_REMOVAL:
                    // Example: with isSupportNewParam true, a removal rule gets RegionCoveredMin
                    // 7000, ObjectCoveredMin 3000 and Fopft 0; with it false, it gets 8000 and
                    // 6500 and keeps its previous Fopft.
                    if (PseudoParameter.isSupportNewParam == true)
                    {
                        RegionCoveredMin = RuleInfo.REGION_COVERED_MIN_REMOVAL_CAM_FIX;
                        ObjectCoveredMin = RuleInfo.OBJECT_COVERED_MIN_REMOVAL_CAM_FIX;
                        Fopft = RuleInfo.FOPFT_DEFAULT;
                    }
                    else
                    {
                        RegionCoveredMin = RuleInfo.REGION_COVERED_MIN_REMOVAL;
                        ObjectCoveredMin = RuleInfo.OBJECT_COVERED_MIN_REMOVAL;
                    }
                    // SizeMin 8, AgeMin 90, ratio 50 and overlap 0 apply to removal rules in both
                    // modes.
                    SizeMin = RuleInfo.SIZE_MIN_REMOVAL;
                    AgeMin = RuleInfo.AGE_MIN_REMOVAL;
                    HitcountRatioMin = RuleInfo.HITCOUNT_RATION_MIN;
                    OverRapSizeMin = RuleInfo.OVERRAP_SIZE_DEFAULT;
                    break;
                // 改ざん
                case (int)RuleTypeInfo.RuleType.RULE_TYPE_TAMPER:
                    // Tamper rules clear ObjectCoveredMin in both modes.
                    ObjectCoveredMin = RuleInfo.OBJECT_COVERED_MIN;
                    if (PseudoParameter.isSupportNewParam == true)
                    {
                        // In this mode tamper uses 5000 for region coverage and 0 for size, age
                        // and ratio, and it is the only branch here that sets Fopft to 1.
                        RegionCoveredMin = RuleInfo.REGION_COVERED_MIN_TAMPER_CAM_FIX;
                        SizeMin = RuleInfo.SIZE_MIN_TAMPER_CAM_FIX;
                        AgeMin = RuleInfo.AGE_MIN_TAMPER_CAM_FIX;
                        HitcountRatioMin = RuleInfo.HITCOUNT_RATION_MIN_TAMPER_CAM_FIX;
                        Fopft = RuleInfo.FOPFT_DEFAULT_TAMPER;
                    }
                    else
                    {
                        // Otherwise tamper uses 3000 for region coverage, 1200 for size, 90 for
                        // age and 90 for ratio, and leaves Fopft as it was.
                        RegionCoveredMin = RuleInfo.REGION_COVERED_MIN_TAMPER;
                        SizeMin = RuleInfo.SIZE_MIN_TAMPER;
                        AgeMin = RuleInfo.AGE_MIN_TAMPER;
                        HitcountRatioMin = RuleInfo.HITCOUNT_RATION_MIN_TAMPER;
                    }
                    OverRapSizeMin = RuleInfo.OVERRAP_SIZE_DEFAULT;
                    break;

                default:
                    //何もしない
                    break;
            }
        }

        /// <summary>
        /// ルール設定情報文字列からルール設定情報インスタンスに変換
        /// </summary>
        /// <param name="ruleNo">ルール番号</param>
        /// <param name="strInfos">ルール設定情報の配列</param>
        /// <returns>ルール設定情報インスタンス</returns>
        public static RuleInfo Parse(int ruleNo, string[] strInfos)
        {
            // A fresh instance supplies the defaults, so when strInfos is null or holds fewer than
            // 31 entries, the result is a default rule whose RuleNo is 0, not ruleNo.
            RuleInfo info = new RuleInfo();

            // Fields are positional: 0 is the active flag, 1 and 2 the names, 3 to 6 type, color,
            // tool info and priority, 7 to 20 seven Min/Max pairs, 21 the polygon text, 22 to 26
            // event and audio flags, 27 and 28 audio number and volume, and 29 and 30 the mail and
            // upload flags.
            if ((strInfos != null) && (31 <= strInfos.Length))
            {
                info.RuleNo = ruleNo;
                // A flag is true only when its text is exactly "1"; "0", "true", an empty string
                // or "1" with spaces all give false.
                info.IsActive = (strInfos[0] == "1") ? true : false;
                info.Name = strInfos[1]; // GetRuleList.cgiから取得した Name , Name_UTF両方 GUI上はName_UTFの値で表示される。
                info.UTFName = strInfos[2];
                // int.Parse throws FormatException on empty or non-numeric text and
                // OverflowException beyond the int range, and nothing here catches it, so one bad
                // numeric field makes Parse fail instead of returning a partial rule.
                info.RuleType = int.Parse(strInfos[3]);
                info.RuleColor = int.Parse(strInfos[4]);
                info.SettingToolInfo = int.Parse(strInfos[5]);
                info.Priority = int.Parse(strInfos[6]);
                info.RegionCoveredMin = int.Parse(strInfos[7]);
                info.RegionCoveredMax = int.Parse(strInfos[8]);
                info.ObjectCoveredMin = int.Parse(strInfos[9]);
                info.ObjectCoveredMax = int.Parse(strInfos[10]);
                info.SizeMin = int.Parse(strInfos[11]);
                info.SizeMax = int.Parse(strInfos[12]);
                info.AgeMin = int.Parse(strInfos[13]);
                info.AgeMax = int.Parse(strInfos[14]);
                info.HitcountRatioMin = int.Parse(strInfos[15]);
                info.HitcountRatioMax = int.Parse(strInfos[16]);
                info.ObjectsMin = int.Parse(strInfos[17]);
                info.ObjectsMax = int.Parse(strInfos[18]);
                info.OverRapSizeMin = int.Parse(strInfos[19]);
                info.OverRapSizeMax = int.Parse(strInfos[20]);

                // An empty polygon field skips this block and leaves PolyXy null.
                if (strInfos[21] != string.Empty)
                {
                    // Colons and commas both act as separators and empty pieces are dropped, so
                    // "10,20:30,40" and "10,20::30,40," both give the bytes 10, 20, 30, 40 in that
                    // order.
                    string[] xy = strInfos[21].Split(new string[] { ":", "," }, StringSplitOptions.RemoveEmptyEntries);
                    byte[] bxy = new byte[xy.Length];
                    for (int i = 0; i < xy.Length; i++)
                    {
                        // Convert.ToByte throws OverflowException for values above 255 or below 0
                        // and FormatException for non-numeric pieces, so every coordinate must fit
                        // in one byte.
                        bxy[i] = Convert.ToByte(xy[i]);
                    }

                    info.PolyXy = bxy;
                }
                info.IsOnEventAction = (strInfos[22] == "1") ? true : false;
                info.IsOffEventAction = (strInfos[23] == "1") ? true : false;
                info.IsContinuousMotionAction = (strInfos[24] == "1") ? true : false;
                info.IsOnEventAudio = (strInfos[25] == "1") ? true : false;
                info.IsOffEventAudio = (strInfos[26] == "1") ? true : false;
                info.AudioNo = int.Parse(strInfos[27]);
                info.AudioVolume = int.Parse(strInfos[28]);
                info.IsMailAction = (strInfos[29] == "1") ? true : false;
                // The index is AGE_MIN_DEFAULT_MULTIPLIER, whose value 30 makes this read the
                // upload flag from field 30, the last of the 31 required fields.
                info.IsUploadAction = (strInfos[AGE_MIN_DEFAULT_MULTIPLIER] == "1") ? true : false;
            }

            // This check is separate from the one above; since 32 entries also pass the 31 check,
            // Fopft is read only on top of a fully parsed rule, and with exactly 31 entries it
            // keeps the constructor's 0.
            if ((strInfos != null) && (32 <= strInfos.Length))
            {
                // Writing the field directly has the same effect as going through Fopft, whose
                // setter only stores the value.
                info.fopft = int.Parse(strInfos[31]);
            }

            return info;
        }

        /// <summary>
        /// コピー元と同じ値を自インスタンスに設定する.Cloneと同じような動き.
        /// </summary>
        /// <param name="baseInfo">コピー元ルール設定オブジェクト</param>
        public void Copy(RuleInfo baseInfo)
        {
            // A null baseInfo leaves this instance unchanged and raises no error.
            if (baseInfo != null)
            {
                // Values go through the public setters, which only store them, so the order of
                // these assignments does not matter.
                this.RuleNo = baseInfo.RuleNo;
                this.IsActive = baseInfo.IsActive;
                this.RuleType = baseInfo.RuleType;
                this.Name = baseInfo.Name;
                this.UTFName = baseInfo.UTFName;
                this.RuleColor = baseInfo.RuleColor;
                this.Priority = baseInfo.Priority;
                this.SettingToolInfo = baseInfo.SettingToolInfo;
                this.RegionCoveredMin = baseInfo.RegionCoveredMin;
                this.ObjectCoveredMin = baseInfo.ObjectCoveredMin;
                this.SizeMin = baseInfo.SizeMin;
                this.AgeMin = baseInfo.AgeMin;
                this.HitcountRatioMin = baseInfo.HitcountRatioMin;
                this.RegionCoveredMax = baseInfo.RegionCoveredMax;
                this.ObjectCoveredMax = baseInfo.ObjectCoveredMax;
                this.SizeMax = baseInfo.SizeMax;
                this.AgeMax = baseInfo.AgeMax;
                this.HitcountRatioMax = baseInfo.HitcountRatioMax;
                this.ObjectsMin = baseInfo.ObjectsMin;
                this.ObjectsMax = baseInfo.ObjectsMax;
                this.OverRapSizeMin = baseInfo.OverRapSizeMin;
                this.OverRapSizeMax = baseInfo.OverRapSizeMax;
                // The array is assigned by reference, so both instances then use the same byte
                // array and a change to its elements shows in both.
                this.PolyXy = baseInfo.PolyXy;
                this.IsOnEventAction = baseInfo.IsOnEventAction;
                this.IsOffEventAction = baseInfo.IsOffEventAction;
                this.IsContinuousMotionAction = baseInfo.IsContinuousMotionAction;
                this.IsOnEventAudio = baseInfo.IsOnEventAudio;
                this.IsOffEventAudio = baseInfo.IsOffEventAudio;
                this.AudioNo = baseInfo.AudioNo;
                this.AudioVolume = baseInfo.AudioVolume;
                this.IsMailAction = baseInfo.IsMailAction;
                this.IsUploadAction = baseInfo.IsUploadAction;
                // Copy also carries PolyLengths, PolyFills and Region, which Parse never sets, but
                // it does not copy IsDiff, so that keeps this instance's value.
                this.PolyLengths = baseInfo.PolyLengths;
                this.PolyFills = baseInfo.PolyFills;
                this.Region = baseInfo.Region;
                // Fopft is taken from baseInfo as well, replacing any value this instance read
                // from a 32nd field.
                this.Fopft = baseInfo.Fopft;
            }
        }

        /// <summary>
        /// インスタンスを複製する（シャローコピー）
        /// </summary>
        /// <returns>複製したインスタンス</returns>
        public object Clone()
        {
            // MemberwiseClone copies every field, isDiff included, but the PolyXy array and Region
            // shape stay shared with the original, so changing their contents affects both;
            // callers receive an object and must cast it to RuleInfo.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
