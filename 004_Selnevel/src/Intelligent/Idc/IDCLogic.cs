using Selnevel.Intelligent.Idc;

namespace Selnevel.Intelligent.Idc
{
    /// <summary>
    /// IDC値の比較をおこなうクラス
    /// </summary>
    /// <remarks>
    /// IDC値の比較をおこないます。
    /// <para>
    /// Modelによって比較する値は下記となります。
    /// </para>
    /// <para>
    /// Model:PanTilt Zoom  Camera Example
    /// PTEnable_FocusEnable：      Enable  Enable  VB-H760V Rev.3 , VB-H761LVE Rev.1, VB-H761LVE Rev.2
    /// PTEnable_FocusDisable：     Enable  Disable VB-H661VE 
    /// PTDisable_FocusDisable：    Disable Disable VB-H660V, VB-H260
    /// PTDisable_FocusEnable：     Disable Enable  VB-H660VE,VB-H661GE（for Generic Product）
    /// </para>
    /// <para>
    /// アスペクト比によって比較する値は下記となります。
    /// </para>
    /// <para>
    /// Normal:4:3
    /// Wide:16:9
    /// </para>
    /// </remarks>
    public class IdcLogic
    {
        /// <summary>
        /// メタデータの補正、無修正を表す値。
        /// </summary>
        public const int IDC_META_PRE_NOFIX     = 0;
        /// <summary>
        /// メタデータの補正、外寄せ状態を表す値。
        /// </summary>
        public const int IDC_META_PRE_FIX_OUT   = 1;
        /// <summary>
        /// メタデータの補正、内寄せ状態を表す値。
        /// </summary>
        public const int IDC_META_PRE_FIX_INTO  = 3;

        /// <summary>
        /// PTZ値の比較に用いる値。
        /// [Model][Aspect][MarginType]
        /// </summary>
        /// <remarks>
        /// 正規化されたPan, Tilt, Zoom値のマージン許容範囲を定義しています。
        /// </remarks>
        private static readonly int[][][] idc_PTZ_margin = new int[][][]
        {
            // [0] PTEnable_FocusEnable
            //          Pmargin   Tmargin   ozoom     ezoom
            new int[][]
            {
                /* Normal */ new int[] { -25, 25, -75, 75, -10, 10, -16, 16 },
                /* Wide   */ new int[] { -25, 25, -75, 75, -17, 17, -21, 21 }
            },

            // [1] PTEnable_FocusDisable
            new int[][]
            {
                /* Normal */ new int[] { -25, 25, -75, 75, -10, 10, -69, 69 },
                /* Wide   */ new int[] { -25, 25, -75, 75, -17, 17, -79, 79 }
            },

            // [2] PTDisable_FocusDisable
            new int[][]
            {
                /* Normal */ new int[] { -25, 25, -75, 75, -10, 10, -69, 69 },
                /* Wide   */ new int[] { -25, 25, -75, 75, -17, 17, -79, 79 }
            },

            // [3] PTDisable_FocusEnable
            new int[][]
            {
                /* Normal */ new int[] { -25, 25, -75, 75, -10, 10, -74, 74 },
                /* Wide   */ new int[] { -25, 25, -75, 75, -17, 17, -79, 79 }
            }
        };
        
        
        /// <summary>
        /// アスペクト比はNormalかWideか。
        /// </summary>
        public IdcConstantValues.Aspect Aspect { get; set; }
        
        /// <summary>
        /// PTZ値の有効状況は4種類ある
        /// </summary>
        public IdcConstantValues.Model Model { get; set; }

        /// <summary>
        /// parameterはPanで、値１と値２の差が許容範囲を超えているかどうかを判定します。
        /// </summary>
        /// <param name="pan1">Pan値１</param>
        /// <param name="pan2">Pan値２</param>
        /// <returns>返値</returns>
        /// <list type="bullet">
        /// <item>0:未対応(reserve)</item>
        /// <item>1:不一致  </item>
        /// <item>2:一致</item>
        /// <item>3:該当なし(対象外)</item> 
        /// </list>
        public int idc_p_position_comp(int pan1, int pan2)
        {
            // 値比較結果値
            // 1:不一致, 3:該当なし         
            int ret = 3;
            // The difference is signed, so the range is checked on both sides. It can overflow for
            // extreme ints.
            int margin = pan1 - pan2;
            // 一致判定の条件を満たしていない
            if ((margin < idc_PTZ_margin[(int)Model][(int)Aspect][(int)IdcConstantValues.MarginType.PmarginMin]) || (idc_PTZ_margin[(int)Model][(int)Aspect][(int)IdcConstantValues.MarginType.PmarginMax] < margin))
            {
                ret = 1;
            }

            // Only 1 (mismatch) or 3 are ever returned here, never 2. Callers must treat 3 as
            // "within tolerance".
            return ret;
        }

        /// <summary>
        /// parameterはTiltで、値１と値２の差が許容範囲を超えているかどうかを判定します。
        /// </summary>
        /// <param name="tilt1">Tilt値１</param>
        /// <param name="tilt2">Tilt値２</param>
        /// <returns>返値</returns>
        /// <list type="bullet">
        /// <item>0:未対応(reserve)</item>
        /// <item>1:不一致  </item>
        /// <item>2:一致</item>
        /// <item>3:該当なし(対象外)</item> 
        /// </list>
        public int idc_t_position_comp(int tilt1, int tilt2)
        {
            int ret = 3;
            // Tilt uses a wider ±75 band for every model and aspect.
            int margin = tilt1 - tilt2;
            // 一致判定の条件を満たしていない
            if ((margin < idc_PTZ_margin[(int)Model][(int)Aspect][(int)IdcConstantValues.MarginType.TmarginMin]) || (idc_PTZ_margin[(int)Model][(int)Aspect][(int)IdcConstantValues.MarginType.TmarginMax] < margin))
            {
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// parameterはZoomで、値１と値２の差が許容範囲を超えているかどうかを判定します。
        /// </summary>
        /// <param name="zoom1">Zoom値１</param>
        /// <param name="zoom2">Zoom値２</param>
        /// <returns>返値</returns>
        /// <list type="bullet">
        /// <item>0:未対応(reserve)</item>
        /// <item>1:不一致  </item>
        /// <item>2:一致</item>
        /// <item>3:該当なし(対象外)</item> 
        /// </list>
        public int idc_z_position_comp(int zoom1, int zoom2)
        {
            int ret = 3;
            // This check uses the optical zoom columns. Digital zoom is checked separately in
            // idc_ez_position_comp.
            int margin = zoom1 - zoom2;
            // 一致判定の条件を満たしていない
            if ((margin < idc_PTZ_margin[(int)Model][(int)Aspect][(int)IdcConstantValues.MarginType.OzoomMarginMin]) || (idc_PTZ_margin[(int)Model][(int)Aspect][(int)IdcConstantValues.MarginType.OzoomMarginMax] < margin))
            {
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// parameterはzoomのデジタルズーム、値１と値２の差が許容範囲を超えているかどうかを判定します。
        /// </summary>
        /// <param name="ezoom1">Zoom値１</param>
        /// <param name="ezoom2">Zoom値２</param>
        /// <returns>返値</returns>
        /// <list type="bullet">
        /// <item>0:未対応(reserve)</item>
        /// <item>1:不一致  </item>
        /// <item>2:一致</item>
        /// <item>3:該当なし(対象外)</item> 
        /// </list>
        public int idc_ez_position_comp(int ezoom1, int ezoom2)
        {
            int ret = 3;
            // The digital zoom tolerance varies most by model, from ±16 to ±79.
            int margin = ezoom1 - ezoom2;
            // 一致判定の条件を満たしていない
            if ((margin < idc_PTZ_margin[(int)Model][(int)Aspect][(int)IdcConstantValues.MarginType.EzoomMarginMin]) || (idc_PTZ_margin[(int)Model][(int)Aspect][(int)IdcConstantValues.MarginType.EzoomMarginMax] < margin))
            {
                ret = 1;
            }

            return ret;
        }
    }
}
