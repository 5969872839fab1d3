using System;
using System.Text;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// Reads the boxes of the camera's fragmented MP4 H.264 stream, one top-level box per call:
    /// moov (the video track's time scale, duration, sample count and SPS/PPS from avcC), moof (the
    /// sample count of its track runs) and mdat.
    /// </summary>
    public class H264DataExtractor
    {
        private byte[] sps;
        private byte[] pps;

        /// <summary>Frames of the video track (stsz), uint.MaxValue until a moov holds them.</summary>
        public uint TotalVideoFrameCount { get; private set; } = uint.MaxValue;

        /// <summary>Units per second of the video track (mdhd), uint.MaxValue until known.</summary>
        public uint VideoTimeScale { get; private set; } = uint.MaxValue;

        /// <summary>Duration of the video track in time scale units (mdhd), uint.MaxValue until known.</summary>
        public uint VideoDuration { get; private set; } = uint.MaxValue;

        /// <summary>True when the data holds a moov box with an H.264 video track; its values are then kept.</summary>
        public bool AnalyzeMoov(byte[] data)
        {
            int moovStart, moovEnd;
            if (!FindBox(data, 0, data == null ? 0 : data.Length, "moov", out moovStart, out moovEnd))
            {
                return false;
            }
            int trakStart, trakEnd, pos = moovStart;
            while (FindBox(data, pos, moovEnd, "trak", out trakStart, out trakEnd))
            {
                pos = trakEnd;
                int mdiaStart, mdiaEnd, hdlrStart, hdlrEnd;
                if (!FindBox(data, trakStart, trakEnd, "mdia", out mdiaStart, out mdiaEnd)
                    || !FindBox(data, mdiaStart, mdiaEnd, "hdlr", out hdlrStart, out hdlrEnd)
                    || hdlrEnd - hdlrStart < 12
                    || Encoding.ASCII.GetString(data, hdlrStart + 8, 4) != "vide")
                {
                    continue;
                }
                int stsdStart, stsdEnd;
                if (!FindPath(data, mdiaStart, mdiaEnd, out stsdStart, out stsdEnd, "minf", "stbl", "stsd")
                    || !ReadAvcC(data, stsdStart + 8, stsdEnd))
                {
                    continue;
                }
                int mdhdStart, mdhdEnd;
                if (FindBox(data, mdiaStart, mdiaEnd, "mdhd", out mdhdStart, out mdhdEnd))
                {
                    bool isVersion1 = data[mdhdStart] == 1;
                    int timescaleAt = mdhdStart + (isVersion1 ? 20 : 12);
                    VideoTimeScale = ReadUInt32(data, timescaleAt);
                    VideoDuration = isVersion1 ? (uint)Math.Min(ReadUInt64(data, timescaleAt + 4), uint.MaxValue) : ReadUInt32(data, timescaleAt + 4);
                }
                int stszStart, stszEnd;
                if (FindPath(data, mdiaStart, mdiaEnd, out stszStart, out stszEnd, "minf", "stbl", "stsz"))
                {
                    TotalVideoFrameCount = ReadUInt32(data, stszStart + 8);
                }
                return true;
            }
            return false;
        }

        /// <summary>Copies of the SPS and PPS of the last moov.</summary>
        public void GetSPSPPS(ref byte[] sps, ref byte[] pps)
        {
            sps = this.sps == null ? null : (byte[])this.sps.Clone();
            pps = this.pps == null ? null : (byte[])this.pps.Clone();
        }

        /// <summary>True when the data holds a moof box; <paramref name="sampleCount"/> is then the samples of all its track runs.</summary>
        public bool AnalyzeMoof(byte[] data, ref uint sampleCount)
        {
            int moofStart, moofEnd;
            if (!FindBox(data, 0, data == null ? 0 : data.Length, "moof", out moofStart, out moofEnd))
            {
                return false;
            }
            uint count = 0;
            int trafStart, trafEnd, pos = moofStart;
            while (FindBox(data, pos, moofEnd, "traf", out trafStart, out trafEnd))
            {
                pos = trafEnd;
                int trunStart, trunEnd, trunPos = trafStart;
                while (FindBox(data, trunPos, trafEnd, "trun", out trunStart, out trunEnd))
                {
                    trunPos = trunEnd;
                    count += ReadUInt32(data, trunStart + 4);
                }
            }
            sampleCount = count;
            return true;
        }

        /// <summary>True when the data holds an mdat box.</summary>
        public bool IsMdat(byte[] data)
        {
            int start, end;
            return FindBox(data, 0, data == null ? 0 : data.Length, "mdat", out start, out end);
        }

        /// <summary>
        /// avcC inside the avc1 sample entry of an stsd (its content from
        /// <paramref name="start"/>, after the version and entry count).
        /// </summary>
        private bool ReadAvcC(byte[] data, int start, int end)
        {
            int entryStart, entryEnd, avcCStart, avcCEnd;
            // The avc1 entry's own fields take 78 bytes before its child boxes.
            if (!FindBox(data, start, end, "avc1", out entryStart, out entryEnd)
                || !FindBox(data, entryStart + 78, entryEnd, "avcC", out avcCStart, out avcCEnd))
            {
                return false;
            }
            int pos = avcCStart + 5;
            int spsCount = data[pos++] & 0x1F;
            byte[] firstSps = null;
            for (int i = 0; i < spsCount; i++)
            {
                byte[] unit = ReadParameterSet(data, ref pos, avcCEnd);
                firstSps = firstSps ?? unit;
            }
            int ppsCount = pos < avcCEnd ? data[pos++] : 0;
            byte[] firstPps = null;
            for (int i = 0; i < ppsCount; i++)
            {
                byte[] unit = ReadParameterSet(data, ref pos, avcCEnd);
                firstPps = firstPps ?? unit;
            }
            if (firstSps == null || firstPps == null)
            {
                return false;
            }
            sps = firstSps;
            pps = firstPps;
            return true;
        }

        private static byte[] ReadParameterSet(byte[] data, ref int pos, int end)
        {
            int length = (data[pos] << 8) | data[pos + 1];
            pos += 2;
            if (pos + length > end)
            {
                throw new ArgumentException("avcC parameter set runs past its box.");
            }
            byte[] unit = new byte[length];
            Buffer.BlockCopy(data, pos, unit, 0, length);
            pos += length;
            return unit;
        }

        /// <summary>Follows nested boxes by type; the content of the last one.</summary>
        private static bool FindPath(byte[] data, int start, int end, out int contentStart, out int contentEnd, params string[] types)
        {
            contentStart = start;
            contentEnd = end;
            foreach (string type in types)
            {
                if (!FindBox(data, contentStart, contentEnd, type, out contentStart, out contentEnd))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The first box of a type among the boxes from <paramref name="start"/> to
        /// <paramref name="end"/>: the range of its content (after size and type, or the 64-bit size).
        /// </summary>
        private static bool FindBox(byte[] data, int start, int end, string type, out int contentStart, out int contentEnd)
        {
            contentStart = contentEnd = 0;
            int pos = start;
            while (data != null && pos + 8 <= end)
            {
                long size = ReadUInt32(data, pos);
                int header = 8;
                if (size == 1 && pos + 16 <= end)
                {
                    size = (long)ReadUInt64(data, pos + 8);
                    header = 16;
                }
                else if (size == 0)
                {
                    size = end - pos;
                }
                if (size < header || pos + size > end)
                {
                    // A box cut short still counts for its type (an mdat may arrive split).
                    size = end - pos;
                }
                if (Encoding.ASCII.GetString(data, pos + 4, 4) == type)
                {
                    contentStart = pos + header;
                    contentEnd = (int)(pos + size);
                    return true;
                }
                pos += (int)size;
            }
            return false;
        }

        private static uint ReadUInt32(byte[] data, int pos)
        {
            return (uint)(data[pos] << 24 | data[pos + 1] << 16 | data[pos + 2] << 8 | data[pos + 3]);
        }

        private static ulong ReadUInt64(byte[] data, int pos)
        {
            return (ulong)ReadUInt32(data, pos) << 32 | ReadUInt32(data, pos + 4);
        }
    }
}
