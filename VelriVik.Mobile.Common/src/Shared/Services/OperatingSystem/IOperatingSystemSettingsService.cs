/*
 * Declares one method for opening the app's settings.
 */
namespace VelriVik.Mobile.Common.Shared.Services.OperatingSystem
{
    public interface IOperatingSystemSettingsService
    {
        void OpenApplicationSettings();
    }
}
