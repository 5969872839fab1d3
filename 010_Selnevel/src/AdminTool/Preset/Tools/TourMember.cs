/*
 * Holds one tour stop: its preset number, speeds and pause. The setters bring input into range and
 * set IsRound when the input fell outside it, and nothing here clears IsRound. PanTiltSpeed and
 * RealPanTiltSpeed share one value. ZoomSpeed (0 or 1) and RealZoomSpeed (3 or 7) are kept in
 * step. PauseTimePTZ and PauseTimeFix share one pause value but apply different rules.
 */
using System;

namespace Selnevel.AdminTool.Preset.Tools
{
    public class TourMember
    {
        private int panTiltSpeed;
        private int zoomSpeed;
        private byte moveSpeed;
        private int pauseTime;

        public string PresetName { get; set; }

        public int PresetNumber { get; set; }

        public bool IsRound { get; protected set; }

        #region PanTiltSpeed
        private enum PanTiltSpeedList
        {
            Slow,
            Normal,
            Fast
        }

        public string PanTiltSpeedString { get; set; }

        public int PanTiltSpeed
        {
            get { return panTiltSpeed; }
            set
            {
                if (value < (int)PanTiltSpeedList.Slow || (int)PanTiltSpeedList.Fast < value)
                {
                    IsRound = true;
                }
                // Clamps to 0..2; for example, 5 sets IsRound and stores 2.
                value = Math.Min(value, (int)PanTiltSpeedList.Fast);
                value = Math.Max(value, (int)PanTiltSpeedList.Slow);

                panTiltSpeed = value;
            }
        }
        #endregion

        private enum RealPanTiltSpeedList
        {
            Slow,
            Normal,
            Fast
        }

        public int RealPanTiltSpeed
        {
            get { return PanTiltSpeed; }
            set { PanTiltSpeed = value; }
        }

        #region ZoomSpeed
        private enum ZoomSpeedList
        {
            Slow,
            Fast
        }

        public string ZoomSpeedString { get; set; }

        public int ZoomSpeed
        {
            get { return zoomSpeed; }
            set
            {
                value = Math.Min(value, (int)ZoomSpeedList.Fast);
                value = Math.Max(value, (int)ZoomSpeedList.Slow);

                zoomSpeed = value;
                // Out-of-range input is clamped without setting IsRound; 0 keeps realZoomSpeed at
                // 3, and anything from 1 upward gives 7.
                realZoomSpeed = value == (int)ZoomSpeedList.Slow ? (int)RealZoomSpeedList.Slow : (int)RealZoomSpeedList.Fast;
            }
        }
        #endregion

        private enum RealZoomSpeedList
        {
            Slow = 3,
            Fast = 7
        }

        /// <summary>
        /// Starts at 3 to match the default zoomSpeed of 0.
        /// </summary>
        private int realZoomSpeed = (int)RealZoomSpeedList.Slow;

        public int RealZoomSpeed
        {
            get
            {
                return realZoomSpeed;
            }
            set
            {
                if (value < (int)RealZoomSpeedList.Slow || (int)RealZoomSpeedList.Fast < value)
                {
                    IsRound = true;
                }
                value = Math.Min(value, 7);
                value = Math.Max(value, 3);

                // Only 7 counts as fast: an in-range 5 becomes 3 without setting IsRound, while 9
                // sets IsRound and becomes 7.
                if (value == 7)
                {
                    realZoomSpeed = 7;
                    zoomSpeed = (int)ZoomSpeedList.Fast;
                }
                else
                {
                    realZoomSpeed = 3;
                    zoomSpeed = (int)ZoomSpeedList.Slow;

                }

            }
        }

        public byte MoveSpeed
        {
            get { return moveSpeed; }
            set
            {
                // Every input is stored as 0; a nonzero input also sets IsRound.
                if (value != 0)
                {
                    IsRound = true;
                }
                moveSpeed = 0;
            }
        }

        public int PauseTimePTZ
        {
            get { return pauseTime; }
            set
            {
                if (value < 0 || 900 < value)
                {
                    IsRound = true;
                }
                value = Math.Min(value, 900);
                value = Math.Max(value, 0);
                // Rounds down to a multiple of 5; 903 sets IsRound and stores 900, while 37 stores
                // 35 without setting it.
                pauseTime = (value / 5) * 5;
            }
        }

        public int PauseTimeFix
        {
            get { return pauseTime; }
            set
            {
                // Out-of-range input is replaced by 1 rather than clamped, so 1000 stores 1;
                // in-range values are kept without rounding.
                if (value < 1 || 900 < value)
                {
                    IsRound = true;
                    pauseTime = 1;
                }
                else
                {
                    pauseTime = value;
                }
            }
        }
    }
}
