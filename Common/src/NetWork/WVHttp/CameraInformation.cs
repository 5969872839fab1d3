/*
 * Holds the item values of one info.cgi response as text, each paired with its operator, and
 * converts a value to the requested type only when it is read. SetValue is the only writer of both
 * dictionaries and always writes them together, so a name found in values is also in operators.
 * Readers get null for absent or unconvertible items. Conversion uses the invariant culture, so
 * results do not depend on regional settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace Selnevel.Common.NetWork.WVHttp
{
    /// <summary>
    /// カメラ情報 (info.cgi の1回の応答に含まれたアイテムの値と、その変化を起こした操作者)
    /// </summary>
    public class CameraInformation
    {
        /// <summary>
        /// カメラ情報取得完了デリゲート
        /// </summary>
        public delegate void InfoCompletedDelegate(CameraInformation cameraInformation);

        /// <summary>
        /// 値を変えた操作者
        /// Invalid: 初めて受けた値 / Initial(UpdateByNoOperation): 前回から変化なし /
        /// ThisNetwork: このマネージャの制御による変化 / Other: それ以外の変化
        /// </summary>
        public enum CameraOperator
        {
            Invalid = 0,
            /// <summary>
            /// Aliases share a value: Initial equals UpdateByNoOperation, and ThisNetwork, Gui and
            /// CameraApi are all 2. Comparisons cannot tell aliases apart.
            /// </summary>
            Initial = 1, UpdateByNoOperation = 1,
            ThisNetwork = 2, Gui = 2, CameraApi = 2,
            Joystick = 3,
            Admin = 4,
            Other = 5,
        }

        /// <summary>
        /// 取得するカメラ情報の種類
        /// </summary>
        public enum CameraInformationType
        {
            /// <summary>
            /// Every name is 0, so all four are the same value.
            /// </summary>
            UserSetting = 0, CIFULL = 0, Info = 0, Mode_ChangeEvents = 0,
        }

        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly Dictionary<string, CameraOperator> operators = new Dictionary<string, CameraOperator>();

        /// <summary>
        /// A repeated name overwrites both the earlier value and its operator.
        /// </summary>
        internal void SetValue(string name, string value, CameraOperator cameraOperator)
        {
            this.values[name] = value;
            this.operators[name] = cameraOperator;
        }

        /// <summary>
        /// アイテムの値を型に変換して返す
        /// </summary>
        /// <param name="name">アイテム名</param>
        /// <param name="type">int, string, bool, double, Size ("WxH"), Rect (4つの数値)</param>
        /// <param name="cameraOperator">操作者</param>
        /// <returns>値。無い/変換できない場合は null</returns>
        public object GetLastCameraInformation(string name, Type type, out CameraOperator cameraOperator)
        {
            string text;
            // An absent or null name also yields Invalid, the same value used for a first-received
            // item. To detect absence, check the returned null, not the operator.
            cameraOperator = CameraOperator.Invalid;
            if ((name == null) || !this.values.TryGetValue(name, out text))
            {
                return null;
            }
            cameraOperator = this.operators[name];
            // The operator is returned even when conversion then fails and the value is null.
            return Convert(text, type);
        }

        /// <summary>
        /// 複数アイテムの値を返す (順は names と同じ)
        /// </summary>
        public object[] GetLastCameraInformationArray(string[] names, Type[] types, out CameraOperator[] cameraOperators)
        {
            // names and types are walked in parallel, so types must have at least as many entries
            // as names.
            object[] result = new object[names.Length];
            cameraOperators = new CameraOperator[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                result[i] = this.GetLastCameraInformation(names[i], types[i], out cameraOperators[i]);
            }
            return result;
        }

        internal static object Convert(string text, Type type)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            try
            {
                if (type == typeof(string))
                {
                    return text;
                }
                if (type == typeof(int))
                {
                    // NumberStyles.Integer allows a sign and surrounding white space but no group
                    // separators, so "1,000" fails and gives null.
                    return int.Parse(text, NumberStyles.Integer, invariant);
                }
                if (type == typeof(double))
                {
                    return double.Parse(text, NumberStyles.Float, invariant);
                }
                if (type == typeof(bool))
                {
                    // Never null: "1", or "on" or "true" in any case, give true. "0", "off" and
                    // any other text give false.
                    return (text == "1") || text.Equals("on", StringComparison.OrdinalIgnoreCase) || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                }
                // Any mix of x, comma and colon separates the numbers. "640x480" gives Size(640,
                // 480), and "0,0,640,480" gives a Rect with x 0, y 0, width 640 and height 480. A
                // wrong count falls through to ChangeType.
                string[] numbers = text.Split(new char[] { 'x', ',', ':' }, StringSplitOptions.RemoveEmptyEntries);
                if ((type == typeof(Size)) && (numbers.Length == 2))
                {
                    return new Size(double.Parse(numbers[0], invariant), double.Parse(numbers[1], invariant));
                }
                if ((type == typeof(Rect)) && (numbers.Length == 4))
                {
                    return new Rect(double.Parse(numbers[0], invariant), double.Parse(numbers[1], invariant),
                        double.Parse(numbers[2], invariant), double.Parse(numbers[3], invariant));
                }
                // Other types go through IConvertible. For Size or Rect with the wrong number
                // count this throws InvalidCastException and so yields null.
                return System.Convert.ChangeType(text, type, invariant);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }
    }
}
