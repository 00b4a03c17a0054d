/*
 * Statement nodes; cut statements keep the box they cut and an optional stroke style.
 */
namespace BarModel.Bml.Ast
{
    public abstract class StatementNode : BaseNode
    {
        public StatementNode(Token token)
            : base(token)
        {
        }
    }

    public abstract class CutBoxNode : StatementNode
    {
        public CutBoxNode(Token token, BaseNode box)
            : base(token)
        {
            this.BoxNode = box;
            // Null means no stroke style was given for the cut.
            this.StrokeStyle = null;
        }

        public BaseNode BoxNode { get; private set; }

        public BMStrokeStyle? StrokeStyle { get; set; }
    }
}
