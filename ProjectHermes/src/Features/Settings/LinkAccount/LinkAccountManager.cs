/*
 * Links the signed-in user's profile to another account identified by an invite id, and converts
 * account GUIDs to and from the short URL-safe invite form. LinkAccount first checks for internet
 * access and a logged-in user. It then decodes the invite, compares it with the active profile's
 * account and calls the link API. On success it resets the last-sync date and runs profile sync,
 * client sync and push-token registration, in that order. A loading overlay stays up from decoding
 * until the finally block, and each early exit inside the try hides it before showing its alert.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using static ProjectHermes.Common.Messages.LinkAccount;
using ProjectHermes.Database;
using ProjectHermes.Features.Login;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.PushNotification;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Sync;
using Serilog;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Essentials;

namespace ProjectHermes.Features.Settings.LinkAccount
{
    public class LinkAccountManager : ILinkAccountManager
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IClientApiService _clientApiService;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly INavigationService _navigationService;
        private readonly IClientSyncService _clientSyncService;
        private readonly IIdentifyProviderSyncService _identifyProviderSyncService;
        private readonly IPreferencesService _preferencesService;
        private readonly IProfileRepository _profileRepository;
        private readonly IPushNotificationTokenService _pushNotificationTokenService;

        public LinkAccountManager(
            IUserDialogs userDialogs,
            IClientApiService clientApiService,
            IAuthenticationManager authenticationManager,
            INavigationService navigationService,
            IClientSyncService clientSyncService,
            IIdentifyProviderSyncService identifyProviderSyncService,
            IPreferencesService preferencesService,
            IProfileRepository profileRepository,
            IPushNotificationTokenService pushNotificationTokenService)
        {
            _userDialogs = userDialogs;
            _clientApiService = clientApiService;
            _authenticationManager = authenticationManager;
            _navigationService = navigationService;
            _clientSyncService = clientSyncService;
            _identifyProviderSyncService = identifyProviderSyncService;
            _preferencesService = preferencesService;
            _profileRepository = profileRepository;
            _pushNotificationTokenService = pushNotificationTokenService;
        }

        public async Task LinkAccount(string inviteId)
        {
            // Without internet the user gets an alert and nothing else runs, not even the loading
            // overlay.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await _userDialogs.AlertAsync(
                    MobileResources.NoInternetConnectionLinkAccountDetails,
                    MobileResources.NoInternetHeader,
                    MobileResources.Okay);
                return;
            }

            // A logged-out user is only offered the login page; the invite id is not stored
            // anywhere, so LinkAccount has to be called again with it after login.
            if (!_authenticationManager.IsLoggedIn)
            {
                if (await _userDialogs.ConfirmAsync(
                    MobileResources.LinkedAccountLoginRequiredDetails,
                    MobileResources.LinkedAccountLoginRequiredHeader,
                    MobileResources.Okay,
                    MobileResources.Cancel))
                    await _navigationService.NavigateTo<LoginViewModel>();
                return;
            }

            try
            {
                _userDialogs.ShowLoading(
                    MobileResources.LinkedAccountLoading,
                    MaskType.Clear);

                // A malformed invite id throws here from base64 or Guid parsing and ends in the
                // catch, which only logs; the user sees no alert.
                var accountId = DecodeAccountId(inviteId);

                // If there is no active profile, reading AccountId below throws and is handled the
                // same way, by logging only.
                var currentProfile = await _profileRepository
                    .RetrieveActiveProfile()
                    .ConfigureAwait(false);

                // Linking the account the profile already belongs to is refused with its own
                // alert, and no API call is made.
                if(currentProfile.AccountId == accountId)
                {
                    _userDialogs.HideLoading();
                    await _userDialogs.AlertAsync(
                        MobileResources.LinkAccountAlreadyLinkedDetails,
                        MobileResources.LinkAccountAlreadyLinkedHeader,
                        MobileResources.Okay);
                    return;
                }

                var response = await _clientApiService.LinkAccount(
                    new Request { AccountId = accountId });

                // Failure is either a transport failure or an explicit IsSuccessful of false; when
                // IsSuccess is true but Response is null, the ?. yields null rather than false, so
                // the link counts as successful.
                if (!response.IsSuccess || response.Response?.IsSuccessful == false)
                {
                    _userDialogs.HideLoading();
                    await _userDialogs.AlertAsync(
                        MobileResources.LinkedAccountErrorDetails,
                        MobileResources.LinkedAccountErrorHeader,
                        MobileResources.Okay);
                    return;
                }

                // Each step is awaited in turn; if any throws, the later ones are skipped and the
                // exception is only logged by the catch, even though the API link has already
                // succeeded.
                _preferencesService.ResetLastSyncDate();
                await _identifyProviderSyncService.SyncProfile();
                await _clientSyncService.SyncClient("Link Account");
                await _pushNotificationTokenService.RegisterToken();

                Log.Logger.Information("Settings - Link Account - Successful");
            }
            catch(Exception ex)
            {
                Log.Logger.Error(ex, "Link Account Manager - Error Processing InviteId {Message} {InviteId}", ex.Message, inviteId);
            }
            finally
            {
                // Runs on every path, including the early returns above that already hid the
                // overlay, so the overlay is gone once the call finishes.
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Turns a GUID string into a 22-character invite id: the 16 GUID bytes give 24 base64
        /// characters ending in "==", the padding is trimmed, and '+' and '/' become '-' and '_'.
        /// Guid.Parse throws on a string that is not a GUID.
        /// </summary>
        public string EncodeAccountId(string accountId) =>
            Convert.ToBase64String(Guid.Parse(accountId).ToByteArray())
                        .TrimEnd('=')
                        .Replace('+', '-')
                        .Replace('/', '_');

        /// <summary>
        /// Reverses EncodeAccountId: padding to 24 restores the two '=' characters, the URL-safe
        /// characters are mapped back, and the 16 decoded bytes rebuild the GUID, returned in its
        /// default lowercase hyphenated form. new Guid(byte[]) reads bytes in the order ToByteArray
        /// writes them, so a round trip yields the same GUID.
        /// </summary>
        public string DecodeAccountId(string inviteId) =>
            new Guid(Convert.FromBase64String(
                inviteId.PadRight(24, '=')
                    .Replace('_', '/')
                    .Replace('-', '+')))
                .ToString();
    }
}
