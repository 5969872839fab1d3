/*
 * Implements a label that shows a numeric range as text and can read the numbers back from that
 * text. SetRenge formats min and max into the application resource Other_RengeLabelFormat, falling
 * back to "({0} - {1})", and writes the result to Content. GetRengeString splits Content using the
 * same format, and GetRenge parses the two pieces, so the Content text is the only place the range
 * is kept. Min and Max re-parse Content on every read and return NaN when it does not hold two
 * values.
 */
using System;
using Selnevel.SXGATools.Common.Tools;
using System.Windows.Controls;
using System.Windows;

namespace Selnevel.SXGATools.Mask
{
    /// <summary>
    /// 範囲ラベル
    /// </summary>
    public class RengeLabel : Label
    {
        /// <summary>
        /// 最小値
        /// </summary>
        public double Min
        {
            get
            {
                double min, max;
                if (this.GetRenge(out min, out max))
                    return min;
                else
                    return double.NaN;
            }
        }

        /// <summary>
        /// 最大値
        /// </summary>
        public double Max
        {
            get
            {
                double min, max;
                if (this.GetRenge(out min, out max))
                    return max;
                else
                    return double.NaN;
            }
        }

        /// <summary>
        /// 整数値に制限するフラグ
        /// </summary>
        public bool IsOnlyInteger { get; set; }

        /// <summary>
        /// 範囲を設定
        /// </summary>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        public bool SetRenge(double min, double max)
        {
            try
            {
                string format = "({0} - {1})";
                string minS = string.Empty;
                string maxS = string.Empty;
                try
                {
                    // If the resource lookup fails for any reason, the built-in format stays in
                    // place.
                    format = (string)Application.Current.FindResource("Other_RengeLabelFormat");
                }
                catch { }
                if (this.IsOnlyInteger)
                {
                    // A NaN bound is written as empty text; with IsOnlyInteger the value is
                    // formatted with no decimals, e.g. 2.6 shows as 3.
                    minS = double.IsNaN(min) ? string.Empty : min.ToString("0");
                    maxS = double.IsNaN(max) ? string.Empty : max.ToString("0");
                }
                else
                {
                    // Non-integer values use DoubleForVBAdminTools.ConvertString with true, the
                    // same conversion GetRenge applies when reading values back.
                    minS = double.IsNaN(min) ? @"" : DoubleForVBAdminTools.ConvertString(min, true);
                    maxS = double.IsNaN(max) ? @"" : DoubleForVBAdminTools.ConvertString(max, true);
                }

                this.Content = string.Format(format, minS, maxS);
                return true;
            }
            catch
            {
                // Any failure, such as a format string that string.Format rejects, leaves Content
                // unchanged and returns false.
                return false;
            }
        }

        /// <summary>
        /// 範囲を取得
        /// </summary>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        public bool GetRenge(out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;
            string minS, maxS;
            // A range missing either bound, including one written from NaN, fails here, so
            // GetRenge returns false with both outputs NaN.
            if (!this.GetRengeString(out minS, out maxS))
            {
                return false;
            }
            try
            {
                min = DoubleForVBAdminTools.Parse(minS);
                max = DoubleForVBAdminTools.Parse(maxS);
                // Each parsed value is converted to text and parsed again, so the returned numbers
                // go through the same conversion used for display.
                min = DoubleForVBAdminTools.Parse((DoubleForVBAdminTools.ConvertString(min, true)));
                max = DoubleForVBAdminTools.Parse((DoubleForVBAdminTools.ConvertString(max, true)));
                if (this.IsOnlyInteger)
                {
                    // Values are floored rather than rounded, e.g. 4.7 reads back as 4.
                    min = Math.Floor(min);
                    max = Math.Floor(max);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 範囲を取得
        /// </summary>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        public bool GetRengeString(out string min, out string max)
        {
            min = string.Empty;
            max = string.Empty;
            string format;
            try
            {
                format = "({0} - {1})";
                try
                {
                    format = (string)Application.Current.FindResource("Other_RengeLabelFormat");
                }
                catch { }

                // Formatting with empty values exposes the literal parts of the format; the
                // default gives "( - )", which is split into "(", " - " and ")".
                string sample = string.Format(format, "", "");
                // Only the single first and last characters are taken as the outer delimiters, and
                // a sample shorter than two characters makes Substring throw so the method returns
                // false.
                string[] splitFormat =
                {
                    sample.Substring(0, 1),
                    sample.Substring(1, sample.Length-2),
                    sample.Substring(sample.Length-1),
                };
                string[] index;
                // Content must be a string, since any other content type fails the cast and yields
                // false; empty pieces are dropped, so exactly two non-empty values must remain.
                index = ((string)this.Content).Split(splitFormat, StringSplitOptions.RemoveEmptyEntries);
                if (index.Length != 2)
                {
                    return false;
                }
                min = index[0];
                max = index[1];
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
