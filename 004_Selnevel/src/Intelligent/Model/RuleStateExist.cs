/*
 * State of a rule that matches its copy in the camera's rule list, so it is unmodified. An add
 * throws, and a delete moves it to RuleStateDelete and asks for confirmation. A modify moves it to
 * RuleStateModify only when the values now differ from the camera copy.
 */
using System.Windows;
namespace Selnevel.Intelligent.Model
{
    public class RuleStateExist : AbstractRuleState
    {
        public override bool IsModified
        {
            get
            {
                return false;
            }
        }

        public RuleStateExist(IntelligentRuleParameter ruleParameter)
            : base(ruleParameter)
        {

        }

        public override void Enter()
        {
            
        }

        public override void Leave()
        {

        }

        public override void BuildAdminParameter(int index, System.Collections.Generic.Dictionary<string, string> parameters)
        {
            // Only the Unicode name and UserRuleID are emitted here, not the fields that
            // buildAdminParameterEx writes in the other states.
            NetWork.AdminSet.IntelligentAdminTranslater.GenerateStringParameter(
                NameUnicodeParameterFormat,
                index,
                this.ruleParameter.NameUnicode,
                parameters);

            // UserRuleID is overwritten with ReceivingVideoSeriesType before being written as hex,
            // which changes the stored parameter too.
            this.ruleParameter.UserRuleID = IntelligentRuleParameter.ReceivingVideoSeriesType;

            NetWork.AdminSet.IntelligentAdminTranslater.GenerateHexParameter(
                UserRuleIDParameterFormat,
                index,
                this.ruleParameter.UserRuleID,
                parameters);
        }

        public override void AddRule()
        {
            throw new System.InvalidProgramException();
        }

        public override void DeleteRule()
        {
            this.ruleParameter.ChangeState(new RuleStateDelete(this.ruleParameter));
        }

        public override void ModifyRule()
        {
            IntelligentRuleParameter targetRule =
                ((App)Application.Current).AllParameters.RuleManager.GetByRuleNoFromCameraRuleList(this.ruleParameter.RuleNo);

            // Comparison with the camera copy found by RuleNo decides whether the edit is real; an
            // edit that leaves the compared values equal keeps this state.
            if (this.ruleParameter.Equals(targetRule) == false)
            {
                this.ruleParameter.ChangeState(new RuleStateModify(this.ruleParameter));
            }
        }

        public override bool IsNeedDeleteConfirm()
        {
            return true;
        }
    }
}
