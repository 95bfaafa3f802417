/*
 * Wraps the Apple token exchange in an ApiResponse. The static using makes Response mean the
 * AppleAuthTokenExchange response type.
 */
using System.Threading.Tasks;
using static ProjectHermes.Common.Messages.AppleAuthTokenExchange;
using ProjectHermes.Common.Messages.Enums;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;

namespace ProjectHermes.Rest.Services
{
    public interface IAuthApiService
    {
        Task<ApiResponse<Response>> ExchangeAppleToken(AuthenticationFlow authenticationFlow, string authCode);
    }
}
