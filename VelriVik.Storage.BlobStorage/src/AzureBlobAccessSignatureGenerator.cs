/*
 * Issues Azure Blob shared access signatures signed locally with the account key parsed from a
 * connection string: a write token for one blob and a read token for a whole container. Results
 * carry the token and its expiry. Write results also keep the blob URL and an optional CDN URL,
 * from which they build signed URLs.
 */
using System;
using System.Linq;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;
using VelriVik.Common.ExtensionMethods;

namespace VelriVik.Storage.BlobStorage
{
    public class AzureBlobAccessSignatureGenerator : IAzureBlobAccessSignatureGenerator
    {
        private readonly StorageSharedKeyCredential _storageSharedKeyCredential;
        private readonly string _connectionString;
        private readonly string _cdnHostName;
        public AzureBlobAccessSignatureGenerator(string connectionString, string cdnHostName = "")
        {
            _connectionString = connectionString;
            _cdnHostName = cdnHostName;
            // Pairs are split on ';' with empty segments skipped, and each pair only at its first
            // '=', so base64 keys ending in '=' stay whole; keys are lowercased. A duplicate key
            // or a segment without '=' throws here, and a missing account name or key throws on
            // the lookup below.
            var connectionStringSegments = connectionString.Split(';')
                .Where(x => x.Length > 0)
                .Select(x => x.Split(new[] { '=' }, 2))
                .ToDictionary(x => x[0]
                    .ToLowerInvariant(), x => x[1]);
            _storageSharedKeyCredential =
                new StorageSharedKeyCredential(connectionStringSegments["accountname"], connectionStringSegments["accountkey"]);
        }
        public WriteAccessSignatureDetails GetWriteSharedAccessSignature(string containerName, string fileName, int minutesUntilExpiry = 60)
        {
            // This client only derives the blob URI; the token is signed with the shared key, not
            // by the client.
            BlobServiceClient storageClient = new BlobServiceClient(_connectionString);
            var blob = storageClient.GetBlobContainerClient(containerName).GetBlobClient(fileName);
            var expiryTime = DateTimeOffset.UtcNow.AddMinutes(minutesUntilExpiry);

            BlobSasBuilder blobSASBuilder = new BlobSasBuilder()
            {
                StartsOn = DateTime.UtcNow,
                ExpiresOn = expiryTime,
                BlobContainerName = containerName,
                BlobName = fileName
            };

            // Write only, so the token allows uploading this one blob but not reading it.
            blobSASBuilder.SetPermissions(BlobSasPermissions.Write);

            var sasToken = blobSASBuilder.ToSasQueryParameters(_storageSharedKeyCredential)
                .ToString();
            // With a CDN host set, the CDN URL is the blob URI with its host swapped; otherwise it
            // is an empty string.
            var cdnUrl = !string.IsNullOrWhiteSpace(_cdnHostName) ? blob.Uri.ReplaceHost(this._cdnHostName) : "";
            return new WriteAccessSignatureDetails(blob.Uri.AbsoluteUri, cdnUrl, sasToken, expiryTime);

        }

        public ReadAccessSignatureDetails GetReadSharedAccessSignature(string containerName, int minutesUntilExpiry = 60)
        {
            var expiryTime = DateTimeOffset.UtcNow.AddMinutes(minutesUntilExpiry);

            // Resource "c" scopes the token to the container, so it covers every blob in it;
            // minutesUntilExpiry 60 makes it valid from now for one hour.
            BlobSasBuilder blobSASBuilder = new BlobSasBuilder()
            {
                BlobContainerName = containerName,
                Resource = "c",
                StartsOn = DateTimeOffset.UtcNow,
                ExpiresOn = expiryTime
            };
            blobSASBuilder.SetPermissions(BlobContainerSasPermissions.Read);
            var sasToken = blobSASBuilder.ToSasQueryParameters(_storageSharedKeyCredential).ToString();
            return new ReadAccessSignatureDetails(sasToken, expiryTime);
        }
    }
    public class ReadAccessSignatureDetails
    {
        public string SASToken { get; } = "";
        public DateTimeOffset UtcExpiryTime { get; } = DateTimeOffset.UtcNow;
        /// <summary>
        /// Leaves the initializer defaults: an empty token and an expiry equal to the construction
        /// time.
        /// </summary>
        protected ReadAccessSignatureDetails() { }
        public ReadAccessSignatureDetails(string sasToken, DateTimeOffset utcExpiryTime)
        {
            this.SASToken = sasToken;
            this.UtcExpiryTime = utcExpiryTime;
        }
    }
    public class WriteAccessSignatureDetails
    {
        public string BlobUrl { get; } = "";
        public string? CdnUrl { get; } = "";
        public string SASToken { get; } = "";
        /// <summary>
        /// Sets the token as the URI query, giving the blob URL followed by ?token.
        /// </summary>
        public string BlobSASUrl => new UriBuilder(BlobUrl) { Query = SASToken }.ToString();
        public string CdnSASUrl => new UriBuilder(CdnUrl) { Query = SASToken }.ToString();
        public DateTimeOffset UtcExpiryTime { get; } = DateTimeOffset.UtcNow;
        protected WriteAccessSignatureDetails() { }
        public WriteAccessSignatureDetails(string blobUrl, string? cdnUrl, string sasToken, DateTimeOffset utcExpiryTime)
        {
            this.BlobUrl = blobUrl;
            this.CdnUrl = cdnUrl;
            this.SASToken = sasToken;
            this.UtcExpiryTime = utcExpiryTime;
        }
    }

}
