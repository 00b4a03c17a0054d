/*
 * Records a token's kind and matched text, with its line and column stored zero-based.
 */
using System;

namespace BarModel.Bml
{
	public class Token
	{
		public int Line;
		public int Column;
		public TokenType Type;
		public string Text;
	}
}
