using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Sources;
using System.Windows.Input;
using Acr.UserDialogs;
using DryIoc;
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using ProjectHermes.Database;
using ProjectHermes.Features.Common;
using ProjectHermes.Features.Home.Summary;
using ProjectHermes.Features.InAppPurchases.Managers;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Settings.WhatsNew;
using ProjectHermes.Infrastructure.ExtensionMethods;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using Serilog;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Child = ProjectHermes.Common.Representations.Child.Child;

namespace ProjectHermes.Features.Home
{
    /// <summary>
    /// Home screen state. Three loads start in the constructor and finish in any order: profile and
    /// premium status, the image read token, and the children. Bindings must cope with the default
    /// empty child, the empty token and an empty child list until those loads finish.
    /// </summary>
    public class HomeViewModel : BasePageViewModel
    {
        #region Fields
        
        private readonly IUserDialogs _userDialogs;
        private readonly IChildRepository _childRepository;
        private readonly IPreferencesService _preferencesService;
        private readonly Lazy<IReviewService> _reviewService;
        private readonly IMessagingCenter _messagingCenter;
        private readonly IProfileRepository _profileRepository;
        private readonly IAuthenticationManager _authenticationManager;

        private bool _shownWhatsNewScreen;
        private ObservableCollection<Child> _children = new ObservableCollection<Child>();
        private int _selectedViewModelIndex;
        private IList<BindingObject> _subEvents;
        private Child _selectedChild = new Child();
        private string _sasToken = "";
        private bool _hasPremiumAccess;
        private bool _isNewEventSelectionOpen;
        private bool _isLoggedOut;

        #endregion

        #region Properties

        /// <summary>
        /// The index of the selected view model
        /// </summary>
        public int SelectedViewModelIndex
        {
            // Tab index of the home pages. 0 is the first tab, which the Android back button
            // returns to before it lets the page close.
            get => _selectedViewModelIndex;
            set
            {
                if (_selectedViewModelIndex == value)
                    return;

                _selectedViewModelIndex = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The children of the account
        /// </summary>
        public ObservableCollection<Child> Children 
        { 
            get => _children; 
            set
            {
                // Reference equality on the collection, so a new collection always notifies even
                // when its contents are unchanged. LoadChildren relies on this to refresh the
                // list.
                if (Equals(Children, value))
                    return;

                _children = value;
                RaisePropertyChanged();
            }
        }
        
        /// <summary>
        /// The different types of sub-events that can be selected from
        /// </summary>
        public IList<BindingObject> SubEvents
        {
            get => _subEvents; 
            set
            {
                if (Equals(SubEvents, value)) 
                    return;

                _subEvents = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The selected child
        /// </summary>
        public Child SelectedChild
        {
            get => _selectedChild;
            set
            {
                // Equality here depends on Child's Equals. If Child uses reference equality, a
                // reloaded child with the same id is a new object and still raises a change.
                if(Equals(_selectedChild, value))
                    return;

                _selectedChild = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The sas token for azure communication
        /// </summary>
        public string SASToken
        {
            get => _sasToken;
            set
            {
                // An ordinal compare, so the token only notifies when it actually changes from the
                // initial empty string.
                if (string.Equals(_sasToken, value))
                    return;

                _sasToken = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets if the account has premium access
        /// </summary>
        public bool HasPremiumAccess
        {
            get => _hasPremiumAccess;
            set
            {
                if (_hasPremiumAccess == value)
                    return;

                _hasPremiumAccess = value;
                RaisePropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets if the new event selection pane is open
        /// </summary>
        public bool IsNewEventSelectionOpen
        {
            get => _isNewEventSelectionOpen;
            set
            {
                if (_isNewEventSelectionOpen == value)
                    return;

                _isNewEventSelectionOpen = value;
                RaisePropertyChanged();
            }
        }
        
        /// <summary>
        /// Gets if the account is logged out
        /// </summary>
        public bool IsLoggedOut
        {
            get => _isLoggedOut;
            set
            {
                if (_isLoggedOut == value)
                    return;

                _isLoggedOut = value;
                RaisePropertyChanged();
            }
        }
        
        /// <summary>
        /// The Ad unit id to use for the ad control
        /// </summary>
        public string AdUnitId => DeviceInfo.Platform == DevicePlatform.iOS
            ? "YOUR_IOS_AD_UNIT_ID" // iOS
            : "YOUR_ANDROID_AD_UNIT_ID"; // Android

        /// <summary>
        /// The command to show the sub-event popup
        /// </summary>
        [DoNotNotify]
        public ICommand ShowSubEventPopupCommand => AwaitCommand.Create(ShowSubEventPopup);
        
        /// <summary>
        /// The command to create a new sub-event
        /// </summary>
        [DoNotNotify]
        public ICommand CreateSubEventCommand => AwaitCommand.Create<Type>(async type =>
        {
            await NavigationService.NavigateToNewSubEvent(type);
        });
        
        #endregion

        #region Constructor
        
        /// <summary>
        /// Subscriptions are registered before the background loads start, so a change message sent
        /// during loading still triggers a reload.
        /// </summary>
        public HomeViewModel(INavigationService navigationService,
                             IUserDialogs userDialogs,
                             IBlobSignatureApiService blobSignatureApiService,
                             IChildRepository childRepository,
                             IPreferencesService preferencesService,
                             Lazy<IReviewService> reviewService,
                             IMessagingCenter messagingCenter,
                             IProfileRepository profileRepository,
                             IAuthenticationManager authenticationManager) 
                : base(navigationService)
        {
            _userDialogs = userDialogs;
            _childRepository = childRepository;
            _preferencesService = preferencesService;
            _reviewService = reviewService;
            _messagingCenter = messagingCenter;
            _profileRepository = profileRepository;
            _authenticationManager = authenticationManager;

            RegisterMessengerSubscriptions();
            
            // Load the profile information
            // Done as a task as this can take some time to complete
            TaskMonitor.Create(async () =>
            {
                // Load the profile information
                await LoadProfileInformation();
                
                // Tell the advert control to load
                _messagingCenter.Send(this, "LoadAdvertControl");
            });
            
            // Load the sas token
            // Done as a task as this can take some time to complete
            TaskMonitor.Create(async () =>
            {
                // Load the sas token
                var sasToken = await blobSignatureApiService.GetBlobReadAccessSignature(BlobContainerType.Profile);
                
                // Store the result
                SASToken = sasToken;
            });
            
            // Load the children
            // Done as a task as this can take some time to complete
            TaskMonitor.Create(async () =>
            {
                // Load the children
                await LoadChildren();
            });

            // Add the sub-events available
            SubEvents = new List<BindingObject>
            {
                new BindingObject(typeof(HeadCircumferenceEvent)),
                new BindingObject(typeof(HeightEvent)),
                new BindingObject(typeof(WeightEvent)),
                new BindingObject(typeof(MedicineEvent)),
                new BindingObject(typeof(TemperatureEvent)),
                new BindingObject(typeof(FeedingEvent)),
                new BindingObject(typeof(BathEvent)),
                new BindingObject(typeof(PumpEvent)),
                new BindingObject(typeof(BreastFeedEvent)),
                new BindingObject(typeof(DiaperEvent)),
                new BindingObject(typeof(BottleEvent)),
                new BindingObject(typeof(SleepEvent))
            };
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Registers the messenger subscriptions
        /// </summary>
        private void RegisterMessengerSubscriptions()
        {
            // Subscribe to selected child changes
            _messagingCenter.Subscribe<PreferencesService>(this, "SelectedChildChanged", service =>
            {
                // Change the selected child
                SelectedChild = Children.FirstOrDefault(x => x.ChildId == _preferencesService.SelectedChildId)
                                ?? Children.FirstOrDefault();
            });
            
            // Subscribe to profile updates
            _messagingCenter.Subscribe<ProfileRepository>(this, "ProfileUpdated", async service =>
            {
                // Premium and login state are recomputed from the stored profile on every profile
                // update.
                await LoadProfileInformation();
            });

            // Subscribe to children changes
            _messagingCenter.Subscribe<ChildRepository>(this, "ChildrenModified", async service =>
            {
                // Reload the children
                await LoadChildren();
            });

            // Lets the summary tab switch the home tabs by index; the index is stored as sent,
            // with no range check here.
            _messagingCenter.Subscribe<SummaryViewModel, int>(this, "ChangeCurrentTab", (model, index) =>
            {
                SelectedViewModelIndex = index;
            });

            // Only the finished state (false) triggers a reload. Syncing may have added or removed
            // children, so the list and selection are rebuilt.
            _messagingCenter.Subscribe<ClientSyncService, bool>(this, "ClientSyncStatusChanged", ProcessSyncChanges);
            
            // The same message name arrives from two senders, so a separate subscription is needed
            // for each sender type. Both must also be unsubscribed.
            _messagingCenter.Subscribe<InAppPurchaseManager>(this, "AccountUpgraded", async service =>
            {
                await LoadProfileInformation();
            });
            
            // Second sender of "AccountUpgraded". Without this subscription, upgrades reported by
            // the identity sync would not refresh premium status.
            _messagingCenter.Subscribe<IdentityProviderSyncService>(this, "AccountUpgraded", async service =>
            {
                await LoadProfileInformation();
            });
            
            // Children are reloaded before the profile because a new login can change the active
            // account id the children query uses.
            _messagingCenter.Subscribe<LoginViewModel>(this, "LoginChanged", async viewModel =>
            {
                // Reload the children
                await LoadChildren();
                
                // Load the profile information
                await LoadProfileInformation();
            });
        }

        /// <summary>
        /// Unregisters the messenger subscriptions
        /// </summary>
        private void UnregisterMessengerSubscriptions()
        {
            // Each unsubscribe must match its subscribe exactly in sender type, argument type and
            // message name, or the handler stays registered and keeps this view model alive.
            _messagingCenter.Unsubscribe<PreferencesService>(this, "SelectedChildChanged");
            _messagingCenter.Unsubscribe<ProfileRepository>(this, "ProfileUpdated");
            _messagingCenter.Unsubscribe<ChildRepository>(this, "ChildrenModified");
            _messagingCenter.Unsubscribe<SummaryViewModel, int>(this, "ChangeCurrentTab");
            _messagingCenter.Unsubscribe<ClientSyncService, bool>(this, "ClientSyncStatusChanged");
            _messagingCenter.Unsubscribe<LoginViewModel>(this, "LoginChanged");
            _messagingCenter.Unsubscribe<InAppPurchaseManager>(this, "AccountUpgraded");
            _messagingCenter.Unsubscribe<IdentityProviderSyncService>(this, "AccountUpgraded");
        }
        
        /// <summary>
        /// Loads the profile information
        /// </summary>
        private async Task LoadProfileInformation()
        {
            // Get the existing profile in the database
            var profile = await _profileRepository.RetrieveActiveProfile();

            // Store if the account has premium access or not
            HasPremiumAccess = profile?.HasPremiumAccess ?? false;

            // Check if the account has been logged out
            IsLoggedOut = HasPremiumAccess && !_authenticationManager.IsLoggedIn;
        }

        /// <summary>
        /// Loads the children for the account
        /// </summary>
        private async Task LoadChildren()
        {
            // Get the children
            var children = await _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);
            
            // Turn it into an observable collection
            Children = new ObservableCollection<Child>(children);
            
            // Select the child based on the preferences
            SelectedChild = Children.FirstOrDefault(x => x.ChildId == _preferencesService.SelectedChildId)
                            ?? Children.FirstOrDefault();
        }

        /// <summary>
        /// Shows the sub-event popup
        /// </summary>
        private async Task ShowSubEventPopup()
        {
            // Check if there are any available children
            if (!Children.IsNullOrEmpty())
            {
                // Show the pane
                IsNewEventSelectionOpen = true;
                // Returns here so the no-children alert only appears when the list is empty.
                return;
            }
            
            // Alert the user that there are no children avaialble
            await _userDialogs.AlertAsync(MobileResources.NoChildrenActivityLogDetails, MobileResources.NoChildrenHeader, MobileResources.Okay);
        }

        /// <summary>
        /// Handles when the client sync service has finished syncing
        /// </summary>
        /// <param name="service">The service that finished syncing</param>
        /// <param name="isSyncing">Flag indicating if the task is finished</param>
        private async void ProcessSyncChanges(ClientSyncService service, bool isSyncing)
        {
            // Check if we are done syncing
            if (isSyncing == false)
            {
                // Load the children again
                await LoadChildren();
            }
        }

        /// <summary>
        /// Shows the what's new screen if needed
        /// </summary>
        private async Task ShowWhatsNewScreen()
        {
            // Check if there was a previous version
            if (string.IsNullOrEmpty(VersionTracking.PreviousVersion))
                return;
            
            // Get the current version
            var currentVersion = new Version(VersionTracking.CurrentVersion);
            
            // Get the previous version
            var previousVersion = new Version(VersionTracking.PreviousVersion);

            // Check if it's the first launch for this version
            // Check if the current build is a major version increase
            if (new Version(currentVersion.Major, currentVersion.Minor) > new Version(previousVersion.Major, previousVersion.Minor) && 
                VersionTracking.IsFirstLaunchForCurrentVersion &&
                _shownWhatsNewScreen == false)
            {
                // Set before navigating so that a second ViewIsAppearing during the modal push
                // cannot open the what's new screen twice in the same session.
                _shownWhatsNewScreen = true;

                // Navigate to the new screen
                await NavigationService.NavigateToModal<WhatsNewViewModel>(true);
            }
        }

        #endregion

        #region Overrides of BasePageViewModel

        /// <inheritdoc />
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            // Show what's new screen if needed
            await ShowWhatsNewScreen();
        }

        #endregion

        #region Overrides of BasePageViewModel

        /// <inheritdoc />
        public override async Task OnNavigatedBackTo(object result)
        {
            // Called each time the user comes back to home from another page. The review service
            // is lazy, so it is only resolved on the first return.
            await _reviewService.Value.AttemptShowReviewPrompt();
        }

        #endregion
        
        #region Overrides of ViewModelBase

        /// <inheritdoc />
        public override Task OnNavigatedBack()
        {
            // Unregister the messengers
            UnregisterMessengerSubscriptions();
            
            // Subscriptions are released here because the page is leaving the stack. Keeping them
            // would let MessagingCenter call into a dead view model.
            return Task.CompletedTask;
        }
        
        #endregion
        
        #region Overrides of BasePageViewModel

        /// <inheritdoc />
        protected override bool OnAndroidBackButtonPressed()
        {
            // Check if we are not on the first tab
            if (SelectedViewModelIndex != 0)
            {
                // Change to the first tab
                SelectedViewModelIndex = 0;
                
                // Stop any more back button pressed functions
                return true;
            }
            
            // Unregister the messengers
            UnregisterMessengerSubscriptions();

            // Returning false lets the system handle the back press and close the page. The
            // unsubscribe runs first because this view model will not receive OnNavigatedBack in
            // that case.
            return false;
        }

        #endregion
    }
}
