using System;
using System.Collections.Generic;

namespace BarModel.Bml
{
	/// <summary>
	/// Splits one line of BML into tokens. The longest match wins, and of equally long matches the
	/// definition listed first, so keywords beat symbols and "fill-color" beats "fill". White space
	/// and comments are dropped; past the last token stands an EOL token.
	/// </summary>
	public class Lexer
	{
		private static readonly TokenDefinition[] m_definitions = new TokenDefinition[] {
			new TokenDefinition (@"\s+", TokenType.Ignore),
			new TokenDefinition (@"//.*", TokenType.Comment),
			new TokenDefinition (@"(?i)add", TokenType.Add),
			new TokenDefinition (@"(?i)bar", TokenType.Bar),
			new TokenDefinition (@"(?i)box", TokenType.Box),
			new TokenDefinition (@"(?i)label", TokenType.Label),
			new TokenDefinition (@"(?i)size", TokenType.Size),
			new TokenDefinition (@"(?i)position", TokenType.Position),
			new TokenDefinition (@"(?i)above", TokenType.Above),
			new TokenDefinition (@"(?i)below", TokenType.Below),
			new TokenDefinition (@"(?i)cut", TokenType.Cut),
			new TokenDefinition (@"(?i)copy", TokenType.Copy),
			new TokenDefinition (@"(?i)alignment", TokenType.Alignment),
			new TokenDefinition (@"(?i)left", TokenType.Left),
			new TokenDefinition (@"(?i)right", TokenType.Right),
			new TokenDefinition (@"(?i)shift", TokenType.Shift),
			new TokenDefinition (@"(?i)update", TokenType.Update),
			new TokenDefinition (@"(?i)title", TokenType.Title),
			new TokenDefinition (@"(?i)on", TokenType.On),
			new TokenDefinition (@"(?i)to", TokenType.To),
			new TokenDefinition (@"(?i)into", TokenType.Into),
			new TokenDefinition (@"(?i)as", TokenType.As),
			new TokenDefinition (@"(?i)from", TokenType.From),
			new TokenDefinition (@"(?i)with", TokenType.With),
			new TokenDefinition (@"(?i)fill(-color)?", TokenType.FillColor),
			new TokenDefinition (@"(?i)stroke-color", TokenType.StrokeColor),
			new TokenDefinition (@"(?i)stroke-style", TokenType.StrokeStyle),
			new TokenDefinition ("(\"[^\"]*\"|'[^']*')", TokenType.String),
			new TokenDefinition (@"\d+\.\d+", TokenType.Float),
			new TokenDefinition (@"\d+", TokenType.Integer),
			new TokenDefinition (@"(\d+(\.\d+)?)[a-zA-Z_]\w*", TokenType.Unit),
			new TokenDefinition (@"[a-zA-Z_]\w*", TokenType.Symbol),
			new TokenDefinition (@"#[0-9a-fA-F]+", TokenType.Color),
			new TokenDefinition (@"\[", TokenType.LeftBracket),
			new TokenDefinition (@"\]", TokenType.RightBracket),
			new TokenDefinition (@"\(", TokenType.LeftParen),
			new TokenDefinition (@"\)", TokenType.RightParen),
			new TokenDefinition (@",", TokenType.Comma),
			new TokenDefinition (@"\+", TokenType.Plus),
			new TokenDefinition (@"-", TokenType.Minus),
			new TokenDefinition (@"\*", TokenType.Multiply),
			new TokenDefinition (@"/", TokenType.Divide),
			new TokenDefinition (@":", TokenType.Colon),
			new TokenDefinition (@"=", TokenType.Equal),
			new TokenDefinition (@"\?", TokenType.Question),
		};

		private List<Token> m_tokens = new List<Token> ();
		private int m_position;
		private Token m_eol;

		/// <summary>
		/// Replaces the tokens with those of this line; throws UnknownTokenException at the first
		/// character that no definition matches.
		/// </summary>
		public void Tokenize (string line, int lineNumber)
		{
			m_tokens.Clear ();
			m_position = 0;
			m_eol = new Token { Line = lineNumber, Column = line.Length, Type = TokenType.EOL, Text = "" };

			int column = 0;
			while (column < line.Length) {
				string rest = line.Substring (column);
				TokenDefinition best = null;
				int length = 0;
				foreach (TokenDefinition definition in m_definitions) {
					int matched = definition.Matcher.Match (rest);
					if (matched > length) {
						best = definition;
						length = matched;
					}
				}

				if (best == null) {
					throw new UnknownTokenException (lineNumber, column, rest.Substring (0, 1));
				}

				if (best.TokenType != TokenType.Ignore && best.TokenType != TokenType.Comment) {
					string text = rest.Substring (0, length);
					if (best.TokenType == TokenType.String) {
						// The text of a string is what stands between its quotes.
						text = text.Substring (1, length - 2);
					}
					m_tokens.Add (new Token { Line = lineNumber, Column = column, Type = best.TokenType, Text = text });
				}
				column += length;
			}
		}

		/// <summary>
		/// The type of the token k places after the current one; EOL past the end.
		/// </summary>
		public TokenType LookAhead (int k)
		{
			int index = m_position + k;
			return index < m_tokens.Count ? m_tokens [index].Type : TokenType.EOL;
		}

		/// <summary>
		/// The current token, not consumed; the EOL token at the end.
		/// </summary>
		public Token NextToken ()
		{
			return m_position < m_tokens.Count ? m_tokens [m_position] : m_eol;
		}

		public void Consume ()
		{
			if (m_position < m_tokens.Count) {
				m_position++;
			}
		}
	}
}
