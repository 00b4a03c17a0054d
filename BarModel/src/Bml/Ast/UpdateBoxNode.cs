/*
 * Statement that changes an existing box's fill color and stroke style. Both are nullable, so
 * either can be absent.
 */
namespace BarModel.Bml.Ast
{
    public class UpdateBoxNode : StatementNode
    {
        public UpdateBoxNode(Token token)
            : base(token)
        {
        }
        
        public BaseNode BoxNode { get; set; }

        public BMColor? FillColor { get; set; }

        public BMStrokeStyle? StrokeStyle { get; set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitUpdateBoxNode(this, data);
        }
    }
}
