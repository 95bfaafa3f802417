/*
 * Checks how EasyAuthService gets and keeps its token. It fails before any sign-in, exchanges a
 * Google sign-in for a token once and reuses it across new service instances. On expiry it either
 * refreshes the token or, when the refresh is refused, reports TokenExpired and signs in again on
 * the next call. FakeEasyAuthApi counts logins and refreshes and issues tokens whose expiry the
 * test sets. Each test gets its own device folder, so nothing kept by one test reaches the next.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Exceptions;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Request;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Response;
using Xunit;

namespace ProjectHermes.Tests.Auth
{
    [Collection(DeviceFolderCollection.Name)]
    public class EasyAuthServiceTests : IDisposable
    {
        private readonly string _deviceFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly FakeEasyAuthApi _api = new FakeEasyAuthApi();
        private readonly AuthenticationManager _manager = new AuthenticationManager(new FakeProvider(AuthProvider.Facebook), new FakeProvider(AuthProvider.Google), new FakeProvider(AuthProvider.Apple), "server", "");

        public EasyAuthServiceTests()
        {
            Environment.SetEnvironmentVariable("HERMES_DEVICE_DIR", _deviceFolder);
        }

        public void Dispose() => Directory.Delete(_deviceFolder, true);

        [Fact]
        public async Task Token_IsExchangedOnceAndKept()
        {
            // No provider is signed in yet, so even the first call must fail.
            await Assert.ThrowsAsync<AuthorisationTokenException>(() => new EasyAuthService(_api, _manager).RetrieveToken());
            await _manager.Login(AuthProvider.Google);

            var token = await new EasyAuthService(_api, _manager).RetrieveToken();

            // A third instance gets the same token while the fake counts only one login, so the
            // token outlives each service instance.
            Assert.Equal(token, await new EasyAuthService(_api, _manager).RetrieveToken());
            Assert.Equal(1, _api.Logins);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ExpiredToken_IsRefreshedOrAsksForSignIn(bool refuse)
        {
            await _manager.Login(AuthProvider.Google);
            var service = new EasyAuthService(_api, _manager);
            // This token is issued one minute in the past, so the next call finds it expired. The
            // one-hour value set afterwards keeps every later token valid.
            _api.ExpiresIn = TimeSpan.FromMinutes(-1);
            var expired = await service.RetrieveToken();
            _api.ExpiresIn = TimeSpan.FromHours(1);
            _api.RefuseRefresh = refuse;

            if (refuse)
            {
                // A refused refresh surfaces as TokenExpired. The following call goes through a
                // second login instead of retrying the refresh, so Refreshes stays at one in both
                // cases.
                var exception = await Assert.ThrowsAsync<AuthorisationTokenException>(service.RetrieveToken);
                Assert.Equal(AuthorisationTokenFailureReason.TokenExpired, exception.FailureReason);
                await service.RetrieveToken();
                Assert.Equal(2, _api.Logins);
            }
            else
            {
                Assert.NotEqual(expired, await service.RetrieveToken());
                Assert.Equal(1, _api.Logins);
            }

            Assert.Equal(1, _api.Refreshes);
        }

        private class FakeEasyAuthApi : IEasyAuthApi
        {
            /// <summary>
            /// Public fields that the test changes between calls. Issue reads ExpiresIn each time
            /// it issues a token.
            /// </summary>
            public TimeSpan ExpiresIn = TimeSpan.FromHours(1);
            public bool RefuseRefresh;
            public int Logins;
            public int Refreshes;

            public Task<EasyAuthTokenResponse> LoginGoogle(GoogleLoginRequest request, CancellationToken cancellationToken)
            {
                Logins++;
                return Task.FromResult(Issue());
            }

            public async Task<EasyAuthTokenResponse> RefreshToken(string authToken, CancellationToken cancellationToken)
            {
                Refreshes++;
                if (RefuseRefresh)
                    throw await ApiException.Create(new HttpRequestMessage(), HttpMethod.Get, new HttpResponseMessage(System.Net.HttpStatusCode.Unauthorized), new RefitSettings());
                return Issue();
            }

            public Task Logout(string authToken, CancellationToken cancellationToken) => Task.CompletedTask;
            public Task<EasyAuthTokenResponse> LoginFacebook(FacebookLoginRequest request, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<EasyAuthTokenResponse> LoginAppleWeb(AppleLoginRequest request, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<EasyAuthTokenResponse> LoginApple(AppleLoginRequest request, CancellationToken cancellationToken) => throw new NotSupportedException();

            private EasyAuthTokenResponse Issue()
            {
                // exp is in Unix seconds: a token issued at time T with ExpiresIn of minus one
                // minute gets T - 60. The random jti makes every token differ, which the refresh
                // case relies on.
                var payload = $"{{\"sub\":\"u1\",\"jti\":\"{Guid.NewGuid():N}\",\"exp\":{DateTimeOffset.UtcNow.Add(ExpiresIn).ToUnixTimeSeconds()}}}";
                // The payload is base64url encoded, with padding trimmed and + and / swapped for -
                // and _. It is placed between a fixed first part and a fixed signature, giving
                // three dot-separated parts like a JSON Web Token.
                return new EasyAuthTokenResponse { AuthenticationToken = "e30." + Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".sig" };
            }
        }
    }
}
