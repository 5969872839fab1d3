using System;
using System.Collections.Concurrent;
using Microsoft.Win32;
using Selnevel.AdminTool.AdminCommon;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Frame
{
    // The admin-tools frame's jobs that run without WPF (002 MainPage, 001).
    public class FrameTests
    {
        static T Next<T>(BlockingCollection<T> results)
        {
            T result;
            Assert.True(results.TryTake(out result, TimeSpan.FromSeconds(20)), "no reply from the camera");
            return result;
        }

        [Fact]
        public void LoginReadsTheModelThenTheItemsThatGiveTheCameraType()
        {
            using (var camera = new StandInCamera())
            {
                camera.SetAdminItem("ra00", "VB-S30D");
                camera.SetInfo("c.1.zoom.d", "6000");
                camera.SetInfo("c.1.focus.list", "auto,manual");
                var connection = new ConnectionData { HostName = camera.HostName, UserName = "root", Password = "camera" };

                // MainPage.Connect and AdminGetCompleted: the model item, then one information reply.
                var models = new BlockingCollection<string>();
                var admin = new AdminSetManager(connection, true);
                admin.GetCompleted += (code, items, values) => models.Add(code == AdminSetManager.Code.Complete ? values[0] : "failed");
                admin.Get("ra00".Split(','));
                Assert.Equal("VB-S30D", Next(models));

                var replies = new BlockingCollection<CameraInformation>();
                var wvhttp = new WVHttpManager(connection, true);
                wvhttp.GetCameraInformationCompleted += info => replies.Add(info);
                wvhttp.StartGetCameraInformation(null, CameraInformation.CameraInformationType.UserSetting, -1);
                CameraInformation.CameraOperator[] operators;
                object[] values = Next(replies).GetLastCameraInformationArray(
                    new[] { "c.1.pan.limit.max", "c.1.tilt.limit.max", "c.1.zoom.d", "c.1.zoom.limit.max", "c.1.focus.list" },
                    new[] { typeof(int), typeof(int), typeof(int), typeof(int), typeof(string) }, out operators);
                // Pan and tilt limits make it PT or PTZ; digital zoom equal to the zoom limit makes it PT.
                Assert.Equal(new object[] { 17000, 1000, 6000, 6000, "auto,manual" }, values);
            }
        }

        [Fact]
        public void BrowserPopupSettingSelectsToolWindowOrTab()
        {
            const string key = @"SOFTWARE\Microsoft\Internet Explorer\TabbedBrowsing";
            using (RegistryKey tabs = Registry.CurrentUser.CreateSubKey(key))
            {
                tabs.SetValue("PopupsUseNewWindow", 1, RegistryValueKind.DWord);
                Assert.Equal(BrowserSettingStatus.WindowPopupType.Tool, BrowserSettingStatus.GetPopupsUseNewWindow());
                tabs.SetValue("PopupsUseNewWindow", 2, RegistryValueKind.DWord);
                Assert.Equal(BrowserSettingStatus.WindowPopupType.NewTab, BrowserSettingStatus.GetPopupsUseNewWindow());
                tabs.DeleteValue("PopupsUseNewWindow");
                Assert.Equal(BrowserSettingStatus.WindowPopupType.Auto, BrowserSettingStatus.GetPopupsUseNewWindow());
            }
        }
    }
}
