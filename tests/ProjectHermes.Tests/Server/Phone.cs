using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DryIoc;
using ProjectHermes.Database.Services;
using ProjectHermes.Features.Login;
using ProjectHermes.Infrastructure.IoC;
using VelriVik.Database.LiteDB;
using VelriVik.Mobile.Auth.Common.Platforms.Android.Services.Authentication.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using Xamarin.Forms;

namespace ProjectHermes.Tests.Server
{
    /// <summary>
    /// One phone: its own device folder and the app's own container (IoCContainer), with an
    /// activity that hands sign-in results to the providers as MainActivity does. Phones take
    /// turns: each call makes its phone the device the stand-ins' files belong to, and the
    /// calling thread runs the main thread's queue until the work ends.
    /// </summary>
    public sealed class Phone : IHaveMainPage, IDisposable
    {
        private static Phone _turn;

        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly Instrumentation _instrumentation = new Instrumentation();

        public Phone()
        {
            var activity = new HostActivity();
            Xamarin.Essentials.Platform.Init(activity, null);
            Forms.Init(activity, null);
            var ioc = new IoCContainer();
            ioc.RegisterDependencies(this);
            Container = ioc.Container;
            MainPage = new NavigationPage(new ContentPage());
            Run(() => Task.Run(Resolve<IDatabaseConfigurationService>().Initialise));
        }

        public Page MainPage { get; set; }

        public IContainer Container { get; }

        /// <summary>
        /// The server the app talks to (AppSettings.Connectivity reads HERMES_API_URL); set before
        /// the app first calls it.
        /// </summary>
        public string ApiUrl { get; set; }

        public T Resolve<T>() => Container.Resolve<T>();

        /// <summary>
        /// The app keeps one database open per process, so a phone taking its turn closes it (as the
        /// app's background worker does) and its own factory opens its own file.
        /// </summary>
        public T Run<T>(Func<Task<T>> work)
        {
            Environment.SetEnvironmentVariable("HERMES_DEVICE_DIR", _folder);
            Environment.SetEnvironmentVariable("HERMES_API_URL", ApiUrl);
            if (_turn != this)
            {
                Resolve<ILiteDbFactory>().CloseDatabase();
                _turn = this;
            }

            var task = Task.Run(work);
            var end = DateTime.UtcNow.AddMinutes(1);
            while (!task.IsCompleted)
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("The app's work did not end");
                }

                _instrumentation.RunMainLoopFor(TimeSpan.FromMilliseconds(20));
            }

            _instrumentation.WaitForIdleSync();
            return task.GetAwaiter().GetResult();
        }

        public void Run(Func<Task> work) => Run(async () =>
        {
            await work();
            return true;
        });

        /// <summary>
        /// Signs in through the login screen's own command (J17: profile sync, client sync, push
        /// token registration).
        /// </summary>
        public void Login(AuthProvider provider)
        {
            Run(async () =>
            {
                var login = Resolve<LoginViewModel>();
                login.LoginCommand.Execute(provider);
                for (var i = 0; i < 3000 && (login.IsBusy || !login.IsLoggedIn); i++)
                {
                    await Task.Delay(10);
                }
            });
        }

        public void Dispose()
        {
            Container.Dispose();
            Directory.Delete(_folder, true);
            Environment.SetEnvironmentVariable("HERMES_API_URL", null);
        }

        private sealed class HostActivity : Activity
        {
            protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                GoogleAuthService.HandleActivityResult(requestCode, resultCode, data);
                FacebookAuthService.HandleActivityResult(requestCode, resultCode, data);
            }
        }
    }
}
