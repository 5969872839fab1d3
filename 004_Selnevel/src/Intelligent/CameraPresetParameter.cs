using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// カメラプリセットパラメーター
    /// </summary>
    public class CameraPresetParameter
    {
        /// <summary>
        ///  ホームポジションかどうか : true = ホームポジション、
        /// false = プリセットポジション
        /// </summary>
        public bool IsHomePosition { get; set; }

        /// <summary>
        /// プリセット位置
        /// </summary>
        public int PresetNumber { get; set; }

        /// <summary>
        /// プリセットパラメーター
        /// </summary>
        public ControlCameraParameter PresetParameter { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraPresetParameter()
        {
            // The defaults mean a preset position with number 0 and no camera parameters attached.
            // Readers must allow PresetParameter to be null.
            this.IsHomePosition = false;
            this.PresetNumber = 0;
            this.PresetParameter = null;
        }
    }


}
