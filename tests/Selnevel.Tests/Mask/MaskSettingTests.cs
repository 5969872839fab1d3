using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using Selnevel.AdminTool.Mask;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.Tools;
using Selnevel.Stubs.Camera;
using Xunit;

namespace Selnevel.Tests.Mask
{
    // The privacy mask settings: read from the camera's admin items and converted between degrees and
    // pixels of the 640x480 video, and written back as the values that are saved.
    public class MaskSettingTests : IDisposable
    {
        const string MASK_DATA_PARAM = "ma10,ma12,ma13,ma14,ma15,ma17,ma18,ma19";

        readonly StandInCamera camera = new StandInCamera();

        public void Dispose() { camera.Dispose(); }

        ConnectionData Connection()
        {
            return new ConnectionData { HostName = camera.HostName, UserName = "root", Password = "camera" };
        }

        static T Next<T>(BlockingCollection<T> results)
        {
            T result;
            Assert.True(results.TryTake(out result, TimeSpan.FromSeconds(20)), "no reply from the camera");
            return result;
        }

        [Fact]
        public void MaskReadFromTheCameraIsConvertedToPixelsAndBack()
        {
            // One mask of 10 x 10 degrees whose lower left corner is 5 degrees left of and below the
            // centre of a 60 degree view.
            string[] stored = { "1", "-5.00", "-5.00", "10.00", "10.00", "0.00", "0.00", "60.00" };
            string[] items = MASK_DATA_PARAM.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                camera.SetAdminItem(items[i], stored[i]);
            }
            var replies = new BlockingCollection<string[]>();
            var admin = new AdminSetManager(Connection());
            admin.GetCompleted = (code, names, values) => replies.Add(values);
            admin.Get(items);

            // As SelectMaskPanoramaControl reads them: hundredths of a degree, one entry per mask.
            int[] mask = Next(replies).Skip(1).Select(v => (int)Math.Round(100 * DoubleForVBAdminTools.Parse(v.Split(',')[0]))).ToArray();
            var converter = new MaskParamConverter();
            converter.SetCamParam(mask[4], mask[5], mask[6]);
            converter.SetIS(0);
            converter.SetMaskParamDeg(mask[0], mask[1], mask[2], mask[3]);
            Assert.True(converter.ConvertDegToPixels());

            // A sixth of the view wide, centred on the video.
            Assert.Equal(106, converter.GetMaskWidth());
            Assert.Equal(106, converter.GetMaskHeight());
            Assert.InRange(converter.GetMaskX() + converter.GetMaskWidth() / 2, 318, 322);
            Assert.InRange(converter.GetMaskY() + converter.GetMaskHeight() / 2, 238, 242);

            // The panorama draws it around the camera's centre.
            var info = new MaskInfo { Left = converter.GetMaskX(), Top = converter.GetMaskY(), Width = converter.GetMaskWidth(), Height = converter.GetMaskHeight(), Pan = mask[4], Tilt = mask[5], Zoom = mask[6] };
            Rect degree = info.DegreeMaskRect;
            Assert.InRange(degree.Left, -510, -490);
            Assert.InRange(degree.Top, 490, 510);
            Assert.InRange(degree.Width, 990, 1010);

            // Back to degrees from the pixels.
            Assert.True(converter.SetMaskParamPixels(info.Left, info.Top, info.Width, info.Height));
            Assert.True(converter.ConvertPixelsToDeg());
            Assert.InRange(converter.GetMaskPan(), -510, -490);
            Assert.InRange(converter.GetMaskTilt(), -510, -490);
            Assert.InRange(converter.GetMaskWangle(), 990, 1010);

            // Image stabilisation on1 enlarges the picture by 1.2.
            converter.SetIS(1);
            converter.SetMaskParamDeg(mask[0], mask[1], mask[2], mask[3]);
            Assert.True(converter.ConvertDegToPixels());
            Assert.Equal(128, converter.GetMaskWidth());
        }

        [Fact]
        public void ChangedMaskIsWrittenBackAsTheSavedItemValues()
        {
            // Mask 1 as read from the camera, untouched: its degrees stand, and the pan/tilt/zoom the
            // camera did not have stay empty. Mask 3 moved by the user: its degrees come from its pixels.
            var kept = new MaskInfo { Left = 10, Top = 20, Width = 30, Height = 40, Pan = 100, Tilt = -200, Zoom = 6000, DegLeft = 12.3, DegTop = -4.5, DegWidth = 6, DegHeight = 7.25, isUseSubstituteValue = true };
            var moved = new MaskInfo { IsApply = true, Left = 267, Top = 187, Width = 106, Height = 106, Pan = 0, Tilt = 0, Zoom = 6000 };
            string[] values = MaskSettingValues.GetValues(new[] { kept, null, moved, new MaskInfo() }, MaskInfo.ColorType.Red, 0, null);

            var codes = new BlockingCollection<string>();
            var admin = new AdminSetManager(Connection());
            admin.OpenCompleted = code => codes.Add("open " + (int)code);
            admin.SetCompleted = (code, items, set) => codes.Add("set " + (int)code);
            admin.SaveCompleted = code => codes.Add("save " + (int)code);
            admin.Open();
            Assert.Equal("open 0", Next(codes));
            admin.Set(MaskSettingValues.Items, values);
            Assert.Equal("set 0", Next(codes));
            admin.Save();
            Assert.Equal("save 0", Next(codes));

            Assert.Equal("5", camera.GetAdminItem("ma01"));
            Assert.Equal("0,1", camera.GetAdminItem("ma10"));
            Assert.Equal("6.00", camera.GetAdminItem("ma14").Split(',')[0]);
            Assert.Equal(",0.00", camera.GetAdminItem("ma17"));
            Assert.Equal(",60.00", camera.GetAdminItem("ma19"));
            string[] left = camera.GetAdminItem("ma12").Split(',');
            Assert.Equal("12.30", left[0]);
            Assert.InRange(DoubleForVBAdminTools.Parse(left[1]), -5.1, -4.9);
            Assert.InRange(DoubleForVBAdminTools.Parse(camera.GetAdminItem("ma15").Split(',')[1]), 9.9, 10.1);

            // A 16:9 camera gets its zoom back as a 16:9 view angle.
            string[] wide = MaskSettingValues.GetValues(new[] { moved }, MaskInfo.ColorType.Red, 0, AngleTable.CameraType.NecAndSelnevel);
            Assert.Equal((AngleConversion.ConvertAngle4_3To16_9(6000, AngleTable.CameraType.NecAndSelnevel) / 100d).ConvertString(true), wide[8]);

            // No mask: the one empty entry the reader takes for none.
            string[] none = MaskSettingValues.GetValues(new MaskInfo[8], MaskInfo.ColorType.Black, 0, null);
            Assert.Equal(new[] { "0", "0", "0", "0", "0", "0", "", "", "" }, none);

            // A mask reaching past the video cannot be converted, and nothing is saved.
            var outside = new MaskInfo { Left = 600, Top = 0, Width = 100, Height = 10, Pan = 0, Tilt = 0, Zoom = 6000 };
            Assert.Null(MaskSettingValues.GetValues(new[] { outside }, MaskInfo.ColorType.Black, 0, null));
        }
    }
}
