using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Common.Profile.Entities;
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Bottle
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BottleStatsView : BasePageView
	{
		public BottleStatsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A new template is built on every read of this property, and each call gives a new
		/// DataTemplate.
		/// </summary>
		private DataTemplate BothToolTipTemplate => CreateToolTipTemplate(MobileResources.StatsBottlesBoth);

		private DataTemplate TotalDrunkToolTipTemplate => CreateToolTipTemplate(MobileResources.StatsBottlesTotalDrunk);

		private DataTemplate CreateToolTipTemplate(string title)
		{
			return new DataTemplate(() =>
			{
				var formattedText = new FormattedString();
				// Label text is fixed when the template is made; only the amount comes from
				// binding.
				formattedText.Spans.Add(new Span { Text = title });
				formattedText.Spans.Add(new Span { Text = " - " });

				var amountSpan = new Span();
				// OneTime reads Amount once, when the label is bound, so a later change to the
				// point's amount will not update a tooltip already shown.
				amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));
				formattedText.Spans.Add(amountSpan);

				return new Label
				{
					Style = FindStyle("ToolTipLabel"),
					FormattedText = formattedText
				};
			});
		}

		/// <summary>
		/// Looks in this page's resources before the application's; returns null if neither has the
		/// key or the value is not a Style.
		/// </summary>
		private Style FindStyle(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value as Style;
			}

			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value as Style;
			}

			return null;
		}
    }
}
