/*
 * Feeding statistics for a charts page. The view's partial class builds the chart tooltip
 * template: a label styled from the "ToolTipLabel" resource, which reads a total caption, a dash
 * and the bound Amount. The view model takes feeding events from its stats base class. Its
 * OnEventDataChanged override rebuilds the chart series, the pie slices and the summary strings
 * from EventData, StartDate and EndDate. Each property setter raises a change notification only
 * when the value differs.
 */
using System;
using ProjectHermes.Database;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Acr.UserDialogs;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using System.Collections.Generic;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using System.Globalization;
using ProjectHermes.Resources;

namespace ProjectHermes.Features.Stats.SubEvents.Feeding
{
    public partial class FeedingStatsView : BasePageView
    {
        private DataTemplate CreateToolTipTemplate()
        {
            // The factory lambda runs once for each tooltip, so every tooltip gets its own Label
            // and Span instances.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Style = FindToolTipLabelStyle()
                };

                var amountSpan = new Span();
                // OneTime reads Amount only when the binding context is applied, so the tooltip
                // does not follow later changes to that item.
                amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));

                label.FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = MobileResources.StatsTotal },
                        new Span { Text = " - " },
                        amountSpan
                    }
                };

                return label;
            });
        }

        /// <summary>
        /// The page's resources are checked first, so a page-level style overrides the application
        /// one. A missing resource, or one that is not a Style, gives null, and the label then
        /// keeps its default look.
        /// </summary>
        private Style FindToolTipLabelStyle()
        {
            if (Resources != null && Resources.TryGetValue("ToolTipLabel", out var pageStyle))
            {
                return pageStyle as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue("ToolTipLabel", out var appStyle))
            {
                return appStyle as Style;
            }

            return null;
        }
    }

    public class FeedingStatsViewModel : BaseStatsViewModel<ProjectHermes.Common.Representations.DailyChildEvent.SubEvents.FeedingEvent>
    {
        public IList<ChartEvent> TotalFeeds
        {
            get { return totalFeeds; }
            set
            {
                // List types that do not override Equals are compared by reference here, so each
                // new list assigned in OnEventDataChanged raises a change.
                if (Equals(TotalFeeds, value))
                {
                    return;
                }

                totalFeeds = value;
                RaisePropertyChanged(nameof(TotalFeeds));
            }
        }

        public IList<PieChartEvent> PieChartEvents
        {
            get { return pieChartEvents; }
            set
            {
                if (Equals(PieChartEvents, value))
                {
                    return;
                }

                pieChartEvents = value;
                RaisePropertyChanged(nameof(PieChartEvents));
            }
        }

        public string AverageNumberFeeds
        {
            get { return averageNumberFeeds; }
            set
            {
                // Ordinal comparison means a string that differs only in case or culture
                // formatting still counts as new.
                if (string.Equals(averageNumberFeeds, value, StringComparison.Ordinal))
                {
                    return;
                }

                averageNumberFeeds = value;
                RaisePropertyChanged(nameof(AverageNumberFeeds));
            }
        }

        public string TotalNumberOfFeeds
        {
            get { return totalNumberOfFeeds; }
            set
            {
                if (string.Equals(totalNumberOfFeeds, value, StringComparison.Ordinal))
                {
                    return;
                }

                totalNumberOfFeeds = value;
                RaisePropertyChanged(nameof(TotalNumberOfFeeds));
            }
        }

        public string AverageDurationBetweenFeeds
        {
            get { return averageDurationBetweenFeeds; }
            set
            {
                if (string.Equals(averageDurationBetweenFeeds, value, StringComparison.Ordinal))
                {
                    return;
                }

                averageDurationBetweenFeeds = value;
                RaisePropertyChanged(nameof(AverageDurationBetweenFeeds));
            }
        }

        private IList<ChartEvent> totalFeeds = new List<ChartEvent>();
        private IList<PieChartEvent> pieChartEvents = new List<PieChartEvent>();
        /// <summary>
        /// Empty strings keep the bound labels blank until the first data change.
        /// </summary>
        private string averageNumberFeeds = "";
        private string totalNumberOfFeeds = "";
        private string averageDurationBetweenFeeds = "";

        public FeedingStatsViewModel(
            INavigationService navigationService,
            IUserDialogs userDialogs,
            IBlobSignatureApiService blobSignatureApiService,
            IDailyChildEventRepository dailyChildEventRepository,
            IChildRepository childRepository,
            IPreferencesService preferencesService,
            IMessagingCenter messagingCenter,
            IChartEventsFactory chartEventsFactory,
            IDailyGeneralEventRepository dailyGeneralEventRepository)
            : base(
                  navigationService,
                  userDialogs,
                  blobSignatureApiService,
                  dailyChildEventRepository,
                  dailyGeneralEventRepository,
                  childRepository,
                  preferencesService,
                  messagingCenter,
                  chartEventsFactory)
        {
        }

        protected override void OnEventDataChanged()
        {
            // A fresh list is built every time so the reference check in the setter lets the
            // change through.
            TotalFeeds = new List<ChartEvent>(ChartEventsFactory.Create(EventData, null, StartDate, EndDate));
            // Slices are matched to events by Food, ignoring case under the current culture, so
            // "Milk" and "milk" count as one food.
            PieChartEvents = PopulatePieChartEvents((pieCharEvent, subEvent) => pieCharEvent.XData.Equals(subEvent.Food, StringComparison.CurrentCultureIgnoreCase), subEvent => subEvent.Food);

            // Count is promoted to double before the division. For example, 10 feeds over a 7-day
            // range gives 1.428…, which rounds to "1.4" with the current culture's decimal
            // separator.
            AverageNumberFeeds = Math.Round((EventData.Count / (EndDate - StartDate).TotalDays), 1).ToString(CultureInfo.CurrentCulture);
            TotalNumberOfFeeds = EventData.Count.ToString();
            // The average gap is worked out from each event's LoggedDate, and the difference
            // between two events is their LoggedDate subtraction.
            AverageDurationBetweenFeeds = DetermineAverageDurationBetweenEvents(x => x.LoggedDate, (x,y) => x.LoggedDate - y.LoggedDate);
        }


    }
}
