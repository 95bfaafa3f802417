/*
 * Fills the local database with per-day records for the active account, up to and including
 * Constants.Defaults.MaxSupportedFutureDate. It creates one general event per date and one child
 * event per date for each active child, plus one reminder record per active child. The Future
 * methods continue from the last logged date, while the All methods start at a date of birth and
 * skip dates that already have records. Each method starts its repository reads together and
 * awaits them as a group. It then builds the new records in memory and saves them with a single
 * Create or CreateOrUpdate call.
 */
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database.Entities.Notifications;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProjectHermes.Database.Services
{
    public class DatabaseRecordProvisioningService : IDatabaseRecordProvisioningService
    {
        private readonly IProfileRepository _profileRepository;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;
        private readonly IChildRepository _childRepository;
        /// <summary>
        /// Resolved on first use, and only CreateChildReminders uses it.
        /// </summary>
        private readonly Lazy<IChildReminderRepository> _childReminderRepository;
        private readonly IPreferencesService _preferencesService;

        public DatabaseRecordProvisioningService(
            IProfileRepository profileRepository,
            IDailyChildEventRepository dailyChildEventRepository,
            IDailyGeneralEventRepository dailyGeneralEventRepository,
            IChildRepository childRepository,
            Lazy<IChildReminderRepository> childReminderRepository,
            IPreferencesService preferencesService)
        {
            _profileRepository = profileRepository;
            _dailyChildEventRepository = dailyChildEventRepository;
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
            _childRepository = childRepository;
            _childReminderRepository = childReminderRepository;
            _preferencesService = preferencesService;
        }

        public async Task CreateFutureDailyGeneralEvents()
        {
            var profileTask = _profileRepository.RetrieveActiveProfile();
            var lastLoggedDateTask = _dailyGeneralEventRepository.RetrieveLastLoggedDate(_preferencesService.ActiveAccountId);

            await Task.WhenAll(profileTask, lastLoggedDateTask).ConfigureAwait(false);

            if (!profileTask.IsCompletedSuccessfully || !lastLoggedDateTask.IsCompletedSuccessfully)
            {
                Log.Logger.Error(new Exception($"{nameof(DatabaseRecordProvisioningService)} - Error Creating Future Daily Events"), "Error Creating Future Daily Events {ProfileSuccess} {LastLoggedSuccess} {@ProfileException} {@LastLoggedException}",
                    profileTask.IsCompletedSuccessfully, lastLoggedDateTask.IsCompletedSuccessfully, profileTask.Exception, lastLoggedDateTask.Exception);
                return;
            }

            // DateTime.MinValue means nothing is logged yet, so generation starts now, keeping the
            // time of day. Otherwise it starts the day after the last logged date so that date is
            // not written twice, e.g. a last logged day 10 gives day 11 first.
            var currentLoggedDate = lastLoggedDateTask.Result == DateTime.MinValue ? SystemTime.UtcNow.LocalDateTime : lastLoggedDateTask.Result.AddDays(1);
            var newDailyGeneralEvents = new List<DailyGeneralEvent>();

            // The bound is inclusive. If the start already lies past it, the list stays empty and
            // Create receives an empty list.
            while (currentLoggedDate <= Constants.Defaults.MaxSupportedFutureDate)
            {
                newDailyGeneralEvents.Add(new DailyGeneralEvent(profileTask.Result.AccountId, currentLoggedDate, SystemTime.UtcNow, profileTask.Result.FullName));
                currentLoggedDate = currentLoggedDate.AddDays(1);
            }

            // All new days are saved in one batch rather than one call per day.
            await _dailyGeneralEventRepository.Create(newDailyGeneralEvents).ConfigureAwait(false);
        }

        public async Task CreateAllDailyGeneralEvents()
        {
            var childrenTask = _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);
            var profileTask = _profileRepository.RetrieveActiveProfile();
            var existingEventDates = _dailyGeneralEventRepository.RetrieveLoggedDates(_preferencesService.ActiveAccountId);

            await Task.WhenAll(profileTask, existingEventDates, childrenTask).ConfigureAwait(false);

            // With no active children there is no date of birth to start from, so nothing is
            // created.
            if (childrenTask.Result.Count == 0)
            {
                return;
            }

            // Starts at midnight of the earliest date of birth among active children, e.g. births
            // on days 3 and 10 of a month start at day 3.
            var currentLoggedDate = childrenTask.Result.Min(x => x.DateOfBirth).Date;
            var newDailyGeneralEvents = new List<DailyGeneralEvent>();

            while (currentLoggedDate <= Constants.Defaults.MaxSupportedFutureDate)
            {
                // Compares dates only, so an existing record at any time on that day counts. The
                // lookup rescans all existing dates for every day in the range.
                if (!existingEventDates.Result.Any(x => x.Date == currentLoggedDate))
                {
                    newDailyGeneralEvents.Add(new DailyGeneralEvent(profileTask.Result.AccountId, currentLoggedDate, SystemTime.UtcNow, profileTask.Result.FullName));
                }

                currentLoggedDate = currentLoggedDate.AddDays(1);
            }

            await _dailyGeneralEventRepository.Create(newDailyGeneralEvents).ConfigureAwait(false);
        }

        public async Task CreateFutureDailyChildEvents()
        {
            var childrenTask = _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);
            var profileTask = _profileRepository.RetrieveActiveProfile();

            await Task.WhenAll(childrenTask, profileTask).ConfigureAwait(false);

            var allNewDailyChildEvents = new List<DailyChildEvent>();
            // Each child gets its own Task.Run and its own list. The lists are merged only after
            // every task finishes, so no list is written from two threads.
            var createDaysTasks = childrenTask.Result.Select(child => Task.Run(async () =>
            {
                var newDailyChildEvents = new List<DailyChildEvent>();
                var currentLoggedDate = await _dailyChildEventRepository.RetrieveLastLoggedDate(child.ChildId).ConfigureAwait(false);

                // For a child with nothing logged, the start comes from LiteCollection as a whole,
                // not filtered by child: its earliest LoggedDate, or now if the collection is
                // empty. The extra day is not added in this branch.
                if (currentLoggedDate == DateTime.MinValue && _dailyChildEventRepository.LiteCollection is not null)
                {
                    currentLoggedDate = await _dailyChildEventRepository.LiteCollection.CountAsync() > 0 ? await _dailyChildEventRepository.LiteCollection.MinAsync(x => x.LoggedDate) : SystemTime.UtcNow.LocalDateTime;
                }
                else
                {
                    // Resume the day after this child's last logged date.
                    currentLoggedDate = currentLoggedDate.AddDays(1);
                }

                while (currentLoggedDate <= Constants.Defaults.MaxSupportedFutureDate)
                {
                    // profileTask was awaited before the tasks started, so reading Result here
                    // does not block.
                    newDailyChildEvents.Add(new DailyChildEvent(child.ChildId, currentLoggedDate, profileTask.Result.FullName));
                    currentLoggedDate = currentLoggedDate.AddDays(1);
                }

                return newDailyChildEvents;
            })).ToList();

            await Task.WhenAll(createDaysTasks).ConfigureAwait(false);
            // Lists are appended in the order the children were retrieved.
            createDaysTasks.ForEach(x => allNewDailyChildEvents.AddRange(x.Result));

            await _dailyChildEventRepository.Create(allNewDailyChildEvents).ConfigureAwait(false);
        }

        public async Task CreateAllDailyChildEvents()
        {
            var childrenTask = _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);
            var profileTask = _profileRepository.RetrieveActiveProfile();

            await Task.WhenAll(childrenTask, profileTask).ConfigureAwait(false);

            var allNewDailyChildEvents = new List<DailyChildEvent>();
            var createDaysTasks = childrenTask.Result.Select(child => Task.Run(async () =>
            {
                var newDailyChildEvents = new List<DailyChildEvent>();
                var existingEventDates = await _dailyChildEventRepository.RetrieveLoggedDates(child.ChildId).ConfigureAwait(false);
                // Each child starts from its own date of birth, unlike the general events, which
                // use the earliest one.
                var currentLoggedDate = child.DateOfBirth.Date;

                while (currentLoggedDate <= Constants.Defaults.MaxSupportedFutureDate)
                {
                    // As with the general events, only the date part is compared, so a record at
                    // any time that day prevents a duplicate.
                    if (!existingEventDates.Any(x => x.Date == currentLoggedDate))
                    {
                        newDailyChildEvents.Add(new DailyChildEvent(child.ChildId, currentLoggedDate, profileTask.Result.FullName));
                    }

                    currentLoggedDate = currentLoggedDate.AddDays(1);
                }

                return newDailyChildEvents;
            })).ToList();

            await Task.WhenAll(createDaysTasks).ConfigureAwait(false);
            createDaysTasks.ForEach(x => allNewDailyChildEvents.AddRange(x.Result));

            await _dailyChildEventRepository.Create(allNewDailyChildEvents).ConfigureAwait(false);
        }

        public async Task CreateChildReminders()
        {
            var childrenTask = _childRepository.RetrieveActiveChildrenForAccount(_preferencesService.ActiveAccountId);
            // The first access to Value creates the reminder repository.
            var childRemindersTask = _childReminderRepository.Value.RetrieveAll();

            await Task.WhenAll(childrenTask, childRemindersTask).ConfigureAwait(false);
            var newChildReminders = new List<Entities.Notifications.ChildReminder>();

            foreach (var currentChild in childrenTask.Result)
            {
                // Matching is by ChildId alone. Stored reminders for children not in the active
                // list are neither changed nor passed on below.
                var existingReminder = childRemindersTask.Result.FirstOrDefault(x => x.ChildId == currentChild.ChildId);

                if (existingReminder is not null)
                {
                    // Adds entries only for supported types the stored record lacks; existing
                    // entries keep their settings.
                    existingReminder.CreateMissingLocalReminders();
                }
                else
                {
                    // The constructor fills the record with every supported type.
                    existingReminder = new ChildReminder(currentChild.ChildId);
                }

                newChildReminders.Add(existingReminder);
            }

            // Updated and new records go through one CreateOrUpdate call.
            await _childReminderRepository.Value.CreateOrUpdate(newChildReminders).ConfigureAwait(false);
        }
    }
}
