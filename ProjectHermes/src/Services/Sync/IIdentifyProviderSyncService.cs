/*
 * Syncs the profile asynchronously through a single parameterless method.
 */
using System.Threading.Tasks;

namespace ProjectHermes.Services.Sync
{
    public interface IIdentifyProviderSyncService
    {
        Task SyncProfile();
    }
}
