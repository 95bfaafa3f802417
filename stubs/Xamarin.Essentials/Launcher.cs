// Stand-in for Xamarin.Essentials: Launcher, opening a file in another app, shown to the user by the host (DeviceRequests).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(OpenFileRequest request) => DeviceRequests.Add(request);
    }

    public class OpenFileRequest
    {
        public OpenFileRequest(string title, ReadOnlyFile file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; }

        public ReadOnlyFile File { get; }
    }
}
