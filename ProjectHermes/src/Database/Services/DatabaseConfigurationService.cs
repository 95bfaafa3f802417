using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.DailyChildEvent;
using ProjectHermes.Common.Representations.DailyGeneralEvent;
using ProjectHermes.Common.Representations.Profile;
using ProjectHermes.Database.Entities.Notifications;
using ProjectHermes.Services.Platform;
using VelriVik.Database.LiteDB;

namespace ProjectHermes.Database.Services
{
    public class DatabaseConfigurationService : IDatabaseConfigurationService
    {
        readonly IPreferencesService _preferencesService;

        readonly int _databaseVersion;
        readonly LiteDB.Async.LiteDatabaseAsync _database;

        public DatabaseConfigurationService(ILiteDbFactory liteDbFactory, IPreferencesService preferencesService)
        {
            _preferencesService = preferencesService;

            // These settings change BsonMapper.Global process-wide, so enums become integers and
            // names camelCase for every later mapping.
            var bsonMapper = LiteDB.BsonMapper.Global;
            bsonMapper.EnumAsInteger = true;
            bsonMapper.UseCamelCase();

            _database = liteDbFactory.RetrieveDatabaseInstance();
            _databaseVersion = (int) _database?.UnderlyingDatabase.Pragma("USER_VERSION");
        }

        public void Initialise()
        {
            // Both steps compare against the version cached at construction. A database at 0 runs
            // both, one at 1 runs only V2, and one at 2 runs neither.
            UpgradeToV1Database();
            UpgradeToV2Database();
        }

        void UpgradeToV1Database()
        {
            if (_databaseVersion >= 1)
            {
                return;
            }

            _database?.UnderlyingDatabase.Pragma("UTC_DATE", new LiteDB.BsonValue(true));

            var tempProfile = Profile.CreateTemporaryProfile();
            _database?.UnderlyingDatabase.GetCollection<Profile>().Insert(tempProfile);
            // A new database starts with a temporary profile that becomes the active account.
            _preferencesService.ActiveAccountId = tempProfile.AccountId;

            // The false argument makes the index non-unique, since many records share an id.
            _database?.UnderlyingDatabase.GetCollection<Child>().EnsureIndex("C_ChildId", x => x.ChildId, false);
            _database?.UnderlyingDatabase.GetCollection<Child>().EnsureIndex("C_AccId", x => x.AccountId, false);

            _database?.UnderlyingDatabase.GetCollection<DailyChildEvent>().EnsureIndex("DCE_ChildId", x => x.ChildId, false);
            _database?.UnderlyingDatabase.GetCollection<DailyChildEvent>().EnsureIndex("DCE_LogDate", x => x.LoggedDate, false);
            _database?.UnderlyingDatabase.GetCollection<DailyChildEvent>().EnsureIndex("DCE_UpDate", x => x.UpdatedDate, false);

            _database?.UnderlyingDatabase.GetCollection<DailyGeneralEvent>().EnsureIndex("DGE_LogDate", x => x.LoggedDate, false);
            _database?.UnderlyingDatabase.GetCollection<DailyGeneralEvent>().EnsureIndex("DGE_AccId", x => x.AccountId, false);
            _database?.UnderlyingDatabase.GetCollection<DailyGeneralEvent>().EnsureIndex("DGE_UpDate", x => x.UpdatedDate, false);
            // Indexes the count of pumps entries whose state is 0.
            _database?.UnderlyingDatabase.GetCollection<DailyGeneralEvent>().EnsureIndex("DGE_CPump", "COUNT($.pumps[@.state = 0])", false);

            _database?.UnderlyingDatabase.GetCollection<ChildReminder>().EnsureIndex("CR_ChildId", x => x.ChildId, false);

            // Stamped last, so a step that throws leaves the version unchanged and the upgrade
            // runs again on the next Initialise.
            _database?.UnderlyingDatabase.Pragma("USER_VERSION", 1);
        }

        void UpgradeToV2Database()
        {
            if (_databaseVersion >= 2)
            {
                return;
            }

            // Changes only a storage setting, not any stored data.
            _database?.UnderlyingDatabase.Pragma("CHECKPOINT", 50);

            _database?.UnderlyingDatabase.Pragma("USER_VERSION", 2);
        }
    }
}
