/*
 * Lets the user take a photo with the camera or choose one from the gallery, then uploads it to
 * blob storage and returns its CDN URL. Both public entry points check for internet access, log
 * where the photo came from, and obtain it through the media service. Both then hand the result to
 * UploadPhoto, which resizes the image and requests a write signature for a new .jpeg blob name.
 * It uploads the image with account metadata, deletes the cached file, and returns the CDN URL. In
 * every failure case the result is an empty string: no connection, a cancelled pick, a missing
 * signature, or an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ProjectHermes.Common.Messages;
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Database;
using ProjectHermes.Resources;
using ProjectHermes.Rest.Services;
using Serilog;
using VelriVik.Common.Helpers;
using VelriVik.Mobile.Common.Shared.Services.Media;
using VelriVik.Storage.BlobStorage;
using Xamarin.Essentials;

namespace ProjectHermes.Services.Media
{
    public class PhotoUploadService : IPhotoUploadService
    {
        /// <summary>
        /// The media service and blob transfer service are lazy, so they are resolved on first use.
        /// When the device is offline, they are never resolved.
        /// </summary>
        private readonly Lazy<IMediaService> _mediaService;
        private readonly Lazy<IAzureBlobTransferService> _azureBlobTransferService;
        private readonly IBlobSignatureApiService _blobSignatureApiService;
        private readonly IProfileRepository _profileRepository;
        private readonly IUserDialogs _userDialogs;
        private readonly IImageResizeService _imageResizeService;

        public PhotoUploadService(
            Lazy<IMediaService> mediaService,
            Lazy<IAzureBlobTransferService> azureBlobTransferService,
            IBlobSignatureApiService blobSignatureApiService,
            IProfileRepository profileRepository,
            IUserDialogs userDialogs,
            IImageResizeService imageResizeService)
        {
            _mediaService = mediaService;
            _azureBlobTransferService = azureBlobTransferService;
            _blobSignatureApiService = blobSignatureApiService;
            _profileRepository = profileRepository;
            _userDialogs = userDialogs;
            _imageResizeService = imageResizeService;
        }

        public async Task<string> UploadPhotoFromGallery(CancellationToken cancellationToken)
        {
            // The connectivity check runs before the picker opens. Being offline gives the same
            // empty result as a failed upload, but with its own alert.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await _userDialogs.AlertAsync(MobileResources.NoInternetConnectionUploadPhoto, MobileResources.NoInternetHeader, MobileResources.Okay);

                return string.Empty;
            }

            // The source is logged as a structured property, so gallery and camera uploads can be
            // told apart in the logs.
            Log.Logger.Information("Photo Upload - {Source}", "Gallery");

            var photoDetails = await _mediaService.Value.PickPhotoAsync(
                                    MobileResources.PhotosPermission,
                                    MobileResources.PhotosPermissionDetail,
                                    new MediaPickerOptions
                                    {
                                        Title = MobileResources.AppName
                                    });

            // The picker result is passed on without checks, and UploadPhoto decides whether it is
            // usable.
            return await UploadPhoto(cancellationToken, photoDetails);
        }

        public async Task<string> UploadPhotoFromCamera(CancellationToken cancellationToken)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await _userDialogs.AlertAsync(MobileResources.NoInternetConnectionUploadPhoto, MobileResources.NoInternetHeader, MobileResources.Okay);

                return string.Empty;
            }

            Log.Logger.Information("Photo Upload - {Source}", "Camera");

            var photoDetails = await _mediaService.Value.TakePhotoAsync(
                                    MobileResources.CameraPermission,
                                    MobileResources.CameraPermissionDetail,
                                    new MediaPickerOptions
                                    {
                                        Title = MobileResources.AppName
                                    });

            return await UploadPhoto(cancellationToken, photoDetails);
        }

        private async Task<string> UploadPhoto(CancellationToken cancellationToken, MediaDetails photoDetails)
        {
            try
            {
                // A cancelled or unsuccessful pick, or a blank path, skips the upload. The method
                // then returns an empty string without any alert.
                if (photoDetails.IsSuccess && !string.IsNullOrWhiteSpace(photoDetails.FilePath))
                {
                    // The resized image is what gets uploaded, not the original file.
                    var resizedImage = _imageResizeService.ResizeImage(photoDetails.FilePath, 0.5f, 75);

                    // A new GUID gives each upload its own blob name. The .jpeg extension matches
                    // the MIME type passed to the upload below.
                    var blobWriteSignatureResponse = await _blobSignatureApiService.GetBlobWriteAccessSignature(BlobContainerType.Profile, $"{Guid.NewGuid()}.jpeg");

                    // Both BlobUrl and CdnUrl must be present. If either is blank, the method
                    // returns an empty string with no alert and no upload.
                    if (blobWriteSignatureResponse != null && !string.IsNullOrWhiteSpace(blobWriteSignatureResponse.BlobUrl) && !string.IsNullOrWhiteSpace(blobWriteSignatureResponse.CdnUrl))
                    {
                        var profile = await _profileRepository.RetrieveActiveProfile();

                        // The blob is tagged with the uploader's account id and the original file
                        // name, even though the stored name is the random GUID.
                        var additionalMetadata = new Dictionary<string, string>
                        {
                            { "AccountId", profile.AccountId },
                            { "OriginalFileName", photoDetails.FileName }
                        };

                        // The cancellation token is passed through to the transfer. Any exception
                        // thrown by the upload is caught below.
                        await _azureBlobTransferService.Value.UploadFile(blobWriteSignatureResponse.BlobSASUrl, resizedImage, cancellationToken, additionalMetadata, MimeTypeHelper.DetermineMimeType("jpeg"));

                        // Cleanup happens only after a successful upload. On any earlier exit, the
                        // cached file stays on disk.
                        CleanupCachedPhoto(photoDetails);

                        // The CDN URL is returned rather than the blob or SAS URL.
                        return blobWriteSignatureResponse.CdnUrl;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and shown to the user, and then control falls through to
                // return an empty string.
                Log.Error(ex, "Photo Upload Service - Unable to Upload Photo - {Message}", ex.Message);

                await _userDialogs.AlertAsync(MobileResources.ImageUploadErrorDescription, MobileResources.ImageUploadError, MobileResources.Okay);
            }

            return string.Empty;
        }

        /// <summary>
        /// This removed the photo from the cache directory created when using the photo picker
        /// </summary>
        private static void CleanupCachedPhoto(MediaDetails photoDetails)
        {
            // Only files under the app's cache directory are deleted, so a path that points
            // outside it is left untouched.
            if (photoDetails.FilePath.StartsWith(FileSystem.CacheDirectory))
            {
                File.Delete(photoDetails.FilePath);
            }
        }
    }
}
