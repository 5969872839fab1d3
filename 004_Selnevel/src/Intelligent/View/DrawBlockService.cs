/*
 * Draws overlays directly into a raw image buffer holding three bytes per pixel, with rows packed
 * ImageWidth*3 bytes apart. The constructor divides the image into LongSideBlocks columns by
 * ShortSideBlocks rows. For every block it precomputes the byte index of each border pixel. Block
 * methods use that table or take pixel indexes; the coordinate methods clip to the image and draw
 * solid, blended or dashed lines, fills, dashed rectangles and outlined crosses. Every write goes
 * through setRGB or setShiftRGB, which skip negative indexes and indexes past Length - 2.
 */
using System;
namespace Selnevel.Intelligent.View
{
    public class DrawBlockService
    {
        /// <summary>
        /// Expected to hold ImageWidth*ImageHeight*3 bytes, the layout the precomputed table
        /// assumes; the drawing methods modify it in place.
        /// </summary>
        public byte[] Image { get; set; }
        public int ImageWidth { get; private set; }
        public int ImageHeight { get; private set; }
        public int BlockWidth { get; private set; }
        public int BlockHeight { get; private set; }
        public int LongSideBlocks { get; private set; }
        public int ShortSideBlocks { get; private set; }
        /// <summary>
        /// Bytes per pixel; it multiplies every x step, and multiplied by ImageWidth it gives the
        /// row stride.
        /// </summary>
        public const int RGB_OFFSET = 3;
        /// <summary>
        /// Fill value for table slots that get no border index, such as the unused slots of a
        /// shorter last block row.
        /// </summary>
        public const int INDEX_NO_DRAW = -1;
        /// <summary>
        /// DrawRect passes this value to the dashed-line methods; with 2, each edge repeats 2 solid
        /// pixels followed by 2 blank ones.
        /// </summary>
        public const int DASHIED_LINE_INTERVAL_LENGTH = 2;
        /// <summary>
        /// Pixel shift added to x by the block methods, DrawRect, the coordinate FillRect and
        /// DrawRimmedCross. The coordinate line methods do not add it themselves, so anyone calling
        /// them directly must include it.
        /// </summary>
        public int HorizontalOffset { get; set; }
        public int MaxBlockPointX { get; set; }
        public int MaxBlockPointY { get; set; }
        /// <summary>
        /// MaxImageX and MaxImageY start at the image size and are what RoundCoordinate passes to
        /// TrackViewData.RoundTrackCoordinate.
        /// </summary>
        public int MaxImageX { get; set; }
        public int MaxImageY { get; set; }

        /// <summary>
        /// Indexed [block row, block column, slot]; each slot holds the byte index of one border
        /// pixel in Image, or INDEX_NO_DRAW.
        /// </summary>
        private int[,,] blockTable;

        public DrawBlockService(int imageWidth, int imageHeight, int longSide, int ShortSide)
        {
            MaxImageX = this.ImageWidth = imageWidth;
            MaxImageY = this.ImageHeight = imageHeight;
            MaxBlockPointX = this.LongSideBlocks = longSide;
            MaxBlockPointY = this.ShortSideBlocks = ShortSide;

            // Width rounds down and height rounds up. A 100x50 image with 10 columns and 3 rows
            // gives 10-by-17 blocks, because 50 / 3 = 16.67 rounds up to 17, and the last row
            // receives the 16 pixel rows that remain. LongSideBlocks must be nonzero for this
            // division.
            this.BlockWidth = this.ImageWidth / this.LongSideBlocks;
            this.BlockHeight = (int)Math.Ceiling((double)this.ImageHeight / (double)this.ShortSideBlocks);

            blockTable = generateTable(this.ImageWidth,
                                       this.ImageHeight,
                                       this.BlockWidth,
                                       this.BlockHeight,
                                       this.LongSideBlocks,
                                       this.ShortSideBlocks);
        }

        /// <summary>
        /// 塗りつぶし矩形のサイド
        /// </summary>
        public enum BlockRectSide
        {
            /// <summary>
            /// Only Top is used as a slot index, in FillRect, where its value 0 selects the block's
            /// top-left pixel; the other values are not the starting slots of their edges.
            /// </summary>
            Top = 0,
            Left = 1,
            Right = 2,
            Bottom = 3,
        }

        /// <summary>
        /// ブロックの枠の画像配列インデックスのテーブルを生成する。
        /// </summary>
        /// <param name="imageWidth">画像の横サイズ</param>
        /// <param name="imageHeight">画像の縦サイズ</param>
        /// <param name="blockWidth">ブロックの横サイズ</param>
        /// <param name="blockHeight">ブロックの縦サイズ :長辺 ブロックは 1pix縦に少なくなる場合がある。</param>
        /// <param name="longSideBlocks">長辺のブロック数</param>
        /// <param name="shortSideBlocks">短辺のブロック数</param>
        /// <returns>[短辺ブロック数, 長辺ブロック数, BlockRectSize]</returns>
        private static int[,,] generateTable(int imageWidth,
                                               int imageHeight,
                                               int blockWidth,
                                               int blockHeight,
                                               int longSideBlocks,
                                               int shortSideBlocks)
        {
            // Slots in each block run as follows: the top edge (blockWidth slots), then the left
            // edge and the right edge (blockHeight slots each), then the bottom edge (blockWidth
            // slots). That total is what getBlockRectSize returns, and each slot holds the index
            // of a pixel's first byte.
            int blockRectSize = getBlockRectSize(blockWidth, blockHeight);

            var ret = new int[shortSideBlocks, longSideBlocks, blockRectSize];

            // 1行分の配列長
            int verticalOffset = getVerticalOffset(imageWidth);

            // ブロックの横幅
            var blockHorizontalWidth = blockWidth;
            // ブロックの縦幅、デフォルト
            var blockVerticalHeight = blockHeight;

            // Pre-filling with INDEX_NO_DRAW leaves the slots a shorter last row never reaches at
            // -1 rather than 0, which would be a real pixel.
            initArray(ret, shortSideBlocks, longSideBlocks, blockRectSize, INDEX_NO_DRAW);

            // 短辺
            for (int subShortSideBlockCounter = 0; subShortSideBlockCounter < shortSideBlocks; subShortSideBlockCounter++)
            {
                // ブロックの縦幅、最終行なら 幅は残りすべて
                if (subShortSideBlockCounter == shortSideBlocks - 1)
                {
                    // Takes the final bottom-edge slot of the last block in the row above, which
                    // is that row's bottom-right pixel. With a 100x50 image, 10 columns and 3
                    // rows, that pixel is (99, 33), giving 33*300 + 99*3 = 10197. Then 15000 -
                    // 10197 = 4803, and 4803 / 300 = 16 rows left. Because this reads block row
                    // shortSideBlocks - 2, it relies on there being at least two block rows.
                    int countedMax = ret[shortSideBlocks - 2, longSideBlocks - 1, blockRectSize - 1];
                    int targetMax = imageWidth * imageHeight * RGB_OFFSET;
                    int remainNum = targetMax - countedMax;

                    // Only the final block row uses this height. Its left and right edges fill
                    // fewer slots, but offset still advances by blockHeight, so each edge starts
                    // at the same slot in every block.
                    blockVerticalHeight = remainNum / verticalOffset;
                }

                // 長辺
                for (int longSideBlockCounter = 0; longSideBlockCounter < longSideBlocks; longSideBlockCounter++)
                {
                    // この行にくる場合は、必ずこのブロックの横幅になる
                    int horizontalBaseIndex = longSideBlockCounter * blockWidth * RGB_OFFSET;
                    // 縦ブロックのインデックス
                    int verticalBaseIndex = subShortSideBlockCounter * blockHeight * imageWidth * RGB_OFFSET;

                    // このブロックのそれぞれ始めと終わりをセットしていく

                    int offset = 0;

                    int index;
                    int i;

                    // 始め 上辺
                    for (i = 0; i < blockHorizontalWidth; i++)
                    {
                        // 3 はRGB分の配列を考慮している
                        index = (i * RGB_OFFSET) + horizontalBaseIndex + verticalBaseIndex;
                        // The top edge holds consecutive pixels 3 bytes apart, starting at the
                        // block's top-left pixel. In a 100-wide image with 10x17 blocks, block row
                        // 1, column 2 starts at 1*17*300 + 2*10*3 = 5160. Earlier rows are always
                        // full height, which is why the row start uses blockHeight.
                        ret[subShortSideBlockCounter, longSideBlockCounter, i] = index;
                    }
                    offset += blockWidth;

                    // 左辺
                    // 今いる位置
                    int currentBaseIndex = verticalBaseIndex;
                    int j;

                    // 下に1行ずつ移動していく
                    for (j = 0; j < blockVerticalHeight; j++)
                    {
                        // The left edge moves down one row, verticalOffset bytes, per step from
                        // the block's top-left pixel.
                        index = (j * verticalOffset) + horizontalBaseIndex + currentBaseIndex;
                        ret[subShortSideBlockCounter, longSideBlockCounter, j + offset] = index;
                    }
                    offset += blockHeight;

                    // 右辺
                    // 今セットする水平要素 1ブロック分 ( 右辺 )
                    // -3 は、端からその色1つ分を除外した場合を考える
                    int horizontalEndBaseIndex = horizontalBaseIndex + (blockHorizontalWidth - 1) * RGB_OFFSET;
                    int k;

                    // この列で 順次加算しながら下に移動
                    for (k = 0; k < blockVerticalHeight; k++)
                    {
                        // The right edge follows the same steps as the left edge, but starts
                        // (blockWidth - 1) * 3 bytes to the right, at the block's last column.
                        index = (k * verticalOffset) + horizontalEndBaseIndex + verticalBaseIndex;
                        ret[subShortSideBlockCounter, longSideBlockCounter, k + offset] = index;
                    }
                    offset += blockHeight;

                    // 下辺
                    int bottomBaseIndex = verticalBaseIndex + ((blockVerticalHeight - 1) * verticalOffset);
                    // The bottom edge lies on the block's last real row, so in the final block row
                    // it follows the shortened height.
                    int horizontalBaseIndex2 = horizontalBaseIndex;
                    int l;

                    for (l = 0; l < blockHorizontalWidth; l++)
                    {
                        index = (l * RGB_OFFSET) + horizontalBaseIndex2 + bottomBaseIndex;
                        ret[subShortSideBlockCounter, longSideBlockCounter, l + offset] = index;
                    }
                }
            }

            return ret;

        }

        /// <summary>
        /// 縦オフセットを取得
        /// </summary>
        private static int getVerticalOffset(int imageWidth)
        {
            // Row stride in bytes; no padding between rows is assumed anywhere in this class.
            return imageWidth * RGB_OFFSET;
        }

        /// <summary>
        /// 配列初期化
        /// </summary>
        /// <param name="array">対象配列</param>
        /// <param name="index1Length">インデックス１の長さ</param>
        /// <param name="index2Length">インデックス２の長さ</param>
        /// <param name="index3Length">インデックス３の長さ</param>
        /// <param name="value">初期値</param>
        private static void initArray(int[,,] array,
                                        int index1Length,
                                        int index2Length,
                                        int index3Length,
                                        int value)
        {
            for (int i = 0; i < index1Length; i++)
            {
                for (int j = 0; j < index2Length; j++)
                {
                    for (int k = 0; k < index3Length; k++)
                    {
                        array[i, j, k] = value;
                    }
                }
            }
        }

        /// <summary>
        /// targetの配列に対象点のRGB情報をセットする。
        /// </summary>
        /// <param name="rgb">RGB構造体</param>
        /// <param name="target">対象配列</param>
        /// <param name="index">セットする位置</param>
        private static void setRGB(ref RGB rgb, byte[] target, int index)
        {
            try
            {
                // Negative indexes and indexes past Length - 2 return without writing, and the
                // empty catch keeps any exception raised here from reaching the drawing loops.
                if (index > target.Length - 2)
                {
                    return;
                }

                if (0 > index)
                {
                    return;
                }

                // The channel order in the buffer is B, G, R, the reverse of the struct's field
                // order.
                target[index] = rgb.B;
                target[index + 1] = rgb.G;
                target[index + 2] = rgb.R;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// targetの配列に対象点のRGB情報を重ねてセットする。
        /// 見えている映像に色を薄く重ねて描くことができる。
        /// </summary>
        private static void setShiftRGB(ref RGB rgb, byte[] target, int index)
        {
            try
            {
                if (index > target.Length - 2)
                {
                    return;
                }

                if (0 > index)
                {
                    return;
                }

                // Weighted average of three parts existing to one part new: existing 200 with new
                // 0 gives 600 >> 2 = 150. The largest case, 255*3 + 255 = 1020, shifts to 255, so
                // the result always fits in a byte.
                target[index] = (byte)((target[index] * 3 + rgb.B) >> 2);
                target[index + 1] = (byte)((target[index + 1] * 3 + rgb.G) >> 2);
                target[index + 2] = (byte)((target[index + 2] * 3 + rgb.R) >> 2);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ブロックの枠の長さを求める。
        /// </summary>
        /// <param name="blockWidth">ブロックの横幅</param>
        /// <param name="blockHeight">ブロックの縦幅</param>
        /// <returns>ブロックの枠の長さ</returns>
        private static int getBlockRectSize(int blockWidth, int blockHeight)
        {
            // 2だけ、左辺、右辺（縦幅の分）
            // 2だけ、上辺下辺（横幅の分）
            return blockWidth * 2 + blockHeight * 2;
        }

        /// <summary>
        /// 対象のブロックの位置に矩形を設定
        /// </summary>
        /// <param name="longSideIndex">横列</param>
        /// <param name="shortSideIndex">縦軸</param>
        /// <param name="horizontalSideLength">精度横幅</param>
        /// <param name="verticalSideLength">精度縦幅</param>
        /// <param name="rgb">色構造体</param>
        public void FillRect(int longSideIndex,
                              int shortSideIndex,
                              int horizontalSideLength,
                              int verticalSideLength,
                              ref RGB rgb)
        {
            // Slot 0 holds the block's top-left pixel. The fill starts there, shifted right by
            // HorizontalOffset pixels, and blends a horizontalSideLength by verticalSideLength
            // area to the right and downward.
            int baseIndex = blockTable[shortSideIndex, longSideIndex, (int)DrawBlockService.BlockRectSide.Top];
            baseIndex += HorizontalOffset * RGB_OFFSET;
            int verticalOffset = getVerticalOffset(this.ImageWidth);

            for (int y = 0; y < verticalSideLength; y++)
            {
                // 下に今上端の部分をオフセットしていく
                int currentRow = baseIndex + (verticalOffset * y);

                for (int x = 0; x < horizontalSideLength; x++)
                {
                    int currentIndex = currentRow + (RGB_OFFSET * x);

                    setShiftRGB(ref rgb, this.Image, currentIndex);
                }
            }
        }

        /// <summary>
        /// ブロック座標からピクセル座標の縦線を引く。
        /// </summary>
        /// <param name="baseIndex">ブロック座標</param>
        /// <param name="length">長さ</param>
        /// <param name="rgb">色情報</param>
        public void DrawVerticalLine(int baseIndex,
                                       int length,
                                       ref RGB rgb)
        {
            // The loop runs from 0 to length inclusive, so length 10 draws 11 pixels. baseIndex is
            // a pixel index, x + y * ImageWidth, and is converted to bytes only after
            // HorizontalOffset is added.
            for (int i = 0; i <= length; i++)
            {
                int currentIndex = ((baseIndex + HorizontalOffset) + (i * ImageWidth)) * RGB_OFFSET;

                if (currentIndex + 2 < this.Image.Length)
                {
                    setRGB(ref rgb, this.Image, currentIndex);
                }
            }
        }

        /// <summary>
        /// ブロック座標からピクセル座標の横線を引く。
        /// </summary>
        /// <param name="baseIndex">ブロック座標</param>
        /// <param name="length">長さ</param>
        /// <param name="rgb">色情報</param>
        public void DrawHorizontalLine(int baseIndex,
                                         int length,
                                         ref RGB rgb)
        {
            // Same as the vertical variant, but steps one pixel to the right each time; length + 1
            // pixels are drawn.
            for (int i = 0; i <= length; i++)
            {
                int currentIndex = ((baseIndex + HorizontalOffset) + i) * RGB_OFFSET;

                if (currentIndex + 2 < this.Image.Length)
                {
                    setRGB(ref rgb, this.Image, currentIndex);
                }
            }
        }

        /// <summary>
        /// 座標をブロックに収める。
        /// </summary>
        public void RoundCoordinate(TrackViewData targetData)
        {
            // The rounding itself is done in TrackViewData; this method only supplies MaxImageX
            // and MaxImageY, which are settable and so may differ from the image size.
            targetData.RoundTrackCoordinate(MaxImageX, MaxImageY);
        }

        /// <summary>
        /// 指定した座標間を破線で囲む
        /// </summary> 
        /// <param name="solidLineRgb">線の色</param>
        /// <param name="blankRgb">空白の色</param>
        public void DrawRect(int topLeftX,
                              int topLeftY,
                              int bottomLeftX,
                              int bottomLeftY,
                              int bottomRightX,
                              int bottomRightY,
                              int topRightX,
                              int topRightY,
                              ref RGB solidLineRgb,
                              ref RGB blankRgb)
        {
            // Draws the edges in the order top, left, bottom, right. Each dashed line restarts its
            // pattern, so every edge begins with a solid run at its starting corner.
            // HorizontalOffset is added here to the X values only, because the dashed methods do
            // not add it.
            DrawDashedHorizontalLine(topLeftX + HorizontalOffset, topLeftY, topRightX + HorizontalOffset, ref solidLineRgb, ref blankRgb, DASHIED_LINE_INTERVAL_LENGTH);
            DrawDashedVerticalLine(topLeftX + HorizontalOffset, topLeftY, bottomLeftY, ref solidLineRgb, ref blankRgb, DASHIED_LINE_INTERVAL_LENGTH);
            DrawDashedHorizontalLine(bottomLeftX + HorizontalOffset, bottomLeftY, bottomRightX + HorizontalOffset, ref solidLineRgb, ref blankRgb, DASHIED_LINE_INTERVAL_LENGTH);
            DrawDashedVerticalLine(topRightX + HorizontalOffset, topRightY, bottomRightY, ref solidLineRgb, ref blankRgb, DASHIED_LINE_INTERVAL_LENGTH);
        }

        /// <summary>
        /// 指定した座標間を塗りつぶす
        /// </summary> 
        /// <param name="rgb">色</param>
        public void FillRect(int topLeftX,
                               int topLeftY,
                                 int bottomLeftX,
                                 int bottomLeftY,
                                 int bottomRightX,
                                 int bottomRightY,
                                 int topRightX,
                                 int topRightY,
                                 ref RGB rgb)
        {
            // Fills rows topRightY through bottomRightY - 1, leaving out the bottom row; 10 and 13
            // fill rows 10, 11 and 12. Each row is a blended line from topLeftX to topRightX
            // inclusive.
            int height = bottomRightY - topRightY;

            for (int point = 0; point < height; point++)
            {
                int verticalIndex = topRightY + point;
                // 下に塗っていく
                DrawHorizontalLine(topLeftX + HorizontalOffset, verticalIndex, topRightX + HorizontalOffset, ref rgb, true);
            }
        }

        /// <summary>
        /// 垂直線を引く（ピクセル座標）
        /// </summary>
        /// <param name="X1">左上のx座標</param>
        /// <param name="Y1">左上のy座標</param>
        /// <param name="Y2">右下のy座標</param>
        /// <param name="rgb">色</param>
        /// <param name="transparent">透明フラグ</param>
        public void DrawVerticalLine(int X1, int Y1, int Y2, ref RGB rgb, bool transparent)
        {
            #region 端数処理
            // A column off the image, or a span lying wholly above or below it, draws nothing. A
            // partly visible span is clamped to 0..ImageHeight - 1, so Y1 = -3, Y2 = 5 becomes
            // 0..5, six pixels.
            if (X1 < 0 || X1 >= ImageWidth)
            {
                return;
            }
            if (Y2 < 0 || Y1 >= ImageHeight)
            {
                return;
            }
            if (Y1 < 0)
            {
                Y1 = 0;
            }
            if (Y2 >= ImageHeight)
            {
                Y2 = ImageHeight - 1;
            }
            #endregion

            // 引く線の長さ
            int lineLength = Y2 - Y1 + 1;

            // 1行分、縦幅に足していく配列長
            int verticalOffset = getVerticalOffset(ImageWidth);

            // 起点座標のインデックス
            int baseIndex = (X1 * RGB_OFFSET) + (Y1 * verticalOffset);

            for (int i = 0; i < lineLength; i++)
            {
                int currentIndex = baseIndex + (i * verticalOffset);

                if (currentIndex + 2 < this.Image.Length)
                {
                    // When transparent is set, a quarter of the color is blended over the existing
                    // pixel; otherwise the color replaces it.
                    if (transparent)
                    {
                        setShiftRGB(ref rgb, this.Image, currentIndex);
                    }
                    else
                    {
                        setRGB(ref rgb, this.Image, currentIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 垂直の破線を引く（ピクセル座標）
        /// </summary>
        /// <param name="X1">左上のx座標</param>
        /// <param name="Y1">左上のy座標</param>
        /// <param name="Y2">右下のy座標</param>
        /// <param name="solidLineRgb">線の色</param>
        /// <param name="blankRgb">空白の色</param>
        /// <param name="dashInterval">何ピクセル毎に空白をつけるか</param>
        public void DrawDashedVerticalLine(int X1, int Y1, int Y2, ref RGB solidLineRgb, ref RGB blankRgb, int dashInterval)
        {
            #region 端数処理
            if (X1 < 0 || X1 >= ImageWidth)
            {
                return;
            }
            if (Y2 < 0 || Y1 >= ImageHeight)
            {
                return;
            }
            if (Y1 < 0)
            {
                Y1 = 0;
            }
            if (Y2 >= ImageHeight)
            {
                Y2 = ImageHeight - 1;
            }
            #endregion

            // 引く線の長さ
            int lineLength = Y2 - Y1 + 1;

            // 1行分、縦幅に足していく配列長
            int verticalOffset = getVerticalOffset(ImageWidth);

            // 起点座標のインデックス
            int baseIndex = (X1 * RGB_OFFSET) + (Y1 * verticalOffset);

            // 破線の切り替え
            int solidLineLength = dashInterval * 2;
            int blankLineLength = dashInterval;
            // dashLineCounter is passed by ref, so the dash pattern carries on from pixel to pixel
            // along the whole line.
            int dashLineCounter = 0;

            for (int i = 0; i < lineLength; i++)
            {
                int currentIndex = baseIndex + (i * verticalOffset);

                if (currentIndex + 2 < this.Image.Length)
                {
                    // DrawDashedLine uses its first argument, dashInterval * 2, as the cycle
                    // length and its second, dashInterval, as the solid run; with 2, that gives 2
                    // solid pixels then 2 blank ones.
                    DrawDashedLine(solidLineLength, blankLineLength, ref dashLineCounter, ref solidLineRgb, ref blankRgb, currentIndex);
                }
            }
        }

        /// <summary>
        /// 水平線を引く（ピクセル座標）
        /// </summary>
        /// <param name="X1">左上のx座標</param>
        /// <param name="Y1">左上のy座標</param>
        /// <param name="X2">右下のx座標</param>
        /// <param name="rgb">線の色</param>
        /// <param name="transparent">透明フラグ</param>
        public void DrawHorizontalLine(int X1, int Y1, int X2, ref RGB rgb, bool transparent)
        {
            #region 端数処理
            // Same clipping as the vertical line, with the axes swapped.
            if (Y1 < 0 || Y1 >= ImageHeight)
            {
                return;
            }
            if (X2 < 0 || X1 >= ImageWidth)
            {
                return;
            }
            if (X1 < 0)
            {
                X1 = 0;
            }
            if (X2 >= ImageWidth)
            {
                X2 = ImageWidth - 1;
            }
            #endregion

            // 引く線の長さ
            int lineLength = X2 - X1 + 1;

            // 1行分の配列長
            int verticalOffset = getVerticalOffset(ImageWidth);

            // 起点座標のインデックス
            int horizontalOffset = RGB_OFFSET;
            int baseIndex = (X1 * RGB_OFFSET) + (Y1 * verticalOffset);

            for (int i = 0; i < lineLength; i++)
            {
                int currentIndex = baseIndex + (i * horizontalOffset);

                if (transparent)
                {
                    setShiftRGB(ref rgb, this.Image, currentIndex);
                }
                else
                {
                    setRGB(ref rgb, this.Image, currentIndex);
                }
            }
        }

        /// <summary>
        /// 水平の破線を引く（ピクセル座標）
        /// </summary>
        /// <param name="X1">左上のx座標</param>
        /// <param name="Y1">左上のy座標</param>
        /// <param name="X2">右下のx座標</param>
        /// <param name="solidLineRgb">線の色</param>
        /// <param name="blankRgb">空白の色</param>
        /// <param name="dashInterval">何ピクセル毎に空白をつけるか</param>
        public void DrawDashedHorizontalLine(int X1, int Y1, int X2, ref RGB solidLineRgb, ref RGB blankRgb, int dashInterval)
        {
            #region 端数処理
            // Clips exactly as DrawHorizontalLine does before the dash pattern is applied.
            if (Y1 < 0 || Y1 >= ImageHeight)
            {
                return;
            }
            if (X2 < 0 || X1 >= ImageWidth)
            {
                return;
            }
            if (X1 < 0)
            {
                X1 = 0;
            }
            if (X2 >= ImageWidth)
            {
                X2 = ImageWidth - 1;
            }
            #endregion

            // 引く線の長さ
            int lineLength = X2 - X1 + 1;

            // 1行分の配列長
            int verticalOffset = getVerticalOffset(ImageWidth);
            int horizontalOffset = RGB_OFFSET;

            // 起点座標のインデックス
            int baseIndex = (X1 * RGB_OFFSET) + (Y1 * verticalOffset);

            // 破線の切り替え
            int solidLineLength = dashInterval * 2;
            int blankLineLength = dashInterval;
            int dashLineCounter = 0;

            for (int i = 0; i < lineLength; i++)
            {
                int currentIndex = baseIndex + (i * horizontalOffset);

                DrawDashedLine(solidLineLength, blankLineLength, ref dashLineCounter, ref solidLineRgb, ref blankRgb, currentIndex);
            }
        }

        /// <summary>
        /// 破線を引く処理
        /// </summary>
        private void DrawDashedLine(int lineLength, int solidLineLength, ref int dashLineCounter, ref RGB solidLineRgb, ref RGB blankRgb, int index)
        {
            // 線
            if ((0 <= dashLineCounter) && (dashLineCounter < solidLineLength))
            {
                // Trace with lineLength 4 and solidLineLength 2: counter values 0 and 1 draw
                // solid, 2 draws blank, and 3 draws blank then resets to 0, so the pattern repeats
                // every 4 pixels.
                setRGB(ref solidLineRgb, this.Image, index);
                dashLineCounter++;
            }
            // 空白
            else if ((solidLineLength <= dashLineCounter) && (dashLineCounter < lineLength - 1))
            {
                setRGB(ref blankRgb, this.Image, index);
                dashLineCounter++;
            }
            // 最後塗ってからはカウンター初期化
            else
            {
                // The last pixel of each cycle is also drawn in the blank color, and then the
                // counter restarts.
                setRGB(ref blankRgb, this.Image, index);
                dashLineCounter = 0;
            }
        }

        /// <summary>
        /// 縁取りクロスを描画（ピクセル座標）
        /// </summary>
        /// <param name="X">中心のX座標</param>
        /// <param name="Y">中心のY座標</param>
        /// <param name="lineLength">線の長さ</param>
        /// <param name="strokeThickness">線の太さ</param>
        /// <param name="crossRgb">クロスの色</param>
        /// <param name="rimmedRgb">縁取りの色</param>
        public void DrawRimmedCross(int X, int Y,
                                        int lineLength,
                                        int strokeThickness,
                                        ref RGB crossRgb, ref RGB rimmedRgb)
        {
            // 中心から端までの長さ
            int half_hozi_line = (lineLength - 1) / 2;
            // Half the arm length rounds down: lineLength 11 gives 5, so the arms span X-5..X+5
            // and Y-5..Y+5, while lineLength 10 gives 4 and yields 9-pixel arms.
            int half_vert_line = (lineLength - 1) / 2;

            // 上下左右の始点
            int horizontalStartX = X - half_hozi_line;
            int horizontalEndX = X + half_hozi_line;
            int horizontalY = Y;
            int verticalX = X;
            int verticalStartY = Y - half_vert_line;
            int verticalEndY = Y + half_vert_line;

            // 線の膨らむ大きさ
            int space = (strokeThickness - 1) / 2;

            // 縁取りの描画
            // 横線
            DrawHorizontalLine(horizontalStartX + HorizontalOffset, horizontalY - space - 1, horizontalEndX + HorizontalOffset, ref rimmedRgb, false);
            // With strokeThickness 3, space is 1, so the rim runs along rows Y-2 and Y+2 and
            // columns X-2 and X+2 over the full arm lengths, one pixel outside the filled bars.
            DrawHorizontalLine(horizontalStartX + HorizontalOffset, horizontalY + space + 1, horizontalEndX + HorizontalOffset, ref rimmedRgb, false);

            // 縦線
            DrawVerticalLine((verticalX - space - 1) + HorizontalOffset, verticalStartY, verticalEndY, ref rimmedRgb, false);
            DrawVerticalLine((verticalX + space + 1) + HorizontalOffset, verticalStartY, verticalEndY, ref rimmedRgb, false);

            // 横線（上下両端）
            DrawHorizontalLine(((verticalX - space - 1) + HorizontalOffset), verticalStartY - 1, ((verticalX + space + 1) + HorizontalOffset), ref rimmedRgb, false);
            // These caps close the vertical arm one row beyond each end, spanning from rim column
            // to rim column.
            DrawHorizontalLine(((verticalX - space - 1) + HorizontalOffset), verticalEndY + 1, ((verticalX + space + 1) + HorizontalOffset), ref rimmedRgb, false);

            // 縦線（左右両端）
            DrawVerticalLine(horizontalStartX - space + HorizontalOffset, horizontalY - space - 1, horizontalY + space + 1, ref rimmedRgb, false);
            // These caps close the horizontal arm at horizontalStartX - space and horizontalEndX +
            // space, which with space 1 are X-6 and X+6.
            DrawVerticalLine((horizontalEndX + space) + HorizontalOffset, horizontalY - space - 1, horizontalY + space + 1, ref rimmedRgb, false);

            // クロスの塗りつぶし
            int crossSpace = (strokeThickness - 1) / 2;
            int horizontalStartCrossX = X - crossSpace;
            int startCrossY = Y - crossSpace;

            // The fill is drawn last so that it overwrites the rim pixels that cross the other
            // arm, such as row Y-2 where it passes through the vertical bar. Thickness 3 fills
            // rows Y-1..Y+1 and columns X-1..X+1.
            for (int counter = 0; counter < strokeThickness; counter++)
            {
                DrawHorizontalLine(horizontalStartX + HorizontalOffset, startCrossY + counter, horizontalEndX + HorizontalOffset, ref crossRgb, false);
                DrawVerticalLine(horizontalStartCrossX + counter + HorizontalOffset, verticalStartY, verticalEndY, ref crossRgb, false);
            }
        }

        /// <summary>
        /// 塗る位置に応じて ブロック座標の一辺の長さを返す。
        /// </summary>
        /// <param name="blockRectSide">塗る位置</param>
        /// <returns>一辺の長さ</returns>
        private int getSideLength(BlockRectSide blockRectSide)
        {
            int ret = 0;

            switch (blockRectSide)
            {
                case BlockRectSide.Top:
                case BlockRectSide.Bottom:
                    ret = this.BlockWidth;
                    break;
                case BlockRectSide.Left:
                case BlockRectSide.Right:
                    ret = this.BlockHeight;
                    break;
                default:
                    throw new System.InvalidProgramException("getSideLength invalid param.");
            }

            return ret;
        }
    }

    /// <summary>
    /// 色
    /// </summary>
    public struct RGB
    {
        /// <summary>
        /// R
        /// </summary>
        public byte R;
        /// <summary>
        /// G
        /// </summary>
        public byte G;
        /// <summary>
        /// B
        /// </summary>
        public byte B;

        /// <summary>
        /// セッター
        /// </summary>
        public void SetRGB(byte r, byte g, byte b)
        {
            // RGB is a struct, so SetRGB changes only the variable it is called on; the drawing
            // methods take it by ref and only read its fields.
            this.R = r;
            this.G = g;
            this.B = b;
        }
    }
}
