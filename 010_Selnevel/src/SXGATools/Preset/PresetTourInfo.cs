/*
 * Turns a two-element text record into a PresetTourInfo. The first element is an integer for
 * AutoPresetTour. The second is a comma-separated list of tour stops, each written as
 * number:speed:pause. Each stop becomes a PresetTourMember, whose setters clamp the speeds and
 * pause time as they are stored. Empty parts are left at their defaults without being reported,
 * but non-numeric text makes int.Parse or byte.Parse throw.
 */
using System;

namespace Selnevel.SXGATools.Preset
{
    /// <summary>
    /// プリセットツアー情報を管理するクラス
    /// </summary>
    public class PresetTourInfo
    {
        /// <summary>
        /// AutoPresetTour設定情報プロパティ
        /// </summary>
        public int AutoPresetTour { get; set; }

        /// <summary>
        /// プリセットツアー情報（登録情報）プロパティ
        /// </summary>
        public PresetTourMember[] PresetTourSchedule { get; set; }

        /// <summary>
        /// プリセットツアー情報の静的なパースメソッド
        /// </summary>
        /// <param name="informations">プリセットツアー情報の配列</param>
        /// <returns>実体</returns>
        public static PresetTourInfo Parse(string[] informations)
        {
            // This object is returned even when the input is null or not exactly two elements
            // long. Callers then get AutoPresetTour 0 and a null PresetTourSchedule, so they must
            // check the schedule for null.
            PresetTourInfo presetTourStatus = new PresetTourInfo();

            // プリセットツアー情報の配列がnullでないか、指定した要素数になっているか
            if (informations != null && informations.Length == 2)
            {
                // AutoPresetTour情報が空でない場合にパースする
                if (!string.IsNullOrEmpty(informations[0]))
                {
                    int autoPresetTour = 0;
                    // Non-numeric text throws FormatException here, and nothing in Parse catches
                    // it.
                    autoPresetTour = int.Parse(informations[0]);
                    presetTourStatus.AutoPresetTour = autoPresetTour;
                }

                // PresetTourSchedule情報が空でない場合にパースする
                if (!string.IsNullOrEmpty(informations[1]))
                {
                    // PresetTourScheduleを「,」を区切りにして分割して配列変数に（登録プリセットの数分）
                    string[] presetTourMembers = informations[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    // PresetTourScheduleの分割成功したか
                    if (presetTourMembers != null && presetTourMembers.Length > 0)
                    {
                        // 登録プリセット情報の数だけ実体を作る
                        presetTourStatus.PresetTourSchedule = new PresetTourMember[presetTourMembers.Length];

                        // 配列集合からプリセットツアーメンバーの実体を作り、メンバを登録する
                        for (int i = 0; i < presetTourMembers.Length; i++)
                        {
                            //メンバー（一件分）
                            presetTourStatus.PresetTourSchedule[i] = new PresetTourMember();
                            // An entry that does not split into exactly three parts keeps the
                            // default member created above, with PresetNumber -1 and an empty
                            // name. So the array length always equals the number of non-empty
                            // comma-separated entries.
                            string[] presetTime = presetTourMembers[i].Split(':');
                            if (presetTime != null && presetTime.Length == 3)
                            {
                                int presetNumber = -1;                //プリセットNumber
                                byte presetTimespeed = 0;             //パンチルト、ズームスピード
                                int panTiltSpeed = 0;                 //パンチルトスピード
                                int zoomSpeed = 3;                    //ズームスピード
                                int watchTime = 0;                    //ウォッチタイム

                                //presetNumber
                                presetNumber = int.Parse(presetTime[0]);
                                //PresetNumber
                                presetTourStatus.PresetTourSchedule[i].PresetNumber = presetNumber;

                                //PanTiltSpeed ZoomSpeed
                                presetTimespeed = byte.Parse(presetTime[1]);
                                // The middle field packs both speeds into one byte, and the high
                                // four bits are the pan/tilt speed. For example "35" (0x23) gives
                                // 35 >> 4 = 2.
                                panTiltSpeed = presetTimespeed >> 4;
                                presetTourStatus.PresetTourSchedule[i].RealPanTiltSpeed = panTiltSpeed;
                                // Shifting left by four and truncating to byte drops the high
                                // nibble, and the shift right on the next line leaves only the low
                                // four bits. For 35 that is (byte)560 = 48, then 48 >> 4 = 3,
                                // which RealZoomSpeed stores as its slow value.
                                zoomSpeed = (byte)(presetTimespeed << 4);
                                presetTourStatus.PresetTourSchedule[i].RealZoomSpeed = zoomSpeed >> 4;

                                //PauseTime
                                watchTime = int.Parse(presetTime[2]);
                                // PauseTime clamps to 0–120 and rounds down to a multiple of 5, so
                                // a stored 37 reads back as 35.
                                presetTourStatus.PresetTourSchedule[i].PauseTime = watchTime;
                            }
                        }
                    }
                }
            }
            return presetTourStatus;
        }
    }
}
