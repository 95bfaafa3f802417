/*
 * Runs one client sync as WorkManager background work. StartWork hands the worker to
 * CallbackToFutureAdapter, which calls AttachCompleter. AttachCompleter runs the sync on a
 * thread-pool task and completes the future with success or failure. If App.Container is set, the
 * sync reuses it. Otherwise the worker builds its own container, initialises the database and
 * disposes the container when the sync ends. InitializeIoCContainer must run first, because it
 * sets the _container and _clientSyncService fields that the later steps use.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Concurrent.Futures;
using AndroidX.Work;
using DryIoc;
using Google.Common.Util.Concurrent;
using Java.Lang;
using ProjectHermes.Database.Services;
using ProjectHermes.Droid.Helpers;
using ProjectHermes.Infrastructure.IoC;
using ProjectHermes.Services.Sync;
using Serilog;
using VelriVik.Database.LiteDB;
using VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers;
using VelriVik.Mobile.Common.Platforms.Android.Services.IO;

namespace ProjectHermes.Droid.Service
{
    public class SyncClientListenableWorker : ListenableWorker, CallbackToFutureAdapter.IResolver
    {
        private IContainer _container;
        private IClientSyncService _clientSyncService;

        public SyncClientListenableWorker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
            LoggingHelper.ConfigureLogging();
        }

        public override IListenableFuture StartWork()
        {
            // GetFuture calls AttachCompleter synchronously, and the returned future resolves only
            // when the completer is set.
            return CallbackToFutureAdapter.GetFuture(this);
        }

        public Java.Lang.Object AttachCompleter(CallbackToFutureAdapter.Completer completer)
        {
            LoggingHelper.ConfigureLogging();

            Task.Run(async () =>
            {
                // Any exception from container setup, database configuration or the sync itself
                // turns the run into a Failure result. The finally block sets a result on both
                // paths, so the future is completed either way.
                var operationFailed = false;

                try
                {
                    InitializeIoCContainer();
                    ConfigureDatabase();

                    Log.Logger.Debug("Sync Client Worker Service - Started");

                    await SyncClient().ConfigureAwait(false);
                }
                catch (System.Exception ex)
                {
                    Log.Logger.Error(ex, "Sync Client Worker Service - {Message}", ex.Message);
                    operationFailed = true;
                }
                finally
                {
                    if (operationFailed)
                    {
                        completer.Set(Result.InvokeFailure());
                        Log.Logger.Debug("Sync Client Worker Service - Marked Run as Failed");
                    }
                    else
                    {
                        completer.Set(Result.InvokeSuccess());
                        Log.Logger.Debug("Sync Client Worker Service - Marked Run as Completed");
                    }
                }
            });

            // This string serves only as a label that identifies the future in debugging output.
            return new Java.Lang.String(nameof(SyncClientListenableWorker));
        }
        
        /// <summary>
        /// Uses App.Container when the app process already has one. Otherwise it registers the
        /// platform auth providers and file service into a new background container.
        /// </summary>
        private void InitializeIoCContainer()
        {
            if (App.Container == null)
            {
                var container = new BackgroundTaskIoCContainer();
            
                container.RegisterDependencies(new AppleAuthService(), new FacebookAuthService(), new GoogleAuthService(), new FileService());
            
                _container = container.Container;
                
                Log.Logger.Debug("Sync Client Worker Service - Initialized Background Container");
            }
            else
            {
                _container = App.Container;

                Log.Logger.Debug("Sync Client Worker Service - Using App Container");
            }
            
            _clientSyncService = _container.Resolve<IClientSyncService>();
        }

        /// <summary>
        /// Only the worker's own container needs the database set up here; with App.Container this
        /// does nothing.
        /// </summary>
        private void ConfigureDatabase()
        {
            if (App.Container == null)
            {
                _container.Resolve<IDatabaseConfigurationService>().Initialise();
            }
        }
        
        private async Task SyncClient()
        {
            try
            {
                await _clientSyncService.SyncClient("Android Push Notification").ConfigureAwait(false);
            }
            finally
            {
                // The database is closed only when the process is not in the foreground, so a
                // visible UI keeps its connection open.
                if (IsApplicationInTheBackground())
                {
                    _container?.Resolve<ILiteDbFactory>()?.CloseDatabase();
                }
                
                // Only a container this worker created is disposed and cleared; App.Container is
                // never disposed here.
                if (App.Container == null)
                {
                    _container?.Dispose();
                    _container = null;
                        
                    Log.Logger.Debug("Sync Client Worker Service - Container Disposed");
                }
            }
        }

        private static bool IsApplicationInTheBackground()
        {
            var state = new ActivityManager.RunningAppProcessInfo();
                
            ActivityManager.GetMyMemoryState(state);

            // Any importance other than Foreground, such as Visible or Service, counts as
            // background.
            return state.Importance != Importance.Foreground;
        }
    }
}
