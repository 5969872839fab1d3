using System;

namespace Selnevel.SXGATools.Log
{
    public class LogData
    {
        #region Properties
        public enum LogDataSize
        {
            SizeCode = 4,
            SizeTime = 15,
            SizeMsg = 1024,
            SizeMonth = 3,
        };

        public string LogCode
        {
            get;
            set;
        }

        public string LogLevel
        {
            get;
            set;
        }

        public string LogDateAndTime
        {
            get;
            set;
        }

        public string LogMessage
        {
            get;
            set;
        }

        public System.Windows.DataTemplate IconResource
        {
            get;
            set;
        }

        public string IconResourceName
        {
            get;
            set;
        } 
        #endregion

        #region Local variables
        private string logCode = string.Empty;
        #endregion

        #region Constructors
        public LogData()
        {
            this.LogCode = string.Empty;
            this.LogLevel = "Undef";
            this.LogDateAndTime = string.Empty;
            this.LogMessage = string.Empty;
            this.IconResource = null;
        }
        #endregion

        #region Public function
        /**
        @brief Log Data content

        ------------------------------------------------------
        HttpServer INF System Boot 
        AL00 INF [S] April 22 16:15:15 Application Start 
        AF10 INF [S] 2011-08-30 09:47:44 Start Connect Camera.
                        ...	  ...     ...
        ^		^    ^               ^
        pos1    pos2  pos(LogMsg)      Max is 1040.
        <------------LogCode----------->

        *pos1 + 4 == pos2 : data have code, else has no Log Code.
        *pos(LogDateAndTime) == 15: data have date&time, else has no date&time.

        @param strLine, IN, string, the data line of a downloaded file
        */
        public void ProcessDownloadedLogDataLine(string strLine)
        {
            string strTmp = string.Empty;
            string wkln = strLine;
            char[] wkc = { ' ', '\t' };
            strTmp = wkln.TrimEnd(wkc);
            if (strTmp.Length < 21)
            {
                this.LogCode = string.Empty;
                this.LogDateAndTime = string.Empty;
                this.LogMessage = strLine;
                // Log Data not enough 21
            }
            else
            {
                wkln = strLine;
                char[] wkc2 = { ' ', '\t' };
                strTmp = wkln.TrimEnd(wkc2);
                // The code check needs at least 6 characters. The earlier length test of 21
                // guarantees that, so indexing from the end cannot underflow. For example,
                // "...Start(AL00)" gives the code AL00 and strips the final 6 characters.
                if (strTmp[strTmp.Length - 4 - 2] == '(' && strTmp[strTmp.Length - 1] == ')')
                {
                    this.LogCode = strTmp.Substring(strTmp.Length - 4 - 2 + 1, 4);
                    strTmp = strTmp.Substring(0, strTmp.Length - 4 - 2);
                }
                else
                {
                    this.LogCode = string.Empty;
                }

                string strDateTime = string.Empty;
                int splitPos = 0;

                // After the code is removed, strTmp may be shorter than 15 characters, and then
                // Substring throws. The date test receives a copy passed by ref, so any rewrite of
                // it does not touch the stored text.
                strDateTime = strTmp.Substring(0, 15);
                if (LogUtility.IsCorrectTimeFormat(ref strDateTime))
                {
                    this.LogDateAndTime = strTmp.Substring(0, 15);
                    // Text after the first ':' found from index 16, skipping 2 characters, becomes
                    // the message. With no such colon, or with nothing after it, the message falls
                    // back to everything from index 16 onward.
                    splitPos = strTmp.IndexOf(':', 16);
                    if (splitPos < 0)
                    {
                        this.LogMessage = strTmp.Substring(16, (strTmp.Length - 15) - 1);
                    }
                    else if (splitPos + 2 < strTmp.Length)
                    {
                        this.LogMessage = strTmp.Substring(splitPos + 2, strTmp.Length - splitPos - 2);
                    }
                    else
                    {
                        this.LogMessage = strTmp.Substring(16, (strTmp.Length - 15) - 1);
                    }
                }
                else
                {
                    this.LogDateAndTime = string.Empty;
                    this.LogMessage = strTmp;

                    // Substring(16) is "[H] April 22 16:15:15 Application Start "
                    if (strTmp.Substring(0, 15).Equals("--- -- --:--:--"))
                    {
                        splitPos = strTmp.IndexOf(':', 16);
                        if (splitPos < 0)
                        {
                            this.LogMessage = strTmp.Substring(16, (strTmp.Length - 15) - 1);
                        }
                        else if (splitPos + 2 < strTmp.Length)
                        {
                            this.LogMessage = strTmp.Substring(splitPos + 2, strTmp.Length - splitPos - 2);
                        }
                        else
                        {
                            this.LogMessage = strTmp.Substring(16, (strTmp.Length - 15) - 1);
                        }
                    }
                }
            }

            // Level and icon come only from the code. A line without a 4-character code gets
            // "Undef" and keeps its previous IconResourceName.
            string logLevel = string.Empty;
            string logIconSourceName = string.Empty;
            GetLogLevelAndIcon(this.LogCode, ref logLevel, ref logIconSourceName);
            this.LogLevel = logLevel;
            this.IconResourceName = logIconSourceName;
        }

        /**
        @brief Log Data content Local Log part 

        [Format of data line]
        LCCCC <tab> LEVL <tab> YYYY-MM-DD HH:MM:SS <tab> MESSAGE <CR><LF>
        - L : Log Level / 'I'
        - CCCC : Log code / 'AT01'
        - LEVL : Log Level / 'Inf' 'War' 'Err'
        - YYYY-MM-DD HH:MM:SS : Date and time value 
        - MESSAGE : Log message

        @param strLine, IN, string, log message data
        @param errCode, OUT, LogMessageBox.MessageCode, error code
        @return true if the line was parsed
        */
        public bool ProcessLocalFileLogDataLine(string strLine, ref LogMessageBox.MessageCode errCode)
        {
            // Rejects lines longer than 1049 characters. That fits a code, level and 15-character
            // time, each followed by a tab, plus a message of up to 1024 characters.
            if (strLine.Length > 1049)
            {
                errCode = LogMessageBox.MessageCode.Warning_LVFileFormatInvalid;
                return false;
            }

            //------------------------------------------------
            // Log Code
            //------------------------------------------------
            // Search "\t"
            int posFirstTab = strLine.IndexOf('\t', 0);
            // A first tab anywhere other than index 4 is accepted, but the code is then left
            // unchanged, empty by default.
            if (posFirstTab == -1)
            {
                errCode = LogMessageBox.MessageCode.Warning_LVFileFormatInvalid;
                return false;
            }
            else if (posFirstTab == 4)
            {
                // Set Log code
                this.LogCode = strLine.Substring(0, 4);
            }

            //------------------------------------------------
            // Log Level & Icon resource name
            //------------------------------------------------
            // Search next "\t"
            int posSecondTab = strLine.IndexOf('\t', posFirstTab + 1);
            if (posSecondTab == -1)
            {
                errCode = LogMessageBox.MessageCode.Warning_LVFileFormatInvalid;
                return false;
            }
            // The level text is stored as-is. Any value other than Inf, War or Err gets no icon
            // name.
            this.LogLevel = strLine.Substring(posFirstTab + 1, posSecondTab - posFirstTab - 1);
            switch (this.LogLevel)
            {
                case "Inf":
                    this.IconResourceName = "Icon_LogInfo";
                    break;
                case "War":
                    this.IconResourceName = "Icon_LogWarning";
                    break;
                case "Err":
                    this.IconResourceName = "Icon_LogError";
                    break;
                default:
                    this.IconResourceName = string.Empty;
                    break;
            }

            //------------------------------------------------
            // Log Date and Time
            //------------------------------------------------
            // Search next "\t"
            int posThirdTab = strLine.IndexOf('\t', posSecondTab + 1);
            if (posThirdTab == -1)
            {
                errCode = LogMessageBox.MessageCode.Warning_LVFileFormatInvalid;
                return false;
            }
            else if ( posThirdTab - posSecondTab - 1 == 15 )
            {
                this.LogDateAndTime = strLine.Substring(posSecondTab + 1, 15);
            }

            //------------------------------------------------
            // Log message
            //------------------------------------------------
            this.LogMessage = strLine.Substring(posThirdTab + 1, strLine.Length - posThirdTab - 1);

            return true;
        }
        #endregion

        #region Private function

        /// <summary>
        /// The third character of the code gives the level: 1–2 mean warning, 3–5 mean error,
        /// anything else means info. For example, AL00 yields Inf and AT21 would yield War. For
        /// codes of any other length, iconSourceName is left untouched.
        /// </summary>
        private void GetLogLevelAndIcon( string logCode, ref string logLevel, ref string iconSourceName )
        {
            if ( logCode.Length == 4 )
            {
                switch ( logCode[ 2 ] )
                {
                    case '1':
                    case '2':
                        logLevel = "War";
                        iconSourceName = "Icon_LogWarning";
                        break;
                    case '3':
                    case '4':
                    case '5':
                        logLevel = "Err";
                        iconSourceName = "Icon_LogError";
                        break;
                    default:
                        logLevel = "Inf";
                        iconSourceName = "Icon_LogInfo";
                        break;
                }
            }
            else
                logLevel = "Undef";
        }
        #endregion
    }
}
