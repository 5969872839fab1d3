/*
 * Wraps the audio calls of AudioDllManeger32 behind one static class and forwards them only when
 * the process has 4-byte pointers. Otherwise each call returns a fixed fallback: -1 from the
 * int-returning Start methods, false from the bool methods, and nothing from the void setters. The
 * setters pass on the address, the user and proxy credentials, the SSL flag and a priority worked
 * out from the user name. The Start and Stop pairs run audio receive, audio send and volume or
 * mute monitoring, and report back through the callback delegates declared here.
 */
using System;
using System.Runtime.InteropServices;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    public class AudioDllManeger
    {
        /// <summary>
        /// SetPriority compares the user name against this value to decide whether to ask for the
        /// high audio priority.
        /// </summary>
        private const string ADMINISTRATOR_USER_NAME = "root";

        /// <summary>
        /// True only in a 32-bit process. Every method below checks it first, so AudioDllManeger32
        /// is never reached in a 64-bit process.
        /// </summary>
        public static bool IsAvailableAudioDLL
        {
            get
            {
                return (IntPtr.Size == 4); // ポインタサイズが4(Win32アーキテクチャ)の場合、true
            }
        }

        /// <summary>
        /// Codes are numbered in declaration order, with OK as 0 and ConnectEnd as 9, so reordering
        /// the members changes their values.
        /// </summary>
        public enum WVAudioError
        {
            OK = 0,
            Connect,
            Device,
            Authentication,
            ProxyAuthentication,
            ErrorServerConnection,
            ErrorServerReception,
            ErrorServerTransmission,
            ConnectCloseOk,
            ConnectEnd,
        }

        /// <summary>
        /// These delegates are marshaled as function pointers in the Start methods, so the caller
        /// must keep each passed delegate referenced for as long as it may be called back, because
        /// marshaling does not keep it alive.
        /// </summary>
        public delegate void OnRecvAudio(int error);
        public delegate void OnAudioVolume(int volume);
        public delegate void OnAudioMute(int mute);
        public delegate void OnSendAudio(int error);

        public static void SetAddress(string Host, int port)
        {
            if (!IsAvailableAudioDLL)
            {
                return;
            }
            AudioDllManeger32.SetAddress(Host, port);
        }

        public static void SetAuth(string userName, string password)
        {
            if (!IsAvailableAudioDLL)
            {
                return;
            }
            AudioDllManeger32.SetAuth(userName, password);
        }

        public static void SetProxyServerAuth(string userName, string password)
        {
            if (!IsAvailableAudioDLL)
            {
                return;
            }
            AudioDllManeger32.SetProxyServerAuth(userName, password);
        }

        public static void IsSSL(bool isSSL)
        {
            if (!IsAvailableAudioDLL)
            {
                return;
            }
            AudioDllManeger32.IsSSL(isSSL);
        }

        public static void SetPriority(string userName)
        {
            if (!IsAvailableAudioDLL)
            {
                return;
            }

            // Priority defaults to 0, and only an exact, case-sensitive match with "root" raises
            // it to 100, so "root" gives 100 while "Root" or "admin" gives 0; a null userName
            // throws here once the pointer check has passed.
            int priority = 0;

            if (userName.CompareTo(ADMINISTRATOR_USER_NAME) == 0)
            {
                // Administrator 権限で Audio 機能を使用する場合には、優先度を高く指定する。
                priority = 100;
            }

            AudioDllManeger32.SetPriority(priority);
        }

        /// <summary>
        /// Returns -1 without the 32-bit wrapper; otherwise it passes on the wrapper's int result
        /// unchanged.
        /// </summary>
        public static int StartRecvAudio([MarshalAs(UnmanagedType.FunctionPtr)] OnRecvAudio callbackRecvAudio)
        {
            if (!IsAvailableAudioDLL)
            {
                return -1;
            }
            return AudioDllManeger32.StartRecvAudio(callbackRecvAudio);
        }

        public static bool StopRecvAudio()
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.StopRecvAudio();
        }

        /// <summary>
        /// Volume and mute monitoring for received audio use separate Start and Stop pairs, each
        /// with its own callback, independent of StartRecvAudio.
        /// </summary>
        public static bool StartGetRecvAudioVolume([MarshalAs(UnmanagedType.FunctionPtr)] OnAudioVolume callbackAudioVolume)
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.StartGetRecvAudioVolume(callbackAudioVolume);
        }

        public static bool StopGetRecvAudioVolume()
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.StopGetRecvAudioVolume();
        }

        public static bool SetRecvAudioVolume(int volume)
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.SetRecvAudioVolume(volume);
        }

        public static bool StartGetRecvAudioMute([MarshalAs(UnmanagedType.FunctionPtr)] OnAudioMute callbackAudioMute)
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.StartGetRecvAudioMute(callbackAudioMute);
        }

        public static bool StopGetRecvAudioMute()
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.StopGetRecvAudioMute();
        }

        public static bool SetRecvAudioMute(int mute)
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.SetRecvAudioMute(mute);
        }

        /// <summary>
        /// Send side mirrors the receive side: -1 when unavailable, otherwise the wrapper's result.
        /// </summary>
        public static int StartSendAudio([MarshalAs(UnmanagedType.FunctionPtr)] OnSendAudio callbackSendAudio)
        {
            if (!IsAvailableAudioDLL)
            {
                return -1;
            }
            return AudioDllManeger32.StartSendAudio(callbackSendAudio);
        }

        public static bool StopSendAudio()
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.StopSendAudio();
        }

        public static bool StartGetSendAudioVolume([MarshalAs(UnmanagedType.FunctionPtr)] OnAudioVolume callbackAudioVolume)
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.StartGetSendAudioVolume(callbackAudioVolume);
        }

        public static bool StopGetSendAudioVolume()
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.StopGetSendAudioVolume();
        }

        /// <summary>
        /// Volume is passed through unchecked, with no range clamping in this class.
        /// </summary>
        public static bool SetSendAudioVolume(int volume)
        {
            if (!IsAvailableAudioDLL)
            {
                return false;
            }
            return AudioDllManeger32.SetSendAudioVolume(volume);
        }
    }
}
