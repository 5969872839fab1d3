//---------------------------------
// ユーティリティ FOPドライバ用
//---------------------------------

public class FOP_Util
{
	/// <summary>
	/// ビッグエンディアンから整数へ変換する。
	/// </summary>
	/// <param name="data">変換させるデータ</param>
	/// <param name="start">変換開始位置（配列要素番号）</param>
	/// <param name="length">変換させるバイト数</param>
	/// <returns>変換した値を返却</returns>
	public static uint ReadBigEndian( byte[] data, int start, int length )
	{
		// Folds bytes most significant first. More than 4 bytes drops the high bytes, and a length
		// of 0 gives 0.
		uint val = 0;
		for ( ; length > 0; length-- )
		{
			val = ( val << 8 ) | data[ start++ ];
		}
		return val;
	}
}
