/*
 * Copies a rule's detection settings into a PseudoParameter of type va for the pseudo.cgi request,
 * turning the block vertices into a flat byte array of X,Y pairs. PseMode keeps its constructor
 * default of start, and SessionID stays unset until IntelligentWVHttp.PseudoControl fills it.
 */
using Selnevel.Common.NetWork.WVHttp;
using System;
namespace Selnevel.Intelligent.NetWork.WVHttp
{
    /// <summary>
    /// 状態検知の設定項目中、検知条件設定項目をPseudoパラメータに変換する
    /// </summary>
    public class IntelligentPseudoTranslater
    {
        /// <summary>
        /// 変換実行
        /// </summary>
        /// <param name="rule">検知条件設定項目</param>
        /// <returns>
        /// Pseudoパラメータ
        /// </returns>
        public static PseudoParameter ConvertToPseudoParameter(Model.IntelligentRuleParameter rule)
        {
            // Several source and target names differ: ObjectSizeMin goes to SizeMin,
            // ExistenceTimeMin to AgeMin, AppearanceRatioMin to HitcountRatioMin and
            // OverlayRatioMin to OverRapSizeMin.
            return new PseudoParameter
            {
                PseType = PseudoParameter.PseudoType.va,
                Priority = rule.Priority,
                Detection = rule.Detection,
                RegionCoveredMin = rule.RegionCoveredMin,
                ObjectCoveredMin = rule.ObjectCoveredMin,
                SizeMin = rule.ObjectSizeMin,
                AgeMin = rule.ExistenceTimeMin,
                HitcountRatioMin = rule.AppearanceRatioMin,
                OverRapSizeMin = rule.OverlayRatioMin,
                PolyXy = ConvertToByteArray(rule.PixelBlockPoints),
                Fopft = rule.Fopft,
                PassingDetectionMode = rule.PassingDetectionMode,
                DirectionOfPassing = rule.DirectionOfPassing,
                PositionOfPassingCriteria = rule.PositionOfPassingCriteria,
                TrackSize = rule.TrackSize
            };
        }

        /// <summary>
        /// byte配列に変換
        /// </summary>
        /// <param name="points">検知設定ブロック頂点情報リスト</param>
        /// <returns>
        /// byte配列
        /// </returns>
        private static byte[] ConvertToByteArray(System.Collections.Generic.List<System.Windows.Point> points)
        {
            // A null list yields an empty array, which Pseudo writes as an empty vi32 value.
            if (points == null)
            {
                return new byte[0];
            }

            byte[] resultByteArray = new byte[points.Count * 2];
            int index = 0;
            foreach (var point in points)
            {
                // Each point takes two bytes, X then Y, so [(10,20),(30,40)] gives {10,20,30,40}.
                // Convert.ToByte rounds fractional coordinates to the nearest integer and throws
                // OverflowException for values outside 0–255.
                resultByteArray[index] = Convert.ToByte(point.X);
                resultByteArray[++index] = Convert.ToByte(point.Y);
                ++index;
            }
            return resultByteArray;
        }
    }
}
