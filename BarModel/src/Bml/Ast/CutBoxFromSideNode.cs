/*
 * AST node for cutting part of a box from one side, holding that side and a node for the size, and
 * handled by visitors through Accept.
 */
namespace BarModel.Bml.Ast
{
    public class CutBoxFromSideNode : CutBoxNode
    {
        public CutBoxFromSideNode(Token token, BaseNode box)
            : base(token, box)
        {
        }

        public BMSide Side { get; set; }

        public BaseNode SizeNode { get; set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitCutBoxFromSideNode(this, data);
        }
    }
}
