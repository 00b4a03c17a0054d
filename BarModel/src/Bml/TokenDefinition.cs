/*
 * Pairs a token kind with a matcher built from its regular-expression pattern.
 */
namespace BarModel.Bml
{
	public class TokenDefinition
	{
		public readonly TokenMatcher Matcher;
		public readonly TokenType TokenType;

		public TokenDefinition (string regex, TokenType token)
		{
			Matcher = new TokenMatcher (regex);
			TokenType = token;
		}
	}
}
