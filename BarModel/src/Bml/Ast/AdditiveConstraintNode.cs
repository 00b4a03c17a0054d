/*
 * AST node for an additive constraint statement. It holds the left and right expressions and sends
 * visitors to VisitAdditiveConstraintNode.
 */
namespace BarModel.Bml.Ast
{
    public class AdditiveConstraintNode : ConstraintNode
    {
        public AdditiveConstraintNode(Token token)
            : base(token)
        {
        }

        public ExpressionNode Left { get; set; }

        public ExpressionNode Right { get; set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitAdditiveConstraintNode(this, data);
        }
    }
}
