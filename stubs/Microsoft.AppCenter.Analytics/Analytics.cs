// Stand-in for Microsoft.AppCenter.Analytics: the Analytics service, given to AppCenter.Start and called by
// the AppCenter log sink. Events are taken; nothing is sent anywhere.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
