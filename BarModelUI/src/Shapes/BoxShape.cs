/*
 * Draws a single box as a closed rectangle that fills the element, with tick marks along its
 * bottom that split it into its units. The element's size comes from the box size times the width
 * ratio, clamped to at least 1 wide.
 */
using BarModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BarModelUI.Shapes {
	public class BoxShape : Shape {

		private BMBox m_box;

		/// <summary>
		/// Height is taken as given, but Width is derived. For example, size 12 with ratio 5 gives
		/// 60.
		/// </summary>
		public BoxShape(BMBox box, double widthRatio, double height) {
			m_box = box;

			Width = System.Math.Max(m_box.Size * widthRatio, 1);
			Height = height;

			SnapsToDevicePixels = true;
		}

		public BMBox Box {
			get { return m_box; }
		}

		public double X { get; set; }
		public double Y { get; set; }

		protected override Geometry DefiningGeometry {
			get {
				var geom = new StreamGeometry();
				geom.FillRule = FillRule.EvenOdd;

				using (var context = geom.Open()) {
					DrawGeometry(context);
				}

				geom.Freeze();
				return geom;
			}
		}

		private void DrawGeometry(StreamGeometryContext context) {
			// Stroke
			context.BeginFigure(new Point(0, 0), true, true);
			context.LineTo(new Point(Width, 0), true, true);
			context.LineTo(new Point(Width, Height), true, true);
			context.LineTo(new Point(0, Height), true, true);
			context.LineTo(new Point(0, 0), true, true);

			// Draw the pips on the bottom
			if (m_box.Units > 1) {
				// Units - 1 ticks split the bottom edge evenly, and each rises a fraction of the
				// height set by PlotterSettings. For example, Width 90 with 3 units gives a gap of
				// 30 and ticks at x = 30 and 60.
				double pipGap = Width / m_box.Units;
				double pipHeight = Height * PlotterSettings.MarkerHeightRatio;
				for (int i = 1; i < m_box.Units; ++i) {
					double x = pipGap * i;
					context.BeginFigure(new Point(x, Height), false, false);
					context.LineTo(new Point(x, Height - pipHeight), true, true);
				}
			}
		}
	}
}
