/*
 * Lists the line styles a stroke can use: solid, dotted or dashed.
 */
namespace BarModel
{
	public enum BMStrokeStyle
	{
		Solid,
		Dotted,
		Dashed
	}
}
