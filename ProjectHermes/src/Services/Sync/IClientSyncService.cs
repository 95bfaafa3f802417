/*
 * Syncs the client asynchronously, given a clientSource string.
 */
using System.Threading.Tasks;

namespace ProjectHermes.Services.Sync
{
    public interface IClientSyncService
    {
        Task SyncClient(string clientSource);
    }
}
