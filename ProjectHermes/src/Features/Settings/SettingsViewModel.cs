/*
 * Backs the settings screen. It exposes unit-of-measure pickers, theme, language, account status
 * and navigation commands, and writes each picker choice straight into the preferences service.
 * The constructor starts an asynchronous load of the active profile and children. The same load
 * reruns when a login, upgrade, profile or children message arrives, once
 * RegisterMessageSubscriptions has been called. Initialize fills each unit list from enum
 * descriptions and then sets its selected index, and that setter writes the preference back;
 * account fields are assigned on the main thread when the load finishes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Features.Children;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Features.InAppPurchases.Managers;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Settings.ExportData;
using ProjectHermes.Features.Settings.Language;
using ProjectHermes.Features.Settings.LinkAccount;
using ProjectHermes.Features.Settings.Reminders;
using ProjectHermes.Features.Settings.WhatsNew;
using ProjectHermes.Resources;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Common;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Common.Shared.Helpers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.Settings
{
    /// <summary>
    /// View model with no unit lists or selections filled until Initialize runs; account fields
    /// stay at their initial values until the first background load completes.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Each list holds the description strings of one unit enum, and a selected index into it
        /// is mapped back to an enum value by matching that description text.
        /// </summary>
        private ObservableCollection<string> _unitOfMeasureWeights = new ObservableCollection<string>();
        private ObservableCollection<string> _unitOfMeasureVolumes = new ObservableCollection<string>();
        private ObservableCollection<string> _unitOfMeasureLengths = new ObservableCollection<string>();
        private ObservableCollection<string> _unitOfMeasureTemperatures = new ObservableCollection<string>();

        private readonly IUserDialogs _userDialogs;
        private readonly IPreferencesService _preferencesService;
        private readonly IThemeHelper _themeHelper;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IProfileRepository _profileRepository;
        private readonly IChildRepository _childRepository;
        private readonly IMessagingCenter _messagingCenter;

        /// <summary>
        /// Set off the UI thread by LoadSettingInformation and read by ViewReminders. It stays
        /// false until the first load finishes, so tapping reminders before then shows the
        /// no-children alert.
        /// </summary>
        private bool _hasChildren;

        private int _selectedUnitOfMeasureWeightIndex;
        private int _selectedUnitOfMeasureVolumeIndex;
        private int _selectedUnitOfMeasureLengthIndex;
        private int _selectedUnitOfMeasureTemperatureIndex;

        /// <summary>
        /// Starts empty and is filled from the language preference in Initialize or by a
        /// LanguageChanged message.
        /// </summary>
        private string _selectedLanguage = "";

        /// <summary>
        /// Shows the login prompt text until a load finds the user logged in.
        /// </summary>
        private string _accountUserName = MobileResources.Login;
        private AuthProvider _authProvider;
        private bool _hasPremiumAccess;
        /// <summary>
        /// True only when the loaded profile has premium access while no user is logged in.
        /// </summary>
        private bool _isLoggedOut;

        /// <summary>
        /// These command properties are expression-bodied, so each read builds a new command
        /// instance rather than returning a cached one.
        /// </summary>
        [DoNotNotify]
        public ICommand LoginCommand =>
            AwaitCommand.Create(() => NavigationService.NavigateTo<LoginViewModel>());

        [DoNotNotify]
        public ICommand ChangeThemeCommand =>
            AwaitCommand.Create(ChangeTheme);

        [DoNotNotify]
        public ICommand ChangeLanguageCommand =>
            AwaitCommand.Create(() => NavigationService.NavigateToModal<LanguagesViewModel>());

        [DoNotNotify]
        public ICommand ExportDataCommand =>
            AwaitCommand.Create(() => NavigationService.NavigateTo<ExportDataViewModel>());

        [DoNotNotify]
        public ICommand ManageChildrenCommand =>
            AwaitCommand.Create(() => NavigationService.NavigateTo<ListChildrenViewModel>());

        [DoNotNotify]
        public ICommand ManageRemindersCommand =>
            AwaitCommand.Create(ViewReminders);

        [DoNotNotify]
        public ICommand ManageLinkAccountCommand =>
            AwaitCommand.Create(() => NavigationService.NavigateTo<LinkAccountViewModel>());

        [DoNotNotify]
        public ICommand UpgradeAccountCommand =>
            AwaitCommand.Create(() => NavigationService.NavigateToModal<PurchaseViewModel>());

        [DoNotNotify]
        public ICommand ContactUsCommand =>
            AwaitCommand.Create(SendContactUsEmail);

        /// <summary>
        /// Opens the store review page for the current platform.
        /// </summary>
        [DoNotNotify]
        public ICommand RateUsCommand =>
            AwaitCommand.Create(
                () =>
                {
                    Log.Logger.Information("Settings - Rate App Tapped");

                    // Only Android gets the Android id; every other platform, not just iOS, gets
                    // the Apple id.
                    var appPackageName = DeviceInfo.Platform == DevicePlatform.Android
                        ? AppSettings.Application.AndroidAppId
                        : AppSettings.Application.AppleAppId;

                    Plugin.StoreReview.CrossStoreReview.Current.OpenStoreReviewPage(appPackageName);
                });

        [DoNotNotify]
        public ICommand WhatsNewCommand =>
            AwaitCommand.Create(() => NavigationService.NavigateToModal<WhatsNewViewModel>(true));

        /// <summary>
        /// Computed on each read from the tracked current app version and the localized format
        /// string.
        /// </summary>
        [DoNotNotify]
        public string Version => string.Format(MobileResources.VersionNumber, VersionTracking.CurrentVersion);

        /// <summary>
        /// Options for the weight picker, one string per UnitOfMeasureWeight description.
        /// </summary>
        public ObservableCollection<string> UnitOfMeasureWeights
        {
            get => _unitOfMeasureWeights;
            set
            {
                // Equals on two collections compares references, so assigning a new collection
                // with the same contents still replaces the field and raises the change.
                if (Equals(UnitOfMeasureWeights, value)) return;
                _unitOfMeasureWeights = value;
                RaisePropertyChanged();
            }
        }

        public int SelectedUnitOfMeasureWeightIndex
        {
            get => _selectedUnitOfMeasureWeightIndex;
            set
            {
                if (_selectedUnitOfMeasureWeightIndex == value) return;
                _selectedUnitOfMeasureWeightIndex = value;
                // The change is raised before the bounds check, so the UI sees a -1 or
                // out-of-range index even though no preference is written for it.
                RaisePropertyChanged();

                // The chosen description text is mapped back to its enum value, so descriptions
                // must be unique within each enum. If no description matches, FirstOrDefault
                // stores the enum's default value. The preference is written only when the index
                // actually changes, and an index of -1 or one past the list end saves nothing.
                if (value < 0 || value >= UnitOfMeasureWeights.Count) return;
                _preferencesService.UnitOfMeasureWeight = VelriVik.Common.ExtensionMethods.EnumExtensions
                    .GetValues<UnitOfMeasureWeight>()
                    .FirstOrDefault(x => x.GetDescription() == UnitOfMeasureWeights[value]);
            }
        }

        public ObservableCollection<string> UnitOfMeasureVolumes
        {
            get => _unitOfMeasureVolumes;
            set
            {
                if (Equals(UnitOfMeasureVolumes, value)) return;
                _unitOfMeasureVolumes = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Works like the weight selection: the chosen volume description is matched back to a
        /// UnitOfMeasureVolume and stored, and out-of-range indexes store nothing.
        /// </summary>
        public int SelectedUnitOfMeasureVolumeIndex
        {
            get => _selectedUnitOfMeasureVolumeIndex;
            set
            {
                if (_selectedUnitOfMeasureVolumeIndex == value) return;
                _selectedUnitOfMeasureVolumeIndex = value;
                RaisePropertyChanged();

                if (value < 0 || value >= UnitOfMeasureVolumes.Count) return;
                _preferencesService.UnitOfMeasureVolume = VelriVik.Common.ExtensionMethods.EnumExtensions
                    .GetValues<UnitOfMeasureVolume>()
                    .FirstOrDefault(x => x.GetDescription() == UnitOfMeasureVolumes[value]);
            }
        }

        public ObservableCollection<string> UnitOfMeasureLengths
        {
            get => _unitOfMeasureLengths;
            set
            {
                if (Equals(UnitOfMeasureLengths, value)) return;
                _unitOfMeasureLengths = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Works like the weight selection, but for UnitOfMeasureLength.
        /// </summary>
        public int SelectedUnitOfMeasureLengthIndex
        {
            get => _selectedUnitOfMeasureLengthIndex;
            set
            {
                if (_selectedUnitOfMeasureLengthIndex == value) return;
                _selectedUnitOfMeasureLengthIndex = value;
                RaisePropertyChanged();

                if (value < 0 || value >= UnitOfMeasureLengths.Count) return;
                _preferencesService.UnitOfMeasureLength = VelriVik.Common.ExtensionMethods.EnumExtensions
                    .GetValues<UnitOfMeasureLength>()
                    .FirstOrDefault(x => x.GetDescription() == UnitOfMeasureLengths[value]);
            }
        }

        public ObservableCollection<string> UnitOfMeasureTemperatures
        {
            get => _unitOfMeasureTemperatures;
            set
            {
                if (Equals(UnitOfMeasureTemperatures, value)) return;
                _unitOfMeasureTemperatures = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Works like the weight selection, but for UnitOfMeasureTemperature.
        /// </summary>
        public int SelectedUnitOfMeasureTemperatureIndex
        {
            get => _selectedUnitOfMeasureTemperatureIndex;
            set
            {
                if (_selectedUnitOfMeasureTemperatureIndex == value) return;
                _selectedUnitOfMeasureTemperatureIndex = value;
                RaisePropertyChanged();

                if (value < 0 || value >= UnitOfMeasureTemperatures.Count) return;
                _preferencesService.UnitOfMeasureTemperature = VelriVik.Common.ExtensionMethods.EnumExtensions
                    .GetValues<UnitOfMeasureTemperature>()
                    .FirstOrDefault(x => x.GetDescription() == UnitOfMeasureTemperatures[value]);
            }
        }

        public string SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                // Ordinal comparison, so a value differing only in case counts as a change and
                // raises a notification.
                if (string.Equals(_selectedLanguage, value, StringComparison.Ordinal)) return;
                _selectedLanguage = value;
                RaisePropertyChanged();
            }
        }

        public OSAppTheme SelectedTheme
        {
            // There is no backing field: each read goes back to preferences under the theme
            // helper's key, falling back to the OS requested theme. The stored int is cast
            // straight to OSAppTheme.
            get => (OSAppTheme) Preferences.Get(_themeHelper.PreferredThemePreferencesKey, (int) AppInfo.RequestedTheme);
            set
            {
                // Choosing the theme already stored skips the helper call and raises no change.
                if (SelectedTheme == value) return;
                _themeHelper.SetPreferredTheme(value);
                RaisePropertyChanged();
            }
        }

        public string AccountUserName
        {
            get => _accountUserName;
            set
            {
                if (string.Equals(_accountUserName, value, StringComparison.Ordinal)) return;
                _accountUserName = value;
                // Also raises AuthProvider so bindings on the provider refresh whenever the name
                // changes. LoadSettingInformation sets AuthProvider first, so that refresh sees
                // the new provider.
                RaisePropertyChanged(nameof(AuthProvider));
                RaisePropertyChanged(nameof(AccountUserName));
            }
        }

        public AuthProvider AuthProvider
        {
            get => _authProvider;
            set
            {
                if (_authProvider == value) return;
                _authProvider = value;
                RaisePropertyChanged();
            }
        }

        public bool HasPremiumAccess
        {
            get => _hasPremiumAccess;
            set
            {
                if (_hasPremiumAccess == value) return;
                _hasPremiumAccess = value;
                RaisePropertyChanged();
            }
        }

        public bool IsLoggedOut
        {
            get => _isLoggedOut;
            set
            {
                if (_isLoggedOut == value) return;
                _isLoggedOut = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Dependencies are stored before the background load starts, because the load reads the
        /// repositories, preferences and authentication manager.
        /// </summary>
        public SettingsViewModel(
            INavigationService navigationService,
            IUserDialogs userDialogs,
            IPreferencesService preferencesService,
            IThemeHelper themeHelper,
            IAuthenticationManager authenticationManager,
            IProfileRepository profileRepository,
            IChildRepository childRepository,
            IMessagingCenter messagingCenter) : base(navigationService)
        {
            _userDialogs = userDialogs;
            _preferencesService = preferencesService;
            _themeHelper = themeHelper;
            _authenticationManager = authenticationManager;
            _profileRepository = profileRepository;
            _childRepository = childRepository;
            _messagingCenter = messagingCenter;

            // Fire-and-forget: the constructor returns at once, so this load may finish before or
            // after Initialize runs.
            TaskMonitor.Create(async () =>
            {
                await LoadSettingInformation();
            });
        }

        /// <summary>
        /// Must be paired with UnregisterMessageSubscriptions, which removes each subscription by
        /// the same sender type and message name.
        /// </summary>
        public void RegisterMessageSubscriptions()
        {
            // A language change only refreshes the displayed language; it does not rerun the
            // profile and children load.
            _messagingCenter.Subscribe<PreferencesService>(this, "LanguageChanged",
                service =>
                {
                    SelectedLanguage = _preferencesService.Language.ToString();
                });

            // Login, upgrade, profile and children messages all rerun the full load, so the
            // account name, premium flags and children flag follow those changes.
            _messagingCenter.Subscribe<LoginViewModel>(this, "LoginChanged",
                async service =>
                {
                    await LoadSettingInformation();
                });

            _messagingCenter.Subscribe<InAppPurchaseManager>(this, "AccountUpgraded",
                async service =>
                {
                    await LoadSettingInformation();
                });

            _messagingCenter.Subscribe<ProfileRepository>(this, "ProfileUpdated",
                async service =>
                {
                    await LoadSettingInformation();
                });

            _messagingCenter.Subscribe<ChildRepository>(this, "ChildrenModified",
                async viewModel =>
                {
                    await LoadSettingInformation();
                });
        }

        /// <summary>
        /// Each removal must match the sender type used when subscribing, or the matching handler
        /// stays registered.
        /// </summary>
        public void UnregisterMessageSubscriptions()
        {
            _messagingCenter.Unsubscribe<PreferencesService>(this, "LanguageChanged");
            _messagingCenter.Unsubscribe<LoginViewModel>(this, "LoginChanged");
            _messagingCenter.Unsubscribe<InAppPurchaseManager>(this, "AccountUpgraded");
            _messagingCenter.Unsubscribe<ProfileRepository>(this, "ProfileUpdated");
            _messagingCenter.Unsubscribe<ChildRepository>(this, "ChildrenModified");
        }

        /// <summary>
        /// For each unit type the list is assigned before its index, so IndexOf and the setter's
        /// bounds check both use the new list. If the stored unit's description is not in the list,
        /// IndexOf returns -1, the index becomes -1 and nothing is written. If it is found, the
        /// setter either returns early because the index is unchanged, or writes back the same enum
        /// whose description sits at that index.
        /// </summary>
        public override void Initialize(object data)
        {
            UnitOfMeasureWeights = new ObservableCollection<string>(
                VelriVik.Common.ExtensionMethods.EnumExtensions.GetDescriptions<UnitOfMeasureWeight>());

            SelectedUnitOfMeasureWeightIndex = UnitOfMeasureWeights.IndexOf(_preferencesService.UnitOfMeasureWeight.GetDescription());

            UnitOfMeasureLengths = new ObservableCollection<string>(
                VelriVik.Common.ExtensionMethods.EnumExtensions.GetDescriptions<UnitOfMeasureLength>());

            SelectedUnitOfMeasureLengthIndex = UnitOfMeasureLengths.IndexOf(_preferencesService.UnitOfMeasureLength.GetDescription());

            UnitOfMeasureVolumes = new ObservableCollection<string>(
                VelriVik.Common.ExtensionMethods.EnumExtensions.GetDescriptions<UnitOfMeasureVolume>());

            SelectedUnitOfMeasureVolumeIndex = UnitOfMeasureVolumes.IndexOf(_preferencesService.UnitOfMeasureVolume.GetDescription());

            UnitOfMeasureTemperatures = new ObservableCollection<string>(
                VelriVik.Common.ExtensionMethods.EnumExtensions.GetDescriptions<UnitOfMeasureTemperature>());

            SelectedUnitOfMeasureTemperatureIndex = UnitOfMeasureTemperatures.IndexOf(_preferencesService.UnitOfMeasureTemperature.GetDescription());

            // Uses the enum's ToString name, not its description, unlike the unit pickers.
            SelectedLanguage = _preferencesService.Language.ToString();
        }

        private async Task LoadSettingInformation()
        {
            // Both queries start before either is awaited, so they run at the same time.
            var profileTask = _profileRepository.RetrieveActiveProfile();
            var childrenTask = _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);

            // ConfigureAwait(false) lets the rest run off the UI thread, which is why the bound
            // properties are assigned inside BeginInvokeOnMainThread below.
            await Task.WhenAll(profileTask, childrenTask).ConfigureAwait(false);

            // Both tasks have completed here, so Result returns without blocking; an empty list
            // keeps reminders blocked behind the alert.
            _hasChildren = childrenTask.Result.Count > 0;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                AuthProvider = _authenticationManager.AuthProvider;
                // Logged in with a non-blank first name shows that name. Logged in with no profile
                // or a blank name shows the logged-in text. Not logged in shows the login prompt,
                // whatever the profile holds.
                AccountUserName = _authenticationManager.IsLoggedIn
                    ? !string.IsNullOrWhiteSpace(profileTask.Result?.FirstName)
                        ? profileTask.Result?.FirstName ?? ""
                        : MobileResources.LoggedIn
                    : MobileResources.Login;

                // A missing profile counts as no premium access.
                HasPremiumAccess = profileTask.Result?.HasPremiumAccess ?? false;
                // Reads HasPremiumAccess just after it was assigned above, so it uses the freshly
                // loaded value.
                IsLoggedOut = HasPremiumAccess && !_authenticationManager.IsLoggedIn;
            });
        }

        /// <summary>
        /// Shows a sheet with a cancel button, no destructive button and three theme choices, then
        /// applies the chosen one.
        /// </summary>
        private async Task ChangeTheme()
        {
            var themeResult = await _userDialogs.ActionSheetAsync(
                MobileResources.SelectTheme,
                MobileResources.Cancel,
                null, null,
                MobileResources.ThemeDark,
                MobileResources.ThemeLight,
                MobileResources.ThemeAuto);

            // Cancel or any unmatched result maps to the current SelectedTheme, so the setter
            // returns early and the stored theme is unchanged. Auto maps to Unspecified.
            SelectedTheme = themeResult switch
            {
                var x when x == MobileResources.ThemeDark => OSAppTheme.Dark,
                var x when x == MobileResources.ThemeLight => OSAppTheme.Light,
                var x when x == MobileResources.ThemeAuto => OSAppTheme.Unspecified,
                _ => SelectedTheme
            };

            // Sent through the static MessagingCenter instance after every sheet, even when the
            // user cancelled.
            MessagingCenter.Instance.Send(this, "ThemeChanged");
        }

        private async Task ViewReminders()
        {
            // Reminders are only opened when the last load found at least one active child;
            // otherwise an alert explains that a child is needed.
            if (_hasChildren)
                await NavigationService.NavigateTo<ListRemindersViewModel>();
            else
                await _userDialogs.AlertAsync(
                    MobileResources.NoChildrenReminderDetails,
                    MobileResources.NoChildrenHeader,
                    MobileResources.Okay);
        }

        /// <summary>
        /// Opens the platform email composer with a diagnostic footer of OS, device and app
        /// version. Any exception, such as email not being supported on the device, is logged and
        /// not shown to the user.
        /// </summary>
        private static async Task SendContactUsEmail()
        {
            try
            {
                var stringBuilder = new StringBuilder("");
                stringBuilder.AppendLine("-------------------------------");
                stringBuilder.AppendLine("Operating System : " + DeviceInfo.Platform + " " + DeviceInfo.VersionString);
                stringBuilder.AppendLine("Device : " + DeviceInfo.Manufacturer + " " + DeviceInfo.Model);
                stringBuilder.AppendLine("App Version : " + AppInfo.VersionString);

                // The subject embeds the app version string through the localized format, the same
                // version that appears in the body.
                var message = new EmailMessage
                {
                    Subject = string.Format(MobileResources.EmailContactUsSubject, AppInfo.VersionString),
                    Body = stringBuilder.ToString(),
                    To = new System.Collections.Generic.List<string> {"support@contact.example"}
                };

                await Email.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Settings - Send Contact Email - {Message}", ex.Message);
            }
        }
    }
}
