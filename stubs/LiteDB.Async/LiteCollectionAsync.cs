// Stand-in for LiteDB.Async: LiteCollectionAsync<T> and its queries, running each call on the served
// LiteDB collection through its LiteDatabaseAsync, one at a time; results are read in full inside the call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace LiteDB.Async
{
    public class LiteCollectionAsync<T>
    {
        private readonly ILiteCollection<T> _collection;
        private readonly LiteDatabaseAsync _database;

        public LiteCollectionAsync(ILiteCollection<T> collection, LiteDatabaseAsync database)
        {
            _collection = collection;
            _database = database;
        }

        public Task<BsonValue> InsertAsync(T entity) => _database.RunAsync(() => _collection.Insert(entity));

        public Task<int> InsertBulkAsync(IEnumerable<T> entities) => _database.RunAsync(() => _collection.InsertBulk(entities));

        public Task<bool> UpsertAsync(T entity) => _database.RunAsync(() => _collection.Upsert(entity));

        public Task<int> UpsertAsync(IEnumerable<T> entities) => _database.RunAsync(() => _collection.Upsert(entities));

        public Task<bool> UpdateAsync(T entity) => _database.RunAsync(() => _collection.Update(entity));

        public Task<int> UpdateManyAsync(Expression<Func<T, T>> extend, Expression<Func<T, bool>> predicate) =>
            _database.RunAsync(() => _collection.UpdateMany(extend, predicate));

        public Task<bool> DeleteAsync(BsonValue id) => _database.RunAsync(() => _collection.Delete(id));

        public Task<int> DeleteManyAsync(Expression<Func<T, bool>> predicate) => _database.RunAsync(() => _collection.DeleteMany(predicate));

        public Task<T> FindByIdAsync(BsonValue id) => _database.RunAsync(() => _collection.FindById(id));

        public Task<IEnumerable<T>> FindAsync(Expression<Func<T, bool>> predicate) =>
            _database.RunAsync(() => (IEnumerable<T>)_collection.Find(predicate).ToList());

        public Task<IEnumerable<T>> FindAllAsync() => _database.RunAsync(() => (IEnumerable<T>)_collection.FindAll().ToList());

        public Task<int> CountAsync() => _database.RunAsync(() => _collection.Count());

        public Task<K> MaxAsync<K>(Expression<Func<T, K>> keySelector) => _database.RunAsync(() => _collection.Max(keySelector));

        public Task<K> MinAsync<K>(Expression<Func<T, K>> keySelector) => _database.RunAsync(() => _collection.Min(keySelector));

        public LiteQueryableAsync<T> Query() => new LiteQueryableAsync<T>(_collection.Query(), _database);
    }

    public class LiteQueryableResultAsync<T>
    {
        private readonly ILiteQueryableResult<T> _result;
        protected readonly LiteDatabaseAsync Database;

        public LiteQueryableResultAsync(ILiteQueryableResult<T> result, LiteDatabaseAsync database)
        {
            _result = result;
            Database = database;
        }

        public Task<List<T>> ToListAsync() => Database.RunAsync(() => _result.ToList());
    }

    /// <summary>
    /// Only Where, Select and ToListAsync are given here. The LiteDB.Async query also offers
    /// ordering, Skip, Limit and counting.
    /// </summary>
    public class LiteQueryableAsync<T> : LiteQueryableResultAsync<T>
    {
        private readonly ILiteQueryable<T> _queryable;

        public LiteQueryableAsync(ILiteQueryable<T> queryable, LiteDatabaseAsync database) : base(queryable, database)
        {
            _queryable = queryable;
        }

        public LiteQueryableAsync<T> Where(Expression<Func<T, bool>> predicate) => new LiteQueryableAsync<T>(_queryable.Where(predicate), Database);

        public LiteQueryableResultAsync<K> Select<K>(Expression<Func<T, K>> selector) => new LiteQueryableResultAsync<K>(_queryable.Select(selector), Database);
    }
}
