// Stand-in for Xamarin.Essentials: Email, a message for the mail app, shown to the user by the host (DeviceRequests).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message) => DeviceRequests.Add(message);
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }
}
