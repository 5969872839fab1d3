using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// SelRuleMaskIDクラス
    /// </summary>
    public class SelRuleMaskId : ICloneable
    {
        /// <summary>metadataの物体情報ID</summary>
        public int ObjId { get; set; }

        /// <summary>ルールID</summary>
        public int[] RuleId { get; set; }

        /// <summary>色</summary>
        public Color[] RuleColor { get; set; }

        /// <summary>アクティブ状態</summary>
        public bool[] Active { get; set; }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Clone</returns>
        public Object Clone()
        {
            // This is a shallow copy; the arrays are shared with the original.
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// 追跡描画情報用クラス
    /// </summary>
    public class TrackViewData : ICloneable
    {

        /// <summary>追跡ID</summary>
        public uint TrackId { get; set; }

        /// <summary>中心座標X</summary>
        public int CenterX { get; set; }

        /// <summary>中心座標Y</summary>
        public int CenterY { get; set; }

        /// <summary>左上座標X</summary>
        public int TopLeftX { get; set; }

        /// <summary>左上座標Y</summary>
        public int TopLeftY { get; set; }

        /// <summary>右上座標X</summary>
        public int TopRightX { get; set; }

        /// <summary>右上座標Y</summary>
        public int TopRightY { get; set; }

        /// <summary>左下座標X</summary>
        public int BottomLeftX { get; set; }

        /// <summary>左下座標Y</summary>
        public int BottomLeftY { get; set; }

        /// <summary>右下座標X</summary>
        public int BottomRightX { get; set; }

        /// <summary>右下座標Y</summary>
        public int BottomRightY { get; set; }

        /// <summary>一致したルール情報</summary>
        public List<ViewRuleInfo> ViewRuleInfoList { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TrackViewData()
            :this(0, 0, 0)
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="trackId">追跡ID</param>
        /// <param name="centerX">中心座標X</param>
        /// <param name="centerY">中心座標Y</param>
        public TrackViewData(uint trackId, int centerX, int centerY)
        {
            TrackId = trackId;
            CenterX = centerX;
            CenterY = centerY;
            // The list starts empty and is never null, so callers can add to it directly.
            ViewRuleInfoList = new List<ViewRuleInfo>();
        }

        /// <summary>
        /// 矩形の四辺（bounding box）の座標情報を設定
        /// </summary>
        /// <param name="xMax">XMaxの座標情報</param>
        /// <param name="yMax">YMaxの座標情報</param>
        /// <param name="xMin">XMinの座標情報</param>
        /// <param name="yMin">YMinの座標情報</param>
        public void SetTrackCoordinate(int xMax, int yMax, int xMin, int yMin)
        {
            // Top uses yMax and bottom uses yMin, so "top" here is the larger Y value.
            TopLeftX = xMin;
            TopLeftY = yMax;

            TopRightX = xMax;
            TopRightY = yMax;

            BottomLeftX = xMin;
            BottomLeftY = yMin;

            BottomRightX = xMax;
            BottomRightY = yMin;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Clone</returns>
        public object Clone()
        {
            // This is a shallow copy, so ViewRuleInfoList is shared with the original.
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// ルール情報用クラス
    /// </summary>
    public class ViewRuleInfo : ICloneable
    {

        /// <summary>色</summary>
        public Color Color { get; set; }
        
        /// <summary>有効状態</summary>
        public bool IsActive { get; set; }

        /// <summary>ルール番号</summary>
        public int RuleNo { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ViewRuleInfo()
        {
            // Defaults to the placeholder used when no rule applies: white, active, RuleNo -1.
            // White and -1 are both skipped when averaging colours.
            Color = Colors.White;
            IsActive = true;
            RuleNo = -1;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="color">color</param>
        /// <param name="isActive">isActive</param>
        /// <param name="ruleNo">ruleNo</param>
        public ViewRuleInfo(Color color, bool isActive, int ruleNo)
        {
            Color = color;
            IsActive = isActive;
            RuleNo = ruleNo;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Clone</returns>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// 対象リスト内RuleNoから一致する情報を探し、返却
        /// </summary>
        /// <param name="viewRuleList">viewListの中</param>
        /// <param name="ruleNo">対象RuleNo</param>
        /// <returns>一致情報</returns>
        public static ViewRuleInfo SearchRuleInfo(List<ViewRuleInfo> viewRuleList, int ruleNo)
        {
            ViewRuleInfo ret = null;

            foreach (var item in viewRuleList)
            {
                // Returns the first match or null; rules with duplicate numbers are never reached.
                if (ruleNo == item.RuleNo)
                {
                    ret = item;
                    break;
                }
            }

            return ret;
        }
    }
}
