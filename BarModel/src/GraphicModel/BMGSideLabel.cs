/*
 * A label to the right of the bars, with a vertical brace spanning the bars it names. It starts
 * with an estimated span, gets its width from Measure, and takes its final span from the laid-out
 * bar panels in FinalizeLayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BarModel.GraphicModel
{
    public class BMGSideLabel: BMGTextElement
    {
        double m_boxHeight;

        public BMGSideLabel (BMSideLabel label, double y, double height, BMGLayoutParameters p):
            base (label.Text, p)
        {
            Label = label;
            X = 0.0;
            Y = y;
            // Width stays 0 until Measure runs; the side label panel reads it only after
            // measuring.
            Width = 0.0;
            Height = height;
            Brace = new BMGBrace(
                BMGBrace.BraceDirection.Right, height, p.LabelBraceRadius){X = 0.0, Y = 0.0};
            BraceRadius = p.LabelBraceRadius;
            BraceTextMargin = p.BraceTextMargin;
            m_boxHeight = p.BoxHeight;
        }

        public BMSideLabel Label { get; private set; }
        public BMGBrace Brace { get; private set; }
        public double BraceRadius { get; private set; }
        public double BraceTextMargin { get; private set; }
        public double TextLeft { get; private set; }

        public override object Accept (BMGIVisitor visitor, object data)
        {
            return visitor.VisitSideLabel (this, data);
        }

        public TextMetrics Measure (Func<string, string, double, TextMetrics> f)
        {
            MeasureTextSize (f);
            // The text starts after the brace width and margin. Example: radius 4, margin 2 and
            // text 40 wide give TextLeft 10 and Width 50.
            TextLeft = BraceRadius * 2.0 + BraceTextMargin;
            Width = TextLeft + TextMetrics.Width;
            return TextMetrics;
        }

        public void FinalizeLayout (List<BMGBarPanel> bars)
        {

            // Stretches the label from the box top of its first bar to the box bottom of its last,
            // leaving out the label bands. The scan stops at the last bar, so both bars must be
            // among the panels, with the first not after the last.
            BMGBarPanel b0 = null;
            BMGBarPanel b1 = null;
            foreach (var barPanel in bars) {
                if (barPanel.Bar == Label.Bars.First ()) {
                    b0 = barPanel;
                }
                if (barPanel.Bar == Label.Bars.Last ()) {
                    b1 = barPanel;
                    break;
                }
            }

            var t = b0.Y + b0.BoxTop;
            // Example: first panel Y 0 and BoxTop 42, last panel Y 200 and BoxTop 0, and box
            // height 24 give Y 42 and Height 182.
            var b = b1.Y + b1.BoxTop + m_boxHeight;
            Y = t;
            Height = b - t;
            Brace.Height = Height;
        }
    }
}
