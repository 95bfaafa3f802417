/*
 * Creates, updates and deletes a child record. Each operation reads the active profile, changes
 * the Child and writes it through IChildRepository, then rebuilds or removes the related daily
 * events and reminders. Each operation passes the profile's FullName into the Child call, starts a
 * client sync through TaskMonitor without waiting for it, and logs the child. Most awaits use
 * ConfigureAwait(false), so code after them may continue on another thread. The selected child id
 * in preferences is set after a create when it is empty, and moved to another child when the
 * selected one is deleted.
 */
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Database;
using ProjectHermes.Database.Services;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Sync;
using Serilog;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ProjectHermes.Features.Children.Managers
{
    public class ChildManager : IChildManager
    {
        private readonly IChildRepository _childRepository;
        private readonly IProfileRepository _profileRepository;
        private readonly IDatabaseRecordProvisioningService _databaseRecordProvisioningService;
        private readonly IPreferencesService _preferencesService;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly IChildReminderRepository _childReminderRepository;
        private readonly IClientSyncService _clientSyncService;

        public ChildManager(IChildRepository childRepository,
                            IProfileRepository profileRepository,
                            IDatabaseRecordProvisioningService databaseRecordProvisioningService,
                            IPreferencesService preferencesService,
                            IDailyChildEventRepository dailyChildEventRepository,
                            IChildReminderRepository childReminderRepository,
                            IClientSyncService clientSyncService)
        {
            _childRepository = childRepository;
            _profileRepository = profileRepository;
            _databaseRecordProvisioningService = databaseRecordProvisioningService;
            _preferencesService = preferencesService;
            _dailyChildEventRepository = dailyChildEventRepository;
            _childReminderRepository = childReminderRepository;
            _clientSyncService = clientSyncService;
        }

        public async Task<Child> CreateChild(string childName, Gender gender, DateTime dateOfBirth, bool isPremature, string imageUrl)
        {
            var profile = await _profileRepository.RetrieveActiveProfile().ConfigureAwait(false);

            // A fresh id from GuidMaker becomes the ChildId; the account and the author name come
            // from the active profile.
            var child = new Child(profile.AccountId, GuidMaker.NewGuid.ToString(), childName, gender, dateOfBirth, isPremature, imageUrl, profile.FullName);
            await _childRepository.CreateOrUpdate(child).ConfigureAwait(false);

            // The child is stored before these tasks start. The three provisioning tasks run at
            // the same time, and WhenAll waits for all of them before any failure is rethrown
            // here.
            var createDailyChildEventsTask = _databaseRecordProvisioningService.CreateAllDailyChildEvents();
            var createDailyGeneralEventsTask = _databaseRecordProvisioningService.CreateAllDailyGeneralEvents();
            var createChildReminders = _databaseRecordProvisioningService.CreateChildReminders();

            await Task.WhenAll(createDailyChildEventsTask, createDailyGeneralEventsTask, createChildReminders).ConfigureAwait(false);

            // Runs only after provisioning succeeds, so a failed provisioning leaves the
            // preference unchanged.
            SetSelectedChild(child.ChildId);

            // Not awaited: the method logs and returns while the sync is still running.
            TaskMonitor.Create(async () => await _clientSyncService.SyncClient("Create Child"));

            Log.Logger.Information("Child Manager - Child Created {@Child}", child);
            return child;
        }

        public async Task DeleteChild(Child child)
        {
            var profile = await _profileRepository.RetrieveActiveProfile().ConfigureAwait(false);

            // The child is marked as deleted and later written back with CreateOrUpdate, instead
            // of being removed from the child repository.
            child.Delete(profile.FullName);

            // Runs before the writes below, while the repository still lists this child as active.
            // That is why UpdateSelectedChildIfDeleted filters it out by id.
            await UpdateSelectedChildIfDeleted(child);

            // Deleting the events, writing the child and deleting the reminder run at the same
            // time. DeleteForChild removes only the first reminder found for this child.
            var dailyChildEventsTask = _dailyChildEventRepository.DeleteEventsForChild(child.ChildId, profile.FullName);
            var createChildTask = _childRepository.CreateOrUpdate(child);
            var deleteChildReminderTask = _childReminderRepository.DeleteForChild(child.ChildId);

            await Task.WhenAll(createChildTask, dailyChildEventsTask, deleteChildReminderTask).ConfigureAwait(false);

            TaskMonitor.Create(async () => await _clientSyncService.SyncClient("Delete Child"));

            Log.Logger.Information("Child Manager - Child Deleted {@Child}", child);
        }

        public async Task UpdateChild(Child existingChild, string name, Gender gender, DateTime dateOfBirth, bool isPremature, string imageUrl)
        {
            var profile = await _profileRepository.RetrieveActiveProfile().ConfigureAwait(false);

            existingChild.Update(name, gender, dateOfBirth, isPremature, imageUrl, profile.FullName);
            await _childRepository.CreateOrUpdate(existingChild).ConfigureAwait(false);

            // Daily events are provisioned again after an update, but reminders are not, unlike in
            // CreateChild.
            var createDailyChildEventsTask = _databaseRecordProvisioningService.CreateAllDailyChildEvents();
            var createDailyGeneralEventsTask = _databaseRecordProvisioningService.CreateAllDailyGeneralEvents();

            await Task.WhenAll(createDailyChildEventsTask, createDailyGeneralEventsTask).ConfigureAwait(false);

            TaskMonitor.Create(async () => await _clientSyncService.SyncClient("Update Child"));

            Log.Logger.Information("Child Manager - Child Updated {@ExistingChild}", existingChild);
        }

        private void SetSelectedChild(string childId)
        {
            // Only an exactly empty id counts as no selection. The first child created becomes
            // selected and later creates leave the selection alone. A selection cleared to "" by
            // UpdateSelectedChildIfDeleted also qualifies.
            if (_preferencesService.SelectedChildId == string.Empty)
                _preferencesService.SelectedChildId = childId;
        }

        private async Task UpdateSelectedChildIfDeleted(Child child)
        {
            // Example: with active children A and B and A selected, deleting A selects B. Deleting
            // the only child sets "", so the next CreateChild selects the child it creates.
            if (_preferencesService.SelectedChildId == child?.ChildId)
            {
                var children = await _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);
                _preferencesService.SelectedChildId = children?.FirstOrDefault(c => c.ChildId != child?.ChildId)?.ChildId ?? "";
            }
        }
    }
}
