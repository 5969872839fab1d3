/*
 * Supplies three orderings for LogData lists: by log code, by timestamp text and by message text.
 * The code and time comparers push entries without a usable value to the end. For example, codes
 * "", "AL00", "AF10" sort as AF10, AL00, "".
 */
using System.Collections;
using System.Collections.Generic;

namespace Selnevel.SXGATools.Log
{
    public class CodeComparer : IComparer<LogData>
    {
        #region CodeComparer::IComparer<LogData> member
        public int Compare(LogData x, LogData y)
        {
            // Two empty codes are equal; an empty code ranks after any non-empty one.
            if (x.LogCode.Length == 0 && y.LogCode.Length == 0)
                return 0;
            if (x.LogCode.Length == 0)
                return 1;
            if (y.LogCode.Length == 0)
                return -1;

            return x.LogCode.CompareTo( y.LogCode );
        }
        #endregion
    }

    public class DateAndTimeComparer : IComparer<LogData>
    {
        #region DateAndTimeComparer::IComparer<LogData> member
        public int Compare(LogData x, LogData y)
        {
            // 共通化のためstringに変換して文字列のソートを行う
            // 非表示の部分も考慮しているので文字数固定は行わない
            string strarg1 = x.LogDateAndTime;
            string strarg2 = y.LogDateAndTime;

            // The strings are passed by ref, so the comparison below uses whatever form
            // IsCorrectTimeFormat leaves them in. Entries failing the check sort last.
            bool blArg1 = LogUtility.IsCorrectTimeFormat( ref strarg1 );
            bool blArg2 = LogUtility.IsCorrectTimeFormat( ref strarg2 );

            if ( !blArg1 && !blArg2 )
                return 0;
            if ( !blArg1 )
                return 1;
            if ( !blArg2 )
                return -1;

            return strarg1.CompareTo( strarg2 );
        }
        #endregion
    }

    public class MessageComparer : IComparer<LogData>
    {
        #region MessageComparer::IComparer<LogData> member
        public int Compare(LogData x, LogData y)
        {
            // Plain culture-sensitive comparison with no special handling of empty messages.
            return x.LogMessage.CompareTo( y.LogMessage );
        }
        #endregion
    }
}
