/*
 * Builds tooltip templates for the bottle stats page, each showing a title, a dash and the item's
 * Amount, styled from the page's "ToolTipLabel" style, else the application's.
 */
using ProjectHermes.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using System;

namespace ProjectHermes.Features.Stats.SubEvents.Bottle
{
    public partial class BottleStatsView : global::VelriVik.Mobile.Common.Shared.Infrastructure.MVVM.BasePageView
    {
        /// <summary>
        /// Expression-bodied, so every read builds a new DataTemplate.
        /// </summary>
        private DataTemplate BreastMilkToolTipTemplate => CreateToolTipTemplate(MobileResources.StatsBottlesBreastMilk);

        private DataTemplate FormulaToolTipTemplate => CreateToolTipTemplate(MobileResources.StatsBottlesFormula);

        private DataTemplate CreateToolTipTemplate(string title)
        {
            return new DataTemplate(() =>
            {
                var amountSpan = new Span();
                // OneTime reads Amount once when bound, so later changes don't refresh the text.
                amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));

                var formattedText = new FormattedString();
                formattedText.Spans.Add(new Span { Text = title });
                formattedText.Spans.Add(new Span { Text = " - " });
                formattedText.Spans.Add(amountSpan);

                return new Label
                {
                    Style = FindToolTipStyle(),
                    FormattedText = formattedText
                };
            });
        }

        private Style FindToolTipStyle()
        {
            // A page entry wins even if it isn't a Style; then null returns without checking the
            // application.
            if (Resources != null && Resources.TryGetValue("ToolTipLabel", out var pageStyle))
            {
                return pageStyle as Style;
            }

            object appStyle = null;
            // With no application or resources, appStyle stays null and the label gets no style.
            Application.Current?.Resources?.TryGetValue("ToolTipLabel", out appStyle);
            return appStyle as Style;
        }
    }
}
