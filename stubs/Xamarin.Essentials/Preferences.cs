// Stand-in for Xamarin.Essentials: Preferences, kept in a file of the stand-in device's folder.
namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly KeyValueFile _file = new KeyValueFile("preferences.json");

        public static string Get(string key, string defaultValue) => _file.Get(key, defaultValue);

        public static int Get(string key, int defaultValue) => _file.Get(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => _file.Get(key, defaultValue);

        /// <summary>
        /// A null value removes the key, as on the device.
        /// </summary>
        public static void Set(string key, string value) => _file.Set(key, value);

        public static void Set(string key, int value) => _file.Set(key, value);

        public static void Set(string key, bool value) => _file.Set(key, value);
    }
}
