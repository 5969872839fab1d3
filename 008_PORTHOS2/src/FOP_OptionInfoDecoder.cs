/*
 * Decodes a block that starts with the byte pair 0x58 0xDA in a byte buffer into counters for 16
 * rules. SetOptionInfoData checks the start pair. ParseSection then reads a two-byte version and
 * walks sections, each tagged 0x58 plus a type byte. It hands type-4 bodies to ParseRuleInfo and
 * stops at a type-0 terminator, which marks the block valid. The number of bytes consumed is
 * summed in m_DataLength and returned through endIndex. The getters expose the version, the
 * validity flag and the rule slots filled by the last call.
 */
using PORTHOS2;
using System.Collections.Generic;

internal class FOP_OptionInfoDecoder
{
	private bool m_IsValid;
	private int m_DataLength;
	private uint m_MajorVersion;
	private uint m_MinorVersion;

	/// <summary>
	/// The constructor pre-fills 16 entries so ParseRuleInfo can assign by rule number 0–15 without
	/// adding; each parse overwrites these objects in place.
	/// </summary>
	private List<OptionInfoData> m_OptInfoDataList = new List<OptionInfoData>( 16 );

	public FOP_OptionInfoDecoder()
	{
		for ( int i = 0; i < 16; i++ )
		{
			m_OptInfoDataList.Add( new OptionInfoData() );
		}
		m_IsValid = false;
	}

	/// <summary>
	/// Returns 0 when the block parsed up to its terminator and 1 otherwise. endIndex is startIndex
	/// plus the bytes counted, e.g. start pair 2 + version 2 + one type-4 section (2 mark/type, 2
	/// length, 320 body) + terminator 2 = 330.
	/// </summary>
	public uint SetOptionInfoData( ref byte[] jpegData, int startIndex, out int endIndex )
	{
		uint ret = 0;
		int dataIndex = startIndex;

		m_DataLength = 0;
		endIndex = startIndex;

		m_IsValid = false;

		if ( 0x58 == jpegData[dataIndex++] )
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
			if ( 0x58 != jpegData[offset++] )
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
				case 4:
					if ( false == ParseRuleInfo( ref jpegData, offset, ( int )length ) )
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

	private bool ParseRuleInfo( ref byte[] jpegData, int start, int length )
	{
		int offset = start;
		uint rule = 0;

		for ( rule = 0; rule < 16; rule++ )
		{
			// Each rule entry is 20 bytes: 0x40, the rule number, a 2-byte length and four 4-byte
			// big-endian values, so 16 rules span 320 bytes.
			if ( offset + 20 > jpegData.Length )
			{
				return false;
			}
			if ( ( 0x40 != jpegData[offset++] )
				|| ( rule != jpegData[offset++] ) )
			{
				return false;
			}
			//レングス
			uint l_OptionLength = ( ( uint )( jpegData[offset++] << 8 ) );
			l_OptionLength |= jpegData[offset++];
			//各ルールの通過侵入数
			m_OptInfoDataList[ ( int )rule ].count 				= FOP_Util.ReadBigEndian( jpegData, offset, 4 );
			offset += 4;
			//各ルールの計測時間
			m_OptInfoDataList[ ( int )rule ].countTime 			= FOP_Util.ReadBigEndian( jpegData, offset, 4 );
			offset += 4;
			//滞留停止時間
			m_OptInfoDataList[ ( int )rule ].countStopTime 		= FOP_Util.ReadBigEndian( jpegData, offset, 4 );
			offset += 4;
			//人混み度
			m_OptInfoDataList[ ( int )rule ].crowdDegree 		= FOP_Util.ReadBigEndian( jpegData, offset, 4 );
			offset += 4;
		}
		return true;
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

	public uint GetCrowdDegree( uint ruleNum )
	{
		return m_OptInfoDataList[ ( int )ruleNum ].crowdDegree;
	}

	/// <summary>
	/// Returns the stored instance rather than a copy, so changes made by the caller show up in
	/// later reads.
	/// </summary>
	public PORTHOS2.OptionInfoData GetOptionInfo( uint ruleNum )
	{
		return m_OptInfoDataList[ ( int )ruleNum ];
	}

}
