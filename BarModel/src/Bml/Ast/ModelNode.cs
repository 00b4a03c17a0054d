using System;
using System.Collections.Generic;

namespace BarModel.Bml.Ast
{
    /// <summary>
    /// The parsed script: its statements in order, and the largest number written as a box size.
    /// </summary>
    public class ModelNode : BaseNode
    {
        private const double DEFAULT_MAX_BOX_SIZE = 100;
        private List<StatementNode> m_statements = new List<StatementNode>();
        private double m_maxKnownBoxSize = 0;

        public ModelNode()
            : base(null)
        {
        }

        public List<StatementNode> Statements
        {
            get { return m_statements; }
        }

        /// <summary>
        /// 100 when the script gives no box size as a number.
        /// </summary>
        public double MaxBoxSize
        {
            get { return m_maxKnownBoxSize > 0 ? m_maxKnownBoxSize : DEFAULT_MAX_BOX_SIZE; }
        }

        public void AddStatement(StatementNode statement)
        {
            m_statements.Add(statement);
        }

        public void SetKnownBoxSize(double size)
        {
            m_maxKnownBoxSize = Math.Max(m_maxKnownBoxSize, size);
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitModelNode(this, data);
        }
    }
}
