/*
 * Root of all syntax tree nodes: each keeps its source token and dispatches to a visitor through
 * Accept.
 */
namespace BarModel.Bml.Ast
{
    public abstract class BaseNode
    {
        public Token Token;

        public BaseNode(Token token)
        {
            Token = token;
        }

        public abstract object Accept(IAstVisitor visitor, object data);
    }
}
