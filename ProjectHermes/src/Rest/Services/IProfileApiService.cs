/*
 * Retrieves and syncs the profile, each result wrapped in ApiResponse. Response is statically
 * imported from RetrieveProfile, so the sync types are fully qualified.
 */
using System.Threading.Tasks;
using static ProjectHermes.Common.Messages.RetrieveProfile;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;

namespace ProjectHermes.Rest.Services
{
    public interface IProfileApiService
    {
        Task<ApiResponse<Response>> RetrieveProfile();

        Task<ApiResponse<ProjectHermes.Common.Messages.ProfileSync.Response>> SyncProfile(ProjectHermes.Common.Messages.ProfileSync.Request request);
    }
}
