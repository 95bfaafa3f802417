// Stand-in for Xamarin.Essentials: Platform, the Android-only part (the activity and context the app runs in).
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// The activity given to Init.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }

        /// <summary>
        /// The application's context, there before any activity.
        /// </summary>
        public static Context AppContext => Application.Context;

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        /// <summary>
        /// Nothing waits for an answer: the stand-in device grants each permission when asked.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
