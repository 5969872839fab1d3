/*
 * Draws detection feedback into packed 3-bytes-per-pixel frame buffers and through
 * DrawBlockService: block fills and outlines from a per-block object ID mask, outlines of a
 * polygon-derived block bitmap, and boxes with crosses for tracked objects. DrawBlockyOutlinesEx
 * pairs each object's rule bitmask from IntelligentService with viewRuleList through GetRuleIDEx.
 * It then walks a 60×34 grid of object IDs and asks the SetDetectProgressColor overloads for each
 * fill and edge colour. ConvertBlock and ConvertBlockEx unpack a 2040-bit block bitmap into a
 * 34×60 grid and paint outlines of set blocks straight into the byte stream; ConvertBlockEx uses a
 * table of byte offsets that generateTable builds once and getBlockTable caches. DrawTrack reads
 * each track, gathers its active rules with GetPassingDetectionRuleID and draws a fill, a border
 * and a cross at the chosen reference point, with colours averaged from the non-white colours of
 * matching rules.
 */
using Selnevel.Intelligent.Image;
using Selnevel.Intelligent.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// DetectProgressControlクラス
    /// </summary>
    public class DetectProgressControl
    {

        /// <summary>Y座標からRGB値に変換する時に使用するオフセット値</summary>
        public const int RGB_OFFSET = 3;

        /// <summary>十字架の中心線の長さ</summary>
        public const int CROSS_LENGTH = 15;

        /// <summary>十字架の線の太さ</summary>
        public const int CROSS_STROKE_THICKNESS = 3;

        /// <summary>
        /// 矩形での値を取得するためのテーブルのインスタンス
        /// </summary>
        private static int[,,] blockTable;


        /// <summary>
        /// 矩形ブロックを構成するピクセル情報をビデオストリーム中の配列要素の値で返します。 
        /// 格納する順序は以下の通りです。(index=0からの順序)
        /// 　1.ブロックの左上
        /// 　2.ブロックの右上
        /// 　3.ブロックの右下
        /// 　4.ブロックの左下
        /// </summary>
        private static int[, ,] getBlockTable()
        {

            // The table is built on the first call and kept in the static field, so every later
            // ConvertBlockEx call reuses the same 34×60×32 array.
            if (blockTable == null)
            {
                // These arguments describe a 480×270 frame split into 8×8 pixel blocks, 60 across
                // and 34 down; 34×8 is 272 rows, two more than the frame, so generateTable
                // shortens the side edges of the bottom row.
                blockTable = generateTable(480, 270, 8, 8, 60, 34);
            }

            return blockTable;
        }


        /// <summary>
        ///  static関数の大本請け負う
        /// </summary>
        /// <param name="imageWidth">映像の幅(480px)</param>
        /// <param name="imageHeight">映像の高さ(270px)</param>
        /// <param name="blockWidth">1ブロックの幅（pixel）</param>
        /// <param name="blockHeight">1ブロックの高さ（pixel）</param>
        /// <param name="longSideBlocks">ブロックの長辺に対して並べられるブロックの数</param>
        /// <param name="shortSideBlocks">ブロックの短辺に対して並べられるブロックの数</param>
        private static int[, ,] generateTable(int imageWidth, int imageHeight, int blockWidth, int blockHeight, int longSideBlocks, int shortSideBlocks)
        {
            // For 8×8 blocks this is 8+8+8+8 = 32 outline points, stored per block in the order
            // top edge, left edge, right edge, bottom edge.
            int blockRectPointsNum = getBlockRectSize(blockWidth, blockHeight);
            // Indexed as [block row, block column, point]; every value is a byte offset into a
            // frame of imageWidth pixels per row at 3 bytes per pixel.
            int[, ,] ret = new int[shortSideBlocks, longSideBlocks, blockRectPointsNum];   //imageHeight/blockHeight, imageWidth/blockWidth=34,60

            // Bytes per image row, 480×3 = 1440, used to step one pixel down.
            int horizontalOffset = imageWidth * 3;
            // blockX and blockY are the edge lengths actually written; blockY is shortened for the
            // last block row.
            int blockX = blockWidth;
            int blockY = blockHeight;

            // Marks the rightmost block column, whose right and bottom edges are pulled one pixel
            // left so they stay on the same image row.
            bool isLastLoop = false;

            for (int i = 0; i < shortSideBlocks; i++)
            {

                /// 最終ループか判定
                if (i == shortSideBlocks - 1)
                {
                    // Reads the last bottom-edge point of the block at row 32, column 59, filled
                    // by the previous row's pass; with the default arguments it is 381600 - 3 =
                    // 381597.
                    int latsBlockHead = ret[shortSideBlocks - 2, longSideBlocks - 1, blockRectPointsNum - 1];
                    int imageBufferSize = imageWidth * imageHeight * 3;
                    // With 480×270 the buffer is 388800 bytes, leaving 7203 bytes after that
                    // point; 7203 / 1440 = 5, so side edges in the last block row are 5 pixels
                    // long instead of 8.
                    int lastBlockSize = imageBufferSize - latsBlockHead;
                    blockY = lastBlockSize / horizontalOffset;
                }

                for (int j = 0; j < longSideBlocks; j++)
                {

                    if (j == longSideBlocks - 1)
                    {
                        isLastLoop = true;
                    }

                    // Byte offset of the block's left column within a row, e.g. column 2 gives
                    // 2×8×3 = 48.
                    int blockOffsetX = j * blockWidth * 3;
                    // Byte offset of the block's top row, e.g. block row 1 gives 1×8×480×3 =
                    // 11520.
                    int blockOffsetY = i * blockHeight * imageWidth * 3;
                    int pointArrangeCount = 0;

                    int index;
                    int data;

                    // 上辺
                    for (index = 0; index < blockX; index++)
                    {
                        // Top edge: the blockX pixels of the block's first row, left to right;
                        // block (0,0) gives 0, 3, …, 21.
                        data = index * 3 + blockOffsetX + blockOffsetY;
                        ret[i, j, index] = data;
                    }


                    // Slots 0–7 hold the top edge, so the left edge starts at slot 8.
                    pointArrangeCount += blockWidth;


                    // The left edge starts one row below the top edge so its corner pixel is not
                    // stored twice, and ends on the first row of the block below.
                    int baseOffsetY = blockOffsetY + horizontalOffset;

                    // 左辺
                    for (index = 0; index < blockY; index++)
                    {
                        // For block (0,0) this gives 1440, 2880, …, 11520, i.e. rows 1 to 8 of
                        // column 0.
                        data = horizontalOffset * index + blockOffsetX + baseOffsetY;

                        ret[i, j, index + pointArrangeCount] = data;
                    }

                    pointArrangeCount += blockHeight;




                    // The right edge lies on the column just past the block, the next block's
                    // first column (byte 24 for block (0,0)), rows 0 to 7.
                    int baseOffSetX = blockOffsetX + blockX * 3;

                    // 右辺　上から下へ
                    for (index = 0; index < blockY; index++)
                    {
                        data = horizontalOffset * index + baseOffSetX + blockOffsetY;

                        // In the last column that column would be pixel 480, which wraps onto the
                        // next image row, so it moves back 3 bytes to column 479.
                        if (isLastLoop)
                            data = data - 3;

                        ret[i, j, index + pointArrangeCount] = data;

                    }





                    pointArrangeCount += blockHeight;

                    // The bottom edge lies on the row just below the block, e.g. row 8 for the
                    // first block row, or blockY rows down in the shortened last row.
                    int bottomBaseY = blockOffsetY + blockY * horizontalOffset;

                    // Starting one pixel right makes the bottom edge cover columns x+1 to x+8,
                    // meeting the right edge's column; the left edge already covers column x on
                    // that row.
                    int portionGapBottomAreaX = blockOffsetX + 3;

                    // 下辺　左から右
                    for (int n = 0; n < blockX; n++)
                    {
                        data = n * 3 + portionGapBottomAreaX + bottomBaseY;
                        // Same wrap avoidance as the right edge: the last column's bottom edge
                        // shifts back to columns 472–479.
                        if (isLastLoop)
                            data = data - 3;

                        ret[i, j, n + pointArrangeCount] = data;
                    }

                }

                // Reset so the next row's first 59 blocks are not treated as the last column.
                isLastLoop = false;

            }


            return ret;
        }


        /// <summary>
        /// 指定色をRGB値に分解する
        /// </summary>
        /// <param name="r">色R</param>
        /// <param name="g">色G</param>
        /// <param name="b">色B</param>
        /// <param name="c">色</param>
        public static void SetDetectProgressColor(ref byte r, ref byte g, ref byte b, System.Windows.Media.Color c)
        {
            // Only the colour channels are copied and alpha is ignored; the painting code writes
            // them back in B, G, R order.
            r = c.R;
            g = c.G;
            b = c.B;
        }


        /// <summary>
        /// ブロック塗りつぶし色
        /// 物体情報の一致ルール色の平均を求める。
        /// </summary>
        /// <param name="r">塗りつぶし色R</param>
        /// <param name="g">塗りつぶし色G</param>
        /// <param name="b">塗りつぶし色B</param>
        /// <param name="listObjId">ルールマスクリスト内の位置</param>
        /// <param name="selRuleMaskIdList">ルールマスクリスト</param>
        public static void SetDetectProgressColor(ref byte r, ref byte g, ref byte b, int listObjId, List<SelRuleMaskId> selRuleMaskIdList)
        {
            // Counts the colours averaged; if it stays zero, r, g and b keep whatever values the
            // caller passed in.
            int colors = 0;
            int rTemp = 0;
            int gTemp = 0;
            int bTemp = 0;

            // listObjId must be a valid list position; an out-of-range value throws
            // ArgumentOutOfRangeException from the list indexer.
            SelRuleMaskId selRuleMaskId = selRuleMaskIdList[listObjId];

            for (int i = 0; i < selRuleMaskId.RuleId.Length; i++)
            {
                // Negative IDs mark the placeholder that GetRuleIDEx stores when an object has no
                // matching active rule.
                if (selRuleMaskId.RuleId[i] >= 0)
                {
                    Color c = selRuleMaskId.RuleColor[i];
                    // White is skipped because it is the placeholder's colour; a rule whose own
                    // colour is white is left out of the average too.
                    if (c != Colors.White)
                    {
                        /// 色の加算
                        rTemp += c.R;
                        gTemp += c.G;
                        bTemp += c.B;
                        colors++;
                    }
                }
            }

            if (colors > 0)
            {
                // Integer average per channel, e.g. red (255,0,0) and blue (0,0,255) give
                // (127,0,127).
                r = (byte)(rTemp / colors);
                g = (byte)(gTemp / colors);
                b = (byte)(bTemp / colors);
            }
        }


        /// <summary>
        /// ブロック境界線の描画色
        /// </summary>
        /// <param name="r">描画色R</param>
        /// <param name="g">描画色G</param>
        /// <param name="b">描画色B</param>
        /// <param name="listObjId">ルールマスクリスト内の位置(-2:未確定)</param>
        /// <param name="beforeChkBlockObjId">隣接ブロックの物体情報ID</param>
        /// <param name="selRuleMaskIdList">ルールマスクリスト</param>
        /// <param name="chkBlockObjId">対象ブロックの物体情報ID</param>
        /// <param name="showEvents">検知ルール色で描画するかどうか</param>
        /// <param name="showObjects">物体を白で描画するかどうか</param>
        /// <returns>0：描画する、1：描画しない</returns>
        public static int SetDetectProgressColor(ref byte r, ref byte g, ref byte b, int listObjId, int beforeChkBlockObjId, List<SelRuleMaskId> selRuleMaskIdList, int chkBlockObjId, bool showEvents, bool showObjects)
        {
            /// 対象ブロックが物体でない場合、隣接ブロックの物体情報を使用する
            if (listObjId == -2)
            {
                // A block with no list entry borrows its neighbour's; the loop does not stop at a
                // match, so the last entry whose ObjId equals the neighbour ID wins.
                for (int i = 0; i < selRuleMaskIdList.Count; i++)
                {
                    if (beforeChkBlockObjId == selRuleMaskIdList[i].ObjId)
                    {
                        listObjId = i;
                    }
                }
            }

            int colors = 0;
            int rTemp = 0;
            int gTemp = 0;
            int bTemp = 0;

            // Takes the larger ID so an edge between an object and a background block (-1 or -2)
            // is coloured for the object; e.g. 3 against -1 gives 3.
            int objId = chkBlockObjId > beforeChkBlockObjId ? chkBlockObjId : beforeChkBlockObjId;

            // Rule colours are used only when one side of the edge is an object, rule colours are
            // wanted and a list entry was found for this block or its neighbour.
            if (objId >= 0 && showEvents && listObjId != -2)
            {
                // Only reached when listObjId refers to a listed object, either this block or its
                // neighbour.
                SelRuleMaskId selRuleMaskId = selRuleMaskIdList[listObjId];

                for (int i = 0; i < selRuleMaskId.RuleId.Length; i++)
                {
                    if (selRuleMaskId.RuleId[i] >= 0)
                    {
                        Color c = selRuleMaskId.RuleColor[i];
                        if (c != Colors.White)
                        {
                            /// 色の加算
                            rTemp += c.R;
                            gTemp += c.G;
                            bTemp += c.B;
                            colors++;
                        }
                    }
                }

                if (colors > 0)
                {
                    r = (byte)(rTemp / colors);
                    g = (byte)(gTemp / colors);
                    b = (byte)(bTemp / colors);
                }
                else
                {
                    // An object whose rules give no usable colour gets a white edge.
                    r = 255;
                    g = 255;
                    b = 255;
                }
            }
            else if (showObjects)
            {
                // With rule colours off, or no object on either side, the edge is still drawn
                // white when objects are shown.
                r = 255;
                g = 255;
                b = 255;
            }
            else
            {
                // 1 tells the caller to draw nothing for this edge.
                return 1;
            }

            return 0;
        }


        /// <summary>
        /// ブロック単位の物体情報から物体の輪郭を描画する。
        /// </summary>
        /// <param name="intelligentService">intelligentService</param>
        /// <param name="viewRuleList">検知ルール情報</param>
        /// <param name="showObject">障害物表示時にしようするID</param>
        /// <param name="objectIdMask">ブロックごとの物体情報ID</param>
        /// <param name="drawBlockService">描画サービス</param>
        /// <returns>0：正常、1：ブロック情報取得失敗、-1：描画対象なし</returns>
        public static int DrawBlockyOutlinesEx(IntelligentService intelligentService, List<ViewRuleInfo> viewRuleList, int showObject, int[] objectIdMask, DrawBlockService drawBlockService)
        {
            bool showEvents = true;
            // showObjects is never changed below, so the edge-colour overload always returns 0 in
            // this method and its skip branches are not taken.
            bool showObjects = true;

            int imageWidth = drawBlockService.ImageWidth;
            int imageHeight = drawBlockService.ImageHeight;

            uint blockCountX = 60;
            uint blockCountY = 34;

            /// 1ブロックの幅と高さ
            int blockWidth = (int)(imageWidth / blockCountX);
            // Width rounds down and height rounds up: a 480×270 image gives 8×8 blocks, and 34
            // rows of 8 cover 272 pixels, two more than the image.
            int blockHeight = (int)Math.Ceiling((double)imageHeight / (double)blockCountY);

            int lineHeight = blockHeight;
            // The last block row is drawn with the remainder height, 270 % 8 = 6; a zero remainder
            // keeps the full height.
            int lastBlockHeight = imageHeight % blockHeight;

            // One RGB is shared by every fill and edge; it is reset to black after each draw, so a
            // later colour left unset by the averaging overload comes out black.
            RGB rgb = new RGB();

            try
            {
                // -1 means nothing to draw; these checks sit inside the try, so later exceptions
                // fall to the empty catch and the method still returns 0.
                if (drawBlockService.Image == null || objectIdMask == null)
                {
                    return -1;
                }

                List<SelRuleMaskId> selRuleMaskIdList = new List<SelRuleMaskId>();
                uint objectCount = 0;
                List<uint> objectRuleList;

                // Fills the per-object rule bitmasks and the object count; a nonzero result
                // returns 1 before any drawing.
                int result = intelligentService.GetBlockInfoEx(out objectRuleList, ref objectCount);
                if (result != 0)
                {
                    return 1;
                }

                /// 物体情報ごとのルール情報を取得
                for (int i = 0; i < objectCount; i++)
                {
                    SelRuleMaskId selRuleMaskId;
                    // Each object's bitmask becomes rule IDs and colours; an object with no active
                    // matching rule gets the single white placeholder with ID -1.
                    GetRuleIDEx(viewRuleList, objectRuleList[i], out selRuleMaskId);
                    // ObjId is set to the list position, so for IDs 0 to objectCount-1 the search
                    // below finds listObjId equal to objId.
                    selRuleMaskId.ObjId = i;
                    selRuleMaskIdList.Add(selRuleMaskId);
                }

                // The mask is read row by row with 60 entries per row, so the last block row is
                // visited last.
                for (int blockIndex = 0; blockIndex < objectIdMask.Length; blockIndex++)
                {
                    int blockY = (int)(blockIndex / blockCountX);
                    // For example, blockIndex 125 is block row 2, column 5.
                    int blockX = (int)(blockIndex % blockCountX);

                    // Columns at or past MaxBlockPointX get no fill and no edges.
                    if (drawBlockService.MaxBlockPointX <= blockX)
                    {
                        continue;
                    }

                    // Pixel (not byte) index of the block's top-left corner; block row 1, column 1
                    // with 8×8 blocks on a 480-wide image gives 8×480 + 8 = 3848.
                    int startIndex = blockY * blockHeight * imageWidth + blockX * blockWidth;

                    /// 最終行は割り切れない分の高さで描画する
                    if (blockY == blockCountY - 1 && 0 < lastBlockHeight)
                    {
                        // Not reset afterwards because no row follows the last one.
                        lineHeight = lastBlockHeight;
                    }

                    int objId = objectIdMask[blockIndex];

                    // -2 stands for no list entry; the loop keeps the last match.
                    int listObjId = -2;
                    for (int i = 0; i < selRuleMaskIdList.Count; i++)
                    {
                        if (objId == selRuleMaskIdList[i].ObjId)
                        {
                            listObjId = i;
                        }
                    }

                    // Only IDs from -2 to objectCount-1 are drawn; any other value skips the block
                    // entirely.
                    if (objId < -2 || objId >= objectCount)
                    {
                        continue;
                    }

                    if (listObjId != -2)
                    {
                        // Counts rule slots with a real ID; the placeholder's -1 is not counted.
                        int ruleCount = 0;
                        foreach (int ruleId in selRuleMaskIdList[listObjId].RuleId)
                        {
                            if (ruleId >= 0)
                            {
                                ruleCount++;
                            }
                        }

                        // With object display set to None, an object that has a matching rule
                        // turns showEvents off.
                        if (showObject == (int)IntelligentSettingToolValue.ShowObject.None && ruleCount > 0)
                        {
                            showEvents = false;
                        }
                    }

                    /// 物体ブロックの塗りつぶし
                    if (objId >= 0 && showEvents && listObjId != -2)
                    {
                        // The fill is the average of the object's rule colours; if none qualifies,
                        // rgb keeps its current value, which is black after any earlier reset.
                        SetDetectProgressColor(ref rgb.R, ref rgb.G, ref rgb.B, listObjId, selRuleMaskIdList);
                        drawBlockService.FillRect(blockX, blockY, blockWidth, lineHeight, ref rgb);
                        rgb.SetRGB(0, 0, 0);
                    }

                    /// 左辺
                    if (blockX > 0 && objId != objectIdMask[blockIndex - 1])
                    {
                        // An edge against the left neighbour is drawn only when the IDs differ,
                        // coloured for whichever side holds the larger ID; a nonzero result would
                        // skip the rest of this block's edges.
                        if (SetDetectProgressColor(ref rgb.R, ref rgb.G, ref rgb.B, listObjId, objectIdMask[blockIndex - 1], selRuleMaskIdList, objId, showEvents, showObjects) != 0)
                        {
                            continue;
                        }

                        // The vertical line starts at the block's top-left pixel and spans
                        // lineHeight rows.
                        drawBlockService.DrawVerticalLine(startIndex, lineHeight, ref rgb);
                        rgb.SetRGB(0, 0, 0);
                    }
                    else if (blockX == 0 && objId > -2)
                    {
                        // The first column always gets a left edge for any ID above -2, passing
                        // its own ID as the neighbour.
                        if (SetDetectProgressColor(ref rgb.R, ref rgb.G, ref rgb.B, listObjId, objectIdMask[blockIndex], selRuleMaskIdList, objId, showEvents, showObjects) != 0)
                        {
                            continue;
                        }

                        drawBlockService.DrawVerticalLine(startIndex, lineHeight, ref rgb);
                        rgb.SetRGB(0, 0, 0);
                    }

                    /// 最終ブロックの右辺
                    if (blockX == drawBlockService.MaxBlockPointX - 1 && objId > -2)
                    {
                        if (SetDetectProgressColor(ref rgb.R, ref rgb.G, ref rgb.B, listObjId, objectIdMask[blockIndex], selRuleMaskIdList, objId, showEvents, showObjects) != 0)
                        {
                            continue;
                        }

                        // Pixel index of the last column of the last visible block on this row,
                        // e.g. MaxBlockPointX 60 with width 8 gives column 480 - 1 = 479.
                        int rightIndex = blockY * blockHeight * imageWidth + drawBlockService.MaxBlockPointX * blockWidth;
                        rightIndex--;

                        drawBlockService.DrawVerticalLine(rightIndex, lineHeight, ref rgb);
                        rgb.SetRGB(0, 0, 0);
                    }

                    /// 上辺
                    if (blockY > 0 && objId != objectIdMask[blockIndex - (int)blockCountX])
                    {
                        // Compares with the block directly above, 60 entries earlier in the mask.
                        if (SetDetectProgressColor(ref rgb.R, ref rgb.G, ref rgb.B, listObjId, objectIdMask[blockIndex - (int)blockCountX], selRuleMaskIdList, objId, showEvents, showObjects) != 0)
                        {
                            continue;
                        }

                        // The rightmost visible block draws its line one pixel shorter so it does
                        // not run onto the next image row.
                        int lineWidth = blockWidth;
                        if (blockX == drawBlockService.MaxBlockPointX - 1)
                        {
                            //最終ブロックの場合、映像外に出るのを防止する。
                            lineWidth = blockWidth - 1;
                        }

                        drawBlockService.DrawHorizontalLine(startIndex, lineWidth, ref rgb);
                        rgb.SetRGB(0, 0, 0);
                    }
                    else if (blockY == 0 && objId > -2)
                    {
                        // The first block row always gets a top edge for any ID above -2.
                        if (SetDetectProgressColor(ref rgb.R, ref rgb.G, ref rgb.B, listObjId, objectIdMask[blockIndex], selRuleMaskIdList, objId, showEvents, showObjects) != 0)
                        {
                            continue;
                        }

                        int lineWidth = blockWidth;
                        if (blockX == drawBlockService.MaxBlockPointX - 1)
                        {
                            //最終ブロックの場合、映像外に出るのを防止する。
                            lineWidth = blockWidth - 1;
                        }

                        drawBlockService.DrawHorizontalLine(startIndex, lineWidth, ref rgb);
                        rgb.SetRGB(0, 0, 0);
                    }

                    /// 最終行の下辺
                    if (blockY == blockCountY - 1 && objId > -2)
                    {
                        // Only the last block row gets a bottom edge; elsewhere the row below
                        // draws that boundary as its own top edge.
                        if (SetDetectProgressColor(ref rgb.R, ref rgb.G, ref rgb.B, listObjId, objectIdMask[blockIndex], selRuleMaskIdList, objId, showEvents, showObjects) == 0)
                        {
                            // With 8-pixel rows and a last height of 6, 33×8×480 + 6×480 is the
                            // start of row 270; subtracting imageWidth moves to row 269, the
                            // image's last row.
                            int bottomIndex = (int)((blockCountY - 1) * blockHeight * imageWidth + lineHeight * imageWidth + blockX * blockWidth);
                            bottomIndex -= imageWidth;

                            int lineWidth = blockWidth;
                            if (blockX == drawBlockService.MaxBlockPointX - 1)
                            {
                                //最終ブロックの場合、映像外に出るのを防止する。
                                lineWidth = blockWidth - 1;
                            }

                            drawBlockService.DrawHorizontalLine(bottomIndex, lineWidth, ref rgb);
                            rgb.SetRGB(0, 0, 0);
                        }
                    }
                }
            }
            catch
            {
            }

            // Also reached after any exception, which the empty catch discards.
            return 0;
        }


        /// <summary>
        /// ブロック塗りつぶし処理
        /// ブロック分離せずM_Win側よりブロック情報を取得して塗りつぶす。
        /// </summary>
        /// <param name="polyLength">ポリゴン長(16進文字列)</param>
        /// <param name="pixelBlockPoints">ポリゴン座標</param>
        /// <param name="polyFills">ポリゴン塗りつぶしサイズ(16進文字列)</param>
        /// <param name="videoFilteredStream">ビデオストリーム</param>
        /// <param name="c">塗りつぶし色</param>
        [Obsolete("ConvertBlockExを使用して下さい。")]
        public static void ConvertBlock(string polyLength, List<Point> pixelBlockPoints, string polyFills, byte[] videoFilteredStream, System.Windows.Media.Color c)
        {
            // Starts as white; SetDetectProgressColor below overwrites it with the channels of c.
            byte red = 255, green = 255, blue = 255;
            int imageWidth = 480;              // 480px
            int imageHeight = 270;             // 270px
            // These two values are block counts: 60 across and 34 down.
            int blockWidth = 60;               // 60px
            int blockHeight = 34;              // 34px
            // The bitmap is 255 bytes, i.e. 2040 bits, exactly 60 × 34 blocks.
            int blockNumEquel = 255;

            // Block size in pixels: 480 / 60 = 8 wide and 270 / 34 = 7 high by integer division,
            // so the grid covers 238 of the 270 rows.
            int blockHorizontalOffset = imageWidth / blockWidth;
            int blockVerticalOffset = imageHeight / blockHeight;
            string sPolyFills = null;
            string[] Block = new string[blockNumEquel * 8];    // 264*8 (60*8=480, 34*8=272)
            int index;
            int loop_j, loop_k;
            int convBlockCount = 0;
            int codeOfStream = 0;
            int endIndex = 0;

            string[,] wBlock = new string[blockHeight, blockWidth];
            byte[] wbyStream = new byte[blockNumEquel];                // 一次配列(Byte配列)
            // Holds an X and a Y byte per point, so at most 32 points fit; more throw
            // IndexOutOfRangeException before the try.
            byte[] wbyPrmPos = new byte[64];                           // 転送データ数は(4[バイト](グループ数)+(2[バイト](X座標)+2[バイト](Y座標))×グループ数)
                                                                       // 転送データ数は4[バイト]*グループ数+(2[バイト](X座標)+2[バイト](Y座標))×グループ数

            int lPos = 0;

            foreach (var item in pixelBlockPoints)
            {
                // Each point fills two consecutive bytes, X then Y, because lPos is raised once in
                // the index expression and once after; Convert.ToByte rounds the coordinate and
                // throws OverflowException outside 0–255.
                wbyPrmPos[lPos] = System.Convert.ToByte(item.X);
                wbyPrmPos[lPos = lPos + 1] = System.Convert.ToByte(item.Y);

                lPos++;
            }


            try
            {
                // Both size strings are parsed as hexadecimal, e.g. "1A" is 26; wbyStream is
                // passed in and read afterwards as the block bitmap, and any exception here
                // returns without touching the frame.
                Intelligent.Image.IntelligentService.ConvertPolygonsToShape(wbyStream, UInt32.Parse(polyLength, System.Globalization.NumberStyles.AllowHexSpecifier), wbyPrmPos, UInt32.Parse(polyFills, System.Globalization.NumberStyles.AllowHexSpecifier));
            }
            catch (Exception)
            {
                return;
            }

            SetDetectProgressColor(ref red, ref green, ref blue, c);
            // Each byte expands most-significant bit first into eight "0"/"1" strings, so a first
            // byte of 0xC0 marks the first two blocks as set.
            for (loop_j = 0; loop_j < blockNumEquel; loop_j++)
            {
                /// ブロック化対象１バイト(8ブロック)
                sPolyFills = Convert.ToString(wbyStream[loop_j], 2).PadLeft(8, '0');
                for (loop_k = 0; loop_k < 8; loop_k++)
                {
                    Block[convBlockCount] = sPolyFills.Substring(loop_k, 1);  // 文字列1
                    convBlockCount++;
                }
            }

            /// ブロック化をする
            convBlockCount = 0;
            // The 2040 bits fill the grid row by row, 60 blocks per row.
            for (loop_j = 0; loop_j < blockHeight; loop_j++)
            {
                for (loop_k = 0; loop_k < blockWidth; loop_k++)
                {
                    wBlock[loop_j, loop_k] = Block[convBlockCount];
                    convBlockCount++;
                }
            }

            /// ブロック化された領域のpointを特定する。
            for (loop_j = 0; loop_j < blockHeight; loop_j++)
            {
                for (loop_k = 0; loop_k < blockWidth; loop_k++)
                {
                    // Each set block draws its own left and top edges; right and bottom edges come
                    // from the checks below, only where the neighbour is clear or the grid ends.
                    if (wBlock[loop_j, loop_k] == "1")
                    {
                        // Pixel index of the block's top-left corner, e.g. grid row 1, column 2
                        // gives 7×480 + 16 = 3376.
                        endIndex = (loop_j * blockVerticalOffset * imageWidth) + (loop_k * blockHorizontalOffset);

                        /// 描画の縦方向を描く(kこの場合は8pixel分)
                        for (index = 0; index <= blockVerticalOffset; index++)
                        {
                            // The loop runs blockVerticalOffset + 1 = 8 rows, reaching the top row
                            // of the block below; each pixel is 3 bytes written in B, G, R order.
                            codeOfStream = (endIndex + (index * imageWidth)) * 3;

                            // Pixels that would run past the end of the stream are skipped.
                            if (codeOfStream + 2 < videoFilteredStream.Length)
                            {
                                videoFilteredStream[codeOfStream] = blue;
                                videoFilteredStream[codeOfStream + 1] = green;
                                videoFilteredStream[codeOfStream + 2] = red;
                            }
                        }

                        int blankForLine = blockHorizontalOffset;
                        // The top edge is 9 pixels (0 to 8 inclusive), reaching the next block's
                        // first column; in the last column that would wrap onto the next row, so
                        // it stops at 8 pixels.
                        if (loop_k == blockWidth - 1)
                        {
                            //最終ブロックの場合、オフセット地を下げる
                            //映像外に出るのを防止する。
                            blankForLine = blockHorizontalOffset - 1;
                        }

                        /// 描画の横方向を描く(横の場合は8pixel分)
                        for (index = 0; index <= blankForLine; index++)
                        {
                            codeOfStream = (endIndex + index) * 3;

                            if (codeOfStream + 2 < videoFilteredStream.Length)
                            {
                                videoFilteredStream[codeOfStream] = blue;
                                videoFilteredStream[codeOfStream + 1] = green;
                                videoFilteredStream[codeOfStream + 2] = red;
                            }
                        }
                    }

                    /// 最終ブロック外領域
                    if (loop_k == blockWidth - 1 || (wBlock[loop_j, loop_k] == "1" && wBlock[loop_j, loop_k + 1] != "1"))
                    {
                        // The last-column test is evaluated first, so wBlock[loop_j, loop_k + 1]
                        // is never read past column 59; a set block with a clear right neighbour
                        // draws a vertical line on that neighbour's first column.
                        if (loop_k != blockWidth - 1)
                        {
                            endIndex = (loop_j * blockVerticalOffset * imageWidth) + ((loop_k + 1) * blockHorizontalOffset);

                            /// 描画の縦方向を描く(kこの場合は8pixel分)
                            for (index = 0; index <= blockVerticalOffset; index++)
                            {
                                codeOfStream = (endIndex + (index * imageWidth)) * 3;

                                if (codeOfStream + 2 < videoFilteredStream.Length)
                                {
                                    videoFilteredStream[codeOfStream] = blue;
                                    videoFilteredStream[codeOfStream + 1] = green;
                                    videoFilteredStream[codeOfStream + 2] = red;
                                }
                            }
                        }
                        else if (loop_k == blockWidth - 1 && wBlock[loop_j, blockWidth - 1] == "1")
                        {
                            // A set block in the last column draws its right edge on pixel column
                            // 60×8 - 1 = 479 rather than 480.
                            endIndex = (loop_j * blockVerticalOffset * imageWidth) + (blockWidth * blockHorizontalOffset);
                            endIndex = endIndex - 1;

                            /// 描画の縦方向を描く(kこの場合は8pixel分)
                            for (index = 0; index <= blockVerticalOffset; index++)
                            {
                                codeOfStream = (endIndex + (index * imageWidth)) * 3;

                                if (codeOfStream + 2 < videoFilteredStream.Length)
                                {
                                    videoFilteredStream[codeOfStream] = blue;
                                    videoFilteredStream[codeOfStream + 1] = green;
                                    videoFilteredStream[codeOfStream + 2] = red;
                                }
                            }
                        }
                    }

                    /// 最終ブロック下領域
                    if (loop_j == blockHeight - 1 || (wBlock[loop_j, loop_k] == "1" && wBlock[loop_j + 1, loop_k] != "1"))
                    {
                        // The last-row test is evaluated first, so wBlock[loop_j + 1, loop_k] is
                        // never read past row 33; a set block above a clear one draws a horizontal
                        // line on the first row of the block below.
                        if (loop_j != blockHeight - 1)
                        {
                            endIndex = ((loop_j + 1) * blockVerticalOffset * imageWidth) + (loop_k * blockHorizontalOffset);

                            int blankForLine = blockHorizontalOffset;
                            if (loop_k == blockWidth - 1)
                            {
                                //最終ブロックの場合、オフセット地を下げる
                                //映像外に出るのを防止する。
                                blankForLine = blockHorizontalOffset - 1;
                            }


                            /// 描画の横方向を描く(横の場合は8pixel分)
                            for (index = 0; index <= blankForLine; index++)
                            {
                                codeOfStream = (endIndex + index) * 3;

                                if (codeOfStream + 2 < videoFilteredStream.Length)
                                {
                                    videoFilteredStream[codeOfStream] = blue;
                                    videoFilteredStream[codeOfStream + 1] = green;
                                    videoFilteredStream[codeOfStream + 2] = red;
                                }
                            }
                        }
                        else if (loop_j == blockHeight - 1 && wBlock[blockHeight - 1, loop_k] == "1")
                        {
                            // A set block in the last grid row draws its bottom edge on row 34×7 -
                            // 1 = 237, the last row the grid covers.
                            endIndex = (blockHeight * blockVerticalOffset * imageWidth) + (loop_k * blockHorizontalOffset);
                            endIndex = endIndex - imageWidth;

                            int blankForLine = blockHorizontalOffset;
                            if (loop_k == blockWidth - 1)
                            {
                                //最終ブロックの場合、オフセット地を下げる
                                //映像外に出るのを防止する。
                                blankForLine = blockHorizontalOffset - 1;
                            }


                            /// 描画の横方向を描く(横の場合は8pixel分)
                            for (index = 0; index <= blankForLine; index++)
                            {
                                codeOfStream = (endIndex + index) * 3;

                                if (codeOfStream + 2 < videoFilteredStream.Length)
                                {
                                    videoFilteredStream[codeOfStream] = blue;
                                    videoFilteredStream[codeOfStream + 1] = green;
                                    videoFilteredStream[codeOfStream + 2] = red;
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// ブロック塗りつぶし処理
        /// ブロック分離せずM_Win側よりブロック情報を取得して塗りつぶす。
        /// </summary>
        /// <param name="polyLength">ポリゴン長(16進文字列)</param>
        /// <param name="pixelBlockPoints">ポリゴン座標</param>
        /// <param name="polyFills">ポリゴン塗りつぶしサイズ(16進文字列)</param>
        /// <param name="videoFilteredStream">ビデオストリーム</param>
        /// <param name="c">塗りつぶし色</param>
        /// <param name="horizontalOffset">横方向のオフセット(pixel)</param>
        public static void ConvertBlockEx(string polyLength, List<Point> pixelBlockPoints, string polyFills, byte[] videoFilteredStream, System.Windows.Media.Color c, int horizontalOffset)
        {


            byte red = 255, green = 255, blue = 255;
            // Block counts as in ConvertBlock, 60 across and 34 down, and the bitmap is unpacked
            // the same way.
            int blockWidth = 60;               // 60px
            int blockHeight = 34;              // 34px
            int blockNumEquel = 255;

            string sPolyFills = null;
            string[] Block = new string[blockNumEquel * 8];    // 264*8 (60*8=480, 34*8=272)
            int loop_j, loop_k;
            int convBlockCount = 0;

            string[,] wBlock = new string[blockHeight, blockWidth];
            byte[] wbyStream = new byte[blockNumEquel];                // 一次配列(Byte配列)
            byte[] wbyPrmPos = new byte[64];                           // 転送データ数は(4[バイト](グループ数)+(2[バイト](X座標)+2[バイト](Y座標))×グループ数)転送データ数は4[バイト]*グループ数+(2[バイト](X座標)+2[バイト](Y座標))×グループ数

            int lPos = 0;
            foreach (var item in pixelBlockPoints)
            {
                wbyPrmPos[lPos] = System.Convert.ToByte(item.X);
                wbyPrmPos[lPos = lPos + 1] = System.Convert.ToByte(item.Y);

                lPos++;
            }

            try
            {
                // A hex parse failure or any exception from the conversion returns without
                // drawing.
                Intelligent.Image.IntelligentService.ConvertPolygonsToShape(wbyStream, UInt32.Parse(polyLength, System.Globalization.NumberStyles.AllowHexSpecifier), wbyPrmPos, UInt32.Parse(polyFills, System.Globalization.NumberStyles.AllowHexSpecifier));
            }
            catch (Exception)
            {
                return;
            }

            SetDetectProgressColor(ref red, ref green, ref blue, c);
            for (loop_j = 0; loop_j < blockNumEquel; loop_j++)
            {
                /// ブロック化対象１バイト(8ブロック)
                sPolyFills = Convert.ToString(wbyStream[loop_j], 2).PadLeft(8, '0');
                for (loop_k = 0; loop_k < 8; loop_k++)
                {
                    Block[convBlockCount] = sPolyFills.Substring(loop_k, 1);  // 文字列1
                    convBlockCount++;
                }
            }

            /// ブロック化をする
            convBlockCount = 0;
            for (loop_j = 0; loop_j < blockHeight; loop_j++)
            {
                for (loop_k = 0; loop_k < blockWidth; loop_k++)
                {
                    wBlock[loop_j, loop_k] = Block[convBlockCount];
                    convBlockCount++;
                }
            }

            // Outline offsets come from the cached table, which assumes 8×8 blocks on a
            // 480-pixel-wide, 270-row frame.
            int[,,] blockTable = getBlockTable();

            /// ブロック化された領域のpointを特定する。
            for (loop_j = 0; loop_j < blockHeight; loop_j++)
            {
                for (loop_k = 0; loop_k < blockWidth; loop_k++)
                {
                    if (wBlock[loop_j, loop_k] == "1")
                    {

                        // 32 outline points per block, matching the table's third dimension.
                        int targetBlockSize = getBlockRectSize(8, 8);
                        for (int count = 0; count < targetBlockSize; count++)
                        {
                            int i = blockTable[loop_j, loop_k, count];
                            // Shifts every point right by horizontalOffset pixels at 3 bytes each,
                            // e.g. an offset of 80 adds 240 bytes.
                            i = i + horizontalOffset * 3;
                            // setRGB drops negative indexes and indexes past Length - 2.
                            setRGB(red, green, blue, videoFilteredStream, i);
                        }
                    }
                }
            }
        }





        /// <summary>
        /// Outline points stored per block: each edge gets as many points as its length, e.g. 8×8
        /// gives 32.
        /// </summary>
        private static int getBlockRectSize(int blockWidth, int blockHeight)
        {
            return blockWidth * 2 + blockHeight * 2;
        }


        private static void setRGB(byte r, byte g, byte b, byte[] target, int index)
        {
            // Writes only for indexes from 0 to Length - 2; any exception from the writes is
            // discarded by the catch.
            if (index > target.Length - 2) { return; }

            if (index < 0) { return; }

            try
            {

                // Pixels are stored in B, G, R order.
                target[index] = b;
                target[index + 1] = g;
                target[index + 2] = r;
            }
            catch (Exception)
            {

            }

        }


        private static void setRGB(RGB rgb, byte[] target, int index)
        {
            try
            {
                // Same B, G, R order but without a range check; an out-of-range index throws and
                // the catch discards it.
                target[index] = rgb.B;

                target[index + 1] = rgb.G;

                target[index + 2] = rgb.R;

            }
            catch (Exception)
            {
            }

        }







        /// <summary>
        /// 検知ルールAND検索
        /// </summary>
        /// <param name="viewRuleList">検知ルール情報</param>
        /// <param name="objRule">キーワード</param>
        /// <param name="selRuleMaskId">結果</param>
        public static void GetRuleIDEx(List<ViewRuleInfo> viewRuleList, uint objRule, out SelRuleMaskId selRuleMaskId)
        {
            // If construction fails, the empty catch leaves the result null.
            selRuleMaskId = null;

            try
            {
                selRuleMaskId = new SelRuleMaskId();
                int j = 0;
                bool rule = true;

                /// 検索対象のルール情報を取得
                /// 有効ルール数以上は除外
                if (objRule > 0 && viewRuleList.Count > 0)
                {
                    // Binary text of the bitmask, most significant bit first, without leading
                    // zeros: 5 becomes "101".
                    string str = System.Convert.ToString((Int64)objRule, 2);
                    int[] index = new int[str.Length];

                    /// 1件分のルールマスク
                    int temp = -1;

                    /// 表示ルールの格納
                    List<ViewRuleInfo> list = new List<ViewRuleInfo>();

                    // Walks the text from its last character, so j is the bit number starting at
                    // bit 0; IndexOf with count 1 returns i when that character is '1' and -1
                    // otherwise, so "101" yields bits 0 and 2.
                    for (int i = str.Length - 1; i >= 0; --i)
                    {
                        index[j] = str.IndexOf("1", i, 1);
                        if (index[j] >= 0)
                        {
                            temp = j;

                            // Only the first entry whose RuleNo equals the bit number is
                            // considered; if it is inactive the bit is dropped.
                            foreach (var item in viewRuleList)
                            {
                                //　同じルールである、
                                if (temp == System.Convert.ToInt32(item.RuleNo))
                                {
                                    //　ルールが無効の場合
                                    if (item.IsActive == false)
                                    {
                                        //　終了
                                        break;
                                    }

                                    /// フィルターをかける
                                    /// 特定の番号以外の表示を制御出来るように
                                    /// する。
                                    ViewRuleInfo info = new ViewRuleInfo(item.Color, item.IsActive, item.RuleNo);
                                    // A new ViewRuleInfo is stored, so the result shares no
                                    // objects with viewRuleList; rules end up in ascending bit
                                    // order.
                                    list.Add(info);
                                    break;
                                }
                            }
                        }
                        j++;
                    }

                    // No active matching rule, as with a zero mask or an empty list, falls through
                    // to the placeholder.
                    if (list.Count <= 0)
                    {
                        rule = false;
                    }
                    else
                    {
                        // The three arrays are parallel, one slot per matched rule.
                        selRuleMaskId.RuleId = new int[list.Count];
                        selRuleMaskId.Active = new bool[list.Count];
                        selRuleMaskId.RuleColor = new Color[list.Count];

                        int index2 = 0;
                        foreach (var item in list)
                        {
                            selRuleMaskId.RuleId[index2] = System.Convert.ToInt32(item.RuleNo);
                            selRuleMaskId.Active[index2] = item.IsActive;
                            selRuleMaskId.RuleColor[index2] = item.Color;
                            index2++;
                        }
                    }

                }
                else
                {
                    rule = false;
                }

                if (!rule)
                {
                    // Placeholder entry: ID -1, white, active; the colour-averaging code skips it
                    // both by its ID and by its colour.
                    selRuleMaskId.RuleId = new int[1];
                    selRuleMaskId.RuleId[0] = -1;

                    selRuleMaskId.RuleColor = new Color[1];
                    selRuleMaskId.RuleColor[0] = System.Windows.Media.Colors.White;

                    selRuleMaskId.Active = new bool[] { true };
                }
            }
            catch
            {
            }
        }


        #region 描画マスク用

        /// <summary>
        /// 検知進捗領域（OK/NG）を制御する。
        /// metadataにアクセスして、ブロック情報の取得から
        /// 本処理で新たに追加をしたOK/NG判定を用いて、
        /// 矩形描画、射線描画、塗りつぶし描画を行うようにする。
        /// </summary>
        /// <param name="intelligentService">intelligentService</param>
        /// <param name="viewRuleList">検知ルール情報</param>
        /// <param name="showObject">障害物表示時にしようするID</param>
        public static void DrawTrack(IntelligentService intelligentService, List<ViewRuleInfo> viewRuleList, int showObject, DrawBlockService drawBlockService, int passingCriteria)
        {
            /// メタデータを更新
            List<uint> trackIDList = intelligentService.GetTrackIDList();

            /// 何も入ってきていないとき
            if (trackIDList.Count == 0)
                return;

            // One RGB is reused for the fill and the border, and reset to black between uses.
            RGB rgb = new RGB();

            // Rule colours are used for borders unless object display is None; with None every
            // border is white.
            bool showEvents = showObject != (int)IntelligentSettingToolValue.ShowObject.None;

            /// 追跡情報をDrawingContextで描画する
            foreach (uint trackID in trackIDList)
            {
                PORTHOS2.TrackData trackData = null;

                // A track whose lookup returns nonzero or yields null is skipped.
                uint RtnCod = intelligentService.GetTrack(trackID, ref trackData);

                if (RtnCod == 0 && null != trackData)
                {
                    // Skips a track unless XMax and YMax are above 0 and XMin and YMin are below
                    // 479.
                    if (!IsDrawableTrack(trackData))
                        continue;

                    /// 追跡情報のルールNO取得
                    TrackViewData trackViewData;
                    GetPassingDetectionRuleID(viewRuleList, trackData, out trackViewData);

                    /// nullReferenceException対策
                    if (trackViewData == null)
                    {
                        continue;
                    }

                    // The draw service adjusts the coordinates before any colour or shape uses
                    // them.
                    drawBlockService.RoundCoordinate(trackViewData);

                    // The box is filled only when at least one active rule has a non-white colour;
                    // a track holding only the default entry gets no fill.
                    int colors = SetDetectProgressColor(ref rgb.R, ref rgb.G, ref rgb.B, trackViewData);
                    if (0 < colors)
                    {
                        /// 情報通過塗りつぶし
                        drawBlockService.FillRect(trackViewData.TopLeftX, trackViewData.TopLeftY, trackViewData.BottomLeftX, trackViewData.BottomLeftY, trackViewData.BottomRightX, trackViewData.BottomRightY, trackViewData.TopRightX, trackViewData.TopRightY, ref rgb);

                        rgb.SetRGB(0, 0, 0);
                    }

                    // The border colour is always assigned: the rule average, or white when there
                    // is none or showEvents is false.
                    SetDetectProgressColor(ref rgb.R, ref rgb.G, ref rgb.B, trackViewData, showEvents);

                    RGB borderRgb = new RGB();

                    drawBlockService.DrawRect(trackViewData.TopLeftX, trackViewData.TopLeftY, trackViewData.BottomLeftX, trackViewData.BottomLeftY, trackViewData.BottomRightX, trackViewData.BottomRightY, trackViewData.TopRightX, trackViewData.TopRightY, ref rgb, ref borderRgb);

                    /// 物体情報の中心座標へ十字線を描く。
                    RGB inRgb = new RGB();
                    // The cross is red with a white rim, CROSS_LENGTH long and
                    // CROSS_STROKE_THICKNESS thick.
                    inRgb.SetRGB(255, 0, 0);

                    RGB outRgb = new RGB();
                    outRgb.SetRGB(255, 255, 255);


                    /// 切片の初期化
                    int startX = 0;
                    int startY = 0;

                    /// 通過検知基準位置の選択を行う
                    switch ((IntelligentSettingToolValue.PositionOfPassingCriteriaMode)passingCriteria)
                    {
                        /// 矩形の重心位置
                        case IntelligentSettingToolValue.PositionOfPassingCriteriaMode.Center:
                            {
                                // Center uses the centre taken from the track metadata.
                                startX = trackViewData.CenterX;
                                startY = trackViewData.CenterY;

                                drawBlockService.DrawRimmedCross(startX, startY, CROSS_LENGTH, CROSS_STROKE_THICKNESS, ref inRgb, ref outRgb);
                            }
                            break;
                        /// 矩形の上辺中央
                        case IntelligentSettingToolValue.PositionOfPassingCriteriaMode.TopLine_Center:
                            {
                                // Midpoint by integer division, e.g. left 100 and right 151 give
                                // 100 + 25 = 125.
                                startX = trackViewData.TopLeftX + ((trackViewData.TopRightX - trackViewData.TopLeftX) / 2);

                                startY = trackViewData.TopLeftY;

                                drawBlockService.DrawRimmedCross(startX, startY, CROSS_LENGTH, CROSS_STROKE_THICKNESS, ref inRgb, ref outRgb);

                            }

                            break;
                        /// 矩形の右辺中央
                        case IntelligentSettingToolValue.PositionOfPassingCriteriaMode.RightLine_Center:
                            {
                                startX = trackViewData.TopRightX;
                                // Vertical midpoint of the right edge; a passingCriteria outside
                                // the five modes matches no case and draws no cross.
                                startY = trackViewData.TopRightY + ((trackViewData.BottomRightY - trackViewData.TopRightY) / 2);

                                drawBlockService.DrawRimmedCross(startX, startY, CROSS_LENGTH, CROSS_STROKE_THICKNESS, ref inRgb, ref outRgb);
                            }
                            break;
                        /// 矩形の下辺中央
                        case IntelligentSettingToolValue.PositionOfPassingCriteriaMode.BottomLine_Center:
                            {
                                startX = trackViewData.BottomLeftX + ((trackViewData.BottomRightX - trackViewData.BottomLeftX) / 2);
                                startY = trackViewData.BottomLeftY;

                                drawBlockService.DrawRimmedCross(startX, startY, CROSS_LENGTH, CROSS_STROKE_THICKNESS, ref inRgb, ref outRgb);
                            }

                            break;
                        /// 矩形の左辺中央
                        case IntelligentSettingToolValue.PositionOfPassingCriteriaMode.LeftLine_Center:
                            {
                                startX = trackViewData.TopLeftX;
                                startY = trackViewData.TopLeftY + ((trackViewData.BottomLeftY - trackViewData.TopLeftY) / 2);

                                drawBlockService.DrawRimmedCross(startX, startY, CROSS_LENGTH, CROSS_STROKE_THICKNESS, ref inRgb, ref outRgb);
                            }
                            break;
                    }

                    // Leaves rgb black for the next track.
                    rgb.SetRGB(0, 0, 0);
                }
            }
        }


        /// <summary>
        /// btmp描画のブロック領域の検索
        /// 矩形及びポリゴンの情報を取得するために利用されていた障害情報取得部分の整理。
        /// </summary>
        /// <param name="viewRuleList">検知ルール情報</param>
        /// <param name="trackData">追跡情報</param>
        /// <param name="trackViewData">障害情報取得&ルールNo</param>
        public static void GetPassingDetectionRuleID(List<ViewRuleInfo> viewRuleList, PORTHOS2.TrackData trackData, out TrackViewData trackViewData)
        {
            trackViewData = null;

            /// 追跡情報用初期構造体
            trackViewData = new TrackViewData(trackData.TrackID, (int)trackData.CenX, (int)trackData.CenY);

            // The box comes from the metadata extents, passed as max X, max Y, min X, min Y.
            trackViewData.SetTrackCoordinate((int)trackData.XMax, (int)trackData.YMax, (int)trackData.XMin, (int)trackData.YMin);


            /// 検知したルールIDを取得
            if (trackData.Rules > 0 && viewRuleList.Count > 0)
            {
                // Bits 0 to 31 of Rules are tested from the lowest, and bit i selects the rule
                // whose RuleNo is i; Rules = 10 (binary 1010) looks up rules 1 and 3.
                uint lRuleNo = trackData.Rules;
                for (int i = 0; i < 32; i++)
                {
                    /// <summary>起動ルールが存在していた場合</summary>
                    /// System.Convert.ToBoolean(rule & lRuleNo) rule関数がtrueの場合
                    /// 処理に入る。

                    if (System.Convert.ToBoolean(((uint)1 & lRuleNo)))
                    {
                        /// <summary>ルールが有効の場合</summary>
                        /// 多岐に渡るためフィルターをかけたのちに
                        /// 処理を行うため他の箇所と分けて処理をしている
                        ViewRuleInfo info = ViewRuleInfo.SearchRuleInfo(viewRuleList, i);
                        // Rules missing from viewRuleList or inactive are skipped.
                        if (info != null && info.IsActive)
                        {
                            /// 対象の情報をディープコピー
                            /// 色変更されても不具合が発生しない様に
                            /// する。
                            ViewRuleInfo clone = (ViewRuleInfo)info.Clone();

                            /// 表示を要求されている
                            /// ルール一致数を取り込む。
                            trackViewData.ViewRuleInfoList.Add(clone);
                        }
                    }
                    // Shifting right brings the next bit to position 0; after 32 shifts every bit
                    // of the uint has been tested.
                    lRuleNo >>= 1;
                }
            }

            /// ルールがない場合であっても矩形は描画できるように
            /// 追跡は検知ルールに反応するものであるので、通過検知物とは異なる表現方法


            if (trackViewData.ViewRuleInfoList.Count == 0)
            {
                // A track with no active rule gets the default entry (RuleNo -1, white), so colour
                // averaging finds nothing: no fill and a white border.
                trackViewData.ViewRuleInfoList.Add(new ViewRuleInfo());
            }


        }

        /// <summary>
        ///  矩形くりぬき描画の塗りつぶし色
        /// </summary>
        /// <param name="r">塗りつぶし色R</param>
        /// <param name="g">塗りつぶし色G</param>
        /// <param name="b">塗りつぶし色B</param>
        /// <param name="trackViewData">追跡描画情報</param>
        public static int SetDetectProgressColor(ref byte r, ref byte g, ref byte b, TrackViewData trackViewData)
        {
            // Returns the number of colours averaged; at zero, r, g and b are left as passed in.
            int colors = 0;
            int rTemp = 0;
            int gTemp = 0;
            int bTemp = 0;

            foreach (var item in trackViewData.ViewRuleInfoList)
            {
                // RuleNo below zero marks the default entry added for tracks without rules.
                if (item.RuleNo >= 0)
                {
                    Color c = item.Color;
                    if (c != Colors.White)
                    {
                        /// 色の加算
                        rTemp += c.R;
                        gTemp += c.G;
                        bTemp += c.B;
                        colors++;
                    }
                }
            }


            if (colors > 0)
            {
                // Integer average per channel over the counted colours.
                r = (byte)(rTemp / colors);

                g = (byte)(gTemp / colors);

                b = (byte)(bTemp / colors);
            }

            return colors;
        }


        /// <summary>
        /// 矩形くりぬき描画の塗りつぶし色
        /// </summary>
        /// <param name="r">塗りつぶし色R</param>
        /// <param name="g">塗りつぶし色G</param>
        /// <param name="b">塗りつぶし色B</param>
        /// <param name="trackViewData">追跡描画情報</param>
        /// <param name="showEvents">検知ルール色で描画するかどうか</param>
        public static int SetDetectProgressColor(ref byte r, ref byte g, ref byte b, TrackViewData trackViewData, bool showEvents)
        {
            // Returns the number of colours averaged, which is 0 when showEvents is false; r, g
            // and b are always assigned, white when nothing is averaged.
            int colors = 0;

            int rTemp = 0;
            int gTemp = 0;
            int bTemp = 0;

            if (showEvents == true)
            {
                foreach (var item in trackViewData.ViewRuleInfoList)
                {
                    if (item.RuleNo >= 0)
                    {
                        Color c = item.Color;
                        if (c != Colors.White)
                        {
                            /// 色の加算
                            rTemp += c.R;
                            gTemp += c.G;
                            bTemp += c.B;
                            colors++;
                        }
                    }
                }

                if (colors > 0)
                {
                    r = (byte)(rTemp / colors);
                    g = (byte)(gTemp / colors);
                    b = (byte)(bTemp / colors);
                }
                else
                {
                    r = 255;
                    g = 255;
                    b = 255;

                }
            }
            else
            {
                r = 255;
                g = 255;
                b = 255;

            }
            return colors;
        }

        /// <summary>
        /// 描画制御対象かどうか判定する。
        /// </summary>
        /// <param name="trackData">Metadata_track情報</param>
        /// <returns>true：描画が必要、false：描画が不必要nullReferenceExceptionにならない様にする</returns>
        private static bool IsDrawableTrack(PORTHOS2.TrackData trackData)
        {
            /// メタデータはUInt32で取得される→一部のエリア外が取得出来ない。
            return 0 < trackData.XMax && 479 > trackData.XMin && 0 < trackData.YMax && 479 > trackData.YMin;
        }

        #endregion

    }
}
