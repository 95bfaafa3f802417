/*
 * Builds the tooltip templates for the bath statistics charts. Each template makes a label that
 * reads as a fixed title, a dash, then the bound Amount of the item the tooltip is shown for. The
 * two template methods differ only in the resource title they pass to the shared builder. The
 * label style is looked up every time a label is created, from the view's own resources first and
 * then from the application's.
 */
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Resources;

using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Bath
{
    public partial class BathStatsView
    {
        private DataTemplate CreateBathsToolTipTemplate()
        {
            return CreateToolTipTemplate(MobileResources.StatsBaths);
        }

        private DataTemplate CreateBathsAndHairWashToolTipTemplate()
        {
            return CreateToolTipTemplate(MobileResources.StatsBathsAndHairWash);
        }

        private DataTemplate CreateToolTipTemplate(string title)
        {
            // The lambda runs once for each tooltip instance, so every label gets its own spans.
            // The OneTime binding reads Amount from the binding context once and ignores later
            // changes.
            return new DataTemplate(() =>
            {
                var amountSpan = new Span();
                amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));

                var formattedText = new FormattedString();
                formattedText.Spans.Add(new Span { Text = title });
                formattedText.Spans.Add(new Span { Text = " - " });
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
            // If the key is missing here or in the application resources, or the value found is
            // not a Style, the result is null and the label keeps its default look.
            if (Resources != null && Resources.TryGetValue("ToolTipLabel", out var style))
            {
                return style as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue("ToolTipLabel", out style))
            {
                return style as Style;
            }

            return null;
        }
    }
}
