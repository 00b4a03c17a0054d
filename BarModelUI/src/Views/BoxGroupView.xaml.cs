/*
 * Draws a group of boxes on its own canvas, placing each box relative to the first, so the whole
 * group can be positioned and moved as one element; VisualModelBuilder slides it during the shift
 * animation.
 */
using BarModel.GraphicModel;
using BarModelUI.Shapes;
using System.Collections.Generic;
using System.Windows.Controls;

namespace BarModelUI.Views
{
	public partial class BoxGroupView : UserControl
	{
		public BoxGroupView(List<BMGBox> boxes)
		{
			InitializeComponent();
			// The first box is the origin: boxes at X 40 and 64 land at 0 and 24. An empty list
			// throws here.
			double bx = boxes[0].X;
			double by = boxes[0].Y;

			foreach (BMGBox b in boxes)
			{
				double x = b.X;
				double y = b.Y;
				// A zero or negative width is drawn as 1 so the box stays visible.
				double w = b.Width > 0 ? b.Width : 1;
				double h = b.Height;

				BoxShape rect = new BoxShape(b.Box, 1, PlotterSettings.BoxHeight)
				{
					Width = w,
					Height = h,
					Stroke = b.Box.StrokeColor != null ? b.Box.StrokeColor.Value.ToBrush() : PlotterSettings.BoxStrokeColor.ToBrush(),
					StrokeThickness = PlotterSettings.BoxStrokeWidth,
					Fill = b.Box.FillColor != null ? b.Box.FillColor.Value.ToBrush() : PlotterSettings.BoxFillColor.ToBrush(),
					Margin = new System.Windows.Thickness(0, 0, 0, 0),
				};

				if (b.Box.StrokeStyle == BarModel.BMStrokeStyle.Dashed)
				{
					rect.StrokeDashArray = new System.Windows.Media.DoubleCollection(PlotterSettings.BoxStrokeDashArray);
				}

				canvas.Children.Add(rect);

				Canvas.SetLeft(rect, x - bx);
				Canvas.SetTop(rect, y - by);
			}
		}
	}
}
