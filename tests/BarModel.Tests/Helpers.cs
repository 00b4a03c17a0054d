using System;
using System.Linq;
using BarModel;
using BarModel.GraphicModel;

namespace BarModel.Tests
{
    static class Helpers
    {
        /// <summary>
        /// Runs a script the way the editor does: Initialize, then Run.
        /// </summary>
        public static BMExecutionEngine Run(params string[] lines)
        {
            var engine = new BMExecutionEngine();
            engine.Initialize(string.Join("\n", lines));
            engine.Run();
            return engine;
        }

        public static double[] Sizes(BMBar bar)
        {
            return bar.AtomicBoxes.Select(b => Math.Round(b.Size, 6)).ToArray();
        }

        /// <summary>
        /// A stand-in for WPF's text measuring: width grows with the text.
        /// </summary>
        public static TextMetrics Measure(string text, string fontFamily, double fontSize)
        {
            return new TextMetrics { Width = text.Length * fontSize * 0.6, Height = fontSize * 1.2, Baseline = fontSize };
        }
    }
}
