/*
 * Holds a bar's title text as a measured element and reports the width of the title column,
 * including the gap before the boxes.
 */
using System;

namespace BarModel.GraphicModel
{
    public class BMGBarTitle: BMGTextElement
    {
        BMBar m_bar;
        double m_titleBarMargin;

        public BMGBarTitle (
            BMBar bar,
            BMGLayoutParameters p
        ): base (bar.Title, p)
        {
            m_bar = bar;
            m_titleBarMargin = p.TitleBarMargin;
        }

        public BMBar Bar { get { return m_bar; } }
        public double RightMargin { get { return m_titleBarMargin; } }

        public override object Accept (BMGIVisitor visitor, object data)
        {
            return visitor.VisitBarTitle (this, data);
        }

        public double GetWidth (Func<string, string, double, TextMetrics> f)
        {
            // A null or empty title is not measured and takes no width, so the margin is not added
            // either.
            if (String.IsNullOrEmpty (m_bar.Title)) {
                return 0.0;
            }

            MeasureTextSize (f);
            // Example: text 60 wide with TitleBarMargin 10 returns 70.
            return TextMetrics.Width + m_titleBarMargin;
        }
    }
}
