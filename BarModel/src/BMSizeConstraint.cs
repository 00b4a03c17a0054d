/*
 * Base class for constraints that write linear equations; AddBoxTerm places a box's signed size on
 * the correct side.
 */
using BarModel.LinearEquation;

namespace BarModel
{
	public abstract class BMSizeConstraint
	{
		public abstract void GenerateEquation (EquationGroup equations);

		protected void AddBoxTerm(Equation equation, BMBox box, double sign)
		{
			switch (box.SizeType) {
			case BMSizeType.Constant:
				// A known size moves across to the right side, so its sign flips: size 5 with sign
				// 1 adds −5.
				equation.AddTermToRight (new ConstantTerm (-sign * box.Size));
				break;

			case BMSizeType.Unknown:
				BMUnknownBoxSize size = box.BoxSize as BMUnknownBoxSize;
				// An unknown size adds its variable, scaled by sign times the box's coefficient.
				equation.AddTermToLeft (new ProductTerm (size.Var, sign * size.Coefficient));
				break;
			}
		}
	}
}
