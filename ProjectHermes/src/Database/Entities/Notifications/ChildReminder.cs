/*
 * Keeps one child's local reminder settings, one entry per supported sub-event type. The
 * constructor that takes a child id fills the full set. CreateMissingLocalReminders tops up a
 * loaded record without changing its existing entries. Lookups by type fall back to a reminder
 * that is not stored.
 */
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.DailyGeneralEvent.SubEvents;
using VelriVik.Common.Providers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectHermes.Database.Entities.Notifications
{
    public class ChildReminder
    {
        /// <summary>
        /// Twelve types; a type added here is added to an existing record the next time
        /// CreateMissingLocalReminders runs on it.
        /// </summary>
        private readonly IList<Type> _supportedLocalReminderTypes = new List<Type>
        {
            typeof(DiaperEvent),
            typeof(BottleEvent),
            typeof(FeedingEvent),
            typeof(BreastFeedEvent),
            typeof(SleepEvent),
            typeof(HeightEvent),
            typeof(MedicineEvent),
            typeof(WeightEvent),
            typeof(TemperatureEvent),
            typeof(PumpEvent),
            typeof(HeadCircumferenceEvent),
            typeof(BathEvent)
        };

        public string Id { get; set; } = GuidMaker.NewGuid.ToString();

        public string ChildId { get; set; } = "";

        public IList<LocalReminder> LocalReminders { get; set; } = new List<LocalReminder>();

        /// <summary>
        /// Leaves ChildId empty and LocalReminders empty until CreateMissingLocalReminders is
        /// called.
        /// </summary>
        public ChildReminder()
        {
        }

        public ChildReminder(string childId)
        {
            ChildId = childId;
            CreateMissingLocalReminders();
        }

        public void CreateMissingLocalReminders()
        {
            foreach (var currentNotificationType in _supportedLocalReminderTypes)
            {
                // Matches on SubEventType, so a type already present keeps its stored settings and
                // this loop never adds a second entry for it.
                if (!LocalReminders.Any(x => x.SubEventType == currentNotificationType))
                {
                    LocalReminders.Add(new LocalReminder(currentNotificationType.AssemblyQualifiedName, false, true, default, default));
                }
            }
        }

        public LocalReminder RetrieveLocalReminder<T>()
        {
            return RetrieveLocalReminder(typeof(T));
        }

        public LocalReminder RetrieveLocalReminder(Type type)
        {
            // The fallback is not added to LocalReminders, so changes made to it are not kept with
            // this record.
            return LocalReminders.FirstOrDefault(x => x.SubEventType == type) ?? new LocalReminder();
        }
    }
}
