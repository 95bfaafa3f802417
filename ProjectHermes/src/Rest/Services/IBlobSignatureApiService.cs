/*
 * Fetches blob access signatures. The write call returns the full CreateBlobWriteSignature
 * response, while read signatures and their refresh come back as plain strings, with no
 * ApiResponse wrapper.
 */
using System.Threading.Tasks;
using static ProjectHermes.Common.Messages.CreateBlobWriteSignature;
using ProjectHermes.Common.Messages.Enums;

namespace ProjectHermes.Rest.Services
{
    public interface IBlobSignatureApiService
    {
        Task<Response> GetBlobWriteAccessSignature(BlobContainerType blobContainerType, string fileName);

        Task<string> GetBlobReadAccessSignature(BlobContainerType blobContainerType);

        Task<string> RefreshBlobReadAccessToken(BlobContainerType blobContainerType);
    }
}
