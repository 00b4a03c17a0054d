namespace BarModel.Bml
{
    public class InvalidRatioConstraintException : ParserException
    {
        public InvalidRatioConstraintException(Token token) : base(token) { }

        public override string Message
        {
            get { return "Invalid ratio constraint"; }
        }

        public override string ToString()
        {
            // Reports only the position; the token text is not included.
            return string.Format("Invalid ratio constraint at line {0} column {1}", Token.Line + 1, Token.Column + 1);
        }
    }

    public class InvalidRatioException : ParserException
    {
        public InvalidRatioException(Token token) : base(token) { }

        public override string Message
        {
            get { return "Invalid ratio"; }
        }

        public override string ToString()
        {
            return string.Format("Invalid ratio at line {0} column {1}", Token.Line + 1, Token.Column + 1);
        }
    }

    public class UndefinedBarAliasException : ParserException
    {
        public UndefinedBarAliasException(Token token) : base(token) { }

        public override string Message
        {
            get { return "Undefined bar alias"; }
        }

        public override string ToString()
        {
            // The alias exceptions also quote the token text, so the unknown name shows in the
            // report.
            return string.Format("Undefined bar alias \"{0}\" used at line {1} column {2}", Token.Text, Token.Line + 1, Token.Column + 1);
        }
    }

    public class UndefinedBoxAliasException : ParserException
    {
        public UndefinedBoxAliasException(Token token) : base(token) { }

        public override string Message
        {
            get { return "Undefined box alias"; }
        }

        public override string ToString()
        {
            return string.Format("Undefined box alias \"{0}\" used at line {1} column {2}", Token.Text, Token.Line + 1, Token.Column + 1);
        }
    }

    public class MissingTokenException : ParserException
    {
        /// <summary>
        /// A description of what was expected, placed after "Missing" in both Message and ToString.
        /// </summary>
        public readonly string Expected;

        public MissingTokenException(Token token, string expected) : base(token)
        {
            Expected = expected;
        }

        public override string Message
        {
            get { return string.Format("Missing {0}", Expected); }
        }

        public override string ToString()
        {
            return string.Format("Missing {0} at line {1} column {2}", Expected, Token.Line + 1, Token.Column + 1);
        }
    }

    public class InvalidPropertyException : ParserException
    {
        /// <summary>
        /// The name of the property that was rejected, placed after "Invalid" in both texts.
        /// </summary>
        public readonly string Property;

        public InvalidPropertyException(Token token, string property) : base(token)
        {
            Property = property;
        }

        public override string Message
        {
            get { return string.Format("Invalid {0}", Property); }
        }

        public override string ToString()
        {
            // The same property text is used in Message and ToString, so both read alike apart
            // from the position.
            return string.Format("Invalid {0} at line {1} column {2}", Property, Token.Line + 1, Token.Column + 1);
        }
    }

    public class InvalidBarSpecifierException : ParserException
    {
        public InvalidBarSpecifierException(Token token) : base(token) { }

        public override string Message
        {
            get { return "Invalid bar specifier"; }
        }

        public override string ToString()
        {
            // Like the ratio errors, this names no token text and reports only the position.
            return string.Format("Invalid bar specifier at line {0} column {1}", Token.Line + 1, Token.Column + 1);
        }
    }

    public class InvalidBoxSpecifierException : ParserException
    {
        public InvalidBoxSpecifierException(Token token) : base(token) { }

        public override string Message
        {
            get { return "Invalid box specifier"; }
        }

        public override string ToString()
        {
            // The box-specifier error mirrors the bar-specifier one, with only the word changed.
            return string.Format("Invalid box specifier at line {0} column {1}", Token.Line + 1, Token.Column + 1);
        }
    }
}
