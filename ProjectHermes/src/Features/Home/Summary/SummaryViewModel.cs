/*
 * Drives the home summary screen. It reads the selected child and account from preferences, asks
 * the event summary factory for daily, child, in-progress and per-event summaries, and publishes
 * the results through change-notifying properties on the main thread. Reloads are triggered by
 * Initialize, by a one-minute loop, and by messaging-center messages about edited events, child
 * selection, theme, login, profile changes and the app lifecycle. The loop's cancellation source
 * is static: it is cancelled when the app sleeps and replaced whenever the loop starts. Commands
 * log taps and navigate to timeline, child-management or sub-event screens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ProjectHermes.Database;
using ProjectHermes.Features.Children;
using ProjectHermes.Features.Home.Summary.Models;
using ProjectHermes.Features.Home.Timeline;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Settings;
using ProjectHermes.Infrastructure;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Infrastructure.Messaging;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using ProjectHermes.Resources;
using MessengerKeys = ProjectHermes.Constants.Messages;

namespace ProjectHermes.Features.Home.Summary
{
    public class SummaryViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// The fields start as empty objects, so bindings have something to read before the first
        /// load finishes.
        /// </summary>
        private DailySummary _dailySummary = new DailySummary();
        private ChildSummary _childSummary = new ChildSummary();
        private ObservableCollection<InProgressEventSummary> _inProgressEvents = new ObservableCollection<InProgressEventSummary>();
        private ObservableCollection<EventSummary> _eventSummaries = new ObservableCollection<EventSummary>();
        /// <summary>
        /// Starts true, so HasChildren reads true until the first LoadSummaries posts the real
        /// value.
        /// </summary>
        private bool _hasChildren = true;

        private readonly IEventSummaryFactory _eventSummaryFactory;
        private readonly IPreferencesService _preferencesService;
        private readonly IMessagingCenter _messagingCenter;

        /// <summary>
        /// Static, so it is shared by every instance: starting or cancelling the refresh loop from
        /// one instance affects a loop begun by any other.
        /// </summary>
        private static CancellationTokenSource _refreshLoopCancellationTokenSource = new CancellationTokenSource();

        #endregion
        #region Properties
        public DailySummary DailySummary
        {
            get => _dailySummary;
            set
            {
                // Skips assignment and notification when the new value equals the current one by
                // object.Equals; the setters below follow the same pattern.
                if ( object.Equals( _dailySummary, value ) )
                    return;

                _dailySummary = value;
                RaisePropertyChanged( nameof( DailySummary ) );
            }
        }

        public ChildSummary ChildSummary
        {
            get => _childSummary;

            set
            {
                if ( object.Equals( _childSummary, value ) )
                    return;

                _childSummary = value;
                RaisePropertyChanged( nameof( ChildSummary ) );
            }
        }

        public ObservableCollection<InProgressEventSummary> InProgressEvents
        {
            get => _inProgressEvents;

            set
            {
                if ( object.Equals( _inProgressEvents, value ) )
                    return;

                _inProgressEvents = value;
                RaisePropertyChanged( nameof( InProgressEvents ) );
            }
        }
        public ObservableCollection<EventSummary> EventSummaries
        {
            get => _eventSummaries;
            set
            {
                if ( object.Equals( _eventSummaries, value ) )
                    return;

                _eventSummaries = value;
                RaisePropertyChanged( nameof( EventSummaries ) );
            }
        }

        public bool HasChildren
        {
            get => _hasChildren;
            set
            {
                if ( _hasChildren == value )
                    return;

                _hasChildren = value;
                RaisePropertyChanged( nameof( HasChildren ) );
            }
        }

        /// <summary>
        /// These expression-bodied properties build a new command object each time they are read.
        /// </summary>
        [DoNotNotify]
        public ICommand AddChildCommand => AwaitCommand.Create( () => NavigationService.NavigateTo<ManageChildViewModel>() );

        [DoNotNotify]
        public ICommand ViewFullTimelineCommand => AwaitCommand.Create(
            () =>
                                                                     {
                                                                         Log.Logger.Information( "Summary View - View Full Timeline Tapped" );
                                                                         // Sends ChangeCurrentTab with the value 1 through
                                                                         // the messaging center; switching tabs is left to
                                                                         // whatever subscribes to that message.
                                                                         _messagingCenter.Send( this, MessengerKeys.ChangeCurrentTab, 1 );
                                                                     } );

        /// <summary>
        /// Receives the row's event type from the template and opens the filtered timeline for that
        /// type. ViewSpecificEventCommand below performs the same navigation and logs the same
        /// text.
        /// </summary>
        [DoNotNotify]
        public ICommand ViewFilteredEventsCommand => AwaitCommand.Create<Type>(
            type =>
                              {
                                  Log.Logger.Information( "Summary View - View Filtered Timeline Tapped - {Event}", type.Name );
                                  return NavigationService.NavigateTo<FilteredTimelineViewModel>( type );
                              } );

        [DoNotNotify]
        public ICommand ViewSpecificEventCommand => AwaitCommand.Create<Type>(
            type =>
                              {
                                  Log.Logger.Information( "Summary View - View Filtered Timeline Tapped - {Event}", type.Name );
                                  return NavigationService.NavigateTo<FilteredTimelineViewModel>( type );
                              } );

        /// <summary>
        /// Passes the sub-event, untyped, straight to the navigation service.
        /// </summary>
        [DoNotNotify]
        public ICommand ViewExistingSubEventCommand => AwaitCommand.Create<object>(
            async subEvent =>
                                                     { await NavigationService.NavigateToExistingSubEvent( subEvent ); } );
        #endregion

        #region Constructors
        public SummaryViewModel( INavigationService navigationService,
            IEventSummaryFactory eventSummaryFactory,
            IPreferencesService preferencesService,
            IMessagingCenter messagingCenter ) : base( navigationService )
        {
            _eventSummaryFactory = eventSummaryFactory;
            _preferencesService = preferencesService;
            _messagingCenter = messagingCenter;
            // Subscriptions start in the constructor, so messages trigger reloads even before
            // Initialize runs.
            RegisterMessageSubscriptions();
        }
        #endregion

        #region BaseViewModel Overrides
        public override void Initialize( object data )
        {
            // Loads once now and starts the periodic refresh. Both tasks are handed to
            // TaskMonitor.Create rather than awaited, so Initialize returns without waiting for
            // them.
            TaskMonitor.Create( LoadSummaries() );
            TaskMonitor.Create( ScheduleSummaryRefresh() );
        }
        #endregion

        #region Methods

        public void RegisterMessageSubscriptions()
        {
            _messagingCenter.Subscribe<DailyChildEventRepository, DailyChildEventsModifiedMessage>(
                this,
                MessengerKeys.DailyChildEventsModified,
                async ( repository, message ) =>
                {
                    // Child-event changes reload only when the message's modified dates include
                    // the selected child's id. General-event changes below reload regardless.
                    if ( message.ModifiedEventDates.ContainsKey( _preferencesService.SelectedChildId ) )
                    {
                        await LoadSummaries().ConfigureAwait(false);
                    }
                } );

            _messagingCenter.Subscribe<DailyGeneralEventRepository, DailyGeneralEventsModifiedMessage>(
                this,
                MessengerKeys.DailyGeneralEventsModified,
                async ( repository, message ) =>
                {
                  await LoadSummaries();
                } );

            _messagingCenter.Subscribe<PreferencesService>( this,
                MessengerKeys.SelectedChildChanged,
                async service => await LoadSummaries() );

            _messagingCenter.Subscribe<SettingsViewModel>( this,
                MessengerKeys.ThemeChanged,
                async viewModel => await LoadSummaries() );

            _messagingCenter.Subscribe<LoginViewModel>( this,
                MessengerKeys.LoginChanged,
                async viewModel => await LoadSummaries() );

            _messagingCenter.Subscribe<ProfileRepository>( this,
                MessengerKeys.ProfileUpdated,
                async service => await LoadSummaries() );

            // On resume, the summaries are reloaded first and then the refresh loop restarts,
            // because sleeping cancelled it.
            _messagingCenter.Subscribe<App>( this, MessengerKeys.AppResumed,
                async app =>
                {
                    await LoadSummaries().ConfigureAwait(false);
                    await ScheduleSummaryRefresh().ConfigureAwait(false);
                } );

            // Cancelling makes the pending Task.Delay in ScheduleSummaryRefresh throw, which ends
            // the loop.
            _messagingCenter.Subscribe<App>( this, MessengerKeys.AppSleeping,
                app => _refreshLoopCancellationTokenSource.Cancel() );
        }

        /// <summary>
        /// Removes all eight subscriptions made in RegisterMessageSubscriptions, using the same
        /// keys and matching generic sender types.
        /// </summary>
        public void UnregisterMessageSubscriptions()
        {
            _messagingCenter.Unsubscribe<PreferencesService>( this, MessengerKeys.SelectedChildChanged );
            _messagingCenter.Unsubscribe<SettingsViewModel>( this, MessengerKeys.ThemeChanged );
            _messagingCenter.Unsubscribe<ProfileRepository>( this, MessengerKeys.ProfileUpdated );
            _messagingCenter.Unsubscribe<LoginViewModel>( this, MessengerKeys.LoginChanged );
            _messagingCenter.Unsubscribe<DailyGeneralEventRepository, DailyGeneralEventsModifiedMessage>( this, MessengerKeys.DailyGeneralEventsModified );
            _messagingCenter.Unsubscribe<DailyChildEventRepository, DailyChildEventsModifiedMessage>( this, MessengerKeys.DailyChildEventsModified );
            _messagingCenter.Unsubscribe<App>( this, MessengerKeys.AppResumed );
            _messagingCenter.Unsubscribe<App>( this, MessengerKeys.AppSleeping );
        }

        // Refreshes the screen periodically, since the only time it wouldn't get refreshed is when
        // the child is sleeping, and the app is showing sleeping duration. Show live changes
        private async Task ScheduleSummaryRefresh()
        {
            // Only TaskCanceledException is caught, so any exception from LoadSummaries leaves the
            // method and ends the loop.
            try
            {
                // Cancelling the current source first ends a loop already waiting in its delay. A
                // new source is then created because a cancelled source stays cancelled.
                _refreshLoopCancellationTokenSource.Cancel();
                _refreshLoopCancellationTokenSource = new CancellationTokenSource();

                while ( true )
                {
                  // Each pass waits one minute and then reloads. The token is read from the static
                  // field on every pass, so it follows whichever source is current.
                  await Task.Delay( TimeSpan.FromMinutes( 1 ), _refreshLoopCancellationTokenSource.Token ).ConfigureAwait(false);
                  await LoadSummaries().ConfigureAwait(false);

                }
                // ReSharper disable once FunctionNeverReturns
            }
            catch ( TaskCanceledException )
            {
                // Thrown when cancellation token is cancelled
            }
        }

        private  async Task LoadSummaries()
        {
            // Both ids are read once at the start, and the whole load uses these values.
            var childId = _preferencesService.SelectedChildId;
            var accountId = _preferencesService.ActiveAccountId;

            var hasChildren = !string.IsNullOrWhiteSpace( childId );
            // Every property update is posted to the main thread. This method is also reached from
            // the refresh loop and other ConfigureAwait(false) continuations that run off the UI
            // thread.
            MainThread.BeginInvokeOnMainThread( () => HasChildren = hasChildren );

            // With no selected child, only the event list is cleared; DailySummary, ChildSummary
            // and InProgressEvents keep their previous values.
            if ( !hasChildren )
            {
                MainThread.BeginInvokeOnMainThread( () => EventSummaries = new ObservableCollection<EventSummary>() );
                return;
            }

            // All thirteen factory calls are started before any await, so they can run
            // concurrently. The pump summary alone is keyed by the account id instead of the child
            // id.
            var dailySummaryTask = _eventSummaryFactory.CreateDailySummary(childId);
            var childSummaryTask = _eventSummaryFactory.CreateChildSummary(childId);
            var inProgressEventsTask = _eventSummaryFactory.CreateInProgressSummary(childId);
            var summaryTasks = new List<Task<EventSummary>>
            {
                _eventSummaryFactory.CreateForDiaperEvent(childId),
                _eventSummaryFactory.CreateForBottleEvent( childId ),
                _eventSummaryFactory.CreateForBreastFeedEvent( childId ),
                _eventSummaryFactory.CreateForSleepingEvent( childId ),
                _eventSummaryFactory.CreateForFeedingEvent( childId ),
                _eventSummaryFactory.CreateForPumpEvent( accountId ),
                _eventSummaryFactory.CreateForMedicineEvent( childId ),
                _eventSummaryFactory.CreateForTemperatureEvent( childId ),
                _eventSummaryFactory.CreateForHeadCircumferenceEvent( childId ),
                _eventSummaryFactory.CreateForBathEvent( childId )
            };

            // If any task faults, its exception is rethrown at its await, and none of the results
            // are published.
            await Task.WhenAll( summaryTasks ).ConfigureAwait( false );
            await dailySummaryTask.ConfigureAwait( false );
            await childSummaryTask.ConfigureAwait( false );
            await inProgressEventsTask.ConfigureAwait( false );

            MainThread.BeginInvokeOnMainThread( () =>
            {
                // The tasks have all completed by this point, so Result returns without blocking.
                DailySummary = dailySummaryTask.Result;
                ChildSummary = childSummaryTask.Result;
                InProgressEvents = new ObservableCollection<InProgressEventSummary>( inProgressEventsTask.Result );
                // New collections replace the old ones rather than being edited in place, and
                // event summaries are ordered newest first. For example, a bath at 14:00 and a
                // diaper change at 09:00 list the bath first.
                EventSummaries = new ObservableCollection<EventSummary>( summaryTasks.Select( x => x.Result )
                    .OrderByDescending( x => x.LastEventTime ) );
            } );
        }
        #endregion
    }
}
