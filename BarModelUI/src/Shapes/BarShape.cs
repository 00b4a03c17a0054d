/*
 * Builds a WPF shape for a bar panel whose outline is produced on demand as a frozen stream
 * geometry. The constructor sizes the element from the bar's size times the width ratio.
 * DefiningGeometry opens a stream context and passes it through the drawing steps in a fixed
 * order: strokes, then fills, then ratio marks. The stroke step works from the panel's box list,
 * so the boxes' X, Width and Height must already be laid out before WPF asks for the geometry.
 */
using BarModel.GraphicModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BarModelUI.Shapes {
	public class BarShape : Shape {

		private BMGBarPanel m_bar;
		private double m_ratio;

		public BarShape(BMGBarPanel bar, double widthRatio, double height) {
			m_bar = bar;
			m_ratio = widthRatio;

			// The width is clamped to at least 1. For example, size 40 with ratio 2.5 gives 100,
			// and size 0 gives 1 instead of a zero-width element.
			Width = System.Math.Max(m_bar.Bar.Size * widthRatio, 1);
			Height = height;

			SnapsToDevicePixels = true;
		}

		/// <summary>
		/// WPF reads this whenever it needs the shape, so a new geometry is built on each read.
		/// Freezing it makes the returned geometry read-only.
		/// </summary>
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

		#region Geometry creation methods

		private void DrawGeometry(StreamGeometryContext context) {

			DrawStrokes(context);
			DrawFills(context);
			DrawRatioMarks(context);
		}

		/// <summary>
		/// The vertical coordinates run from 0 to box.Height rather than from box.Y, so all boxes
		/// are drawn top-aligned in the shape's own space. Every figure is begun as unfilled and
		/// open, and only its segments are stroked.
		/// </summary>
		private void DrawStrokes(StreamGeometryContext context) {

			int boxCount = m_bar.Boxes.Count;
			// A lone box is outlined by four segments starting and ending at its top-left corner.
			if (boxCount == 1) {
				var box = m_bar.Boxes[0];
				context.BeginFigure(new Point(box.X, 0), false, false);
				context.LineTo(new Point(box.X + box.Width, 0), true, true);
				context.LineTo(new Point(box.X + box.Width, box.Height), true, true);
				context.LineTo(new Point(box.X, box.Height), true, true);
				context.LineTo(new Point(box.X, 0), true, true);
				return;
			}

			// With several boxes, each one gets its own top and bottom segments. The outer left
			// side is drawn only for the first box and the outer right side only for the last. The
			// sides shared between neighbours are handed to DrawLeftEdge and DrawRightEdge.
			for (int i = 0; i < boxCount; ++i) {
				var box = m_bar.Boxes[i];
				context.BeginFigure(new Point(box.X, 0), false, false);
				context.LineTo(new Point(box.X + box.Width, 0), true, true);

				context.BeginFigure(new Point(box.X, box.Height), false, false);
				context.LineTo(new Point(box.X + box.Width, box.Height), true, true);

				if (i == 0) {
					context.BeginFigure(new Point(box.X, 0), false, false);
					context.LineTo(new Point(box.X, box.Height), true, true);
					DrawRightEdge(context, i);
				}
				else if (i == boxCount - 1) {
					DrawLeftEdge(context, i);
					context.BeginFigure(new Point(box.X + box.Width, 0), false, false);
					context.LineTo(new Point(box.X + box.Width, box.Height), true, true);
				}
				else {
					DrawLeftEdge(context, i);
					DrawRightEdge(context, i);
				}
			}
		}

		private void DrawLeftEdge(StreamGeometryContext context, int boxIndex) {
			
		}

		private void DrawRightEdge(StreamGeometryContext context, int boxIndex) {
		}
		private void DrawFills(StreamGeometryContext context) {
		}

		private void DrawRatioMarks(StreamGeometryContext context) {
			
		}

		#endregion
	}
}
