/*
 * Extends PTZInfo with a crop area size that starts at 0,0, and builds itself from the output of
 * PresetInfo.Parse.
 */
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Preset.Tools
{
    public class PresetPTZInfo : PTZInfo
    {
        public CropSize CropAreaSize = new CropSize() { x = 0, y = 0 };

        public void Copy(PresetPTZInfo baseInfo)
        {
            if (baseInfo != null)
            {
                CropAreaSize.x = baseInfo.CropAreaSize.x;
                CropAreaSize.y = baseInfo.CropAreaSize.y;
                base.Copy(baseInfo);
            }
        }

        public new static PresetPTZInfo Parse(string[] strInfos)
        {
            PresetPTZInfo t = new PresetPTZInfo();
            PTZInfo baseInfo = PresetInfo.Parse(strInfos);
            // baseInfo is typed as PTZInfo, so the Copy(PresetPTZInfo) overload above cannot take
            // it, and the crop size keeps 0,0.
            t.Copy(baseInfo);

            return t;
        }
    }
}
