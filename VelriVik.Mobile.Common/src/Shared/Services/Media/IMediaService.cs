/*
 * Declares picking or taking a photo with optional Xamarin.Essentials MediaPickerOptions, each
 * given a title and message for a permission request.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace VelriVik.Mobile.Common.Shared.Services.Media
{
    public interface IMediaService
    {
        Task<MediaDetails> PickPhotoAsync(string permissionRequestTitle, string permissionRequestMessage, MediaPickerOptions options = null);
        Task<MediaDetails> TakePhotoAsync(string permissionRequestTitle, string permissionRequestMessage, MediaPickerOptions options = null);
    }
}
