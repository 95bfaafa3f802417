/*
 * Builds the breast-feed statistics screen: the view supplies a tooltip template for right-breast
 * chart points, and the view model turns the loaded feed events into chart series and summary
 * strings. When the base class signals new event data, OnEventDataChanged recomputes three series
 * through the shared chart-events factory and four display strings. Each value goes through a
 * property setter that raises a change notification for binding. The left and right duration
 * averages are read back from the series just built, so those series must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Humanizer;
using ProjectHermes.Common;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Syncfusion.SfChart.XForms;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Rest.Services;
using Acr.UserDialogs;
using System.Linq;

namespace ProjectHermes.Features.Stats.SubEvents.BreastFeed;

public partial class BreastFeedStatsView : BasePageView
{
    private DataTemplate CreateRightBreastToolTipTemplate()
    {
        // Each label the template creates looks up the ToolTipLabel style on this page first and
        // falls back to the application resources; if neither has it, the label keeps its default
        // style.
        return new DataTemplate(() =>
        {
            var label = new Label();
            if (Resources.TryGetValue("ToolTipLabel", out var style)
                || (Application.Current != null && Application.Current.Resources.TryGetValue("ToolTipLabel", out style)))
            {
                label.Style = (Style)style;
            }

            var amountSpan = new Span();
            // The OneTime binding reads Amount from the chart point once, when the tooltip is
            // created; the label reads as the right-breast resource text, a dash, then that
            // amount.
            amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(new Span { Text = MobileResources.RightBreast });
            formattedText.Spans.Add(new Span { Text = " - " });
            formattedText.Spans.Add(amountSpan);

            label.FormattedText = formattedText;
            return label;
        });
    }
}

public class BreastFeedStatsViewModel : BaseStatsViewModel<BreastFeedEvent>
{
    public IList<ChartEvent> TotalBreastFeedEvents
    {
        get => _totalBreastFeedEvents;
        set
        {
            // List does not override Equals, so this is a reference check: assigning the same
            // instance is skipped, while any new list, even with equal contents, raises the
            // notification.
            if (Equals(TotalBreastFeedEvents, value))
            {
                return;
            }

            _totalBreastFeedEvents = value;
            RaisePropertyChanged();
        }
    }

    public IList<ChartEvent> LeftBreastDurations
    {
        get => _leftBreastDurations;
        set
        {
            if (Equals(LeftBreastDurations, value))
            {
                return;
            }

            _leftBreastDurations = value;
            RaisePropertyChanged();
        }
    }

    public IList<ChartEvent> RightBreastDurations
    {
        get => _rightBreastDurations;
        set
        {
            if (Equals(RightBreastDurations, value))
            {
                return;
            }

            _rightBreastDurations = value;
            RaisePropertyChanged();
        }
    }


    public string TotalNumberOfBreastFeeds
    {
        get => _totalNumberOfBreastFeeds;
        set
        {
            // Ordinal comparison means only an exact text change raises a notification.
            if (string.Equals(_totalNumberOfBreastFeeds, value, StringComparison.Ordinal))
            {
                return;
            }

            _totalNumberOfBreastFeeds = value;
            RaisePropertyChanged();
        }
    }

    public string AverageTimeBetweenBreastFeeds
    {
        get => _averageTimeBetweenBreastFeeds;
        set
        {
            if (string.Equals(_averageTimeBetweenBreastFeeds, value, StringComparison.Ordinal))
            {
                return;
            }

            _averageTimeBetweenBreastFeeds = value;
            RaisePropertyChanged();
        }
    }
    
    public string AverageLeftBreastDuration
    {
        get => _averageLeftBreastDuration;
        set
        {
            if (string.Equals(_averageLeftBreastDuration, value, StringComparison.Ordinal))
            {
                return;
            }

            _averageLeftBreastDuration = value;
            RaisePropertyChanged();
        }
    }
    
    public string AverageRightBreastDuration
    {
        get => _averageRightBreastDuration;
        set
        {
            if (string.Equals(_averageRightBreastDuration, value, StringComparison.Ordinal))
            {
                return;
            }

            _averageRightBreastDuration = value;
            RaisePropertyChanged();
        }
    }
 
    /// <summary>
    /// The fields start as empty lists and empty strings so the getters return non-null values
    /// before OnEventDataChanged first runs.
    /// </summary>
    private IList<ChartEvent> _totalBreastFeedEvents = new List<ChartEvent>();
    private IList<ChartEvent> _leftBreastDurations = new List<ChartEvent>();
    private IList<ChartEvent> _rightBreastDurations = new List<ChartEvent>();
    private string _totalNumberOfBreastFeeds = "";
    private string _averageTimeBetweenBreastFeeds = "";
    private string _averageLeftBreastDuration = "";
    private string _averageRightBreastDuration = "";

    /// <summary>
    /// Holds no state of its own; every dependency goes to the base class, from which EventData,
    /// StartDate, EndDate and ChartEventsFactory are inherited.
    /// </summary>
    public BreastFeedStatsViewModel (INavigationService navigationService,
        IUserDialogs userDialogs,
        IBlobSignatureApiService blobSignatureApiService,
        IDailyChildEventRepository dailyChildEventRepository,
        IChildRepository childRepository,
        IPreferencesService preferencesService,
        IMessagingCenter messagingCenter,
        IChartEventsFactory chartEventsFactory,
        IDailyGeneralEventRepository dailyGeneralEventRepository)
        : base(navigationService, userDialogs, blobSignatureApiService, dailyChildEventRepository, dailyGeneralEventRepository, childRepository, preferencesService, messagingCenter, chartEventsFactory)
    {
    }

    protected override void OnEventDataChanged()
    {
        // Every series and the total filter out feeds still in progress, so open feeds never
        // appear in counts or durations. Each series is copied into a new List, which always
        // raises the change notification.
        TotalBreastFeedEvents = new List<ChartEvent>(ChartEventsFactory.Create(EventData, x => !x.IsInProgress, events => events.Count(), StartDate, EndDate));
        // Durations are in seconds, as the TimeSpan.FromSeconds use below shows; dividing each by
        // 60 sums them as minutes for each chart entry.
        LeftBreastDurations = new List<ChartEvent>(ChartEventsFactory.Create(EventData, x => !x.IsInProgress, events => events.Sum(x => x.LeftBreastDuration / 60), StartDate, EndDate));
        RightBreastDurations = new List<ChartEvent>(ChartEventsFactory.Create(EventData, x => !x.IsInProgress, events => events.Sum(x => x.RightBreastDuration / 60), StartDate, EndDate));

        // Counts completed feeds across all of EventData, and ToString formats the count with the
        // current culture.
        TotalNumberOfBreastFeeds = EventData.Count(x => !x.IsInProgress).ToString();
        // Measures from the end of the earlier feed y (its LoggedDate plus both breast durations in
        // seconds) to the start of the later feed x. For example, y logged at 10:00 with 600 s left
        // and 300 s right ends at 10:15, so with x at 12:00 the pair yields 12:00 − 10:15.
        AverageTimeBetweenBreastFeeds = DetermineAverageDurationBetweenEvents(x => x.LoggedDate, (x,y) => x.LoggedDate - (y.LoggedDate + TimeSpan.FromSeconds(y.LeftBreastDuration + y.RightBreastDuration)));
        // Averages over the number of chart entries, not the number of feeds; for example, entries
        // of 10, 20 and 30 give 20. Math.Max(1, …) makes an empty series yield 0 instead of
        // dividing by zero. The result is rounded to one decimal and formatted for the current
        // culture.
        AverageLeftBreastDuration = Math.Round(LeftBreastDurations.Sum(x => x.Amount) / Math.Max(1, LeftBreastDurations.Count), 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
        // The same per-entry average for the right breast, reading the series assigned above.
        AverageRightBreastDuration = Math.Round(RightBreastDurations.Sum(x => x.Amount) / Math.Max(1, RightBreastDurations.Count), 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
    }
}
