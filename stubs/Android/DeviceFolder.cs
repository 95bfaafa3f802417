// Stand-in for Mono.Android: the stand-in device's folder, by the same rule as the Xamarin.Essentials stand-in.
using System;
using System.IO;

namespace Android
{
    internal static class DeviceFolder
    {
        internal const string PackageName = "com.velrivik.projecthermes";

        /// <summary>
        /// HERMES_DEVICE_DIR names the folder, else it lies under the user's local application data.
        /// </summary>
        internal static string SubFolder(string name)
        {
            var root = Environment.GetEnvironmentVariable("HERMES_DEVICE_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hermes-device");
            }

            var path = Path.Combine(root, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
