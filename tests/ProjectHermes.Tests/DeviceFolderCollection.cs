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
    }
}
