using System;

namespace BarModel.Bml
{
	/// <summary>
	/// Raised by the lexer; line and column are zero-based, and Text is the text found there.
	/// </summary>
	public class LexerException : BmlException
	{
		private readonly int m_line;
		private readonly int m_column;

		public LexerException (int line, int column, string text)
		{
			m_line = line;
			m_column = column;
			Text = text;
		}

		public string Text { get; private set; }

		public override int Line { get { return m_line; } }

		public override int Column { get { return m_column; } }
	}
}
