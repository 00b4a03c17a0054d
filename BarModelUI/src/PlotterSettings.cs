/*
 * Keeps the plot's drawing settings as mutable static fields and copies most of them into a fresh
 * BMGLayoutParameters each time GetLayoutParameters is called. BoxNumberColor, ShowBoxNumbers and
 * AnimationInterval are not copied; the renderer reads the first two directly from this class when
 * it draws.
 */
using BarModel.GraphicModel;

namespace BarModelUI
{
	public static class PlotterSettings
	{
		public static double BoxHeight = 24;
		public static string BoxFillColor = "white";
		public static string BoxStrokeColor = "darkblue";
		public static string BoxNumberColor = "magenta";
		public static bool ShowBoxNumbers = true;
		public static double BoxStrokeWidth = 2;
		/// <summary>
		/// The layout parameters get a reference to this same array, so changing an element here
		/// also changes it there; the renderers copy it into a new DoubleCollection for each dashed
		/// box.
		/// </summary>
		public static double[] BoxStrokeDashArray = new double[] { 2, 2 };

		/// <summary>
		/// Written with 1.0 so the division is done in floating point; 1 / 6 would be integer
		/// division and give 0.
		/// </summary>
		public static double MarkerHeightRatio = 1.0 / 6;



		public static double BarGap = 10;
		public static double TitleBarGap = 10;

		public static string TitleFontFamily = "Arial";
		public static double TitleFontSize = 18;

		public static string LabelFontFamily = "Arial";
		public static double LabelFontSize = 14;

		public static double LabelBraceRadius = 4;
		public static double LabelStrokeWidth = 1;

		public static double BoxLabelGap = 2;
		public static double BraceTextGap = 1;

		public static double SideLabelGap = 10;

		public static double AnimationInterval = 2;

		/// <summary>
		/// Reads the static fields at call time, so edits made before a call appear in the next
		/// parameters object; each Gap setting goes into the matching Margin property.
		/// </summary>
		public static BMGLayoutParameters GetLayoutParameters()
		{
			var param = new BMGLayoutParameters()
			{
				BoxHeight = BoxHeight,
				BoxFillColor = BoxFillColor,
				BoxStrokeColor = BoxStrokeColor,
				BoxStrokeWidth = BoxStrokeWidth,
				BoxStrokeDashArray = BoxStrokeDashArray,

				MarkerHeightRatio = MarkerHeightRatio,

				BarMargin = BarGap,
				TitleBarMargin = TitleBarGap,

				TitleFontFamily = TitleFontFamily,
				TitleFontSize = TitleFontSize,

				LabelFontFamily = LabelFontFamily,
				LabelFontSize = LabelFontSize,
				LabelBraceRadius = LabelBraceRadius,
				LabelStrokeWidth = LabelStrokeWidth,
				BoxLabelMargin = BoxLabelGap,
				BraceTextMargin = BraceTextGap,

				SideLabelMargin = SideLabelGap,
			};

			return param;
		}
	}
}
