/*
 * Reports a token the parser found out of place, with a short Message and a fuller ToString.
 */
using System;

namespace BarModel.Bml
{
	public class UnexpectedTokenException : ParserException
	{
		public UnexpectedTokenException(Token token)
			:base(token)
		{ }

		public override String Message {
			get {
				return "Unexpected token";
			}
		}

		public override String ToString ()
		{
			return String.Format ("Unexpected token '{0}' at line {1} column {2}",
			                      Token.Text, Token.Line + 1, Token.Column + 1);
		}
	}
}
