/*
 * Covers client sync and account linking, each wrapped in ApiResponse. Unqualified Request and
 * Response mean the ClientSync types, so LinkAccount's types are written out in full.
 */
using System.Threading.Tasks;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using static ProjectHermes.Common.Messages.ClientSync;

namespace ProjectHermes.Rest.Services
{
    public interface IClientApiService
    {
        Task<ApiResponse<Response>> SyncClient(Request request);
        Task<ApiResponse<Common.Messages.LinkAccount.Response>> LinkAccount(Common.Messages.LinkAccount.Request request);
    }
}
