/*
 * Holds one set of log filter criteria and tests LogData entries against them in IsInFilter. The
 * checks run in a fixed order: first either a case-insensitive code prefix test or a level and
 * module bit test, chosen by LogType; then an optional start-time bound; then an optional end-time
 * bound. Any failed step returns false. The constructor's defaults disable every test, so a new
 * instance accepts any entry. Level and module strings are mapped to bit flags, so one filter can
 * allow several at once.
 */
using System;

namespace Selnevel.SXGATools.Log
{
    /// <summary>
    /// ログのフィルタ情報
    /// </summary>
    public class FilterInfo
    {
        public FilterInfo()
        {
            this.LogType = LogTypeEnum.TypeFilterNone;
            this.LogLevel = LogLevelEnum.Undefine;
            this.LogModule = LogModuleEnum.Undefine;
            this.LogCode = string.Empty;
            this.HaveStartDateAndTime = false;
            this.StartDateAndTime = string.Empty;
            this.HaveEndDateAndTime = false;
            this.EndDateAndTime = string.Empty;
        }

        /// <summary>
        /// Selects the first check: TypeFilterNone skips the code, level and module tests,
        /// TypeFilterCode compares codes, and any other value tests level and module.
        /// </summary>
        public LogTypeEnum LogType { get; set; }

        /// <summary>
        /// ログレベル
        /// </summary>
        [FlagsAttribute]
        public enum LogLevelEnum
        {
            /// <summary>
            /// Single-bit values let a filter allow several levels, e.g. Error | Warning = 3;
            /// Undefine (0) in the filter disables the level test.
            /// </summary>
            Undefine = 0,		// 不明
            Error =			(1 << 0),		// エラー
            Warning =       (1 << 1),		// Warning
            Information =    (1 << 2),		// 通常
        }

        /// <summary>
        /// ログの種類
        /// </summary>
        [FlagsAttribute]
        public enum LogModuleEnum
        {
            /// <summary>
            /// Bit values combine as in LogLevelEnum; an entry's module comes from the first
            /// character of its log code.
            /// </summary>
            Undefine = 0,		// 不明
            Application =       (1 << 0),		// Application
            HttpServer =        (1 << 1),		// HTTP Server
            System =			(1 << 2),		// System
        }

        /// <summary>
        /// フィルタの種類
        /// </summary>
        public enum LogTypeEnum
        {
            TypeFilterNone = 0,
            TypeFilterType = 1,
            TypeFilterCode = 2,
        }

        /// <summary>
        /// ログレベル
        /// </summary>
        public LogLevelEnum LogLevel { get; set; }

        /// <summary>
        /// ログの種類
        /// </summary>
        public LogModuleEnum LogModule { get; set; }

        /// <summary>
        /// ログコード
        /// </summary>
        public String LogCode { get; set; }

        /// <summary>
        /// ログの開始日時の指定有無
        /// </summary>
        public Boolean HaveStartDateAndTime { get; set; }

        /// <summary>
        /// ログの開始日時
        /// </summary>
        public String StartDateAndTime { get; set; }

        /// <summary>
        /// ログの終了日時の指定有無
        /// </summary>
        public Boolean HaveEndDateAndTime { get; set; }

        /// <summary>
        /// ログの終了日時
        /// </summary>
        public String EndDateAndTime { get; set; }

        /// <summary>
        /// このフィルタ情報に当てはまるか判定
        /// ※ログデータに情報が欠落している場合、判定NGとなるので条件にない場合は初期値を設定する
        /// </summary>
        /// <param name="logData">判定するログデータ</param>
        /// <returns>全て一致する場合はTrue、それ以外False</returns>
        public Boolean IsInFilter(LogData logData)
        {
            if (this.LogType != LogTypeEnum.TypeFilterNone)
            {
                // コードのチェック
                if (this.LogType == LogTypeEnum.TypeFilterCode)
                {
                    // 情報がない場合、エラー
                    if( logData.LogCode.Length == 0 )
                    {
                        // An entry without a code fails both the code test and the level/module
                        // test.
                        return false;
                    }

                    // 指定されたフィルタ情報のコード数、文字列を比較
                    int logCodeCount = this.LogCode.Length;
                    // Compares only the first LogCode.Length characters, ignoring case, so the
                    // filter acts as a prefix. For example, "a1" matches "A123", an empty filter
                    // code matches any non-empty code, and a code shorter than the filter fails.
                    if (String.Compare(logData.LogCode, 0, this.LogCode, 0, logCodeCount, true) != 0)
                    {
                        return false;
                    }
                }
                else
                {
                    // 情報がない場合、エラー
                    if( logData.LogCode.Length == 0 )
                    {
                        return false;
                    }

                    // レベルのチェック
                    if (this.LogLevel != LogLevelEnum.Undefine)
                    {
                        LogLevelEnum level = GetLevelByte(logData.LogLevel);
                        // An unrecognised level string maps to Undefine (0), which fails any level
                        // filter; e.g. "War" gives Warning (2), and 2 & 3 passes a filter of Error
                        // | Warning.
                        if ((level & this.LogLevel) == 0)
                        {
                            return false;
                        }
                    }

                    // モジュールのチェック
                    if (this.LogModule != LogModuleEnum.Undefine)
                    {
                        // The first character exists because empty codes returned above; an
                        // unmapped letter gives Undefine and fails the module filter.
                        LogModuleEnum module = GetModuleByte(logData.LogCode.Substring(0, 1));
                        if ((module & this.LogModule) == 0)
                        {
                            return false;
                        }
                    }
                }
            }

            // データチェックは情報補正後に行う
            string strLogTime = logData.LogDateAndTime;
            if( this.HaveStartDateAndTime == true )
            {
                if (strLogTime.Length == 0)
                {
                    return false;
                }

                // 情報チェック
                bool isCorrect = LogUtility.IsCorrectTimeFormat(ref strLogTime);
                // IsCorrectTimeFormat takes strLogTime by ref, and the bound is compared with the
                // string as it leaves that call; a time it rejects fails the filter.
                if (isCorrect == false)
                {
                    return false;
                }

                // Bounds are plain string comparisons, so both sides must share one sortable
                // format; an entry equal to the start passes, and an earlier one fails.
                if (this.StartDateAndTime.CompareTo(strLogTime) > 0)
                {
                    return false;
                }
            }

            // Reloaded from the entry so the end check starts from the raw value, not the one left
            // by the start check.
            strLogTime = logData.LogDateAndTime;
            if (this.HaveEndDateAndTime == true)
            {
                if (logData.LogDateAndTime.Length == 0)
                {
                    return false;
                }

                // 情報チェック
                bool isCorrect = LogUtility.IsCorrectTimeFormat(ref strLogTime);
                if (isCorrect == false)
                {
                    return false;
                }

                // An entry later than EndDateAndTime fails; an entry equal to it passes.
                if (this.EndDateAndTime.CompareTo(strLogTime) < 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ログレベル文字列からログレベルを取得
        /// </summary>
        /// <param name="levelStr">レベル文字列</param>
        /// <returns>ログレベル</returns>
        private LogLevelEnum GetLevelByte(string levelStr)
        {
            // Exact, case-sensitive match against the LogComConst level strings; anything else,
            // including LEVEL_UNDEF, gives Undefine.
            switch (levelStr)
            {
                case LogComConst.LEVEL_ERR:
                    return LogLevelEnum.Error;

                case LogComConst.LEVEL_WARN:
                    return LogLevelEnum.Warning;

                case LogComConst.LEVEL_INFO:
                    return LogLevelEnum.Information;
            }

            return LogLevelEnum.Undefine;
        }

        /// <summary>
        /// モジュール文字列からログの種類を取得
        /// </summary>
        /// <param name="moduleStr">モジュール文字列</param>
        /// <returns>ログの種類</returns>
        private LogModuleEnum GetModuleByte(string moduleStr)
        {
            // Only these single uppercase letters are mapped; lowercase or other letters give
            // Undefine.
            switch (moduleStr)
            {
                case "A":
                case "B":
                case "C":
                case "V":
                case "W":
                case "O":
                case "R":
                case "U":
                case "M":
                    return LogModuleEnum.Application;

                case "H":
                    return LogModuleEnum.HttpServer;

                case "S":
                case "I":
                    return LogModuleEnum.System;
            }

            return LogModuleEnum.Undefine;
        }
    }
}
