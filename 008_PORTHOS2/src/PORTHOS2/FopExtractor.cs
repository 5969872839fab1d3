using System;
using ResultCodes = PORTHOS2.PORTHOS2_ErrorCode.PTS2_ErrorCodes_t;

namespace PORTHOS2
{
    /// <summary>
    /// Class that takes a processed JPEG image and gets out the Porthos
    /// segment sections
    /// </summary>
    public class FopExtractor
    {
        /// <summary>
        /// Default Construction
        /// </summary>
        public FopExtractor()
        {
        }
        /// <summary>
        /// Takes the processed JPG image and tries to extract the frame, object,
        /// bitmap and frame remainder sections of the Porthos segment
        /// </summary>
        /// <param name="jpegData">The complete JPG image</param>
        /// <param name="markerNum">the marker where VOP is searched</param>
        /// <returns>Null if the marker number is invalid, the input array if the
        /// sections cannot be found, else the array of extracted sections</returns>
        public static byte[] JpegExtractor(byte[] jpegData, UInt32 markerNum)
        {
            // validate input(s)
            if (markerNum < 0 || markerNum > 0xEF)
            {
                // Invalid Input
                return null;
            }

            // Convert
            UInt32 vopFopMarker = markerNum;
            int vopStartIndex = 0;

            int frameMultiLenFormat = 0;
            int frameStartIdx = 0;
            int frameEndIdx = 0;
            int frameLen = 0;

            int objectLen = 0;
            int objectStartIdx = 0;
            int objectEndIdx = 0;

            int bitmapIndex = 0;
            int bitmapLen = 0;
            int bitmapStartIdx = 0;
            int bitmapEndIdx = 0;

            int frameRemainderIndex = 0;
            int frameRemainderLen = 0;
            int frameRemainderStartIdx = 0;
            int frameRemainderEndIdx = 0;

            int arrayIndex = 0;

            #region find length of original jpg minus vop portion

            try
            {
                // Do a quick check to see if Porthos OP segment is included
                // Porthos OP segments magic number is [0xff][vopFopMarker]
                for (int j = 0; j < jpegData.Length; j++)
                {
                    // Stops at the first 0xFF followed by the marker byte. A match at index 0
                    // leaves vopStartIndex at 0, which the check below treats as no segment found.
                    // Reading j + 1 past the last byte throws, and the catch then returns the
                    // input unchanged.
                    if (jpegData[j] == 0xff && jpegData[j + 1] == vopFopMarker)
                    {
                        vopStartIndex = j;
                        break;
                    }
                }

                // Porthos metadata magic number is "VB"
                if (vopStartIndex != 0)
                {
                    for (int j = vopStartIndex; j < jpegData.Length; j++)
                    {
                        if (jpegData[j] == 0x56 && jpegData[j + 1] == 0x42)
                        {
                            frameMultiLenFormat = j;
                            frameMultiLenFormat = frameMultiLenFormat + PORTHOS2_Constants.IMAGE_TAG_AND_LENGTH;

                            frameMultiLenFormat = frameMultiLenFormat + PORTHOS2_Constants.METADATA_START_MARKER_FORMAT_LENGTH;
                            break;
                        }
                    }
                }
                else
                {
                    // This is not a Porthos Image
                    return jpegData;
                }

                // Find the frame section
                // frame section starts at [0x50][0xDA] and ends before the object section [0x50][0x01]
                for (int j = vopStartIndex; j < jpegData.Length; j++)
                {
                    // frameStartIdx is overwritten on every 0x50 0xDA pair before the first 0x50
                    // 0x01, so the last such pair ahead of the object tag becomes the frame start.
                    if (jpegData[j] == PORTHOS2_Constants.VOP_APPN_SEGMENT_MAGIC_NUM_1 &&
                            jpegData[j + 1] == PORTHOS2_Constants.VOP_APPN_SEGMENT_MAGIC_NUM_2)
                    {
                        frameStartIdx = j;
                    }

                    if (jpegData[j] == 0x50 &&
                            jpegData[j + 1] == 0x01)
                    {
                        // The frame section ends one byte before the object tag, and its length
                        // counts both ends. For example, a start at 200 and an object tag at 260
                        // give an end of 259 and a length of 60.
                        frameEndIdx = j - 1;
                        frameLen = frameEndIdx - frameStartIdx + 1;
                        break;
                    }
                }

                // frameLen stays 0 when no object tag follows the marker, and the image is then
                // passed back as not being a Porthos image.
                if (frameLen == 0)
                {
                    // This is not a Porthos Image
                    return jpegData;
                }

                // Find the object section
                // object section format is [0x50][0x01] [objlen] [OBJECT]
                for (int j = frameEndIdx + 1; j < jpegData.Length; j++)
                {
                    if (jpegData[j] == 0x50 &&
                        jpegData[j + 1] == 0x01)
                    {
                        // The section length is a big-endian 16-bit value right after the two tag
                        // bytes. It excludes the 4-byte tag and length header, so the end is start
                        // + 4 + len - 1. For example, a tag at 260 with a length of 0x0010 gives
                        // an end of 279 and 20 bytes copied.
                        objectLen = (int)(jpegData[j + 2] << 8) |
                                (int)(jpegData[j + 3]);
                        objectStartIdx = j;
                        objectEndIdx = objectStartIdx + PORTHOS2_Constants.IMAGE_TAG_AND_LENGTH + objectLen - 1;
                        break;
                    }
                }

                // A section that is present but declares a length of 0 is treated the same as a
                // missing one.
                if (objectLen == 0)
                {
                    // This is not a Porthos Image
                    return jpegData;
                }

                // Find the bitmap section
                // bitmap section format is [0x50][0x02] [bitmaplen] [BITMAP]
                for (int j = objectEndIdx + 1; j < jpegData.Length; j++)
                {
                    if (jpegData[j] == 0x50 &&
                        jpegData[j + 1] == 0x02)
                    {
                        bitmapLen = (int)(jpegData[j + 2] << 8) |
                                (int)(jpegData[j + 3]);
                        bitmapIndex = j;
                        bitmapStartIdx = bitmapIndex;
                        bitmapEndIdx = bitmapStartIdx + PORTHOS2_Constants.IMAGE_TAG_AND_LENGTH + bitmapLen - 1;

                        break;
                    }
                }

                if (bitmapLen == 0)
                {
                    // This is not a Porthos Image
                    return jpegData;
                }

                // Find the frame remainder section
                // frame remainder section format is [0x50][0x03] [framelen] [FRAMEREMAINDER]
                for (int j = bitmapEndIdx + 1; j < jpegData.Length; j++)
                {
                    if (jpegData[j] == 0x50 &&
                        jpegData[j + 1] == 0x03)
                    {
                        frameRemainderLen = (int)(jpegData[j + 2] << 8) |
                                (int)(jpegData[j + 3]);
                        frameRemainderIndex = j;
                        frameRemainderStartIdx = frameRemainderIndex;
                        frameRemainderEndIdx = frameRemainderStartIdx + PORTHOS2_Constants.IMAGE_TAG_AND_LENGTH + frameRemainderLen - 1;
                        break;
                    }
                }

                if (frameRemainderLen == 0)
                {
                    // This is not a Porthos Image
                    return jpegData;
                }

                // The track section [0x51][0xDA] ... [0x51][0x00] follows the frame remainder
                // inside the same segment, whose big-endian length follows its marker.
                int segmentEndIdx = Math.Min(jpegData.Length, vopStartIndex + 2 + ((jpegData[vopStartIndex + 2] << 8) | jpegData[vopStartIndex + 3]));
                int trackStartIdx = segmentEndIdx;
                for (int j = frameRemainderEndIdx + 1; j + 1 < segmentEndIdx; j++)
                {
                    if (jpegData[j] == 0x51 && jpegData[j + 1] == 0xDA)
                    {
                        trackStartIdx = j;
                        break;
                    }
                }
                int trackLen = segmentEndIdx - trackStartIdx;

                #endregion

                #region Porthos metadata section copyover

                // total len of extracted sections
                int finalArrayLen =
                    frameLen +                                  // len of frame section
                    (PORTHOS2_Constants.IMAGE_TAG_AND_LENGTH +  // len of object section
                    objectLen) +
                    (PORTHOS2_Constants.IMAGE_TAG_AND_LENGTH +  // len of bitmap section
                    bitmapLen) +
                    (PORTHOS2_Constants.IMAGE_TAG_AND_LENGTH +  // len of frameremainder section
                    frameRemainderLen) +
                    2 +                                         // len of end marker
                    trackLen;                                   // len of track section

                // Done with original jpg, make smaller array
                byte[] tempJpeg = new byte[finalArrayLen];

                // insert frame section
                arrayIndex = 0;
                // The copy order fixes the output layout as frame, object, bitmap, frame
                // remainder, the 0x50 0x00 end marker, then the track section if there is one.
                System.Array.Copy(jpegData, frameStartIdx, tempJpeg, arrayIndex, frameEndIdx - frameStartIdx + 1);
                arrayIndex = arrayIndex + (frameEndIdx - frameStartIdx + 1);

                // insert object section
                System.Array.Copy(jpegData, objectStartIdx, tempJpeg, arrayIndex, objectEndIdx - objectStartIdx + 1);
                arrayIndex = arrayIndex + (objectEndIdx - objectStartIdx + 1);

                // insert bitmap section
                System.Array.Copy(jpegData, bitmapStartIdx, tempJpeg, arrayIndex, bitmapEndIdx - bitmapStartIdx + 1);
                arrayIndex = arrayIndex + (bitmapEndIdx - bitmapStartIdx + 1);

                // insert frame remainder section
                System.Array.Copy(jpegData, frameRemainderStartIdx, tempJpeg, arrayIndex, frameRemainderEndIdx - frameRemainderStartIdx + 1);
                arrayIndex = arrayIndex + (frameRemainderEndIdx - frameRemainderStartIdx + 1);

                // insert end of segment marker
                tempJpeg[arrayIndex] = 0x50;
                // These two bytes match VOP_APPN_SEGMENT_MAGIC_NUM_END_1 and
                // VOP_APPN_SEGMENT_MAGIC_NUM_END_2.
                tempJpeg[arrayIndex+1] = 0x00;

                // insert track section
                System.Array.Copy(jpegData, trackStartIdx, tempJpeg, arrayIndex + 2, trackLen);

                #endregion

                // done
                return tempJpeg;
            }
            catch
            {
                // Any exception, including an index past the end of the array, returns the input
                // unchanged. Callers cannot tell this result apart from the not-Porthos case.
                return jpegData;
            }
        }
    }
}
