/*
 * Anchors a pattern at the start of the text and reports how long a matching prefix it finds.
 */
using System;
using System.Text.RegularExpressions;

namespace BarModel.Bml
{
	public class TokenMatcher
	{
		private readonly Regex regex;

		public TokenMatcher (string regex)
		{
			this.regex = new Regex (String.Format("^{0}", regex));
		}

		public int Match (string text)
		{
			Match m = regex.Match (text);
			// A failed match returns 0, the same result as a match of empty text.
			if (!m.Success)
				return 0;
			return m.Length;
		}

		public override string ToString ()
		{
			return regex.ToString ();
		}
	}
}
