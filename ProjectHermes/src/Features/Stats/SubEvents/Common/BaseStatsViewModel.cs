/*
 * Loads a date-ranged list of child or general sub-events for a stats page and turns it into
 * figures for display. The constructor starts background tasks that fetch a photo read signature,
 * load the account's active children and the events. Event loading is repeated when the date range
 * changes through the popup or a "SelectedChildChanged" message arrives while the view is shown.
 * Each load replaces EventData, which calls the OnEventDataChanged hook so subclasses can rebuild
 * their figures with the average-interval and pie-chart helpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ProjectHermes.Common.Helpers;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Database;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Common.Models;
using ProjectHermes.Rest.Services;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;

namespace ProjectHermes.Features.Stats.SubEvents.Common
{
    /// <summary>
    /// T selects which repository is queried: LoadEventData compares the parent type of T with
    /// DailyChildEvent and DailyGeneralEvent.
    /// </summary>
    public abstract class BaseStatsViewModel<T> : BasePageViewModel where T : BaseRepresentation
    {
        protected readonly IChartEventsFactory ChartEventsFactory;
        protected readonly IPreferencesService PreferencesService;

        private readonly IUserDialogs _userDialog;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        private readonly IMessagingCenter _messagingCenter;

        /// <summary>
        /// Starts as an empty list, so the helpers can run before any load finishes.
        /// </summary>
        private IList<T> eventData = new List<T>();
        public IList<T> EventData
        {
            get => eventData;
            private set
            {
                // Equals on two lists compares references, and LoadEventData always passes a new
                // list, so a load is skipped here only if the same instance is assigned again.
                if (Equals(EventData, value))
                    return;

                eventData = value;

                // The subclass hook runs before PropertyChanged is raised, so derived values are
                // ready when bindings refresh.
                OnEventDataChanged();

                RaisePropertyChanged();
            }
        }

        public BaseStatsViewModel(INavigationService navigationService,
            IUserDialogs userDialogs,
            IBlobSignatureApiService blobSignatureApiService,
            IDailyChildEventRepository dailyChildEventRepository,
            IDailyGeneralEventRepository dailyGeneralEventRepository,
            IChildRepository childRepository,
            IPreferencesService preferencesService,
            IMessagingCenter messagingCenter,
            IChartEventsFactory chartEventsFactory) : base(navigationService)
        {
            _userDialog = userDialogs;
            ChartEventsFactory = chartEventsFactory;
            PreferencesService = preferencesService;
            _dailyChildEventRepository = dailyChildEventRepository;
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            _messagingCenter = messagingCenter;

            // The read signature is requested for the Photos container, and the children are
            // fetched for the active account.
            TaskMonitor.Create(async () =>
            {
                SASToken = await blobSignatureApiService.GetBlobReadAccessSignature(ProjectHermes.Common.Messages.Enums.BlobContainerType.Photos);

                Children = new ObservableCollection<Child>(await childRepository.RetrieveActiveChildrenForAccount(PreferencesService.ActiveAccountId));
                // Falls back to the first active child when the stored id is not among the active
                // children, and then loads that child's own events. The result is null when the
                // account has none.
                SelectedChild = (Children.FirstOrDefault(x => x.ChildId == PreferencesService.SelectedChildId)) ?? Children.FirstOrDefault();
                if (SelectedChild != null && SelectedChild.ChildId != PreferencesService.SelectedChildId)
                    await LoadEventData();
            });

            // Loads events in a separate task, so this load does not wait for the children list.
            TaskMonitor.Create(async () =>
            {
                await LoadEventData();
            });
        }

        private async Task LoadEventData()
        {
            var modelType = ParentTypeHelper.DetermineParentType<T>();

            var eventData = new List<T>();
            // If the parent type is null or matches neither event type, EventData becomes an empty
            // list.
            if (modelType != null)
            {
                // Child events are filtered by the shown child, or the stored selected child until
                // the children are loaded, while general events use the active account.
                if(typeof(DailyChildEvent) == modelType)
                    eventData = await _dailyChildEventRepository.RetrieveFilteredSubEvents<T>(SelectedChild?.ChildId ?? PreferencesService.SelectedChildId, StartDate, EndDate).ConfigureAwait(false);

                if (typeof(DailyGeneralEvent) == modelType)
                    eventData = await _dailyGeneralEventRepository.RetrieveFilteredSubEvents<T>(PreferencesService.ActiveAccountId, StartDate, EndDate).ConfigureAwait(false);
            }

            EventData = eventData;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // Subscribed while the view is visible and removed in ViewIsDisappearing, so a child
            // change reloads events only while the page is shown.
            _messagingCenter.Subscribe<PreferencesService>(this, "SelectedChildChanged", async (model) =>
            {
                await LoadEventData();
            });
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            _messagingCenter.Unsubscribe<PreferencesService>(this, "SelectedChildChanged");
        }

        /// <summary>
        /// Empty by default, and called on every new EventData assignment.
        /// </summary>
        protected virtual void OnEventDataChanged()
        { }

        /// <summary>
        /// Sorting newest first means durationFunc gets each event with the one just before it in
        /// time, for example (newer, older).
        /// </summary>
        protected string DetermineAverageDurationBetweenEvents(Func<T, DateTimeOffset> orderFunc, Func<T, T, TimeSpan> durationFunc)
        {
            var orderedEvents = EventData.OrderByDescending(orderFunc.Invoke)
                .ToList();

            var timeFrames = new List<TimeSpan>();
            // With zero or one events there is no gap to measure, so the result is "0" rather than
            // a division by zero.
            if (orderedEvents.Count <= 1) return "0";

            for (var i = 0; i <= (orderedEvents.Count - 2); i++)
            {
                timeFrames.Add(durationFunc.Invoke(orderedEvents[i], orderedEvents[i + 1]));
            }

            // Averages the ticks of all gaps and rounds to one decimal of hours. Gaps of 2h and 5h
            // give 3.5, written as "3.5" or "3,5" depending on the current culture.
            return (Math.Round(new TimeSpan(timeFrames.Sum(x => x.Ticks) / timeFrames.Count).TotalHours, 1)).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Groups events into slices: findExistingFunc decides whether an event belongs to a slice
        /// already made, and the first match gets the count.
        /// </summary>
        protected List<PieChartEvent> PopulatePieChartEvents(Func<PieChartEvent, T, bool> findExistingFunc, Func<T, string> determineXDataName)
        {
            var pieChartEvents = new List<PieChartEvent>();

            foreach (var currentEventData in EventData)
            {
                var existing = pieChartEvents.FirstOrDefault(x => findExistingFunc.Invoke(x, currentEventData));

                if (existing == null)
                {
                    // This way we get "Any Dry Period" + "Any Dry Period" not "Any Dry period" + "Any dry Period"
                    var textInfo = CultureInfo.CurrentUICulture.TextInfo;
                    // A new slice starts with a count of one, for the event that created it.
                    pieChartEvents.Add(new PieChartEvent(textInfo.ToTitleCase(determineXDataName.Invoke(currentEventData)), 1));
                    continue;
                }

                existing.YData++;
            }

            // If EventData is empty there are no slices, so the loop below never divides by a zero
            // total.
            var totalEvents = pieChartEvents.Sum(x => x.YData);
            foreach (var totalEventGrouping in pieChartEvents)
            {
                // Decimal division keeps the fraction. Counts 2 and 1 give 66.67 and 33.33.
                totalEventGrouping.Percent = Math.Round((decimal)totalEventGrouping.YData / totalEvents * 100, 2);
            }

            return pieChartEvents;
        }

        /// <summary>
        /// The default range is the seven days before today's local date, up to today.
        /// </summary>
        private DateTime startDate = SystemTime.UtcNow.LocalDateTime.Date.AddDays(-7);
        public DateTime StartDate
        {
            get => startDate;
            set
            {
                if (DateTime.Equals(startDate, value))
                    return;

                startDate = value;

                RaisePropertyChanged();
            }
        }

        private DateTime endDate = SystemTime.UtcNow.LocalDateTime.Date;
        public DateTime EndDate
        {
            get => endDate;
            set
            {
                if (DateTime.Equals(endDate, value))
                    return;

                endDate = value;

                RaisePropertyChanged();
            }
        }

        private ObservableCollection<Child> children = new ObservableCollection<Child>();
        public ObservableCollection<Child> Children
        {
            get => children;
            set
            {
                if (Equals(Children, value))
                    return;

                children = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts as an empty Child rather than null until the constructor picks one from Children.
        /// </summary>
        private Child selectedChild = new Child();
        public Child SelectedChild
        {
            get => selectedChild;
            set
            {
                if (Equals(selectedChild, value))
                    return;

                selectedChild = value;

                RaisePropertyChanged();
            }
        }

        [DoNotNotify]
        public ICommand ShowDateSelectionPopupCommand => AwaitCommand.Create(ShowDateSelectionPopup);

        private async Task ShowDateSelectionPopup()
        {
            var originalStartDate = StartDate.Date;
            // EndDate is reset to today first, so each preset is counted back from today. For
            // example, "last two weeks" sets StartDate to 14 days before today.
            EndDate = SystemTime.UtcNow.LocalDateTime.Date;

            var selection = await _userDialog.ActionSheetAsync(MobileResources.SelectTimePeriod,
                MobileResources.Cancel,
                null,
                CancellationToken.None,
                MobileResources.TimePeriodLastWeek,
                MobileResources.TimePeriodLastTwoWeeks,
                MobileResources.TimePeriodLastMonth,
                MobileResources.TimePeriodLastThreeMonths,
                MobileResources.TimePeriodLastYear,
                MobileResources.TimePeriodSinceBirth);

            if (selection == MobileResources.TimePeriodLastWeek)
                StartDate = EndDate.AddDays(-7);
            else if (selection == MobileResources.TimePeriodLastTwoWeeks)
                StartDate = EndDate.AddDays(-14);
            else if (selection == MobileResources.TimePeriodLastMonth)
                StartDate = EndDate.AddMonths(-1);
            else if (selection == MobileResources.TimePeriodLastThreeMonths)
                StartDate = EndDate.AddMonths(-3);
            else if (selection == MobileResources.TimePeriodLastYear)
                StartDate = EndDate.AddYears(-1);
            else if (selection == MobileResources.TimePeriodSinceBirth)
                StartDate = SelectedChild?.DateOfBirth ?? StartDate;
            else
                StartDate = StartDate;

            // Events are reloaded only when StartDate differs from the value before the popup.
            // Cancelling, or picking a preset that gives the same date, does not query the
            // repositories.
            if(StartDate != originalStartDate)
                await LoadEventData();
        }

        /// <summary>
        /// Stays empty until the constructor's first task stores the read signature.
        /// </summary>
        private string sasToken = "";
        public string SASToken
        {
            get => sasToken;
            set
            {
                if (string.Equals(sasToken, value, StringComparison.Ordinal))
                    return;

                sasToken = value;

                RaisePropertyChanged();
            }
        }
    }
}
