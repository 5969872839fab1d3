using Microsoft.Win32;
using Selnevel.Common.NetWork;
using Selnevel.Common.Tools;
using Xunit;

namespace Selnevel.Tests.Common
{
    public class RegistryHelpersTests
    {
        [Fact]
        public void ConnectionWrittenByTheFrameIsReadBackByATool()
        {
            new ConnectionData
            {
                HostName = "[fe80::1]:8080",
                ConnectType = ConnectionData.ConnectionType.Https,
                UserName = "root",
                Password = "secret",
                ProxyUserName = "proxy",
                ProxyPassword = "proxypass",
                CamType = ConnectionData.CameraType.PTZ,
            }.SetConnectionData();

            var read = new ConnectionData();
            Assert.True(read.IsConnectionData());
            Assert.Equal("[fe80::1]:8080", read.HostName);
            Assert.Equal(ConnectionData.ConnectionType.HTTPS, read.ConnectType);
            Assert.Equal("root", read.UserName);
            Assert.Equal("secret", read.Password);
            Assert.Equal("proxy", read.ProxyUserName);
            Assert.Equal("proxypass", read.ProxyPassword);
            Assert.Equal(ConnectionData.CameraType.Contorol, read.CamType & ConnectionData.CameraType.Contorol);
            Assert.Equal("[fe80::1]:8080", read.HostNameForWindowTitle);
            Assert.Equal("[fe80::1]", new ConnectionData(read) { HostName = "fe80::1" }.HostNameForWindowTitle);

            read.ClearConnectionData();
            var cleared = new ConnectionData();
            Assert.False(cleared.IsConnectionData());
            Assert.Equal(string.Empty, cleared.HostName);
        }

        [Fact]
        public void LaunchAndLanguageModesComeFromTheRegistry()
        {
            RegistryControlForVBAdminTools.DeleteRegistryValue("LaunchMode");
            Assert.Equal(LaunchModeOnRegistry.LaunchMode.Normal, LaunchModeOnRegistry.GetLaunchMode());
            RegistryControlForVBAdminTools.WriteRegistryValue("LaunchMode", 2, RegistryValueKind.DWord);
            Assert.Equal(LaunchModeOnRegistry.LaunchMode.MESSAGE_DEBUG, LaunchModeOnRegistry.GetLaunchMode());
            RegistryControlForVBAdminTools.DeleteRegistryValue("LaunchMode");

            LanguageModeOnRegistry.SetLanguageData("fr");
            Assert.Equal("fr", LanguageModeOnRegistry.GetLanguageData());
            LanguageModeOnRegistry.ClearLanguageData();
            Assert.Equal(string.Empty, LanguageModeOnRegistry.GetLanguageData());
        }
    }
}
