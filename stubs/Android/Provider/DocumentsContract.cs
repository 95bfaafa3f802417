// Stand-in for Mono.Android: Android.Provider DocumentsContract and MediaStore.
using Android.Content;

namespace Android.Provider
{
    public static class DocumentsContract
    {
        /// <summary>
        /// A document URI names a documents provider; none is installed on the stand-in device.
        /// </summary>
        public static bool IsDocumentUri(Context context, Android.Net.Uri uri) => false;

        /// <summary>
        /// The id in "document/ID" or "tree/ID/document/ID".
        /// </summary>
        public static string GetDocumentId(Android.Net.Uri documentUri)
        {
            var segments = documentUri.PathSegments;
            if (segments.Count >= 2 && segments[0] == "document")
            {
                return segments[1];
            }

            if (segments.Count >= 4 && segments[0] == "tree" && segments[2] == "document")
            {
                return segments[3];
            }

            // Android throws IllegalArgumentException here. This stub throws a plain
            // Java.Lang.Exception, so a catch for the specific type misses it.
            throw new Java.Lang.Exception("Invalid URI: " + documentUri);
        }
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/video/media");
            }
        }

        public static class Audio
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/audio/media");
            }
        }
    }
}
