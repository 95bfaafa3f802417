/*
 * Builds the tooltip labels for the sleep statistics charts, each pairing a localized caption, a "
 * - " separator and a span bound to "Amount" on whatever binding context the label receives. Both
 * tooltip builders share one style lookup that searches page resources before application
 * resources.
 */
using System;
using Humanizer;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Features.Common.Profile;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Resources;
using Sharpnado.MaterialFrame;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Syncfusion.SfChart.XForms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Sleep
{
    public partial class SleepStatsView : BasePageView
    {
        #region Methods

        private object CreateTotalSleepsToolTip()
        {
            // Each call creates a new label, so no tooltip instance is shared between charts.
            var label = new Label
            {
                Style = FindToolTipStyle()
            };
            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = MobileResources.StatsTotal });
            formattedString.Spans.Add(new Span { Text = " - " });
            var amountSpan = new Span();
            // OneTime reads Amount once when the binding context is set, so later changes to that
            // value are not shown; a context without Amount leaves the span empty.
            amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));
            formattedString.Spans.Add(amountSpan);
            label.FormattedText = formattedString;
            return label;
        }

        /// <summary>
        /// Same layout as CreateTotalSleepsToolTip, but with the sleep-hours caption for the duration
        /// chart.
        /// </summary>
        private object CreateSleepDurationToolTip()
        {
            var label = new Label
            {
                Style = FindToolTipStyle()
            };
            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = MobileResources.TimelineSleepsHours });
            formattedString.Spans.Add(new Span { Text = " - " });
            var amountSpan = new Span();
            amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));
            formattedString.Spans.Add(amountSpan);
            label.FormattedText = formattedString;
            return label;
        }

        private Style FindToolTipStyle()
        {
            // Page resources are searched first, so a page-level "ToolTipLabel" wins over an
            // application-level one; a non-Style value under that key yields null.
            if (Resources != null && Resources.TryGetValue("ToolTipLabel", out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue("ToolTipLabel", out value))
                return value as Style;
            // A null style leaves the label with default Label styling.
            return null;
        }

        #endregion
    }
}
