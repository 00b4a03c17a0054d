/*
 * Lays out one bar as a row of graphic elements: a title on the left, one box per atomic box
 * scaled by a shared ratio, and brace labels stacked above and below the boxes. Callers must call
 * GetTitleWidth first, which creates the title. Layout then builds the boxes, builds labels
 * positioned from those boxes, stacks the labels into non-overlapping rows, and shifts the boxes
 * down to make room for the upper rows. When an original bar is given, a nested panel for it
 * follows this panel's X and Y and shares this panel's first boxes, so both are drawn at the same
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BarModel.GraphicModel
{
    public class BMGBarPanel: BMGElement
    {
        BMGBarTitle m_title;
        /// <summary>
        /// Nested panel for the original target bar of a shifted box; its own Layout is never
        /// called, and it gets its position and boxes from this panel.
        /// </summary>
        BMGBarPanel m_originalBar;
        double m_x;
        double m_y;

        /// <summary>
        /// Kept in step with Bar.AtomicBoxes, so the label builders find the box for atomic box i
        /// at m_boxes[i]; a bar without atomic boxes gets one placeholder box instead.
        /// </summary>
        List<BMGBox> m_boxes = new List<BMGBox>();
        List<BMGBoxLabel> m_upperLabels = new List<BMGBoxLabel> ();
        List<BMGBoxLabel> m_lowerLabels = new List<BMGBoxLabel> ();

        public BMGBarPanel (BMBar bar, BMBar originalBar)
        {
            Bar = bar;
            if (originalBar != null) {
                // Passing null as the second argument keeps the nesting to one level.
                m_originalBar = new BMGBarPanel (originalBar, null);
            }
        }

        public BMBar Bar { get; private set; }
        public override double X {
            get { return m_x; }
            // Forwarding keeps the original bar on top of this one when BMGModel moves the panel
            // after Layout.
            set {
                m_x = value;
                if (m_originalBar != null) {
                    m_originalBar.X = value;
                }
            }
        }

        public override double Y {
            get { return m_y; }
            set {
                m_y = value;
                if (m_originalBar != null) {
                    m_originalBar.Y = value;
                }
            }
        }
        /// <summary>
        /// Distance from the panel top to the top of the boxes: the upper label band plus
        /// BoxLabelMargin, or 0 without upper labels; side labels read it to line up with the
        /// boxes.
        /// </summary>
        public double BoxTop { get ; private set; }
        public BMGBarTitle Title { get { return m_title; } }
        public List<BMGBox> Boxes { get { return m_boxes; } }
        public List<BMGBoxLabel> UpperLabels { get{ return m_upperLabels; } }
        public List<BMGBoxLabel> LowerLabels { get{ return m_lowerLabels; } }
        public BMGBarPanel OriginalBar {
            get { return m_originalBar; }
        }

        public override object Accept (BMGIVisitor visitor, object data)
        {
            return visitor.VisitBarPanel (this, data);
        }

        /// <summary>
        /// Builds the title that Layout later positions, so this must run first; BMGModel takes the
        /// largest result over all bars so every panel starts its boxes at the same x.
        /// </summary>
        public double GetTitleWidth (BMGLayoutParameters p, Func<string, string, double, TextMetrics> f)
        {
            m_title = new BMGBarTitle (Bar, p);
            return m_title.GetWidth (f);
        }

        public void Layout (
            double titleWidth,
            double ratio,
            BMGLayoutParameters p,
            Func<string, string, double, TextMetrics> f)
        {
            // Boxes start after the title column plus one more TitleBarMargin; the right edge of
            // the last box becomes the panel width, so Width includes the title column.
            double barWidth = ConstructBoxes (titleWidth + p.TitleBarMargin, ratio, p);
            // Labels take their x and width from the boxes, so the boxes must exist first.
            ConstructLabels (ratio, p, f);
            double totalAboveLabelHeight = LayoutUpperLabels (p, f);
            // Upper labels are stacked in their own band starting at y 0, so the boxes move down
            // below that band.
            MoveDownBoxes (totalAboveLabelHeight, p.BoxLabelMargin);

            // Top of the lower label band, below the boxes and, when upper labels exist, below
            // that band too. Example: BoxHeight 24, BoxLabelMargin 2 and an upper band of 40 give
            // y = 24 + 2 + 40 + 2 = 68.
            double y = p.BoxHeight + p.BoxLabelMargin;
            if (totalAboveLabelHeight > 0.0) {
                y += totalAboveLabelHeight + p.BoxLabelMargin;
            }

            double totalBelowLabelHeight = LayoutLowerLabels (y, p, f);

            m_title.X = 0.0;
            m_title.Width = titleWidth;
            m_title.Height = p.BoxHeight;

            X = 0.0;
            Y = 0.0;

            Width = barWidth;
            Height = p.BoxHeight;

            // With the same numbers the height becomes 24 + 42 = 66 before the lower band is
            // added, and the title moves down with the boxes.
            if (totalAboveLabelHeight > 0.0) {
                y = totalAboveLabelHeight + p.BoxLabelMargin;
                Height += y;
                m_title.Y = y;
                BoxTop = y;
            } else {
                m_title.Y = 0.0;
                BoxTop = 0.0;
            }

            if (totalBelowLabelHeight > 0.0) {
                Height += totalBelowLabelHeight + p.BoxLabelMargin;
            }

            // Link the original bar and our bar.
            if (m_originalBar != null) {
                m_originalBar.X = X;
                m_originalBar.Y = Y;
                // The original bar receives this panel's first N boxes, N being its own atomic box
                // count, so it must not have more atomic boxes than this bar.
                int len = m_originalBar.Bar.AtomicBoxes.Count;
                for (int i = 0; i < len; i++) {
                    m_originalBar.Boxes.Add (Boxes [i]);
                }
            }
        }


        /// <summary>
        /// Places boxes left to right from x, each Size * ratio wide, numbering them from 1, and
        /// returns the right edge of the last one. Example: x 80, ratio 10 and sizes 2 and 3 give
        /// boxes at 80 (width 20) and 100 (width 30) and return 130.
        /// </summary>
        double ConstructBoxes (double x, double ratio, BMGLayoutParameters lp)
        {
            double y = 0.0;
            var boxes = Bar.AtomicBoxes;
            if (boxes.Count == 0) {
                // Make shiftable empty box.
                var box = new BMGBox (Bar.RootBox, -1, x, y, 1.0, lp.BoxHeight);
                m_boxes.Add (box);
            } else {
                int id = 1;
                foreach (var b in boxes) {
                    double w = b.Size * ratio;
                    var box = new BMGBox (b, id++, x, y, w, lp.BoxHeight);
                    m_boxes.Add (box);
                    x += w;
                }
            }
            return x;
        }

        void MoveDownBoxes (double totalAboveLabelHeight, double margin)
        {
            // The shift equals the BoxTop that Layout sets afterwards.
            double dy = 0.0;
            if (totalAboveLabelHeight > 0.0) {
                dy = totalAboveLabelHeight + margin;
            }

            foreach (var box in m_boxes) {
                box.Y += dy;
            }
        }

        void ConstructLabels (
            double ratio,
            BMGLayoutParameters p,
            Func<string, string, double, TextMetrics> f)
        {
            List<BMGBoxLabel> targetLabels;
            foreach (var l in Bar.Labels) {
                // Labels in any other position are skipped; labels whose boxes are not found in
                // this bar come back null and are dropped.
                switch (l.Position) {
                case BMLabelPosition.Above:
                    targetLabels = m_upperLabels;
                    break;
                case BMLabelPosition.Below:
                    targetLabels = m_lowerLabels;
                    break;
                default:
                    continue;
                }
                var bl = ConstructLabel (l, ratio, p, f);
                if (bl != null) {
                    targetLabels.Add (bl);
                }
            }
        }

        BMGBoxLabel ConstructLabel (
            BMBoxLabel label,
            double ratio,
            BMGLayoutParameters p,
            Func<string, string, double, TextMetrics> f)
        {
            // A fixed width applies only when both Size and Alignment are set; otherwise the label
            // spans its boxes.
            if (label.Size.HasValue && label.Alignment.HasValue) {
                return ConstructSizedLabel (label, ratio, p, f);
            } else {
                return ConstructBoxLabel (label, p, f);
            }
        }

        BMGBoxLabel ConstructSizedLabel (
            BMBoxLabel label,
            double ratio,
            BMGLayoutParameters p,
            Func<string, string, double, TextMetrics> f)
        {
            // Size * ratio width anchored at one end: Left starts at the left edge of the box for
            // the first atomic box, Right ends at the right edge of the box for the last one.
            // Example: Right, size 2, ratio 10, box at 100 with width 30 gives x = 100 + 30 - 20 =
            // 110. Null when no atomic box matches.
            var fab = label.Boxes.First ().GetFirstAtomicBox ();
            var lab = label.Boxes.Last ().GetLastAtomicBox ();

            BMGBox box = null;
            for (int i = 0; i < Bar.AtomicBoxes.Count; i++) {
                var abox = Bar.AtomicBoxes [i];
                switch (label.Alignment) {
                case BMLabelAlignment.Left:
                    // An atomic box matches when it is the target itself or BelongsTo it.
                    if (fab == abox || abox.BelongsTo (fab)) {
                          box = m_boxes [i];
                          double w1 = label.Size.Value * ratio;
                          var blabel1 = new BMGBoxLabel (label, box.X, w1, p);
                          blabel1.Measure (f);
                          return blabel1;
                    }
                    break;
                case BMLabelAlignment.Right:
                    if (lab == abox || abox.BelongsTo (lab)) {
                        box = m_boxes [i];
                        double w2 = label.Size.Value * ratio;
                        double x = box.X + box.Width - w2;
                        var blabel2 = new BMGBoxLabel (label, x, w2, p);
                        blabel2.Measure (f);
                        return blabel2;
                    }
                    break;
                }
            }
            return null;
        }

        BMGBoxLabel ConstructBoxLabel (
            BMBoxLabel label,
            BMGLayoutParameters p,
            Func<string, string, double, TextMetrics> f)
        {
            // Spans the label from the left edge of the box for its first atomic box to the right
            // edge of the box for its last one.
            var fab = label.Boxes.First ().GetFirstAtomicBox ();
            var lab = label.Boxes.Last ().GetLastAtomicBox ();

            BMGBox fbox = null;
            BMGBox lbox = null;
            for (int i = 0; i < Bar.AtomicBoxes.Count; i++) {
                var abox = Bar.AtomicBoxes [i];
                if (fab == abox || abox.BelongsTo (fab)) {
                    fbox = m_boxes [i];
                }
                if (lab == abox || abox.BelongsTo (lab)) {
                    lbox = m_boxes [i];
                }
                // Stops scanning once both ends are found.
                if (fbox != null && lbox != null) {
                    break;
                }
            }

            // No label when either end has no box in this bar; this includes a bar with no atomic
            // boxes, where the loop never runs.
            if (fbox == null || lbox == null) {
                return null;
            }

            var x = fbox.X;
            var w = (lbox.X + lbox.Width) - fbox.X;
            var blabel = new BMGBoxLabel (label, x, w, p);
            blabel.Measure (f);
            return blabel;
        }



        /// <summary>
        /// Stacks upper labels into rows counted upward from the boxes, then flips them so Y runs
        /// down from the band top. Example: two overlapping labels 20 high get rects 0..20 and
        /// 20..40, a band 40 high, and Y values 20 and 0, so the first label sits next to the
        /// boxes.
        /// </summary>
        double LayoutUpperLabels (BMGLayoutParameters p, Func<string, string, double, TextMetrics> f)
        {
            var rects = new List<BMGRect> ();
            double totalHeight = 0.0;
            foreach (var lab in m_upperLabels) {
                double h = LayoutUpperLabel (lab, rects);
                totalHeight = Math.Max (totalHeight, h);

            }
            // rects[i] belongs to m_upperLabels[i], because LayoutUpperLabel adds exactly one rect
            // per label in the same order.
            for (int i = 0; i < m_upperLabels.Count; i++) {
                var lab = m_upperLabels [i];
                var rect = rects [i];
                lab.X = rect.Left;
                lab.Y = totalHeight - rect.Bottom;
            }
            return totalHeight;
        }

        /// <summary>
        /// Moves the rect one label height further from the boxes until it clears the earlier
        /// rects, records it and returns its far edge; the caller sets Y once the band height is
        /// known.
        /// </summary>
        double LayoutUpperLabel (BMGBoxLabel label, List<BMGRect> rects)
        {
            double y = 0.0;
            double width = label.Width;
            double height = label.Height;
            var rect = new BMGRect (label.X, y, width, height);
            while (BMGRect.Overlap (rects, rect)) {
                y += height;
                rect.Offset (0.0, height);
            }
            rects.Add (rect);
            return y + height;
        }

        /// <summary>
        /// Returns the height of the lower band; rows already grow downward, so each label's Y is
        /// set directly with no flip.
        /// </summary>
        double LayoutLowerLabels (double offset, BMGLayoutParameters p, Func<string, string, double, TextMetrics> f)
        {
            var rects = new List<BMGRect> ();
            double totalHeight = 0.0;
            foreach (var lab in m_lowerLabels) {
                double h = LayoutLowerLabel (lab, offset, rects);
                totalHeight = Math.Max (totalHeight, h);
            }
            return totalHeight;
        }

        /// <summary>
        /// Same row search as LayoutUpperLabel; rects stay relative to the band top, and only the
        /// label's Y adds offset.
        /// </summary>
        double LayoutLowerLabel (BMGBoxLabel label, double offset, List<BMGRect> rects)
        {
            double y = 0.0;
            double width = label.Width;
            double height = label.Height;
            var rect = new BMGRect (label.X, y, width, height);
            while (BMGRect.Overlap (rects, rect)) {
                y += height;
                rect.Offset (0.0, height);
            }
            rects.Add (rect);
            label.Y = y + offset;
            return y + height;
        }
    }
}
