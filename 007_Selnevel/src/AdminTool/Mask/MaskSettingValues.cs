/*
 * Builds the values of the privacy-mask admin items to save, one string per entry of Items in that
 * order. Each set mask's pan, tilt, zoom and pixel rectangle become angles in degrees, reusing the
 * angles read from the camera when the mask still has them. Every item lists the masks
 * comma-separated in the same order, so the n-th value of each item belongs to the same mask. With
 * no set mask, a single blank mask is written, and a mask that cannot be converted makes the whole
 * result null.
 */
using System;
using System.Collections.Generic;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Mask
{
    /// <summary>
    /// プライバシーゾーン設定を保存するアドミン項目の値を作る
    /// (SelectMaskPanoramaControl がカメラの応答から読む形の逆)。
    /// ma01 = 全マスク共通の色、ma10 = 適用、ma12～ma15 = 左・上・幅・高さ(度)、ma17～ma19 = パン・チルト・ズーム(度)。
    /// 各項目は設定済みのマスクを順にカンマで並べる。1つも無い場合は空のマスク1件(非適用・位置0・パンチルトズーム空)とする。
    /// </summary>
    public static class MaskSettingValues
    {
        /// <summary>
        /// 保存する項目
        /// </summary>
        public static readonly string[] Items = { "ma01", "ma10", "ma12", "ma13", "ma14", "ma15", "ma17", "ma18", "ma19" };

        /// <summary>
        /// 保存する値を作る
        /// </summary>
        /// <param name="maskInfos">マスク情報 (位置は640x480のピクセル値。null や空は未設定)</param>
        /// <param name="colorType">マスクの色</param>
        /// <param name="isMode">画像補正モード (0:off 1:on1 2:on2)</param>
        /// <param name="wideCameraType">ズームを4:3から16:9の画角に戻す機種 (16:9映像のカメラのみ、それ以外は null)</param>
        /// <returns>Items の順の値。角度に変換できないマスクがあれば null</returns>
        public static string[] GetValues(MaskInfo[] maskInfos, MaskInfo.ColorType colorType, int isMode, AngleTable.CameraType? wideCameraType)
        {
            // One list per item after ma01 (the colour, which is shared): entries[0] is ma10, 1..4
            // are ma12..ma15, 5..7 are ma17..ma19.
            List<string>[] entries = new List<string>[Items.Length - 1];
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i] = new List<string>();
            }

            // Null or empty masks are skipped, so they take no place in any item's list.
            foreach (MaskInfo info in maskInfos)
            {
                if (info == null || info.IsEmpty)
                {
                    continue;
                }

                // For wide cameras the zoom is converted from the 4:3 angle before use, both for
                // the pixel conversion and for the saved ma19.
                int zoom = wideCameraType.HasValue ? AngleConversion.ConvertAngle4_3To16_9(info.Zoom, wideCameraType.Value) : info.Zoom;

                // カメラから読んだまま位置が変わっていないマスクは、読んだ角度をそのまま書き戻す
                bool isCameraDegree = info.DegLeft != double.MinValue && info.DegTop != double.MinValue
                    && info.DegWidth != double.MinValue && info.DegHeight != double.MinValue;
                double[] degree = { info.DegLeft, info.DegTop, info.DegWidth, info.DegHeight };
                if (!isCameraDegree)
                {
                    MaskParamConverter converter = new MaskParamConverter();
                    converter.SetCamParam(info.Pan, info.Tilt, zoom);
                    converter.SetIS(isMode);
                    // Any failed conversion step aborts the whole save with null rather than
                    // writing a partial mask list.
                    if (!converter.SetMaskParamPixels(info.Left, info.Top, info.Width, info.Height) || !converter.ConvertPixelsToDeg())
                    {
                        return null;
                    }
                    // The converter works in 1/100 degree; dividing by 100 gives degrees, e.g.
                    // 1250 → 12.5.
                    degree = new double[] { converter.GetMaskPan() / 100d, converter.GetMaskTilt() / 100d, converter.GetMaskWangle() / 100d, converter.GetMaskHangle() / 100d };
                }

                // カメラに無かったパンチルトズームを起動時の位置で補っていた場合は、空のまま書き戻す
                bool isSubstitute = isCameraDegree && info.isUseSubstituteValue;
                // Applied is written as "1", otherwise "0".
                entries[0].Add(info.IsApply ? "1" : "0");
                for (int i = 0; i < degree.Length; i++)
                {
                    entries[i + 1].Add(degree[i].ConvertString(true));
                }
                // Pan, tilt and zoom are held in 1/100 degree and divided by 100, or left empty
                // when they were substitutes.
                entries[5].Add(isSubstitute ? string.Empty : (info.Pan / 100d).ConvertString(true));
                entries[6].Add(isSubstitute ? string.Empty : (info.Tilt / 100d).ConvertString(true));
                entries[7].Add(isSubstitute ? string.Empty : (zoom / 100d).ConvertString(true));
            }

            // With no mask written, one placeholder is added: not applied, rectangle "0",
            // pan/tilt/zoom empty, keeping every item non-empty and aligned.
            if (entries[0].Count == 0)
            {
                entries[0].Add("0");
                for (int i = 1; i < entries.Length; i++)
                {
                    entries[i].Add((i < 5) ? "0" : string.Empty);
                }
            }

            string[] values = new string[Items.Length];
            // The colour is written as its enum number.
            values[0] = ((int)colorType).ToString();
            for (int i = 0; i < entries.Length; i++)
            {
                // Joins each item's per-mask values, e.g. two masks give "1,0" for ma10.
                values[i + 1] = string.Join(",", entries[i]);
            }
            return values;
        }
    }
}
