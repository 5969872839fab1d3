using System;
using System.Collections.Concurrent;
using Selnevel.AdminTool.Preset.Tools;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.Tools;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Preset
{
    // A preset and the home position of a PTZ camera written to the stand-in camera's admin items
    // and read back, as the preset tool saves (Set, Save) and loads (Get) them.
    public class PresetTests : IDisposable
    {
        // The tool's item lists (mainpage.xaml.cs PRESET_INFO_PTZ_PARAM, HOME_POSITION_PTZ_PARAM).
        const string PresetItems = "ea00-{0},ea01-{0},ea02-{0},ea03-{0},ea04-{0},ea05-{0},ea06-{0},ea16-{0},ea12-{0},ea13-{0},ea14-{0},ea15-{0},ea07-{0},ea09-{0},ea10-{0},ea17-{0},ea18-{0}";
        const string HomeItems = "db11-{0},db12-{0},db13-{0},db64-{0},db60-{0},db61-{0},db62-{0},db63-{0},db14-{0},db27-{0},db28-{0},db68-{0},db67-{0}";

        readonly StandInCamera camera = new StandInCamera();

        public void Dispose() { camera.Dispose(); }

        static T Next<T>(BlockingCollection<T> replies)
        {
            T reply;
            Assert.True(replies.TryTake(out reply, TimeSpan.FromSeconds(20)), "no reply from the camera");
            return reply;
        }

        static string Describe(PTZInfo info)
        {
            return string.Join(" ", info.IsApply, info.PresetName, info.PresetNameML, info.Pan, info.Tilt, info.Zoom,
                (int)info.ShadeCorrection, (int)info.WhiteBalance, info.WhiteBalanceRGain, info.WhiteBalanceBGain,
                info.Brightness, (int)info.Focus, info.FocusValue, (int)info.Defog);
        }

        [Fact]
        public void PresetAndHomeAreReadBackAsTheValuesThatWereSet()
        {
            var admin = new AdminSetManager(new ConnectionData { HostName = camera.HostName, UserName = "root", Password = "camera" });
            var replies = new BlockingCollection<string[][]>();
            admin.OpenCompleted = code => replies.Add(null);
            admin.SetCompleted = (code, items, values) => replies.Add(new[] { items, values });
            admin.GetCompleted = (code, items, values) => replies.Add(new[] { items, values });
            admin.Open();
            Next(replies);

            // As SavePresetSetting builds them: apply, names, "0", pan/tilt/zoom in degrees, shade
            // mode and level, white balance, R and B gains, brightness, focus mode and value, defog
            // "0","1" (auto).
            admin.Set(string.Format(PresetItems, 3).Split(','), new[] { "1", "Gate", "Gate ML", "0", "12.34", "-5.5", "60",
                "1", "3", "10", "12", "34", "5", "2", "150", "0", "1" });
            string[][] set = Next(replies);
            // A home position has no apply flag on the camera; its defog "2","1" is the external trigger.
            admin.Set(string.Format(HomeItems, 0).Split(','), new[] { "0", "-45", "60", "0", "1", "1", "0", "0", "0", "", "", "2", "1" });
            Next(replies);
            admin.Save();

            // What AdminSetCompleted keeps from the set values is what a later load reads back; the
            // load chain matches a reply by its items in the order they were asked for.
            admin.Get(string.Format(PresetItems, 3).Split(','));
            string[][] got = Next(replies);
            Assert.Equal(string.Format(PresetItems, 3), string.Join(",", got[0]));
            Assert.Equal(Describe(PresetPTZInfo.Parse(set[1])), Describe(PresetPTZInfo.Parse(got[1])));
            Assert.Equal("True Gate Gate ML 1234 -550 6000 3 10 12 34 5 2 150 8", Describe(PresetPTZInfo.Parse(got[1])));

            admin.Get(string.Format(HomeItems, 0).Split(','));
            PresetHomeInfo home = PresetHomeInfo.Parse(Next(replies)[1]);
            Assert.Equal("True   0 -4500 6000 8 1 0 0 0 0 0 9", Describe(home));
        }

        [Fact]
        public void A4By3CameraIsCheckedWithThe4By3ViewAtSave()
        {
            // mainpage sets Std43 for a camera offering jpg:1280x960; PTZSettingControl's view-restriction
            // check compares the series with Series4 to take the 4:3 half-height.
            Assert.Equal(ImageSizeForVBAdminTools.VideoSeriesType.Series4, ImageSizeForVBAdminTools.VideoSeriesType.Std43);
        }
    }
}
