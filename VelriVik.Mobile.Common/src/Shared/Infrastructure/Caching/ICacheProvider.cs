/*
 * Declares a keyed cache whose entries carry a TimeSpan lifetime; entries are given directly or
 * through an async factory, and can be read, replaced, tested, removed by key, all at once, or
 * when expired.
 */
using System;
using System.Threading.Tasks;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Caching
{
    public interface ICacheProvider
    {
        void Add<T>(string key, T entry, TimeSpan timeSpan);
        Task Add<T>(string key, Func<Task<T>> entryFactory, TimeSpan timeSpan);
        T Get<T>(string key);
        void Replace<T>(string key, T entry, TimeSpan timeSpan);
        Task Replace<T>(string key, Func<Task<T>> entryFactory, TimeSpan timeSpan);
        Task<T> GetOrAdd<T>(string key, Func<Task<T>> entryFactory, TimeSpan timeSpan);
        bool Exists(string key);
        void Empty(string key);
        void EmptyAll();
        void EmptyExpired();
    }
}
