// Stand-in for Xamarin.Essentials: DeviceInfo, the stand-in Android device as this machine describes it.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>
        /// From the machine's firmware table where it has one, else "unknown" as Android's Build says.
        /// </summary>
        public static string Model => ReadMachineText("product_name");

        public static string Manufacturer => ReadMachineText("sys_vendor");

        public static string Name => Environment.MachineName;

        /// <summary>
        /// The version of the system the device runs on (this machine's kernel).
        /// </summary>
        public static Version Version => Environment.OSVersion.Version;

        public static string VersionString => Version.ToString();

        private static string ReadMachineText(string name)
        {
            var path = Path.Combine("/sys/devices/virtual/dmi/id", name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "unknown";
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _devicePlatform;

        private DevicePlatform(string devicePlatform)
        {
            _devicePlatform = devicePlatform;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => _devicePlatform == other._devicePlatform;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _devicePlatform?.GetHashCode() ?? 0;

        public override string ToString() => _devicePlatform ?? string.Empty;
    }
}
