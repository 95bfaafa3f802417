// Stand-in for Xamarin.Essentials: Browser, opening a web address, shown to the user by the host (DeviceRequests).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri) => DeviceRequests.Add(new Uri(uri));
    }
}
