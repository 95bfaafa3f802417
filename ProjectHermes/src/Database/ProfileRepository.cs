/*
 * Stores Profile records in LiteDB and keeps the app's active account in step with them. Both
 * CreateOrUpdate overrides save through the base repository, copy the AccountId of a profile
 * flagged IsActiveSyncProfile into the preferences service, then send "ProfileUpdated".
 * RetrieveActiveProfile reads the flagged profile back, and promotes the most recently seen one
 * when none is flagged. Each body runs inside a retry policy wrapped by a fallback policy, so a
 * retried attempt repeats the preference write and the message too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Polly;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Services.Platform;
using Serilog;
using VelriVik.Database.LiteDB;
using VelriVik.Database.LiteDB.Infrastructure;
using Xamarin.Forms;

namespace ProjectHermes.Database
{
    public class ProfileRepository : BaseRepository<Profile>, IProfileRepository
    {
        readonly IPreferencesService _preferencesService;
        readonly IMessagingCenter _messagingCenter;
        public ProfileRepository(ILiteDbFactory liteDbFactory, IPreferencesService preferencesService, IMessagingCenter messagingCenter)
            : base(liteDbFactory)
        {
            _preferencesService = preferencesService;
            _messagingCenter = messagingCenter;
        }

        public override async Task<Profile> CreateOrUpdate(Profile item)
        {
            // The fallback policy is handed a new, blank Profile. On success the result is
            // updatedItem, or the caller's item when the base save returns null.
            return await LiteDbPolicies.CreateFallbackPolicy<Profile>(new Profile())
                                       .WrapAsync(LiteDbPolicies.CreateRetryPolicy())
                                       .ExecuteAsync(async () =>
                                       {
                                           var updatedItem = await base.CreateOrUpdate(item);

                                           // Saving an unflagged profile leaves ActiveAccountId
                                           // unchanged, but the message below is still sent.
                                           if (item.IsActiveSyncProfile)
                                           {
                                               _preferencesService.ActiveAccountId = item.AccountId;
                                           }
                                           _messagingCenter.Send(this, "ProfileUpdated");

                                           return updatedItem ?? item;
                                       });
        }

        public override async Task<int> CreateOrUpdate(IEnumerable<Profile> profiles)
        {
            return await LiteDbPolicies.CreateFallbackPolicy(0)
                                       .WrapAsync(LiteDbPolicies.CreateRetryPolicy())
                                       .ExecuteAsync(async () =>
                                       {
                                           // Materialised once so the same sequence is both saved
                                           // and scanned, without enumerating the caller's
                                           // IEnumerable twice.
                                           var profileList = profiles.ToList();
                                           var updateCount = await base.CreateOrUpdate(profileList);

                                           // SingleOrDefault throws if more than one profile in
                                           // the batch is flagged active, and the batch has
                                           // already been written by then.
                                           var activeProfile = profileList.SingleOrDefault(currentProfile => currentProfile.IsActiveSyncProfile);
                                           if (activeProfile != null)
                                           {
                                               _preferencesService.ActiveAccountId = activeProfile.AccountId;
                                           }

                                           _messagingCenter.Send(this, "ProfileUpdated");

                                           return updateCount;
                                       });
        }

        public async Task<Profile> RetrieveActiveProfile()
        {
            // Null is the fallback value, so callers must handle a null result.
            return await LiteDbPolicies.CreateFallbackPolicy<Profile>(null)
                                       .WrapAsync(LiteDbPolicies.CreateRetryPolicy())
                                       .ExecuteAsync(async () =>
                                       {
                                           var profiles = await Retrieve(x => x.IsActiveSyncProfile == true).ConfigureAwait(false);

                                           // Among several flagged profiles, the latest
                                           // LastSeenDate wins.
                                           var activeProfile = profiles?.OrderByDescending(x => x.LastSeenDate)?.FirstOrDefault();
                                           if (activeProfile == null)
                                           {
                                               // With no flagged profile, the most recently seen of
                                               // all profiles is promoted. For example, of two
                                               // unflagged profiles last seen yesterday and today,
                                               // today's is flagged and saved.
                                               profiles = await RetrieveAll().ConfigureAwait(false);

                                               activeProfile = profiles?.OrderByDescending(x => x.LastSeenDate)?.FirstOrDefault();

                                               if (activeProfile != null)
                                               {
                                                   activeProfile.UpdateIsActiveSyncProfile(true);
                                                   // Calls base.CreateOrUpdate, bypassing this class's
                                                   // override, so promotion neither sets
                                                   // ActiveAccountId nor sends "ProfileUpdated".
                                                   await base.CreateOrUpdate(activeProfile);
                                               }
                                           }

                                           if (activeProfile == null)
                                           {
                                               // Reached only when the store holds no profiles;
                                               // null is still returned.
                                               Log.Error(new Exception("ProfileRepository - Active Profile Is Null"), "ProfileRepository - Active Profile Is Null");
                                           }

                                           return activeProfile;
                                       });
        }
    }
}
