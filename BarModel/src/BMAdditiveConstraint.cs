/*
 * Collects signed groups of boxes plus a running constant and turns them into one linear equation
 * when GenerateEquation runs. Each box goes through AddBoxTerm with its group's sign, and the
 * constant is added to the right side.
 */
using System.Collections.Generic;
using BarModel.LinearEquation;

namespace BarModel
{
	public class BMAdditiveConstraint : BMSizeConstraint
	{
		internal class Item{
			internal List<BMBox> Boxes;
			internal int Sign;
		}

		List<Item> m_items = new List<Item> ();
		double m_constant = 0;

		public BMAdditiveConstraint ()
		{
		}

		internal List<Item> Items{
			get{ return m_items; }
		}

		internal double Constant{ get { return m_constant; } }

		public void AddItem(BMBox box, int sign)
		{
			m_items.Add (new Item (){ Boxes = new List<BMBox> (){ box }, Sign = sign });
		}

		public void AddItem(List<BMBox> boxes, int sign)
		{
			// The list is stored by reference, so boxes the caller adds to it later still appear
			// in the equation.
			m_items.Add (new Item (){ Boxes = boxes, Sign = sign });
		}

		public void AddConstant(double value)
		{
			m_constant += value;
		}

		public override void GenerateEquation (EquationGroup equations)
		{
			Equation eq = new Equation ();
			foreach (Item item in m_items) {
				foreach (BMBox box in item.Boxes) {
					AddBoxTerm (eq, box, item.Sign);
				}
			}
			// Several AddConstant calls have already been summed, so the right side gets a single
			// constant term.
			eq.AddTermToRight (new ConstantTerm (m_constant));
			equations.AddEquation (eq);
		}
	}
}
