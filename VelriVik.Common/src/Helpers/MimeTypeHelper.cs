using System;
using System.Collections.Generic;

namespace VelriVik.Common.Helpers
{
    public static class MimeTypeHelper
    {
        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "jpeg", "image/jpeg" },
            { "jpg", "image/jpeg" },
            { "png", "image/png" },
        };

        /// <summary>
        /// The content type of an extension given without its dot; an unknown one gives
        /// "application/octet-stream".
        /// </summary>
        public static string DetermineMimeType(string extension)
        {
            return MimeTypes.TryGetValue(extension, out var mimeType) ? mimeType : "application/octet-stream";
        }
    }
}
