/*
 * Holds a parsed "shift ... to ..." statement. BoxNode names the boxes to move, BarNode the bar
 * they go to, and Accept dispatches to VisitShiftBoxNode.
 */
namespace BarModel.Bml.Ast
{
    /// <summary>
    /// "shift" boxes "to" a bar.
    /// </summary>
    public class ShiftBoxNode : StatementNode
    {
        public ShiftBoxNode(Token token)
            : base(token)
        {
        }

        public BaseNode BoxNode { get; set; }

        public BaseNode BarNode { get; set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitShiftBoxNode(this, data);
        }
    }
}
