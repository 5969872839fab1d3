using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Selnevel.Common.Tools;

namespace Selnevel.Intelligent.Util
{
    /// <summary>
    /// Class UtilConverter.
    /// </summary>
    public class UtilConverter
    {
        #region Methods

        /// <summary>
        /// Rounds to integer.
        /// </summary>
        /// <param name="coord">The coordinate.</param>
        /// <returns>System.Int32.</returns>
        public static int RoundToInt(double coord)
        {
            // The value is scaled to hundredths before rounding, so 12.345 becomes 1234. Rounding
            // is the default banker's rounding.
            return (int)Math.Round(coord * 100);
        }

        /// <summary>
        /// To the point list.
        /// </summary>
        /// <param name="pointString">The point string.</param>
        /// <returns>List&lt;Point&gt;.</returns>
        public static List<System.Windows.Point> ToPointList(string pointString)
        {
            var list = new List<System.Windows.Point>();
            // The expected format is "x:y,x:y". An item without a colon throws an
            // IndexOutOfRangeException, and an empty string yields one item that fails in the same
            // way.
            var arry = pointString.Split(',');
            foreach (var item in arry)
            {
                // The parse helper's behaviour on bad numbers comes from DoubleForVBAdminTools.
                var xy = item.Split(':');
                var x = Selnevel.Common.Tools.DoubleForVBAdminTools.Parse(xy[0]);
                var y = Selnevel.Common.Tools.DoubleForVBAdminTools.Parse(xy[1]);
                var p = new System.Windows.Point(x, y);
                list.Add(p);
            }
            return list;
        }

        /// <summary>
        /// CLTInt位置調整
        /// 値を渡すと値に応じてデシマルカウントを返却する。
        /// ※現行のコードのままの入力を変更なく保持
        /// </summary>
        /// <param name="inputValue">var str.</param>
        /// <param name="convertValue">The convert value.</param>
        /// <param name="decimalCnt">The decimal count.</param>
        public static void ConvertToIntValue(string inputValue, ref int convertValue, ref int decimalCnt)
        {
            // The result is an integer scaled by 10 to the power decimalCnt. For example "12.5"
            // gives 125 with a count of 1, and "3.456" gives 346 with a count of 2.
            double temp = 0;
            // Set Default
            convertValue = 0;
            decimalCnt = 0;
            // Special Case
            var items = inputValue.Split('.');
            // With no dot, the input is parsed as an integer; text that does not parse leaves 0.
            // An empty string also stays 0 with a count of 0.
            if (items.Count() == 1)
            {
                if (items[0].Length == 0)
                {
                    // Exception Case
                }
                else
                {
                    int.TryParse(inputValue, out convertValue);
                }
            }
            else if (items.Count() == 2)
            {
                // More than two decimal places are truncated to two before rounding, so "1.239"
                // becomes "1.23" and then 123.
                if (items[1].Length > 2)
                {
                    string tmp = items[0] + '.' + items[1].Substring(0, 2);
                    DoubleForVBAdminTools.TryParse(tmp, ref temp);
                    convertValue = (int)Math.Round(temp * 100, MidpointRounding.AwayFromZero);
                    decimalCnt = 2;
                }
                else if (items[1].Length < 1)
                {
                    int.TryParse(items[0], out convertValue);
                }
                else
                {
                    DoubleForVBAdminTools.TryParse(inputValue, ref temp);
                    // The decimal places are counted from the parsed value's text, so "2.50"
                    // becomes 2.5, which counts as one digit and gives 25 with a count of 1.
                    var dotIndex = temp.ToString().IndexOf('.');
                    if (dotIndex == -1)
                    {
                        int.TryParse(items[0], out convertValue);
                    }

                    // When the parsed value has no dot, dotIndex is -1 and Substring(0) is the
                    // whole number string, so the length test then depends on how many digits that
                    // string has.
                    if (temp.ToString().Substring(dotIndex + 1).Length == 1)
                    {
                        // Values outside 0..100 keep only their integer part, with decimalCnt left
                        // at 0.
                        if (temp < 0 || temp > 100)
                        {
                            int.TryParse(items[0], out convertValue);
                        }
                        else
                        {
                            convertValue = (int)Math.Round(temp * 10, MidpointRounding.AwayFromZero);
                            decimalCnt = 1;
                        }

                    }
                    else if (temp.ToString().Substring(dotIndex + 1).Length == 2)
                    {
                        if (temp < 0 || temp > 100)
                        {
                            int.TryParse(items[0], out convertValue);
                        }
                        else
                        {
                            convertValue = (int)Math.Round(temp * 100, MidpointRounding.AwayFromZero);
                            decimalCnt = 2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convert to bool value.
        /// </summary>
        /// <param name="nullableBool">The nullable bool.</param>
        /// <returns>bool.</returns>
        /// <seealso cref="System.Windows.Controls.Primitives.ToggleButton.IsChecked" />
        public static bool ConvertToBool(bool? nullableBool)
        {
            // A null value counts as false, the same as an unchecked ToggleButton.IsChecked.
            bool BoolValue = false;

            if (!nullableBool.HasValue)
            {
                BoolValue = false;
            }
            else
            {
                BoolValue = (bool)nullableBool;
            }

            return BoolValue;
        }

        /// <summary>
        /// Rounds the value maximum.
        /// </summary>
        /// <param name="maxValue">The maximum value.</param>
        /// <param name="targetValue">The target value.</param>
        /// <seealso cref="RoundValueMin(int, int)" />
        /// <returns>An int.</returns>
        public static int RoundValueMax(int maxValue, int targetValue)
        {
            // This returns the smaller of the two values, so despite the name it rounds nothing.
            if (maxValue >= targetValue)
            {
                return targetValue;
            }
            else
            {
                return maxValue;
            }
        }

        /// <summary>
        /// Rounds the value maximum.
        /// </summary>
        /// <param name="maxValue">The maximum value.</param>
        /// <param name="targetValue">The target value.</param>
        /// <param name="isRounded">if set to <c>true</c> [is rounded].</param>
        /// <seealso cref="RoundValueMin(double, double, out bool)" />
        /// <returns>A double.</returns>
        public static double RoundValueMax(double maxValue, double targetValue, out bool isRounded)
        {
            var value = targetValue;

            isRounded = false;

            // isRounded is true only when the target was actually clamped. Equal values leave it
            // false.
            if (maxValue < targetValue)
            {
                value = maxValue;
                isRounded = true;
            }

            return value;
        }

        /// <summary>
        /// Rounds the value minimum.
        /// </summary>
        /// <param name="minValue">The minimum value.</param>
        /// <param name="targetValue">The target value.</param>
        /// <seealso cref="RoundValueMax(int, int)" />
        /// <returns>An int.</returns>
        public static int RoundValueMin(int minValue, int targetValue)
        {
            // This returns the larger of the two values.
            if (minValue <= targetValue)
            {
                return targetValue;
            }
            else
            {
                return minValue;
            }
        }

        /// <summary>
        /// Rounds the value minimum.
        /// </summary>
        /// <param name="minValue">The minimum value.</param>
        /// <param name="targetValue">The target value.</param>
        /// <param name="isRounded">if set to <c>true</c> [is rounded].</param>
        /// <seealso cref="RoundValueMax(double, double, out bool)" />
        /// <returns>A double.</returns>
        public static double RoundValueMin(double minValue, double targetValue, out bool isRounded)
        {
            var value = targetValue;

            isRounded = false;

            if (minValue > targetValue)
            {
                value = minValue;
                isRounded = true;
            }

            return value;
        }
        /// <summary>
        /// Gets the angle.
        /// </summary>
        /// <param name="point1">The point1.</param>
        /// <param name="point2">The point2.</param>
        /// <seealso cref="GetRadian(ref Point, ref Point)" />
        /// <returns>System.Double.</returns>
        public static double GetAngle(ref System.Windows.Point point1, ref System.Windows.Point point2)
        {
            // return value.
            double degree;

            // get radian value between 2 points.
            double radian = GetRadian(ref point1, ref point2);

            // calculate degree from radian.
            degree = radian * (180 / Math.PI);

            // return angle value.
            return degree;
        }

        /// <summary>
        /// Get the radian of two points.
        /// </summary>
        /// <param name="point1">first point.</param>
        /// <param name="point2">second point.</param>
        /// <seealso cref="GetAngle(ref Point, ref Point)" />
        /// <returns>System.Double.</returns>
        public static double GetRadian(ref System.Windows.Point point1, ref System.Windows.Point point2)
        {
            // vector x.
            double x = point2.X - point1.X;
            // vector y.
            double y = point2.Y - point1.Y;

            // radian.
            return Math.Atan2(y, x);
        }

        /// <summary>
        /// Gets the point with two indicated points
        /// </summary>
        /// <param name="point1">point1</param>
        /// <param name="point2">point2</param>
        /// <returns>The point between point1 and point2.</returns>
        public static Point GetMidpoint(ref Point point1, ref Point point2)
        {
            // The absolute value only changes the result when the sum of the coordinates is
            // negative. For (-4,0) and (2,0) it gives X=1 rather than -1.
            return new Point() { X = Math.Abs((point1.X + point2.X) / 2.0), Y = Math.Abs((point1.Y + point2.Y) / 2.0) };
        }

        /// <summary>
        /// Cuts of the value between indicated minimum value and maximum value.
        /// </summary>
        /// <param name="min">minimum value.</param>
        /// <param name="max">maximum value.</param>
        /// <param name="value">value want to change.</param>
        public static void CorrectMinMax(int min, int max, ref int value)
        {
            // Clamping takes the max first and the min second, so if min is greater than max the
            // result is max.
            value = Math.Min(Math.Max(value, min), max);
        }

        /// <summary>
        /// Uses to cut off X, Y within indicated range
        /// </summary>
        /// <param name="minX">minimum X</param>
        /// <param name="maxX">maximum X</param>
        /// <param name="minY">miminum Y</param>
        /// <param name="maxY">maximum Y</param>
        /// <param name="newX">X want to change</param>
        /// <param name="newY">Y want to change</param>
        /// <returns>To determine whether X, Y overlaps indicated ranges or not.</returns>
        public static bool RoundXY(  double minX,   double maxX,   double minY,   double maxY,
                                   ref double newX, ref double newY)
        {
            bool isRounded = false;
            bool temp = false;

            // The min clamp is applied before the max clamp on each axis, so with inverted bounds
            // the max wins. The returned flag is true if any of the four clamps changed a value.
            newX = UtilConverter.RoundValueMin(minX, newX, out temp);
            isRounded |= temp;
            newX = UtilConverter.RoundValueMax(maxX, newX, out temp);
            isRounded |= temp;

            newY = UtilConverter.RoundValueMin(minY, newY, out temp);
            isRounded |= temp;
            newY = UtilConverter.RoundValueMax(maxY, newY, out temp);
            isRounded |= temp;

            return isRounded;
        }
        #endregion
    }
}
