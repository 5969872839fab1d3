/*
 * Holds one tracked object's frame: its ID, center point, the four corners of an axis-aligned box,
 * and a list of ViewRuleInfo entries. The constructor sets the ID and center, and
 * SetTrackCoordinate then derives every corner from the box's min and max extents.
 * RoundTrackCoordinate should run after that, because it bounds the corners against the image
 * size.
 */
using System.Collections.Generic;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// 追跡枠枠情報を保持するクラス
    /// </summary>
    public class TrackViewData
    {
        /// <summary>
        /// 対象物ID
        /// </summary>
        public uint TrackID { get; set; }

        /// <summary>
        /// 対象物の中心情報
        /// </summary>
        public int CenterX { get; set; }
        /// <summary>
        /// Only the constructor sets the center; it is not recalculated from the corners.
        /// </summary>
        public int CenterY { get; set; }

        /// <summary>
        /// 左上座標
        /// </summary>
        public int TopLeftX { get; set; }
        public int TopLeftY { get; set; }

        /// <summary>
        /// 左下座標
        /// </summary>
        public int BottomLeftX { get; set; }
        public int BottomLeftY { get; set; }

        /// <summary>
        /// 右下座標
        /// </summary>
        public int BottomRightX { get; set; }
        public int BottomRightY { get; set; }

        /// <summary>
        /// 右上座標
        /// </summary>
        public int TopRightX { get; set; }
        public int TopRightY { get; set; }

        /// <summary>
        /// ViewRuleInfoリスト
        /// </summary>
        public List<ViewRuleInfo> ViewRuleInfoList { get; set; }

        /// <summary>
        /// 追跡枠の中心座標を持ったデータ保持クラスのコンストラクタ
        /// </summary>
        /// <param name="trackID">対象物ID</param>
        /// <param name="centerX">対象物中心X</param>
        /// <param name="centerY">対象物中心Y</param>
        public TrackViewData(uint trackID, int centerX, int centerY)
        {
            TrackID = trackID;
            CenterX = centerX;
            CenterY = centerY;
            // The list starts empty rather than null, so callers can add rules at once.
            ViewRuleInfoList = new List<ViewRuleInfo>();
        }

        /// <summary>
        /// 追跡枠の座標情報をそろえる
        /// </summary>
        /// <param name="XMax">X座標の最大値</param>
        /// <param name="YMax">Y座標の最大値</param>
        /// <param name="XMin">X座標の最小値</param>
        /// <param name="YMin">Y座標の最小値</param>
        public void SetTrackCoordinate(int XMax, int YMax, int XMin, int YMin)
        {
            // Top corners take YMin and bottom corners YMax, so Y grows downward. Each extent is
            // shared by two corners. For example, XMin=10, YMin=20, XMax=50, YMax=80 gives TopLeft
            // (10,20) and BottomRight (50,80).
            TopLeftX = XMin;
            TopLeftY = YMin;

            BottomLeftX = XMin;
            BottomLeftY = YMax;

            BottomRightX = XMax;
            BottomRightY = YMax;

            TopRightX = XMax;
            TopRightY = YMin;
        }

        /// <summary>
        /// 追跡枠の座標情報を付属映像の大きさに収める
        /// </summary>
        /// <param name="imageWidth">付属映像の幅</param>
        /// <param name="imageHeight">付属映像の高さ</param>
        public void RoundTrackCoordinate(int imageWidth, int imageHeight)
        {
            // The last valid pixel index is size minus one, so a 640x480 image gives xMax 639 and
            // yMax 479.
            int xMax = imageWidth - 1;
            int yMax = imageHeight - 1;
            int xMin = 0;
            int yMin = 0;

            // Each coordinate is checked only against the edge it faces: left and top values
            // against 0, right and bottom values against the maximum index.
            TopLeftX = Util.UtilConverter.RoundValueMin(xMin, TopLeftX);
            TopLeftY = Util.UtilConverter.RoundValueMin(yMin, TopLeftY);

            BottomLeftX = Util.UtilConverter.RoundValueMin(xMin, BottomLeftX);
            BottomLeftY = Util.UtilConverter.RoundValueMax(yMax, BottomLeftY);

            BottomRightX = Util.UtilConverter.RoundValueMax(xMax, BottomRightX);
            BottomRightY = Util.UtilConverter.RoundValueMax(yMax, BottomRightY);

            TopRightX = Util.UtilConverter.RoundValueMax(xMax, TopRightX);
            TopRightY = Util.UtilConverter.RoundValueMin(yMin, TopRightY);
        }
    }
}
