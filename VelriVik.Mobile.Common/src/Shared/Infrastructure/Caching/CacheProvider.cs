/*
 * Wraps the MonkeyCache file-store Barrel so entries are stored by key, each with its own expiry
 * span. The constructor sets Barrel.ApplicationId from the app package name before any member here
 * touches Barrel.Current. The Replace overloads empty the key and then add the entry. GetOrAdd
 * returns the stored entry while it is unexpired, and otherwise awaits the factory, stores the
 * result and returns it.
 */
using MonkeyCache.FileStore;
using System;
using System.Threading.Tasks;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Caching
{
    public class CacheProvider : ICacheProvider
    {
        public CacheProvider()
        {
            Barrel.ApplicationId = Xamarin.Essentials.AppInfo.PackageName;
        }

        public void Add<T>(string key, T entry, TimeSpan timeSpan)
        {
            Barrel.Current.Add(key, entry, timeSpan);
        }

        public async Task Add<T>(string key, Func<Task<T>> entryFactory, TimeSpan timeSpan)
        {
            var entry = await entryFactory();

            Barrel.Current.Add(key, entry, timeSpan);
        }

        public T Get<T>(string key)
        {
            return Barrel.Current.Get<T>(key);
        }

        public void Replace<T>(string key, T entry, TimeSpan timeSpan)
        {
            Empty(key);
            Add(key, entry, timeSpan);
        }

        public async Task Replace<T>(string key, Func<Task<T>> entryFactory, TimeSpan timeSpan)
        {
            // The key is emptied before the factory is awaited. While the factory runs the key is
            // absent, and if the factory throws, the previous entry is already gone.
            Empty(key);
            var entry = await entryFactory();
            Add(key, entry, timeSpan);
        }

        public async Task<T> GetOrAdd<T>(string key, Func<Task<T>> entryFactory, TimeSpan timeSpan)
        {
            // Only an unexpired entry short-circuits the factory. An expired entry is overwritten
            // through Replace with a fresh expiry span.
            if (!Barrel.Current.IsExpired(key))
            {
                return Get<T>(key);
            }

            var entry = await entryFactory();

            Replace(key, entry, timeSpan);

            return entry;
        }
        
        public bool Exists(string key)
        {
            return Barrel.Current.Exists(key);
        }

        public void Empty(string key)
        {
            Barrel.Current.Empty(key);
        }

        public void EmptyAll()
        {
            Barrel.Current.EmptyAll();
        }

        public void EmptyExpired()
        {
            Barrel.Current.EmptyExpired();
        }
    }
}
