/*
 * Translates camera admin settings between the comma-separated parameter codes of the camera's
 * HTTP interface and the model objects the UI works with. Initialize must run first. From the
 * camera type flags it builds shared static state: the list of codes to request and a
 * code-to-setter dictionary for the main settings, plus a fixed pair of codes and handlers for the
 * optional light settings. The two request methods join those lists into request strings. The two
 * parse methods take the reply as parallel key and value arrays, split any "-n" suffix off each
 * key with separateIndex, look up the bare code and pass the value and index to the matching
 * setter, which writes into a freshly built object tree. The public helpers near the end go the
 * other way, turning model values into key/value pairs keyed in the same "code-n" shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static Selnevel.Common.NetWork.ConnectionData;
using Selnevel.Common.Tools;
using Selnevel.Intelligent.Model;
using Selnevel.Intelligent.Util;

//
// ファイル名	：IntelligentAdminTranslater.cs
// 概  要		：高機能FW－管理画面情報翻訳クラス
// 作成日時		：2010/03/18
// 
namespace Selnevel.Intelligent.NetWork.AdminSet
{
    /// <summary>
    /// 高機能FW用：管理画面情報Webパラメータ⇔ＵＩ変換クラス
    /// </summary>
    public class IntelligentAdminTranslater
    {
        #region 定数定義

        /// <summary>
        /// モデル名文字列
        /// </summary>
        private const string MODEL_NAME_PARAM = "ra00";
        /// <summary>
        /// ファームウェアバージョン
        /// </summary>
        private const string FIRMWARE_VERSION_PARAM = "ra01";
        
        /// <summary>
        /// 音声ファイル数
        /// </summary>
        private const int AUDIO_FILE_COUNT_MAX = 3;
        /// <summary>
        /// メールサーバー名
        /// </summary>
        private const string MAIL_SERVER_PARAM = "ic00";
        /// <summary>
        /// メールサーバー数
        /// </summary>
        private const int MAIL_SERVER_COUNT_MAX = 1;
        /// <summary>
        /// アップロード設定
        /// </summary>
        private const string UPLOAD_PARAM = "ja03";

        /// <summary>
        /// プリセット数
        /// </summary>
        private const string PRESET_NUM_PARAM = "ra04";
        /// <summary>
        /// プリセット情報１(パン・チルト・ズーム値あり)
        /// </summary>
        private const string PRESET_DATA_PARAM1 = "ea00,ea01,ea02,ea03,ea04,ea05,ea06,ea07,ea09";
        /// <summary>
        /// プリセット情報(マニュアルフォーカス値)
        /// </summary>
        private const string PRESET_DATA_PARAM_FOCUS = ",ea10";
        /// <summary>
        /// プリセット情報２(ＷＢ・シェーディング 値なし)
        /// </summary>
        private const string PRESET_DATA_PARAM2 = ",ea12,ea13,ea14,ea15,ea16,ea17,ea18";
        /// <summary>
        /// プリセット数（最大）
        /// </summary>
        private const int PRESET_DATA_COUNT_MAX = 64;

        /// <summary>
        /// ホームポジション情報１(パン・チルト・ズーム値あり)
        /// </summary>
        private const string HOME_POSITION_PARAM1 = "db11,db12,db13,db14,db27";
        /// <summary>
        /// ホームポジション情報(マニュアルフォーカス値)
        /// </summary>
        private const string HOME_POSITION_PARAM_FOCUS = ",db28";
        /// <summary>
        /// ホームポジション情報２(ＷＢ・シェーディング 値なし)
        /// </summary>
        private const string HOME_POSITION_PARAM2 = ",db60,db61,db62,db63,db64,db67,db68";
        /// <summary>
        /// ホームポジション数（最大）
        /// </summary>
        private const int HOME_POSITION_COUNT_MAX = 1;

        /// <summary>
        /// 可視エリア
        /// </summary>
        private const string VISIBLE_AREA_PARAM = "db20,db21,db22,db23,db24,db25,db26";
        /// <summary>
        /// 可視エリア数（最大）
        /// </summary>
        private const int VISIBLE_AREA_COUNT_MAX = 1;

        /// <summary>
        /// 高機能ＦＷ有効
        /// </summary>
        private const string INTELLIGENT_VOD_PARAM = "va00";
        /// <summary>
        /// プレセット番号
        /// </summary>
        public const string INTELLIGENT_VOD_PRESET_PARAM = "vc00";
        /// <summary>
        /// ルール設定
        /// </summary>
        private const string INTELLIGENT_VOP_PARAM = "vi00,vi01,vi02,vi04,vi05,vi06,vi09,vi10,vi11,vi12,vi13,vi14,vi15,vi16,vi17,vi18,vi19,vi20,vi21,vi22,vi23,vi32,vi40,vi43,vi44,vi45,vi50,vj30,vj31,vj32,vj90,vj92,vj93,vj94";
        /// <summary>
        /// ルール設定数（最大）
        /// </summary>
        private const int INTELLIGENT_VOP_COUNT_MAX = 15;
        /// <summary>
        /// fopt設定(ルール機能に登録可能な数だけ展開して文字列にして渡す。
        /// 使用する変数：vi50-1、vi50-2、vi50-3、・・・vi50-15)
        /// </summary>
        private const string FOPFT_PARAM = "vi50-{0}";

        /// <summary>
        /// ライト自動リセット
        /// </summary>
        private const string LIGHT_RESET_ENABLE_PARAM = "vc01";
        /// <summary>
        /// ライト設定値
        /// </summary>
        private const string LIGHT_RESET_VALUE_PARAM = "vc02";
        /// <summary>
        /// 録画設定
        /// </summary>
        private const string RECORDING_ACTION = "ev00";
        /// <summary>
        /// SDカード保存
        /// </summary>
        private const string SD_ACTION = "sd00";

        #endregion

        #region メンバ変数

        /// <summary>
        /// リクエスト用パラメータ一覧（カメラ情報全取得パラメータ）
        /// </summary>
        private static string[] allParameters;

        /// <summary>
        /// 解析処理ディクショナリ
        /// </summary>
        private static Dictionary<string, IntelligentAdminTranslater.setParameterDelegate> parseDictionary;

        /// <summary>
        /// リクエスト用パラメータ一覧（追加オプション取得パラメータ）
        /// </summary>
        private static string[] optionParameters;

        /// <summary>
        /// 解析処理ディクショナリ(追加オプション)
        /// </summary>
        private static Dictionary<string, Action<string, IntelligentOptionSetting>> optionParseDictionary;

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Initialize( CameraType cameraType)
        {
            // Each call rebuilds all four static tables, so a later call with another camera type
            // replaces what earlier callers relied on. The request list and the parse dictionary
            // are built from the same flag tests. With CameraType.AdjustSpecial both gain the
            // manual focus codes ea10 and db28. With CameraType.PTZ both gain the visible area
            // codes db20 to db26 and vc00. This keeps every requested code matched by a handler,
            // and the two builders must be changed together for that to keep holding.
            allParameters = generateAllParameters(cameraType);
            parseDictionary = generateParseDictionary(cameraType);
            // The option tables do not depend on cameraType. They always hold the two light codes
            // vc01 and vc02, so the order of these two lines relative to the first two does not
            // matter.
            optionParameters = generateOptionParameters();
            optionParseDictionary = generateOptionParseDictionary();
        }

        /// <summary>
        /// 全パラメータ取得用Web文字列生成
        /// </summary>
        /// <returns>HTTPで使う、管理画面パラメータ取得用文字列</returns>
        public static string GenerateGetAllSettingsParameter()
        {
            // Some elements of allParameters are already comma-joined groups, such as the preset
            // list and the rule list, so joining with commas yields one flat code list. For a
            // camera with neither AdjustSpecial nor PTZ the result holds 70 codes, starting
            // "ra00,ra01,ic00,ja03,ev00,sd00,ra04,ea00,...". With both flags it holds 80. Called
            // before Initialize, this passes a null array to string.Join, which throws
            // ArgumentNullException.
            return string.Join(",", allParameters);
        }

        /// <summary>
        /// 管理画面追加オプションパラメータ取得用Web文字列生成
        /// </summary>
        /// <returns>HTTPで使う、管理画面追加オプションパラメータ取得用文字列</returns>
        public static string GenerateGetOptionSettingParameter()
        {
            // After Initialize this gives "vc01,vc02", in the order set by
            // generateOptionParameters. Before Initialize, optionParameters is null and
            // string.Join throws ArgumentNullException.
            return string.Join(",", optionParameters);
        }

        /// <summary>
        /// 全パラメータ取得結果文字列（Webパラメータ）を、管理画面情報クラスオブジェクトへ変換
        /// </summary>
        /// <param name="items">Webパラメータ（識別文字部分）;配列の順序は、イメージパラメータ用文字列と、対応していること</param>
        /// <param name="parameters">Webパラメータ（値部分）;配列の順序は、イメージパラメータ用文字列と、対応していること</param>
        /// <returns>管理画面情報クラスオブジェクト</returns>
        public static IntelligentAllParameters ParseGetAllSettingParameter( string[] items, string[] parameters)
        {
            // A fresh result tree is built on every call. Codes missing from the reply therefore
            // keep whatever defaults these constructors and CreateList give them, not values from
            // an earlier parse. The managers must exist before the loop because every setter
            // reaches into them without creating them.
            IntelligentAllParameters intelligentAllParameters = new IntelligentAllParameters();
            intelligentAllParameters.RuleManager = new IntelligentRuleManager();
            // Fifteen rule slots and sixty-four preset slots are created before any setter runs,
            // matching INTELLIGENT_VOP_COUNT_MAX and PRESET_DATA_COUNT_MAX. The indexed setters
            // fetch a slot through Get or GetPreset and drop the value whenever that lookup
            // returns null, so a slot must exist here for its values to be kept.
            intelligentAllParameters.RuleManager.CreateList(INTELLIGENT_VOP_COUNT_MAX);
            intelligentAllParameters.PresetManager = new IntelligentPresetManager();
            // The home position and the visible area are single objects rather than slots, so
            // their setters ignore the index. The home position's PresetNumber is set to -1 here,
            // and none of the setters in this class change it afterwards.
            intelligentAllParameters.PresetManager.HomePosition = new IntelligentPresetInfo();
            intelligentAllParameters.PresetManager.HomePosition.PresetNumber = -1;
            intelligentAllParameters.PresetManager.CreateList(IntelligentAdminTranslater.PRESET_DATA_COUNT_MAX);
            intelligentAllParameters.PresetManager.VisibleArea = new VisibleAreaInfo();
            
            // items and parameters are read pairwise by position, so parameters must be at least
            // as long as items; a shorter parameters array makes parameters[i] throw
            // IndexOutOfRangeException. An empty items array skips the loop and still returns the
            // initialised tree, after the two rule manager calls below have run on it.
            int count = items.Length;
            for (int i = 0; i < count; i++)
            {
                string separetedItem;
                int index;
                // A key such as "ea01-5" becomes the code "ea01" with index 5, and a key with no
                // dash gives index -1. A suffix that is not an integer makes int.Parse inside
                // separateIndex throw FormatException. That call is outside the try block, so such
                // a key ends the whole parse.
                separateIndex(items[i], out separetedItem, out index);
                IntelligentAdminTranslater.setParameterDelegate func = null;
                try
                {
                    // Codes the dictionary does not hold raise KeyNotFoundException and are
                    // skipped without touching the result; ea10 on a camera type without
                    // AdjustSpecial is one case. Only that exception is caught. If Initialize
                    // never ran, parseDictionary is null and the indexer throws
                    // NullReferenceException, which propagates to the caller.
                    func = parseDictionary[separetedItem];
                }
                catch (KeyNotFoundException)
                {
                    continue;
                }
                // Every entry that generateParseDictionary adds is a non-null method group, so
                // this check is a second guard behind the lookup.
                if (func != null)
                {
                    // Exceptions from a setter are outside the try block and stop the parse. One
                    // example is the FormatException from int.Parse when setUploadAction,
                    // setRecordingAction, setSdAction or setPresetNum meets empty or non-numeric
                    // text. When the same code and index appear twice, the later pair overwrites
                    // the earlier value, because each setter is a plain assignment.
                    func(intelligentAllParameters, parameters[i], index);
                }
            }
            // IPカメラのRuleListを確定
            intelligentAllParameters.RuleManager.CloneCameraRuleList();
            // 空き番の解消
            intelligentAllParameters.RuleManager.SetInitialState();

            // The tree is returned only after both rule manager calls have run on the fully
            // applied rule list. A setter exception leaves the method before this point, so
            // callers never receive a partly parsed tree.
            return intelligentAllParameters;
        }

        /// <summary>
        /// 追加設定パラメータ用Web文字列を、管理画面情報クラスオブジェクトへ変換
        /// </summary>
        /// <param name="items">Webパラメータ（識別文字部分）;配列の順序は、イメージパラメータ用文字列と、対応していること</param>
        /// <param name="parameters">Webパラメータ（値部分）;配列の順序は、イメージパラメータ用文字列と、対応していること</param>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        public static void ParseOptionSettingParameter(string[] items, string[] parameters,
                                                            IntelligentAllParameters intelligentAllParameters)
        {
            // A new option object is built here and assigned to CameraOptionSetting at the end, so
            // values from a previous option parse are not merged in. Codes missing from this reply
            // leave the new object's defaults.
            IntelligentOptionSetting intelligentOptionSetting = new IntelligentOptionSetting();

            // items and parameters are paired by position as in ParseGetAllSettingParameter. A
            // parameters array shorter than items throws IndexOutOfRangeException, and that access
            // is outside the try block.
            int count = items.Length;
            for (int i = 0; i < count; i++)
            {
                string separetedItem;
                int index;
                // The option handlers take only the value and the target, so a "-n" suffix on an
                // option key does not change which field is written. The suffix is still read by
                // int.Parse, and non-numeric text there throws FormatException, which is not
                // caught.
                separateIndex(items[i], out separetedItem, out index);
                Action<string, IntelligentOptionSetting> func = null;
                try
                {
                    // Unlike the main parse, this catch takes any exception. An unknown code and a
                    // null optionParseDictionary (Initialize not yet run) both just skip the item,
                    // and in the second case the result holds only defaults.
                    func = optionParseDictionary[separetedItem];
                }
                catch
                {
                    continue;
                }
                if (func != null)
                {
                    // Exceptions thrown inside a handler are not caught, for example
                    // FormatException from int.Parse on non-numeric vc01 or vc02 text. In that
                    // case the assignment below is never reached, so CameraOptionSetting keeps its
                    // previous object.
                    func(parameters[i], intelligentOptionSetting);
                }
            }

            // intelligentAllParameters is dereferenced only here, after the loop, so it must be
            // non-null. The whole option object is replaced rather than updated field by field.
            intelligentAllParameters.CameraOptionSetting = intelligentOptionSetting;
        }

        /// <summary>
        /// 文字列からインデックスを切り出す
        /// </summary>
        /// <param name="item">切出元文字列</param>
        /// <param name="separetedItem">切出された文字列</param>
        /// <param name="index">切出された数値</param>
        protected static void separateIndex(string item, out string separetedItem, out int index)
        {
            // Splits on every dash: "vi50-3" gives ["vi50","3"] and "abc" gives ["abc"]. "a-1-2"
            // gives three parts, of which only the first two are read, so the index is 1. An empty
            // item yields [""], giving an empty code and index -1. A null item throws
            // NullReferenceException at this call.
            string[] itemAndIndex = item.Split(new char[] { '-' });
            separetedItem = itemAndIndex[0];
            // -がふくまれていない場合、index無しで処理
            if (2 > itemAndIndex.Length)
            {
                // -1 stands for a key without a suffix. The indexed setters pass it unchanged to
                // Get or GetPreset, and the single-value setters ignore it.
                index = -1;
                return;
            }
            // A non-numeric or empty suffix, as in "ea01-" or "ea01-x", throws FormatException,
            // and a number outside int range throws OverflowException. Neither parse method
            // catches these around this call.
            index = int.Parse(itemAndIndex[1]);
        }

        /// <summary>
        /// 全パラメータ配列を生成
        /// </summary>
        /// <returns>全パラメータ配列</returns>
        protected static string[] generateAllParameters(CameraType cameraType)
        {
            // The list order fixes the order of codes in the request string. The seven single
            // codes come first, then the preset group, the home position group, the optional
            // visible area group, the va00 enable flag, the optional vc00, and finally the rule
            // group.
            List<string> param = new List<string>();
            param.Add(IntelligentAdminTranslater.MODEL_NAME_PARAM);
            param.Add(IntelligentAdminTranslater.FIRMWARE_VERSION_PARAM);
            param.Add(IntelligentAdminTranslater.MAIL_SERVER_PARAM);
            param.Add(IntelligentAdminTranslater.UPLOAD_PARAM);
            param.Add(IntelligentAdminTranslater.RECORDING_ACTION);
            param.Add(IntelligentAdminTranslater.SD_ACTION);
            param.Add(IntelligentAdminTranslater.PRESET_NUM_PARAM);

            // The preset group is built by concatenation. The focus part and the second part both
            // start with a comma, so with AdjustSpecial the string runs
            // "...,ea07,ea09,ea10,ea12,..." and without it "...,ea07,ea09,ea12,...". That is 17 or
            // 16 codes, added as one list element that the final join leaves intact.
            string preset_param = IntelligentAdminTranslater.PRESET_DATA_PARAM1;
            // Convert.ToBoolean on the masked enum is true when the AND leaves any nonzero value,
            // so this tests whether the AdjustSpecial bit is set in cameraType. The same test
            // guards ea10 in generateParseDictionary and must stay in step with this one.
            if (Convert.ToBoolean(CameraType.AdjustSpecial& cameraType))
                preset_param = preset_param + IntelligentAdminTranslater.PRESET_DATA_PARAM_FOCUS;
            preset_param = preset_param + IntelligentAdminTranslater.PRESET_DATA_PARAM2;
            param.Add(preset_param);

            // Built the same way as the preset group: db11 to db14 and db27, then db28 only for
            // AdjustSpecial, then db60 to db64, db67 and db68. That gives 12 codes, or 13 with the
            // flag.
            string home_position_param = IntelligentAdminTranslater.HOME_POSITION_PARAM1;
            if (Convert.ToBoolean(CameraType.AdjustSpecial & cameraType))
                home_position_param = home_position_param + IntelligentAdminTranslater.HOME_POSITION_PARAM_FOCUS;
            home_position_param = home_position_param + IntelligentAdminTranslater.HOME_POSITION_PARAM2;
            param.Add(home_position_param);

            // Visible area codes db20 to db26 are requested only when the PTZ bit is set, matching
            // the handlers registered under the same test.
            if (Convert.ToBoolean(CameraType.PTZ  & cameraType))
                param.Add(IntelligentAdminTranslater.VISIBLE_AREA_PARAM);

            param.Add(IntelligentAdminTranslater.INTELLIGENT_VOD_PARAM);
            // vc00 sits between the va00 enable flag and the rule group and, like the visible
            // area, is requested only for PTZ cameras.
            if (Convert.ToBoolean(CameraType.PTZ & cameraType))
                param.Add(IntelligentAdminTranslater.INTELLIGENT_VOD_PRESET_PARAM);
            // The rule group holds 34 codes, from vi00 to vj94, and each has a handler in
            // generateParseDictionary. The rule setters pick the slot by the index that
            // separateIndex takes from the reply key.
            param.Add(IntelligentAdminTranslater.INTELLIGENT_VOP_PARAM);
            // The array has 11 elements without PTZ and 13 with it. The number of codes after
            // joining ranges from 70 to 80, because the groups expand at the commas they already
            // hold.
            return param.ToArray();
        }

        /// <summary>
        /// 管理画面取得用解析ディクショナリを生成
        /// </summary>
        /// <returns>管理画面取得値解析ディクショナリ</returns>
        protected static Dictionary<string, IntelligentAdminTranslater.setParameterDelegate> generateParseDictionary( CameraType cameraType)
        {
            // Keys are bare codes without a "-n" suffix, since ParseGetAllSettingParameter strips
            // the suffix before lookup. Dictionary.Add throws ArgumentException on a repeated key,
            // so each code may be registered once.
            Dictionary<string, IntelligentAdminTranslater.setParameterDelegate> dict = new Dictionary<string, IntelligentAdminTranslater.setParameterDelegate>();
            dict.Add(IntelligentAdminTranslater.MODEL_NAME_PARAM, setModelName);
            dict.Add(IntelligentAdminTranslater.FIRMWARE_VERSION_PARAM, setFirmWareVersion);
            dict.Add(IntelligentAdminTranslater.MAIL_SERVER_PARAM, setMailServer);
            dict.Add(IntelligentAdminTranslater.UPLOAD_PARAM, setUploadAction);
            dict.Add(IntelligentAdminTranslater.RECORDING_ACTION, setRecordingAction);
            dict.Add(IntelligentAdminTranslater.SD_ACTION, setSdAction);
            dict.Add(IntelligentAdminTranslater.PRESET_NUM_PARAM, setPresetNum);
            // The preset handlers from ea00 on write into the preset slot chosen by the index.
            // Each code here must also appear in the preset constants that generateAllParameters
            // joins, or its value is never requested.
            dict.Add("ea00", setPresetApply);
            dict.Add("ea01", setPresetNameAscii);
            dict.Add("ea02", setPresetNameUnicode);
            dict.Add("ea03", setPresetCameraNum);
            dict.Add("ea04", setPresetPan);
            dict.Add("ea05", setPresetTilt);
            dict.Add("ea06", setPresetZoom);
            dict.Add("ea07", setPresetBrightness);
            dict.Add("ea09", setPresetFocusMode);
            // ea10 is registered under the same AdjustSpecial test used when building the request.
            // Without the flag, a returned ea10 value is skipped as unknown.
            if (Convert.ToBoolean(CameraType.AdjustSpecial & cameraType))
                dict.Add("ea10", setPresetManualFocus);
            dict.Add("ea12", setPresetShade);
            dict.Add("ea13", setPresetWhiteBalance);
            dict.Add("ea14", setPresetRGain);
            dict.Add("ea15", setPresetBGain);
            dict.Add("ea16", setPresetShadeMode);
            // In the preset group, ea16 is the shading mode, ea17 the defog mode and ea18 the
            // defog value. In the home group, db67 is the defog value and db68 the defog mode, so
            // the two groups order these codes differently.
            dict.Add("ea17", setPresetDefogMode);
            dict.Add("ea18", setPresetDefog);
            // The handlers from db11 on write into the single HomePosition object rather than a
            // slot, so any index on these keys is ignored.
            dict.Add("db11", setHomePan);
            dict.Add("db12", setHomeTilt);
            dict.Add("db13", setHomeZoom);
            dict.Add("db14", setHomeBrightness);
            dict.Add("db27", setHomeFocusMode);
            if (Convert.ToBoolean(CameraType.AdjustSpecial & cameraType))
                dict.Add("db28", setHomeManualFocus);
            dict.Add("db60", setHomeShade);
            dict.Add("db61", setHomeWhiteBalance);
            dict.Add("db62", setHomeRGain);
            dict.Add("db63", setHomeBGain);
            dict.Add("db64", setHomeShadeMode);
            dict.Add("db67", setHomeDefog);
            dict.Add("db68", setHomeDefogMode);
            // Visible area handlers are added only for PTZ cameras. For other types, db20 to db26
            // are neither requested nor parsed.
            if (Convert.ToBoolean(CameraType.PTZ  & cameraType))
            {
                dict.Add("db20", setVisibleAreaApply);
                dict.Add("db21", setVisibleAreaTop);
                dict.Add("db22", setVisibleAreaBottom);
                dict.Add("db23", setVisibleAreaLeft);
                dict.Add("db24", setVisibleAreaRight);
                dict.Add("db25", setVisibleAreaTele);
                dict.Add("db26", setVisibleAreaWide);
            }
            // va00 sets the rule manager's overall enable flag. vc00, registered only for PTZ
            // cameras, sets its preset number.
            dict.Add(IntelligentAdminTranslater.INTELLIGENT_VOD_PARAM, setIntelligentEnable);
            if (Convert.ToBoolean(CameraType.PTZ & cameraType))
                dict.Add(IntelligentAdminTranslater.INTELLIGENT_VOD_PRESET_PARAM, setIntelligentPreset);
            // From vi00 on, every handler writes into the rule slot returned by
            // ruleManager.Get(index). Fifteen slots are created per parse, and a value for an
            // index that Get returns null for is dropped.
            dict.Add("vi00", setIntelligentRuleEnable);
            dict.Add("vi01", setIntelligentRuleNameAscii);
            dict.Add("vi02", setIntelligentRuleNameUnicode);
            dict.Add("vi04", setIntelligentRuleColor);
            dict.Add("vi05", setIntelligentRuleSettingToolInfo);
            dict.Add("vi06", setIntelligentRulePriority);
            dict.Add("vi09", setIntelligentRuleDetection);
            dict.Add("vi10", setIntelligentRuleRegionCoveredMin);
            dict.Add("vi11", setIntelligentRuleRegionCoveredMax);
            dict.Add("vi12", setIntelligentRuleObjectCoveredMin);
            dict.Add("vi13", setIntelligentRuleObjectCoveredMax);
            dict.Add("vi14", setIntelligentRuleObjectSizeMin);
            dict.Add("vi15", setIntelligentRuleObjectSizeMax);
            dict.Add("vi16", setIntelligentRuleExistenceTimeMin);
            dict.Add("vi17", setIntelligentRuleExistenceTimeMax);
            dict.Add("vi18", setIntelligentRuleAppearanceRatioMin);
            dict.Add("vi19", setIntelligentRuleAppearanceRatioMax);
            dict.Add("vi20", setIntelligentRuleObjectCountMin);
            dict.Add("vi21", setIntelligentRuleObjectCountMax);
            dict.Add("vi22", setIntelligentRuleOverlayRatioMin);
            dict.Add("vi23", setIntelligentRuleOverlayRatioMax);
            dict.Add("vi32", setIntelligentRulePixelBlockPoints);
            dict.Add("vi40", setIntelligentRuleUserRuleID);
            dict.Add("vi43", setDirectionOfPassing);
            dict.Add("vi44", setPositionOfPassingCriteria);
            dict.Add("vi45", setTrackSize);
            // vi50 is the bare code that "vi50-{0}" keys built from FOPFT_PARAM reduce to after
            // separateIndex. For example, "vi50-3" reaches setIntelligentRuleFopt with index 3.
            dict.Add("vi50", setIntelligentRuleFopt);
            dict.Add("vj30", setIntelligentRuleOnEventActionEnable);
            dict.Add("vj31", setIntelligentRuleOffEventActionEnable);
            dict.Add("vj32", setIntelligentRuleDetectActionEnable);
            dict.Add("vj90", setIntelligentRuleSendMailEnable);
            dict.Add("vj92", setDeviceOutputOnEvent);
            dict.Add("vj93", setDeviceOutputOffEvent);
            dict.Add("vj94", setIsVideoRecordingEnable);
            // Without either flag the dictionary holds 70 entries, one per requested code.
            // AdjustSpecial adds 2 and PTZ adds 8, giving 80 with both, the same counts as the
            // joined request string.
            return dict;
        }

        /// <summary>
        /// 追加設定取得用解析ディクショナリを生成
        /// </summary>
        /// <returns>追加設定取得値解析ディクショナリ</returns>
        protected static Dictionary<string, Action<string, IntelligentOptionSetting>> generateOptionParseDictionary()
        {
            // The handlers here take only the value and the target, matching Action<string,
            // IntelligentOptionSetting>. Their two keys are exactly the two codes that
            // generateOptionParameters requests.
            return new Dictionary<string, Action<string, IntelligentOptionSetting>>()
            {
                {LIGHT_RESET_ENABLE_PARAM, setLightResetEnable},
                {LIGHT_RESET_VALUE_PARAM, setLightResetValue}
            };
        }

        /// <summary>
        /// 追加設定取得用Web文字列を生成
        /// </summary>
        /// <returns>追加設定取得用パラメータ配列</returns>
        protected static string[] generateOptionParameters()
        {
            // Returns the two light codes in a fixed order, vc01 then vc02. A new array is built
            // on every call.
            return new List<string>()
            {
                LIGHT_RESET_ENABLE_PARAM,
                LIGHT_RESET_VALUE_PARAM,
            }.ToArray();
        }

        /// <summary>
        /// 機種名取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setModelName(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The model name is stored as raw text with no parsing, and null or empty text
            // overwrites too. The index is ignored.
            intelligentAllParameters.ModelName = parameter;
        }

        /// <summary>
        /// ファームウェアバージョン取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setFirmWareVersion(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The firmware version is stored verbatim like the model name, with no format check on
            // the text.
            intelligentAllParameters.FirmwareVersion= parameter;
        }

        /// <summary>
        /// 音声ファイル取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setAudioFile(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            if (null == parameter||
                0>index
                )
            {
                return;
            }

            intelligentAllParameters.AudioFile[index] = parameter;
        }

        /// <summary>
        /// メールサーバー名取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setMailServer(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The mail server name is copied as is. Only one value is held, so a suffixed key
            // writes to the same field.
            intelligentAllParameters.MailServer = parameter;
        }

        /// <summary>
        /// アップロード設定取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setUploadAction(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // There is no empty check here: empty or non-numeric text throws FormatException out
            // of ParseGetAllSettingParameter. The number is kept as an int, not a flag, so values
            // other than 0 and 1 pass through unchanged.
            intelligentAllParameters.UploadAction = int.Parse(parameter);

        }

        /// <summary>
        /// 録画設定取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setRecordingAction(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // int.Parse followed by Convert.ToBoolean maps "0" to false and any other integer,
            // such as "1" or "2", to true. Empty text throws FormatException because there is no
            // guard.
            intelligentAllParameters.RecordingAction = Convert.ToBoolean(int.Parse(parameter));

        }

        /// <summary>
        /// SDカード保存設定取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setSdAction(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Same conversion as the recording flag: "0" gives false, any other integer gives
            // true, and empty text throws.
            intelligentAllParameters.SdAction = Convert.ToBoolean(int.Parse(parameter));
        }

        /// <summary>
        /// プリセット数取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetNum(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The registered count is stored as parsed, independent of the 64 slots that
            // CreateList made. Empty text throws FormatException because there is no guard.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            // プリセット数取得値セット
            presetManager.RegisterdPresetCount = int.Parse(parameter);
        }

        /// <summary>
        /// プリセット有効/無効取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetApply(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            // When GetPreset returns null for this index the value is dropped and parsing carries
            // on. The same lookup and early return open every preset setter below.
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // 有効/無効
            if (string.IsNullOrEmpty(parameter))
            {
                // Empty text clears the flag rather than leaving it. The numeric preset setters
                // below behave differently and keep the current value when the text is empty.
                presetInfo.IsApply = false;
            }
            else
            {
                // Any nonzero integer turns the preset on. Non-numeric text throws
                // FormatException.
                presetInfo.IsApply = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        /// <summary>
        /// プリセット名（ASCII）取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetNameAscii(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Names are stored without conversion, so null or empty text also overwrites the
            // slot's name. The ASCII and Unicode names go to separate fields, PresetName and
            // PresetNameML.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // プリセット名（ASCII）セット
            presetInfo.PresetName = parameter;
        }

        /// <summary>
        /// プリセット名（Unicode）取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetNameUnicode(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Written unconditionally like the ASCII name, so an empty ea02 value clears
            // PresetNameML.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // プリセット名（Unicode）セット
            presetInfo.PresetNameML = parameter;
        }

        /// <summary>
        /// カメラNo.取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetCameraNum(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The camera number is parsed only when text is present. Empty text leaves the slot's
            // current value.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // カメラ番号
            if (!string.IsNullOrEmpty(parameter))
            {
                // カメラNo.取得値セット
                presetInfo.CameraNum = int.Parse(parameter);
            }
        }

        /// <summary>
        /// パン取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetPan(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Pan goes through DoubleForVBAdminTools.Parse and UtilConverter.RoundToInt rather
            // than int.Parse. The stored value is whatever integer that rounding helper produces
            // from the text the double parser accepts.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // パン値
            if (!string.IsNullOrEmpty(parameter))
            {
                // パン取得値セット
                presetInfo.Pan = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// チルト取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetTilt(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Same double-then-round path as pan. Empty text leaves Tilt unchanged.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // チルト値
            if (!string.IsNullOrEmpty(parameter))
            {
                // チルト取得値セット
                presetInfo.Tilt = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// ズーム取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetZoom(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // ズーム値
            if (!string.IsNullOrEmpty(parameter))
            {
                // Zoom uses the same conversion as pan and tilt, so all three position values
                // share one number format.
                presetInfo.Zoom = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// 明るさ取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetBrightness(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Brightness, unlike the position values, must be plain integer text for int.Parse.
            // Text with a decimal point such as "1.5" throws FormatException.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // 明るさ値
            if (!string.IsNullOrEmpty(parameter))
            {
                // 明るさ取得値セット
                presetInfo.Brightness = int.Parse(parameter);
            }
        }

        /// <summary>
        /// フォーカス設定(AF/MF)取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetFocusMode(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The integer is cast straight to PTZInfo.FocusMode. An enum cast does not check that
            // the number names a defined member, so an unknown number is stored as is.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // フォーカス
            if (!string.IsNullOrEmpty(parameter))
            {
                // フォーカス設定(AF/MF)値取得値セット
                presetInfo.Focus = (PTZInfo.FocusMode)int.Parse(parameter);
            }
        }

        /// <summary>
        /// マニュアルフォーカス値取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetManualFocus(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Registered only for AdjustSpecial cameras, so for other types FocusValue keeps its
            // default after a parse.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // マニュアルフォーカス値
            if (!string.IsNullOrEmpty(parameter))
            {
                // マニュアルフォーカス値取得値セット
                presetInfo.FocusValue = int.Parse(parameter);
            }
        }

        /// <summary>
        /// シェーディング補正取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetShade(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Cast from int to PTZInfo.ShadeCorrectionMode with no check for defined members, as
            // with the focus mode.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // シェーディング
            if (!string.IsNullOrEmpty(parameter))
            {
                // シェーディング補正値取得値セット
                presetInfo.ShadeCorrection = (PTZInfo.ShadeCorrectionMode)int.Parse(parameter);
            }
        }

        /// <summary>
        /// ホワイトバランス設定取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetWhiteBalance(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The white balance mode is a plain integer cast to PTZInfo.WhiteBalanceMode. The R
            // and B gain offsets that follow are separate integer fields.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // ホワイトバランス
            if (!string.IsNullOrEmpty(parameter))
            {
                // ホワイトバランス設定値取得値セット
                presetInfo.WhiteBalance = (PTZInfo.WhiteBalanceMode)int.Parse(parameter);
            }
        }

        /// <summary>
        /// RゲインオフセットWB取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetRGain(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The R gain offset is stored as parsed. Negative text such as "-3" is accepted by
            // int.Parse.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // Rゲイン
            if (!string.IsNullOrEmpty(parameter))
            {
                // RゲインオフセットWB取得値セット
                presetInfo.WhiteBalanceRGain = int.Parse(parameter);
            }
        }

        /// <summary>
        /// BゲインオフセットWB取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetBGain(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Same handling as the R gain, written to WhiteBalanceBGain.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // Bゲイン
            if (!string.IsNullOrEmpty(parameter))
            {
                // BゲインオフセットWB取得値セット
                presetInfo.WhiteBalanceBGain = int.Parse(parameter);
            }
        }

        /// <summary>
        /// シェーディング補正モード取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetShadeMode(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Enum.Parse accepts either a member name or numeric text, so "1" and the name of the
            // member with value 1 give the same result. Numeric text outside the defined members
            // is still accepted, while any other unknown text throws ArgumentException.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // シェーディング
            if (!string.IsNullOrEmpty(parameter))
            {
                // シェーディング補正モード値取得値セット
                presetInfo.ShadeMode = (IntelligentPresetInfo.ShadeAutoMode)Enum.Parse(typeof(IntelligentPresetInfo.ShadeAutoMode), parameter);
            }
        }

        /// <summary>
        /// デフォグ補正取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetDefog(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The defog value is a plain integer from ea18. Its mode comes from ea17 through
            // setPresetDefogMode and Enum.Parse.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // デフォグ
            if (!string.IsNullOrEmpty(parameter))
            {
                // デフォグ補正値値取得値セット
                presetInfo.DefogCorrection = int.Parse(parameter);
            }
        }

        /// <summary>
        /// デフォグ補正モード取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPresetDefogMode(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Reached through ea17 and parsed with Enum.Parse into
            // IntelligentPresetInfo.DefogAutoMode, so both names and numbers are accepted.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.GetPreset(index);
            if (null == presetInfo)
            {
                return;
            }

            // デフォグ補正モード
            if (!string.IsNullOrEmpty(parameter))
            {
                // デフォグ補正モード値取得値セット
                presetInfo.DefogAMode = (IntelligentPresetInfo.DefogAutoMode)Enum.Parse(typeof(IntelligentPresetInfo.DefogAutoMode), parameter);
            }
        }

        /// <summary>
        /// パン取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomePan(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The home position setters mirror the preset setters but always target
            // presetManager.HomePosition, so the index is ignored. ParseGetAllSettingParameter
            // creates HomePosition before its loop, so this null check does not trip on that path.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // パン値
            if (!string.IsNullOrEmpty(parameter))
            {
                // パン取得値セット
                presetInfo.Pan = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// チルト取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeTilt(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Tilt uses the same double-then-round path as the preset tilt.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // チルト値
            if (!string.IsNullOrEmpty(parameter))
            {
                // チルト取得値セット
                presetInfo.Tilt = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// ズーム取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeZoom(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // ズーム値
            if (!string.IsNullOrEmpty(parameter))
            {
                // Home zoom is converted through the double parser and RoundToInt, as for presets.
                presetInfo.Zoom = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// 明るさ取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeBrightness(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Home brightness needs plain integer text. Empty text leaves the value set at
            // construction.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // 明るさ値
            if (!string.IsNullOrEmpty(parameter))
            {
                // 明るさ取得値セット
                presetInfo.Brightness = int.Parse(parameter);
            }
        }

        /// <summary>
        /// フォーカス設定(AF/MF)取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeFocusMode(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Enum cast without any check for defined members, as in setPresetFocusMode.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // フォーカス
            if (!string.IsNullOrEmpty(parameter))
            {
                // フォーカス設定(AF/MF)値取得値セット
                presetInfo.Focus = (PTZInfo.FocusMode)int.Parse(parameter);
            }
        }

        /// <summary>
        /// マニュアルフォーカス値取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeManualFocus(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Reached only when db28 is registered, which needs the AdjustSpecial flag.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // マニュアルフォーカス値
            if (!string.IsNullOrEmpty(parameter))
            {
                // マニュアルフォーカス値取得値セット
                presetInfo.FocusValue = int.Parse(parameter);
            }
        }

        /// <summary>
        /// シェーディング補正取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeShade(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Same cast to PTZInfo.ShadeCorrectionMode as the preset shading setter.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // シェーディング
            if (!string.IsNullOrEmpty(parameter))
            {
                // シェーディング補正値取得値セット
                presetInfo.ShadeCorrection = (PTZInfo.ShadeCorrectionMode)int.Parse(parameter);
            }
        }

        /// <summary>
        /// ホワイトバランス設定取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeWhiteBalance(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Same cast to PTZInfo.WhiteBalanceMode as the preset white balance setter.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // ホワイトバランス
            if (!string.IsNullOrEmpty(parameter))
            {
                // ホワイトバランス設定値取得値セット
                presetInfo.WhiteBalance = (PTZInfo.WhiteBalanceMode)int.Parse(parameter);
            }
        }

        /// <summary>
        /// RゲインオフセットWB取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeRGain(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // Rゲイン
            if (!string.IsNullOrEmpty(parameter))
            {
                // RゲインオフセットWB取得値セット
                presetInfo.WhiteBalanceRGain = int.Parse(parameter);
            }
        }

        /// <summary>
        /// BゲインオフセットWB取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeBGain(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // Bゲイン
            if (!string.IsNullOrEmpty(parameter))
            {
                // BゲインオフセットWB取得値セット
                presetInfo.WhiteBalanceBGain = int.Parse(parameter);
            }
        }

        /// <summary>
        /// シェーディング補正モード取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeShadeMode(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Enum.Parse takes a name or a number, as for the preset shading mode.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // シェーディング
            if (!string.IsNullOrEmpty(parameter))
            {
                // シェーディング補正モード値取得値セット
                presetInfo.ShadeMode = (IntelligentPresetInfo.ShadeAutoMode)Enum.Parse(typeof(IntelligentPresetInfo.ShadeAutoMode), parameter);
            }
        }

        /// <summary>
        /// デフォグ補正取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeDefog(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Reached through db67 for the home position, while the preset defog value arrives
            // through ea18.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // デフォグ
            if (!string.IsNullOrEmpty(parameter))
            {
                // デフォグ補正値値取得値セット
                presetInfo.DefogCorrection = int.Parse(parameter);
            }
        }

        /// <summary>
        /// デフォグ補正モード取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setHomeDefogMode(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Reached through db68. Enum.Parse takes a name or a number.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            IntelligentPresetInfo presetInfo = presetManager.HomePosition;
            if (null == presetInfo)
            {
                return;
            }

            // デフォグ補正モード
            if (!string.IsNullOrEmpty(parameter))
            {
                // デフォグ補正モード値取得値セット
                presetInfo.DefogAMode = (IntelligentPresetInfo.DefogAutoMode)Enum.Parse(typeof(IntelligentPresetInfo.DefogAutoMode), parameter);
            }
        }

        /// <summary>
        /// 可視エリア有効/無効取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setVisibleAreaApply(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The visible area setters write into the single VisibleArea object and ignore the
            // index. They are registered only for PTZ cameras.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            VisibleAreaInfo visibleArea = presetManager.VisibleArea;
            if (null == visibleArea)
            {
                return;
            }

            // 有効/無効
            if (string.IsNullOrEmpty(parameter))
            {
                // Empty text switches the area off instead of keeping its previous state.
                visibleArea.IsApply = false;
            }
            else
            {
                visibleArea.IsApply = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        /// <summary>
        /// 可視エリア上取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setVisibleAreaTop(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Each edge and the tele and wide limits use the double parse and RoundToInt path, so
            // they share the pan and tilt number format. Empty text keeps the current value.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            VisibleAreaInfo visibleArea = presetManager.VisibleArea;
            if (null == visibleArea)
            {
                return;
            }

            // 値
            if (!string.IsNullOrEmpty(parameter))
            {
                // Top取得値セット
                visibleArea.Top = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// 可視エリア下取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setVisibleAreaBottom(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Bottom edge from db22, converted like the top edge.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            VisibleAreaInfo visibleArea = presetManager.VisibleArea;
            if (null == visibleArea)
            {
                return;
            }

            // 値
            if (!string.IsNullOrEmpty(parameter))
            {
                // Bottom取得値セット
                visibleArea.Bottom = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// 可視エリア左取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setVisibleAreaLeft(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Left edge from db23, converted like the top edge.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            VisibleAreaInfo visibleArea = presetManager.VisibleArea;
            if (null == visibleArea)
            {
                return;
            }

            // 値
            if (!string.IsNullOrEmpty(parameter))
            {
                // Left取得値セット
                visibleArea.Left = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// 可視エリア右取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setVisibleAreaRight(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Right edge from db24, converted like the top edge.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            VisibleAreaInfo visibleArea = presetManager.VisibleArea;
            if (null == visibleArea)
            {
                return;
            }

            // 値
            if (!string.IsNullOrEmpty(parameter))
            {
                // Right取得値セット
                visibleArea.Right = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// 可視エリアテレ取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setVisibleAreaTele(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Tele limit from db25.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            VisibleAreaInfo visibleArea = presetManager.VisibleArea;
            if (null == visibleArea)
            {
                return;
            }

            // 値
            if (!string.IsNullOrEmpty(parameter))
            {
                // Tele取得値セット
                visibleArea.Tele = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// 可視エリアワイド取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setVisibleAreaWide(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Wide limit from db26, the last code in the visible area group.
            IntelligentPresetManager presetManager = intelligentAllParameters.PresetManager;
            VisibleAreaInfo visibleArea = presetManager.VisibleArea;
            if (null == visibleArea)
            {
                return;
            }

            // 値
            if (!string.IsNullOrEmpty(parameter))
            {
                // Wide取得値セット
                visibleArea.Wide = UtilConverter.RoundToInt(DoubleForVBAdminTools.Parse(parameter));
            }
        }

        /// <summary>
        /// 高機能FW有効/無効取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentEnable(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The null check guards a tree without RuleManager. ParseGetAllSettingParameter always
            // creates one before its loop.
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            if (null == ruleManager)
            {
                return;
            }

            // 有効/無効
            if (string.IsNullOrEmpty(parameter))
            {
                // Empty text disables the rule feature rather than keeping the constructor
                // default.
                ruleManager.IsEnable = false;
            }
            else
            {
                ruleManager.IsEnable = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        /// <summary>
        /// ライト自動リセットON/OFF取得値セット用メソッド
        /// </summary>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="optionSetting">追加設定情報クラスオブジェクト</param>
        protected static void setLightResetEnable(string parameter, IntelligentOptionSetting optionSetting)
        {
            // ParseOptionSettingParameter always creates the target before calling, so this check
            // does not trip on that path.
            if (null == optionSetting)
            {
                return;
            }

            // 有効/無効
            if (string.IsNullOrEmpty(parameter))
            {
                // Empty vc01 text turns the light reset off. Any nonzero integer turns it on.
                optionSetting.LightMeasuresEnable = false;
            }
            else
            {
                optionSetting.LightMeasuresEnable = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        /// <summary>
        /// ライト設定値取得値セット用メソッド
        /// </summary>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="optionSetting">追加設定情報クラスオブジェクト</param>
        protected static void setLightResetValue(string parameter, IntelligentOptionSetting optionSetting)
        {
            if (null == optionSetting)
            {
                return;
            }

            // 値
            if (!string.IsNullOrEmpty(parameter))
            {
                // Empty vc02 text leaves LightResetValue at its default. Non-numeric text throws
                // FormatException, which ParseOptionSettingParameter does not catch.
                int val = int.Parse(parameter);
                optionSetting.LightResetValue = val;
            }
        }

        /// <summary>
        /// プレセット番号取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentPreset(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            if (null == ruleManager)
            {
                return;
            }

            // プリセット
            if (!string.IsNullOrEmpty(parameter))
            {
                // The same preset number goes into both Preset and CameraPreset. Only PTZ cameras
                // register vc00, so for other types both keep their defaults.
                int val = int.Parse(parameter);
                ruleManager.Preset = val;
                ruleManager.CameraPreset = val;
            }
        }

        /// <summary>
        /// ルール有効/無効取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleEnable(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            // Get(index) returns the slot for the key's suffix. An unsuffixed key passes -1, and a
            // null result drops the value.
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 有効/無効
            if (!string.IsNullOrEmpty(parameter))
            {
                // Empty text leaves IsEnable unchanged, whereas the vj action flags further down
                // set false on empty text.
                rule.IsEnable = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        /// <summary>
        /// ルール名（ASCII）取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleNameAscii(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // Written even when null or empty, so an empty vi01 clears the name.
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // ルール名（ASCII）
            rule.NameAscii = parameter;
        }

        /// <summary>
        /// ルール名（Unicode）取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleNameUnicode(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            // The Unicode name is kept apart from the ASCII one, in NameUnicode.
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // ルール名（Unicode）
            rule.NameUnicode = parameter;
        }

        /// <summary>
        /// ルール種別取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleDetection(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 種別
            if (!string.IsNullOrEmpty(parameter))
            {
                // Cast to IntelligentSettingToolValue.RuleType with no check for defined members.
                rule.Detection = (IntelligentSettingToolValue.RuleType)int.Parse(parameter);
            }
        }

        /// <summary>
        /// 領域色取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleColor(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 領域色
            if (!string.IsNullOrEmpty(parameter))
            {
                // The area colour is stored as a plain integer.
                rule.Color = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 設定ツール取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleSettingToolInfo(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 設定ツール
            if (!string.IsNullOrEmpty(parameter))
            {
                // Cast to IntelligentSettingToolValue.DrawMode with no check for defined members.
                rule.SettingToolInfo = (IntelligentSettingToolValue.DrawMode)int.Parse(parameter);
            }
        }

        /// <summary>
        /// 優先度取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRulePriority(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 優先度
            if (!string.IsNullOrEmpty(parameter))
            {
                // Priority is stored as parsed.
                rule.Priority = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 領域占有取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleRegionCoveredMin(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 領域占有
            if (!string.IsNullOrEmpty(parameter))
            {
                // The min/max pairs from vi10/vi11 through vi22/vi23 are each written on their
                // own. This class does not compare a min with its max.
                rule.RegionCoveredMin = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 領域占有取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleRegionCoveredMax(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 領域占有
            if (!string.IsNullOrEmpty(parameter))
            {
                // Upper bound of the region coverage pair, from vi11.
                rule.RegionCoveredMax = int.Parse(parameter);
            }
        }

        /// <summary>
        /// オブジェクト占有取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleObjectCoveredMin(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // オブジェクト占有
            if (!string.IsNullOrEmpty(parameter))
            {
                // Lower bound of the object coverage pair, from vi12.
                rule.ObjectCoveredMin = int.Parse(parameter);
            }
        }

        /// <summary>
        /// オブジェクト占有取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleObjectCoveredMax(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // オブジェクト占有
            if (!string.IsNullOrEmpty(parameter))
            {
                // Upper bound of the object coverage pair, from vi13.
                rule.ObjectCoveredMax = int.Parse(parameter);
            }
        }

        /// <summary>
        /// オブジェクトサイズ取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleObjectSizeMin(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // オブジェクトサイズ
            if (!string.IsNullOrEmpty(parameter))
            {
                // Object size lower bound from vi14.
                rule.ObjectSizeMin = int.Parse(parameter);
            }
        }

        /// <summary>
        /// オブジェクトサイズ取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleObjectSizeMax(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // オブジェクトサイズ
            if (!string.IsNullOrEmpty(parameter))
            {
                // Object size upper bound from vi15.
                rule.ObjectSizeMax = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 存在時間取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleExistenceTimeMin(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 存在時間
            if (!string.IsNullOrEmpty(parameter))
            {
                // Existence time bounds come from vi16 and vi17 and are stored as parsed integers.
                rule.ExistenceTimeMin = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 存在時間取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleExistenceTimeMax(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 存在時間
            if (!string.IsNullOrEmpty(parameter))
            {
                rule.ExistenceTimeMax = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 出現率取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleAppearanceRatioMin(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 出現率
            if (!string.IsNullOrEmpty(parameter))
            {
                // Appearance ratio bounds from vi18 and vi19.
                rule.AppearanceRatioMin = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 出現率取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleAppearanceRatioMax(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 出現率
            if (!string.IsNullOrEmpty(parameter))
            {
                rule.AppearanceRatioMax = int.Parse(parameter);
            }
        }

        /// <summary>
        /// オブジェクト数取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleObjectCountMin(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // オブジェクト数
            if (!string.IsNullOrEmpty(parameter))
            {
                // Object count bounds from vi20 and vi21.
                rule.ObjectCountMin = int.Parse(parameter);
            }
        }

        /// <summary>
        /// オブジェクト数取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleObjectCountMax(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // オブジェクト数
            if (!string.IsNullOrEmpty(parameter))
            {
                rule.ObjectCountMax = int.Parse(parameter);
            }
        }

        /// <summary>
        /// オブジェクト重なり取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleOverlayRatioMin(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // オブジェクト重なり
            if (!string.IsNullOrEmpty(parameter))
            {
                // Overlay ratio bounds from vi22 and vi23, the last min/max pair in the rule
                // group.
                rule.OverlayRatioMin = int.Parse(parameter);
            }
        }

        /// <summary>
        /// オブジェクト重なり取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleOverlayRatioMax(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // オブジェクト重なり
            if (!string.IsNullOrEmpty(parameter))
            {
                rule.OverlayRatioMax = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 多角形座標取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRulePixelBlockPoints(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 多角形座標
            if (!string.IsNullOrEmpty(parameter))
            {
                // The polygon text is turned into a point list by UtilConverter.ToPointList.
                // GeneratePointListParameter writes points as "x:y" pairs joined by commas, so
                // (10,20) and (30,40) become "10:20,30:40". Empty text leaves the current list.
                rule.PixelBlockPoints = UtilConverter.ToPointList(parameter);
            }
        }

        /// <summary>
        /// ユーザールール種別取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleUserRuleID(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 種別
            if (!string.IsNullOrEmpty(parameter))
            {
                // The user rule ID arrives as hexadecimal: "00FF" gives 255 and "1A2B" gives 6699.
                // Values above FFFF throw OverflowException, and non-hex text throws
                // FormatException. GenerateHexParameter writes the ID back with "X4", so 255 goes
                // out again as "00FF".
                rule.UserRuleID = Convert.ToUInt16(parameter, 16);
            }
        }

        /// <summary>
        /// 通過方向取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setDirectionOfPassing(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 通過方向
            if (!string.IsNullOrEmpty(parameter))
            {
                // The passing direction from vi43 is stored as an integer code.
                rule.DirectionOfPassing = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 通過位置の基準取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setPositionOfPassingCriteria(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 通過位置の基準
            if (!string.IsNullOrEmpty(parameter))
            {
                // The passing position criterion from vi44 is stored as an integer code.
                rule.PositionOfPassingCriteria = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 追尾サイズ取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setTrackSize(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 追尾サイズ
            if (!string.IsNullOrEmpty(parameter))
            {
                // Track size from vi45, stored as parsed.
                rule.TrackSize = int.Parse(parameter);
            }
        }

        /// <summary>
        /// FOPFT取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleFopt(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // FOPFT
            if (!string.IsNullOrEmpty(parameter))
            {
                // Reached through vi50. A key such as "vi50-3", the shape FOPFT_PARAM formats,
                // arrives here with index 3 and writes Fopft of that rule slot.
                rule.Fopft = int.Parse(parameter);
            }
        }

        /// <summary>
        /// ルール発生時のアクション取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleOnEventActionEnable(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 有効/無効
            if (string.IsNullOrEmpty(parameter))
            {
                rule.IsOnEventActionEnable = false;
            }
            else
            {
                // Empty text clears the on-event action flag, and any nonzero integer sets it.
                rule.IsOnEventActionEnable = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        /// <summary>
        /// ルール解除時のアクション取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleOffEventActionEnable(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 有効/無効
            if (string.IsNullOrEmpty(parameter))
            {
                rule.IsOffEventActionEnable = false;
            }
            else
            {
                // Same rule for the off-event action flag from vj31.
                rule.IsOffEventActionEnable = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        /// <summary>
        /// ルール該当時のアクション取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleDetectActionEnable(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 有効/無効
            if (string.IsNullOrEmpty(parameter))
            {
                rule.IsDetectActionEnable = false;
            }
            else
            {
                // Same rule for the detect action flag from vj32.
                rule.IsDetectActionEnable = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        /// <summary>
        /// メール送信設定取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIntelligentRuleSendMailEnable(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 有効/無効
            if (string.IsNullOrEmpty(parameter))
            {
                rule.IsSendMailEnable = false;
            }
            else
            {
                // Same rule for the mail flag from vj90.
                rule.IsSendMailEnable = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        /// <summary>
        /// 状態変化時のデバイス出力(ON)取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setDeviceOutputOnEvent(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // デバイス出力
            if (!string.IsNullOrEmpty(parameter))
            {
                // The device output codes from vj92 and vj93 are integers, not flags, so values
                // other than 0 and 1 are kept.
                rule.DeviceOutputOnEvent = int.Parse(parameter);
            }
        }

        /// <summary>
        /// 状態変化時のデバイス出力(OFF)取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setDeviceOutputOffEvent(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // デバイス出力
            if (!string.IsNullOrEmpty(parameter))
            {
                // Off-event device output from vj93, stored as parsed.
                rule.DeviceOutputOffEvent = int.Parse(parameter);
            }
        }

        /// <summary>
        /// ビデオ録画取得値セット用メソッド
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected static void setIsVideoRecordingEnable(IntelligentAllParameters intelligentAllParameters, string parameter, int index)
        {
            IntelligentRuleManager ruleManager = intelligentAllParameters.RuleManager;
            IntelligentRuleParameter rule = ruleManager.Get(index);
            if (null == rule)
            {
                return;
            }

            // 有効/無効
            if (string.IsNullOrEmpty(parameter))
            {
                rule.IsVideoRecordingEnable = false;
            }
            else
            {
                // vj94 is the last rule code. Empty text turns video recording off for the slot.
                rule.IsVideoRecordingEnable = Convert.ToBoolean(int.Parse(parameter));
            }
        }

        #endregion

        #region マクロ的メソッド

        /// <summary>
        /// 指定された文字列をフォーマットし、コレクションに登録する
        /// </summary>
        /// <param name="format">フォーマット文字列</param>
        /// <param name="index">フォーマット文字列に埋め込む最初の文字列</param>
        /// <param name="param">指定された文字列</param>
        /// <param name="parameters">登録先のディクショナリ</param>
        public static void GenerateBoolParameter(string format, int index, bool param, Dictionary<string, string> parameters)
        {
            // string.Format replaces {0} in format with the index text, so FOPFT_PARAM with index
            // 3 gives "vi50-3", the shape separateIndex splits back. A bool becomes "1" or "0"
            // through Convert.ToInt32. Dictionary.Add throws ArgumentException if the key is
            // already present, so each formatted key may be added once per dictionary.
            string key = string.Format(format, index.ToString());
            string value = Convert.ToInt32(param).ToString();
            parameters.Add(key, value);
        }

        /// <summary>
        /// 指定された文字列をフォーマットし、コレクションに登録する(ここではインデックスは使用しない)
        /// </summary>
        /// <param name="format">フォーマット文字列</param>
        /// <param name="param">指定された文字列</param>
        /// <param name="parameters">登録先のディクショナリ</param>
        public static void GenerateBoolParameter(string format, bool param, Dictionary<string, string> parameters)
        {
            // This overload uses format as the key without formatting, so a format containing
            // "{0}" keeps the braces literally. true becomes "1" and false "0".
            string value = Convert.ToInt32(param).ToString();
            parameters.Add(format, value);
        }

        /// <summary>
        /// 指定された文字列をフォーマットし、コレクションに登録する
        /// </summary>
        /// <param name="format">フォーマット文字列</param>
        /// <param name="index">フォーマット文字列に埋め込む最初の文字列</param>
        /// <param name="param">指定された文字列</param>
        /// <param name="parameters">登録先のディクショナリ</param>
        public static void GenerateStringParameter(string format, int index, string param, Dictionary<string, string> parameters)
        {
            // The value is stored as given, including null. Only the key is formatted.
            string key = string.Format(format, index.ToString());
            string value = param;
            parameters.Add(key, value);
        }

        /// <summary>
        /// 指定された文字列をフォーマットし、コレクションに登録する
        /// </summary>
        /// <param name="format">フォーマット文字列</param>
        /// <param name="index">フォーマット文字列に埋め込む最初の文字列</param>
        /// <param name="param">指定された文字列</param>
        /// <param name="parameters">登録先のディクショナリ</param>
        public static void GenerateIntParameter(string format, int index, int param, Dictionary<string, string> parameters)
        {
            // Integers are written with int.ToString, so -5 becomes "-5". The key gets the same
            // {0} substitution as the other indexed overloads.
            string key = string.Format(format, index.ToString());
            string value = param.ToString();
            parameters.Add(key, value);
        }

        /// <summary>
        /// 指定された文字列をフォーマットし、コレクションに登録する
        /// </summary>
        /// <param name="format">フォーマット文字列</param>
        /// <param name="param">指定された文字列</param>
        /// <param name="parameters">登録先のディクショナリ</param>
        public static void GenerateIntParameter(string format, int param, Dictionary<string, string> parameters)
        {
            // The key is not formatted here. For a single-valued code the code itself is the key:
            // "vc02" with 10 adds "vc02" mapped to "10".
            string key = format;
            string value = param.ToString();
            parameters.Add(key, value);
        }

        /// <summary>
        /// 指定された取得結果Webパラメータ文字列をフォーマットし、コレクションに登録する
        /// </summary>
        /// <param name="format">フォーマット文字列</param>
        /// <param name="index">フォーマット文字列に埋め込む最初の文字列</param>
        /// <param name="param">指定された文字列</param>
        /// <param name="parameters">登録先のディクショナリ</param>
        public static void GeneratePointListParameter(string format, int index, System.Collections.Generic.List<System.Windows.Point> param, Dictionary<string, string> parameters)
        {
            string key = string.Format(format, index.ToString());
            // Starts empty, so an empty list yields an empty value string. Each later point is
            // preceded by a comma.
            string value = string.Empty;
            for (int i = 0; i < param.Count; i++)
            {
                if (0 < i)
                {
                    value += ",";
                }
                // X and Y are doubles written with their default ToString and joined by a colon,
                // so the points (10,20) and (30,40) give "10:20,30:40".
                value += param[i].X.ToString() + ":" + param[i].Y.ToString();
            }
            parameters.Add(key, value);
        }

        /// <summary>
        /// 指定された文字列をフォーマットし、コレクションに登録する
        /// </summary>
        /// <param name="format">フォーマット文字列</param>
        /// <param name="index">フォーマット文字列に埋め込む最初の文字列</param>
        /// <param name="param">指定された文字列</param>
        /// <param name="parameters">登録先のディクショナリ</param>
        public static void GenerateHexParameter(string format, int index, ushort param, Dictionary<string, string> parameters)
        {
            string key = string.Format(format, index.ToString());
            // "X4" writes upper-case hex padded to four digits, and a ushort never needs more. So
            // 255 becomes "00FF" and 43981 becomes "ABCD", the form that
            // setIntelligentRuleUserRuleID parses back with base 16.
            string value = param.ToString("X4");
            parameters.Add(key, value);
        }

        #endregion

        #region デリゲート

        /// <summary>
        /// 管理画面値セットデリゲート
        /// </summary>
        /// <param name="intelligentAllParameters">管理画面情報クラスオブジェクト</param>
        /// <param name="parameter">パラメータ値</param>
        /// <param name="index">イメージパラメータ添え字（複数ある場合）</param>
        protected delegate void setParameterDelegate(IntelligentAllParameters intelligentAllParameters, string parameter, int index);

        #endregion

    }
}
