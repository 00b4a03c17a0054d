/*
 * Pairs boxes or box groups with ratios and emits one equation for each group after the first.
 * Each equation ties that group to the first group by cross-multiplying their ratios.
 */
using System.Collections.Generic;
using BarModel.LinearEquation;

namespace BarModel
{
	public class BMRatioConstraint : BMSizeConstraint
	{
		List<List<BMBox>> m_boxesList = new List<List<BMBox>> ();
		List<double>  m_ratioList = new List<double> ();

		public BMRatioConstraint ()
		{
		}

		public void AddItem(BMBox box, double ratio){
			box.Units = ratio;
			m_boxesList.Add (new List<BMBox>{box});
			m_ratioList.Add (ratio);
		}

		public void AddItem(List<BMBox> boxes, double ratio){
			m_boxesList.Add (boxes);
			m_ratioList.Add (ratio);
			// Only a single-box group records its ratio in Units; a multi-box group leaves its
			// boxes' Units unchanged.
			if (boxes.Count == 1)
				boxes[0].Units = ratio;
		}

		public override void GenerateEquation (EquationGroup equations)
		{
			// Starts at 1 because group 0 is the reference, so fewer than two groups add no
			// equation.
			for (int i = 1; i < m_boxesList.Count; i++) {
				Equation eq = new Equation ();
				AddRatio (eq, m_boxesList [0], m_ratioList [0], m_boxesList [i], m_ratioList [i]);
				equations.AddEquation (eq);
			}
		}

		void AddRatio(Equation eq,
		              List<BMBox> boxes1, double ratio1,
		              List<BMBox> boxes2, double ratio2)
		{
			// Example: with ratios 2 and 3 this gives 3·sum(first) − 2·sum(other) = 0, which means
			// first/other = 2/3.
			foreach (BMBox box in boxes1) {
				AddBoxTerm (eq, box, ratio2);
			}
			foreach (BMBox box in boxes2) {
				AddBoxTerm (eq, box, -ratio1);
			}
		}
	}
}
