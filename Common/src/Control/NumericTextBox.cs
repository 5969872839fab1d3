namespace Selnevel.Common.Control
{
    /// <summary>
    /// A text box for numbers: digits, the minus sign and the decimal point (angles such as
    /// "-12.50").
    /// </summary>
    public class NumericTextBox : InputLimitationTextBox
    {
        protected override bool IsAcceptedCharacter(char c)
        {
            return (('0' <= c) && (c <= '9')) || (c == '-') || (c == '.');
        }
    }
}
