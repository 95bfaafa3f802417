/*
 * Synchronises local child, daily child event and daily general event records with a remote API,
 * one run at a time. SyncClient first creates future event records and loads the active profile in
 * parallel. When the device is offline or logged out, or the profile lacks premium access, it only
 * refreshes the selected child and local notifications. Otherwise it announces that a sync has
 * started, records the local last-updated dates, and sends a request built from the stored last
 * sync date. It applies the response only if no local event changed while the request was out. The
 * finally block always announces that the sync has ended and releases the semaphore.
 */
using DryIoc;
using static ProjectHermes.Common.Messages.ClientSync;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using ProjectHermes.Database.Services;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Common.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ProjectHermes.Services.Sync
{
    /// <summary>
    /// Each collaborator comes in through the constructor; the three Lazy ones are resolved only
    /// when their Value is first read during a sync.
    /// </summary>
    public class ClientSyncService : IClientSyncService
    {
        private readonly IChildRepository _childRepository;
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly IProfileRepository _profileRepository;
        private readonly Lazy<IClientApiService> _clientApiService;
        private readonly IPreferencesService _preferencesService;
        private readonly IMessagingCenter _messagingCenter;
        private readonly Lazy<ILocalNotificationScheduler> _localNotificationScheduler;
        private readonly Lazy<IDatabaseRecordProvisioningService> _databaseRecordProvisioningService;
        private readonly IAuthenticationManager _authenticationManager;
        /// <summary>
        /// A count of 1 means only one SyncClient body runs at a time; later callers wait their
        /// turn rather than being dropped.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public ClientSyncService(IChildRepository childRepository,
                                 IDailyGeneralEventRepository dailyGeneralEventRepository,
                                 IDailyChildEventRepository dailyChildEventRepository,
                                 IProfileRepository profileRepository,
                                 Lazy<IClientApiService> clientApiService,
                                 IPreferencesService preferencesService,
                                 IMessagingCenter messagingCenter,
                                 Lazy<ILocalNotificationScheduler> localNotificationScheduler,
                                 Lazy<IDatabaseRecordProvisioningService> databaseRecordProvisioningService,
                                 IAuthenticationManager authenticationManager)
        {
            _childRepository = childRepository;
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            _dailyChildEventRepository = dailyChildEventRepository;
            _profileRepository = profileRepository;
            _clientApiService = clientApiService;
            _preferencesService = preferencesService;
            _messagingCenter = messagingCenter;
            _localNotificationScheduler = localNotificationScheduler;
            _databaseRecordProvisioningService = databaseRecordProvisioningService;
            _authenticationManager = authenticationManager;
        }

        public async Task SyncClient(string clientSource )
        {
            try
            {
                // No token is passed, but if the wait is ever cancelled the method returns before
                // the try block, so its finally does not release a slot that was never taken.
                await _semaphoreSlim.WaitAsync();
            }
            catch (OperationCanceledException)
            {
                return;
            }

            Profile? profile = null;

            try
            {
                Log.Logger.Information("Client Sync Service - Sync Initiated");

                // Both tasks are started before either is awaited so the profile read and record
                // provisioning overlap.
                var profileTask = _profileRepository.RetrieveActiveProfile();

                var dateProvisionTask = ProvisionEventRecords();

                await Task.WhenAll(profileTask, dateProvisionTask)
                          .ConfigureAwait(false);

                // Reading Result cannot block here because WhenAll has already completed both
                // tasks.
                profile = profileTask.Result;

                // A null profile gives null == false, which is false, so a missing profile does
                // not by itself skip the sync; only an explicit false for premium access does.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet ||
                    !_authenticationManager.IsLoggedIn ||
                    profile?.HasPremiumAccess == false)
                {
                    await ProcessChildAndLocalNotifications()
                                .ConfigureAwait(false);

                    Log.Logger.Debug(
                          "Client Sync Service - Not Executed - {NetworkAccess} - {HasPremiumAccess} - {IsLoggedIn}",
                          Connectivity.NetworkAccess,
                          profile?.HasPremiumAccess,
                          _authenticationManager.IsLoggedIn
                    );

                    return;
                }

                // Listeners see true here and false from the finally block, whether the sync
                // succeeds, fails or throws.
                _messagingCenter.Send(this,
                                  "ClientSyncStatusChanged",
                                  true);

                // These dates are taken before the network call so CheckItemsModifiedDuringSync
                // can tell whether local writes happened while waiting for the server.
                var syncDates = await RetrieveLastUpdatedDates()
                                      .ConfigureAwait(false);

                var response = await PerformSync(clientSource)
                                     .ConfigureAwait(false);

                Log.Logger.Information("Client Sync Service - Success {Status}", response?.IsSuccess);

                // PerformSync returns null on any exception, so a failed call skips this block but
                // still reaches notification processing.
                if (response?.Response != null && response.IsSuccess)
                {

                    var isModified = await CheckItemsModifiedDuringSync(syncDates)
                                             .ConfigureAwait(false);

                    // A local change during the round trip discards the server data, so it cannot
                    // overwrite that change. LastSyncDate is also left unchanged, because only
                    // UpdateEvents advances it, so the next run sends those changes again.
                    if (!isModified)
                    {
                        await UpdateEvents(response.Response)
                                    .ConfigureAwait(false);

                        await _databaseRecordProvisioningService.Value.CreateChildReminders()
                                                                .ConfigureAwait(false);
                    }

                    Log.Logger.Debug("Client Sync Service - Sync Data Processed");
                }

                // This runs after both applied and discarded responses so the selected child and
                // reminders match whatever the database now holds.
                await ProcessChildAndLocalNotifications()
                            .ConfigureAwait(false);

                Log.Logger.Information("Client Sync Service - Sync Complete");
            }
            catch (ContainerException exception)
            {
                // Container resolution failures, for example from a Lazy dependency's Value, are
                // logged with the container's details instead of only the message.
                Log
                    .Logger
                    .Error(exception, "Client Sync Service - Container Error : {Message}", exception.TryGetDetails(App.Container));
            }
            catch (Exception exception)
            {
                // The profile may still be null here if the failure happened before the profile
                // task completed.
                Log.Logger.Error(exception,
                                 "Client Sync Service - Sync Error : {Message} {@Profile}",
                                 exception.Message,
                                 profile);
            }
            finally
            {
                _messagingCenter.Send(this, "ClientSyncStatusChanged", false);
                _semaphoreSlim.Release();
            }
        }

        private async Task<ApiResponse<Response>?> PerformSync(string clientSource)
        {
            try
            {
                // The request is built and awaited first, then sent; an exception from either step
                // is swallowed and turned into null.
                return await _clientApiService.Value
                                              .SyncClient(await ConstructRequest(_preferencesService.LastSyncDate, clientSource)
                                                              .ConfigureAwait(false))
                                              .ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private async Task<Request> ConstructRequest(DateTimeOffset lastSyncDate, string clientSource)
        {
            // The profile is read again rather than passed in, and unlike in SyncClient its
            // HasPremiumAccess is read without a null check.
            var profile = await _profileRepository.RetrieveActiveProfile();

            Request request;

            if (profile.HasPremiumAccess)
            {
                var children = await _childRepository.RetrieveAllChildrenForAccount(profile.AccountId)
                                                     .ConfigureAwait(false);

                var generalEventTask = _dailyGeneralEventRepository.RetrieveEventsToSync(profile.AccountId, lastSyncDate);
                // Child events are selected by the ids of every child on the account, each limited
                // to changes since lastSyncDate.
                var dailyEventTask
                    = _dailyChildEventRepository.RetrieveEventsToSync(children.Select(x => x.ChildId)
                                                                              .ToList(),
                                                                      lastSyncDate);

                await Task.WhenAll(generalEventTask, dailyEventTask)
                          .ConfigureAwait(false);

                request = new Request
                {
                    ChildEvents = dailyEventTask.Result.ToList(),
                    GeneralEvents = generalEventTask.Result.ToList(),
                    Children = children,
                    LastSyncDate = lastSyncDate,
                    ApplicationVersion = VersionTracking.CurrentVersion,
                    ClientSource = clientSource
                };
            }
            else
            {
                // Non-premium profiles send only the last sync date, with no local children or
                // events.
                request = new Request
                {
                    LastSyncDate = lastSyncDate
                };
            }

            Log
                .Logger
                .Debug("Client Sync Service - Generated Request - {NoDailyChildEvents} - {NoDailyGeneralEvents} - {NoChildren} ",
                       request.ChildEvents.Count,
                       request.GeneralEvents.Count,
                       request.Children.Count);

            return request;
        }

        private async Task UpdateEvents(Response syncResponse)
        {
            // The three upserts run concurrently and are not ordered relative to one another.
            var childEventsUpdate = _childRepository.CreateOrUpdate(syncResponse.Children);

            var dailyChildEventsUpdate = _dailyChildEventRepository.CreateOrUpdate(syncResponse.ChildEvents);

            var generalEventsUpdate = _dailyGeneralEventRepository.CreateOrUpdate(syncResponse.GeneralEvents);

            await Task.WhenAll(generalEventsUpdate, dailyChildEventsUpdate, childEventsUpdate)
                      .ConfigureAwait(false);

            // The sync date moves to the current UTC time only after all three writes finish; if
            // any write throws, the old date stays and the next request covers the same window
            // again.
            _preferencesService.LastSyncDate = SystemTime.UtcNow;
        }

        private async Task ProvisionEventRecords()
        {
            var childEventsTask = _databaseRecordProvisioningService.Value.CreateFutureDailyChildEvents();

            var generalEventsTask =
                _databaseRecordProvisioningService.Value.CreateFutureDailyGeneralEvents();

            await Task.WhenAll(generalEventsTask, childEventsTask)
                      .ConfigureAwait(false);
        }

        private async Task<(DateTimeOffset childEventsSyncDate, DateTimeOffset generalEventsSyncDate)> RetrieveLastUpdatedDates()
        {
            // Both repositories are queried concurrently; the tuple keeps the child date first and
            // the general date second.
            var childEventTask = _dailyChildEventRepository.RetrieveLastUpdatedDate();

            var generalEventTask = _dailyGeneralEventRepository.RetrieveLastUpdatedDate();

            await Task.WhenAll(childEventTask, generalEventTask)
                      .ConfigureAwait(false);

            return (childEventTask.Result, generalEventTask.Result);
        }

        private async Task<bool> CheckItemsModifiedDuringSync((DateTimeOffset childEventsSyncDate, DateTimeOffset generalEventsSyncDate) syncDates)
        {
            var childEventTask = _dailyChildEventRepository.RetrieveLastUpdatedDate();

            var generalEventTask = _dailyGeneralEventRepository.RetrieveLastUpdatedDate();

            await Task.WhenAll(childEventTask, generalEventTask)
                      .ConfigureAwait(false);

            // The check is strictly greater-than. If the child snapshot was 10:00 and the date is
            // now 10:02, the result is true. An unchanged 10:00 against 10:00 counts as
            // unmodified.
            var isModified = syncDates.childEventsSyncDate < childEventTask.Result ||
                             syncDates.generalEventsSyncDate < generalEventTask.Result;

            return isModified;
        }

        private async Task ProcessChildAndLocalNotifications()
        {
            // Fixing the selected child and rescheduling notifications run concurrently, so
            // neither waits on the other.
            var fixChildTask = UpdateSelectedChild();

            var localNotificationsTask = _localNotificationScheduler.Value
                                                                   .RescheduleAllLocalNotifications();

            await Task.WhenAll(fixChildTask, localNotificationsTask)
                      .ConfigureAwait(false);
        }

        private async Task UpdateSelectedChild()
        {
            var children
                = (await _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId)
                                         .ConfigureAwait(false)).ToList();

            // If the stored selection is not an active child on the account, the first active
            // child becomes selected; with no active children the selection becomes an empty
            // string.
            if (!children.Any(x => x.ChildId == _preferencesService.SelectedChildId))
            {
                _preferencesService.SelectedChildId = children.FirstOrDefault()
                                                              ?.ChildId ?? "";
            }
        }
    }
}
