/*
 * Decodes a block starting with 0x51 0xDA into a frame number, track IDs with a rule value per
 * track, image and valid-area sizes, and a list of tracked object rectangles. SetTrackData checks
 * the start pair and calls ParseSection, which reads the version and walks sections tagged 0x51
 * plus a type. Type 1 goes to ParseTrackList, type 3 to ParseTrackMetadata, and type 0 ends the
 * block as valid. ParseTrackMetadata relies on state left by type 1 (track count, ID-to-rule map,
 * valid area), so that section has to come first. Consumed bytes are summed in m_DataLength and
 * reported through endIndex.
 */
using PORTHOS2;
using System.Collections.Generic;

internal class FOP_TrackDecoder
{
	private bool m_IsValid;
	private int m_DataLength;
	private uint m_MajorVersion;
	private uint m_MinorVersion;
	private uint m_FrameNumber;
	private uint m_TrackCount;

	private List<uint> m_TrackIDList = new List<uint>( 32 );
	/// <summary>
	/// Maps each track ID from m_TrackIDList to the rule value read in record type 4;
	/// ParseTrackMetadata looks it up to fill TrackData.Rules.
	/// </summary>
	private Dictionary<uint, uint> m_TrackIDInfoDict = new Dictionary<uint, uint>( 32 );
	private List<TrackData> m_TrackDataList = new List<TrackData>();

	//v3追加分
	private uint m_imageWidth;
	private uint m_imageHeight;
	private uint m_validXMin;
	private uint m_validYMin;
	private uint m_validXMax;
	private uint m_validYMax;
	
	public FOP_TrackDecoder()
	{
		m_IsValid = false;
	}

	/// <summary>
	/// Returns 0 for a valid block and 1 otherwise. endIndex = startIndex + 2 (start pair) + 2
	/// (version) + 4 plus the body length per section + 2 for the terminator; after a failure it
	/// covers only the bytes counted before the stop.
	/// </summary>
	public uint SetTrackData( ref byte[] jpegData, int startIndex, out int endIndex )
	{
		uint ret = 0;
		int dataIndex = startIndex;

		m_DataLength = 0;
		endIndex = startIndex;

		m_IsValid = false;

		if ( 0x51 == jpegData[dataIndex++] )
		{
			if ( 0xDA == jpegData[dataIndex++] )
			{
				m_DataLength += 2;
				ParseSection( ref jpegData, dataIndex );
				if ( true == m_IsValid )
				{
					ret = 0;
				}
				else
				{
					ret = 1;
				}
			}
			else
			{
				m_IsValid = false;
				ret = 1;
			}
		}
		else
		{
			m_IsValid = false;
			ret = 1;
		}

		endIndex = startIndex + m_DataLength;
		return ret;
	}

	private void ParseSection( ref byte[] jpegData, int start )
	{
		uint type = 0;
		uint length = 0;

		int offset = start;

		if ( offset + 2 > jpegData.Length )
		{
			return;
		}
		m_MajorVersion = jpegData[offset++];
		m_MinorVersion = jpegData[offset++];

		m_DataLength += 2;
		while ( true )
		{
			if ( offset + 2 > jpegData.Length )
			{
				// Invalid
				return;
			}
			if ( 0x51 != jpegData[offset++] )
			{
				// Invalid
				return;
			}
			else
			{
				m_DataLength += 1;
			}

			type = jpegData[offset++];
			m_DataLength += 1;

			if ( 0 == type )
			{
				m_IsValid = true;
				break;
			}

			if ( offset + 2 > jpegData.Length )
			{
				return;
			}
			length = ( uint )( jpegData[offset++] << 8 );
			length |= jpegData[offset++];
			m_DataLength += 2;

			m_DataLength += ( int )length;
			switch ( type )
			{
				case 1:
					if ( false == ParseTrackList( ref jpegData, offset, ( int )length ) )
					{
						return;
					}
					break;
				case 3:
					if ( false == ParseTrackMetadata( jpegData, offset, ( int )length ) )
					{
						return;
					}
					break;
				default:
					return;
			}

			offset += ( int )length;
		}

		m_IsValid = true;
	}

	/// <summary>
	/// Walks type/length records inside a type-1 section until length bytes are consumed. After
	/// each value the code checks the type byte of the following record, so records must come in
	/// the order 1, 2, 3, 4, then 5 and 6 for minor version 1 and above. For minor version 0, 0x51
	/// must follow record 4; otherwise it must follow record 6.
	/// </summary>
	private bool ParseTrackList( ref byte[] jpegData, int start, int length )
	{
		int offset = start;
		while ( ( offset - start ) < length )
		{
			uint num;
			if ( offset + 2 > jpegData.Length )
			{
				return false;
			}
			byte type = jpegData[offset++];
			int rec_length = jpegData[offset++];

			switch ( type )
			{
				case 1:
					if ( offset + rec_length >= jpegData.Length )
					{
						return false;
					}
					m_FrameNumber = FOP_Util.ReadBigEndian( jpegData, offset, rec_length );
					if ( 2 != jpegData[offset + rec_length] )
					{
						return false;
					}
					break;
				case 2:
					if ( offset + rec_length >= jpegData.Length )
					{
						return false;
					}
					m_TrackCount = FOP_Util.ReadBigEndian( jpegData, offset, rec_length );
					if ( 3 != jpegData[offset + rec_length] )
					{
						return false;
					}
					break;
				case 3:
					
					if ( offset >= jpegData.Length )
					{
						return false;
					}
					// Records 3 and 4 carry a 16-bit length: the byte already read is the high
					// byte and this one the low byte. The entry count assumes 4 bytes per entry,
					// e.g. length 12 gives num 3 and entryLength 4.
					rec_length <<= 8;
					rec_length |= jpegData[offset++];
					num = ( uint )( rec_length >> 2 );
					if ( 0 == num || offset + rec_length >= jpegData.Length )
					{
						return false;
					}
					int entryLength = ( rec_length / ( int )num );

					for( int i = 0 ; i < num ; i++)
					{
						m_TrackIDList.Add( FOP_Util.ReadBigEndian( jpegData, offset + ( i * entryLength ), entryLength ) );
					}
					if ( 4 != jpegData[offset + rec_length] )
					{
						return false;
					}

					break;
				case 4:

					if ( offset >= jpegData.Length )
					{
						return false;
					}
					rec_length <<= 8;
					rec_length |= jpegData[offset++];
					num = ( uint )( rec_length >> 2 );
					// Entries are matched by position to the IDs from record 3, so record 3 must
					// come earlier and supply at least num IDs.
					if ( 0 == num || num > ( uint )m_TrackIDList.Count || offset + rec_length >= jpegData.Length )
					{
						return false;
					}
					int infoLength = ( rec_length / ( int )num );

					for ( int i = 0; i < num; i++ )
					{
						//トラックIDキーに各トラックIDルールを格納
						m_TrackIDInfoDict[ m_TrackIDList[ i ] ] = FOP_Util.ReadBigEndian( jpegData, offset + ( i * infoLength ), infoLength );
					}
					if ( 1 > m_MinorVersion )
					{
						if ( 0x51 != jpegData[offset + rec_length] )
						{
							return false;
						}
					}
					else
					{
						if ( 5 != jpegData[offset + rec_length] )
						{
							return false;
						}
					}

					break;
				//v2.1追加分
				case 5:
					
					num = 2;
					if ( offset + 4 > jpegData.Length || offset + rec_length >= jpegData.Length )
					{
						return false;
					}
					// Width and height are two 2-byte big-endian values.
					m_imageWidth = FOP_Util.ReadBigEndian( jpegData, offset, (int)num );
					m_imageHeight = FOP_Util.ReadBigEndian( jpegData, offset + (int)num, (int)num );
					if ( 6 != jpegData[offset + rec_length] )
					{
						return false;
					}
					break;

				case 6:
					
					num = 2;
					if ( offset + 8 > jpegData.Length || offset + rec_length >= jpegData.Length )
					{
						return false;
					}
					// The valid area is four 2-byte values in the order X min, Y min, X max, Y
					// max. ParseTrackMetadata clamps rectangles to it when the minor version is 1
					// or more.
					m_validXMin = FOP_Util.ReadBigEndian( jpegData, offset, (int)num );
					m_validYMin = FOP_Util.ReadBigEndian( jpegData, offset + (int)num, (int)num );
					m_validXMax = FOP_Util.ReadBigEndian( jpegData, offset + (int)(num*2), (int)num );
					m_validYMax = FOP_Util.ReadBigEndian( jpegData, offset + (int)(num*3), (int)num );
					if ( 0x51 != jpegData[offset + rec_length] )
					{
						return false;
					}
					break;
				case 0x51:
					if ( offset + 1 >= jpegData.Length )
					{
						return false;
					}
					if ( 3 == jpegData[offset + 1] )
					{
						return false;
					}
					break;
				default:
					return false;
			}

			// Cases 3 and 4 already moved offset past the low length byte, so each record advances
			// its 2 or 3 header bytes plus its value.
			offset += rec_length;
		}

		return true;
	}

	/// <summary>
	/// Reads a 2-byte track count that must equal the one from record 2, then a layout table of
	/// (field type, byte size) pairs checked by GetTrackDataSize, then that many packed records.
	/// For each track the layout table is replayed from recordBegin while dataIndex keeps
	/// advancing, so track n's fields start at dataOffset + 14·n. Field types 1–6 fill ID, centre,
	/// size and event; bytes of any other type are read past and ignored.
	/// </summary>
	private bool ParseTrackMetadata( byte[] jpegData, int start, int length )
	{
		int offset = start;

		if ( offset + 2 > jpegData.Length )
		{
			return false;
		}
		uint l_TrackCount = ( ( uint )jpegData[offset++] << 8 );
		l_TrackCount |= jpegData[offset++];

		if ( m_TrackCount != l_TrackCount )
		{
			return false;
		}

		//レコードの中身は固定
		int recordBegin = offset;
		int dataOffset = 0;

		int recordsize = GetTrackDataSize( jpegData, recordBegin, length, out dataOffset );
		if ( 0 > recordsize )
		{
			return false;
		}
		if ( dataOffset + ( recordsize * ( int )l_TrackCount ) > jpegData.Length )
		{
			return false;
		}

		int dataIndex = dataOffset;
		byte type;
		byte rec_length;

		for ( int i = 0; i < l_TrackCount; i++ )
		{
			TrackData trackDt = new TrackData();

			offset = recordBegin;
			type = jpegData[offset++];
			while ( 0 != type )//トラックが1つ分データが終わるまで回す
			{
				rec_length = jpegData[offset++];
				switch ( type )
				{
					case 1:
						trackDt.TrackID = FOP_Util.ReadBigEndian( jpegData, dataIndex, rec_length );
						break;
					case 2:
						trackDt.CenX = FOP_Util.ReadBigEndian( jpegData, dataIndex, rec_length );
						break;
					case 3:
						trackDt.CenY = FOP_Util.ReadBigEndian( jpegData, dataIndex, rec_length );
						break;
					case 4:
						trackDt.Width = FOP_Util.ReadBigEndian( jpegData, dataIndex, rec_length );
						break;
					case 5:
						trackDt.Height = FOP_Util.ReadBigEndian( jpegData, dataIndex, rec_length );
						break;
					case 6:
						trackDt.Event = FOP_Util.ReadBigEndian( jpegData, dataIndex, rec_length );
						break;
					default:
						break;
				}
				dataIndex += rec_length;
				type = jpegData[offset++];
			}

			// A track whose ID was not listed in record 4 keeps Rules at 0 from the constructor.
			if ( m_TrackIDInfoDict.ContainsKey( trackDt.TrackID ) )
			{
				trackDt.Rules = m_TrackIDInfoDict[ trackDt.TrackID ];
			}

			// Minor version 0 clamps to fixed bounds; later versions clamp to the valid area read
			// from record 6.
			if ( 1 > m_MinorVersion )
			{
				//バージョン１系は座標補正しない（従来どおり）
				trackDt.SetTrackCoord();
			}
			else
			{
				//有効座標取れる場合は、補正
				trackDt.SetTrackCoord( m_validXMin, m_validYMin, m_validXMax, m_validYMax );
			}
			m_TrackDataList.Add( trackDt );
		}

		return true;
	}

	/// <summary>
	/// Returns the summed field size of the layout table and sets dataStart just past it, or
	/// returns -1 on failure. The table is (type, size) pairs ended by two zero bytes, and the
	/// sizes must total 14. The section length must equal 16 header bytes plus 14 per track, e.g. 3
	/// tracks need length 2 + 12 + 2 + 42 = 58.
	/// </summary>
	private int GetTrackDataSize( byte[] jpegData, int start, int length, out int dataStart )
	{
		int size = 0;
		dataStart = start;
		int recordsOffset = start;
		int records = 0;

		//レコードデータは固定
		while ( true )
		{
			if ( recordsOffset + 2 > jpegData.Length )
			{
				return -1;
			}
			if ( 0 == jpegData[recordsOffset++] )
			{
				break;
			}
			size += jpegData[recordsOffset++];
			records++;
			if ( records > 255 )
			{
				return -1;
			}
		}

		if ( 0 != jpegData[recordsOffset] )
		{
			return -1;
		}
		recordsOffset++;

		int recordsSize = 14;
		if ( size != recordsSize )
		{
			return -1;
		}

		int headerSize = 2; // StartMark(2byte)
		int frameSize = 12; // （トラックヘッダ）FrameNumberMark(2byte) +  FrameNumber(8byte) + TrackCouneMark（2byte）
		int dataHeader = 2; // （トラック情報）TrackDataMark(2byte)

		if ( length != ( headerSize + frameSize + dataHeader + ( size * m_TrackCount ) ) )
		{
			return -1;
		}

		//トラック情報本体までをレコードのスタートとして渡す
		dataStart = recordsOffset;
		return size;
	}

	public bool IsValid()
	{
		return m_IsValid;
	}

	public uint GetMajorVersion()
	{
		return m_MajorVersion;
	}

	public uint GetMinorVersion()
	{
		return m_MinorVersion;
	}

	public uint GetFrameNumber()
	{
		return m_FrameNumber;
	}

	/// <summary>
	/// Returns the decoder's own list, not a copy.
	/// </summary>
	public List<uint> GetTrackIDList()
	{
		return m_TrackIDList;
	}

	/// <summary>
	/// Returns a copy of the first track with this ID, so changes to the result do not reach the
	/// stored list; returns null when no track matches.
	/// </summary>
	public TrackData GetTrackData( uint id )
	{
		TrackData t = null;
		foreach ( TrackData td in m_TrackDataList )
		{
			if ( id == td.TrackID )
			{
				t = new TrackData( td );
				break;
			}
		}
		return t;
	}
}
