/*
 * Collects the sizes, colors and fonts that layout and drawing read, held as public fields with
 * defaults.
 */
namespace BarModel.GraphicModel
{
    public class BMGLayoutParameters
    {
        /// <summary>
        /// Several elements copy these values when built, so changing a field later does not affect
        /// elements that already exist.
        /// </summary>
        public double BoxHeight = 24.0;
        public string BoxFillColor = "White";
        public string BoxStrokeColor = "DarkBlue";
        public double BoxStrokeWidth = 1.0;
        /// <summary>
        /// Dash pattern given as alternating dash and gap lengths.
        /// </summary>
        public double[] BoxStrokeDashArray = new double[2]{ 3.0, 3.0 };

        public double MarkerHeightRatio = 1.0 / 6.0;
        public double BarMargin = 10.0;

        public double TitleBarMargin = 10.0;
        public string TitleFontFamily = "Arial";
        public double TitleFontSize = 18.0;

        public string LabelFontFamily = "Arial";
        public double LabelFontSize = 14.0;
        public double LabelBraceRadius = 4.0;
        public double LabelStrokeWidth = 1.0;
        public double BoxLabelMargin = 2.0;
        public double BraceTextMargin = 2.0;
        public double SideLabelMargin = 6.0;

        public BMGLayoutParameters ()
        {
        }
    }
}
