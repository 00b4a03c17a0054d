namespace BarModel.Bml.Ast
{
    /// <summary>
    /// A name standing for an unknown size, with ratio 1; an empty name is an unnamed unknown.
    /// </summary>
    public class SymbolNode : ExpressionNode
    {
        public SymbolNode(Token token)
            : base(token)
        {
        }

        public override bool IsConstant
        {
            get { return false; }
        }

        public override double Evaluate()
        {
            return double.NaN;
        }

        public override bool GetSymbol(ref string symbol, ref double ratio)
        {
            symbol = Token.Text;
            ratio = 1;
            return true;
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitSymbolNode(this, data);
        }
    }
}
