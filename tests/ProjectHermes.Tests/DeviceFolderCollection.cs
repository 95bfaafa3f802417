using System.IO;
using System.Threading;
using Xunit;

namespace ProjectHermes.Tests
{
    /// <summary>
    /// Tests that point HERMES_DEVICE_DIR (the stand-in device's folder, one per process) at a
    /// folder of their own run alone, after the others.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class DeviceFolderCollection
    {
        public const string Name = "Device folder";

        /// <summary>
        /// Deletes the folder of a device whose app may still be writing to it (a launched app's
        /// background work goes on after its scenario ends), trying again for up to a second.
        /// </summary>
        public static void Delete(string folder)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    Directory.Delete(folder, true);
                    return;
                }
                catch (IOException) when (attempt < 10)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
