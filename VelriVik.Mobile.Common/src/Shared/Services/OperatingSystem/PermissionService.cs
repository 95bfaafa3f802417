/*
 * Requests a Xamarin.Essentials permission and, when it stays denied, may send the user to the app
 * settings. CheckAndRequestPermission prompts the system only when the permission is not already
 * granted. RequestPermission then chooses between returning false quietly and offering the
 * settings screen.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials;
using static VelriVik.Mobile.Common.Shared.Localisation.Common;

namespace VelriVik.Mobile.Common.Shared.Services.OperatingSystem
{
    public class PermissionService : IPermissionService
    {
        private readonly IOperatingSystemSettingsService _operatingSystemSettingsService;
        private readonly IUserDialogs _userDialogs;

        public PermissionService(IOperatingSystemSettingsService operatingSystemSettingsService, IUserDialogs userDialogs)
        {
            _operatingSystemSettingsService = operatingSystemSettingsService;
            _userDialogs = userDialogs;
        }

        private static async Task<PermissionStatus> CheckAndRequestPermission<T>() where T : Permissions.BasePermission, new()
        {
            // Check Status
            var permissionInstance = new T();
            var status = await permissionInstance.CheckStatusAsync();
            if (status == PermissionStatus.Granted)
            {
                return PermissionStatus.Granted;
            }

            // Request Permission
            return await permissionInstance.RequestAsync();
        }

        public async Task<bool> RequestPermission<T>(string permissionRequestTitle, string permissionRequestMessage) where T : Permissions.BasePermission, new()
        {
            var status = await CheckAndRequestPermission<T>();

            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            // When Android says a rationale should be shown, the denial is not final, so false is
            // returned without any dialog.
            if (Permissions.ShouldShowRationale<T>())
            {
                return false;
            }

            // Open App Settings
            if (await _userDialogs.ConfirmAsync(permissionRequestMessage, permissionRequestTitle, Ok, Cancel))
            {
                _operatingSystemSettingsService.OpenApplicationSettings();
            }

            // The result is false even when the user opens the settings, because any change made
            // there happens outside this call.
            return false;
        }
    }
}
