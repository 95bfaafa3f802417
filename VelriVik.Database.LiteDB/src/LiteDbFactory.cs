/*
 * Owns one lazily opened LiteDB async database and hands it to repositories. The database field is
 * static, so every LiteDbFactory instance returns the same object. A per-instance SemaphoreSlim
 * serialises opening, checkpointing and closing. After CloseDatabase, the next
 * RetrieveDatabaseInstance call opens a fresh database from the stored path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LiteDB;
using LiteDB.Async;
using Serilog;
using ILogger = Serilog.ILogger;

namespace VelriVik.Database.LiteDB
{
    public class LiteDbFactory : ILiteDbFactory, IDisposable
    {
        private readonly string _databasePath;
        /// <summary>
        /// Static, so all factories share it. It is null until the first retrieval, and again after
        /// CloseDatabase or Dispose.
        /// </summary>
        private static LiteDatabaseAsync _database;
        /// <summary>
        /// Initial and maximum count of 1 make it a mutex, so two callers on one factory cannot
        /// both see null and open the file twice.
        /// </summary>
        private readonly SemaphoreSlim _databaseSemaphore;

        public LiteDbFactory(string databasePath)
        {
            _databasePath = databasePath;

            _databaseSemaphore = new SemaphoreSlim(1, 1);
        }

        public LiteDatabaseAsync RetrieveDatabaseInstance()
        {
            // Blocking wait, because this method is synchronous; every BaseRepository call passes
            // through here.
            _databaseSemaphore.Wait();
            try
            {
                if (_database == null)
                {
                    // Specifies direct connection to keep a single file handle.
                    _database = new LiteDatabaseAsync($"Filename={_databasePath};Connection=direct;");
                    Log.Logger.Debug("LiteDBFactory - Created New LiteDB Instance {HashCode}", GetHashCode());
                }

                return _database;
            }
            catch (Exception e)
            {
                Log.Logger.Debug(e, "Error in Retrieving Database Instance - {Message}", e.Message);
                // Open failures become null, which BaseRepository methods log and turn into their
                // neutral results.
                return null;
            }
            finally
            {
                _databaseSemaphore.Release();
            }
        }

        public async Task Checkpoint()
        {
            await _databaseSemaphore.WaitAsync();
            try
            {
                if (_database != null)
                {
                    // Flushes LiteDB's log into the data file; does nothing when no database has
                    // been opened.
                    await _database.CheckpointAsync();
                    Log.Logger.Debug("LiteDBFactory - Checkpoint Done", GetHashCode());
                }
            }
            catch (Exception e)
            {
                Log.Logger.Debug(e, "Error in Creating Database Checkpoint - {Message}", e.Message);
            }
            finally
            {
                _databaseSemaphore.Release();
            }
        }

        public void CloseDatabase()
        {
            _databaseSemaphore.Wait();
            try
            {
                _database?.Dispose();
                // Clearing the field lets the next RetrieveDatabaseInstance open a new instance;
                // otherwise it would keep handing out the disposed one, and repositories would hit
                // ObjectDisposedException.
                _database = null;

                Log.Logger.Debug("LiteDBFactory - Disposed LiteDB Instance {HashCode}", GetHashCode());
            }
            catch (Exception e)
            {
                Log.Logger.Debug(e, "Error Closing Database - {Message}", e.Message);
            }
            finally
            {
                _databaseSemaphore.Release();
            }
        }

        public void Dispose()
        {
            try
            {
                _database?.Dispose();
                _database = null;
            }
            catch (Exception e)
            {
                Log.Logger.Debug(e, "Error Disposing Database - {Message}", e.Message);
            }
            finally
            {
                // Runs even if disposing the database fails. Afterwards, this factory's methods
                // throw ObjectDisposedException when they wait on the semaphore.
                _databaseSemaphore.Dispose();
            }
        }
    }
}
