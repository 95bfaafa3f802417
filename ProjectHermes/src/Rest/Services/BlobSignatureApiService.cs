/*
 * Provides blob storage access signatures through the API. Write signatures are fetched on every
 * request, and an empty Response object is returned on failure. Read signatures are cached in
 * SecureStorage together with their expiry: cached values are reused while valid, and otherwise
 * RefreshBlobReadAccessToken fetches a new signature and stores both entries again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ProjectHermes.Common.Messages.Enums;
using VelriVik.Common.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using Xamarin.Essentials;


namespace ProjectHermes.Rest.Services
{
    public class BlobSignatureApiService : HermesRestService, IBlobSignatureApiService
    {
        /// <summary>
        /// The keys are the constant names themselves, and the same two keys are used whatever
        /// BlobContainerType is requested.
        /// </summary>
        private const string BlobReadAccessSignature = nameof(BlobReadAccessSignature);
        private const string BlobReadAccessSignatureUtcExpiryDate = nameof(BlobReadAccessSignatureUtcExpiryDate);
        
        public BlobSignatureApiService(IHermesApi restApi, 
                                       IEasyAuthService easyAuthService, 
                                       IUserDialogs userDialogs, 
                                       INavigationService navigationService,
                                       IAuthenticationManager authenticationManager) 
            : base(restApi, easyAuthService, userDialogs, navigationService, authenticationManager)
        {
        }
        
        public async Task<ProjectHermes.Common.Messages.CreateBlobWriteSignature.Response> GetBlobWriteAccessSignature(BlobContainerType blobContainerType, string fileName)
        {
            var response = await Call(() => 
            {
                var tokenSource = new CancellationTokenSource();
                tokenSource.CancelAfter(TimeSpan.FromSeconds(15));

                return RestApi.GetBlobWriteAccessSignature(blobContainerType, fileName, tokenSource.Token);
            });
           
            // A failed call and a null body both produce a new, empty Response, so this method
            // never returns null.
            return response.IsSuccess && response.Response != null ? response.Response : new ProjectHermes.Common.Messages.CreateBlobWriteSignature.Response();
        }

        public async Task<string> GetBlobReadAccessSignature(BlobContainerType blobContainerType)
        {
            var expiryDateTask = SecureStorage.GetAsync(BlobReadAccessSignatureUtcExpiryDate);
            var signatureTask = SecureStorage.GetAsync(BlobReadAccessSignature);

            await Task.WhenAll(expiryDateTask, signatureTask);

            // The cache is used only if both entries are present, the expiry parses and at least
            // an hour remains. For example, with an expiry of 12:00 UTC, a call at 11:00 reuses
            // the signature, while a call at 11:01 refreshes it.
            if(string.IsNullOrWhiteSpace(expiryDateTask.Result) == false && string.IsNullOrWhiteSpace(signatureTask.Result) == false && DateTimeOffset.TryParse(expiryDateTask.Result, out var expiryDate) && SystemTime.UtcNow <= expiryDate.AddHours(-1))
            {
                return signatureTask.Result;
            }

            return await RefreshBlobReadAccessToken(blobContainerType);
        }

        public async Task<string> RefreshBlobReadAccessToken(BlobContainerType blobContainerType)
        {
            // Unlike the write path, the 15-second countdown starts here, before Call runs.
            var tokenSource = new CancellationTokenSource();
            tokenSource.CancelAfter(TimeSpan.FromSeconds(15));

            var signatureDetails = await Call(() => RestApi.GetBlobReadAccessSignature(blobContainerType, tokenSource.Token));

            // On failure the cached entries are left as they were.
            if(!signatureDetails.IsSuccess || signatureDetails.Response == null)
            {
                return "";
            }

            var saveExpiry = SecureStorage.SetAsync(BlobReadAccessSignatureUtcExpiryDate, signatureDetails.Response.UtcExpiryTime.ToString());
            var saveSignature = SecureStorage.SetAsync(BlobReadAccessSignature, signatureDetails.Response.AccessKey);

            // Both writes complete before the key is returned, so a later
            // GetBlobReadAccessSignature finds the new pair.
            await Task.WhenAll(saveSignature, saveExpiry);

            return signatureDetails.Response.AccessKey;
        }
    }
}
