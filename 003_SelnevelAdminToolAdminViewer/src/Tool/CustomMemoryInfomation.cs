namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// Auto Control setting for custom memory.
    /// </summary>
    public class CustomMemoryInfomation
    {
        /// <summary>
        /// Gets auto setting Timer length.
        /// </summary>
        public static readonly int TIMER_LENGTH = 4;

        /// <summary>
        /// Gets auto control parameter.
        /// </summary>
        public static readonly string PARAM_AUTO_CONTROL_MODE = "sr01";

        /// <summary>
        /// Gets auto control parameter.
        /// </summary>
        public static readonly string PARAM_AUTO_CONTROL_DAY = "sr02";

        /// <summary>
        /// Gets auto control parameter.
        /// </summary>
        public static readonly string PARAM_AUTO_CONTROL_NIGHT = "sr03";

        /// <summary>
        /// Gets auto control parameter that shows if timer is used or not.
        /// </summary>
        public static readonly string PARAM_AUTO_CONTROL_USE_TIMER = "sm10-{0}";

        /// <summary>
        /// Gets auto control parameter that shows timer hour.
        /// </summary>
        public static readonly string PARAM_AUTO_CONTROL_TIMER_HOUR = "sm11-{0}";

        /// <summary>
        /// Gets auto control parameter that shows timer minute.
        /// </summary>
        public static readonly string PARAM_AUTO_CONTROL_TIMER_MINUTE = "sm12-{0}";

        /// <summary>
        /// Gets auto control parameter that shows custom memory.
        /// </summary>
        public static readonly string PARAM_AUTO_CONTROL_TIMER = "sm95-{0}";

        /// <summary>
        /// Auto Setting controle list
        /// </summary>
        public class AutoSetingControlInfomation : System.ICloneable
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public AutoSetingControlInfomation()
            {
                // The array always has TIMER_LENGTH (4) slots, each starting as a default timer.
                this.memoryTimerList = new CustomMemoryInfomation.CustomMemoryTimer[CustomMemoryInfomation.TIMER_LENGTH];
                for( int i = 0; i < this.memoryTimerList.Length; i++ )
                {
                    this.memoryTimerList[i] = new CustomMemoryInfomation.CustomMemoryTimer();
                }
                this.DayMode = CustomMemoryValue.None;
                this.NightMode = CustomMemoryValue.None;
                this.AutoControl = AutoControlSetting.None;
            }

            /// <summary>
            /// Property : AutoControl
            /// </summary>
            public AutoControlSetting AutoControl { get; set; }

            /// <summary>
            /// Property : DayMode
            /// </summary>
            public CustomMemoryValue DayMode { get; set; }

            /// <summary>
            /// Property : NightMode
            /// </summary>
            public CustomMemoryValue NightMode { get; set; }

            /// <summary>
            /// Property : Timer List
            /// </summary>
            public CustomMemoryTimer[] memoryTimerList { get; set; }

            /// <summary>
            /// Equal
            /// </summary>
            /// <param name="targetObj">Target object.</param>
            /// <returns>bool.</returns>
            public bool IsEqual( AutoSetingControlInfomation targetObj )
            {
                // A null target always counts as different.
                if( targetObj == null )
                {
                    return false;
                }

                bool ret = true;
                if(
                    this.AutoControl != targetObj.AutoControl ||
                    this.DayMode != targetObj.DayMode ||
                    this.NightMode != targetObj.NightMode ||
                    this.memoryTimerList.Length != targetObj.memoryTimerList.Length
                 )
                {
                    ret = false;
                }
                else
                {
                    // Entries are compared field by field, because CustomMemoryTimer does not
                    // override equality.
                    for( int i = 0; i < this.memoryTimerList.Length; i++ )
                    {
                        if(
                            this.memoryTimerList[i].CustomMemory != targetObj.memoryTimerList[i].CustomMemory ||
                            this.memoryTimerList[i].hour != targetObj.memoryTimerList[i].hour ||
                            this.memoryTimerList[i].minite != targetObj.memoryTimerList[i].minite ||
                            this.memoryTimerList[i].IsUsed != targetObj.memoryTimerList[i].IsUsed
                        )
                        {
                            ret = false;
                            break;
                        }
                    }
                }
                return ret;
            }

            /// <summary>
            /// Clone
            /// </summary>
            /// <returns>Cloned object.</returns>
            public object Clone()
            {
                // This is a deep copy: every timer is rebuilt, so editing the clone never changes
                // this instance's timers.
                CustomMemoryInfomation.AutoSetingControlInfomation ret = new AutoSetingControlInfomation();

                ret.AutoControl = AutoControl;
                ret.DayMode = DayMode;
                ret.NightMode = NightMode;
                // The clone keeps the source array's length rather than TIMER_LENGTH.
                ret.memoryTimerList = new CustomMemoryTimer[memoryTimerList.Length];
                for( int i = 0; i < ret.memoryTimerList.Length; i++ )
                {
                    ret.memoryTimerList[i] = new CustomMemoryTimer();
                    ret.memoryTimerList[i].IsUsed = memoryTimerList[i].IsUsed;
                    ret.memoryTimerList[i].hour = memoryTimerList[i].hour;
                    ret.memoryTimerList[i].minite = memoryTimerList[i].minite;
                    ret.memoryTimerList[i].CustomMemory = memoryTimerList[i].CustomMemory;
                }

                return ret;
            }

            /// <summary>
            /// Create instance based on Parameter.
            /// </summary>
            /// <param name="table">Parameters</param>
            /// <returns>AutoSetingControlInfomation</returns>
            public static AutoSetingControlInfomation CreateInstance( System.Collections.Hashtable table )
            {
                CustomMemoryInfomation.AutoSetingControlInfomation ret = new AutoSetingControlInfomation();
                CustomMemoryInfomation.CustomMemoryTimer[] timerList = new CustomMemoryInfomation.CustomMemoryTimer[CustomMemoryInfomation.TIMER_LENGTH];

                for( int i = 0; i < timerList.Length; i++ )
                {
                    timerList[i] = new CustomMemoryInfomation.CustomMemoryTimer();
                    // Keys are built per slot index, for example "sm10-0" through "sm10-3". A
                    // missing key yields null and int.Parse throws, so the table must hold every
                    // key for all four slots.
                    timerList[i].IsUsed = int.Parse( (string)table[string.Format( CustomMemoryInfomation.PARAM_AUTO_CONTROL_USE_TIMER, i )] );
                    timerList[i].hour = int.Parse( (string)table[string.Format( CustomMemoryInfomation.PARAM_AUTO_CONTROL_TIMER_HOUR, i )] );
                    timerList[i].minite = int.Parse( (string)table[string.Format( CustomMemoryInfomation.PARAM_AUTO_CONTROL_TIMER_MINUTE, i )] );
                    timerList[i].CustomMemory = CustomMemoryInfomation.GetCustomMemoryValue( (string)table[string.Format( CustomMemoryInfomation.PARAM_AUTO_CONTROL_TIMER, i )] );
                }
                ret.memoryTimerList = timerList;
                // The mode, day and night keys must also be present and numeric; none of these
                // parses falls back to a default.
                ret.AutoControl = CustomMemoryInfomation.GetAutoControlSetting( (string)table[CustomMemoryInfomation.PARAM_AUTO_CONTROL_MODE] );
                ret.DayMode = CustomMemoryInfomation.GetCustomMemoryValue( (string)table[CustomMemoryInfomation.PARAM_AUTO_CONTROL_DAY] );
                ret.NightMode = CustomMemoryInfomation.GetCustomMemoryValue( (string)table[CustomMemoryInfomation.PARAM_AUTO_CONTROL_NIGHT] );

                return ret;
            }
        }

        /// <summary>
        /// Parse : Parse response data from camera to AutoSetingControlInfomation
        /// </summary>
        /// <param name="infos">Response data</param>
        /// <returns>AutoSetingControlInfomation</returns>
        public static AutoSetingControlInfomation Parse( string[] infos )
        {
            AutoSetingControlInfomation ret = new AutoSetingControlInfomation();

            // Exactly 19 fields are expected: 4 timers with 4 fields each (indices 0 to 15), then
            // the mode, day and night values at 16, 17 and 18. Any other length returns an
            // instance with None values and default timer entries.
            if( infos != null && infos.Length == 19 )
            {
                CustomMemoryTimer[] timerList = new CustomMemoryTimer[TIMER_LENGTH];
                int start = 0;
                // Each timer takes four fields in a fixed order: used flag, hour, minute, then
                // custom memory.
                for( int i = 0; i < timerList.Length; i++ )
                {
                    timerList[i] = new CustomMemoryTimer();
                    timerList[i].IsUsed = int.Parse( infos[start] );
                    start++;
                    timerList[i].hour = int.Parse( infos[start] );
                    start++;
                    timerList[i].minite = int.Parse( infos[start] );
                    start++;
                    timerList[i].CustomMemory = GetCustomMemoryValue( infos[start] );
                    start++;
                }
                ret.memoryTimerList = timerList;
                ret.AutoControl = GetAutoControlSetting( infos[16] );
                ret.DayMode = GetCustomMemoryValue( infos[17] );
                ret.NightMode = GetCustomMemoryValue( infos[18] );
            }

            return ret;
        }

        /// <summary>
        /// Timer contol info.
        /// </summary>
        public class CustomMemoryTimer
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            public CustomMemoryTimer()
            {
                this.CustomMemory = CustomMemoryValue.None;
                // int.MinValue marks an hour or minute that has not been received.
                this.hour = int.MinValue;
                this.minite = int.MinValue;
                this.IsUsed = AUTO_CONTROL_NOT_USED;
            }

            public const int AUTO_CONTROL_USED = 1;

            public const int AUTO_CONTROL_NOT_USED = 0;
            /// <summary>
            /// Property : IsUsed 0 or 1.
            /// </summary>
            public int IsUsed { get; set; }

            /// <summary>
            /// Property : CustomMemory to use.
            /// </summary>
            public CustomMemoryValue CustomMemory { get; set; }

            /// <summary>
            /// Property : hour.
            /// </summary>
            public int hour { get; set; }

            /// <summary>
            /// Property : minite.
            /// </summary>
            public int minite { get; set; }
        }

        /// <summary>
        /// Get Custom Memory Value from code.
        /// </summary>
        /// <param name="value">target code</param>
        /// <returns>CustomMemoryValue</returns>
        private static CustomMemoryInfomation.CustomMemoryValue GetCustomMemoryValue( string value )
        {
            CustomMemoryInfomation.CustomMemoryValue ret = CustomMemoryInfomation.CustomMemoryValue.None;
            // A numeric code outside 0 to 4 maps to None, but a string that is not a number throws
            // in int.Parse.
            switch( int.Parse( value ) )
            {
                case 0:
                    ret = CustomMemoryInfomation.CustomMemoryValue.NotUse;
                    break;
                case 1:
                    ret = CustomMemoryInfomation.CustomMemoryValue.Memory1;
                    break;
                case 2:
                    ret = CustomMemoryInfomation.CustomMemoryValue.Memory2;
                    break;
                case 3:
                    ret = CustomMemoryInfomation.CustomMemoryValue.Memory3;
                    break;
                case 4:
                    ret = CustomMemoryInfomation.CustomMemoryValue.Memory4;
                    break;
                default:
                    ret = CustomMemoryInfomation.CustomMemoryValue.None;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Get Auto control settinf from code.
        /// </summary>
        /// <param name="value">target code</param>
        /// <returns>AutoControlSetting</returns>
        public static CustomMemoryInfomation.AutoControlSetting GetAutoControlSetting( string value )
        {
            CustomMemoryInfomation.AutoControlSetting ret = CustomMemoryInfomation.AutoControlSetting.None;
            // A numeric code outside 0 to 2 maps to None; a string that is not a number throws.
            switch( int.Parse( value ) )
            {
                case 0:
                    ret = CustomMemoryInfomation.AutoControlSetting.NotUse;
                    break;
                case 1:
                    ret = CustomMemoryInfomation.AutoControlSetting.DayNightChenged;
                    break;
                case 2:
                    ret = CustomMemoryInfomation.AutoControlSetting.Timer;
                    break;
                default:
                    ret = CustomMemoryInfomation.AutoControlSetting.None;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Auto control setting.
        /// </summary>
        public enum AutoControlSetting
        {
            /// <summary>
            /// -1 marks a value not yet parsed; the other members match the camera's codes 0 to 2.
            /// </summary>
            None = -1,
            NotUse = 0,
            DayNightChenged = 1,
            Timer = 2
        }

        /// <summary>
        /// Custom Memory value.
        /// </summary>
        public enum CustomMemoryValue
        {
            /// <summary>
            /// -1 marks a value not yet parsed; the other members match the camera's codes 0 to 4.
            /// </summary>
            None = -1,
            NotUse = 0,
            Memory1 = 1,
            Memory2 = 2,
            Memory3 = 3,
            Memory4 = 4
        }
    }
}
