using System.Collections;

namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// DayNightFocusInformation class.
    /// Get and save current day night detail information class.
    /// </summary>
    public class DayNightFocusInformation
    {
        #region Constant

        /// <summary>
        /// Day night focus mode parameter key.
        /// </summary>
        public static readonly string PARAM_KEY_MODE = "sr04";

        /// <summary>
        /// Day mode focus position parameter key.
        /// </summary>
        public static readonly string PARAM_KEY_DAY_MODE_POSITION = "sr11";

        /// <summary>
        /// Night mode focus position parameter key.
        /// </summary>
        public static readonly string PARAM_KEY_NIGHT_MODE_POSITION = "sr12";

        /// <summary>
        /// Light key.
        /// </summary>
        public static readonly string PARAM_KEY_LIGHT = "db57-0"; 
        #endregion

        /// <summary>
        /// DayNightFocusModeList enum.
        /// </summary>
        public enum DayNightFocusModeList
        {
            /// <summary>
            /// Default value.
            /// </summary>
            None = 0,

            /// <summary>
            /// One shot AF.
            /// </summary>
            OneShotAF,

            /// <summary>
            /// Register focus position.
            /// </summary>
            RegisterFocusPosition
        }

        /// <summary>
        /// DayNightLightList enum.
        /// </summary>
        public enum DayNightLightList
        {
            /// <summary>
            /// Default value.
            /// </summary>
            None = 0,

            /// <summary>
            /// Uses this light option when shooting with white light source such as the Fluorescent light.
            /// </summary>
            Fluorescent = 1,

            /// <summary>
            /// Uses this light option when shooting with the white light source such as the halogen light bulbs.
            /// </summary>
            Incandescent = 2,

            /// <summary>
            /// Uses this light option when shooting with the LED or infrared light source (Wavelength: 900 nm).
            /// </summary>
            Infrared1 = 3,

            /// <summary>
            /// Uses this light option when shooting with the infrared light source (Wavelength: 850 nm).
            /// </summary>
            Infrared2 = 4,

            /// <summary>
            /// Uses this light option when shooting with the infrared light source (Wavelength: 780 nm).
            /// </summary>
            Infrared3 = 5
        }

        /// <summary>
        /// Gets or Sets day night focus mode.
        /// </summary>
        public DayNightFocusModeList DayNightFocusMode { get; set; }

        /// <summary>
        /// Gets or Sets day mode focus position.
        /// </summary>
        public int DayModeFocusPosition { get; set; }

        /// <summary>
        /// Gets or Sets night mode focus position.
        /// </summary>
        public int NightModeFocusPosition { get; set; }

        /// <summary>
        /// Gets or Sets day night light.
        /// </summary>
        public DayNightLightList DayNightLight { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DayNightFocusInformation()
        {
            DayNightFocusMode = DayNightFocusModeList.None;
            DayModeFocusPosition = int.MinValue;
            NightModeFocusPosition = int.MinValue;
            DayNightLight = DayNightFocusInformation.DayNightLightList.None;
        }

        /// <summary>
        /// Parse string arrays to day night focus information.
        /// </summary>
        /// <param name="strInfos">Day night focus string information arrays.</param>
        /// <returns>DayNightFocusInformation</returns>
        public static DayNightFocusInformation Parse( string[] strInfos )
        {
            DayNightFocusInformation dayNightFocusInfo = new DayNightFocusInformation();

            // The mode and both positions are required; with fewer than 3 fields every member
            // keeps its default.
            if( strInfos != null && strInfos.Length >= 3 )
            {
                // The mode code is cast without a range check, so a number outside the enum is
                // stored as an undefined member.
                dayNightFocusInfo.DayNightFocusMode = ( DayNightFocusInformation.DayNightFocusModeList )int.Parse( strInfos[0] );
                // An empty position field keeps the int.MinValue sentinel instead of throwing in
                // int.Parse.
                dayNightFocusInfo.DayModeFocusPosition = string.IsNullOrEmpty( strInfos[1] ) ? int.MinValue : int.Parse( strInfos[1] );
                dayNightFocusInfo.NightModeFocusPosition = string.IsNullOrEmpty( strInfos[2] ) ? int.MinValue : int.Parse( strInfos[2] );

                // The light value is optional; if the fourth field is absent, None (0) remains.
                if( strInfos.Length >= 4 )
                {
                    dayNightFocusInfo.DayNightLight = ( DayNightFocusInformation.DayNightLightList )int.Parse( strInfos[3] );
                }
            }

            return dayNightFocusInfo;
        }

        /// <summary>
        /// Create DayNightFocusInformation based on hash table.
        /// </summary>
        /// <param name="table">Hash table, which key is parameter name, value is parameter value from camera.</param>
        /// <returns>DayNightFocusInformation</returns>
        public static DayNightFocusInformation CreateInstance( Hashtable table )
        {
            // Create instance
            DayNightFocusInformation ret = new DayNightFocusInformation();
            
            // The mode key is required here, since a missing key gives null and int.Parse throws.
            // The position and light keys are optional and leave their defaults when empty.
            if( table != null )
            {
                // set value
                ret.DayNightFocusMode = ( DayNightFocusInformation.DayNightFocusModeList )int.Parse( ( string )table[PARAM_KEY_MODE] );
                if( !string.IsNullOrEmpty( ( string )table[PARAM_KEY_DAY_MODE_POSITION] ) )
                {
                    ret.DayModeFocusPosition = int.Parse( ( string )table[PARAM_KEY_DAY_MODE_POSITION] );
                }
                if( !string.IsNullOrEmpty( ( string )table[PARAM_KEY_NIGHT_MODE_POSITION] ) )
                {
                    ret.NightModeFocusPosition = int.Parse( ( string )table[PARAM_KEY_NIGHT_MODE_POSITION] );
                }
                if( !string.IsNullOrEmpty( ( string )table[PARAM_KEY_LIGHT] ) )
                {
                    // The light code is cast without a range check.
                    ret.DayNightLight = ( DayNightFocusInformation.DayNightLightList )int.Parse( ( string )table[PARAM_KEY_LIGHT] );
                }
                return ret;
            }

            return ret;
        }
    }
}
