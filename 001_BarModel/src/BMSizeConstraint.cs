using BarModel.LinearEquation;

namespace BarModel
{
	/// <summary>
	/// Base for relations that turn box sizes into linear equations.
	/// </summary>
	public abstract class BMSizeConstraint
	{
		public abstract void GenerateEquation (EquationGroup equations);

		/// <summary>
		/// Constant sizes go to the right with negated sign; unknown sizes go left as coefficient
		/// times variable. Unknown boxes must carry a BMUnknownBoxSize.
		/// </summary>
		protected void AddBoxTerm(Equation equation, BMBox box, double sign)
		{
			switch (box.SizeType) {
			case BMSizeType.Constant:
				Term t1 = new ConstantTerm (-sign * box.Size);
				equation.AddTermToRight (t1);
				break;

			case BMSizeType.Unknown:
				BMUnknownBoxSize size = box.BoxSize as BMUnknownBoxSize;
				Term t2 = new ProductTerm (size.Var, sign * size.Coefficient);
				equation.AddTermToLeft (t2);
				break;
			}
		}
	}
}
