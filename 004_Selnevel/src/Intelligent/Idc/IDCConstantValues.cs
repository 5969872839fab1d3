using static Selnevel.Common.NetWork.ConnectionData;
using static Selnevel.Common.Tools.ImageSizeForVBAdminTools;

namespace Selnevel.Intelligent.Idc
{
    /// <summary>
    /// IDC制御に必要な定数クラス。
    /// </summary>
    /// <remarks>
    /// Aspectは、Aspect比が16:9かどうか判定する値。
    /// Modelは、PTZの有効好意を判定する値。
    /// MarginTypeは、PTZ値の比較に用いる値。
    /// </remarks>
    public static class IdcConstantValues
    {
        /// <summary>
        /// Aspect比が16:9かどうか
        /// </summary>
        public enum Aspect : int
        {
            /// <summary>
            /// 4:3
            /// </summary>
            Normal,
            /// <summary>
            /// 16:9
            /// </summary>
            Wide
        };

        /// <summary>
        /// VideoSeriesType値をAspectに変換する。
        /// </summary>
        /// <param name="videoSeriesType"><see cref="VideoSeriesType"/>のいずれか</param>
        /// <returns>変換したAspect値</returns>
        public static Aspect ConvertToAspect(VideoSeriesType videoSeriesType)
        {
            Aspect aspect = Aspect.Normal;
            // The 16:9 series (the camera control's 480x270 and 320x180 ones among them) map to
            // Wide. Every other value, including unknown ones, falls back to Normal.
            switch (videoSeriesType)
            {
                case VideoSeriesType.BeforeSeries:
                case VideoSeriesType.AfterSeries:
                case VideoSeriesType.TYPE_169:
                case VideoSeriesType.TYPE_169_KAI:
                    aspect = Aspect.Wide;
                    break;
                case VideoSeriesType.TYPE_43:
                case VideoSeriesType.TYPE_720P:
                default:
                    aspect = Aspect.Normal;
                    break;
            }
            return aspect;
        }

        /// <summary>
        /// PTZの有効好意。
        /// </summary>
        public enum Model : int
        {
            /// <summary>
            /// Pan/Tiltとピント内包
            /// </summary>
            PTEnable_FocusEnable,
            /// <summary>
            /// Pan/Tiltのみ内包
            /// </summary>
            PTEnable_FocusDisable,
            /// <summary>
            /// 未内包
            /// </summary>
            PTDisable_FocusDisable,
            /// <summary>
            /// ピント内包
            /// </summary>
            PTDisable_FocusEnable
        };

        /// <summary>
        /// CameraType値をModelに変換する。
        /// </summary>
        /// <param name="cameraType"><see cref="CameraType"/>のいずれかのビットフラグ</param>
        /// <returns>変換したModel値</returns>
        public static Model ConvertToModel(CameraType cameraType)
        {
            Model model = Model.PTDisable_FocusDisable;
            // The CameraStatus flags are compared as CameraType bits, so both enums must share
            // those bit values.
            if ((cameraType & (CameraType)CameraStatus.PTEnable) != 0)
            {
                if ((cameraType & (CameraType)CameraStatus.FocusEnable) != 0)
                {
                    model = Model.PTEnable_FocusEnable;
                }
                else
                {
                    model = Model.PTEnable_FocusDisable;
                }
            }
            else
            {
                if ((cameraType & (CameraType)CameraStatus.FocusEnable) != 0)
                {
                    model = Model.PTDisable_FocusEnable;
                }
                else
                {
                    model = Model.PTDisable_FocusDisable;
                }
            }
            return model;
        }

        /// <summary>
        /// PTZ値の比較に用いる値。
        /// </summary>
        public enum MarginType : int
        {
            /// <summary>
            /// Pan許容範囲最小値
            /// </summary>
            PmarginMin,
            /// <summary>
            /// Pan許容範囲最大値
            /// </summary>
            PmarginMax,
            /// <summary>
            /// Tilt許容範囲最小値
            /// </summary>
            TmarginMin,
            /// <summary>
            /// Tilt許容範囲最大値
            /// </summary>
            TmarginMax,
            /// <summary>
            /// Zoom許容範囲最小値（光学ズーム）
            /// </summary>
            OzoomMarginMin,
            /// <summary>
            /// Zoom許容範囲最大値（光学ズーム）
            /// </summary>
            OzoomMarginMax,
            /// <summary>
            /// Zoom許容範囲最小値（デジタルズーム）
            /// </summary>
            EzoomMarginMin,
            /// <summary>
            /// Zoom許容範囲最大値（デジタルズーム）
            /// </summary>
            EzoomMarginMax
        };
    }
}
