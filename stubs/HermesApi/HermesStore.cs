// Stand-in for the Hermes server's storage: profiles, synced children and days, push installations and
// purchases, kept in memory and, when a file is given, written to it as JSON after every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ProjectHermes.Common.Messages;
using ProjectHermes.Common.Representations;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.Enums;
using ProjectHermes.Common.Representations.Profile;
using VelriVik.Common.Providers;

namespace HermesApi
{
    public class HermesStore
    {
        private static readonly JsonSerializerOptions FileJsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true };

        private readonly object _gate = new object();
        private readonly string _filePath;
        private readonly StoreData _data;

        public HermesStore(string filePath)
        {
            _filePath = filePath;
            _data = !string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath)
                ? JsonSerializer.Deserialize<StoreData>(File.ReadAllText(filePath), FileJsonOptions)
                : new StoreData();
        }

        #region Profiles

        public Profile RetrieveProfile(string userId)
        {
            lock (_gate)
            {
                return _data.Profiles.FirstOrDefault(x => x.Id == userId);
            }
        }

        /// <summary>
        /// The profile's id is the sign-in user's id. Name, email and picture come from the client;
        /// the account id, account type and the main/linked flags are the server's.
        /// </summary>
        public Profile SyncProfile(string userId, string identityProvider, Profile sent)
        {
            lock (_gate)
            {
                var now = SystemTime.UtcNow;
                var profile = _data.Profiles.FirstOrDefault(x => x.Id == userId);
                if (profile == null)
                {
                    // A new user keeps the account id its phone made, unless that id is not a GUID or is taken.
                    var accountId = Guid.TryParse(sent.AccountId, out var proposed) && proposed != Guid.Empty && _data.Profiles.All(x => x.AccountId != sent.AccountId)
                        ? sent.AccountId
                        : Guid.NewGuid().ToString();
                    profile = new Profile(userId, identityProvider, sent.EmailAddress, sent.ProfilePictureUrl, accountId, sent.FirstName, sent.LastName, sent.FullName, AccountType.Free, true, false, now, now, now);
                    _data.Profiles.Add(profile);
                }
                else
                {
                    profile.Update(new Profile(profile.Id, profile.IdentityProvider, sent.EmailAddress, sent.ProfilePictureUrl, profile.AccountId, sent.FirstName, sent.LastName, sent.FullName, profile.AccountType, profile.IsMainAccountHolder, profile.IsLinkedAccount, now, profile.CreationDate, now));
                    profile.LastSeenDate = now;
                }

                Save();
                return profile;
            }
        }

        /// <summary>
        /// Joins the caller to the account of the inviter, who must hold a Premium account. Returns an
        /// error message, or "" when linked.
        /// </summary>
        public string LinkAccount(string userId, string accountId)
        {
            lock (_gate)
            {
                var profile = _data.Profiles.FirstOrDefault(x => x.Id == userId);
                var holder = _data.Profiles.FirstOrDefault(x => x.AccountId == accountId && x.IsMainAccountHolder);
                if (profile == null)
                {
                    return "The profile has not been synced";
                }

                if (holder == null)
                {
                    return "The account does not exist";
                }

                if (!holder.HasPremiumAccess)
                {
                    return "The account does not have Premium";
                }

                if (profile.AccountId == accountId)
                {
                    return "The profile is already in this account";
                }

                if (!profile.AccountType.IsLinkableAccountType())
                {
                    return "A paid account cannot be linked";
                }

                profile.UpdateAccountId(accountId);
                profile.UpdateIsLinkedAccount(true);
                profile.UpdateIsMainAccountHolder(false);
                profile.UpdateAccountType(AccountType.Linked);
                Save();
                return "";
            }
        }

        #endregion

        #region Client Sync

        /// <summary>
        /// Keeps the account's records that were sent (days merged entry by entry, newest update
        /// winning), stamps what changed with the server's clock, and returns every record of the
        /// account changed since the request's last sync date.
        /// </summary>
        public ClientSync.Response Sync(string accountId, ClientSync.Request request)
        {
            lock (_gate)
            {
                var now = SystemTime.UtcNow;
                var changed = false;
                foreach (var child in (request.Children ?? new List<Child>()).Where(x => x.AccountId == accountId))
                {
                    changed |= Upsert(_data.Children, child, now, x => x.AccountId == accountId, (stored, sent) => sent.UpdatedDate > stored.UpdatedDate ? sent : stored);
                }

                var childIds = _data.Children.Where(x => x.Record.AccountId == accountId).Select(x => x.Record.ChildId).ToHashSet();
                foreach (var day in (request.ChildEvents ?? new List<DailyChildEvent>()).Where(x => childIds.Contains(x.ChildId)))
                {
                    changed |= Upsert(_data.ChildEvents, day, now, x => childIds.Contains(x.ChildId), MergeDay);
                }

                foreach (var day in (request.GeneralEvents ?? new List<DailyGeneralEvent>()).Where(x => x.AccountId == accountId))
                {
                    changed |= Upsert(_data.GeneralEvents, day, now, x => x.AccountId == accountId, MergeDay);
                }

                if (changed)
                {
                    Save();
                }

                return new ClientSync.Response
                {
                    Children = _data.Children.Where(x => x.Record.AccountId == accountId && x.ServerUpdatedDate > request.LastSyncDate).Select(x => x.Record).ToList(),
                    ChildEvents = _data.ChildEvents.Where(x => childIds.Contains(x.Record.ChildId) && x.ServerUpdatedDate > request.LastSyncDate).Select(x => x.Record).ToList(),
                    GeneralEvents = _data.GeneralEvents.Where(x => x.Record.AccountId == accountId && x.ServerUpdatedDate > request.LastSyncDate).Select(x => x.Record).ToList(),
                };
            }
        }

        /// <summary>
        /// Adds a record, or merges it into the stored one with the same id when that one belongs to
        /// the account. Returns whether anything changed.
        /// </summary>
        private static bool Upsert<T>(List<StoredRecord<T>> records, T sent, DateTimeOffset now, Func<T, bool> isOwned, Func<T, T, T> merge)
            where T : BaseRepresentation
        {
            var stored = records.FirstOrDefault(x => x.Record.Id == sent.Id);
            if (stored == null)
            {
                records.Add(new StoredRecord<T> { Record = sent, ServerUpdatedDate = now });
                return true;
            }

            if (!isOwned(stored.Record))
            {
                return false;
            }

            var before = JsonSerializer.Serialize(stored.Record);
            var merged = merge(stored.Record, sent);
            if (JsonSerializer.Serialize(merged) == before)
            {
                return false;
            }

            stored.Record = merged;
            stored.ServerUpdatedDate = now;
            return true;
        }

        /// <summary>
        /// Two phones make the same day id, so the day's own fields come from the newer copy and each
        /// entry list is merged by entry id.
        /// </summary>
        private static DailyChildEvent MergeDay(DailyChildEvent stored, DailyChildEvent sent)
        {
            var day = sent.UpdatedDate > stored.UpdatedDate ? sent : stored;
            day.Diapers = MergeEntries(stored.Diapers, sent.Diapers);
            day.Feedings = MergeEntries(stored.Feedings, sent.Feedings);
            day.Bottles = MergeEntries(stored.Bottles, sent.Bottles);
            day.BreastFeedings = MergeEntries(stored.BreastFeedings, sent.BreastFeedings);
            day.Heights = MergeEntries(stored.Heights, sent.Heights);
            day.Medicines = MergeEntries(stored.Medicines, sent.Medicines);
            day.Temperatures = MergeEntries(stored.Temperatures, sent.Temperatures);
            day.Weights = MergeEntries(stored.Weights, sent.Weights);
            day.Sleeps = MergeEntries(stored.Sleeps, sent.Sleeps);
            day.HeadCircumferences = MergeEntries(stored.HeadCircumferences, sent.HeadCircumferences);
            day.Baths = MergeEntries(stored.Baths, sent.Baths);
            return day;
        }

        private static DailyGeneralEvent MergeDay(DailyGeneralEvent stored, DailyGeneralEvent sent)
        {
            var day = sent.UpdatedDate > stored.UpdatedDate ? sent : stored;
            day.Pumps = MergeEntries(stored.Pumps, sent.Pumps);
            return day;
        }

        private static IList<T> MergeEntries<T>(IList<T> stored, IList<T> sent)
            where T : BaseRepresentation
        {
            var merged = new List<T>(stored ?? new List<T>());
            foreach (var entry in sent ?? new List<T>())
            {
                var index = merged.FindIndex(x => x.Id == entry.Id);
                if (index < 0)
                {
                    merged.Add(entry);
                }
                else if (entry.UpdatedDate > merged[index].UpdatedDate)
                {
                    merged[index] = entry;
                }
            }

            return merged;
        }

        #endregion

        #region Push Notifications and Purchases

        public void RegisterInstallation(string userId, PushNotificationRegister.Request request)
        {
            lock (_gate)
            {
                _data.Installations.RemoveAll(x => x.InstallationId == request.InstallationId);
                _data.Installations.Add(new Installation { InstallationId = request.InstallationId, PushChannel = request.PushChannel, OperatingSystem = request.OperatingSystem, UserId = userId });
                Save();
            }
        }

        public void UnregisterInstallation(string userId, string installationId)
        {
            lock (_gate)
            {
                _data.Installations.RemoveAll(x => x.InstallationId == installationId && x.UserId == userId);
                Save();
            }
        }

        public void AddPurchase(Purchase purchase)
        {
            lock (_gate)
            {
                _data.Purchases.Add(purchase);
                Save();
            }
        }

        #endregion

        private void Save()
        {
            if (string.IsNullOrWhiteSpace(_filePath))
            {
                return;
            }

            File.WriteAllText(_filePath + ".tmp", JsonSerializer.Serialize(_data, FileJsonOptions));
            File.Move(_filePath + ".tmp", _filePath, true);
        }
    }

    /// <summary>
    /// The file's shape. A test may write one before the server starts, e.g. a Premium profile
    /// ({"profiles":[{"id":"user-a","accountId":"...","accountType":1}]}).
    /// </summary>
    public class StoreData
    {
        public List<Profile> Profiles { get; set; } = new List<Profile>();
        public List<StoredRecord<Child>> Children { get; set; } = new List<StoredRecord<Child>>();
        public List<StoredRecord<DailyChildEvent>> ChildEvents { get; set; } = new List<StoredRecord<DailyChildEvent>>();
        public List<StoredRecord<DailyGeneralEvent>> GeneralEvents { get; set; } = new List<StoredRecord<DailyGeneralEvent>>();
        public List<Installation> Installations { get; set; } = new List<Installation>();
        public List<Purchase> Purchases { get; set; } = new List<Purchase>();
    }

    public class StoredRecord<T>
    {
        public T Record { get; set; }
        public DateTimeOffset ServerUpdatedDate { get; set; }
    }

    public class Installation
    {
        public string InstallationId { get; set; }
        public string PushChannel { get; set; }
        public VelriVik.Mobile.InAppPurchase.Common.Enums.OperatingSystem OperatingSystem { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// A purchase the app reported. Verified stays false: the store stand-in never pays, so no
    /// purchase can be confirmed with it.
    /// </summary>
    public class Purchase
    {
        public string UserId { get; set; }
        public string ProductId { get; set; }
        public string TransactionId { get; set; }
        public string PurchaseToken { get; set; }
        public string ApplicationId { get; set; }
        public bool Verified { get; set; }
        public DateTimeOffset ReceivedDate { get; set; } = SystemTime.UtcNow;
    }
}
