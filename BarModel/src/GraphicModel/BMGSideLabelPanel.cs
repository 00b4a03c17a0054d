/*
 * Builds the side labels for a model and packs them into columns before the bars are laid out,
 * using estimated vertical spans, so the panel width is known when the model computes its scale.
 * FinalizeLayout later places the panel and lets each label take its real span from the bar
 * panels. The columns chosen here are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BarModel.GraphicModel
{
    public class BMGSideLabelPanel: BMGElement
    {
        BMModel m_model;
        List<BMGSideLabel> m_labels = new List<BMGSideLabel> ();

        public BMGSideLabelPanel (BMModel model, BMGLayoutParameters p, Func<string, string, double, TextMetrics> f)
        {
            m_model = model;
            BraceRadius = p.LabelBraceRadius;
            ConstructLabels (p, f);
        }

        public double BraceRadius { get; private set; }
        public List<BMGSideLabel> Labels { get { return m_labels; } }

        public override object Accept (BMGIVisitor visitor, object data)
        {
            return visitor.VisitSideLabelPanel (this, data);
        }

        public void FinalizeLayout (double x, List<BMGBarPanel> bars)
        {
            X = x;
            foreach (var label in m_labels) {
                label.FinalizeLayout (bars);
            }
        }

        void ConstructLabels (BMGLayoutParameters p, Func<string, string, double, TextMetrics> f)
        {
            // Handle overlap.
            var rects = new List<BMGRect> ();
            double labelWidth = 0.0;
            foreach (var label in m_model.SideLabels) {
                double y = 0.0;
                double h = 0.0;
                // y and h stay 0 when the label's bars are not found among the model's bars.
                EstimateLabelHeight (label, p.BoxHeight, p.BarMargin, ref y, ref h);
                var lab = new BMGSideLabel (label, y, h, p);
                lab.Measure (f);
                m_labels.Add (lab);
                lab.X += p.SideLabelMargin;
                labelWidth = Math.Max (labelWidth, LayoutLabel (lab, p.SideLabelMargin, rects));
            }

            // Margin on both sides of the widest right edge. Example: a right edge of 120 with
            // SideLabelMargin 6 gives Width 132.
            Width = labelWidth + p.SideLabelMargin * 2.0;
        }

        /// <summary>
        /// Estimates bar tops from fixed box heights alone, which ignores label rows. The formula
        /// adds barMargin only (i-1) times. A label of one bar is one box height high.
        /// </summary>
        void EstimateLabelHeight (
            BMSideLabel label,
            double boxHeight,
            double barMargin,
            ref double y,
            ref double height)
        {
            // Example: boxHeight 24, barMargin 10 and a label over bars 1 to 2 give y = 24, a
            // last-bar top of 48 + 10 = 58, and height = 58 - 24 + 24 = 58.
            int i = 0;
            foreach (var bar in m_model.Bars) {
                if (bar == label.Bars.First ()) {
                    y = boxHeight * i;
                    if (i > 0) {
                        y += barMargin * (i - 1);
                    }
                }
                if (bar == label.Bars.Last ()) {
                    double top = boxHeight * i;
                    if (i > 0) {
                        top += barMargin * (i - 1);
                    }
                    height = top - y + boxHeight;
                    break;
                }
                i++;
            }
        }

        double LayoutLabel (BMGSideLabel label, double margin, List<BMGRect> rects)
        {
            // Starts each label in the first column and moves it right by its own width until its
            // rect clears all earlier ones, then returns its right edge. Example: a label 50 wide
            // sits at 0; an overlapping label 40 wide tries 0, then 40 (overlap of 10), then 80,
            // and returns 120.
            double x = 0.0;
            double width = label.Width;
            double height = label.Height;
            var rect = new BMGRect (x, label.Y, width, height);
            while (BMGRect.Overlap (rects, rect)) {
                x += width;
                rect.Offset (width, 0.0);
            }
            rects.Add (rect);
            // The rects hold positions without the margin; only the label's X includes it.
            label.X = x + margin;
            return x + width;
        }
    }
}
