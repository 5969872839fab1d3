/*
 * Decodes a byte frame made of 0x50-prefixed markers into frame metadata, a width-by-height bitmap
 * mask and a list of per-object records, then labels regions of the mask on demand. SetFopData
 * resets state and checks the frame's first and last two bytes. ParseSegment walks the markers and
 * hands each payload to ParseFrameMetadata, ParseMask or ParseObjectMetadata; the data is marked
 * valid when the walk reaches a marker of type 0x00. The mask is one shared int array: parsing
 * fills it with two bit values, and FloodFillObjects or FloodFillRules overwrite the connected
 * region under each object's representative point with its object index or rule number, while
 * m_maskState records which labeling the array holds. GetBlockInfo and GetTriggeredRuleMask run
 * these fills themselves, and all getters read the state left by the last SetFopData call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FOP_ObjectDecoder;

public class FOP_Decoder
{
    /// <summary>
    /// Values stored in m_maskState; the first two are also mask cell values, -2 for a clear bit
    /// and -1 for a set bit or a rule-less object. The state values 0 and 1 mean the mask holds
    /// object indices or rule numbers.
    /// </summary>
    private const int VOP_MASK_STATE_NOTINITIALIZED = -2;
    private const int VOP_MASK_STATE_RAW = -1;
    private const int VOP_MASK_STATE_OBJECTID = 0;
    private const int VOP_MASK_STATE_RULEID = 1;

    private bool m_IsValid;
    private UInt32 m_MajorVersion;
    private UInt32 m_MinorVersion;
    private UInt32 m_FrameNumber;
    private UInt32 m_Width;
    private UInt32 m_Height;
    /// <summary>
    /// Object count as reported by the frame metadata, read separately from m_Objects, so
    /// GetNumDetectedObjects and GetNumEncodedObjects can differ.
    /// </summary>
    private UInt32 m_NumObjects;
    private UInt32 m_FloodFillType;
    private UInt32 m_ActiveRules;
    private UInt32 m_TriggeredRules;

    private List<UInt32> m_ClientData;
    private List<FOP_ObjectData> m_Objects;
    /// <summary>
    /// Row-major labels of width*height cells, indexed y * m_Width + x; null until a mask marker of
    /// type 0x00 is parsed.
    /// </summary>
    private int[] m_Mask;
    /// <summary>
    /// Total buffer length given to SetFopData; ParseObjectMetadata uses it to require the object
    /// records to end exactly two bytes before the buffer end.
    /// </summary>
    private UInt32 m_JpegLengthAll;
    /// <summary>
    /// Which labeling m_Mask currently holds; the fill methods compare against it to skip repeating
    /// the same fill.
    /// </summary>
    private int m_maskState;

    /// <summary>
    /// Starts with no mask and invalid, so IsValid is false before any SetFopData call; m_Objects
    /// and m_ClientData stay null until then.
    /// </summary>
    public FOP_Decoder()
    {
        m_Mask = null;
        m_IsValid = false;
        m_maskState = VOP_MASK_STATE_NOTINITIALIZED;
    }

    /// <summary>
    /// Returns 0 when the frame decodes completely and 1 otherwise. Objects, client data, mask and
    /// mask state are reset first, but frame number, size, rule and flood-fill fields keep values
    /// from an earlier call until a new frame metadata marker overwrites them.
    /// </summary>
    public UInt32 SetFopData(ref byte[] jpegData, UInt32 length)
    {
        m_JpegLengthAll = length;
        m_IsValid = false;
        m_Objects = new List<FOP_ObjectData>();
        m_ClientData = new List<UInt32>();
        m_Mask = null;
        m_maskState = VOP_MASK_STATE_NOTINITIALIZED;

        UInt32 status;

        //Check Start of Image, End of image
        uint start = length;
        // length must cover the two leading and two trailing bytes and may not exceed the array;
        // the frame must start with 0x50 0xDA and end with 0x50 0x00, the trailing pair being the
        // end marker that ParseSegment stops at.
        if (jpegData != null && length >= 4 && length <= jpegData.Length &&
            jpegData[0] == 0x50 && jpegData[1] == 0xDA && jpegData[length - 2] == 0x50 && jpegData[length-1] == 0x00)
        {
            // Parsing begins at offset 2, after the two leading bytes; the total length is passed,
            // and ParseSegment's bounds checks compare absolute offsets against it.
            ParseSegment(ref jpegData, 2, (int)start);
            if (m_IsValid)
                status = 0;
            else
                status = 1;
        }
        else
        {
            m_IsValid = false;
            status = 1;
        }
        return status;
    }

    /// <summary>
    /// Reads the major and minor version bytes, then walks markers laid out as 0x50, a type byte, a
    /// two-byte big-endian payload length and the payload. Any malformed marker or failed payload
    /// parse returns with m_IsValid still false; a marker of type 0x00 ends the walk successfully.
    /// </summary>
    private void ParseSegment(ref byte[] jpegData, int start, int length)
    {	
        int mibuf = start;
        //Minor version and Major version
        m_MajorVersion = jpegData[mibuf++];
        m_MinorVersion = jpegData[mibuf++]; 
    
        while (mibuf - start < length)
        {	

            // Marker
            if (mibuf + 2 > length || jpegData[mibuf++] != 0x50)
            {
                return;
            }


            // Marker type
            int markerType = jpegData[mibuf++];
            if (markerType == 0x00)
                break;


            // Marker length
            if (mibuf + 2 > length)
            {
                return;
            }

            // Big-endian: bytes 0x00 0x11 give a payload of 17 bytes, which must fit between the
            // current offset and the end of the buffer.
            int markerLength = jpegData[mibuf++] << 8;
            markerLength |= jpegData[mibuf++];
            if (markerLength > length - mibuf)
            {
                return;
            }

            switch (markerType)
            { 

                // Frame Metadata
              case 0x01:
                if (false == ParseFrameMetadata(ref jpegData, mibuf, markerLength))
                {
                    return;
                }
                break; 

                // Mask
              case 0x02:
                // The mask marker is one type byte and a bitmap of width times height bits, the
                // size the frame metadata gives, so frame metadata must come first, or the check
                // uses whatever width and height were left from before.
                if ((long)(markerLength - 1) * 8 != (long)m_Width * m_Height)
                {
                    return;
                }
                if (false == ParseMask(jpegData, mibuf, markerLength))
                {
                    return;
                }
                break; 

                // Object Metadata
              case 0x03:
                if (false == ParseObjectMetadata(jpegData, mibuf, markerLength))
                {
                    return;
                }
                break; 

              // Unknown marker types end decoding rather than being skipped.
              default:
                return;
            } 

            // Move to the next marker
            mibuf += markerLength;
        } 

        m_IsValid = true;
    } 

    /// <summary>
    /// Reads fields of an id byte, a length byte and a value, each value read big-endian from
    /// fieldLen bytes. Order is fixed: each case checks that the byte just past its value is the
    /// next expected id (1, then 2, up to 7), so a missing or reordered field fails. Bounds are
    /// checked against the whole buffer, not the marker length.
    /// </summary>
    private bool ParseFrameMetadata(ref byte[] jpegData, int start, int length)
    {
        int mibuf = start;
        while (mibuf - start < length)
        { 
            // Object Field Id and Length
            if (mibuf + 2 > jpegData.Length)
            {
                return false;
            }
            byte fieldId = jpegData[mibuf++];
            byte fieldLen = jpegData[mibuf++];
            // Requires room for the value plus the next field's id and length bytes.
            if (mibuf + fieldLen + 2 > jpegData.Length)
            {
                return false;
            }
            int numBlocks;
            switch (fieldId)
            { 

                // Frame Number
              case 0x01:
                m_FrameNumber = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);


                if (0x02 != jpegData[mibuf + fieldLen])
                {
                    return false;
                }
                break; 

                // Mask Height and Width
              case 0x02:
                // Width and height split the value evenly: fieldLen 4 gives two bytes each, so
                // bytes 00 40 00 30 mean 64 by 48.
                numBlocks = fieldLen >> 1;
                m_Width = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf,numBlocks);

                m_Height = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf + numBlocks, numBlocks);
                if (0x03 != jpegData[mibuf + fieldLen])
                {
                    return false;
                }
                break; 

                // Number Of Objects
              case 0x03:
                m_NumObjects = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);


                if (0x04 != jpegData[mibuf + fieldLen])
                {
                    return false;
                }
                break; 

                // Flood fill type
              case 0x04:
                m_FloodFillType = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);


                if (0x05 != jpegData[mibuf + fieldLen])
                {
                    return false;
                }
                break; 

                // Active rules
              case 0x05:
                m_ActiveRules = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);


                if (0x06 != jpegData[mibuf + fieldLen])
                {
                    return false;
                }
                break; 

                // Triggered rules
              case 0x06:
                m_TriggeredRules = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);


                if (0x07 != jpegData[mibuf + fieldLen])
                {
                    return false;
                }
                break; 

                // Client data
              case 0x07:
                // After client data, the next byte must be 0x50 starting the next marker; failing
                // that, the byte two further on must be 0x02.
                if (0x50 != jpegData[mibuf + fieldLen] && (mibuf + fieldLen + 2 >= jpegData.Length || 0x02 != jpegData[mibuf + fieldLen + 2]))
                {
                    return false;
                }
                numBlocks = 2;
                // One 16-bit big-endian value per two bytes: fieldLen 6 gives three entries, and
                // an odd final byte is ignored.
                m_ClientData = new List<uint>(new uint[(int)fieldLen >> 1]);
                for (int i = 0; i < m_ClientData.Count();i++ )
                {
                    m_ClientData[i] = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf + numBlocks * i, numBlocks);
                }
                break; 

                // Restart Marker
              case 0x50:
                // A 0x50 id means fieldLen holds the following marker's type byte; the read fails
                // when the second byte after that type byte is 0x02, otherwise fieldLen bytes are
                // skipped like any field.
                if (0x02 == jpegData[mibuf + 1])
                {
                    return false;
                }
                break;

                // The default cause an error
              default:
                return false;
            } 

            // Move to the next metadata field
            mibuf += fieldLen;
        } 

        return true;
    } 

    /// <summary>
    /// Decodes a mask payload whose first byte is the mask type. Only type 0x00 builds a mask;
    /// other types leave m_Mask as it was yet still report success and set the state to raw.
    /// </summary>
    private bool ParseMask(byte[] jpegData, int start, int length)
    {
        int mibuf = start;

        // Check mask type
        byte maskType = jpegData[mibuf++];
        if (maskType == 0x00)
        {  

            // Validate mask
            if ((long)(length - 1) * 8 != (long)m_Width * m_Height)
            {
                return false;
            }

            // Free mask if present
            if (m_Mask != null)
            {
                m_Mask = null;
            }

            // Construct mask
            m_Mask = new int[m_Width * m_Height];
            if (m_Mask == null)
            {
                return false;
            }
            UInt32 xx = 0;
            UInt32 yy = 0;
            while (mibuf - start < length)
            {	

                // Read a Byte
                byte nextByte = jpegData[mibuf++];


                // Parse each bit
                for (int bitNum = 7; bitNum >= 0; bitNum--)
                {	

                    // Assign either raw mask
                    m_Mask[yy * m_Width + xx] = (nextByte & (1 << bitNum)) != 0 ? VOP_MASK_STATE_RAW : VOP_MASK_STATE_NOTINITIALIZED;
                    xx++;


                    // Adjust X, Y
                    if (xx >= m_Width)
                    {
                        xx = 0;
                        yy++;
                        if (yy >= m_Height)
                        {
                            break;
                        }
                    }
                } 
            } 
        }


        // Assign raw
        m_maskState = VOP_MASK_STATE_RAW;
        return true;
    } 

    /// <summary>
    /// Reads a two-byte object count, a record definition of (field id, field length) pairs, and
    /// then that many fixed-size records, each decoded by FOP_ObjectData with the same definition.
    /// </summary>
    private bool ParseObjectMetadata(byte[] jpegData, int start, int length)
    {
        int mibuf = start;

        if (length < 2)
        {
            return false;
        }

        // Read the number of objects
        UInt32 numObjects = ((UInt32)jpegData[mibuf++]) << 8;
        numObjects |= jpegData[mibuf++];


        // Read the record definition
        int recordDefStart = mibuf;
        // Sum of the defined field lengths, which is the byte size of one record.
        uint recordLen = 0;
        int numFields = 0;
        while (true)
        {
            if (mibuf + 1 >= jpegData.Length)
            {
                return false;
            }
            if (jpegData[mibuf++] == 0x00)
            {
                break;
            }
            recordLen += jpegData[mibuf++];
            numFields++;
            // Caps the definition at 255 fields.
            if (numFields > 255)
            {
                return false;
            }
        } 

        // The 0x00 id ends the pairs, and a second 0x00 byte must follow it.
        if (jpegData[mibuf] != 0x00)
        {
            return false;
        }
        mibuf++;


        // CHECK the record length is correct
        if (13 == recordLen)
        {
            if (length != 18 + 13 * numObjects || this.m_JpegLengthAll != (mibuf + recordLen * numObjects + 2))
            {
                return false;
            }
        }
        else if (14 == recordLen)
        {
            if (length != 18 + 14 * numObjects || this.m_JpegLengthAll != (mibuf + recordLen * numObjects + 2))
            {
                return false;
            }
        }
        else if (16 == recordLen)
        {
            if (length != 18 + 16 * numObjects || this.m_JpegLengthAll != (mibuf + recordLen * numObjects + 2))
            {
                return false;
            }
        }
        else
        {
            return false;
        } 

        // Read the Object Info
        m_Objects = new List<FOP_ObjectData>();
        for (UInt32 i = 0; i < numObjects; i++)
        {	

            // Read the Object Info
            m_Objects.Add(new FOP_ObjectData(jpegData, (UInt32)recordDefStart, (UInt32)mibuf));


            // Advance
            mibuf += (int)recordLen;
        } 

        return true;
    } 


    /// <summary>
    /// Relabels each object's mask region with the lowest rule number from 0 to 15 set both in the
    /// object's Rules and in m_TriggeredRules: Rules 0b0110 with triggered 0b0100 gives 2. Objects
    /// with no such rule get -1. Each fill starts at (RepXCoord, YMin) and replaces the connected
    /// region holding that cell's current value, so after FloodFillObjects it replaces object
    /// indices rather than raw bits.
    /// </summary>
    public void FloodFillRules()
    {	

        // No need to floodfill twice
        if (VOP_MASK_STATE_RULEID == m_maskState)
        {
            return;
        }

        foreach (FOP_ObjectData oi in m_Objects)
        {
            UInt32 ruleMask = oi.Rules;


            // Find the rule that caused the trigger and floodfill
            int ruleNum;
            for (ruleNum = 0; ruleNum < 16; ruleNum++)
            {
                if ((ruleMask & (1 << ruleNum)) == 0)
                {
                    continue;
                }
                if ((m_TriggeredRules & (1 << ruleNum)) == 0)
                {
                    continue;
                }

                // floodfill the object and assign the first rule that caused the object to be sent
                FloodFillAt((int)oi.RepXCoord, (int)oi.YMin, ruleNum);
                break;
            }


            // Floodfill the object anyway, as a non-sent object
            if (16 == ruleNum)
            {
                FloodFillAt((int)oi.RepXCoord, (int)oi.YMin, VOP_MASK_STATE_RAW);
            }
        }
        m_maskState = VOP_MASK_STATE_RULEID;
    } 

    /// <summary>
    /// Labels each object's region with its index in m_Objects, 0 for the first. The state check
    /// only skips a repeat of this same labeling, so calling this after FloodFillRules refills over
    /// the rule numbers.
    /// </summary>
    public void FloodFillObjects()
    {	

        // No need to floodfill twice
        if (VOP_MASK_STATE_OBJECTID == m_maskState)
        {
            return;
        }


        // Floodfill each object
        int objNum = 0;
        foreach (FOP_ObjectData oi in m_Objects)
        {
            FloodFillAt((int)oi.RepXCoord, (int)oi.YMin, objNum);
            objNum++;
        }

        m_maskState = VOP_MASK_STATE_OBJECTID;
    } 

    /// <summary>
    /// Scanline fill that replaces the 4-connected region of cells equal to the start cell's value
    /// with val. Does nothing without a mask of width*height cells, for a start point outside it,
    /// or when the start cell already equals val; that last check also keeps the loop from
    /// revisiting filled cells forever.
    /// </summary>
    private void FloodFillAt(int xStart, int yStart, int val)
    {

        // Check the start position lies inside the mask
        if (m_Mask == null || (long)m_Width * m_Height != m_Mask.Length ||
            xStart < 0 || yStart < 0 || xStart >= m_Width || yStart >= m_Height)
        {
            return;
        }

        // Check the predicate
        int prevVal = m_Mask[yStart * m_Width + xStart];
        if (prevVal == val)
        {
            return;
        }


        // Algorithm from: http://en.wikipedia.org/wiki/Flood_fill
        Queue<UInt32> q = new Queue<uint>();
        q.Enqueue((UInt32)xStart);
        q.Enqueue((UInt32)yStart);
        while (q.Count != 0)
        {
            uint x = q.First();
            q.Dequeue();
            uint y = q.First();
            q.Dequeue();

            // A queued cell may have been filled by an earlier run since it was enqueued.
            if (m_Mask[y * m_Width + x] != prevVal)
            {
                continue;
            }

            // Moves to the left end of the run, then fills rightwards to its right end, queueing
            // every matching cell directly above and below.
            while (x > 0 && m_Mask[y * m_Width + x - 1] == prevVal)
            {
                x--;
            }

            for (UInt32 i = x; i < m_Width && m_Mask[y * m_Width + i] == prevVal; i++)
            {
                m_Mask[y * m_Width + i] = val;


                if(y > 0 && m_Mask[(y-1) * m_Width + i] == prevVal)
                {
                    q.Enqueue(i);
                    q.Enqueue(y - 1);
                }

                if(y < m_Height - 1 && m_Mask[(y + 1) * m_Width + i] == prevVal)
                {
                    q.Enqueue(i);
                    q.Enqueue(y + 1);
                }
            }
        }
    } 

    public bool IsValid()
    {
        return m_IsValid;
    } 

    public UInt32 GetMajorVersion()
    {
        return m_MajorVersion;
    } 

    public UInt32 GetMinorVersion()
    {
        return m_MinorVersion;
    } 

    public UInt32 GetFrameNumber()
    {
        return m_FrameNumber;
    } 

    public UInt32 GetWidth()
    {
        return m_Width;
    } 

    public UInt32 GetHeight()
    {
        return m_Height;
    } 

    public UInt32 GetNumDetectedObjects()
    {
        return m_NumObjects;
    } 

    public UInt32 GetNumEncodedObjects()
    {
        return (UInt32)m_Objects.Count;
    } 

    public UInt32 GetFloodFillType()
    {
        return m_FloodFillType;
    } 

    public bool IsRuleActive(UInt32 ruleNum)
    {
        // Tests bit ruleNum of the active-rule mask; C# uses only the low five bits of the shift
        // count, so ruleNum 32 reads bit 0.
        return (m_ActiveRules >> (int)ruleNum & 0x01) != 0 ? true : false;
    } 

    public bool IsRuleTriggered(UInt32 ruleNum)
    {
        return (m_TriggeredRules >> (int)ruleNum & 0x01) != 0 ? true : false;
    } 

    /// <summary>
    /// Indexes the list directly; an index at or past GetClientDataLength throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public UInt32 GetClientData(UInt32 ruleNum)
    {
        return m_ClientData[(int)ruleNum];
    }
    public UInt32 GetClientDataLength()
    {
        int len = m_ClientData.Count();
        return ((UInt32)len);
    }
    public FOP_ObjectData GetObjectOrg(UInt32 objectNum)
    {
        return m_Objects[(int)objectNum];
    } 

    /// <summary>
    /// Returns the current cell value, which after any fill is an object index or rule number
    /// rather than the parsed bit.
    /// </summary>
    public int GetBlockInfo(UInt32 x, UInt32 y)
    {
        return m_Mask[y * m_Width + x];
    }

    /// <summary>
    /// Type -1 returns the cell without refilling, so it shows raw values only if no fill has run
    /// since parsing. Types 0 and 1 fill by object or by rule first; any other type gives 0.
    /// </summary>
    public int GetBlockInfo(UInt32 x, UInt32 y, int type)
    {
        if (type == VOP_MASK_STATE_RAW)
        {
            return m_Mask[y * m_Width + x];
        }
        else if (type == VOP_MASK_STATE_OBJECTID)
        {
            FloodFillObjects();
            return m_Mask[y * m_Width + x];
        }
        else if (type == VOP_MASK_STATE_RULEID)
        {
            FloodFillRules();
            return m_Mask[y * m_Width + x];
        }
        return 0;
    }

    /// <summary>
    /// Labels by object index, then returns the Rules bits of the object covering (x, y); cells
    /// still negative, or with an index that has no record, give 0.
    /// </summary>
    public UInt32 GetTriggeredRuleMask(UInt32 x, UInt32 y)
    {
        FloodFillObjects();
        int objNum = m_Mask[y * m_Width + x];
        if (objNum < 0 || objNum > 255)
        {
            return 0;
        }
        if (m_Objects.Count < objNum + 1)
        {
            return 0;
        }
        return m_Objects[objNum].Rules;
    } 

    /// <summary>
    /// Returns the array itself, so later fills change what the caller holds.
    /// </summary>
    public int[] GetMask()
    {
        return m_Mask;
    } 

} 
