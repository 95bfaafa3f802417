using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelriVik.Mobile.Common.Shared.Converters
{
	/// <summary>
	/// Inherits BindableObject so SASToken can be set by a binding while the converter lives as a
	/// resource.
	/// </summary>
	public class SASTokenConverter : BindableObject, IValueConverter
	{
		//Using another supporting property as the if we bind the converter to a control
		//in the View since it is not an element the view it will throw an exception since it was 
		//not determined in the visual tree.
		public static readonly BindableProperty SASTokenProperty =
			BindableProperty.Create(nameof(SASToken), typeof(string), typeof(SASTokenConverter), "");

		public string SASToken
		{
			get { return (string)GetValue(SASTokenProperty); }
			set { SetValue(SASTokenProperty, value); }
		}

		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			if (value == null)
			{
				return "";
			}

			// The whole query of the incoming link is replaced by SASToken, so any existing query
			// parameters are dropped.
			return string.IsNullOrWhiteSpace(value.ToString()) ? "" : new UriBuilder(value.ToString()) { Query = SASToken }.ToString();

		}

		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
