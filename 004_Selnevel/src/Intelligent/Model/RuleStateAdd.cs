/*
 * State of a rule newly created in the tool and not yet on the camera. It counts as modified and
 * ignores further add and modify requests. A delete returns it to RuleStateNoExist with its
 * detection type cleared.
 */
using Selnevel.Intelligent.NetWork.AdminSet;
using System.Collections.Generic;
namespace Selnevel.Intelligent.Model
{
    public class RuleStateAdd : AbstractRuleState
    {
        public override bool IsModified
        {
            get
            {
                return true;
            }
        }

        public RuleStateAdd(IntelligentRuleParameter ruleParameter)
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
            // Writes the shared admin fields first. It then forces UserRuleID to
            // ReceivingVideoSeriesType before emitting it in hex, so the stored parameter changes
            // as well.
            this.buildAdminParameterEx(index, parameters);
            this.ruleParameter.UserRuleID = IntelligentRuleParameter.ReceivingVideoSeriesType;

            IntelligentAdminTranslater.GenerateHexParameter(
                UserRuleIDParameterFormat,
                index,
                this.ruleParameter.UserRuleID,
                parameters);
        }

        public override void AddRule()
        {
            
        }

        public override void DeleteRule()
        {
            this.ruleParameter.ChangeState(new RuleStateNoExist(this.ruleParameter));
            // Detection is reset after ChangeState returns, so the rule ends with RuleType.None
            // whatever the transition itself did.
            this.ruleParameter.Detection = IntelligentSettingToolValue.RuleType.None;
        }

        public override void ModifyRule()
        {
            
        }
    }
}
