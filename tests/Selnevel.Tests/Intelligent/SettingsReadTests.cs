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
        /// <summary>
        /// Callbacks run on other threads; the queue hands their codes to the test in the order
        /// they arrive.
        /// </summary>
        readonly BlockingCollection<AdminSetManager.Code> codes = new BlockingCollection<AdminSetManager.Code>();

        public void Dispose()
        {
            camera.Dispose();
        }

        IntelligentAdmin Admin()
        {
            var admin = new IntelligentAdmin(new ConnectionData { HostName = camera.HostName, UserName = camera.UserName, Password = camera.Password });
            admin.OpenCompleted = code => codes.Add(code);
            // Failures go into the same queue, so a failed open or request gives Next a code to
            // compare instead of running out the timeout.
            admin.OpenExcept = admin.Except = code => codes.Add(code);
            return admin;
        }

        AdminSetManager.Code Next()
        {
            AdminSetManager.Code code;
            // 10000 ms: the test fails if no callback arrives within ten seconds.
            Assert.True(codes.TryTake(out code, 10000));
            return code;
        }

        [Fact]
        public void CameraSettingsAreReadByTheItemsOfTheTranslater()
        {
            camera.SetAdminItem("ra00", "VB-S30D");
            camera.SetAdminItem("va00", "1");
            camera.SetAdminItem("ic00", "mail=smtp&port 25");
            camera.SetAdminItem("ja03", "2");
            // The translater is set up for a PTZ camera before its item list is requested.
            IntelligentAdminTranslater.Initialize(ConnectionData.CameraType.PTZ);
            IntelligentAdmin.LangName = "en";
            IntelligentAdmin admin = Admin();
            var read = new Dictionary<string, string>();
            admin.GetCompleted = (code, items, values) =>
            {
                for (int i = 0; i < items.Length; i++)
                {
                    // Items and values are paired by index.
                    read[items[i]] = values[i];
                }
                codes.Add(code);
            };

            Assert.True(admin.Open());
            Assert.Equal(AdminSetManager.Code.Success, Next());
            Assert.True(admin.Get(IntelligentAdminTranslater.GenerateGetAllSettingsParameter()));
            Assert.Equal(AdminSetManager.Code.Success, Next());
            Assert.Equal(new[] { "VB-S30D", "1", "mail=smtp&port 25", "2" }, new[] { read["ra00"], read["va00"], read["ic00"], read["ja03"] });

            // A second tool finds the settings held (Return=1): VBAdminController's Busy case then asks
            // whether to take them over.
            Assert.True(Admin().Open());
            // The first admin still holds its session, so this open gets Busy instead of Success.
            Assert.Equal(AdminSetManager.Code.Busy, Next());
        }

        class Reader : IntelligentAdmin
        {
            /// <summary>
            /// An empty connection is enough because Read never opens a session.
            /// </summary>
            public Reader() : base(new ConnectionData()) { }

            public bool Read(string output, ref int offset)
            {
                string field, value;
                return GetStringValue(output, out field, out value, ref offset);
            }
        }

        [Fact]
        public void AReplyCutAfterAnItemNameEndsTheRead()
        {
            // Reading on from the same place would add the same empty item twice, and Add throws.
            int offset = "Return=0\n".Length;
            Assert.False(new Reader().Read("Return=0\nValra00", ref offset));
        }
    }
}
