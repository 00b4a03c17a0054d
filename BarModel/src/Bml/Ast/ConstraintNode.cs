/*
 * Abstract statement base shared by constraint nodes, built from their token.
 */
namespace BarModel.Bml.Ast
{
    public abstract class ConstraintNode : StatementNode
    {
        public ConstraintNode(Token token)
            : base(token)
        {
        }
    }
}
