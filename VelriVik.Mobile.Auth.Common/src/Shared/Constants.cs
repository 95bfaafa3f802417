/*
 * Keeps the X-ZUMO-AUTH header name under Headers so requests share one spelling.
 */
using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared
{
    [Preserve(AllMembers = true)]
    public class Constants
    {
        public static class Headers
        {
            public const string XZumoAuth = "X-ZUMO-AUTH";
        }
    }
}
