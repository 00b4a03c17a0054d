using System.Collections.Generic;

namespace BarModel
{
    /// <summary>
    /// A braced label above or below a run of boxes of one bar. Size and Alignment, when both are
    /// set, give the label a fixed width pinned to one side of its box.
    /// </summary>
    public class BMBoxLabel
    {
        public BMBoxLabel(string text, BMLabelPosition position, List<BMBox> boxes)
        {
            Text = text;
            Position = position;
            Boxes = boxes;
        }

        public string Text { get; private set; }
        public BMLabelPosition Position { get; private set; }
        public List<BMBox> Boxes { get; private set; }
        public double? Size { get; set; }
        public BMLabelAlignment? Alignment { get; set; }
    }
}
