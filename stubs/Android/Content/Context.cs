// Stand-in for Mono.Android: Android.Content.Context, the app's environment on the stand-in device.
using System.IO;
using Android.App;
using Android.Content.PM;

namespace Android.Content
{
    public class Context
    {
        public PackageManager PackageManager { get; } = new PackageManager();

        public string PackageName => DeviceFolder.PackageName;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.IO.File CacheDir => new Java.IO.File(DeviceFolder.SubFolder("cache"));

        public Java.IO.File ExternalCacheDir => new Java.IO.File(DeviceFolder.SubFolder(Path.Combine("external", "cache")));

        public Java.IO.File GetExternalFilesDir(string type) =>
            new Java.IO.File(DeviceFolder.SubFolder(type == null ? Path.Combine("external", "files") : Path.Combine("external", "files", type)));

        public void StartActivity(Intent intent) => Instrumentation.Start(intent);

        /// <summary>
        /// The stand-in device draws nothing, so a theme has nothing to style.
        /// </summary>
        public void SetTheme(int resid)
        {
        }
    }
}
