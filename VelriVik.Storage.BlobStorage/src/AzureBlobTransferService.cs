/*
 * Uploads data to a blob through a URL that must itself authorize the write, such as one carrying
 * a write SAS token, because the client gets no other credential. The byte-array overload wraps
 * the array in a stream and defers to the stream overload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace VelriVik.Storage.BlobStorage
{
    public class AzureBlobTransferService : IAzureBlobTransferService
    {
        public async Task UploadFile(string uploadUrl, Stream stream, CancellationToken cancellationToken, IDictionary<string, string> metadata = null, string mimeType = "")
        {
            var uploadBuilder = new BlobClient(new Uri(uploadUrl));
            var header = new BlobHttpHeaders { ContentType = mimeType };
            // Allows up to four parallel transfers per upload; the nulls skip request conditions,
            // progress reporting and access tier.
            await uploadBuilder.UploadAsync(stream, header, metadata, null, null, null, new StorageTransferOptions() { MaximumConcurrency = 4 }, cancellationToken);
        }
        public async Task UploadFile(string uploadUrl, byte[] file, CancellationToken cancellationToken, IDictionary<string, string> metadata = null, string mimeType = "") 
        {
        
            using (MemoryStream memoryStream = new MemoryStream(file))
                await this.UploadFile(uploadUrl, memoryStream, cancellationToken, metadata, mimeType);
        }
    }
}
