/*
 * Base for elements that show text: it stores the text with the label font family and size from
 * the parameters, for every subclass, and keeps the result of a measuring function supplied by the
 * caller.
 */
using System;

namespace BarModel.GraphicModel
{
    public abstract class BMGTextElement: BMGElement
    {
        public BMGTextElement (
            string text,
            BMGLayoutParameters p
        )
        {
            Text = text;
            FontFamily = p.LabelFontFamily;
            FontSize = p.LabelFontSize;
        }

        public string Text {get; private set;}
        public string FontFamily {get; private set;}
        public double FontSize {get; private set;}
        public TextMetrics TextMetrics {get; private set;}

        public TextMetrics MeasureTextSize (Func<string, string, double, TextMetrics> f)
        {
            // f receives the text, font family and size in that order; the result stays in
            // TextMetrics for later reads of width and height.
            TextMetrics = f (Text, FontFamily, FontSize);
            return TextMetrics;
        }
    }
}
