/*
 * Reconciles the signed-in user's profile between the identity provider, the server and the local
 * profile store. SyncProfile runs under a semaphore and only with internet access and a logged-in
 * user. It loads the locally active profile and the provider's profile in parallel, then builds or
 * refreshes a profile from the provider data. That profile is sent to the server, and the server's
 * reply is applied to it. Next, the temporary default-id profile is removed while its account data
 * is handed to the processor with the real profile. The result becomes the only active sync
 * profile, and a modal plus a message follow if the account type changed. Failures are logged and
 * not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using static ProjectHermes.Common.Messages.ProfileSync;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Features.Login;
using ProjectHermes.Rest.Services;
using Serilog;
using VelriVik.Common.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Services.Sync
{
    public class IdentityProviderSyncService : IIdentifyProviderSyncService
    {
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IProfileRepository _profileRepository;
        private readonly Lazy<IUserLoggedInDataProcessor> _userLoggedInDataProcessor;
        private readonly Lazy<IProfileApiService> _profileApiService;
        private readonly Lazy<INavigationService> _navigationService;
        private readonly IMessagingCenter _messagingCenter;

        public IdentityProviderSyncService(IAuthenticationManager authenticationManager, IProfileRepository profileRepository,
            Lazy<IUserLoggedInDataProcessor> userLoggedInDataProcessor, Lazy<IProfileApiService> profileApiService, Lazy<INavigationService> navigationService,
            IMessagingCenter messagingCenter)
        {
            _authenticationManager = authenticationManager;
            _profileRepository = profileRepository;
            _userLoggedInDataProcessor = userLoggedInDataProcessor;
            _profileApiService = profileApiService;
            _navigationService = navigationService;
            _messagingCenter = messagingCenter;
        }

        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public async Task SyncProfile()
        {
            // These are declared outside the try so the general catch can log whichever task
            // finished.
            Task<Profile> databaseProfileTask = null;
            Task<AuthProfile>? authProfileTask = null;

            await _semaphoreSlim.WaitAsync();
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet || !_authenticationManager.IsLoggedIn)
                {
                    Log.Logger.Debug("Identify Provider Sync Service - Not Executed - {NetworkAccess} - {IsLoggedIn}", Connectivity.NetworkAccess, _authenticationManager.IsLoggedIn);
                    return;
                }

                try
                {
                    databaseProfileTask = _profileRepository.RetrieveActiveProfile();
                    authProfileTask = _authenticationManager.RetrieveUserProfile();

                    await Task.WhenAll(databaseProfileTask, authProfileTask).ConfigureAwait(false);
                }
                catch
                {
                    _authenticationManager.Logout();
                    throw;
                }

                // A provider of None stops the sync before anything is sent to the server or
                // written locally.
                if (authProfileTask.Result.AuthProvider == AuthProvider.None)
                {
                    Log.Logger.Error(new Exception("Identity Profile Sync Service - Auth Provider is None"), "Identify Provider Sync Service - Failed - {@Response}", authProfileTask.Result);
                    return;
                }

                var activeProfile = await RetrieveSignInProfile(authProfileTask.Result).ConfigureAwait(false);

                // This call throws when the server sync fails, which skips the cleanup, the save
                // and the account-type check.
                await SyncProfile(activeProfile).ConfigureAwait(false);
                await CleanupTemporaryProfile(activeProfile);

                await UpdateProfiles(activeProfile).ConfigureAwait(false);
                await ShowAccountTypeChanged(databaseProfileTask.Result, activeProfile).ConfigureAwait(false);

                Log.Logger.Debug("Identify Provider Sync Service - Successful - {@Response}", authProfileTask.Result);
            }
            catch (ContainerException exception)
            {
                // Dependency-resolution failures, such as those from a Lazy value, are logged with
                // the container's details rather than the plain message.
                Log.Logger.Error(exception, "Identity Provider Sync Service - Container Error : {Message}", exception.TryGetDetails(App.Container));
            }
            catch (Exception exception)
            {
                // Each profile is included only if its task completed successfully; otherwise null
                // is logged in its place.
                Log.Logger.Error(exception, "Identity Provider Sync Service - Sync Error : {Message} Database Profile: {@DatabaseProfile} Auth Profile: {@AuthProfile}",
                    exception.Message,
                    databaseProfileTask != null && databaseProfileTask.IsCompletedSuccessfully ? databaseProfileTask.Result : null,
                    authProfileTask != null && authProfileTask.IsCompletedSuccessfully ? authProfileTask.Result : null);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private async Task<Profile> RetrieveSignInProfile(AuthProfile authProfile)
        {
            // Retrieved the necessary data from the AuthProfile and if we have an existing Profile replaces it with the following properties
            var profile = (await _profileRepository.Retrieve(x => x.Id == authProfile.Id).ConfigureAwait(false))?.FirstOrDefault();

            if (profile != null)
            {
                profile.UpdateEmailAddress(authProfile.Email);
                profile.UpdateFirstName(authProfile.FirstName);
                profile.UpdateLastName(authProfile.LastName);
                profile.UpdateFullName(authProfile.FullName);
                profile.UpdateProfilePictureUrl(authProfile.ImageUrl);
            }
            else
            {
                // When no stored profile has the provider's id, a new Free profile is built under
                // the default profile id. It takes the lowercased provider name and a fresh GUID,
                // and uses the current UTC time for all three time arguments.
                profile = new Profile(
                    Constants.Defaults.ProfileId,
                    authProfile.AuthProvider.ToString().ToLowerInvariant(),
                    authProfile.Email,
                    authProfile.ImageUrl,
                    GuidMaker.NewGuid.ToString(),
                    authProfile.FirstName,
                    authProfile.LastName,
                    authProfile.FullName,
                    AccountType.Free,
                    true,
                    false,
                    SystemTime.UtcNow,
                    SystemTime.UtcNow,
                    SystemTime.UtcNow);
            }

            return profile;
        }

        private async Task UpdateProfiles(Profile activeProfile)
        {
            // A null result from the repository is treated as an empty list.
            var profiles = await _profileRepository.RetrieveAll().ConfigureAwait(false) ?? new List<Profile>();
   
            // Clear the any cached ActiveProfiles
            foreach (var profile in profiles)
            {
                // Every loaded profile is cleared first, so after this method only the matched or
                // added profile is flagged active.
                profile.UpdateIsActiveSyncProfile(false);
            }

            var existingProfile = profiles.FirstOrDefault(x => x.Id == activeProfile.Id);

            if (existingProfile != null)
            {
                existingProfile.UpdateIsActiveSyncProfile(true);
                // The stored instance is kept and updated from the active profile, so the list
                // never holds two entries with the same id.
                existingProfile.Update(activeProfile);
            }
            else
            {
                activeProfile.UpdateIsActiveSyncProfile(true);
                profiles.Add(activeProfile);
            }

            // The whole list is written back in one call, saving both the cleared flags and the
            // active one.
            await _profileRepository.CreateOrUpdate(profiles).ConfigureAwait(false);
        }

        private async Task SyncProfile(Profile activeProfile)
        {
            var response = await _profileApiService.Value.SyncProfile(new Request { Profile = activeProfile }).ConfigureAwait(false);

            // Success needs both IsSuccess and a non-null reply. Otherwise the thrown exception
            // carries the HTTP code and message, and the outer catch logs it.
            if (response.IsSuccess && response.Response != null)
            {
                var updatedProfile = response.Response!.Profile;
                // The server's values are copied into the same instance, so later steps, including
                // the account-type comparison, use the server's data.
                activeProfile.Update(updatedProfile);
            }
            else
            {
                throw new Exception($"Sync Profile Failed - HttpStatusCode ({response.HttpCode}) - Message - ({response.Message})");
            }
        }

        private async Task CleanupTemporaryProfile(Profile activeProfile)
        {
            var profile = (await _profileRepository.Retrieve(x => x.Id == Constants.Defaults.ProfileId))?.FirstOrDefault();

            if (profile != null)
            {
                // Deleting the temporary profile and passing its account id to the data processor
                // with the active profile run concurrently.
                var deleteTask = _profileRepository.Delete(profile.Id);
                var updateDataTask = _userLoggedInDataProcessor.Value.UpdateData(activeProfile, profile.AccountId);
                await Task.WhenAll(deleteTask, updateDataTask).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The original profile is the locally active one read before the sync. Any change of
        /// account type, not only an upgrade, opens the modal with the new type and then sends
        /// AccountUpgraded.
        /// </summary>
        private async Task ShowAccountTypeChanged(Profile originalProfile, Profile activeProfile)
        {
            if (originalProfile.AccountType != activeProfile.AccountType)
            {
                await MainThread.InvokeOnMainThreadAsync(async () => await _navigationService.Value.NavigateToModal<AccountTypeChangedViewModel>(activeProfile.AccountType));
                _messagingCenter.Send(this, "AccountUpgraded");
            }
        }
    }
}
