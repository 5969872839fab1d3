/*
 * Checks a fixed-layout timestamp such as "Mar  5 14:07:09" and, only when every field passes,
 * rewrites the caller's string in place as "03/05 14:07:09". The month abbreviation is turned into
 * a two-digit code through a table filled by MakeMonthsTable. Each numeric field is cut from a
 * fixed offset, scanned for digits, padded to two characters and range-checked by string
 * comparison. An enum for where log data comes from is declared beside it.
 */
using System;
using System.Collections;
using System.Text;

namespace Selnevel.SXGATools.Log
{
    public class LogUtility
    {
        /// <summary>
        /// Fields sit at fixed offsets: month 0-2, day 4-5, hour 7-8, minute 10-11, second 13-14,
        /// so the input needs at least 15 characters or Substring throws. On any false return
        /// timeStr is left as it came in.
        /// </summary>
        public static bool IsCorrectTimeFormat(ref string timeStr)
        {
            string strMM = string.Empty;
            string strDD = string.Empty;
            string strHH = string.Empty;
            string strMin = string.Empty;
            string strSS = string.Empty;

            if (timeStr.Length == 0)
            {
                return false;
            }
            // Hashtable's default key equality is an ordinal string match, so only the exact case
            // "Jan".."Dec" is accepted and "jan" returns false.
            strMM = timeStr.Substring(0, 3);
            Hashtable monthsTable = new Hashtable();
            MakeMonthsTable(ref monthsTable);
            if (monthsTable.ContainsKey(strMM))
            {
                strMM = monthsTable[strMM].ToString();
            }
            else
            {
                return false;
            }

            string strTmp = timeStr.Substring(4, 2);
            // Trimming spaces lets a space-padded single digit through, e.g. " 5" becomes "5" and
            // is padded back to "05" below.
            strDD = strTmp.Trim(new Char[] { ' ' });
            for (int i = 0; i < strDD.Length; ++i)
            {
                if (strDD[i] < '0' || strDD[i] > '9')
                {
                    return false;
                }
            }
            // A zero day is rejected here as a number; the upper bound is checked later by string
            // comparison.
            int nDD = Int32.Parse(strDD);
            if (nDD < 1)
            {
                return false;
            }
            // Padding must happen before the comparison against the maxima, because
            // "5".CompareTo("31") is greater than zero ('5' > '3') and would reject a valid day 5.
            if (strDD.Length == 1)
            {
                strDD = strDD.PadLeft(2, '0');
            }

            strTmp = timeStr.Substring(7, 2);
            strHH = strTmp.Trim(new Char[] { ' ' });
            for (int i = 0; i < strHH.Length; ++i)
            {
                if (strHH[i] < '0' || strHH[i] > '9')
                {
                    return false;
                }
            }
            if (strHH.Length == 1)
            {
                strHH = strHH.PadLeft(2, '0');
            }

            strTmp = timeStr.Substring(10, 2);
            strMin = strTmp.Trim(new Char[] { ' ' });
            for (int i = 0; i < strMin.Length; ++i)
            {
                if (strMin[i] < '0' || strMin[i] > '9')
                {
                    return false;
                }
            }
            if (strMin.Length == 1)
            {
                strMin = strMin.PadLeft(2, '0');
            }

            strTmp = timeStr.Substring(13, 2);
            strSS = strTmp.Trim(new Char[] { ' ' });
            for (int i = 0; i < strSS.Length; ++i)
            {
                if (strSS[i] < '0' || strSS[i] > '9')
                {
                    return false;
                }
            }
            if (strSS.Length == 1)
            {
                strSS = strSS.PadLeft(2, '0');
            }

            // There is no year field, so February always allows 29.
            string strMaxDD;
            switch (strMM)
            {
                case "01":
                case "03":
                case "05":
                case "07":
                case "08":
                case "10":
                case "12":
                    strMaxDD = "31";
                    break;
                case "04":
                case "06":
                case "09":
                case "11":
                    strMaxDD = "30";
                    break;
                case "02":
                    strMaxDD = "29";
                    break;
                default:
                    // Only reached for a month code outside the table; any non-empty day compares
                    // greater than an empty string, so the check below would reject it.
                    strMaxDD = string.Empty;
                    break;
            }
            string strMaxHH = "23";
            string strMaxMinSS = "59";
            // Two-digit digit strings sort like their numbers: "32" vs "31" rejects day 32 in
            // January, and "24" vs "23" rejects hour 24.
            if (strDD.CompareTo(strMaxDD) > 0 || strHH.CompareTo(strMaxHH) > 0
                || strMin.CompareTo(strMaxMinSS) > 0 || strSS.CompareTo(strMaxMinSS) > 0)
            {
                return false;
            }

            StringBuilder timeBuf = new StringBuilder();
            timeBuf.Append(strMM);
            timeBuf.Append("/"); 
            timeBuf.Append(strDD.PadLeft(2,'0'));
            timeBuf.Append(" "); 
            timeBuf.Append(strHH);
            timeBuf.Append(":"); 
            timeBuf.Append(strMin);
            timeBuf.Append(":"); 
            timeBuf.Append(strSS);
            timeStr = timeBuf.ToString();

            return true;
        }
             
        /// <summary>
        /// Hashtable.Add throws on a duplicate key, so the table passed in must not already hold
        /// these abbreviations; IsCorrectTimeFormat passes a new table on each call.
        /// </summary>
        public static void MakeMonthsTable(ref Hashtable monthsTable)
        {
            monthsTable.Add("Jan", "01");
            monthsTable.Add("Feb", "02");
            monthsTable.Add("Mar", "03");
            monthsTable.Add("Apr", "04");
            monthsTable.Add("May", "05");
            monthsTable.Add("Jun", "06");
            monthsTable.Add("Jul", "07");
            monthsTable.Add("Aug", "08");
            monthsTable.Add("Sep", "09");
            monthsTable.Add("Oct", "10");
            monthsTable.Add("Nov", "11");
            monthsTable.Add("Dec", "12");
        }
    }

    public enum LogDataFromEnum
    {
        FromCameraRAM = 0,
        /// <summary>
        /// FromRAM has the same value 0 as FromCameraRAM, so the two compare equal and cannot be
        /// told apart at run time.
        /// </summary>
        FromRAM = FromCameraRAM,
        FromCameraSD = 1,
        FromLocal = 2
    }
}
