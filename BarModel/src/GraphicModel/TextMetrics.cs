/*
 * Holds measured text dimensions: width, height and baseline.
 */
namespace BarModel.GraphicModel
{
	public struct TextMetrics
	{
		public double Width;
		public double Height;
		public double Baseline;
	}
}
