/*
 * Moves everything stored under one account id over to a new profile. UpdateData first reads the
 * original account's children to learn their ids, because child events are found by child id
 * rather than by account. It then reads children, child events and general events concurrently,
 * and passes each list to its own helper, and those helpers also run concurrently. Children and
 * child events are changed in place and saved back. General events are rebuilt as new objects
 * under the new account id, and the old records are deleted by the original id. Every record and
 * nested item is stamped by UpdateCommonFields with the new profile's full name and the current
 * UTC time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database;
using VelriVik.Common.Providers;

namespace ProjectHermes.Features.Login
{
    public class UserLoggedInDataProcessor : IUserLoggedInDataProcessor
    {
        private readonly IChildRepository _childRepository;
        private readonly IDailyChildEventRepository _dailyChildEventRepository;
        private readonly IDailyGeneralEventRepository _dailyGeneralEventRepository;

        public UserLoggedInDataProcessor(IChildRepository childRepository, IDailyChildEventRepository dailyChildEventRepository, IDailyGeneralEventRepository dailyGeneralEventRepository)
        {
            _childRepository = childRepository;
            _dailyChildEventRepository = dailyChildEventRepository;
            _dailyGeneralEventRepository = dailyGeneralEventRepository;
        }

        public async Task UpdateData(Profile newProfile, string originalAccountId)
        {
            // Child events carry only a child id, so the original account's children are read
            // first to get the ids that the event query filters on. A null result becomes an empty
            // list, so the event query then matches nothing.
            IEnumerable<string> childrenIds = (await _childRepository.Retrieve(x => x.AccountId == originalAccountId).ConfigureAwait(false))?.Select(x => x.ChildId) ?? new List<string>();

            Task<IList<Child>> childrenTask = _childRepository.Retrieve(x => x.AccountId == originalAccountId);
            Task<IList<DailyGeneralEvent>> generalEventsTask = _dailyGeneralEventRepository.Retrieve(x => x.AccountId == originalAccountId);
            Task<IList<DailyChildEvent>> childEventsTask = _dailyChildEventRepository.Retrieve(x => childrenIds.Contains(x.ChildId));

            // All three reads finish here, so the Result accesses in the next lines return at once
            // instead of blocking.
            await Task.WhenAll(childrenTask, generalEventsTask, childEventsTask).ConfigureAwait(false);

            Task updateChildrenTask = UpdateChildren(newProfile, childrenTask.Result);
            Task updateChildEventsTask = UpdateChildEvents(newProfile, childEventsTask.Result);
            Task createGeneralEventsTask = RecreateGeneralEvents(newProfile, generalEventsTask.Result);

            // Each helper returns an already-completed task when its list is null, so a missing
            // list adds no work to this wait.
            await Task.WhenAll(updateChildrenTask, updateChildEventsTask, createGeneralEventsTask);
        }

        private Task<int> UpdateChildren(Profile newProfile, IList<Child> children)
        {
            if (children == null)
            {
                return Task.FromResult(0);
            }

            foreach (Child child in children)
            {
                // Children move to the new account by overwriting AccountId on the retrieved
                // objects, and the same objects are then saved back.
                child.AccountId = newProfile.AccountId;
                UpdateCommonFields(newProfile, child);
            }

            return _childRepository.CreateOrUpdate(children);
        }

        private Task<int> UpdateChildEvents(Profile newProfile, IList<DailyChildEvent> childEvents)
        {
            if (childEvents == null)
            {
                return Task.FromResult(0);
            }

            foreach (DailyChildEvent dailyChildEvent in childEvents)
            {
                UpdateCommonFields(newProfile, dailyChildEvent);

                // ToList is called only so that ForEach can be used. The items are the same
                // references, so stamping them changes the event that is saved below.
                dailyChildEvent.Bottles.ToList().ForEach(x => UpdateCommonFields(newProfile, x));
                dailyChildEvent.BreastFeedings.ToList().ForEach(x => UpdateCommonFields(newProfile, x));
                dailyChildEvent.Diapers.ToList().ForEach(x => UpdateCommonFields(newProfile, x));
                dailyChildEvent.Feedings.ToList().ForEach(x => UpdateCommonFields(newProfile, x));
                dailyChildEvent.Heights.ToList().ForEach(x => UpdateCommonFields(newProfile, x));
                dailyChildEvent.Medicines.ToList().ForEach(x => UpdateCommonFields(newProfile, x));
                dailyChildEvent.Temperatures.ToList().ForEach(x => UpdateCommonFields(newProfile, x));
                dailyChildEvent.Weights.ToList().ForEach(x => UpdateCommonFields(newProfile, x));
            }

            return _dailyChildEventRepository.CreateOrUpdate(childEvents);
        }

        private Task RecreateGeneralEvents(Profile newProfile, IList<DailyGeneralEvent> generalEvents)
        {
            if (generalEvents == null)
            {
                return Task.FromResult(0);
            }

            var generalEventsToSave = new List<DailyGeneralEvent>();
            // Every item came from a query on the original account id, so this yields that id.
            // When the list is empty it is null.
            string accountId = generalEvents.Select(x => x.AccountId).Distinct().FirstOrDefault();
            foreach (DailyGeneralEvent dailyGeneralEvent in generalEvents)
            {
                UpdateCommonFields(newProfile, dailyGeneralEvent);

                dailyGeneralEvent.Pumps.ToList().ForEach(x => UpdateCommonFields(newProfile, x));
                // A new object carrying the new account id is built instead of changing AccountId
                // on the old one. The old records are removed by the delete below, which matches
                // the original id.
                var newDailyGeneralEvent = new DailyGeneralEvent(newProfile.AccountId, dailyGeneralEvent.Pumps, dailyGeneralEvent.LoggedDate, dailyGeneralEvent.CreatedBy, dailyGeneralEvent.CreationDate, dailyGeneralEvent.UpdatedDate, dailyGeneralEvent.UpdatedBy, dailyGeneralEvent.State);
                generalEventsToSave.Add(newDailyGeneralEvent);
            }

            // The delete and the save are both started before either is awaited, and WhenAll
            // completes only when both have.
            Task<int> deleteGeneralEvents = _dailyGeneralEventRepository.Delete(x => x.AccountId == accountId);
            Task<int> updateGeneralEvents = _dailyGeneralEventRepository.CreateOrUpdate(generalEventsToSave);

            return Task.WhenAll(deleteGeneralEvents, updateGeneralEvents);
        }

        /// <summary>
        /// Sets both author fields to the new profile's full name and the update time to
        /// SystemTime.UtcNow. The creation date is not touched.
        /// </summary>
        private static void UpdateCommonFields(Profile newProfile, BaseRepresentation baseRepresentation)
        {
            baseRepresentation.ChangeCreatedBy(newProfile.FullName);
            baseRepresentation.ChangeUpdatedBy(newProfile.FullName);
            baseRepresentation.UpdatedDate = SystemTime.UtcNow;
        }
    }
}
