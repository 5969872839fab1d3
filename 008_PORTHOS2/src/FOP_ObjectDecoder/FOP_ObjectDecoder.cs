/*
 * Decodes big-endian integers and the per-object records of the object metadata marker.
 * FOP_ObjectData walks a record definition of (field id, field length) pairs alongside the record
 * bytes. It reads each known field with FOP_Util.ReadBigEndian into a public UInt32 and skips the
 * bytes of unknown ids.
 */
using System;

namespace FOP_ObjectDecoder
{
    public class FOP_Util
    {
        /// <summary>
        /// Folds bytes in most significant first, so 0x01 0x2C gives 300. Length 0 gives 0, and
        /// past four bytes the earlier bytes are shifted out of the 32-bit result.
        /// </summary>
        public static UInt32 ReadBigEndian(byte[] data, int start, int length)
        {
            UInt32 val = 0;
            for (; length > 0; length--)
            {
                val = val << 8 | data[start++];
            }
            return val;
        }
    }
}

public class FOP_ObjectData
{
    /// <summary>
    /// fieldDefStart points at the definition pairs and recordStart at this record's bytes. The
    /// walk ends at a 0x00 id, and fields the definition omits stay 0.
    /// </summary>
    public FOP_ObjectData(byte[] jpegData, UInt32 fieldDefStart, UInt32 recordStart)
    {

        int mibuf = (int)recordStart;
        byte fieldId = jpegData[fieldDefStart++];
        while (fieldId != 0x00)
        {

            // Read the field according to the record definition
            byte fieldLen = jpegData[fieldDefStart++];
            int numBlocks;
            switch (fieldId)
            {

                // Object Rules
                case (0x01):
                    Rules = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);
                    break;

                // Object Size
                case (0x02):
                    Size = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);
                    break;

                // Object Dimentions
                case (0x03):
                    // The value splits into four equal parts for XMin, YMin, XMax and YMax:
                    // fieldLen 8 gives two bytes each. A fieldLen not divisible by four leaves
                    // trailing bytes unread.
                    numBlocks = fieldLen >> 2;
                    XMin = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, numBlocks);
                    YMin = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf + numBlocks, numBlocks);
                    XMax = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf + numBlocks * 2, numBlocks);
                    YMax = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf + numBlocks * 3, numBlocks);
                    break;

                // Object Representative x-coordinate
                case (0x04):
                    RepXCoord = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);
                    break;

                // Object Age
                case (0x05):
                    Age = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);
                    break;

                // Object Stability
                case (0x06):
                    Stability = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, fieldLen);
                    break;

                // Object's Centroid
                case (0x07):
                    // Centroid x and y take half the value each.
                    numBlocks = fieldLen >> 1;
                    CenX = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf, numBlocks);
                    CenY = FOP_ObjectDecoder.FOP_Util.ReadBigEndian(jpegData, mibuf + numBlocks, numBlocks);
                    break;
            }

            // Advance the metadata using the size given in the record definition
            mibuf += fieldLen;

            // Read next record definition
            fieldId = jpegData[fieldDefStart++];
        }
    }

    public FOP_ObjectData()
    {
        
    }
    /// <summary>
    /// Copies all eleven fields into a separate object with the same values.
    /// </summary>
    public FOP_ObjectData(FOP_ObjectData other)
    {
        Rules = other.Rules;
        Size = other.Size;
        XMin = other.XMin;
        YMin = other.YMin;
        XMax = other.XMax;
        YMax = other.YMax;
        RepXCoord = other.RepXCoord;
        Age = other.Age;
        Stability = other.Stability;
        CenX = other.CenX;
        CenY = other.CenY;
    }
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
}
