/*
 * State of a camera rule marked for deletion. Entering it resets the parameter to its initial
 * values, and it counts as modified. A second delete throws, and an add restores the rule to
 * RuleStateExist or RuleStateModify.
 */
using System.Windows;
namespace Selnevel.Intelligent.Model
{
    public class RuleStateDelete : AbstractRuleState
    {
        public override bool IsModified
        {
            get
            {
                return true;
            }
        }

        public RuleStateDelete(IntelligentRuleParameter ruleParameter)
            : base(ruleParameter)
        {

        }

        public override void Enter()
        {
            //初期値をセットする
            this.ruleParameter.Initialize();
        }

        public override void Leave()
        {

        }

        public override void BuildAdminParameter(int index, System.Collections.Generic.Dictionary<string, string> parameters)
        {
            // Unlike the Add, Exist and Modify states, this one emits UserRuleID as currently
            // stored, without overwriting it first.
            this.buildAdminParameterEx(index, parameters);

            NetWork.AdminSet.IntelligentAdminTranslater.GenerateHexParameter(
                UserRuleIDParameterFormat,
                index,
                this.ruleParameter.UserRuleID,
                parameters);
        }

        public override bool CheckNameAsciiEmpty()
        {
            return false;
        }

        public override void AddRule()
        {
            // Restoring looks up the camera's copy of the rule by RuleNo. If the parameter equals
            // that copy, the rule returns to the unchanged state; otherwise it becomes a pending
            // modification.
            IntelligentRuleParameter targetRule =
                ((App)Application.Current).AllParameters.RuleManager.GetByRuleNoFromCameraRuleList(this.ruleParameter.RuleNo);

            if (this.ruleParameter.Equals(targetRule))
            {
                this.ruleParameter.ChangeState(new RuleStateExist(this.ruleParameter));
            }
            else
            {
                this.ruleParameter.ChangeState(new RuleStateModify(this.ruleParameter));
            }
        }

        public override void DeleteRule()
        {
            // Deleting a rule that is already marked for deletion is treated as a program error.
            throw new System.InvalidProgramException();
        }

        public override void ModifyRule()
        {
            
        }
    }
}
