/*
 * Overlays a WPF image with a grid of rectangles, one per shot from a WVPanoSchedule plus black
 * padding cells, and turns a right-click Retake on a cell into a PanoRetakeEvent carrying that
 * shot's schedule index. SetGridLineSize must run first. It pads each row on both sides and adds a
 * padding row above or below, depending on PutType. It then stretches every cell to fill the
 * control, draws odd rows reversed, and leaves horizontalCount and verticalCount holding the
 * padded counts. The menu handlers record the clicked cell in selectedRect, and
 * MenuItem_Retake_Click uses those padded counts to map the cell's canvas position back to an
 * index. isGridOnView keeps MouseLeave from hiding the tracking label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Selnevel.AdminTool.Panorama
{
    /// <summary>
    /// PanoramaImageControl.xaml の相互作用ロジック
    /// </summary>
    public partial class PanoramaImageControl : UserControl
    {
        /// <summary>パノラマ撮影するかどうかの情報</summary>
        public bool IsDispArrangedGridLine { get; set; }

        /// <summary>グリッド画面が表示されているかどうか</summary>
        private bool isGridOnView { get; set; }

        /// <summary>パノラマタイプ</summary>
        public int PutType { get; set; }

        /// <summary>ドームかどうか</summary>
        public bool DomeMode { get; set; }
        /// <summary>
        /// Cells per row. After SetGridLineSize it holds the schedule width plus the two side
        /// padding cells, and MenuItem_Retake_Click depends on that padded value.
        /// </summary>
        private int horizontalCount;
        /// <summary>
        /// Rows of shots. SetGridLineSize increments it once for the padding row, so after a call
        /// it counts padded rows.
        /// </summary>
        private int verticalCount;
        /// <summary>
        /// Schedule from the last SetGridLineSize call. While it is null no grid is built and no
        /// retake event is raised.
        /// </summary>
        private WVPanoSchedule panoSchedule;

        /// <summary>リテイクを実行するイベント用のデリゲート</summary>
        /// <param name="rectID">リテイクするパノラマ枠番号</param>
        public delegate void PanoGridLineRetakeEventHandler(int rectID);
        /// <summary>指定座標領域の撮影を依頼する</summary>
        public event PanoGridLineRetakeEventHandler PanoRetakeEvent;

        /// <summary>
        /// Rectangle whose context menu was last opened. It is set only when that rectangle is
        /// found on the grid canvas, and SelectedRectChange dereferences it.
        /// </summary>
        private Rectangle selectedRect;

        /// <summary>
        /// 始動時のイベント
        /// </summary>
        public PanoramaImageControl()
        {
            InitializeComponent();
            // Starting state: no tracking label, padding row on top (PutType 1) and no dome band
            // offset.
            IsDispArrangedGridLine = false;
            PutType = 1;
            isGridOnView = false;
            DomeMode = false;
        }

        #region イベント
        /// <summary>
        /// グリッド部分（コントロールロード直後はImageと同じ設定になるように設定される）
        /// マウス上に来た時（ラベルを表示させて追跡させる）
        /// </summary>
        /// <param name="sender">to be checked; argument is not used in code</param>
        /// <param name="e">to be checked; argument is not used in code</param>
        private void Control_Grid_LineCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // The label appears only when the arranged grid is enabled.
            if (IsDispArrangedGridLine)
            {
                switch (this.PutType)
                {
                    case 1:
                        // nop
                        break;
                    case 2:
                        // For PutType 2 in dome mode the label is moved down from the image's
                        // render offset by domemodeBlackHeight, the band height that
                        // SetGridLineSize computed.
                        if (this.DomeMode == true)
                        {
                            // ドームモードの場合でドーム天井側の場合は、画面の枠線の下に移動させるため、高さ分上に上げる。
                            // 隠れた空間を無くすため
                            Control_Label_PanoGridLine.Margin = new Thickness(
                                  this.Control_Image_ImgDisp.RenderTransform.Value.OffsetX, 
                                  this.Control_Image_ImgDisp.RenderTransform.Value.OffsetY + domemodeBlackHeight,0,0);
                        }
                        break;
                }
                Control_Label_PanoGridLine.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// マウスが外れた時（ラベルを画面から隠して、マウス追跡を解除する）
        /// </summary>
        /// <param name="sender">to be checked; argument is not used in code</param>
        /// <param name="e">to be checked; argument is not used in code</param>
        private void Control_Grid_LineCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // While a context menu is open or a retake is pending (isGridOnView), the label stays
            // visible even after the pointer leaves.
            if (!isGridOnView)
            {
                if (IsDispArrangedGridLine)
                {
                    Control_Label_PanoGridLine.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// グリッドサイズ算出して、画面に表示させる
        /// 又、コンテキストメニューを選んだ時に実行させるリテイクの表示イベントが発生するようにXMLを書き換えの依頼も出す。
        /// </summary>
        /// <param name="schedule">パノラマ撮影の座標を管理する座標管理クラス</param>
        public void SetGridLineSize(Selnevel.AdminTool.Panorama.WVPanoSchedule schedule)
        {
            // The schedule is stored before the null check. A null argument therefore also clears
            // panoSchedule and stops later retakes, but leaves the current grid on the canvas.
            this.panoSchedule = schedule;
            if (this.panoSchedule == null) return;
            int count = 0;
            
            // Each call rebuilds the grid from scratch, dropping the old rectangles together with
            // their menus and handlers.
            Control_Canvas_PanoGridLine.Children.Clear();

            if (rectList != null)
            {
                rectList.Clear();
                rectList = null;
            }
            rectList = new List<Rectangle>();
            // These are still the unpadded schedule counts. The padding code below indexes rows by
            // row * horizontalCount, so it expects datacnt to fill verticalCount rows of
            // horizontalCount frames.
            this.horizontalCount = this.panoSchedule.GetTakeCountWidth();
            this.verticalCount = this.panoSchedule.GetTakeCountHeight();
            int datacnt = this.panoSchedule.GetDataCnt();

            for (count = 0; count < datacnt; count++)
            {
                Rectangle rect = new Rectangle();
                WvPanoRect bounds = new WvPanoRect();
                // パノラマ撮影の撮影枠(UIに表示させる枠)を、コントロールのサイズを使って、算出します。
                bool success = this.panoSchedule.GetFrameData(count, (int)this.Width, ref bounds);
                // Frames are laid out for the control's width. A failed frame ends the build,
                // leaving the canvas empty and rectList holding only the frames read so far.
                if (success == false) return;

                // Right and bottom of the margin take the frame's Right and Bottom as given. The
                // layout loop rewrites every margin, so only Width and Height carry forward.
                rect.Margin = new Thickness((double)bounds.Left, (double)bounds.Top, (double)bounds.Right, (double)bounds.Bottom);
                rect.Width = (double)bounds.Width();
                rect.Height = (double)bounds.Height();
                rectList.Add(rect);

            }

            // Side padding width is half the extra width of Areamax over Takearea, scaled to
            // control pixels by Width / Takearea.Width() and rounded up. For example, Areamax
            // width 400, Takearea width 300 and Width 600 give (100 / 2) * 600 / 300 = 100.
            double onePixelV = Math.Ceiling((this.panoSchedule.Areamax.Width() - this.panoSchedule.Takearea.Width()) / 2d * this.Width / this.panoSchedule.Takearea.Width());
            // Padding row height is the full extra height, scaled by the same width ratio so both
            // directions share one scale. A height difference of 30 with the numbers above gives
            // 60.
            double onePixelH = Math.Ceiling((this.panoSchedule.Areamax.Height() - this.panoSchedule.Takearea.Height()) * this.Width / this.panoSchedule.Takearea.Width());

            //==== 余白領域付加 ====
            //データの順序が入れ替わらないように添削できるリストを新規作成する
            List<Rectangle> workRectList = new List<Rectangle>(rectList);
            // shifts counts the padding cells already inserted, so an original frame index plus
            // shifts is its position in the growing rectList. workRectList keeps the unshifted
            // order for the height lookups.
            int shifts = 0;
            for (int rowcount = 0; rowcount < this.verticalCount; rowcount++)
            {
                double left = 0;
                // rightTargetNo and leftTargetNo are the row's last and first frames in original
                // order. The left pad copies the height of the last frame and the right pad copies
                // the height of the first.
                int rightTargetNo = (rowcount + 1) * this.horizontalCount - 1;
                int leftTargetNo = rowcount * this.horizontalCount;
                int targetNo = 0 + rowcount * this.horizontalCount;
                int g_targetNo = (rowcount + 1) * this.horizontalCount;

                Rectangle blackLeft = new Rectangle();
                blackLeft.Width = onePixelV;
                blackLeft.Height = workRectList[rightTargetNo].Height;
                blackLeft.Margin = new Thickness(
                    this.Control_Image_ImgDisp.RenderTransform.Value.OffsetX + left,
                    this.Control_Image_ImgDisp.RenderTransform.Value.OffsetY,
                    blackLeft.Width,
                    blackLeft.Height);
                //最左端に１枚追加
                rectList.Insert(targetNo + shifts, blackLeft);
                left += onePixelV;
                shifts++;

                // These margins are provisional, since the layout loop below replaces every
                // Margin.
                for (int colcount = 0; colcount < horizontalCount; colcount++)
                {
                    rectList[targetNo + colcount + shifts].Margin = new Thickness(
                                                                      this.Control_Image_ImgDisp.RenderTransform.Value.OffsetX + left,
                                                                      this.Control_Image_ImgDisp.RenderTransform.Value.OffsetY,
                                                                      rectList[targetNo + colcount + shifts].Width,
                                                                      rectList[targetNo + colcount + shifts].Height);
                }

                // Worked example with 6 frames per row. Row 0 gets its left pad at 0 and its right
                // pad at 7. Row 1 then starts at 6 + 2 = 8, so each padded row fills 8 consecutive
                // entries.
                Rectangle blackRight = new Rectangle();
                blackRight.Width = onePixelV;
                blackRight.Height = workRectList[leftTargetNo].Height;
                blackRight.Margin = new Thickness(
                    this.Control_Image_ImgDisp.RenderTransform.Value.OffsetX + left,
                    this.Control_Image_ImgDisp.RenderTransform.Value.OffsetY,
                    blackRight.Width,
                    blackRight.Height);
                //最右端に１枚追加
                rectList.Insert(g_targetNo + shifts, blackRight);
                shifts++;
            }
            workRectList.Clear();
            workRectList = null;

            // From here on horizontalCount is the padded row length, and it stays that way for
            // MenuItem_Retake_Click.
            this.horizontalCount = this.horizontalCount + 2;

            List<Rectangle> topOrBottomList = new List<Rectangle>();
            double top = 0;

            //==== 余白領域付加 ====
            switch (this.PutType)
            {
                // PutType 1 inserts the padding row before the first row. Each padding cell
                // matches the width of the padded cell it sits above.
                case 1:
                    for (int blackCount = 0; blackCount < horizontalCount; blackCount++)
                    {
                        Rectangle blackTop = new Rectangle();
                        blackTop.Width = rectList[blackCount].Width;
                        blackTop.Height = onePixelH;
                        blackTop.Margin = new Thickness(
                            this.Control_Image_ImgDisp.RenderTransform.Value.OffsetX + top,
                            this.Control_Image_ImgDisp.RenderTransform.Value.OffsetY,
                            blackTop.Width,
                            blackTop.Height);
                        topOrBottomList.Add(blackTop);
                        top += topOrBottomList[blackCount].Width;
                    }
                    rectList.InsertRange(0, topOrBottomList);   // 一番上に追加

                    break;
                case 2:
                    for (int blackCount = 0; blackCount < horizontalCount; blackCount++)
                    {
                        Rectangle blackBottom = new Rectangle();
                        // datacnt + verticalCount * 2 is the padded list length, so subtracting
                        // the padded horizontalCount gives the start of the last row. With 18
                        // frames in 3 rows that is 24 - 8 = 16.
                        blackBottom.Width = rectList[datacnt + verticalCount * 2 - horizontalCount + blackCount].Width;
                        blackBottom.Height = onePixelH;
                        blackBottom.Margin = new Thickness(
                            this.Control_Image_ImgDisp.RenderTransform.Value.OffsetX + top,
                            this.Control_Image_ImgDisp.RenderTransform.Value.OffsetY,
                            blackBottom.Width,
                            blackBottom.Height);
                        topOrBottomList.Add(blackBottom);
                        top += topOrBottomList[blackCount].Width;
                    }
                    // The index equals the current list length, so PutType 2 gets its padding row
                    // appended at the bottom.
                    rectList.InsertRange(datacnt + verticalCount * 2, topOrBottomList); // 一番下に追加

                    break;
            }

            // gridDatacount below is the total cell count. For 18 frames in 3 rows of 6,
            // horizontalCount is 8 and verticalCount is 4, giving 18 + 8 + 8 - 2 = 32: 18 frames,
            // 6 side pads and 8 padding-row cells.
            int gridDatacount = 0;

            // verticalCount now includes the padding row.
            this.verticalCount++;

            //残高算出
            gridDatacount = datacnt + this.horizontalCount + this.verticalCount * 2 - 2;
            double needWidth = 0;
            // needWidth is the natural width of one padded row, measured on the first row. Every
            // row shares the leftover restWidth by the same ratio, so each row is taken to have
            // this width.
            for (int count2 = 0; count2 < this.horizontalCount; count2++)
            {
                needWidth += rectList[count2].Width;
            }
            double restWidth = Width - needWidth;

            double needHeight = 0;
            // needHeight sums the first cell of each padded row, which gives the natural height of
            // the grid.
            for (int count2 = 0; count2 < this.verticalCount; count2++)
            {
                needHeight += rectList[this.horizontalCount * count2].Height;
            }
            double restHeight = Height - needHeight;
            // Outside dome mode, domemodeBlackHeight still holds what an earlier call left (0
            // before any dome-mode call). That value enlarges the divisor that shares restHeight
            // between cells.
            double heightShareBase = needHeight + domemodeBlackHeight;

            if (this.DomeMode)
            {
                // ドームの２分割しない状態をスケジュールから取得する
                switch (PutType)
                {
                    case 1:
                        // PutType 1 takes the band height from ImageBottom and PutType 2 takes it
                        // from ImageTop. Any other type keeps the previous value.
                        domemodeBlackHeight = this.panoSchedule.ImageBottom;
                        break;
                    case 2:
                        domemodeBlackHeight = this.panoSchedule.ImageTop;
                        break;
                    default:
                        break;
                }
                // 天井方向か床方向かわからないので、変数のみ２分割しない状態を取得し、高さも撮影サイズを取得する。
                needHeight = 0;
                for (int count2 = 0; count2 < this.verticalCount; count2++)
                {
                    needHeight += rectList[this.horizontalCount * count2].Height;
                }
                // restHeight now excludes the band as well, so it is only the height still free
                // after both band and grid.
                restHeight = Height - (domemodeBlackHeight + needHeight);

                // 表示しきれない画像の背景を黒にするための処理（高さを２分割したビューに合わせる為に変える）
                heightShareBase = domemodeBlackHeight + needHeight;
                // The band grows by its proportional share of the free height. Example: band 50,
                // grid 150, Height 400 gives restHeight 200 and share 0.25, so the band becomes
                // 100. The cells, divided by heightShareBase 200, gain the other 150, and the
                // total is 400.
                double addableHeightPerOneGraph = domemodeBlackHeight / (domemodeBlackHeight + needHeight);
                domemodeBlackHeight += restHeight * addableHeightPerOneGraph;
            }

            double topMargin = 0;
            double leftMargin = 0;
            // 上から順番にやる
            for (int setWidCount = 0; setWidCount < gridDatacount; setWidCount++)
            {
                // ビューをドームモードの場合は、上下を逆にする必要があるため、
                // 工場からの出力上、床か天井かがわからないため（上下逆は決まっているのにそうなってないみたい）
                // 取得順を変えて描画順を逆にすることでここで吸収する。
                int changedAlignmentWidCount = setWidCount;

                // Odd rows are drawn right to left: drawing position col in row r takes the entry
                // at (r + 1) * h - (col + 1). With h = 8, position 9 (row 1, column 1) takes entry
                // 14, so canvas order differs from rectList order.
                if (((changedAlignmentWidCount / this.horizontalCount) % 2) == 1)
                {
                    changedAlignmentWidCount = ((changedAlignmentWidCount / this.horizontalCount) + 1)
                        * this.horizontalCount - ((changedAlignmentWidCount % this.horizontalCount) + 1);
                }

                double offsetOdd;

                // 余白部分を含めて実態のサイズを取得して、表示画面サイズに調整するため、増えるサイズを算出する。
                // 変更前幅
                double beforeWidth;
                beforeWidth = rectList[changedAlignmentWidCount].Width;
                // 表示させるXML通りの幅までに足りないサイズを算出し足りない分を足す。
                offsetOdd = rectList[changedAlignmentWidCount].Width / needWidth;
                rectList[changedAlignmentWidCount].Width = rectList[changedAlignmentWidCount].Width + restWidth * offsetOdd;

                double offsetOdd2;
                // 表示させるXML通りの高さまでに足りないサイズを算出し足りない分を足す。
                offsetOdd2 = (rectList[changedAlignmentWidCount].Height) / heightShareBase;
                rectList[changedAlignmentWidCount].Height = rectList[changedAlignmentWidCount].Height + restHeight * offsetOdd2;

                // Left and top of the margin position the cell on the canvas, while right and
                // bottom are set to its size.
                rectList[changedAlignmentWidCount].Margin = new Thickness(leftMargin, topMargin
                    , rectList[changedAlignmentWidCount].Width, rectList[changedAlignmentWidCount].Height);

                // Cells are transparent with a white outline, so the image shows through.
                // SelectedRectChange later fills one black.
                rectList[changedAlignmentWidCount].Fill = (Brush)Brushes.Transparent;
                rectList[changedAlignmentWidCount].Stroke = (Brush)Brushes.White;


                // コンテキストメニューの生成
                MenuItem mi_Retake = new MenuItem();
                // The menu text comes from an application resource, and FindResource throws if the
                // key is missing.
                mi_Retake.Header = (string)Application.Current.FindResource("Other_ContextMenuRetake");
                mi_Retake.Click += MenuItem_Retake_Click;
                rectList[changedAlignmentWidCount].ContextMenu = new ContextMenu();
                rectList[changedAlignmentWidCount].ContextMenu.Items.Add(mi_Retake);
                // Every rectangle gets its own menu. Opening it records that rectangle as
                // selectedRect.
                rectList[changedAlignmentWidCount].ContextMenuOpening += PanoramaImageControl_ContextMenuOpening;
                rectList[changedAlignmentWidCount].ContextMenuClosing += PanoramaImageControl_ContextMenuClosing;

                // Children are added in drawing order, and MenuItem_Retake_Click counts in this
                // same order when it locates the selected cell.
                Control_Canvas_PanoGridLine.Children.Add(rectList[changedAlignmentWidCount]);

                // leftMargin accumulates the resized widths, so each cell starts where the
                // previous one ends.
                leftMargin += rectList[changedAlignmentWidCount].Width;

                // 行の終わりで次の行へ移る
                if ((setWidCount + 1) % horizontalCount == 0)
                {
                    leftMargin = 0;
                    // On an odd row, the entry at setWidCount was already resized at the row's
                    // first step, because the reversal maps the first position to the last entry.
                    // The row height used here is therefore the adjusted one.
                    topMargin += rectList[setWidCount].Height;
                }
            }
        }

        /// <summary>
        /// 退場直後の処理
        /// </summary>
        /// <param name="sender">to be checked; argument is not used in code</param>
        /// <param name="e">to be checked; argument is not used in code</param>
        private void PanoramaImageControl_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            // Clearing isGridOnView lets MouseLeave hide the label again.
            isGridOnView = false;
        }

        /// <summary>
        /// コンテキストメニュー登場直後の処理
        /// </summary>
        /// <param name="sender">to be checked; argument is not used in code</param>
        /// <param name="e">to be checked; argument is not used in code</param>
        private void PanoramaImageControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The sender is the rectangle that owns the menu. It becomes selectedRect only if it
            // is still on the canvas; a rectangle from an earlier grid leaves selectedRect null.
            if (Control_Canvas_PanoGridLine.Children.Count > 0)
            {
                selectedRect = null;
                Rectangle thisRect = (Rectangle)sender;
                foreach (Rectangle rect in Control_Canvas_PanoGridLine.Children)
                {
                    if (thisRect.Equals(rect))
                    {
                        isGridOnView = true;
                        selectedRect = thisRect;
                        break;
                    }
                }
            }
            else
            {
                selectedRect = null;
                return;
            }
        }

        /// <summary>
        /// トランスフォーム分だけセパレートを動かして、視野内のレクトとの関係性を維持させる
        /// </summary>
        /// <param name="panoimage">対象のパノラマイメージクラス</param>
        public void SetCenterLine(WVPanoramaImage panoimage)
        {
            // The horizontal line always spans the full width and the vertical line the full
            // height; only their positions depend on the image.
            Control_Line_SeprateHorizontal.X1 = 0;
            Control_Line_SeprateHorizontal.X2 = this.Width;
            Control_Line_SeprateVertical.Y1 = 0;
            Control_Line_SeprateVertical.Y2 = this.Height;

            // 作成不能（データなかったり）なら、画像サイズに合わせておく
            if ((Control_Image_ImgDisp.Source != null) && (panoimage != null))
            {
                // A positive View_top is used directly; otherwise View_height is added. The
                // magnitude over View_height gives the line's fraction of Height. For example,
                // View_top -3000 with View_height 12000 gives 9000, which places the line at 0.75
                // of Height.
                int set_top = panoimage.View_top > 0 ? panoimage.View_top : (panoimage.View_top + panoimage.View_height);
                Control_Line_SeprateHorizontal.Y1 = (double)this.Height * (Math.Abs(set_top) / (double)panoimage.View_height);
                // The vertical line sits at |View_left| / View_width of the width. View_left
                // -12000 with View_width 36000 puts it at one third.
                Control_Line_SeprateVertical.X1 = (double)this.Width * (Math.Abs(panoimage.View_left) / (double)panoimage.View_width);
            }
            else
            {
                // Without a displayed image or panorama data, the lines cross at the centre.
                Control_Line_SeprateHorizontal.Y1 = this.Height / 2;
                Control_Line_SeprateVertical.X1 = this.Width / 2;
            }
            // The second end copies the first so each line stays straight.
            Control_Line_SeprateHorizontal.Y2 = Control_Line_SeprateHorizontal.Y1;
            Control_Line_SeprateVertical.X2 = Control_Line_SeprateVertical.X1;
        }

        /// <summary>
        /// 選択されたレクト要素番号を検索してイベントを発生させる
        /// </summary>
        /// <param name="sender">to be checked; argument is not used in code</param>
        /// <param name="e">to be checked; argument is not used in code</param>
        private void MenuItem_Retake_Click(object sender, RoutedEventArgs e)
        {
            // Both a selection from ContextMenuOpening and a schedule are required; without them
            // no event is raised and the canvas stays enabled. Otherwise, once the search below
            // ends, the selected cell is blacked out and the canvas disabled until
            // SelectedRectChange(false) is called.
            if (selectedRect == null) return;
            if (this.panoSchedule == null) return;
            int count = 0;
            bool retaked = false;
            // count is the rectangle's position in canvas order, which is the padded drawing
            // order. It is remapped to a schedule index below.
            foreach (Rectangle rect in Control_Canvas_PanoGridLine.Children)
            {
                if (selectedRect.Equals(rect))
                {
                    isGridOnView = true;
                    retaked = true;
                    // 実態の座標と枠を対応させるための処理
                    // この時点の座標管理イメージ (横６，縦３，サンプル4連写) Bottom 1
                    // 
                    //                  Rect
                    //         Num 0 1 2 3 4 5
                    //  Num  0  1  1  1  1  1  1
                    //       1  2  6  7  8  9 10
                    //       2  3 11 12 13 14 15
                    //       3  4 16 17 18 19 20
                    //
                    //       4  5  0  0  0  0  0
                    // 撮影枠から返却用のインデックスを算出する。
                    int datacnt = this.panoSchedule.GetDataCnt() + horizontalCount + this.verticalCount * 2 - 2;
                    // horiIndex and verIndex are the drawn column and row. The datacnt above is
                    // the padded cell total, using the same formula as gridDatacount, so both rely
                    // on the padded counts left by SetGridLineSize.
                    int horiIndex = count % horizontalCount;
                    int verIndex = (count / horizontalCount);
                    switch (PutType)
                    {
                        // PutType 1, examples with 8 cells per padded row. In the top row, column
                        // 0 stays 0, column 2 maps to 4 and column 7 to 5. In row 2, column 0 maps
                        // to 6, column 7 to 11, and column 3 (count 19) to 12 - 1 - 2 = 9.
                        case 1:
                            {
                                // 天井向きの余白つきの撮影枠
                                // このソースコードで扱う枠情報の仕組みは次の通り。
                                // 上端、下端の黒枠を除いて左から順番に数字を配置しているだけ
                                // そのため、数字から算出してたり、場所から算出してたりしてるだけ
                                // 
                                //              ※左起算の捜査を台から起算のデータ順序に合わせるのが目的
                                //      Rect                             Rect 数値
                                //  0 1 2 3 4 5                      
                                // 
                                // 0→13 1→12 2→11 3→10 4→9 5→8
                                // 13 0 1 2 3 4 5 14
                                // 12 6 7 8 9 10 11 9
                                // 11 12 13 14 15 16 17 4
                                // 10 18 19 20 21 22 23 3
                                // 9 24 25 26 27 28 29 2
                                // 8 30 31 32 33 34 35 1

                                if ((count >= 0) && (count < horizontalCount))
                                {
                                    // top行
                                    if (horiIndex == 0)
                                    {
                                        //最左端　Rect順番より起算
                                    }
                                    else if (horiIndex == horizontalCount - 1)
                                    {
                                        //最右端　Rect順番より起算
                                        count = ((horizontalCount - 2) - 1);
                                    }
                                    else
                                    {
                                        //上辺        上下の余白分を飛ばしたので数字の順序が当初の方式と逆になる。
                                        count = ((horizontalCount - 2) - count);
                                    }
                                }
                                else if (verIndex % 2 == 1)
                                {
                                    // In an odd row such as row 1, column 0 maps to 6 * 1 - 1 = 5
                                    // and column 7 maps to 0.
                                    if (horiIndex == 0)
                                    {
                                        //最左端　Rect順番より起算
                                        count = ((horizontalCount - 2) * verIndex) - 1;
                                    }
                                    else if (horiIndex == horizontalCount - 1)
                                    {
                                        //最右端　Rect順番より起算
                                        count = ((horizontalCount - 2) * (verIndex - 1));
                                    }
                                    else
                                    {
                                        //場所から起算（横＞縦＝計算できない。都度確認する）
                                        count = count - horizontalCount;    // １段目が黒画面になったため、起算をその分戻す。
                                        // For middle cells this removes the padding row and the 2v
                                        // - 1 side pads drawn before the cell. Row 1, column 2
                                        // (count 10) gives 10 - 8 - 1 = 1.
                                        count = count - (verIndex * 2 - 1);
                                    }
                                }
                                else
                                {
                                    // 左起算（偶数段目は右から１（右端の数字があるのは８）・２（７）の場所は無い）
                                    if (horiIndex == 0)
                                    {
                                        //最左端　Rect順番より起算
                                        count = (horizontalCount - 2) * (verIndex - 1);
                                    }
                                    else if (horiIndex == horizontalCount - 1)
                                    {
                                        // 最右端　Rect順番より起算
                                        count = (horizontalCount - 2) * (verIndex) - 1;
                                    }
                                    else
                                    {
                                        // 場所から起算（横＞縦＝計算できない。都度確認する）
                                        count = (horizontalCount - 2) * verIndex - 1 - (horiIndex - 1);
                                    }
                                }
                                break;
                            }
                        // With the padding row at the bottom, the last drawn row (count from
                        // datacnt - horizontalCount upward) is handled by the parity of its row
                        // index. Every other row uses the branches after it.
                        case 2:
                            {
                                // 床向きの余白つきの撮影枠
                                // 0 -> 37 1 -> 38 2 -> 39 3 -> 40 4 -> 41 5 -> 42

                                //  Rect                                              無し Rect数字
                                // 0 1 2 3 4 5 以下同様３行目まで             14 0 1 2 3 4 5 15                 14
                                //                                          13 6 7 8 9 10 11 12               13
                                // 18 19 20 21 22 23                         12 12 13 14 15 16 17 18            12
                                // 17 24 25 26 27 28 29 17                   11 24 25 26 27 28 29 11            11
                                // 16 30 31 32 33 34 35 16                   10 30 31 32 33 34 35 10            10
                                // 14 15 16 17 18 19 20 21                  9   37 38 39 40 41 42 36 19 18 17 9
                                if (count >= (datacnt - horizontalCount) && count < datacnt)
                                {
                                    // 表示データ数（余白無しのデータ数）＞＝count
                                    // bottom行 最左端のブロック 13→9 、最右端のブロック 0→5 の間でのみ動く
                                    if ((verIndex % 2) == 0)
                                    {
                                        // Even bottom row, for example verIndex 2 with 8 cells per
                                        // row: column 0 maps to 11, column 7 to 6, and column 3 to
                                        // 6 + 2 = 8.
                                        if (horiIndex == 0)
                                        {
                                            // bottom行最左端
                                            count = (horizontalCount - 2) * (verIndex) - 1;
                                        }
                                        else if (horiIndex == horizontalCount - 1)
                                        {
                                            // bottom行最右端
                                            count = (horizontalCount - 2) * (verIndex - 1);
                                        }
                                        else
                                        {
                                            // bottom行左より横順なので、特に変更不要
                                            // 起算をRect分戻す
                                            count = (horizontalCount - 2) * (verIndex - 1) + (horiIndex - 1);
                                        }
                                    }
                                    else
                                    {
                                        // Odd bottom row, for example verIndex 3: column 0 maps to
                                        // 12, column 7 to 17, and column 3 to 18 - 1 - 2 = 15.
                                        if (horiIndex == 0)
                                        {
                                            // bottom行右起算最左端（左から９）
                                            count = (horizontalCount - 2) * (verIndex - 1);
                                        }
                                        else if (horiIndex == horizontalCount - 1)
                                        {
                                            // bottom行右起算すると最右端
                                            count = (horizontalCount - 2) * (verIndex) - 1;
                                        }
                                        else
                                        {
                                            // 偶数段目は横右起算＝余白幅を抜いてあるため、データの始まりが違う
                                            // それぞれデータを置く必要がある。
                                            count = (horizontalCount - 2) * verIndex - 1 - (horiIndex - 1);
                                        }
                                    }
                                }
                                else
                                {
                                    // bottom行の上側（表示データ数に達してない行のため、余白行あり前提で移動を考える）
                                    // 奇数行
                                    if ((verIndex % 2) == 0)
                                    {
                                        // Even upper row, for example row 0: column 0 maps to 5,
                                        // column 7 to 0, and column 3 to 3 - 1 = 2.
                                        if (horiIndex == 0)
                                        {
                                            //一つ下の段からみると最左端ブロック
                                            count = (horizontalCount - 2) * (verIndex + 1) - 1;
                                        }
                                        else if (horiIndex == horizontalCount - 1)
                                        {
                                            //一つ下の最右端ブロック
                                            count = (horizontalCount - 2) * verIndex;
                                        }
                                        else
                                        {
                                            // 横左起算＝余白幅を抜いてあるため、データの始まりが違う
                                            count = count - (verIndex * 2 + 1); // -1 は黒枠分 や　-2 は水平方向の余白分
                                        }
                                    }
                                    else
                                    {
                                        // Odd upper row, for example row 1: column 0 maps to 6,
                                        // column 7 to 11, and column 2 (count 10) to 10 - 8 + (12
                                        // - 3 - 1) = 10.
                                        if (horiIndex == 0)
                                        {
                                            // 一つ下の最右端ブロック
                                            count = (horizontalCount - 2) * verIndex;
                                        }
                                        else if (horiIndex == horizontalCount - 1)
                                        {
                                            // 一つ下の最左端ブロック
                                            count = (horizontalCount - 2) * (verIndex + 1) - 1;
                                        }
                                        else
                                        {
                                            // 偶数行の横右起算なので特に変更が必要ない（微調整から）
                                            count = count - horizontalCount;        // 黒枠分
                                            count = count + ((horizontalCount - horiIndex) * 2 - (verIndex * 2 + 1) - 1); // -1 は黒枠分
                                        }
                                    }
                                }
                                break;
                            }
                    }

                    //count個目のイベントが発生した事だけ伝わればいいので、
                    // 引数が無しの状態で行かないように、ハンドラを利用してイベントを発生させる。

                    if (PanoRetakeEvent != null)
                    {
                        // The handler receives the remapped index. Only the first match raises the
                        // event, and the search stops there.
                        PanoRetakeEvent(count);
                    }
                    break;
                }

                //カウンターアップ
                count++;
            }

            // イベントが発火してない場合は、ごみ取りとリテイク発行させる。
            if ((retaked == false) && (PanoRetakeEvent != null))
            {
                // -1 tells listeners that the selected rectangle was not found among the current
                // canvas children.
                PanoRetakeEvent(-1);
            }
            // 他の画像に影響が出ないようにする為
            this.SelectedRectChange(true);
        }

        /// <summary>
        /// 選択しているレクト枠の背景色を黒にしてマウスクリックを防止する。またはすべてもとに戻す。
        /// </summary>
        /// <param name="isFill">true:色をつけて操作不能にする。false:表示を元通りにして操作を可能とする。</param>
        public void SelectedRectChange(bool isFill)
        {
            // selectedRect must be set; if it is null, the Fill assignment throws
            // NullReferenceException. Disabling the canvas blocks clicks and menus on every cell
            // while a retake is pending.
            if (isFill)
            {
                isGridOnView = true;
                selectedRect.Fill = (Brush)Brushes.Black;
                Control_Canvas_PanoGridLine.IsEnabled = false;
            }
            else
            {
                // Restoring also clears isGridOnView so MouseLeave can hide the label again.
                selectedRect.Fill = (Brush)Brushes.Transparent;
                isGridOnView = false;
                Control_Canvas_PanoGridLine.IsEnabled = true;
            }
        }

        /// <summary>
        /// Cells of the current grid in model order, padding included. For odd rows this differs
        /// from canvas order.
        /// </summary>
        private List<Rectangle> rectList;
        /// <summary>
        /// Height of the dome band above or below the grid. It persists between SetGridLineSize
        /// calls and also feeds the height sharing outside dome mode.
        /// </summary>
        private double domemodeBlackHeight;
        #endregion
    }
}
