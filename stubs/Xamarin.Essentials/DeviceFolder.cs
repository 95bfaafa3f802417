// Stand-in for Xamarin.Essentials: the stand-in device's folder and the key-value files kept in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// One folder per device: HERMES_DEVICE_DIR names it, else it lies under the user's local
    /// application data. Read on each use, so a new value gives a fresh device.
    /// </summary>
    internal static class DeviceFolder
    {
        internal const string EnvironmentVariable = "HERMES_DEVICE_DIR";

        internal static string Path
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(EnvironmentVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hermes-device");
                }

                return path;
            }
        }

        internal static string SubFolder(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Typed values by key in one JSON file of the device folder, read and written on each call.
    /// </summary>
    internal sealed class KeyValueFile
    {
        private readonly string _fileName;
        private readonly object _lock = new object();

        internal KeyValueFile(string fileName)
        {
            _fileName = fileName;
        }

        internal T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                return Read().TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;
            }
        }

        internal void Set<T>(string key, T value)
        {
            lock (_lock)
            {
                var values = Read();
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = JsonSerializer.SerializeToElement(value);
                }

                Write(values);
            }
        }

        internal bool Remove(string key)
        {
            lock (_lock)
            {
                var values = Read();
                if (!values.Remove(key))
                {
                    return false;
                }

                Write(values);
                return true;
            }
        }

        private string FullPath => System.IO.Path.Combine(DeviceFolder.SubFolder("shared_prefs"), _fileName);

        private Dictionary<string, JsonElement> Read()
        {
            var path = FullPath;
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                : new Dictionary<string, JsonElement>();
        }

        private void Write(Dictionary<string, JsonElement> values)
        {
            File.WriteAllText(FullPath, JsonSerializer.Serialize(values));
        }
    }
}
