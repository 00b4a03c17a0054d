/*
 * Parser error for a property left unspecified: Message stays generic, while ToString names the
 * property and reports the token's line one-based (Line + 1).
 */
using BarModel.Bml.Ast;

namespace BarModel.Bml
{
	public class PropertyNotSpecifiedException : ParserException
	{
		public readonly string PropertyName;
		public PropertyNotSpecifiedException(Token token, string property)
			: base(token)
		{
			this.PropertyName = property;
		}

		public override string Message
		{
			get
			{
				return "Property is not specified";
			}
		}

		public override string ToString()
		{
			return string.Format("'{0}' is not specified in line {1}", this.PropertyName, this.Token.Line + 1);
		}
	}
}
