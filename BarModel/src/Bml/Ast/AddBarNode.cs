namespace BarModel.Bml.Ast
{
    /// <summary>
    /// "add bar" with an optional title and alias.
    /// </summary>
    public class AddBarNode : StatementNode
    {
        public AddBarNode(Token token)
            : base(token)
        {
        }

        public string Title { get; set; }

        public string Alias { get; set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitAddBarNode(this, data);
        }
    }
}
