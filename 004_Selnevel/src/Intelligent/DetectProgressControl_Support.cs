/*
 * Data holders for rule-based drawing colours: SelRuleMaskId keeps one object's metadata ID with
 * parallel arrays of rule IDs, colours and active flags, and ViewRuleInfo keeps a single rule's
 * colour, active flag and number. Both support shallow copies, and SearchRuleInfo finds the first
 * rule with a given number.
 */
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
            // MemberwiseClone copies the array references, so a clone shares RuleId, RuleColor and
            // Active with the original.
            return this.MemberwiseClone();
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
            // These defaults form the placeholder rule: white, active and numbered -1, which
            // colour averaging ignores.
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
            // All three members are value types, so the copy is independent of the original.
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

            // Returns the first entry whose RuleNo matches, or null when none does or the list is
            // empty.
            foreach (var item in viewRuleList)
            {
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
