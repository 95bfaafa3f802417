using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using VelriVik.Common.Attributes;
using Xamarin.Essentials;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Providers
{
	/// <summary>
	/// Sign in with Apple in the browser: the endpoint gives the authorisation page, and the app
	/// link that comes back hands the tokens to Callback, which completes the pending Login.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class AppleWebAuthService : IAppleWebAuthService
	{
		private readonly string _generateUrlEndpoint;

		private TaskCompletionSource<(string idToken, string refreshToken, string accessToken)> _callbackTaskCompletionSource;

		public AppleWebAuthService(string generateUrlEndpoint)
		{
			_generateUrlEndpoint = generateUrlEndpoint;
		}

		/// <summary>
		/// False when no login is waiting for the tokens.
		/// </summary>
		public bool Callback(string idToken, string refreshToken, string accessToken) =>
			_callbackTaskCompletionSource?.TrySetResult((idToken, refreshToken, accessToken)) ?? false;

		/// <summary>
		/// Each call replaces the pending one; the profile holds what the id token says (Apple
		/// puts no name in it).
		/// </summary>
		public async Task<(AuthProfile profile, string idToken, string refreshToken, string accessToken)> Login()
		{
			var callbackTaskCompletionSource = new TaskCompletionSource<(string idToken, string refreshToken, string accessToken)>(TaskCreationOptions.RunContinuationsAsynchronously);
			_callbackTaskCompletionSource = callbackTaskCompletionSource;

			using (var httpClient = new HttpClient())
			{
				var response = await httpClient.PostAsJsonAsync(_generateUrlEndpoint, new { State = Guid.NewGuid().ToString("N"), Nonce = Guid.NewGuid().ToString("N") }, new JsonSerializerOptions(JsonSerializerDefaults.Web));
				response.EnsureSuccessStatusCode();

				using (var document = JsonDocument.Parse(await response.Content.ReadAsStringAsync()))
				{
					await Browser.OpenAsync(document.RootElement.GetProperty("authRequestUrl").GetString());
				}
			}

			var (idToken, refreshToken, accessToken) = await callbackTaskCompletionSource.Task;

			return (ToAuthProfile(idToken), idToken, refreshToken, accessToken);
		}

		private static AuthProfile ToAuthProfile(string idToken)
		{
			var payload = idToken.Split('.')[1].Replace('-', '+').Replace('_', '/');
			payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');

			using (var claims = JsonDocument.Parse(Convert.FromBase64String(payload)))
			{
				string Claim(string name) => claims.RootElement.TryGetProperty(name, out var value) ? value.GetString() : "";

				return new AuthProfile(AuthProvider.Apple, Claim("sub"), "", "", "", Claim("email"), "");
			}
		}
	}
}
