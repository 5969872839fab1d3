/*
 * Checks the viewer's parsers and calculators by feeding them CameraInformation built by Info,
 * value arrays, or raw MP4 boxes built by Box, then reading back the fields they derive. The day
 * and night focus test is the only one that starts a StandInCamera, inside a using block. There it
 * reads admin items through AdminSetManager before parsing them. None of the objects is shared
 * between tests, so each assert sees only what its own test fed in.
 */
using System;
using System.Collections.Concurrent;
using Selnevel.AdminTool.AdminViewer.h264;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Stubs.Camera;
using Xunit;
using static Selnevel.Common.Tools.ImageSizeForVBAdminTools;

namespace Selnevel.Tests.Viewer
{
    // The viewer's readers of camera information and admin items, and its H.264 queue.
    public class ViewerInformationTests
    {
        static CameraInformation Info(params string[] itemsAndValues)
        {
            // Arguments alternate item name and value. An odd count would throw at
            // itemsAndValues[i + 1].
            var info = new CameraInformation();
            for (int i = 0; i < itemsAndValues.Length; i += 2)
            {
                info.SetValue(itemsAndValues[i], itemsAndValues[i + 1], CameraInformation.CameraOperator.UpdateByNoOperation);
            }
            return info;
        }

        [Fact]
        public void ReceiveSizesAreSortedIntoJpegAndH264AndReportedOncePerChange()
        {
            // The callback flattens each report to one line: the type, the JPEG sizes, then the
            // H.264 sizes with their stream numbers.
            var sizes = new ReceiveImageSizeInformations(3);
            var reports = new BlockingCollection<string>();
            sizes.ReceiveImageSizeInfoCompleted = (jpeg, h264, type) =>
                reports.Add(type + " " + string.Join(",", Array.ConvertAll(jpeg, s => s.ImageSize)) + " " + string.Join(",", Array.ConvertAll(h264, s => s.ImageSize + "#" + s.StreamNumber)));
            // Stream 2 has cropping on and stream 3 is H.264, so the first report shows both kinds
            // of sorting.
            CameraInformation info = Info(
                "w.1.status", "enabled", "w.1.type", "jpg", "w.1.size", "960x540", "w.1.crop", "off", "w.1.frate.max", "30000",
                "w.2.status", "enabled", "w.2.type", "jpg", "w.2.size", "480x270", "w.2.crop", "on",
                "w.3.status", "enabled", "w.3.type", "h264", "w.3.size", "1920x1080");

            sizes.CameraInformationCompleted(info);
            // 480x270 with crop on is left out of the JPEG list, and the H.264 entry keeps its
            // stream number 3.
            Assert.Equal("FullHD 960x540 1920x1080#3", reports.Take());

            // The same sizes again are not reported; a stream switched off is.
            sizes.CameraInformationCompleted(info);
            // Identical information a second time gives no report at all.
            Assert.Empty(reports);
            // Disabling stream 3 changes the sizes, so a report comes again. Its H.264 list is
            // empty, which leaves the trailing space.
            info.SetValue("w.3.status", "disabled", CameraInformation.CameraOperator.Other);
            sizes.CameraInformationCompleted(info);
            Assert.Equal("FullHD 960x540 ", reports.Take());
        }

        [Fact]
        public void DigitalPTZCropIsRoundedAndKeptInsideTheImage()
        {
            var camera = new CurrentCameraInformation();
            // A crop width is int.MinValue until the zoom has been set.
            Assert.Equal(int.MinValue, camera.GetCropWidth(VideoSeriesType.SD_FULL_HD));     // zoom not known yet

            camera.DigitalPTZZoomMovableLimitMax = 4000;
            camera.DigitalPTZZoom = 2000;
            // Zoom 2000 against a limit of 4000 gives a crop that must fit in the 1920-pixel
            // width.
            int width = camera.GetCropWidth(VideoSeriesType.SD_FULL_HD);
            int height = camera.GetCropHeight(VideoSeriesType.SD_FULL_HD);
            Assert.InRange(width, 1, 1920);
            // The height follows a 16:9 ratio with integer division first; for example, a width of
            // 960 gives 960 / 16 * 9 = 540.
            Assert.Equal(width / 16 * 9, height);

            // X is rounded up to the 8-pixel step (5 becomes 8), a negative X becomes 0, and a
            // large X stops where the crop's right edge meets the image edge. The QuadVGA case
            // does the same against a 1280 width.
            Assert.Equal(8, camera.RoundX(5, VideoSeriesType.SD_FULL_HD));                 // to the 8-pixel step
            Assert.Equal(0, camera.RoundX(-20, VideoSeriesType.SD_FULL_HD));
            Assert.Equal(1920 - width, camera.RoundX(5000, VideoSeriesType.SD_FULL_HD));   // the crop stays inside
            Assert.Equal(1080 - height, camera.RoundY(5000, VideoSeriesType.SD_FULL_HD));
            Assert.Equal(1280 - camera.GetCropWidth(VideoSeriesType.QuadVGA), camera.RoundX(5000, VideoSeriesType.QuadVGA));
        }

        [Fact]
        public void PanIsNotFilledByItsLimitsBeforeThePositionArrives()
        {
            // Setting the limits first does not fill Pan: it stays int.MinValue and IsFillPan
            // stays false until a position is assigned.
            var camera = new CurrentCameraInformation { PanMovableLimitMin = -17000, PanMovableLimitMax = 17000 };
            Assert.False(camera.IsFillPan);
            Assert.Equal(int.MinValue, camera.Pan);
            camera.Pan = 20000;
            Assert.True(camera.IsFillPan);
            // An assigned 20000 is above the 17000 limit and is stored as 17000.
            Assert.Equal(17000, camera.Pan);                                                // clamped to the movable range
        }

        [Fact]
        public void CustomMemoryTimersOfAShortReplyCompareAndClone()
        {
            // Only two values are given, so most fields stay unset, and the clone must still
            // compare equal to its source.
            CustomMemoryInfomation.AutoSetingControlInfomation info = CustomMemoryInfomation.Parse(new[] { "0", "1" });
            var copy = (CustomMemoryInfomation.AutoSetingControlInfomation)info.Clone();
            Assert.True(copy.IsEqual(info));
        }

        [Fact]
        public void PresetsAreReadFromCameraInformation()
        {
            var presets = new PresetInformations();
            // Items p.1 and p.2 become indexes 0 and 1. "manual:120" is split into a mode and a
            // focus value, and "120-80" into R and B gains.
            presets.CameraInformationCompleted(Info(
                "p.1.name.asc", "gate", "p.1.pan", "1250", "p.1.tilt", "-300", "p.1.zoom", "4000",
                "p.1.focus", "manual:120", "p.1.ae.brightness", "3", "p.1.wb", "manual", "p.1.wb.value", "120-80",
                "p.1.shade", "manual", "p.1.shade.param", "5", "p.1.defog", "unknown",
                "p.2.name.asc", "door", "p.2.focus", "auto", "p.2.shade", "auto", "p.2.shade.param", "5"));

            PresetInformations.PresetInformation gate = presets.GetPresetInfo(0);
            Assert.Equal("gate", gate.NameASCII);
            Assert.Equal("1250", gate.CameraParameter.Pan);
            Assert.Equal("-300", gate.CameraParameter.Tilt);
            Assert.Equal(ControlCameraParameter.FocusMode.Manual, gate.CameraParameter.Focus);
            Assert.Equal(120, gate.CameraParameter.FocusValue);
            Assert.Equal(3, gate.CameraParameter.AEBrightness);
            Assert.Equal(ControlCameraParameter.WhiteBalanceMode.Manual, gate.CameraParameter.WhiteBlance);
            Assert.Equal(120, gate.CameraParameter.WhiteBlanceRGain);
            Assert.Equal(80, gate.CameraParameter.WhiteBlanceBGain);
            Assert.Equal(5, gate.CameraParameter.ShadeParam);
            Assert.Equal(ControlCameraParameter.DefogMode.Off, gate.CameraParameter.Defog);     // unknown text

            PresetInformations.PresetInformation door = presets.GetPresetInfo(1);
            Assert.Equal(ControlCameraParameter.FocusMode.Auto, door.CameraParameter.Focus);
            Assert.Null(door.CameraParameter.Pan);                  // no move: DoControlCamera sends it without digital PTZ
            // ShadeParam is not 5 here because the shading is auto.
            Assert.NotEqual(5, door.CameraParameter.ShadeParam);                                // only kept for manual shading
            // An index of PRESET_MAX_NUMBER is past the last preset and gives null.
            Assert.Null(presets.GetPresetInfo(PresetInformations.PRESET_MAX_NUMBER));
        }

        [Fact]
        public void DayNightFocusSettingIsReadBackFromTheAdminItems()
        {
            using (var camera = new StandInCamera())
            {
                camera.SetAdminItem(DayNightFocusInformation.PARAM_KEY_MODE, "1");
                camera.SetAdminItem(DayNightFocusInformation.PARAM_KEY_DAY_MODE_POSITION, "350");
                // An empty value reads as int.MinValue.
                camera.SetAdminItem(DayNightFocusInformation.PARAM_KEY_NIGHT_MODE_POSITION, "");
                camera.SetAdminItem(DayNightFocusInformation.PARAM_KEY_LIGHT, "2");
                var admin = new AdminSetManager(new ConnectionData { HostName = camera.HostName, UserName = "root", Password = "camera" }, true);
                var values = new BlockingCollection<string[]>();
                admin.GetCompleted = (code, items, read) => values.Add(read);
                admin.Get(new[] { DayNightFocusInformation.PARAM_KEY_MODE, DayNightFocusInformation.PARAM_KEY_DAY_MODE_POSITION,
                                  DayNightFocusInformation.PARAM_KEY_NIGHT_MODE_POSITION, DayNightFocusInformation.PARAM_KEY_LIGHT });
                string[] read;
                // The values come back in the order of the keys asked for, and Parse reads them by
                // position.
                Assert.True(values.TryTake(out read, TimeSpan.FromSeconds(20)));

                DayNightFocusInformation focus = DayNightFocusInformation.Parse(read);
                Assert.Equal((DayNightFocusInformation.DayNightFocusModeList)1, focus.DayNightFocusMode);
                Assert.Equal(350, focus.DayModeFocusPosition);
                Assert.Equal(int.MinValue, focus.NightModeFocusPosition);                       // not registered
                Assert.Equal(DayNightFocusInformation.DayNightLightList.Incandescent, focus.DayNightLight);
            }
            // A PTZ camera is not asked for the light; too few values leave everything unset.
            Assert.Equal(DayNightFocusInformation.DayNightLightList.None, DayNightFocusInformation.Parse(new[] { "0", "1", "2" }).DayNightLight);
            // Three values leave the light at None, and two values leave even the day position
            // unset.
            Assert.Equal(int.MinValue, DayNightFocusInformation.Parse(new[] { "0", "1" }).DayModeFocusPosition);
        }

        [Fact]
        public void H264DecoderQueueIsEmptyAndTruncatedFramesAreNotDecoded()
        {
            var decoder = new H264DecoderManager();
            H264DecoderManager.DecodeImageParam image = new H264DecoderManager.DecodeImageParam();
            // An empty queue returns int.MinValue and sets image to null.
            Assert.Equal(int.MinValue, decoder.GetDecodeQueue(ref image));
            Assert.Null(image);
            // The DLL check runs only in a 64-bit process.
            if (IntPtr.Size == 8)
            {
                Assert.False(decoder.LoadDecodeDll());      // the 32-bit decoder DLL is not loaded by a 64-bit process
            }

            // A fragment (moof, one sample) and then its data box announcing more bytes than it holds:
            // nothing reaches the decoder DLL.
            decoder.SetData(Box("moof", Box("mfhd", new byte[8]), Box("traf", Box("trun", new byte[] { 0, 0, 0, 0, 0, 0, 0, 1 }))));
            // The first four bytes announce 0x1000 = 4096 bytes, but only two follow, so DoDecode
            // stays false.
            decoder.SetData(Box("mdat", new byte[] { 0, 0, 0x10, 0, 1, 2 }));
            Assert.False(decoder.DoDecode);
        }

        /// <summary>
        /// Builds a box with an 8-byte header (a big-endian total length, then the type) followed
        /// by the contents. For example, Box("mfhd", new byte[8]) is 16 bytes: 00 00 00 10, "mfhd",
        /// then eight zeros. The type must be four ASCII characters to fill bytes 4 to 7 exactly.
        /// </summary>
        static byte[] Box(string type, params byte[][] contents)
        {
            int length = 8;
            foreach (byte[] content in contents) { length += content.Length; }
            byte[] box = new byte[length];
            // Most significant byte first; each cast keeps only the low 8 bits of its shift.
            box[0] = (byte)(length >> 24); box[1] = (byte)(length >> 16); box[2] = (byte)(length >> 8); box[3] = (byte)length;
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(box, 4);
            int offset = 8;
            foreach (byte[] content in contents) { content.CopyTo(box, offset); offset += content.Length; }
            return box;
        }
    }
}
