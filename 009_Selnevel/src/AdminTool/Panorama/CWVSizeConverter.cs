/*
 * Resizes a packed pixel buffer into a buffer the caller supplies. Call setSrcData, then
 * setDstData, then changeSize, then read the result with GetDestImage. setDstData computes its
 * stride from the depth that setSrcData stored, so that order matters. changeSize chooses the
 * method from the width ratio alone and uses it for both axes. When shrinking, it averages all the
 * source pixels a destination pixel covers, weighting partly covered edge pixels by the fraction
 * covered; otherwise it copies the nearest source pixel.
 */
namespace Selnevel.AdminTool.Panorama
{
    using System;

    public class CWVSizeConverter
    {
        byte[] srcImage;
        byte[] dstImage;
        int srcWidth;
        int srcHeight;
        int dstWidth;
        int dstHeight;
        int srcByteWidth;
        int dstByteWidth;
        /// <summary>
        /// Source pixels per destination pixel along each axis when shrinking. changeSize sets it
        /// before any call to conv, which depends on it.
        /// </summary>
        double rate;
        int depth;

        public CWVSizeConverter()
        {
            this.depth = 4;
        }

        public void setSrcData(byte[] srcBuff, int sw, int sh, int depth)
        {
            this.srcImage = srcBuff;
            this.srcWidth = sw;
            this.srcHeight = sh;
            this.depth = depth;
            // calcImgWidthByte rounds width times depth up to a multiple of depth, which it
            // already is, so rows are exactly width times depth bytes with no padding; for
            // example, 640 pixels at depth 4 gives 2560.
            this.srcByteWidth = calcImgWidthByte(this.srcWidth);
        }

        public void setDstData(byte[] dstBuff, int dw, int dh)
        {
            this.dstImage = dstBuff;
            this.dstWidth = dw;
            this.dstHeight = dh;
            // This stride uses whatever depth is held now, so setSrcData must come first when the
            // depth isn't 4. The buffer needs at least dw times depth times dh bytes.
            this.dstByteWidth = calcImgWidthByte(this.dstWidth);
        }

        public void changeSize()
        {
            // Only the width ratio is taken, and rows are scaled by the same factor. For example,
            // 1920 to 480 gives 0.25, so rate becomes 4 and each destination pixel averages a 4 by
            // 4 source block.
            double mul = (double)this.dstWidth / this.srcWidth;
            if (mul < 1)
            {
                this.rate = 1 / mul;
                for (int i = 0; i < this.dstHeight; i++)
                {
                    for (int j = 0; j < this.dstWidth; j++)
                    {
                        this.conv(j, i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.dstHeight; i++)
                {
                    for (int j = 0; j < this.dstWidth; j++)
                    {
                        this.conv2(j, i, mul);
                    }
                }
            }
        }


        public byte[] GetDestImage()
        {
            return this.dstImage;
        }

        private void conv(int dstX, int dstY)
        {
            // The destination pixel covers the source span [sx1, sx2) across and [sy1, sy2) down.
            double sx1 = dstX * this.rate;
            double sx2 = sx1 + this.rate;
            double sy1 = dstY * this.rate;
            double sy2 = sy1 + this.rate;
            
            // Fully covered columns run from ceil(sx1) up to, but not including, floor(sx2), and
            // sx1 becomes the covered fraction of the partial column just to their left. For
            // example, with rate 2.5 and dstX 1 the span is 2.5 to 5.0: columns 3 and 4 are full,
            // column 2 is half covered and column 5 not at all, so w1 ends at 2.5.
            int sx1i = (int)Math.Ceiling(sx1);
            sx1 = Math.Ceiling(sx1) - sx1;
            if (sx1i < 0)
            {
                sx1i = 0;
            }
            // When there is no column to the left, its fraction is dropped so the weight counts
            // only pixels that exist.
            if (sx1i == 0)
            {
                sx1 = 0;
            }
            int sx2i = (int)Math.Floor(sx2);
            sx2 -= Math.Floor(sx2);
            // Clamping keeps the full-column run and the right partial column inside the row, and
            // the fraction is zeroed at the last column. Rows below are split the same way.
            if (this.srcWidth <= sx2i)
            {
                sx2i = this.srcWidth - 1;
            }
            if (sx2i == (this.srcWidth - 1))
            {
                sx2 = 0;
            }
            int sy1i = (int)Math.Ceiling(sy1);
            sy1 = Math.Ceiling(sy1) - sy1;
            if (sy1i < 0)
            {
                sy1i = 0;
            }
            if (sy1i == 0)
            {
                sy1 = 0;
            }
            int sy2i = (int)Math.Floor(sy2);
            sy2 -= Math.Floor(sy2);
            if (this.srcHeight <= sy2i)
            {
                sy2i = this.srcHeight - 1;
            }
            if (sy2i == (this.srcHeight - 1))
            {
                sy2 = 0;
            }
            int pos = 0;

            int area = 0;
            int r = 0, g = 0, b = 0;
            double w1 = 0, w2 = 0;
            // Sums the fully covered block at weight 1 per pixel. w2 counts its rows, and the loop
            // after it counts its columns into w1.
            for (int i = sy1i; i < sy2i; i++)
            {
                pos = this.offset(0, i, this.depth);
                for (int j = sx1i; j < sx2i; j++)
                {
                    r += this.srcImage[pos + this.offset(j, 0, this.depth)];
                    g += this.srcImage[pos + this.offset(j, 0, this.depth) + 1];
                    b += this.srcImage[pos + this.offset(j, 0, this.depth) + 2];
                }
                w2++;
            }
            for (int j = sx1i; j < sx2i; j++)
            {
                w1++;
            }
            double sumR = r;
            double sumG = g;
            double sumB = b;
            // Adds the partial rows above and below the block, each weighted by its fraction. The
            // partial columns left and right follow, then the four corner pixels, which belong to
            // neither strip and are weighted by both fractions multiplied together.
            if (sy1i > 0)
            {
                pos = this.offset(0, sy1i - 1, this.depth);
                for (int j = sx1i >= 0 ? sx1i : 0; j < sx2i && j < this.srcWidth; j++)
                {
                    int posA = this.offset(j, 0, this.depth);
                    sumR += sy1 * this.srcImage[pos + posA];
                    sumG += sy1 * this.srcImage[pos + posA + 1];
                    sumB += sy1 * this.srcImage[pos + posA + 2];
                }
                w2 += sy1;
            }
            if (sy2i < this.srcHeight)
            {
                pos = this.offset(0, sy2i, this.depth);
                for (int j = sx1i >= 0 ? sx1i : 0; j < sx2i && j < this.srcWidth; j++)
                {
                    int posA = this.offset(j, 0, this.depth);
                    sumR += sy2 * this.srcImage[pos + posA];
                    sumG += sy2 * this.srcImage[pos + posA + 1];
                    sumB += sy2 * this.srcImage[pos + posA + 2];
                }
                w2 += sy2;
            }
            if (sx1i > 0)
            {
                pos = this.offset(sx1i - 1, 0, this.depth);
                for (int i = sy1i >= 0 ? sy1i : 0; i < sy2i && i < this.srcHeight; i++)
                {
                    int posA = this.offset(0, i, this.depth);
                    sumR += sx1 * this.srcImage[pos + posA];
                    sumG += sx1 * this.srcImage[pos + posA + 1];
                    sumB += sx1 * this.srcImage[pos + posA + 2];
                }
                w1 += sx1;
            }
            if (sx2i < this.srcWidth)
            {
                pos = this.offset(sx2i, 0, this.depth);
                for (int i = sy1i >= 0 ? sy1i : 0; i < sy2i && i < this.srcHeight; i++)
                {
                    int posA = this.offset(0, i, this.depth);
                    sumR += sx2 * this.srcImage[pos + posA];
                    sumG += sx2 * this.srcImage[pos + posA + 1];
                    sumB += sx2 * this.srcImage[pos + posA + 2];
                }
                w1 += sx2;
            }
            if (sx1i > 0 && sy1i > 0)
            {
                pos = this.offset(sx1i - 1, sy1i - 1, this.depth);
                sumR += sx1 * sy1 * this.srcImage[pos];
                sumG += sx1 * sy1 * this.srcImage[pos + 1];
                sumB += sx1 * sy1 * this.srcImage[pos + 2];
            }
            if (sx2i < this.srcWidth && sy1i > 0)
            {
                pos = this.offset(sx2i, sy1i - 1, this.depth);
                sumR += sx2 * sy1 * this.srcImage[pos];
                sumG += sx2 * sy1 * this.srcImage[pos + 1];
                sumB += sx2 * sy1 * this.srcImage[pos + 2];
            }
            if (sx1i > 0 && sy2i < this.srcHeight)
            {
                pos = this.offset(sx1i - 1, sy2i, this.depth);
                sumR += sx1 * sy2 * this.srcImage[pos];
                sumG += sx1 * sy2 * this.srcImage[pos + 1];
                sumB += sx1 * sy2 * this.srcImage[pos + 2];
            }
            if (sx2i < this.srcWidth && sy2i < this.srcHeight)
            {
                pos = this.offset(sx2i, sy2i, this.depth);
                sumR += sx2 * sy2 * this.srcImage[pos];
                sumG += sx2 * sy2 * this.srcImage[pos + 1];
                sumB += sx2 * sy2 * this.srcImage[pos + 2];
            }

            int offset = this.dstOffset(dstX, dstY, this.depth);
            // w1 times w2 is the covered source area, which is rate squared when nothing is
            // clamped, so multiplying by its inverse turns the sums into averages. The byte cast
            // truncates toward zero.
            double mul = 1 / (w1 * w2);
            this.dstImage[offset] = (byte)(sumR * mul);
            this.dstImage[offset + 1] = (byte)(sumG * mul);
            this.dstImage[offset + 2] = (byte)(sumB * mul);
            // Only three channels are averaged; when depth has a fourth byte it is written as zero.
            if (this.depth > 3)
            {
                this.dstImage[offset + 3] = 0;
            }
        }

        /// <summary>
        /// Callers combine two calls: offset(0, y) gives the start of a row and offset(x, 0) the
        /// position within it.
        /// </summary>
        private int offset(int x, int y, int depth)
        {
            return (x * depth) + (y * this.srcByteWidth);
        }

        private int dstOffset(int x, int y, int depth)
        {
            return (x * depth) + (y * this.dstByteWidth);
        }

        private void conv2(int dstX, int dstY, double mul)
        {
            // Nearest neighbour: the source pixel is the destination coordinate divided by the
            // scale and truncated, so scale 2 maps (5, 3) to (2, 1). Every byte of the pixel is
            // copied.
            int srcOff = this.offset((int)(dstX / mul), (int)(dstY / mul), this.depth);
            int dstOff = this.dstOffset(dstX, dstY, this.depth);
            for (int i = 0; i < this.depth; i++)
            {
                this.dstImage[dstOff + i] = this.srcImage[srcOff + i];
            }
        }

        private int calcImgWidthByte(int width)
        {
            return (width * this.depth + (this.depth - 1)) / this.depth * this.depth;
        }
    }
}
