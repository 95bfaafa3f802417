/*
 * Wraps one LiteDB collection of T with async insert, upsert, update, delete and query calls.
 * Every method asks the factory for the shared database on each call, takes the collection for T
 * and runs a single LiteDB async operation on it. When the factory yields no database, or the
 * database is disposed while a call is running, the method logs at debug level and returns a
 * neutral value instead of throwing: default (null, since T is a class), 0 or an empty list. Any
 * exception other than ObjectDisposedException reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LiteDB;
using LiteDB.Async;
using Serilog;
using ILogger = Serilog.ILogger;

namespace VelriVik.Database.LiteDB
{
    /// <summary>
    /// Derived repositories can override every operation except DeleteMany, which is not virtual.
    /// </summary>
    public class BaseRepository<T> : IRepository<T> where T : class
    {
        /// <summary>
        /// No method stores the collection it gets from this factory, so each call sees the
        /// factory's current database.
        /// </summary>
        protected readonly ILiteDbFactory LiteDbFactory;

        public BaseRepository(ILiteDbFactory liteDbFactory)
        {
            LiteDbFactory = liteDbFactory;
        }

        /// <summary>
        /// Null when the factory cannot supply a database, so callers must check it; the methods
        /// below do that check themselves.
        /// </summary>
        public LiteCollectionAsync<T> LiteCollection => LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();

        public virtual async Task<T> Create(T item)
        {
            try
            {
                // Fetching the collection per call means that after the factory closes the
                // database, the next call reopens it rather than reusing a disposed handle.
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Create Item (Database is Null)");
                    // Callers get null both here and on the disposed path, so only the debug log
                    // tells the two cases apart.
                    return default;
                }

                await collection.InsertAsync(item);

                // Returns the same instance passed in, not a copy read back from the database.
                return item;
            }
            catch (ObjectDisposedException e)
            {
                // Only disposal is absorbed, for example when CloseDatabase disposes the instance
                // while this insert awaits; LiteDB errors such as a duplicate id propagate to the
                // caller.
                Log.Logger.Debug("BaseRepository - Create {Message}", e);
                return default;
            }
        }

        public virtual async Task<int> Create(IEnumerable<T> items)
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Create List Items (Database Collection is Null)");
                    return 0;
                }

                // Returns LiteDB's count of inserted documents. An empty sequence also gives 0,
                // the same value as the failure paths, so 0 alone does not signal an error.
                return await collection.InsertBulkAsync(items);
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - List Create {Message}", e);
                return 0;
            }
        }

        public virtual async Task<T> CreateOrUpdate(T item)
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Create or Update (Database is Null)");
                    return default;
                }

                // Inserts when no document has the item's id, otherwise replaces it; LiteDB's bool
                // saying which happened is discarded.
                await collection.UpsertAsync(item);

                return item;
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - Create or Update {Message}", e);
                return default;
            }
        }

        public virtual async Task<int> CreateOrUpdate(IEnumerable<T> items)
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Create or Update List Items (Database is Null)");
                    return 0;
                }

                // The count comes straight from LiteDB; 0 is also what both failure paths return.
                return await collection.UpsertAsync(items);
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - List Create or Update {Message}", e);
                return 0;
            }
        }

        public virtual async Task<T> Update(T item)
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Update Item (Database is Null)");
                    return default;
                }

                // UpdateAsync's bool result is discarded, so an item whose id is not stored is
                // still returned as if it had been updated.
                await collection.UpdateAsync(item);

                return item;
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - Update {Message}", e);
                return default;
            }
        }

        /// <summary>
        /// extend maps each document matching predicate to its new form. The result is LiteDB's
        /// count of updated documents, or 0 on the failure paths.
        /// </summary>
        public virtual async Task<int> UpdateMany(Expression<Func<T, T>> extend, Expression<Func<T, bool>> predicate)
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Update Many Items (Database is Null)");
                    return 0;
                }

                return await collection.UpdateManyAsync(extend, predicate);
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - Update Many {Message}", e);
                return 0;
            }
        }

        public virtual async Task Delete(string id)
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Delete Item (Database is Null)");
                    return;
                }

                // The id is wrapped as a string BsonValue, so it matches only a document whose _id
                // is that string. A missing id is not an error: LiteDB's false result is dropped.
                await collection.DeleteAsync(new BsonValue(id));
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - Delete {Message}", e);
            }
        }

        public async Task<int> DeleteMany(Expression<Func<T, bool>> predicate)
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Delete Many Items (Database is Null)");
                    return 0;
                }

                // Returns LiteDB's count of documents deleted by predicate.
                return await collection.DeleteManyAsync(predicate);
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - Delete Many {Message}", e);
                return 0;
            }
        }

        public virtual async Task<T> Retrieve(string id)
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Retrieve Item (Database is Null)");
                    return default;
                }

                // Returns null when no document has this id, the same value as on the failure
                // paths.
                return await collection.FindByIdAsync(new BsonValue(id));
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - Retrieve {Message}", e);
                return default;
            }
        }

        public virtual async Task<IList<T>> Retrieve(Expression<Func<T, bool>> expression)
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Retrieve List Items (Database is Null)");
                    return new List<T>();
                }

                // ToList copies the results into a List so the return matches IList<T>; no match
                // gives an empty list.
                return (await collection.FindAsync(expression)).ToList();
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - Retrieve Many {Message}", e);
                return new List<T>();
            }
        }

        public virtual async Task<IList<T>> RetrieveAll()
        {
            try
            {
                var collection = LiteDbFactory.RetrieveDatabaseInstance()?.GetCollection<T>();
                if (collection == null)
                {
                    Log.Logger.Debug("BaseRepository - Unable to Retrieve All Items (Database is Null)");
                    return new List<T>();
                }

                // Loads every document of the collection into memory at once.
                return (await collection.FindAllAsync()).ToList();
            }
            catch (ObjectDisposedException e)
            {
                Log.Logger.Debug("BaseRepository - Retrieve All {Message}", e);
                return new List<T>();
            }
        }
    }
}
