// Stand-in for Mono.Android: Android.OS.Bundle, Build and Environment.
namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The stand-in device runs Android 13 (API 33), the level the Forms 5 Android build targets.
            /// </summary>
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)33;
        }
    }

    public static class Environment
    {
        /// <summary>
        /// The stand-in device's shared storage root, which holds the app's external files folder.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(DeviceFolder.SubFolder("external"));
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
    }
}
