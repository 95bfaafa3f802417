/*
 * Re-cases bound text by a TextCaseType taken from the converter parameter, which
 * GetTextCaseParameter accepts as the enum itself, its name or its integer value. Null or blank
 * input gives an empty string before the parameter is read.
 */
using VelriVik.Common.ExtensionMethods;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Converters
{
	public class TextCaseConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			//Check for null or empty
			if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
			{
				return "";
			}

			switch (GetTextCaseParameter(parameter))
			{
				case TextCaseType.None:
					return value.ToString();
				case TextCaseType.UpperCase:
					return value.ToString().ToUpper(CultureInfo.CurrentCulture);
				case TextCaseType.LowerCase:
					return value.ToString().ToLower(CultureInfo.CurrentCulture);
				case TextCaseType.TitleCase:
					return value.ToString().ToCamelCase();
				default:
					return value.ToString();
			}
		}

		/// <summary>
		/// Any other parameter type, null included, falls back to None, so the text passes through
		/// unchanged.
		/// </summary>
		private static TextCaseType GetTextCaseParameter(object parameter)
		{
			switch (parameter)
			{
				case TextCaseType textCaseType:
					return textCaseType;
				case string stringName:
					// Enum.TryParse is case-sensitive here, so "uppercase" throws. A numeric
					// string such as "99" parses to an undefined value, which the caller's default
					// branch returns unchanged.
					if (!Enum.TryParse(stringName, out TextCaseType textCaseFromString))
					{
						throw new ArgumentException("Cannot Parse Text Case from the String", nameof(parameter));
					}

					return textCaseFromString;
				case int integerValue:
					// Only integers that match a declared member pass; any other integer throws
					// instead of reaching the default branch.
					if (!Enum.IsDefined(typeof(TextCaseType), integerValue))
					{
						throw new ArgumentException("Cannot Convert Integer to TextCase Enum Value", nameof(parameter));
					}

					return (TextCaseType)integerValue;
				default:
					return TextCaseType.None;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
