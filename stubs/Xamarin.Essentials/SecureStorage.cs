// Stand-in for Xamarin.Essentials: SecureStorage, kept in a file of the stand-in device's folder
// (a plain file: the stand-in device has no key store).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly KeyValueFile _file = new KeyValueFile("secure-storage.json");

        /// <summary>
        /// Null when nothing is stored under the key.
        /// </summary>
        public static Task<string> GetAsync(string key) => Task.FromResult(_file.Get<string>(key, null));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            _file.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => _file.Remove(key);
    }
}
