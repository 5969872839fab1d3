/*
 * Rasterizes polygon data into a packed bit mask using the dpparm2 polygon converter.
 * ConvertPolygonsToShape loads the lengths, coordinates and fills into a polygon object and picks
 * a grid size from the length of the caller's buffer. It then gets one bool per grid cell back and
 * packs each group of eight into a byte, written in place into that buffer. Any exception raised
 * inside the try block is reported as PTS_ErrorUnknown rather than thrown.
 */
using System;
using ResultCodes = PORTHOS2.PORTHOS2_ErrorCode.PTS2_ErrorCodes_t;

namespace PORTHOS2
{
    public class FopCliWrapper
    {
        #region Constructor
        public FopCliWrapper()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The length of shapes picks the grid size on entry, and shapes receives the packed mask;
        /// the return value is a PTS2_ErrorCodes_t value cast to UInt32.
        /// </summary>
        public static UInt32 ConvertPolygonsToShape(
            byte[] shapes, UInt32 poly_Lengths, byte[] poly_XY, UInt32 poly_Fills)
        {
            // default to Success
            UInt32 mgostatus = (UInt32)ResultCodes.PTS_Success;

            dpparm2.CDPPMFOPPolygons mgolib = null;
            bool[] shapesBool = null;

            try
            {
                // Start Setup
                dpparm2.CDPPMDataPolyBase polygons = new dpparm2.CDPPMDataPolyBase();

                // Setup Polygon Poly_Lengths
                polygons.PolyLengths = poly_Lengths;

                // Setup Polygon Poly_XY's
                for (Int32 i = 0; i < poly_XY.Length; i++)
                {
                    // Each coordinate byte is handed to the polygon object at its own index, in
                    // array order.
                    polygons.SetPos(i, poly_XY[i]);
                }

                // Setup Polygon Poly Fills
                polygons.PolyFills = poly_Fills;

                // Initialize shapes
                shapesBool = new bool[shapes.Length];

                // Create mLIBGO
                mgolib = new dpparm2.CDPPMFOPPolygons();

                // End Setup
                int _bitmapWidth = 80;
                int _bitmapHeight = 60;

                // The buffer size picks the grid. 80x60 needs 4800 / 8 = 600 bytes and 60x34
                // needs 2040 / 8 = 255 bytes; any smaller buffer selects 40x30, which fills 150
                // bytes.
                if (shapes.Length < (_bitmapWidth * _bitmapHeight) / 8)
                {
                    _bitmapWidth = 60;
                    _bitmapHeight = 34;
                }
                if (shapes.Length < (_bitmapWidth * _bitmapHeight) / 8)
                {
                    _bitmapWidth = 40;
                    _bitmapHeight = 30;
                }

                // mLIBGO returns data in bool form
                shapesBool = mgolib.ConvertPolygonsToShape(
                        polygons,
                        (UInt16)_bitmapWidth,
                        (UInt16)_bitmapHeight);

                int byteConvert = 0;
                int currentIndex = 0;

                // Convert bool to uint8_t
                for (int i = 0; i < shapes.Length; i++)
                {
                    // Output byte i is built from the eight cells 8*i through 8*i+7.
                    currentIndex = 8 * i;

                    for (int j = 0; j < 8; j++)
                    {
                        // The first cell of each group lands in the most significant bit: j=0
                        // shifts by 7 and j=7 by 0, so true, six falses, then true packs to 0x81.
                        byteConvert =
                            byteConvert + (Convert.ToByte(shapesBool[currentIndex + j]) <<
                            ((8 - j) - 1));
                    }

                    shapes[i] = (byte)byteConvert;
                    // Reset so the next byte starts with no bits carried over from this one.
                    byteConvert = 0;
                }
            }
            catch
            {
                // exception returns UnknownError
                mgostatus = (UInt32)ResultCodes.PTS_ErrorUnknown;
            }

            // Clean-Up
            mgolib = null;
            shapesBool = null;

            return mgostatus;
        }
        #endregion
    }
}
