/*
 * Parse error tied to the token where it occurred; the reported line and column come from that
 * token.
 */
namespace BarModel.Bml
{
    public class ParserException : BmlException
    {
        public readonly Token Token;

        public ParserException(Token token)
        {
            Token = token;
        }

        public override int Line { get { return Token.Line; } }
        public override int Column { get { return Token.Column; } }
    }
}
