/*
 * Declares the native entry points of AudioManager.dll for a two-way audio session. Setters hand
 * the library a server address, credentials, proxy credentials, an SSL flag and a priority. Five
 * Start/Stop pairs begin and end receiving audio, sending audio, and watching receive volume,
 * receive mute and send volume, each through a callback whose delegate type is declared on
 * AudioDllManeger.
 */
using System.Runtime.InteropServices;

namespace Selnevel.AdminTool.AdminViewer.Control
{
	public class AudioDllManeger32
	{
		/// <summary>
		/// No CharSet is given, so string arguments here are marshaled as ANSI strings.
		/// </summary>
		[DllImport("AudioManager.dll")]
		public static extern void SetAddress(string Host, int port);

		[DllImport("AudioManager.dll")]
		public static extern void SetAuth(string userName, string password);


		[DllImport("AudioManager.dll")]
		public static extern void SetProxyServerAuth(string userName, string password);

		
		/// <summary>
		/// This is a setter that returns nothing; the bool goes out as a four-byte Win32 BOOL by
		/// default.
		/// </summary>
		[DllImport("AudioManager.dll")]
		public static extern void IsSSL(bool isSSL);

		[DllImport("AudioManager.dll")]
		public static extern void SetPriority(int priority);


		/// <summary>
		/// The delegate is passed as a native function pointer, so the caller must keep the
		/// delegate object referenced while the library may still call it, or the garbage collector
		/// can reclaim it.
		/// </summary>
		[DllImport("AudioManager.dll")]
		public static extern int StartRecvAudio(
			[MarshalAs(UnmanagedType.FunctionPtr)] AudioDllManeger.OnRecvAudio callbackRecvAudio);

		[DllImport("AudioManager.dll")]
		public static extern bool StopRecvAudio();

		[DllImport("AudioManager.dll")]
		public static extern bool StartGetRecvAudioVolume(
			[MarshalAs(UnmanagedType.FunctionPtr)] AudioDllManeger.OnAudioVolume callbackAudioVolume);

		[DllImport("AudioManager.dll")]
		public static extern bool StopGetRecvAudioVolume();

		[DllImport("AudioManager.dll")]
		public static extern bool SetRecvAudioVolume(int volume);


		[DllImport("AudioManager.dll")]
		public static extern bool StartGetRecvAudioMute(
			[MarshalAs(UnmanagedType.FunctionPtr)] AudioDllManeger.OnAudioMute callbackAudioMute);

		[DllImport("AudioManager.dll")]
		public static extern bool StopGetRecvAudioMute();

		[DllImport("AudioManager.dll")]
		public static extern bool SetRecvAudioMute(int mute);


		[DllImport("AudioManager.dll")]
		public static extern int StartSendAudio(
			[MarshalAs(UnmanagedType.FunctionPtr)] AudioDllManeger.OnSendAudio callbackSendAudio);

		[DllImport("AudioManager.dll")]
		public static extern bool StopSendAudio();

		[DllImport("AudioManager.dll")]
		public static extern bool StartGetSendAudioVolume(
			[MarshalAs(UnmanagedType.FunctionPtr)]AudioDllManeger.OnAudioVolume callbackAudioVolume);

		[DllImport("AudioManager.dll")]
		public static extern bool StopGetSendAudioVolume();

		[DllImport("AudioManager.dll")]
		public static extern bool SetSendAudioVolume(int volume);
	}
}
