/*
 * Stores and reads child records through the LiteDB base repository. Each method runs its work
 * inside a retry policy wrapped by a fallback policy that is given a default value: an empty
 * Child, 0 or an empty list. Writes broadcast "ChildrenModified" through Xamarin.Forms
 * MessagingCenter once the base write returns. Reads filter by child id or account id, and two of
 * them keep only Active records.
 */
using Polly;
using ProjectHermes.Common.Representations.Child;
using VelriVik.Database.LiteDB;
using VelriVik.Database.LiteDB.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ProjectHermes.Database
{
    public class ChildRepository : BaseRepository<Common.Representations.Child.Child>, IChildRepository
    {
        public ChildRepository(ILiteDbFactory liteDbFactory) : base(liteDbFactory)
        {

        }

        public override async Task<Common.Representations.Child.Child?> CreateOrUpdate(Common.Representations.Child.Child item)
        {
            return await LiteDbPolicies.CreateFallbackPolicy<Common.Representations.Child.Child?>(new Common.Representations.Child.Child())
                .WrapAsync(LiteDbPolicies.CreateRetryPolicy())
                .ExecuteAsync(async () =>
                {
                    // If the base write yields null, the caller gets back the item it passed in.
                    var associatedItem = await base.CreateOrUpdate(item)
                        .ConfigureAwait(false);

                    // Sent inside the retried delegate, so it goes out only for an attempt whose
                    // base write returned without throwing.
                    MessagingCenter.Send(this, "ChildrenModified");

                    return associatedItem ?? item;
                });
        }

        public override async Task<int> CreateOrUpdate(IEnumerable<Common.Representations.Child.Child> items)
        {
            // A fallback reports 0 as the update count, the same result as writing nothing.
            return await LiteDbPolicies.CreateFallbackPolicy(0)
                .WrapAsync(LiteDbPolicies.CreateRetryPolicy())
                .ExecuteAsync(async () =>
                {
                    var updateCount = await base.CreateOrUpdate(items)
                        .ConfigureAwait(false);

                    // Sent even when the update count is 0, for example for an empty sequence.
                    MessagingCenter.Send(this, "ChildrenModified");

                    return updateCount;
                });
        }

        public async Task<Common.Representations.Child.Child?> RetrieveChild(string childId)
        {
            return await LiteDbPolicies.CreateFallbackPolicy<Common.Representations.Child.Child?>(new Common.Representations.Child.Child())
                .WrapAsync(LiteDbPolicies.CreateRetryPolicy())
                .ExecuteAsync(async () =>
                {
                    // The null-conditional and the new empty Child mean this never yields null,
                    // whether there is no match or no result at all. That is the same value the
                    // fallback supplies.
                    return (await Retrieve(x => x.ChildId == childId && x.State == Common.Representations.Enums.RepresentationState.Active).ConfigureAwait(false))?.FirstOrDefault() ?? new Common.Representations.Child.Child();
                });
        }

        public async Task<IList<Common.Representations.Child.Child>> RetrieveActiveChildrenForAccount(string accountId)
        {
            return await LiteDbPolicies.CreateFallbackPolicy(new List<Common.Representations.Child.Child>())
                .WrapAsync(LiteDbPolicies.CreateRetryPolicy())
                .ExecuteAsync(async () =>
                {
                    return (await Retrieve(x => x.AccountId == accountId && x.State == Common.Representations.Enums.RepresentationState.Active).ConfigureAwait(false)).ToList();
                });
        }

        public async Task<IList<Common.Representations.Child.Child>> RetrieveAllChildrenForAccount(string accountId)
        {
            return await LiteDbPolicies.CreateFallbackPolicy(new List<Common.Representations.Child.Child>())
                .WrapAsync(LiteDbPolicies.CreateRetryPolicy())
                .ExecuteAsync(async () =>
                {
                    // Unlike the active-only query, this keeps records in every state.
                    return (await Retrieve(x => x.AccountId == accountId).ConfigureAwait(false)).ToList();
                });
        }
    }
}
