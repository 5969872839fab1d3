using System;
using System.Collections.Concurrent;
using Selnevel.Common.NetWork;
using Selnevel.Intelligent;
using Selnevel.Intelligent.Control;
using Selnevel.Intelligent.NetWork.WVHttp;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Intelligent
{
    /// <summary>
    /// Trial detection (MainPage.StartPreview/StopPreview): the selected rule goes to the camera's
    /// pseudo.cgi through the page's WV-HTTP controller, in the session it opened.
    /// </summary>
    public class TrialDetectionTests : IDisposable
    {
        readonly StandInCamera camera = new StandInCamera();

        public void Dispose()
        {
            camera.Dispose();
        }

        [Fact]
        public void RuleIsTriedInTheSessionAndEnded()
        {
            var connection = new ConnectionData { HostName = camera.HostName, UserName = camera.UserName, Password = camera.Password };
            var controller = new WVHttpController(new IntelligentWVHttp(connection));
            // The controller reports through events, so the test waits on these queues with a
            // timeout instead of polling.
            var opened = new BlockingCollection<bool>();
            var results = new BlockingCollection<bool>();
            controller.OpenCgiCompletedEventHandler += (sender, e) => opened.Add(true);
            controller.PseudoControlCompletedEventHandler += (sender, e) => results.Add(e.IsSucceed);
            // An exception counts as a failed result, so the wait ends at once instead of running
            // out the timeout.
            controller.PseudoExceptionEventHandler += (sender, e) => results.Add(false);
            controller.Start();
            try
            {
                controller.StartUp();
                // The rule is stored under the session StartUp opens, so PseudoControl must wait
                // until the session is open.
                Assert.True(opened.TryTake(out _, 10000));

                // What IntelligentPseudoTranslater makes of a passing-detection rule with a line.
                controller.PseudoControl(new PseudoParameter
                {
                    Detection = IntelligentSettingToolValue.RuleType.PassingDetection,
                    PolyXy = new byte[] { 10, 5, 30, 17 },
                    DirectionOfPassing = 1,
                    PositionOfPassingCriteria = 2,
                    TrackSize = 500,
                });
                bool isSucceed;
                Assert.True(results.TryTake(out isSucceed, 10000) && isSucceed);
                var rule = camera.GetPseudoRule(controller.intelligentWVHttp.SessionID);
                // PolyXy is read in x,y pairs: {10,5,30,17} becomes "10:5,30:17". The last three
                // values echo direction, criteria and track size.
                Assert.Equal(new[] { "5", "10:5,30:17", "1", "2", "500" }, new[] { rule["vi09"], rule["vi32"], rule["vi43"], rule["vi44"], rule["vi45"] });

                controller.PseudoControl(new PseudoParameter { PseMode = PseudoParameter.PseudoMode.end });
                Assert.True(results.TryTake(out isSucceed, 10000) && isSucceed);
                // Ending the trial removes the rule stored for that session.
                Assert.Null(camera.GetPseudoRule(controller.intelligentWVHttp.SessionID));
            }
            finally
            {
                // The controller is stopped even when an assertion fails.
                controller.Stop();
            }
        }
    }
}
