using System;
using static Selnevel.Common.NetWork.ConnectionData;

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
