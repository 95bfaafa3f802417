/*
 * Abstracts uploading a stream or byte array to a blob URL, with optional metadata, content type
 * and cancellation.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelriVik.Storage.BlobStorage
{
    public interface IAzureBlobTransferService
    {
        Task UploadFile(string uploadUrl, Stream stream, CancellationToken cancellationToken, IDictionary<string, string>? metadata = null, string mimeType = "");
        Task UploadFile(string uploadUrl, byte[] file, CancellationToken cancellationToken, IDictionary<string, string>? metadata = null, string mimeType = "");
    }
}
