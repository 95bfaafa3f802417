// Stand-in for LiteDB.Async: LiteCollectionAsync<T> and its queries, running each call on the served
// LiteDB collection in a task; results are read in full inside the task.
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

        public LiteCollectionAsync(ILiteCollection<T> collection)
        {
            _collection = collection;
        }

        public Task<BsonValue> InsertAsync(T entity) => Task.Run(() => _collection.Insert(entity));

        public Task<int> InsertBulkAsync(IEnumerable<T> entities) => Task.Run(() => _collection.InsertBulk(entities));

        public Task<bool> UpsertAsync(T entity) => Task.Run(() => _collection.Upsert(entity));

        public Task<int> UpsertAsync(IEnumerable<T> entities) => Task.Run(() => _collection.Upsert(entities));

        public Task<bool> UpdateAsync(T entity) => Task.Run(() => _collection.Update(entity));

        public Task<int> UpdateManyAsync(Expression<Func<T, T>> extend, Expression<Func<T, bool>> predicate) =>
            Task.Run(() => _collection.UpdateMany(extend, predicate));

        public Task<bool> DeleteAsync(BsonValue id) => Task.Run(() => _collection.Delete(id));

        public Task<int> DeleteManyAsync(Expression<Func<T, bool>> predicate) => Task.Run(() => _collection.DeleteMany(predicate));

        public Task<T> FindByIdAsync(BsonValue id) => Task.Run(() => _collection.FindById(id));

        public Task<IEnumerable<T>> FindAsync(Expression<Func<T, bool>> predicate) =>
            Task.Run(() => (IEnumerable<T>)_collection.Find(predicate).ToList());

        public Task<IEnumerable<T>> FindAllAsync() => Task.Run(() => (IEnumerable<T>)_collection.FindAll().ToList());

        public Task<int> CountAsync() => Task.Run(() => _collection.Count());

        public Task<K> MaxAsync<K>(Expression<Func<T, K>> keySelector) => Task.Run(() => _collection.Max(keySelector));

        public Task<K> MinAsync<K>(Expression<Func<T, K>> keySelector) => Task.Run(() => _collection.Min(keySelector));

        public LiteQueryableAsync<T> Query() => new LiteQueryableAsync<T>(_collection.Query());
    }

    public class LiteQueryableResultAsync<T>
    {
        private readonly ILiteQueryableResult<T> _result;

        public LiteQueryableResultAsync(ILiteQueryableResult<T> result)
        {
            _result = result;
        }

        public Task<List<T>> ToListAsync() => Task.Run(() => _result.ToList());
    }

    public class LiteQueryableAsync<T> : LiteQueryableResultAsync<T>
    {
        private readonly ILiteQueryable<T> _queryable;

        public LiteQueryableAsync(ILiteQueryable<T> queryable) : base(queryable)
        {
            _queryable = queryable;
        }

        public LiteQueryableAsync<T> Where(Expression<Func<T, bool>> predicate) => new LiteQueryableAsync<T>(_queryable.Where(predicate));

        public LiteQueryableResultAsync<K> Select<K>(Expression<Func<T, K>> selector) => new LiteQueryableResultAsync<K>(_queryable.Select(selector));
    }
}
