/*
 * Runs xUnit tests that drive Lexer directly and otherwise run whole scripts through
 * BMExecutionEngine. The tests check token types and texts, the single error each malformed or
 * rejected statement records, and the box sizes the model solves for. Most scripts begin with add
 * bar so that bar[1] exists before the statement under test. The Run and Sizes calls come from the
 * statically imported Helpers class.
 */
using System;
using System.Linq;
using BarModel;
using BarModel.Bml;
using Xunit;
using static BarModel.Tests.Helpers;

namespace BarModel.Tests
{
    public class LexerTests
    {
        [Fact]
        public void KeywordsInAnyCaseStringsUnitsAndColoursAreSingleTokens()
        {
            var lexer = new Lexer();
            // The second argument becomes each token's Line, as the EOL check below shows. The
            // trailing // note yields no token.
            lexer.Tokenize("Add BOX size=3x fill-color=#ff0000 title='Ali' intox // note", 4);

            // LookAhead(i) peeks i tokens ahead. The expected types show keywords matched in any
            // case, fill-color read as FillColor, and intox kept whole as a Symbol.
            var types = Enumerable.Range(0, 13).Select(lexer.LookAhead).ToArray();
            Assert.Equal(new[] {
                TokenType.Add, TokenType.Box, TokenType.Size, TokenType.Equal, TokenType.Unit,
                TokenType.FillColor, TokenType.Equal, TokenType.Color, TokenType.Title, TokenType.Equal,
                TokenType.String, TokenType.Symbol, TokenType.EOL }, types);
            var texts = new string[12];
            // Each NextToken is read and then Consume advances past it, so after twelve steps only
            // the EOL token is left.
            for (int i = 0; i < 12; i++) { texts[i] = lexer.NextToken().Text; lexer.Consume(); }
            // Index 4 is the unit 3x, 7 the colour, 10 the string with its quotes removed, and 11
            // the symbol.
            Assert.Equal(new[] { "3x", "#ff0000", "Ali", "intox" }, new[] { texts[4], texts[7], texts[10], texts[11] });
            Assert.Equal((TokenType.EOL, 4), (lexer.NextToken().Type, lexer.NextToken().Line));
            // A new Tokenize call replaces the earlier tokens, so LookAhead(0) sees this text's
            // first token. Bare fill also maps to FillColor.
            lexer.Tokenize("fill", 0);
            Assert.Equal(TokenType.FillColor, lexer.LookAhead(0));
        }
    }

    public class ParserTests
    {
        [Theory]
        [InlineData("add label title=\"t\" size=5 to box[1, 1]", typeof(PropertyNotSpecifiedException))]
        [InlineData("add label title=\"t\" position=above size=5 to box[1, 1]", typeof(PropertyNotSpecifiedException))]
        [InlineData("add label position=above to box[1, 1]", typeof(PropertyNotSpecifiedException))]
        [InlineData("add box to bar[1] with label title=\"t\"", typeof(PropertyNotSpecifiedException))]
        [InlineData("update box[1, 1]", typeof(PropertyNotSpecifiedException))]
        [InlineData("box[1, 1] : box[1, 2] = 2", typeof(InvalidRatioConstraintException))]
        [InlineData("box[1, 1] * 2 = 3", typeof(UnexpectedTokenException))]
        [InlineData("cut box[1, 1] 3", typeof(MissingTokenException))]
        [InlineData("shift box[1, 1] bar[1]", typeof(MissingTokenException))]
        [InlineData("add circle", typeof(MissingTokenException))]
        [InlineData("add box size=1 to nobody", typeof(UndefinedBarAliasException))]
        [InlineData("add box size=1 fill=#ff00 to bar[1]", typeof(InvalidPropertyException))]
        [InlineData("add box size=1 to bar[", typeof(InvalidBarSpecifierException))]
        [InlineData("cut box 1 into 2", typeof(InvalidBoxSpecifierException))]
        public void EachMalformedStatementRaisesItsError(string line, Type error)
        {
            var engine = new BMExecutionEngine();

            // The add bar prefix makes the tested statement the script's second line. Initialize
            // returns false here because the statement records an error.
            Assert.False(engine.Initialize("add bar\n" + line));

            // Exactly one error is expected, so a bad statement must not also produce follow-on
            // errors.
            Assert.IsType(error, Assert.Single(engine.Errors));
        }

        [Fact]
        public void AnUnknownStrokeStyleReportsItsOwnColumn()
        {
            var engine = new BMExecutionEngine();
            engine.Initialize("add bar\nadd box size=1 stroke-style=wavy to bar[1]");

            // Positions are 1-based. The text add box size=1 stroke-style= fills 28 characters, so
            // wavy starts at 29, and the line count includes add bar.
            Assert.Equal("Unknown token 'wavy' at line 2 position 29", Assert.Single(engine.Errors).ToString());
        }

        [Fact]
        public void AliasesReferToTheirBarsAndBoxes()
        {
            // With big at 3, the ratio big : box[2, 1] = 1 : 2 gives the unknown box 6. ali[1]
            // addresses the bar that the alias ali names.
            var engine = Run("add bar title=\"Ali\" as ali", "add box size=3 to ali as big", "add bar",
                "add box to bar[2]", "big : box[2, 1] = 1 : 2", "add label title=\"t\" position=above to ali[1]");

            Assert.Empty(engine.Errors);
            // Model.Bars is zero-based while script bar[n] is one-based, so Bars[1] holds bar[2].
            Assert.Equal(new[] { 6.0 }, Sizes(engine.Model.Bars[1]));
            Assert.Equal("t", Assert.Single(engine.Model.Bars[0].Labels).Text);

            // The next script knows none of them.
            Assert.False(engine.Initialize("add bar\nadd box size=1 to ali"));
            // A single error here also shows that the earlier script's errors were cleared.
            Assert.IsType<UndefinedBarAliasException>(Assert.Single(engine.Errors));
        }
    }

    public class ModelTests
    {
        [Theory]
        [InlineData("shift box[1, 1] to bar[1]", typeof(ShiftBoxToSameBarException), "Cannot shift a box to the same bar at line 4 column 20")]
        [InlineData("cut box[1, 1] from left size=12", typeof(InvalidSizeException), "The size to be cut is too big")]
        [InlineData("cut box[1] into 2", typeof(NonatomicBoxException), "The box has already been cut.")]
        [InlineData("add label title=\"t\" position=above size=2 alignment=left to box[1, 1 to 2]", typeof(NonatomicBoxException), "Cannot align a sized box label to multiple boxes.")]
        public void AStatementTheModelRejectsIsListed(string line, Type error, string text)
        {
            // Bar 1 holds boxes of 10 and 6, and the tested statement is the fourth script line.
            var engine = Run("add bar", "add box size=10 to bar[1]", "add box size=6 to bar[1]", line);

            var e = Assert.Single(engine.Errors);
            Assert.IsType(error, e);
            // Only the shift error is read through ToString, which carries its location. Column 20
            // is where bar[1] starts. The other errors are matched by a message prefix.
            Assert.StartsWith(text, error == typeof(ShiftBoxToSameBarException) ? e.ToString() : e.Message);
        }

        [Theory]
        [InlineData("add box size=1000 to bar[1]", 200, 500)]
        [InlineData("add box size=\"a\" to bar[1]", 20, 50)]
        public void ANewUnknownBoxStartsAtAFifthToAHalfOfTheLargestSize(string first, double min, double max)
        {
            var engine = Run("add bar", first, "add bar", "add box to bar[2]");

            double size = engine.Model.Bars[1].AtomicBoxes[0].Size;
            // InRange is inclusive, so max - 1 keeps the guess below half. For a largest size of
            // 1000, the guess must lie from 200 to 499.
            Assert.InRange(size, min, max - 1);
        }

        [Fact]
        public void BoxesSizedByOneSymbolShareItsValue()
        {
            var engine = Run("add bar", "add box size=x to bar[1]", "add bar", "add box size=x to bar[2]",
                "add box size=5 to bar[2]", "box[2] = 17");

            // box[2] = 17 fixes bar 2's total, so x + 5 = 17 gives x = 12. Bar 1's box, sized by
            // the same symbol, becomes 12 too.
            Assert.Equal(new[] { 12.0 }, Sizes(engine.Model.Bars[0]));
            Assert.Equal(new[] { 12.0, 5.0 }, Sizes(engine.Model.Bars[1]));
        }

        [Fact]
        public void UnknownBoxesOfOneBarSolveToTheBarTheyEqual()
        {
            var engine = Run("add bar", "add box to bar[1]", "add box to bar[1]", "add box to bar[1]",
                "add bar", "add box size=30 to bar[2]", "box[1] = box[2]");

            Assert.Empty(engine.Errors);
            // The script does not fix the split among the three unknown boxes. So only their total
            // of 30, to 6 decimal places, and their positivity are checked.
            Assert.Equal(30, Sizes(engine.Model.Bars[0]).Sum(), 6);
            Assert.All(Sizes(engine.Model.Bars[0]), size => Assert.True(size > 0));
        }

        [Fact]
        public void TheRatioPartsOfAnUnknownBoxStayTiedToIt()
        {
            var engine = Run("add bar", "add box size=30 to bar[1]", "add bar", "add box to bar[2]",
                "cut box[2, 1] into 1:2", "box[2, 1] + box[2, 2] = box[1, 1]");

            Assert.Empty(engine.Errors);
            // The 1:2 cut makes two parts whose sum must equal 30, so they solve to 10 and 20.
            Assert.Equal(new[] { 10.0, 20.0 }, Sizes(engine.Model.Bars[1]));
        }
    }
}
