/*
 * Builds a DryIoc container for running app code outside the UI, and registers every service in it
 * as a singleton. The caller creates the container, then calls RegisterDependencies once with the
 * platform auth and file service instances before resolving anything. The registration groups run
 * in a fixed order. Delegate registrations only execute on first resolve, so a delegate may use a
 * service that a later group registers. Dialogs, messaging and navigation are bound to classes
 * from the Fakes namespace, and both REST clients target the same base address.
 */
using Acr.UserDialogs;
using DryIoc;
using ProjectHermes.Database;
using ProjectHermes.Database.Services;
using ProjectHermes.Features.Home.Managers;
using ProjectHermes.Features.InAppPurchases.Managers;
using ProjectHermes.Features.Login;
using ProjectHermes.Infrastructure.IoC.Fakes;
using ProjectHermes.Infrastructure.Notifications;
using ProjectHermes.Rest;
using ProjectHermes.Rest.Services;
using ProjectHermes.Services.InAppPurchase;
using ProjectHermes.Services.Platform;
using ProjectHermes.Services.PushNotification;
using ProjectHermes.Services.Sync;
using Refit;
using VelriVik.Database.LiteDB;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Services.InAppPurchases;
using VelriVik.Mobile.Common.Shared.Services.IO;
using VelriVik.Storage.BlobStorage;
using System.IO;
using System.Text.Json;
using Xamarin.Forms;
using DevicePlatform = Xamarin.Essentials.DevicePlatform;

namespace ProjectHermes.Infrastructure.IoC
{
    public class BackgroundTaskIoCContainer
    {
        /// <summary>
        /// On iOS the container is created with interpretation enabled, so DryIoc evaluates its
        /// expression trees instead of compiling them, because iOS does not allow code to be
        /// generated at run time; other platforms keep the default compiled mode.
        /// </summary>
        public BackgroundTaskIoCContainer() =>
            Container = Xamarin.Essentials.DeviceInfo.Platform != DevicePlatform.iOS
                ? new Container()
                : new Container(c => c.WithUseInterpretation());

        /// <summary>
        /// Exposed so callers can resolve services once RegisterDependencies has run; until then
        /// none of the registrations below exist.
        /// </summary>
        public Container Container { get; }

        public void RegisterDependencies(
            IAppleAuthService appleAuthService,
            IFacebookAuthService facebookAuthService,
            IGoogleAuthService googleAuthService,
            IFileService fileService)
        {
            // The four caller-supplied instances are registered first, and later delegates such as
            // the LiteDB factory resolve IFileService from them.
            RegisterPlatformSpecificDependencies(
                appleAuthService,
                facebookAuthService,
                googleAuthService,
                fileService);

            RegisterDatabaseDependencies();

            RegisterGeneralDependencies();

            RegisterServiceDependencies();
        }

        private void RegisterGeneralDependencies()
        {
            Container.Register<IUserDialogs, FakeUserDialogs>(Reuse.Singleton);

            Container.Register<IMessagingCenter, FakeMessagingCenter>(Reuse.Singleton);

            Container.Register<INavigationService, FakeNavigationService>(Reuse.Singleton);

            // The manager receives the three auth services and two Google client ids; on every
            // platform except iOS the second id is an empty string.
            Container.RegisterDelegate<IAuthenticationManager>(ctx => new
                AuthenticationManager(ctx.Resolve<IFacebookAuthService>(),
                ctx.Resolve<IGoogleAuthService>(),
                    ctx.Resolve<IAppleAuthService>(),
                    "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com",
                    Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.iOS
                        ? "YOUR_GOOGLE_IOS_CLIENT_ID.apps.googleusercontent.com"
                        : ""),
                Reuse.Singleton);

            Container.Register<INotificationHandler, LocalNotificationHandler>(Reuse.Singleton);

            Container.Register<IStartUpManager, StartUpManager>(Reuse.Singleton);

            Container.Register<ILocalNotificationScheduler, LocalNotificationScheduler>(Reuse.Singleton);

            Container.Register<IPushNotificationTokenService, PushNotificationTokenService>(Reuse.Singleton);

            Container.Register<IInAppPurchaseManager, InAppPurchaseManager>(Reuse.Singleton);

            // Refit generates the client from the interface, and the serializer writes property
            // names in camel case, so a property named UserId is sent as userId.
            Container.RegisterDelegate<IHermesApi>(ctx =>
            {
                RefitSettings refitSettings = new RefitSettings
                {
                    ContentSerializer = new CustomSystemTextJsonContentSerializer(new JsonSerializerOptions
                    {
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                    })
                };

                return RestService.For<IHermesApi>(AppSettings.Connectivity.AzureFunctionBaseAddress,
                    refitSettings);
            }, Reuse.Singleton);

            // Built the same way as the IHermesApi client, with its own settings instance but the
            // same base address.
            Container.RegisterDelegate<IEasyAuthApi>(ctx =>
            {
                RefitSettings refitSettings = new RefitSettings
                {
                    ContentSerializer = new CustomSystemTextJsonContentSerializer(new JsonSerializerOptions
                    {
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                    })
                };

                return RestService.For<IEasyAuthApi>(AppSettings.Connectivity.AzureFunctionBaseAddress,
                     refitSettings);
            }, Reuse.Singleton);
        }

        private void RegisterPlatformSpecificDependencies(
            IAppleAuthService appleAuthService,
            IFacebookAuthService facebookAuthService,
            IGoogleAuthService googleAuthService,
            IFileService fileService)
        {
            // The first resolve sets AppleWebAuthService on the caller's instance, using the
            // IAppleWebAuthService registered in RegisterServiceDependencies; because the
            // registration is a singleton, this assignment happens once per container.
            Container.RegisterDelegate<IAppleAuthService>(ctx =>
           {
               appleAuthService.AppleWebAuthService =
                    ctx.Resolve<IAppleWebAuthService>();
               return appleAuthService;
           }, Reuse.Singleton);

            // These delegates return the caller's instances unchanged, so every consumer shares
            // the objects passed in rather than new ones.
            Container.RegisterDelegate<IFacebookAuthService>(ctx => facebookAuthService, Reuse.Singleton);

            Container.RegisterDelegate<IGoogleAuthService>(ctx => googleAuthService, Reuse.Singleton);

            Container.RegisterDelegate<IFileService>(ctx => fileService, Reuse.Singleton);
        }

        private void RegisterDatabaseDependencies()
        {
            // The factory is created on first resolve, so IFileService only has to be registered
            // by then, not before this line runs.
            Container.RegisterDelegate<ILiteDbFactory>(resolveContext =>
            {
                IFileService fileService = resolveContext.Resolve<IFileService>();

                // The database file sits in the file service's DatabasePath folder under the name
                // from Constants.Files.DatabaseFileName.
                string dbPath = Path.Combine(fileService.DatabasePath, Constants.Files.DatabaseFileName);

                return new LiteDbFactory(dbPath);
            }, Reuse.Singleton);

            Container.Register<IDatabaseConfigurationService, DatabaseConfigurationService>(Reuse.Singleton);

            Container.Register<IDatabaseRecordProvisioningService, DatabaseRecordProvisioningService>(Reuse.Singleton);

            Container.Register<IProfileRepository, ProfileRepository>(Reuse.Singleton);

            Container.Register<IUserLoggedInDataProcessor, UserLoggedInDataProcessor>(Reuse.Singleton);

            Container.Register<IChildReminderRepository, ChildReminderRepository>(Reuse.Singleton);

            Container.Register<IChildRepository, ChildRepository>(Reuse.Singleton);

            Container.Register<IDailyGeneralEventRepository, DailyGeneralEventRepository>(Reuse.Singleton);

            Container.Register<IDailyChildEventRepository, DailyChildEventRepository>(Reuse.Singleton);

            // This is an open generic mapping: IRepository<T> for any T resolves to
            // BaseRepository<T>, and the factory rule accepts a non-public constructor as long as
            // all of its arguments can be resolved.
            Container.Register(typeof(IRepository<>), typeof(BaseRepository<>), Reuse.Singleton,
                Made.Of(FactoryMethod.ConstructorWithResolvableArgumentsIncludingNonPublic));
        }

        private void RegisterServiceDependencies()
        {
            Container.Register<IAzureBlobTransferService, AzureBlobTransferService>(Reuse.Singleton);

            // Constructed by hand because its only argument is the Apple auth URL from
            // AppSettings, which the container cannot supply.
            Container.RegisterDelegate<IAppleWebAuthService>(
                ctx => new AppleWebAuthService(AppSettings.Connectivity.AzureFunctionAppleAuthUrl),
                Reuse.Singleton);

            Container.Register<IEasyAuthService, EasyAuthService>(Reuse.Singleton);

            Container.Register<IClientApiService, ClientApiService>(Reuse.Singleton);

            Container.Register<IBlobSignatureApiService, BlobSignatureApiService>(Reuse.Singleton);

            Container.Register<IIdentifyProviderSyncService, IdentityProviderSyncService>(Reuse.Singleton);

            Container.Register<IProfileApiService, ProfileApiService>(Reuse.Singleton);

            Container.Register<IInAppPurchaseApiService, InAppPurchaseApiService>(Reuse.Singleton);

            Container.Register<IPushNotificationApiService, PushNotificationApiService>(Reuse.Singleton);

            Container.Register<IClientSyncService, ClientSyncService>(Reuse.Singleton);

            Container.Register<IPreferencesService, PreferencesService>(Reuse.Singleton);

            Container.Register<Plugin.InAppBilling.IInAppBillingVerifyPurchase, InAppPurchaseVerificationService>(Reuse.Singleton);

            // A delegate is used so that the resolved dialog and purchase verification services
            // can be passed together with a literal true as the third constructor argument.
            Container.RegisterDelegate<IInAppPurchaseService>(resolverContext =>
            {
                IUserDialogs popupService = resolverContext.Resolve<IUserDialogs>();
                Plugin.InAppBilling.IInAppBillingVerifyPurchase verifyPurchase = resolverContext.Resolve<Plugin.InAppBilling.IInAppBillingVerifyPurchase>();

                return new InAppPurchaseService(popupService, verifyPurchase, true);
            }, Reuse.Singleton);
        }
    }
}
