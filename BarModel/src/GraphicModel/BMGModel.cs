/*
 * Lays out a whole model at a given width. It measures side labels and bar titles first, derives
 * one scale from the model extent and the width left for boxes, then lays out each bar panel and
 * stacks them vertically. Side labels are placed last, against the final bar positions. Each call
 * rebuilds all panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BarModel.GraphicModel
{
    public class BMGModel: BMGElement
    {
        public BMGModel (BMModel model)
        {
            Model = model;
        }

        public BMModel Model { get; private set; }
        public List<BMGBarPanel> BarPanels { get { return m_barPanels; } }
        public BMGSideLabelPanel SideLabelPanel { get { return m_sideLabelPanel; } }

        public override object Accept (BMGIVisitor visitor, object data)
        {
            return visitor.VisitModel (this, data);
        }

        public void Layout (double width, BMGLayoutParameters p, Func<string, string, double, TextMetrics> f)
        {
            X = 0.0;
            Y = 0.0;
            Width = width;
            m_barPanels = new List<BMGBarPanel> ();
            m_sideLabelPanel = new BMGSideLabelPanel (Model, p, f);

            double titleWidth = 0.0;
            // Only the panel for the bar the shifted box moved into gets a nested panel for its
            // original bar.
            var newTargetBar = Model.ShiftedBox != null ? Model.ShiftedBox.NewTargetBar : null;
            foreach (var bar in Model.Bars) {
                var barPanel = new BMGBarPanel (bar, newTargetBar == bar ? Model.ShiftedBox.OriginalTargetBar : null);
                titleWidth = Math.Max (titleWidth, barPanel.GetTitleWidth (p, f));
                m_barPanels.Add (barPanel);
            }

            double sideLabelPanelWidth = m_sideLabelPanel.Width;
            // Example: width 800, title column 100, TitleBarMargin 10, side panel 80 and
            // SideLabelMargin 6 leave 604 for boxes; an extent of 10 then gives a ratio of 60.4
            // per size unit.
            double barPanelAreaWidth = width - titleWidth - p.TitleBarMargin - sideLabelPanelWidth - p.SideLabelMargin;
            double ratio = barPanelAreaWidth / Model.Extent;

            double ch = 0.0;
            // Reused to hold the widest panel, title column included, so the side label panel can
            // be placed to its right.
            barPanelAreaWidth = 0.0;

            foreach (var barPanel in m_barPanels) {
                barPanel.Layout (titleWidth, ratio, p, f);
                // Set after Layout, which resets Y to 0; the setter also moves a nested original
                // bar.
                barPanel.Y = ch;
                barPanelAreaWidth = Math.Max (barPanelAreaWidth, barPanel.Width);
                // Height ends with one BarMargin after the last panel.
                ch += barPanel.Height + p.BarMargin;
            }

            Height = ch;

            // Runs last because side labels read each panel's final Y and BoxTop.
            m_sideLabelPanel.FinalizeLayout (X + barPanelAreaWidth + p.SideLabelMargin, m_barPanels);
        }

        List<BMGBarPanel> m_barPanels;
        BMGSideLabelPanel m_sideLabelPanel;
    }
}
