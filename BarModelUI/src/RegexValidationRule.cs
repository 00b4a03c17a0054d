/*
 * Validates a bound WPF value against a regular expression and fails with the configured error
 * message when the pattern finds no match. The pattern, options and message are plain settable
 * properties, so the rule can be set up through any of its constructors or by assigning properties
 * afterwards.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace BarModelUI
{

	public class RegexValidationRule : ValidationRule
	{
		#region Fields

		string errorMessage;
		RegexOptions regexOptions;
		string regexText;

		#endregion

		#region Constructors

		public RegexValidationRule()
		{
		}

		public RegexValidationRule(string regexText)
		{
			RegexText = regexText;
		}

		public RegexValidationRule(string regexText, string errorMessage)
			: this(regexText)
		{
			ErrorMessage = errorMessage;
		}

		public RegexValidationRule(string regexText, string errorMessage, RegexOptions regexOptions)
			: this(regexText, errorMessage)
		{
			RegexOptions = regexOptions;
		}

		#endregion

		#region Properties

		public string ErrorMessage
		{
			get { return errorMessage; }
			set { errorMessage = value; }
		}

		public RegexOptions RegexOptions
		{
			get { return regexOptions; }
			set { regexOptions = value; }
		}

		public string RegexText
		{
			get { return regexText; }
			set { regexText = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// An unset or empty pattern accepts everything, and a null or non-string value is checked
		/// as an empty string. IsMatch searches anywhere in the input, so the pattern \d accepts a1
		/// unless it is anchored with ^ and $. Without an error message, the failed result carries
		/// null.
		/// </summary>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			ValidationResult result = ValidationResult.ValidResult;

			if (!string.IsNullOrEmpty(RegexText))
			{
				var s = value as string ?? string.Empty;
				if (!Regex.IsMatch(s, RegexText, RegexOptions))
				{
					result = new ValidationResult(false, ErrorMessage);
				}
			}

			return result;
		}

		#endregion
	}
}
