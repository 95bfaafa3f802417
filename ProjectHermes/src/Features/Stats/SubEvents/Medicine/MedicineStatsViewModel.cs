/*
 * Turns logged medicine events into chart data and summary strings for a stats page, and builds
 * the tooltip template for that page's view. Whenever the base stats view model reports new event
 * data, OnEventDataChanged rebuilds the bar and pie chart lists and the three mini-stat strings.
 * Each property setter then raises a change notification for the bound view. The tooltip template
 * builds one label per chart point, showing a total caption followed by that point's Amount.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.SubEvents.Common;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace ProjectHermes.Features.Stats.SubEvents.Medicine
{
    public partial class MedicineStatsView : BasePageView
    {
        /// <summary>
        /// Each item the template is applied to gets its own label. The Amount span is bound
        /// OneTime, so it shows the value present when the binding context is set and ignores later
        /// changes.
        /// </summary>
        private DataTemplate CreateToolTipTemplate()
        {
            return new DataTemplate(() =>
            {
                var amountSpan = new Span();
                amountSpan.SetBinding(Span.TextProperty, new Binding("Amount", BindingMode.OneTime));

                return new Label
                {
                    Style = (Style)Application.Current.Resources["ToolTipLabel"],
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            new Span { Text = MobileResources.StatsTotal },
                            new Span { Text = " - " },
                            amountSpan
                        }
                    }
                };
            });
        }
    }

    public class MedicineStatsViewModel : BaseStatsViewModel<MedicineEvent>
    {
        public IList<ChartEvent> TotalMedicines
        {
            get => _totalMedicines;

            set
            {
                // Equals on two lists compares references here, since List does not override
                // Equals. Any newly built list therefore raises PropertyChanged even when its
                // items match, which is why OnEventDataChanged always wraps its results in a new
                // List.
                if (Equals(TotalMedicines, value))
                {
                    return;
                }

                _totalMedicines = value;

                RaisePropertyChanged(nameof(TotalMedicines));
            }
        }

        public IList<PieChartEvent> PieChartEvents
        {
            get => _pieChartEvents;

            set
            {
                if (Equals(PieChartEvents, value))
                {
                    return;
                }

                _pieChartEvents = value;

                RaisePropertyChanged(nameof(PieChartEvents));
            }
        }

        public string AverageNumberMedicines
        {
            get => _averageNumberMedicines;

            set
            {
                // Ordinal comparison means only an exact character-for-character match suppresses
                // the notification.
                if (string.Equals(_averageNumberMedicines, value, StringComparison.Ordinal))
                {
                    return;
                }

                _averageNumberMedicines = value;

                RaisePropertyChanged(nameof(AverageNumberMedicines));
            }
        }
        
        public string TotalNumberOfMedicines
        {
            get => _totalNumberOfMedicines;

            set
            {
                if (string.Equals(_totalNumberOfMedicines, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalNumberOfMedicines = value;

                RaisePropertyChanged(nameof(TotalNumberOfMedicines));
            }
        }
        
        public string AverageDurationBetweenMedicines
        {
            get => _averageDurationBetweenMedicines;

            set
            {
                if (string.Equals(_averageDurationBetweenMedicines, value, StringComparison.Ordinal))
                {
                    return;
                }

                _averageDurationBetweenMedicines = value;

                RaisePropertyChanged(nameof(AverageDurationBetweenMedicines));
            }
        }

        /// <summary>
        /// The fields start as empty lists and empty strings so the view's bindings see non-null
        /// values before the first data change.
        /// </summary>
        private IList<ChartEvent> _totalMedicines = new List<ChartEvent>();

        private IList<PieChartEvent> _pieChartEvents = new List<PieChartEvent>();

        private string _averageNumberMedicines = "";
        
        private string _totalNumberOfMedicines = "";
        
        private string _averageDurationBetweenMedicines = "";

        /// <summary>
        /// Every dependency is forwarded to the base class, whose parameter order puts the general
        /// event repository ahead of the child repository.
        /// </summary>
        public MedicineStatsViewModel(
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
        
        /// <summary>
        /// The steps are independent of each other, and each reads EventData, StartDate and EndDate
        /// from the base class. The pie chart helper gets two delegates: a matcher that compares a
        /// slice label with the medicine name ignoring case in the current culture, so names
        /// differing only in case match, and a selector that supplies that name. The daily average
        /// divides the event count by the range's total days and rounds to one decimal, so 7 events
        /// over 14 days gives 0.5. Because this is double division, a zero-length range yields
        /// infinity, or NaN when there are also no events, rather than throwing.
        /// </summary>
        protected override void OnEventDataChanged()
        {
            // Populate bar chart data
            TotalMedicines = new List<ChartEvent>(ChartEventsFactory.Create(EventData, null, StartDate, EndDate));

            // Populate pie chart data
            PieChartEvents = PopulatePieChartEvents(
                (pieCharEvent, subEvent) => pieCharEvent.XData.Equals(subEvent.Medicine, StringComparison.CurrentCultureIgnoreCase),
                subEvent => subEvent.Medicine);

            // Populate mini stats grids data
            AverageNumberMedicines = Math.Round((double)EventData.Count / (EndDate - StartDate).TotalDays, 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
            // This is the plain count of events in EventData, formatted as a whole number.
            TotalNumberOfMedicines = EventData.Count.ToString();
            // The helper is given each event's logged date and a subtraction that produces the
            // TimeSpan between two events, and it returns the finished string.
            AverageDurationBetweenMedicines = DetermineAverageDurationBetweenEvents(x => x.LoggedDate, (x, y) => x.LoggedDate - y.LoggedDate);
        }
    }
}
