namespace BarModel.Bml.Ast
{
    /// <summary>
    /// "box[b, n]" or "box[b, n to m]"; "box[b]" alone is the overall box of bar b. Indices count
    /// from 1. Like the other references it yields NaN and no symbol.
    /// </summary>
    public class BoxNode : ExpressionNode
    {
        public BoxNode(Token token)
            : base(token)
        {
            IsOverallBox = true;
        }

        public int BarIndex { get; set; }

        public int FirstBoxIndex { get; private set; }

        public int LastBoxIndex { get; private set; }

        public bool IsOverallBox { get; private set; }

        public void SetIndex(int first, int last)
        {
            FirstBoxIndex = first;
            LastBoxIndex = last;
            IsOverallBox = false;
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
            return false;
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitBoxNode(this, data);
        }
    }
}
