// Stand-in for Xamarin.Essentials: VersionTracking, the versions and builds this device has run, kept in its folder.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";
        private const string BuildsKey = "VersionTracking.Builds";

        /// <summary>
        /// The trail is kept in its own file, whereas Xamarin.Essentials keeps it in Preferences.
        /// </summary>
        private static readonly KeyValueFile _file = new KeyValueFile("version-tracking.json");
        private static readonly Lazy<Trail> _trail = new Lazy<Trail>(Load);

        public static void Track() => _ = _trail.Value;

        public static bool IsFirstLaunchEver => _trail.Value.IsFirstLaunchEver;

        public static bool IsFirstLaunchForCurrentVersion => _trail.Value.IsFirstLaunchForCurrentVersion;

        public static bool IsFirstLaunchForCurrentBuild => _trail.Value.IsFirstLaunchForCurrentBuild;

        public static string CurrentVersion => _trail.Value.CurrentVersion;

        public static string CurrentBuild => _trail.Value.CurrentBuild;

        /// <summary>
        /// The version run before the current one, null when there was none.
        /// </summary>
        public static string PreviousVersion => Previous(_trail.Value.Versions);

        public static string PreviousBuild => Previous(_trail.Value.Builds);

        private static string Previous(List<string> trail) => trail.Count >= 2 ? trail[trail.Count - 2] : null;

        /// <summary>
        /// Reads what earlier starts stored and adds this start's version and build once.
        /// </summary>
        private static Trail Load()
        {
            var versions = _file.Get<List<string>>(VersionsKey, null);
            var builds = _file.Get<List<string>>(BuildsKey, null);
            var trail = new Trail
            {
                IsFirstLaunchEver = versions == null || builds == null,
                CurrentVersion = AppInfo.VersionString,
                CurrentBuild = AppInfo.BuildString,
                Versions = versions ?? new List<string>(),
                Builds = builds ?? new List<string>()
            };

            trail.IsFirstLaunchForCurrentVersion = !trail.Versions.Contains(trail.CurrentVersion);
            trail.IsFirstLaunchForCurrentBuild = !trail.Builds.Contains(trail.CurrentBuild);
            if (trail.IsFirstLaunchForCurrentVersion)
            {
                trail.Versions.Add(trail.CurrentVersion);
            }

            if (trail.IsFirstLaunchForCurrentBuild)
            {
                trail.Builds.Add(trail.CurrentBuild);
            }

            _file.Set(VersionsKey, trail.Versions);
            _file.Set(BuildsKey, trail.Builds);
            return trail;
        }

        private sealed class Trail
        {
            public bool IsFirstLaunchEver { get; set; }

            public bool IsFirstLaunchForCurrentVersion { get; set; }

            public bool IsFirstLaunchForCurrentBuild { get; set; }

            public string CurrentVersion { get; set; }

            public string CurrentBuild { get; set; }

            public List<string> Versions { get; set; }

            public List<string> Builds { get; set; }
        }
    }
}
