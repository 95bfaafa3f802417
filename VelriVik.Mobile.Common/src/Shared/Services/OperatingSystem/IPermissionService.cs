/*
 * Declares requesting an Essentials permission type T with a title and message, reporting the
 * outcome as a bool.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace VelriVik.Mobile.Common.Shared.Services.OperatingSystem
{
    public interface IPermissionService
    {
        Task<bool> RequestPermission<T>(string permissionRequestTitle, string permissionRequestMessage) where T : Permissions.BasePermission, new();
    }
}
