/*
 * Holds one mask: its fill color, the camera pan, tilt and zoom it belongs to, and its rectangle.
 * SetColorFromID turns a palette index into the Color property using fixed RGB triples, and Clone
 * gives a separate copy for editing.
 */
namespace Selnevel.AdminTool.Panorama
{
    using System;
    using System.Windows.Media;

    public class MaskData : ICloneable
    {
        /// <summary>
        /// Mask用のRGB色
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// 黒
        /// </summary>
        private readonly byte[] MASK_COLOR_BLACK = { 0, 0, 0 };

        /// <summary>
        /// 青
        /// </summary>
        private readonly byte[] MASK_COLOR_BLUE = { 0, 0, 255 };

        /// <summary>
        /// 水色
        /// </summary>
        private readonly byte[] MASK_COLOR_CYAN = { 0, 255, 255 };

        /// <summary>
        /// 緑
        /// </summary>
        private readonly byte[] MASK_COLOR_GREEN = { 0, 255, 0 };

        /// <summary>
        /// 黄
        /// </summary>
        private readonly byte[] MASK_COLOR_YELLOW = { 255, 255, 0 };

        /// <summary>
        /// 赤
        /// </summary>
        private readonly byte[] MASK_COLOR_RED = { 255, 0, 0 };

        /// <summary>
        /// ピンク
        /// </summary>
        private readonly byte[] MASK_COLOR_MAGENTA = { 255, 0, 255 };

        /// <summary>
        /// 白
        /// </summary>
        private readonly byte[] MASK_COLOR_WHITE = { 255, 255, 255 };

        /// <summary>
        /// 灰
        /// </summary>
        private readonly byte[] MASK_COLOR_GRAY = { 97, 97, 97 };

        /// <summary>
        /// 選択した色IDに対応した色に変更
        /// </summary>
        /// <param name="id"></param>
        public void SetColorFromID(int id)
        {
            // Indices 0 to 8 select the triples above in order: black, blue, cyan, green, yellow,
            // red, magenta, white, gray. Color.FromRgb makes the result fully opaque.
            switch (id)
            {
                case 0: // 黒
                    this.Color = Color.FromRgb(MASK_COLOR_BLACK[0], MASK_COLOR_BLACK[1], MASK_COLOR_BLACK[2]);
                    break;
                case 1: // 青
                    this.Color = Color.FromRgb(MASK_COLOR_BLUE[0], MASK_COLOR_BLUE[1], MASK_COLOR_BLUE[2]);
                    break;
                case 2: // 水色
                    this.Color = Color.FromRgb(MASK_COLOR_CYAN[0], MASK_COLOR_CYAN[1], MASK_COLOR_CYAN[2]);
                    break;
                case 3: // 緑
                    this.Color = Color.FromRgb(MASK_COLOR_GREEN[0], MASK_COLOR_GREEN[1], MASK_COLOR_GREEN[2]);
                    break;
                case 4: // 黄
                    this.Color = Color.FromRgb(MASK_COLOR_YELLOW[0], MASK_COLOR_YELLOW[1], MASK_COLOR_YELLOW[2]);
                    break;
                case 5: // 赤
                    this.Color = Color.FromRgb(MASK_COLOR_RED[0], MASK_COLOR_RED[1], MASK_COLOR_RED[2]);
                    break;
                case 6: // ピンク
                    this.Color = Color.FromRgb(MASK_COLOR_MAGENTA[0], MASK_COLOR_MAGENTA[1], MASK_COLOR_MAGENTA[2]);
                    break;
                case 7: // 白
                    this.Color = Color.FromRgb(MASK_COLOR_WHITE[0], MASK_COLOR_WHITE[1], MASK_COLOR_WHITE[2]);
                    break;
                case 8: // 灰
                // Index 8 and every value outside 0 to 8, negatives included, fall through to gray
                // (97, 97, 97), so an unknown index neither throws nor keeps the previous color.
                default:
                    this.Color = Color.FromRgb(MASK_COLOR_GRAY[0], MASK_COLOR_GRAY[1], MASK_COLOR_GRAY[2]);
                    break;
            }
        }

        /// <summary>
        /// カメラ方向（パン）
        /// </summary>
        public long Pan { get; set; }

        /// <summary>
        /// カメラ方向（チルト）
        /// </summary>
        public long Tilt { get; set; }

        /// <summary>
        /// ズーム
        /// </summary>
        public long Zoom { get; set; }

        /// <summary>
        /// マスクの左上（X座標）
        /// </summary>
        public int Left { get; set; }

        /// <summary>
        /// マスクの左上（Y座標）
        /// </summary>
        public int Top { get; set; }

        /// <summary>
        /// マスクの幅
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// マスクの高さ
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MaskData()
        {
            // Black matches palette index 0.
            this.Color = Color.FromRgb(0x00, 0x00, 0x00);
            this.Pan = 0;
            this.Tilt = 0;
            this.Zoom = 5580;
            this.Left = 0;
            this.Top = 0;
            // The default rectangle sits at the origin and is 480 by 270, a 16 by 9 proportion.
            this.Width = 480;
            this.Height = 270;
        }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns>MaskDataのインスタンス</returns>
        public object Clone()
        {
            // MemberwiseClone gives an independent copy of the editable state, because Color is a
            // struct and the rest are numbers, so changing the clone leaves the original alone.
            // The color triple arrays end up shared by both copies, and nothing here writes to
            // them.
            return this.MemberwiseClone();
        }
    }
}
