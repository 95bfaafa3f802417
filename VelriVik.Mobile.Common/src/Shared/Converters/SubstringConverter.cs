/*
 * Cuts text using a "start" or "start,count" parameter, e.g. "Hello World" with "6" gives "World"
 * and with "0,5" gives "Hello"; null or blank input gives an empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Converters
{
	public class SubstringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			//Check for null or enpty
			if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
			{
				return "";
			}

			// The parameter must be a string of integers: a non-string parameter fails the cast,
			// and a non-numeric part makes int.Parse throw.
			var incomingString = value.ToString();

			//Split the parameter by comma
			var substringParameters = ((string)parameter).Split(',');

			if (substringParameters == null || substringParameters.Length == 0)
			{
				return incomingString;
			}

			if (substringParameters.Length == 1)
			{
				var startIndex = int.Parse(substringParameters[0]);
				return startIndex > incomingString.Length - 1 ? incomingString : incomingString.Substring(startIndex);
			}
			else if (substringParameters.Length >= 2)
			{
				var startIndex = int.Parse(substringParameters[0]);
				var count = int.Parse(substringParameters[1]);

				// A start past the last character returns the whole text rather than throwing.
				if (startIndex > incomingString.Length - 1)
				{
					return incomingString;
				}

				// A negative count shortens the full length by that many characters, e.g. "Hello
				// World" with "0,-3" takes 11 - 3 = 8 characters, giving "Hello Wo".
				if (count < 0)
				{
					return incomingString.Substring(startIndex, incomingString.Length + count);
				}
				else
				{
					return incomingString.Substring(startIndex, count);
				}
			}

			return incomingString;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
