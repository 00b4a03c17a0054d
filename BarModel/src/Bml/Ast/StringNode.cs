/*
 * Holds a text literal copied from the token when the node is built, so replacing the node's Token
 * later leaves Text unchanged.
 */
namespace BarModel.Bml.Ast
{
    public class StringNode : BaseNode
    {
        private string m_text;

        public StringNode(Token token)
            : base(token)
        {
            m_text = token.Text;
        }

        public string Text
        {
            get
            {
                return m_text;
            }
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitStringNode(this, data);
        }
    }
}
