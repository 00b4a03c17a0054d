/*
 * Wraps a numeric literal. The value is parsed once in the constructor, IsConstant is always true,
 * Evaluate returns the value, and GetSymbol reports no symbol.
 */
using System.Globalization;

namespace BarModel.Bml.Ast
{
    public class NumberNode : ExpressionNode
    {
        public NumberNode(Token token)
            : base(token)
        {
            // Invariant culture reads "2.5" as two and a half whatever the machine's locale.
            Number = double.Parse(token.Text, CultureInfo.InvariantCulture);
        }

        public double Number { get; private set; }

        public override bool IsConstant
        {
            get { return true; }
        }

        public override double Evaluate()
        {
            return Number;
        }

        public override bool GetSymbol(ref string symbol, ref double ratio)
        {
            return false;
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitNumberNode(this, data);
        }
    }
}
