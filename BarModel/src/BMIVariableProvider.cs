/*
 * Declares lookup of equation variables by name or index, with their count.
 */
using BarModel.LinearEquation;

namespace BarModel
{
	public interface BMIVariableProvider
	{
		int VariableCount {
			get;
		}

		Variable GetVariable (string givenName);

		Variable GetVariable (int index);
	}
}
