/*
 * Registers or unregisters this device's push notification token with the server, and one
 * semaphore lets only one of the two methods of this instance run at a time. Registration proceeds
 * only while the SyncPushNotificationToken preference is true, and the flag is cleared after the
 * server call returns. Because of this, the flag marks pending work that other code raises. Both
 * methods log and swallow every exception, so a failed registration leaves the flag true and a
 * later call tries again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using ProjectHermes.Common.Messages;
using ProjectHermes.Database;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using Xamarin.Essentials;
using OperatingSystem = VelriVik.Mobile.InAppPurchase.Common.Enums.OperatingSystem;

namespace ProjectHermes.Services.PushNotification
{
    public class PushNotificationTokenService : IPushNotificationTokenService
    {
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IProfileRepository _profileRepository;
        /// <summary>
        /// Resolved only on first use, which is the first time a server call is actually made.
        /// </summary>
        private readonly Lazy<IPushNotificationApiService> _pushNotificationApiService;
        private readonly IPreferencesService _preferencesService;

        public PushNotificationTokenService(IAuthenticationManager authenticationManager, IProfileRepository profileRepository,
            Lazy<IPushNotificationApiService> pushNotificationApiService, IPreferencesService preferencesService)
        {
            _authenticationManager = authenticationManager;
            _profileRepository = profileRepository;
            _pushNotificationApiService = pushNotificationApiService;
            _preferencesService = preferencesService;
        }

        /// <summary>
        /// Shared by both methods with a count of one; it is released in finally, so an exception
        /// does not leave it held.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public async Task RegisterToken()
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                if (!_preferencesService.SyncPushNotificationToken)
                {
                    return;
                }

                // Any platform other than Android is reported as iOS.
                var operatingSystem = DeviceInfo.Platform == DevicePlatform.Android ? OperatingSystem.Android : OperatingSystem.iOS;
                // The stored token and the active profile are fetched in parallel and awaited
                // together.
                var tokenTask = SecureStorage.GetAsync("PushNotificationToken");
                var profileTask = _profileRepository.RetrieveActiveProfile();

                await Task.WhenAll(tokenTask, profileTask).ConfigureAwait(false);

                // If any condition fails (logged in, premium, linked account, non-blank token),
                // the method returns with the flag still true, so the next call checks again.
                if (_authenticationManager.IsLoggedIn && profileTask.Result.HasPremiumAccess && profileTask.Result.IsLinkedAccount && !string.IsNullOrWhiteSpace(tokenTask.Result))
                {
                    await _pushNotificationApiService.Value.Register(new PushNotificationRegister.Request(_preferencesService.DeviceId, tokenTask.Result, operatingSystem));
                    // The flag is cleared only after Register returns without throwing.
                    _preferencesService.SyncPushNotificationToken = false;
                    Log.Debug("Push Notification Token Sync Service - Registered {DeviceId}", _preferencesService.DeviceId);
                }
            }
            catch (Exception exception)
            {
                Log.Logger.Error(exception, "Push Notification Token Sync Service - Register Error : {Message}",
                    exception.Message);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        public async Task UnregisterToken()
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                var profile = await _profileRepository.RetrieveActiveProfile();

                // Unlike registration, this check does not look at IsLinkedAccount or at the
                // stored token.
                if (_authenticationManager.IsLoggedIn && profile.HasPremiumAccess)
                {
                    await _pushNotificationApiService.Value.Unregister(new PushNotificationUnregister.Request(_preferencesService.DeviceId));
                }

                
                // The flag is cleared whether or not the server call was made, but this is skipped
                // if reading the profile or the server call throws.
                _preferencesService.SyncPushNotificationToken = false;
                Log.Debug("Push Notification Token Sync Service - Device Unregistered {DeviceId}", _preferencesService.DeviceId);
            }
            catch (Exception exception)
            {
                Log.Logger.Error(exception, "Push Notification Token Sync Service - Unregister Error : {Message}",
                    exception.Message);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }
    }
}
