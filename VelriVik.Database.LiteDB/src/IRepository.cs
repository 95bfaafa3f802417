/*
 * Sets out an async LiteDB repository of T, implemented by BaseRepository. It covers single and
 * bulk writes, upserts, predicate-based updates and deletes, and lookups by string id or by
 * expression.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LiteDB;
using LiteDB.Async;

namespace VelriVik.Database.LiteDB
{
    public interface IRepository<T> where T : class
    {
        /// <summary>
        /// Raw collection for T; BaseRepository returns null here when no database is available.
        /// </summary>
        LiteCollectionAsync<T> LiteCollection { get; }

        Task<T> Create(T item);
        Task<T> Update(T item);
        Task Delete(string id);
        Task<int> DeleteMany(Expression<Func<T, bool>> predicate);
        Task<T> Retrieve(string id);
        Task<IList<T>> Retrieve(Expression<Func<T, bool>> expression);
        Task<IList<T>> RetrieveAll();

        Task<int> Create(IEnumerable<T> items);
        Task<T> CreateOrUpdate(T item);
        Task<int> CreateOrUpdate(IEnumerable<T> items);
        Task<int> UpdateMany(Expression<Func<T, T>> extend, Expression<Func<T, bool>> predicate);
    }
}
