/*
 * Builds the text and brace for a label above or below a run of boxes; the caller sets its
 * horizontal position, and Measure computes its height and inner layout.
 */
using System;

namespace BarModel.GraphicModel
{
    public class BMGBoxLabel: BMGTextElement
    {
        public BMGBoxLabel (
            BMBoxLabel label,
            double x,
            double width,
            BMGLayoutParameters p
        ): base (label.Text, p)
        {
            Label = label;
            X = x;
            Width = width;

            // Above labels get an upward brace, and labels in every other position get a downward
            // one.
            var bdir = (label.Position == BMLabelPosition.Above) ?
                            BMGBrace.BraceDirection.Up : BMGBrace.BraceDirection.Down;
            Brace = new BMGBrace (bdir, width, p.LabelBraceRadius);
            BraceTextMargin = p.BraceTextMargin;
        }

        public BMBoxLabel Label {get; private set;}
        public BMGBrace Brace{ get; private set; }
        public double TextTop { get; private set; }
        public double BraceTextMargin { get; private set; }

        public override object Accept (BMGIVisitor visitor, object data)
        {
            return visitor.VisitBoxLabel (this, data);
        }

        public TextMetrics Measure (Func<string, string, double, TextMetrics> f)
        {
            // Height stacks brace, text and margin; above labels put the text on top with the
            // brace under it, below labels the reverse. Example: radius 4, text 16 high and margin
            // 2 give Height 26, with the brace at Y 18 when above, or the text at TextTop 10 when
            // below.
            MeasureTextSize (f);
            Height = Brace.BraceRadius * 2.0 + TextMetrics.Height + BraceTextMargin;
            if (Label.Position == BMLabelPosition.Above) {
                TextTop = 0.0;
                Brace.X = 0.0;
                Brace.Y = TextMetrics.Height + BraceTextMargin;
            } else {
                Brace.X = 0.0;
                Brace.Y = 0.0;
                TextTop = Brace.Height + BraceTextMargin;
            }
            return TextMetrics;
        }
    }
}
