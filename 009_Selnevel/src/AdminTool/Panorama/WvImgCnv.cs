/*
 * Enlarges a bitmap with margins on all four sides, fills them, and replaces the caller's bitmap.
 * Margin sizes come from how far area_imgex's edges lie from area_img's, scaled into pixels. The
 * side margins are filled before the top and bottom, which copy whole rows including the sides.
 * Depending on mode, each margin is either zeroed or filled from the image: sides wrap around
 * horizontally, while top and bottom are mirrored and reversed left to right.
 */
namespace Selnevel.AdminTool.Panorama
{
    using System;
    using System.Windows;
    using System.Windows.Media.Imaging;

    public class WvImgCnv
    {
        public static PanoramaTake.PanoramaTakeError ExpandBitmap(WvPanoRect area_img, WvPanoRect area_imgex, ref WriteableBitmap bmpbuff,PanoramaTake.ExpConvMode mode,ref int img_top,ref int img_bottom)
        {
            int img_left;
            int img_right;

            uint wh;

            // Top and bottom are signed differences, non-negative only when area_imgex.Top is at
            // least area_img.Top and area_imgex.Bottom is at most area_img.Bottom; left and right
            // use absolute values. Their pixel counts return through img_top and img_bottom.
            img_top = area_imgex.Top - area_img.Top;
            img_bottom = area_img.Bottom - area_imgex.Bottom;
            // Area units per source pixel; margins are divided by this and rounded half up. For
            // example, an area width of 3600 over 1800 pixels gives 2, so a difference of 101
            // becomes 51 pixels.
            double rate = ((double)(area_img.Right - area_img.Left) / bmpbuff.PixelWidth);
            img_top = (int)((double)img_top / rate + 0.5);
            img_bottom = (int)((double)img_bottom / rate + 0.5);

            int depth = bmpbuff.Format.BitsPerPixel / 8;
            wh = (uint)bmpbuff.PixelHeight + (uint)img_top + (uint)img_bottom;

            int x = 0;
            int i, j, k, m;
            byte[] imgPix = null;
            int step = 0, newStep = 0;
            byte[] newImgPix = null;
            img_left = Math.Abs(area_imgex.Left - area_img.Left);
            img_right = Math.Abs(area_imgex.Right - area_img.Right);

            int left_pixel = (int)((double)img_left / rate + 0.5);
            int right_pixel = (int)((double)img_right / rate + 0.5);
            newStep = bmpbuff.PixelWidth + left_pixel + right_pixel;

            step = newStep * depth;
            imgPix = new byte[(int)(newStep * wh * depth)];

            byte[] temp = new byte[bmpbuff.PixelWidth * bmpbuff.PixelHeight * depth];
            bmpbuff.CopyPixels(temp, bmpbuff.PixelWidth * depth, 0);

            j = 0;
            i = img_top * step + left_pixel * depth;
            k = 0;
            while (j < bmpbuff.PixelHeight)
            {
                Buffer.BlockCopy(temp, k, imgPix, i, depth * bmpbuff.PixelWidth);
                j++;
                i += step;
                k += bmpbuff.PixelWidth * depth;
            }

            newImgPix = imgPix;

            // 左右マスク
            j = 0;
            i = img_top * step;
            // k starts at new column PixelWidth, which is original column PixelWidth minus
            // left_pixel, so the left margin receives the last left_pixel original columns.
            k = img_top * step + bmpbuff.PixelWidth * depth;

            while (j < bmpbuff.PixelHeight)
            {
                if (mode == PanoramaTake.ExpConvMode.BothBlack)
                {
                    Array.Clear(newImgPix, i, left_pixel * depth);
                }
                else
                {
                    m = 0;
                    for (; m < left_pixel; m++)
                    {
                        Buffer.BlockCopy(newImgPix, k + m * depth, newImgPix, i + m * depth, depth);
                    }
                }
                j++;
                i += step;
                k += step;
            }

            j = 0;
            i = img_top * step + (left_pixel + bmpbuff.PixelWidth) * depth;
            // The right margin receives the first right_pixel original columns, completing the
            // wraparound.
            k = img_top * step + left_pixel * depth;
            while (j < bmpbuff.PixelHeight)
            {
                if (mode == PanoramaTake.ExpConvMode.BothBlack)
                {
                    Array.Clear(newImgPix, i, right_pixel * depth);
                }
                else
                {
                    m = 0;
                    for (; m < right_pixel; m++)
                    {
                        Buffer.BlockCopy(newImgPix, k + m * depth, newImgPix, i + m * depth, depth);
                    }
                }
                j++;
                i += step;
                k += step;
            }

            // 上下マスク
            x = 0;
            i = 0;
            // Top margin row x takes row 2*img_top minus x, reversed left to right. With img_top
            // 3, rows 0, 1 and 2 take rows 6, 5 and 4, mirroring around the first image row
            // without repeating it.
            j = (img_top * 2) * step;

            while (x < img_top)
            {
                if (mode == PanoramaTake.ExpConvMode.TopBlack || mode == PanoramaTake.ExpConvMode.BothBlack)
                {
                    Array.Clear(newImgPix, i, step);
                }
                else
                {
                    for (k = 0; k < newStep; k++)
                    {
                        Buffer.BlockCopy(newImgPix, j + (newStep - k - 1) * depth, newImgPix, i + k * depth, depth);
                    }
                }
                x++;
                i += step;
                j -= step;
            }

            x += bmpbuff.PixelHeight;
            // Filling upward from the last row, the margin row just under the image takes the last
            // image row, and each row further down takes the image row one higher, again reversed;
            // unlike the top, the edge row is repeated.
            j = (img_top + bmpbuff.PixelHeight - img_bottom) * step;
            i = (int)((wh - 1) * step);
            while (x < wh)
            {
                if (mode == PanoramaTake.ExpConvMode.BottomBlack || mode == PanoramaTake.ExpConvMode.BothBlack)
                {
                    Array.Clear(newImgPix, i, step);
                }
                else
                {
                    for (k = 0; k < newStep; k++)
                    {
                        Buffer.BlockCopy(newImgPix, j + (newStep - k - 1) * depth, newImgPix, i + k * depth, depth);
                    }
                }
                x++;
                i -= step;
                j += step;
            }

            WriteableBitmap dest = new WriteableBitmap(newStep, (int)wh, bmpbuff.DpiX, bmpbuff.DpiY, bmpbuff.Format, bmpbuff.Palette);
            Int32Rect rect = new Int32Rect(0, 0, newStep, (int)wh);
            dest.WritePixels(rect, newImgPix, newStep * depth, 0);
            bmpbuff = dest;



            // This is the only return, so the result is always Noerror.
            return PanoramaTake.PanoramaTakeError.Noerror;
        }
    }
}
