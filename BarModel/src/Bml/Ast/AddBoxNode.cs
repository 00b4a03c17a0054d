namespace BarModel.Bml.Ast
{
    /// <summary>
    /// "add box" to a bar; null colour or style keeps the box's default.
    /// </summary>
    public class AddBoxNode : StatementNode
    {
        public AddBoxNode(Token token)
            : base(token)
        {
        }

        public BaseNode SizeNode { get; set; }

        public BaseNode BarNode { get; set; }

        public BMColor? FillColor { get; set; }

        public BMStrokeStyle? StrokeStyle { get; set; }

        public string Alias { get; set; }

        /// <summary>
        /// The label given with "with label", or null.
        /// </summary>
        public BoxLabelNode BoxLabelNode { get; set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitAddBoxNode(this, data);
        }
    }
}
