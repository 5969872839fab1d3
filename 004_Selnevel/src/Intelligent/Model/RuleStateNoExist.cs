/*
 * State of an empty rule slot, which counts as unmodified. Entering it clears the parameter's
 * values. An add moves it to RuleStateAdd, a modify does nothing, and a delete throws.
 */
using System.Windows;
namespace Selnevel.Intelligent.Model
{
    public class RuleStateNoExist : AbstractRuleState
    {
        public override bool IsModified
        {
            get
            {
                return false;
            }
        }

        public RuleStateNoExist(IntelligentRuleParameter ruleParameter)
            : base(ruleParameter)
        {

        }

        public override void Enter()
        {
            this.ruleParameter.ClearValue();
        }

        public override void Leave()
        {

        }

        /// <summary>
        /// Returns false whatever the name holds, as RuleStateDelete also does.
        /// </summary>
        public override bool CheckNameAsciiEmpty()
        {
            return false;
        }

        public override void AddRule()
        {
            this.ruleParameter.ChangeState(new RuleStateAdd(this.ruleParameter));
        }

        public override void DeleteRule()
        {
            throw new System.InvalidProgramException();
        }

        public override void ModifyRule()
        {
            
        }
    }
}
