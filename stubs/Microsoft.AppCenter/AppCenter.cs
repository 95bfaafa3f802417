// Stand-in for Microsoft.AppCenter: AppCenter as the app calls it. The calls are taken and kept; nothing is
// sent anywhere.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static string _appSecret;
        private static Type[] _services;
        private static string _userId;

        public static void Start(string appSecret, params Type[] services)
        {
            _appSecret = appSecret;
            _services = services;
        }

        public static void SetUserId(string userId)
        {
            _userId = userId;
        }
    }
}
