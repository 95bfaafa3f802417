/*
 * A toolbar view that shows the selected child, cycles through the bound children, and offers
 * reminder, sync and no-internet icons. The bindable properties carry the children and the
 * selected child between the host page and this view. OnChildrenChanged and OnPropertyChanged keep
 * _currentChildIndex in step with that selection, and SwitchProfile advances the index. The view
 * subscribes to connectivity changes and, only when ShowSyncIcon is set, to sync status messages
 * while it is on screen; OnViewDisappeared removes both. The sync icon either runs a manual sync
 * through IClientSyncService or, without premium access, opens the purchase screen.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Acr.UserDialogs;

using DryIoc;

using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Settings.Reminders;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Sync;

using Serilog;

using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static VelriVik.Mobile.Common.Shared.Infrastructure.MVVM.AwaitCommand;

namespace ProjectHermes.Features.Common.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileToolbar : CustomContentView
    {
        /// <summary>
        /// Set during OnSyncIconTapped so a second tap is ignored while the first is still awaiting
        /// dialogs, navigation or the sync.
        /// </summary>
        private bool _isSyncing;

        private readonly IPreferencesService _preferencesService;
        private readonly INavigationService _navigationService;

        /// <summary>
        /// TwoWay, so a child chosen here through SwitchProfile flows back to the binding source.
        /// </summary>
        public static readonly BindableProperty CurrentChildProperty = BindableProperty.Create("CurrentChild", typeof(Child), typeof(ProfileToolbar), null, BindingMode.TwoWay);

        /// <summary>
        /// OnChildrenChanged runs only when the collection instance is replaced, not when items are
        /// added to or removed from it.
        /// </summary>
        public static readonly BindableProperty ChildrenCollectionProperty = BindableProperty.Create("ChildrenCollection", typeof(ObservableCollection<Child>), typeof(ProfileToolbar), null, BindingMode.TwoWay, propertyChanged: OnChildrenChanged);

        public static readonly BindableProperty IsEditingProperty = BindableProperty.Create("IsEditing", typeof(bool), typeof(ProfileToolbar), false, BindingMode.TwoWay);

        public static readonly BindableProperty ShowReminderIconProperty = BindableProperty.Create("ShowReminderIcon", typeof(bool), typeof(ProfileToolbar), false, BindingMode.TwoWay);

        public static readonly BindableProperty ShowSyncIconProperty = BindableProperty.Create("ShowSyncIcon", typeof(bool), typeof(ProfileToolbar), false, BindingMode.TwoWay);

        public static readonly BindableProperty ShowChildInformationProperty = BindableProperty.Create("ShowChildInformation", typeof(bool), typeof(ProfileToolbar), true, BindingMode.TwoWay);

        public static readonly BindableProperty DeleteCommandProperty = BindableProperty.Create("DeleteCommand", typeof(ICommand), typeof(ProfileToolbar), null, BindingMode.TwoWay);

        public static readonly BindableProperty SASTokenProperty = BindableProperty.Create("SASToken", typeof(string), typeof(ProfileToolbar), "", BindingMode.TwoWay);

        /// <summary>
        /// The default is read from Application.Current.Resources when the type is first
        /// initialized, so a "TextColor" resource must already exist at that point.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(ProfileToolbar), Application.Current.Resources["TextColor"], BindingMode.TwoWay);

        public static readonly BindableProperty HasPremiumAccessProperty = BindableProperty.Create("HasPremiumAccess", typeof(bool), typeof(ProfileToolbar), false, BindingMode.TwoWay);

        public Child CurrentChild
        {
            set => SetValue(CurrentChildProperty, value);
            get => (Child)GetValue(CurrentChildProperty);
        }

        public ObservableCollection<Child> ChildrenCollection
        {
            set => SetValue(ChildrenCollectionProperty, value);
            get => (ObservableCollection<Child>)GetValue(ChildrenCollectionProperty);
        }

        public bool IsEditing
        {
            set => SetValue(IsEditingProperty, value);
            get => (bool)GetValue(IsEditingProperty);
        }

        public bool ShowReminderIcon
        {
            set => SetValue(ShowReminderIconProperty, value);
            get => (bool)GetValue(ShowReminderIconProperty);
        }

        public bool ShowChildInformation
        {
            set => SetValue(ShowChildInformationProperty, value);
            get => (bool)GetValue(ShowChildInformationProperty);
        }

        public bool ShowSyncIcon
        {
            set => SetValue(ShowSyncIconProperty, value);
            get => (bool)GetValue(ShowSyncIconProperty);
        }

        public bool HasPremiumAccess
        {
            set => SetValue(HasPremiumAccessProperty, value);
            get => (bool)GetValue(HasPremiumAccessProperty);
        }

        public ICommand DeleteCommand
        {
            set => SetValue(DeleteCommandProperty, value);
            get => (ICommand)GetValue(DeleteCommandProperty);
        }

        public string SASToken
        {
            set => SetValue(SASTokenProperty, value);
            get => (string)GetValue(SASTokenProperty);
        }

        public Color TextColor
        {
            set => SetValue(TextColorProperty, value);
            get => (Color)GetValue(TextColorProperty);
        }

        /// <summary>
        /// This is notified only from OnPropertyChanged when ChildrenCollection changes. For
        /// example, two children with ShowChildInformation true gives true. A null collection makes
        /// the lifted comparison null &gt; 1, which is false.
        /// </summary>
        public bool IsSwitchChildVisible => ChildrenCollection?.Count > 1 && ShowChildInformation;

        public ICommand SwitchProfileCommand { get; set; }

        /// <summary>
        /// -1 means no child is selected. SetChildIndex hides MainGrid while the index is negative.
        /// </summary>
        private int _currentChildIndex = -1;
        public ProfileToolbar()
        {
            InitializeComponent();

            // The tap handler and this command share SwitchProfile, so both cycle the same index.
            SwitchProfileCommand = Create(SwitchProfile);

            _preferencesService = App.Container.Resolve<IPreferencesService>();
            _navigationService = App.Container.Resolve<INavigationService>();

            // This must follow InitializeComponent, because NoInternetIcon is created there.
            UpdateNoInternetIconVisibility();
        }

        /// <summary>
        /// Connectivity is a static event source, so each subscription here is paired with the
        /// unsubscribe in OnViewDisappeared to stop a hidden view from reacting.
        /// </summary>
        protected override void OnViewAppeared()
        {
            Connectivity.ConnectivityChanged += OnConnectivityChanged;

            if (ShowSyncIcon)
            {
                // Messages from ClientSyncService carry the syncing flag, which starts or stops
                // the sync icon animation.
                App.Container.Resolve<IMessagingCenter>().Subscribe<ClientSyncService, bool>(
                    this, "ClientSyncStatusChanged",
                    (service, isSyncing) => PerformSyncButtonAnimation(isSyncing));
            }
        }

        protected override void OnViewDisappeared()
        {
            Connectivity.ConnectivityChanged -= OnConnectivityChanged;

            // The unsubscribe runs even when ShowSyncIcon was false and no subscription was made.
            App.Container.Resolve<IMessagingCenter>()
                .Unsubscribe<ClientSyncService, bool>(this, "ClientSyncStatusChanged");
        }

        private void SetChildIndex(int childIndex)
        {
            _currentChildIndex = childIndex;
            MainGrid.IsVisible = _currentChildIndex >= 0;
        }

        /// <summary>
        /// This runs on each CurrentChild change and copies the new child's position into the
        /// index. If the child is null or not in the collection, the old index stays and MainGrid
        /// visibility is left unchanged.
        /// </summary>
        private void UpdateCurrentChildIndex()
        {
            if (ChildrenCollection != null && ChildrenCollection.Any(x => x.ChildId == CurrentChild?.ChildId))
            {
                _currentChildIndex = ChildrenCollection.IndexOf(ChildrenCollection.First(x => x.ChildId == CurrentChild.ChildId));
            }
        }

        /// <summary>
        /// If the current child is still present in the new collection, the view keeps it and
        /// records its position. Otherwise the first child becomes current at index 0. A null or
        /// empty collection sets the index to -1, which hides MainGrid. For example, if the current
        /// ChildId matches the third item of a new list, the index becomes 2.
        /// </summary>
        private static void OnChildrenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not ProfileToolbar profileToolbar)
            {
                return;
            }

            if (newValue != null
                && newValue is ObservableCollection<Child> childrenCollection
                && childrenCollection.Count > 0)
            {
                if (profileToolbar.CurrentChild != null && childrenCollection.Any(x => x.ChildId == profileToolbar.CurrentChild.ChildId))
                {
                    var childIndex = childrenCollection.IndexOf(childrenCollection.First(x => x.ChildId == profileToolbar.CurrentChild.ChildId));
                    profileToolbar.SetChildIndex(childIndex);

                    return;
                }
                else
                {
                    // Assigning CurrentChild raises OnPropertyChanged and UpdateCurrentChildIndex,
                    // and SetChildIndex then sets the index to 0 along with the grid visibility.
                    profileToolbar.CurrentChild = childrenCollection.First();
                    profileToolbar.SetChildIndex(0);

                    return;
                }
            }

            profileToolbar.SetChildIndex(-1);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            switch (propertyName)
            {
                // Refreshes the computed visibility, since IsSwitchChildVisible depends on the
                // collection count.
                case nameof(ChildrenCollection):
                    OnPropertyChanged(nameof(IsSwitchChildVisible));
                    break;

                case nameof(SASToken):
                    // Re-raising CurrentChild makes bindings on the current child re-read their
                    // values once the token changes.
                    OnPropertyChanged(nameof(CurrentChild));
                    break;

                case nameof(CurrentChild):
                    UpdateCurrentChildIndex();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        private void OnSwitchChildTapped(object sender, EventArgs e)
        {
            SwitchProfile();
            Log.Logger.Information("Profile Toolbar - Switch Child Tapped");
        }

        /// <summary>
        /// With one child or fewer there is nothing to switch to. Otherwise the index moves forward
        /// and wraps around: with three children, index 2 becomes 3, which is not below the count,
        /// so it resets to 0.
        /// </summary>
        private void SwitchProfile()
        {
            if (ChildrenCollection.Count <= 1)
            {
                return;
            }

            _currentChildIndex++;

            if (_currentChildIndex >= ChildrenCollection.Count)
            {
                _currentChildIndex = 0;
            }

            CurrentChild = ChildrenCollection[_currentChildIndex];

            // Storing the chosen ChildId in preferences records the selection beyond this view.
            _preferencesService.SelectedChildId = CurrentChild.ChildId;

            Log.Logger.Information("Profile Toolbar - Profile Switched");
        }

        private async void OnReminderIconTapped(object sender, EventArgs e)
        {
            await _navigationService.NavigateTo<ListRemindersViewModel>(null, true);
            Log.Logger.Information("Profile Toolbar - Reminder Tapped");
        }

        /// <summary>
        /// Without premium access, the tap only opens the purchase screen modally. With premium
        /// access, it checks for internet access and then for a login before it syncs. Each early
        /// return still passes through finally, so _isSyncing is cleared on every path, including
        /// exceptions.
        /// </summary>
        private async void OnSyncIconTapped(object sender, EventArgs e)
        {
            if (_isSyncing)
            {
                return;
            }

            try
            {
                _isSyncing = true;

                if (HasPremiumAccess)
                {
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        await App.Container.Resolve<IUserDialogs>().AlertAsync(
                            MobileResources.NoInternetSync,
                            MobileResources.NoInternetHeader,
                            MobileResources.Okay);

                        return;
                    }

                    var authenticationManager = App.Container.Resolve<IAuthenticationManager>();
                    if (!authenticationManager.IsLoggedIn)
                    {
                        // If the user accepts the prompt, the app opens the login screen. In
                        // either case no sync runs on this tap.
                        if (await App.Container.Resolve<IUserDialogs>().ConfirmAsync(
                            MobileResources.SyncNotLoggedInDetails,
                            MobileResources.SyncNotLoggedInHeader,
                            MobileResources.Yes,
                            MobileResources.No))
                        {
                            await App.Container.Resolve<INavigationService>().NavigateTo<LoginViewModel>(null, true);
                        }

                        return;
                    }

                    Log.Logger.Information("Profile Toolbar - Sync Manually Initiated");

                    var clientSyncService = App.Container.Resolve<IClientSyncService>();
                    await clientSyncService.SyncClient("Manual Sync");
                }
                else
                {
                    await App.Container.Resolve<INavigationService>().NavigateToModal<PurchaseViewModel>(null, true);
                }
            }
            finally
            {
                _isSyncing = false;
            }
        }

        private async void OnNoInternetIconTapped(object sender, EventArgs e)
        {
            await App.Container.Resolve<IUserDialogs>().AlertAsync(
                MobileResources.NoInternetIconDetails,
                MobileResources.NoInternetHeader,
                MobileResources.Okay);
        }

        /// <summary>
        /// Sync status messages can arrive off the UI thread, so both animation calls are sent to
        /// the main thread. Any exception they throw is discarded there.
        /// </summary>
        private void PerformSyncButtonAnimation(bool isSyncing)
        {
            if (isSyncing)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        SyncButton.PlayAnimation();
                    }
                    catch
                    {
                        // ignored
                    }
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        SyncButton.StopAnimation();
                    }
                    catch
                    {
                        // ignored
                    }
                });
            }
        }

        private void UpdateNoInternetIconVisibility()
        {
            // The icon shows for any access level other than full Internet, such as local or
            // constrained access.
            NoInternetIcon.IsVisible = Connectivity.NetworkAccess != NetworkAccess.Internet;
        }

        /// <summary>
        /// On every connectivity event the icon is refreshed, and each event that ends with
        /// Internet access starts a sync, whether or not access was lost before.
        /// </summary>
        private async void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            Log.Logger.Debug("Profile Toolbar - Connectivity Changed");

            UpdateNoInternetIconVisibility();

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await App.Container.Resolve<IClientSyncService>().SyncClient("Connectivity Change");
            }
        }
    }
}
