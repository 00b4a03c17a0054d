/*
 * Reports text that matched no token, keeping its line, column and text in the base class.
 */
using System;

namespace BarModel.Bml
{
	public class UnknownTokenException : LexerException
	{
		public UnknownTokenException (int line, int column, string text)
			: base (line, column, text)
		{
		}

		public override String Message {
			get { return "Unknow token"; }
		}

		public override String ToString ()
		{
			// Displays positions one-based, so stored column 0 prints as position 1.
			return String.Format ("Unknown token '{0}' at line {1} position {2}",
			                      Text, Line + 1, Column + 1);
		}
	}
}
