/*
 * Nests the enumeration of property kinds a BMProperty can name, ending with Unknown.
 */
namespace BarModel
{
	public class BMProperty
	{
		public enum PropertyType
		{
			FillColor,
			StrokeColor,
			StrokeStyle,
			StrokeWidth,
			FontFace,
			FontSize,
			BoxHeight,
			BarMargin,
			Title,
			Size,
			Unknown
		}
	}
}
