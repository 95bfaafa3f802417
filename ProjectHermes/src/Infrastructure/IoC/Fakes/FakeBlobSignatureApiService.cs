/*
 * Blob signature service whose calls all complete at once without network access, returning an
 * empty Response or empty strings.
 */
using System.Threading.Tasks;

using static ProjectHermes.Common.Messages.CreateBlobWriteSignature;
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Rest.Services;

namespace ProjectHermes.Infrastructure.IoC.Fakes
{
    public class FakeBlobSignatureApiService :IBlobSignatureApiService
    {
        public Task<Response> GetBlobWriteAccessSignature(BlobContainerType blobContainerType, string fileName)
        {
            // Response comes from its parameterless constructor, so its fields keep default values
            // and callers get no usable signature.
            return Task.FromResult(new Response());
        }

        public Task<string> GetBlobReadAccessSignature(BlobContainerType blobContainerType)
        {
            return Task.FromResult(string.Empty);
        }

        public Task<string> RefreshBlobReadAccessToken(BlobContainerType blobContainerType)
        {
            return Task.FromResult(string.Empty);
        }
    }
}
