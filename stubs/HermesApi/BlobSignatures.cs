// Stand-in for the Hermes server's blob signatures: one container (on Azurite here) for every container
// type, signed with VelriVik.Storage.BlobStorage's AzureBlobAccessSignatureGenerator.
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using ProjectHermes.Common.Messages;
using VelriVik.Storage.BlobStorage;

namespace HermesApi
{
    public class BlobSignatures
    {
        private readonly string _connectionString;
        private readonly string _containerName;
        private readonly AzureBlobAccessSignatureGenerator _generator;
        private bool _containerExists;

        public BlobSignatures(string connectionString, string containerName, string cdnHostName)
        {
            _connectionString = connectionString;
            _containerName = containerName;
            _generator = new AzureBlobAccessSignatureGenerator(connectionString, cdnHostName);
        }

        /// <summary>
        /// A write-only signature for one blob. The app uploads nothing without a CDN URL, so the
        /// blob URL stands in for it when no CDN host is set.
        /// </summary>
        public async Task<CreateBlobWriteSignature.Response> CreateWrite(string fileName)
        {
            if (!_containerExists)
            {
                await new BlobContainerClient(_connectionString, _containerName).CreateIfNotExistsAsync();
                _containerExists = true;
            }

            var details = _generator.GetWriteSharedAccessSignature(_containerName, fileName);
            return new CreateBlobWriteSignature.Response
            {
                BlobUrl = details.BlobUrl,
                CdnUrl = string.IsNullOrWhiteSpace(details.CdnUrl) ? details.BlobUrl : details.CdnUrl,
                AccessKey = details.SASToken,
                BlobSASUrl = details.BlobSASUrl,
                UtcExpiryTime = details.UtcExpiryTime,
            };
        }

        /// <summary>
        /// A read signature for the whole container, which the app appends to every image URL.
        /// </summary>
        public CreateBlobReadSignature.Response CreateRead()
        {
            var details = _generator.GetReadSharedAccessSignature(_containerName);
            return new CreateBlobReadSignature.Response { AccessKey = details.SASToken, UtcExpiryTime = details.UtcExpiryTime };
        }
    }
}
