using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Features.Common.Navigation;
using ProjectHermes.Features.Stats.SubEvents.Common.Infrastructure.Base.Converters;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Resources;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using VelriVik.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ProjectHermes.Features.Stats.SubEvents.Diaper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiaperStatsView : BasePageView
    {
        public DiaperStatsView()        {
            InitializeComponent();
        }

        #region Properties
        public DiaperStatsViewModel Model => (DiaperStatsViewModel)BindingContext;
        #endregion

        #region Tooltip Templates
        /// <summary>
        /// Each access builds a new template, so callers get a fresh instance every time.
        /// </summary>
        private DataTemplate DryTooltipTemplate => CreateTooltipTemplate(MobileResources.StatsDiaperDry);

        private DataTemplate DirtyTooltipTemplate => CreateTooltipTemplate(MobileResources.DiaperDirty);

        /// <summary>
        /// Tooltip text reads as the title, " - ", then the bound count.
        /// </summary>
        private DataTemplate CreateTooltipTemplate(string title)
        {
            return new DataTemplate(() =>
            {
                var formattedText = new FormattedString();
                formattedText.Spans.Add(new Span { Text = title });
                formattedText.Spans.Add(new Span { Text = " - " });

                var amountSpan = new Span();
                // OneTime binding reads Amount once, when the label is created for a data point,
                // so later changes to that point's Amount will not refresh an open tooltip.
                amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));
                formattedText.Spans.Add(amountSpan);

                return new Label
                {
                    Style = FindStyle("ToolTipLabel"),
                    FormattedText = formattedText
                };
            });
        }

        private Style FindStyle(string key)
        {
            // Page resources are checked before application resources, so a page-level
            // "ToolTipLabel" style overrides an app-wide one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            // With no style found under either dictionary, the label falls back to its default
            // appearance instead of failing.
            return null;
        }
        #endregion
    }
}
