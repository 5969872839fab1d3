/*
 * Pairs a rule number with a response string; both are set by the constructor and stay writable
 * afterwards.
 */
namespace Selnevel.Intelligent.NetWork.WVHttp
{
    public class PseudoResult
    {
        public int RuleNo { get; set; }
        public string ResponseValue { get; set; }

        public PseudoResult(int ruleNo, string resuponseValue)
        {
            RuleNo = ruleNo;
            ResponseValue = resuponseValue;
        }
    }
}
