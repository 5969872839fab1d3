/*
 * Holds name and camera settings for 64 presets and refreshes them from a camera-information
 * response. CameraInformationCompleted builds one request listing 14 parameters for each of
 * presets 1 to 64 and maps the flat result back through the private enum. The result lands in
 * slots 0 to 63, so preset number n is stored at index n-1. GetPresetName picks the UTF-8 name
 * only when its language matches the app's display culture, and falls back to the ASCII name
 * otherwise. GetPresetInfo exposes the stored camera parameters, which JoystickManager sends when
 * a preset button is pressed.
 */
using System;
using System.Linq;
using Selnevel.Common;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// プリセット位置情報一覧情報保持クラス
    /// </summary>
    public class PresetInformations
    {
        /// <summary>
        /// プリセット位置情報保持クラス
        /// </summary>
        public class PresetInformation
        {
            #region Field
            // プリセット名(独自コード)
            public string NameASCII { get; set; }

            // プリセット名(Unicode)
            public string NameUTF8 { get; set; }

            // プリセット作成時のシステム言語
            public string NameLang { get; set; }

            // カメラ制御用パラメータ
            // 全パラメータは保持していない
            public ControlCameraParameter CameraParameter { get; set; }
            /// <summary>
            /// Every field starts as an empty string and the camera parameter is never null, so a
            /// slot that is never filled reads as unnamed.
            /// </summary>
            public PresetInformation()
            {
                this.NameASCII = string.Empty;
                this.NameUTF8 = string.Empty;
                this.NameLang = string.Empty;
                this.CameraParameter = new ControlCameraParameter();
            }
            #endregion
        }

        #region Constant Field
        /// <summary>
        /// Also sets how many preset blocks are requested, so the flat result holds 64 × 14 = 896
        /// entries.
        /// </summary>
        public const int PRESET_MAX_NUMBER = 64;    // Preset最大数

        /// <summary>
        /// Fourteen comma-separated names with {0} as the preset number; the trailing comma leaves
        /// an empty piece that RemoveEmptyEntries drops, and the order must match
        /// cameraInfoParametersType and the enum.
        /// </summary>
        private const string CAMERA_INFO_PARAMETERS =
            "p.{0}.name.asc,p.{0}.name.utf8,p.{0}.name.lang,p.{0}.pan,p.{0}.tilt,p.{0}.zoom,p.{0}.focus,p.{0}.ae.brightness,p.{0}.shade,p.{0}.shade.param,p.{0}.wb,p.{0}.wb.value,p.{0}.defog,p.{0}.defog.param,";
        #endregion

        #region Field
        /// <summary>
        /// Every slot is filled in the constructor, so lookups by a valid index never return null.
        /// </summary>
        private PresetInformation[] presetInfos = new PresetInformation[PRESET_MAX_NUMBER];    // プリセット名リスト

        // CameraInfomationのプロパティ型
        private Type[] cameraInfoParametersType =
            {
                typeof(string),typeof(string),typeof(string),typeof(string),typeof(string),typeof(string),
                typeof(string),typeof(int),typeof(string),typeof(int),typeof(string),typeof(string),
                typeof(string),typeof(int)
            };
        #endregion        

        #region Contractor
        /// <summary>
        /// 必要な情報を格納
        /// </summary>
        public PresetInformations()
        {
            for (int index = 0; index < PRESET_MAX_NUMBER; index++)
            {
                this.presetInfos[index] = new PresetInformation();
            }
        }
        #endregion

        #region GetPresetInfo
        /// <summary>
        /// 指定のインデックスのプリセットが格納されているクラスを返す
        /// </summary>
        /// <param name="presetIndex">プリセットインデックス</param>
        public PresetInformation GetPresetInfo(int presetIndex)
        {
            // Indexes are 0-based slots from 0 to 63; anything outside that range returns null.
            if (presetIndex >= 0 && presetIndex < PRESET_MAX_NUMBER)
            {
                return (this.presetInfos[presetIndex]);
            }
            return (default(PresetInformation));
        }
        #endregion

        #region GetPresetName
        /// <summary>
        /// 指定のインデックスの項目を、現在の表示言語に対応した形で返す
        /// </summary>
        /// <param name="presetIndex">プリセットインデックス</param>
        public string GetPresetName(int presetIndex)
        {
            // Returns an empty string for an out-of-range index or when both names are empty,
            // which callers treat as an unset preset.
            string name = string.Empty;
            if (presetIndex >= 0 && presetIndex < PRESET_MAX_NUMBER)
            {
                // The language must match the display culture ignoring case; a UTF-8 name in
                // another language falls through to the ASCII name.
                if (false == string.IsNullOrEmpty(this.presetInfos[presetIndex].NameUTF8) &&
                    null != System.Windows.Application.Current &&
                    this.presetInfos[presetIndex].NameLang.Equals(((App)System.Windows.Application.Current).DisplayCulture, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    name = this.presetInfos[presetIndex].NameUTF8;
                }
                else if (false == string.IsNullOrEmpty(this.presetInfos[presetIndex].NameASCII))
                {
                    name = this.presetInfos[presetIndex].NameASCII;
                }
            }
            return (name);
        }
        #endregion

        #region CameraInformationCompleted
        /// <summary>
        /// カメラ情報が取得完了したときに呼び出し元から呼び出される
        /// 必要なカメラ情報をもとにオブジェクト情報を更新する
        /// </summary>
        /// <param name="cameraInfo">カメラ情報</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // 存在するすべてのPresetの各情報を取得する
            string[] ParametersName = new string[0];
            Type[] ParametersType = new Type[0];
            // Preset numbers run from 1 to 64, and each pass adds that preset's 14 names and the
            // same 14 types, so names and types stay paired.
            for (int i = 1; i <= PRESET_MAX_NUMBER; i++)
            {
                // For example, i = 3 adds "p.3.name.asc" through "p.3.defog.param".
                ParametersName = ParametersName.Concat(string.Format(CAMERA_INFO_PARAMETERS, i).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                ParametersType = ParametersType.Concat(cameraInfoParametersType).ToArray();
            }
            CameraInformation.CameraOperator[] operators;
            // Entry k of the result pairs with entry k of ParametersName; a null entry means the
            // value was not in the response and leaves the stored value unchanged.
            object[] infos = cameraInfo.GetLastCameraInformationArray(ParametersName, ParametersType, out operators);

            // 各値を格納
            int parameterNumber = System.Enum.GetNames(typeof(CameraInfoParameter)).Length;
            // Slot index is one less than the preset number in the request, because the request
            // loop started at 1.
            for (int index = 0; index < PRESET_MAX_NUMBER; index++)
            {
                for (int parameterIndex = 0; parameterIndex < parameterNumber; parameterIndex++)
                {
                    // The flat position is the slot times 14 plus the parameter ordinal; for
                    // example, slot 2 with PresetZoom (5) gives 33, which is "p.3.zoom".
                    int infosIndex = parameterIndex + index * parameterNumber;
                    if (null != infos[infosIndex])
                    {
                        CameraInfoParameter parameter = (CameraInfoParameter)parameterIndex;
                        switch (parameter)
                        {
                            case CameraInfoParameter.PresetNameASCII:
                                this.presetInfos[index].NameASCII = (string)infos[infosIndex];
                                break;
                            case CameraInfoParameter.PresetNameUTF8:
                                this.presetInfos[index].NameUTF8 = (string)infos[infosIndex];
                                break;
                            case CameraInfoParameter.PresetNameLang:
                                this.presetInfos[index].NameLang = (string)infos[infosIndex];
                                break;
                            case CameraInfoParameter.PresetPan:
                                this.presetInfos[index].CameraParameter.Pan = (string)infos[infosIndex];
                                break;
                            case CameraInfoParameter.PresetTilt:
                                this.presetInfos[index].CameraParameter.Tilt = (string)infos[infosIndex];
                                break;
                            case CameraInfoParameter.PresetZoom:
                                this.presetInfos[index].CameraParameter.Zoom = (string)infos[infosIndex];
                                break;
                            case CameraInfoParameter.PresetFocus:
                                // A focus value split on ':' sets Auto or Infinity from the first
                                // piece; any other first piece sets manual focus, for example
                                // "x:250" sets MF with a FocusValue of 250.
                                string[] strings = ((string)infos[infosIndex]).Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                if (0 >= strings.Length)
                                {
                                    break;
                                }
                                if (strings[0].Contains("auto"))
                                {
                                    this.presetInfos[index].CameraParameter.Focus = ControlCameraParameter.FocusMode.Auto;
                                }
                                else if (strings[0].Contains("infinity"))
                                {
                                    this.presetInfos[index].CameraParameter.Focus = ControlCameraParameter.FocusMode.Infinity;
                                }
                                else
                                {
                                    this.presetInfos[index].CameraParameter.Focus = ControlCameraParameter.FocusMode.MF;
                                    // A manual focus value without a second piece keeps the
                                    // previous FocusValue.
                                    if (2 == strings.Length)
                                    {
                                        // int.Parse is not guarded here, so a non-numeric second
                                        // piece throws out of this method and leaves later slots
                                        // unrefreshed.
                                        this.presetInfos[index].CameraParameter.FocusValue = int.Parse(strings[1]);
                                    }
                                }
                                break;
                            case CameraInfoParameter.PresetBrightness:
                                this.presetInfos[index].CameraParameter.AEBrightness = (int)infos[infosIndex];
                                break;
                            case CameraInfoParameter.PresetShade:
                                try
                                {
                                    // Enum.Parse ignores case, and a null, empty or unknown value
                                    // falls back to Off through the catch.
                                    this.presetInfos[index].CameraParameter.Shade = (ControlCameraParameter.ShadeCorrectionMode)System.Enum.Parse(typeof(ControlCameraParameter.ShadeCorrectionMode), (string)infos[infosIndex], true);
                                }
                                catch
                                {
                                    this.presetInfos[index].CameraParameter.Shade = ControlCameraParameter.ShadeCorrectionMode.Off;
                                }
                                break;
                            case CameraInfoParameter.PresetShadeParam:
                                // Relies on PresetShade coming before PresetShadeParam in the
                                // enum, so Shade was already updated in this same pass; the
                                // parameter is kept only in Manual mode.
                                if (ControlCameraParameter.ShadeCorrectionMode.Manual == this.presetInfos[index].CameraParameter.Shade)
                                {
                                    this.presetInfos[index].CameraParameter.ShadeParam = (int)infos[infosIndex];
                                }
                                break;
                            case CameraInfoParameter.PresetWB:
                                try
                                {
                                    this.presetInfos[index].CameraParameter.WhiteBlance = (ControlCameraParameter.WhiteBalanceMode)System.Enum.Parse(typeof(ControlCameraParameter.WhiteBalanceMode), (string)infos[infosIndex], true);
                                }
                                catch
                                {
                                    this.presetInfos[index].CameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Auto;
                                }
                                break;
                            case CameraInfoParameter.PresetWBValue:
                                // The white-balance value is split on '-'; for example, "120-80"
                                // sets R gain 120 and B gain 80, and any other piece count leaves
                                // both gains unchanged.
                                string[] values = ((string)infos[infosIndex]).Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                                if (2 != values.Length)
                                {
                                    break;
                                }
                                // Neither gain is parsed inside a try, so a non-numeric piece
                                // throws out of this method.
                                this.presetInfos[index].CameraParameter.WhiteBlanceRGain = int.Parse(values[0]);
                                this.presetInfos[index].CameraParameter.WhiteBlanceBGain = int.Parse(values[1]);
                                break;
                            case CameraInfoParameter.PresetDefog:
                                try
                                {
                                    this.presetInfos[index].CameraParameter.Defog = (ControlCameraParameter.DefogMode)System.Enum.Parse(typeof(ControlCameraParameter.DefogMode), (string)infos[infosIndex], true);
                                }
                                catch
                                {
                                    this.presetInfos[index].CameraParameter.Defog = ControlCameraParameter.DefogMode.Off;
                                }
                                break;
                            case CameraInfoParameter.PresetDefogParam:
                                // Same ordering rule as shade: the defog parameter is stored only
                                // when the Defog value set just before it is Auto.
                                if (ControlCameraParameter.DefogMode.Auto == this.presetInfos[index].CameraParameter.Defog)
                                {
                                    this.presetInfos[index].CameraParameter.DefogParam = (int)infos[infosIndex];
                                }
                                break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Camera Information Parameter
        /// <summary>
        /// Ordinals 0 to 13 are offsets within each preset's block, and the count of names here
        /// sets the block stride used in CameraInformationCompleted.
        /// </summary>
        private enum CameraInfoParameter
        {
            PresetNameASCII,    // プリセット名(昔の機種用)
            PresetNameUTF8,     // プリセット名(3シリーズ用)
            PresetNameLang,     // プリセット名が保持している言語
            PresetPan,          // パン
            PresetTilt,         // チルト
            PresetZoom,         // ズーム
            PresetFocus,        //フォーカス
            PresetBrightness,   // 輝度
            PresetShade,        //シェードカーブ補正
            PresetShadeParam,   //シェードカーブ補正のパラメータ
            PresetWB,           //ホワイトバランス補正
            PresetWBValue,      //ホワイトバランスのパラメータ
            PresetDefog,        //デフォグ
            PresetDefogParam,   //デフォグのパラメータ
        }
        #endregion
    }
}
