/*
 * Wraps one PORTHOS2 FopDecoder that turns analytics data carried in a JPEG's APP9 segment into a
 * per-cell object ID mask, rule flags and track data. GetDetectedData pulls the payload out of the
 * image. GetObjectIdMask then passes that payload to the decoder through SetFopData.
 * IsRuleTriggerd, GetBlockInfoEx, GetTrackIDList and GetTrack query that same decoder without
 * taking a payload themselves. The decoder is created once in the constructor and shared by every
 * call on the instance.
 */
using System.Collections.Generic;
using PORTHOS2;

namespace Selnevel.Intelligent.Image
{
    /// <summary>
    /// Porthosに対してdecodeなどの要求を行います。
    /// </summary>
    public class IntelligentService
    {
        private FopDecoder decoder;
        public FopDecoder Decoder { get { return decoder; } }

        public IntelligentService()
        {
            // Creating the decoder here means Decoder and every query method have an object to
            // work on from construction on.
            this.createDecoder();
        }

        /// <summary>
        /// WVHttpクラスのFopDecoderクラスに引き渡すデコーダ作成要求を行います。
        /// </summary>
        protected void createDecoder()
        {
            this.decoder = new FopDecoder();
        }

        /// <summary>
        /// 意図検知データだけを抽出して返します。
        /// </summary>
        /// <param name="jpegImage">意図検知データがAPP9セグメントに格納されたイメージデータ</param>
        /// <returns>意図検知データ</returns>
        public byte[] GetDetectedData(byte[] jpegImage)
        {
            // The extractor is asked for the APP9 segment (marker byte 0xE9), where the detection
            // payload is carried.
            uint APP9Segment = JpegDataParser.JPEG_SEGMENT_APP9;

            // 引数のデータのApp9セグメントからマジックナンバーを削除
            JpegDataParser.APP9CutMagicNumber(jpegImage);

            // 引数のデータからMarkerStringを削除したデータ抽出
            byte[] detectedData = FopExtractor.JpegExtractor(jpegImage, APP9Segment);

            return detectedData;
        }

        /// <summary>
        /// Porthosのオブジェクト情報保持配列をIntelligentコントロールへ展開します。
        /// </summary>
        /// <param name="detectedData">基になる配列データ</param>
        /// <returns>オブジェクト情報保持配列</returns>
        public int[] GetObjectIdMask(byte[] detectedData)
        {
            // A null payload yields null without calling the decoder at all.
            if (detectedData == null)
            {
                return null;
            }

            // allocateBuffer also hands the payload to the decoder; the buffer has width * height
            // entries, so 320x240 gives 76800.
            int[] objectIdMask = this.allocateBuffer(detectedData);
            // A null buffer, meaning loading or a size query failed, falls through and is
            // returned; a failed fill returns null too, so callers get either a filled mask or
            // null.
            if (objectIdMask != null && !this.getObjectIdMask(objectIdMask))
            {
                return null;
            }

            return objectIdMask;
        }

        /// <summary>
        /// Porthosのオブジェクト情報保持配列をIntelligentコントロールへ展開するための器を初期化します。
        /// </summary>
        /// <param name="detectedData">基になる配列データ</param>
        /// <returns>Porthosのオブジェクト情報保持配列を展開する器</returns>
        private int[] allocateBuffer(byte[] detectedData)
        {
            uint width = 0;
            uint height = 0;
            uint retVal = 0;

            // Any nonzero status counts as failure and stops the sequence. Loading comes first
            // because width and height are queried after it.
            retVal = this.decoder.SetFopData(detectedData);
            if (retVal != 0)
            {
                return null;
            }

            retVal = this.decoder.GetWidth(ref width);
            if (retVal != 0)
            {
                return null;
            }

            retVal = this.decoder.GetHeight(ref height);
            if (retVal != 0)
            {
                return null;
            }

            // The sizes are multiplied as uint; a zero width or height yields an empty array,
            // which is still passed on to be filled.
            return new int[width * height];
        }

        /// <summary>
        /// オブジェクト情報保持配列にPorthosのデータを展開します。
        /// </summary>
        /// <param name="objectIdMask">Porthosデータを展開する器(オブジェクト情報保持配列)</param>
        /// <returns>trueの場合検知データの展開に成功、falseの場合失敗</returns>
        private bool getObjectIdMask(int[] objectIdMask)
        {
            uint retVal = 0;

            // The decoder fills the caller's array in place; its length came from the width and
            // height queried in allocateBuffer.
            retVal = this.decoder.GetObjectIdMask(objectIdMask);
            if (retVal != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Porthosの検知データからルールが検知されたか、引数のルールが検知されたかどうかを調べます。
        /// </summary>
        /// <param name="ruleNum">検知されたかどうか調べる引数のルール</param>
        /// <returns>trueの場合、ルールが検知された、falseの場合は検知されていない</returns>
        public bool IsRuleTriggerd(uint ruleNum)
        {
            // Queries the shared decoder directly; nothing here checks that a payload was loaded
            // first.
            return decoder.IsRuleTriggered(ruleNum);
        }

        /// <summary>
        /// 配列に検知データの意図情報を展開します。
        /// </summary>
        /// <param name="rules">意図情報が展開される配列</param>
        /// <param name="numEncodedObjects">エンコードされたオブジェクト数</param>
        /// <returns>0の場合、意図の展開が成功、それ以外は展開できていない</returns>
        public int GetBlockInfoEx(out List<uint> rules, ref uint numEncodedObjects)
        {
            rules = null;
            // A failing decoder call returns -1 with rules holding the entries read so far. Any
            // exception is swallowed, and the method returns 0 with a possibly partial list.
            try
            {
                uint retVal = 0;
                rules = new List<uint>();
                // numEncodedObjects is overwritten with the decoder's count and bounds the loop: a
                // count of 3 reads objects 0, 1 and 2.
                retVal = decoder.GetNumEncodedObjects(ref numEncodedObjects);
                if (retVal != 0)
                {
                    return -1;
                }
                // One ObjectData is reused for every object; only its uint Rules value is added,
                // so later reads do not change earlier list entries.
                ObjectData data = new ObjectData();

                for (uint i = 0; i < numEncodedObjects; i++)
                {
                    uint ret = decoder.GetObject(i, ref data);
                    if (ret != 0)
                    {
                        return -1;
                    }
                    rules.Add(data.Rules);
                }
            }
            catch
            {
            }
            return 0;
        }

        #region Porthos エリア設定
        public static uint ConvertPolygonsToShape(byte[] shapes, uint poly_Lengths, byte[] poly_XY, uint poly_Fills)
        {
             // Static pass-through to the PORTHOS2 wrapper that does not touch the decoder; the
             // status code is returned uninterpreted.
             return FopCliWrapper.ConvertPolygonsToShape(shapes, poly_Lengths, poly_XY, poly_Fills);
        }
         #endregion
        
        //<--Added for delete track-->
        public List<uint> GetTrackIDList()
        {
            // Reads from the shared decoder like the other queries.
            return decoder.GetTrackIDList();
        }
        public uint GetTrack(uint trackID, ref TrackData trackData)
        {
            // Returns the decoder's status code and fills trackData by reference.
            return decoder.GetTrack(trackID, ref trackData);
        }
        //<--Added for delete track-->
    }
}
