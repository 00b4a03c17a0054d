/*
 * Pairs a side label's text with the list of bars it spans; both fields are readonly.
 */
using System.Collections.Generic;

namespace BarModel
{
    public class BMSideLabel
    {
        public readonly string Text;
        public readonly List<BMBar> Bars;

        public BMSideLabel(string text, List<BMBar> bar)
        {
            Text = text;
            Bars = bar;
        }
    }
}
