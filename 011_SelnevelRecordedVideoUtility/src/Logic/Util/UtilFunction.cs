using System;
using System.Runtime.InteropServices;
using Selnevel.Common.Tools;

namespace Selnevel.RecordedVideoUtility.Logic.Util
{
	/// <summary>
	/// Helpers around the H.264 decoder DLL (H264DecodeController.dll, outside code that
	/// Common's H264DecDownloader fetches for the tools) and its per-user register list
	/// </summary>
	static class UtilFunction
	{
		[DllImport("H264DecodeController.dll", EntryPoint = "FreeDecLib")]
		private static extern void NativeFreeDecLib();

		/// <summary>
		/// Releases the decoder library; nothing to release when the DLL is not there
		/// </summary>
		public static void FreeDecLib()
		{
			try
			{
				NativeFreeDecLib();
			}
			catch (DllNotFoundException)
			{
			}
		}

		/// <summary>
		/// Whether a user is still registered as using the decoder
		/// </summary>
		public static bool IsRegisterLstExists()
		{
			return new H264DecDownloader().IsRegisterListExists();
		}

		/// <summary>
		/// Deletes the downloaded decoder DLL
		/// </summary>
		public static void DeleteDecLibDll()
		{
			new H264DecDownloader().DeleteH264Decoder();
		}
	}
}
