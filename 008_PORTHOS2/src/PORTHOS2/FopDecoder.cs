using System;
using System.Linq;
using System.Collections.Generic;
using ResultCode = PORTHOS2.PORTHOS2_ErrorCode.PTS2_ErrorCodes_t;

namespace PORTHOS2
{
    /// <summary>
    /// Decodes a JPEG with Porthos meta data
    /// </summary>
    public class FopDecoder
    {
        /// <summary>
        /// Block map values for foreground and background; they equal VOP_ELEMENT_FOREGROUND and
        /// VOP_ELEMENT_BACKGROUND.
        /// </summary>
        public const int ELEMENT_BACKGROUND = -2;
        public const int ELEMENT_FOREGROUND = -1;

        /// <summary>
        /// Valid values for the type argument of GetBlockInfo; that argument is rejected outside 0
        /// to 1.
        /// </summary>
        public const int MASK_TYPE_OBJECT = 0;
        public const int MASK_TYPE_RULE = 1;

        /// <summary>
        /// Native
        /// </summary>
        FOP_Decoder m_native;
        /// <summary>
        /// Track decoder of the current frame
        /// </summary>
        FOP_TrackDecoder m_track;
        /// <summary>
        /// Objects
        /// </summary>
        List<ObjectData> m_objects;
        /// <summary>
        /// Mask
        /// </summary>
        List<int> m_mask;
        /// <summary>
        /// Mask Error
        /// </summary>
        UInt32 m_maskError;
        /// <summary>
        /// Data Initialized
        /// </summary>
        bool m_isInitialized;

        #region Construction
        /// <summary>
        /// Default Construction
        /// </summary>
        public FopDecoder()
        {
            // Every query returns NotInitialized or false until SetFopData succeeds.
            m_maskError = 0;
            m_isInitialized = false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Is the rule active
        /// </summary>
        /// <param name="ruleNum">Rule number</param>
        /// <returns>true if rule is active, otherwise false</returns>
        public bool IsRuleActive(UInt32 ruleNum)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return false;
                }

                // ruleNum is unsigned, so only the upper bound takes effect, and valid rules are 0
                // to 15.
                if (ruleNum < 0 || ruleNum >= PORTHOS2_Constants.VOP_NUMBER_OF_RULES)
                {
                    return false;
                }

                return m_native.IsRuleActive(ruleNum);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Is the rule triggered
        /// </summary>
        /// <param name="ruleNum">Rule number</param>
        /// <returns>true if rule is triggered, otherwise false</returns>
        public bool IsRuleTriggered(UInt32 ruleNum)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return false;
                }

                if (ruleNum < 0 || ruleNum >= PORTHOS2_Constants.VOP_NUMBER_OF_RULES)
                {
                    return false;
                }

                return m_native.IsRuleTriggered(ruleNum);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Set the FOP Data and decode
        /// </summary>
        /// <param name="jpegData">JPEG Data Package</param>
        /// <returns>PTS_Success if set successfully, otherwise non PTS_Success</returns>
        public UInt32 SetFopData(byte[] jpegData)
        {
            try
            {
                var stat = (UInt32)ResultCode.PTS_Error;

                #region Clean Up
                if (m_mask != null)
                {
                    m_mask.Clear();
                    m_mask.Capacity = 0;
                }

                if (m_objects != null)
                {
                    m_objects.Clear();
                    m_objects.Capacity = 0;
                }

                m_mask = null;
                m_objects = null;
                m_native = null;
                m_track = null;
                #endregion

                #region Init
                // Earlier results are dropped before decoding, so a failed call leaves the
                // instance uninitialized rather than keeping the previous image.
                m_native = new FOP_Decoder();
                m_maskError = 0;
                m_isInitialized = false;
                #endregion

                // The 0x50 sections end with 0x50 0x00; a track section may follow them.
                int fopLength = GetFopSectionLength(jpegData);

                var decodeStatus = m_native.SetFopData(
                    ref jpegData,
                    (uint)fopLength);

                if (fopLength < jpegData.Length)
                {
                    int trackEnd;
                    m_track = new FOP_TrackDecoder();
                    m_track.SetTrackData(ref jpegData, fopLength, out trackEnd);
                }

                // Only PTS_Error from the native decode is rejected; any other status still has to
                // pass IsValid.
                if (decodeStatus != (uint)ResultCode.PTS_Error)
                {
                    if (m_native.IsValid() == true)
                    {
                        var numEncodedObjects = m_native.GetNumEncodedObjects();

                        // Parse Out Floodfill Segmentation
                        m_objects = new List<ObjectData>((int)numEncodedObjects);

                        for (int i = 0; i < numEncodedObjects; i++)
                        {
                            // Objects are copied once here. GetObject hands out these copies and
                            // does not query the native decoder again.
                            m_objects.Add(new ObjectData(m_native.GetObjectOrg((uint)i)));
                        }

                        // -- Done
                        stat = (uint)ResultCode.PTS_Success;
                        m_isInitialized = true;
                    }
                }

                return stat;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_SystemNotExpected;
            }
        }
        /// <summary>
        /// Get the IDs of the tracks in the frame
        /// </summary>
        /// <returns>Track IDs, empty when the frame has no valid track section</returns>
        public List<UInt32> GetTrackIDList()
        {
            if (!m_isInitialized || m_track == null || !m_track.IsValid())
            {
                return new List<UInt32>();
            }

            return new List<UInt32>(m_track.GetTrackIDList());
        }
        /// <summary>
        /// Get a track of the frame
        /// </summary>
        /// <param name="trackID">Track ID</param>
        /// <param name="trackData">Copy of the track</param>
        /// <returns>PTS_Success if found, otherwise non PTS_Success</returns>
        public UInt32 GetTrack(UInt32 trackID, ref TrackData trackData)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                TrackData track = (m_track != null && m_track.IsValid()) ? m_track.GetTrackData(trackID) : null;
                if (track == null)
                {
                    return (uint)ResultCode.PTS_ValidationInvalidInput;
                }

                trackData = track;
                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Get the JPEG major version
        /// </summary>
        /// <param name="major">Major Version</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetMajorVersion(ref UInt32 major)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                major = m_native.GetMajorVersion();
                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Get the JPEG minor version
        /// </summary>
        /// <param name="minor">Minor Version</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetMinorVersion(ref UInt32 minor)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                minor = m_native.GetMinorVersion();
                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Get the Frame Count
        /// </summary>
        /// <param name="frameNum">Frame Count</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetFrameNumber(ref UInt32 frameNum)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                frameNum = m_native.GetFrameNumber();
                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Get the bitmap width
        /// </summary>
        /// <param name="width">Width</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetWidth(ref UInt32 width)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                width = m_native.GetWidth();

                // The width is written to the ref argument even when the range check fails.
                if (width < PORTHOS2_Constants.FOP_ENCODED_BITMAPSIZE_WIDTH_MIN || width > PORTHOS2_Constants.FOP_ENCODED_BITMAPSIZE_WIDTH_MAX)
                {
                    return (uint)ResultCode.PTS_InvalidBitmapSize;
                }

                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_SystemNotExpected;
            }
        }
        /// <summary>
        /// Get the bitmap height
        /// </summary>
        /// <param name="height">Height</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetHeight(ref UInt32 height)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                height = m_native.GetHeight();

                // As with the width, the height is stored before it is range-checked.
                if (height < PORTHOS2_Constants.FOP_ENCODED_BITMAPSIZE_HEIGHT_MIN || height > PORTHOS2_Constants.FOP_ENCODED_BITMAPSIZE_HEIGHT_MAX)
                {
                    return (uint)ResultCode.PTS_InvalidBitmapSize;
                }

                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_SystemNotExpected;
            }
        }
        /// <summary>
        /// Get the blockmap floodfill type
        /// </summary>
        /// <param name="floodFillType">FloodFill Type</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetFloodFillType(ref UInt32 floodFillType)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                floodFillType = m_native.GetFloodFillType();
                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Get the Client Data
        /// </summary>
        /// <param name="ruleNum">Rule Number</param>
        /// <param name="clientData">Client Data</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetClientData(UInt32 ruleNum, ref UInt32 clientData)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                if (ruleNum < 0 || ruleNum >= PORTHOS2_Constants.VOP_NUMBER_OF_RULES)
                {
                    return (uint)ResultCode.PTS_ValidationInvalidInput;
                }

                // The rule must be within both the fixed rule count and the client data length
                // reported by the native decoder.
                if (ruleNum >= m_native.GetClientDataLength())
                {
                    return (uint)ResultCode.PTS_ValidationInvalidInput;
                }

                clientData = m_native.GetClientData(ruleNum);

                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Get the Number of Detected Objects
        /// </summary>
        /// <param name="numDetectedObjects">Number of Detected Objects</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetNumDetectedObjects(ref UInt32 numDetectedObjects)
        {
            try
            {
                // validation checking
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                numDetectedObjects = m_native.GetNumDetectedObjects();

                if (numDetectedObjects < PORTHOS2_Constants.FOP_DETECTED_NUMBER_OF_OBJECTS_MIN ||
                        numDetectedObjects > PORTHOS2_Constants.FOP_DETECTED_NUMBER_OF_OBJECTS_MAX)
                {
                    return (uint)ResultCode.PTS_ValidationInvalidOutput;
                }

                // valid
                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Get the Number of Encoded Objects
        /// </summary>
        /// <param name="numEncodedObjects">Number of Encoded Objects</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetNumEncodedObjects(ref UInt32 numEncodedObjects)
        {
            try
            {
                // validation checking
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                // get the number of detected objects
                UInt32 numDetectedObjects = 0;
                numDetectedObjects = m_native.GetNumDetectedObjects();

                // Fewer detected objects than encoded ones is treated as inconsistent data.
                if (numDetectedObjects < m_objects.Count)
                {
                    return (uint)ResultCode.PTS_Error;
                }

                // valid
                numEncodedObjects = (UInt32)m_objects.Count;

                if (numEncodedObjects < PORTHOS2_Constants.FOP_ENCODED_NUMBER_OF_OBJECTS_MIN ||
                        numEncodedObjects > PORTHOS2_Constants.FOP_ENCODED_NUMBER_OF_OBJECTS_MAX)
                {
                    return (uint)ResultCode.PTS_ValidationInvalidOutput;
                }

                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Get the Object
        /// </summary>
        /// <param name="objectNum">Object Number</param>
        /// <param name="objData">Object Data</param>
        /// <returns>PTS_Success if successful, otherwise non PTS_Success</returns>
        public UInt32 GetObject(UInt32 objectNum, ref ObjectData objData)
        {
            try
            {
                // validation checking
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                // validate objectNum
                UInt32 numEncodedObjects = 0;

                // get the number of encoded objects
                numEncodedObjects = m_native.GetNumEncodedObjects();

                // objectNum is checked against the native encoded count and capped at 127, but it
                // indexes the list copied in SetFopData.
                if (objectNum < 0 || objectNum >= numEncodedObjects ||
                        objectNum < PORTHOS2_Constants.FOP_ENCODED_NUMBER_OF_GETOBJECTS_MIN ||
                        objectNum > PORTHOS2_Constants.FOP_ENCODED_NUMBER_OF_GETOBJECTS_MAX)
                {
                    return (uint)ResultCode.PTS_ValidationInvalidInput;
                }

                // sucess
                objData = m_objects[(int)objectNum];
                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Get the Blockmap Bitmap Floodfill BlockInfo
        /// </summary>
        /// <param name="x">Blockmap X Position</param>
        /// <param name="y">Blockmap Y Position</param>
        /// <param name="type">Mask Info Type(Object or Rule)</param>
        /// <param name="blockInfo">Block Info, id of object or rule id</param>
        /// <returns>PTS_Success if Successful, otherwise non PTS_Sucess</returns>
        public UInt32 GetBlockInfo(UInt32 x, UInt32 y, int type, ref int blockInfo)
        {
            try
            {
                // validate initialization
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                UInt32 width = 0, height = 0;

                // The return codes are ignored here; the out-of-range width and height are still
                // written and used for the bounds check.
                GetWidth(ref width);
                GetHeight(ref height);

                if (x >= width || y >= height || type < MASK_TYPE_OBJECT || type > MASK_TYPE_RULE)
                {
                    return (uint)ResultCode.PTS_ValidationInvalidInput;
                }

                blockInfo = m_native.GetBlockInfo(x, y, type);
                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_SystemNotExpected;
            }
        }
        /// <summary>
        /// Get the triggered VOP mask for a specified position
        /// </summary>
        /// <param name="x">Blockmap X Position</param>
        /// <param name="y">Blockmap Y Position</param>
        /// <param name="ruleMask">rule mask</param>
        /// <returns>PTS_Success if Successful, otherwise non PTS_Sucess</returns>
        public UInt32 GetTriggeredRuleMask(UInt32 x, UInt32 y, ref UInt32 ruleMask)
        {
            try
            {
                // validate initialization
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                UInt32 width = 0, height = 0;

                // get the width and the height
                GetWidth(ref width);
                GetHeight(ref height);

                if (x >= width || y >= height)
                {
                    return (uint)ResultCode.PTS_ValidationInvalidInput;
                }

                ruleMask = m_native.GetTriggeredRuleMask(x, y);

                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_SystemNotExpected;
            }
        }
        /// <summary>
        /// Returns a mask of all objects in bitmap
        /// Call everytime a new bitmap data is that is set
        /// </summary>
        /// <param name="objectIdMask">Mask of all objects</param>
        /// <returns>PTS_Success if mask is valid, otherwise non PTS_Success</returns>
        public UInt32 GetObjectIdMask(int[] objectIdMask)
        {
            try
            {
                // validate initialization
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                // Call the native to run floodfill
                // Only if mask is null i.e has not been called once yet
                if (m_mask == null)
                {
                    CopyNativeMask();
                }

                m_native.FloodFillObjects();
                CopyNativeMask();

                if (m_maskError == (uint)ResultCode.PTS_InvalidMask)
                {
                    // Only set if GetMask on the Native returns no mask
                    return (uint)ResultCode.PTS_ValidationInvalidInput;
                }
                else
                {
                    m_maskError = (uint)ResultCode.PTS_Success;
                }

                // send out the mask
                for (int i = 0; i < m_mask.Count; i++)
                {
                    objectIdMask[i] = m_mask[i];
                }

                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        /// <summary>
        /// Returns a mask of all rules in bitmap
        /// Call everytime a new bitmap data is that is set
        /// </summary>
        /// <param name="ruleIdMask">Mask of all rules</param>
        /// <returns>PTS_Success if mask is valid, otherwise non PTS_Success</returns>
        public UInt32 GetRuleIdMask(int[] ruleIdMask)
        {
            try
            {
                if (!m_isInitialized)
                {
                    return (uint)ResultCode.PTS_NotInitialized;
                }

                // Call the native to run floodfill
                // Only if mask is null i.e has not been called once yet
                if (m_mask == null)
                {
                    CopyNativeMask();
                }

                m_native.FloodFillRules();
                CopyNativeMask();

                if (m_maskError == (uint)ResultCode.PTS_InvalidMask)
                {
                    // Only set if GetMask on the Native returns no mask
                    return (uint)ResultCode.PTS_ValidationInvalidInput;
                }
                else
                {
                    m_maskError = (uint)ResultCode.PTS_Success;
                }

                // The same size rule as for the object mask applies to ruleIdMask.
                for (int i = 0; i < m_mask.Count; i++)
                {
                    ruleIdMask[i] = m_mask[i];
                }

                return (uint)ResultCode.PTS_Success;
            }
            catch (Exception)
            {
                return (uint)ResultCode.PTS_Error;
            }
        }
        #endregion

        #region Private Methods
        private void CopyNativeMask()
        {
            if (m_mask != null)
            {
                m_mask.Clear();
                m_mask.Capacity = 0;
                m_mask = null;
            }

            // The capacity is width * height, for example 80 * 60 = 4800; the list is replaced
            // below in any case.
            m_mask = new List<int>((int)(m_native.GetWidth() * m_native.GetHeight()));

            // m_maskError records whether the native decoder returned a mask, and the public mask
            // methods check it afterwards.
            int[] mask = m_native.GetMask();

            if (mask == null)
            {
                m_maskError = (uint)ResultCode.PTS_InvalidMask;
            }
            else
            {
                m_maskError = (uint)ResultCode.PTS_Success;
            }

            m_mask = new List<int>(mask.ToArray());
        }
        /// <summary>
        /// Length of the 0x50 sections up to and including their 0x50 0x00 end marker, or the
        /// whole buffer when they can't be walked
        /// </summary>
        private static int GetFopSectionLength(byte[] data)
        {
            int index = PORTHOS2_Constants.METADATA_START_MARKER_FORMAT_LENGTH;
            while (index + 1 < data.Length && data[index] == PORTHOS2_Constants.VOP_APPN_SEGMENT_MAGIC_NUM_1)
            {
                if (data[index + 1] == PORTHOS2_Constants.VOP_APPN_SEGMENT_MAGIC_NUM_END_2)
                {
                    return index + 2;
                }
                if (index + 3 >= data.Length)
                {
                    break;
                }
                index += PORTHOS2_Constants.IMAGE_TAG_AND_LENGTH + ((data[index + 2] << 8) | data[index + 3]);
            }
            return data.Length;
        }
        #endregion
    }

    #region Error Codes

    /// <summary>
    /// Error Codes defination
    /// </summary>
    public class PORTHOS2_ErrorCode
    {
        /// <summary>
        /// Codes are grouped by range: 0 to 2 general, 10000s mask and bitmap, 20000s validation,
        /// 60000s system errors.
        /// </summary>
        public enum PTS2_ErrorCodes_t : UInt32
        {
            /// Function call was successful, i.e., no error happened.
            PTS_Success = 0,

            /// General unspecified error
            PTS_Error = PTS_Success + 1,

            /// Data has not been initialized, call SetFopData()
            PTS_NotInitialized = PTS_Error + 1,

            /// Mask is Invalid
            PTS_InvalidMask = 10000,

            /// Bitmap Size is invalid
            PTS_InvalidBitmapSize = PTS_InvalidMask + 1,

            /// Validation Check Failed on Input
            PTS_ValidationInvalidInput = 20000,

            /// Validation Check Failed on Output
            PTS_ValidationInvalidOutput = PTS_ValidationInvalidInput + 1,

            // System Error(generally cannot happen)
            PTS_SystemNotExpected = 60000,

            PTS_ErrorUnknown = PTS_SystemNotExpected + 1,
        };
    }

    #endregion

    #region Objects

    /// <summary>
    /// Object
    /// </summary>
    public class ObjectData
    {
        #region Fields
        /// <summary>
        /// A snapshot of one native object record, copied field by field at decode time.
        /// </summary>
        public UInt32 Rules;
        public UInt32 Size;
        public UInt32 XMin;
        public UInt32 YMin;
        public UInt32 XMax;
        public UInt32 YMax;
        public UInt32 RepXCoord;
        public UInt32 Age;
        public UInt32 Stability;
        public UInt32 CenX;
        public UInt32 CenY;
        #endregion

        #region Constructor
        public ObjectData(FOP_ObjectData native)
        {
            this.Rules = native.Rules;
            this.Size = native.Size;
            this.XMin = native.XMin;
            this.YMin = native.YMin;
            this.XMax = native.XMax;
            this.YMax = native.YMax;
            this.RepXCoord = native.RepXCoord;
            this.Age = native.Age;
            this.Stability = native.Stability;
            this.CenX = native.CenX;
            this.CenY = native.CenY;
        }

        /// <summary>
        /// Leaves every field at 0; callers can use it as the initial value for the ref argument of
        /// GetObject.
        /// </summary>
        public ObjectData()
        {
        }
        #endregion
    }

    #endregion

    #region Constants

    /// <summary>
    /// Constants
    /// </summary>
    public class PORTHOS2_Constants
    {
        /// <summary>
        /// Represents foreground in encoding and decoding block map info
        /// </summary>
        public const int VOP_ELEMENT_FOREGROUND = -1;

        /// <summary>
        /// Represents background in encoding and decoding block map info
        /// </summary>
        public const int VOP_ELEMENT_BACKGROUND = -2;

        /// <summary>
        /// Number of rules
        /// </summary>
        public const int VOP_NUMBER_OF_RULES = 16;

        /// <summary>
        /// Floodfill 4-way binary type, value is 1
        /// </summary>
        public const UInt32 VOP_FLOODFILL_TYPE_4_WAY_BINARY = 1;

        /// <summary>
        /// Requesting mask type RAW, value is -1
        /// </summary>
        public const int VOP_MASK_TYPE_RAW = -1;

        /// <summary>
        /// vop mask type object, value is 0
        /// </summary>
        public const int VOP_MASK_TYPE_OBJECT = 0;

        /// <summary>
        /// vop mask type rule, value is 1
        /// </summary>
        public const int VOP_MASK_TYPE_RULE = 1;

        /// <summary>
        /// FOP Bitmap Size, minimum width of the bitmap
        /// </summary>
        public const int FOP_ENCODED_BITMAPSIZE_WIDTH_MIN = 0;

        /// <summary>
        /// FOP Bitmap Size, minimum height of the bitmap
        /// </summary>
        public const int FOP_ENCODED_BITMAPSIZE_HEIGHT_MIN = 0;

        /// <summary>
        /// FOP Bitmap Size, maximum width of the bitmap
        /// </summary>
        public const int FOP_ENCODED_BITMAPSIZE_WIDTH_MAX = 80;

        /// <summary>
        /// FOP Bitmap Size, maximum height of the bitmap
        /// </summary>
        public const int FOP_ENCODED_BITMAPSIZE_HEIGHT_MAX = 60;

        /// <summary>
        /// FOP minimum number of detected objects
        /// </summary>
        public const int FOP_DETECTED_NUMBER_OF_OBJECTS_MIN = 0;

        /// <summary>
        /// FOP mximum number of detected objects
        /// </summary>
        public const int FOP_DETECTED_NUMBER_OF_OBJECTS_MAX = 65535;

        /// <summary>
        /// FOP minimum number of encoded objects
        /// </summary>
        public const int FOP_ENCODED_NUMBER_OF_OBJECTS_MIN = 0;

        /// <summary>
        /// FOP maximum number of encoded objects
        /// </summary>
        public const int FOP_ENCODED_NUMBER_OF_OBJECTS_MAX = 255;

        /// <summary>
        /// FOP minimum number of get on objects
        /// </summary>
        public const int FOP_ENCODED_NUMBER_OF_GETOBJECTS_MIN = 0;

        /// <summary>
        /// FOP maximum number of get on objects
        /// </summary>
        public const int FOP_ENCODED_NUMBER_OF_GETOBJECTS_MAX = 127;

        /// <summary>
        /// The Porthos Segment Marker
        /// </summary>
        public const UInt32 VOP_APPN_SEGMENT_MARKER = 0xE8;
        /// <summary>
        /// 0x50 0xDA marks the frame section start searched by FopExtractor; 0x50 0x00 is the end
        /// marker it appends.
        /// </summary>
        public const UInt32 VOP_APPN_SEGMENT_MAGIC_NUM_1 = 0x50;
        public const UInt32 VOP_APPN_SEGMENT_MAGIC_NUM_2 = 0xDA;
        public const UInt32 VOP_APPN_SEGMENT_MAGIC_NUM_END_1 = 0x50;
        public const UInt32 VOP_APPN_SEGMENT_MAGIC_NUM_END_2 = 0x00;


        /// <summary>
        /// Foreground Encoding, value is 0 bitmap
        /// </summary>
        public const UInt32 VOP_FOREGROUND_ENCODING_BITMAP = 0;

        /// <summary>
        /// Segment Markers
        /// </summary>
        public const UInt32 JPEG_SEGMENT_MARKER = 0xff;
        public const UInt32 JPEG_SEGMENT_START = 0xD8;

        public const UInt32 JPEG_SEGMENT_APP_MIN = 0xe0;
        public const UInt32 JPEG_SEGMENT_APP_MAX = 0xef;
        /// <summary>
        /// The "VB" pair FopExtractor searches for after the segment marker.
        /// </summary>
        public const UInt32 VOP_APPN_MAGIC_NUM_1 = 0x56;
        public const UInt32 VOP_APPN_MAGIC_NUM_2 = 0x42;
        public const int MAGIC_NUMBER_LENGTH = 4;
        /// <summary>
        /// Each tagged section starts with 2 tag bytes and a 2-byte big-endian length that does not
        /// count this header.
        /// </summary>
        public const int IMAGE_TAG_AND_LENGTH = 4;
        public const int METADATA_START_MARKER_FORMAT_LENGTH = 4;

        public const UInt32 JPEG_FRAMEDATA_START = 1;
        public const UInt32 JPEG_BITMAP_START = 2;
        public const UInt32 JPEG_OBJECTDATA_START = 3;

        public const UInt32 OBJECT_GETRECORDSIZELOOP_MAX = 255;

        /// <summary>
        /// Bitmap Section Length
        /// </summary>
        public const UInt32 BITMAPSECTION_LENGTH = 151;
    }

    #endregion
}
