// Stand-in for Xamarin.Essentials: what the app hands to the device's other apps (share sheet, file
// viewer, browser, mail), kept for the host to show the user.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceRequests
    {
        private static readonly List<object> _requests = new List<object>();

        /// <summary>
        /// Every request so far, oldest first: a ShareTextRequest or ShareFileRequest (Share), an
        /// OpenFileRequest (Launcher), a Uri (Browser) or an EmailMessage (Email).
        /// </summary>
        public static IReadOnlyList<object> All
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToArray();
                }
            }
        }

        /// <summary>
        /// Raised with each new request.
        /// </summary>
        public static event EventHandler<object> Made;

        internal static Task Add(object request)
        {
            lock (_requests)
            {
                _requests.Add(request);
            }

            Made?.Invoke(null, request);
            return Task.CompletedTask;
        }
    }
}
