/*
 * Registers and unregisters the push notification token, each asynchronously.
 */
using System.Threading.Tasks;

namespace ProjectHermes.Services.PushNotification
{
    public interface IPushNotificationTokenService
    {
        Task RegisterToken();
        Task UnregisterToken();
    }
}
