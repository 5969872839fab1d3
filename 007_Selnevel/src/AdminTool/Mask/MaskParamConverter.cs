/*
 * Converts a privacy mask between an angular form (pan, tilt, angular width and height in
 * degrees*100) and a pixel rectangle on a 640x480 frame, using the camera's pan, tilt, zoom and an
 * IS magnification. Every conversion reads cam_pan, cam_tilt, cam_zoom and mag, so SetCamParam and
 * SetIS should run before SetMaskParamDeg or SetMaskParamPixels and before either Convert call.
 * Both mask forms live in the same instance: each Convert call fills the other form's fields,
 * which the getters then return. Degree-to-pixel projects the mask's four corners with fixed-point
 * sine, cosine and arctangent built on a static whole-degree table. Pixel-to-degree has no direct
 * formula: it scans pan and tilt coarsely and then finely, runs the forward conversion for each
 * candidate, and keeps the one whose top-left lands closest to the requested pixel.
 */
using System;

namespace Selnevel.AdminTool.Mask
{
    /// <summary>
    /// カメラのパン・チルト・ズームを元に、マスクの角度指定とピクセル指定を相互に変換する。
    /// </summary>
    public class MaskParamConverter
    {
        /// <summary>
        /// Render frame is 640x480, so its centre is (320, 240); the constructor copies these into
        /// the instance image fields.
        /// </summary>
        const int MASK_REND_WIDTH = 640;
        const int MASK_REND_HEIGHT = 480;
        const int MASK_REND_CENTER_H = (MASK_REND_WIDTH / 2);
        const int MASK_REND_CENTER_V = (MASK_REND_HEIGHT / 2);

        //0を割算の分母に使ってしまわない為のマスクの最小サイズ、
        /// <summary>マスクの最小幅(ピクセル)</summary>
        const int MASK_VIEW_H_MIN = 1;
        /// <summary>マスクの最小高(ピクセル)</summary>
        const int MASK_VIEW_V_MIN = 1;

        //CCDの中心補正値
        const int DELTA_CCD_X = 0;
        const int DELTA_CCD_Y = 0;
        const int DELTA_CCD_Z = 0;

        //カメラコントロールの最小値
        const int MIN_CAM_ZOOM = 1;
        /// <summary>
        /// SetCamParam clamps zoom to 1..30000, which keeps every division by cam_zoom away from
        /// zero. The conversions treat cam_zoom as the angle (degrees*100) that spans the full
        /// image width at mag 1.0.
        /// </summary>
        const int MAX_CAM_ZOOM = 30000;
        const int MIN_MASK_PAN = -27000;
        /// <summary>
        /// ConvertPixelsToDeg uses MAX_MASK_PAN as the wrap bound for both its pan and its tilt
        /// scan ranges.
        /// </summary>
        const int MAX_MASK_PAN = 27000;
        const int MIN_MASK_TILT = -27000;
        const int MAX_MASK_TILT = 27000;

        /// <summary>
        /// SetMaskParamDeg clamps angular width and height to 1..36000 before capping them against
        /// the zoom angle.
        /// </summary>
        const int MIN_MASK_WANGLE = 1;
        const int MAX_MASK_WANGLE = 36000;
        const int MIN_MASK_HANGLE = 1;
        const int MAX_MASK_HANGLE = 36000;

        /// <summary>
        /// ピクセル → 角度変換のスキャン設定
        /// アルゴリズム情報
        ///		１度単位で計算を行いたくないので、
        ///		ざっくりとスキャンし次に範囲を絞って細かくスキャンして、
        ///		直交座標に対応した角度を求める。
        /// </summary>
        const int SCAN_DEG_P0 = 100;
        /// <summary>
        /// First pass: pan step of 100 (one degree) and tilt step of ceil(cam_zoom / 200). Second
        /// pass: step 1 within ±20 coarse pan steps and ±4 coarse tilt steps of the best first-pass
        /// hit. SCAN_DEG_P0 also serves as the table step in Cos1000, where 100 units equal one
        /// degree.
        /// </summary>
        const int SCAN_DIVISION_T0 = 200;
        const int SCAN_RANGE_P1 = 20;
        const int SCAN_RANGE_T1 = 4;

        /// <summary>ISのmag数値を格納＝デフォルトは1</summary>
        const double MAG_ISON1 = 1.2;
        /// <summary>
        /// SetIS picks 1.2 for mode 1 and 2.0 for mode 2; every other mode uses 1.0.
        /// </summary>
        const double MAG_ISON2 = 2.0;

        //トリガ計算のための精度
        const int TAN_VALUE_PRECISION = 10000;
        /// <summary>
        /// Tangents are scaled by 10000. Cosines, and ATan10000's result in degrees*1000, use 1000.
        /// 90000 is 90 degrees in that result scale.
        /// </summary>
        const int ATAN_VALUE_PRECISION = 1000;
        const int ATAN_LIMIT_VALUE = 90000;

        /// <summary>トリガ0〜90°テーブル格納用</summary>
        readonly static TRIGO_T[] trigoTbl = new TRIGO_T[MASK_TRIGO_DEG];
        /// <summary>
        /// 91 entries cover 0 through 90 degrees inclusive, so Cos1000 can read index deg + 1 up to
        /// 90.
        /// </summary>
        const int MASK_TRIGO_DEG = 91;

        /// <summary>
        /// cos holds cosine*1000 and tan holds tangent*10000, both truncated to int.
        /// </summary>
        private struct TRIGO_T
        {
            public int cos;
            public int tan;
        };

        /// <summary>主画像幅</summary>
        private int img_width;
        /// <summary>主画像高</summary>
        private int img_height;
        /// <summary>主画像中心</summary>
        private int img_center_x;
        /// <summary>主画像中心</summary>
        private int img_center_y;

        /// <summary>マスクの最小幅</summary>
        private int mask_min_width;
        /// <summary>マスクの最小高</summary>
        private int mask_min_height;

        #region カメラWebAPI変数定義
        /// <summary>
        /// cam_pan and cam_tilt are wrapped modulo 36000 and cam_zoom is clamped. The mask_* angle
        /// and pixel fields hold both forms of one mask, and each conversion overwrites one form
        /// from the other.
        /// </summary>
        private int cam_pan;
        private int cam_tilt;
        private int cam_zoom;
        private int mask_pan;
        private int mask_tilt;
        private int mask_wangle;
        private int mask_hangle;
        private int mask_x;
        private int mask_y;
        private int mask_width;
        private int mask_height;
        /// <summary>ISのmag数値</summary>
        private double mag;
        #endregion

        #region WebViewer用convert関数
        /// <summary>
        /// width = img_width * wangle * mag / cam_zoom, truncated. For example, zoom 6000, wangle
        /// 1500 and mag 1.0 give 640*1500/6000 = 160 px.
        /// </summary>
        private int ConvertWangleToWidth(int wangle)
        {
            return (int)(((double)(this.img_width * wangle)) * this.mag / ((double)this.cam_zoom));
        }
        /// <summary>
        /// Scales by img_width rather than img_height, so a vertical angle maps to the same number
        /// of pixels per unit as a horizontal one.
        /// </summary>
        private int ConvertHangleToHeight(int hangle)
        {
            return (int)(((double)(this.img_width * hangle)) * this.mag / ((double)this.cam_zoom));
        }
        /// <summary>
        /// Inverse of ConvertWangleToWidth, rounded up. For example, 160 px at zoom 6000 and mag
        /// 1.0 gives ceil(6000*160/640) = 1500.
        /// </summary>
        private int ConvertWidthToWangle(int width)
        {
            return (int)Math.Ceiling(((double)this.cam_zoom * width) / (this.img_width * this.mag));
        }
        private int ConvertHeightToHangle(int height)
        {
            return (int)Math.Ceiling(((double)this.cam_zoom * height) / (this.img_width * this.mag));
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MaskParamConverter()
        {
            this.img_width = MASK_REND_WIDTH;
            this.img_height = MASK_REND_HEIGHT;
            this.img_center_x = MASK_REND_CENTER_H;
            this.img_center_y = MASK_REND_CENTER_V;
            this.mask_min_width = MASK_VIEW_H_MIN;
            this.mask_min_height = MASK_VIEW_V_MIN;
            // mag starts at 1.0, the IS-off value. The static table is only filled by the call
            // below, so Cos1000, Sin1000 and ATan10000 need at least one instance to have been
            // constructed.
            this.mag = 1.0;

            // トリグロ計算用のテーブルを作成
            mask_SetTrigoTbl();
        }

        #region クラス変数のget/set
        /// <summary>マスクパンのデグリー値を返す(単位:度*100)</summary>
        public int GetMaskPan() { return this.mask_pan; }
        /// <summary>マスクチルトのデグリー値を返す(単位:度*100)</summary>
        public int GetMaskTilt() { return this.mask_tilt; }
        /// <summary>マスクワイドアングルのデグリー値を返す(単位:度*100)</summary>
        public int GetMaskWangle() { return this.mask_wangle; }
        /// <summary>マスクハイアングルのデグリー値を返す(単位:度*100)</summary>
        public int GetMaskHangle() { return this.mask_hangle; }
        /// <summary>マスクのピクセル単位での横方向左上位置</summary>
        public int GetMaskX() { return this.mask_x; }
        /// <summary>マスクのピクセル単位での縦方向左上位置</summary>
        public int GetMaskY() { return this.mask_y; }
        /// <summary>マスクのピクセル単位での横方向幅</summary>
        public int GetMaskWidth() { return this.mask_width; }
        /// <summary>マスクのピクセル単位での縦方向高さ</summary>
        public int GetMaskHeight() { return this.mask_height; }
        #endregion

        /// <summary>
        /// カメラのパン・チルト・ズーム値を設定する
        /// 出力：
        ///		カメラに関する最新のパラメータをメンバー変数に格納を行う。
        /// </summary>
        /// <param name="pan">カメラのパン値(単位:deg/100)</param>
        /// <param name="tilt">カメラのチルト値(単位:deg/100)</param>
        /// <param name="zoom">カメラのズーム値(単位:zoom)</param>
        /// <returns>常にtrue</returns>
        public bool SetCamParam(int pan, int tilt, int zoom)
        {
            // C# % keeps the sign, so the result lies in (-36000, 36000): 37000 becomes 1000 and
            // -100 stays -100.
            cam_pan = (int)(pan % 36000);
            cam_tilt = (int)(tilt % 36000);
            if (zoom < MIN_CAM_ZOOM)
            {
                cam_zoom = MIN_CAM_ZOOM;
            }
            else if (zoom > MAX_CAM_ZOOM)
            {
                cam_zoom = MAX_CAM_ZOOM;
            }
            else
            {
                cam_zoom = zoom;
            }
            return true;
        }

        /// <summary>
        /// ISモードを設定
        /// </summary>
        /// <param name="IS">IS=「1（on1）」「2（on2）」。「0（off）」（デフォルト）</param>
        /// <returns>常にtrue</returns>
        public bool SetIS(int IS)
        {
            // Any value other than 1 or 2 resets mag to 1.0, so a later call always replaces an
            // earlier IS setting.
            switch (IS)
            {
                case 1:
                    mag = MAG_ISON1;
                    break;
                case 2:
                    mag = MAG_ISON2;
                    break;
                default:
                    mag = 1.0;
                    break;
            }
            return true;
        }


        /// <summary>
        /// マスクのパラメータをデグリー値で設定するやつ
        /// </summary>
        /// <param name="pan">マスクの水平回転角度(単位:度*100)</param>
        /// <param name="tilt">マスクの垂直回転角度(単位:度*100)</param>
        /// <param name="wangle">マスクの横方向の角度幅(単位:度*100)</param>
        /// <param name="hangle">マスクの縦方向の角度幅(単位:度*100)</param>
        /// <returns>true なら成功。</returns>
        public bool SetMaskParamDeg(int pan, int tilt, int wangle, int hangle)
        {
            // Pan and tilt are wrapped the same way as the camera's. The angular sizes are clamped
            // first and then capped by the current zoom.
            mask_pan = (int)(pan % 36000);
            mask_tilt = (int)(tilt % 36000);
            if (wangle < MIN_MASK_WANGLE)
            {
                mask_wangle = MIN_MASK_WANGLE;
            }
            else if (wangle > MAX_MASK_WANGLE)
            {
                mask_wangle = MAX_MASK_WANGLE;
            }
            else
            {
                mask_wangle = wangle;
            }
            if (hangle < MIN_MASK_HANGLE)
            {
                mask_hangle = MIN_MASK_HANGLE;
            }
            else if (hangle > MAX_MASK_HANGLE)
            {
                mask_hangle = MAX_MASK_HANGLE;
            }
            else
            {
                mask_hangle = hangle;
            }
            // mask_wangleがカメラズームアングルより大きかったら矯正する
            if (mask_wangle > cam_zoom)
            {
                // Depends on cam_zoom, so SetCamParam must come first. At zoom 6000, a requested
                // wangle of 9000 becomes 6000, which is the full frame width.
                mask_wangle = cam_zoom;
            }

            // mask_hangleがカメラズームアングル*実画面縦/横より大きかったら矯正する
            if (mask_hangle > ((int)(Math.Ceiling((double)cam_zoom * img_height / img_width))))
            {
                // The vertical cap scales the zoom angle by 480/640 and rounds up. At zoom 6000
                // this is ceil(4500) = 4500.
                mask_hangle = ((int)(Math.Ceiling((double)cam_zoom * img_height / img_width)));
            }
            return true;
        }

        /// <summary>
        /// マスクのパラメータをピクセル単位で設定するやつ
        /// </summary>
        /// <param name="x">マスクの左上Ｘ座標</param>
        /// <param name="y">マスクの左上Ｙ座標</param>
        /// <param name="width">マスクの幅</param>
        /// <param name="height">マスクの高さ</param>
        /// <returns>成功したらtrue</returns>
        public bool SetMaskParamPixels(int x, int y, int width, int height)
        {
            // Rejects a rectangle that is not fully inside the frame, or that has zero or negative
            // size, and leaves the stored pixel fields unchanged. For example, x 600 with width 50
            // reaches 650 > 640 and fails.
            if (x < 0 || y < 0 || width <= 0 || height <= 0
                || x + width > img_width || y + height > img_height)
            {
                return false;
            }
            this.mask_x = x;
            this.mask_y = y;
            this.mask_width = width;
            this.mask_height = height;
            return true;
        }

        /// <summary>
        /// パラメータをデグリー値からピクセル単位に変更する
        /// 出力：
        ///		マスクの左上Ｘ座標、左上Ｙ座標、
        ///		・マスク幅
        ///		・高さをメンバに格納する。
        /// </summary>
        /// <returns>変換に失敗したらfalseが返る。</returns>
        public bool ConvertDegToPixels()
        {
            // Passes the stored angles and writes into the pixel fields, with err_check false.
            // Corners past the depth threshold therefore still produce a rectangle, and false
            // comes back only when a corner's depth is exactly 0.
            return ConvertDegToPixels(mask_pan, mask_tilt, mask_wangle, mask_hangle,
                ref mask_x, ref mask_y, ref mask_width, ref mask_height, false);
        }

        /// <summary>
        /// 指定したデグリー値のマスクをピクセル単位の位置・サイズに変換する
        /// </summary>
        /// <param name="mask_pan">マスクの水平回転角度(単位:度*100)</param>
        /// <param name="mask_tilt">マスクの垂直回転角度(単位:度*100)</param>
        /// <param name="mask_wangle">マスクの横方向の角度幅(単位:度*100)</param>
        /// <param name="mask_hangle">マスクの縦方向の角度幅(単位:度*100)</param>
        /// <param name="mask_x_ptr">マスクのピクセル単位横方向左上位置</param>
        /// <param name="mask_y_ptr">マスクのピクセル単位縦方向左上位置</param>
        /// <param name="mask_width_ptr">マスクのピクセル単位横方向幅</param>
        /// <param name="mask_height_ptr">マスクのピクセル単位縦方向幅</param>
        /// <param name="err_check">マスクが表示領域内に描画できるか</param>
        /// <returns>変換成功すればtrue|失敗すればfalse</returns>
        private bool ConvertDegToPixels(
            int mask_pan,
            int mask_tilt,
            int mask_wangle,
            int mask_hangle,
            ref int mask_x_ptr,
            ref int mask_y_ptr,
            ref int mask_width_ptr,
            ref int mask_height_ptr,
            bool err_check)
        {

            int mask_offset_pan = 0;
            int q = 0;
            int pan_cos = 0;
            int pan_sin = 0;
            int cam_tilt_sin = 0;
            int cam_tilt_cos = 0;
            int tmp_x = 0;
            int tmp_y = 0;
            int tmp_cos = 0;
            int tmp_sin = 0;
            int tmp_tan_wH = 0;
            int tmp_tan_hH = 0;
            int sum_x = 0;
            int sum_y = 0;
            bool inside = true;

            // マスク判定用の境界値
            int border_size = 467;

            // The camera tilt is the same for all four corners, so its sine and cosine are
            // computed once. border_size is a depth threshold (scale 1000) that matters only when
            // err_check is set.
            cam_tilt_cos = Cos1000(cam_tilt);
            cam_tilt_sin = Sin1000(cam_tilt);

            // Corners are visited in a fixed order: lower-left, lower-right, upper-right,
            // upper-left. Each case changes only the pan or only the tilt carried over from the
            // previous corner, so the order must be kept. Case 3 subtracts wangle to return to the
            // left edge while keeping the upper tilt.
            for (int i = 0; i < 4; ++i)
            {
                switch (i)
                {
                    case 0:    // 左下
                        // パン
                        mask_offset_pan = (mask_pan - cam_pan) % 36000;
                        pan_sin = Sin1000(mask_offset_pan);
                        pan_cos = Cos1000(mask_offset_pan);

                        // チルト
                        tmp_cos = Cos1000(mask_tilt);
                        tmp_sin = Sin1000(mask_tilt);
                        break;
                    case 1:    // 右下
                        // パン
                        mask_offset_pan += mask_wangle;
                        pan_sin = Sin1000(mask_offset_pan);
                        pan_cos = Cos1000(mask_offset_pan);
                        break;
                    case 2:    // 右上
                        // チルト
                        tmp_cos = Cos1000(mask_tilt + mask_hangle);
                        tmp_sin = Sin1000(mask_tilt + mask_hangle);
                        break;
                    case 3:    // 左上
                        // パン
                        mask_offset_pan -= mask_wangle;
                        pan_sin = Sin1000(mask_offset_pan);
                        pan_cos = Cos1000(mask_offset_pan);
                        break;
                }

                // Ｚ軸計算
                q = (tmp_cos * cam_tilt_cos * pan_cos + tmp_sin * cam_tilt_sin * ATAN_VALUE_PRECISION)
                            / 1000000;

                // マスク判定
                if (q <= border_size)
                {
                    // The flag latches false once any corner's depth is at or below border_size
                    // and is never set back to true.
                    if (inside == true)
                    {
                        inside = false;
                    }
                }

                // Only with err_check, and only after the fourth corner, does a latched false end
                // the method. The caller's ref outputs are not written in that case.
                if (err_check == true && i == 3)
                {
                    // エラーチェックありで、最終ならば
                    if (inside == false)
                    {
                        return inside;
                    }
                }

                // Ｘ軸計算
                tmp_x = pan_sin * tmp_cos / ATAN_VALUE_PRECISION;

                // Ｙ軸計算
                tmp_y = (tmp_sin * cam_tilt_cos * ATAN_VALUE_PRECISION - tmp_cos * cam_tilt_sin * pan_cos)
                    / 1000000;

                // A negative depth is made positive so the division below can go on. A depth of 0
                // would divide by zero, so it returns false before any output is written.
                if (q < 0)
                {
                    q = -q;
                }
                else if (q == 0)
                {
                    return false;
                }

                // ATAN（Ｚ軸で除算する）
                tmp_tan_hH = ATan10000(tmp_y * TAN_VALUE_PRECISION / q);
                // Each component (scale 1000) times 10000 and divided by the depth (scale 1000)
                // gives a tangent at scale 10000, and ATan10000 turns that into degrees*1000. A
                // corner straight ahead has tmp_x 0 and adds 0.
                tmp_tan_wH = ATan10000(tmp_x * TAN_VALUE_PRECISION / q);
                // The four corner angles are summed here and averaged later, so the projected
                // corners set the rectangle's centre.
                sum_x += tmp_tan_wH;
                sum_y += tmp_tan_hH;
            }

            // マスクの出力位置変換
            mask_width_ptr = ConvertWangleToWidth(mask_wangle);
            // Width and height come straight from the angular size and zoom, not from the
            // projected corners.
            mask_height_ptr = ConvertHangleToHeight(mask_hangle);

            // マスクのサイズの矯正
            if (mask_width_ptr < mask_min_width)
            {
                // Sizes are raised to at least 1 px.
                mask_width_ptr = mask_min_width;
            }
            if (mask_height_ptr < mask_min_height)
            {
                mask_height_ptr = mask_min_height;
            }

            // マスクの左上開始位置
            mask_x_ptr = (int)(
                        img_center_x
                        - (mask_width_ptr / 2)
                        + (sum_x * img_width * mag / (cam_zoom * 4 * 10)));
            // sum / 4 gives the average corner angle in degrees*1000, and / 10 turns it into
            // degrees*100 before the same pixel scale as ConvertWangleToWidth is applied. For
            // example, zoom 6000, mag 1.0, width 160 and an average of 10 degrees right (sum_x
            // 40000) give x = (int)(320 - 80 + 40000*640/240000) = (int)346.67 = 346. Y is
            // subtracted because a larger vertical angle moves the mask up the image.
            mask_y_ptr = (int)(
                        img_center_y
                        - (mask_height_ptr / 2)
                        - (sum_y * img_width * mag / (cam_zoom * 4 * 10)));
            return true;
        }

        /// <summary>
        /// パラメータをピクセル単位からデグリー値に変更する
        /// 出力：マスクパン・マスクチルト・マスクワイド・マスクハイを格納する。
        /// </summary>
        /// <returns>対応する角度が見つかった場合、true、見つからなかった場合、false、を返す</returns>
        public bool ConvertPixelsToDeg()
        {
            int e = 0;
            int p = 0;
            long cnt_min = long.MaxValue;
            int mask_pan_best = 0;
            int mask_tilt_best = 0;
            int mask_width_desired = 0;
            int mask_height_desired = 0;
            bool decision_flag = false;
            int scan_range_pan_min = 0, scan_range_pan_max = 0;
            int scan_range_tilt_min = 0, scan_range_tilt_max = 0;
            int scan_d_pan = 0, scan_d_tilt = 0;

            // スキャン準備
            mask_width_desired = this.ConvertWidthToWangle(this.mask_width);
            // The target angular size is derived once from the stored pixel size and held fixed,
            // so only pan and tilt are searched. The result depends on cam_zoom and mag, so
            // SetCamParam and SetIS come first.
            mask_height_desired = this.ConvertHeightToHangle(this.mask_height);

            // 計算開始
            for (int func_loop = 0; func_loop < 2; ++func_loop)
            {
                // The first pass sets the coarse window, and the second pass narrows it around
                // mask_pan_best and mask_tilt_best.
                if (func_loop == 0)
                {
                    // 1st Scan
                    scan_range_pan_min = -27000;
                    // Pan spans -27000..9000 in steps of 100, and tilt spans camera tilt ± zoom.
                    // At zoom 6000 and tilt 0 that is tilt -6000..6000 with step ceil(6000/200) =
                    // 30, so 400 rows by 360 columns.
                    scan_range_pan_max = 9000;
                    scan_range_tilt_min = this.cam_tilt - this.cam_zoom;
                    scan_range_tilt_max = this.cam_tilt + this.cam_zoom;
                    scan_d_pan = SCAN_DEG_P0;
                    scan_d_tilt = (int)(Math.Ceiling((double)this.cam_zoom / SCAN_DIVISION_T0));
                    // Starts at the squared frame diagonal (640² + 480² = 640000), so only
                    // candidates strictly closer than that can become best.
                    cnt_min = this.img_width * this.img_width + this.img_height * this.img_height;
                }
                else
                {
                    // 2nd Scan
                    scan_range_pan_min = mask_pan_best - SCAN_RANGE_P1 * scan_d_pan;
                    // These bounds still read the first-pass step sizes, so the steps must be set
                    // to 1 only after them. cnt_min is not reset, so the fine pass replaces the
                    // best only with a strictly closer hit.
                    scan_range_pan_max = mask_pan_best + SCAN_RANGE_P1 * scan_d_pan;
                    scan_range_tilt_min = mask_tilt_best - SCAN_RANGE_T1 * scan_d_tilt;
                    scan_range_tilt_max = mask_tilt_best + SCAN_RANGE_T1 * scan_d_tilt;
                    scan_d_pan = 1;
                    scan_d_tilt = 1;
                }

                // スキャン範囲の補正
                if (scan_range_pan_min < -MAX_MASK_PAN)
                {
                    // A minimum below -27000 is shifted up by 36000, and the maximum is shifted
                    // too but capped at 27000. A maximum above 27000 is handled the mirrored way.
                    scan_range_pan_min += 36000;
                    if ((scan_range_pan_max + 36000) > MAX_MASK_PAN)
                    {
                        scan_range_pan_max = MAX_MASK_PAN;
                    }
                    else
                    {
                        scan_range_pan_max += 36000;
                    }
                }
                else if (scan_range_pan_max > MAX_MASK_PAN)
                {
                    scan_range_pan_max -= 36000;
                    if ((scan_range_pan_min - 36000) < -MAX_MASK_PAN)
                    {
                        scan_range_pan_min = -MAX_MASK_PAN;
                    }
                    else
                    {
                        scan_range_pan_min -= 36000;
                    }
                }


                // Tilt ranges are folded with the same pan bound and the same rule as pan.
                if (scan_range_tilt_min < -MAX_MASK_PAN)
                {
                    scan_range_tilt_min += 36000;
                    if ((scan_range_tilt_max + 36000) > MAX_MASK_PAN)
                    {
                        scan_range_tilt_max = MAX_MASK_PAN;
                    }
                    else
                    {
                        scan_range_tilt_max += 36000;
                    }
                }
                else if (scan_range_tilt_max > MAX_MASK_PAN)
                {
                    scan_range_tilt_max -= 36000;
                    if ((scan_range_tilt_min - 36000) < -MAX_MASK_PAN)
                    {
                        scan_range_tilt_min = -MAX_MASK_PAN;
                    }
                    else
                    {
                        scan_range_tilt_min -= 36000;
                    }
                }

                // スキャン

                for (p = scan_range_tilt_min; p < scan_range_tilt_max; p += scan_d_tilt)
                {
                    // Tilt is the outer loop and pan the inner one, with exclusive upper bounds. A
                    // candidate counts only if the forward conversion passes the err_check depth
                    // test and its top-left lies inside the frame.
                    for (e = scan_range_pan_min; e < scan_range_pan_max; e += scan_d_pan)
                    {
                        int tmp_x = 0, tmp_y = 0, tmp_w = 0, tmp_h = 0;

                        // 角度からピクセル座標へ変換する
                        if (this.ConvertDegToPixels(
                                e,
                                p,
                                mask_width_desired,
                                mask_height_desired,
                                ref tmp_x,
                                ref tmp_y,
                                ref tmp_w,
                                ref tmp_h,
                                true
                                )
                            && (tmp_x >= 0
                            && tmp_x < img_width
                            && tmp_y >= 0
                            && tmp_y < img_height))
                        {
                            // カーソルからスキャン位置までの距離
                            long dx = (tmp_x - this.mask_x);
                            long dy = (tmp_y - this.mask_y);
                            // Squared distance between the candidate's top-left and the requested
                            // top-left, computed in long.
                            long tmp = dx * dx + dy * dy;

                            // 一番近い座標をベストとして判定する
                            if (cnt_min > tmp)
                            {
                                // The strict comparison keeps the first candidate found on ties,
                                // in scan order from the lowest tilt and pan.
                                cnt_min = tmp;
                                mask_pan_best = e;
                                mask_tilt_best = p;

                                decision_flag = true;
                            }

                            // An exact hit commits at once, even during the first pass, and skips
                            // the fine pass.
                            if (tmp == 0)
                            {
                                // カーソル位置と同一座標に来たら処理を抜ける
                                this.mask_pan = mask_pan_best;
                                this.mask_tilt = mask_tilt_best;
                                this.mask_wangle = mask_width_desired;
                                this.mask_hangle = mask_height_desired;
                                return true;
                            }
                        }
                    }
                }

                // ベストが未検出なら終了する
                if (decision_flag == false)
                {
                    // decision_flag carries over from the first pass, so only an empty first pass
                    // can return false here. In that case the mask angle fields are left
                    // unchanged.
                    return false;
                }
            }

            // ベストが検出されたので、ベストのパラメータをメンバに代入する
            mask_pan = mask_pan_best;
            // After the fine pass the best candidate and the fixed target size become the stored
            // angular mask.
            mask_tilt = mask_tilt_best;
            mask_wangle = mask_width_desired;
            mask_hangle = mask_height_desired;
            return true;
        }

        /// <summary>
        /// 三角関数テーブルの設定を行う処理
        /// cos:0〜90°
        ///  tan:0〜90°
        /// ※1度刻みにしてある
        /// </summary>
        private static void mask_SetTrigoTbl()
        {
            // Cosine is truncated to scale 1000, with 0 and 60 degrees pinned to exact values.
            // Tangent is truncated to scale 10000, and 90 degrees holds int.MaxValue, which stops
            // ATan10000's upward search.
            for (int i = 0; i < MASK_TRIGO_DEG; ++i)
            {
                // cosを計算
                if (i == 0)
                {
                    trigoTbl[i].cos = ATAN_VALUE_PRECISION;
                }
                else if (i == 60)
                {
                    trigoTbl[i].cos = 500;
                }
                else
                {
                    trigoTbl[i].cos = (int)(Math.Cos(i * Math.PI / 180) * 1000);
                }

                // tanを計算
                if (i != 90)
                {
                    trigoTbl[i].tan = (int)(Math.Tan(i * Math.PI / 180) * 10000);
                }
                else
                {
                    trigoTbl[i].tan = int.MaxValue;
                }
            }
        }

        /// <summary>
        /// cosを返す 度*100の角度に対して -1.0～1.0を
        /// -1000～1000の値で返す
        /// </summary>
        /// <param name="deg100">　角度(単位:度*100)</param>
        /// <returns>　ｃｏｓ値*1000</returns>
        private static int Cos1000(int deg100)
        {
            // The angle is reduced to -18000..18000, then its absolute value is taken because
            // cosine is even.
            deg100 %= 36000;

            // For example, 27000 becomes -9000 and then 9000. Likewise -27000 becomes -(-36000 +
            // 27000) = 9000.
            if (deg100 > 18000)
            {
                deg100 = -(36000 - deg100);
            }
            else if (deg100 < -18000)
            {
                deg100 = -(-36000 - deg100);
            }

            deg100 = Math.Abs(deg100);
            int ret;
            // The result is linearly interpolated between whole-degree entries. For 4550, deg is
            // 45 and res is 50, so ret = cos45 - (cos45 - cos46)*50/100. res is non-zero only
            // below 9000, so deg + 1 never passes index 90.
            if (deg100 <= 9000)
            {
                int deg = deg100 / SCAN_DEG_P0;
                ret = trigoTbl[deg].cos;

                int res = deg100 % SCAN_DEG_P0;
                if (res != 0)
                {
                    int end = trigoTbl[deg + 1].cos;
                    ret -= (ret - end) * res / SCAN_DEG_P0;
                }
            }
            else
            {
                // Above 90 degrees it uses cos(180 - x) = -cos x. For example, 12000 becomes 6000,
                // giving -500.
                deg100 = (18000 - deg100);
                int deg = deg100 / SCAN_DEG_P0;
                ret = -trigoTbl[deg].cos;

                int res = deg100 % SCAN_DEG_P0;
                if (res != 0)
                {
                    int end = -trigoTbl[deg + 1].cos;
                    ret -= (ret - end) * res / SCAN_DEG_P0;
                }
            }
            return ret;
        }

        /// <summary>
        /// sinを返す 度*100の角度に対して -1.0～1.0を
        /// -1000～1000の値で返す
        /// </summary>
        /// <param name="deg100">　角度(単位:度*100)</param>
        /// <returns>　 SIN値*1000</returns>
        private static int Sin1000(int deg100)
        {
            // Uses sin x = cos(90 - x). For example, 3000 becomes cos(6000) = 500.
            return Cos1000(9000 - deg100);
        }

        /// <summary>
        /// tan値(*10000)から角度(単位:度*1000)を返す
        /// </summary>
        /// <param name="tan_val">tan値*10000</param>
        /// <returns>角度(単位:度*1000)</returns>
        private int ATan10000(int tan_val)
        {

            int p = 0;
            int q = 0;
            int tmp_ret = 0;
            int deg_ret = 0;

            // int.MaxValue and -int.MaxValue (int.MinValue + 1) map to ±90 degrees (±90000), and 0
            // maps to 0.
            if (tan_val == int.MaxValue)
            {
                return ATAN_LIMIT_VALUE;
            }
            if (tan_val == int.MinValue + 1)
            {
                return -ATAN_LIMIT_VALUE;
            }
            if (tan_val == 0)
            {
                return 0;
            }
            // Arctangent is odd, so the search runs on the absolute value and q restores the sign
            // at the end.
            if (tan_val < 0)
            {
                q = 1;
                tan_val = -tan_val;
            }

            // サーチバウンダリが決まっていた方が早い
            if (tan_val <= trigoTbl[55].tan)
            {
                // The starting index is estimated by a shift. The while loop below only moves
                // upward, so the estimate has to be at or below the right entry.
                p = tan_val >> 8;
            }
            else if (tan_val <= trigoTbl[82].tan)
            {
                // In C#, subtraction binds tighter than >>, so this is (tan_val - tan55) >> 11,
                // then offset by 55.
                p = (tan_val - trigoTbl[55].tan >> 11) + 55;
            }
            else
            {
                p = 82;
            }
            // Stops at the first entry whose tangent is greater than the input. tan_val is below
            // int.MaxValue here, so entry 90 always stops it. tan_val > 0 makes p at least 1, so p
            // - 1 is a valid index.
            while (tan_val >= trigoTbl[p].tan)
            {
                ++p;
            }


            // 線形補間
            if ((trigoTbl[p].tan - trigoTbl[p - 1].tan) == 0)
            {
                tmp_ret = 0;
            }
            else
            {
                tmp_ret = ((tan_val - trigoTbl[p - 1].tan) * ATAN_VALUE_PRECISION) / (trigoTbl[p].tan - trigoTbl[p - 1].tan);
            }
            // Whole degree (p - 1)*1000 plus the fraction. For example, 5000 starts at 19 and
            // stops at 27 (tan26 4877, tan27 5095), giving 26000 + (123*1000/218) = 26564.
            deg_ret = ((p - 1) * ATAN_VALUE_PRECISION) + tmp_ret;

            if (q == 1)
            {
                deg_ret = -deg_ret;
            }
            return deg_ret;
        }
    }
}
