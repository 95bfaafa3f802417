/*
 * Drives the account screen: it signs a user in through a chosen auth provider, runs a chain of
 * sync and provisioning steps, signs out on request, and shows the active profile's picture, name
 * and premium flag. LoginCommand and LogoutCommand are disabled while IsBusy is set. Each handler
 * sets IsBusy for its work and clears it in a finally block, then raises change notices for
 * IsLoggedIn and LoggedInAuthProvider, since those read straight from the authentication manager.
 * LoadAccountDetails runs at construction and again after login and logout, so the bound profile
 * fields track the current account. Other listeners learn of each change through a "LoginChanged"
 * message.
 */
using Acr.UserDialogs;
using ProjectHermes.Database;
using ProjectHermes.Database.Services;
using ProjectHermes.Features.Home;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.PushNotification;
using ProjectHermes.Services.Sync;
using Humanizer;
using Serilog;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Features.Login
{
    public class LoginViewModel : BasePageViewModel
    {
        #region Fields

        private readonly IUserDialogs _userDialog;
        private readonly IIdentifyProviderSyncService _identifyProviderSyncService;
        private readonly IClientSyncService _clientSyncService;
        private readonly IEasyAuthService _easyAuthService;
        private readonly IPreferencesService _preferencesService;
        private readonly Features.InAppPurchases.Managers.IInAppPurchaseManager _inAppPurchaseManager;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IProfileRepository _profileRepository;
        private readonly IMessagingCenter _messagingCenter;
        private readonly IPushNotificationTokenService _pushNotificationTokenService;
        private readonly IDatabaseRecordProvisioningService _databaseRecordProvisioningService;

        /// <summary>
        /// Empty strings rather than null give bindings text to show before the first profile load
        /// assigns these.
        /// </summary>
        private string _profilePicture = "";
        private string _fullName = "";
        private bool _isOnboarding = false;
        private bool _hasPremiumAccount = false;

        #endregion

        #region Properties

        public bool IsLoggedIn
        {
            get => _authenticationManager.IsLoggedIn;
        }

        public string ProfilePicture
        {
            get => _profilePicture;
            set
            {
                // Ordinal comparison means only an exact character difference raises
                // PropertyChanged, so assigning an equal value is a no-op.
                if (string.Equals(_profilePicture, value, StringComparison.Ordinal))
                    return;

                _profilePicture = value;

                RaisePropertyChanged();
            }
        }

        public string FullName
        {
            get => _fullName;
            set
            {
                if (string.Equals(_fullName, value, StringComparison.Ordinal))
                    return;

                _fullName = value;

                RaisePropertyChanged();
            }
        }

        public bool IsOnboarding
        {
            get => _isOnboarding;
            set
            {
                if (_isOnboarding == value)
                    return;

                _isOnboarding = value;

                RaisePropertyChanged();
            }
        }

        public bool HasPremiumAccount
        {
            get => _hasPremiumAccount;
            set
            {
                if (_hasPremiumAccount == value)
                    return;

                _hasPremiumAccount = value;

                RaisePropertyChanged();
            }
        }

        public AuthProvider LoggedInAuthProvider
        {
            get => _authenticationManager.AuthProvider;
        }

        [DoNotNotify]
        public ICommand LoginCommand
        {
            // A new command is built on every read; the can-execute check reads IsBusy, and the
            // binding's parameter is the AuthProvider to sign in with.
            get => AwaitCommand.Create<AuthProvider>(
                            async authProvider => await ProcessLogin(authProvider),
                            o => !IsBusy);
        }

        [DoNotNotify]
        public ICommand LogoutCommand
        {
            get => AwaitCommand.Create(
                            ProcessLogout,
                            o => !IsBusy);
        }

        [DoNotNotify]
        public ICommand OnboardingDoneCommand
        {
            // Completing onboarding replaces the main page with the page for HomeViewModel instead
            // of returning to this screen.
            get => AwaitCommand.Create(async () =>
            {
                Log.Logger.Information("Onboarding - Completed");

                await NavigationService.ReplaceMainPage<HomeViewModel>();
            });
        }

        [DoNotNotify]
        public bool IsSignInWithAppleEnabled
        {
            // True only on iOS 13 or later; for example, iOS 12.4 has Major 12 and yields false,
            // and Android yields false on any version.
            get => DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 13;
        }

        #endregion

        #region Constructor

        public LoginViewModel(INavigationService navigationService,
                              IUserDialogs userDialog,
                              IIdentifyProviderSyncService identifyProviderSyncService,
                              IClientSyncService clientSyncService,
                              IEasyAuthService easyAuthService,
                              IPreferencesService preferencesService,
                              Features.InAppPurchases.Managers.IInAppPurchaseManager inAppPurchaseManager,
                              IAuthenticationManager authenticationManager,
                              IProfileRepository profileRepository,
                              IMessagingCenter messagingCenter,
                              IPushNotificationTokenService pushNotificationTokenService,
                              IDatabaseRecordProvisioningService databaseRecordProvisioningService) : base(navigationService)
        {
            _userDialog = userDialog;
            _identifyProviderSyncService = identifyProviderSyncService;
            _clientSyncService = clientSyncService;
            _easyAuthService = easyAuthService;
            _preferencesService = preferencesService;
            _inAppPurchaseManager = inAppPurchaseManager;
            _authenticationManager = authenticationManager;
            _profileRepository = profileRepository;
            _messagingCenter = messagingCenter;
            _pushNotificationTokenService = pushNotificationTokenService;
            _databaseRecordProvisioningService = databaseRecordProvisioningService;

            // The profile load is handed to TaskMonitor rather than awaited, so the constructor
            // returns before the repository read finishes.
            TaskMonitor.Create(LoadAccountDetails);
        }

        #endregion

        #region Implementations

        public override void Initialize(object data)
        {
            // Only a boxed true turns onboarding on; false, null or any other type leaves
            // IsOnboarding unchanged.
            if (data is bool isOnboarding && isOnboarding)
            {
                IsOnboarding = isOnboarding;
            }
        }

        #endregion

        #region Helper

        private async Task LoadAccountDetails()
        {
            // ConfigureAwait(false) lets the rest run on a pool thread, which is why the property
            // writes below are posted to the main thread.
            var profile = await _profileRepository.RetrieveActiveProfile().ConfigureAwait(false);

            // BeginInvokeOnMainThread queues the assignments and returns at once, so this task can
            // finish before the properties change.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ProfilePicture = profile.ProfilePictureUrl;
                FullName = profile.FullName;
                HasPremiumAccount = profile.HasPremiumAccess;
            });
        }

        private async Task ProcessLogin(AuthProvider authProvider)
        {
            // Without full internet access the user gets an alert and nothing else runs; because
            // this returns before the try, IsBusy and the finally notices are untouched.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await _userDialog.AlertAsync(Resources.MobileResources.NoInternetLoginDetails, Resources.MobileResources.NoInternetHeader, Resources.MobileResources.Okay);
                return;
            }

            try
            {
                IsBusy = true;

                //Log out first to try and make sure we dont collide or create any small data leaks.
                _authenticationManager.Logout();
                // After the sign-out and sign-in, the steps run in this order: associate
                // purchases, reset sync state, sync the profile, reload details, sync the client,
                // create future daily events, register the push token, and broadcast. An exception
                // stops the chain at that step, and earlier steps stay done.
                await _authenticationManager.Login(authProvider);

                await _inAppPurchaseManager.AssociateInAppPurchases().ConfigureAwait(false);

                // The sync date reset and push-token flag are set before the profile sync, client
                // sync and token registration that follow.
                _preferencesService.ResetLastSyncDate();
                _preferencesService.SyncPushNotificationToken = true;
                Log.Logger.Debug("Login - Resetting LastSyncDate - Log In");

                await _identifyProviderSyncService.SyncProfile().ConfigureAwait(false);

                // The reload is not awaited, so the client sync and later steps run while the
                // profile fields refresh.
                TaskMonitor.Create(LoadAccountDetails);

                await _clientSyncService.SyncClient("Login").ConfigureAwait(false);

                await _databaseRecordProvisioningService.CreateFutureDailyGeneralEvents().ConfigureAwait(false);

                await _pushNotificationTokenService.RegisterToken().ConfigureAwait(false);

                _messagingCenter.Send(this, "LoginChanged");

                Log.Logger.Information("Login Successful - {Provider}", authProvider.Humanize());
            }
            catch (TaskCanceledException) { }
            catch (Exception ex)
            {
                // Cancellation is swallowed by the catch above with no log or alert. Other
                // failures are logged with the provider name interpolated into the text, while
                // {Message} stays a structured property.
                Log.Logger.Error(ex, $"Login Failed - {authProvider.Humanize()}" + " - {Message}", ex.Message);

                // The earlier ConfigureAwait(false) calls may leave this code on a pool thread, so
                // the alert is marshalled to the main thread and shown after a 500 ms pause.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Task.Delay(500);

                    await _userDialog.AlertAsync(string.Format(Resources.MobileResources.ErrorOccurredWhileLoggingIn, ex.Message), Resources.MobileResources.LoginError, Resources.MobileResources.Okay);
                });
            }
            finally
            {
                // This runs on success, failure and cancellation. It re-enables both commands and
                // refreshes the two properties that read live from the authentication manager.
                IsBusy = false;

                RaisePropertyChanged(nameof(IsLoggedIn));
                RaisePropertyChanged(nameof(LoggedInAuthProvider));
            }
        }

        private async Task ProcessLogout()
        {
            // As with login, the connectivity check happens before the try, so an offline attempt
            // only shows an alert.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await _userDialog.AlertAsync(Resources.MobileResources.NoInternetLogoutDetails, Resources.MobileResources.NoInternetHeader, Resources.MobileResources.Okay);
                return;
            }

            try
            {
                // Nothing changes unless the user confirms. A cancelled prompt still passes
                // through finally, which clears IsBusy and re-raises the notices.
                if (await _userDialog.ConfirmAsync(Resources.MobileResources.LogoutDetails, Resources.MobileResources.Logout, Resources.MobileResources.Okay, Resources.MobileResources.Cancel))
                {
                    IsBusy = true;

                    // The push token is unregistered while the local authentication state is still
                    // signed in. The EasyAuth session and local state are then cleared, the
                    // profile fields reloaded and the change broadcast.
                    await _pushNotificationTokenService.UnregisterToken().ConfigureAwait(false);

                    await _easyAuthService.Logout();

                    _authenticationManager.Logout();

                    TaskMonitor.Create(LoadAccountDetails);

                    _messagingCenter.Send(this, "LoginChanged");
                }
            }
            catch (TaskCanceledException) { }
            catch (Exception ex)
            {
                // The error is logged with the provider the authentication manager still reports.
                // The alert is shown with the non-awaited Alert call, with no main-thread
                // marshalling or delay.
                Log.Logger.Error(ex, $"Logout Failed - {_authenticationManager.AuthProvider.Humanize()}" + " - {Message}", ex.Message);

                _userDialog.Alert(string.Format(Resources.MobileResources.ErrorOccurredWhileLoggingOut, ex.Message), Resources.MobileResources.LogoutError, Resources.MobileResources.Okay);
            }
            finally
            {
                IsBusy = false;

                RaisePropertyChanged(nameof(IsLoggedIn));
                RaisePropertyChanged(nameof(LoggedInAuthProvider));
            }
        }

        #endregion
    }
}
