/*
 * Holds a parsed bar reference for the visitor. FirstBarIndex and LastBarIndex stay 0 until
 * SetIndex fills them, and Accept hands the caller's data on to VisitBarNode.
 */
namespace BarModel.Bml.Ast
{
    /// <summary>
    /// "bar[n]" or "bar[n to m]"; indices count from 1.
    /// </summary>
    public class BarNode : BaseNode
    {
        public BarNode(Token token)
            : base(token)
        {
        }

        public int FirstBarIndex { get; private set; }

        public int LastBarIndex { get; private set; }

        public void SetIndex(int first, int last)
        {
            FirstBarIndex = first;
            LastBarIndex = last;
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitBarNode(this, data);
        }
    }
}
