/*
 * Builds tooltip templates for the pump stats page, each showing a label that reads a title, a
 * dash and the bound item's Amount. The label's style is looked up by key, first in the page's
 * resources and then in the application's.
 */
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
namespace ProjectHermes.Features.Stats.SubEvents.Pump
{
    public partial class PumpStatsView : BasePageView
	{
        /// <summary>
        /// Each access creates a new template.
        /// </summary>
        private DataTemplate TotalToolTipTemplate => CreateToolTipTemplate(MobileResources.StatsTotal);

        private DataTemplate LeftBreastToolTipTemplate => CreateToolTipTemplate(MobileResources.LeftBreast);

        private DataTemplate CreateToolTipTemplate(string title)
        {
            return new DataTemplate(() =>
            {
                var formattedText = new FormattedString();
                formattedText.Spans.Add(new Span { Text = title });
                formattedText.Spans.Add(new Span { Text = " - " });

                var amountSpan = new Span();
                // OneTime reads Amount once, when the binding context is set, so later changes are
                // not shown.
                amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));
                formattedText.Spans.Add(amountSpan);

                return new Label
                {
                    Style = FindToolTipLabelStyle(),
                    FormattedText = formattedText
                };
            });
        }

        private Style FindToolTipLabelStyle()
        {
            if (Resources != null && Resources.TryGetValue("ToolTipLabel", out var pageStyle))
            {
                // A page-level entry wins even when it is not a Style, which yields null.
                return pageStyle as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue("ToolTipLabel", out var appStyle))
            {
                return appStyle as Style;
            }

            // With no style found, the label keeps its default look.
            return null;
        }
	}
}
