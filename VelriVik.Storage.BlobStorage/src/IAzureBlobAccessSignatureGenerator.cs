/*
 * Abstracts creating a write SAS for one blob and a read SAS for a container, with expiry in
 * minutes.
 */
namespace VelriVik.Storage.BlobStorage
{
    public interface IAzureBlobAccessSignatureGenerator
    {
        WriteAccessSignatureDetails GetWriteSharedAccessSignature(string containerName, string fileName, int minutesUntilExpiry = 60);
        ReadAccessSignatureDetails GetReadSharedAccessSignature(string containerName, int minutesUntilExpiry = 60);
    }
}
