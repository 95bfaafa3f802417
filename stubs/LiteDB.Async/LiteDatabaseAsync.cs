// Stand-in for LiteDB.Async: LiteDatabaseAsync, running each call on the served LiteDB in a task.
using System;
using System.Threading.Tasks;

namespace LiteDB.Async
{
    public class LiteDatabaseAsync : IDisposable
    {
        public LiteDatabaseAsync(string connectionString)
        {
            UnderlyingDatabase = new LiteDatabase(connectionString);
        }

        public ILiteDatabase UnderlyingDatabase { get; }

        public LiteCollectionAsync<T> GetCollection<T>()
        {
            return new LiteCollectionAsync<T>(UnderlyingDatabase.GetCollection<T>());
        }

        public Task CheckpointAsync()
        {
            return Task.Run(() => UnderlyingDatabase.Checkpoint());
        }

        public void Dispose()
        {
            UnderlyingDatabase.Dispose();
        }
    }
}
