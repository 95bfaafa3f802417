/*
 * Base view model for a page that logs, edits or deletes one sub-event of type T stored inside a
 * per-day DailyGeneralEvent record. The constructor starts background loads for the earliest
 * logged date, a profile blob read signature, the account's active children and the "last event"
 * caption. Initialize then picks edit or new mode from the navigation data. The save and delete
 * commands fetch the affected day record or records and the active profile, let subclass hooks
 * change them, persist them and sync the client. A shared _isProcessing flag, set by that
 * background work, gates the commands.
 */
#region Imports

using Acr.UserDialogs;
using ProjectHermes.Rest.Services;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Database;
using ProjectHermes.Features.Common.Images;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using Serilog;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.Profile;

#endregion

namespace ProjectHermes.Features.SubEvents.Common
{
    /// <summary>
    /// T is the sub-event representation the derived page edits; an instance of T arriving through
    /// Initialize switches the page into edit mode.
    /// </summary>
    public abstract class BaseGeneralEventViewModel<T> : BasePageViewModel
        where T : BaseRepresentation
    {
        #region Constructors

        protected BaseGeneralEventViewModel(INavigationService navigationService,
            IUserDialogs userDialog,
            IBlobSignatureApiService blobSignatureApiService,
            IDailyGeneralEventRepository dailyGeneralEventRepository,
            IPreferencesService preferencesService,
            IChildRepository childRepository,
            IProfileRepository profileRepository,
            IClientSyncService clientSyncService,
            IReviewService reviewService)
            : base(navigationService)
        {
            UserDialog = userDialog;
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            PreferencesService = preferencesService;
            _profileRepository = profileRepository;
            _clientSyncService = clientSyncService;
            _reviewService = reviewService;

            // None of these TaskMonitor jobs are awaited, so the constructor returns before any of
            // them finish and the properties they fill start at their defaults. MinimumDate is set
            // before UpdateLoggedDates runs, so that hook sees the loaded value.
            TaskMonitor.Create(async () =>
            {
                var date = await dailyGeneralEventRepository.GetMinimumLoggedDate(PreferencesService.ActiveAccountId);
                MinimumDate = date;
                UpdateLoggedDates();
            });
            TaskMonitor.Create(async () =>
            {
                var result = await blobSignatureApiService.GetBlobReadAccessSignature(ProjectHermes.Common.Messages.Enums.BlobContainerType.Profile);
                SASToken = result;
            });
            TaskMonitor.Create(async () =>
            {
                var children = await childRepository.RetrieveActiveChildrenForAccount(PreferencesService.ActiveAccountId);
                Children = new ObservableCollection<Child>(children);
                // This uses the child saved in preferences when it is among the active children,
                // otherwise the first child. If the account has no active children, SelectedChild
                // becomes null.
                SelectedChild = Children.FirstOrDefault(x => x.ChildId == PreferencesService.SelectedChildId) ?? Children.FirstOrDefault();
            });
            TaskMonitor.Create(async () =>
            {
                var date = await _dailyGeneralEventRepository.RetrieveLastCompletedSubEventDate<T>(PreferencesService.ActiveAccountId);
                // DateTimeOffset.MinValue means no completed event exists, and the caption stays
                // empty. Otherwise the subclass's LastEventText receives the readable duration as
                // its single format argument.
                LastEventDate = date != DateTimeOffset.MinValue
                    ? string.Format(LastEventText, date.LocalDateTime.ToReadableDuration())
                    : "";
            });
        }

        #endregion Constructors

        #region Fields

        private protected readonly IPreferencesService PreferencesService;
        private protected readonly IUserDialogs UserDialog;
        /// <summary>
        /// This is set to true at the start of the create, update and delete background jobs and
        /// cleared at their end. The command can-execute predicates read it, so saving, deleting
        /// and adding images are blocked while a job runs.
        /// </summary>
        private bool _isProcessing;

        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        private readonly IClientSyncService _clientSyncService;
        private readonly IReviewService _reviewService;
        private readonly IProfileRepository _profileRepository;

        #endregion Fields

        #region Properties

        /// <summary>
        /// This joins the date part and the time of day as local time. For example, a LoggedDate of
        /// some day at midnight plus a LoggedTime of 14:30 yields that day at 14:30 with the
        /// device's local offset.
        /// </summary>
        protected DateTimeOffset LoggedDateAndTime => DateTime.SpecifyKind(LoggedDate.Date + LoggedTime, DateTimeKind.Local);
        /// <summary>
        /// Both date and time default to the current local clock, read through SystemTime.
        /// </summary>
        private DateTime _loggedDate =
            SystemTime.UtcNow.ToLocalTime().Date;
        public DateTime LoggedDate
        {
            get { return _loggedDate; }
            set
            {
                if (DateTime.Equals(_loggedDate, value))
                {
                    return;
                }
                _loggedDate = value;
                // LoggedDateAndTime is derived from this value, so bindings on it are notified
                // too. The same happens in the LoggedTime setter.
                RaisePropertyChanged(nameof(LoggedDateAndTime));
                RaisePropertyChanged(nameof(LoggedDate));
            }
        }
        private TimeSpan _loggedTime =
            SystemTime.UtcNow.ToLocalTime().TimeOfDay;
        public TimeSpan LoggedTime
        {
            get { return _loggedTime; }
            set
            {
                if (TimeSpan.Equals(_loggedTime, value))
                {
                    return;
                }
                _loggedTime = value;
                RaisePropertyChanged(nameof(LoggedDateAndTime));
                RaisePropertyChanged(nameof(LoggedTime));
            }
        }
        private string _notes = "";
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (string.Equals(_notes, value, StringComparison.Ordinal))
                {
                    return;
                }
                _notes = value;
                RaisePropertyChanged(nameof(Notes));
            }
        }

        private ObservableCollection<string> _images = new ObservableCollection<string>();
        public ObservableCollection<string> Images
        {
            get { return _images; }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check.
                // Assigning a new collection with the same items still raises the change
                // notification.
                if (Equals(_images, value))
                {
                    return;
                }
                _images = value;
                RaisePropertyChanged(nameof(Images));
            }
        }

        public T ExistingEvent { get; set; }
        private ObservableCollection<Child> _children = new ObservableCollection<Child>();
        public ObservableCollection<Child> Children
        {
            get { return _children; }
            set
            {
                if (Equals(Children, value))
                {
                    return;
                }
                _children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        /// <summary>
        /// Starts as an empty Child so bindings have an object before the children load replaces
        /// it.
        /// </summary>
        private Child _selectedChild = new Child();
        public Child SelectedChild
        {
            get { return _selectedChild; }
            set
            {
                if (Equals(_selectedChild, value))
                {
                    return;
                }
                _selectedChild = value;
                RaisePropertyChanged(nameof(SelectedChild));
            }
        }

        /// <summary>
        /// This defaults to today until the repository's earliest logged date arrives from the
        /// constructor job.
        /// </summary>
        private DateTime _minimumDate = SystemTime.UtcNow.ToLocalTime().Date;
        public DateTime MinimumDate
        {
            get { return _minimumDate; }
            set
            {
                if (DateTime.Equals(_minimumDate, value))
                {
                    return;
                }
                _minimumDate = value;
                RaisePropertyChanged(nameof(MinimumDate));
            }
        }

        public bool IsEditing => ExistingEvent != null;

        private string _sasToken = "";
        public string SASToken
        {
            get { return _sasToken; }
            set
            {
                if (string.Equals(_sasToken, value, StringComparison.Ordinal))
                {
                    return;
                }
                _sasToken = value;
                // Images is raised as well so image bindings that append the read signature
                // refresh once the token arrives.
                RaisePropertyChanged(nameof(Images));
                RaisePropertyChanged(nameof(SASToken));
            }
        }

        private string _lastEventDate = "";
        public string LastEventDate
        {
            get => _lastEventDate;
            set
            {
                if (string.Equals(_lastEventDate, value, StringComparison.Ordinal))
                {
                    return;
                }
                _lastEventDate = value;
                RaisePropertyChanged(nameof(LastEventDate));
            }
        }

        private string _saveButtonText = MobileResources.Save;
        public string SaveButtonText
        {
            get { return _saveButtonText; }
            set
            {
                if (string.Equals(_saveButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _saveButtonText = value;
                RaisePropertyChanged(nameof(SaveButtonText));
            }
        }

        /// <summary>
        /// This is called from Initialize so the subclass can copy the existing event's values into
        /// its editable properties.
        /// </summary>
        protected abstract void InitializeExistingEvent(T existingEvent);

        /// <summary>
        /// The add, delete and update hooks change the given day record in memory. The base class
        /// saves it afterwards.
        /// </summary>
        protected abstract void AddEvent(DailyGeneralEvent dailyGeneralEvent, Profile profile);

        protected abstract void DeleteEvent(DailyGeneralEvent dailyGeneralEvent, Profile profile);

        protected abstract void UpdateEvent(DailyGeneralEvent dailyGeneralEvent, Profile profile);

        /// <summary>
        /// This is the day the event was stored on before editing. Update and delete use it to find
        /// the original day record, independent of any new LoggedDate.
        /// </summary>
        protected abstract DateTime DetermineExistingEventDate { get; }

        protected abstract string LastEventText { get; }

        /// <summary>
        /// Each read of this property is awaited by DeleteEvent, and it decides whether deletion
        /// proceeds.
        /// </summary>
        protected abstract Task<bool> DeleteConfirmation { get; }

        #endregion Properties

        #region Commands

        /// <summary>
        /// The command objects are built anew on each property read. Their can-execute checks read
        /// _isProcessing at the moment they are evaluated.
        /// </summary>
        [DoNotNotify] public ICommand SaveEventCommand => AwaitCommand.Create(SaveEvent, o => !_isProcessing);

        [DoNotNotify] public ICommand DeleteEventCommand => AwaitCommand.Create(DeleteEvent, o => !_isProcessing);

        /// <summary>
        /// This opens the image viewer modally with both the current image collection and the
        /// tapped image.
        /// </summary>
        [DoNotNotify] public ICommand ImageTappedCommand =>
            AwaitCommand.Create<string>(selectedImage =>
                NavigationService.NavigateToModal<ImageViewerViewModel>((Images, selectedImage), true));

        /// <summary>
        /// New image URLs are appended to the existing collection, so no Images change notification
        /// is raised; only the collection's own change event fires.
        /// </summary>
        [DoNotNotify] public ICommand ImageAddedCommand => AwaitCommand.Create<string>(imageUrl => Images.Add(imageUrl), o => !_isProcessing);

        #endregion Commands

        #region Public Methods

        /// <summary>
        /// This is a no-op by default; subclasses override it to set defaults for a fresh event.
        /// </summary>
        protected virtual void InitializeNewEvent()
        {
        }

        /// <summary>
        /// An event handed over by navigation opens for editing with its values; anything else
        /// starts a new one.
        /// </summary>
        public override void Initialize(object data)
        {
            if (data is T existingEvent)
            {
                ExistingEvent = existingEvent;
                InitializeExistingEvent(existingEvent);
            }
            else
            {
                InitializeNewEvent();
            }
        }
        #endregion

        #region Overrides

        public override Task OnNavigatedBackTo(object result)
        {
            // Only a string sequence returned from a page, such as the image viewer, replaces
            // Images; any other result leaves the images untouched. The child is then reselected,
            // in case the preferred child changed on another page.
            var images = result as IEnumerable<string>;
            if (images != null)
            {
                Images = new ObservableCollection<string>(images);
            }
            SelectedChild = Children.FirstOrDefault(x =>
                x.ChildId == PreferencesService.SelectedChildId) ?? Children.FirstOrDefault();
            return Task.CompletedTask;
        }

        #endregion

        #region Private Methods

        private async Task SaveEvent()
        {
            // When validation fails, the page stays open and nothing is persisted.
            if (!ValidationHelper.IsValid(this))
            {
                return;
            }
            if (IsEditing)
            {
                UpdateEvent();
            }
            else
            {
                CreateEvent();
            }
            // Navigation back happens right after the background job is scheduled, so persisting
            // and syncing continue after the page has closed.
            await NavigationService.NavigateBack(true);
        }

        protected virtual void CreateEvent()
        {
            // The guard keeps CreateEvent from adding a duplicate when the page is editing an
            // existing event.
            if (IsEditing)
            {
                return;
            }

            Log.Information("General Event - Created {EventType}", typeof(T));
            TaskMonitor.Create(async () =>
            {
                _isProcessing = true;
                var profileTask = _profileRepository.RetrieveActiveProfile();
                var dailyEventTask = _dailyGeneralEventRepository.RetrieveGeneralEvent(PreferencesService.ActiveAccountId, LoggedDate.Date);
                // Profile and day record load in parallel. Because of ConfigureAwait(false),
                // AddEvent and the steps after it may run off the UI thread.
                await Task.WhenAll(dailyEventTask, profileTask).ConfigureAwait(false);
                // AddEvent changes the fetched day record in place before that same object is
                // written back.
                AddEvent(dailyEventTask.Result, profileTask.Result);
                var addEventTask = _dailyGeneralEventRepository.CreateOrUpdate(dailyEventTask.Result);
                var localNotificationTask = ShowImmediateLocalNotification();
                await Task.WhenAll(addEventTask, localNotificationTask).ConfigureAwait(false);
                // Sync runs only after the local write and the notification task have finished, so
                // it picks up the new record.
                await _clientSyncService.SyncClient("Create Event - " + typeof(T).Name);
                _isProcessing = false;
            });
            // The review counter is incremented immediately, before the background save completes
            // and whatever its outcome.
            _reviewService.IncrementEventCounter();
        }

        protected virtual void UpdateEvent()
        {
            if (!IsEditing)
            {
                return;
            }

            Log.Information("General Event - Updated {EventType}", typeof(T));
            TaskMonitor.Create(async () =>
            {
                _isProcessing = true;
                var profileTask = _profileRepository.RetrieveActiveProfile();
                // Two day records are loaded: the one for the event's original date and the one
                // for the possibly changed LoggedDate.
                var oldGeneralEventTask = _dailyGeneralEventRepository.RetrieveGeneralEvent(PreferencesService.ActiveAccountId, DetermineExistingEventDate.Date);
                var newGeneralEventTask = _dailyGeneralEventRepository.RetrieveGeneralEvent(PreferencesService.ActiveAccountId, LoggedDate.Date);
                await Task.WhenAll(profileTask, oldGeneralEventTask, newGeneralEventTask).ConfigureAwait(false);

                var events = new List<DailyGeneralEvent> { oldGeneralEventTask.Result };
                // Different Ids mean the event moved to another day. It is removed from the old
                // record and added to the new one, and both records are saved. With equal Ids it
                // is updated in place, and only the old record, which is the same day, is saved.
                if (oldGeneralEventTask.Result.Id != newGeneralEventTask.Result.Id)
                {
                    DeleteEvent(oldGeneralEventTask.Result, profileTask.Result);
                    AddEvent(newGeneralEventTask.Result, profileTask.Result);
                    events.Add(newGeneralEventTask.Result);
                }
                else
                {
                    UpdateEvent(oldGeneralEventTask.Result, profileTask.Result);
                }

                var upsertEventTask = _dailyGeneralEventRepository.CreateOrUpdate(events);
                var localNotificationTask = ShowImmediateLocalNotification();
                await Task.WhenAll(upsertEventTask, localNotificationTask).ConfigureAwait(false);
                await _clientSyncService.SyncClient("Update Event - " + typeof(T).Name);
                _isProcessing = false;
            });
        }

        protected virtual async Task DeleteEvent()
        {
            // There is nothing to delete for a new event, or for an existing one without an Id.
            if (ExistingEvent == null || string.IsNullOrWhiteSpace(ExistingEvent.Id))
            {
                return;
            }
            var result = await DeleteConfirmation;
              // A declined confirmation leaves the page open and the data unchanged.
              if (result)
              {
                Log.Information("General Event - Deleted {EventType}", typeof(T));
                TaskMonitor.Create(async () =>
                {
                    _isProcessing = true;
                    var profileTask = _profileRepository.RetrieveActiveProfile();
                    var generalEventTask = _dailyGeneralEventRepository.RetrieveGeneralEvent(PreferencesService.ActiveAccountId, DetermineExistingEventDate.Date);
                    await Task.WhenAll(profileTask, generalEventTask).ConfigureAwait(false);
                    // The sub-event is removed from its original day's record, and the whole
                    // record is then written back rather than deleted.
                    DeleteEvent(generalEventTask.Result, profileTask.Result);
                    await _dailyGeneralEventRepository.CreateOrUpdate(generalEventTask.Result).ConfigureAwait(false);
                    await _clientSyncService.SyncClient("Delete Event - " + typeof(T).Name);
                    _isProcessing = false;
                });
                // The page closes right after scheduling, while deletion and sync continue in the
                // background.
                await NavigationService.NavigateBack(true);
            }
        }

        /// <summary>
        /// This runs after MinimumDate loads; subclasses can override it to adjust their dates
        /// against that minimum.
        /// </summary>
        protected virtual void UpdateLoggedDates()
        {
        }

        /// <summary>
        /// Returns a completed task by default. The create and update jobs await it alongside the
        /// repository write.
        /// </summary>
        protected virtual Task ShowImmediateLocalNotification()
        {
            return Task.CompletedTask;
        }

        #endregion
    }
}
