/*
 * Resolves an Android document, content or file Uri to a filesystem path string. GetPathFromUri
 * first handles document Uris from the external storage, downloads and media providers. It then
 * handles content Uris (a photos authority, this app's file provider, or any other provider), then
 * file Uris, and otherwise returns the Uri's own path. Provider lookups go through GetDataColumn,
 * which returns an empty string when nothing is found or the query fails, so callers test for an
 * empty result rather than catch exceptions.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Java.IO;
using Serilog;
using Xamarin.Essentials;
using Uri = Android.Net.Uri;

// ReSharper disable once CheckNamespace
namespace VelriVik.Mobile.Common.Platforms.Android.ExtensionMethods
{
    public static class UriExtensionMethods
    {
        public static string GetPathFromUri(this Uri uri)
        {
            // Falls back to the application context when there is no current activity; either one
            // only serves as the Context for the provider checks and queries.
            var activity = Platform.CurrentActivity ?? Platform.AppContext;

            // DocumentProvider
            if ((int)Build.VERSION.SdkInt >= 19 && DocumentsContract.IsDocumentUri(activity, uri))
            {
                // A document id such as "primary:DCIM/a.jpg" splits on ':' into the volume
                // "primary" and "DCIM/a.jpg", which gives the external storage root plus
                // "/DCIM/a.jpg".
                if (IsExternalStorageDocument(uri))
                {
                    var docId = DocumentsContract.GetDocumentId(uri);

                    var split = docId?.Split(new[]
                    {
                        ':'
                    }, StringSplitOptions.None);

                    if (split == null || split.Length == 0)
                    {
                        return "";
                    }

                    // The "primary" volume is resolved against the shared external storage root,
                    // and other volumes fall back to the Uri's path.
                    return split[0].Equals("primary", System.StringComparison.OrdinalIgnoreCase) ? $"{(global::Android.OS.Environment.ExternalStorageDirectory)}/{split[1]}" : uri.Path ?? "";
                }

                if (IsDownloadsDocument(uri))
                {
                    var id = DocumentsContract.GetDocumentId(uri);
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        return "";
                    }

                    // A non-numeric id falls back to the Uri's path.
                    if (!long.TryParse(id, out var numericId))
                    {
                        return uri.Path ?? "";
                    }

                    // A numeric id such as "42" is appended to the public downloads content Uri,
                    // giving ".../public_downloads/42", and that row's _data column is read.
                    var contentUri = ContentUris.WithAppendedId(Uri.Parse("content://downloads/public_downloads"), numericId);
                    return GetDataColumn(activity, contentUri, null, null);
                }

                // Document Uris from any provider other than the three known ones return the Uri's
                // own path without a query.
                if (!IsMediaDocument(uri))
                {
                    return uri.Path ?? "";
                }

                {
                    var docId = DocumentsContract.GetDocumentId(uri);

                    var split = docId?.Split(new[]
                    {
                        ':'
                    }, StringSplitOptions.None);

                    if (split == null || split.Length == 0)
                    {
                        return "";
                    }

                    // An id such as "image:31" yields type "image" and row id "31". An unknown
                    // type maps to a null Uri, which GetDataColumn turns into an empty string.
                    var type = split[0];
                    var contentUri = type switch
                    {
                        "image" => MediaStore.Images.Media.ExternalContentUri,
                        "video" => MediaStore.Video.Media.ExternalContentUri,
                        "audio" => MediaStore.Audio.Media.ExternalContentUri,
                        _ => null
                    };

                    // The row id is bound to the _id=? placeholder as a selection argument instead
                    // of being written into the query text.
                    return GetDataColumn(activity, contentUri, "_id=?", new[]
                    {
                        split[1]
                    });
                }
            }

            // Only non-document Uris reach this point, because every document branch above
            // returns.
            if (uri.Scheme != null)
            {
                // MediaStore (and general)
                if (uri.Scheme.Equals("content", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Return the remote address
                    if (IsGooglePhotosUri(uri))
                    {
                        // For this authority, the last path segment is returned as it is, with no
                        // provider lookup.
                        return uri.LastPathSegment ?? "";
                    }

                    if (IsAppFileProviderUri(uri))
                    {
                        string? path;
                        // The first path segment names the cache root. For example,
                        // "internal_cache/photos/a.jpg" maps to the app's cache directory plus
                        // "/photos/a.jpg". Any other root name gives an empty string.
                        switch (uri.PathSegments?[0])
                        {
                            case "internal_cache":
                                path = Platform.AppContext.CacheDir?.AbsolutePath;
                                break;
                            case "external_cache":
                                path = Platform.AppContext.ExternalCacheDir?.AbsolutePath;
                                break;
                            default:
                                return "";
                        }

                        // All segments after the root name are appended, so files in subfolders
                        // of a cache root keep their subfolders.
                        return Uri.Parse(path + "/" + string.Join("/", uri.PathSegments?.Skip(1) ?? Enumerable.Empty<string>()))?.Path ?? "";
                    }

                    return GetDataColumn(activity, uri, null, null);
                }

                // File
                if (uri.Scheme.Equals("file", System.StringComparison.OrdinalIgnoreCase))
                {
                    return uri.Path ?? "";
                }
            }

            return uri.Path ?? "";
        }

        /// <summary>
        /// Returns the _data column of the first matching row. It returns an empty string for a
        /// null Uri, a null resolver or cursor, no rows, or a failed query, and the cursor is
        /// closed in finally whenever the query was attempted.
        /// </summary>
        private static string GetDataColumn(Context context, Uri? uri, string? selection, string[]? selectionArgs)
        {
            ICursor? cursor = null;
            if (uri is null)
            {
                return "";
            }

            try
            {
                cursor = context.ContentResolver?.Query(uri, new[]
                {
                    "_data"
                }, selection, selectionArgs, null);

                if (cursor != null && cursor.MoveToFirst())
                {
                    var column_index = cursor.GetColumnIndexOrThrow("_data");
                    return cursor.GetString(column_index) ?? "";
                }
            }
            catch (System.Exception ex)
            {
                Log.Logger.Error(ex, "GetPathFromUri - Error Parsing URI {Uri}", uri.Path);
            }
            finally
            {
                cursor?.Close();
            }

            return "";
        }

        private static bool IsExternalStorageDocument(Uri uri)
        {
            return uri.Authority == "com.android.externalstorage.documents";
        }

        private static bool IsDownloadsDocument(Uri uri)
        {
            return uri.Authority == "com.android.providers.downloads.documents";
        }

        private static bool IsMediaDocument(Uri uri)
        {
            return uri.Authority == "com.android.providers.media.documents";
        }

        private static bool IsGooglePhotosUri(Uri uri)
        {
            return uri.Authority == "com.google.android.apps.photos.content";
        }

        private static bool IsAppFileProviderUri(Uri uri)
        {
            // Matches the authority formed from this app's package name plus ".fileProvider", and
            // the comparison is case-sensitive.
            return uri.Authority == AppInfo.PackageName + ".fileProvider";
        }
    }
}
