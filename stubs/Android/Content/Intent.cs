// Stand-in for Mono.Android: Android.Content.Intent, ActivityFlags, ContentResolver and ContentUris.
using System;
using Android.Database;

namespace Android.Content
{
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent()
        {
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>
        /// The stand-in device's activity that answers this intent: it gives the result data, or
        /// null when the user backs out. Intents without one reach no app here.
        /// </summary>
        internal Func<Intent> Answer { get; set; }

        /// <summary>
        /// What an answering activity hands back (an account, a token).
        /// </summary>
        internal Java.Lang.Object Result { get; set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    public class ContentResolver
    {
        /// <summary>
        /// No content provider is installed on the stand-in device, and Android answers null for
        /// a provider it doesn't know.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) =>
            Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
    }
}
