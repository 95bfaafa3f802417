/*
 * Saves the chart as a JPEG named from the child name, the event type argument and the local time,
 * after asking for storage-write permission. A toast and a log entry follow the save.
 */
using Acr.UserDialogs;
using DryIoc;
using Serilog;
using Syncfusion.SfChart.XForms;
using VelriVik.Common.Providers;
using VelriVik.Mobile.Common.Shared.Services.OperatingSystem;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ProjectHermes.Features.Stats.SubEvents.Common.ExtensionMethods
{
    public static class ChartExtensionMethods
    {
        public static async Task SaveGraph<T>(this SfChart chart, string childName)
        {
            // Removes every "Event" in T's name, so a type named FeedEvent gives "Feed".
            var eventType = typeof(T).Name.Replace("Event", "");

            // Spaces are stripped, so 5 March 2024 at 14:07:09 local becomes "202435140709". The
            // hour is in 24-hour form.
            var exportTime = SystemTime.UtcNow.LocalDateTime.ToString("yyyy M d HHmmss").Replace(" ", "");
            // Nothing separates childName from the event type, so "Kid" with FeedEvent gives
            // "KidFeed_202435140709.jpg".
            string fileName = $"{childName}{eventType}_{exportTime}.jpg";

            var permissionsService = App.Container.Resolve<IPermissionService>();
            var writeStoragePermission = await permissionsService.RequestPermission<Permissions.StorageWrite>(Resources.MobileResources.WriteStoragePermission, Resources.MobileResources.WriteStorageChartPermissionDetail);

            // If permission is refused, no image is saved and no toast or log entry is made.
            if (writeStoragePermission)
            {
                chart.SaveAsImage(fileName);
                App.Container.Resolve<IUserDialogs>().Toast(Resources.MobileResources.StatsImageSave);
                Log.Logger.Information("Chart Image Saved - {SubEventType}", typeof(T).Name);
            }
        }
    }
}
