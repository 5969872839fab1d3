using System;
using static Selnevel.Common.NetWork.ConnectionData;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Preset.Tools
{
    public class TourInfo
    {
        private CameraType cameraType;

        public int AutoTour { get; set; }
        public TourMember[] TourSchedule { get; set; }
        public bool IsSetupTourTimes { get; set; }
        public int StartHour { get; set; }
        public int StartMinute { get; set; }
        public int StopHour { get; set; }
        public int StopMinute { get; set; }

        private bool IsFixCamera
        {
            // Masking with the PTZ flag means a camera is fixed when none of the PTZ bits are set.
            get { return (cameraType & CameraType.PTZ) == CameraType.FIX; }
        }

        public TourInfo()
        {
            // Without a running application the camera type keeps its default value, so parsing
            // falls through to whichever branch that value selects.
            if (System.Windows.Application.Current != null)
                cameraType = ((App)System.Windows.Application.Current).CameraType;
        }

        public static TourInfo Parse(string[] informations)
        {
            TourInfo t = new TourInfo();
            // Only a reply with exactly seven fields is read; anything else yields an empty
            // TourInfo. Empty fields keep their defaults, while non-numeric text throws from
            // Int32.Parse.
            if (informations != null && informations.Length == 7)
            {
                if (!String.IsNullOrEmpty(informations[0]))
                {
                    t.AutoTour = Int32.Parse(informations[0]);
                }

                if (!String.IsNullOrEmpty(informations[1]))
                {
                    // Each comma-separated entry is one tour stop in the form preset:speed:pause;
                    // empty entries are dropped.
                    string[] presetInfos = informations[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (presetInfos != null && presetInfos.Length > 0)
                    {
                        if (t.IsFixCamera)
                        {
                            t.TourSchedule = ParseFix(presetInfos);
                        }
                        else
                        {
                            t.TourSchedule = ParsePTZ(presetInfos);
                        }
                    }
                }

                if (!String.IsNullOrEmpty(informations[2]))
                {
                    // Only the exact text "1" turns tour times on.
                    t.IsSetupTourTimes = informations[2] == "1";
                }

                if (!String.IsNullOrEmpty(informations[3]))
                {
                    t.StartHour = Int32.Parse(informations[3]);
                }

                if (!String.IsNullOrEmpty(informations[4]))
                {
                    t.StartMinute = Int32.Parse(informations[4]);
                }

                if (!String.IsNullOrEmpty(informations[5]))
                {
                    t.StopHour = Int32.Parse(informations[5]);
                }

                if (!String.IsNullOrEmpty(informations[6]))
                {
                    t.StopMinute = Int32.Parse(informations[6]);
                }
            }
            return t;
        }

        /// <summary>
        /// Durability rule: whether the tour, run over its day, drives pan or tilt more often than
        /// the count the camera allows a day (ra15/ra16; 0 or less means no limit). Each move to
        /// the next stop (the last leads back to the first) counts one pan drive when the pan
        /// differs and one tilt drive when the tilt differs; one round lasts the sum of the
        /// pauses, and the day is 24 hours or the tour times. A tour that is not used never runs.
        /// </summary>
        /// <param name="presets">Preset settings, indexed by PresetNumber - 1</param>
        /// <param name="panDriveCount">Pan drives allowed a day</param>
        /// <param name="tiltDriveCount">Tilt drives allowed a day</param>
        /// <returns>true when a limit is exceeded</returns>
        public bool IsOverDriveCount(PTZInfo[] presets, int panDriveCount, int tiltDriveCount)
        {
            if (AutoTour == 0 || TourSchedule == null || presets == null)
            {
                return false;
            }
            long panDrives = 0, tiltDrives = 0, roundSeconds = 0;
            for (int i = 0; i < TourSchedule.Length; i++)
            {
                TourMember from = TourSchedule[i];
                TourMember to = TourSchedule[(i + 1) % TourSchedule.Length];
                if (from == null || to == null)
                {
                    continue;
                }
                // PauseTimeFix and PauseTimePTZ share one value.
                roundSeconds += from.PauseTimePTZ;
                PTZInfo fromPreset = GetPreset(presets, from.PresetNumber);
                PTZInfo toPreset = GetPreset(presets, to.PresetNumber);
                if (fromPreset != null && toPreset != null)
                {
                    panDrives += (fromPreset.Pan != toPreset.Pan) ? 1 : 0;
                    tiltDrives += (fromPreset.Tilt != toPreset.Tilt) ? 1 : 0;
                }
            }
            long daySeconds = 24 * 60 * 60;
            if (IsSetupTourTimes)
            {
                // Minutes from start to stop, across midnight; equal times mean the whole day.
                long minutes = ((StopHour * 60 + StopMinute) - (StartHour * 60 + StartMinute) + 24 * 60) % (24 * 60);
                daySeconds = (minutes == 0) ? daySeconds : minutes * 60;
            }
            // drives a day = drives a round * daySeconds / roundSeconds; a round without pauses
            // drives without rest.
            return (panDriveCount > 0 && panDrives * daySeconds > panDriveCount * roundSeconds)
                || (tiltDriveCount > 0 && tiltDrives * daySeconds > tiltDriveCount * roundSeconds);
        }

        private static PTZInfo GetPreset(PTZInfo[] presets, int presetNumber)
        {
            return (0 < presetNumber && presetNumber <= presets.Length) ? presets[presetNumber - 1] : null;
        }

        private static TourMember[] ParsePTZ(string[] tourScheduleInfo)
        {
            TourMember[] tour = new TourMember[tourScheduleInfo.Length];

            for (int scheduleIdx = 0; scheduleIdx < tourScheduleInfo.Length; scheduleIdx++)
            {
                tour[scheduleIdx] = new TourMember();
                // A stop that does not split into exactly three parts stays as a default
                // TourMember in the array.
                string[] schedule = tourScheduleInfo[scheduleIdx].Split(new[] { ':' });
                if (schedule != null && schedule.Length == 3)
                {
                    tour[scheduleIdx].PresetNumber = Int32.Parse(schedule[0]);

                    // The speed byte packs pan-tilt speed in the high nibble and zoom speed in the
                    // low nibble; for 0x73 (115) the pan-tilt speed is 7.
                    byte highPanTiltSpeed = Byte.Parse(schedule[1]);
                    tour[scheduleIdx].RealPanTiltSpeed = highPanTiltSpeed >> 4;

                    byte lowZoomSpeed = Byte.Parse(schedule[1]);
                    // Shifting left on a byte drops the high nibble, leaving the zoom speed after
                    // the right shift; 0x73 becomes 0x30, giving 3.
                    lowZoomSpeed <<= 4;
                    tour[scheduleIdx].RealZoomSpeed = lowZoomSpeed >> 4;

                    tour[scheduleIdx].PauseTimePTZ = Int32.Parse(schedule[2]);
                }
            }
            return tour;
        }

        private static TourMember[] ParseFix(string[] tourScheduleInfo)
        {
            TourMember[] tour = new TourMember[tourScheduleInfo.Length];

            for (int scheduleIdx = 0; scheduleIdx < tourScheduleInfo.Length; scheduleIdx++)
            {
                tour[scheduleIdx] = new TourMember();
                string[] schedule = tourScheduleInfo[scheduleIdx].Split(new[] { ':' });
                if (schedule != null && schedule.Length == 3)
                {
                    tour[scheduleIdx].PresetNumber = Int32.Parse(schedule[0]);
                    // The speed setter discards the value, so MoveSpeed ends up 0.
                    tour[scheduleIdx].MoveSpeed = Byte.Parse(schedule[1]);
                    tour[scheduleIdx].PauseTimeFix = Int32.Parse(schedule[2]);
                }
            }
            return tour;
        }
    }
}
