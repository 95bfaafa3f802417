/*
 * Coordinates app startup work: database initialisation on request, and maintenance started as
 * three independent background jobs. The main job is serialised by a one-slot semaphore, so
 * repeated calls run it one at a time. It provisions daily events, resets the last sync date after
 * a build change, then processes pending payments and syncs the profile, client and push token, in
 * that order. Any exception is logged and skips the remaining steps of that run. The services
 * wrapped in Lazy are only created when a job first touches them.
 */
using ProjectHermes.Database.Services;
using ProjectHermes.Features.InAppPurchases.Managers;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.PushNotification;
using ProjectHermes.Services.Sync;
using Serilog;
using VelriVik.Common.TaskMonitor;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using BlobContainerType = ProjectHermes.Common.Messages.Enums.BlobContainerType;

namespace ProjectHermes.Features.Home.Managers
{
    public class StartUpManager : IStartUpManager
    {
        private readonly IDatabaseRecordProvisioningService _databaseRecordProvisioningService;
        /// <summary>
        /// Lazy wrappers defer building these services until .Value is read inside a method or
        /// background job.
        /// </summary>
        private readonly Lazy<IBlobSignatureApiService> _blobSignatureApiService;
        private readonly Lazy<IDatabaseConfigurationService> _databaseConfigurationService;
        private readonly Lazy<IClientSyncService> _clientSyncService;
        private readonly IPreferencesService _preferencesService;
        private readonly Lazy<IIdentifyProviderSyncService> _identifyProviderSyncService;
        private readonly Lazy<IInAppPurchaseManager> _inAppPurchaseManager;
        private readonly Lazy<IPushNotificationTokenService> _pushNotificationTokenService;
        /// <summary>
        /// Initial count 1 and maximum 1 make this an async mutex around the main maintenance job.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim =new SemaphoreSlim(1,1);

        public StartUpManager(IDatabaseRecordProvisioningService databaseRecordProvisioningService, Lazy<IBlobSignatureApiService> blobSignatureApiService, Lazy<IDatabaseConfigurationService> databaseConfigurationService, Lazy<IClientSyncService> clientSyncService, IPreferencesService preferencesService, Lazy<IIdentifyProviderSyncService> identifyProviderSyncService,Lazy<IInAppPurchaseManager> inAppPurchaseManager, Lazy<IPushNotificationTokenService> pushNotificationTokenService)
        {
            _databaseRecordProvisioningService = databaseRecordProvisioningService;
            _blobSignatureApiService = blobSignatureApiService;
            _databaseConfigurationService = databaseConfigurationService;
            _clientSyncService = clientSyncService;
            _preferencesService = preferencesService;
            _identifyProviderSyncService = identifyProviderSyncService;
            _inAppPurchaseManager = inAppPurchaseManager;
            _pushNotificationTokenService = pushNotificationTokenService;
        }

        public void InitialiseDatabase()
        {
            _databaseConfigurationService.Value.Initialise();
        }

        public void PerformMaintenanceTasks()
        {
            //Note separate tasks otherwise the monitor waits for all tasks to complete
            TaskMonitor.Create(async () =>
            {
                // A second PerformMaintenanceTasks call queues here until the first run releases.
                // The other two jobs below are not guarded.
                await _semaphoreSlim.WaitAsync();
                
                try
                {
                    // On the first launch of a build, all daily events are created before the
                    // future ones below.
                    await RunVersionSpecificMaintenanceTasks();

                    // Both provisioning calls start before either is awaited, so they run
                    // concurrently. WhenAll faults if either one fails.
                    var dailyChildEventsTask = _databaseRecordProvisioningService.CreateFutureDailyChildEvents();
                    var dailyGeneralEventsTask = _databaseRecordProvisioningService.CreateFutureDailyGeneralEvents();

                    await Task.WhenAll(dailyChildEventsTask, dailyGeneralEventsTask).ConfigureAwait(false);
                
                    // Runs after provisioning and before SyncClient, so a fresh build syncs with
                    // the reset date.
                    ResetLastSyncDateOnAppUpdate();
                    // Each step is awaited in turn. A failure in one skips the later steps and
                    // lands in the catch below.
                    await _inAppPurchaseManager.Value.ProcessPendingPayment().ConfigureAwait(false);
                    await _identifyProviderSyncService.Value.SyncProfile().ConfigureAwait(false);
                    await _clientSyncService.Value.SyncClient("Maintenance Task").ConfigureAwait(false);
                    await _pushNotificationTokenService.Value.RegisterToken().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e, "StartUpManager - Perform Maintenance Task Failed - {Message}", e.Message);
                }
                finally
                {
                    // Release sits in finally so that a failed run does not block every later run.
                    _semaphoreSlim.Release();
                }
            });

            // This job and the next run outside the semaphore and concurrently with the main job,
            // so their failures are handled apart from it.
            TaskMonitor.Create(() =>
            {
                return _databaseRecordProvisioningService.CreateChildReminders();
            });
            
            TaskMonitor.Create(() =>
            {
                return _blobSignatureApiService.Value.RefreshBlobReadAccessToken(BlobContainerType.Profile);
            });
        }

        private void ResetLastSyncDateOnAppUpdate()
        {
            // Xamarin.Essentials reports true on the first launch after the installed build
            // changes, including a fresh install.
            if(VersionTracking.IsFirstLaunchForCurrentBuild)
            {
                Log.Logger.Debug("StartUp Manager - Resetting LastSyncDate - {CurrentVersion} - {PreviousVersion} - {CurrentBuildId} - {PreviousBuildId}",VersionTracking.CurrentVersion,VersionTracking.PreviousVersion,VersionTracking.CurrentBuild,VersionTracking.PreviousBuild);
                _preferencesService.ResetLastSyncDate();
            }
        }

        /// <summary>
        /// Uses the same first-launch-for-build check as ResetLastSyncDateOnAppUpdate, so both run
        /// on the same launches.
        /// </summary>
        private async Task RunVersionSpecificMaintenanceTasks()
        {
            if (VersionTracking.IsFirstLaunchForCurrentBuild)
            {
                var dailyChildEventsTask = _databaseRecordProvisioningService.CreateAllDailyChildEvents();
                var dailyGeneralEventsTask = _databaseRecordProvisioningService.CreateAllDailyGeneralEvents();

                await Task.WhenAll(dailyChildEventsTask, dailyGeneralEventsTask).ConfigureAwait(false);
            }
        }
    }
}
