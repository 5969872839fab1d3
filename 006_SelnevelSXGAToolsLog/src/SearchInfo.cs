/*
 * Holds the text and case option for a log search and tests one entry at a time against them;
 * LogListControl.Search calls IsSucceedSearchInLog row by row until one returns true. An entry
 * matches when the text occurs in its code, its message, or a reformatted month/day form of its
 * date.
 */
using System;
using System.Collections;
using System.Text;

namespace Selnevel.SXGATools.Log
{
    public class SearchInfo
    {
        public string SearchStr
        {
            get;
            set;
        }
        public bool MatchCase
        {
            get;
            set;
        }

        public SearchInfo()
        {
            // Starting empty means a default search matches every entry, because any string
            // contains the empty string.
            this.SearchStr = string.Empty;
            this.MatchCase = false;
        }

        // search in logdata
        public bool IsSucceedSearchInLog(LogData logData)
        {
            string forSearchStr = string.Empty;
            string forSearchStrInLogData = string.Empty;
            string datetimeStrForAbb = string.Empty;
            string forSearchStrInDatetime = string.Empty;
            string forSearchStrInLogMessage = string.Empty;

            try
            {
                // change to lower to case-insensitive
                if (!this.MatchCase)
                {
                    // Case-insensitive matching lowers both the search text and the fields using
                    // the current culture's rules.
                    forSearchStr = this.SearchStr.ToLower();
                    forSearchStrInLogData = logData.LogCode.ToLower();
                    forSearchStrInDatetime = logData.LogDateAndTime.ToLower();
                    forSearchStrInLogMessage = logData.LogMessage.ToLower();
                }
                else // case-sensitive
                {
                    forSearchStr = this.SearchStr;
                    forSearchStrInLogData = logData.LogCode;
                    forSearchStrInDatetime = logData.LogDateAndTime;
                    forSearchStrInLogMessage = logData.LogMessage;
                }

                if (forSearchStrInLogData.Contains(forSearchStr))
                {
                    return true;
                }

                if (forSearchStrInLogMessage.Contains(forSearchStr))
                {
                    return true;
                }

                // XXX/XXX---XX:XX:XX.XXX date
                // abbreviation and "/" to data for search 
                if (SearchStr.Length < 15 && logData.LogDateAndTime.Length != 0)
                {
                    StringBuilder sbTemp = new StringBuilder();
                    datetimeStrForAbb = logData.LogDateAndTime.Substring(0, 3);
                    Hashtable monthsTable = new Hashtable();
                    LogUtility.MakeMonthsTable(ref monthsTable);
                    if (monthsTable.ContainsKey(datetimeStrForAbb))
                    {
                        datetimeStrForAbb = monthsTable[datetimeStrForAbb].ToString();
                    }
                    else
                    {
                        datetimeStrForAbb = string.Empty;
                    }
                    sbTemp.Append(datetimeStrForAbb);
                    sbTemp.Append("/");
                    if (logData.LogDateAndTime[4] < '0' || logData.LogDateAndTime[4] > '9')
                    {
                        sbTemp.Append("0");
                        sbTemp.Append(logData.LogDateAndTime.Substring(5, 10));
                    }
                    else
                    {
                        sbTemp.Append(logData.LogDateAndTime.Substring(4, 11));
                    }

                    if (sbTemp.ToString().Contains(forSearchStr))
                    {
                        return true;
                    }
                }
                
            }
            catch (Exception e)
            {
                throw e;
            }

            return false;
        }
    }
}
