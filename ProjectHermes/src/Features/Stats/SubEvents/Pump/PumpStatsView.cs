/*
 * Builds the tooltip for a right-breast chart point: a styled label that shows the right-breast
 * caption, a dash and the point's bound Amount. The label's style is looked up in the resources of
 * the supplied parent elements first, then in the application resources.
 */
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Pump
{
    public partial class PumpStatsView : BasePageView
    {
        private sealed partial class RightBreastToolTipLoader {
            /// <summary>
            /// Must be assigned before LoadDataTemplate runs. Elements are searched in array order,
            /// so earlier parents take precedence over later ones and over the application.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate() {
                var label = new Label();
                label.Style = (Style)FindStaticResource("ToolTipLabel");

                var formattedString = new FormattedString();
                formattedString.Spans.Add(new Span { Text = MobileResources.RightBreast });
                formattedString.Spans.Add(new Span { Text = " - " });
                var amountSpan = new Span();
                // A OneTime binding reads Amount once from the tooltip's binding context and
                // ignores later changes.
                amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));
                formattedString.Spans.Add(amountSpan);

                label.FormattedText = formattedString;
                return label;
            }

            private object FindStaticResource(string key) {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                {
                    return applicationValue;
                }

                // If no resource has the key, the result is null, and the cast gives the label a
                // null Style.
                return null;
            }
        }
    }
}
