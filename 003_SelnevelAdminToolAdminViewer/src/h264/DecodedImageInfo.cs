/*
 * Carries one decoded frame: a native buffer pointer, its size, its dimensions and its decode
 * time.
 */
using System;
using System.Runtime.CompilerServices;

namespace Selnevel.AdminTool.AdminViewer.h264
{
	public struct DecodedImageInfo
	{
		public IntPtr imageBuffer;

		public int imageSize;

		public int width;

		public int height;

		public int decodeTime;
	}
}
