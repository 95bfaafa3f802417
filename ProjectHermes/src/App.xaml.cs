using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using DryIoc;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Plugin.LocalNotification;

using ProjectHermes.Database;
using ProjectHermes.Features.Home;
using ProjectHermes.Features.Home.Managers;
using ProjectHermes.Features.Onboarding;
using ProjectHermes.Features.Settings.LinkAccount;
using ProjectHermes.Infrastructure.IoC;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.Sync;

using Serilog;

using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.Providers;
using VelriVik.Common.TaskMonitor;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Common.Shared.Helpers;
using VelriVik.Mobile.Common.Shared.Infrastructure.Caching;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.Pages;

using Xamarin.Essentials;
using Xamarin.Forms;
using Environment = System.Environment;

namespace ProjectHermes
{
	public partial class App : Application, IHaveMainPage
	{
		#region Fields

		private static bool _shownOnboarding;

		#endregion

		#region Constructors

		public App()
		{
			Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
			VersionTracking.Track();
			var container = new IoCContainer();
			container.RegisterDependencies(this);
			Container = container.Container;
			SetLanguage();

			InitializeComponent();

			SetupTaskMonitor();

			var startUpManager = Container.Resolve<IStartUpManager>();
			startUpManager.InitialiseDatabase();

			_ = Task.Run(() =>
			{
				Container.Resolve<IStartUpManager>().PerformMaintenanceTasks();
			});

			Container.Resolve<IThemeHelper>().ApplyTheme();
			NotificationCenter.Current.NotificationTapped += OnLocalNotificationTapped;

			Sharpnado.Shades.Initializer.Initialize(loggerEnable: false);
			Sharpnado.Tabs.Initializer.Initialize();
			Sharpnado.HorizontalListView.Initializer.Initialize();

			SetMainPage();
		}

		#endregion

		#region Properties

		public static IContainer Container { get; private set; }

		#endregion

		#region Methods

		private static void SetLanguage()
		{
			var culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(cu => cu.TwoLetterISOLanguageName == Container.Resolve<IPreferencesService>().Language.GetLanguageCode());
			Thread.CurrentThread.CurrentUICulture = culture;
			Thread.CurrentThread.CurrentCulture = culture;

			CultureInfo.DefaultThreadCurrentUICulture = culture;
			CultureInfo.DefaultThreadCurrentCulture = culture;
		}

		protected override void OnStart()
		{
			Log.Logger.Information( "Main Application - Starting" );

			SetupTaskMonitor();
			InitializeAppCenter();
			EmptyExpiredCacheItems();
		}

		protected override void OnSleep()
		{
			Log.Logger.Information( "Main Application - Sleeping" );
			Container.Resolve<IMessagingCenter>().Send(this, Constants.Messages.AppSleeping);
		}

		protected override void OnResume()
		{
			Log.Logger.Information( "Main Application - Resuming" );

			TaskMonitor.Create(async () =>
			{
				await Container.Resolve<IClientSyncService>().SyncClient("Resume Application");
			});

			Container.Resolve<IMessagingCenter>().Send(this, Constants.Messages.AppResumed);
		}

		protected override void OnAppLinkRequestReceived(Uri uri)
		{
			if (!uri.ToString().StartsWith(Constants.Url.BaseUrl) &&
			    !uri.ToString().StartsWith(Constants.Url.CustomUrlScheme))
			{
				return;
			}

			ProcessInvite(uri);
			ProcessAppleAuth(uri);
		}

		private void SetMainPage()
		{
			if (VersionTracking.IsFirstLaunchEver && !_shownOnboarding)
			{
				_shownOnboarding = true;
				Container.Resolve<IPreferencesService>().LastReviewPromptDate = SystemTime.UtcNow;
				MainPage = new CustomNavigationPage(Container.Resolve<IViewFactory>().CreateAndBindPageFor<OnboardingViewModel>(null));
			}
			else
			{
				MainPage = new CustomNavigationPage(Container.Resolve<IViewFactory>().CreateAndBindPageFor<HomeViewModel>(null));
			}
		}

		private static void ProcessInvite(Uri uri)
		{
			var inviteId = HttpUtility.ParseQueryString(uri.Query)["inviteId"];
			if (string.IsNullOrWhiteSpace(inviteId))
			{
				return;
			}

			Container.Resolve<ILinkAccountManager>().LinkAccount(inviteId);
		}

		private static void ProcessAppleAuth(Uri uri)
		{
			var idToken = HttpUtility.ParseQueryString(uri.Query)["id_token"];
			var refreshToken = HttpUtility.ParseQueryString(uri.Query)["refresh_token"];
			var accessToken = HttpUtility.ParseQueryString(uri.Query)["access_token"];

			if (string.IsNullOrWhiteSpace(idToken) ||
			    string.IsNullOrWhiteSpace(refreshToken) ||
			    string.IsNullOrWhiteSpace(accessToken))
			{
				return;
			}

			Container.Resolve<IAppleWebAuthService>().Callback(idToken, refreshToken, accessToken);
		}

		private static void EmptyExpiredCacheItems()
		{
			var cacheProvider = Container.Resolve<ICacheProvider>();
			cacheProvider.EmptyExpired();
		}

		private static void InitializeAppCenter()
		{
#if !DEBUG
			AppCenter.Start("android=" + AppSettings.AppCenter.AndroidAppID + ";" +
			                "ios=" + AppSettings.AppCenter.iOSAppID,
			                typeof( Analytics ), typeof( Crashes ) );

			var exceptionsToNotLog = new[]
			{
				"Sharpnado.MaterialFrame.Droid.RealtimeBlurView+StopException"
			};

			Crashes.ShouldProcessErrorReport = report =>
				exceptionsToNotLog.All(currentItem => report.StackTrace?.Contains( currentItem ) == false);

			TaskMonitor.Create(async () =>
			{
				try
				{
					var profile = await Container.Resolve<IProfileRepository>().RetrieveActiveProfile();
					if (profile != null)
					{
						AppCenter.SetUserId( !string.IsNullOrWhiteSpace( profile.EmailAddress ) ? profile.EmailAddress : profile.Id );
					}
				}
				catch (Exception)
				{
				}
			});
#endif
		}

		private static void SetupTaskMonitor()
		{
			if (!TaskMonitorConfiguration.HasDefaultErrorHandler)
			{
				return;
			}

			TaskMonitorConfiguration.ErrorHandler = ( taskMonitor, message, exception ) =>
			{
				Log.Logger.Error(exception, "Task Monitor Error - {Message}", message);
			};
		}

		private static async void OnLocalNotificationTapped(NotificationTappedEventArgs e) => 
			await Container.Resolve<INotificationHandler>().HandleNotification(e.Request);

		#endregion
	}
}
