/*
 * Lists the two vertical places a label can go: above or below.
 */
namespace BarModel
{
	public enum BMLabelPosition
	{
		Above, Below
	}
}
