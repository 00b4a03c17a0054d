/*
 * Marks whether a box's size is a known number or a variable.
 */
namespace BarModel
{
	public enum BMSizeType
	{
		Constant,
		Unknown
	}
}
