/*
 * Represents one arithmetic step of a size expression. The constructor picks Op from the token
 * type, IsConstant and Evaluate recurse into both operands, and GetSymbol reports no symbol.
 */
namespace BarModel.Bml.Ast
{
    /// <summary>
    /// Left Op Right, the operator taken from the token that stands between them.
    /// </summary>
    public class BinaryExpressionNode : ExpressionNode
    {
        public enum Operator
        {
            Plus,
            Minus,
            Multiply,
            Divide,
            Colon
        }

        public BinaryExpressionNode(Token token)
            : base(token)
        {
            switch (token.Type)
            {
                case TokenType.Plus: Op = Operator.Plus; break;
                case TokenType.Minus: Op = Operator.Minus; break;
                case TokenType.Multiply: Op = Operator.Multiply; break;
                case TokenType.Divide: Op = Operator.Divide; break;
                // Any token type other than the four arithmetic ones becomes Colon, the colon
                // itself included.
                default: Op = Operator.Colon; break;
            }
        }

        public Operator Op { get; private set; }

        public ExpressionNode Left { get; set; }

        public ExpressionNode Right { get; set; }

        /// <summary>
        /// True only when both operands are constant, so 2 * (3 + 4) is constant but 2 * x is not.
        /// </summary>
        public override bool IsConstant
        {
            get { return Left.IsConstant && Right.IsConstant; }
        }

        /// <summary>
        /// A colon divides, as a ratio does.
        /// </summary>
        public override double Evaluate()
        {
            switch (Op)
            {
                case Operator.Plus: return Left.Evaluate() + Right.Evaluate();
                case Operator.Minus: return Left.Evaluate() - Right.Evaluate();
                case Operator.Multiply: return Left.Evaluate() * Right.Evaluate();
                // Divide and Colon both land here, so 3 : 4 evaluates to 0.75; a zero right side
                // gives infinity or NaN, as double division does.
                default: return Left.Evaluate() / Right.Evaluate();
            }
        }

        public override bool GetSymbol(ref string symbol, ref double ratio)
        {
            return false;
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitBinaryExpressionNode(this, data);
        }
    }
}
