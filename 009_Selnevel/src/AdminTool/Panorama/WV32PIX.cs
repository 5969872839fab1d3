/*
 * Wraps a packed pixel buffer, held by reference, with its width, height and bytes per pixel, and
 * reads and writes single pixels by coordinate. A write either replaces a pixel or adds a scaled
 * value to it. A read samples at fractional coordinates by cubic convolution over a 4 by 4
 * neighbourhood, and otherwise takes the nearest clamped pixel.
 */
namespace Selnevel.AdminTool.Panorama
{
    using System;
    using System.Linq;

    public class WV32PIX
    {
        uint depth;
		uint step;
        uint iWidth;
        uint iHeight;
        byte[] pixdata;

        public uint Depth { get { return this.depth; } }

        public uint Width { get { return this.iWidth; } }
        public uint Height { get { return this.iHeight; } }
		
		public WV32PIX(uint width, uint height, byte[] datap, int byteParPixel)
		{
			iWidth = width;
			iHeight = height;
			pixdata = datap;
			this.depth = (uint)byteParPixel;
			step = ((((width * this.depth) + (this.depth - 1)) / this.depth) * this.depth);
		}
		
		public bool SetPixData(int x,int y,byte[] data)
		{
			if(x>=iWidth||y>=iHeight){
				return false;
			}
			
			long	pos;
			
			pos=y*step+x*this.depth;
			for(int i=0;i < this.depth;i++){
				pixdata[pos + i] = data[i];
			}
			
			return true;
		}
		public bool MargePixData(int x, int y, byte[] data, int rate1, int rate2)
		{
			if(x>=iWidth||y>=iHeight){
				return false;
			}
			
			long	pos;
			
			pos=y*step+x*this.depth;
        	int[] margedPix=new int[this.depth];
			
			for(int i=0;i<this.depth;i++){
				// Adds data times rate1 divided by rate2 in integer arithmetic, multiplying first;
				// for example, 100 plus 200 times 1 over 2 gives 200. Results are staged first, so
				// if any channel would pass 255, nothing is written and false is returned.
				margedPix[i]=pixdata[pos+i]+data[i]*rate1/rate2;
				if(margedPix[i]>255){
					return false;
				}
			}
			
			for(int i=0; i<this.depth ; i++){
				pixdata[pos+i]=(byte)margedPix[i];
			}
			
			return true;
		}		
		public bool GetHoseiPix32(double x,double y,byte[] p)
		{
			int		intx;
			int		inty;
			
			intx = (int)x;
			inty = (int)y;
			
			// Interpolation reads columns intx-1 to intx+2 and rows inty-1 to inty+2, and the test
			// uses depth as the far margin. Points that fail it, including points inside the image
			// near its edges, take the nearest-pixel fallback below.
			if(intx - 1 > 0 && intx + this.depth <= iWidth && 
			   inty - 1 > 0 && inty + this.depth <= iHeight)
			{
				double a;
				
				double fdx = (double)(x - intx);
				
				a = 1 + fdx;
				double ux = 4 - (8 - (5 - a) * a) * a;
				
				a = fdx;
				double ex = 1 - (2 - a) * a * a;
				
				a = 1 - fdx;
				double fx = 1 - (2 - a) * a * a;
				
				a = 2 - fdx;
				double vx = 4 - (8 - (5 - a) * a) * a;
				
				double fdy = (double)(y - inty);
				
				a = 1 + fdy;
				double uy = 4 - (8 - (5 - a) *a) * a;
				
				a = fdy;
				double ey = 1 - ( 2 - a ) * a * a;
				
				a = 1 - fdy;
				double fy = 1 - ( 2 - a ) * a * a;
				
				a = 2 - fdy;
				double vy = 4 - ( 8 - ( 5 - a ) * a) * a;
				
				// pos is column intx-1 of row inty, ps0 is the row above, and ps2 and ps3 are the
				// two rows below. Each channel pass moves all four by one byte.
				long pos = (intx * this.depth) + (inty * step) - this.depth;
				long ps0 = pos - step;
				long ps2 = pos + step;
				long ps3 = ps2 + step;
				
				for(int i=0; i < 3; i++)
				{
				    double dummy;
					dummy = (uy * pixdata[ps0 + 0] + ey * pixdata[pos + 0] + fy * pixdata[ps2 + 0] + vy * pixdata[ps3 + 0]) * ux +
					(uy * pixdata[ps0 + this.depth] + ey * pixdata[pos + this.depth] + fy * pixdata[ps2 + this.depth] + vy * pixdata[ps3 + this.depth]) * ex +
					(uy * pixdata[ps0 + this.depth * 2] + ey * pixdata[pos + this.depth * 2] + fy * pixdata[ps2 + this.depth * 2] + vy * pixdata[ps3 + this.depth * 2]) * fx +
					(uy * pixdata[ps0 + this.depth * 3] + ey * pixdata[pos + this.depth * 3] + fy * pixdata[ps2 + this.depth * 3] + vy * pixdata[ps3 + this.depth * 3]) * vx;
					p[i] = (byte)(Math.Min(Math.Max((int)dummy, 0), 255));
					ps0++;
					pos++;
					ps2++;
					ps3++;
				}
				// Only three channels are interpolated, and p must hold at least four bytes
				// because the fourth is set to zero.
				p[3] = 0;
				
				return true;
			}
			
			/*
			 *	境界オーバー時
			 */
			if (intx <= -1) {
				intx = 0;
			}
			else if (intx >= iWidth) {
				intx = (int)iWidth - 1;
			}
			
			if (inty <= -1) {
				inty = 0;
			}
			else if (inty >= iHeight) {
				inty = (int)iHeight - 1;
			}
			
			// After the clamping above, this can only hold when width or height is zero.
			if(intx < 0 || inty < 0 || intx >= iWidth || inty >= iHeight)
			{
				for(int j = 0; j < this.depth; j++){
					p[j] = 0;
				}
				return false;
			}
			
			long	pos2;
			
			pos2 = intx * this.depth + inty * step;
			
			for(int i=0; i<this.depth; i++){
				p[i]=pixdata[pos2+i];
			}

			return true;
		}
    }
}
