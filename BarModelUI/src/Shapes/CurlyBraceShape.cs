/*
 * Draws a curly brace pointing up, down, left or right as a stroked path of straight runs and
 * arcs. DefiningGeometry rebuilds a frozen geometry on each read and dispatches on Direction. Each
 * direction method sets the element's Width and Height itself, so the size follows Direction and
 * BraceLength, not the constructor. The brace spans BraceLength along its main axis and is twice
 * the radius deep across it.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BarModelUI.Shapes {
	public class CurlyBraceShape : Shape {
		public enum BraceDirection {
			Up,
			Down,
			Left,
			Right
		}

		/// <summary>
		/// The radius sets the brace's thickness (twice the radius) and the inset of each curl.
		/// </summary>
		private double m_braceRadius;

		public CurlyBraceShape(BraceDirection dir, double braceLength, double braceRadius) {
			Direction = dir;
			BraceLength = braceLength;
			m_braceRadius = braceRadius;

			SnapsToDevicePixels = true;
		}

		public double X { get; set; }
		public double Y { get; set; }

		public BraceDirection Direction { get; set; }
		public double BraceLength { get; set; }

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

		/// <summary>
		/// The switch has no default case, so a Direction outside the four named values draws
		/// nothing.
		/// </summary>
		private void DrawGeometry(StreamGeometryContext context) {
			switch (Direction) {
				case BraceDirection.Up:
					DrawUpBrace(context);
					break;
				case BraceDirection.Down:
					DrawDownBrace(context);
					break;
				case BraceDirection.Left:
					DrawLeftBrace(context);
					break;
				case BraceDirection.Right:
					DrawRightBrace(context);
					break;
			}
		}

		/// <summary>
		/// The tip points to the top-centre. For example, length 100 and radius 5 give Height 10
		/// and the path (0,10), (5,5), (45,5), (50,0), (55,5), (95,5), (100,10).
		/// </summary>
		private void DrawUpBrace(StreamGeometryContext context) {
			Width = BraceLength;
			Height = m_braceRadius * 2;
			// Every arc uses an ellipse whose size equals the brace depth on both axes.
			var ellipseSize = new Size(Height, Height);

			// The figure is marked filled but left open, so the path's two ends are not joined.
			context.BeginFigure(new Point(0, Height), true, false);
			context.ArcTo(new Point(m_braceRadius, m_braceRadius), ellipseSize, 90, false, SweepDirection.Clockwise, true, true);
			context.LineTo(new Point(Width / 2.0 - m_braceRadius, m_braceRadius), true, true);
			context.ArcTo(new Point(Width / 2.0, 0), ellipseSize, 90, false, SweepDirection.Counterclockwise, true, true);
			context.ArcTo(new Point(Width / 2.0 + m_braceRadius, m_braceRadius), ellipseSize, 90, false, SweepDirection.Counterclockwise, true, true);
			context.LineTo(new Point(Width - m_braceRadius, m_braceRadius), true, true);
			context.ArcTo(new Point(Width, Height), ellipseSize, 90, false, SweepDirection.Clockwise, true, true);
		}

		/// <summary>
		/// This mirrors the up brace about the horizontal axis. Both ends sit on y = 0 and the tip
		/// is at the bottom-centre (Width / 2, Height), with each sweep direction reversed.
		/// </summary>
		private void DrawDownBrace(StreamGeometryContext context) {
			Width = BraceLength;
			Height = m_braceRadius * 2;
			var ellipseSize = new Size(Height, Height);

			context.BeginFigure(new Point(0, 0), true, false);
			context.ArcTo(new Point(m_braceRadius, m_braceRadius), ellipseSize, 90, false, SweepDirection.Counterclockwise, true, true);
			context.LineTo(new Point(Width / 2.0 - m_braceRadius, m_braceRadius), true, true);
			context.ArcTo(new Point(Width / 2.0, Height), ellipseSize, 90, false, SweepDirection.Clockwise, true, true);
			context.ArcTo(new Point(Width / 2.0 + m_braceRadius, m_braceRadius), ellipseSize, 90, false, SweepDirection.Clockwise, true, true);
			context.LineTo(new Point(Width - m_braceRadius, m_braceRadius), true, true);
			context.ArcTo(new Point(Width, 0), ellipseSize, 90, false, SweepDirection.Counterclockwise, true, true);
		}

		private void DrawLeftBrace(StreamGeometryContext context) {
			
		}

		/// <summary>
		/// This is the up brace turned on its side: Width is the depth and Height the length. It
		/// starts at the top-left, runs down x = radius, and puts the tip at (Width, Height / 2) on
		/// the right edge.
		/// </summary>
		private void DrawRightBrace(StreamGeometryContext context) {
			Width = m_braceRadius * 2;
			Height = BraceLength;
			var ellipseSize = new Size(Width, Width);

			context.BeginFigure(new Point(0, 0), true, false);
			context.ArcTo(new Point(m_braceRadius, m_braceRadius), ellipseSize, 90, false, SweepDirection.Clockwise, true, true);
			context.LineTo(new Point(m_braceRadius, Height / 2.0 - m_braceRadius), true, true);
			// The two arcs around the midpoint meet at the rightmost point and form the brace's
			// tip.
			context.ArcTo(new Point(Width, Height / 2.0), ellipseSize, 90, false, SweepDirection.Counterclockwise, true, true);
			context.ArcTo(new Point(m_braceRadius, Height / 2.0 + m_braceRadius), ellipseSize, 90, false, SweepDirection.Counterclockwise, true, true);
			context.LineTo(new Point(m_braceRadius, Height - m_braceRadius), true, true);
			context.ArcTo(new Point(0, Height), ellipseSize, 90, false, SweepDirection.Clockwise, true, true);
		}

		#endregion
	}
}
