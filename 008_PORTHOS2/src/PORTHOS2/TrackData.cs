/*
 * Holds one tracked object's ID, rule value, centre, size and event, plus a bounding rectangle
 * that SetTrackCoord derives from the centre and size. The parameterless overload clamps the
 * rectangle to fixed bounds of 0–480 by 0–270; the other clamps it to a valid area passed in by
 * the caller. The copy constructor duplicates every property, so a copy can be handed out
 * independently.
 */
namespace PORTHOS2
{
	public class TrackData
	{
		/*--------------------*/
		/*	Getter/Setter	  */
		/*--------------------*/

		/// <summary>
		/// トラックIDを取得・設定する
		/// </summary>
		public uint TrackID { get; set; }

		/// <summary>
		/// ルールIDを設定・取得する
		/// </summary>
		public uint Rules { get; set; }

		/// <summary>
		/// トラックの位置を始点とし、楕円のX座標となる値の左端を取得する
		/// </summary>
		/// <returns>楕円左端</returns>
		public uint XMin { get; set; }

		/// <summary>
		/// トラックの位置を始点とし、楕円のY座標となる値の上面を取得する
		/// </summary>
		/// <returns>楕円上面</returns>
		public uint YMin { get; set; }

		/// <summary>
		/// トラックの位置を始点とし、楕円のX座標となる値の右端を取得する
		/// </summary>
		/// <returns>楕円右端</returns>
		public uint XMax { get; set; }

		/// <summary>
		/// トラックの位置を始点とし、楕円のY座標となる値の下面を取得する
		/// </summary>
		/// <returns>楕円下面</returns>
		public uint YMax { get; set; }

		/// <summary>
		/// トラックの中心となるX軸の位置を取得する。
		/// </summary>
		/// <returns>トラックの中心位置X</returns>
		public uint CenX { get; set; }

		/// <summary>
		/// トラックの中心となるY軸の位置を取得する。
		/// </summary>
		/// <returns>トラックの中心位置Y</returns>
		public uint CenY { get; set; }

		/// <summary>
		/// 幅
		/// </summary>
		public uint Width { get; set; }

		/// <summary>
		/// 高さ
		/// </summary>
		public uint Height { get; set; }

		/// <summary>
		///  イベント（とりあえず通過状態と滞留状態の設定）を取得する
		/// </summary>
		public uint Event { get; set; }
		/*------------------*/
		/*	コンストラクタ	*/
		/*------------------*/

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TrackData()
		{
			TrackID = 0;
			Rules = 0;

			CenX = 0;
			CenY = 0;
			XMin = 0;
			YMin = 0;
			XMax = 0;
			YMax = 0;
			Width = 0;
			Height = 0;
			Event = 0;
		}

		/// <summary>
		/// コピーコンストラクタ
		/// </summary>
		/// <param name="track">コピーしたいトラックデータ</param>
		public TrackData( TrackData track )
		{
			TrackID = track.TrackID;
			Rules = track.Rules;

			CenX = track.CenX;
			CenY = track.CenY;
			XMin = track.XMin;
			YMin = track.YMin;
			XMax = track.XMax;
			YMax = track.YMax;

			Width = track.Width;
			Height = track.Height;

			Event = track.Event;

		}

		/// <summary>
		/// 矩形座標を整形する
		/// 画像サイズが 960*540 の倍判動作を想定
		/// </summary>
		public void SetTrackCoord()
		{
			// CenX - Width/2 is computed as uint and wraps when the box reaches past the left
			// edge; the unchecked cast to int turns it back into a small negative. For example,
			// CenX 10 and Width 40 give -10, which clamps to 0. Width/2 uses integer division, so
			// an odd width loses its last pixel.
			int l_XMin =  (int)( CenX - ( Width / 2 ) );
			if ( 0 > l_XMin ) { l_XMin = 0; }
			if ( 480 < l_XMin ) { l_XMin = 480; }
			XMin = (uint)l_XMin;

			int l_YMin = (int)( CenY - ( Height / 2 ) );
			if ( 0 > l_YMin ) { l_YMin = 0; }
			if ( 270 < l_YMin ) { l_YMin = 270; }
			YMin = (uint)l_YMin;

			int l_XMax = (int)( CenX + ( Width / 2 ) );
			if ( 0 > l_XMax ) { l_XMax = 0; }
			// A right edge past 480 is cut back, e.g. CenX 470 and Width 40 give 490, so XMax
			// becomes 480.
			if ( 480 < l_XMax ) { l_XMax = 480; }
			XMax = (uint)l_XMax;

			int l_YMax = (int)( CenY + ( Height / 2 ) );
			if ( 0 > l_YMax ) { l_YMax = 0; }
			if ( 270 < l_YMax ) { l_YMax = 270; }
			YMax = (uint)l_YMax;
		}

		/// <summary>
		/// 矩形座標を整形する
		/// </summary>
		public void SetTrackCoord( uint validXMin, uint validYMin, uint validXMax, uint validYMax )
		{
			// Comparing int with uint promotes both to long, so a negative edge from a wrapped
			// subtraction still compares below validXMin. For example, with valid X 100–800, CenX
			// 90 and Width 40 give XMin 100 and XMax 110.
			int l_XMin = (int)( CenX - ( Width / 2 ) );
			if ( l_XMin < validXMin ) { l_XMin = (int)validXMin; }
			if ( l_XMin > validXMax ) { l_XMin = (int)validXMax; }
			XMin = ( uint )l_XMin;

			int l_YMin = ( int )( CenY - ( Height / 2 ) );
			if ( l_YMin < validYMin ) { l_YMin = ( int )validYMin; }
			if ( l_YMin > validYMax ) { l_YMin = ( int )validYMax; }
			YMin = ( uint )l_YMin;

			int l_XMax = ( int )( CenX + ( Width / 2 ) );
			if ( l_XMax < validXMin ) { l_XMax = ( int )validXMin; }
			if ( l_XMax > validXMax ) { l_XMax = ( int )validXMax; }
			XMax = ( uint )l_XMax;

			int l_YMax = ( int )( CenY + ( Height / 2 ) );
			if ( l_YMax < validYMin ) { l_YMax = ( int )validYMin; }
			if ( l_YMax > validYMax ) { l_YMax = ( int )validYMax; }
			YMax = ( uint )l_YMax;
		}
	}
}
