// Stand-in for Xamarin.Essentials: FileSystem, the app's folders inside the stand-in device's folder.
namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => DeviceFolder.SubFolder("files");

        public static string CacheDirectory => DeviceFolder.SubFolder("cache");
    }
}
