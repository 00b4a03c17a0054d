/*
 * Expression nodes can say whether they are constant, evaluate to a number, and may report a
 * symbol with a ratio. The three reference nodes here are never constant and evaluate to NaN. They
 * report no symbol and carry the declaring node they point to. The box-label node is not an
 * expression; it holds only a title and a position.
 */
namespace BarModel.Bml.Ast
{
    public abstract class ExpressionNode : BaseNode
    {
        public ExpressionNode(Token token)
            : base(token)
        {
        }

        public abstract bool IsConstant { get; }
        public abstract double Evaluate();
        /// <summary>
        /// Returns true only when the node can supply a symbol and its ratio through the two refs.
        /// The implementations here that return false leave both refs unchanged.
        /// </summary>
        public abstract bool GetSymbol(ref string symbol, ref double ratio);
    }

    public class BarRefIndexNode : ExpressionNode
    {
        public BarRefIndexNode(Token token)
            : base(token)
        {
        }

        public AddBarNode AddBarNode { get; set; }

        /// <summary>
        /// The first and last index of a box range within the referenced bar.
        /// </summary>
        public int FirstBoxIndex { get; set; }

        public int LastBoxIndex { get; set; }

        public override bool IsConstant
        {
            get { return false; }
        }

        public override double Evaluate()
        {
            // NaN makes any arithmetic that uses a reference produce NaN instead of a usable
            // number.
            return double.NaN;
        }

        public override bool GetSymbol(ref string symbol, ref double ratio)
        {
            return false;
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitBarRefIndexNode(this, data);
        }
    }


    public class BarRefNode : ExpressionNode
    {
        public BarRefNode(Token token)
            : base(token)
        {
        }

        /// <summary>
        /// The node that declared the referenced bar, set after construction.
        /// </summary>
        public AddBarNode AddBarNode { get; set; }

        public override bool IsConstant
        {
            get { return false; }
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitBarRefNode(this, data);
        }

        public override double Evaluate()
        {
            return double.NaN;
        }

        public override bool GetSymbol(ref string symbol, ref double ratio)
        {
            return false;
        }
    }

    public class BoxLabelNode : BaseNode
    {
        public BoxLabelNode(Token token)
            : base(token)
        {
        }

        public string Title { get; set; }

        public BMLabelPosition Position { get; set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitBoxLabelNode(this, data);
        }
    }

    public class BoxRefNode : ExpressionNode
    {
        public BoxRefNode(Token token)
            : base(token)
        {
        }

        /// <summary>
        /// The node that declared the referenced box, set after construction.
        /// </summary>
        public AddBoxNode AddBoxNode { get; set; }

        public override bool IsConstant
        {
            get { return false; }
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitBoxRefNode(this, data);
        }

        public override double Evaluate()
        {
            return double.NaN;
        }

        public override bool GetSymbol(ref string symbol, ref double ratio)
        {
            return false;
        }
    }
}
