/*
 * Shows a numeric range as label text and keeps the numeric bounds so they can be read back.
 * SetRenge formats both values into the "Other_RengeLabelFormat" resource string and stores them.
 * It formats with "0" when IsOnlyInteger is set and with DoubleForVBAdminTools otherwise. Min,
 * Max, GetRenge and GetRengeString all read the stored pair and report nothing unless both bounds
 * are numbers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Mask
{
    /// <summary>
    /// 範囲を表示するラベル。
    /// </summary>
    public class RengeLabel : Label
    {
        /// <summary>
        /// 範囲の小さい値。
        /// </summary>
        public double Min
        {
            get
            {
                double tmp1;
                double tmp2;

                // Min returns NaN if either bound is NaN, not only its own.
                if (GetRenge(out tmp1, out tmp2))
                {
                    return tmp1;
                }
                return double.NaN;
            }
        }

        /// <summary>
        /// 範囲の大きい値。
        /// </summary>
        public double Max
        {
            get
            {
                double tmp1;
                double tmp2;

                if (GetRenge(out tmp1, out tmp2))
                {
                    return tmp2;
                }
                return double.NaN;
            }
        }

        /// <summary>
        /// 表示する値の整数判定
        /// (true = 整数)
        /// (false = 小数 有効桁５桁まで[小数点以下])
        /// </summary>
        public bool IsOnlyInteger { get; set; }

        /// <summary>
        /// 最小範囲と最大範囲をセットする。
        /// </summary>
        /// <param name="min">範囲の小さい値。</param>
        /// <param name="max">範囲の大きい値。</param>
        public bool SetRenge(double min, double max)
        {
            try
            {
                // Any failure inside the try, including a missing resource or a format error,
                // lands in the catch and leaves Content unchanged.
                string format = (string)Application.Current.FindResource("Other_RengeLabelFormat");
                string strMin = string.Empty;
                string strMax = string.Empty;

                if (IsOnlyInteger)
                {
                    // A NaN bound shows as an empty string but is still stored as NaN, so GetRenge
                    // fails afterwards even though the text was updated. Format "0" rounds away
                    // the fraction, for example 12.7 shows as "13".
                    strMin = (double.IsNaN(min)) ? string.Empty : min.ToString("0");
                    strMax = (double.IsNaN(max)) ? string.Empty : max.ToString("0");
                }
                else
                {
                    strMin = Double.IsNaN(min) ? "" : DoubleForVBAdminTools.ConvertString(min, true);
                    strMax = Double.IsNaN(max) ? "" : DoubleForVBAdminTools.ConvertString(max, true);
                }

                Content = string.Format(format, strMin, strMax);
                minimum = min;
                maximum = max;
                return true;
            }
            catch
            {
                // On failure both bounds are reset, so the getters report no range rather than a
                // stale one.
                minimum = double.NaN;
                maximum = double.NaN;
                return false;
            }
        }

        /// <summary>
        /// 最小範囲と最大範囲を取得する。
        /// </summary>
        /// <param name="min">範囲の小さい値。</param>
        /// <param name="max">範囲の大きい値。</param>
        /// <returns>値の取得に成功したらtrueを返す。</returns>
        public bool GetRenge(out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;

            if ((double.IsNaN(minimum)) || (double.IsNaN(maximum)))
            {
                return false;
            }

            min = minimum;
            max = maximum;
            return true;
        }

        /// <summary>
        /// 最小範囲と最大範囲を取得する。
        /// </summary>
        /// <param name="min">範囲の小さい値。</param>
        /// <param name="max">範囲の大きい値。</param>
        /// <returns>値の取得に成功したらtrueを返す。</returns>
        public bool GetRengeString(out string min, out string max)
        {
            min = string.Empty;
            max = string.Empty;

            if ((double.IsNaN(minimum)) || (double.IsNaN(maximum)))
            {
                return false;
            }

            // The flag is passed inverted, so integer mode here goes through ConvertString and not
            // through ToString("0") as in SetRenge. Its text can therefore differ from what the
            // label displays.
            min = DoubleForVBAdminTools.ConvertString(minimum, !this.IsOnlyInteger);
            max = DoubleForVBAdminTools.ConvertString(maximum, !this.IsOnlyInteger);
            return true;
        }

        /// <summary>
        /// NaN marks the range as unset until a successful SetRenge.
        /// </summary>
        private double minimum = double.NaN;
        private double maximum = double.NaN;

        public RengeLabel()
        {
        }
    }
}
