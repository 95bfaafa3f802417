/*
 * Handles Firebase messaging callbacks. For a new token, it stores the token in secure storage and
 * flags it for syncing. It then registers the token through the app's container, but only if that
 * container exists. For a data message whose "Sync" value parses as true, it queues a one-time
 * SyncClientListenableWorker as unique work.
 */
using Android.App;
using AndroidX.Work;
using DryIoc;
using Firebase.Messaging;
using ProjectHermes.Droid.Helpers;
using ProjectHermes.Services.PushNotification;
using Serilog;
using VelriVik.Common.TaskMonitor;
using System.Threading.Tasks;
using ProjectHermes.Services.Sync;
using Xamarin.Essentials;

namespace ProjectHermes.Droid.Service
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushNotificationHandlerService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            TaskMonitor.Create(async () =>
            {
                // The token is stored and flagged before the container check, so it is kept even
                // when registration cannot run in this process.
                await SecureStorage.SetAsync("PushNotificationToken", token);
                Preferences.Set("SyncPushNotificationToken", true);
                
                if (App.Container != null)
                {
                   await App.Container.Resolve<IPushNotificationTokenService>().RegisterToken().ConfigureAwait(false);
                }
            });
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            LoggingHelper.ConfigureLogging();

            Log.Logger.Debug("Push Notification Handler Service - Message Received {@Data}", message.Data);
            
            // ContainsKey guards the indexer, which would throw on a missing key. bool.TryParse
            // accepts "true" or "True", but values such as "1" or "yes" fail, so no work is queued
            // for them.
            if (message.Data.ContainsKey("Sync") 
                && bool.TryParse(message.Data["Sync"], out var sync) 
                && sync)
            {
                var syncWorkRequest = new OneTimeWorkRequest.Builder(typeof(SyncClientListenableWorker))
                    .AddTag(nameof(SyncClientListenableWorker))
                    .Build();

                // Unique work under one name with Replace means pending work of that name is
                // replaced. A burst of pushes therefore leaves one queued sync built from the
                // latest request.
                WorkManager.GetInstance(Platform.AppContext)
                    .BeginUniqueWork(nameof(SyncClientListenableWorker), ExistingWorkPolicy.Replace, syncWorkRequest)
                    .Enqueue();
                
                Log.Logger.Debug("Push Notification Handler Service - Message Enqueued");
            }
        }
    }
}
