/*
 * Builds a PresetHomeInfo from the fields that HomeInfo.Parse reads, copying them in through the
 * PTZInfo view and marking the result as applied.
 */
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Preset.Tools
{
    public class PresetHomeInfo : HomeInfo
    {
        public new static PresetHomeInfo Parse(string[] strInfos)
        {
            PresetHomeInfo t = new PresetHomeInfo();
            HomeInfo baseInfo = Common.Tools.HomeInfo.Parse(strInfos);
            t.Copy((PTZInfo)baseInfo);
            t.IsApply = true;
            return t;
        }
    }
}
