/*
 * Term that splits a number and a symbol apart, such as a count of some unit. It is never
 * constant, and it always reports its symbol and number as the ratio.
 */
using System.Globalization;

namespace BarModel.Bml.Ast
{
    public class UnitNode : ExpressionNode
    {
        public UnitNode(Token token)
            : base(token)
        {
            // The token is split at its first letter. For example, "2.5x" gives Number 2.5 and
            // Symbol "x". With no letter neither is set, leaving Symbol null and Number 0. A
            // leading letter makes double.Parse receive "" and throw a FormatException.
            for (int i = 0; i < token.Text.Length; i++)
            {
                if (char.IsLetter(token.Text[i]))
                {
                    Symbol = token.Text.Substring(i);
                    Number = double.Parse(token.Text.Substring(0, i), CultureInfo.InvariantCulture);
                    break;
                }
            }
        }

        public override bool IsConstant
        {
            get { return false; }
        }

        public string Symbol { get; private set; }

        public double Number { get; private set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitUnitNode(this, data);
        }

        public override double Evaluate()
        {
            return double.NaN;
        }

        public override bool GetSymbol(ref string symbol, ref double ratio)
        {
            // Returns true even when no letter was found, and then passes back a null symbol.
            symbol = this.Symbol;
            ratio = this.Number;
            return true;
        }
    }
}
