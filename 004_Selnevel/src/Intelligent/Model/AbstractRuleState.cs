/*
 * Base of the rule state objects: each concrete state wraps one IntelligentRuleParameter given at
 * construction. It supplies the Enter and Leave transition hooks, the add, delete and modify
 * operations, and the IsModified flag. The shared part turns the wrapped rule into admin parameter
 * entries by calling IntelligentAdminTranslater with a key template, the rule index, one field and
 * a caller-owned dictionary. buildAdminParameterEx writes the common fields first, then only the
 * thresholds that belong to the rule's detection type, then the event actions. By default the
 * public BuildAdminParameter writes just the Unicode name.
 */
using System.Collections.Generic;
using Selnevel.Intelligent.NetWork.AdminSet;

namespace Selnevel.Intelligent.Model
{
    /// <summary>
    /// ルール状態抽象クラスを定義する。
    /// </summary>
    public abstract class AbstractRuleState
    {
        #region ルールパラメーター・フォーマット
        /// <summary>
        /// Key templates for one rule's admin parameters: the prefix and number name the field, and
        /// {0} receives the rule index through IntelligentAdminTranslater. No code repeats across
        /// the vi and vj groups, and two templates with the same code would give the same key for a
        /// rule.
        /// </summary>
        public const string EnableParameterFormat = "vi00-{0}";
        public const string NameAsciiParameterFormat = "vi01-{0}";
        public const string NameUnicodeParameterFormat = "vi02-{0}";
        public const string DetectionParameterFormat = "vi03-{0}";
        public const string ColorParameterFormat = "vi04-{0}";
        public const string SettingToolInfoParameterFormat = "vi05-{0}";
        public const string PriorityParameterFormat = "vi06-{0}";
        public const string DetectionKindParameterFormat = "vi09-{0}";
        /// <summary>
        /// These come in Min/Max pairs. The detection-specific builders write only the Min halves
        /// they use, while buildDetectionNoneParameter writes both halves of every pair.
        /// </summary>
        public const string RegionCoveredMinParameterFormat = "vi10-{0}";
        public const string RegionCoveredMaxParameterFormat = "vi11-{0}";
        public const string ObjectCoveredMinParameterFormat = "vi12-{0}";
        public const string ObjectCoveredMaxParameterFormat = "vi13-{0}";
        public const string ObjectSizeMinParameterFormat = "vi14-{0}";
        public const string ObjectSizeMaxParameterFormat = "vi15-{0}";
        public const string ExistenceTimeMinParameterFormat = "vi16-{0}";
        public const string ExistenceTimeMaxParameterFormat = "vi17-{0}";
        public const string AppearanceRatioMinParameterFormat = "vi18-{0}";
        public const string AppearanceRatioMaxParameterFormat = "vi19-{0}";
        public const string OverlayRatioMinParameterFormat = "vi22-{0}";
        public const string OverlayRatioMaxParameterFormat = "vi23-{0}";
        public const string PixelBlockPointsParameterFormat = "vi32-{0}";
        public const string UserRuleIDParameterFormat = "vi40-{0}";
        /// <summary>
        /// The three passing keys are written for PassingDetection rules and also, with whatever
        /// the fields hold, for rules whose detection type is not listed in the switch.
        /// </summary>
        public const string DirectionOfPassingParameterFormat = "vi43-{0}";
        public const string PositionOfPassingCriteriaParameterFormat = "vi44-{0}";
        public const string TrackSizeParameterFormat = "vi45-{0}";
        /// <summary>
        /// note: 時間フィルター 
        /// </summary>
        public const string TimeFilterParameterFormat = "vi50-{0}";
        /// <summary>
        /// Event-side templates. buildRuleEventParameter writes the on, off and detect action
        /// flags, the mail flag and the video recording flag as bools, and the two device outputs
        /// as ints.
        /// </summary>
        public const string IsOnEventActionEnableParameterFormat = "vj30-{0}";
        public const string IsOffEventActionEnableParameterFormat = "vj31-{0}";
        public const string IsDetectActionEnableParameterFormat = "vj32-{0}";
        public const string IsSendMailEnableParameterFormat = "vj90-{0}";
        public const string IsUploadEnableParameterFormat = "vj91-{0}";
        public const string DeviceOutputOnEventParameterFormat = "vj92-{0}";
        public const string DeviceOutputOffEventParameterFormat = "vj93-{0}";
        public const string IsVideoRecordingEnableParameterFormat = "vj94-{0}";
        #endregion

        #region フィールド
        /// <summary>
        /// ルールパラメーターを格納する。
        /// </summary>
        protected IntelligentRuleParameter ruleParameter;
        #endregion

        #region 抽象プロパティ
        /// <summary>
        /// ルールの変更フラグの取得または設定
        /// </summary>
        public abstract bool IsModified { get; }
        #endregion

        #region 抽象メソッド
        /// <summary>
        /// この状態に遷移する際の処理を行う
        /// </summary>
        public abstract void Enter();

        /// <summary>
        /// この状態から別の状態に遷移する際の処理を行う
        /// </summary>
        public abstract void Leave();

        /// <summary>
        /// ルール追加処理を行う
        /// </summary>
        public abstract void AddRule();

        /// <summary>
        /// ルール削除処理を行う
        /// </summary>
        public abstract void DeleteRule();

        /// <summary>
        /// ルール修正処理を行う
        /// </summary>
        public abstract void ModifyRule();
        #endregion

        #region コンストラクタ
        /// <summary>
        /// 状態クラスのコンストラクタ
        /// </summary>
        /// <param name="ruleParameter">ルールパラメーターを格納する。</param>
        public AbstractRuleState(IntelligentRuleParameter ruleParameter)
        {
            // Kept for the life of the state; every build and check method dereferences it, so a
            // null passed here only shows up as an exception when one of them runs.
            this.ruleParameter = ruleParameter;
        }
        #endregion

        #region メソッド
        /// <summary>
        /// ルール名(日本語)のパラメーターの建立
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parameters">管理者パラメータ</param>
        public virtual void BuildAdminParameter(
            int index, Dictionary<string, string> parameters)
        {
            // By default this writes a single entry, the Unicode name under the vi02 template.
            // Overriding states can write more, and buildAdminParameterEx also writes this same
            // key within its common group.
            IntelligentAdminTranslater.GenerateStringParameter(
            NameUnicodeParameterFormat, index, ruleParameter.NameUnicode, parameters);
        }

        /// <summary>
        /// ルール名(ASCII)が空であるかをチェックする
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckNameAsciiEmpty()
        {
            // True for both null and an empty string, so callers cannot tell an unset ASCII name
            // from a cleared one.
            return string.IsNullOrEmpty(ruleParameter.NameAscii);
        }

        /// <summary>
        /// ルール削除確認メッセージを表示するかどうか
        /// </summary>
        /// <returns></returns>
        public virtual bool IsNeedDeleteConfirm()
        {
            // In the base class no state asks for confirmation before delete; a state must
            // override this to return true.
            return false;
        }

        #region メソッド(保護)
        /// <summary>
        /// 検知種類を合わせ、
        ///  ルールパラメーターを追加する。
        /// テーブルには下記の形で格納する。
        /// 管理者(A->R) vi01-00 = 300
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parameters">パラメーターのマップ</param>
        protected virtual void buildAdminParameterEx(
            int index, Dictionary<string, string> parameters)
        {
            
            // Order is common, detection-specific, then events. The three groups use disjoint
            // keys, so within one call no key is written twice. Example: a PassingDetection rule
            // makes 9 common, 3 passing and 7 event translater calls, 19 in all, while an unlisted
            // type makes 9 + 15 + 7 = 31.
            buildRuleCommonParameter(index, parameters);
            
            // Branches on the rule's detection type. Each listed type writes only the thresholds
            // it uses, and any other value falls to the default, which writes every threshold and
            // passing field.
            switch (ruleParameter.Detection)
            {
                // Presence writes only the minimum overlay ratio.
                case IntelligentSettingToolValue.RuleType.ObjectPresence:
                    buildObjectPresenceParameter(index, parameters);
                    break;
                // Abandoned object writes three keys: minimum existence time, minimum appearance
                // ratio and minimum overlay ratio.
                case IntelligentSettingToolValue.RuleType.AbandonedObject:
                    buildAbandonedObjectParameter(index, parameters);
                    break;
                // Removal writes five minimums (region-covered, object-covered, object size,
                // existence time, appearance ratio) but no overlay ratio.
                case IntelligentSettingToolValue.RuleType.ObjectRemoval:
                    buildObjectRemovalParameter(index, parameters);
                    break;
                // Tamper writes only the minimum region-covered ratio.
                case IntelligentSettingToolValue.RuleType.TamperDetection:
                    buildTamperDetectionParameter(index, parameters);
                    break;
                // Passing writes direction, passing criteria position and TrackSize, with no ratio
                // or time thresholds.
                case IntelligentSettingToolValue.RuleType.PassingDetection:
                    buildPassingDetectionParameter(index, parameters);
                    break;
                // Any detection value not listed above lands here, and its 15 writes include the
                // Max halves that no listed type sends.
                default:
                    buildDetectionNoneParameter(index, parameters);
                    break;
            }
            // Event actions come last and are written the same way for every detection type.
            buildRuleEventParameter(index, parameters);
        }

        /// <summary>
        /// ルール共通パラメーターを構築する
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parameters">パラメーターのマップ</param>
        protected void buildRuleCommonParameter(
            int index, Dictionary<string, string> parameters)
        {
            // The enable flag goes through the bool generator, so how true and false appear in the
            // map is up to IntelligentAdminTranslater.
            IntelligentAdminTranslater.GenerateBoolParameter(
                EnableParameterFormat, index, ruleParameter.IsEnable, parameters);
            // The ASCII and Unicode names are written side by side under the vi01 and vi02
            // templates.
            IntelligentAdminTranslater.GenerateStringParameter(
                NameAsciiParameterFormat, index, ruleParameter.NameAscii, parameters);
            IntelligentAdminTranslater.GenerateStringParameter(
                NameUnicodeParameterFormat, index, ruleParameter.NameUnicode, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                ColorParameterFormat, index, ruleParameter.Color, parameters);
            // SettingToolInfo is cast to int, so its numeric value, not its name, goes into the
            // map.
            IntelligentAdminTranslater.GenerateIntParameter(
                SettingToolInfoParameterFormat, index, (int)ruleParameter.SettingToolInfo, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                PriorityParameterFormat, index, ruleParameter.Priority, parameters);
            // Detection is written as its int value, the same value the switch in
            // buildAdminParameterEx branches on.
            IntelligentAdminTranslater.GenerateIntParameter(
               DetectionKindParameterFormat, index, (int)ruleParameter.Detection, parameters);
            // The pixel block points are a list, so they use the point-list generator rather than
            // the int one.
            IntelligentAdminTranslater.GeneratePointListParameter(
                PixelBlockPointsParameterFormat, index, ruleParameter.PixelBlockPoints, parameters);
            // The time filter value comes from Fopft and is the last common key.
            IntelligentAdminTranslater.GenerateIntParameter(
                TimeFilterParameterFormat, index, ruleParameter.Fopft, parameters);
            
        }

        /// <summary>
        /// オブジェクト常駐(存在)検知のパラメーター建立
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parameters">パラメーターのマップ</param>
        protected void buildObjectPresenceParameter(
              int index, Dictionary<string, string> parameters)
        {           
            //1-9 オーバーレイ率
            IntelligentAdminTranslater.GenerateIntParameter(
                OverlayRatioMinParameterFormat, index, ruleParameter.OverlayRatioMin, parameters);
        }

        /// <summary>
        /// 置き去り
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parameters">パラメーターのマップ</param>
        protected void buildAbandonedObjectParameter(
              int index, Dictionary<string, string> parameters)
        {
            //1-6 存在時間
            IntelligentAdminTranslater.GenerateIntParameter(
                ExistenceTimeMinParameterFormat, index, ruleParameter.ExistenceTimeMin, parameters);
            //1-7 出現率
            IntelligentAdminTranslater.GenerateIntParameter(
                AppearanceRatioMinParameterFormat, index, ruleParameter.AppearanceRatioMin, parameters);
            //1-9 オーバーレイ率
            IntelligentAdminTranslater.GenerateIntParameter(
                OverlayRatioMinParameterFormat, index, ruleParameter.OverlayRatioMin, parameters);
        }

        /// <summary>
        /// 持ち去り
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parameters">パラメーターのマップ</param>
        protected void buildObjectRemovalParameter(
            int index, Dictionary<string, string> parameters)
        {
            //1-3 領域覆い率
            IntelligentAdminTranslater.GenerateIntParameter(
                RegionCoveredMinParameterFormat, index, ruleParameter.RegionCoveredMin, parameters);
            //1-4 オブジェクト覆い率
            IntelligentAdminTranslater.GenerateIntParameter(
                ObjectCoveredMinParameterFormat, index, ruleParameter.ObjectCoveredMin, parameters);
            //1-5 オブジェクトサイズ
            IntelligentAdminTranslater.GenerateIntParameter(
                ObjectSizeMinParameterFormat, index, ruleParameter.ObjectSizeMin, parameters);
            //1-6 存在時間
            IntelligentAdminTranslater.GenerateIntParameter(
                ExistenceTimeMinParameterFormat, index, ruleParameter.ExistenceTimeMin, parameters);
            //1-7 出現率
            IntelligentAdminTranslater.GenerateIntParameter(
                AppearanceRatioMinParameterFormat, index, ruleParameter.AppearanceRatioMin, parameters);
        }

        /// <summary>
        /// 改ざん
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parameters">パラメーターのマップ</param>
        protected void buildTamperDetectionParameter(
                 int index, Dictionary<string, string> parameters)
        {
            //1-3 領域覆い率
            IntelligentAdminTranslater.GenerateIntParameter(
                RegionCoveredMinParameterFormat, index, ruleParameter.RegionCoveredMin, parameters);
        }

        /// <summary>
        /// 通過検知
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parameters">パラメーターのマップ</param>
        protected void buildPassingDetectionParameter(
                 int index, Dictionary<string, string> parameters)
        {
            //1-11 方向フィルター
            IntelligentAdminTranslater.GenerateIntParameter( 
                DirectionOfPassingParameterFormat, index, ruleParameter.DirectionOfPassing, parameters);
            //1-12 通過判定位置
            IntelligentAdminTranslater.GenerateIntParameter(
                PositionOfPassingCriteriaParameterFormat, index, ruleParameter.PositionOfPassingCriteria, parameters);
            //1-13 最小存在時間
            IntelligentAdminTranslater.GenerateIntParameter(
                TrackSizeParameterFormat, index, ruleParameter.TrackSize, parameters);
        }

        /// <summary>
        /// 検知種類による管理者検知データパラメータ設定を行います
        /// 変更する際は、コンボ等で未設定とする値は、必ず0を入れること
        /// (State.ModelUnselectedを参照)
        /// </summary>
        /// <param name="index">ルール番号:AAコマンドのインデックスに渡す値</param>
        /// <param name="parameters">パラメータ群</param>
        protected void buildDetectionNoneParameter(
             int index, Dictionary<string, string> parameters)
        {
            // Writes all fifteen threshold and passing fields whatever the detection type, so
            // every field reaches the map with its current value.
            IntelligentAdminTranslater.GenerateIntParameter(
                RegionCoveredMinParameterFormat, index, ruleParameter.RegionCoveredMin, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                RegionCoveredMaxParameterFormat, index, ruleParameter.RegionCoveredMax, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                ObjectCoveredMinParameterFormat, index, ruleParameter.ObjectCoveredMin, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                ObjectCoveredMaxParameterFormat, index, ruleParameter.ObjectCoveredMax, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                ObjectSizeMinParameterFormat, index, ruleParameter.ObjectSizeMin, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                ObjectSizeMaxParameterFormat, index, ruleParameter.ObjectSizeMax, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                ExistenceTimeMinParameterFormat, index, ruleParameter.ExistenceTimeMin, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                ExistenceTimeMaxParameterFormat, index, ruleParameter.ExistenceTimeMax, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                AppearanceRatioMinParameterFormat, index, ruleParameter.AppearanceRatioMin, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                AppearanceRatioMaxParameterFormat, index, ruleParameter.AppearanceRatioMax, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                OverlayRatioMinParameterFormat, index, ruleParameter.OverlayRatioMin, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                OverlayRatioMaxParameterFormat, index, ruleParameter.OverlayRatioMax, parameters);
            // The passing fields close the list, matching what the PassingDetection branch writes
            // on its own.
            IntelligentAdminTranslater.GenerateIntParameter(
               DirectionOfPassingParameterFormat, index, ruleParameter.DirectionOfPassing, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                PositionOfPassingCriteriaParameterFormat, index, ruleParameter.PositionOfPassingCriteria, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
               TrackSizeParameterFormat, index, ruleParameter.TrackSize, parameters);
        }

        /// <summary>
        /// ルールイベントのパラメーターを構築する
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parameters">パラメーターのマップ</param>
        protected void buildRuleEventParameter(
               int index, Dictionary<string, string> parameters)
        {
             // Flags and outputs are written in ascending vj order: three action flags, mail, the
             // two device outputs, then video recording.
             IntelligentAdminTranslater.GenerateBoolParameter(
                IsOnEventActionEnableParameterFormat, index, ruleParameter.IsOnEventActionEnable, parameters);
            IntelligentAdminTranslater.GenerateBoolParameter(
                IsOffEventActionEnableParameterFormat, index, ruleParameter.IsOffEventActionEnable, parameters);
            IntelligentAdminTranslater.GenerateBoolParameter(
                IsDetectActionEnableParameterFormat, index, ruleParameter.IsDetectActionEnable, parameters);
            IntelligentAdminTranslater.GenerateBoolParameter(
                IsSendMailEnableParameterFormat, index, ruleParameter.IsSendMailEnable, parameters);
            // The device outputs go through the int generator rather than the bool one, with one
            // value for the on event and one for the off event.
            IntelligentAdminTranslater.GenerateIntParameter(
                DeviceOutputOnEventParameterFormat, index, ruleParameter.DeviceOutputOnEvent, parameters);
            IntelligentAdminTranslater.GenerateIntParameter(
                DeviceOutputOffEventParameterFormat, index, ruleParameter.DeviceOutputOffEvent, parameters);
            IntelligentAdminTranslater.GenerateBoolParameter(
                IsVideoRecordingEnableParameterFormat, index, ruleParameter.IsVideoRecordingEnable, parameters);
        }
        #endregion
        #endregion
    }
}
