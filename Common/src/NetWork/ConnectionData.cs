using System;
using Microsoft.Win32;
using Selnevel.Common.Tools;

namespace Selnevel.Common.NetWork
{
    /// <summary>
    /// The connection to the camera: "host[:port]", HTTP or HTTPS, user, password, proxy user and
    /// password, and the camera type. The frame and the viewer write it to the registry with
    /// <see cref="SetConnectionData"/>; every tool reads the last one back with <c>new ConnectionData()</c>.
    /// </summary>
    public class ConnectionData
    {
        /// <summary>Sub-key of the tools' registry key that holds the connection.</summary>
        private const string REGISTRY_SUB_KEY = "ConnectionData";

        /// <summary>HTTP or HTTPS; the spellings the callers use share one value.</summary>
        public enum ConnectionType
        {
            Http = 0,
            HTTP = Http,
            Normal = Http,
            Https = 1,
            HTTPS = Https,
            Secure = Https,
        }

        /// <summary>Camera kind as bits: pan/tilt, controllable zoom and focus, and model bits.</summary>
        [Flags]
        public enum CameraType
        {
            FIX = 0,
            PT = 1,
            PanTilt = PT,
            Pan = PT,
            PAN_BIT = PT,
            Contorol = 2,
            PTZ = PT | Contorol,
            AdjustSpecial = 4,
            VBP751 = 8,
            VB770 = 16,
            Mulan = 32,
            Filter = 64,
        }

        /// <summary>Abilities of the camera, the same bits as <see cref="CameraType"/>.</summary>
        [Flags]
        public enum CameraStatus
        {
            PTEnable = CameraType.PT,
            FocusEnable = CameraType.Contorol,
        }

        /// <summary>Where the model objects are sent.</summary>
        public enum Destination
        {
            Camera,
        }

        /// <summary>"host[:port]"; an IPv6 host is bracketed ("[::1]:80").</summary>
        public string HostName { get; set; }

        public ConnectionType ConnectType { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string ProxyUserName { get; set; }

        public string ProxyPassword { get; set; }

        public CameraType CamType { get; set; }

        /// <summary>
        /// The host for the window title: as it is, with an unbracketed IPv6 address put in
        /// brackets ("fe80::1" gives "[fe80::1]").
        /// </summary>
        public string HostNameForWindowTitle
        {
            get
            {
                string host = HostName ?? string.Empty;
                bool isIPv6 = !host.StartsWith("[") && host.IndexOf(':') != host.LastIndexOf(':');
                return isIPv6 ? "[" + host + "]" : host;
            }
        }

        /// <summary>Loads the last connection written to the registry (empty when there is none).</summary>
        public ConnectionData()
        {
            HostName = ReadString("HostName");
            UserName = ReadString("UserName");
            Password = ReadString("Password");
            ProxyUserName = ReadString("ProxyUserName");
            ProxyPassword = ReadString("ProxyPassword");
            ConnectType = (ConnectionType)ReadInt("ConnectType");
            CamType = (CameraType)ReadInt("CamType");
        }

        /// <summary>Copies another connection.</summary>
        public ConnectionData(ConnectionData other)
        {
            HostName = other.HostName;
            ConnectType = other.ConnectType;
            UserName = other.UserName;
            Password = other.Password;
            ProxyUserName = other.ProxyUserName;
            ProxyPassword = other.ProxyPassword;
            CamType = other.CamType;
        }

        /// <summary>Writes this connection to the registry for the other tools.</summary>
        public void SetConnectionData()
        {
            Write("HostName", HostName ?? string.Empty, RegistryValueKind.String);
            Write("ConnectType", (int)ConnectType, RegistryValueKind.DWord);
            Write("UserName", UserName ?? string.Empty, RegistryValueKind.String);
            Write("Password", Password ?? string.Empty, RegistryValueKind.String);
            Write("ProxyUserName", ProxyUserName ?? string.Empty, RegistryValueKind.String);
            Write("ProxyPassword", ProxyPassword ?? string.Empty, RegistryValueKind.String);
            Write("CamType", (int)CamType, RegistryValueKind.DWord);
        }

        /// <summary>Removes the connection from the registry.</summary>
        public void ClearConnectionData()
        {
            RegistryControlForVBAdminTools.DeleteSubKey(REGISTRY_SUB_KEY);
        }

        /// <summary>True when the registry holds a connection (a host name).</summary>
        public bool IsConnectionData()
        {
            return !string.IsNullOrEmpty(ReadString("HostName"));
        }

        private static string ReadString(string name)
        {
            return RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_SUB_KEY + @"\" + name) as string ?? string.Empty;
        }

        private static int ReadInt(string name)
        {
            object value = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_SUB_KEY + @"\" + name);
            return value is int ? (int)value : 0;
        }

        private static void Write(string name, object value, RegistryValueKind kind)
        {
            RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_SUB_KEY + @"\" + name, value, kind);
        }
    }
}
