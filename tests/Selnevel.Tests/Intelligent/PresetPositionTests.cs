using System;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Intelligent.Idc;
using Selnevel.Intelligent.Model;
using Xunit;
using VideoSeriesType = Selnevel.Common.Tools.ImageSizeForVBAdminTools.VideoSeriesType;

namespace Selnevel.Tests.Intelligent
{
    /// <summary>
    /// Preset check: the presets against the camera's limits (adminCommunicationGetComplete,
    /// ClaimCompleted) and the camera's position against the fixed preset (MainPage.PresetPosMargin),
    /// with the margins of the camera type and the video series.
    /// </summary>
    public class PresetPositionTests
    {
        const int Mismatch = 1, Match = 3;

        [Fact]
        public void CameraPositionIsComparedWithinTheMarginsOfItsModel()
        {
            var idcLogic = new IdcLogic
            {
                Model = IdcConstantValues.ConvertToModel(ConnectionData.CameraType.PTZ),
                Aspect = IdcConstantValues.ConvertToAspect(VideoSeriesType.BeforeSeries),
            };
            ControlCameraParameter preset = new IntelligentPresetInfo { Pan = 1000, Tilt = -500, Zoom = 4000 }.ToControlCameraParameter();
            int pan = Convert.ToInt32(preset.Pan), tilt = Convert.ToInt32(preset.Tilt), zoom = Convert.ToInt32(preset.Zoom);

            Assert.Equal(IdcConstantValues.Model.PTEnable_FocusEnable, idcLogic.Model);
            Assert.Equal(IdcConstantValues.Aspect.Wide, idcLogic.Aspect);
            Assert.Equal(new[] { Match, Mismatch, Match }, new[] {
                idcLogic.idc_p_position_comp(1025, pan), idcLogic.idc_p_position_comp(1026, pan), idcLogic.idc_p_position_comp(975, pan) });
            Assert.Equal(new[] { Match, Mismatch }, new[] { idcLogic.idc_t_position_comp(-575, tilt), idcLogic.idc_t_position_comp(-576, tilt) });
            Assert.Equal(new[] { Match, Mismatch }, new[] { idcLogic.idc_z_position_comp(4017, zoom), idcLogic.idc_z_position_comp(4018, zoom) });
            Assert.Equal(new[] { Match, Mismatch }, new[] { idcLogic.idc_ez_position_comp(3979, zoom), idcLogic.idc_ez_position_comp(3978, zoom) });

            idcLogic.Model = IdcConstantValues.ConvertToModel(ConnectionData.CameraType.FIX);
            Assert.Equal(IdcConstantValues.Model.PTDisable_FocusDisable, idcLogic.Model);
            Assert.Equal(Match, idcLogic.idc_ez_position_comp(3921, zoom)); // ±79 without pan and focus
        }

        [Fact]
        public void PresetOutsideTheCameraLimitsMakesTheRuleMismatch()
        {
            var presets = new IntelligentPresetManager();
            presets.CreateList(2);
            presets.SetPreset(new IntelligentPresetInfo { PresetNumber = 1, Pan = 1000, Tilt = -500, Zoom = 4000 }, 0);
            presets.SetPreset(new IntelligentPresetInfo { PresetNumber = 2, Pan = 17000, Tilt = -500, Zoom = 4000 }, 1);
            presets.CheckOutOfRage(-17000, 16000, -9000, 0, 200, 6000);

            Assert.Equal(PresetMismatchCheckResult.OK, presets.CheckMismatch(1));
            Assert.Equal(PresetMismatchCheckResult.I_11B, presets.CheckMismatch(2));
            Assert.Equal(PresetMismatchCheckResult.OK, presets.CheckMismatch(0));

            presets.CheckOutOfRage(-17000, 16000, -9000, 0, 200, 3000);
            Assert.Equal(PresetMismatchCheckResult.I_11A, presets.CheckMismatch(1));
            Assert.Equal(PresetMismatchCheckResult.I_12, presets.CheckMismatch(0));
        }

        [Fact]
        public void PresetWithoutBrightnessSendsNoBrightness()
        {
            Assert.Equal(IntelligentPresetInfo.NO_VALUE, new IntelligentPresetInfo { Pan = 1000, Tilt = -500, Zoom = 4000 }.ToControlCameraParameter().AEBrightness);
            Assert.Equal(10, new IntelligentPresetInfo { Brightness = 5 }.ToControlCameraParameter().AEBrightness);
        }
    }
}
