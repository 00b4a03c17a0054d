/*
 * Lists the two horizontal alignments a label can take: left or right.
 */
namespace BarModel
{
	public enum BMLabelAlignment{
		Left,
		Right
	}
}
