/*
 * Syntax-tree node for a ratio constraint: it keeps box expressions and ratio numbers in separate
 * lists, in the order added, and hands itself to the visitor's VisitRatioConstraintNode.
 */
using System.Collections.Generic;

namespace BarModel.Bml.Ast
{
	public class RatioConstraintNode : ConstraintNode
	{
		private List<ExpressionNode> m_boxes = new List<ExpressionNode>();
		private List<double> m_ratios = new List<double>();

		public RatioConstraintNode(Token token)
			: base(token)
		{
		}

		public List<ExpressionNode> Boxes
		{
			get { return m_boxes; }
		}

		public List<double> Ratios
		{
			get { return m_ratios; }
		}

		public void AddBox(ExpressionNode box)
		{
			m_boxes.Add(box);
		}

		public void AddRatio(double ratio)
		{
			m_ratios.Add(ratio);
		}

		/// <summary>
		/// Double dispatch: the visitor's return value is passed back unchanged.
		/// </summary>
		public override object Accept(IAstVisitor visitor, object data)
		{
			return visitor.VisitRatioConstraintNode(this, data);
		}
	}
}
