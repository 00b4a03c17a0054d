/*
 * Lists the token kinds a Token can carry: keywords, brackets and punctuation, literals,
 * arithmetic operators, and Comment, Ignore and EOL.
 */
namespace BarModel.Bml
{
	public enum TokenType
	{
		Add,
		Bar,
		Box,
		Label,
		Size,
		Position,
		Above,
		Below,
		LeftBracket,
		RightBracket,
		LeftParen,
		RightParen,
		Cut,
		Copy,
		Alignment,
		Left,
		Right,
		Shift,
		Update,
		String,
		Comment,
		Float,
		Integer,
		Unit,
		Equal,
		Title,
		On,
		To,
		Into,
		As,
		From,
		With,
		FillColor,
		StrokeColor,
		StrokeStyle,
		Symbol,
		Color,
		Comma,
        Plus,
        Minus,
		Multiply,
		Divide,
		Colon,
		Question,
		Ignore,
		EOL
	}
}
