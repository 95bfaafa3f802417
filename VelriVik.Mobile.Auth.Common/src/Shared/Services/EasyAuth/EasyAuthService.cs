using System.Threading;
using System.Threading.Tasks;
using Refit;
using VelriVik.Common.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Exceptions;
using VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Request;
using VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth.API.Models.Response;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.EasyAuth
{
	/// <summary>
	/// Trades the signed-in provider's token for the endpoint's session token and keeps it in
	/// secure storage with the provider token it was issued for.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class EasyAuthService : IEasyAuthService
	{
		private const string EasyAuthTokenKey = "EasyAuthTokenKey";
		private const string EasyAuthIdTokenKey = "EasyAuthIdTokenKey";

		private readonly IEasyAuthApi _easyAuthApi;
		private readonly IAuthenticationManager _authenticationManager;
		private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

		private bool _isLoaded;
		private string _token;
		private string _idToken;

		public EasyAuthService(IEasyAuthApi easyAuthApi, IAuthenticationManager authenticationManager)
		{
			_easyAuthApi = easyAuthApi;
			_authenticationManager = authenticationManager;
		}

		/// <summary>
		/// Throws AuthorisationTokenException when no provider is signed in, or when the session
		/// has expired and cannot be refreshed; a refused login exchange throws Refit's
		/// ApiException.
		/// </summary>
		public async Task<string> RetrieveToken()
		{
			await _semaphoreSlim.WaitAsync();
			try
			{
				await LoadToken();

				if (!_authenticationManager.IsLoggedIn)
				{
					RemoveToken();
					throw new AuthorisationTokenException(AuthorisationTokenFailureReason.NotLoggedIn);
				}

				// A session issued for an earlier sign-in (another account or provider) is not
				// reused.
				if (string.IsNullOrWhiteSpace(_token) || _idToken != _authenticationManager.IdToken)
					return await StoreToken(await Login());

				if (!JsonWebTokenDecoder.Decode(_token).IsExpired)
					return _token;

				if (_authenticationManager.SupportsTokenRefresh)
				{
					try
					{
						return await StoreToken(await _easyAuthApi.RefreshToken(_token, CancellationToken.None));
					}
					catch (ApiException)
					{
						// Refused: the user has to sign in again, below.
					}
				}

				RemoveToken();
				throw new AuthorisationTokenException(AuthorisationTokenFailureReason.TokenExpired);
			}
			finally
			{
				_semaphoreSlim.Release();
			}
		}

		/// <summary>
		/// The local session ends even when the endpoint cannot be told.
		/// </summary>
		public async Task Logout()
		{
			await _semaphoreSlim.WaitAsync();
			try
			{
				await LoadToken();

				var token = _token;
				RemoveToken();

				if (!string.IsNullOrWhiteSpace(token))
					await _easyAuthApi.Logout(token, CancellationToken.None);
			}
			finally
			{
				_semaphoreSlim.Release();
			}
		}

		/// <summary>
		/// No session counts as expired.
		/// </summary>
		public async Task<bool> IsTokenExpired()
		{
			await _semaphoreSlim.WaitAsync();
			try
			{
				await LoadToken();

				return string.IsNullOrWhiteSpace(_token) || JsonWebTokenDecoder.Decode(_token).IsExpired;
			}
			finally
			{
				_semaphoreSlim.Release();
			}
		}

		private Task<EasyAuthTokenResponse> Login()
		{
			switch (_authenticationManager.AuthProvider)
			{
				case AuthProvider.Facebook:
					return _easyAuthApi.LoginFacebook(new FacebookLoginRequest { AccessToken = _authenticationManager.FacebookAuthService.IdToken }, CancellationToken.None);
				case AuthProvider.Google:
					return _easyAuthApi.LoginGoogle(new GoogleLoginRequest { AuthorizationCode = _authenticationManager.GoogleAuthService.ServerAuthCode }, CancellationToken.None);
				case AuthProvider.Apple:
					// The web flow hands back tokens, not an authorisation code, so only the id
					// token goes.
					var request = new AppleLoginRequest { IdToken = _authenticationManager.AppleAuthService.IdToken };
					return _authenticationManager.AppleAuthService.IsUsingWebAuth
						? _easyAuthApi.LoginAppleWeb(request, CancellationToken.None)
						: _easyAuthApi.LoginApple(request, CancellationToken.None);
				default:
					throw new AuthorisationTokenException(AuthorisationTokenFailureReason.NotLoggedIn);
			}
		}

		private async Task LoadToken()
		{
			if (_isLoaded)
				return;

			_token = await SecureStorage.GetAsync(EasyAuthTokenKey);
			_idToken = await SecureStorage.GetAsync(EasyAuthIdTokenKey);
			_isLoaded = true;
		}

		private async Task<string> StoreToken(EasyAuthTokenResponse response)
		{
			_token = response.AuthenticationToken;
			_idToken = _authenticationManager.IdToken;

			await SecureStorage.SetAsync(EasyAuthTokenKey, _token);
			await SecureStorage.SetAsync(EasyAuthIdTokenKey, _idToken ?? "");

			return _token;
		}

		private void RemoveToken()
		{
			_token = null;
			_idToken = null;

			SecureStorage.Remove(EasyAuthTokenKey);
			SecureStorage.Remove(EasyAuthIdTokenKey);
		}
	}
}
