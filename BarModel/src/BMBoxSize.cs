using BarModel.LinearEquation;

namespace BarModel
{
	/// <summary>
	/// The size of a box: a known number, or an unknown that the solver finds. Var is the solver
	/// variable assigned to an unknown size for one solve.
	/// </summary>
	public abstract class BMBoxSize
	{
		public abstract BMSizeType SizeType { get; }

		public virtual double Size { get; set; }

		public Variable Var { get; set; }
	}

	public class BMConstantBoxSize : BMBoxSize
	{
		public BMConstantBoxSize (double size)
		{
			Size = size;
		}

		public override BMSizeType SizeType {
			get { return BMSizeType.Constant; }
		}
	}

	/// <summary>
	/// Coefficient times the variable of Symbol; sizes that share a symbol share one variable.
	/// </summary>
	public class BMUnknownBoxSize : BMBoxSize
	{
		private double m_size;

		public BMUnknownBoxSize (string symbol)
		{
			Symbol = symbol;
			Coefficient = 1;
		}

		public string Symbol { get; private set; }

		public double Coefficient { get; set; }

		public override BMSizeType SizeType {
			get { return BMSizeType.Unknown; }
		}

		/// <summary>
		/// After a solve, the variable's value times the coefficient; before it, the size set here.
		/// </summary>
		public override double Size {
			get { return Var != null && Var.HasValue ? Var.Value * Coefficient : m_size; }
			set { m_size = value; }
		}

		/// <summary>
		/// A copy of the same symbol standing for ratio times this size.
		/// </summary>
		public BMUnknownBoxSize Scale (double ratio)
		{
			return new BMUnknownBoxSize (Symbol) { Coefficient = Coefficient * ratio, Size = Size * ratio };
		}
	}
}
