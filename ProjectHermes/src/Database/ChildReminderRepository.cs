/*
 * Reads and deletes the reminder records stored for each child in the LiteDB store. Every method
 * runs its query inside a policy built by LiteDbPolicies with a retry count of 3. The two read
 * methods also wrap the retry inside a fallback policy that is given an empty result.
 */
using Polly;
using ProjectHermes.Database.Entities.Notifications;
using VelriVik.Database.LiteDB;
using VelriVik.Database.LiteDB.Infrastructure;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProjectHermes.Database
{
    public class ChildReminderRepository : BaseRepository<ChildReminder>, IChildReminderRepository
    {
        public ChildReminderRepository(ILiteDbFactory liteDbFactory) : base(liteDbFactory)
        {
        }

        /// <summary>
        /// Deletes only the first reminder that matches childId. It does nothing when there is no
        /// match.
        /// </summary>
        public async Task DeleteForChild(string childId)
        {
            await LiteDbPolicies.CreateRetryPolicy(3).ExecuteAsync(async () =>
            {
                var result = (await Retrieve(x => x.ChildId == childId).ConfigureAwait(false))?.FirstOrDefault();
                if (result != null)
                    await Delete(result.Id).ConfigureAwait(false);
            });
        }

        public async Task<ChildReminder> RetrieveForChild(string childId)
        {
            // Per Polly's WrapAsync, the fallback is the outer policy and the retry is the inner
            // one. The fallback therefore only sees the outcome after the retries are done. A
            // missing record also yields a new, empty ChildReminder, so callers get an object
            // rather than null.
            return await LiteDbPolicies.CreateFallbackPolicy(new ChildReminder()).WrapAsync(LiteDbPolicies.CreateRetryPolicy(3)).ExecuteAsync(async () =>
            {
                var result = (await Retrieve(x => x.ChildId == childId).ConfigureAwait(false))?.FirstOrDefault();
                return result ?? new ChildReminder();
            });
        }

        public async Task<IList<ChildReminder>> RetrieveForChildren(IList<string> childrenIds)
        {
            return await LiteDbPolicies.CreateFallbackPolicy(new List<ChildReminder>()).WrapAsync(LiteDbPolicies.CreateRetryPolicy(3)).ExecuteAsync(async () =>
            {
                // Matches any reminder whose ChildId is in childrenIds. An empty list gives an
                // empty result.
                var result = (await Retrieve(x => childrenIds.Contains(x.ChildId)).ConfigureAwait(false));
                return result.ToList();
            });
        }
    }
}
