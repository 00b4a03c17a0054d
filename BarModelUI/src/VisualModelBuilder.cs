/*
 * Renders a BMModel as WPF elements on a Canvas. Layout has BMGModel compute the geometry,
 * measuring text with FormattedText, and then walks the result with this visitor. Each Visit
 * method adds its own offset to the Point passed as data and places its shapes at absolute canvas
 * positions. When the model has a ShiftedBox, visiting the source and target bars fills in a
 * ShiftAnimation, and VisitModel posts the animation's start only after every view has been added.
 */
using BarModel;
using BarModel.GraphicModel;
using BarModelUI.Shapes;
using BarModelUI.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BarModelUI
{
	public class VisualModelBuilder : BMGIVisitor
	{
		/// <summary>
		/// Slides the group of shifted boxes from SourcePoint to TargetPoint over two seconds. When
		/// it finishes, it hides the view of the target bar as it was, and the moving group, and
		/// shows the rebuilt target bar. Only the Y animation signals completion; the two
		/// animations share one duration, so they end together.
		/// </summary>
		class ShiftAnimation
		{
			public BarView SourceBar;
			public BarView OriginalTargetBar;
			public BarView NewTargetBar;
			public BoxGroupView BoxGroup;
			public Point SourcePoint;
			public Point TargetPoint;

			DoubleAnimation m_xAnimation;
			DoubleAnimation m_yAnimation;

			public void BeginAnimation()
			{
				// Resets the start position, so the group begins at the final SourcePoint even if
				// it was placed before that point was known.
				Canvas.SetLeft(BoxGroup, SourcePoint.X);
				Canvas.SetTop(BoxGroup, SourcePoint.Y);
				Duration duration = new Duration(TimeSpan.FromSeconds(2));
				m_xAnimation = new DoubleAnimation(SourcePoint.X, TargetPoint.X, duration);
				m_yAnimation = new DoubleAnimation(SourcePoint.Y, TargetPoint.Y, duration);
				m_yAnimation.Completed += (object o, EventArgs s) =>
				{
					OriginalTargetBar.Visibility = Visibility.Hidden;
					NewTargetBar.Visibility = Visibility.Visible;
					BoxGroup.Visibility = Visibility.Hidden;
				};
				BoxGroup.BeginAnimation(Canvas.LeftProperty, m_xAnimation);
				BoxGroup.BeginAnimation(Canvas.TopProperty, m_yAnimation);
			}
		}

		private Canvas m_canvas;
		private BMModel m_model;
		private ShiftAnimation m_shiftAnimation;

		/// <summary>
		/// Clears the canvas and redraws everything. The layout width is the canvas's ActualWidth,
		/// which stays 0 until WPF has arranged the canvas. A Canvas does not size itself to its
		/// children, so its height is set from the laid-out model.
		/// </summary>
		public void Layout(BMModel model, Canvas canvas, BMGLayoutParameters p)
		{
			m_canvas = canvas;
			m_model = model;
			m_canvas.Children.Clear();

			if (model.ShiftedBox != null)
			{
				m_shiftAnimation = new ShiftAnimation();
			}

			var m = new BMGModel(model);
			// Measures text with FormattedText in the current culture. Height is the line height,
			// and Baseline is the distance from the top of the line to the baseline.
			m.Layout(m_canvas.ActualWidth, p, (string text, string fontFamily, double fontSize) =>
			{
				// Use WPF's FormattedText class to evaluate text metrics
				var f = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(fontFamily), fontSize, Brushes.Black);
				var tm = new BarModel.GraphicModel.TextMetrics()
				{
					Width = f.Width,
					Height = f.Height,
					Baseline = f.Baseline,
				};
				return tm;
			});

			m_canvas.Height = m.Height;
			m.Accept(this, null);
		}

		public object VisitModel(BMGModel model, object data)
		{
			// Every bar panel and the side label panel start from the same origin, because their
			// own X and Y are measured from the model's origin. Point is a struct, so offsets
			// added inside a visit never reach the caller.
			Point pt = new Point(0, 0);
			foreach (BMGBarPanel bp in model.BarPanels)
			{
				bp.Accept(this, pt);
			}
			model.SideLabelPanel.Accept(this, pt);

			// Posting at Background priority lets queued layout and render work run before the
			// animation starts; it does not wait, so it may be called during layout too.
			if (m_shiftAnimation != null)
			{
				m_canvas.Dispatcher.BeginInvoke(new Action(() =>
				{
					m_shiftAnimation.BeginAnimation();
				}), System.Windows.Threading.DispatcherPriority.Background);
			}

			return null;
		}

		/// <summary>
		/// Draws the title, then the bar at the panel's position, then its upper and lower labels.
		/// If one bar is both the shift source and the new target, both branches run with the
		/// source first, so SourcePoint is set before the box group is placed.
		/// </summary>
		public object VisitBarPanel(BMGBarPanel bar, object data)
		{
			Point pt = (Point)data;
			pt.X += bar.X;
			pt.Y += bar.Y;

			bar.Title.Accept(this, pt);

			BarView bv = new BarView(bar);
			m_canvas.Children.Add(bv);
			Canvas.SetLeft(bv, pt.X);
			Canvas.SetTop(bv, pt.Y);

			if (m_shiftAnimation != null)
			{
				if (bar.Bar == m_model.ShiftedBox.SourceBar)
				{
					PrepareShiftAnimationSource(bar, pt, bv);
				}

				if (bar.Bar == m_model.ShiftedBox.NewTargetBar)
				{
					PrepareShiftAnimationTarget(bar, pt, bv);
				}
			}

			foreach (BMGBoxLabel l in bar.UpperLabels)
			{
				l.Accept(this, pt);
			}

			foreach (BMGBoxLabel l in bar.LowerLabels)
			{
				l.Accept(this, pt);
			}

			return null;
		}

		/// <summary>
		/// SourcePoint is the panel origin plus the offset of the first shifted box. A panel at (0,
		/// 50) whose first source box sits at X 48, Y 0 gives (48, 50).
		/// </summary>
		private void PrepareShiftAnimationSource(BMGBarPanel bar, Point pt, BarView bv)
		{
			var boxes = FindBoxes(bar, m_model.ShiftedBox.SourceBoxes);

			// Offset source position in case of non-uniform boxes
			m_shiftAnimation.SourcePoint.X = pt.X + boxes[0].X;
			m_shiftAnimation.SourcePoint.Y = pt.Y + boxes[0].Y;
		}

		/// <summary>
		/// Hides the rebuilt target bar and puts a view of the bar as it was before the shift in
		/// the same place. It then adds the group of target boxes at SourcePoint, which is still
		/// (0, 0) if the source bar is visited later; BeginAnimation moves the group to the final
		/// SourcePoint anyway.
		/// </summary>
		private void PrepareShiftAnimationTarget(BMGBarPanel bar, Point pt, BarView bvTarget)
		{
			m_shiftAnimation.NewTargetBar = bvTarget;
			bvTarget.Visibility = Visibility.Hidden; // Will be made visible by animation

			BarView bvClone = new BarView(bar.OriginalBar);
			m_canvas.Children.Add(bvClone);
			Canvas.SetLeft(bvClone, pt.X);
			Canvas.SetTop(bvClone, pt.Y);
			m_shiftAnimation.OriginalTargetBar = bvClone;

			var boxes = FindBoxes(bar, m_model.ShiftedBox.TargetBoxes);
			BoxGroupView bg = new BoxGroupView(boxes);
			m_canvas.Children.Add(bg);
			m_shiftAnimation.BoxGroup = bg;
			Canvas.SetLeft(bg, m_shiftAnimation.SourcePoint.X);
			Canvas.SetTop(bg, m_shiftAnimation.SourcePoint.Y);

			// Offset target position in case of non-uniform boxes
			m_shiftAnimation.TargetPoint.X = pt.X + boxes[0].X;
			m_shiftAnimation.TargetPoint.Y = pt.Y + boxes[0].Y;
		}

		/// <summary>
		/// Finds the panel box whose Box equals the first sought box, then returns the next
		/// boxes.Count panel boxes starting there. Only the first box is compared, so the sought
		/// boxes must be contiguous and in order. With 5 panel boxes, a match at index 3 and 3
		/// sought boxes, 3 + 3 &gt; 5 and it throws; an empty list throws at boxes[0].
		/// </summary>
		private List<BMGBox> FindBoxes(BMGBarPanel bar, List<BMBox> boxes)
		{
			var outBoxes = new List<BMGBox>();

			// The bar boxes include the boxes of the original bar, which is separated from the main bar
			int startIndex = -1;
			for (int i = 0; i < bar.Boxes.Count; ++i)
			{
				var b = bar.Boxes[i];
				if (b.Box == boxes[0])
				{
					startIndex = i;
					break;
				}
			}

			if (startIndex < 0 || startIndex + boxes.Count > bar.Boxes.Count)
			{
				throw new Exception("Failed to find boxes");
			}

			for (int i = 0; i < boxes.Count; ++i)
			{
				outBoxes.Add(bar.Boxes[i + startIndex]);
			}

			return outBoxes;
		}

		/// <summary>
		/// Right-aligns the title within its width and centers it vertically by the measured text
		/// height: a title 24 high with text 21 high starts 1.5 below the title top. Returns the
		/// absolute left edge.
		/// </summary>
		public object VisitBarTitle(BMGBarTitle title, object data)
		{
			Point pt = (Point)data;
			double x = pt.X + title.X;
			double y = pt.Y + title.Y + (title.Height - title.TextMetrics.Height) / 2;
			TextBlock tb = new TextBlock()
			{
				Text = title.Text,
				HorizontalAlignment = HorizontalAlignment.Right,
				VerticalAlignment = VerticalAlignment.Center,
				TextAlignment = TextAlignment.Right,
				FontFamily = new FontFamily(title.FontFamily),
				FontSize = title.FontSize,
				Width = title.Width
			};
			m_canvas.Children.Add(tb);
			Canvas.SetLeft(tb, x);
			Canvas.SetTop(tb, y);

			return x;
		}

		/// <summary>
		/// Draws one box with the same styling as BoxGroupView and overlays its number when the
		/// number is positive and ShowBoxNumbers is on. The number's TextBlock takes the box's size
		/// so the text centers over the box, and its font is 80% of the box height, for example
		/// 19.2 for a 24-high box.
		/// </summary>
		public object VisitBox(BMGBox box, object data)
		{
			Point pt = (Point)data;
			double x = pt.X + box.X;
			double y = pt.Y + box.Y;
			double w = box.Width > 0 ? box.Width : 1;
			double h = box.Height;

			BoxShape rect = new BoxShape(box.Box, 1, PlotterSettings.BoxHeight)
			{
				Width = w,
				Height = h,
				Stroke = box.Box.StrokeColor != null ? box.Box.StrokeColor.Value.ToBrush() : PlotterSettings.BoxStrokeColor.ToBrush(),
				StrokeThickness = PlotterSettings.BoxStrokeWidth,
				Fill = box.Box.FillColor != null ? box.Box.FillColor.Value.ToBrush() : PlotterSettings.BoxFillColor.ToBrush(),
				Margin = new Thickness(0, 0, 0, 0),
			};

			if (box.Box.StrokeStyle == BMStrokeStyle.Dashed)
			{
				rect.StrokeDashArray = new DoubleCollection(PlotterSettings.BoxStrokeDashArray);
			}

			m_canvas.Children.Add(rect);

			Canvas.SetLeft(rect, x);
			Canvas.SetTop(rect, y);

			if (box.Number > 0 && PlotterSettings.ShowBoxNumbers)
			{
				var label = new TextBlock()
				{
					Text = box.Number.ToString(),
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
					TextAlignment = TextAlignment.Center,
					FontFamily = new FontFamily(PlotterSettings.LabelFontFamily),
					FontSize = h * 0.8,
					Foreground = PlotterSettings.BoxNumberColor.ToBrush(),
					Width = w,
					Height = h,
				};
				m_canvas.Children.Add(label);
				Canvas.SetLeft(label, x);
				Canvas.SetTop(label, y);
			}


			return null;
		}

		/// <summary>
		/// Draws the brace at the label's position, then the text centered across the label width,
		/// TextTop below the label's top.
		/// </summary>
		public object VisitBoxLabel(BMGBoxLabel label, object data)
		{
			Point pt = (Point)data;
			pt.X += label.X;
			pt.Y += label.Y;

			label.Brace.Accept(this, pt);

			var tb = new TextBlock()
			{
				Text = label.Text,
				HorizontalAlignment = HorizontalAlignment.Center,
				TextAlignment = TextAlignment.Center,
				FontFamily = new FontFamily(label.FontFamily),
				FontSize = label.FontSize,
				Width = label.Width
			};
			m_canvas.Children.Add(tb);
			Canvas.SetLeft(tb, pt.X);
			Canvas.SetTop(tb, pt.Y + label.TextTop);

			return null;
		}

		public object VisitSideLabelPanel(BMGSideLabelPanel panel, object data)
		{
			Point pt = (Point)data;
			pt.X += panel.X;
			pt.Y += panel.Y;

			foreach (var l in panel.Labels)
			{
				l.Accept(this, pt);
			}

			return null;
		}

		/// <summary>
		/// Draws the brace, then left-aligned text starting TextLeft from the label's left edge and
		/// centered by measured height: a label 60 high with text 19 high puts the text 20.5 down.
		/// </summary>
		public object VisitSideLabel(BMGSideLabel label, object data)
		{
			Point pt = (Point)data;
			pt.X += label.X;
			pt.Y += label.Y;

			label.Brace.Accept(this, pt);

			TextBlock tb = new TextBlock()
			{
				Text = label.Text,
				VerticalAlignment = VerticalAlignment.Center,
				TextAlignment = TextAlignment.Left,
				FontFamily = new FontFamily(label.FontFamily),
				FontSize = label.FontSize
			};
			m_canvas.Children.Add(tb);
			Canvas.SetLeft(tb, pt.X + label.TextLeft);
			Canvas.SetTop(tb, pt.Y + (label.Height - label.TextMetrics.Height) / 2);

			return null;
		}

		/// <summary>
		/// Up and Down braces span the brace's width and Right braces span its height; any other
		/// direction draws nothing. All braces use the box stroke color and the label stroke width.
		/// </summary>
		public object VisitBrace(BMGBrace brace, object data)
		{
			Point pt = (Point)data;
			double x = pt.X + brace.X;
			double y = pt.Y + brace.Y;

			switch (brace.Direction)
			{
				case BMGBrace.BraceDirection.Up:
					{
						var width = brace.Width;
						var r = brace.BraceRadius;

						var brc = new CurlyBraceShape(CurlyBraceShape.BraceDirection.Up, width, r)
						{
							Stroke = PlotterSettings.BoxStrokeColor.ToBrush(),
							StrokeThickness = PlotterSettings.LabelStrokeWidth
						};
						m_canvas.Children.Add(brc);
						Canvas.SetLeft(brc, x);
						Canvas.SetTop(brc, y);
					}
					break;
				case BMGBrace.BraceDirection.Down:
					{
						var width = brace.Width;
						var r = brace.BraceRadius;

						var brc = new CurlyBraceShape(CurlyBraceShape.BraceDirection.Down, width, r)
						{
							Stroke = PlotterSettings.BoxStrokeColor.ToBrush(),
							StrokeThickness = PlotterSettings.LabelStrokeWidth
						};
						m_canvas.Children.Add(brc);
						Canvas.SetLeft(brc, x);
						Canvas.SetTop(brc, y);
					}
					break;
				case BMGBrace.BraceDirection.Right:
					{
						var height = brace.Height;
						var r = brace.BraceRadius;

						var brc = new CurlyBraceShape(CurlyBraceShape.BraceDirection.Right, height, r)
						{
							Stroke = PlotterSettings.BoxStrokeColor.ToBrush(),
							StrokeThickness = PlotterSettings.LabelStrokeWidth
						};
						m_canvas.Children.Add(brc);
						Canvas.SetLeft(brc, x);
						Canvas.SetTop(brc, y);
					}
					break;
			}
			return null;
		}
	}
}
