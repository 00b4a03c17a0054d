/*
 * xUnit tests run BML scripts through BMExecutionEngine, mostly via Helpers.Run, and check the
 * built model: titles, box sizes, colours, labels, errors, stepping and timed playing. They also
 * check the SVG that BMGModel layout and BMGSvgWriter make from it. The playing test swaps in a
 * queueing SynchronizationContext so each posted step runs on the test thread when taken. The
 * culture test swaps CurrentCulture. Both restore the previous value in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using BarModel;
using BarModel.Bml;
using BarModel.GraphicModel;
using Xunit;
using static BarModel.Tests.Helpers;

namespace BarModel.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Bar 1 gets boxes of 30 and 20, and bar 2 gets one box of unknown size "x". The equality
        /// ties that box to 30 + 20 = 50, "total" labels both boxes of bar 1 from below, and "both"
        /// is a side label over the two bars.
        /// </summary>
        public static readonly string[] Script1 = {
            "add bar title=\"Ali\" as ali",
            "add box size=30 to ali",
            "add box size=20 to bar[1]",
            "add bar title=\"Ben\"",
            "add box size=\"x\" fill='Red' to bar[2] with label title=\"cost\" position=above",
            "box[2, 1] = box[1, 1] + box[1, 2]",
            "add label title=\"total\" position=below to box[1, 1 to 2]",
            "add label title=\"both\" to bar[1 to 2]",
        };

        [Fact]
        public void Script1BuildsTitledBarsLabelsAndSolvesTheConstraint()
        {
            var engine = Run(Script1);

            Assert.Empty(engine.Errors);
            var bars = engine.Model.Bars;
            Assert.Equal(new[] { "Ali", "Ben" }, bars.Select(b => b.Title));
            Assert.Equal(new[] { 30.0, 20.0 }, Sizes(bars[0]));
            // The "x" box is solved by the equality line, not given a size.
            Assert.Equal(new[] { 50.0 }, Sizes(bars[1]));
            Assert.Equal("Red", bars[1].AtomicBoxes[0].FillColor.ToString());

            var total = Assert.Single(bars[0].Labels);
            // The third member is how many boxes the label covers, 2 for box[1, 1 to 2].
            Assert.Equal(("total", BMLabelPosition.Below, 2), (total.Text, total.Position, total.Boxes.Count));
            var cost = Assert.Single(bars[1].Labels);
            Assert.Equal(("cost", BMLabelPosition.Above), (cost.Text, cost.Position));
            var both = Assert.Single(engine.Model.SideLabels);
            Assert.Equal("both", both.Text);
            Assert.Equal(bars, both.Bars);
        }

        [Fact]
        public void Script2CutsShiftsAndUpdatesBoxes()
        {
            // Trace: bar 1 is [30, 20]. Cutting box 1 into 3 gives [10, 10, 10, 20], and 1:3 on
            // the 20 gives [5, 15]. Bar 2's 12 cut 5 from the left gives [5, 7]. The expected
            // sizes show box[1, 1]'s 10 added at the end of bar 2 while bar 1 keeps all five
            // boxes.
            var engine = Run(
                "add bar",
                "add box size=30 to bar[1]",
                "add box size=20 to bar[1]",
                "add bar",
                "add box size=12 to bar[2]",
                "cut box[1, 1] into 3",
                "cut box[1, 4] into 1:3",
                "cut box[2, 1] from left size=5",
                "shift box[1, 1] to bar[2]",
                "update box[1, 2] fill=#ff0000 stroke-style=dashed",
                "update box[1, 3] fill=#0f0");

            Assert.Empty(engine.Errors);
            var bar1 = engine.Model.Bars[0].AtomicBoxes;
            Assert.Equal(new[] { 10.0, 10, 10, 5, 15 }, Sizes(engine.Model.Bars[0]));
            Assert.Equal(new[] { 5.0, 7, 10 }, Sizes(engine.Model.Bars[1]));
            // Box 1 is the one shifted, and it is expected Dashed though no update names it.
            Assert.Equal(BMStrokeStyle.Dashed, bar1[0].StrokeStyle);
            // Lowercase #ff0000 reads back as #FF0000, and the short #0f0 below expands to
            // #00FF00.
            Assert.Equal("#FF0000", bar1[1].FillColor.ToString());
            Assert.Equal(BMStrokeStyle.Dashed, bar1[1].StrokeStyle);
            // An update giving only fill leaves the stroke style Solid.
            Assert.Equal(BMStrokeStyle.Solid, bar1[2].StrokeStyle);
            Assert.Equal("#00FF00", bar1[2].FillColor.ToString());
        }

        [Fact]
        public void RatioConstraintSolvesTheUnknownBox()
        {
            // From 30 : b = 2 : 3 the unknown box solves to 30 × 3 / 2 = 45.
            var engine = Run("add bar", "add box size=30 to bar[1]", "add bar", "add box to bar[2]",
                "box[1, 1] : box[2, 1] = 2 : 3");

            Assert.Empty(engine.Errors);
            Assert.Equal(new[] { 45.0 }, Sizes(engine.Model.Bars[1]));
        }

        [Theory]
        [InlineData("x", "3x")]
        [InlineData("3x", "x")]
        public void UnitSizeSolvesToThatMultipleOfItsSymbol(string first, string second)
        {
            var engine = Run("add bar", "add box size=" + first + " to bar[1]", "add bar", "add box size=" + second + " to bar[2]");
            // With "x" then "3x" the second box is three times the first; reversed, it is a third.
            // Only the ratio is fixed, so the test checks x > 0 and the ratio to six places.
            double ratio = first == "x" ? 3 : 1 / 3.0;

            Assert.Empty(engine.Errors);
            double x = engine.Model.Bars[0].AtomicBoxes[0].Size;
            Assert.True(x > 0);
            Assert.Equal(ratio * x, engine.Model.Bars[1].AtomicBoxes[0].Size, 6);
        }

        [Fact]
        public void BadLinesAreEachListedWithOneBasedLineAndColumn()
        {
            var engine = new BMExecutionEngine();

            bool ok = engine.Initialize("add bar\nadd box size=5\n\nadd bar @\ncut box[1, 1] into 2::3");

            Assert.False(ok);
            // A failed Initialize leaves no model node and nothing to step.
            Assert.Null(engine.ModelNode);
            Assert.False(engine.CanStep());
            var messages = engine.Errors.Select(e => e.ToString()).ToArray();
            Assert.Equal(3, messages.Length);
            // "add box size=5" is 14 characters long, so column 15 is just past its end, where "to
            // bar" was expected.
            Assert.Equal("Missing to bar at line 2 column 15", messages[0]);
            // Tokenizer errors say "position" instead of "column": in "add bar @" the '@' is the
            // 9th character.
            Assert.Equal("Unknown token '@' at line 4 position 9", messages[1]);
            // Column 22 is the second colon of "2::3".
            Assert.Equal("Invalid ratio at line 5 column 22", messages[2]);
        }

        [Fact]
        public void AFailingStatementIsListedAndTheOthersAreBuilt()
        {
            // There is only one bar, so bar[3] fails. The statements after it still run, leaving
            // bar 1 holding just the 7.
            var engine = Run("add bar", "add box size=5 to bar[3]", "add box size=7 to bar[1]");

            var error = Assert.Single(engine.Errors);
            Assert.IsType<InvalidBarSpecifierException>(error);
            // Column 19 is where "bar[3]" starts in the second line.
            Assert.Equal("Invalid bar specifier at line 2 column 19", error.ToString());
            Assert.Equal(new[] { 7.0 }, Sizes(engine.Model.Bars[0]));
        }

        [Fact]
        public void StepAndStepBackWalkTheStatementsOneAtATime()
        {
            var engine = new BMExecutionEngine();
            engine.Initialize("add bar\nadd box size=4 to bar[1]\nadd box size=6 to bar[1]");
            Assert.True(engine.CanStep());
            Assert.False(engine.CanStepBack());

            engine.Step();
            Assert.Single(engine.Model.Bars);
            Assert.Empty(engine.Model.Bars[0].AtomicBoxes);
            engine.Step();
            engine.Step();
            Assert.Equal(new[] { 4.0, 6.0 }, Sizes(engine.Model.Bars[0]));
            // CurrentLine is the 0-based index of the last statement built, so after three steps
            // it is 2.
            Assert.Equal(2, engine.CurrentLine);
            Assert.False(engine.CanStep());

            engine.StepBack();
            Assert.Equal(1, engine.CurrentLine);
            Assert.Equal(new[] { 4.0 }, Sizes(engine.Model.Bars[0]));
            engine.StepBack();
            // Two steps back return to statement 0: the bar exists but has no boxes.
            Assert.False(engine.CanStepBack());
            Assert.Empty(engine.Model.Bars[0].AtomicBoxes);

            // Run after stepping, and again, builds the script once from the start.
            engine.Run();
            // A second Run does not add to the first, since one bar with 4 and 6 remains. Stepping
            // back from a Run still works.
            engine.Run();
            Assert.Equal(2, engine.CurrentLine);
            Assert.Equal(new[] { 4.0, 6.0 }, Sizes(Assert.Single(engine.Model.Bars)));
            engine.StepBack();
            Assert.Equal(new[] { 4.0 }, Sizes(engine.Model.Bars[0]));

            // A new script starts at its first statement.
            engine.Initialize("add bar\nadd bar");
            engine.Step();
            // The first Step of a new script builds statement 0 on a fresh model, so there is one
            // bar, not three.
            Assert.Equal(0, engine.CurrentLine);
            Assert.Single(engine.Model.Bars);
        }

        /// <summary>
        /// Runs what is posted to it when the test takes it, on the test's own thread.
        /// </summary>
        class QueueContext : SynchronizationContext
        {
            public readonly BlockingCollection<Action> Posted = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                // The callback is only queued; nothing runs until the test takes it from Posted
                // and calls it.
                Posted.Add(() => d(state));
            }
        }

        [Fact]
        public void PlayingBuildsEachStatementInTurnUntilPaused()
        {
            var previous = SynchronizationContext.Current;
            var context = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var engine = new BMExecutionEngine();
                engine.Initialize(string.Join("\n", Script1));
                var built = new List<int>();
                engine.ModelChanged += (sender, e) => built.Add(engine.CurrentLine);

                engine.StartAnimation(0.01);
                // This stops when playing ends, or when nothing is posted for 5 seconds, so a
                // stall fails the test instead of hanging it.
                while (engine.IsPlaying && context.Posted.TryTake(out var step, 5000))
                    step();
                // ModelChanged fires once per statement, with CurrentLine going 0 to 7 in order.
                Assert.Equal(Enumerable.Range(0, Script1.Length), built);
                Assert.False(engine.IsPlaying);
                Assert.Equal(new[] { 50.0 }, Sizes(engine.Model.Bars[1]));

                built.Clear();
                engine.StartAnimation(0.01);
                context.Posted.Take()();
                engine.PauseAnimation();
                Assert.True(context.Posted.TryTake(out var next, 5000));
                next();
                // The action taken after the pause still runs but builds nothing more, so only
                // statement 0 is listed.
                Assert.Equal(new[] { 0 }, built);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void LayoutAndSvgDrawScript1InProportion()
        {
            var engine = Run(Script1);
            var model = new BMGModel(engine.Model);
            // Laid out at width 600, with Helpers.Measure in place of WPF text measuring.
            model.Layout(600, new BMGLayoutParameters(), Measure);

            string svg = new BMGSvgWriter(new BMGLayoutParameters()).WriteSvg(model);

            // One rect per box, with the 30, 20 and 50 boxes in order.
            var widths = Regex.Matches(svg, "<rect [^>]*width='([0-9.]+)'").Select(m => double.Parse(m.Groups[1].Value)).ToArray();
            Assert.Equal(3, widths.Length);
            // Widths follow the sizes: 30 / 20 = 1.5 and 50 / 20 = 2.5, to two places.
            Assert.Equal(30 / 20.0, widths[0] / widths[1], 2);
            Assert.Equal(50 / 20.0, widths[2] / widths[1], 2);
            foreach (var text in new[] { "Ali", "Ben", "total", "cost", "both" })
                Assert.Contains(">" + text + "</text>", svg);
        }

        [Fact]
        public void DecimalSizesAndSvgNumbersDoNotFollowACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // German culture uses a comma as the decimal separator, so "2.5" in the script and
            // numbers in the SVG would change if they followed it.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var engine = Run("add bar", "add box size=2.5 to bar[1]", "add box size=7 to bar[1]");
                Assert.Equal(new[] { 2.5, 7.0 }, Sizes(engine.Model.Bars[0]));

                var model = new BMGModel(engine.Model);
                model.Layout(600, new BMGLayoutParameters(), Measure);
                string svg = new BMGSvgWriter(new BMGLayoutParameters()).WriteSvg(model);
                // InvariantCulture is needed here because the current culture is German.
                var widths = Regex.Matches(svg, "<rect [^>]*width='([0-9.]+)'").Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
                Assert.Equal(2, widths.Length);
                // 7 / 2.5 = 2.8.
                Assert.Equal(2.8, widths[1] / widths[0], 2);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SideLabelsOfOneBarStandSideBySide()
        {
            var engine = Run("add bar", "add box size=5 to bar[1]", "add label title=\"aa\" to bar[1]", "add label title=\"bb\" to bar[1]");
            var model = new BMGModel(engine.Model);
            model.Layout(600, new BMGLayoutParameters(), Measure);

            var labels = model.SideLabelPanel.Labels;
            Assert.Equal(2, labels.Count);
            // The second label starts at or past the right edge of the first, so the two do not
            // overlap.
            Assert.True(labels[1].X >= labels[0].X + labels[0].Width);
        }

        [Fact]
        public void SteppedSvgHasOneStepGroupPerStatement()
        {
            // As MainWindowViewModel._SaveAsSvg writes it, from the editor's CRLF text with a blank line.
            var engine = new BMExecutionEngine();
            // The blank line after the fourth statement makes nine text lines for eight
            // statements.
            Assert.True(engine.Initialize(string.Join("\r\n", Script1.Take(4).Append("").Concat(Script1.Skip(4)))));
            var parameters = new BMGLayoutParameters();
            var writer = new BMGSvgWriter(parameters);
            var svg = new System.Text.StringBuilder(BMGSvgWriter.StartSvg(parameters, true));
            int index = 0;
            double height = 0;
            while (engine.CanStep())
            {
                engine.Step();
                var model = new BMGModel(engine.Model);
                model.Layout(600, parameters, Measure);
                height = Math.Max(height, model.Height);
                // Each step adds one group for the model after that statement, and the height kept
                // is the tallest of them.
                svg.Append(writer.WriteSvgGroup(model, index, index == 0));
                index++;
            }
            svg.Append(writer.WriteCode(engine.Lines, height, 20));
            svg.Append(BMGSvgWriter.EndSvg(index, true));

            string text = svg.ToString();
            Assert.Equal(Script1.Length, index);
            // The blank line gets no step group and no code text: both counts are 8.
            Assert.Equal(Script1.Length, Regex.Matches(text, "<g id='step_").Count);
            Assert.Equal(Script1.Length, Regex.Matches(text, "<text id='code_").Count);
            // The last statement's quotes are written as &quot;, and no carriage return is left
            // before the closing tag beyond what \s* allows.
            Assert.Matches("<text id='code_7'[^>]*>" + Regex.Escape(Script1[7].Replace("\"", "&quot;")) + "\\s*</text>", text);
            Assert.Contains("var TotalSteps = 8;", text);
            Assert.Empty(engine.Errors);
        }
    }
}
