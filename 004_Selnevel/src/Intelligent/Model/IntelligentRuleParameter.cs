/*
 * Holds one detection rule's settings (name, color, draw mode, region points, per-type thresholds,
 * event actions and passing values) and forwards add, delete, modify and admin-parameter building
 * to an AbstractRuleState that can be swapped. Most property setters ignore an unchanged value and
 * otherwise call ModifyRule on the current state, while Initialize nulls the state first so
 * defaults load without notifications. SetRuleType loads per-type defaults, CorrectValues
 * normalizes a loaded rule per detection type and fits its points to the QVGA or VGA grid picked
 * by the static ReceivingVideoSeriesType, and Equals compares only the fields that matter for the
 * rule's type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using Selnevel.Intelligent.Util;
using Selnevel.Intelligent.View;
using System.Linq;


namespace Selnevel.Intelligent.Model
{
    /// <summary>
    /// Rule setting data for each detection
    /// </summary>
    public class IntelligentRuleParameter : ICloneable, IBuildAdminParameter
    {
        #region "Constant

        /// <summary>
        /// Lower bounds for regionCoveredMin; setDefaultValueObjectTamperDetection reads
        /// REGION_COVERED_MIN_TAMPER_CAM_FIX (5000), while the ObjectRemoval default writes 7000 as
        /// a literal.
        /// </summary>
        public const int REGION_COVERED_MIN = 0;
        public const int REGION_COVERED_MIN_REMOVAL = 8000;
        public const int REGION_COVERED_MIN_REMOVAL_CAM_FIX = 7000;
        public const int REGION_COVERED_MIN_TAMPER = 3000;
        public const int REGION_COVERED_MIN_TAMPER_CAM_FIX = 5000;

        /// <summary>
        /// Lower bounds for objectCoveredMin; the ObjectRemoval default writes the literal 3000,
        /// the same number as OBJECT_COVERED_MIN_REMOVAL_CAM_FIX.
        /// </summary>
        public const int OBJECT_COVERED_MIN = 0;
        public const int OBJECT_COVERED_MIN_REMOVAL = 6500;
        public const int OBJECT_COVERED_MIN_REMOVAL_CAM_FIX = 3000;

        /// <summary>
        /// Lower bounds for objectSizeMin; OBJECT_SIZE_MIN_REMOVAL is the ObjectRemoval default,
        /// and the other types' defaults write 0 directly.
        /// </summary>
        public const int OBJECT_SIZE_MIN = 0;
        public const int OBJECT_SIZE_MIN_REMOVAL = 0;
        public const int OBJECT_SIZE_MIN_TAMPER = 1200;
        public const int OBJECT_SIZE_MIN_TAMPER_CAM_FIX = 0;

        /// <summary>
        /// Defaults for existenceTimeMin: ABANDONED (300) and REMOVAL (90) are both multiples of
        /// EXISTENCE_TIME_MIN_DEFAULT_MULTIPLIER and at least 60, so correctExistenceTimeMin leaves
        /// them unchanged; PRESENCE and the plain minimum give 0.
        /// </summary>
        public const int EXISTENCE_TIME_MIN = 0;
        public const int EXISTENCE_TIME_MIN_ABANDONED = 300;
        public const int EXISTENCE_TIME_MIN_REMOVAL = 90;
        public const int EXISTENCE_TIME_MIN_PRESENCE = 0;
        public const int EXISTENCE_TIME_MIN_TAMPER= 90;
        public const int EXISTENCE_TIME_MIN_TAMPER_CAM_FIX = 0;

        /// <summary>
        /// APPEARANCE_RATIO_MIN (50) is the default for AbandonedObject and ObjectRemoval; presence
        /// and tamper defaults use the two zero-valued constants in this group.
        /// </summary>
        public const int APPEARANCE_RATIO_MIN_PRESENCE = 0;
        public const int APPEARANCE_RATIO_MIN = 50;
        public const int APPEARANCE_RATION_MIN_TAMPER = 90;
        public const int APPEARANCE_RATION_MIN_TAMPER_CAM_FIX = 0;

        /// <summary>
        /// Volume default kept with the other rule constants; nothing in this class reads it.
        /// </summary>
        public const int AUDIO_VOLUME_DEFAULT = 50;

        /// <summary>
        /// OVERLAY_RATIO_SIZE_PRESENCE (2000) is the overlayRatioMin default for ObjectPresence and
        /// AbandonedObject; ObjectRemoval and TamperDetection use the zero default.
        /// </summary>
        public const int OVERLAY_RATIO_SIZE_DEFAULT = 0;
        public const int OVERLAY_RATIO_SIZE_PRESENCE = 2000;

        /// <summary>
        /// Fopft is 1 for TamperDetection and 0 for every other type; both the defaults and the
        /// CorrectValues paths enforce this.
        /// </summary>
        public const int FOPFT_DEFAULT = 0;
        public const int FOPFT_DEFAULT_TAMPER = 1;

        /// <summary>
        /// Step and fallback for correctExistenceTimeMin, which rounds values of 60 or more down to
        /// a multiple of 30 and replaces smaller values with 30.
        /// </summary>
        public const int EXISTENCE_TIME_MIN_DEFAULT_MULTIPLIER = 30;

        /// <summary>
        /// The DEFAULT values are written by Initialize; the INIT values below are written by the
        /// setDefaultValue methods. Both sets are 0 here.
        /// </summary>
        public const int DIRECTION_OF_PASSING_DEFAULT = 0;
        public const int POSITION_OF_PASSING_CRITERIA_DEFAULT = 0;
        public const int TRACKSIZE_DEFAULT = 0;
        
        /// <summary>
        /// Passing-detection values that every setDefaultValue method writes, so switching rule
        /// type resets them.
        /// </summary>
        public const int DIRECTION_OF_PASSING_INIT = 0;
        public const int POSITION_OF_PASSING_CRITERIA_INIT = 0;
        public const int TRACKSIZE_INIT = 0;
       
        /// <summary>
		/// Initial value of the congestion level on the three-level of judgment
		/// </summary>
        public const int DEGREE_OF_CONGESTION_INIT = 1;
		 /// <summary>
        /// Maximum value of the initial value of the movement amount
        /// </summary>
        public const int TRACKSIZE_MAX = 3000;
          
        /// <summary>
        /// Minimum point counts per draw mode, checked by CheckInvalidDrawSetting. The tamper
        /// rectangle built by CreatePixelBlockPointsTamperDetection has exactly
        /// RECT_PIXELBLOCKPOINTS_MIN points.
        /// </summary>
        public const int RECT_PIXELBLOCKPOINTS_MIN = 4;

        public const int POLYGON_PIXELBLOCKPOINTS_MIN = 3;

        /// <summary>
        /// A passing line needs at least its two end points.
        /// </summary>
        public const int LINE_PIXELBLOCKPOINTS_MIN = 2;

        /// <summary>
        /// Used only by Initialize; the correction methods force priority to the literal 0 instead.
        /// </summary>
        public const int DEFAULT_PRIORITY = 0;
        #endregion


        //- - - - - State - - - - -
        private AbstractRuleState currentState;
        
        //- - - - - Common Per Rule - - - - -
        private int ruleNo;

        /// <summary>
        /// Enable flag; it takes part in CommonEquals, so toggling it makes two rules unequal.
        /// </summary>
        private bool isEnable;
        private String nameAscii;
        private String nameUnicode;
        /// <summary>
        /// Chooses which defaults, corrections and per-type equality checks apply. IsRuleTypeValid
        /// accepts only values strictly between None and ErrorRuleType.
        /// </summary>
        private IntelligentSettingToolValue.RuleType detection;
        private Int32 color;
        /// <summary>
        /// Draw mode of the region; CheckInvalidDrawSetting decides from it how many pixel block
        /// points are needed.
        /// </summary>
        private IntelligentSettingToolValue.DrawMode settingToolInfo;
        /// <summary>
        /// Every CorrectValues path and every setDefaultValue method writes 0 here, so a loaded
        /// non-zero priority does not survive correction.
        /// </summary>
        private Int32 priority;

        //- - - - - Each Rule - - - - -

        private Int32 regionCoveredMin;                             // A : Detection Ratio
        /// <summary>
        /// The Max fields are reset by Initialize and setCommonFiexedValue, but only the Min fields
        /// take part in Equals, CopyDetection and the per-type defaults.
        /// </summary>
        private Int32 regionCoveredMax;
        private Int32 objectCoveredMin;                              // B : Overlap Ratio between motion region and rule region
        private Int32 objectCoveredMax;
        private Int32 objectSizeMin;                                 // C : Area of rule
        private Int32 objectSizeMax;
        private Int32 existenceTimeMin;                              // D : Time Threshold
        private Int32 existenceTimeMax;
        private Int32 appearanceRatioMin;                            // E : Overlap ratio between detection region and rule region
        private Int32 appearanceRatioMax;
        /// <summary>
        /// ObjectCountMin and ObjectCountMax are written only by setCommonFiexedValue (1 and 32)
        /// and not by Initialize, so ClearValue leaves whatever values they held before.
        /// </summary>
        private Int32 objectCountMin;
        private Int32 objectCountMax;
        private Int32 overlayRatioMin;
        private Int32 overlayRatioMax;

        //--- Polygon ---
        private String polyLengths;
        /// <summary>
        /// PolyLengths and PolyFills travel with CopyRegionInfo, but Initialize does not reset
        /// them, Equals does not compare them and their setters do not notify the state.
        /// </summary>
        private String polyFills;
        /// <summary>
        /// Region corners on the motion block grid. The tamper rectangles span X 0..60 and Y 0..34
        /// for VGA, and the QVGA correction keeps X within 8..53.
        /// </summary>
        private List<Point> pixelBlockPoints;

        //--- Tamper Setting ---
        private Int32 fopft;

        /// <summary>
        /// Enable/Disable On Event settings
        /// </summary>
        private bool isOnEventActionEnable;
        
        /// <summary>
        /// Enable/Disable Off Event settings
        /// </summary>
        private bool isOffEventActionEnable;

        /// <summary>
        /// Enable/Disable Detect Action settings
        /// </summary>
        private bool isDetectActionEnable;

        /// <summary>
        /// Enable/Disable Send mail 
        /// </summary>
        private bool isSendMailEnable;

        /// <summary>
        /// Output device when turning on
        /// </summary>
        private Int32 deviceOutputOnEvent;

        /// <summary>
        /// Output device when turning off
        /// </summary>
        private Int32 deviceOutputOffEvent;

        /// <summary>
        /// Enable/Disable video recording setting
        /// </summary>
        private bool isVideoRecordingEnable;


        //--- Passing Detection parameters ---
        private Int32 passingDetectionMode;
        /// <summary>
        /// passingDetectionMode, unlike the three fields here, is not reset by Initialize or the
        /// defaults and is not compared in PassingDetectionEquals.
        /// </summary>
        private Int32 directionOfPassing;
        private Int32 positionOfPassingCriteria;
        private Int32 trackSize;

        /// <summary>
        /// WPF shape drawn for the rule. It is not reset, compared or copied by CopyRegionInfo, and
        /// MemberwiseClone in Clone leaves the clone pointing at the same Shape object.
        /// </summary>
        private Shape region;

        #region [Properties]

        /// <summary>
        /// Read-only from outside; the state is replaced only through the constructors, Initialize,
        /// ClearValue, Clone, ChangeState and ChangeStateOnly.
        /// </summary>
        public AbstractRuleState CurrentState
        {
            get
            {
                return currentState;
            }
        }

        public Int32 RuleNo
        {
            get
            {
                return ruleNo;
            }
            // The setter pattern used by most properties: an equal value returns early so the
            // state is not told of a change, and a new value is stored before ModifyRule runs, so
            // the state sees the updated field.
            set
            {
                if (ruleNo == value)
                {
                    return;
                }
                
                ruleNo = value;

                // currentState is null only while Initialize runs, so values set during
                // initialization never reach ModifyRule.
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public bool IsEnable
        {
            get
            {
                return isEnable;
            }
            set
            {
                if (isEnable == value)
                {
                    return;
                }

                isEnable = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public string NameAscii
        {
            get
            {
                return nameAscii;
            }
            set
            {
                // The static String.Equals treats two nulls as equal, so setting null over null
                // returns early without touching the state.
                if (String.Equals(nameAscii, value))
                {
                    return;
                }

                nameAscii = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public string NameUnicode
        {
            get
            {
                return nameUnicode;
            }
            set
            {
                if (String.Equals(nameUnicode, value))
                {
                    return;
                }

                nameUnicode = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public IntelligentSettingToolValue.RuleType Detection
        {
            get
            {
                return detection;
            }
            // Changing the type through this property notifies the state but loads no defaults;
            // SetRuleType writes the field directly and then applies the type's defaults.
            set
            {
                if (detection == value)
                {
                    return;
                }

                detection = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public Int32 Color
        {
            get
            {
                return color;
            }
            // CorrectValues and setCommonFiexedValue route the color through
            // ViewConverter.CheckRegionColor and write it back through this setter, so only an
            // actual change notifies the state.
            set
            {
                if (color == value)
                {
                    return;
                }

                color = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public IntelligentSettingToolValue.DrawMode SettingToolInfo
        {
            get
            {
                return settingToolInfo;
            }
            set
            {
                if (settingToolInfo == value)
                {
                    return;
                }

                settingToolInfo = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        public Int32 Priority
        {
            get
            {
                return priority;
            }
            // Setting a non-zero priority does not last past the next CorrectValues or
            // SetRuleType, since both write 0.
            set
            {
                if (priority == value)
                {
                    return;
                }

                priority = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        //-------------- Settings for each rule Start --------------
        public Int32 RegionCoveredMin
        {
            get
            {
                return regionCoveredMin;
            }
            // The Min and Max pairs are stored independently; nothing in this class checks that
            // Min stays below Max.
            set
            {
                if (regionCoveredMin == value)
                {
                    return;
                }

                regionCoveredMin = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        public Int32 RegionCoveredMax
        {
            get
            {
                return regionCoveredMax;
            }
            set
            {
                if (regionCoveredMax == value)
                {
                    return;
                }

                regionCoveredMax = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public Int32 ObjectCoveredMin
        {
            get
            {
                return objectCoveredMin;
            }
            set
            {
                if (objectCoveredMin == value)
                {
                    return;
                }

                objectCoveredMin = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        public Int32 ObjectCoveredMax
        {
            get
            {
                return objectCoveredMax;
            }
            set
            {
                if (objectCoveredMax == value)
                {
                    return;
                }

                objectCoveredMax = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public Int32 ObjectSizeMin
        {
            get
            {
                return objectSizeMin;
            }
            set
            {
                if (objectSizeMin == value)
                {
                    return;
                }

                objectSizeMin = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        public Int32 ObjectSizeMax
        {
            get
            {
                return objectSizeMax;
            }
            set
            {
                if (objectSizeMax == value)
                {
                    return;
                }

                objectSizeMax = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public Int32 ExistenceTimeMin
        {
            get
            {
                return existenceTimeMin;
            }
            // Values written here are re-aligned by correctExistenceTimeMin for AbandonedObject
            // and ObjectRemoval rules; for example, 95 becomes 90 on the next CorrectValues.
            set
            {
                if (existenceTimeMin == value)
                {
                    return;
                }

                existenceTimeMin = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        public Int32 ExistenceTimeMax
        {
            get
            {
                return existenceTimeMax;
            }
            set
            {
                if (existenceTimeMax == value)
                {
                    return;
                }

                existenceTimeMax = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        public Int32 AppearanceRatioMin
        {
            get
            {
                return appearanceRatioMin;
            }
            set
            {
                if (appearanceRatioMin == value)
                {
                    return;
                }

                appearanceRatioMin = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        public Int32 AppearanceRatioMax
        {
            get
            {
                return appearanceRatioMax;
            }
            set
            {
                if (appearanceRatioMax == value)
                {
                    return;
                }

                appearanceRatioMax = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public Int32 ObjectCountMin
        {
            get
            {
                return objectCountMin;
            }
            set
            {
                if (objectCountMin == value)
                {
                    return;
                }

                objectCountMin = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        public Int32 ObjectCountMax
        {
            get
            {
                return objectCountMax;
            }
            set
            {
                if (objectCountMax == value)
                {
                    return;
                }

                objectCountMax = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public Int32 OverlayRatioMin
        {
            get
            {
                return overlayRatioMin;
            }
            set
            {
                if (overlayRatioMin == value)
                {
                    return;
                }

                overlayRatioMin = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        public Int32 OverlayRatioMax
        {
            get
            {
                return overlayRatioMax;
            }
            set
            {
                if (overlayRatioMax == value)
                {
                    return;
                }

                overlayRatioMax = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        public String PolyLengths
        {
            get
            {
                return polyLengths;
            }
            // No ModifyRule call here, so changing PolyLengths or PolyFills alone does not mark
            // the rule as modified through its state.
            set
            {
                if (String.Equals(polyLengths, value))
                {
                    return;
                }

                polyLengths = value;
            }
        }

        public String PolyFills
        {
            get
            {
                return polyFills;
            }
            set
            {
                if (String.Equals(polyFills, value))
                {
                    return;
                }

                polyFills = value;
            }
        }

        public List<Point> PixelBlockPoints
        {
            get
            {
                return pixelBlockPoints;
            }
            // A reference to the caller's list is stored, not a copy, so later edits to that list
            // also change this rule; Clone and CopyRegionInfo make copies when they need separate
            // lists.
            set
            {
                // The early return needs both lists to be non-null with the same points in the
                // same order; null over null, or the same points in a different order, still calls
                // ModifyRule.
                if (pixelBlockPoints != null && value != null && pixelBlockPoints.SequenceEqual(value))
                {
                    return;
                }

                pixelBlockPoints = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        /// <summary>
        /// Auto-property with no state notification. IsSavedVideoQVGA and IsVideoQVGA treat a value
        /// of 2 as QVGA, and CommonEquals compares it.
        /// </summary>
        public UInt16 UserRuleID { get; set; }

        //-------------- Settings for each rule End --------------


        //-------------- Settings for each Tamper Detection Rule Start --------
        public Int32 Fopft
        {
            get
            {
                return fopft;
            }
            // Only TamperDetection keeps Fopft at FOPFT_DEFAULT_TAMPER; the other correction paths
            // set it back to 0.
            set
            {
                if (fopft == value)
                {
                    return;
                }

                fopft = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        //-------------- Settings for each Tamper Detection Rule End --------


        //-------------- Settings for each event Start --------
        /// <summary>
        /// Enable/Disable setting at On Event
        /// </summary>
        public bool IsOnEventActionEnable
        {
            get
            {
                return isOnEventActionEnable;
            }
            // The event flags and device outputs are compared as a group by EventEquals and copied
            // as a group by CopyEvent.
            set
            {
                if (isOnEventActionEnable == value)
                {
                    return;
                }
                
                isOnEventActionEnable = value;

                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        /// <summary>
        /// Enable/Disable setting at Off Event
        /// </summary>
        public bool IsOffEventActionEnable
        {
            get
            {
                return isOffEventActionEnable;
            }
            set
            {
                if (isOffEventActionEnable == value)
                {
                    return;
                }
                
                isOffEventActionEnable = value;

                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        /// <summary>
        /// Enable/Disable setting at Detect action
        /// </summary>
        public bool IsDetectActionEnable
        {
            get
            {
                return isDetectActionEnable;
            }
            set
            {
                if (isDetectActionEnable == value)
                {
                    return;
                }
                
                isDetectActionEnable = value;

                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        /// <summary>
        /// Enable/Disable setting at Send Mail
        /// </summary>
        public bool IsSendMailEnable
        {
            get
            {
                return isSendMailEnable;
            }
            set
            {
                if (isSendMailEnable == value)
                {
                    return;
                }
                
                isSendMailEnable = value;

                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        /// <summary>
        /// Output device at On Event
        /// </summary>
        public Int32 DeviceOutputOnEvent
        {
            get
            {
                return deviceOutputOnEvent;
            }
            set
            {
                if (deviceOutputOnEvent == value)
                {
                    return;
                }

                deviceOutputOnEvent = value;

                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        
        /// <summary>
        /// OUtput device at Off Event
        /// </summary>
        public Int32 DeviceOutputOffEvent
        {
            get
            {
                return deviceOutputOffEvent;
            }
            set
            {
                if (deviceOutputOffEvent == value)
                {
                    return;
                }

                deviceOutputOffEvent = value;

                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        /// <summary>
        /// Enable/Disable setting for video recording
        /// </summary>
        public bool IsVideoRecordingEnable
        {
            get
            {
                return isVideoRecordingEnable;
            }
            set
            {
                if (isVideoRecordingEnable == value)
                {
                    return;
                }

                isVideoRecordingEnable = value;

                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }
        //-------------- Settings for each event End --------

        
        //-------------- Settings for Passing Detection Start -----------

        /// Property with relation to Passing Detection
        public Int32 PassingDetectionMode
        {
            get
            {
                return passingDetectionMode;
            }
            // The mode is kept as given; no correction or default in this class changes it.
            set
            {
                if (passingDetectionMode == value)
                {
                    return;
                }

                passingDetectionMode = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public Int32 DirectionOfPassing
        {
            get
            {
                return directionOfPassing;
            }
            set
            {
                if (directionOfPassing == value)
                {
                    return;
                }

                directionOfPassing = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public Int32 PositionOfPassingCriteria
        {
            get
            {
                return positionOfPassingCriteria;
            }
            set
            {
                if (positionOfPassingCriteria == value)
                {
                    return;
                }

                positionOfPassingCriteria = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        public Int32 TrackSize
        {
            get
            {
                return trackSize;
            }
            // correctTrackSize passes this value through UtilConverter.RoundValueMax with
            // TRACKSIZE_MAX, so large values set here may be changed by CorrectValues.
            set
            {
                if (trackSize == value)
                {
                    return;
                }

                trackSize = value;
                if (currentState != null)
                {
                    currentState.ModifyRule();
                }
            }
        }

        //-------------- Settings for Passing Detection End -----------


        /// <summary>
        /// Valids the detection type of the Rule.
        /// </summary>
        public bool IsRuleTypeValid
        {
            // Compares the integer values, so None and ErrorRuleType themselves are both invalid,
            // and so is any value cast in from outside that range.
            get { return ((int)IntelligentSettingToolValue.RuleType.None < (int)Detection) && 
                ((int)Detection < (int)IntelligentSettingToolValue.RuleType.ErrorRuleType); }
        }

        /// <summary>
        /// Returns true if any rule is modified.
        /// </summary>
        /// <returns></returns>
        public bool IsModified
        {
            // Reads the flag from the current state object, so its meaning depends on which state
            // class is active.
            get { return currentState.IsModified; }
        }


        public Shape Region
        {
            get { return region; }
            set { region = value; }
        }

        public bool IsRegionExist
        {
            get
            {
                // True whenever a Shape has been assigned, whatever the rule's state or points.
                return !(null == region);
            }
        }

        public bool CanShow
        {
            get
            {
                // Only the add, exist and modify states make the rule visible; RuleStateNoExist,
                // set by the constructors, makes CanShow false.
                return (currentState is RuleStateAdd || currentState is RuleStateExist || currentState is RuleStateModify);
            }
        }

        #endregion

        /// <summary>
        /// Static, so one value is shared by every rule. Changing it changes how
        /// correctPixelBlockPoints, convertPixelBlockPoints, correctPixelBlockPointsTamperDetection
        /// and SetPolyXYTamperDetection treat all rules.
        /// </summary>
        public static UInt16 ReceivingVideoSeriesType { get; set; }

        /// <summary>
        /// Returns true if the Receiving Video is QVGA, false if it's VGA.
        /// </summary>
        /// <returns></returns>
        public static bool IsReceivingVideoQVGA()
        {
            // Series type 2 selects the QVGA path; any other value, including the default 0, is
            // handled as VGA.
            return 2 == ReceivingVideoSeriesType;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public IntelligentRuleParameter()
        {
            // Initialize nulls currentState, so the state can only be assigned after it returns.
            Initialize();

            // A new rule starts in RuleStateNoExist, which receives this instance as its owner.
            currentState = new RuleStateNoExist(this);
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="ruleNo">rule No</param>
        public IntelligentRuleParameter(Int32 ruleNo)
        {
            Initialize();

            // Assigned to the field after Initialize, which does not touch ruleNo, so the number
            // set here is kept.
            this.ruleNo = ruleNo;

            currentState = new RuleStateNoExist(this);
            
        }

        /// <summary>
        /// Initialize 
        /// </summary>
        public void Initialize()
        {
            // With the state null, every property setter below skips ModifyRule, so resetting to
            // defaults is not reported as a user change. Calling Initialize on its own leaves the
            // state null; ClearValue saves and restores it around this call.
            currentState = null;

            //- - - - - Common Per Rule - - - - -
            IsEnable = false;
            NameAscii = String.Empty;
            NameUnicode = String.Empty;
            Detection = IntelligentSettingToolValue.RuleType.None;
            Color = 0;
            SettingToolInfo = IntelligentSettingToolValue.DrawMode.Rect;
            Priority = DEFAULT_PRIORITY;

            //- - - - - Each Rule - - - - -
            RegionCoveredMin = 0;
            RegionCoveredMax = 10000;
            ObjectCoveredMin = 0;
            ObjectCoveredMax = 10000;
            ObjectSizeMin = 0;
            ObjectSizeMax = 2040;
            ExistenceTimeMin = 0;
            ExistenceTimeMax = 9000;
            AppearanceRatioMin = 0;
            AppearanceRatioMax = 100;
            OverlayRatioMin = 0;
            OverlayRatioMax = 10000;
            // Each rule gets its own empty list, so two freshly initialized rules never share
            // point storage.
            PixelBlockPoints = new List<Point>();
            UserRuleID = 0;
            
            //- - - - - For Passing Detection - - - - -
            DirectionOfPassing = DIRECTION_OF_PASSING_DEFAULT;
            PositionOfPassingCriteria = POSITION_OF_PASSING_CRITERIA_DEFAULT;
            TrackSize = TRACKSIZE_DEFAULT;

            // Tamper Detection
            Fopft = FOPFT_DEFAULT;

            //- - - - - Each Event - - - - -
            IsOnEventActionEnable = false;
            IsOffEventActionEnable = false;
            IsDetectActionEnable = false;
            IsSendMailEnable = false;
            DeviceOutputOnEvent = 0;
            DeviceOutputOffEvent = 0;
            // Written to the field rather than the property; because the state is null at this
            // point, the result is the same.
            isVideoRecordingEnable = false;
        }

        /// <summary>
        /// Equal
        /// </summary>
        /// <param name="obj">Compare target</param>
        /// <returns>true equals,false not equals</returns>
        public override bool Equals(object obj)
        {
             // The runtime types must match exactly, so an instance of a derived class never
             // equals a base instance even with identical fields.
             if(obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            IntelligentRuleParameter param = (IntelligentRuleParameter)obj;
            
            if (!this.CommonEquals(param))
            {
                return false;
            }

            if (!this.EventEquals(param))
            {
                return false;
            }

            // CommonEquals already checked that both detections match, so switching on
            // param.detection picks the same case as this.detection would. Types without a case,
            // such as None, are compared only on common and event fields.
            switch(param.detection)
            {
                case IntelligentSettingToolValue.RuleType.ObjectPresence:
                    if (!this.ObjectPresenceEquals(param))
                    {
                        return false;
                    }
                    break;
                case IntelligentSettingToolValue.RuleType.AbandonedObject:
                    if (!this.AbandonedObjectEquals(param))
                    {
                        return false;
                    }
                    break;
                case IntelligentSettingToolValue.RuleType.ObjectRemoval:
                    if (!this.ObjectRemovalEquals(param))
                    {
                        return false;
                    }
                    break;
                case IntelligentSettingToolValue.RuleType.TamperDetection:
                    if (!this.TamperDetectionEquals(param))
                    {
                        return false;
                    }
                    break;
                case IntelligentSettingToolValue.RuleType.PassingDetection:
                    if (!this.PassingDetectionEquals(param))
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        //Returns true if the general parameters are equal
        private bool CommonEquals(IntelligentRuleParameter rule)
        {
            // Compares fields directly instead of properties, so no state is involved in the
            // comparison.
            if (ruleNo != rule.ruleNo)
            {
                return false;
            }
            
            if (isEnable != rule.isEnable)
            {
                return false;
            }
            
            // The name check runs only when this rule's name is non-null; Initialize sets both
            // names to String.Empty, so the check normally runs.
            if (nameAscii != null && !string.Equals(nameAscii, rule.nameAscii))
            {
                return false;
            }
            
            if (nameUnicode != null && !string.Equals(nameUnicode, rule.nameUnicode))
            {
                return false;
            }
            
            if (color != rule.color)
            {
                return false;
            }

            if (settingToolInfo != rule.settingToolInfo)
            {
                return false;
            }

            if (priority != rule.priority)
            {
                return false;
            }

            // Detection is compared before Equals picks a per-type case. The point check that
            // follows is skipped when this rule's list is null, and it is order-sensitive, so the
            // same rectangle listed from a different corner counts as different.
            if(detection != rule.detection)
            {
                return false;
            }

            //Check for Polygon Data
            if (pixelBlockPoints != null && !pixelBlockPoints.SequenceEqual(rule.pixelBlockPoints))
            {
                return false;
            }

            if (UserRuleID != rule.UserRuleID)
            {
                return false;
            }

            // Fopft is compared for every type, even though only TamperDetection keeps a non-zero
            // value after correction.
            if (fopft != rule.fopft)
            {
                return false;
            }
            return true;
        }

        //Returns true if the event related parameters are equal
        private bool EventEquals(IntelligentRuleParameter rule)
        {
            // All seven event fields must match; a rule that differs only in device output numbers
            // is not equal.
            if (isOnEventActionEnable != rule.isOnEventActionEnable)
            {
                return false;
            }
            
            if (isOffEventActionEnable != rule.isOffEventActionEnable)
            {
                return false;
            }
            
            if (isDetectActionEnable != rule.isDetectActionEnable)
            {
                return false;
            }
            
            if (isSendMailEnable != rule.isSendMailEnable)
            {
                return false;
            }

            if (deviceOutputOnEvent != rule.deviceOutputOnEvent)
            {
                return false;
            }

            if (deviceOutputOffEvent != rule.deviceOutputOffEvent)
            {
                return false;
            }

            if (isVideoRecordingEnable != rule.isVideoRecordingEnable)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// For ObjectPresence only the overlay threshold matters; differing region, existence or
        /// appearance values still compare equal.
        /// </summary>
        private bool ObjectPresenceEquals(IntelligentRuleParameter rule)
        {
            if(overlayRatioMin != rule.overlayRatioMin)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// AbandonedObject depends on the time threshold, the appearance ratio and the overlay
        /// ratio, the same fields CopyDetection copies for this type, plus the appearance ratio.
        /// </summary>
        private bool AbandonedObjectEquals(IntelligentRuleParameter rule)
        {
            if(existenceTimeMin != rule.existenceTimeMin)
            {
                return false;
            }

            if (appearanceRatioMin != rule.appearanceRatioMin)
            {
                return false;
            }

            if (overlayRatioMin != rule.overlayRatioMin)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ObjectRemoval compares four thresholds, while CopyDetection copies only existenceTimeMin
        /// for this type, so a copied detection can still compare unequal.
        /// </summary>
        private bool ObjectRemovalEquals(IntelligentRuleParameter rule)
        {
            if(regionCoveredMin != rule.regionCoveredMin)
            {
                return false;
            }

            if (objectCoveredMin != rule.objectCoveredMin)
            {
                return false;
            }

            if (existenceTimeMin != rule.existenceTimeMin)
            {
                return false;
            }

            if (appearanceRatioMin != rule.appearanceRatioMin)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// TamperDetection compares only the region threshold; its Fopft is already covered by
        /// CommonEquals.
        /// </summary>
        private bool TamperDetectionEquals(IntelligentRuleParameter rule)
        {
            if(regionCoveredMin != rule.regionCoveredMin)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passing rules compare the three passing fields; passingDetectionMode is not part of the
        /// comparison.
        /// </summary>
        private bool PassingDetectionEquals(IntelligentRuleParameter rule)
        {
            if(directionOfPassing != rule.directionOfPassing)
            {
                return false;
            }

            if (positionOfPassingCriteria != rule.positionOfPassingCriteria)
            {
                return false;
            }

            if (trackSize != rule.trackSize)
            {
                return false;
            }

            return true;
        }
        #region  Copy Paste Duplicate

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Self object</returns>
        public Object Clone()
        {
            //  deep copy was implemented.

            IntelligentRuleParameter cloneRule = (IntelligentRuleParameter)this.MemberwiseClone();

            //  Get current state
            Type ruleState = cloneRule.currentState.GetType();

            //  Create new instance of State
            cloneRule.currentState = (AbstractRuleState)Activator.CreateInstance(ruleState, cloneRule);

            // MemberwiseClone copied the list reference, so a new list is made to keep point edits
            // on the clone away from this rule. The Point values are structs, so copying the list
            // is enough. The state for the clone was built just above through
            // Activator.CreateInstance with the clone as the argument, which needs every state
            // class to have a constructor that takes the rule.
            cloneRule.pixelBlockPoints = new List<Point>(this.PixelBlockPoints);

            // Region and the name strings are still shared with the source; strings cannot be
            // changed in place, but the Shape can.
            return cloneRule;
        }
        #endregion

        #region Correct Values
        /// <summary>
        /// Normalizes a rule read from stored data without any camera scaling; the other overload
        /// is used after camera calibration.
        /// </summary>
        public void CorrectValues()
        {
            // An invalid type is replaced by None through the field, so the state is not notified,
            // and no other field is corrected.
            if ( !this.IsRuleTypeValid )
            {
                this.detection = IntelligentSettingToolValue.RuleType.None;
                return;
            }
            // correctCommon runs for every valid type before the per-type step, so the color is
            // checked even when the type switch has no matching case.
            correctCommon();

            // Each case fixes the draw mode, forces priority to 0, handles the points and sets
            // Fopft for its type; only AbandonedObject and ObjectRemoval also align
            // existenceTimeMin, and only PassingDetection handles TrackSize.
            switch (this.detection)
            {
                case IntelligentSettingToolValue.RuleType.ObjectPresence:
                    correctObjectPresence();
                    break;
                case IntelligentSettingToolValue.RuleType.AbandonedObject:
                    correctAbandonedObject();
                    break;
                case IntelligentSettingToolValue.RuleType.ObjectRemoval:
                    correctObjectRemoval();
                    break;
                case IntelligentSettingToolValue.RuleType.TamperDetection:
                    correctTamperDetection();
                    break;
                case IntelligentSettingToolValue.RuleType.PassingDetection:
                    correctPassingDetection();
                    break;
            }
        }

        /// <summary>
        /// Correct the intelligent rule values after calibrating the camera. 
        /// </summary>
        /// <param name="scale"></param>
        public void CorrectValues(double scale, bool isCameraFixed)
        {
            // Same validity rule as the other overload; an invalid type becomes None and
            // correction stops.
            if (!IsRuleTypeValid)
            {
                this.detection = IntelligentSettingToolValue.RuleType.None;
                return;
            }
            
            // Unlike the plain overload, the per-type steps here call convertPixelBlockPoints with
            // the scale instead of correctPixelBlockPoints.
            correctCommon();

            switch (this.detection)
            {
                case IntelligentSettingToolValue.RuleType.ObjectPresence:
                    correctObjectPresence(scale, isCameraFixed);
                    break;
                case IntelligentSettingToolValue.RuleType.AbandonedObject:
                    correctAbandonedObject(scale, isCameraFixed);
                    break;
                case IntelligentSettingToolValue.RuleType.ObjectRemoval:
                    correctObjectRemoval(scale, isCameraFixed);
                    break;
                case IntelligentSettingToolValue.RuleType.TamperDetection:
                    // Tamper detection takes no scale, because its points are replaced by a fixed
                    // full-frame rectangle.
                    correctTamperDetection();
                    break;
                case IntelligentSettingToolValue.RuleType.PassingDetection:
                    correctPassingDetection(scale, isCameraFixed);
                    break;
            }
        }

        /// <summary>
        /// True if the saved video is QVGA
        /// </summary>
        /// <returns></returns>
        public bool IsSavedVideoQVGA()
        {
            // Uses UserRuleID as the saved-video size marker, with 2 meaning QVGA; IsVideoQVGA
            // reads the same value.
            return 2 == UserRuleID;
        }

        /// <summary>
        /// correct common values
        /// </summary>
        private void correctCommon()
        {
            // Color変更
            this.Color = ViewConverter.CheckRegionColor(this.Color, this.RuleNo);
            
        }

        /// <summary>
        /// correct computer presence values
        /// </summary>
        private void correctObjectPresence()
        {
            // Compares by integer value; any mode other than Rect or Polygon, including Line or
            // None, falls back to Rect for a presence rule.
            if ((int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Rect &&
                (int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Polygon)
            {
                this.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Rect;
            }
            // Priority is only written when it differs, so an already-zero priority does not call
            // ModifyRule.
            if (this.Priority != 0)
            {
                this.Priority = 0;
            }

            // On VGA receiving video this returns at once, leaving the points untouched.
            correctPixelBlockPoints();
            // A presence rule must not carry the tamper value, so any non-zero Fopft is cleared.
            if (Fopft != 0)
            {
                this.Fopft = 0;
            }
        }

        /// <summary>
        /// correct computer presence values, after cam fixed correction
        /// </summary>
        private void correctObjectPresence(double scale, bool isCameraFixed)
        {
            // Same draw-mode fallback as the plain presence correction.
            if ((int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Rect &&
                (int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Polygon)
            {
                this.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Rect;
            }
            if (this.Priority != 0)
            {
                this.Priority = 0;
            }
            // Converts the points between saved and receiving video sizes, optionally scaling
            // around the grid center, instead of only clamping X.
            convertPixelBlockPoints(scale, isCameraFixed);
            if (Fopft != 0)
            {
                this.Fopft = 0;
            }
        }

        /// <summary>
        /// correct abandoned object values
        /// </summary>
        private void correctAbandonedObject()
        {
            // Abandoned-object rules accept Rect or Polygon; anything else becomes Rect.
            if ((int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Rect &&
                (int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Polygon)
            {
                this.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Rect;
            }

            if (this.Priority != 0)
            {
                this.Priority = 0;
            }

            // Aligns the time threshold before the points; for example, 125 becomes 120 and 45
            // becomes 30.
            correctExistenceTimeMin();

            correctPixelBlockPoints();

            if (Fopft != 0)
            {
                this.Fopft = 0;
            }
        }
        /// <summary>
        /// correct baandoned object values after correcting camera fixed
        /// </summary>
        private void correctAbandonedObject(double scale, bool isCameraFixed)
        {
            // Same steps as the plain abandoned-object correction, with point conversion replacing
            // the QVGA clamp.
            if ((int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Rect &&
                (int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Polygon)
            {
                this.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Rect;
            }

            if (this.Priority != 0)
            {
                this.Priority = 0;
            }

            // Time alignment does not depend on scale, so both abandoned-object paths produce the
            // same existenceTimeMin.
            correctExistenceTimeMin();

            convertPixelBlockPoints(scale, isCameraFixed);

            if (Fopft != 0)
            {
                this.Fopft = 0;
            }
        }
        /// <summary>
        /// correct object removal values
        /// </summary>
        private void correctObjectRemoval()
        {
            // Unlike presence and abandoned rules, an object-removal rule with an unsupported mode
            // falls back to Polygon, which is also its default draw mode.
            if ((int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Rect &&
                (int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Polygon)
            {
                this.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Polygon;
            }
            if (this.Priority != 0)
            {
                this.Priority = 0;
            }

            correctExistenceTimeMin();

            correctPixelBlockPoints();

            if (Fopft != 0)
            {
                this.Fopft = 0;
            }

        }
        /// <summary>
        /// correct object removal values after camera fixed correction
        /// </summary>
        private void correctObjectRemoval(double scale, bool isCameraFixed)
        {
            
            // Same fallback to Polygon as the plain removal correction, so both paths agree on the
            // draw mode.
            if ((int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Rect &&
                (int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Polygon)
            {
                this.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Polygon;
            }

            if (this.Priority != 0)
            {
                this.Priority = 0;
            }

            // Removal rules also get their time threshold aligned; the default 90 stays 90.
            correctExistenceTimeMin();

            convertPixelBlockPoints(scale, isCameraFixed);

            if (Fopft != 0)
            {
                this.Fopft = 0;
            }

        }
        
        /// <summary>
        /// correct tamper detection values
        /// </summary>
        private void correctTamperDetection()
        {
            // Tamper detection accepts only Rect, since its region is always the rectangle made by
            // CreatePixelBlockPointsTamperDetection.
            if ((int)this.SettingToolInfo != (int)IntelligentSettingToolValue.DrawMode.Rect)
            {
                this.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Rect;
            }
            
            if (this.Priority != 0)
            {
                this.Priority = 0;
            }

            // Whatever points were loaded are replaced by the full-frame rectangle for the current
            // receiving video size.
            correctPixelBlockPointsTamperDetection();
            // Tamper rules are the only ones forced to FOPFT_DEFAULT_TAMPER instead of 0.
            if (Fopft != FOPFT_DEFAULT_TAMPER)
            {
                this.Fopft = FOPFT_DEFAULT_TAMPER;
            }
        }

        /// <summary>
        /// correct passing detection values
        /// </summary>
        private void correctPassingDetection()
        {
            // A passing rule is always drawn as a line, whatever mode was stored.
            if (this.SettingToolInfo != IntelligentSettingToolValue.DrawMode.Line)
            {
                this.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Line;
            }
            
            if (this.Priority != 0)
            {
                this.Priority = 0;
            }

            // On QVGA receiving video the line's end points get the same X clamp to 8..53 as
            // region corners.
            correctPixelBlockPoints();
            // TrackSize is fitted after the points; the two steps are independent of each other.
            correctTrackSize();
            if (Fopft != 0)
            {
                this.Fopft = 0;
            }
        }

        /// <summary>
        /// correct passing detection values after camera fixed correct
        /// </summary>
        private void correctPassingDetection(double scale, bool isCameraFixed)
        {
            // Same forced Line mode as the plain passing correction.
            if (this.SettingToolInfo != IntelligentSettingToolValue.DrawMode.Line)
            {
                this.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Line;
            }

            if (this.Priority != 0)
            {
                this.Priority = 0;
            }

            // The line's end points are converted and scaled like region corners before TrackSize
            // is fitted.
            convertPixelBlockPoints(scale, isCameraFixed);
            correctTrackSize();
            if (Fopft != 0)
            {
                this.Fopft = 0;
            }
        }

        /// <summary>
        /// Format the minimum appearance time setting value 
        /// </summary>
        private void correctExistenceTimeMin()
        {
            // Values from 60 upward keep their 30-step part: 60 stays 60, 95 becomes 90 and 9000
            // stays 9000.
            if (this.ExistenceTimeMin >= 60)
            {
                // Subtracting the remainder rounds down, never up; 119 becomes 90, not 120.
                this.ExistenceTimeMin = this.ExistenceTimeMin - (this.ExistenceTimeMin % EXISTENCE_TIME_MIN_DEFAULT_MULTIPLIER);
            }
            else
            {
                // Anything below 60, including 0, negatives and 30..59, becomes exactly 30, so 45
                // becomes 30 rather than staying in the range.
                this.ExistenceTimeMin = EXISTENCE_TIME_MIN_DEFAULT_MULTIPLIER;
            }
        }

        /// <summary>
        /// Fit upper limit of the movement amount
        /// </summary>
        private void correctTrackSize()
        {
            // The result of RoundValueMax with TRACKSIZE_MAX as its limit is written back through
            // the property, so the state is notified only if the value changed.
            this.TrackSize = UtilConverter.RoundValueMax(TRACKSIZE_MAX, this.TrackSize);
            // Returns the same way as falling off the end of the method would.
            return;
        }

        /// <summary>
        /// Revise the value of the pixel block Points to conform to 60Ｘ34 size of motion detection.
        /// </summary>
        private void correctPixelBlockPoints()
        {
            //  When the camera video size is 768 x 480,
            //  The only available pixel block range is the helf size. (x: 8-53, y: 0-34)

            if ( !IsReceivingVideoQVGA())
            {
                // VGA receiving video uses the full grid, so no clamping is applied.
                return;
            }
            // A null list is left as is; Initialize always gives a rule a list, so this covers
            // lists set to null through PixelBlockPoints.
            if (pixelBlockPoints == null)
            {
                return;
            }

            // Points are edited in the list itself, which bypasses the PixelBlockPoints setter, so
            // the change has to be reported to the state by hand.
            bool isModified = false;

            // Only X is clamped; Y is left untouched, and the order of the points is kept.
            for (int index = 0; index < pixelBlockPoints.Count;index++)
            {
                // For example, (3, 10) becomes (8, 10) and (58, 20) becomes (53, 20), while (30,
                // 20) stays put.
                if (pixelBlockPoints[index].X < 8)
                {
                    // Point is a struct, so the list entry is replaced with a new value instead of
                    // changing X in place.
                    var modifiedPoint = new Point(8, pixelBlockPoints[index].Y);
                    pixelBlockPoints[index] = modifiedPoint;
                    isModified = true;
                }
                else if (pixelBlockPoints[index].X > 53)
                {
                    var modifiedPoint = new Point(53, pixelBlockPoints[index].Y);
                    pixelBlockPoints[index] = modifiedPoint;
                    isModified = true;
                }
            }

            // ModifyRule runs once for the whole list, not once per moved point.
            if (isModified)
            {
                // Called on the state directly because the edits never went through a setter; any
                // other holder of the same list object sees the clamped points too.
                this.currentState.ModifyRule();
            }
        }

        /// <summary>
        /// Converts the pixel block points between saved and receiving video sizes,
        /// applying the camera calibration scale when the camera is fixed.
        /// </summary>
        /// <param name="scale"></param>
        /// <param name="isCameraFixed"></param>
        private void convertPixelBlockPoints(double scale, bool isCameraFixed)
        {
            // Nothing to convert without a list; the early return also skips the state
            // notification.
            if (pixelBlockPoints == null)
            {
                return;
            }

            //  If the saved video was QVGA and the receiving one as well,
            //  no conversion is needed. 
            if (IsReceivingVideoQVGA() && IsSavedVideoQVGA())
            {
                // When the saved and receiving sizes are both QVGA, even a fixed camera's scale is
                // not applied.
                return;
            }
            //  But when their format is different,
            //  take into account the ratio and how the pixel is stored.
            //  VGA : 60 * 34 + 1 = 2041
            //  QVGA : 45 * 17 = 765
            if (!IsReceivingVideoQVGA() && !IsSavedVideoQVGA())
            {
                //  If both are VGA, no conversion is needed.
                return;
            }

            // Center of the grid used as the pivot for scaling: (30, 17) is the middle of the
            // 0..60 by 0..34 range.
            double offsetX = 30;
            double offsetY = 17;
            // isModified is shared by every pass of the loop, so once one point changes, every
            // later point is written back and, on VGA, passed to RoundXY even if its own values
            // did not change.
            bool isModified = false;
            // Reached only when exactly one of the saved and receiving sizes is QVGA; the two
            // earlier returns handle the other cases.
            for (int index = 0; index < pixelBlockPoints.Count; index++)
            {
                var x = pixelBlockPoints[index].X;
                var y = pixelBlockPoints[index].Y;

                // Without a fixed camera no scaling happens. On VGA receiving video nothing else
                // sets isModified either, so the list is left as is: a saved QVGA rule received as
                // VGA keeps its points.
                if (isCameraFixed)
                {
                    // Offsets from the pivot can be negative; for point (20, 10) they are (-10,
                    // -7).
                    var offset_x = pixelBlockPoints[index].X - offsetX;
                    var offset_y = pixelBlockPoints[index].Y - offsetY;
                    // Multiplying by 8 here and dividing by 8 below cancel, so the result is
                    // round(offset * scale).
                    var orbital_radius_x = offset_x * 8;
                    var orbital_radius_y = offset_y * 8;
                    // Example: point (40, 20) with scale 1.5 gives offsets (10, 3), scaled to 15
                    // and 4.5; away-from-zero rounding turns 4.5 into 5, where banker's rounding
                    // would give 4, and -4.5 becomes -5.
                    var roundValue_x = Math.Round(orbital_radius_x * scale / 8, MidpointRounding.AwayFromZero);
                    var roundValue_y = Math.Round(orbital_radius_y * scale / 8, MidpointRounding.AwayFromZero);
                    // Adding the pivot back gives the scaled point; the example (40, 20) becomes
                    // (45, 22).
                    x = offsetX + roundValue_x;
                    y = offsetY + roundValue_y;
                    isModified = true;
                }
                // On QVGA receiving video every point passes through RoundXY with the same X range
                // 8..53 and Y range 0..34 used elsewhere for QVGA, and its return value is OR-ed
                // into isModified.
                if (IsReceivingVideoQVGA())
                {
                    // RoundXY receives x and y by ref, so the values it returns through them are
                    // the ones stored below.
                    isModified |= UtilConverter.RoundXY(8, 53, 0, 34, ref x, ref y);
                }
                else if (isModified)
                {
                    // On VGA receiving video RoundXY with the full 0..60 and 0..34 range runs only
                    // once a point has been modified, which here means only after scaling.
                    isModified |= UtilConverter.RoundXY(0, 60, 0, 34, ref x, ref y);
                }
                // The point is rebuilt from the possibly scaled and bounded x and y; unchanged
                // points before the first change are left alone.
                if (isModified)
                {
                    // As in correctPixelBlockPoints, the list is edited in place, so other holders
                    // of the same list see the new points.
                    var modifiedPoint = new Point(x, y);
                    pixelBlockPoints[index] = modifiedPoint;
                }

            }

            // One ModifyRule for the whole conversion, called directly on the state because the
            // setter was bypassed.
            if (isModified)
            {
                this.currentState.ModifyRule();
            }
        }

        /// <summary>
        /// Revise the value of the Pixel Block Points to conform to 
        /// The size of Tamper Detection and 32bit BlockSize (60Ｘ36).
        /// </summary>
        private void correctPixelBlockPointsTamperDetection()
        {
            // Replaced through the property, so the state is notified only when the new rectangle
            // differs in points or order from the old list.
            if (IsReceivingVideoQVGA())
            {
                // The QVGA rectangle narrows X to 8..53, the same limits correctPixelBlockPoints
                // applies to other rule types.
                PixelBlockPoints = CreatePixelBlockPointsTamperDetection(true);
            }
            else
            {
                PixelBlockPoints = CreatePixelBlockPointsTamperDetection(false);
            }
        }

        /// <summary>
        /// True if the video of this rule is QVGA
        /// </summary>
        /// <returns></returns>
        public bool IsVideoQVGA()
        {
            // Reads the same UserRuleID marker as IsSavedVideoQVGA, with 2 meaning QVGA.
            return (2 == UserRuleID);
        }

        /// <summary>
        /// Create PixelBlockPoints for Tamper Detection
        /// It depends on the setting of the receiving video size.
        /// </summary>
        /// <returns>A list of PixelBlockPoints for Tamper Detection.</returns>
        public static List<Point> CreatePixelBlockPointsTamperDetection(bool isQVGA)
        {
            // A new list is built on each call, so callers can change the result without affecting
            // other rules.
            var pixelBlockPointsTamper = new List<Point>();
            //  PolyLength is the relative distance between the two points. 
            //  60 x 34 Size

            // QVGA case
            if (isQVGA)
            {
                // Corners go clockwise from top-left: (8,0), (53,0), (53,34), (8,34).
                pixelBlockPointsTamper.Add(new Point(8, 0));
                pixelBlockPointsTamper.Add(new Point(53, 0));
                pixelBlockPointsTamper.Add(new Point(53, 34));
                pixelBlockPointsTamper.Add(new Point(8, 34));
            }
            // VGA case
            else
            {
                // The VGA rectangle covers the whole grid from (0,0) to (60,34) in the same corner
                // order.
                pixelBlockPointsTamper.Add(new Point(0, 0));
                pixelBlockPointsTamper.Add(new Point(60, 0));
                pixelBlockPointsTamper.Add(new Point(60, 34));
                pixelBlockPointsTamper.Add(new Point(0, 34));
            }

            // Four points, which meets RECT_PIXELBLOCKPOINTS_MIN, so a tamper rule in Rect mode
            // passes CheckInvalidDrawSetting.
            return pixelBlockPointsTamper;
        }

        /// <summary>
        /// Writes the same tamper rectangle as CreatePixelBlockPointsTamperDetection into a byte
        /// array as x,y pairs; the array needs at least 8 elements, or indexing throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static void SetPolyXYTamperDetection(Byte[] polyXY)
        {
            // Picks the size from the static receiving type, not from a parameter, unlike
            // CreatePixelBlockPointsTamperDetection.
            if (IsReceivingVideoQVGA())
            {
                // Elements 0..7 hold the four corners as (x, y) pairs in the same clockwise order;
                // later elements are left as they are.
                polyXY[0] = 8;
                polyXY[1] = 0;
                polyXY[2] = 53;
                polyXY[3] = 0;
                polyXY[4] = 53;
                polyXY[5] = 34;
                polyXY[6] = 8;
                polyXY[7] = 34;
            }
            else
            {
                // The VGA corners fit in a byte because the largest value is 60.
                polyXY[0] = 0;
                polyXY[1] = 0;
                polyXY[2] = 60;
                polyXY[3] = 0;
                polyXY[4] = 60;
                polyXY[5] = 34;
                polyXY[6] = 0;
                polyXY[7] = 34;
            }
        }

        #endregion

        #region Implements InterFace

        /// <summary>
        /// The current state decides what, if anything, is written into the dictionary for this
        /// rule at the given index.
        /// </summary>
        public virtual void BuildAdminParameter(int index, Dictionary<String, String> parameters)
        {
            this.currentState.BuildAdminParameter(index, parameters);
        }
        
        /// <summary>
        /// Add, delete and modify go only to the current state; any state change they cause comes
        /// back through ChangeState or ChangeStateOnly.
        /// </summary>
        public void AddRule()
        {
            this.currentState.AddRule();
        }

        /// <summary>
        /// Deletion is decided by the state; the rule object itself keeps its values.
        /// </summary>
        public void DeleteRule()
        {
            this.currentState.DeleteRule();
        }

        /// <summary>
        /// Lets outside callers report a change, for example after editing the PixelBlockPoints
        /// list in place.
        /// </summary>
        public void ModifyRule()
        {
            this.currentState.ModifyRule();
        }
        #endregion

        /// <summary>
        /// Change the state to the New State. Both new state and old state entched and left together.
        /// </summary>
        /// <param name="nextState"></param>
        public void ChangeState(AbstractRuleState nextState)
        {
            // The old state leaves before the new one enters, and currentState still points to the
            // old state while Enter runs, so code inside Enter that reads CurrentState sees the
            // old state.
            this.currentState.Leave();
            nextState.Enter();
            // Assigned only after both Leave and Enter return; if either throws, the rule keeps
            // its old state.
            this.currentState = nextState;
        }

        /// <summary>
        /// Completely change the state to the New State.
        /// </summary>
        /// <param name="nextState"></param>
        public void ChangeStateOnly(AbstractRuleState nextState)
        {
            // Skips Leave and Enter, so no entry or exit logic of either state runs.
            this.currentState = nextState;
        }

        /// <summary>
        ///  Change the detection type to the specified one. Also sets the initial values.
        /// </summary>
        /// <param name="detection"></param>
        public void SetRuleType(IntelligentSettingToolValue.RuleType detection)
        {
            // Written to the field, so the type change itself does not call ModifyRule.
            this.detection = detection;

            // The common maxima and object counts go through property setters, so they may notify
            // the state if they change; the per-type defaults below write fields and never do.
            setCommonFiexedValue();

            // Types without a case, such as None, get only the common values, and their Min
            // thresholds keep whatever values they had before.
            switch (this.detection)
            {
                case IntelligentSettingToolValue.RuleType.ObjectPresence:
                    setDefaultValueObjectPresence();
                    break;
                case IntelligentSettingToolValue.RuleType.AbandonedObject:
                    setDefaultValueObjectAbandonedObject();
                    break;
                case IntelligentSettingToolValue.RuleType.ObjectRemoval:
                    setDefaultValueObjectObjectRemoval();
                    break;
                case IntelligentSettingToolValue.RuleType.TamperDetection:
                    setDefaultValueObjectTamperDetection();
                    break;
                case IntelligentSettingToolValue.RuleType.PassingDetection:
                    setDefaultValueObjectPassingDetection();
                    break;
            }

        }

        /// <summary>
        /// Copy the detection into the Destination Rule
        /// </summary>
        /// <param name="dest"></param>
        public void CopyDetection(IntelligentRuleParameter dest)
        {
            // Set through the property on dest, so dest's state is notified if its type changes;
            // dest gets no defaults for the new type.
            dest.Detection = this.detection;

            // Only the fields that Equals and the defaults treat as relevant for the type are
            // copied; the draw mode and points are left for CopyRegionInfo.
            switch (this.detection)
            {
                // Presence copies only the overlay threshold, matching ObjectPresenceEquals.
                case IntelligentSettingToolValue.RuleType.ObjectPresence:
                    dest.OverlayRatioMin = this.overlayRatioMin;
                    break;
                case IntelligentSettingToolValue.RuleType.AbandonedObject:
                    dest.OverlayRatioMin = this.overlayRatioMin;
                    dest.ExistenceTimeMin = this.existenceTimeMin;
                    break;
                // Removal copies only the time threshold, while ObjectRemovalEquals also compares
                // region, object and appearance ratios.
                case IntelligentSettingToolValue.RuleType.ObjectRemoval:
                    dest.ExistenceTimeMin = this.existenceTimeMin;
                    break;
                case IntelligentSettingToolValue.RuleType.TamperDetection:
                    dest.RegionCoveredMin = this.regionCoveredMin;
                    break;
                // All three passing values are copied, matching PassingDetectionEquals.
                case IntelligentSettingToolValue.RuleType.PassingDetection:
                    dest.DirectionOfPassing = this.directionOfPassing;
                    dest.PositionOfPassingCriteria = this.positionOfPassingCriteria;
                    dest.TrackSize = this.trackSize;
                    break;
            }
        }

        /// <summary>
        /// Copy the poly line type and pixel block points to the Destination Rule
        /// </summary>
        /// <param name="dest"></param>
        public void CopyRegionInfo(IntelligentRuleParameter dest)
        {
            // The draw mode is copied first, so dest's mode and points come from the same rule.
            dest.SettingToolInfo = this.settingToolInfo;
            dest.PolyLengths = this.polyLengths;
            dest.PolyFills = this.polyFills;
            // dest gets its own copy of the points; this rule's list must not be null, because
            // List's copy constructor throws ArgumentNullException on null.
            dest.PixelBlockPoints = new List<Point>(this.pixelBlockPoints);
        }

        /// <summary>
        /// Copy the event enable flags into the Destination Rule
        /// </summary>
        /// <param name="dest"></param>
        public void CopyEvent(IntelligentRuleParameter dest)
        {
            // Each value goes through dest's setters, so dest's state receives ModifyRule only for
            // values that differ.
            dest.IsOnEventActionEnable = this.isOnEventActionEnable;
            dest.IsOffEventActionEnable = this.isOffEventActionEnable;
            dest.IsDetectActionEnable = this.isDetectActionEnable;
            dest.IsSendMailEnable = this.isSendMailEnable;
            dest.DeviceOutputOnEvent = this.deviceOutputOnEvent;
            dest.DeviceOutputOffEvent = this.deviceOutputOffEvent;
            dest.IsVideoRecordingEnable = this.isVideoRecordingEnable;
            dest.DeviceOutputOnEvent = this.deviceOutputOnEvent;
            dest.DeviceOutputOffEvent = this.deviceOutputOffEvent;
            dest.IsVideoRecordingEnable = this.isVideoRecordingEnable;
        }

        /// <summary>
        /// Verify a rule and the DrawingMode match(that is invalid or not).
        /// </summary>
        /// <returns></returns>
        public bool CheckInvalidDrawSetting()
        {
            //After changing to the rule without the drawing, verify whether the DrawingMode is not right.
            bool isInvalid = false;

            // A rule with no valid type is reported as not invalid, so this check passes for None.
            if ( !IsRuleTypeValid )
            {
                return isInvalid;
            }

            switch (settingToolInfo)
            {
                case IntelligentSettingToolValue.DrawMode.Rect:
                    // For example, a Rect rule with 3 points is invalid, and so is one with a null
                    // list.
                    if (pixelBlockPoints == null || pixelBlockPoints.Count < RECT_PIXELBLOCKPOINTS_MIN)
                    {
                        //For SetRuleType(), it is not a rect to draw the rule.
                        isInvalid = true;
                    }
                    break;
                case IntelligentSettingToolValue.DrawMode.Polygon:
                    if (pixelBlockPoints == null || pixelBlockPoints.Count < POLYGON_PIXELBLOCKPOINTS_MIN)
                    {
                        //For SetRuleType(), it is not a polygon to draw the rule.
                        isInvalid = true;
                    }
                    break;
                case IntelligentSettingToolValue.DrawMode.Line:
                    if (pixelBlockPoints == null || pixelBlockPoints.Count < LINE_PIXELBLOCKPOINTS_MIN)
                    {
                        //For SetRuleType(), it is not a line to draw the rule.
                        isInvalid = true;
                    }
                    break;
                // A rule with a valid type but no draw mode, or an unknown one, is always invalid.
                case IntelligentSettingToolValue.DrawMode.None:
                default:
                    //For SetRuleType(), it is not a region to draw the rule.
                    isInvalid = true;
                    break;
            }

            // True means the draw mode and points do not fit together; a Polygon rule with 2
            // points returns true.
            return isInvalid;
        }

        /// <summary>
        /// The check is decided by the current state.
        /// </summary>
        public bool CheckNameAsciiEmpty()
        {
            return currentState.CheckNameAsciiEmpty();
        }

        /// <summary>
        /// Returns true if the rule requires confirmation upon deleting.
        /// </summary>
        /// <returns></returns>
        public bool IsNeedDeleteConfirm()
        {
            // Goes through the public CurrentState property; the state decides whether deletion
            // needs a confirmation.
            return CurrentState.IsNeedDeleteConfirm();
        }

        // - - - - - Public Method - - - - -

        public void ClearValue()
        {
            //  The Rule State should be preserved.
            //  Since it's clear, set it to null before calling Initialize() and reset it later.
            AbstractRuleState tmpState = currentState;
            // Initialize sets the state to null so the resets do not notify; the saved reference
            // is put back right after.
            Initialize();
            // Without restoring the state, later calls such as AddRule or ModifyRule would hit a
            // null state; ClearValue keeps the rule's add, exist or modify status.
            currentState = tmpState;
        }

        // - - - - - Proteced Methods - - - - -
        protected void setCommonFiexedValue()
        {
            // The same maxima Initialize writes, applied again on each type change through
            // property setters.
            RegionCoveredMax = 10000;
            ObjectCoveredMax = 10000;
            ObjectSizeMax = 2040;
            ExistenceTimeMax = 9000;
            AppearanceRatioMax = 100;
            // The only place the object count range is set, to 1..32.
            ObjectCountMin = 1;
            ObjectCountMax = 32;
            OverlayRatioMax = 10000;
            
            // The color is passed through CheckRegionColor with the rule number, the same check
            // correctCommon runs, and is written back only if it changes.
            Int32 checkColor = ViewConverter.CheckRegionColor(this.Color, this.RuleNo);
            if (this.Color != checkColor)
            {
                this.Color = checkColor;
            }
            
        }

        // From here as presence
        protected void setDefaultValueObjectPresence()
        {
            // All fields here are written directly, so loading presence defaults never triggers
            // ModifyRule; settingToolInfo is not touched, so the current draw mode stays.
            regionCoveredMin = 0;           // No.1//region,regionCoveredMin             // Detection Ratio
            objectCoveredMin = 0;           // No.2//region,dispMinVal               // Overlap Ratio
            objectSizeMin = 0;              // No.3//pixel block point             // Area of rule(No longer used)
            existenceTimeMin = EXISTENCE_TIME_MIN_PRESENCE;           // No.4//parameters,existenceTimeMin        // Time Threshold(No longer used)
            appearanceRatioMin = APPEARANCE_RATIO_MIN_PRESENCE;         // No.5//parameters,detectMinValue       // Overlap ratio(No longer used)
            // Presence keeps OVERLAY_RATIO_SIZE_PRESENCE, the one threshold ObjectPresenceEquals
            // compares.
            overlayRatioMin = OVERLAY_RATIO_SIZE_PRESENCE;      // No.6//pixel block point             // Overlay Ratio
            fopft = FOPFT_DEFAULT;                     // For Tamper Detection Setting
            priority = 0;                            // For Area Priority Setting
            directionOfPassing = DIRECTION_OF_PASSING_INIT;           // For Passing Detection Setting
            positionOfPassingCriteria = POSITION_OF_PASSING_CRITERIA_INIT;    // For Passing Detection Setting
            trackSize = TRACKSIZE_INIT;                    // For Passing Detection Setting
        }

        // From here as Abandoned-Object
        protected void setDefaultValueObjectAbandonedObject()
        {
            // Abandoned-object defaults also leave settingToolInfo unchanged, so a Line mode left
            // from a passing rule stays until CorrectValues changes it to Rect.
            regionCoveredMin = 0;                       // No.1//region,regionCoveredMin        // Detection Ratio(No longer used)
            objectCoveredMin = 0;                       // No.2//region,dispMinVal          // Overlap Ratio(No longer used)
            objectSizeMin = 0;                          // No.3//pixel block point        // Area of rule(No longer used)
            // 300 is a multiple of 30 and above 60, so correctExistenceTimeMin keeps it.
            existenceTimeMin = EXISTENCE_TIME_MIN_ABANDONED;   // No.4//parameters,existenceTimeMin    // Time Threshold
            appearanceRatioMin = APPEARANCE_RATIO_MIN;                    // No.5//parameters,detectMinValue  // Overlap ratio
            // The overlay default is set here too, matching what AbandonedObjectEquals compares.
            overlayRatioMin = OVERLAY_RATIO_SIZE_PRESENCE;              // No.6//pixel block point        // Overlay Ratio(No longer used)
            fopft = FOPFT_DEFAULT;                              // For Tamper Detection Setting
            priority = 0;                                    // For Area Priority Setting
            directionOfPassing = DIRECTION_OF_PASSING_INIT;     // For Passing Detection Setting
            positionOfPassingCriteria = POSITION_OF_PASSING_CRITERIA_INIT;    // For Passing Detection Setting
            trackSize = TRACKSIZE_INIT;                    // For Passing Detection Setting
        }

        // From here as Object-Removal
        protected void setDefaultValueObjectObjectRemoval()
        {
            // The literals 7000 and 3000 are the same numbers as
            // REGION_COVERED_MIN_REMOVAL_CAM_FIX and OBJECT_COVERED_MIN_REMOVAL_CAM_FIX.
            regionCoveredMin = 7000;                    // No.1//region,regionCoveredMin         // Detection Ratio                  // Area of rule
            objectCoveredMin = 3000;                    // No.2//region,dispMinVal           // Overlap Ratio
            fopft = FOPFT_DEFAULT;                                  // For Tamper Detection Setting
            objectSizeMin = OBJECT_SIZE_MIN_REMOVAL;                          // No.3//pixel block point         // Area of rule(No longer used)
            existenceTimeMin = EXISTENCE_TIME_MIN_REMOVAL;      // No.4//parameters,existenceTimeMin     // Time Threshold
            appearanceRatioMin = APPEARANCE_RATIO_MIN;              // No.5//parameters,detectMinValue   // Overlap ratio(No longer used)
            overlayRatioMin = OVERLAY_RATIO_SIZE_DEFAULT;           // No.6//pixel block point         // Overlay Ratio
            priority = 0;                               // For Area Priority Setting
            // Removal is one of the two types whose defaults pick a draw mode; Polygon matches its
            // CorrectValues fallback.
            settingToolInfo = IntelligentSettingToolValue.DrawMode.Polygon;        // Line Type
            directionOfPassing = DIRECTION_OF_PASSING_INIT;      // For Passing Detection Setting
            positionOfPassingCriteria = POSITION_OF_PASSING_CRITERIA_INIT;    // For Passing Detection Setting
            trackSize = TRACKSIZE_INIT;                    // For Passing Detection Setting
        }

        // From here as Tamper-Detection
        protected void setDefaultValueObjectTamperDetection()
        {
            // Tamper defaults keep their draw mode as is; correctTamperDetection later forces Rect
            // and replaces the points.
            objectCoveredMin = 0;                                       // No.2//region,dispMinVal           // Overlap Ratio(No longer used)
            // REGION_COVERED_MIN_TAMPER_CAM_FIX (5000) is used, not REGION_COVERED_MIN_TAMPER.
            regionCoveredMin = REGION_COVERED_MIN_TAMPER_CAM_FIX;       // No.1//region,regionCoveredMin     // Detection Ratio
            objectSizeMin = 0;                                          // No.3//pixel block point         // Area of rule(No longer used)
            existenceTimeMin = EXISTENCE_TIME_MIN;                 // No.4//parameters,existenceTimeMin         // Time Threshold(No longer used)
            appearanceRatioMin = APPEARANCE_RATION_MIN_TAMPER_CAM_FIX;                                    // No.5//parameters,detectMinValue    // Overlap ratio(No longer used)
            // The only default that gives Fopft a non-zero value, matching correctTamperDetection.
            fopft = FOPFT_DEFAULT_TAMPER;                               // For Tamper Detection Setting
            overlayRatioMin = OVERLAY_RATIO_SIZE_DEFAULT;                        // No.6//pixel block point         // Overlay Ratio
            priority = 0;                                               // For Area Priority Setting
            directionOfPassing = DIRECTION_OF_PASSING_INIT;                       // For Passing Detection Setting
            positionOfPassingCriteria = POSITION_OF_PASSING_CRITERIA_INIT;                // For Passing Detection Setting
            trackSize = TRACKSIZE_INIT;                                // For Passing Detection Setting
        }

        // From here as Passing detection
        protected void setDefaultValueObjectPassingDetection()
        {
            // Passing defaults write only the passing values, Fopft, priority and the draw mode,
            // so the Min thresholds stay from the rule's previous type.
            fopft = FOPFT_DEFAULT;                                    // For Tamper Detection Setting
            directionOfPassing = DIRECTION_OF_PASSING_INIT;                 // For Passing Detection Setting
            positionOfPassingCriteria = POSITION_OF_PASSING_CRITERIA_INIT;              // For Passing Detection Setting
            trackSize = TRACKSIZE_INIT;                              // For Passing Detection Setting
            priority = 0;                                           // For Area Priority Setting
            // Line mode is set directly, so the rule needs at least LINE_PIXELBLOCKPOINTS_MIN
            // points to pass CheckInvalidDrawSetting.
            settingToolInfo = IntelligentSettingToolValue.DrawMode.Line;                   // Line Type
        }
    }
}
