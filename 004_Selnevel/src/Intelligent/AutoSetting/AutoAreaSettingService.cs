/*
 * Turns a grid of per-block object IDs into a reduced polygon, and turns that polygon back into a
 * set of grid blocks. ScanObjectID groups block indices by ID, and GetMaximalAreaID picks the
 * largest group. ContourTracing walks the outline of a chosen ID from a start index and records
 * BlockInfo entries, whose corner labels GetCornerList turns into an ordered list of lattice
 * corner points. GetPolygonPoints then shrinks that list with ReducePoints and rasterises each
 * candidate through ConvertPointToAreaBlocks. A candidate is accepted only while CalcCoveredRate,
 * run in both directions against the largest group, meets CoveredRate and ContainedRate, the
 * settings the constructor stores.
 */
namespace Selnevel.Intelligent.AutoSetting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// 自動ぬり足しする場合の面積計算アルゴリズムの実装値を保持するクラス
    /// </summary>
    public class AutoAreaSettingService
    {
        #region static

        /// <summary>
        /// 頂点探索テーブル
        /// </summary>
        private static int[][][] vertexTable = new int[][][]
        {
            new int[8][]{
                new[]{ int.MinValue, int.MinValue },
                new[]{ 2, 1 },
                new[]{ 1, 1 },
                new[]{ 3, 1 },
                new[]{ 2, 1 },
                new[]{ 4, 1 },
                new[]{ 3, 1 },
                new[]{ 4, 1 }
            },
            new int[8][]{
                new[]{ int.MinValue, int.MinValue },
                new[]{ 1, 2 },
                new[]{ 1, 3 },
                new[]{ 0, 2 },
                new[]{ 2, 3 },
                new[]{ 1, 3 },
                new[]{ 3, 3 },
                new[]{ 2, 3 }
            },
            new int[8][]{
                new[]{ int.MinValue, int.MinValue },
                new[]{ 2, 2 },
                new[]{ 1, 2 },
                new[]{ 3, 2 },
                new[]{ 2, 2 },
                new[]{ 4, 2 },
                new[]{ 3, 2 },
                new[]{ 4, 2 }
            },
            new int[8][]{
                new[]{ int.MinValue, int.MinValue },
                new[]{ 1, 3 },
                new[]{ 1, 0 },
                new[]{ 0, 3 },
                new[]{ 2, 0 },
                new[]{ 1, 0 },
                new[]{ 3, 0 },
                new[]{ 2, 0 }
            },
            new int[8][]{
                new[]{ int.MinValue, int.MinValue },
                new[]{ 2, 3 },
                new[]{ 1, 3 },
                new[]{ 3, 3 },
                new[]{ 2, 3 },
                new[]{ 4, 3 },
                new[]{ 3, 3 },
                new[]{ 4, 3 }
            },
            new int[8][]{
                new[]{ int.MinValue, int.MinValue },
                new[]{ 1, 0 },
                new[]{ 1, 1 },
                new[]{ 0, 0 },
                new[]{ 2, 1 },
                new[]{ 1, 1 },
                new[]{ 3, 1 },
                new[]{ 2, 1 }
            },
            new int[8][]{
                new[]{ int.MinValue, int.MinValue },
                new[]{ 2, 0 },
                new[]{ 1, 0 },
                new[]{ 3, 0 },
                new[]{ 2, 0 },
                new[]{ 4, 0 },
                new[]{ 3, 0 },
                new[]{ 4, 0 }
            },
            new int[8][]
            {
                new[]{ int.MinValue, int.MinValue },
                new[]{ 1, 1 },
                new[]{ 1, 2 },
                new[]{ 0, 1 },
                new[]{ 2, 2 },
                new[]{ 1, 2 },
                new[]{ 3, 2 },
                new[]{ 2, 2 }
            }
        };

        /// <summary>
        /// 頂点探索テーブルの先頭２つの項目の識別子
        /// </summary>
        public enum VertexTableItemIndex
        {
            /// <summary>
            /// 頂点を検出するプロット数
            /// </summary>
            VertexCount = 0,

            /// <summary>
            /// 探索開始方向
            /// </summary>
            StartPosition = 1,
        }

        #endregion

        /// <summary>
        /// 頂点探索モードで使われる最大の点プロット数
        /// </summary>
        public int MaxPoint { get; set; }

        /// <summary>
        /// ブロックを分割する水平方向の数
        /// </summary>
        public int HorizontalBlockCount { get; set; }

        /// <summary>
        /// ブロックを分割する垂直方向の数
        /// </summary>
        public int VerticalBlockCount { get; set; }

        /// <summary>
        /// Shape配列の1要素あたりのビット数
        /// </summary>
        public int Octet { get; set; }

        /// <summary>
        /// 被覆率（頂点検出時に使用）
        /// </summary>
        public double CoveredRate { get; set; }

        /// <summary>
        /// 包含率（頂点検出時に使用）
        /// </summary>
        public double ContainedRate { get; set; }

        #region 背景・動体輪郭検出関数

        /// <summary>
        /// Groups every index of objectIdArray under its ID and skips cells equal to exceptValue,
        /// so the count of each list is that ID's area in blocks. Example: [1,1,2,-1] with
        /// exceptValue -1 gives {1:[0,1], 2:[2]}. Each list holds its indices in ascending order,
        /// and an empty or fully excluded array gives an empty dictionary.
        /// </summary>
        public static Dictionary<int, List<int>> ScanObjectID(
            int[] objectIdArray,
            int exceptValue)
        {
            if (null == objectIdArray)
            {
                throw new ArgumentNullException("objectIdArray");
            }

            var detectedObjectDictionary = new Dictionary<int, List<int>>();

            for (var i = 0; i < objectIdArray.Length; i++)
            {
                List<int> tmpIndexList;

                // オブジェクトID(背景or動体)
                var tmpObjectID = objectIdArray[i];

                // 除外値でない場合
                if (exceptValue != tmpObjectID)
                {
                    // オブジェクトIDをキーにインデックスを集計する(面積計算用)
                    // 面積を格納するリストが既存の場合
                    if (detectedObjectDictionary.TryGetValue(tmpObjectID, out tmpIndexList))
                    {
                        // インデックスを追加する
                        tmpIndexList.Add(i);
                    }
                    else
                    {
                        // なかったら新規にインデックスリストを新規生成して、オブジェクトIDとともに格納する
                        var newIndexList = new List<int>();
                        newIndexList.Add(i);
                        detectedObjectDictionary.Add(tmpObjectID, newIndexList);
                    }
                }
            }

            return detectedObjectDictionary;
        }

        /// <summary>
        /// Selects the entry with the longest index list. The comparison is strict, so on a tie the
        /// first entry met in enumeration wins. An empty dictionary returns false with a default
        /// pair. Example: {1:[0,1], 2:[2]} yields key 1 with its two indices.
        /// </summary>
        public static bool GetMaximalAreaID(Dictionary<int, List<int>> detectedObjectDictionary, out KeyValuePair<int, List<int>> maxAreaValue)
        {
            if (null == detectedObjectDictionary)
            {
                throw new ArgumentNullException("detectedObjectDictionary");
            }

            if (0 == detectedObjectDictionary.Count)
            {
                maxAreaValue = default(KeyValuePair<int, List<int>>);
                return false;
            }

            // These are only starting values. With lists built by ScanObjectID each list has at
            // least one index, so the first entry always replaces them.
            var maxAreaKey = -2;  // 背景と動体のうち、サイズが大きい方のオブジェクトID
            var maxArea = 0;     // サイズの大きいオブジェクトの数

            foreach (var item in detectedObjectDictionary)
            {
                // 大きさ判定
                if (maxArea < item.Value.Count)
                {
                    // 大きさが現在値より大きければ、値を保存する。
                    maxArea = item.Value.Count;
                    maxAreaKey = item.Key;
                }
            }

            // The pair holds the dictionary's own list object, so changes made through it show in
            // the dictionary.
            maxAreaValue = new KeyValuePair<int, List<int>>(maxAreaKey, detectedObjectDictionary[maxAreaKey]);

            return true;
        }

        #endregion

        #region 輪郭線走査関数

        /// <summary>
        /// Traces the outline of the region with targetObjectID that contains startIndex, on a grid
        /// hMaxBlockCount wide and vMaxBlockCount high stored row by row. Each step scans the eight
        /// neighbours of the current cell in switch order, starting two directions back from the
        /// last move. It moves to the first cell carrying the target ID and records that cell with
        /// its corner labels. The trace ends when the scan reaches startIndex again, which is not
        /// added twice, or after hMaxBlockCount*vMaxBlockCount steps.
        /// </summary>
        public static List<KeyValuePair<int, BlockInfo>> ContourTracing(
            int[] objectIdArray,
            int targetObjectID,
            int startIndex,
            int hMaxBlockCount,
            int vMaxBlockCount)
        {
            // 最初の参照方向
            var vOld = 2;
            // With vOld at 2, the first scan direction is (2+6)%8 = 0, the down-left neighbour.
            var vNew = 0;

            // プロット初期点のインデックス
            var index = 0;

            // 2次元配列でのインデックス初期位置
            var x = 0;
            var y = 0;

            // プロットした点を保存するリスト
            var returnValue = new List<KeyValuePair<int, BlockInfo>>();

            // プロット初期点
            var maxIndex = hMaxBlockCount * vMaxBlockCount;

            // Converts the row-major index to column and row; e.g. startIndex 13 with
            // hMaxBlockCount 5 gives x 3 and y 2.
            x = startIndex % hMaxBlockCount;
            y = startIndex / hMaxBlockCount;

            var point = new Point(x, y);
            var tmpBlock = new BlockInfo();
            // The start cell is recorded first, so the list begins with startIndex and its labels.
            tmpBlock.SetCornerLabel(objectIdArray, startIndex, ref point, hMaxBlockCount, vMaxBlockCount);

            // 保存リストに初期輪郭座標を格納する
            returnValue.Add(new KeyValuePair<int, BlockInfo>(startIndex, tmpBlock));

            // プロット処理
            for (; index < maxIndex; index++)
            {
                // breakフラグ
                var breakFlg = false;

                // 次の参照方向
                vNew = (vOld + 6) % 8;

                // 輪郭計算
                for (int i = 0; i < 8; i++)
                {
                    // These are fresh copies for each direction. The switch moves them before the
                    // closure runs, and the closure reads these same variables, so it sees the
                    // moved coordinates while x and y stay on the current cell until a hit.
                    var tmpX = x;
                    var tmpY = y;

                    // 次プロット検索
                    Func<bool> searchNextPlot = () =>
                    {
                        // 座標が範囲外か判定
                        if (IsOutOfRange(tmpX, tmpY, 0, hMaxBlockCount - 1, 0, vMaxBlockCount - 1))
                        {
                            // Neighbours outside the grid are skipped, and the next direction is
                            // tried.
                            return false;
                        }

                        // 計算した座標がターゲットか判定
                        var targetIndex = (tmpX + (tmpY * hMaxBlockCount));

                        // A hit on the start cell returns true and ends the trace. Any other hit
                        // moves x and y there, records the cell, keeps vNew as vOld so the next
                        // step knows where to begin, and sets breakFlg, while the closure itself
                        // still returns false.
                        if (targetObjectID == objectIdArray[targetIndex])
                        {
                            // 重複回避:計算した座標にプロットあり
                            // 過去にプロットあり
                            // かつ
                            // 輪郭線計算で探したのが初期値と同じ座標か判定
                            if (0 < returnValue.Count && startIndex == targetIndex)
                            {
                                // 最初の輪郭座標と同じなので終了
                                return true;
                            }

                            // 座標を仮保存する                        
                            x = tmpX;
                            y = tmpY;

                            // 角位置判定
                            var cornerPoint = new Point(x, y);
                            var cornerBlock = new BlockInfo();
                            // The labels describe the new cell's neighbourhood; GetCornerList
                            // later reads them to place polygon corners.
                            cornerBlock.SetCornerLabel(objectIdArray, targetIndex, ref cornerPoint, hMaxBlockCount, vMaxBlockCount);

                            // プロットした値を設定する
                            returnValue.Add(new KeyValuePair<int, BlockInfo>(targetIndex, cornerBlock));

                            // 参照方向を保存する
                            vOld = vNew;

                            // 周りの判定をしないようブレークする。
                            breakFlg = true;
                        }

                        // 走査は継続する
                        return false;
                    };

                    // 次にある方向を算出する
                    switch (vNew)
                    {
                        // Direction codes are 0 down-left, 1 down, 2 down-right, 3 right, 4
                        // up-right, 5 up, 6 up-left and 7 left, with y growing downward, and each
                        // code is one neighbour further round than the last. After a move right
                        // (3), the next scan starts at (3+6)%8 = 1, down.
                        case 0:
                            // 左に１，下に１移動
                            tmpX--;
                            tmpY++;
                            break;
                        case 1:
                            // 下に１
                            tmpY++;
                            break;
                        case 2:
                            // 右に１，下に１移動
                            tmpX++;
                            tmpY++;
                            break;
                        case 3:
                            // 右に１
                            tmpX++;
                            break;
                        case 4:
                            // 右に１，上に１移動
                            tmpX++;
                            tmpY--;
                            break;
                        case 5:
                            // 上に１
                            tmpY--;
                            break;
                        case 6:
                            // 左に１，上に１移動
                            tmpX--;
                            tmpY--;
                            break;
                        case 7:
                            // 左に１
                            tmpX--;
                            break;
                    }

                    // 次プロット判定
                    if (searchNextPlot())
                    {
                        // 輪郭線走査終了
                        return returnValue;
                    }

                    // ブレーク判定
                    if (breakFlg)
                    {
                        // A hit ends this neighbour scan, and the outer loop starts a new scan
                        // from the moved cell.
                        break;
                    }

                    // 次の参照方向へ進める
                    vNew = (++vNew) % 8;
                }
            }

            // Reached only when the step limit runs out; if no neighbour ever matches, the list
            // holds just the start cell.
            return returnValue;
        }

        #endregion

        #region 時計式判定

        /// <summary>
        /// 座標が画素範囲内か判定する。<br/>
        /// 範囲外ならTrue、範囲内なら、Falseを返す。
        /// </summary>
        /// <param name="x">座標x</param>
        /// <param name="y">座標y</param>
        /// <param name="xMin">範囲の左限界</param>
        /// <param name="xMax">範囲の右限界</param>
        /// <param name="yMin">範囲の上限界</param>
        /// <param name="yMax">範囲の下限界</param>
        /// <returns>範囲外:True、範囲内:Fales</returns>
        public static bool IsOutOfRange(int x, int y, int xMin, int xMax, int yMin, int yMax)
        {
            // Both bounds are inclusive: with xMin 0 and xMax 4, x 4 is in range while 5 and -1
            // are out.
            if ((x < xMin) || (xMax < x))
            {
                return true;
            }

            if ((y < yMin) || (yMax < y))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region 頂点探索処理（AutoArea2.0で使用。）

        /// <summary>
        /// 輪郭線走査結果から頂点一覧を算出する。
        /// </summary>
        /// <param name="blockList">輪郭線走査結果</param>
        /// <returns>頂点一覧。</returns>
        public static List<Point> GetCornerList(List<KeyValuePair<int, BlockInfo>> blockList)
        {
            // プロットした角一覧の保存する
            var cornerList = new List<Point>();

            // 最初の角
            var firstCorner = new Point();

            // The trace is treated as a closed loop, so the last block's next block is the first
            // one and the first block's previous block is the last one.
            for (var i = 0; i < blockList.Count; i++)
            {
                // 比較対象のインデックス番号
                var now = blockList[i];

                // 現在の角座標
                var nowPosition = now.Value.Position;

                // 次の角座標調査用
                Point nextPosition;
                Point prevPosition;

                // 角座標は結果から取得するが、最後であれば、最初の結果とすること
                if (blockList.Count - 1 == i)
                {
                    nextPosition = blockList[0].Value.Position;
                }
                else
                {
                    nextPosition = blockList[i + 1].Value.Position;
                }

                //前の角座標調査用
                if (0 == i)
                {
                    // 操作が繰り返されたとして、最初の要素と最後の要素を行き来するようにする
                    prevPosition = blockList[blockList.Count - 1].Value.Position;
                }
                else
                {
                    prevPosition = blockList[i - 1].Value.Position;
                }

                // 検出された線分の角度を求める
                var nextAngle = AutoAreaSettingService.GetAngle(ref nowPosition, ref nextPosition);
                // prevAngle is the direction of the step into this block and nextAngle the
                // direction of the step out of it, both in degrees.
                var prevAngle = AutoAreaSettingService.GetAngle(ref prevPosition, ref nowPosition);

                // -180～-0を 180～360 に変換する
                var convertedPrevAngle = AutoAreaSettingService.Convert180To360(prevAngle);

                // 前回角度から今回の角度を引く
                var calcVectorAngle = AutoAreaSettingService.GetVectorAngle(prevAngle, nextAngle);

                // 検出された線分の８方向の値を求める
                var vertexTableY = ((int)convertedPrevAngle / 45) - 1;
                // The incoming direction picks the table row and the turn angle picks the column.
                // Example: a straight run to the right has both angles 0. Convert180To360 gives
                // 360, so the row is 360/45-1 = 7. GetVectorAngle gives 180, so the column is
                // 180/45-1 = 3. Entry {0,1} has a count of 0, so a block in the middle of a
                // straight run adds no corner.
                var vertexTableX = ((int)calcVectorAngle / 45) - 1;

                // 検出された線分とその方向から、頂点テーブルの2つの値を取得する
                var vertexCount = vertexTable[vertexTableY][vertexTableX][(int)VertexTableItemIndex.VertexCount];
                // The first value is how many corner labels to read and the second is the label
                // index to start from. Column 0 holds int.MinValue in both, so the loop below
                // reads nothing for it.
                var startPosition = vertexTable[vertexTableY][vertexTableX][(int)VertexTableItemIndex.StartPosition];

                // その方向と見つかった線分から頂点を算出する
                if (now.Value.CornerLabel != null)
                {
                    // Reads vertexCount labels from startPosition, wrapping from 3 back to 0,
                    // since SetCornerLabel stores exactly four labels in the order LeftTop,
                    // LeftBottom, RightBottom, RightTop. Example: start 3 with count 2 reads
                    // RightTop, then LeftTop.
                    for (int j = 0, index = startPosition;
                        j < vertexCount;
                        j++)
                    {
                        // リセット
                        if (4 == index)
                        {
                            index = 0;
                        }

                        if (now.Value.CornerLabel[index].Value)
                        {
                            var point = new Point();

                            // Corners are points on the block grid lines: a block at (x, y) has
                            // its corners at (x, y), (x, y+1), (x+1, y+1) and (x+1, y).
                            switch (now.Value.CornerLabel[index].Key)
                            {
                                case CornerPosition.LeftTop:
                                    point = now.Value.Position;

                                    // firstCorner is set only from the first traced block's
                                    // LeftTop label; if that label is not read, it keeps the
                                    // default (0, 0).
                                    if (i == 0)
                                    {
                                        firstCorner = point;
                                    }

                                    break;
                                case CornerPosition.LeftBottom: point = new Point(now.Value.Position.X, now.Value.Position.Y + 1); break;
                                case CornerPosition.RightBottom: point = new Point(now.Value.Position.X + 1, now.Value.Position.Y + 1); break;
                                case CornerPosition.RightTop: point = new Point(now.Value.Position.X + 1, now.Value.Position.Y); break;
                                default:
                                    point = now.Value.Position;
                                    break;
                            }

                            // 登録済みの角でなければ追加する
                            if (!cornerList.Contains(point))
                            {
                                cornerList.Add(point);
                            }
                        }

                        // 位相を進める
                        index++;
                    }
                }
            }

            // 最初の点を最初に来るように並び変える
            for (int j = 0; j < cornerList.Count; j++)
            {
                // Rotates the list one place at a time until firstCorner is at the front. If
                // firstCorner is absent, Count rotations bring the list back to its original
                // order.
                var firstItem = cornerList[0];

                if (firstCorner == firstItem)
                {
                    break;
                }

                // 先頭を移動
                cornerList.RemoveAt(0);

                // 末尾に先頭の項目を移動
                cornerList.Add(firstItem);
            }

            return cornerList;
        }

        /// <summary>
        /// ２つの座標がどれだけの角度で差があるかを求める。（180度～-180度）
        /// </summary>
        /// <param name="point1">１つ目の座標。</param>
        /// <param name="point2">２つ目の座標。</param>
        /// <returns>２つ目の座標が１つ目の座標に対して、どれだけの角度になっているか求める(度数)。。。（180度～-180度）</returns>
        public static double GetAngle(ref Point point1, ref Point point2)
        {
            // Applies Math.Atan2 to the step from point1 to point2, giving -180 to 180 degrees; a
            // step toward larger y gives a positive angle, and (0,0) to (1,0) gives 0.
            var p1X = point2.X - point1.X;
            var p1Y = point2.Y - point1.Y;
            var arcTanValue = Math.Atan2(p1Y, p1X);

            return arcTanValue * (180 / Math.PI);
        }

        /// <summary>
        /// 座標から、ポリゴンの長さに変換する。
        /// </summary>
        /// <param name="pointLength">座標数</param>
        /// <param name="polyLength">ポリゴン長さ値</param>
        /// <returns>ポリゴン長さ値が０の場合は０、それ以外の場合は１を返す。</returns>
        public static uint ConvertPointLengthToPolyLength(int pointLength, out uint polyLength)
        {
            polyLength = 0;
            uint result = 1;

            // 座標数が０以上であれば、実行
            if (0 < pointLength)
            {
                // polyLength gets a single bit at position pointLength-1; e.g. 4 points give 1 <<
                // 3 = 8 and 1 point gives 1.
                polyLength |= (result << ((pointLength) - 1));
            }

            // ０だったら終了
            if (0 >= polyLength)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// 被覆率計算
        /// </summary>
        /// <param name="sourceList">比較対象リスト</param>
        /// <param name="targetList">含まれるかの確認対象のリスト</param>
        /// <remarks>
        ///  面積設定を行った上で、引数を２つ送れば、被覆率が求められる。
        /// </remarks>
        /// <returns>被覆率</returns>
        public static double CalcCoveredRate(
            List<int> sourceList,     // 比較対象リスト
            List<int> targetList     // 含まれるかの確認対象のリスト
          )
        {
            // Counts the sourceList items that have a match in targetList, then divides by the
            // source count. Each target item matches at most once because it is removed from a
            // working copy, and the caller's list stays unchanged. Example: source [1,2,3,4]
            // against target [2,4,5] gives 2/4 = 0.5, while swapping them gives 2/3. An empty
            // sourceList gives 0/0, which is NaN.
            uint containCnt = 0;

            var tmpTargetList = new List<int>(targetList);

            foreach (var sourceItem in sourceList)
            {
                for (int j = 0; j < tmpTargetList.Count; j++)
                {
                    if (sourceItem == tmpTargetList[j])
                    {
                        containCnt++;
                        tmpTargetList.RemoveAt(j);
                        break;
                    }
                }
            }

            return containCnt / ((double)sourceList.Count);
        }

        /// <summary>
        /// 前回の角度と今回の角度から、２つの線分のなす角度を求める
        /// </summary>
        /// <param name="prevAngle">前回の角度（-180～180に変換したもの）</param>
        /// <param name="nextAngle">今回の角度（-180～180に変換したもの）</param>
        /// <returns>０度より大きく３６０度以下で表現した角度</returns>
        public static double GetVectorAngle(double prevAngle, double nextAngle)
        {
            // Adds the change from prevAngle to nextAngle to 180, then wraps the sum into (0,
            // 360]. Equal angles give 180. Prev 0 with next 90 gives 90. Prev 90 with next 0 gives
            // 270. Prev -90 with next 90 gives 0, which wraps to 360.
            var calcVectorAngle = 180.0 + (prevAngle - nextAngle);

            if (calcVectorAngle <= 0)
            {
                calcVectorAngle += 360.0;
            }
            else if (360.0 < calcVectorAngle)
            {
                calcVectorAngle -= 360.0;
            }

            return calcVectorAngle;
        }

        /// <summary>
        /// 角度を-180度～180度になっているのを、０度～360度に変換する。
        /// </summary>
        /// <param name="angle">角度</param>
        /// <returns>０度～３６０度に変換した角度</returns>
        public static double Convert180To360(double angle)
        {
            // 180度以上、-180度以下にならないようにする。
            var centerPosition = 180.0;

            if (0.0 > angle)
            {
                centerPosition = -180.0;
            }

            // Non-negative angles become 360 minus the angle and negative ones become the angle's
            // negation: 0 gives 360, 90 gives 270, 180 gives 180 and -90 gives 90, all within (0,
            // 360].
            var tmpAngle = 180.0 + (centerPosition - angle);

            if (360.0 < tmpAngle)
            {
                tmpAngle -= 360;
            }

            return tmpAngle;
        }

        #endregion

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="maxPoint">頂点探索モードの最大点プロット数</param>
        /// <param name="horizontalBlockCount">ブロックを分割する水平方向の数</param>
        /// <param name="verticalBlockCount">ブロックを分割する垂直方向の数</param>
        /// <param name="octet">Shape配列の1要素あたりのビット数</param>
        /// <param name="coveredRate">被覆率（頂点検出時に使用）</param>
        /// <param name="containedRate">包含率（頂点検出時に使用）</param>
        public AutoAreaSettingService(int maxPoint, int horizontalBlockCount, int verticalBlockCount, int octet, double coveredRate, double containedRate)
        {
            // The constructor only stores the settings. GetPolygonPoints and
            // ConvertPointToAreaBlocks read them later, and MaxPoint also sizes the coordinate
            // buffer.
            this.MaxPoint = maxPoint;
            this.HorizontalBlockCount = horizontalBlockCount;
            this.VerticalBlockCount = verticalBlockCount;
            this.Octet = octet;
            this.CoveredRate = coveredRate;
            this.ContainedRate = containedRate;
        }

        #region 座標変換

        /// <summary>
        /// 座標一覧を圧縮し、座標一覧を変換する。
        /// </summary>
        /// <param name="hMaxBlockCount">水平方向に分割するブロックの数</param>
        /// <param name="vMaxBlockCount">垂直方向に分割するブロックの数</param>
        /// <param name="octet">Shape配列の1要素あたりのビット数</param>
        /// <param name="pointList">ぬり足し用の座標一覧</param>
        /// <returns>エリア番号一覧</returns>
        public Dictionary<int, Point> ConvertPointToAreaBlocks(int hMaxBlockCount, int vMaxBlockCount, int octet, List<Point> pointList)
        {
            // Rasterises a polygon. The points are packed as bytes and passed with shapeArray to
            // ConvertPolygonsToShape. shapeArray, hMaxBlockCount*vMaxBlockCount/octet bytes
            // rounded down, is then read bit by bit, and each set bit gives a block index whose
            // grid point is stored under that index.
            var areaIndexList = new Dictionary<int, Point>();

            // 座標配列（X,Yの順に格納）
            var pointArray = new byte[MaxPoint * 2];

            // 変換後返ってくる配列サイズ
            var retShapeLength = (hMaxBlockCount * vMaxBlockCount) / octet;

            // 返ってくる配列
            var shapeArray = new byte[retShapeLength];

            uint polyNumberArrayLength = 0;
            uint polyArrayLength = 0;

            // 配列に格納する添え字
            var index = 0;

            // Each point takes two bytes, X then Y, so pointList may hold at most MaxPoint points.
            // Convert.ToByte rounds each coordinate and throws OverflowException outside 0 to 255.
            foreach (var pl in pointList)
            {
                pointArray[index] = Convert.ToByte(pl.X);
                index++;
                pointArray[index] = Convert.ToByte(pl.Y);
                index++;
            }

            // polyNumberArrayLength gets the single-bit value for the point count and
            // polyArrayLength the 0 or 1 result; both are passed to ConvertPolygonsToShape.
            polyArrayLength = AutoAreaSettingService.ConvertPointLengthToPolyLength(pointList.Count, out polyNumberArrayLength);

            var result = Selnevel.Intelligent.Image.IntelligentService.ConvertPolygonsToShape(shapeArray, polyNumberArrayLength, pointArray, polyArrayLength);

            // Shape配列から、起動するスポット番号を導き出し、戻り値の配列に格納する。
            var spotIndex = 0;

            for (int i = 0; i < retShapeLength; i++)
            {
                var tgtShapeData = shapeArray[i];

                // Bits are read from the most significant down, because shifting left by j moves
                // bit 7-j into the 128 position. With octet 8, byte i covers block indices 8i to
                // 8i+7, so a first byte of 0xA0 marks blocks 0 and 2.
                for (int j = 0; j < octet; j++)
                {
                    // Shape配列が立っているか判定
                    var isApply = Convert.ToBoolean(128 & (tgtShapeData << j));

                    Point point;

                    // spotIndex only grows, so each block index is added at most once;
                    // IndexToPoint turns it into a column and row on the hMaxBlockCount-wide grid.
                    if (isApply && BlockInfo.IndexToPoint(spotIndex, hMaxBlockCount, out point))
                    {
                        areaIndexList.Add(spotIndex, point);
                    }

                    spotIndex++;
                }
            }

            return areaIndexList;
        }

        #endregion

        #region 点プロット数削減

        /// <summary>
        /// 被覆率・包含率の指定を満たすように頂点数を削減した座標一覧を取得する。
        /// </summary>
        /// <param name="corners">頂点一覧</param>
        /// <param name="maxAreaValue">ディクショナリ</param>
        /// <param name="pointList">頂点探索モードでの削減した頂点座標一覧</param>
        /// <returns>被覆率・包含率の指定を満たす座標が得られた場合trueを返す。</returns>
        public bool GetPolygonPoints(List<Point> corners, ref KeyValuePair<int, List<int>> maxAreaValue, out List<Point> pointList)
        {
            // プロット数計算
            int cornerCount = GetCornerCount(corners.Count);

            // プロット数減らして、頂点座標を取得する。            
            pointList = null;

            // 座標を取得する
            List<Point> pline = new List<Point>(corners);

            // 判定処理
            Func<double, double, bool> checkTarget = (coveredRate, containedRate) =>
            {
                // Both rates must reach their configured minimums; a NaN rate fails the test.
                return this.CoveredRate <= coveredRate && this.ContainedRate <= containedRate;
            };

            // 削減数と、再プロット数
            var containCount = corners.Count / 2;

            // The corners are split into two chains that share end points. The first runs from
            // corner 0 to corner n/2, and the second runs from corner n/2 to the last corner and
            // back to corner 0. Example: 6 corners give firstCount 4 (corners 0 to 3) and
            // lastCount 4 (corners 3, 4, 5, then 0).
            var firstCount = containCount + 1;
            var lastCount = corners.Count - containCount + 1;

            // 最後のプロットは入れる必要がないので、最後のは引く。
            var resetFirstCount = lastCount - 1;

            // 上側と下側に分ける
            Point[] firstPolyArray = new Point[firstCount];
            Point[] lastPolyArray = new Point[lastCount];

            // 配列を分ける
            corners.CopyTo(0, firstPolyArray, 0, firstCount);
            // Copies n - n/2 corners starting at index n/2, leaving the last slot of the second
            // chain for corner 0.
            corners.CopyTo(containCount, lastPolyArray, 0, resetFirstCount);

            // 最後のプロット計算採用値
            lastPolyArray[lastCount - 1] = corners[0];

            // 指定を満たしたかの判定。
            var isEnd = false;

            // The full corner list is tested only when it fits the MaxPoint-sized buffer of
            // ConvertPointToAreaBlocks. Passing sets isEnd, but pointList stays null until the
            // loop below assigns it.
            if (MaxPoint >= corners.Count)
            {
                // 頂点座標で構成する。
                var calcAreaDictionaryTmp = this.ConvertPointToAreaBlocks(this.HorizontalBlockCount, this.VerticalBlockCount, this.Octet, pline);

                // 背景被覆率（画像内を１００％とした場合に頂点座標列から算出した面積が背景面積に対してどれだけ被っているか）を求める。
                var backGroundCoveredRate = AutoAreaSettingService.CalcCoveredRate(maxAreaValue.Value, calcAreaDictionaryTmp.Keys.ToList());

                // 背景包含率（頂点座標列から算出した面積が背景面積をどれだけ含んでいるかを求める）
                var backGroundContainedRate = AutoAreaSettingService.CalcCoveredRate(calcAreaDictionaryTmp.Keys.ToList(), maxAreaValue.Value);

                // 被覆率、包含率がそれぞれ指定以上か判定
                bool result = checkTarget(backGroundCoveredRate, backGroundContainedRate);

                if (result)
                {
                    // 頂点探索の指定を満たしている
                    isEnd = true;
                }
            }

            // プロット数を減らす
            // 削減するプロット数の開始位置
            for (var plotsForDouglasPeuckerAlgorithm = cornerCount; plotsForDouglasPeuckerAlgorithm > 3; plotsForDouglasPeuckerAlgorithm--)
            {
                // プロット数が奇数の場合の端数
                var dumValue = plotsForDouglasPeuckerAlgorithm % 2;

                // 前半のプロット数
                var firstDpCount = ((plotsForDouglasPeuckerAlgorithm / 2) + dumValue);

                // 後半のプロット数（始点と終点の重複分を足す）
                var lastDpCount = (plotsForDouglasPeuckerAlgorithm - firstDpCount) + 2;

                // それぞれの配列でプロットの削減を行う。
                var reduceFirstPoint = DouglasPeuckerAlgorithm.ReducePoints(new List<Point>(firstPolyArray), firstDpCount);
                // Each round targets p points, with p counting down from cornerCount to 4. The
                // first chain keeps p/2 rounded up, and the second keeps the rest plus 2 because
                // its two shared end points are dropped next. Example: p 5 gives 3 and 4, and 3 +
                // (4-2) = 5 points when ReducePoints returns the requested counts.
                var reduceLastPoint = DouglasPeuckerAlgorithm.ReducePoints(new List<Point>(lastPolyArray), lastDpCount);

                // 始点と終点は削除する。
                reduceLastPoint.RemoveAt(0);
                // Dropping the second chain's first and last entries keeps corner n/2 and corner 0
                // from appearing twice, provided ReducePoints keeps the chain's end points.
                reduceLastPoint.RemoveAt(reduceLastPoint.Count - 1);

                // リストを連結する。
                reduceFirstPoint.AddRange(reduceLastPoint);

                // 座標をチェックする
                var calcAreaDictionaryTmp = this.ConvertPointToAreaBlocks(this.HorizontalBlockCount, this.VerticalBlockCount, this.Octet, reduceFirstPoint);

                // 頂点探索値更新
                pointList = reduceFirstPoint;

                // 背景被覆率（画像内を１００％とした場合に頂点座標列から算出した面積が背景面積に対してどれだけ被っているか）を求める。
                var backGroundCoveredRate = AutoAreaSettingService.CalcCoveredRate(maxAreaValue.Value, calcAreaDictionaryTmp.Keys.ToList());

                // 背景包含率（頂点座標列から算出した面積が背景面積をどれだけ含んでいるかを求める）
                var backGroundContainedRate = AutoAreaSettingService.CalcCoveredRate(calcAreaDictionaryTmp.Keys.ToList(), maxAreaValue.Value);

                // 被覆率、包含率がそれぞれ指定以上か判定
                bool result = checkTarget(backGroundCoveredRate, backGroundContainedRate);

                // A failing round ends the search. If p is still at or above MaxPoint, pointList
                // keeps the reduction just tested. Otherwise it falls back to pline, the last
                // accepted polygon, which is the unreduced corner copy when no round has passed.
                if (!result)
                {
                    // 最大プロット数以上で指定を満たさなくなった場合は、そのプロット座標のまま中止する
                    if (this.MaxPoint <= plotsForDouglasPeuckerAlgorithm)
                    {
                        break;
                    }

                    // 直前の点プロット座標で頂点探索値更新
                    pointList = pline;

                    // 終了
                    break;
                }

                // ここまでの座標で指定を満たしているので、採用済みフラグを立てる。
                pline = reduceFirstPoint;
                // A passing reduction becomes the fallback and marks success, and the next round
                // tries one point fewer.
                isEnd = true;
            }

            // Returns true when the full list or any reduction met both rates. pointList stays
            // null when cornerCount is below 4, because the loop then never runs.
            return isEnd;
        }

        /// <summary>
        /// 頂点探索を開始するプロット数を取得する（最大プロット数で制限する）。
        /// </summary>
        /// <param name="cornerCount">頂点探索モードでプロット数を処理する前のプロット数</param>
        /// <returns>指定のプロット数</returns>
        private int GetCornerCount(int cornerCount)
        {
            // 指定されているプロット数
            if (cornerCount <= this.MaxPoint)
            {
                // Caps the starting count at MaxPoint; e.g. 12 corners with MaxPoint 8 gives 8.
                return cornerCount;
            }

            return this.MaxPoint;
        }

        #endregion
    }
}
