/*
 * Abstract base view model for pages that log, edit or delete one kind of child event, typed by T,
 * stored inside a per-day record for a child. The constructor starts four independent background
 * loads: the child's birth date as the earliest pickable date, a blob read token, the account's
 * active children, and the "last event" text. It also subscribes to selected-child changes.
 * Initialize chooses edit mode or new mode. Save and delete fetch the active profile and the
 * affected day records, let the subclass hooks change them, then persist and sync in a monitored
 * background task while the page navigates back right away.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.Common.Images;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using Serilog;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Database.LiteDB;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation;
using VelriVik.Storage.BlobStorage;
using Xamarin.Forms;
using ProjectHermes.Resources;
using ProjectHermes.Common.Representations;
using ProjectHermes.Infrastructure.ExtensionMethods;

namespace ProjectHermes.Features.SubEvents.Common
{
    public abstract class BaseChildEventViewModel<T> : BasePageViewModel
        where T : BaseRepresentation
    {
        /// <summary>
        /// Date and time of day are held separately, both defaulting to local now, and are joined
        /// only in LoggedDateAndTime.
        /// </summary>
        private DateTime _loggedDate = SystemTime.UtcNow.ToLocalTime().Date;
        private TimeSpan _loggedTime = SystemTime.UtcNow.ToLocalTime().TimeOfDay;
        private string _notes = "";
        private ObservableCollection<string> _images = new ObservableCollection<string>();
        private ObservableCollection<Child> _children = new ObservableCollection<Child>();
        /// <summary>
        /// A non-null placeholder, so SelectedChild.ChildId can be read before the children load
        /// replaces it.
        /// </summary>
        private Child _selectedChild = new Child();
        /// <summary>
        /// Starts at today and is replaced by the child's date of birth once that lookup finishes.
        /// </summary>
        private DateTime _minimumDate = SystemTime.UtcNow.ToLocalTime().Date;
        
        private  string _sasToken = "";
        private string _lastEventDate = "";
        private string _saveButtonText = MobileResources.Save;

        private readonly IChildRepository _childRepository;

        private protected readonly IPreferencesService PreferencesService;
        private protected readonly IUserDialogs UserDialog;
        private protected readonly IDailyChildEventRepository DailyChildEventRepository;
        private protected readonly ILocalNotificationScheduler LocalNotificationScheduler;
        
        private readonly IClientSyncService _clientSyncService;
        private readonly IReviewService _reviewService;
        private readonly IMessagingCenter _messagingCenter;
        private readonly IProfileRepository _profileRepository;

        /// <summary>
        /// Captured once at construction, so update and delete still find the event's original day
        /// record after the user picks another child.
        /// </summary>
        private readonly string _originalChildId;
        /// <summary>
        /// True while a background save, update or delete runs; the save, delete and image-added
        /// commands read it in their can-execute checks.
        /// </summary>
        private bool _isProcessing;

        protected abstract void InitializeExistingEvent(T existingEvent);
        /// <summary>
        /// Subclass hooks put T into, take it out of, or change it within the given day record; the
        /// base class persists that record afterwards.
        /// </summary>
        protected abstract void AddEvent(DailyChildEvent dailyChildEvent, Profile profile);
        protected abstract void DeleteEvent(DailyChildEvent dailyChildEvent, Profile profile);
        protected abstract void UpdateEvent(DailyChildEvent dailyChildEvent, Profile profile);
        
        /// <summary>
        /// Date of the event being edited, used to find the day record it currently lives in.
        /// </summary>
        protected abstract DateTime DetermineExistingEventDate { get; }
        protected abstract string LastEventAgoText { get; }
        protected abstract string LastEventNowText { get; }
        protected abstract Task<bool> DeleteConfirmation { get; }

        /// <summary>
        /// Adds the time of day to the date's midnight and marks the result Local, so the
        /// conversion to DateTimeOffset uses the local offset; for example, a LoggedTime of 14:30
        /// gives that date at 14:30 local time.
        /// </summary>
        protected DateTimeOffset LoggedDateAndTime => DateTime.SpecifyKind(LoggedDate.Date + LoggedTime, DateTimeKind.Local);

        public virtual DateTime LoggedDate
        {
            get => _loggedDate;
            set
            {
                if (DateTime.Equals(_loggedDate, value)) return;
                _loggedDate = value;
                
                // LoggedDateAndTime is derived from this value, so it is announced as changed too.
                RaisePropertyChanged(nameof(LoggedDateAndTime));
                RaisePropertyChanged(nameof(LoggedDate));
            }
        }

        public virtual TimeSpan LoggedTime
        {
            get => _loggedTime;
            set
            {
                if (TimeSpan.Equals(_loggedTime, value)) return;
                _loggedTime = value;
                
                // Same as for LoggedDate: the combined value depends on this one.
                RaisePropertyChanged(nameof(LoggedDateAndTime));
                RaisePropertyChanged(nameof(LoggedTime));
            }
        }
        
        public string Notes
        {
            get => _notes;
            set
            {
                if (string.Equals(_notes, value)) return;
                _notes = value;
                RaisePropertyChanged(nameof(Notes));
            }
        }

        public ObservableCollection<string> Images
        {
            get => _images;
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check;
                // assigning a new collection with the same contents still raises the notification.
                if (Equals(Images, value)) return;
                _images = value;
                RaisePropertyChanged(nameof(Images));
            }
        }

        public T ExistingEvent { get; set; }

        public ObservableCollection<Child> Children
        {
            get => _children;
            set
            {
                if (Equals(Children, value)) return;
                _children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        public Child SelectedChild
        {
            get => _selectedChild;
            set
            {
                if (Equals(_selectedChild, value)) return;
                _selectedChild = value;
                RaisePropertyChanged(nameof(SelectedChild));
            }
        }
        
        public DateTime MinimumDate
        {
            get => _minimumDate;
            set
            {
                if (DateTime.Equals(_minimumDate, value)) return;
                _minimumDate = value;
                RaisePropertyChanged(nameof(MinimumDate));
            }
        }

        /// <summary>
        /// Edit mode depends only on whether Initialize received an existing event.
        /// </summary>
        public bool IsEditing => ExistingEvent != null;

        public string SASToken
        {
            get => _sasToken;
            set
            {
                if (string.Equals(_sasToken, value)) return;
                _sasToken = value;
                
                // Images is announced with the token so anything bound to Images re-evaluates once
                // the token arrives.
                RaisePropertyChanged(nameof(Images));
                RaisePropertyChanged(nameof(SASToken));
            }
        }

        public string LastEventDate
        {
            get => _lastEventDate;
            set
            {
                if (string.Equals(_lastEventDate, value)) return;
                _lastEventDate = value;
                RaisePropertyChanged(nameof(LastEventDate));
            }
        }

        public string SaveButtonText
        {
            get => _saveButtonText;
            set
            {
                if (string.Equals(_saveButtonText, value)) return;
                _saveButtonText = value;
                RaisePropertyChanged(nameof(SaveButtonText));
            }
        }

        /// <summary>
        /// Each read builds a new command whose can-execute check reads _isProcessing at that
        /// moment.
        /// </summary>
        [DoNotNotify] public ICommand SaveEventCommand =>
            AwaitCommand.Create(SaveEvent, _ => !_isProcessing);

        [DoNotNotify] public ICommand DeleteEventCommand =>
            AwaitCommand.Create(DeleteEvent, _ => !_isProcessing);

        /// <summary>
        /// The full image list and the tapped item go to the viewer modal as one tuple; a list it
        /// returns comes back through OnNavigatedBackTo.
        /// </summary>
        [DoNotNotify] public ICommand ImageTappedCommand => AwaitCommand.Create((string selectedImage) =>
            NavigationService.NavigateToModal<ImageViewerViewModel>((Images, selectedImage)));

        [DoNotNotify] public ICommand ImageAddedCommand => AwaitCommand.Create((string imageUrl) =>
            Images.Add(imageUrl), _ => !_isProcessing);

        protected BaseChildEventViewModel(INavigationService navigationService,
            IUserDialogs userDialogs,
            IBlobSignatureApiService blobSignatureApiService,
            IDailyChildEventRepository dailyChildEventRepository,
            IPreferencesService preferencesService,
            IChildRepository childRepository,
            IProfileRepository profileRepository,
            ILocalNotificationScheduler localNotificationScheduler,
            IClientSyncService clientSyncService,
            IReviewService reviewService,
            IMessagingCenter messagingCenter) : base(navigationService)
        {
            UserDialog = userDialogs;
            DailyChildEventRepository = dailyChildEventRepository;
            PreferencesService = preferencesService;
            LocalNotificationScheduler = localNotificationScheduler;
            _childRepository = childRepository;
            _profileRepository = profileRepository;
            _clientSyncService = clientSyncService;
            _reviewService = reviewService;
            _messagingCenter = messagingCenter;

            // Taken from preferences before any background load runs.
            _originalChildId = PreferencesService.SelectedChildId;

            // These tasks run without a set order between them; UpdateLoggedDates runs only after
            // MinimumDate has been set.
            TaskMonitor.Create(async () =>
            {
                MinimumDate = (await _childRepository.RetrieveChild(PreferencesService.SelectedChildId)).DateOfBirth;
                UpdateLoggedDates();
            });

            TaskMonitor.Create(async () =>
            {
                var sas = await blobSignatureApiService.GetBlobReadAccessSignature(BlobContainerType.Profile);
                SASToken = sas;
            });

            TaskMonitor.Create(async () =>
            {
                var children = await _childRepository.RetrieveActiveChildrenForAccount(PreferencesService.ActiveAccountId);
                Children = new ObservableCollection<Child>(children);

                // Falls back to the first child when the preferred id is not among the active
                // children, and to null when the list is empty.
                SelectedChild = Children.FirstOrDefault(x => x.ChildId == PreferencesService.SelectedChildId) ??
                                Children.FirstOrDefault();
            });
            
            TaskMonitor.Create(async () =>
            {
                var date = await DailyChildEventRepository.RetrieveLastCompletedSubEventDate<T>(
                    PreferencesService.SelectedChildId);

                // DateTimeOffset.MinValue means no earlier event, which gives empty text. A
                // readable duration equal to the "now" resource selects LastEventNowText; any
                // other duration is formatted into LastEventAgoText.
                LastEventDate = date != DateTimeOffset.MinValue
                    ? date.LocalDateTime.ToReadableDuration() != MobileResources.Now
                        ? string.Format(LastEventAgoText, date.LocalDateTime.ToReadableDuration())
                        : LastEventNowText
                    : "";
            }); 
            
            RegisterMessageSubscriptions();
        }

        protected virtual void InitializeNewEvent()
        {
        }

        /// <summary>
        /// An event handed over by navigation opens for editing with its values; anything else
        /// starts a new one.
        /// </summary>
        public override void Initialize(object data)
        {
            // Only a T passed as navigation data puts the page in edit mode.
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

        public override Task OnNavigatedBackTo(object result)
        {
            // A list of strings returned by a child page replaces the whole image collection.
            if (result is IEnumerable<string> selectedImage)
            {
                Images = new ObservableCollection<string>(selectedImage);
            }

            // The selected child is re-read from preferences in case another page changed it.
            SelectedChild = Children.FirstOrDefault(x => x.ChildId == PreferencesService.SelectedChildId) ??
                            Children.FirstOrDefault();

            return Task.CompletedTask;
        }

        private async Task SaveEvent()
        {
            // If validation fails, the page stays open and nothing is saved.
            if (!ValidationHelper.IsValid(this)) return;

            if (IsEditing) UpdateEvent();
            else CreateEvent();

            // CreateEvent and UpdateEvent only start background tasks, so the page leaves before
            // persistence and sync finish.
            await NavigationService.NavigateBack(true);
        }

        protected virtual void CreateEvent()
        {
            // Guards against being called directly while editing; SaveEvent routes edits to
            // UpdateEvent.
            if (IsEditing) return;

            TaskMonitor.Create(async () =>
            {
                _isProcessing = true;
                Log.Information("Child Event - Saved {EventType}", typeof(T).Name);
                
                var profileTask = _profileRepository.RetrieveActiveProfile();
                var dailyEventTask = DailyChildEventRepository.RetrieveDailyEvent(LoggedDate.Date, SelectedChild.ChildId);
                // Profile and day record load in parallel; because of ConfigureAwait(false), the
                // rest of the task may continue off the UI thread.
                await Task.WhenAll(profileTask, dailyEventTask).ConfigureAwait(false);
                
                AddEvent(dailyEventTask.Result, profileTask.Result);
                
                await DailyChildEventRepository.CreateOrUpdate(dailyEventTask.Result).ConfigureAwait(false);
                await _clientSyncService.SyncClient($"Create Event - {typeof(T).Name}").ConfigureAwait(false);
                _isProcessing = false;
            });
            
            // The review counter goes up as soon as the task starts, not after the save succeeds.
            _reviewService.IncrementEventCounter();
        }

        protected virtual void UpdateEvent()
        {
            if (!IsEditing) return;

            TaskMonitor.Create(async () =>
            {
                _isProcessing = true;
                Log.Information("Child Event - Updated {EventType}", typeof(T).Name);
                
                var profileTask = _profileRepository.RetrieveActiveProfile();
                // The old day record is found by the event's original date and child, and the
                // target record by the current picker values.
                var oldChildEventTask = DailyChildEventRepository.RetrieveDailyEvent(DetermineExistingEventDate.Date, _originalChildId);
                var newChildEventTask = DailyChildEventRepository.RetrieveDailyEvent(LoggedDate.Date, SelectedChild.ChildId);
                
                await Task.WhenAll(profileTask, oldChildEventTask, newChildEventTask).ConfigureAwait(false);
                
                // The original day record is always written back; the target record is added only
                // when the event moves.
                var dailyChildEvents = new List<DailyChildEvent>{oldChildEventTask.Result};

                // Different ids mean the date or the child changed. For example, moving an event
                // to the next day removes it from the old day's record, adds it to the new one,
                // and saves both records. Matching ids mean the event is edited in place within
                // one record.
                if (oldChildEventTask.Result.Id != newChildEventTask.Result.Id)
                {
                    DeleteEvent(oldChildEventTask.Result, profileTask.Result);
                    AddEvent(newChildEventTask.Result, profileTask.Result);
                    dailyChildEvents.Add(newChildEventTask.Result);
                }
                else
                {
                    UpdateEvent(oldChildEventTask.Result, profileTask.Result);
                }

                await DailyChildEventRepository.CreateOrUpdate(dailyChildEvents).ConfigureAwait(false);
                await _clientSyncService.SyncClient($"Update Event - {typeof(T).Name}").ConfigureAwait(false);
                _isProcessing = false;
            });
        }

        protected virtual async Task DeleteEvent()
        {
            // New events, and existing ones without an id, have nothing stored to delete.
            if (ExistingEvent is null ||
                string.IsNullOrWhiteSpace(ExistingEvent.Id)) return;

            // A false answer from the subclass's confirmation leaves the page open and unchanged.
            if (await DeleteConfirmation)
            {
                TaskMonitor.Create(async () =>
                {
                    _isProcessing = true;
                    Log.Information("Child Event - Deleted {EventType}", typeof(T).Name);
                    
                    var profileTask = _profileRepository.RetrieveActiveProfile();
                    // Uses the original date and child rather than the current pickers, so the
                    // record that actually holds the event is the one changed.
                    var childEventTask = DailyChildEventRepository.RetrieveDailyEvent(DetermineExistingEventDate.Date, _originalChildId);
                    await Task.WhenAll(profileTask, childEventTask).ConfigureAwait(false);

                    DeleteEvent(childEventTask.Result, profileTask.Result);
                    
                    // The day record is saved with the event removed, not deleted as a whole.
                    await DailyChildEventRepository.CreateOrUpdate(childEventTask.Result).ConfigureAwait(false);
                    await _clientSyncService.SyncClient($"Delete Event - {typeof(T).Name}");
                    _isProcessing = false;
                });

                await NavigationService.NavigateBack(true);
            }
        }

        /// <summary>
        /// Hook for subclasses, called once MinimumDate has been loaded in the constructor.
        /// </summary>
        protected virtual void UpdateLoggedDates()
        {
        }

        public override Task OnNavigatedBack()
        {
            // Leaving the page removes the subscription added in the constructor.
            UnregisterMessageSubscriptions();
            return base.OnNavigatedBack();
        }

        private void RegisterMessageSubscriptions()
        {
            // When preferences announce a child change, only MinimumDate is refreshed;
            // SelectedChild and UpdateLoggedDates are left untouched here.
            _messagingCenter.Subscribe<PreferencesService>(this, "SelectedChildChanged", async service =>
            {
                MinimumDate = (await _childRepository.RetrieveChild(PreferencesService.SelectedChildId)).DateOfBirth;
            });
        }

        private void UnregisterMessageSubscriptions()
        {
            // Must use the same sender type and message name as the subscription, or it stays
            // registered.
            _messagingCenter.Unsubscribe<PreferencesService>(this,"SelectedChildChanged");
        }
    }
}
