// Stand-in for MonkeyCache.FileStore: Barrel, a cache of JSON entries with an expiry, one file per key
// in the app's cache folder (the device's FileSystem.CacheDirectory, under Barrel.ApplicationId).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Xamarin.Essentials;

namespace MonkeyCache.FileStore
{
    public interface IBarrel
    {
        void Add<T>(string key, T data, TimeSpan expireIn);
        T Get<T>(string key);
        bool IsExpired(string key);
        bool Exists(string key);
        void Empty(params string[] key);
        void EmptyAll();
        void EmptyExpired();
    }

    public class Barrel : IBarrel
    {
        private static readonly object _lock = new object();

        public static string ApplicationId { get; set; }

        public static IBarrel Current { get; } = new Barrel();

        /// <summary>
        /// Read on each use, so it follows the device folder the stand-in device is given.
        /// </summary>
        private static string Folder
        {
            get
            {
                var folder = Path.Combine(FileSystem.CacheDirectory, ApplicationId);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var entry = new Entry { ExpirationDate = DateTime.UtcNow.Add(expireIn), Contents = JsonSerializer.Serialize(data) };
            lock (_lock)
            {
                File.WriteAllText(PathOf(key), JsonSerializer.Serialize(entry));
            }
        }

        public T Get<T>(string key)
        {
            var entry = Read(PathOf(key));
            return entry == null ? default : JsonSerializer.Deserialize<T>(entry.Contents);
        }

        /// <summary>
        /// True for a missing key.
        /// </summary>
        public bool IsExpired(string key)
        {
            var entry = Read(PathOf(key));
            return entry == null || entry.ExpirationDate < DateTime.UtcNow;
        }

        public bool Exists(string key)
        {
            lock (_lock)
            {
                return File.Exists(PathOf(key));
            }
        }

        public void Empty(params string[] key)
        {
            lock (_lock)
            {
                foreach (var k in key)
                {
                    File.Delete(PathOf(k));
                }
            }
        }

        public void EmptyAll()
        {
            lock (_lock)
            {
                foreach (var file in Directory.GetFiles(Folder))
                {
                    File.Delete(file);
                }
            }
        }

        public void EmptyExpired()
        {
            lock (_lock)
            {
                foreach (var file in Directory.GetFiles(Folder))
                {
                    if (Read(file).ExpirationDate < DateTime.UtcNow)
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        private static string PathOf(string key)
        {
            return Path.Combine(Folder, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key))));
        }

        private static Entry Read(string path)
        {
            lock (_lock)
            {
                return File.Exists(path) ? JsonSerializer.Deserialize<Entry>(File.ReadAllText(path)) : null;
            }
        }

        private sealed class Entry
        {
            public DateTime ExpirationDate { get; set; }
            public string Contents { get; set; }
        }
    }
}
