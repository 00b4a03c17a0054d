namespace BarModel.Bml.Ast
{
    /// <summary>
    /// "copy" box; the parser makes none yet (CopyBox returns null).
    /// </summary>
    public class CopyBoxNode : StatementNode
    {
        public CopyBoxNode(Token token)
            : base(token)
        {
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitCopyBoxNode(this, data);
        }
    }
}
