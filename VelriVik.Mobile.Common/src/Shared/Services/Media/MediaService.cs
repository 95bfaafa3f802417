/*
 * Wraps MediaPicker to pick or capture a photo once the platform permissions are granted, and
 * reports the outcome as a MediaDetails. Permission requests go through the injected permission
 * service, which may offer to open the app settings. A denial, missing capture support or any
 * exception returns an unsuccessful MediaDetails instead of throwing. On iOS, captured photos are
 * copied into the cache directory before their path is returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using static VelriVik.Mobile.Common.Shared.Localisation.Common;

namespace VelriVik.Mobile.Common.Shared.Services.Media
{
    public class MediaService : IMediaService
    {
        private readonly OperatingSystem.IPermissionService _permissionService;
        private readonly IUserDialogs _userDialogs;

        public MediaService(OperatingSystem.IPermissionService permissionService, IUserDialogs userDialogs)
        {
            _permissionService = permissionService;
            _userDialogs = userDialogs;
        }

        public async Task<MediaDetails> PickPhotoAsync(string permissionRequestTitle, string permissionRequestMessage, MediaPickerOptions options = null)
        {
            try
            {
                // Android asks for storage read access and iOS for photos access; any other
                // platform is treated as denied.
                var permissionGranted = Device.RuntimePlatform switch
                {
                    Device.Android => await _permissionService.RequestPermission<Permissions.StorageRead>(permissionRequestTitle,
                        permissionRequestMessage),
                    Device.iOS => await _permissionService.RequestPermission<Permissions.Photos>(permissionRequestTitle, permissionRequestMessage),
                    _ => false
                };

                if (!permissionGranted)
                {
                    return new MediaDetails(false);
                }

                var photo = await MediaPicker.PickPhotoAsync(options);
                // A null photo is still reported as a success with an empty path and name, so
                // callers check FilePath as well as IsSuccess.
                return new MediaDetails(true, photo?.FullPath ?? "", photo?.FileName ?? "");
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "MediaService - Pick Photo - {Message}", ex.Message);
                return new MediaDetails(false);
            }
        }

        public async Task<MediaDetails> TakePhotoAsync(string permissionRequestTitle, string permissionRequestMessage, MediaPickerOptions options = null)
        {
            try
            {
                if (!MediaPicker.IsCaptureSupported)
                {
                    // The alert is posted to the main thread and not awaited, so the failed result
                    // returns at once while the dialog shows.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await _userDialogs.AlertAsync(TakingPhotosNotAvailableOnDevice, FeatureUnavailable);
                    });

                    return new MediaDetails(false);
                }

                // Android needs both camera and storage write access, and && skips the storage
                // request when the camera is denied.
                var permissionGranted = Device.RuntimePlatform switch
                {
                    Device.Android => await _permissionService.RequestPermission<Permissions.Camera>(permissionRequestTitle, permissionRequestMessage) &&
                                      await _permissionService.RequestPermission<Permissions.StorageWrite>(permissionRequestTitle, permissionRequestMessage),
                    Device.iOS => await _permissionService.RequestPermission<Permissions.Photos>(permissionRequestTitle, permissionRequestMessage),
                    _ => false
                };

                if (!permissionGranted)
                {
                    return new MediaDetails(false);
                }

                var photo = await MediaPicker.CapturePhotoAsync(options);

                // Only on iOS is the file copied to the cache; on Android, the picker's own path
                // is returned.
                return DeviceInfo.Platform == DevicePlatform.iOS ? await SavePhotoToCache(photo) : new MediaDetails(true, photo?.FullPath ?? "", photo?.FileName ?? "");
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "MediaService - Take Photo - {Message}", ex.Message);
                return new MediaDetails(false);
            }
        }

        private static async Task<MediaDetails> SavePhotoToCache(FileResult photo)
        {
            if (photo == null)
            {
                // A null capture still counts as a success with an empty path and name, matching
                // the Android branch.
                return new MediaDetails(true, "", "");
            }

            var savedImagePath = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

            using (var stream = await photo.OpenReadAsync())
            {
                using (var newStream = File.OpenWrite(savedImagePath))
                {
                    await stream.CopyToAsync(newStream);
                }
            }

            return new MediaDetails(true, savedImagePath, photo.FileName);
        }
    }

    /// <summary>
    /// Result of a pick or capture; the one-argument constructor leaves the path, name and
    /// extension empty.
    /// </summary>
    public class MediaDetails
    {
        public string FilePath { get; } = "";

        public string FileName { get; } = "";

        public string FileExtension { get; } = "";

        public MediaDetails(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public MediaDetails(bool isSuccess, string filePath, string fileName)
        {
            IsSuccess = isSuccess;
            FilePath = filePath;
            FileName = fileName;
            // The extension keeps its dot, so "IMG_1.jpg" gives ".jpg", and a name with no
            // extension gives an empty string.
            FileExtension = Path.GetExtension(fileName ?? "");
        }

        public bool IsSuccess { get; }
    }
}
