/*
 * Registers and unregisters push notifications with the backend, returning ApiResponse wrappers.
 * Request and Response come from PushNotificationRegister, so the unregister types are written out
 * in full.
 */
using System.Threading.Tasks;
using static ProjectHermes.Common.Messages.PushNotificationRegister;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;

namespace ProjectHermes.Rest.Services
{
    public interface IPushNotificationApiService
    {
        Task<ApiResponse<Response>> Register(Request request);
        Task<ApiResponse<Common.Messages.PushNotificationUnregister.Response>> Unregister(Common.Messages.PushNotificationUnregister.Request request);
    }
}
