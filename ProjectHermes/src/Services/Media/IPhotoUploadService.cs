/*
 * Uploads a photo chosen from the gallery or taken with the camera, returning a string. Each
 * method accepts a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ProjectHermes.Services.Media
{
    public interface IPhotoUploadService
    {
        Task<string> UploadPhotoFromGallery(CancellationToken cancellationToken);
        Task<string> UploadPhotoFromCamera(CancellationToken cancellationToken);
    }
}
