// Stand-in for LiteDB.Async: LiteDatabaseAsync, running the calls of one database on the served LiteDB
// one at a time in a task; Dispose waits for the call in progress, and a call after it throws
// ObjectDisposedException.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LiteDB.Async
{
    public class LiteDatabaseAsync : IDisposable
    {
        private readonly SemaphoreSlim _callSemaphore = new SemaphoreSlim(1, 1);
        private bool _disposed;

        public LiteDatabaseAsync(string connectionString)
        {
            UnderlyingDatabase = new LiteDatabase(connectionString);
        }

        public ILiteDatabase UnderlyingDatabase { get; }

        public LiteCollectionAsync<T> GetCollection<T>()
        {
            return new LiteCollectionAsync<T>(UnderlyingDatabase.GetCollection<T>(), this);
        }

        public Task CheckpointAsync()
        {
            return RunAsync(() => UnderlyingDatabase.Checkpoint());
        }

        public void Dispose()
        {
            _callSemaphore.Wait();
            try
            {
                if (!_disposed)
                {
                    _disposed = true;
                    UnderlyingDatabase.Dispose();
                }
            }
            finally
            {
                _callSemaphore.Release();
            }
        }

        internal Task<TResult> RunAsync<TResult>(Func<TResult> call)
        {
            return Task.Run(async () =>
            {
                await _callSemaphore.WaitAsync();
                try
                {
                    if (_disposed)
                    {
                        throw new ObjectDisposedException(nameof(LiteDatabaseAsync));
                    }

                    return call();
                }
                finally
                {
                    _callSemaphore.Release();
                }
            });
        }

        private Task RunAsync(Action call)
        {
            return RunAsync(() =>
            {
                call();
                return true;
            });
        }
    }
}
