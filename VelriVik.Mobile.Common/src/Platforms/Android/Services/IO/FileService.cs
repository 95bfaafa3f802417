using System.IO;
using VelriVik.Mobile.Common.Shared.Services.IO;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVik.Mobile.Common.Platforms.Android.Services.IO.FileService))]

// ReSharper disable once CheckNamespace
namespace VelriVik.Mobile.Common.Platforms.Android.Services.IO
{
    public class FileService : IFileService
    {
        /// <summary>
        /// Both paths point to the app's own files folder (the device's, not the process's personal
        /// folder), so the database and documents share one directory.
        /// </summary>
        public string DatabasePath => Xamarin.Essentials.FileSystem.AppDataDirectory;

        public string DocumentsPath => Xamarin.Essentials.FileSystem.AppDataDirectory;

        /// <summary>
        /// Creates an empty file only when none exists, so existing content is never truncated.
        /// </summary>
        public void CreateFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                return;
            }
            // File.Create returns an open stream, and it is disposed at once so the file is not
            // left locked.
            File.Create(filePath).Dispose();
        }
    }
}
