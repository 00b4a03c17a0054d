/*
 * AST node for a box cut into parts weighted by ratios, either given directly or built as equal
 * shares, and handled by visitors through Accept.
 */
using System.Collections.Generic;

namespace BarModel.Bml.Ast
{
    public class CutBoxByRatioNode : CutBoxNode
    {
        /// <summary>
        /// Stays null until SetRatios or SetCount is called.
        /// </summary>
        private List<double> m_ratios;

        public CutBoxByRatioNode(Token token, BaseNode box)
            : base(token, box)
        {
        }

        public List<double> Ratios
        {
            get { return m_ratios; }
        }

        public void SetRatios(List<double> ratios)
        {
            m_ratios = ratios;
        }

        public void SetCount(int count)
        {
            m_ratios = new List<double>();
            // SetCount(3) gives [1, 1, 1]; a count of zero or less leaves the list empty.
            for (int i = 0; i < count; i++)
                m_ratios.Add(1);
        }

        public override object Accept(IAstVisitor visitor, object data)
        {
            return visitor.VisitCutBoxByRatioNode(this, data);
        }
    }
}
