// Stand-in for Xamarin.Essentials: Share, the share sheet, shown to the user by the host (DeviceRequests).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) => DeviceRequests.Add(request);

        public static Task RequestAsync(ShareFileRequest request) => DeviceRequests.Add(request);
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }

        public string Text { get; set; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }
}
