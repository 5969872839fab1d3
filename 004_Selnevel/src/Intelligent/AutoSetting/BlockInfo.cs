/*
 * Describes one block of the row-major object-ID grid and works out which of its four corners lie
 * on the outline of its region. SetCornerLabel records the block's index, ID and position and
 * reads its left, upper, lower and right neighbours. It reads a diagonal only when both neighbours
 * next to it are inside the grid, then stores one true or false label per corner. PointToIndex,
 * IndexToPoint and GetTargetID convert between grid coordinates, array indices and IDs, both here
 * and for AutoAreaSettingService.
 */
namespace Selnevel.Intelligent.AutoSetting
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// ブロック情報
    /// </summary>
    public class BlockInfo
    {
        /// <summary>
        /// 2次元配列における座標がインデックス範囲外であることを示す値
        /// </summary>
        public const int OutOfIndex = int.MinValue;

        /// <summary>
        /// オブジェクトID
        /// </summary>
        public int ObjectID { get; set; }

        /// <summary>
        /// オブジェクトID配列におけるインデックス
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// ２次元配列からのポジション
        /// </summary>
        public Point Position { get; set; }

        /// <summary>
        /// 角表現
        /// </summary>
        /// <remarks>
        /// 最初の角位置情報を返すので、その情報を元に角位置情報を位相を合わせて配置を行うこと。
        /// </remarks>
        public List<KeyValuePair<CornerPosition, bool>> CornerLabel { get; set; }

        /// <summary>
        /// ２次元配列の座標に該当するIndexの角位置情報を取得する
        /// </summary>
        /// <param name="objectIdArray">オブジェクトIDの入った１次元配列</param>
        /// <param name="index">オブジェクトID配列のインデックス</param>
        /// <param name="position">２次元配列からのポジション</param>
        /// <param name="hMaxBlockCount">ブロック水平方向数</param>
        /// <param name="vMaxBlockCount">ブロック垂直方向数</param>
        public void SetCornerLabel(int[] objectIdArray, int index, ref Point position, int hMaxBlockCount, int vMaxBlockCount)
        {
            // index must be valid for objectIdArray, and position must be that index's column and
            // row; the labels are rebuilt from scratch on each call.
            this.Index = index;
            this.ObjectID = objectIdArray[index];
            this.Position = position;
            this.CornerLabel = new List<KeyValuePair<CornerPosition, bool>>();

            // オブジェクトIDがブロック外
            var nowLeftObjectId = OutOfIndex;
            // Neighbours beyond the grid edge keep OutOfIndex, so an ID in the array equal to
            // int.MinValue would read the same as outside the grid.
            var nowUpperObjectId = OutOfIndex;
            var nowLowerObjectId = OutOfIndex;
            var nowRightObjectId = OutOfIndex;

            #region 事前情報取得

            // 左は最も左端にあるかを調査する
            if (0 <= (position.X - 1))
            {
                // position holds doubles, so the edge tests compare doubles and the coordinates
                // are cast to int for the lookup.
                nowLeftObjectId = GetTargetID((int)position.X - 1, (int)position.Y, objectIdArray, hMaxBlockCount);
            }

            // 上は最も上端にあるかを調査する
            if (0 <= (position.Y - 1))
            {
                nowUpperObjectId = GetTargetID((int)position.X, (int)position.Y - 1, objectIdArray, hMaxBlockCount);
            }

            // 下は最も下端にあるかを調査する
            if ((position.Y + 1) <= (vMaxBlockCount - 1))
            {
                nowLowerObjectId = GetTargetID((int)position.X, (int)position.Y + 1, objectIdArray, hMaxBlockCount);
            }

            // 右は最も右端にあるかを調査する
            if ((position.X + 1) <= (hMaxBlockCount - 1))
            {
                nowRightObjectId = GetTargetID((int)position.X + 1, (int)position.Y, objectIdArray, hMaxBlockCount);
            }

            #endregion

            #region 角の位置がどこにあるか判定

            // 対角と上下左右を確認し、角とするか判定する
            Action<int, int, int, CornerPosition> checkCorner =
                (int baseID, int hID, int vID, CornerPosition cornerPosition) =>
                {
                    // 対角がブロック外
                    if (OutOfIndex == baseID)
                    {
                        // When the diagonal is outside the grid, a grid corner, with both
                        // neighbours also outside, counts as a corner. Otherwise the one neighbour
                        // inside decides: a different ID makes a corner and the same ID does not.
                        if (OutOfIndex == hID && OutOfIndex == vID)
                        {
                            this.CornerLabel.Add(new KeyValuePair<CornerPosition, bool>(cornerPosition, true));
                            return;
                        }

                        if (OutOfIndex != hID)
                        {
                            if (hID != this.ObjectID)
                            {
                                // 角として扱う。
                                this.CornerLabel.Add(new KeyValuePair<CornerPosition, bool>(cornerPosition, true));
                                return;
                            }
                            else
                            {
                                // 角として扱わない
                                this.CornerLabel.Add(new KeyValuePair<CornerPosition, bool>(cornerPosition, false));
                                return;
                            }
                        }

                        if (OutOfIndex != vID)
                        {
                            if (vID != this.ObjectID)
                            {
                                // 角として扱う。
                                this.CornerLabel.Add(new KeyValuePair<CornerPosition, bool>(cornerPosition, true));
                                return;
                            }
                            else
                            {
                                // 角として扱わない
                                this.CornerLabel.Add(new KeyValuePair<CornerPosition, bool>(cornerPosition, false));
                                return;
                            }
                        }

                        return;
                    }

                    // 対角が自分と異なるオブジェクト
                    if (baseID != this.ObjectID)
                    {
                        // 隣接する２つのうち一方だけが同じオブジェクトの場合、角としない
                        if ((hID == this.ObjectID) ^ (vID == this.ObjectID))
                        {
                            // When the diagonal has another ID, exactly one matching neighbour
                            // means the outline passes this corner straight. Two matching
                            // neighbours (an inner bend) or none (an outer corner) count as a
                            // corner.
                            this.CornerLabel.Add(new KeyValuePair<CornerPosition, bool>(cornerPosition, false));
                        }
                        else
                        {
                            // 角として扱う。
                            this.CornerLabel.Add(new KeyValuePair<CornerPosition, bool>(cornerPosition, true));
                        }

                        return;
                    }

                    // 隣接する２つのうち一方だけが同じオブジェクトの場合、角とする
                    if ((hID == this.ObjectID) ^ (vID == this.ObjectID))
                    {
                        // When the diagonal has the same ID, exactly one matching neighbour makes
                        // a corner, while both or neither do not. Example: left same, upper
                        // different and upper-left same gives LeftTop true.
                        this.CornerLabel.Add(new KeyValuePair<CornerPosition, bool>(cornerPosition, true));
                    }
                    else
                    {
                        // 角として扱わない
                        this.CornerLabel.Add(new KeyValuePair<CornerPosition, bool>(cornerPosition, false));
                    }

                    return;
                };

            // 左上
            var checkID = OutOfIndex;

            // The diagonal is read only when both neighbours beside it are inside the grid, which
            // also keeps the diagonal inside it.
            if (OutOfIndex != nowLeftObjectId && OutOfIndex != nowUpperObjectId)
            {
                checkID = GetTargetID((int)position.X - 1, (int)position.Y - 1, objectIdArray, hMaxBlockCount);
            }

            // Each checkCorner call adds exactly one label, and the calls run in the order
            // LeftTop, LeftBottom, RightBottom, RightTop. CornerLabel positions 0 to 3 therefore
            // always follow this order, which GetCornerList's start index and its wrap at 4 depend
            // on.
            checkCorner(checkID, nowLeftObjectId, nowUpperObjectId, CornerPosition.LeftTop);

            // 左下
            checkID = OutOfIndex;

            if (OutOfIndex != nowLeftObjectId && OutOfIndex != nowLowerObjectId)
            {
                checkID = GetTargetID((int)position.X - 1, (int)position.Y + 1, objectIdArray, hMaxBlockCount);
            }


            checkCorner(checkID, nowLeftObjectId, nowLowerObjectId, CornerPosition.LeftBottom);

            // 右下
            checkID = OutOfIndex;

            if (OutOfIndex != nowRightObjectId && OutOfIndex != nowLowerObjectId)
            {
                checkID = GetTargetID((int)position.X + 1, (int)position.Y + 1, objectIdArray, hMaxBlockCount);
            }

            checkCorner(checkID, nowRightObjectId, nowLowerObjectId, CornerPosition.RightBottom);

            // 右上
            checkID = OutOfIndex;

            if (OutOfIndex != nowRightObjectId && OutOfIndex != nowUpperObjectId)
            {
                checkID = GetTargetID((int)position.X + 1, (int)position.Y - 1, objectIdArray, hMaxBlockCount);
            }

            checkCorner(checkID, nowRightObjectId, nowUpperObjectId, CornerPosition.RightTop);

            #endregion
        }

        /// <summary>
        /// 座標とインデックスの変換
        /// </summary>
        /// <param name="pointX">座標</param>
        /// <param name="pointY">座標</param>
        /// <param name="hMaxBlockCount">ブロック水平方向数</param>
        /// <returns>インデックス</returns>
        public static int PointToIndex(int pointX, int pointY, int hMaxBlockCount)
        {
            // Row-major conversion: column 3, row 2 on a 5-wide grid gives 3 + 2*5 = 13. The
            // result is not bounds-checked.
            return pointX + (pointY * hMaxBlockCount);
        }

        /// <summary>
        /// インデックスを座標に変換する
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="hMaxBlockCount">ブロック水平方向数</param>
        /// <param name="point">座標</param>
        /// <returns>変換に失敗した場合、False。それ以外の場合、座標を設定してTrueを返す。</returns>
        public static bool IndexToPoint(int index, int hMaxBlockCount, out Point point)
        {
            var returnValue = false;
            point = new Point();

            // Index 13 with width 5 gives (3, 2). A width of 0 throws DivideByZeroException, which
            // is caught, so the method returns false with point (0, 0).
            try
            {
                point.X = index % hMaxBlockCount;
                point.Y = index / hMaxBlockCount;

                returnValue = true;
            }
            catch (System.Exception)
            { }

            return returnValue;
        }

        /// <summary>
        /// ２次元配列における座標から、対応するオブジェクトIDを取得する
        /// </summary>
        /// <param name="pointX">２次元配列における座標</param>
        /// <param name="pointY">２次元配列における座標</param>
        /// <param name="objectIdArray">オブジェクトIDの入った１次元配列</param>
        /// <param name="hMaxBlockCount">ブロック水平方向数</param>
        /// <returns>オブジェクトID</returns>
        public static int GetTargetID(int pointX, int pointY, int[] objectIdArray, int hMaxBlockCount)
        {
            var index = PointToIndex(pointX, pointY, hMaxBlockCount);
            // Coordinates must lie inside the grid; an index outside objectIdArray throws
            // IndexOutOfRangeException.
            return objectIdArray[index];
        }
    }
}
