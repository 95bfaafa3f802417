/*
 * Builds the app's DryIoc dependency container and fills it with every service, repository, API
 * client and view model the app resolves. The constructor picks container rules by platform, and
 * RegisterDependencies then runs six registration groups: infrastructure, view models, platform
 * implementations, database, general services and app services. Nearly everything except the view
 * models is a singleton, created on first resolve and shared afterwards. The factory delegates run
 * only when a service is first resolved, so a registration may depend on one added by a later
 * group, as the Apple auth delegate does with IAppleWebAuthService.
 */
using System.Collections.Generic;
using DryIoc;
using static ProjectHermes.Common.Messages.AppleAuthTokenExchange;
using ProjectHermes.Common.Messages.Enums;
using ProjectHermes.Database;
using ProjectHermes.Database.Services;
using ProjectHermes.Features.Children;
using ProjectHermes.Features.Children.Managers;
using ProjectHermes.Features.Common.Images;
using ProjectHermes.Features.Home;
using ProjectHermes.Features.Home.Managers;
using ProjectHermes.Features.Home.Summary;
using ProjectHermes.Features.Home.Summary.Models;
using ProjectHermes.Features.Home.Timeline;
using ProjectHermes.Features.Home.Timeline.Common;
using ProjectHermes.Features.Home.Timeline.Managers;
using ProjectHermes.Features.InAppPurchases;
using ProjectHermes.Features.InAppPurchases.Managers;
using ProjectHermes.Features.Login;
using ProjectHermes.Features.Onboarding;
using ProjectHermes.Features.Settings;
using ProjectHermes.Features.Settings.ExportData;
using ProjectHermes.Features.Settings.Language;
using ProjectHermes.Features.Settings.LinkAccount;
using ProjectHermes.Features.Settings.Reminders;
using ProjectHermes.Features.Settings.WhatsNew;
using ProjectHermes.Features.Stats;
using ProjectHermes.Features.Stats.Models;
using ProjectHermes.Features.Stats.Percentiles;
using ProjectHermes.Features.Stats.Percentiles.Services;
using ProjectHermes.Features.Stats.SubEvents.Bath;
using ProjectHermes.Features.Stats.SubEvents.Bottle;
using ProjectHermes.Features.Stats.SubEvents.BreastFeed;
using ProjectHermes.Features.Stats.SubEvents.Common.Factories;
using ProjectHermes.Features.Stats.SubEvents.Diaper;
using ProjectHermes.Features.Stats.SubEvents.Feeding;
using ProjectHermes.Features.Stats.SubEvents.Medicine;
using ProjectHermes.Features.Stats.SubEvents.Pump;
using ProjectHermes.Features.Stats.SubEvents.Sleep;
using ProjectHermes.Features.Stats.SubEvents.Temperature;
using ProjectHermes.Features.SubEvents.Bath;
using ProjectHermes.Features.SubEvents.Bottle;
using ProjectHermes.Features.SubEvents.BreastFeed;
using ProjectHermes.Features.SubEvents.Diaper;
using ProjectHermes.Features.SubEvents.Feeding;
using ProjectHermes.Features.SubEvents.Height;
using ProjectHermes.Features.SubEvents.HeadCircumference;
using ProjectHermes.Features.SubEvents.Medicine;
using ProjectHermes.Features.SubEvents.Pump;
using ProjectHermes.Features.SubEvents.Sleep;
using ProjectHermes.Features.SubEvents.Temperature;
using ProjectHermes.Features.SubEvents.Weight;
using ProjectHermes.Infrastructure.Factories;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Rest;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.Export;
using ProjectHermes.Services.Export.Excel;
using ProjectHermes.Services.InAppPurchase;
using ProjectHermes.Services.Media;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.PushNotification;
using ProjectHermes.Services.Reviews;
using ProjectHermes.Services.Sync;
using ProjectHermes.StaticResources;
using VelriVik.Common.FeatureToggles;
using VelriVik.Common.Providers;
using VelriVik.Database.LiteDB;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API;
using VelriVik.Mobile.Common.Shared.Helpers;
using VelriVik.Mobile.Common.Shared.Infrastructure.Caching;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Services.InAppPurchases;
using VelriVik.Mobile.Common.Shared.Services.IO;
using VelriVik.Storage.BlobStorage;
using Acr.UserDialogs;
using Plugin.InAppBilling;
using VelriVik.Mobile.Common.Shared.Services.OperatingSystem;
using Xamarin.Essentials;
using Xamarin.Forms;
using IMediaService = VelriVik.Mobile.Common.Shared.Services.Media.IMediaService;
using MediaService = VelriVik.Mobile.Common.Shared.Services.Media.MediaService;
using Refit;
using VelriVik.Mobile.Common.Shared.Services.Media;
using System.Text.Json;

namespace ProjectHermes.Infrastructure.IoC
{
    public class IoCContainer
    {
        /// <summary>
        /// The single container instance, exposed so the rest of the app can resolve view models
        /// and services from it.
        /// </summary>
        public Container Container { get; }

        public IoCContainer()
        {
            // On iOS the container is created with interpretation enabled, so resolutions are
            // evaluated by interpreting expression trees instead of compiling them to delegates,
            // since iOS does not allow runtime code generation; other platforms use default rules.
            Container = DeviceInfo.Platform == DevicePlatform.iOS
                ? new Container(rules => rules.WithUseInterpretation())
                : new Container();
        }

        /// <summary>
        /// Must run once, before anything is resolved. The groups only record registrations, so
        /// their order here does not decide which dependencies can be found.
        /// </summary>
        public void RegisterDependencies(IHaveMainPage mainPage)
        {
            // The main page holder is passed through so it can be registered as an existing
            // instance rather than constructed by the container.
            RegisterInfrastructure(mainPage);
            RegisterViewModels();
            RegisterPlatformSpecificDependencies();
            RegisterDatabaseDependencies();
            RegisterGeneralDependencies();
            RegisterServiceDependencies();
        }

        void RegisterInfrastructure(IHaveMainPage mainPage)
        {
            // Registers the container under IContainer so that components such as the view factory
            // or navigation service can take it as a constructor argument and resolve further
            // types.
            Container.UseInstance<IContainer>(Container);
            Container.UseInstance(mainPage);
            Container.Register<ICacheProvider, CacheProvider>(Reuse.Singleton);
            Container.Register<IViewFactory, ViewFactory>(Reuse.Singleton);
            Container.Register<INavigationService, NavigationService>(Reuse.Singleton);

            // Shares the Xamarin.Forms messaging hub so publishers and subscribers resolved from
            // the container use the same instance.
            Container.UseInstance(MessagingCenter.Instance);
        }

        /// <summary>
        /// Registered without a reuse setting, so the view models are transient: each resolve
        /// builds a fresh view model with fresh state, while their dependencies stay shared
        /// singletons.
        /// </summary>
        void RegisterViewModels()
        {
            Container.Register< ListChildrenViewModel>();
            Container.Register< ManageChildViewModel>();
            Container.Register< ImageViewerViewModel>();
            Container.Register< FilteredTimelineViewModel>();
            Container.Register< HomeViewModel>();
            Container.Register< AccountTypeChangedViewModel>();
            Container.Register< PurchaseViewModel>();
            Container.Register< LoginViewModel>();
            Container.Register< OnboardingSettingsViewModel>();
            Container.Register< OnboardingViewModel>();
            Container.Register< LanguagesViewModel>();
            Container.Register< LinkAccountViewModel>();
            Container.Register< ListRemindersViewModel>();
            Container.Register< ManageRemindersViewModel>();
            Container.Register< WhatsNewViewModel>();
            Container.Register< SettingsViewModel>();
            Container.Register<ExportDataViewModel>();
            Container.Register< PercentileViewModel>();
            Container.Register< SummaryViewModel>();
            Container.Register< StatsHomeViewModel>();
            Container.Register< TimelineViewModel>();
            Container.Register< ManageDiaperViewModel>();
            Container.Register< ManageBreastFeedViewModel>();
            Container.Register< ManageFeedingViewModel>();
            Container.Register< ManageHeightViewModel>();
            Container.Register< ManageWeightViewModel>();
            Container.Register< ManageMedicineViewModel>();
            Container.Register< ManageTemperatureViewModel>();
            Container.Register< ManagePumpViewModel>();
            Container.Register< ManageBottleViewModel>();
            Container.Register< ManageSleepViewModel>();
            Container.Register< ManageBathViewModel>();
            Container.Register< ManageHeadCircumferenceViewModel>();
            Container.Register< BottleStatsViewModel>();
            Container.Register< DiaperStatsViewModel>();
            Container.Register< BreastFeedStatsViewModel>();
            Container.Register< FeedingStatsViewModel>();
            Container.Register< MedicineStatsViewModel>();
            Container.Register< TemperatureStatsViewModel>();
            Container.Register< PumpStatsViewModel>();
            Container.Register< SleepStatsViewModel>();
            Container.Register< BathStatsViewModel>();
        }
        void RegisterGeneralDependencies()
        {
            // Registers the dialogs singleton, which the in-app purchase delegate below later
            // resolves as IUserDialogs.
            Container.RegisterInstance(UserDialogs.Instance);

            // ThemeHelper receives one list of light resource dictionaries and one list of dark
            // ones; each list holds one theme here, and the helper is built once on first resolve.
            Container.RegisterDelegate<IThemeHelper>(resolverContext => new ThemeHelper(new List<ResourceDictionary>
                {
                    new LightTheme()
                }, new List<ResourceDictionary>
                {
                    new DarkTheme()
                }
                ),
                Reuse.Singleton);
            
            // Made.Of pins construction to the parameterless constructor, so DryIoc does no
            // constructor selection for this type.
            Container.Register<IRandomNumberProvider>(
                Reuse.Singleton,
                Made.Of(() => new RandomNumberProvider()));
            
            // The manager takes plain configuration strings, which DryIoc cannot resolve, so it is
            // built by hand in a delegate.
            Container.RegisterDelegate(ctx =>
                {
                    var googleServerClientId =
                        "YOUR_GOOGLE_CLIENT_ID";
                    // The second client id depends on the platform: iOS gets its own value and
                    // other platforms get a different one.
                    var googleClientId = DeviceInfo.Platform == DevicePlatform.iOS
                        ? "YOUR_GOOGLE_IOS_CLIENT_ID"
                        : "";

                    // The three provider services come from the platform-specific registrations,
                    // which are DependencyService lookups, so this resolve needs those platform
                    // implementations to be present.
                    var authenticationManager = new AuthenticationManager(
                        ctx.Resolve<IFacebookAuthService>(),
                        ctx.Resolve<IGoogleAuthService>(),
                        ctx.Resolve<IAppleAuthService>(),
                        googleServerClientId,
                        googleClientId);
                    // The cast makes RegisterDelegate infer IAuthenticationManager as the service
                    // type; without it the registration would be keyed on the concrete class and
                    // resolving the interface would fail.
                    return (IAuthenticationManager) authenticationManager;
                },
                Reuse.Singleton);

            Container.Register<ITimelineEventManager, TimelineEventManager>(Reuse.Singleton);
            Container.Register<IFilteredTimelineEventManager, FilteredTimelineEventManager>(Reuse.Singleton);
            Container.Register<IInAppPurchaseManager, InAppPurchaseManager>(Reuse.Singleton);
            Container.Register<IHttpClientFactory, HttpClientFactory>(Reuse.Singleton);
            Container.Register<IEventSummaryFactory, EventSummaryFactory>(Reuse.Singleton);
            Container.Register<IStatsSummaryFactory, StatsSummaryFactory>(Reuse.Singleton);
            Container.Register<IChartEventsFactory, ChartEventsFactory>(Reuse.Singleton);
            Container.Register<ITimelineEventFactory, TimelineEventFactory>(Reuse.Singleton);
            Container.Register<INotificationHandler, LocalNotificationHandler>(Reuse.Singleton);
            Container.Register<IStartUpManager, StartUpManager>(Reuse.Singleton);
            Container.Register<IChildManager, ChildManager>(Reuse.Singleton);
            Container.Register<ILinkAccountManager, LinkAccountManager>(Reuse.Singleton);
            Container.Register<ILocalNotificationScheduler, LocalNotificationScheduler>(Reuse.Singleton);
            Container.Register<IPushNotificationTokenService, PushNotificationTokenService>(Reuse.Singleton);

            // Builds the Refit client for the app's own API. The serializer writes and reads
            // camelCase property names, so a C# property like RefreshToken maps to refreshToken in
            // JSON.
            Container.RegisterDelegate(ctx =>
                {
                    var refitSettings = new RefitSettings()
                    {
                        ContentSerializer = new CustomSystemTextJsonContentSerializer(new System.Text.Json.JsonSerializerOptions()
                        {
                            PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase,
                        }),
                    };
                    // Each Refit client calls Create on the factory separately, so the two API
                    // clients each hold their own HttpClient. Singleton reuse keeps that one
                    // client for the container's lifetime.
                    return RestService.For<IHermesApi>(ctx.Resolve<IHttpClientFactory>().Create(), refitSettings);
                },
                    Reuse.Singleton);

            // Same serializer settings as above, applied to the EasyAuth API client.
            Container.RegisterDelegate(ctx =>
            {
                var refitSettings = new RefitSettings()
                {
                    ContentSerializer = new CustomSystemTextJsonContentSerializer(new System.Text.Json.JsonSerializerOptions()
                    {
                        PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase,
                    }),
                };
                return RestService.For<IEasyAuthApi>(ctx.Resolve<IHttpClientFactory>().Create(), refitSettings);
            },
                Reuse.Singleton);
        }

        /// <summary>
        /// These services come from Xamarin.Forms DependencyService, where each platform project
        /// supplies its implementation; wrapping them in singletons lets other types receive them
        /// through constructor injection.
        /// </summary>
        void RegisterPlatformSpecificDependencies()
        {
            // The Apple service instance is fetched from DependencyService and then set up with
            // two collaborators, because DependencyService cannot inject them itself.
            Container.RegisterDelegate(ctx =>
                {
                    var appleAuthService = DependencyService.Get<IAppleAuthService>();
                    // Resolves a service registered later in RegisterServiceDependencies; this
                    // works because the delegate runs only on first resolve, after all
                    // registrations exist.
                    appleAuthService.AppleWebAuthService = ctx.Resolve<IAppleWebAuthService>();
                    // The exchange function resolves IAuthApiService on each call instead of
                    // capturing it, and hands the Apple authorization code to the backend using
                    // the client-directed flow.
                    appleAuthService.ExchangeAuthCodeTokenFunc = async (authCode) =>
                    {
                        var result = await ctx.Resolve<IAuthApiService>()
                            .ExchangeAppleToken(AuthenticationFlow.ClientDirected, authCode);
                        // The tuple is ordered refresh token then access token. If the result
                        // carries no Response, both elements are null rather than throwing.
                        return (result.Response?.RefreshToken, result.Response?.AccessToken);
                    };

                    return appleAuthService;
                },
                Reuse.Singleton);
            
            Container.RegisterDelegate(resolveContext => DependencyService.Get<IFacebookAuthService>(), Reuse.Singleton);
            Container.RegisterDelegate(resolveContext => DependencyService.Get<IGoogleAuthService>(), Reuse.Singleton);
            Container.RegisterDelegate(resolveContext => DependencyService.Get<IFileService>(), Reuse.Singleton);
            Container.RegisterDelegate(resolveContext => DependencyService.Get<IOperatingSystemSettingsService>(), Reuse.Singleton);
            Container.RegisterDelegate(resolveContext => DependencyService.Get<IImageResizeService>(), Reuse.Singleton);
        }

        void RegisterDatabaseDependencies()
        {
            // The database file path is joined from the platform file service's database folder
            // and the configured file name, so IFileService must resolve before the database
            // factory can be created.
            Container.RegisterDelegate<ILiteDbFactory>(
                resolveContext => new LiteDbFactory(System.IO.Path.Combine(resolveContext.Resolve<IFileService>().DatabasePath, Constants.Files.DatabaseFileName)),
                Reuse.Singleton);
            Container.Register<IDatabaseConfigurationService, DatabaseConfigurationService>(Reuse.Singleton);
            Container.Register<IDatabaseRecordProvisioningService, DatabaseRecordProvisioningService>(Reuse.Singleton);
            Container.Register<IProfileRepository, ProfileRepository>(Reuse.Singleton);
            Container.Register<IUserLoggedInDataProcessor, UserLoggedInDataProcessor>(Reuse.Singleton);
            Container.Register<IChildReminderRepository, ChildReminderRepository>(Reuse.Singleton);
            Container.Register<IChildRepository, ChildRepository>(Reuse.Singleton);
            Container.Register<IDailyGeneralEventRepository, DailyGeneralEventRepository>(Reuse.Singleton);
            Container.Register<IDailyChildEventRepository, DailyChildEventRepository>(Reuse.Singleton);
            // Open generic mapping: any IRepository<T> closes to BaseRepository<T>, and each
            // closed type gets its own singleton. The made option lets DryIoc consider non-public
            // constructors and pick one whose arguments are all resolvable.
            Container.Register(typeof(IRepository<>), typeof(BaseRepository<>),
                Reuse.Singleton,
                made: FactoryMethod.ConstructorWithResolvableArgumentsIncludingNonPublic);
        }

        void RegisterServiceDependencies()
        {
            Container.Register<IPermissionService, PermissionService>(Reuse.Singleton);
            Container.Register<IMediaService, MediaService>(Reuse.Singleton);
            Container.Register<IFeatureToggleService, FeatureToggleService>(Reuse.Singleton);
            Container.Register<IAzureBlobTransferService, AzureBlobTransferService>(Reuse.Singleton);
            Container.Register<IEasyAuthService, EasyAuthService>(Reuse.Singleton);
            // Built by hand because its only argument is the Apple auth endpoint URL from app
            // settings, which the container cannot resolve.
            Container.RegisterDelegate<IAppleWebAuthService>(ctx => 
                new AppleWebAuthService(AppSettings.Connectivity.AzureFunctionAppleAuthUrl), Reuse.Singleton);
            Container.Register<IClientApiService, ClientApiService>(Reuse.Singleton);
            Container.Register<IBlobSignatureApiService, BlobSignatureApiService>(Reuse.Singleton);
            Container.Register<IIdentifyProviderSyncService, IdentityProviderSyncService>(Reuse.Singleton);
            Container.Register<IProfileApiService, ProfileApiService>(Reuse.Singleton);
            Container.Register<IInAppPurchaseApiService, InAppPurchaseApiService>(Reuse.Singleton);
            Container.Register<IPushNotificationApiService, PushNotificationApiService>(Reuse.Singleton);
            Container.Register<IAuthApiService, AuthApiService>(Reuse.Singleton);
            Container.Register<IReviewService, ReviewService>(Reuse.Singleton);
            Container.Register<IPhotoUploadService, PhotoUploadService>(Reuse.Singleton);
            Container.Register<IPercentileService, PercentileService>(Reuse.Singleton);
            Container.Register<IExportService, ExcelExportService>(Reuse.Singleton);
            Container.Register<IClientSyncService, ClientSyncService>(Reuse.Singleton);
            Container.Register<IPreferencesService, PreferencesService>(Reuse.Singleton);
            // Registered ahead of the purchase service delegate below, which resolves this
            // verifier when it builds InAppPurchaseService.
            Container.Register<IInAppBillingVerifyPurchase, InAppPurchaseVerificationService>(Reuse.Singleton);
            // The purchase service is built by hand so it can receive a literal boolean as its
            // third argument alongside the resolved dialogs and purchase verifier.
            Container.RegisterDelegate<IInAppPurchaseService>(resolverContext =>
                {
                    var userDialogs = resolverContext.Resolve<IUserDialogs>();
                    var inAppBillingVerifyPurchase = resolverContext.Resolve<IInAppBillingVerifyPurchase>();
                    return new InAppPurchaseService(userDialogs, inAppBillingVerifyPurchase, true);
                },
                Reuse.Singleton);
        }
    }
}
