using System.Threading.Tasks;
using Selnevel.Common.Tools;
using Xunit;
using Names = Selnevel.Common.Tools.ExclusiveStartControl.AdminToolsNames;

namespace Selnevel.Tests.Common
{
    public class ExclusiveStartControlTests
    {
        // A lock belongs to the thread that took it, so the second holder asks from another thread.
        static T FromAnotherHolder<T>(System.Func<T> ask) => Task.Factory.StartNew(ask, TaskCreationOptions.LongRunning).Result;

        [Fact]
        public void RecordLockTakenByTheUtilityIsSeenByTheFrameAndTheViewer()
        {
            var utility = new ExclusiveStartControl();
            Assert.True(utility.Start(Names.RecUtility));

            Assert.False(FromAnotherHolder(() => new ExclusiveStartControl().CheckConflict(Names.Record)));
            Assert.False(FromAnotherHolder(() => new ExclusiveStartControl().CheckConflict(Names.AdminViewerOpenRecord)));
            Assert.True(FromAnotherHolder(() => new ExclusiveStartControl().CheckConflict(Names.AdminTool)));

            utility.End();
            Assert.True(FromAnotherHolder(() =>
            {
                var second = new ExclusiveStartControl();
                bool taken = second.Start(Names.Record);
                second.End();
                return taken;
            }));
        }
    }
}
