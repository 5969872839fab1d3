/*
 * Turns a ControlCameraParameter into control.cgi query items and copies response items back onto
 * the parameter. Unset values carry sentinels: int.MinValue for numbers, a negative value for
 * enums, and null, empty or "None" for text. The Add overloads skip all of these, so only set
 * values are sent. Movement items use a prefix chosen by WNumber, image items always use "c.1",
 * and day/night memory items are added only for an OperateDayNightCameraControlParameter.
 */
using System;
using System.Collections.Generic;

namespace Selnevel.Common.NetWork.WVHttp
{
    /// <summary>
    /// カメラ制御パラメータを control.cgi のアイテムにする (未設定の値は送らない)
    /// </summary>
    internal static class ControlCameraQuery
    {
        internal static string Get(ControlCameraParameter p)
        {
            List<string> query = new List<string>();
            // WNumber 2 gives items such as "w.2.pan". With WNumber unset they become "c.1.pan".
            string c = (p.WNumber != int.MinValue) ? "w." + p.WNumber : "c.1";
            Add(query, c + ".pan", p.Pan);
            Add(query, c + ".tilt", p.Tilt);
            Add(query, c + ".zoom", p.Zoom);
            Add(query, c + ".pan.speed.mode.dir", p.PanSpeedModeDirection);
            Add(query, c + ".tilt.speed.mode.dir", p.TiltSpeedModeDirection);
            Add(query, c + ".pan.speed.dir", p.PanSpeedDirection);
            Add(query, c + ".tilt.speed.dir", p.TiltSpeedDirection);
            Add(query, c + ".pan.speed.ratio", p.PanSpeedDirectionProportionalToAngle);
            Add(query, c + ".tilt.speed.ratio", p.TiltSpeedDirectionProportionalToAngle);
            Add(query, c + ".zoom.speed.dir", p.ZoomSpeedDirection);
            // Through a ControlCameraParameter reference these read the base-class members, not
            // the ones the day/night subclass hides with new. The subclass values are read below
            // through d.
            Add(query, "c.1.exp", p.Exposure);
            Add(query, "c.1.ae.brightness", p.AEBrightness);
            Add(query, "c.1.me.shutter", p.MESS);
            Add(query, "c.1.me.iris", p.MEIris);
            Add(query, "c.1.me.gain", p.MEGain);
            Add(query, "c.1.shade", p.Shade);
            Add(query, "c.1.shade.param", p.ShadeParam);
            Add(query, "c.1.defog", p.Defog);
            Add(query, "c.1.defog.param", p.DefogParam);
            Add(query, "c.1.focus", p.Focus);
            Add(query, "c.1.focus.value", p.FocusValue);
            Add(query, "c.1.wb", p.WhiteBlance);
            // Sent only when both gains are set, as one item: R 10 and B 20 give
            // "c.1.wb.value=10-20".
            if ((p.WhiteBlanceRGain != int.MinValue) && (p.WhiteBlanceBGain != int.MinValue))
            {
                Add(query, "c.1.wb.value", p.WhiteBlanceRGain + "-" + p.WhiteBlanceBGain);
            }
            Add(query, "c.1.dn", p.DayNight);
            Add(query, "c.1.dn.mode", p.DayNightChange);
            Add(query, "c.1.nr", p.NoiseReduction);
            Add(query, "c.1.ac", p.ApertureCompensation);
            Add(query, "c.1.saturation", p.Saturation);
            Add(query, "c.1.camera", p.ChangeCameraNumber);
            // Without a device number, OutputDeviceControl is not sent.
            if (p.OutputDeviceNumber != int.MinValue)
            {
                Add(query, "o." + p.OutputDeviceNumber, p.OutputDeviceControl);
            }
            Add(query, "r.meta", p.RMeta);
            Add(query, "r.restart", p.RRestart);

            OperateDayNightCameraControlParameter d = p as OperateDayNightCameraControlParameter;
            if (d != null)
            {
                // ParamNum 2 gives the prefix "c.1.memory.2", and an unset ParamNum gives
                // "c.1.memory". The command goes on the prefix itself and the settings on its
                // sub-items.
                string m = "c.1.memory" + ((d.ParamNum != int.MinValue) ? "." + d.ParamNum : string.Empty);
                Add(query, m, d.Command);
                Add(query, m + ".exp", d.Exposure);
                Add(query, m + ".ae.brightness", d.Brightness);
                Add(query, m + ".me.shutter", d.SS);
                Add(query, m + ".me.autoshutter", d.AutoSS);
                Add(query, m + ".photometry", d.Photometry);
                Add(query, m + ".focus", d.Focus);
                Add(query, m + ".wb", d.WhiteBlance);
                Add(query, m + ".shade", d.Shade);
                Add(query, m + ".defog", d.Defog);
                Add(query, m + ".dn", d.DayNight);
                Add(query, m + ".dn.mode", d.DayNightChange);
            }
            // Items keep the order of the Add calls. Example: with only Pan 100 and Tilt -50 set,
            // the result is "&c.1.pan=100&c.1.tilt=-50". With nothing set it is an empty string,
            // so the result can be appended to a query as is.
            return (query.Count == 0) ? string.Empty : "&" + string.Join("&", query);
        }

        /// <summary>
        /// 応答のアイテムを制御結果にする (パン/チルト/ズームと、デイナイトのメモリの内容)
        /// </summary>
        internal static void SetResult(ControlCameraParameter p, List<KeyValuePair<string, string>> items)
        {
            OperateDayNightCameraControlParameter d = p as OperateDayNightCameraControlParameter;
            string c = (p.WNumber != int.MinValue) ? "w." + p.WNumber : "c.1";
            string m = "c.1.memory" + (((d != null) && (d.ParamNum != int.MinValue)) ? "." + d.ParamNum : string.Empty);
            foreach (KeyValuePair<string, string> item in items)
            {
                // The memory prefix is tested first because, with WNumber unset, it also begins
                // with "c.1.". Example with ParamNum 2: "c.1.memory.2.exp" becomes ".exp" and
                // "c.1.pan" becomes ".pan". Keys matching neither prefix stay whole and match no
                // case.
                string name = item.Key.StartsWith(m + ".") ? item.Key.Substring(m.Length) : item.Key.StartsWith(c + ".") ? item.Key.Substring(c.Length) : item.Key;
                int value;
                bool isNumber = int.TryParse(item.Value, out value);
                // Pan, tilt and zoom are stored only when the value parses as an integer.
                if (isNumber && (name == ".pan"))
                {
                    p.ResultPan = value;
                }
                else if (isNumber && (name == ".tilt"))
                {
                    p.ResultTilt = value;
                }
                else if (isNumber && (name == ".zoom"))
                {
                    p.ResultZoom = value;
                }
                else if ((d != null) && item.Key.StartsWith(m + "."))
                {
                    switch (name)
                    {
                        case ".exp": d.Exposure = Parse(item.Value, d.Exposure); break;
                        case ".ae.brightness": d.Brightness = isNumber ? value : d.Brightness; break;
                        case ".me.shutter": d.SS = isNumber ? value : d.SS; break;
                        case ".me.autoshutter": d.AutoSS = isNumber ? value : d.AutoSS; break;
                        case ".me.iris": d.MEIris = isNumber ? value : d.MEIris; break;
                        case ".me.gain": d.MEGain = isNumber ? value : d.MEGain; break;
                        case ".photometry": d.Photometry = Parse(item.Value, d.Photometry); break;
                        case ".focus": d.Focus = Parse(item.Value, d.Focus); break;
                        case ".focus.value": d.FocusValue = isNumber ? value : d.FocusValue; break;
                        case ".wb": d.WhiteBlance = Parse(item.Value, d.WhiteBlance); break;
                        case ".wb.value":
                            // A value such as "10-20" sets R 10 and B 20. Any other number of
                            // parts leaves both gains unchanged.
                            string[] gains = item.Value.Split('-');
                            d.WhiteBlanceRGain = (gains.Length == 2) && int.TryParse(gains[0], out value) ? value : d.WhiteBlanceRGain;
                            d.WhiteBlanceBGain = (gains.Length == 2) && int.TryParse(gains[1], out value) ? value : d.WhiteBlanceBGain;
                            break;
                        case ".shade": d.Shade = Parse(item.Value, d.Shade); break;
                        case ".shade.param": d.ShadeParam = isNumber ? value : d.ShadeParam; break;
                        case ".defog": d.Defog = Parse(item.Value, d.Defog); break;
                        case ".defog.param": d.DefogParam = isNumber ? value : d.DefogParam; break;
                        case ".dn": d.DayNight = Parse(item.Value, d.DayNight); break;
                        case ".dn.mode": d.DayNightChange = Parse(item.Value, d.DayNightChange); break;
                        case ".nr": d.NoiseReduction = isNumber ? value : d.NoiseReduction; break;
                        case ".ac": d.ApertureCompensation = isNumber ? value : d.ApertureCompensation; break;
                        case ".saturation": d.Saturation = isNumber ? value : d.Saturation; break;
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive, so "manual" sets Manual, and Enum.TryParse also accepts numeric text
        /// such as "1". Text it rejects keeps the current value.
        /// </summary>
        private static T Parse<T>(string text, T current) where T : struct
        {
            T value;
            return Enum.TryParse(text, true, out value) ? value : current;
        }

        private static void Add(List<string> query, string name, string text)
        {
            // Skips unset text. The value is percent-encoded; the name is not.
            if (!string.IsNullOrEmpty(text) && (text != "None"))
            {
                query.Add(name + "=" + Uri.EscapeDataString(text));
            }
        }

        private static void Add(List<string> query, string name, int value)
        {
            if (value != int.MinValue)
            {
                query.Add(name + "=" + value);
            }
        }

        private static void Add(List<string> query, string name, Enum mode)
        {
            // Unset enums hold a negative value such as -1, so only values of zero and above are
            // sent.
            if (Convert.ToInt64(mode) >= 0)
            {
                query.Add(name + "=" + WVHttpRequest.CameraText(mode));
            }
        }
    }
}
