using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Intelligent.NetWork.AdminSet;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Intelligent
{
    /// <summary>
    /// Read settings (VBAdminController.StartUp): the admin session opens and gets every item
    /// IntelligentAdminTranslater asks for; IntelligentAdmin turns the reply into items and values.
    /// </summary>
    public class SettingsReadTests : IDisposable
    {
        readonly StandInCamera camera = new StandInCamera();
        readonly BlockingCollection<AdminSetManager.Code> codes = new BlockingCollection<AdminSetManager.Code>();

        public void Dispose()
        {
            camera.Dispose();
        }

        IntelligentAdmin Admin()
        {
            var admin = new IntelligentAdmin(new ConnectionData { HostName = camera.HostName, UserName = camera.UserName, Password = camera.Password });
            admin.OpenCompleted = code => codes.Add(code);
            admin.OpenExcept = admin.Except = code => codes.Add(code);
            return admin;
        }

        AdminSetManager.Code Next()
        {
            AdminSetManager.Code code;
            Assert.True(codes.TryTake(out code, 10000));
            return code;
        }

        [Fact]
        public void CameraSettingsAreReadByTheItemsOfTheTranslater()
        {
            camera.SetAdminItem("ra00", "VB-H45");
            camera.SetAdminItem("va00", "1");
            camera.SetAdminItem("ea01-2", "Gate & door");
            camera.SetAdminItem("vi01-0", "entrance=1");
            camera.SetAdminItem("vi09-0", "5");
            IntelligentAdminTranslater.Initialize(ConnectionData.CameraType.PTZ);
            IntelligentAdmin.LangName = "en";
            IntelligentAdmin admin = Admin();
            var read = new Dictionary<string, string>();
            admin.GetCompleted = (code, items, values) =>
            {
                for (int i = 0; i < items.Length; i++)
                {
                    read[items[i]] = values[i];
                }
                codes.Add(code);
            };

            Assert.True(admin.Open());
            Assert.Equal(AdminSetManager.Code.Success, Next());
            Assert.True(admin.Get(IntelligentAdminTranslater.GenerateGetAllSettingsParameter()));
            Assert.Equal(AdminSetManager.Code.Success, Next());
            Assert.Equal(new[] { "VB-H45", "1", "Gate & door", "entrance=1", "5" },
                new[] { read["ra00"], read["va00"], read["ea01-2"], read["vi01-0"], read["vi09-0"] });

            // A second tool finds the settings held (Return=1): VBAdminController's Busy case then asks
            // whether to take them over.
            Assert.True(Admin().Open());
            Assert.Equal(AdminSetManager.Code.Busy, Next());
        }
    }
}
