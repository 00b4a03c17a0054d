/*
 * Builds a bar panel as a canvas of separate WPF elements. The constructor sizes the control,
 * loads its XAML and then builds the content once. Content is added in order: box fills, then
 * border lines, then box numbers when enabled. Elements added later are drawn over earlier ones,
 * so lines and numbers appear on top of the fills. Layout comes from the panel's boxes, each of
 * which supplies X, Y, Width, Height, a number and the style of its underlying box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using BarModel;
using BarModel.GraphicModel;

namespace BarModelUI.Views {
	public partial class BarView : UserControl {
		private BMGBarPanel m_bar;

		/////////////////////////////////////
		/// Methods
		/////////////////////////////////////

		public BarView(BMGBarPanel bar) {
			// The width is clamped to at least 1, while the height is taken from the panel
			// unchanged.
			m_bar = bar;

			// Set sizing
			Width = Math.Max(m_bar.Width, 1);
			Height = m_bar.Height;

			SnapsToDevicePixels = true;

			// Load the UI
			this.InitializeComponent();

			// Construct the bar
			ConstructBar();
		}

		private void ConstructBar() {

			// Clearing first means a rebuild does not stack new elements on top of old ones.
			canvas.Children.Clear();

			CreateFills();
			CreateStrokes();
			if (PlotterSettings.ShowBoxNumbers)
                CreateBoxNumbers();
		}

		private void CreateFills() {
      foreach (var bmgBox in m_bar.Boxes) {
        // A box with zero or negative width still gets a 1-wide fill. The box's own fill color
        // wins, and the default color from PlotterSettings is used only when it is null.
        var fillRect = new Rectangle {
          Width = bmgBox.Width <= 0 ? 1 : bmgBox.Width,
          Height = bmgBox.Height,
          Fill = bmgBox.Box.FillColor != null ? bmgBox.Box.FillColor.Value.ToBrush() : PlotterSettings.BoxFillColor.ToBrush(),
          StrokeThickness = PlotterSettings.BoxStrokeWidth
        };

        canvas.Children.Add(fillRect);
        Canvas.SetLeft(fillRect, bmgBox.X);
        Canvas.SetTop(fillRect, bmgBox.Y);
      }
    }

		/// <summary>
		/// A lone box strokes all four sides in its own style. With several boxes, each draws its
		/// top, bottom and right side, and only the first also draws the left side. A middle box's
		/// left side is therefore its neighbour's right side.
		/// </summary>
		private void CreateStrokes() {
			int boxCount = m_bar.Boxes.Count;
			if (boxCount == 1) {
				var box = m_bar.Boxes[0];
				Brush stroke = PlotterSettings.BoxStrokeColor.ToBrush();
				bool dashed = box.Box.StrokeStyle == BMStrokeStyle.Dotted;
				AddLine(box.X, box.Y, box.X + box.Width, box.Y, dashed, stroke);
				AddLine(box.X, box.Y + box.Height, box.X + box.Width, box.Y + box.Height, dashed, stroke);
				AddLine(box.X, box.Y, box.X, box.Y + box.Height, dashed, stroke);
				AddLine(box.X + box.Width, box.Y, box.X + box.Width, box.Y + box.Height, dashed, stroke);
				return;
			}

			// Lines drawn twice on each border, but the second are not seen
			for (int i = 0; i < boxCount; ++i) {
				var box = m_bar.Boxes[i];
				bool dashed = box.Box.StrokeStyle == BMStrokeStyle.Dotted;
				Brush stroke = PlotterSettings.BoxStrokeColor.ToBrush();

				// Stroke top and bottom of all boxes
				AddLine(box.X, box.Y, box.X + box.Width, box.Y, dashed, stroke);
				AddLine(box.X, box.Y + box.Height, box.X + box.Width, box.Y + box.Height, dashed, stroke);

				// Left strokes for the first box
				if (i == 0) {
					AddLine(box.X, box.Y, box.X, box.Y + box.Height, dashed, stroke);
					// A shared border is dashed only when both boxes are dotted. For example, a
					// dotted box beside a solid one gets a solid border between them.
					dashed = IsDashed(i, i + 1);
					AddLine(box.X + box.Width, box.Y, box.X + box.Width, box.Y + box.Height, dashed, stroke);
				}
				// Right strokes for the last box
				else if (i == boxCount - 1) {
					// The last box's outer right side follows its own style alone, since it has no
					// neighbour.
					AddLine(box.X + box.Width, box.Y, box.X + box.Width, box.Y + box.Height, dashed, stroke);
				}
				// Strokes for the middle
				else {
					dashed = IsDashed(i, i + 1);
					AddLine(box.X + box.Width, box.Y, box.X + box.Width, box.Y + box.Height, dashed, stroke);
				}
			}
		}

		private bool IsDashed(int boxIndex1, int boxIndex2) {
			var box1 = m_bar.Boxes[boxIndex1];
			var box2 = m_bar.Boxes[boxIndex2];
			return box1.Box.StrokeStyle == BMStrokeStyle.Dotted && box2.Box.StrokeStyle == BMStrokeStyle.Dotted;
		}

		/// <summary>
		/// The line coordinates are absolute within the bar, so each line is pinned at the canvas
		/// origin. A new dash collection is built for each dashed line.
		/// </summary>
		private void AddLine(double x1, double y1, double x2, double y2, bool dashed, Brush stroke) {
			Line line = new Line() {
				X1 = x1,
				Y1 = y1,
				X2 = x2,
				Y2 = y2,
				Stroke = stroke,
				StrokeThickness = PlotterSettings.BoxStrokeWidth,
				StrokeDashArray = dashed ? new DoubleCollection(PlotterSettings.BoxStrokeDashArray) : null
			};

			canvas.Children.Add(line);
			Canvas.SetLeft(line, 0);
			Canvas.SetTop(line, 0);
		}

		/// <summary>
		/// Each number is centred in a block the size of its box, with font size 80% of the box
		/// height. For example, a box 20 high gets size-16 text.
		/// </summary>
		private void CreateBoxNumbers() {
			foreach (var bmgBox in m_bar.Boxes) {
				var txtBlock = new TextBlock() {
					Text = bmgBox.Number.ToString(),
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
					TextAlignment = TextAlignment.Center,
					FontFamily = new FontFamily(PlotterSettings.LabelFontFamily),
					FontSize = bmgBox.Height * 0.8,
					Foreground = PlotterSettings.BoxNumberColor.ToBrush(),
					Width = bmgBox.Width <= 0 ? 1 : bmgBox.Width,
					Height = bmgBox.Height
				};

				canvas.Children.Add(txtBlock);
				Canvas.SetLeft(txtBlock, bmgBox.X);
				Canvas.SetTop(txtBlock, bmgBox.Y);
			}
		}
	}
}
