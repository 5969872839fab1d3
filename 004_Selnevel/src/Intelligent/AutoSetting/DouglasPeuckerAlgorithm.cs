/*
 * Thins a point list toward a maximum count by ranking its points with a Douglas–Peucker style
 * recursive split. ReducePoints first narrows the search range past trailing points that repeat
 * the first one. GetDistanceList then records each span's farthest point with its distance from
 * the span's chord, using CalcPerpendicularDistance at every split. ReducePoints sorts those
 * entries by distance and removes the nearest ones from a copy, leaving the input list unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Selnevel.Intelligent.AutoSetting
{
    /// <summary>
    /// 3DPanZoomControlの制御点を削減するためのアルゴリズムです。
    /// </summary>
    /// <remarks>
    /// 指定座標列に対して、最遠点を継帰的に探索することにより座標の数を減らします。
    /// これはDouglas–Peucker疑似直線化アルゴリズムという方法です。
    /// </remarks>
    public class DouglasPeuckerAlgorithm
    {
        /// <summary>
        /// 座標最低個数を示します
        /// </summary>
        public const int POINT_COUNT_MIN = 3;

        /// <summary>
        /// 座標列の点数を指定数まで削減します。
        /// </summary>
        /// <param name="pointList">座標列</param>
        /// <param name="maxCount">最大個数</param>
        /// <returns>削減後の座標列</returns>
        public static List<Point> ReducePoints(List<Point> pointList, int maxCount)
        {
            if (pointList == null)
            {
                throw new ArgumentNullException("pointList");
            }

            var returnList = new List<Point>();
            int startIndex = 0;
            int endIndex = pointList.Count - 1;

            // startとend(最後の座標点)が重なっていれば、多角形とする
            while (pointList[startIndex].Equals(pointList[endIndex]) && endIndex > startIndex)
            {
                // Each trailing point equal to the first is left out of the search range, so a
                // closed outline A,B,C,A is searched from A to C; the loop also stops once
                // endIndex reaches startIndex.
                endIndex--;
            }

            if (maxCount < pointList.Count)
            {
                // listの値をコピー
                returnList = new List<Point>(pointList);

                //開始点除いた中ですべての座標から2点間の線分までの距離を算出
                // 距離が短い順で、Listに制御点を保存(KeyValuePair(Key:座標,Value:距離))
                var pointDistanceList = new List<KeyValuePair<Point, double>>();
                // Only points picked as the farthest point of some span get an entry, so the first
                // point, the range end and points lying exactly on their chord are never removed.
                GetDistanceList(pointList, startIndex, endIndex, pointDistanceList);
                pointDistanceList.Sort(
                delegate(KeyValuePair<Point, double> kvp1, KeyValuePair<Point, double> kvp2)
                    { return kvp1.Value.CompareTo(kvp2.Value); });

                int removeCount = pointList.Count - maxCount;

                //距離の短い座標から返値のリストより削除
                if (0 < pointDistanceList.Count)
                {
                    for (int t = 0; t < removeCount; t++)
                    {
                        // If fewer points were ranked than must go, the loop ends early: 10 points
                        // with maxCount 6 give removeCount 4, but with only 3 ranked points 7
                        // points are returned.
                        if (t >= pointDistanceList.Count) break;
                        returnList.Remove(pointDistanceList[t].Key);
                    }             
                }
            }
            else
            {
                returnList = new List<Point>(pointList);
            }

            return returnList;
        }

        /// <summary>
        /// 始点-終点間の直線から制御点までの垂直距離を算出
        /// </summary>
        /// <param name="point1">始点</param>
        /// <param name="point2">終点</param>
        /// <param name="point">制御点</param>
        /// <returns>距離</returns>
        private static double CalcPerpendicularDistance(Point point1, Point point2, Point point)
        {
            // The cross-product magnitude divided by the chord length gives the distance to the
            // line through point1 and point2; for (0,0), (4,0) and point (2,3) this is 12 / 4 = 3.
            var y = Math.Abs((point2.X - point1.X) * (point1.Y - point.Y) - (point1.X - point.X) * (point2.Y - point1.Y));
            var x = Math.Sqrt(Math.Pow(point2.X - point1.X, 2) + Math.Pow(point2.Y - point1.Y, 2));
            return y / x;
        }

        /// <summary>
        /// 制御点から最も距離が離れている部分を再検出し、再帰処理にて座標と距離のリストを作成
        /// </summary>
        /// <param name="pointList">座標列</param>
        /// <param name="startIndex">開始インデックス</param>
        /// <param name="endIndex">終了インデックス</param>
        /// <param name="pointDistanceList">座標と距離のリスト</param>
        private static void GetDistanceList(List<Point> pointList, int startIndex, int endIndex, List<KeyValuePair<Point, double>> pointDistanceList)
        {
            double maxDistance = 0;
            int index = 0;

            for (int i = startIndex; i < endIndex; i++)
            {
                double distance = CalcPerpendicularDistance(pointList[startIndex], pointList[endIndex], pointList[i]);
                if (distance >= maxDistance)
                {
                    maxDistance = distance;
                    index = i;
                }
            }
            // A span is split only when some point lies off its chord and that point is not index
            // 0; the split point becomes the shared end of both halves. A span of two neighbouring
            // points scans only its start, at distance 0, so recursion stops there.
            if (maxDistance > 0 && index != 0)
            {
                pointDistanceList.Add(new KeyValuePair<Point, double>(pointList[index], maxDistance));
                GetDistanceList(pointList, startIndex, index, pointDistanceList);
                GetDistanceList(pointList, index, endIndex, pointDistanceList);
            }
        }
    }
}
