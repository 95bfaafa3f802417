using System;

namespace VelriVik.Common.ExtensionMethods
{
    public static class UriExtensionMethods
    {
        /// <summary>
        /// The same URI with only its host swapped; scheme, port, path and query stay.
        /// </summary>
        public static string ReplaceHost(this Uri uri, string host)
        {
            return new UriBuilder(uri) { Host = host }.Uri.AbsoluteUri;
        }
    }
}
