using BarModel.Bml.Ast;

namespace BarModel.Bml
{
    public partial class Parser
    {
        // returns true if the comstraint has an additive (x - y = 0)
        // expression, e.g. "box[1].right = box[2].left" "box[1].width = 0" "2 = 2".
        //
        class AdditiveConstraintExpressionDetector : BaseAstVisitor
        {
            /// <summary>
            /// Starts valid and only ever turns false during one IsValidExpression call; reset at
            /// each call.
            /// </summary>
            private bool m_valid = true;

            public AdditiveConstraintExpressionDetector()
            {
            }

            public Token UnexpectedToken { get; private set; }

            /// <summary>
            /// Only the top-level chain of + and - nodes is walked; brackets are parsed away, so
            /// "(a * b)" is also rejected, while non-binary leaves are left to the base visitor.
            /// </summary>
            public bool IsValidExpression(ExpressionNode node)
            {
                m_valid = true;
                node.Accept(this, null);
                return m_valid;
            }

            public override object VisitBinaryExpressionNode(BinaryExpressionNode node, object data)
            {
                // the binary expression node should be either plus
                // or minus node.
                //
                if (node.Op == BinaryExpressionNode.Operator.Plus
                    || node.Op == BinaryExpressionNode.Operator.Minus)
                {
                    // check the left hand expression
                    //
                    node.Left.Accept(this, null);

                    // if the left side is valid, check the right hand side
                    //
                    if (m_valid)
                    {
                        node.Right.Accept(this, null);
                    }
                }
                else
                {
                    UnexpectedToken = node.Token;
                    m_valid = false;
                }

                return null;
            }
        }
    }
}
