/*
 * Draws a curly brace of a given length and direction as one open WPF path that is built once, in
 * the constructor, and assigned to the brace shape's Data. The constructor stores the direction,
 * length and radius, then Construct picks a builder by direction. A builder sizes the control to
 * the length along one axis and twice the radius along the other, then traces the outline into a
 * PathGeometry. Stroke and StrokeThickness pass straight through to the brace shape, so the
 * outline can be styled after construction.
 */
namespace BarModelUI.Views {
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

/// <summary>
/// Interaction logic for CurlyBraceView.xaml
/// </summary>
public partial class CurlyBraceView : UserControl {

	public enum BraceDirection { Up, Down, Left, Right }

	public CurlyBraceView(BraceDirection dir, double braceLength, double braceRadius) {
		m_direction = dir;
		m_braceLength = braceLength;
		m_braceRadius = braceRadius;
		// Snapping to device pixels keeps the thin stroke from blurring across pixel boundaries.
		SnapsToDevicePixels = true;

		// Construct writes to brace.Data, so it must come after InitializeComponent, which sets up
		// the named elements from the XAML.
		InitializeComponent();

		Construct();
	}

	private BraceDirection m_direction;
	private double m_braceLength;
	private double m_braceRadius;

	public Brush Stroke {
		get { return brace.Stroke; }
		set { brace.Stroke = value; }
	}

	public double StrokeThickness {
		get { return brace.StrokeThickness; }
		set { brace.StrokeThickness = value; }
	}

	private void Construct() {
		switch (m_direction) {
			case BraceDirection.Up: ConstructUpBrace(); break;
			case BraceDirection.Down: ConstructDownBrace(); break;
			case BraceDirection.Left: ConstructLeftBrace(); break;
			case BraceDirection.Right: ConstructRightBrace(); break;
			default: break;
		}
	}

	/// <summary>
	/// Worked example with length 100 and radius 5: the control is 100 by 10 and the path runs
	/// (0,10), (5,5), (45,5), (50,0), (55,5), (95,5), (100,10). The tip points up at the horizontal
	/// centre and both ends rest on the bottom edge.
	/// </summary>
	private void ConstructUpBrace() {
		Width = m_braceLength;
		Height = m_braceRadius * 2.0;

		// The arc radii are twice m_braceRadius, while each arc only steps m_braceRadius in x and
		// y, so every bend is a shallow curve rather than a full quarter circle.
		Size cornerSize = new Size(Height, Height);

		PathGeometry geom = new PathGeometry();
		brace.Data = geom;

		PathFigure path = new PathFigure();
		geom.Figures.Add(path);

		path.IsClosed = false;
		path.StartPoint = new Point(0, Height);

		ArcSegment arc = new ArcSegment(new Point(m_braceRadius, m_braceRadius), cornerSize, 90.0, false, SweepDirection.Clockwise, true);
		path.Segments.Add(arc);
		
		LineSegment line = new LineSegment(new Point(Width / 2.0 - m_braceRadius, m_braceRadius), true);
		path.Segments.Add(line);

		// The two arcs that meet at (Width / 2, 0) sweep the opposite way to the end arcs, which
		// forms the brace's centre point.
		arc = new ArcSegment(new Point(Width / 2.0, 0), cornerSize, 90.0, false, SweepDirection.Counterclockwise, true);
		path.Segments.Add(arc);
		arc = new ArcSegment(new Point(Width / 2.0 + m_braceRadius, m_braceRadius), cornerSize, 90.0, false, SweepDirection.Counterclockwise, true);
		path.Segments.Add(arc);
		
		line = new LineSegment(new Point(Width - m_braceRadius, m_braceRadius), true);
		path.Segments.Add(line);

		arc = new ArcSegment(new Point(Width, Height), cornerSize, 90.0, false, SweepDirection.Clockwise, true);
		path.Segments.Add(arc);
	}

	/// <summary>
	/// Mirror of the up brace about the horizontal midline: the ends sit on the top edge, the tip
	/// is at (Width / 2, Height), and every sweep direction is reversed.
	/// </summary>
	private void ConstructDownBrace() {
		Width = m_braceLength;
		Height = m_braceRadius * 2.0;

		Size cornerSize = new Size(Height, Height);

		PathGeometry geom = new PathGeometry();
		brace.Data = geom;

		PathFigure path = new PathFigure();
		geom.Figures.Add(path);

		path.IsClosed = false;
		path.StartPoint = new Point(0, 0);

		ArcSegment arc = new ArcSegment(new Point(m_braceRadius, m_braceRadius), cornerSize, 90.0, false, SweepDirection.Counterclockwise, true);
		path.Segments.Add(arc);

		LineSegment line = new LineSegment(new Point(Width / 2.0 - m_braceRadius, m_braceRadius), true);
		path.Segments.Add(line);

		arc = new ArcSegment(new Point(Width / 2.0, Height), cornerSize, 90.0, false, SweepDirection.Clockwise, true);
		path.Segments.Add(arc);
		arc = new ArcSegment(new Point(Width / 2.0 + m_braceRadius, m_braceRadius), cornerSize, 90.0, false, SweepDirection.Clockwise, true);
		path.Segments.Add(arc);

		line = new LineSegment(new Point(Width - m_braceRadius, m_braceRadius), true);
		path.Segments.Add(line);

		arc = new ArcSegment(new Point(Width, 0), cornerSize, 90.0, false, SweepDirection.Counterclockwise, true);
		path.Segments.Add(arc);
	}

	private void ConstructLeftBrace() {
	}

	/// <summary>
	/// The same shape turned on its side: the control is twice the radius wide and braceLength
	/// tall, the ends sit on the left edge and the tip is at (Width, Height / 2). With length 100
	/// and radius 5 the path runs (0,0), (5,5), (5,45), (10,50), (5,55), (5,95), (0,100).
	/// </summary>
	private void ConstructRightBrace() {
		Width = m_braceRadius * 2.0;
		Height = m_braceLength;

		Size cornerSize = new Size(Width, Width);

		PathGeometry geom = new PathGeometry();
		brace.Data = geom;

		PathFigure path = new PathFigure();
		geom.Figures.Add(path);

		path.IsClosed = false;
		path.StartPoint = new Point(0, 0);

		ArcSegment arc = new ArcSegment(new Point(m_braceRadius, m_braceRadius), cornerSize, 90.0, false, SweepDirection.Clockwise, true);
		path.Segments.Add(arc);

		LineSegment line = new LineSegment(new Point(m_braceRadius, Height / 2.0 - m_braceRadius), true);
		path.Segments.Add(line);

		arc = new ArcSegment(new Point(Width, Height / 2.0), cornerSize, 90.0, false, SweepDirection.Counterclockwise, true);
		path.Segments.Add(arc);
		arc = new ArcSegment(new Point(m_braceRadius, Height / 2.0 + m_braceRadius), cornerSize, 90.0, false, SweepDirection.Counterclockwise, true);
		path.Segments.Add(arc);

		line = new LineSegment(new Point(m_braceRadius, Height - m_braceRadius), true);
		path.Segments.Add(line);

		arc = new ArcSegment(new Point(0, Height), cornerSize, 90.0, false, SweepDirection.Clockwise, true);
		path.Segments.Add(arc);
	}
}

} // namespace BarModelUI.Views
