/*
 * State of a camera rule whose values differ from the camera copy, so it counts as modified. An
 * add throws, and a delete moves it to RuleStateDelete after confirmation. A modify returns it to
 * RuleStateExist once its values again equal the camera copy.
 */
using System.Windows;
namespace Selnevel.Intelligent.Model
{
    public class RuleStateModify : AbstractRuleState
    {
        public override bool IsModified
        {
            get
            {
                return true;
            }
        }

        public RuleStateModify(IntelligentRuleParameter ruleParameter)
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
            // Produces the same output as RuleStateAdd: the shared admin fields, then UserRuleID
            // forced to ReceivingVideoSeriesType and written as hex.
            this.buildAdminParameterEx(index, parameters);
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

            // This check runs on every modify, so editing the values back to match the camera copy
            // drops the pending change.
            if (this.ruleParameter.Equals(targetRule) == true)
            {
                this.ruleParameter.ChangeState(new RuleStateExist(this.ruleParameter));
            }
        }

        public override bool IsNeedDeleteConfirm()
        {
            return true;
        }
    }
}
