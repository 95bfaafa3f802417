// Stand-in for Mono.Android: Android.Net.Uri, parsed as Android parses it (it never throws).
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            var rest = text;
            var fragment = rest.IndexOf('#');
            if (fragment >= 0)
            {
                rest = rest.Substring(0, fragment);
            }

            var colon = rest.IndexOf(':');
            var slash = rest.IndexOf('/');
            // Android takes all text before the first colon as the scheme. This stub needs a
            // non-empty scheme before any slash, so "/a:b" gets scheme "/a" on Android and none
            // here.
            if (colon > 0 && (slash < 0 || colon < slash))
            {
                Scheme = rest.Substring(0, colon);
                rest = rest.Substring(colon + 1);
                if (!rest.StartsWith("/"))
                {
                    // Opaque ("package:com.example"): no authority and no path.
                    return;
                }
            }

            var query = rest.IndexOf('?');
            if (query >= 0)
            {
                rest = rest.Substring(0, query);
            }

            if (rest.StartsWith("//"))
            {
                var end = rest.IndexOf('/', 2);
                var authority = end < 0 ? rest.Substring(2) : rest.Substring(2, end - 2);
                Authority = authority.Length == 0 ? null : System.Uri.UnescapeDataString(authority);
                rest = end < 0 ? "" : rest.Substring(end);
            }

            Path = System.Uri.UnescapeDataString(rest);
            PathSegments = rest.Split('/').Where(s => s.Length > 0).Select(System.Uri.UnescapeDataString).ToList();
        }

        public string Scheme { get; }

        public string Authority { get; }

        public string Path { get; }

        public IList<string> PathSegments { get; } = new List<string>();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}
