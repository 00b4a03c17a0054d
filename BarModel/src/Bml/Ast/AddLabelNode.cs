namespace BarModel.Bml.Ast
{
    /// <summary>
    /// "add label": a side label when it goes to bars, a box label when it goes to boxes.
    /// </summary>
    public abstract class AddLabelNode : StatementNode
    {
        public AddLabelNode(Token token)
            : base(token)
        {
        }

        public string Title { get; set; }
    }

    public class AddSideLabelNode : AddLabelNode
    {
        public AddSideLabelNode(Token token)
            : base(token)
        {
        }

        public BaseNode BarNode { get; set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitAddSideLabelNode(this, data);
        }
    }

    /// <summary>
    /// Size and Alignment are null unless both were given.
    /// </summary>
    public class AddBoxLabelNode : AddLabelNode
    {
        public AddBoxLabelNode(Token token)
            : base(token)
        {
        }

        public BMLabelPosition Position { get; set; }

        public BaseNode BoxNode { get; set; }

        public double? Size { get; set; }

        public BMLabelAlignment? Alignment { get; set; }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitAddBoxLabelNode(this, data);
        }
    }
}
