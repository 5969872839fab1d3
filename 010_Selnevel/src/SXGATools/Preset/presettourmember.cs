/*
 * Holds one preset tour stop and keeps its speed and pause values within fixed ranges. Zoom speed
 * has two linked views: ZoomSpeed holds the list choice 0 or 1, RealZoomSpeed holds the value 3 or
 * 7, and setting either one updates the other. RealPanTiltSpeed is another name for PanTiltSpeed,
 * so both read and write the same value in the range 0–2.
 */
using System;

namespace Selnevel.SXGATools.Preset
{
    /// <summary>
    /// プリセットツアー要素情報を保持するクラス
    /// </summary>
    public class PresetTourMember
    {
        /// <summary>
        /// パンチルトスピード リストボックスの選択内容列挙クラス
        /// </summary>
        private enum PanTiltSpeedList
        {
            Slow = 0,
            Normal = 1,
            Fast = 2,
        }

        /// <summary>
        /// 実質的なパンチルトスピード リストボックスの選択内容列挙クラス
        /// </summary>
        private enum RealPanTiltSpeedList
        {
            Slow = 0,
            Normal = 1,
            Fast = 2,
        }

        /// <summary>
        /// ズームスピード リストボックスの選択内容列挙クラス
        /// </summary>
        private enum ZoomSpeedList
        {
            Slow = 0,
            Fast = 1,
        }

        /// <summary>
        /// 実質的なズームスピード リストボックスの選択内容列挙クラス
        /// </summary>
        private enum RealZoomSpeedList
        {
            /// <summary>
            /// These are the only two values realZoomSpeed ever holds.
            /// </summary>
            Slow = 3,
            Fast = 7,
        }

        /// <summary>
        /// プリセット名
        /// </summary>
        public string PresetName { get; set; }

        /// <summary>
        /// プリセット番号
        /// </summary>
        public int PresetNumber { get; set; }

        /// <summary>
        /// パンチルトスピード リストボックスの選択内容
        /// </summary>
        public string PanTiltSpeedString { get; set; }

        private int panTiltSpeed;
        /// <summary>
        /// パンチルトスピード(登録値)
        /// </summary>
        public int PanTiltSpeed
        {
            get { return panTiltSpeed;  }
            set {
                // The value is clamped to 0–2 using the RealPanTiltSpeedList bounds, so 5 is
                // stored as 2 and -1 as 0.
                value = Math.Min(value, (int)RealPanTiltSpeedList.Fast);
                value = Math.Max(value, (int)RealPanTiltSpeedList.Slow);
                panTiltSpeed = value; 
            }
        }

        /// <summary>
        /// 実質的なパンチルトスピード(カメラとの通信に使用される値)
        /// </summary>
        public int RealPanTiltSpeed
        {
            get { return this.PanTiltSpeed; }
            set { this.PanTiltSpeed = value; }
        }

        /// <summary>
        /// ズームスピード リストボックスの選択内容
        /// </summary>
        public string ZoomSpeedString { get; set; }

        private int zoomSpeed;
        /// <summary>
        /// ズームスピード(登録値)
        /// </summary>
        public int ZoomSpeed
        {
            get { return zoomSpeed;  }
            set {
                value = Math.Min(value, (int)ZoomSpeedList.Fast);
                value = Math.Max(value, (int)ZoomSpeedList.Slow);
                zoomSpeed = value;

                // Keeps the pair in step: list choice 1 maps to 7, and anything else, which after
                // clamping is 0, maps to 3.
                this.realZoomSpeed = 
                    (value == (int)ZoomSpeedList.Fast)
                    ? (int)RealZoomSpeedList.Fast
                    : (int)RealZoomSpeedList.Slow;
            }
        }

        /// <summary>
        /// Starts at the slow value so that it agrees with zoomSpeed's default of 0.
        /// </summary>
        private int realZoomSpeed = (int)RealZoomSpeedList.Slow;
        /// <summary>
        /// 実質的なズームスピード(カメラとの通信に使用される値)
        /// </summary>
        public int RealZoomSpeed
        {
            get { return realZoomSpeed; }
            set
            {
                // Only exactly 7 counts as fast. After clamping to 3–7, values 3 to 6 all become
                // slow, so setting 5 reads back as 3 with ZoomSpeed 0.
                value = Math.Min(value, (int)RealZoomSpeedList.Fast);
                value = Math.Max(value, (int)RealZoomSpeedList.Slow);

                if(value == (int)RealZoomSpeedList.Fast)
                {
                    this.realZoomSpeed = (int)RealZoomSpeedList.Fast;
                    this.zoomSpeed = (int)ZoomSpeedList.Fast;
                }
                else
                {
                    this.realZoomSpeed = (int)RealZoomSpeedList.Slow;
                    this.zoomSpeed = (int)ZoomSpeedList.Slow;
                }
            }
        }

        private int pauseTime;
        /// <summary>
        /// 停止時間(登録値)
        /// </summary>
        public int PauseTime
        {
            get { return pauseTime;  }
            set
            {
                // 0-120秒の5秒単位
                value = Math.Min(value, 120);
                value = Math.Max(value, 0);
                // Integer division rounds down to a 5-second step: 37 becomes 35, 150 becomes 120
                // and -3 becomes 0.
                pauseTime = value / 5 * 5;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PresetTourMember()
        {
            this.PresetName = string.Empty;
            // -1 marks an unset number, which PresetTourInfo.Parse leaves in place for entries it
            // cannot split.
            this.PresetNumber = -1; //プリセットNumber未設定
        }
    }
}
